/*
 * Draws every tab of this TabControl itself. The constructor sets DrawMode to OwnerDrawFixed, so
 * OnDrawItem runs once for each tab. For each tab it cuts the matching cell from the tab button
 * strip, stretches it to the tab's bounds through ControlImages, and centres the caption over it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ZaltaNix
{
    /// <summary>
    /// A tab control drawing its tabs from the tab button artwork (a vertical strip: selected tab,
    /// other tab), with the pages' TextReal as captions.
    /// </summary>
    public class SkinnableTabControl : TabControl
    {
        /// <summary>
        /// The strip holds this many cells stacked vertically. The cell height is the strip height
        /// divided by this count, so a 60-pixel strip gives 30-pixel cells.
        /// </summary>
        private const int TabStates = 2;
        private const int SliceMargin = 4;

        public SkinnableTabControl()
        {
            DrawMode = TabDrawMode.OwnerDrawFixed;
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            base.OnDrawItem(e);
            // Indices outside the page list, such as -1, are ignored before TabPages is indexed.
            if (e.Index < 0 || e.Index >= TabPages.Count)
                return;
            TabPage page = TabPages[e.Index];
            bool selected = e.Index == SelectedIndex;

            Bitmap strip = ControlImages.GetImage(ControlImages.ImageNameButtonsTab);
            // The selected tab uses cell 0 of the strip and every other tab uses cell 1.
            Bitmap cell = ControlImages.GetImage(ControlImages.ImageNameButtonsTab, true, selected ? 0 : 1, new Size(strip.Width, strip.Height / TabStates));
            Bitmap back = ControlImages.BuildJoinedControl(ControlImages.SliceImage(cell, SliceMargin), e.Bounds.Size, false);
            // When BuildJoinedControl gives null, no background is drawn, but the caption still
            // is.
            if (back != null)
                e.Graphics.DrawImage(back, e.Bounds.Location);

            SkinnableTabPage skinnable = page as SkinnableTabPage;
            // A SkinnableTabPage shows its TextReal; any other page falls back to Text.
            string caption = skinnable != null ? skinnable.TextReal : page.Text;
            // Disabled pages are drawn in GrayText, and captions wider than the tab end in an
            // ellipsis.
            TextRenderer.DrawText(e.Graphics, caption, e.Font, e.Bounds, page.Enabled ? ForeColor : SystemColors.GrayText,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }
    }
}
