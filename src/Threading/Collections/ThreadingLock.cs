/*
 * Base class that owns a ReaderWriterLockSlim, which allows recursion unless another policy is
 * passed. Locker exposes it so other code can share it. Lock and Unlock enter and exit write mode.
 * Locked reports whether the current thread holds the lock in any mode.
 */
using System.Threading;

namespace QUADATO.Harness.Common.Threading.Collections
{
    public abstract class ThreadingLock : ILockable
    {
        protected ReaderWriterLockSlim locker;

        public bool Locked => locker.IsReadLockHeld || locker.IsUpgradeableReadLockHeld || locker.IsWriteLockHeld;

        public ReaderWriterLockSlim Locker
        {
            get { return (locker); }
        }

        protected ThreadingLock() : this(LockRecursionPolicy.SupportsRecursion) { }
        protected ThreadingLock(LockRecursionPolicy recursionPolicy)
        {
            locker = new ReaderWriterLockSlim(recursionPolicy);
        }

        /// <summary>
        /// WriteLock
        /// </summary>
        public void Lock()
        {
            locker.EnterWriteLock();
        }

        /// <summary>
        /// releases a writelock
        /// </summary>
        public void Unlock()
        {
            locker.ExitWriteLock();
        }
    }
}
