/*
 * Cancelable event arguments: the generic form carries a settable payload in Object, while the
 * non-generic form only inherits CancelEventArgs.
 */
using System.ComponentModel;

namespace QUADATO.Harness.Common.Events
{
    public class CancelableEventArgs<T> : CancelableEventArgs
    {
        public CancelableEventArgs(T data)
        {
            Object = data;
        }

        public T Object { get; set; }
    }

    public class CancelableEventArgs : CancelEventArgs
    {
    }
}
