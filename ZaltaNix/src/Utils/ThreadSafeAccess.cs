using System.Windows.Forms;

namespace ZaltaNix.Utils
{
    /// <summary>
    /// Changes a control from any thread: the change runs on the control's own thread.
    /// </summary>
    public static class ThreadSafeAccess
    {
        private delegate void ControlBoolHandler(Control ctrl, bool value);
        private delegate void ControlHandler(Control ctrl);

        public static void SafeSetControlVisibility(Control ctrl, bool visible)
        {
            if (ctrl.InvokeRequired)
            {
                ctrl.Invoke(new ControlBoolHandler(SafeSetControlVisibility), ctrl, visible);
                return;
            }
            ctrl.Visible = visible;
        }

        public static void SafeSetControlEnability(Control ctrl, bool enabled)
        {
            if (ctrl.InvokeRequired)
            {
                ctrl.Invoke(new ControlBoolHandler(SafeSetControlEnability), ctrl, enabled);
                return;
            }
            ctrl.Enabled = enabled;
        }

        /// <summary>
        /// A control whose window is not created yet is left alone: it paints when shown.
        /// </summary>
        public static void InvokeRefresh(Control ctrl)
        {
            if (!ctrl.IsHandleCreated)
                return;
            if (ctrl.InvokeRequired)
            {
                ctrl.Invoke(new ControlHandler(InvokeRefresh), ctrl);
                return;
            }
            ctrl.Refresh();
        }
    }
}
