namespace QUADATO.Harness.Common.Persistence.Serialization
{
    /// <summary>
    /// Serialization format.
    /// </summary>
    public enum SerializeFormat
    {
        /// <summary>
        /// Xml is 0, the default value.
        /// </summary>
        Xml,
        Binary,
        /// <summary>
        /// Serialization format of the .NET Framework (SOAP format).
        /// </summary> 
        DotNetSoap,
        /// <summary>
        /// Serialized format .NET Framework (XML).
        /// </summary>
        DotNetXml,
        /// <summary>
        /// Serialized format .NET Framework (binary).
        /// </summary>
        DotNetBinary
    }
}
