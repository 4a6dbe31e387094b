using System;
using System.Threading;

namespace QUADATO.Harness.Common.Asynchronous
{
    /// <summary>
    /// IAsyncResult backed by a ManualResetEvent. Completion is reported only through OnCompleted
    /// and never counts as synchronous.
    /// </summary>
    public abstract class AsyncResult : IAsyncResult, IDisposable
    {
        #region Instance Variables

        protected AsyncCallback asyncCallback;

        protected object state;

        private ManualResetEvent manualResetEvent;

        #endregion

        #region Instance Properties

        public object AsyncState
        {
            get { return this.state; }
        }

        public WaitHandle AsyncWaitHandle
        {
            get { return this.manualResetEvent; }
        }

        public bool CompletedSynchronously
        {
            get { return false; }
        }

        public bool IsCompleted
        {
            get { return this.manualResetEvent.WaitOne(0, false); }
        }

        #endregion

        #region Constructors and Destructors

        public AsyncResult(AsyncCallback asyncCallback, object state)
        {
            this.asyncCallback = asyncCallback;
            this.state = state;
            this.manualResetEvent = new ManualResetEvent(false);
        }

        #endregion

        #region Instance Methods

        /// <summary>
        /// The handle is set before the callback runs, so a callback that calls End finds the
        /// operation complete and does not block.
        /// </summary>
        public void OnCompleted()
        {
            // Mark our async result as being completed
            this.manualResetEvent.Set();

            // If there was an asynchronous callback specified, call it
            if (this.asyncCallback != null)
            {
                this.asyncCallback(this);
            }
        }

        /// <summary>
        /// After Dispose the wait handle is null, so AsyncWaitHandle and IsCompleted must not be
        /// used again.
        /// </summary>
        public void Dispose()
        {
            // Release any resources associated with our async result
            this.manualResetEvent.Close();
            this.manualResetEvent = null;
            this.state = null;
            this.asyncCallback = null;
        }

        #endregion
    }

    /// <summary>
    /// Result carrier. Queued work fills the WorkFunction by running it; a direct result is stored
    /// up front.
    /// </summary>
    public class AsyncResult<TResult> : AsyncResult
    {
        private class WorkFunction
        {
            #region Instance Variables

            private readonly Func<TResult> workFunction;

            #endregion

            #region Instance Properties

            public TResult Result { get; set; }

            #endregion

            #region Constructors and Destructors

            public WorkFunction(Func<TResult> workFunction)
            {
                this.workFunction = workFunction;
            }

            #endregion

            #region Instance Methods

            public void ComputerResult()
            {
                this.Result = this.workFunction();
            }

            #endregion
        }

        private WorkFunction workFunction;

        /// <summary>
        /// Setting Result swaps in a WorkFunction that already holds the value; AsyncExecutor sets
        /// it before calling OnCompleted.
        /// </summary>
        public TResult Result
        {
            get
            {
                return this.workFunction.Result;
            }
            set
            {
                this.workFunction = new WorkFunction(() => value)
                {
                    Result = value
                };
            }
        }


        private AsyncResult(AsyncCallback asyncCallback, object state, WorkFunction workFunction)
            : base(asyncCallback, state)
        {
            this.workFunction = workFunction;
        }

        /// <summary>
        /// Creates an already-resolved carrier. It is not queued, so completion still needs an
        /// explicit OnCompleted call.
        /// </summary>
        public AsyncResult(AsyncCallback asyncCallback, object state, TResult result)
            : base(asyncCallback, state)
        {
            this.workFunction = new WorkFunction(() => result)
            {
                Result = result
            };
        }

        protected void DoWork(object asyncResult)
        {
            // We're expecting the result to be an instance variable of this class
            if (asyncResult as AsyncResult<TResult> == this)
            {
                // An exception from the function is dropped here, on the pool thread, and completion
                // is still signalled, so a waiting EndOperation returns, with Result left at
                // default(TResult).
                try
                {
                    this.workFunction.ComputerResult();
                }
                catch (Exception)
                {
                }
                finally
                {
                    // Mark our async result as being completed
                    this.OnCompleted();
                }
            }
        }

        /// <summary>
        /// Returns at once. The function runs on a thread-pool thread, and the callback, if any,
        /// runs there after completion.
        /// </summary>
        public static IAsyncResult BeginOperation(AsyncCallback callback, object state, Func<TResult> workFunction)
        {
            AsyncResult<TResult> asyncResult =
                new AsyncResult<TResult>(callback, state, new WorkFunction(workFunction));

            // queue the operation to thread pool
            ThreadPool.QueueUserWorkItem(asyncResult.DoWork, asyncResult);

            return asyncResult;
        }

        /// <summary>
        /// Call once per operation: the result is disposed after reading, so a second call on the
        /// same IAsyncResult fails on the released handle.
        /// </summary>
        public static TResult EndOperation(IAsyncResult asyncResult)
        {
            if (!(asyncResult is AsyncResult<TResult>))
            {
                throw new ArgumentException("Passed argument is not of correct type.", "asyncResult");
            }

            using (var asyncResult2 = asyncResult as AsyncResult<TResult>)
            {
                // This class has its own implementation of an IAsyncResult; wait on it to complete
                asyncResult2.AsyncWaitHandle.WaitOne();

                // Fetch the result from the completed async operation
                return asyncResult2.Result;
            }
        }
    }

    /// <summary>
    /// Same pattern as AsyncResult&lt;TResult&gt;, with one input argument captured at begin time
    /// and no way to set Result afterwards.
    /// </summary>
    public class AsyncResult<T, TResult>:AsyncResult
    {
        public class WorkFunction
        {

            #region Instance Variables

            private readonly Func<T, TResult> workFunction;

            #endregion

            #region Instance Properties

            public TResult Result { get; set; }

            public T Parameter { get; private set; }

            #endregion

            #region Constructors and Destructors

            public WorkFunction(Func<T, TResult> workFunction, T inputParameter)
            {
                this.workFunction = workFunction;
                this.Parameter = inputParameter;
            }

            #endregion

            #region Instance Methods

            public void ComputerResult()
            {
                this.Result = this.workFunction(Parameter);
            }

            #endregion
        }

        #region Instance Variables

        private readonly WorkFunction workFunction;

        private Exception error;

        #endregion

        #region Instance Properties

        public TResult Result
        {
            get { return this.workFunction.Result; }
        }

        #endregion

        #region Constructors and Destructors

        private AsyncResult(AsyncCallback asyncCallback, object state, WorkFunction workFunction)
            : base(asyncCallback, state)
        {
            this.workFunction = workFunction;
        }

        #endregion

        #region Instance Methods

        protected void DoWork(object asyncResult)
        {
            // We're expecting the result to be an instance variable of this class
            if (asyncResult as AsyncResult<T, TResult> == this)
            {
                // An exception from the function is kept for EndOperation, which throws it to the
                // caller.
                try
                {
                    this.workFunction.ComputerResult();
                }
                catch (Exception e)
                {
                    this.error = e;
                }
                finally
                {
                    // Mark our async result as being completed
                    this.OnCompleted();
                }
            }
        }

        /// <summary>
        /// param is kept in the WorkFunction and passed to workFunction on the pool thread.
        /// </summary>
        public static IAsyncResult BeginOperation(AsyncCallback callback, object state, Func<T, TResult> workFunction, T param)
        {
            AsyncResult<T, TResult> asyncResult =
                new AsyncResult<T, TResult>(callback, state, new WorkFunction(workFunction, param));

            // queue the operation to thread pool
            ThreadPool.QueueUserWorkItem(asyncResult.DoWork, asyncResult);

            return asyncResult;
        }

        public static TResult EndOperation(IAsyncResult asyncResult)
        {
            if (!(asyncResult is AsyncResult<T, TResult>))
            {
                throw new ArgumentException("Passed argument is not of correct type.", "asyncResult");
            }

            using (var asyncResult2 = asyncResult as AsyncResult<T, TResult>)
            {
                // This class has its own implementation of an IAsyncResult; wait on it to complete
                asyncResult2.AsyncWaitHandle.WaitOne();

                if (asyncResult2.error != null)
                {
                    throw asyncResult2.error;
                }

                // Fetch the result from the completed async operation
                return asyncResult2.Result;
            }

        }

        #endregion
    }
}
