/*
 * Initialization exception for resource loading; the message-only constructor passes a null inner
 * exception.
 */
using System;

namespace QUADATO.Harness.Common.Exceptions
{
    public class ResourceLoadingException : InitializationException
    {
        public ResourceLoadingException(string message) : this(message, null)
        {
        }

        public ResourceLoadingException(string message, Exception innerException) :
            base(message, innerException)
        {
        }
    }
}
