/*
 * Begin/End pair for an asynchronous operation: End takes the IAsyncResult from Begin and returns
 * the result, typed in the generic form.
 */
using System;

namespace QUADATO.Harness.Common.Asynchronous
{
    public interface IAsyncExecution
    {
        object ExecutionState { get; set; }

        IAsyncResult Begin(AsyncCallback asyncCallback, object state);

        object End(IAsyncResult asyncResult);
    }

    public interface IAsyncExecution<TResult> : IAsyncExecution
    {
        new TResult End(IAsyncResult asyncResult);
    }
}
