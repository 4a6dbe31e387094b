/*
 * Exposes a ReaderWriterLockSlim for guarding access to the object.
 */
using System.Threading;

namespace QUADATO.Harness.Common.Threading
{
    public interface ILockable
    {
        ReaderWriterLockSlim Locker { get; }
    }
}
