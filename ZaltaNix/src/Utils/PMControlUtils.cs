using System.Windows.Forms;

namespace ZaltaNix.Utils
{
    public static class PMControlUtils
    {
        /// <summary>
        /// Shows or hides a control. When hidden with moveUpFollowing, the controls of the same
        /// parent below it move up by its height, and with shrinkParent the parent loses that height.
        /// Shown again, the space is not given back.
        /// </summary>
        public static void ConcealControl(Control ctrl, bool visible, bool moveUpFollowing, bool shrinkParent)
        {
            ctrl.Visible = visible;
            if (visible || ctrl.Parent == null)
                return;

            int dy = ctrl.Height;
            if (moveUpFollowing)
            {
                foreach (Control sibling in ctrl.Parent.Controls)
                {
                    if (sibling != ctrl && sibling.Top >= ctrl.Bottom)
                        sibling.Top -= dy;
                }
            }
            if (shrinkParent)
                ctrl.Parent.Height -= dy;
        }
    }
}
