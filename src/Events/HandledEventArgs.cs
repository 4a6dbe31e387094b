/*
 * Event arguments with a settable Handled flag; the generic form adds a payload fixed at
 * construction.
 */
using System;

namespace QUADATO.Harness.Common.Events
{
    public class HandledEventArgs<T> : HandledEventArgs
    {
        public HandledEventArgs(T data)
        {
            Object = data;
        }

        public T Object { get; private set; }
    }

    public class HandledEventArgs : EventArgs
    {
        public bool Handled { get; set; }
    }
}
