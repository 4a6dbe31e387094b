namespace QUADATO.Harness.Common.Interfaces
{
    /// <summary>
    /// Defines RebindDelegates method for objects which needs to rebind delegates.
    /// </summary>
    public interface IRebindable
    {
        /// <summary>
        /// Rebinds delegates of current instance to another instance specified in parameter.
        /// </summary>
        void RebindDelegates(object anotherInstance);
    }
}
