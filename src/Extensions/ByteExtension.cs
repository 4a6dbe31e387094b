using System;
using System.Text;
using System.Diagnostics;

namespace QUADATO.Harness.Common.Extensions
{
    public static class ByteExtension
    {
        /// <summary>
        /// Reads the string from <see cref="byte"/>[] with the information about it's length in first 4 bytes
        /// </summary>
        /// <param name="bytes">Bytes to read from</param>
        /// <param name="startIndex">Starting index to read length and string (actual string begins with startIndex+4 ) from</param>
        /// <param name="encoding">Encoding to convert bytes to string with</param>
        /// <returns>Extracted string</returns>
        [DebuggerStepThrough]
        public static string ReadStringWithLength32(this byte[] bytes, int startIndex, Encoding encoding)
        {
            if (bytes == null) throw new ArgumentNullException("bytes");
            // Only the four length bytes are checked here; if the stored length runs past the
            // array end, GetString throws.
            if (startIndex < 0 || startIndex > bytes.Length - 4) throw new ArgumentException("Start index cannot be less than zero or greater than size of bytes minus 4 (for the always present lenght of string", "startIndex");
            // Length uses BitConverter's machine byte order. Example: startIndex 2 reads the
            // length from bytes 2..5, and the text starts at byte 6.
            int stringLength = BitConverter.ToInt32(bytes, startIndex);
            return encoding.GetString(bytes, startIndex += 4, stringLength);
        }
    }
}
