/*
 * Converts bytes and ints to uppercase hexadecimal text. The byte, byte array and nullable
 * overloads all end up in the int conversion, which builds the digits one by one. Optional left
 * zero padding gives fixed widths. Null inputs return null.
 */
using System.Linq;

namespace QUADATO.Harness.Common.Extensions
{
    public static class HexadecimalStringExtension
    {
        public const char PaddingChar = '0';

        private static readonly string[] ConversionTable =
            {"0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "A", "B", "C", "D", "E", "F"};

        public static string ToHexString(this byte? inputByte, bool padding = false)
        {
            if (inputByte == null) return null;
            return ToHexString((byte) inputByte, padding);
        }

        public static string ToHexString(this byte inputByte, bool padding = false)
        {
            // Uses the int conversion, so 0x0A gives "A", or "0A" with padding.
            var res = ((int) inputByte).ToHexString();
            if (padding) res = res.PadLeft(2, PaddingChar); // 1 byte => 2 chars
            return res;
        }

        public static string ToHexString(this byte[] bytes, bool padding = false)
        {
            if (bytes == null) return null;
            string res = "";
            // Each byte is converted on its own and appended. Without padding the byte boundaries
            // are lost: {0x01, 0xAB} gives "1AB", while padding gives "01AB".
            bytes.ToList().ForEach(oneByte => { res += oneByte.ToHexString(padding); });
            return res;
        }

        public static string ToHexString(this int? inputNumber, bool padding = false)
        {
            if (inputNumber == null) return null;
            return ToHexString((int) inputNumber, padding);
        }

        public static string ToHexString(this int inputNumber, bool padding = false)
        {
            // Needed because the loop below never runs for zero and would return an empty string.
            if (inputNumber == 0) return "0";
            var result = "";
            // A negative number is written as its 32-bit two's complement, so -1 gives "FFFFFFFF".
            var number = unchecked((uint) inputNumber);
            // Digits are produced from the least significant end and prepended. For 255, remainder
            // 15 gives "F", then 15 gives "FF", then the number reaches 0.
            while (number != 0)
            {
                int remainder = (int) (number % 16);
                result = result.Insert(0, ConversionTable[remainder]);
                number /= 16;
            }
            if (padding) result = result.PadLeft(8, PaddingChar); // 1 int => 4 bytes => 8 chars
            return result;
        }
    }
}
