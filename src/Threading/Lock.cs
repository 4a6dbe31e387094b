using QUADATO.Harness.Common.Threading.Collections;
using System;
using System.Threading;

namespace QUADATO.Harness.Common.Threading
{
    /// <summary>
    /// Disposable scope over a ReaderWriterLockSlim. Dispose must run on the thread that took the
    /// lock, and only once.
    /// </summary>
    public abstract class Lock : IDisposable
    {
        protected ReaderWriterLockSlim locker;
        public abstract void Dispose();
    }
    public class ReadOnlyLock : Lock
    {
        /// <summary>
        /// Locker object is an enter read lock for locker
        /// </summary>
        /// <param name="locker"></param>
        public ReadOnlyLock(ReaderWriterLockSlim locker)
        {
            this.locker = locker;
            // Blocks until the read lock is granted. Dispose releases it.
            this.locker.EnterReadLock();
        }
        /// <summary>
        /// locks ILockableInstance Read lock
        /// </summary>
        /// <param name="lockableInstance"></param>
        public ReadOnlyLock(ILockable lockableInstance) : this(lockableInstance.Locker)
        {
        }
        /// <summary>
        /// exit read lock for locker
        /// </summary>
        public override void Dispose()
        {
            locker.ExitReadLock();
        }
    }
    public class WriteLock : Lock
    {
        /// <summary>
        /// locks locker write lock
        /// </summary>
        /// <param name="locker"></param>
        public WriteLock(ReaderWriterLockSlim locker)
        {
            this.locker = locker;
            // Blocks until the writer has exclusive access.
            locker.EnterWriteLock();
        }
        /// <summary>
        /// locks ILockableInstance write lock
        /// </summary>
        /// <param name="lockableInstance"></param>
        public WriteLock(ILockable lockableInstance) : this(lockableInstance.Locker)
        {
        }

        /// <summary>
        /// exit writelock for locker
        /// </summary>
        public override void Dispose()
        {
            locker.ExitWriteLock();
        }
    }

    /// <summary>
    /// Guards against a second process using the same mutex name. Dispose only releases the mutex
    /// when this instance owns it.
    /// </summary>
    public class InstanceLock : IDisposable
    {
        private readonly Mutex instanceMutex;

        public bool FirstInstance { get; private set; }

        public InstanceLock(string instanceHash)
        {
            // Takes ownership with a zero-timeout wait. That wait returns true only when this
            // process may own the mutex, including when it is abandoned.
            instanceMutex = new Mutex(false, instanceHash);
            try
            {
                FirstInstance = instanceMutex.WaitOne(TimeSpan.Zero, true);
            }
            catch (AbandonedMutexException)
            {
                FirstInstance = true;
            }
        }

        public void Dispose()
        {
            if (instanceMutex == null)
                return;
            // Releasing a mutex not owned by this thread would throw, so release only when
            // FirstInstance is true.
            if (FirstInstance)
                instanceMutex.ReleaseMutex();
            instanceMutex.Close();
        }
    }

    /// <summary>
    /// Despite its name, this takes an upgradeable read lock. Only one thread can hold one at a
    /// time, and the holder may later enter the write lock.
    /// </summary>
    public class ReadLock : Lock
    {
        /// <summary>
        /// locks locker read lock
        /// </summary>
        public ReadLock(ReaderWriterLockSlim locker)
        {
            this.locker = locker;
            this.locker.EnterUpgradeableReadLock();
        }
        /// <summary>
        /// locks ILockableInstance read lock
        /// </summary>
        /// <param name="lockableInstance"></param>
        public ReadLock(ILockable lockableInstance) : this(lockableInstance.Locker)
        {
        }

        /// <summary>
        /// exit read lock for locker
        /// </summary>
        public override void Dispose()
        {
            locker.ExitUpgradeableReadLock();
        }
    }
}
