/*
 * Raises a cancelable progress event and returns whether the work should go on.
 */
using QUADATO.Harness.Common.Events;

namespace QUADATO.Harness.Common.Extensions
{
    public static class CancelableProgressHandlerExtension
    {
        public static bool Fire(this CancelableProgressHandler handler, object sender, float progress)
        {
            if (handler == null)
            {
                return true;
            }

            var data = new CancelableProgressEventArgs(progress);
            handler(sender, data);
            // A null handler means nobody can cancel, so the method returns true; otherwise any
            // subscriber that sets Cancel on the shared args makes it return false.
            return !data.Cancel;
        }
    }
}
