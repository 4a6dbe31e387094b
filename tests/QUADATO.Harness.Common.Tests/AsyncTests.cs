using System;
using QUADATO.Harness.Common.Asynchronous;
using Xunit;

namespace QUADATO.Harness.Common.Tests
{
    public class AsyncTests
    {
        private class Counter
        {
            private readonly int _start;

            public Counter(int start)
            {
                _start = start;
            }

            public IAsyncResult BeginAdd(int amount, AsyncCallback callback, object state)
                => AsyncResult<int>.BeginOperation(callback, state, () => _start + amount);

            public int EndAdd(IAsyncResult result) => AsyncResult<int>.EndOperation(result);

            public IAsyncResult BeginFail(AsyncCallback callback, object state)
                => AsyncResult<int>.BeginOperation(callback, state, () => 0);

            public int EndFail(IAsyncResult result)
            {
                AsyncResult<int>.EndOperation(result);
                throw new InvalidOperationException("no connection");
            }
        }

        [Fact]
        public void AsyncExecution_RunsWithItsArgumentsOnTheInstanceItIsBoundTo()
        {
            var first = new Counter(10);
            var execution = new AsyncExecution<int, int>(first.BeginAdd, 5, first.EndAdd);
            Assert.Equal(15, AsyncExecutor.RunOne(execution));

            execution.RebindDelegates(new Counter(100));
            Assert.Equal(105, AsyncExecutor.RunOne(execution));
            Assert.Throws<InvalidOperationException>(() => execution.RebindDelegates("no such methods"));

            var threeArgs = new AsyncExecution<int, int, int, int>((a, b, c, cb, st) => AsyncResult<int>.BeginOperation(cb, st, () => a * b * c), 2, 3, 4, AsyncResult<int>.EndOperation);
            Assert.Equal(24, AsyncExecutor.RunOne(threeArgs));
            Assert.Equal(7, AsyncExecutor.RunOne<int>(done => done(7)));
        }

        [Fact]
        public void WaitDialog_ReturnsTheResultOrRethrowsTheError()
        {
            var counter = new Counter(1);
            using (var dialog = new WaitDialog())
            {
                Assert.Equal(3, dialog.RunAsync(new AsyncExecution<int, int>(counter.BeginAdd, 2, counter.EndAdd)));
            }
            using (var dialog = new WaitDialog())
            {
                var error = Assert.Throws<InvalidOperationException>(() => dialog.RunAsync(new AsyncExecution<int>(counter.BeginFail, counter.EndFail)));
                Assert.Equal("no connection", error.Message);
            }
        }
    }
}
