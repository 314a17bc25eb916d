using System;
using System.Drawing;
using System.Threading;

using AldeFen;

namespace ZaltaNix
{
    /// <summary>
    /// Makes the preview of a photo file on a worker thread and hands it to a callback (on that
    /// thread): null when the file can't be read. Disposing it before the preview is done drops the
    /// result.
    /// </summary>
    public class Previewer : IDisposable
    {
        public delegate void PreviewReadyHandler(Bitmap preview);

        private readonly string fileName;
        private readonly Size maxSize;
        private readonly PreviewReadyHandler previewReady;
        private volatile bool disposed;

        public Previewer(string fileName, Size maxSize, PreviewReadyHandler previewReady)
        {
            this.fileName = fileName;
            this.maxSize = maxSize;
            this.previewReady = previewReady;
            Thread thread = new Thread(MakePreview);
            thread.IsBackground = true;
            thread.Start();
        }

        private void MakePreview()
        {
            Bitmap preview = null;
            try
            {
                using (PhotoImage photo = new PhotoImage(fileName))
                    preview = photo.GetPreview(maxSize.Width, maxSize.Height);
            }
            catch (Exception)
            {
                preview = null;
            }
            if (disposed)
            {
                if (preview != null)
                    preview.Dispose();
                return;
            }
            previewReady(preview);
        }

        public void Dispose()
        {
            disposed = true;
        }
    }
}
