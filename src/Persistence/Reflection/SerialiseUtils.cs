namespace QUADATO.Harness.Common.Persistence.Reflection
{
    /// <summary>
    /// Change class, use Reflection. Serialised such as SerializeType mode.
    /// </summary>
    public enum SerializeType
    {
        /// <summary>
        /// Serialization is carried out using the ToSting method and a constructor with the Enum parameter.
        /// </summary>
        Enum,
        /// <summary>
        /// IList interface, using the Add method and the class constructor without parameters.
        /// </summary>
        List,
        /// <summary>
        /// IDictionary interface, uses the Add method and class constructor without parameters.
        /// </summary>
        KeyedList,
        /// <summary>
        /// Type implements the IConvertible interface.
        /// </summary>
        Convertable,
        /// <summary>
        /// The members have no explicit values, so they are numbered by position from 0. Reordering
        /// them changes any stored numbers.
        /// </summary>
        Custom,
        Fields,
        Public,
        Parser,
        Factory,
        Parsable,
        SelfDeserialized,
        OwnSerialize,
        Tuple,
        Array
    }

    /// <summary>
    /// Change class, use Reflection. Serialised such as SerializeMode mode.
    /// </summary>
    public enum SerializeMode
    {
        /// <summary>
        /// IDictionary Interface, element and key stored in tags
        /// <Item>
        ///  <Key></Key>
        ///  <Value></Value>
        /// </Item>
        /// </summary>
        KeyedList,
        /// <summary>
        /// IList Interface
        /// </summary>
        List,
        /// <summary>
        /// MemberTable, Normal and the members after it have no comment. The members are numbered
        /// by position.
        /// </summary>
        MemberTable,
        /// <summary>
        /// Universal type that can be represented as a string, using the methods ToString and constructors with String parameters.
        /// </summary>
        Text,
        Normal,
        OwnSerialize,
        Tuple,
        Array
    }
}
