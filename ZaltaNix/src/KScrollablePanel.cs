using System;
using System.Drawing;
using System.Windows.Forms;

using Quarevel.Misc;

namespace ZaltaNix
{
    /// <summary>
    /// A panel that scrolls its controls with its own scroll bars: a bar shows when it is enabled
    /// and the controls reach past that side. Flipped puts the vertical bar on the left.
    /// </summary>
    public class KScrollablePanel : Panel
    {
        private readonly KScrollBar vScroll = new KScrollBar();
        private readonly KScrollBar hScroll = new KScrollBar();
        private ECustomControlSize verticalScrollSize = ECustomControlSize.Normal;
        private ECustomControlSize horizontalScrollSize = ECustomControlSize.Normal;
        private bool flipped;
        private bool updating;
        private Point offset = Point.Empty;

        public KScrollablePanel()
        {
            vScroll.Visible = hScroll.Visible = false;
            hScroll.Size = new Size(100, ThicknessOf(horizontalScrollSize));
            vScroll.Size = new Size(ThicknessOf(verticalScrollSize), 100);
            vScroll.ValueChanged += ScrollValueChanged;
            hScroll.ValueChanged += ScrollValueChanged;
            Controls.Add(vScroll);
            Controls.Add(hScroll);
            VerticalScrollEnabled = HorizontalScrollEnabled = true;
        }

        public bool VerticalScrollEnabled { get; set; }
        public bool HorizontalScrollEnabled { get; set; }

        public bool VerticalScrollVisible
        {
            get { return vScroll.Visible; }
            set { vScroll.Visible = value; }
        }

        public bool HorizontalScrollVisible
        {
            get { return hScroll.Visible; }
            set { hScroll.Visible = value; }
        }

        public ECustomControlSize VerticalScrollSize
        {
            get { return verticalScrollSize; }
            set { verticalScrollSize = value; vScroll.Width = ThicknessOf(value); PerformLayout(); }
        }

        public ECustomControlSize HorizontalScrollSize
        {
            get { return horizontalScrollSize; }
            set { horizontalScrollSize = value; hScroll.Height = ThicknessOf(value); PerformLayout(); }
        }

        public int VerticalScrollThickness
        {
            get { return vScroll.Width; }
        }

        public KScrollBar VerticalScrollbar
        {
            get { return vScroll; }
        }

        public bool Flipped
        {
            get { return flipped; }
            set { flipped = value; PerformLayout(); }
        }

        private static int ThicknessOf(ECustomControlSize size)
        {
            switch (size)
            {
                case ECustomControlSize.VerySmall:
                    return 6;
                case ECustomControlSize.Small:
                    return 10;
                case ECustomControlSize.Large:
                    return SystemInformation.VerticalScrollBarWidth + 3;
                default:
                    return SystemInformation.VerticalScrollBarWidth;
            }
        }

        /// <summary>
        /// The size of the scrolled controls, measured from the top left of the content.
        /// </summary>
        private Size ContentSize
        {
            get
            {
                int right = 0, bottom = 0;
                foreach (Control c in Controls)
                {
                    if (c == vScroll || c == hScroll || !c.Visible)
                        continue;
                    right = Math.Max(right, c.Right + offset.X);
                    bottom = Math.Max(bottom, c.Bottom + offset.Y);
                }
                return new Size(right, bottom);
            }
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            if (!updating)
                UpdateScrollbars();
        }

        private void UpdateScrollbars()
        {
            updating = true;
            Size content = ContentSize;
            bool showV = VerticalScrollEnabled && content.Height > ClientSize.Height;
            bool showH = HorizontalScrollEnabled && content.Width > ClientSize.Width - (showV ? vScroll.Width : 0);
            int viewHeight = ClientSize.Height - (showH ? hScroll.Height : 0);
            int viewWidth = ClientSize.Width - (showV ? vScroll.Width : 0);

            vScroll.Bounds = new Rectangle(flipped ? 0 : ClientSize.Width - vScroll.Width, 0, vScroll.Width, viewHeight);
            vScroll.LargeChange = Math.Max(1, viewHeight);
            vScroll.Maximum = Math.Max(0, content.Height - viewHeight);
            vScroll.Visible = showV;
            hScroll.Bounds = new Rectangle(flipped && showV ? vScroll.Width : 0, ClientSize.Height - hScroll.Height, viewWidth, hScroll.Height);
            hScroll.LargeChange = Math.Max(1, viewWidth);
            hScroll.Maximum = Math.Max(0, content.Width - viewWidth);
            hScroll.Visible = showH;
            vScroll.BringToFront();
            hScroll.BringToFront();
            if (!showV)
                vScroll.Value = 0;
            if (!showH)
                hScroll.Value = 0;
            ScrollContent();
            updating = false;
        }

        private void ScrollValueChanged(object sender, EventArgs e)
        {
            if (!updating)
                ScrollContent();
        }

        /// <summary>
        /// Moves the controls so the scroll bars' values are the content's hidden top and left.
        /// </summary>
        private void ScrollContent()
        {
            Point target = new Point(hScroll.Value, vScroll.Value);
            int dx = offset.X - target.X, dy = offset.Y - target.Y;
            if (dx == 0 && dy == 0)
                return;
            bool wasUpdating = updating;
            updating = true;
            SuspendLayout();
            foreach (Control c in Controls)
            {
                if (c != vScroll && c != hScroll)
                    c.Location = new Point(c.Left + dx, c.Top + dy);
            }
            ResumeLayout(false);
            offset = target;
            updating = wasUpdating;
        }
    }
}
