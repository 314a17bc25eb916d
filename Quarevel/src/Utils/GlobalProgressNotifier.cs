using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Quarevel.Utils
{
    /// <summary>
    /// Joins the progress of the long tasks running at once (batch, conversion) and shows it,
    /// as a percentage, in the title of the program's main window, where the task bar shows it
    /// too.
    /// </summary>
    public class GlobalProgressNotifier
    {
        private static readonly GlobalProgressNotifier instance = new GlobalProgressNotifier();
        private readonly Dictionary<object, int[]> tasks = new Dictionary<object, int[]>();
        private Form mainForm;
        private string mainFormTitle;

        public static GlobalProgressNotifier Instance { get { return instance; } }

        public void SetTaskProgress(object task, int currentValue, int maxValue)
        {
            lock (tasks)
            {
                tasks[task] = new int[] { currentValue, maxValue };
            }
            ShowProgress();
        }

        /// <summary>Ends a task: it no longer counts when remove is true, else it counts as complete.</summary>
        public void TaskFinished(object task, bool remove)
        {
            lock (tasks)
            {
                int[] progress;
                if (remove)
                    tasks.Remove(task);
                else if (tasks.TryGetValue(task, out progress))
                    progress[0] = progress[1];
            }
            ShowProgress();
        }

        private void ShowProgress()
        {
            long current = 0, total = 0;
            lock (tasks)
            {
                foreach (int[] progress in tasks.Values)
                {
                    current += Math.Max(0, Math.Min(progress[0], progress[1]));
                    total += Math.Max(0, progress[1]);
                }
            }
            if (mainForm == null)
            {
                foreach (Form form in Application.OpenForms)
                {
                    if (form.IsMdiContainer)
                        mainForm = form;
                }
            }
            if (mainForm == null || mainForm.IsDisposed)
                return;
            if (mainForm.InvokeRequired)
            {
                mainForm.BeginInvoke(new MethodInvoker(ShowProgress));
                return;
            }
            if (mainFormTitle == null)
                mainFormTitle = mainForm.Text;
            mainForm.Text = total > 0 ? string.Format("[{0}%] {1}", current * 100 / total, mainFormTitle) : mainFormTitle;
            if (total == 0)
                mainFormTitle = null;
        }
    }
}
