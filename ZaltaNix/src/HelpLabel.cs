/*
 * A label that shows the tooltip text of whichever control the mouse rests on, shrinking its font
 * until the text fits. The public SetHelpHandlers must run first, because it stores the font and
 * tooltip the hover handler reads and wires the handlers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;


using Quarevel.Misc;
using Quarevel.Utils;

namespace ZaltaNix
{
    public class HelpLabel : Label
    {
        private Font curFont;
        private Control helpParent;

        private Dictionary<string, Font> textFonts;

        public ToolTip HelpToolTip { get; set; }

        public HelpLabel()
        {
        }

        /// <summary>
        /// Recurses before testing each control, so every descendant at any depth whose tooltip
        /// text is not blank gets both handlers.
        /// </summary>
        private static void SetHelpHandlers(Control parCtrl, ToolTip parTip, EventHandler tipHandler, EventHandler tipOutHandler)
        {
            foreach (Control ctrl in parCtrl.Controls)
            {
                if (ctrl.HasChildren)
                {
                    SetHelpHandlers(ctrl, parTip, tipHandler, tipOutHandler);
                }

                string tipText = parTip.GetToolTip(ctrl);
                if (tipText != null && tipText.Trim().Length > 0)
                {
                    ctrl.MouseHover += tipHandler;
                    ctrl.MouseLeave += tipOutHandler;
                }
            }
        }

        public void SetHelpHandlers(Control parCtrl, ToolTip parTip)
        {
            // The font at this moment is the starting point for every later fit, so shrinking does
            // not accumulate across hovers.
            curFont = Font;

            HelpToolTip = parTip;
            helpParent = parCtrl;

            SetHelpHandlers(helpParent, HelpToolTip, HandleToolTipMouseOver, HandleToolTipMouseOut);
        }

        private void HandleToolTipMouseOver(object sender, System.EventArgs e)
        {
            string text = HelpToolTip.GetToolTip((Control)sender);
            if (text != null && text.Trim().Length > 0)
            {
                Font font = new Font(curFont, curFont.Style);

                Graphics g = Graphics.FromHwnd(Handle);
                // With the label Width as the wrap width, the size drops by 0.1 point per pass
                // until the wrapped text is no taller than the label.
                while (g.MeasureString(text, font, Width).Height > Height)
                {
                    font = new Font(font.FontFamily, font.Size - 0.1f);
                }
                Font = font; 
                Text = text;
            }
        }

        private void HandleToolTipMouseOut(object sender, System.EventArgs e)
        {
            // Only the text is cleared; the shrunk font stays until the next hover.
            Text = string.Empty;
        }
    }
}
