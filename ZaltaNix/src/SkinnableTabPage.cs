using System.Windows.Forms;

namespace ZaltaNix
{
    /// <summary>
    /// A page of SkinnableTabControl. Its caption is TextReal, which the control draws on its
    /// tab; Text keeps the same value for code that reads it.
    /// </summary>
    public class SkinnableTabPage : TabPage
    {
        private string textReal = string.Empty;

        public string TextReal
        {
            get { return textReal; }
            set
            {
                textReal = value ?? string.Empty;
                Text = textReal;
                if (Parent != null)
                    Parent.Invalidate();
            }
        }

        /// <summary>
        /// Whether the page shows its vertical scroll bar when its content is taller than it.
        /// </summary>
        public bool HasVerticalScroll
        {
            get { return VerticalScroll.Visible; }
            set
            {
                if (value)
                    AutoScroll = true;
                VerticalScroll.Visible = value;
            }
        }
    }
}
