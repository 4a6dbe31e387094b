namespace QUADATO.Harness.Common.Exceptions
{
    /// <summary>
    /// Raised when a resource is found but cannot be used; it is a ResourceLoadingException.
    /// </summary>
    public class InvalidResourceException : ResourceLoadingException
    {
        // ReSharper disable once StyleCop.SA1642
        // ReSharper disable once MemberCanBePrivate.Global
        public InvalidResourceException(string message) : base(message)
        {
        }
    }
}
