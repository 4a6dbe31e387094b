/*
 * Converts objects to bytes with BinaryFormatter and back, and wraps that as Base64 text. The
 * Base64 methods call Serialize and Deserialize, so a round trip works only for objects
 * BinaryFormatter accepts.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace QUADATO.Harness.Common.Persistence.Serialization
{
    public static class ByteSerializer
    {
        public static string SerializeToBase64<T>(T source)
        {
            if (source == null)
                return null;
            string result = null;
            // Serialize returns null only for a null source, so this check passes for any non-null
            // input.
            var serializedInstance = Serialize(source);
            if (serializedInstance != null)
                result = Convert.ToBase64String(serializedInstance);
            return result;
        }

        public static T DeserializeFromBase64<T>(string base64string)
        {
            var result = default(T);
            // Null or empty text yields default(T) without decoding, while text that is not valid
            // Base64 makes Convert throw FormatException.
            if (!string.IsNullOrEmpty(base64string))
            {
                var objectFromString = Deserialize(Convert.FromBase64String(base64string));
                // A decoded object of another type is dropped, leaving default(T) instead of
                // throwing.
                if (objectFromString is T)
                    result = (T) objectFromString;
            }
            return result;
        }

        public static byte[] Serialize(object source)
        {
            if (source == null)
                return null;

            var binaryFormatter = new BinaryFormatter();

            using (var memoryStream = new MemoryStream())
            {
                binaryFormatter.Serialize(memoryStream, source);
                // ToArray copies only the written length, not the stream's larger internal buffer.
                return memoryStream.ToArray();
            }
        }

        public static object Deserialize(byte[] bytes)
        {
            var binaryFormatter = new BinaryFormatter();

            using (var memoryStream = new MemoryStream(bytes))
            {
                return binaryFormatter.Deserialize(memoryStream);
            }
        }
    }
}
