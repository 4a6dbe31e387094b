namespace QUADATO.Harness.Common.Exceptions
{
    // ReSharper disable once MemberCanBeProtected.Global
    public class PluginLoadingException : InitializationException
    {
        // ReSharper disable once StyleCop.SA1642
        public PluginLoadingException(string message) : base(message)
        {
        }
    }
}
