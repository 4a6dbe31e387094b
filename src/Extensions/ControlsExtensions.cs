/*
 * Turns repainting of a WinForms control off and on by passing WM_SETREDRAW straight to the
 * default window procedure; calls are paired, suspend first, then resume.
 */
namespace QUADATO.Harness.Common.Extensions
{
    using System;
    using System.Windows.Forms;

	/// <summary>A controls extensions.</summary>
	public static class ControlsExtensions
    {
        private const int WM_SETREDRAW = 0xB;

        public static void DrawingSuspend(this Control control)
        {
            // A zero wParam stops redrawing; reading Handle creates the window handle if it
            // doesn't exist yet.
            var msgSuspendUpdate = Message.Create(control.Handle, WM_SETREDRAW, IntPtr.Zero, IntPtr.Zero);

            var window = NativeWindow.FromHandle(control.Handle);
            window.DefWndProc(ref msgSuspendUpdate);
        }

        public static void DrawingResume(this Control control)
        {
            var wparam = new IntPtr(1);
            var msgResumeUpdate = Message.Create(control.Handle, WM_SETREDRAW, wparam, IntPtr.Zero);

            var window = NativeWindow.FromHandle(control.Handle);
            window.DefWndProc(ref msgResumeUpdate);

            // Paints asked for while redraw was off were skipped, so the whole control is
            // invalidated and repainted now.
            control.Invalidate();
            control.Refresh();
        }
    }
}
