using System;
using System.Reflection;
using QUADATO.Harness.Common.Interfaces;
using QUADATO.Harness.Common.Persistence.Reflection;

namespace QUADATO.Harness.Common.Asynchronous
{
    /// <summary>
    /// <para>Implementation of <see cref="IAsyncExecution{TResult}"/> for standard asynchronous operation.</para>
    /// </summary>
    /// <typeparam name="TResult">Type of execution result. </typeparam>
    public class AsyncExecution<TResult> : IAsyncExecution<TResult>, IAsyncExecution, IRebindable
    {
        #region Variables

        /// <summary>
        /// Captured at construction and replaced only by RebindDelegates, so Begin and End always
        /// call whichever target was bound last.
        /// </summary>
        private Func<AsyncCallback, object, IAsyncResult> begin;
        private Func<IAsyncResult, TResult> end;

        #endregion

        #region Products

        /// <summary>
        /// Gets or sets additional explicit information about asynchronous execution.
        /// </summary>
        public object ExecutionState { get; set; }

        /// <summary>
        /// Creates a new instance of <see cref="AsyncExecution"/> class.
        /// </summary>
        /// <param name="begin">Delegate to begin method of asynchronous operation.</param>
        /// <param name="end">Delegate to end method of asynchronous operation.</param>
        public AsyncExecution(Func<AsyncCallback, object, IAsyncResult> begin, Func<IAsyncResult, TResult> end)
            : this(begin, end, null)
        {
        }

        /// <summary>
        /// Creates a new instance of <see cref="AsyncExecution"/> class.
        /// </summary>
        /// <param name="begin">Delegate to begin method of asynchronous operation.</param>
        /// <param name="end">Delegate to end method of asynchronous operation.</param>
        /// <param name="executionState">Additional explicit information about asynchronous execution.</param>
        public AsyncExecution(Func<AsyncCallback, object, IAsyncResult> begin, Func<IAsyncResult, TResult> end, object executionState)
        {
            // Arguments are stored without null checks; a null begin or end only fails later, when
            // Begin, End or RebindDelegates uses it.
            this.begin = begin;
            this.end = end;
            this.ExecutionState = executionState;
        }

        #endregion

        #region Delegates rebinding

        /// <summary>
        /// Rebinds <see cref="Begin"/> and <see cref="End"/> delegates to new instance.
        /// </summary>
        /// <param name="anotherInstance">New instance.</param>
        public void RebindDelegates(object anotherInstance)
        {
            // Checked first because GetType below would otherwise throw NullReferenceException
            // instead of ArgumentNullException.
            if (anotherInstance == null)
                throw new ArgumentNullException("anotherInstance");

            // Both lookups run before either field is assigned, so a missing method throws below
            // and leaves both current delegates in place. The search is keyed on the method each
            // delegate currently targets, not on the delegate type.
            MethodInfo beginMethod = anotherInstance.GetType().FindCompatibleMethod(this.begin.Method);
            MethodInfo endMethod = anotherInstance.GetType().FindCompatibleMethod(this.end.Method);

            // Begin and End must move together; rebinding only one would let End receive an
            // IAsyncResult from a Begin on another object.
            if (beginMethod != null && endMethod != null)
            {
                // Binding to anotherInstance as the target; CreateDelegate throws
                // ArgumentException if the found method cannot be bound to this delegate type.
                this.begin = (Func<AsyncCallback, object, IAsyncResult>)Delegate.CreateDelegate(typeof(Func<AsyncCallback, object, IAsyncResult>), anotherInstance, beginMethod);
                this.end = (Func<IAsyncResult, TResult>)Delegate.CreateDelegate(typeof(Func<IAsyncResult, TResult>), anotherInstance, endMethod);
            }
            else
                throw new InvalidOperationException("Cannot find compatible methods in given object type.");
        }

        #endregion

        #region IAsyncExecution<TResult> implementation

        /// <summary>
        /// Begins asynchronous operation.
        /// </summary>
        /// <param name="asyncCallback">Callback invoked in completion of given asynchronous operation.</param>
        /// <param name="state">User data for given asynchronous operation.</param>
        /// <returns>Implementation of <see cref="IAsyncResult"/> that can be used for checking progress, results or cancelation of given operation.</returns>
        public IAsyncResult Begin(AsyncCallback asyncCallback, object state)
        {
            // The callback and state pass through unchanged; the IAsyncResult returned is the one
            // End expects.
            return this.begin(asyncCallback, state);
        }

        /// <summary>
        /// Ends given asynchronous operation.
        /// </summary>
        /// <param name="asyncResult">Given asynchronous operation result.</param>
        /// <returns>Asynchronous execution result when given operation is completed; otherwise <c>null</c> or <c>default(TResult)</c>.</returns>
        public TResult End(IAsyncResult asyncResult)
        {
            // End calls whatever end delegate is bound now, so an IAsyncResult from a Begin issued
            // before RebindDelegates reaches the new target's end method.
            return this.end(asyncResult);
        }

        /// <summary>
        /// Ends given asynchronous operation.
        /// </summary>
        /// <param name="asyncResult">Given asynchronous operation result.</param>
        /// <returns>Asynchronous execution result when given operation is completed; otherwise <c>null</c> or <c>default(TResult)</c>.</returns>
        object IAsyncExecution.End(IAsyncResult asyncResult)
        {
            // Non-generic interface entry point; a value-type TResult is boxed here.
            return this.End(asyncResult);
        }

        #endregion
    }

    /// <summary>
    /// <para>Implementation of <see cref="IAsyncExecution{TResult}"/> for asynchronous operation with one parameter.</para>
    /// </summary>
    /// <typeparam name="T">Type of action parameter.</typeparam>
    /// <typeparam name="TResult">Type of execution result. </typeparam>
    public class AsyncExecution<T, TResult> : IAsyncExecution<TResult>, IAsyncExecution, IRebindable
    {
        #region Variables

        /// <summary>
        /// Unlike the parameterless variant, the begin delegate takes the operation argument ahead
        /// of callback and state.
        /// </summary>
        private Func<T, AsyncCallback, object, IAsyncResult> begin;
        /// <summary>
        /// Fixed for the instance's lifetime and passed to every Begin call; for a reference type,
        /// later changes to that object show up in later calls.
        /// </summary>
        private T parameter;
        private Func<IAsyncResult, TResult> end;

        #endregion

        #region Products

        /// <summary>
        /// Gets or sets additional explicit information about asynchronous execution.
        /// </summary>
        public object ExecutionState { get; set; }

        /// <summary>
        /// Creates a new instance of <see cref="AsyncExecution{T}"/> class.
        /// </summary>
        /// <param name="begin">Delegate to begin method of asynchronous operation.</param>
        /// <param name="parameter">Parameter action.</param>
        /// <param name="end">Delegate to end method of asynchronous operation.</param>
        public AsyncExecution(Func<T, AsyncCallback, object, IAsyncResult> begin, T parameter, Func<IAsyncResult, TResult> end)
            : this(begin, parameter, end, null)
        {
        }

        /// <summary>
        /// Creates a new instance of <see cref="AsyncExecution{T}"/> class.
        /// </summary>
        /// <param name="begin">Delegate to begin method of asynchronous operation.</param>
        /// <param name="parameter">Parameter action.</param>
        /// <param name="end">Delegate to end method of asynchronous operation.</param>
        /// <param name="executionState">Additional explicit information about asynchronous execution.</param>
        public AsyncExecution(Func<T, AsyncCallback, object, IAsyncResult> begin, T parameter, Func<IAsyncResult, TResult> end, object executionState)
        {
            this.begin = begin;
            this.end = end;
            // ExecutionState is not passed to begin; callers pass their own state to Begin.
            this.parameter = parameter;
            this.ExecutionState = executionState;
        }

        #endregion

        #region Delegates rebinding

        /// <summary>
        /// Rebinds <see cref="Begin"/> and <see cref="End"/> delegates to new instance.
        /// </summary>
        /// <param name="anotherInstance">New instance.</param>
        public void RebindDelegates(object anotherInstance)
        {
            // Same rebinding rules as the parameterless variant; the stored parameter is kept and
            // passed to the new target.
            if (anotherInstance == null)
                throw new ArgumentNullException("anotherInstance");

            // Lookups run before assignment, so a failure leaves both delegates bound to the old
            // target.
            MethodInfo beginMethod = anotherInstance.GetType().FindCompatibleMethod(this.begin.Method);
            MethodInfo endMethod = anotherInstance.GetType().FindCompatibleMethod(this.end.Method);

            if (beginMethod != null && endMethod != null)
            {
                // The four-argument delegate type must match the found method's signature, or
                // CreateDelegate throws.
                this.begin = (Func<T, AsyncCallback, object, IAsyncResult>)Delegate.CreateDelegate(typeof(Func<T, AsyncCallback, object, IAsyncResult>), anotherInstance, beginMethod);
                this.end = (Func<IAsyncResult, TResult>)Delegate.CreateDelegate(typeof(Func<IAsyncResult, TResult>), anotherInstance, endMethod);
            }
            else
                throw new InvalidOperationException("Cannot find compatible methods in given object type.");
        }

        #endregion

        #region IAsyncExecution<TResult> Members

        /// <summary>
        /// Begins asynchronous operation.
        /// </summary>
        /// <param name="asyncCallback">Callback invoked in completion of given asynchronous operation.</param>
        /// <param name="state">User data for given asynchronous operation.</param>
        /// <returns>Implementation of <see cref="IAsyncResult"/> that can be used for checking progress, results or cancelation of given operation.</returns>
        public IAsyncResult Begin(AsyncCallback asyncCallback, object state)
        {
            // The stored argument goes first, ahead of callback and state, in the order of the
            // begin delegate's parameters.
            return this.begin(this.parameter, asyncCallback, state);
        }

        /// <summary>
        /// Ends given asynchronous operation.
        /// </summary>
        /// <param name="asyncResult">Given asynchronous operation result.</param>
        /// <returns>Asynchronous execution result when given operation is completed; otherwise <c>null</c> or <c>default(TResult)</c>.</returns>
        public TResult End(IAsyncResult asyncResult)
        {
            // The IAsyncResult must come from Begin on this instance's current binding.
            return this.end(asyncResult);
        }

        /// <summary>
        /// Ends given asynchronous operation.
        /// </summary>
        /// <param name="asyncResult">Given asynchronous operation result.</param>
        /// <returns>Asynchronous execution result when given operation is completed; otherwise <c>null</c> or <c>default(TResult)</c>.</returns>
        object IAsyncExecution.End(IAsyncResult asyncResult)
        {
            return this.End(asyncResult);
        }

        #endregion
    }

    /// <summary>
    /// <para>Implementation of <see cref="IAsyncExecution{TResult}"/> for asynchronous operation with two parameter.</para>
    /// </summary>
    /// <typeparam name="T1">Type of first action parameter.</typeparam>
    /// <typeparam name="T2">Type of second action parameter.</typeparam>
    /// <typeparam name="TResult">Type of execution result. </typeparam>
    public class AsyncExecution<T1, T2, TResult> : IAsyncExecution<TResult>, IAsyncExecution, IRebindable
    {
        #region Variables

        /// <summary>
        /// Begin arguments are T1, T2, callback, state in that order; the stored parameters fill
        /// the first two.
        /// </summary>
        private Func<T1, T2, AsyncCallback, object, IAsyncResult> begin;
        /// <summary>
        /// Both parameters are fixed at construction and reused unchanged on every Begin call.
        /// </summary>
        private T1 parameter1;
        private T2 parameter2;
        private Func<IAsyncResult, TResult> end;

        #endregion

        #region Products

        /// <summary>
        /// Gets or sets additional explicit information about asynchronous execution.
        /// </summary>
        public object ExecutionState { get; set; }

        /// <summary>
        /// Creates a new instance of <see cref="AsyncExecution{T1, T2}"/> class.
        /// </summary>
        /// <param name="begin">Delegate to begin method of asynchronous operation.</param>
        /// <param name="parameter1">First action parameter.</param>
        /// <param name="parameter2">Second action parameter.</param>
        /// <param name="end">Delegate to end method of asynchronous operation.</param>
        public AsyncExecution(Func<T1, T2, AsyncCallback, object, IAsyncResult> begin, T1 parameter1, T2 parameter2, Func<IAsyncResult, TResult> end)
            : this(begin, parameter1, parameter2, end, null)
        {
        }

        /// <summary>
        /// Creates a new instance of <see cref="AsyncExecution{T1, T2}"/> class.
        /// </summary>
        /// <param name="begin">Delegate to begin method of asynchronous operation.</param>
        /// <param name="parameter1">First action parameter.</param>
        /// <param name="parameter2">Second action parameter.</param>
        /// <param name="end">Delegate to end method of asynchronous operation.</param>
        /// <param name="executionState">Additional explicit information about asynchronous execution.</param>
        public AsyncExecution(Func<T1, T2, AsyncCallback, object, IAsyncResult> begin, T1 parameter1, T2 parameter2, Func<IAsyncResult, TResult> end, object executionState)
        {
            this.begin = begin;
            this.end = end;
            this.parameter1 = parameter1;
            this.parameter2 = parameter2;
            // ExecutionState is kept for callers only; Begin never passes it on.
            this.ExecutionState = executionState;
        }

        #endregion

        #region Delegates rebinding

        /// <summary>
        /// Rebinds <see cref="Begin"/> and <see cref="End"/> delegates to new instance.
        /// </summary>
        /// <param name="anotherInstance">New instance.</param>
        public void RebindDelegates(object anotherInstance)
        {
            // Same rebinding contract as the other variants: both methods must be found, or
            // nothing changes.
            if (anotherInstance == null)
                throw new ArgumentNullException("anotherInstance");

            // The lookup uses the runtime type of anotherInstance, not a declared type.
            MethodInfo beginMethod = anotherInstance.GetType().FindCompatibleMethod(this.begin.Method);
            MethodInfo endMethod = anotherInstance.GetType().FindCompatibleMethod(this.end.Method);

            if (beginMethod != null && endMethod != null)
            {
                // CreateDelegate throws if the found method cannot bind to the five-argument
                // delegate type.
                this.begin = (Func<T1, T2, AsyncCallback, object, IAsyncResult>)Delegate.CreateDelegate(typeof(Func<T1, T2, AsyncCallback, object, IAsyncResult>), anotherInstance, beginMethod);
                this.end = (Func<IAsyncResult, TResult>)Delegate.CreateDelegate(typeof(Func<IAsyncResult, TResult>), anotherInstance, endMethod);
            }
            else
                throw new InvalidOperationException("Cannot find compatible methods in given object type.");
        }

        #endregion

        #region IAsyncExecution<TResult> Members

        /// <summary>
        /// Begins asynchronous operation.
        /// </summary>
        /// <param name="asyncCallback">Callback invoked in completion of given asynchronous operation.</param>
        /// <param name="state">User data for given asynchronous operation.</param>
        /// <returns>Implementation of <see cref="IAsyncResult"/> that can be used for checking progress, results or cancelation of given operation.</returns>
        public IAsyncResult Begin(AsyncCallback asyncCallback, object state)
        {
            // The stored parameters are passed positionally; swapping them requires T1 and T2 to
            // be swapped in the begin delegate too.
            return this.begin(this.parameter1, this.parameter2, asyncCallback, state);
        }

        /// <summary>
        /// Ends given asynchronous operation.
        /// </summary>
        /// <param name="asyncResult">Given asynchronous operation result.</param>
        /// <returns>Asynchronous execution result when given operation is completed; otherwise <c>null</c> or <c>default(TResult)</c>.</returns>
        public TResult End(IAsyncResult asyncResult)
        {
            return this.end(asyncResult);
        }

        /// <summary>
        /// Ends given asynchronous operation.
        /// </summary>
        /// <param name="asyncResult">Given asynchronous operation result.</param>
        /// <returns>Asynchronous execution result when given operation is completed; otherwise <c>null</c> or <c>default(TResult)</c>.</returns>
        object IAsyncExecution.End(IAsyncResult asyncResult)
        {
            // A value-type TResult is boxed when reached through the non-generic interface.
            return this.End(asyncResult);
        }

        #endregion
    }
}
