using System;
using System.Drawing;
using System.Globalization;

namespace QUADATO.Harness.Common.Persistence.Serialization.Parsers
{
    /// <summary>
    ///     Color parser is implemented in order to parse (serialize/deserialize) structure of type color.
    /// </summary>
    public class ColorParser : IObjectParser
    {
        /// <summary>
        ///     Returns the name of the color as string from color structure.
        /// </summary>
        /// <param name="instance">Instance of the color type (not serialized) castable to color type.</param>
        /// <returns>Returned text contains color name.</returns>
        public string GetParsableText(object instance)
        {
            // Known colors give their name, e.g. "Red". Other colors give their ARGB value in hex,
            // e.g. "ff123456", which ParseObject reads back.
            return ((Color)instance).Name;
        }

        /// <summary>
        ///     Parses (deserializes) color object from name.
        /// </summary>
        /// <param name="data">Serialized string (parsable) color name.</param>
        /// <returns>Returns object (source) of the serialized color.</returns>
        public object ParseObject(string data)
        {
            // FromName does not throw on an unknown name; it returns a color whose IsKnownColor is
            // false, and the text is then retried as hex.
            var result = Color.FromName(data);
            return result.IsKnownColor
                ? result
                : TryParseInteger(data);
        }

        public byte[] GetBinaryData(object instance)
        {
            // Colors are stored only as text.
            throw new NotSupportedException();
        }

        public object DecodeObject(byte[] data)
        {
            throw new NotSupportedException();
        }

        private object TryParseInteger(string data)
        {
            object result;
            try
            {
                // HexNumber accepts all eight digits. "ff123456" becomes a negative int, which
                // FromArgb turns back into alpha 255.
                result = Color.FromArgb(int.Parse(data, NumberStyles.HexNumber));
            }
            catch (Exception)
            {
                // Text that is neither a known name nor hex becomes Color.Empty instead of an
                // error.
                result = Color.Empty;
            }

            return result;
        }
    }
}
