/*
 * Shows a message with the given buttons and message type and returns the user's DialogResult.
 */
using System.Windows.Forms;

namespace QUADATO.Harness.Common.Messaging
{
    public interface IMsgBoxUIProvider
    {
        DialogResult ShowMessage(string message, UnifiedMessageBox.Buttons buttons, UnifiedMessageBox.Type type);
    }
}
