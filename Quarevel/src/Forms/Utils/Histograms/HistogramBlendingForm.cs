/*
 * A histogram window bound to a Blender. The base form draws the blender's output, while the
 * override below sends self-registration to MainForm.Instance.BlendingHistogram, so both the
 * constructor's registration and the close-time reset use that slot.
 */
using System.Windows.Forms;

using ZaltaNix;
using AldeFen.Processing;
using Quarevel.Misc;

namespace Quarevel.Forms.Utils.Histograms
{
	/// <summary>
	/// Summary description for HistogramBlendingForm.
	/// </summary>
	public class HistogramBlendingForm : HistogramProcessorForm
	{

        public override HistogramProcessorForm MainFormInstanceHistogram
        {
            get { return MainForm.Instance.BlendingHistogram; }
            set { MainForm.Instance.BlendingHistogram = value as HistogramBlendingForm; }
        }
        public Blender CurrentBlender
        {
            get { return processor as Blender; }
            set { processor = value; }
        }
		public HistogramBlendingForm(Blender blender)
            : base(blender)
		{
		}
    }
}
