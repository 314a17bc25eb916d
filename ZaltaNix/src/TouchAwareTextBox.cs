using System;
using System.Windows.Forms;

namespace ZaltaNix
{
    /// <summary>
    /// A text box that selects its whole text when tapped or clicked into, so a touch user can type
    /// over it without selecting by hand.
    /// </summary>
    public class TouchAwareTextBox : TextBox
    {
        private bool selectOnMouseUp;

        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
            selectOnMouseUp = MouseButtons == MouseButtons.Left;
            if (!selectOnMouseUp)
                SelectAll();
        }

        protected override void OnMouseUp(MouseEventArgs mevent)
        {
            base.OnMouseUp(mevent);
            if (selectOnMouseUp && SelectionLength == 0)
                SelectAll();
            selectOnMouseUp = false;
        }
    }
}
