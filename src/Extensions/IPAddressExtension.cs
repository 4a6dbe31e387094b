using System;
using System.Net;
using System.Net.Sockets;

namespace QUADATO.Harness.Common.Extensions
{
    /// <summary>
    /// Extensions for moving IPv4 addresses to and from their four raw bytes.
    /// </summary>
    public static class IPAddressExtension
    {
        /// <summary>
        ///     Converts IP address IPv4 to byte array.
        /// </summary>
        /// <param name="ipAddress">IP address</param>
        /// <returns>Byte array representing IP address</returns>
        /// <exception cref="NotSupportedException">Thrown when method is used on different than IPv4 protocol.</exception>
        public static byte[] ToByteArrayIPv4(this IPAddress ipAddress)
        {
            // Only IPv4 is accepted so that the result always has exactly four bytes; an IPv6
            // address would give sixteen.
            if (ipAddress.AddressFamily != AddressFamily.InterNetwork)
            {
                throw new NotSupportedException("Extension method is not supported for other than IPv4 protocol.");
            }
            // ReSharper disable once AssignNullToNotNullAttribute
            return ipAddress.GetAddressBytes();
        }


        /// <summary>
        ///     Reads IP address from byte array.
        /// </summary>
        /// <param name="bytes">The byte array.</param>
        /// <param name="startIndex">Index where the IP address starts.</param>
        /// <returns>IP address</returns>
        public static IPAddress ReadIPAddressIPv4(this byte[] bytes, int startIndex)
        {
            if (bytes == null)
            {
                throw new ArgumentNullException(nameof(bytes));
            }
            // Four bytes must remain from startIndex, so for a 10-byte array the largest valid
            // start is 6.
            if (startIndex < 0 || startIndex > bytes.Length - 4)
            {
                throw new ArgumentException(
                    "Start index cannot be less than zero or greater than size of bytes minus 4 (for the lenght of IPAddress)", nameof(startIndex));
            }

            // ReSharper disable once AssignNullToNotNullAttribute
            return IPAddress.Parse($"{bytes[startIndex]}.{bytes[startIndex+1]}.{bytes[startIndex + 2]}.{bytes[startIndex + 3]}");
        }
    }
}
