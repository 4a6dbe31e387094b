/*
 * Extends IAsyncResult so a pending operation can be canceled and queried.
 */
using System;

namespace QUADATO.Harness.Common.Asynchronous
{
    public interface ICancelAsyncResult : IAsyncResult
    {
        bool IsCanceled { get; }

        void Cancel();
    }
}
