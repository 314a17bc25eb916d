using System.Windows.Forms;

namespace Quarevel.Forms.Notifications
{
    /// <summary>
    /// A message to the user, with the program's name as the title when none is given, over the
    /// main window (or the given owner).
    /// </summary>
    public static class GeneralNotification
    {
        public static DialogResult ShowMessage(string message)
        {
            return ShowMessage(null, message);
        }

        public static DialogResult ShowMessage(string title, string message)
        {
            return ShowMessage(title, message, null, MessageBoxButtons.OK);
        }

        public static DialogResult ShowMessage(string title, string message, IWin32Window owner, MessageBoxButtons buttons)
        {
            return ShowMessage(title, message, owner, null, buttons);
        }

        /// <summary>The question, if any, follows the message on its own paragraph.</summary>
        public static DialogResult ShowMessage(string title, string message, IWin32Window owner, string question, MessageBoxButtons buttons)
        {
            string text = string.IsNullOrEmpty(question) ? message : message + "\n\n" + question;
            string caption = string.IsNullOrEmpty(title) ? Quarevel.Misc.LocalText.ApplicationName : title;
            return MessageBox.Show(owner ?? MainForm.Instance, text, caption, buttons);
        }
    }
}
