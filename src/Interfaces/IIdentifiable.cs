namespace QUADATO.Harness.Common.Interfaces
{
    /// <summary> 
    /// Interface Identifiable 
    /// </summary>
    public interface IIDentifiable
    {
        /// <summary>
        /// Returns the ID.
        /// </summary>
        string ID { get; }
    }

    /// <summary>
    /// Renumberable interface.
    /// It is similar to IIdentifiable interface but also provides renumbering (via the ID setter).
    /// </summary>
    public interface IRenumberable : IIDentifiable
    {
        /// <summary>
        /// Via this property the object ID can be modified.
        /// </summary>
        new string ID { get; set; }
    }
}
