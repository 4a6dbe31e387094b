/*
 * Delegate types for this project's event-args classes: cancelable, handled, image-request,
 * generic-payload and progress variants, each taking the sender first.
 */
namespace QUADATO.Harness.Common.Events
{
    public delegate void CancelableEventHandler(object sender, CancelableEventArgs e);

    public delegate void CancelableEventHandler<T>(object sender, CancelableEventArgs<T> e);

    public delegate void CancelableProgressHandler(object sender, CancelableProgressEventArgs progressArgs);

    public delegate void EventHandlerT<T>(object sender, EventArgs<T> e);

    public delegate void HandledEventHandler(object sender, HandledEventArgs e);

    public delegate void HandledEventHandler<T>(object sender, HandledEventArgs<T> e);

    public delegate void ImageRequestEventHandler(object sender, ImageRequestEventArgs e);

    /// <summary>
    /// Unlike the others, progress arrives as a bare float, not inside an event-args object.
    /// </summary>
    public delegate void ProgressHandler(object sender, float progress);
}
