using System.Drawing;
using System.Windows.Forms;

using ZaltaNix;

namespace Quarevel.Forms.Utils.PostProcess
{
    /// <summary>
    /// Base of the finishing-touch panels: a row of labels, each with its slider and value box.
    /// Widening the labels for a longer translation moves the sliders and values right. Not
    /// abstract, so that the designer can show the panels.
    /// </summary>
    public class UnabstractedLocalizableControl : UserControl, ILocalizableControl
    {
        public virtual Label[] LocalizableLabels { get { return new Label[0]; } }

        public virtual TextBox[] ValueLabels { get { return new TextBox[0]; } }

        public virtual KSlider[] Sliders { get { return new KSlider[0]; } }

        public void IncreaseLabelsWidth(int wholeIncWidth, int incWidth)
        {
            foreach (Label label in LocalizableLabels)
                label.Width += incWidth;
            foreach (TextBox value in ValueLabels)
                value.Left += incWidth;
            foreach (KSlider slider in Sliders)
                slider.Left += incWidth;
            Width += wholeIncWidth;
        }
    }
}
