using System.Drawing;
using System.Windows.Forms;

namespace ZaltaNix
{
    /// <summary>
    /// A list box whose items may be headed by folders: a folder item is drawn bold, and the items
    /// after it, its files, are indented under it.
    /// </summary>
    public class KListBox : ListBox
    {
        private class FolderItem
        {
            private readonly string path;

            public FolderItem(string path)
            {
                this.path = path;
            }

            public override string ToString()
            {
                return path;
            }
        }

        private const int Indent = 12;

        public KListBox()
        {
            DrawMode = DrawMode.OwnerDrawFixed;
        }

        public void AddFolderItem(string folder)
        {
            Items.Add(new FolderItem(folder));
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0 && e.Index < Items.Count)
            {
                object item = Items[e.Index];
                bool isFolder = item is FolderItem;
                bool underFolder = !isFolder && e.Index > 0 && HasFolderAbove(e.Index);
                Color textColor = (e.State & DrawItemState.Selected) != 0 ? SystemColors.HighlightText : ForeColor;
                Rectangle textRect = new Rectangle(e.Bounds.Left + (underFolder ? Indent : 0), e.Bounds.Top, e.Bounds.Width, e.Bounds.Height);
                using (Font font = isFolder ? new Font(e.Font, FontStyle.Bold) : null)
                {
                    TextRenderer.DrawText(e.Graphics, GetItemText(item), font ?? e.Font, textRect, textColor,
                        TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
                }
            }
            e.DrawFocusRectangle();
            base.OnDrawItem(e);
        }

        private bool HasFolderAbove(int index)
        {
            for (int i = index - 1; i >= 0; i--)
            {
                if (Items[i] is FolderItem)
                    return true;
            }
            return false;
        }
    }
}
