using System;
using System.Security.Cryptography;

namespace QUADATO.Harness.Common.Extensions
{
    public static class Various
    {
        /// <summary>
        /// Gets the higher word of this int (left 16 bits)
        /// </summary>
        /// <param name="n"></param>
        /// <returns></returns>
        public static int HIWORD(this int n)
        {
            // The mask drops sign-extension bits, so the result is always in the range 0..65535,
            // even for negative n.
            return (n >> 16) & 0xffff;
        }

        /// <summary>
        /// Gets the lower word of this int (right 16 bits)
        /// </summary>
        /// <param name="n"></param>
        /// <returns></returns>
        public static int LOWORD(this int n)
        {
            return n & 0xffff;
        }

        public static string GetTimeFormatted(this TimeSpan timespan)
        {
            // Under one minute, total seconds are rounded, so 59.6s prints as "60s".
            if (timespan.Days == 0 && timespan.Hours == 0 && timespan.Minutes == 0)
                return Math.Round(timespan.TotalSeconds) + "s";
            if (timespan.Days == 0 && timespan.Hours == 0)
                return $"{timespan.Minutes}m:{timespan.Seconds}s";
            if (timespan.Days == 0)
                return $"{timespan.Hours}h:{timespan.Minutes}m:{timespan.Seconds}s";

            return $"{timespan.Days}d:{timespan.Hours}h:{timespan.Minutes}m:{timespan.Seconds}s";
        }
    }
}
