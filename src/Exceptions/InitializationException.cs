using System;

namespace QUADATO.Harness.Common.Exceptions
{
    /// <summary>
    /// Raised when a part of the application cannot be initialized, such as a plugin or a resource.
    /// </summary>
    public class InitializationException : Exception
    {
        public InitializationException(string message) : base(message)
        {
        }

        public InitializationException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
