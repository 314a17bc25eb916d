/*
 * Shows a small dialog that starts an IProcess the first time it is shown, displays its progress
 * as a percentage and a status text, and lets the user ask it to stop. Progress callbacks and the
 * finish callback may come from another thread, so both are marshalled to the UI thread. When the
 * process ends, the window unsubscribes from progress, closes itself, and only then calls the
 * caller's ProcessingDoneHandler with the finished process and its end state.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using AldeFen;
using AldeFen.Processing;
using Quarevel.Misc;

namespace Quarevel.Forms
{
    /// <summary>
    /// Runs a process when shown, shows its progress, lets the user stop it, and hands its end to
    /// the caller's handler on the UI thread once the window is closed.
    /// </summary>
    public class ProgressForm : QuarevelForm
    {
        private readonly IProcess process;
        private readonly ProcessingDoneHandler processingDone;
        private readonly ProgressBar progressBar;
        private readonly Label lblStatus;
        private readonly Button btnStop;
        /// <summary>
        /// Keeps the process from being started a second time if Shown is raised again.
        /// </summary>
        private bool started;

        public ProgressForm(string title, IProcess process, ProcessingDoneHandler processingDone, bool showStatus)
            : this(title, process, processingDone, showStatus, true)
        {
        }

        public ProgressForm(string title, IProcess process, ProcessingDoneHandler processingDone, bool showStatus, bool topMost)
        {
            this.process = process;
            this.processingDone = processingDone;
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
            TopMost = topMost;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(420, 96);
            lblStatus = new Label { Location = new Point(12, 10), Size = new Size(396, 18), Visible = showStatus, Text = title };
            progressBar = new ProgressBar { Location = new Point(12, 32), Size = new Size(396, 20), Maximum = 100 };
            btnStop = new Button { Text = LocalText.TextBtnCancel, Location = new Point(328, 62), Size = new Size(80, 26) };
            // Disabled after one click, so the stop request is sent only once. The window stays
            // open until the process reports that it has ended.
            btnStop.Click += (sender, e) => { btnStop.Enabled = false; this.process.StopProcessing(); };
            Controls.AddRange(new Control[] { lblStatus, progressBar, btnStop });
        }

        /// <summary>Kept hidden while another window (the ghost selection) has the user's attention.</summary>
        public bool ShouldBeInvisible { get; set; }

        protected override void SetVisibleCore(bool value)
        {
            // While ShouldBeInvisible is true, every request to show becomes a hide. Clearing it
            // does not show the window by itself; the next show request does.
            base.SetVisibleCore(value && !ShouldBeInvisible);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (started)
                return;
            started = true;
            // A notifier is supplied when the process has none, so the subscription below always
            // has something to attach to.
            if (process.ProgressMeter == null)
                process.ProgressMeter = new ProgressNotifier();
            process.ProgressMeter.NotifyProgress += ProgressChanged;
            process.StartProcess(ProcessFinished);
        }

        private void ProgressChanged(string text, int progress, int total)
        {
            if (IsDisposed)
                return;
            BeginInvoke((MethodInvoker)delegate
            {
                if (!string.IsNullOrEmpty(text))
                    lblStatus.Text = text;
                // Clamped to 0..100 using integer division; 30 of 120 gives 25, and a total of 0
                // gives 0.
                progressBar.Value = total > 0 ? Math.Max(0, Math.Min(100, progress * 100 / total)) : 0;
            });
        }

        private void ProcessFinished(IProcess finished, EProcessDoneState state)
        {
            MethodInvoker end = delegate
            {
                // Unsubscribe, close, and only then call the handler, so the handler runs after
                // the window is gone.
                finished.ProgressMeter.NotifyProgress -= ProgressChanged;
                Close();
                if (processingDone != null)
                    processingDone(finished, state);
            };
            // Called directly when already on the UI thread.
            if (InvokeRequired)
                BeginInvoke(end);
            else
                end();
        }
    }
}
