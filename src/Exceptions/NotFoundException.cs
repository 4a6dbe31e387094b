/*
 * Plain exception carrying only a caller-supplied message.
 */
using System;

namespace QUADATO.Harness.Common.Exceptions
{
    public class NotFoundException : Exception
    {
        public NotFoundException(string message) : base(message)
        {
        }
    }
}
