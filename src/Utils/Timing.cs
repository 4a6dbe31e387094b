/*
 * Keeps a process-wide clock as a start time plus a Stopwatch's elapsed time. Reads therefore
 * advance steadily and ignore changes to the system clock until Synchronize takes a new base. A
 * recursive ReaderWriterLockSlim guards the start time and stopwatch pair. FixedTime freezes the
 * clock: it holds the write lock until it is disposed and swaps in a given start and a stopped,
 * zeroed stopwatch. During that time, other threads block on every read. Dispose restores the
 * saved pair and releases the lock.
 */
using System;
using System.Diagnostics;
using System.Threading;
using QUADATO.Harness.Common.Threading;

namespace QUADATO.Harness.Common.Utils
{
    public static class Timing
    {
        static Timing()
        {
            // Recursion lets the thread holding a FixTime's write lock still take read locks for
            // Local and Universal.
            locker = new ReaderWriterLockSlim( LockRecursionPolicy.SupportsRecursion );
            // Running Synchronize here sets both fields before any property can read them.
            Synchronize();
        }

        public static DateTime Local
        {
            get
            {
                DateTime result;
                using ( new ReadLock( locker ) )
                {
                    result = startDateTime.Add( stopwatch.Elapsed );
                    // The base from UtcNow has Kind Utc. A fixed time with Kind Unspecified is
                    // treated as UTC by ToLocalTime and as local by ToUniversalTime.
                    result = result.ToLocalTime();
                }
                return result;
            }
        }

        public static DateTime Universal
        {
            get
            {
                DateTime result;
                using ( new ReadLock( locker ) )
                {
                    result = startDateTime.Add( stopwatch.Elapsed );
                    result = result.ToUniversalTime();
                }
                return result;
            }
        }

        public static TimeSpan Deviation
        {
            get
            {
                // Positive when this clock runs ahead of the current system time.
                using ( new ReadLock( locker ) )
                    return startDateTime.Add( stopwatch.Elapsed ) - DateTime.UtcNow;
            }
        }

        public static void Synchronize()
        {
            using ( new WriteLock( locker ) )
            {
                startDateTime = DateTime.UtcNow;
                stopwatch = Stopwatch.StartNew();
            }
        }

        public static FixTime FixedTime( DateTime fixedDateTime )
        {
            return new FixTime( fixedDateTime );
        }

        public sealed class FixTime : IDisposable
        {
            private DateTime realDateTime;
            private Stopwatch realStopWatch;

            /// <summary>
            /// ExitWriteLock must run on the thread that entered the lock, so Dispose has to run on
            /// the thread that created the FixTime.
            /// </summary>
            internal FixTime( DateTime fixedDateTime )
            {
                locker.EnterWriteLock();
                realDateTime = startDateTime;
                realStopWatch = stopwatch;
                startDateTime = fixedDateTime;
                stopwatch = Stopwatch.StartNew();
                // StartNew followed by Reset leaves the stopwatch stopped at zero, so reads return
                // exactly fixedDateTime until Dispose.
                stopwatch.Reset();
            }

            public void Dispose()
            {
                startDateTime = realDateTime;
                stopwatch = realStopWatch;
                locker.ExitWriteLock();
            }
        }
        
        private static DateTime startDateTime;

        private static Stopwatch stopwatch;

        private static ReaderWriterLockSlim locker;
    }
}
