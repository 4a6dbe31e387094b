using System;

namespace QUADATO.Harness.Common.Interfaces
{
    /// <summary> 
    /// Interface IdentifiableG 
    /// </summary>
    public interface IIdentifiableG
    {
        /// <summary>
        /// Returns the ID.
        /// </summary>
        Guid ID { get; }
    }


    /// <summary>
    /// Renumberable interface.
    /// It is similar to IIdentifiableG interface but also provides renumbering (via the ID setter).
    /// </summary>
    public interface IRenumberableG : IIdentifiableG
    {
        /// <summary>
        /// Via this property the object ID can be modified.
        /// </summary>
        new Guid ID { get; set; }
    }
}
