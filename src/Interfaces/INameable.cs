namespace QUADATO.Harness.Common.Interfaces
{
    /// <summary>
    /// Nameable interface.
    /// </summary>
    public interface INameable
    {
        /// <summary>
        /// Writable name, unlike the read-only ID of IIDentifiable.
        /// </summary>
        string Name { get; set; }
    }
}
