/*
 * Wraps a Begin/End asynchronous method pair together with three fixed arguments, so that callers
 * can start and finish the operation through IAsyncExecution without knowing those arguments.
 * Begin passes the stored arguments, plus the caller's callback and state, to the begin delegate.
 * End hands the IAsyncResult to the end delegate. RebindDelegates points both delegates at
 * matching methods on another object and keeps the stored arguments. ExecutionState is stored and
 * exposed, but none of these methods reads it.
 */
using System;
using QUADATO.Harness.Common.Interfaces;
using QUADATO.Harness.Common.Persistence.Reflection;

namespace QUADATO.Harness.Common.Asynchronous
{
    public class AsyncExecution<T1, T2, T3, TResult> : IAsyncExecution<TResult>, IRebindable
    {
        private Func<T1, T2, T3, AsyncCallback, object, IAsyncResult> begin;
        private T1 parameter1;
        private T2 parameter2;
        private T3 parameter3;
        private Func<IAsyncResult, TResult> end;

        public object ExecutionState { get; set; }

        public AsyncExecution(Func<T1, T2, T3, AsyncCallback, object, IAsyncResult> begin, T1 parameter1, T2 parameter2, T3 parameter3, Func<IAsyncResult, TResult> end)
            : this(begin, parameter1, parameter2, parameter3, end, null)
        {
        }

        public AsyncExecution(Func<T1, T2, T3, AsyncCallback, object, IAsyncResult> begin, T1 parameter1, T2 parameter2, T3 parameter3, Func<IAsyncResult, TResult> end, object executionState)
        {
            this.begin = begin;
            this.end = end;
            this.parameter1 = parameter1;
            this.parameter2 = parameter2;
            this.parameter3 = parameter3;
            this.ExecutionState = executionState;
        }

        public void RebindDelegates(object anotherInstance)
        {
            if (anotherInstance == null)
            {
                throw new ArgumentNullException("anotherInstance");
            }

            var anotherBeginMethod = anotherInstance.GetType().FindCompatibleMethod(this.begin.Method);
            var anotherEndMethod = anotherInstance.GetType().FindCompatibleMethod(this.end.Method);

            // Both lookups must succeed before either delegate is replaced, so a failed lookup
            // leaves the old delegates in place and throws.
            if (anotherBeginMethod != null && anotherEndMethod != null)
            {
                // CreateDelegate binds the found method to anotherInstance as its target, so later
                // Begin and End calls run against that object instead of the original one.
                this.begin = (Func<T1, T2, T3, AsyncCallback, object, IAsyncResult>)Delegate.CreateDelegate(typeof(Func<T1, T2, T3, AsyncCallback, object, IAsyncResult>), anotherInstance, anotherBeginMethod);
                this.end = (Func<IAsyncResult, TResult>)Delegate.CreateDelegate(typeof(Func<IAsyncResult, TResult>), anotherInstance, anotherEndMethod);
            }
            else
            {
                throw new InvalidOperationException("Cannot find compatible methods in given object type.");
            }
        }

        public IAsyncResult Begin(AsyncCallback asyncCallback, object state)
        {
            return this.begin(this.parameter1, this.parameter2, this.parameter3, asyncCallback, state);
        }

        public TResult End(IAsyncResult asyncResult)
        {
            return this.end(asyncResult);
        }

        /// <summary>
        /// The non-generic interface member returns the typed result as object, for callers that
        /// only hold an IAsyncExecution.
        /// </summary>
        object IAsyncExecution.End(IAsyncResult asyncResult)
        {
            return this.End(asyncResult);
        }
    }
}
