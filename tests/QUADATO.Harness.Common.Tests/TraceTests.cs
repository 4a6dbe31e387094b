/*
 * Tests the typed trace layer. Entries with an optional activity reach TraceListener<T> subclasses
 * either from the Trace singleton or from a plain TraceSource, and a typed filter answers the
 * untyped TraceFilter call. LangTrace takes its texts from LRS, and the LogServer listener sends
 * log text to TCP clients and frees its port on Dispose. Listeners added to the singleton or to
 * Trace.Listeners are removed in finally blocks because both are process-wide.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using QUADATO.Harness.Common.Trace;
using Xunit;
using TraceEventType = QUADATO.Harness.Common.Trace.TraceEventType;

namespace QUADATO.Harness.Common.Tests
{
    public class TraceTests
    {
        /// <summary>
        /// Records each entry as its event type and text and keeps the activity of the latest call;
        /// the plain Write overloads do nothing.
        /// </summary>
        private class Collector<T> : TraceListener<T> where T : struct
        {
            public readonly List<string> Lines = new List<string>();
            public T? Activity { get; private set; }

            public override void TraceInfo(TraceEventCache eventCache, string source, T? activityInfo, System.Diagnostics.TraceEventType eventType, IEnumerable<T> infos)
            {
                // Overwritten on every call, so it shows only the activity passed with the latest
                // entries.
                Activity = activityInfo;
                Lines.AddRange(infos.Select(i => eventType + " " + i));
            }

            public override void Write(string message) { }
            public override void WriteLine(string message) { }
        }

        private class WarningsOnly : TraceFilter<Trace.Trace.TraceInfo>
        {
            public override bool ShouldTrace(TraceEventCache cache, string source, System.Diagnostics.TraceEventType eventType,
                Trace.Trace.TraceInfo? activityInfo, IEnumerable<Trace.Trace.TraceInfo> infos)
            {
                return infos.Any(i => i.ToString().StartsWith("warn"));
            }
        }

        [Fact]
        public void Trace_DeliversTypedEntriesToListenersAndFilters()
        {
            var listener = new Collector<Trace.Trace.TraceInfo>();
            Trace.Trace.Instance.RegisterListener(listener);
            try
            {
                Trace.Trace.Instance.TraceEvent(TraceEventType.Warning, "pump {0} hot", 2);
                // TraceActivity brackets the events of its action with Start and Stop entries
                // named after the activity.
                Trace.Trace.Instance.TraceActivity(() => Trace.Trace.Instance.TraceEvent(TraceEventType.Information, "inside"), "job");
                Assert.Equal(new[] { "Warning pump 2 hot", "Start job", "Information inside", "Stop job" }, listener.Lines);
                // The last entry recorded, Stop, comes with no activity.
                Assert.Null(listener.Activity);

                // An activity that throws still ends: Stop is traced and later events are outside it.
                Assert.Throws<InvalidOperationException>(() => Trace.Trace.Instance.TraceActivity(() => throw new InvalidOperationException(), "failing"));
                Trace.Trace.Instance.TraceEvent(TraceEventType.Information, "after");
                // Skip(4) passes over the four entries from the first part of the test.
                Assert.Equal(new[] { "Start failing", "Stop failing", "Information after" }, listener.Lines.Skip(4));
                Assert.Null(listener.Activity);
            }
            finally
            {
                Trace.Trace.Instance.UnregisterListener(listener);
            }

            var viaSource = new Collector<Trace.Trace.TraceInfo>();
            var source = new TraceSource("typed", SourceLevels.All);
            source.Listeners.Add(viaSource);
            var job = new Trace.Trace.TraceInfo { messageOrFormat = "job" };
            var warn = new Trace.Trace.TraceInfo { messageOrFormat = "warn a" };
            var note = new Trace.Trace.TraceInfo { messageOrFormat = "note b" };
            // The first data item becomes the activity, and the rest, including the items of the
            // nested array, become the entries.
            source.TraceData(System.Diagnostics.TraceEventType.Warning, 1, job, warn, new[] { note });
            Assert.Equal(new[] { "Warning warn a", "Warning note b" }, viaSource.Lines);
            Assert.Equal("job", viaSource.Activity.ToString());

            // The untyped call that a TraceSource makes before handing data to a listener.
            var filter = new WarningsOnly();
            // The base class hands the untyped data, job then warn, to the typed ShouldTrace.
            // WarningsOnly passes because "warn a" starts with "warn", and rejects the call that
            // carries only "note b".
            Assert.True(filter.ShouldTrace(null, "typed", System.Diagnostics.TraceEventType.Warning, 1, null, null, null, new object[] { job, warn }));
            Assert.False(filter.ShouldTrace(null, "typed", System.Diagnostics.TraceEventType.Warning, 2, null, null, null, new object[] { job, note }));
        }

        [Fact]
        public void LangTrace_TextsComeFromLRS()
        {
            // Registers the text that LangTrace looks up by namespace "TraceTexts" and key
            // "pumpHot".
            Translations.AddStrings("TraceTexts", ("pumpHot", "Pump {0} is hot", "Pumpe {0} ist heiß"));
            var listener = new Collector<LangTrace.TraceInfo>();
            LangTrace.Instance.RegisterListener(listener);
            try
            {
                // The key is found, so the LRS text replaces the default and 3 fills its
                // placeholder.
                LangTrace.Instance.TraceEvent(TraceEventType.Error, "TraceTexts", "pumpHot", "default {0}", 3);
                // There is no text for "missing", so the given default is used.
                LangTrace.Instance.TraceEvent(TraceEventType.Error, "TraceTexts", "missing", "default text");
                Assert.Equal(new[] { "Error Pump 3 is hot", "Error default text" }, listener.Lines);
            }
            finally
            {
                LangTrace.Instance.UnregisterListener(listener);
            }
        }

        [Fact]
        public void LogServer_FreesItsPortAtDispose()
        {
            // Port is read after Dispose to bind a probe listener to the same port.
            var server = new LogServer();
            server.StartServer();
            server.Dispose();
            // A stopped listener leaves the port free; the wait allows for a socket close that lags
            // (a process started at that moment holds the socket for a short while).
            var probe = new TcpListener(System.Net.IPAddress.Loopback, server.Port);
            // Retries binding for up to 5000 ms; success shows that the server no longer holds the
            // port.
            Assert.True(System.Threading.SpinWait.SpinUntil(() =>
            {
                try { probe.Start(); return true; } catch (SocketException) { return false; }
            }, 5000));
            probe.Stop();
            // Trace that arrives after Dispose is dropped, not thrown at the caller.
            server.WriteLine("after dispose");
        }

        [Fact]
        public void Log_ReachesTraceListenersAndLogServerClients()
        {
            var cache = new CachingTraceListener();
            var server = new LogServer();
            System.Diagnostics.Trace.Listeners.Add(cache);
            System.Diagnostics.Trace.Listeners.Add(server);
            try
            {
                Log.Write("plain {0}", 1);
                // A brace that would break string.Format comes through as literal text after the
                // "Warning: " prefix.
                Log.Warn("{ not a format");
                // Verbose output stays out at the standard level.
                Log.WriteVerbose("hidden at the standard level");
                var text = cache.CurrentContent;
                Assert.Contains("plain 1", text);
                Assert.Contains("Warning: { not a format", text);
                Assert.DoesNotContain("hidden", text);

                server.StartServer();
                // Connects over loopback to the port the server listens on after StartServer.
                using (var client = new TcpClient("127.0.0.1", server.Port))
                {
                    var received = new StringBuilder();
                    var buffer = new byte[4096];
                    var stream = client.GetStream();
                    // The short timeout lets the loop log again instead of blocking when nothing
                    // has arrived yet.
                    stream.ReadTimeout = 200;
                    // Up to 50 rounds, each logging the line once and reading what arrived,
                    // because the client may be connected before the server sends anything to it.
                    for (int i = 0; i < 50 && !received.ToString().Contains("to the client"); i++)
                    {
                        Log.Write("to the client");
                        try
                        {
                            // The bytes are decoded as UTF-16. A read timeout throws IOException,
                            // which the empty catch absorbs so the next round can try again.
                            received.Append(Encoding.Unicode.GetString(buffer, 0, stream.Read(buffer, 0, buffer.Length)));
                        }
                        catch (System.IO.IOException)
                        {
                        }
                    }
                    Assert.Contains("to the client", received.ToString());
                }
            }
            finally
            {
                System.Diagnostics.Trace.Listeners.Remove(cache);
                System.Diagnostics.Trace.Listeners.Remove(server);
                // Disposed only after it is removed from Trace.Listeners, so no later trace
                // reaches the stopped server.
                server.Dispose();
            }
        }
    }
}
