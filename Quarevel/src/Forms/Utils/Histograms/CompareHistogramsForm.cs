/*
 * Shows the brightness histogram, mean and median of one image next to those of another open image
 * that the user picks. The constructor stores the main image, takes a snapshot of the open photos
 * and fills the combo box with every other photo's file name. OnLoad draws the main histogram
 * once. Each Show click looks up the selected name in that snapshot and redraws the comparison
 * side. Both sides share GetHistogram and the library's mean and median calculation.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ZaltaNix;
using Quarevel.Misc;
using Quarevel.Utils;
using AldeFen;

namespace Quarevel.Forms.Utils.Histograms
{
	/// <summary>
	/// Compares the brightness histogram of an image with that of another open image.
	/// </summary>
	public class CompareHistogramsForm : QuarevelForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private ZaltaNix.KComboBox cbxCompareFileName;
		private ZaltaNix.HistogramControl hstMain;
		private System.Windows.Forms.Label lblFileName;
		private System.Windows.Forms.Label label1;
		private ZaltaNix.KButton btnShow;
		private ZaltaNix.HistogramControl hstComp;
		private System.Windows.Forms.Label lblHistoFor;
		private System.Windows.Forms.Label lblMedCompVal;
		private System.Windows.Forms.Label lblMeanCompVal;
		private System.Windows.Forms.Label lblMedCompTxt;
		private System.Windows.Forms.Label lblMeanCompTxt;
		private System.Windows.Forms.Label lblMedVal;
		private System.Windows.Forms.Label lblMeanVal;
		private System.Windows.Forms.Label lblMedTxt;
		private System.Windows.Forms.Label lblMeanTxt;
		private AldeFen.PhotoImage photo;
		/// <summary>
		/// Snapshot of the open photos taken in the constructor; it is not refreshed, so images
		/// opened later are never offered.
		/// </summary>
		private AldeFen.PhotoImage[] photos;

		public CompareHistogramsForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

		}

		public CompareHistogramsForm(PhotoImage photo) : this()
		{
			this.photo = photo;
			this.photos = MainForm.Instance.GetChildrenPhotos();

			this.lblFileName.Text = this.photo.ShortFileName;

			foreach (PhotoImage p in this.photos)
			{
				// Reference comparison, so only the main image object itself is left out of the
				// list.
				if (p != this.photo)
				{
					this.cbxCompareFileName.Items.Add(new FileItem(p.FileName));
				}
			}
		}
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);
			// Runs once when the form first loads, after InitializeComponent has created the
			// histogram controls.
			SetMainHistogram();
		}

		private static int[] GetHistogram(PhotoImage img)
		{
			// 32 bits per sample images are treated as 8 bits per sample
			int nBitsPerSample = img.BitsPerSample == 32 ? 8 : img.BitsPerSample;
			// One bin per 8-bit brightness level, which matches ValuesLimit of 256 on both
			// histogram controls; the native call fills it in place.
			int[] destHisto = new int[256];
			InteropPM.GetHistogramBrightness(img.Width, img.Height, img.RowStride, img.SamplesPerPixel, nBitsPerSample, img.ImageBuffer, destHisto);
			
			return destHisto;
		}

		private PhotoImage GetPhotoFromName(string fileName)
		{
			foreach (PhotoImage p in this.photos)
			{
				// With duplicate file names, the first match in the snapshot wins.
				if (p.FileName == fileName)
				{
					return p;
				}
			}

			return null;
		}

		private void SetMainHistogram()
		{
			int[] histo = GetHistogram(this.photo);
			hstMain.ImageSize = this.photo.Size;
			hstMain.Values = histo;

			int mean = 0;
			int median = 0;
			// Mean and median come back through the ref parameters; the zeros are only initial
			// values.
			QuarevelLib.CalcMeanAndMedian(histo, photo.Width, photo.Height, photo.BitsPerSample, ref mean, ref median);

			this.lblMeanVal.Text = String.Format("{0}", mean);
			this.lblMedVal.Text= String.Format("{0}", median);
		}

		private void SetCompHistogram()
		{
			// With nothing selected the method does nothing, and the comparison labels keep their
			// previous values.
			if (this.cbxCompareFileName.SelectedIndex >= 0)
			{
				string fileName = ((FileItem)this.cbxCompareFileName.Items[this.cbxCompareFileName.SelectedIndex]).FileName;
				PhotoImage p = GetPhotoFromName(fileName);

				if (p != null)
				{
					int[] histo = GetHistogram(p);
					hstComp.ImageSize = p.Size;
					this.hstComp.Values = histo;

					int mean = 0;
					int median = 0;
					QuarevelLib.CalcMeanAndMedian(histo, p.Width, p.Height, p.BitsPerSample, ref mean, ref median);

					this.lblMeanCompVal.Text = String.Format("{0}", mean);
					this.lblMedCompVal .Text= String.Format("{0}", median);
				}
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing )
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CompareHistogramsForm));
			this.lblHistoFor = new System.Windows.Forms.Label();
			this.cbxCompareFileName = new ZaltaNix.KComboBox();
			this.hstMain = new ZaltaNix.HistogramControl();
			this.lblFileName = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.hstComp = new ZaltaNix.HistogramControl();
			this.btnShow = new ZaltaNix.KButton();
			this.lblMedCompVal = new System.Windows.Forms.Label();
			this.lblMeanCompVal = new System.Windows.Forms.Label();
			this.lblMedCompTxt = new System.Windows.Forms.Label();
			this.lblMeanCompTxt = new System.Windows.Forms.Label();
			this.lblMedVal = new System.Windows.Forms.Label();
			this.lblMeanVal = new System.Windows.Forms.Label();
			this.lblMedTxt = new System.Windows.Forms.Label();
			this.lblMeanTxt = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lblHistoFor
			// 
			resources.ApplyResources(this.lblHistoFor, "lblHistoFor");
			this.lblHistoFor.Name = "lblHistoFor";
			// 
			// cbxCompareFileName
			// 
			this.cbxCompareFileName.BackColor = System.Drawing.Color.Transparent;
			this.cbxCompareFileName.CustomControlSize = Quarevel.Misc.ECustomControlSize.None;
			this.cbxCompareFileName.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.cbxCompareFileName.DropDownItemHeight = 15;
			this.cbxCompareFileName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cbxCompareFileName, "cbxCompareFileName");
			this.cbxCompareFileName.ItemsCanBeChecked = true;
			this.cbxCompareFileName.Name = "cbxCompareFileName";
			// 
			// hstMain
			// 
			this.hstMain.BackColor = System.Drawing.Color.Transparent;
			this.hstMain.Border = 0;
			this.hstMain.BorderColor = System.Drawing.Color.Yellow;
			this.hstMain.ImageSize = new System.Drawing.Size(0, 0);
			this.hstMain.ImageValues = null;
			resources.ApplyResources(this.hstMain, "hstMain");
			this.hstMain.Name = "hstMain";
			this.hstMain.TabStop = false;
			this.hstMain.Values = null;
			this.hstMain.ValuesLimit = 256;
			// 
			// lblFileName
			// 
			this.lblFileName.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(210)), ((System.Byte)(210)), ((System.Byte)(210)));
			resources.ApplyResources(this.lblFileName, "lblFileName");
			this.lblFileName.Name = "lblFileName";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// hstComp
			// 
			this.hstComp.BackColor = System.Drawing.Color.Transparent;
			this.hstComp.Border = 0;
			this.hstComp.BorderColor = System.Drawing.Color.Yellow;
			this.hstComp.ImageSize = new System.Drawing.Size(0, 0);
			this.hstComp.ImageValues = null;
			resources.ApplyResources(this.hstComp, "hstComp");
			this.hstComp.Name = "hstComp";
			this.hstComp.TabStop = false;
			this.hstComp.Values = null;
			this.hstComp.ValuesLimit = 256;
			// 
			// btnShow
			// 
			this.btnShow.ControlType = Quarevel.Misc.ECustomControlType.Flat;
			resources.ApplyResources(this.btnShow, "btnShow");
			this.btnShow.Icon = null;
			this.btnShow.IsExpanded = false;
			this.btnShow.IsFlatButton = false;
			this.btnShow.IsPushButton = false;
			this.btnShow.IsSelectePushButton = false;
			this.btnShow.IsToggleButton = false;
			this.btnShow.IsToggled = false;
			this.btnShow.Name = "btnShow";
			this.btnShow.PushButtonFace = null;
			this.btnShow.Click += new System.EventHandler(this.ButtonShowClick);
			// 
			// lblMedCompVal
			// 
			resources.ApplyResources(this.lblMedCompVal, "lblMedCompVal");
			this.lblMedCompVal.Name = "lblMedCompVal";
			// 
			// lblMeanCompVal
			// 
			resources.ApplyResources(this.lblMeanCompVal, "lblMeanCompVal");
			this.lblMeanCompVal.Name = "lblMeanCompVal";
			// 
			// lblMedCompTxt
			// 
			resources.ApplyResources(this.lblMedCompTxt, "lblMedCompTxt");
			this.lblMedCompTxt.Name = "lblMedCompTxt";
			// 
			// lblMeanCompTxt
			// 
			resources.ApplyResources(this.lblMeanCompTxt, "lblMeanCompTxt");
			this.lblMeanCompTxt.Name = "lblMeanCompTxt";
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
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(247)), ((System.Byte)(247)), ((System.Byte)(247)));
			this.Controls.Add(this.lblMedVal);
			this.Controls.Add(this.lblMeanVal);
			this.Controls.Add(this.lblMedTxt);
			this.Controls.Add(this.lblMeanTxt);
			this.Controls.Add(this.lblMedCompVal);
			this.Controls.Add(this.lblMeanCompVal);
			this.Controls.Add(this.lblMedCompTxt);
			this.Controls.Add(this.lblMeanCompTxt);
			this.Controls.Add(this.btnShow);
			this.Controls.Add(this.hstComp);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.lblFileName);
			this.Controls.Add(this.hstMain);
			this.Controls.Add(this.cbxCompareFileName);
			this.Controls.Add(this.lblHistoFor);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "CompareHistogramsForm";
			this.PreviousLocation = new System.Drawing.Point(15, 15);
			this.WindowMoveOffsetX = 15;
			this.WindowMoveOffsetY = 15;
			this.ResumeLayout(false);
		}
		#endregion

		private void ButtonShowClick(object sender, System.EventArgs e)
		{
			// The comparison updates only on this click, not when the combo box selection changes.
			SetCompHistogram();
		}
	}
}
