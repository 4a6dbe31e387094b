/*
 * Reads facts about the running system: whether the OS major version is 6 or higher, whether the
 * process is 32-bit or 64-bit, and a control's DPI scale.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Drawing;

namespace QUADATO.Harness.Common.Utils
{
    public class SysUtils
    {
        public static bool VistaPresent
        {
            get
            {
                return Environment.OSVersion.Version.Major >= 6; //Vista or later
            }
        }

        /// <summary>
        /// The values equal the pointer size in bytes, so the cast of IntPtr.Size in Platform gives
        /// Platform32 or Platform64.
        /// </summary>
        public enum PlatformType
        {
            Platform32 = 4,
            Platform64 = 8
        }
        public static PlatformType Platform
        {
            get
            {
                return (PlatformType)IntPtr.Size;
            }
        }

        /// <summary>
        /// Reading c.Handle creates the control's window handle if it does not exist yet.
        /// </summary>
        public static void GetDPIRatio(Control c, out double x, out double y)
        {
            // The ratio is against the 96 DPI baseline, for example 144 DPI gives 1.5.
            using (var graphics = System.Drawing.Graphics.FromHwnd(c.Handle))
            {
                x = graphics.DpiX / 96d;
                y = graphics.DpiY / 96d;
            }
        }
    }
}
