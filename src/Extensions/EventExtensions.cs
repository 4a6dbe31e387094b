/*
 * Null-safe raise helpers for several event delegate types. Each one invokes the delegate only
 * when at least one handler is subscribed. The cancelable variant reports the Cancel flag back to
 * the caller so it can abort the operation.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using QUADATO.Harness.Common.Events;

namespace QUADATO.Harness.Common.Extensions
{
    public static class EventExtensions
    {
        [DebuggerStepThrough]
        public static void Fire(this EventHandler self, object sender, EventArgs e = null)
        {
            if (self != null)
            {
                // Handlers never see null args; a null e is replaced with EventArgs.Empty.
                self(sender, e == null ? EventArgs.Empty : e);
            }
        }

        [DebuggerStepThrough]
        public static void Fire<T>(this EventHandler<T> self, object sender, T e)
            where T : EventArgs
        {
            if (self != null) //если хоть какой-то делегат подписан
            {
                self(sender, e); //то генерируем
            }
        }

        [DebuggerStepThrough]
        public static void Fire<T>(this EventHandlerT<T> self, object sender, EventArgs<T> e)
        {
            if (self != null)
            {
                self(sender, e);
            }
        }

        [DebuggerStepThrough]
        public static bool Fire<T>(this CancelableEventHandler<T> self, object sender, CancelableEventArgs<T> e)
        {
            if (self != null)
            {
                self(sender, e);
            }
            // Cancel is read even when there are no handlers, so e must not be null. In that case
            // the result is whatever the caller set beforehand.
            return e.Cancel;
        }

        [DebuggerStepThrough]
        public static void Fire(this PropertyChangedEventHandler self, object sender, string propertyname)
        {
            // The PropertyChangedEventArgs is created only when there is a handler to receive it.
            if (self != null)
                self(sender, new PropertyChangedEventArgs(propertyname));
        }
    }
}
