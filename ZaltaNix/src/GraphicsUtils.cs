using System;
using System.Drawing;

namespace ZaltaNix
{
    /// <summary>
    /// Screen DPI against the 96 DPI the layouts are drawn for.
    /// </summary>
    public static class GraphicsUtils
    {
        private const float DefaultDpi = 96f;

        private static float dpiRatioX = -1;
        private static float dpiRatioY = -1;

        private static void ReadScreenDpi()
        {
            // Read once: the ratios do not change while the program runs.
            using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
            {
                dpiRatioX = g.DpiX / DefaultDpi;
                dpiRatioY = g.DpiY / DefaultDpi;
            }
        }

        public static float DpiRatioX
        {
            get
            {
                if (dpiRatioX < 0)
                    ReadScreenDpi();
                return dpiRatioX;
            }
        }

        public static float DpiRatioY
        {
            get
            {
                if (dpiRatioY < 0)
                    ReadScreenDpi();
                return dpiRatioY;
            }
        }

        /// <summary>
        /// Horizontal ratio in whole percent, e.g. 125 at 120 DPI.
        /// </summary>
        public static int DpiRatioPercentX
        {
            get { return (int)Math.Round(DpiRatioX * 100); }
        }

        public static Size GetScaledSize(Size size)
        {
            return new Size((int)Math.Round(size.Width * DpiRatioX), (int)Math.Round(size.Height * DpiRatioY));
        }
    }
}
