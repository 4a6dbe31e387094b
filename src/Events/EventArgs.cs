/*
 * Event arguments carrying a single settable payload of any type.
 */
using System;

namespace QUADATO.Harness.Common.Events
{
    public class EventArgs<T> : EventArgs
    {
        public EventArgs(T data)
        {
            Object = data;
        }

        public T Object { get; set; }
    }
}
