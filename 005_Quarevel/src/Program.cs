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
            Application.Run(CreateMainForm(args));
        }

        public static MainForm CreateMainForm(string[] args)
        {
            return new MainForm(args);
        }
    }
}
