/*
 * Shows an image inside a surrounding Panel whose background colour forms a visible frame. The
 * constructor creates the panel and adds the control to it. On each resize the control is inset by
 * FrameThickness and the panel grows to leave that margin on every side. Selection is stored only
 * as the panel colour, switched between the selected and unselected colours.
 */
using System.Drawing;
using System.Windows.Forms;
using ZaltaNix;

namespace Quarevel.Forms.ToneMapping
{
    /// <summary>
    /// A picture box that is usually within a Panel. 
    /// </summary>
    public class FramedPictureBox : DisplayableImageControl
    {
        private Color selectedColor = Color.White;
        private Color unselectedColor = Color.Transparent;
        private int frameThickness = 2;

        public FramedPictureBox()
        {
            framingPanel = new Panel();
            framingPanel.TabStop = false;

            framingPanel.Controls.Add(this);
        }

        private PictureBox starIcon;
        private Panel framingPanel;

        public Panel FramingPanel
        {
            get { return framingPanel; }
            set { framingPanel = value; }
        }
        public Color FrameColor
        {
            get { return framingPanel.BackColor; }
            set { framingPanel.BackColor = value; }
        }
        public Color FrameSelectedColor
        {
            get { return selectedColor; }
            set { selectedColor = value; }
        }
        public PictureBox StarIcon
        {
            get { return starIcon; }
            set { starIcon = value; }
        }
        public string PresetName { get; set; }
        public Color FrameUnSelectedColor
        {
            get { return unselectedColor; }
            set { unselectedColor = value; }
        }
        public bool IsSelected
        {
            // Selection is read back from the panel colour, so if both colours are equal this
            // reports selected either way.
            get { return FrameColor == selectedColor; }
            set { FrameColor = value ? selectedColor : unselectedColor; }
        }
        public int FrameThickness
        {
            get { return frameThickness; }
            // A new thickness is applied only at the next size change.
            set { frameThickness = value; }
        }
        protected override void OnSizeChanged(System.EventArgs e)
        {
            base.OnSizeChanged(e);

            if (framingPanel != null)
            {
                // For a 100 by 50 image and thickness 2, the image sits at (2,2) in a 104 by 54
                // panel.
                this.Location = new Point(FrameThickness, FrameThickness);
                framingPanel.Size = new Size(Width + FrameThickness * 2, Height + frameThickness * 2);
            }
        }
    }
}
