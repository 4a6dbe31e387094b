using System.Collections;

namespace QUADATO.Harness.Common.Persistence.Serialization
{
    /// <summary>
    /// ISelfDeserialized interface.
    /// </summary>
    public interface ISelfDeserialized
    {
        /// <summary>	
        /// The GetSerializedMembers method returns a list of serialized object elements. Keys in the list are the names of the serialized properties or fields. 
        /// </summary>
        IDictionary GetSerializedMembers();
    }
}
