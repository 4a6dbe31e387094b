using System;
using System.Linq;
using System.Windows.Forms;

namespace QUADATO.Harness.Common.Messaging
{
    /// <summary>
    /// Writes the message to the console and, when there is a choice, reads the answer from it:
    /// the start of a button's name, in any case, such as "y" for Yes.
    /// </summary>
    public class ConsoleMsgBoxUIProvider : IMsgBoxUIProvider
    {
        /// <summary>
        /// Asks again until the answer names a button; at the end of the input gives None.
        /// </summary>
        public DialogResult ShowMessage(string message, UnifiedMessageBox.Buttons buttons, UnifiedMessageBox.Type type)
        {
            Console.WriteLine("{0} {1}: {2}", UnifiedMessageBox.ApplicationName, type, message);
            var choices = GetChoices(buttons);
            if (choices.Length == 1)
            {
                return choices[0];
            }

            var prompt = string.Join("/", choices) + "? ";
            Console.Write(prompt);
            for (var answer = Console.ReadLine(); answer != null; answer = Console.ReadLine())
            {
                var chosen = choices.FirstOrDefault(c => answer.Trim().Length > 0 && c.ToString().StartsWith(answer.Trim(), StringComparison.OrdinalIgnoreCase));
                if (chosen != DialogResult.None)
                {
                    return chosen;
                }
                Console.Write(prompt);
            }
            return DialogResult.None;
        }

        private static DialogResult[] GetChoices(UnifiedMessageBox.Buttons buttons)
        {
            switch (buttons)
            {
                case UnifiedMessageBox.Buttons.OK_CANCEL: return new[] { DialogResult.OK, DialogResult.Cancel };
                case UnifiedMessageBox.Buttons.YES_NO: return new[] { DialogResult.Yes, DialogResult.No };
                case UnifiedMessageBox.Buttons.YES_NO_CANCEL: return new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel };
                case UnifiedMessageBox.Buttons.ABORT_RETRY_IGNORE: return new[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore };
                case UnifiedMessageBox.Buttons.RETRY_CANCEL: return new[] { DialogResult.Retry, DialogResult.Cancel };
                default: return new[] { DialogResult.OK };
            }
        }
    }
}
