using System;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Drawing;

namespace QUADATO.Harness.Common.Utils
{
    /// <summary>
    /// Queries about the operating system and the running process.
    /// </summary>
    public class SysUtils
    {
        public static bool VistaPresent
        {
            get
            {
                return Environment.OSVersion.Version.Major >= 6; //Vista or later
            }
        }

        public enum PlatformType
        {
            Platform32 = 4,
            /// <summary>
            /// Enum values equal the pointer size in bytes, so casting IntPtr.Size gives the
            /// process bitness directly.
            /// </summary>
            Platform64 = 8
        }
        public static PlatformType Platform
        {
            get
            {
                return (PlatformType)IntPtr.Size;
            }
        }

        public static void GetDPIRatio(Control c, out double x, out double y)
        {
            // The ratio is against the 96 DPI baseline, for example 144 DPI gives 1.5. The
            // Graphics objects created here are not disposed.
            x = System.Drawing.Graphics.FromHwnd(c.Handle).DpiX / 96d;
            y = System.Drawing.Graphics.FromHwnd(c.Handle).DpiY / 96d;
        }
    }
}
