namespace QUADATO.Harness.Common.Interfaces
{
    /// <summary>
    /// A single link from a QUADATO property to a user-named property, with its current value.
    /// </summary>
    public interface IQuadatoToUserPropertyMapping
    {
        string QuadatoPropertyDescriptor { get; set; }

        string UserPropertyName { get; set; }

        PropertyType PropertyType { get; set; }

        string QuadatoPropertyValue { get; set; }

        /// <summary>
        /// An untyped reference to the model object this mapping stands for.
        /// </summary>
        object RepresentingObject { get; set; }
    }



}
