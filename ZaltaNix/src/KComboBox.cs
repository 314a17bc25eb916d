using System.Drawing;
using System.Windows.Forms;

using Quarevel.Misc;

namespace ZaltaNix
{
    /// <summary>
    /// A combo box drawing its own items: each DropDownItemHeight tall, the selected one marked
    /// with a check when ItemsCanBeChecked.
    /// </summary>
    public class KComboBox : ComboBox, IQuarevelControl
    {
        private const string CheckMark = "\u2713";

        private ECustomControlType controlType;
        private ECustomControlColorScheme colorScheme;
        private ECustomControlSize customControlSize;
        private int dropDownItemHeight = 15;

        public KComboBox()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            DrawMode = DrawMode.OwnerDrawVariable;
            DropDownStyle = ComboBoxStyle.DropDownList;
        }

        public ECustomControlType ControlType
        {
            get { return controlType; }
            set { controlType = value; Invalidate(); }
        }

        public ECustomControlColorScheme ColorScheme
        {
            get { return colorScheme; }
            set { colorScheme = value; Invalidate(); }
        }

        public ECustomControlSize CustomControlSize
        {
            get { return customControlSize; }
            set { customControlSize = value; Invalidate(); }
        }

        public int DropDownItemHeight
        {
            get { return dropDownItemHeight; }
            set { dropDownItemHeight = value; }
        }

        public bool ItemsCanBeChecked { get; set; }

        protected override void OnMeasureItem(MeasureItemEventArgs e)
        {
            e.ItemHeight = dropDownItemHeight;
            base.OnMeasureItem(e);
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0 && e.Index < Items.Count)
            {
                bool isEdit = (e.State & DrawItemState.ComboBoxEdit) != 0;
                Color textColor = (e.State & DrawItemState.Selected) != 0 && !isEdit ? SystemColors.HighlightText : ForeColor;
                if (!Enabled)
                    textColor = SystemColors.GrayText;

                Rectangle textRect = e.Bounds;
                if (ItemsCanBeChecked && !isEdit)
                {
                    int markWidth = e.Bounds.Height;
                    if (e.Index == SelectedIndex)
                        TextRenderer.DrawText(e.Graphics, CheckMark, e.Font, new Rectangle(e.Bounds.Left, e.Bounds.Top, markWidth, e.Bounds.Height), textColor,
                            TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                    textRect = new Rectangle(e.Bounds.Left + markWidth, e.Bounds.Top, e.Bounds.Width - markWidth, e.Bounds.Height);
                }
                TextRenderer.DrawText(e.Graphics, GetItemText(Items[e.Index]), e.Font, textRect, textColor,
                    TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            }
            e.DrawFocusRectangle();
            base.OnDrawItem(e);
        }
    }
}
