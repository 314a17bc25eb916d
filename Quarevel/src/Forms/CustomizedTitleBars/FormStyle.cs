using System.Drawing;
using System.Windows.Forms;

namespace Quarevel.Forms.CustomizedTitleBars
{
    /// <summary>
    /// The look of a skinned window's frame: border, title bar text and icon placement.
    /// </summary>
    public class FormStyle
    {
        public FormStyle()
        {
            BorderColor = Color.FromArgb(102, 102, 102);
            BorderWidth = new Padding(1, 28, 1, 1);
            TitleColor = Color.Black;
            TitleFont = SystemFonts.CaptionFont;
        }

        public Color BorderColor { get; set; }

        /// <summary>The frame's width on each side; the top one includes the title bar.</summary>
        public Padding BorderWidth { get; set; }

        public Padding IconPadding { get; set; }

        public int SizingBorderWidth { get; set; }

        public int SizingCornerOffset { get; set; }

        public Color TitleColor { get; set; }

        public Font TitleFont { get; set; }

        public Padding TitlePadding { get; set; }

        public Color TitleShadowColor { get; set; }

        public bool UseTitleShadow { get; set; }
    }
}
