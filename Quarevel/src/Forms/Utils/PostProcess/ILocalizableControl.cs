/*
 * Contract for a control that exposes its localizable labels and can widen them by given amounts.
 */
using System.Windows.Forms;

namespace Quarevel.Forms.Utils.PostProcess
{
  public interface ILocalizableControl
  {
    void IncreaseLabelsWidth(int wholeIncWidth, int incWidth);
    Label[] LocalizableLabels { get; }
  }
}
