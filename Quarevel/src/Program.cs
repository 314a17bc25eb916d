using System;
using System.Windows.Forms;
using Quarevel.Forms;

namespace Quarevel
{
    /// <summary>
    /// The program's start: runs the MDI main window. Arguments go to the main window
    /// (files to open, or -fromClient for the automation pipe).
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // An error no screen handles is shown to the user instead of ending the program.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            Application.ThreadException += (sender, e) => MainForm.ShowCrashErrorMessage(e.Exception.ToString());
            Application.Run(CreateMainForm(args));
        }

        public static MainForm CreateMainForm(string[] args)
        {
            return new MainForm(args);
        }
    }
}
