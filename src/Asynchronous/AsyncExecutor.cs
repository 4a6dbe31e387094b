/*
 * Runs Begin/End style asynchronous operations to completion on the calling thread. Each overload
 * calls begin with a null callback and state, wraps the returned IAsyncResult in a Task through
 * FromAsync, and reads Result. Reading Result blocks until end has run, and it rethrows any
 * failure from end wrapped in an AggregateException. The last two overloads adapt a method that
 * reports its value through an Action callback. They feed it into the Begin/End form through
 * AsyncResult<TResult>.
 */
using System;
using System.Threading.Tasks;

namespace QUADATO.Harness.Common.Asynchronous
{
    public static class AsyncExecutor
    {
        public static TResult RunOne<TResult>(IAsyncExecution<TResult> asyncExecution)
        {
            // Begin runs before FromAsync sees its result. FromAsync calls End once that
            // IAsyncResult completes, and Result blocks this thread until then.
            return Task<TResult>.Factory
                .FromAsync(asyncExecution.Begin(null, null), asyncExecution.End)
                .Result;
        }

        public static TResult RunOne<TResult>(Func<AsyncCallback, object, IAsyncResult> begin, Func<IAsyncResult, TResult> end)
        {
            return Task<TResult>.Factory
                .FromAsync(begin(null, null), end)
                .Result;
        }

        public static TResult RunOne<TResult, T1>(Func<T1, AsyncCallback, object, IAsyncResult> begin, Func<IAsyncResult, TResult> end, T1 param1)
        {
            return Task<TResult>.Factory.FromAsync(begin(param1, null, null), end).Result;
        }

        public static TResult RunOne<TResult, T1, T2>(Func<T1, T2, AsyncCallback, object, IAsyncResult> begin, Func<IAsyncResult, TResult> end, T1 param1, T2 param2)
        {
            return Task<TResult>.Factory.FromAsync(begin(param1, param2, null, null), end).Result;
        }

        public static TResult RunOne<TResult, T1, T2, T3>(Func<T1, T2, T3, AsyncCallback, object, IAsyncResult> begin, Func<IAsyncResult, TResult> end, T1 param1, T2 param2, T3 param3)
        {
            return Task<TResult>.Factory.FromAsync(begin(param1, param2, param3, null, null), end).Result;
        }

        public static TResult RunOne<TResult, T1, T2, T3, T4>(Func<T1, T2, T3, T4, AsyncCallback, object, IAsyncResult> begin, Func<IAsyncResult, TResult> end, T1 param1, T2 param2, T3 param3, T4 param4)
        {
            return Task<TResult>.Factory.FromAsync(begin(param1, param2, param3, param4, null, null), end).Result;
        }

        /// <summary>
        /// If asyncMethod never calls its callback, the AsyncResult never completes and this call
        /// blocks indefinitely.
        /// </summary>
        public static TResult RunOne<TResult>(Action<Action<TResult>> asyncMethod)
        {
            return RunOne<TResult>(
                (asyncCallback, state) =>
                {
                    // The result starts as default(TResult) and is replaced only when asyncMethod
                    // reports a value. OnCompleted then sets the wait handle and calls FromAsync's
                    // callback. This also works if asyncMethod reports before returning, because
                    // the handle is already set.
                    var managedResult = new AsyncResult<TResult>(asyncCallback, state, default(TResult));
                    asyncMethod(
                        result =>
                        {
                            managedResult.Result = result;
                            managedResult.OnCompleted();
                        });
                    return managedResult;
                },
                asyncResult =>
                {
                    // The wait handle is disposed after the value is read. Input that is not an
                    // AsyncResult<TResult> yields default(TResult).
                    using (var result = asyncResult as AsyncResult<TResult>)
                    {
                        return result == null ? default(TResult) : result.Result;
                    }
                });
        }

        public static TResult RunOne<TResult, T1>(Action<T1, Action<TResult>> asyncMethod, T1 param)
        {
            return RunOne<TResult>(
                (asyncCallback, state) =>
                {
                    var managedResult = new AsyncResult<TResult>(asyncCallback, state, default(TResult));
                    asyncMethod(
                        param,
                        result =>
                        {
                            managedResult.Result = result;
                            managedResult.OnCompleted();
                        });
                    return managedResult;
                },
                asyncResult =>
                {
                    using (var result = asyncResult as AsyncResult<TResult>)
                    {
                        return result == null ? default(TResult) : result.Result;
                    }
                });
        }
    }
}
