using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace QUADATO.Harness.Common.Extensions
{
    /// Simple extension methods for controls implementing ISynchronizeInvoke (e.g. Forms, Controls).
    public static class InvokeExtensions
    {
        /// Checks if invoke is required and performs invoke if required, otherwise executes method directly.
        public static void SafeInvoke<T>(this T target, Action method) where T : ISynchronizeInvoke
        {
            // Invoke blocks until the UI thread has run the delegate, and exceptions come back to
            // the caller.
            if (target.InvokeRequired)
            {
                // ReSharper disable once ExceptionNotDocumented
                target.Invoke((Delegate)method, null);
            }
            else
            {
                method();
            }
        }
        /// Checks if invoke is required and performs invoke asynchronously if required, otherwise executes method directly.
        public static void SafeInvokeAsync<T>(this T target, Action method) where T : ISynchronizeInvoke
        {
            // When already on the UI thread, the work is moved to a pool task; SafeInvoke there
            // will then marshal it back.
            if(target.InvokeRequired)
            {
                target.BeginInvoke(method, null);
            }
            else
            {
                var _ = Task.Factory.StartNew(() => SafeInvoke(target, method));
            }
        }

        /// Checks if invoke is required and performs invoke with param, otherwise executes method directly.
        public static void SafeInvoke<T, TParam>(this T target, Action<TParam> method, TParam param) where T : ISynchronizeInvoke
        {
            if (target.InvokeRequired)
            {
                // ReSharper disable once ExceptionNotDocumented
                target.Invoke((Delegate)method, new object[] { param });
            }
            else
            {
                method(param);
            }
        }
        /// Checks if invoke is required and performs invoke with param asynchronously if required, otherwise executes method directly.
        public static void SaveInvokeAsync<T, TParam>(this T target, Action<TParam> method, TParam param) where T : ISynchronizeInvoke
        {
            if (target.InvokeRequired)
            {
                // Same pattern as SafeInvokeAsync, but with one argument.
                target.BeginInvoke(method, new object[]{param});
            }
            else
            {
                var _ = Task.Factory.StartNew(() => SafeInvoke(target, method, param));
            }
        }
        /// Checks if invoke is required and performs invoke with return value, otherwise executes method directly.
        public static TResult SafeInvoke<T, TResult>(this T target, Func<TResult> method) where T : ISynchronizeInvoke
        {
            // The result is returned as object and cast back; null for a value type TResult would
            // fail at the cast.
            if (target.InvokeRequired)
            {
                // ReSharper disable once ExceptionNotDocumented
                // ReSharper disable once ExceptionNotDocumentedOptional
                return (TResult)target.Invoke((Delegate)method, null);
            }
            else
            {
                return method();
            }
        }

        /// Checks if invoke is required and performs invoke with param and return value, otherwise executes method directly.
        public static TResult SafeInvoke<T, TParam, TResult>(this T target, Func<TParam, TResult> method, TParam param)  where T : ISynchronizeInvoke
        {
            if (target.InvokeRequired)
            {
                // ReSharper disable once ExceptionNotDocumented
                // ReSharper disable once ExceptionNotDocumentedOptional
                return (TResult)target.Invoke((Delegate)method, new object[] { param });
            }
            else
            {
                return method(param);
            }
        }
    }   
}
