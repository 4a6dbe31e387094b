/*
 * Exposes a string for the debugger to show for an object.
 */
namespace QUADATO.Harness.Common.Interfaces
{
    public interface IDebuggerDisplayable
    {
        string DebuggerDisplay { get; }
    }
}
