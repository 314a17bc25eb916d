/*
 * Shows brightness, red, green and blue histograms for one PhotoImage, with the mean and median of
 * its brightness. The photo constructor stores the image and formats the caption. OnLoad shows the
 * 32-bit note and then calls SetHistograms. SetHistograms has the native routines fill four
 * 256-bin arrays from the image buffer, hands each array to its control, and fills the mean and
 * median labels. OnLoad reads the photo, so the form needs the constructor that takes one.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using ZaltaNix;
using AldeFen;
using Quarevel.Misc;

namespace Quarevel.Forms.Utils.Histograms
{
	/// <summary>
	/// Summary description for Histogram8BitsForm.
	/// </summary>
	public class Histogram8BitsForm : QuarevelForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;

        /// <summary>
        /// Set only by the photo constructor, then read by OnLoad and SetHistograms.
        /// </summary>
        private PhotoImage photo;
        private Label[] lblGrad;
        private Label lblMedVal;
        private Label lblMeanVal;
        private Label lblMedTxt;
        private Label lblMeanTxt;
        private GroupBox groupBox1;
        private HistogramControl hstRed;
        private GroupBox groupBox2;
        private GroupBox groupBox3;
        private GroupBox groupBox4;
        private HistogramControl hstGreen;
        private HistogramControl hstBlue;
        private HistogramControl hstBright;
        private Label lblHdrNote;

        // Helper string to convert floats to string with 2 decimal parts
        private const string FloatFormat = "{0:F2}";

        /// <summary>
		/// Constructor.
		/// </summary>
		public Histogram8BitsForm()
		{
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // The designer sets Border to 0 on every histogram, so the border width is applied
            // here after InitializeComponent to override it.
            hstBright.Border = 2;
            hstRed.Border = 2;
            hstGreen.Border = 2;
            hstBlue.Border = 2;
		}

        /// <summary>
        /// Constructor with PhotoImage that will be displayed
        /// </summary>
        public Histogram8BitsForm(PhotoImage photo)
            : this()
        {
            // This must be assigned before Text is formatted, because the caption reads
            // ShortFileName from this field.
            this.photo = photo;
            // The caption from resources is used as a format string; its {0} placeholder receives
            // the photo's short file name.
            this.Text = String.Format(Text, this.photo.ShortFileName);
        }

		protected override void OnLoad(EventArgs e)
		{
            // The note is shown only for 32-bit photos, whose histograms are computed as if they
            // were 8-bit.
            lblHdrNote.Visible = (photo.BitsPerSample == 32);

            // The histograms are filled before base.OnLoad raises the Load event, so Load handlers
            // already see populated controls.
            SetHistograms();

            base.OnLoad(e);
		}

        private void SetHistograms()
        {
            int bitDepth = photo.BitsPerSample;
            // 32-bit data is passed to the native histogram routines with a bit depth of 8, so
            // each of the four arrays has 256 bins.
            if (bitDepth == 32)
                bitDepth = 8;
            // There are 256 bins for every channel, matching the ValuesLimit of 256 that the
            // designer sets on each control.
            int[] hstBrightValues = new int[256];
            int[] hstRedValues = new int[256];
            int[] hstGreenValues = new int[256];
            int[] hstBlueValues = new int[256];
            // Both native calls read the same buffer with the photo's row stride and samples per
            // pixel, and fill the arrays passed to them in place.
            InteropPM.GetHistogramBrightness(photo.Width, photo.Height, photo.RowStride, photo.SamplesPerPixel, bitDepth, photo.ImageBuffer, hstBrightValues);
            InteropPM.GetHistogramColor(photo.Width, photo.Height, photo.RowStride, photo.SamplesPerPixel, bitDepth, photo.ImageBuffer, hstRedValues, hstGreenValues, hstBlueValues);

            // ImageSize is set before Values on every control.
            hstBright.ImageSize = photo.Size;
            // Each control gets the photo size before its bins.
            hstRed.ImageSize = photo.Size;
            hstGreen.ImageSize = photo.Size;
            hstBlue.ImageSize = photo.Size;

            hstBright.Values = hstBrightValues;
            hstRed.Values = hstRedValues;
            hstGreen.Values = hstGreenValues;
            hstBlue.Values = hstBlueValues;

            // Both start at 0 and are filled through ref parameters. Being ints, they are shown
            // without decimals.
            int median = 0;
            int mean = 0;
            // The bitDepth adjusted above is passed here, matching the depth the histogram was
            // built with.
            QuarevelLib.CalcMeanAndMedian(hstBrightValues, photo.Width, photo.Height, bitDepth, ref mean, ref median);
            lblMeanVal.Text = String.Format("{0}", mean);
            lblMedVal.Text = String.Format("{0}", median);

        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed components are released only when disposing is true, that is when called
			// through Dispose and not from a finalizer.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			// The base form is disposed in both cases.
			base.Dispose( disposing );
		}



		#region Blending form designer code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Histogram8BitsForm));
			this.lblMedVal = new System.Windows.Forms.Label();
			this.lblMeanVal = new System.Windows.Forms.Label();
			this.lblMedTxt = new System.Windows.Forms.Label();
			this.lblMeanTxt = new System.Windows.Forms.Label();
			this.lblHdrNote = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.hstRed = new ZaltaNix.HistogramControl();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.hstGreen = new ZaltaNix.HistogramControl();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.hstBlue = new ZaltaNix.HistogramControl();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.hstBright = new ZaltaNix.HistogramControl();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblMedVal
			// 
			resources.ApplyResources(this.lblMedVal, "lblMedVal");
			this.lblMedVal.Name = "lblMedVal";
			// 
			// lblMeanVal
			// 
			resources.ApplyResources(this.lblMeanVal, "lblMeanVal");
			this.lblMeanVal.Name = "lblMeanVal";
			// 
			// lblMedTxt
			// 
			resources.ApplyResources(this.lblMedTxt, "lblMedTxt");
			this.lblMedTxt.Name = "lblMedTxt";
			// 
			// lblMeanTxt
			// 
			resources.ApplyResources(this.lblMeanTxt, "lblMeanTxt");
			this.lblMeanTxt.Name = "lblMeanTxt";
			// 
			// lblHdrNote
			// 
			resources.ApplyResources(this.lblHdrNote, "lblHdrNote");
			this.lblHdrNote.Name = "lblHdrNote";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.hstRed);
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// hstRed
			// 
			this.hstRed.BackColor = System.Drawing.Color.Transparent;
			this.hstRed.Border = 0;
			this.hstRed.BorderColor = System.Drawing.Color.Transparent;
			this.hstRed.ForeColor = System.Drawing.Color.Red;
			this.hstRed.ImageSize = new System.Drawing.Size(0, 0);
			this.hstRed.ImageValues = null;
			resources.ApplyResources(this.hstRed, "hstRed");
			this.hstRed.Name = "hstRed";
			this.hstRed.TabStop = false;
			this.hstRed.Values = null;
			this.hstRed.ValuesLimit = 256;
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.hstGreen);
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// hstGreen
			// 
			this.hstGreen.BackColor = System.Drawing.Color.Transparent;
			this.hstGreen.Border = 0;
			this.hstGreen.BorderColor = System.Drawing.Color.Transparent;
			this.hstGreen.ForeColor = System.Drawing.Color.Green;
			this.hstGreen.ImageSize = new System.Drawing.Size(0, 0);
			this.hstGreen.ImageValues = null;
			resources.ApplyResources(this.hstGreen, "hstGreen");
			this.hstGreen.Name = "hstGreen";
			this.hstGreen.TabStop = false;
			this.hstGreen.Values = null;
			this.hstGreen.ValuesLimit = 256;
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.hstBlue);
			resources.ApplyResources(this.groupBox3, "groupBox3");
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.TabStop = false;
			// 
			// hstBlue
			// 
			this.hstBlue.BackColor = System.Drawing.Color.Transparent;
			this.hstBlue.Border = 0;
			this.hstBlue.BorderColor = System.Drawing.Color.Transparent;
			this.hstBlue.ForeColor = System.Drawing.Color.Blue;
			this.hstBlue.ImageSize = new System.Drawing.Size(0, 0);
			this.hstBlue.ImageValues = null;
			resources.ApplyResources(this.hstBlue, "hstBlue");
			this.hstBlue.Name = "hstBlue";
			this.hstBlue.TabStop = false;
			this.hstBlue.Values = null;
			this.hstBlue.ValuesLimit = 256;
			// 
			// groupBox4
			// 
			this.groupBox4.Controls.Add(this.hstBright);
			resources.ApplyResources(this.groupBox4, "groupBox4");
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.TabStop = false;
			// 
			// hstBright
			// 
			this.hstBright.BackColor = System.Drawing.Color.Transparent;
			this.hstBright.Border = 0;
			this.hstBright.BorderColor = System.Drawing.Color.Transparent;
			this.hstBright.ImageSize = new System.Drawing.Size(0, 0);
			this.hstBright.ImageValues = null;
			resources.ApplyResources(this.hstBright, "hstBright");
			this.hstBright.Name = "hstBright";
			this.hstBright.TabStop = false;
			this.hstBright.Values = null;
			this.hstBright.ValuesLimit = 256;
			// 
			// Histogram8BitsForm
			// 
			resources.ApplyResources(this, "$this");
			this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
			this.Controls.Add(this.groupBox4);
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.lblHdrNote);
			this.Controls.Add(this.lblMedVal);
			this.Controls.Add(this.lblMeanVal);
			this.Controls.Add(this.lblMedTxt);
			this.Controls.Add(this.lblMeanTxt);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "Histogram8BitsForm";
			this.PreviousLocation = new System.Drawing.Point(15, 15);
			this.WindowMoveOffsetX = 15;
			this.WindowMoveOffsetY = 15;
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.groupBox4.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion
	}
}
