using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Quarevel.Forms.CustomizedTitleBars;
using Quarevel.Misc;
using ZaltaNix;
using ZaltaNix.Utils;

namespace Quarevel.Forms.Base
{
    /// <summary>
    /// Base of the program's skinned forms: each form recolours itself for a dark or a light
    /// background, may remember where the user left it (sticky location), may only hide when
    /// closed, and is placed relative to the main window.
    /// </summary>
    public class QuarevelForm : Form
    {
        protected FormBorderStyle borderStyle;
        private FormStyle formStyle = new FormStyle();
        private Control containerForUX;

        public QuarevelForm()
        {
            ForceClose = true;
            CloseButtonEnabled = true;
            WindowMoveOffsetX = 15;
            WindowMoveOffsetY = 15;
        }

        /// <summary>The look of the window's frame.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public FormStyle FormStyle
        {
            get { return formStyle; }
            set { formStyle = value ?? new FormStyle(); }
        }

        /// <summary>Where the form opens the first time, against the main window.</summary>
        public Point PreviousLocation { get; set; }

        public int WindowMoveOffsetX { get; set; }

        public int WindowMoveOffsetY { get; set; }

        /// <summary>The form remembers, per name (and suffix), where the user left it.</summary>
        public bool StickyLocation { get; set; }

        public string StickySuffix { get; set; }

        /// <summary>The form whose position the sticky location is kept against, if any.</summary>
        public Form RelativeFormForStickyLocation { get; set; }

        protected string StickyStoreName { get { return Name + (StickySuffix ?? string.Empty); } }

        /// <summary>Closing only hides the form unless ForceClose is set.</summary>
        public bool CloseHides { get; set; }

        public bool ForceClose { get; set; }

        /// <summary>Whether the form asks for a drop shadow from the window system.</summary>
        public bool EnableCreateParams { get; set; }

        /// <summary>The form that this one is placed against: its owner, or the main window.</summary>
        public Form MainParent
        {
            get { return Owner ?? MdiParent ?? MainForm.Instance; }
        }

        /// <summary>The control that holds the form's content: the form itself unless one is set.</summary>
        public Control ContainerForUX
        {
            get { return containerForUX ?? this; }
            set { containerForUX = value; }
        }

        /// <summary>The form keeps its layout at 96 DPI, whatever the screen's.</summary>
        public bool OverrideDpi { get; set; }

        /// <summary>The form keeps its width at 96 DPI, whatever the screen's.</summary>
        public bool OverrideDpiWidth { get; set; }

        /// <summary>While false, the user cannot close the form from its title bar.</summary>
        public bool CloseButtonEnabled { get; set; }

        /// <summary>Makes the form a tool window of the main window.</summary>
        public virtual void AttachToParent()
        {
            if (Owner == null && MainForm.Instance != null && MainForm.Instance != (Form)this)
                Owner = MainForm.Instance;
        }

        public Screen ActiveScreen { get { return Screen.FromControl(this); } }

        public bool WindowIsMinimized { get { return WindowState == FormWindowState.Minimized; } }

        /// <summary>The location against the main window's client area.</summary>
        public Point LocationInParent
        {
            get { return MainParent == null ? Location : MainParent.PointToClient(Location); }
            set { Location = MainParent == null ? value : MainParent.PointToScreen(value); }
        }

        /// <summary>Raised when the user has finished moving the window.</summary>
        public event EventHandler WindowDragComplete;

        public bool SameScreenAsForm(Form form)
        {
            return form != null && Screen.FromControl(form).Equals(ActiveScreen);
        }

        public void CenterInParent()
        {
            Form parent = MainParent;
            Rectangle area = parent != null ? parent.Bounds : ActiveScreen.WorkingArea;
            Location = new Point(area.Left + (area.Width - Width) / 2, area.Top + (area.Height - Height) / 2);
        }

        public void InvalidateWindow()
        {
            Invalidate(true);
            Update();
        }

        public Image GetHelpIcon()
        {
            return ControlImages.GetImage(ControlImages.ImageNameHelpIcon);
        }

        /// <summary>Hides a control; optionally moves the controls below it up and shrinks the form.</summary>
        public void ConcealControl(Control control, bool visible, bool moveUpFollowing, bool shrinkParent)
        {
            PMControlUtils.ConcealControl(control, visible, moveUpFollowing, shrinkParent);
        }

        public void ConcealControl(Control control, bool visible)
        {
            ConcealControl(control, visible, true, true);
        }

        /// <summary>The visible panels directly on the form, top to bottom.</summary>
        protected List<Panel> GetTopLevelSortedPanels()
        {
            return Controls.OfType<Panel>().Where(p => p.Visible).OrderBy(p => p.Top).ToList();
        }

        public virtual void SetStickyLocation(Point location)
        {
            if (StickyLocation)
                RegistryAccess.SetStickyLocation(StickyStoreName, StickyPoint(location, -1));
        }

        public virtual void SetDarkBackgroundScheme()
        {
            BackColor = QuarevelConstants.ColorBackDark;
            foreach (Control control in Controls)
                SetInnerControlColors(control);
        }

        public virtual void SetLightBackgroundScheme()
        {
            BackColor = SystemColors.Control;
            foreach (Control control in Controls)
                SetInnerControlColors(control);
        }

        /// <summary>Gives a control of the form the colours of the form's scheme.</summary>
        protected virtual void SetInnerControlColors(Control control)
        {
            if (control is Label || control is CheckBox || control is RadioButton || control is GroupBox)
                control.ForeColor = BackColor.GetBrightness() < 0.5f ? QuarevelConstants.ColorForeLight3 : SystemColors.ControlText;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            borderStyle = FormBorderStyle;
            if (StickyLocation)
            {
                Point stored = RegistryAccess.GetStickyLocation(StickyStoreName);
                if (stored != RegistryAccess.UndefinedPoint)
                    Location = StickyPoint(stored, 1);
            }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // Mono's ShowDialog disables a form that was shown and hidden before, along with the others.
            if (Visible && Modal && !Enabled)
                Enabled = true;
        }

        protected override void OnResizeEnd(EventArgs e)
        {
            base.OnResizeEnd(e);
            if (WindowDragComplete != null)
                WindowDragComplete(this, e);
        }

        /// <summary>
        /// Mono validates every child when a form closes, where Windows Forms validates only the
        /// active control (already validated when the focus left it): a box holding a value its
        /// Validating refuses would keep the form from closing.
        /// </summary>
        public override bool ValidateChildren()
        {
            return true;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (!CloseButtonEnabled && e.CloseReason == CloseReason.UserClosing)
                e.Cancel = true;
            base.OnFormClosing(e);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            SetStickyLocation(Location);
            // A modal dialog closing only hides; cancelling would keep Mono's modal loop running on a hidden form.
            if (CloseHides && !ForceClose && !e.Cancel && !Modal)
            {
                e.Cancel = true;
                Hide();
            }
        }

        /// <summary>A stored location is kept against RelativeFormForStickyLocation when there is one.</summary>
        private Point StickyPoint(Point location, int direction)
        {
            if (RelativeFormForStickyLocation == null)
                return location;
            Point origin = RelativeFormForStickyLocation.Location;
            return new Point(location.X + direction * origin.X, location.Y + direction * origin.Y);
        }
    }
}
