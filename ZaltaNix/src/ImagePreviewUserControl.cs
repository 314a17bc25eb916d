using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace ZaltaNix
{
    /// <summary>
    /// Shows the preview of the file chosen in a list, made in the background by a Previewer, and,
    /// when asked, a note that several files are chosen.
    /// </summary>
    public class ImagePreviewUserControl : UserControl
    {
        private readonly Label lblSelectMultiple;
        private Previewer previewer;
        private Bitmap preview;
        private int previewWidth = 130;
        private int previewHeight = 130;

        public ImagePreviewUserControl()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            lblSelectMultiple = new Label();
            lblSelectMultiple.Dock = DockStyle.Bottom;
            lblSelectMultiple.TextAlign = ContentAlignment.MiddleCenter;
            lblSelectMultiple.Text = "Several files are selected.";
            lblSelectMultiple.Visible = false;
            Controls.Add(lblSelectMultiple);
            ShowPreview = true;
        }

        public bool ShowPreview { get; set; }

        public int PreviewWidth
        {
            get { return previewWidth; }
            set { previewWidth = value; }
        }

        public int PreviewHeight
        {
            get { return previewHeight; }
            set { previewHeight = value; }
        }

        public bool InfoSelectMultipleVisible
        {
            get { return lblSelectMultiple.Visible; }
            set { lblSelectMultiple.Visible = value; }
        }

        /// <summary>
        /// Starts the preview of a file; an empty name, or a file that isn't there, clears it.
        /// </summary>
        public void LoadImage(string fileName)
        {
            if (previewer != null)
                previewer.Dispose();
            previewer = null;
            SetPreview(null);
            if (!ShowPreview || string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
                return;
            previewer = new Previewer(fileName, new Size(previewWidth, previewHeight), PreviewReady);
        }

        private void PreviewReady(Bitmap bitmap)
        {
            if (IsDisposed)
                return;
            if (InvokeRequired)
            {
                BeginInvoke(new Previewer.PreviewReadyHandler(PreviewReady), bitmap);
                return;
            }
            SetPreview(bitmap);
        }

        private void SetPreview(Bitmap bitmap)
        {
            if (preview != null)
                preview.Dispose();
            preview = bitmap;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (preview == null)
                return;
            e.Graphics.DrawImage(preview, (Width - preview.Width) / 2, (Height - lblSelectMultiple.Height - preview.Height) / 2, preview.Width, preview.Height);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (previewer != null)
                    previewer.Dispose();
                SetPreview(null);
            }
            base.Dispose(disposing);
        }
    }
}
