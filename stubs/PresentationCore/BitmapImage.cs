// Stands in for WPF's System.Windows.Media.Imaging.BitmapImage (PresentationCore), which Mono lacks:
// only the members the export plug-in uses to load its icon.
using System;
using System.IO;

namespace System.Windows.Media.Imaging
{
    public class BitmapImage
    {
        private bool initializing;

        public Stream StreamSource { get; set; }

        public void BeginInit()
        {
            initializing = true;
        }

        public void EndInit()
        {
            if (!initializing || StreamSource == null)
            {
                throw new InvalidOperationException("BitmapImage needs BeginInit and a StreamSource before EndInit.");
            }
            initializing = false;
        }
    }
}
