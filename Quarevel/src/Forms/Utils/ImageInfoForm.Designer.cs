namespace Quarevel.Forms.Utils
{
	partial class ImageInfoForm
	{
		private ZaltaNix.RoundedPanel roundedPanel1;
		private System.Windows.Forms.Label lblTxtWidth;
		private System.Windows.Forms.Label lblWidth;
		private System.Windows.Forms.Label lblHeight;
		private System.Windows.Forms.Label lblTxtHeight;
		private System.Windows.Forms.Label lblChannels;
		private System.Windows.Forms.Label lblTxtChannels;
		private System.Windows.Forms.Label lblPixelDepth;
		private System.Windows.Forms.Label lblTxtPixelDepth;
		private ZaltaNix.RoundedPanel roundedPanel2;
		private System.Windows.Forms.Label lblIso;
		private System.Windows.Forms.Label lblTxtIso;
		private System.Windows.Forms.Label lblAperture;
		private System.Windows.Forms.Label lblTxtAperture;
		private System.Windows.Forms.Label lblExposure;
		private System.Windows.Forms.Label lblTxtExposure;
		private ZaltaNix.RoundedPanel roundedPanel3;
		private System.Windows.Forms.Label lblDR;
		private System.Windows.Forms.Label lblTxtDR;

		private System.ComponentModel.Container components = null;

		private System.Windows.Forms.Label label1;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImageInfoForm));
			this.roundedPanel1 = new ZaltaNix.RoundedPanel();
			this.lblPixelDepth = new System.Windows.Forms.Label();
			this.lblTxtPixelDepth = new System.Windows.Forms.Label();
			this.lblChannels = new System.Windows.Forms.Label();
			this.lblTxtChannels = new System.Windows.Forms.Label();
			this.lblHeight = new System.Windows.Forms.Label();
			this.lblTxtHeight = new System.Windows.Forms.Label();
			this.lblWidth = new System.Windows.Forms.Label();
			this.lblTxtWidth = new System.Windows.Forms.Label();
			this.roundedPanel2 = new ZaltaNix.RoundedPanel();
			this.lblIso = new System.Windows.Forms.Label();
			this.lblTxtIso = new System.Windows.Forms.Label();
			this.lblAperture = new System.Windows.Forms.Label();
			this.lblTxtAperture = new System.Windows.Forms.Label();
			this.lblExposure = new System.Windows.Forms.Label();
			this.lblTxtExposure = new System.Windows.Forms.Label();
			this.roundedPanel3 = new ZaltaNix.RoundedPanel();
			this.lblDR = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.lblTxtDR = new System.Windows.Forms.Label();
			this.roundedPanel1.SuspendLayout();
			this.roundedPanel2.SuspendLayout();
			this.roundedPanel3.SuspendLayout();
			this.SuspendLayout();
			// 
			// roundedPanel1
			// 
			this.roundedPanel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
			this.roundedPanel1.Controls.Add(this.lblPixelDepth);
			this.roundedPanel1.Controls.Add(this.lblTxtPixelDepth);
			this.roundedPanel1.Controls.Add(this.lblChannels);
			this.roundedPanel1.Controls.Add(this.lblTxtChannels);
			this.roundedPanel1.Controls.Add(this.lblHeight);
			this.roundedPanel1.Controls.Add(this.lblTxtHeight);
			this.roundedPanel1.Controls.Add(this.lblWidth);
			this.roundedPanel1.Controls.Add(this.lblTxtWidth);
			this.roundedPanel1.ControlType = Quarevel.Misc.ECustomControlType.InfoPanel;
			resources.ApplyResources(this.roundedPanel1, "roundedPanel1");
			this.roundedPanel1.Name = "roundedPanel1";
			// 
			// lblPixelDepth
			// 
			this.lblPixelDepth.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblPixelDepth, "lblPixelDepth");
			this.lblPixelDepth.Name = "lblPixelDepth";
			// 
			// lblTxtPixelDepth
			// 
			this.lblTxtPixelDepth.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblTxtPixelDepth, "lblTxtPixelDepth");
			this.lblTxtPixelDepth.Name = "lblTxtPixelDepth";
			// 
			// lblChannels
			// 
			this.lblChannels.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblChannels, "lblChannels");
			this.lblChannels.Name = "lblChannels";
			// 
			// lblTxtChannels
			// 
			this.lblTxtChannels.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblTxtChannels, "lblTxtChannels");
			this.lblTxtChannels.Name = "lblTxtChannels";
			// 
			// lblHeight
			// 
			this.lblHeight.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblHeight, "lblHeight");
			this.lblHeight.Name = "lblHeight";
			// 
			// lblTxtHeight
			// 
			this.lblTxtHeight.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblTxtHeight, "lblTxtHeight");
			this.lblTxtHeight.Name = "lblTxtHeight";
			// 
			// lblWidth
			// 
			this.lblWidth.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblWidth, "lblWidth");
			this.lblWidth.Name = "lblWidth";
			// 
			// lblTxtWidth
			// 
			this.lblTxtWidth.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblTxtWidth, "lblTxtWidth");
			this.lblTxtWidth.Name = "lblTxtWidth";
			// 
			// roundedPanel2
			// 
			this.roundedPanel2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
			this.roundedPanel2.Controls.Add(this.lblIso);
			this.roundedPanel2.Controls.Add(this.lblTxtIso);
			this.roundedPanel2.Controls.Add(this.lblAperture);
			this.roundedPanel2.Controls.Add(this.lblTxtAperture);
			this.roundedPanel2.Controls.Add(this.lblExposure);
			this.roundedPanel2.Controls.Add(this.lblTxtExposure);
			this.roundedPanel2.ControlType = Quarevel.Misc.ECustomControlType.InfoPanel;
			resources.ApplyResources(this.roundedPanel2, "roundedPanel2");
			this.roundedPanel2.Name = "roundedPanel2";
			// 
			// lblIso
			// 
			this.lblIso.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblIso, "lblIso");
			this.lblIso.Name = "lblIso";
			// 
			// lblTxtIso
			// 
			this.lblTxtIso.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblTxtIso, "lblTxtIso");
			this.lblTxtIso.Name = "lblTxtIso";
			// 
			// lblAperture
			// 
			this.lblAperture.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblAperture, "lblAperture");
			this.lblAperture.Name = "lblAperture";
			// 
			// lblTxtAperture
			// 
			this.lblTxtAperture.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblTxtAperture, "lblTxtAperture");
			this.lblTxtAperture.Name = "lblTxtAperture";
			// 
			// lblExposure
			// 
			this.lblExposure.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblExposure, "lblExposure");
			this.lblExposure.Name = "lblExposure";
			// 
			// lblTxtExposure
			// 
			this.lblTxtExposure.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblTxtExposure, "lblTxtExposure");
			this.lblTxtExposure.Name = "lblTxtExposure";
			// 
			// roundedPanel3
			// 
			this.roundedPanel3.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
			this.roundedPanel3.Controls.Add(this.lblDR);
			this.roundedPanel3.Controls.Add(this.label1);
			this.roundedPanel3.Controls.Add(this.lblTxtDR);
			this.roundedPanel3.ControlType = Quarevel.Misc.ECustomControlType.InfoPanel;
			resources.ApplyResources(this.roundedPanel3, "roundedPanel3");
			this.roundedPanel3.Name = "roundedPanel3";
			// 
			// lblDR
			// 
			this.lblDR.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblDR, "lblDR");
			this.lblDR.Name = "lblDR";
			// 
			// label1
			// 
			this.label1.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// lblTxtDR
			// 
			this.lblTxtDR.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblTxtDR, "lblTxtDR");
			this.lblTxtDR.Name = "lblTxtDR";
			// 
			// ImageInfoForm
			// 
			resources.ApplyResources(this, "$this");
			this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
			this.Controls.Add(this.roundedPanel3);
			this.Controls.Add(this.roundedPanel2);
			this.Controls.Add(this.roundedPanel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "ImageInfoForm";
			this.PreviousLocation = new System.Drawing.Point(15, 15);
			this.WindowMoveOffsetX = 15;
			this.WindowMoveOffsetY = 15;
			this.roundedPanel1.ResumeLayout(false);
			this.roundedPanel2.ResumeLayout(false);
			this.roundedPanel3.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion
	}
}
