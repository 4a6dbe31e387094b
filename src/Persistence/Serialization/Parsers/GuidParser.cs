using System;

namespace QUADATO.Harness.Common.Persistence.Serialization.Parsers
{
    /// <summary>
    ///     Guid parser is implemented in order to parse (serialize/deserialize) structure of type guid.
    /// </summary>
    public class GuidParser : IObjectParser
    {
        /// <summary>
        ///     Returness the parsad text (serializad) from the guid structure.
        /// </summary>
        /// <param name="instance">Instance of the guid type (not serialized) castable to the guid type.</param>
        /// <returns>Parsed text of 32 digits without dashes and braces.</returns>
        public string GetParsableText(object instance)
        {
            // "N" gives 32 hex digits with no dashes or braces; the string constructor in
            // ParseObject accepts this form.
            return ((Guid)instance).ToString("N");
        }

        /// <summary>
        ///     Parses (deserializes) guid object.
        /// </summary>
        /// <param name="data">Guid serialized as string.</param>
        /// <returns>Object (source) of the guid structure.</returns>
        public object ParseObject(string data)
        {
            return new Guid(data);
        }

        public byte[] GetBinaryData(object instance)
        {
            // Gives 16 bytes whose order differs from the text digit order. DecodeObject undoes
            // that order, so round trips match.
            return ((Guid)instance).ToByteArray();
        }

        public object DecodeObject(byte[] data)
        {
            // Throws unless the array holds exactly 16 bytes.
            return new Guid(data);
        }
    }
}
