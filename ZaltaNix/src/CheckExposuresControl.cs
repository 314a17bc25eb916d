/*
 * A panel holding a check button, a close button and an embedded browser that shows an HTML
 * report. It collapses and expands, and reports each height change to its caller. The two Toggle
 * methods keep visibility flags, change Height by the span of the part they hide, and return that
 * delta. Once loaded, it acts as an application message filter that drops Ctrl plus mouse wheel
 * messages.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using AldeFen;
using Quarevel.Misc;
using Quarevel.Utils;

namespace ZaltaNix
{
    public partial class CheckExposuresControl : UserControl, IMessageFilter
    {
        /// <summary>
        /// Windows message sent when the vertical mouse wheel turns.
        /// </summary>
        private const int WM_MOUSEWHEEL = 0x020A;

        private bool hideInternalTooltip = false;
        #region Properties

        // Propagate the event of the embedded button out.
        public event EventHandler CheckExposureClick
        {
            // Handlers go straight onto the inner button, so the sender they receive is that
            // button rather than this control.
            add
            {
                btnCheckExposures.Click += value;
            }
            remove
            {
                btnCheckExposures.Click -= value;
            }
        }

        public event EventHandler HideReportClick
        {
            add { btnHideReport.Click += value; }
            remove { btnHideReport.Click -= value; }
        }


        public string ExposureInfoHtmlText
        {
            get { return webCheckPhotoResults.DocumentText; }
            set { webCheckPhotoResults.DocumentText = value; }
        }

        public bool CanCheckExposure
        {
            get { return btnCheckExposures.Enabled; }
            set { btnCheckExposures.Enabled = value; }
        }
        #endregion

        //****************************************
        // Swallows mouse wheel messages sent while the Ctrl key is held down,
        // so that Ctrl + wheel is not passed on to the controls.
        public bool PreFilterMessage(ref Message pfm)
        {
            IntPtr wParam = pfm.WParam;
            if ((pfm.Msg == WM_MOUSEWHEEL))
          {
             // In a wheel message the low word of WParam holds key states, and bit 8 marks Ctrl;
             // the leading zeros do not make the literal octal in C#. Returning true keeps the
             // message from being dispatched.
             if ((wParam.ToInt64() & 000000008) > 0)
                return true;
          }
            return false;
        }
        //*********************************************



        public Size FullSize { get; set; }

        bool showExposuresInfo = true;
        bool showExposuresOptions = true;

        public bool HideInlineTooltip
        {
            get
            {
                return this.hideInternalTooltip;
            }
            set
            {
                if (value)
                {
                    ToolTip justInTime = new ToolTip();
                }
                this.hideInternalTooltip = value;
            }
        }

        public CheckExposuresControl()
        {
            InitializeComponent();

            // FullSize records the designer size before ResetControl hides the report and shrinks
            // the control.
            FullSize = Size;
            if (!DesignMode)
            {
                ResetControl();
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            Application.AddMessageFilter(this);
        }

        /// <summary>
        /// Depth-first search that returns the first descendant, in Controls order, that is a
        /// ScrollableControl. The parent itself is not tested, and null is returned when none is
        /// found.
        /// </summary>
        Control GetScrollableControl(Control parent)
        {
            for (int i = 0; i < parent.Controls.Count; ++i)
            {
                Control childCtrl = parent.Controls[i];

                if (childCtrl is ScrollableControl)
                {
                    return childCtrl;
                }

                if (childCtrl.HasChildren)
                {
                    Control scrollableCtrl = GetScrollableControl(childCtrl);
                    if (scrollableCtrl != null)
                    {
                        return scrollableCtrl;
                    }
                }
            }
            return null;
        }

        public int ToggleExposuresInfo(bool show)
        {
            int hDiff = 0;
            if (showExposuresInfo != show)
            {
                showExposuresInfo = show;
                webCheckPhotoResults.Visible = btnHideReport.Visible = showExposuresInfo;
                // The delta is the span from the close button's top to the browser's bottom:
                // positive when showing, negative when hiding. With Top 10 and Bottom 110 it is
                // +100 or -100. A request matching the current state returns 0.
                hDiff = showExposuresInfo ? webCheckPhotoResults.Bottom - btnHideReport.Top : btnHideReport.Top - webCheckPhotoResults.Bottom;

                pnlCheckExposures.Height += hDiff;
                Height += hDiff;
            }
            MiscUtils.TraceInDebugForm("In ToogleINFO, hDiff={0} show={1} showInf={2}", hDiff, show, showExposuresInfo);
            return hDiff;
        }

        public int ToggleExposureOptions(bool show)
        {
            int hDiff = 0;
            if (showExposuresOptions != show)
            {
                showExposuresOptions = show;

                // The whole panel height is added or removed. The panel is hidden, not resized, so
                // its Height stays available for the next show.
                hDiff = pnlCheckExposures.Height;
                if (!show)
                {
                    hDiff = -hDiff;
                }

                pnlCheckExposures.Visible = show;
                Height += hDiff;
            }
            else if (!show)
            {
                // Hiding an already hidden panel still returns minus its height, though Height is
                // left unchanged.
                hDiff = -pnlCheckExposures.Height;
            }
            MiscUtils.TraceInDebugForm("In TooglePANEL, hDiff={0} show={1} showOpt={2}", hDiff, show, showExposuresOptions);
            return hDiff;
        }

        public void ResetControl()
        {
            // In the constructor the first call changes nothing, since both flags start true; only
            // hiding the report shrinks the control.
            ToggleExposureOptions(true);
            ToggleExposuresInfo(false);
        }

    }
}
