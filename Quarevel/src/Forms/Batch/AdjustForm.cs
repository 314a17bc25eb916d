/*
 * Builds a fixed tool-window dialog holding one AdjustSlidersControl and an OK button placed from
 * the control's bounds; callers reach the sliders through AdjustUserControl and can reset them
 * with SetDefault.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using ZaltaNix;
using ZaltaNix.Blending;
using AldeFen.Processing.Settings;
using Quarevel.Misc;

namespace Quarevel.Forms.Batch
{
    /// <summary>
    /// Batch dialog for the Adjust fusion's settings. The settings are read back through
    /// AdjustUserControl after it closes, since OK only closes the form.
    /// </summary>
    public class AdjustForm : QuarevelForm
    {
        private readonly AdjustSlidersControl ctrlAdjust;
        private readonly KButton btnOK;

        public AdjustForm()
        {
            Text = LocalText.TextMethodNameBlendingAdjust;
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.CenterParent;
            ctrlAdjust = new AdjustSlidersControl();
            ctrlAdjust.Location = new Point(8, 8);
            btnOK = new KButton();
            btnOK.Text = LocalText.TextOkButtonText;
            btnOK.Size = new Size(80, 25);
            // The button is right-aligned under the sliders; for a control whose Right is 308, the
            // 80-wide button starts at x 228.
            btnOK.Location = new Point(ctrlAdjust.Right - btnOK.Width, ctrlAdjust.Bottom + 8);
            // OK closes without setting DialogResult, so callers cannot tell OK from closing the
            // window by that result.
            btnOK.Click += (sender, e) => Close();
            Controls.Add(ctrlAdjust);
            Controls.Add(btnOK);
            AcceptButton = btnOK;
            // The window fits its contents with an 8-pixel margin to the right of the sliders and
            // below the button.
            ClientSize = new Size(ctrlAdjust.Right + 8, btnOK.Bottom + 8);
        }

        public AdjustSlidersControl AdjustUserControl
        {
            get { return ctrlAdjust; }
        }

        public void SetDefault()
        {
            ctrlAdjust.Reset();
        }
    }
}
