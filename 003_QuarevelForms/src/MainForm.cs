using System;
using System.Drawing;
using System.Windows.Forms;

namespace Quarevel.Forms
{
    /// <summary>
    /// The program's MDI main window. Every image window is one of its children.
    /// </summary>
    public class MainForm : Form
    {
        public static MainForm Instance { get; private set; }

        private readonly string[] startArguments;

        public MainForm(string[] args)
        {
            Instance = this;
            startArguments = args ?? new string[0];
            Text = "Quarevel Pro";
            IsMdiContainer = true;
            ClientSize = new Size(1024, 700);
            StartPosition = FormStartPosition.CenterScreen;
        }
    }
}
