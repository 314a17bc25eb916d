/*
 * Draws each row's Image value in a DataGrid cell, scaled down to fit inside a 2-pixel margin and
 * centred; rows without an Image get only the background. Editing is switched off: the edit hooks
 * do nothing and Commit always succeeds.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ZaltaNix
{
    /// <summary>
    /// A read-only DataGrid column showing the bitmap of each row, centred in its cell.
    /// </summary>
    public class DataGridPreviewImageColumn : DataGridColumnStyle
    {
        private const int PreviewHeight = 90;
        private const int Margin = 2;

        public DataGridPreviewImageColumn()
        {
            ReadOnly = true;
        }

        protected override void Abort(int rowNum)
        {
        }

        protected override bool Commit(CurrencyManager dataSource, int rowNum)
        {
            return true;
        }

        protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string displayText, bool cellIsVisible)
        {
        }

        protected override int GetMinimumHeight()
        {
            // 94 pixels: the 90-pixel preview plus a margin above and below.
            return PreviewHeight + 2 * Margin;
        }

        protected override int GetPreferredHeight(Graphics g, object value)
        {
            Image image = value as Image;
            // Rows without an Image fall back to the minimum height.
            return image != null ? image.Height + 2 * Margin : GetMinimumHeight();
        }

        protected override Size GetPreferredSize(Graphics g, object value)
        {
            Image image = value as Image;
            return image != null ? new Size(image.Width + 2 * Margin, image.Height + 2 * Margin) : new Size(Width, GetMinimumHeight());
        }

        protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum)
        {
            // Both shorter overloads end in the full one, with the window background and text
            // brushes.
            Paint(g, bounds, source, rowNum, false);
        }

        protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, bool alignToRight)
        {
            Paint(g, bounds, source, rowNum, SystemBrushes.Window, SystemBrushes.WindowText, alignToRight);
        }

        protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, Brush backBrush, Brush foreBrush, bool alignToRight)
        {
            g.FillRectangle(backBrush, bounds);
            Image image = GetColumnValueAtRow(source, rowNum) as Image;
            if (image == null)
                return;
            // The scale fits the image inside the cell less its margins and never enlarges it: a
            // 400x300 image in a 200x94 cell gives min(196/400, 90/300) = 0.3, so it is drawn
            // 120x90, 40 pixels from the left and 2 from the top.
            float scale = System.Math.Min(1f, System.Math.Min((float)(bounds.Width - 2 * Margin) / image.Width, (float)(bounds.Height - 2 * Margin) / image.Height));
            int w = (int)(image.Width * scale), h = (int)(image.Height * scale);
            g.DrawImage(image, bounds.Left + (bounds.Width - w) / 2, bounds.Top + (bounds.Height - h) / 2, w, h);
        }
    }
}
