/*
 * Adds a cancel flag to AsyncResult<TResult>. Cancel only sets IsCanceled; it neither stops work
 * nor signals completion, so any effect depends on code that checks the flag.
 */
using System;

namespace QUADATO.Harness.Common.Asynchronous
{
    public class CancelAsyncResult< TResult > : AsyncResult< TResult >, ICancelAsyncResult
    {

        public CancelAsyncResult( AsyncCallback asyncCallback, object state, TResult result ) 
            : base( asyncCallback, state, result )
        {
        }

        public bool IsCanceled { get; private set; }

        public void Cancel()
        {
            this.IsCanceled = true;
        }
    }
}
