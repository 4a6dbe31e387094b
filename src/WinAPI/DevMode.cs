using System;

namespace QUADATO.Harness.Common.WinAPI
{
    /// <summary>
    /// One bit per field of a DEVMODE structure. Combine them with a bitwise OR to mark which
    /// fields are filled in. For example, Orientation|PaperSize = 0x3.
    /// </summary>
    [Flags]
    public enum DevModeFields
    {
        Orientation = 0x00000001,
        PaperSize = 0x00000002,
        PaperLength = 0x00000004,
        PaperWidth = 0x00000008,
        Scale = 0x00000010,
        Position = 0x00000020,
        NUp = 0x00000040,
        DisplayOrientation = 0x00000080,
        Copies = 0x00000100,
        DefaultSource = 0x00000200,
        PrintQuality = 0x00000400,
        Color = 0x00000800,
        Duplex = 0x00001000,
        YResolution = 0x00002000,
        TrueTypeOption = 0x00004000,
        Collate = 0x00008000,
        FormName = 0x00010000,
        LogPixels = 0x00020000,
        BitsPerPixel = 0x00040000,
        PelsWidth = 0x00080000,
        PelsHeight = 0x00100000,
        DisplayFlags = 0x00200000,
        DisplayFrequency = 0x00400000,
        IcmMethod = 0x00800000,
        IcmIntent = 0x01000000,
        MediaType = 0x02000000,
        DitherType = 0x04000000,
        PanningWidth = 0x08000000,
        PanningHeight = 0x10000000,
        DisplayFixedOutput = 0x20000000
    }

    /// <summary>
    /// The bits 1, 2, 4 and 8 can be combined with a bitwise OR.
    /// </summary>
    [Flags]
    public enum DevModeMode
    {
        /// <summary>
        /// If the pDevModeOutput is NULL, the return value is the number of bytes required to hold all the driver-specific initialization information in the form of a DEVMODE structure, including the device driver-defined private member data. 
        /// </summary>
        Default = 1,
        /// <summary>
        /// If output buffer is large enough pDevModeOutput, function initializes this information with default values while ignoring the remaining values in the buffer. 
        /// </summary>
        BufferOut = 2,
        /// <summary>
        /// Display driver settings dialog for this printing device to allow the user to change the settings in accordance with the current state.
        /// </summary>
        Prompt = 4,
        /// <summary>
        /// Specifies whether the input buffer starts with the information contained in the DEVMODE structure. If the input buffer is large enough and pDevModeInput is not NULL, then the private data is set and then saved to / per driver file based on the information entered in the buffer. If the pDevModeInput field is NULL, then the function simply is saved in a file, ignoring the contents of the buffer pDevModeOutput.
        /// </summary>
        BufferIn = 8
    }
}
