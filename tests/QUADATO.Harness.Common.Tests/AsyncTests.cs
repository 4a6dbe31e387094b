/*
 * Tests for the asynchronous helpers. Begin/End pairs are wrapped in AsyncExecution objects and
 * run through AsyncExecutor.RunOne and WaitDialog.RunAsync. AsyncResult is expected to carry
 * results, and exceptions, from the work to the End call. The private Counter supplies Begin/End
 * methods whose result depends on the instance, so a rebinding shows up in the sum. Work that
 * throws is tested in a separately compiled program, because what is checked there is whether the
 * process survives.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using Microsoft.CSharp;
using QUADATO.Harness.Common.Asynchronous;
using Xunit;

namespace QUADATO.Harness.Common.Tests
{
    public class AsyncTests
    {
        /// <summary>
        /// Holds a start value so a result reveals which instance the delegates ran on: 10 + 5 = 15
        /// on one counter, 100 + 5 = 105 on the other.
        /// </summary>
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

            /// <summary>
            /// Ends the operation normally and then throws, so callers see an error raised in the
            /// End step and not in the work.
            /// </summary>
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

            // RebindDelegates is expected to move the Begin and End delegates to another object
            // that has methods of the same shape. A string has no such methods, so rebinding to
            // one throws InvalidOperationException.
            execution.RebindDelegates(new Counter(100));
            Assert.Equal(105, AsyncExecutor.RunOne(execution));
            Assert.Throws<InvalidOperationException>(() => execution.RebindDelegates("no such methods"));

            // Three arguments are multiplied by the work: 2 * 3 * 4 = 24.
            var threeArgs = new AsyncExecution<int, int, int, int>((a, b, c, cb, st) => AsyncResult<int>.BeginOperation(cb, st, () => a * b * c), 2, 3, 4, AsyncResult<int>.EndOperation);
            Assert.Equal(24, AsyncExecutor.RunOne(threeArgs));
            // This overload completes when the work calls the given callback with its result, here
            // 7.
            Assert.Equal(7, AsyncExecutor.RunOne<int>(done => done(7)));
        }

        [Fact]
        public void AsyncResult_WorkThatThrows_EndsWithoutEndingTheProcess()
        {
            // The test host outlives an exception on a pool thread, a caller's process does not:
            // the work runs in a program of its own.
            var library = typeof(AsyncResult).Assembly.Location;
            // The unique name keeps repeated runs from clashing. The file sits next to the library
            // so the program can load the library from its own folder.
            var exe = Path.Combine(Path.GetDirectoryName(library), "asyncfail-" + Guid.NewGuid().ToString("N") + ".exe");
            var options = new CompilerParameters(new[] { "System.dll", library }, exe) { GenerateExecutable = true };
            // The program starts two operations that throw. The test expects EndOperation to
            // return 0 for the one without an argument, and to raise FormatException for the parse
            // of "not a number". The pause gives a pool thread time to end the process if an
            // exception escaped there. The exit code is 42 only when all of this holds.
            var compiled = new CSharpCodeProvider().CompileAssemblyFromSource(options, @"
                using QUADATO.Harness.Common.Asynchronous;
                static class Program
                {
                    static int Main()
                    {
                        var noArgument = AsyncResult<int>.BeginOperation(null, null, () => { throw new System.InvalidOperationException(); });
                        var withArgument = AsyncResult<string, int>.BeginOperation(null, null, int.Parse, ""not a number"");
                        int result = AsyncResult<int>.EndOperation(noArgument);
                        try
                        {
                            AsyncResult<string, int>.EndOperation(withArgument);
                            return 1;
                        }
                        catch (System.FormatException)
                        {
                        }
                        System.Threading.Thread.Sleep(500);
                        return result == 0 ? 42 : 1;
                    }
                }");
            Assert.Empty(compiled.Errors);
            // Under Mono the executable is started through the mono launcher with its quoted path
            // as the argument; otherwise it runs directly.
            var mono = Type.GetType("Mono.Runtime") != null;
            var start = new ProcessStartInfo(mono ? "mono" : exe, mono ? "\"" + exe + "\"" : "") { UseShellExecute = false };
            using (var program = Process.Start(start))
            {
                // Waits up to 30 seconds; an exit code of 42 means every check inside the program
                // passed.
                Assert.True(program.WaitForExit(30000));
                Assert.Equal(42, program.ExitCode);
            }
            File.Delete(exe);
        }

        [Fact]
        public void WaitDialog_ReturnsTheResultOrRethrowsTheError()
        {
            var counter = new Counter(1);
            using (var dialog = new WaitDialog())
            {
                // 1 + 2 = 3 is expected to come back through the dialog.
                Assert.Equal(3, dialog.RunAsync(new AsyncExecution<int, int>(counter.BeginAdd, 2, counter.EndAdd)));
            }
            using (var dialog = new WaitDialog())
            {
                // The exception thrown in EndFail is expected to reach the caller of RunAsync with
                // its message unchanged.
                var error = Assert.Throws<InvalidOperationException>(() => dialog.RunAsync(new AsyncExecution<int>(counter.BeginFail, counter.EndFail)));
                Assert.Equal("no connection", error.Message);
            }
        }
    }
}
