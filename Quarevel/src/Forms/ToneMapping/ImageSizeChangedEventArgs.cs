using System;

namespace Quarevel.Forms.ToneMapping
{
    /// <summary>
    /// A new size asked of the preview: its zoom level (steps of 1.2 from the initial size), the
    /// display factor, and whether it fits the preview to its window.
    /// </summary>
    public class ImageSizeChangedEventArgs : EventArgs
    {
        public ImageSizeChangedEventArgs(int zoomLevel, float factor, bool isSizeToFit)
        {
            ZoomLevel = zoomLevel;
            Factor = factor;
            IsSizeToFit = isSizeToFit;
        }

        public int ZoomLevel { get; private set; }

        public float Factor { get; private set; }

        public bool IsSizeToFit { get; private set; }
    }
}
