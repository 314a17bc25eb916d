using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace QuarevelPro.Tests
{
    /// <summary>What the user does in the program's windows, for the tests that start its main window.</summary>
    public static class UserActions
    {
        /// <summary>Clicks the main window's menu entry of that text.</summary>
        public static void ClickMenu(Form main, string text)
        {
            main.MainMenuStrip.Items.OfType<ToolStripMenuItem>().SelectMany(m => m.DropDownItems.OfType<ToolStripMenuItem>())
                .First(item => item.Text == text).PerformClick();
        }

        /// <summary>The open window of that type (the last opened).</summary>
        public static T Window<T>() where T : Form
        {
            return Application.OpenForms.OfType<T>().Last();
        }

        public static Control Find(Control parent, string name)
        {
            return parent.Controls.Find(name, true).Single();
        }

        public static IEnumerable<Control> All(Control parent)
        {
            foreach (Control control in parent.Controls)
            {
                yield return control;
                foreach (Control child in All(control))
                    yield return child;
            }
        }

        /// <summary>Lets the windows work until done holds.</summary>
        public static void Until(Func<bool> done, int seconds = 30)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!done() && clock.Elapsed < TimeSpan.FromSeconds(seconds))
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            Assert.True(done());
        }
    }
}
