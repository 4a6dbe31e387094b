namespace QUADATO.Harness.Common.Persistence.Serialization.Parsers
{
    /// <summary>
    /// The IObjectParser interface.
    /// </summary>
    public interface IObjectParser
    {
        /// <summary>
        /// Serializes the object in the form that can be saved in the text tag or xml-attribute.
        /// </summary>
        /// <returns>Serialization object.</returns>
        /// <param name="instance"> Serialized object.</param>
        string GetParsableText(object instance);

        /// <summary>
        /// Create an object from its serialization
        /// </summary>
        /// <returns> Deserialized object.</returns>
        ///<param name="data">Serialization.</param>
        object ParseObject(string data);

        /// <summary>
        /// Serializes the object in binary.
        /// </summary>
        /// <returns> Serialization binary object.</returns>
        /// <param name="instance"> Serialized object.</param>
        byte[] GetBinaryData(object instance);

        /// <summary>
        /// Creates an object from its serialization.
        /// </summary>
        /// <returns> Deserialized object.</returns>
        /// <param name="data"> Serialization.</param>
        object DecodeObject(byte[] data);
    }
}
