using QUADATO.Harness.Common.Interfaces;

namespace QUADATO.Harness.Common.Persistence.Serialization.SpecialID
{
    /// <summary>
    /// ISpecialIDSerializer interface.
    /// </summary>
    public interface ISpecialIDSerializer
    {
        /// <summary>
        /// Serializes the given object IIdentifiable into a form that can be stored in the xml attribute.
        /// </summary>
        ///<remarks> Useful to retain the reference to another object in the xml attribute. </remarks>
        /// <param name="originValue"> Object serialized Properties (mostly it is equal to the results of the ToString method.</param>
        /// <param name="propertyName">Name of the property serialized object.</param>
        /// <param name="container">Container of the object.</param>
        /// <returns> The result will serialization. If necessary, can return <code>Null</code>. </returns>
        string CreatePersistableID(string originValue, string propertyName, object container);

        /// <summary>
        /// Implements the inverse procedure from the procedure CreatePersistableID.
        /// </summary>
        /// <param name="value"> Serialized value of the property.</param>
        /// <param name="propertyName">Name of the property serialized object.</param>
        /// <param name="container">Container of the object.</param>
        /// <returns>Runtime ID object appears - "link to the runtime object"</returns>
        string RestoreRuntimeID(string value, string propertyName, object container);
    }
}
