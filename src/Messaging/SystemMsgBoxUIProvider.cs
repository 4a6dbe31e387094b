using System.Windows.Forms;

namespace QUADATO.Harness.Common.Messaging
{
    /// <summary>
    /// Shows a Windows Forms message box captioned with UnifiedMessageBox.ApplicationName.
    /// </summary>
    public class SystemMsgBoxUIProvider : IMsgBoxUIProvider
    {
        /// <summary>
        /// Shows a modal box captioned with the application name and returns the button the user
        /// pressed.
        /// </summary>
        public DialogResult ShowMessage(string message, UnifiedMessageBox.Buttons buttons, UnifiedMessageBox.Type type)
        {
            return MessageBox.Show(message, UnifiedMessageBox.ApplicationName, GetButtons(buttons), GetIcon(type));
        }

        private static MessageBoxButtons GetButtons(UnifiedMessageBox.Buttons buttons)
        {
            // Any value without a case here, OK included, gets the single OK button.
            switch (buttons)
            {
                case UnifiedMessageBox.Buttons.OK_CANCEL: return MessageBoxButtons.OKCancel;
                case UnifiedMessageBox.Buttons.YES_NO: return MessageBoxButtons.YesNo;
                case UnifiedMessageBox.Buttons.YES_NO_CANCEL: return MessageBoxButtons.YesNoCancel;
                case UnifiedMessageBox.Buttons.ABORT_RETRY_IGNORE: return MessageBoxButtons.AbortRetryIgnore;
                case UnifiedMessageBox.Buttons.RETRY_CANCEL: return MessageBoxButtons.RetryCancel;
                default: return MessageBoxButtons.OK;
            }
        }

        private static MessageBoxIcon GetIcon(UnifiedMessageBox.Type type)
        {
            // Any type without a case here gets the Information icon.
            switch (type)
            {
                case UnifiedMessageBox.Type.WARNING: return MessageBoxIcon.Warning;
                case UnifiedMessageBox.Type.ERROR: return MessageBoxIcon.Error;
                case UnifiedMessageBox.Type.QUESTION: return MessageBoxIcon.Question;
                default: return MessageBoxIcon.Information;
            }
        }
    }
}
