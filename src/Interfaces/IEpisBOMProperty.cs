namespace QUADATO.Harness.Common.Interfaces
{
    /// <summary>
    /// One property in a structured BOM export. It maps a QUADATO property descriptor to a user
    /// property name.
    /// </summary>
    public interface IEpisBOMProperty
    {
        /// <summary>
        /// Property descriptor in QUADATO.
        /// </summary>
        string QuadatoPropertyDescriptor { get; }

        /// <summary>
        /// Name of the property to map to.
        /// </summary>
        string UserPropertyName { get; }

        /// <summary>
        /// Raw value of property type from HPD_Config.xml .
        /// </summary>
        string PropertyType { get; }

        /// <summary>
        /// Type of the property encoded as an enum.
        /// </summary>
        EpisBOMPropertyType PropertyTypeParsed { get; }
    }
}
