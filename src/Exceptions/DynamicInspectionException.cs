/*
 * A plugin-loading exception subtype that only passes its message to the base.
 */
namespace QUADATO.Harness.Common.Exceptions
{
    public class DynamicInspectionException : PluginLoadingException
    {
        // ReSharper disable once StyleCop.SA1642
        public DynamicInspectionException(string message) : base(message)
        {
        }
    }
}
