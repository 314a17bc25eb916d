/*
 * Draws a bar histogram of integer bin counts, with optional x-axis tick labels, a legend
 * underneath and an optional border. Assigning Values copies up to ValuesLimit bins, recomputes
 * the vertical scale through CalcMaxValue and repaints; OnPaint renders the bars into an offscreen
 * bitmap, then copies it onto the control. When ImageSize is set, bins holding 2% or more of the
 * image's pixels are left out of the scale. Mouse moves are re-raised through HistogramMouseMove
 * with X rescaled to a 0 to 256 range.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Quarevel.Misc;
using Quarevel.Utils;

namespace ZaltaNix
{
    public class HistogramControl : Control
    {
        /// <summary>
        /// Length in pixels of each tick line under the bars; BitsHeight adds the font height to it
        /// to reserve room for the labels.
        /// </summary>
        private const int LineBitsLength = 10;
        private int[] values;
        /// <summary>
        /// The bin count that maps to the full bar height; both calculations start it at 1, so
        /// OnPaint never divides by zero.
        /// </summary>
        private int maxValue;
        private Brush rectBrush;
        private float[] imageValues;
        private int border;
        private MouseEventHandler HistogramMouseMoveInternal;
        private int BitsHeight;

        public float[] ImageValues
        {
            get
            {
                return imageValues;
            }
            set
            {
                imageValues = value;
            }
        }

        /// <summary>
        /// Number of bins taken from each Values assignment and drawn. Changing it does not resize
        /// bins already stored; it applies on the next Values assignment and paint.
        /// </summary>
        private int limit = 256;

        public int ValuesLimit
        {
            get
            {
                return limit;
            }
            set
            {
                limit = value;
            }
        }

        public string ValuesLegend
        {
            get;
            set;
        }

        /// <summary>
        /// Setting this does not rescale the stored bins; the 2% rule takes effect on the next
        /// Values assignment.
        /// </summary>
        public Size ImageSize
        {
            get
            {
                return imgSize;
            }
            set
            {
                imgSize = value;
            }
        }

        public event MouseEventHandler HistogramMouseMove
        {
            add 
            {
                HistogramMouseMoveInternal += value;
            }
            remove 
            {
                HistogramMouseMoveInternal -= value;
            }
        }

        public int[] Values
        {
            get
            {
                return values;
            }
            set
            {
                // Inputs shorter than limit, or null, leave the previous bins in place, though the
                // maximum is still recomputed and the control repainted. Longer inputs are
                // truncated: 300 values with a limit of 256 keep indices 0 to 255.
                if (value != null && value.Length >= limit)
                {
                    values = new int[limit];
                    for (int i = 0; i < limit; i++)
                    {
                        this.values[i] = value[i];
                    }
                }

                CalcMaxValue();
                this.Refresh();
            }
        }

        public int Border
        {
            get
            {
                return border;
            }
            set
            {
                border = value;
            }
        }

        private Color borderColor = Color.Yellow;

        public Color BorderColor
        {
            get
            {
                return borderColor;
            }
            set
            {
                borderColor = value;
            }
        }

        Size imgSize = Size.Empty;

        public HistogramControl() : base()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            // Double buffering is only turned on when RegistryAccess.IsXpOrLower reports true.
            if (RegistryAccess.IsXpOrLower)
            {
                SetStyle(ControlStyles.DoubleBuffer, true);
                SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            }
            this.BackColor = Color.Transparent;
            
            this.MouseMove += new MouseEventHandler(ScaledMouseMoveHandler);
            BitsHeight = LineBitsLength + this.FontHeight;
        }

        void ScaledMouseMoveHandler(object sender, MouseEventArgs e)
        {
            if (HistogramMouseMoveInternal != null)
            {
                // Maps the pointer to a bin index on a fixed 256-bin scale, not ValuesLimit: on a
                // 512 pixel wide control, X = 128 becomes 64.
                int valueX = (int)((float)e.X / (float)this.Width * 256.0f);
                MouseEventArgs argsRescaled = new MouseEventArgs(e.Button, e.Clicks, valueX, e.Y, e.Delta);
                HistogramMouseMoveInternal.Invoke(sender, argsRescaled);
            }
        }

        private void NewCalcMaxValue()
        {
            float percentage = 0.0f;

            // Pixel count of the image, used to turn each bin count into a fraction; zero becomes
            // 1 to avoid dividing by zero.
            int w = imgSize.Width * imgSize.Height;
            if (w == 0)
            {
                w = 1;
            }

            maxValue = 1;
            if (values!=null)
            {
                foreach (int value in values)
                {
                    percentage = value / (float) w;
                    // Only bins under 2% of the pixels can set the maximum: for a 100 by 100 image
                    // (10000 pixels) a bin of 500 is 5% and skipped, while 150 is 1.5% and counts.
                    // Skipped bins draw taller than the area and are cut off at the top of the
                    // bitmap.
                    if (value > maxValue && percentage < 0.02)
                    {
                        maxValue = value;
                    }
                }
            }
        }

        private void OldCalcMaxValue()
        {
            maxValue = 1;
            if (values != null)
            {
                foreach (int value in values)
                {
                    if (value > maxValue)
                    {
                        maxValue = value;
                    }
                }
            }
        }

        private void CalcMaxValue()
        {
            if (imgSize != Size.Empty)
            {
                NewCalcMaxValue();
            }
            else
            {
                OldCalcMaxValue();
            }        
        }
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
        }

        static private Color StringsColor
        {
            get
            {
                return RegistryAccess.UseLightUISkin ? Color.Black : QuarevelConstants.ColorForeLight3;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            if (rectBrush == null)
            {
                rectBrush = new SolidBrush(ForeColor);
            }

            Graphics g = e.Graphics;

            g.FillRectangle(new SolidBrush(BackColor), Bounds);

            float w = Width;
            float h = Height;

            if (this.values != null && this.values.Length > 0 && maxValue > 0)
            {
                if (this.imageValues != null)
                {
                    // Reserve a strip at the bottom for tick lines and labels when there are
                    // x-axis values to show.
                    h -= BitsHeight;
                }

                float scaleY = h / (float)maxValue;
                // Bins share the width evenly: 256 bins on a 512 pixel control give 2 pixels per
                // bin, although each bar is drawn ceil(DpiRatioX) pixels wide.
                float barWidth = w / this.values.Length;

                Bitmap bmp = new Bitmap((int)(limit * barWidth), (int)h);
                Graphics graphics = Graphics.FromImage(bmp);

                for (int i = 0; i < limit && i < values.Length; i++)
                {
                    int value = values[i];

                    // Empty bins still get a 1 pixel line on the baseline; others get at least 2
                    // pixels of height plus their scaled count.
                    if (value == 0)
                    {
                        graphics.FillRectangle(rectBrush, i * barWidth, h-1.0f, (float)Math.Ceiling(GraphicsUtils.DpiRatioX), 1.0f);
                    }
                    else
                    {
                        graphics.FillRectangle(rectBrush, i * barWidth, h - 2.0f - value * scaleY, (float)Math.Ceiling(GraphicsUtils.DpiRatioX), 2.0f + value * scaleY);
                    }
                }
                graphics.Dispose();

                Rectangle destRect = new Rectangle(0, 0, bmp.Width, (int) h);

                g.DrawImage(bmp, 
                    destRect,
                    0, 0, 
                    bmp.Width, h,    // source width & height
                    GraphicsUnit.Pixel);
                bmp.Dispose();

                // Draw X scale values
                if (this.imageValues != null)
                {
                    float dx = w / ImageValues.Length;
                    float y = h;
                    // Ticks start at dx, so each marks the right end of a segment: with a width of
                    // 300 and three values they fall at 100, 200 and 299, the last moved in by 1
                    // pixel and right-aligned to stay inside the control.
                    float x = dx;

                    StringFormat strFormat = new StringFormat();
                    strFormat.Alignment = StringAlignment.Center;

                    for (int i = 0; i < ImageValues.Length; i++)
                    {
                        if (i + 1 == ImageValues.Length)
                        {
                            strFormat.Alignment = StringAlignment.Far;
                            x -= 1;
                        }

                        g.DrawLine(RegistryAccess.UseLightUISkin ? Pens.Black : new Pen(QuarevelConstants.ColorForeLight3), x, y, x, y + 10);
                        
                        g.DrawString(String.Format("{0:G4}", ImageValues[i]), this.Font, new SolidBrush(this.ForeColor), x, y + 10, strFormat);
                        x += dx;
                    }
                }

                if (!String.IsNullOrEmpty(ValuesLegend))
                {
                    StringFormat strFormat = new StringFormat();
                    strFormat.Alignment = StringAlignment.Near;

                    // The legend sits at the left, just below the 10 pixel tick lines.
                    g.DrawString(ValuesLegend, this.Font, new SolidBrush(this.ForeColor), 0, h + 10, strFormat);
                }

                // Draw border
                if (border > 0)
                {
                    Rectangle rect = new Rectangle(Point.Empty, Bounds.Size);
                    // Inflating by 1 - border pulls the rectangle in: border 3 on a 100 by 80
                    // control gives a 96 by 76 rectangle at (2, 2), drawn with a 3 pixel pen.
                    rect.Inflate(new Size(1 - border, 1 - border));
                    g.DrawRectangle(new Pen(borderColor, border), rect);
                }
            }
        }

    }
}
