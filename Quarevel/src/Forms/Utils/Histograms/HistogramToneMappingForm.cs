/*
 * A histogram window bound to a ToneMapper that registers itself in MainForm.Instance.HistogramTM
 * and gets a sticky suffix chosen by photo orientation. When RegistryAccess.ShowHistogram is off,
 * the constructor makes the window fully transparent and OnShown then hides it.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using ZaltaNix;
using AldeFen.Processing;
using Quarevel.Misc;

namespace Quarevel.Forms.Utils.Histograms
{
	/// <summary>
	/// Summary description for HistogramToneMappingForm.
	/// </summary>
	public class HistogramToneMappingForm : HistogramProcessorForm
	{
        /// <summary>
        /// Override because histogram in used exclusively in Tone Mapping form
        /// </summary>
        public override HistogramProcessorForm MainFormInstanceHistogram
        {
            get { return MainForm.Instance.HistogramTM; }
            set { MainForm.Instance.HistogramTM = value as HistogramToneMappingForm; }
        }
        public ToneMapper CurrentMapper
        {
            get { return processor as ToneMapper; }
            set { processor = value; }
        }
        #region Overrides

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Hides the window right after it is shown when histograms are turned off; the zero
            // opacity set in the constructor keeps it unseen until then.
            if (Visible && !RegistryAccess.ShowHistogram)
            {
                Visible = false;
            }
        }

        #endregion
        public HistogramToneMappingForm(ToneMapper mapper, bool isPortrait)
            : base(mapper)
		{
            // isPortrait picks between two suffix values, so portrait and landscape use different
            // sticky-location names.
            StickySuffix = isPortrait ? "Portrait" : "Landscape";
            StickyLocation = true;

            if (!RegistryAccess.ShowHistogram)
                Opacity = 0;
        }



		#region Designer code for window

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.SuspendLayout();
            // 
            // HistogramToneMappingForm
            // 
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
            this.ClientSize = new System.Drawing.Size(274, 153);
            this.MaximumSize = new System.Drawing.Size(276, 176);
            this.Name = "HistogramToneMappingForm";
            this.PreviousLocation = new System.Drawing.Point(15, 15);
            this.WindowMoveOffsetX = 15;
            this.WindowMoveOffsetY = 15;
            this.ResumeLayout(false);

		}

		#endregion
	}
}
