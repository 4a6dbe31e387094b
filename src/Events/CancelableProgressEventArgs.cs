/*
 * Cancelable event arguments whose payload is a float progress value.
 */
namespace QUADATO.Harness.Common.Events
{
    public class CancelableProgressEventArgs : CancelableEventArgs<float>
    {
        public CancelableProgressEventArgs(float data) : base(data)
        {
        }
    }
}
