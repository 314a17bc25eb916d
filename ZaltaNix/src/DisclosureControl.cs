/*
 * A collapsible section: clicking the header button toggles Expanded, which hides or shows every
 * other child and resizes the control between its remembered open height and the header's height
 * plus margins. The open size is learned from outside resizes made while open; the control's own
 * resizes run under the resizing flag so they are not taken for that. The background is drawn from
 * image pieces chosen by open state and colour scheme, cached until the type, scheme or layout
 * changes, and an optional icon is painted over the header button.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Quarevel.Misc;

namespace ZaltaNix
{
    /// <summary>
    /// A section with a header button that opens and closes it. Open, it has its original height
    /// (SizeOriginal); closed, only the header shows. The controls added to it lie under the header.
    /// </summary>
    public class DisclosureControl : UserControl, IQuarevelControl
    {
        private const int DefaultButtonHeight = 18;

        public event EventHandler ExpandedChanged;

        private readonly KButton btnExpand;
        private ECustomControlType controlType;
        private ECustomControlColorScheme colorScheme;
        private Size sizeOriginal;
        private Padding buttonMargins = Padding.Empty;
        private bool expanded = true;
        private bool isExpandable = true;
        private bool hideButtonWhenExpanded;
        /// <summary>
        /// True only while SetSizeSilently resizes, so OnSizeChanged does not record that size as
        /// the open size.
        /// </summary>
        private bool resizing;
        /// <summary>
        /// Cached background slices; null means they are rebuilt on the next paint.
        /// </summary>
        private Bitmap[] backgroundPieces;

        public DisclosureControl()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            btnExpand = new KButton();
            btnExpand.ControlType = ECustomControlType.Disclosure;
            btnExpand.IsExpanded = true;
            btnExpand.TabStop = false;
            btnExpand.Size = new Size(200, DefaultButtonHeight);
            btnExpand.Click += ExpandButtonClick;
            btnExpand.Paint += ExpandButtonPaint;
            Controls.Add(btnExpand);
            // Until the control is resized while open, the open size is the size it has at
            // construction.
            sizeOriginal = Size;
            UseBackgroundImage = true;
        }

        #region Properties

        public ECustomControlType ControlType
        {
            get { return controlType; }
            set { controlType = value; backgroundPieces = null; Invalidate(); }
        }

        public ECustomControlColorScheme ColorScheme
        {
            get { return colorScheme; }
            set { colorScheme = value; btnExpand.ColorScheme = value; backgroundPieces = null; Invalidate(); }
        }

        public bool Expanded
        {
            get { return expanded; }
            set
            {
                // A section that cannot close is forced open, so setting false only keeps it open.
                if (!isExpandable)
                    value = true;
                // No change of state means no resize and no ExpandedChanged.
                if (expanded == value)
                    return;
                expanded = value;
                ApplyExpandedState();
                if (ExpandedChanged != null)
                    ExpandedChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A section that cannot close stays open whatever its header is clicked.
        /// </summary>
        public bool IsExpandable
        {
            get { return isExpandable; }
            set
            {
                isExpandable = value;
                // The button shows open only while the section is both open and expandable.
                btnExpand.IsExpanded = expanded && value;
                if (!value)
                    Expanded = true;
            }
        }

        /// <summary>
        /// The open size; taken from the control's size whenever it is resized while open.
        /// </summary>
        public Size SizeOriginal
        {
            get { return sizeOriginal; }
            set
            {
                sizeOriginal = value;
                // While closed the new size is only remembered and takes effect at the next
                // opening.
                if (expanded)
                    SetSizeSilently(value);
            }
        }

        public string ButtonText
        {
            get { return btnExpand.Text; }
            set { btnExpand.Text = value; }
        }

        public Color ButtonForeColor
        {
            get { return btnExpand.ForeColor; }
            set { btnExpand.ForeColor = value; }
        }

        public Size ButtonSize
        {
            get { return btnExpand.Size; }
            // While closed the section is resized again to match the new header height.
            set { btnExpand.Size = value; if (!expanded) ApplyExpandedState(); }
        }

        public Point ButtonLocation
        {
            get { return btnExpand.Location; }
            set { btnExpand.Location = value; }
        }

        public bool HideButtonWhenExpanded
        {
            get { return hideButtonWhenExpanded; }
            set { hideButtonWhenExpanded = value; btnExpand.Visible = !(value && expanded); }
        }

        public Image ImageIcon { get; set; }

        public bool ShowIcon { get; set; }

        /// <summary>
        /// When not set the icon shows only while the section is open.
        /// </summary>
        public bool IconAlwaysVisible { get; set; }

        public int IconLeftMargin { get; set; }

        public bool UseBackgroundImage { get; set; }

        #endregion

        /// <summary>
        /// The size the section has open (true) or closed (false).
        /// </summary>
        public Size GetSize(bool isExpanded)
        {
            if (isExpanded)
                return new Size(Width, sizeOriginal.Height);
            // Closed height is the button plus its top and bottom margins: an 18-pixel button with
            // margins 3 and 2 gives 23; width is kept either way.
            return new Size(Width, btnExpand.Height + buttonMargins.Vertical);
        }

        /// <summary>
        /// Places the header button inside the section by these margins (a negative right margin
        /// lets it run past the right edge).
        /// </summary>
        public void SetExpandButtonMargins(Padding margins)
        {
            buttonMargins = margins;
            // Width is the section width less both margins, so on a 200-wide section a left margin
            // of 4 and a right margin of -10 give 206.
            btnExpand.Bounds = new Rectangle(margins.Left, margins.Top, Width - margins.Left - margins.Right, btnExpand.Height);
        }

        public void RefreshImageIcon()
        {
            btnExpand.Invalidate();
        }

        private void SetSizeSilently(Size size)
        {
            resizing = true;
            Size = size;
            resizing = false;
        }

        private void ApplyExpandedState()
        {
            btnExpand.IsExpanded = expanded && isExpandable;
            btnExpand.Visible = !(hideButtonWhenExpanded && expanded);
            // Children other than the header are hidden while closed and shown again on opening.
            foreach (Control child in Controls)
            {
                if (child != btnExpand)
                    child.Visible = expanded;
            }
            SetSizeSilently(GetSize(expanded));
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Only outside resizes while open update the open size; closed sizes and the control's
            // own resizes are skipped.
            if (!resizing && expanded)
                sizeOriginal = Size;
        }

        private void ExpandButtonClick(object sender, EventArgs e)
        {
            // Clicks on a section that cannot close are ignored.
            if (isExpandable)
                Expanded = !expanded;
        }

        private void ExpandButtonPaint(object sender, PaintEventArgs e)
        {
            // The icon needs an image and ShowIcon, and shows while open or at all times with
            // IconAlwaysVisible; it is drawn at IconLeftMargin, centred vertically in the button.
            if (ImageIcon == null || !ShowIcon || !(IconAlwaysVisible || expanded))
                return;
            e.Graphics.DrawImage(ImageIcon, IconLeftMargin, (btnExpand.Height - ImageIcon.Height) / 2, ImageIcon.Width, ImageIcon.Height);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            if (!UseBackgroundImage || Width <= 0 || Height <= 0)
                return;
            // Pieces are sliced once per cache, from the open or closed image and the dark variant
            // under the dark scheme; the joined bitmap is built again on every paint at the
            // current size.
            if (backgroundPieces == null)
            {
                string name = expanded ? ControlImages.ImageNameGroupBoxSettings : ControlImages.ImageNameGroupBoxSettingsClosed;
                if (colorScheme == ECustomControlColorScheme.Dark)
                    name += ControlImages.DarkSkinSuffix;
                backgroundPieces = ControlImages.SliceImage(ControlImages.GetImage(name));
            }
            Bitmap back = ControlImages.BuildJoinedControl(backgroundPieces, Size, false);
            if (back != null)
                e.Graphics.DrawImage(back, 0, 0);
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            // Dropping the cache here makes the next paint pick pieces for the current open state.
            backgroundPieces = null;
        }
    }
}
