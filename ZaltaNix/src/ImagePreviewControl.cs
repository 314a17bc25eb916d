/*
 * Shows a preview image in a WinForms control. ImageLoaded may be called from any thread: it moves
 * onto the UI thread, copies the preview into a fixed backing bitmap and repaints. OnPaint draws
 * that bitmap only once a non-null preview has arrived, and fills with the background colour
 * otherwise.
 */
using System;
using System.Drawing;
using AldeFen;
using System.Windows.Forms;

namespace ZaltaNix
{
    public class ImagePreviewControl : System.Windows.Forms.Control
    {
        private bool loadingDone;
        private bool validImage;
        private PhotoImage photo;
        private Bitmap previewBitmap;
        private Previewer imagePreviewer;
        private delegate void ImageLoadedHandler(Bitmap preview);
        public delegate void ImagePropertyHandler(ImageInfo info);
        public event ImagePropertyHandler ImagePropertiesChanged;

        private void FireImagePropertiesChanged(ImageInfo info) 
        {
            if (ImagePropertiesChanged != null)
                ImagePropertiesChanged(info);
        }

        public ImagePreviewControl()
        {
            Width = 120;
            Height = 90;
            // The backing bitmap stays 120x120 whatever size the control is.
            previewBitmap = new Bitmap(120, 120);
        }

        public void LoadImage(string fileName)
        {
        }

        private void ImageLoaded(Bitmap preview)
        {
            // Invoke runs this same method synchronously on the UI thread, so the flags and
            // backing bitmap are only changed there.
            if (this.InvokeRequired)
            {
                this.Invoke(new ImageLoadedHandler(ImageLoaded), new Object[] { preview });
                return;
            }

            loadingDone = true;
            // A null preview still marks loading as done, so OnPaint shows only the background.
            validImage = (preview != null);

            if (validImage)
            {
                Graphics g = Graphics.FromImage(previewBitmap);
                g.FillRectangle(new SolidBrush(BackColor), 0, 0, Width, Height);
                // The preview is drawn at its own size without scaling, so a 200x150 preview is
                // cropped to 120x120.
                g.DrawImage(preview, new Rectangle(0, 0, preview.Width, preview.Height), 
                    0, 0, preview.Width, preview.Height, GraphicsUnit.Pixel);
                g.Dispose();
            }

            Refresh();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            if (loadingDone && validImage)
                e.Graphics.DrawImage(previewBitmap, new Point(0, 0));
            else
                e.Graphics.FillRectangle(new SolidBrush(BackColor), 0, 0, Width, Height);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose (disposing);
            if (imagePreviewer != null)
            {
                imagePreviewer.Dispose();
                imagePreviewer = null;
            }
        }
    }
}
