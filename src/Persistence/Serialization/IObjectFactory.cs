using System.Collections;

namespace QUADATO.Harness.Common.Persistence.Serialization
{
    /// <summary>
    /// The IObjectFactory interface.
    /// </summary>
    public interface IObjectFactory
    {
        /// <summary>	
        /// Creates an object given its serialized elements.
        /// </summary>
        /// <param name="members"> Sequence of serialized elements.</param>
        /// <returns> New instance objects</returns>
        object CreateObject(IDictionary members);
        
        /// <summary>
        ///  Returns the serialized elements of the object.
        /// </summary>
        /// <param name="instance"> Serialized object.</param>
        /// <returns> Сollection.</returns>
        IDictionary GetObjectData(object instance);
    }
}
