using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

using AldeFen;

namespace ZaltaNix
{
    /// <summary>
    /// Shows a photo at a zoom factor, scrolled within the control, brightened or darkened by the
    /// exposure level. Over it, it draws a box (given in the photo's pixels), crosshairs, marked
    /// points, and in free drawing mode the strokes drawn with the mouse. ImageMouseMove reports
    /// the mouse in the photo's pixels.
    /// </summary>
    public class DisplayableImageControl : UserControl
    {
        public enum EDrawingMode
        {
            None,
            Free,
        }

        public event MouseEventHandler ImageMouseMove;

        private PhotoImage photo;
        private Bitmap bitmap;
        private float zoomFactor = 1f;
        private float minimumZoomFactor = 0.05f;
        private float maximumZoomFactor = 16f;
        private float exposureLevel = 1f;
        private Point imageOffset = Point.Empty;
        private bool centerImageVertical;
        private Rectangle box = Rectangle.Empty;
        private bool boxVisible;
        private Point crosshairLocation = Point.Empty;
        private Point[] highlightPoints;
        private EDrawingMode drawingMode = EDrawingMode.None;
        private readonly List<List<Point>> strokes = new List<List<Point>>();
        private List<Point> currentStroke;

        public DisplayableImageControl()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            AutoScroll = true;
        }

        #region Photo

        public PhotoImage Photo
        {
            get { return photo; }
            set { SetPhotoImage(value); }
        }

        /// <summary>Redraws; with reloadImage the picture is made again from the photo's pixels.</summary>
        public void Refresh(bool reloadImage)
        {
            if (reloadImage)
                SetPhotoImage(photo);
            Refresh();
        }

        /// <summary>A 32-bit HDR photo is shown through its gamma-corrected 8-bit image.</summary>
        private static Bitmap GetDisplayBitmap(PhotoImage photo)
        {
            if (photo.BitsPerSample != 32)
                return photo.GetAsBitmap();
            using (PhotoImage gamma = ImageBrowserElement.ApplyGammaToHdr(photo))
                return gamma.GetAsBitmap();
        }

        public void SetPhotoImage(PhotoImage newPhoto)
        {
            if (bitmap != null)
                bitmap.Dispose();
            photo = newPhoto;
            bitmap = newPhoto == null ? null : GetDisplayBitmap(newPhoto);
            if (!ManualScrollbarRefreshOnZoom)
                UpdateScrollbars();
            Invalidate();
        }

        /// <summary>
        /// The photo's width in pixels; 0 without a photo.
        /// </summary>
        public int ImageWidth
        {
            get { return photo != null ? photo.Width : 0; }
        }

        public int ImageHeight
        {
            get { return photo != null ? photo.Height : 0; }
        }

        #endregion

        #region Zoom, position and exposure

        public float ZoomFactor
        {
            get { return zoomFactor; }
            set
            {
                zoomFactor = Math.Max(minimumZoomFactor, Math.Min(maximumZoomFactor, value));
                if (!ManualScrollbarRefreshOnZoom)
                    UpdateScrollbars();
                Invalidate();
            }
        }

        public float MinimumZoomFactor
        {
            get { return minimumZoomFactor; }
            set { minimumZoomFactor = value; }
        }

        public float MaximumZoomFactor
        {
            get { return maximumZoomFactor; }
            set { maximumZoomFactor = value; }
        }

        /// <summary>
        /// When set, a change of zoom leaves the scroll bars until UpdateScrollbars is called.
        /// </summary>
        public bool ManualScrollbarRefreshOnZoom { get; set; }

        /// <summary>
        /// Where the photo's top left corner is drawn, before scrolling.
        /// </summary>
        public Point ImageOffset
        {
            get { return imageOffset; }
            set { imageOffset = value; Invalidate(); }
        }

        /// <summary>
        /// The photo is centred vertically in the control rather than drawn at the offset's Y.
        /// </summary>
        public bool CenterImageVertical
        {
            get { return centerImageVertical; }
            set { centerImageVertical = value; Invalidate(); }
        }

        /// <summary>
        /// A factor on the shown brightness: 1 shows the photo as it is.
        /// </summary>
        public float ExposureLevel
        {
            get { return exposureLevel; }
            set { exposureLevel = value; Invalidate(); }
        }

        /// <summary>
        /// Kept as asked but not passed to DoubleBuffered: under Mono a double-buffered control of
        /// this kind paints nothing. The photo is drawn whole on each paint either way.
        /// </summary>
        public bool EnableDoubleBuffering { get; set; }

        public void UpdateScrollbars()
        {
            AutoScrollMinSize = photo == null ? Size.Empty :
                new Size((int)(photo.Width * zoomFactor) + imageOffset.X, (int)(photo.Height * zoomFactor) + imageOffset.Y);
        }

        private Point ImageOrigin
        {
            get
            {
                int y = centerImageVertical && photo != null
                    ? (ClientSize.Height - (int)(photo.Height * zoomFactor)) / 2
                    : imageOffset.Y + AutoScrollPosition.Y;
                return new Point(imageOffset.X + AutoScrollPosition.X, y);
            }
        }

        #endregion

        #region Coordinates

        private Point ControlToImage(Point p)
        {
            Point origin = ImageOrigin;
            return new Point((int)Math.Floor((p.X - origin.X) / zoomFactor), (int)Math.Floor((p.Y - origin.Y) / zoomFactor));
        }

        private Point ImageToControl(Point p)
        {
            Point origin = ImageOrigin;
            return new Point(origin.X + (int)Math.Round(p.X * zoomFactor), origin.Y + (int)Math.Round(p.Y * zoomFactor));
        }

        /// <summary>
        /// A rectangle of the control (location and size, which may be negative) in the photo's pixels.
        /// </summary>
        public Rectangle GetImageRectangle(Point location, Size size)
        {
            Point topLeft = ControlToImage(location);
            return new Rectangle(topLeft, new Size((int)Math.Round(size.Width / zoomFactor), (int)Math.Round(size.Height / zoomFactor)));
        }

        /// <summary>
        /// A rectangle of the photo's pixels in the control's coordinates.
        /// </summary>
        public Rectangle PixelRectToScreen(Rectangle pixelRect)
        {
            Point topLeft = ImageToControl(pixelRect.Location);
            return new Rectangle(topLeft, new Size((int)Math.Round(pixelRect.Width * zoomFactor), (int)Math.Round(pixelRect.Height * zoomFactor)));
        }

        #endregion

        #region Overlays

        public void ShowRectangleBox(Rectangle pixelRect)
        {
            box = pixelRect;
            boxVisible = true;
            Invalidate();
        }

        public void HideRectangleBox()
        {
            boxVisible = false;
            Invalidate();
        }

        /// <summary>
        /// Removes the box and forgets it.
        /// </summary>
        public void UnDrawBox()
        {
            box = Rectangle.Empty;
            HideRectangleBox();
        }

        public bool ShowBoxes { get; set; }

        public bool ShowCrosshairs { get; set; }

        /// <summary>
        /// The crosshairs' centre, in the photo's pixels.
        /// </summary>
        public Point CrosshairLocation
        {
            get { return crosshairLocation; }
            set { crosshairLocation = value; Invalidate(); }
        }

        /// <summary>
        /// Points of the photo marked with a small square each, in the photo's pixels.
        /// </summary>
        public Point[] HighlightPoints
        {
            get { return highlightPoints; }
            set { highlightPoints = value; Invalidate(); }
        }

        /// <summary>
        /// In Free mode the mouse draws strokes over the photo; other modes clear them.
        /// </summary>
        public EDrawingMode DrawingMode
        {
            get { return drawingMode; }
            set
            {
                drawingMode = value;
                if (value != EDrawingMode.Free)
                    strokes.Clear();
                Invalidate();
            }
        }

        #endregion

        #region Mouse

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (drawingMode == EDrawingMode.Free && e.Button == MouseButtons.Left && photo != null)
            {
                currentStroke = new List<Point> { ControlToImage(e.Location) };
                strokes.Add(currentStroke);
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (photo == null)
                return;
            Point p = ControlToImage(e.Location);
            if (currentStroke != null)
            {
                currentStroke.Add(p);
                Invalidate();
            }
            if (ImageMouseMove != null)
                ImageMouseMove(this, new MouseEventArgs(e.Button, e.Clicks, p.X, p.Y, e.Delta));
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            currentStroke = null;
            base.OnMouseUp(e);
        }

        protected override void OnScroll(ScrollEventArgs se)
        {
            base.OnScroll(se);
            Invalidate();
        }

        #endregion

        /// <summary>The Paint event comes after the photo and its overlays, so handlers draw over them.</summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (bitmap == null)
            {
                base.OnPaint(e);
                return;
            }
            Graphics g = e.Graphics;
            Rectangle dest = PixelRectToScreen(new Rectangle(0, 0, photo.Width, photo.Height));
            g.InterpolationMode = zoomFactor >= 1 ? InterpolationMode.NearestNeighbor : InterpolationMode.HighQualityBilinear;
            if (exposureLevel == 1f)
            {
                g.DrawImage(bitmap, dest);
            }
            else
            {
                ColorMatrix matrix = new ColorMatrix();
                matrix.Matrix00 = matrix.Matrix11 = matrix.Matrix22 = exposureLevel;
                using (ImageAttributes attributes = new ImageAttributes())
                {
                    attributes.SetColorMatrix(matrix);
                    g.DrawImage(bitmap, dest, 0, 0, bitmap.Width, bitmap.Height, GraphicsUnit.Pixel, attributes);
                }
            }

            if (boxVisible && box != Rectangle.Empty)
            {
                using (Pen pen = new Pen(Color.White) { DashStyle = DashStyle.Dash })
                    g.DrawRectangle(pen, PixelRectToScreen(box));
            }
            if (ShowCrosshairs)
            {
                Point c = ImageToControl(crosshairLocation);
                g.DrawLine(Pens.White, dest.Left, c.Y, dest.Right, c.Y);
                g.DrawLine(Pens.White, c.X, dest.Top, c.X, dest.Bottom);
            }
            if (ShowBoxes && highlightPoints != null)
            {
                foreach (Point point in highlightPoints)
                {
                    Point c = ImageToControl(point);
                    g.DrawRectangle(Pens.Yellow, c.X - 3, c.Y - 3, 6, 6);
                }
            }
            using (Pen strokePen = new Pen(Color.Red, 2))
            {
                foreach (List<Point> stroke in strokes)
                {
                    if (stroke.Count < 2)
                        continue;
                    Point[] points = stroke.ConvertAll(ImageToControl).ToArray();
                    g.DrawLines(strokePen, points);
                }
            }
            base.OnPaint(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && bitmap != null)
            {
                bitmap.Dispose();
                bitmap = null;
            }
            base.Dispose(disposing);
        }
    }
}
