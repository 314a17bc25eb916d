using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Quarevel.Misc;
using Controls = ZaltaNix;


namespace Quarevel.Forms.Batch
{
    partial class NamingOptionsForm 
    {
        private ZaltaNix.RoundedPanel roundedPanel1;
        private ZaltaNix.RoundedPanel pnlNaming;
        private ZaltaNix.RoundedPanel pnlResizing;
        private ZaltaNix.KButton btnOK;
        private Label lblSample;
        private Label label4;
        private Label label3;
        private Controls.TouchAwareTextBox txtHeight;
        private Controls.TouchAwareTextBox txtWidth;
        private Label lblHeight;
        private Label lblWidth;
        private Controls.KCheckBox chkResize;
        private Label lblNote1;
        private Label lblNote;
        private Label lblNote3;
        private Label label6;
        private Label label5;
        private Controls.TouchAwareTextBox txtAppend;
        private Controls.KCheckBox chkConcatenate;
        private Label label1;
        private Panel panel1;
        private Controls.KRadioButton rbnSetAtEnd;
        private Controls.KRadioButton rbnSetAtStart;
        private Label lblNoteFolderName;
        private Controls.KRadioButton rbnFolderName;
        private Label label2;
        private Controls.KRadioButton rbnFirstFile;
        private Controls.KRadioButton rbnSetNumber;
        private Controls.KCheckBox chkShort;
        private Label lblNaming;
        private Label lblResizing;
        private Controls.KCheckBox chkResizeShortEdge;
        private Label label8;
        private Label lblNote2;
        private Label lblCropping;
        private ZaltaNix.RoundedPanel roundedPanel2;
        private Controls.KCheckBox chkApplyCrop;
        private Label label11;
        private Label lblCropNote2;
        private Label label13;
        private Label label14;
        private Label lblCropNote1;
        private Label lblApplyCrop;
        private System.ComponentModel.Container components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NamingOptionsForm));
            this.roundedPanel1 = new ZaltaNix.RoundedPanel();
            this.lblResizing = new System.Windows.Forms.Label();
            this.lblNaming = new System.Windows.Forms.Label();
            this.pnlResizing = new ZaltaNix.RoundedPanel();
            this.label8 = new System.Windows.Forms.Label();
            this.lblNote2 = new System.Windows.Forms.Label();
            this.chkResizeShortEdge = new ZaltaNix.KCheckBox();
            this.label6 = new System.Windows.Forms.Label();
            this.lblNote3 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.lblNote = new System.Windows.Forms.Label();
            this.chkResize = new ZaltaNix.KCheckBox();
            this.lblNote1 = new System.Windows.Forms.Label();
            this.lblWidth = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.lblHeight = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.txtWidth = new ZaltaNix.TouchAwareTextBox();
            this.txtHeight = new ZaltaNix.TouchAwareTextBox();
            this.pnlNaming = new ZaltaNix.RoundedPanel();
            this.txtAppend = new ZaltaNix.TouchAwareTextBox();
            this.chkConcatenate = new ZaltaNix.KCheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.rbnSetAtEnd = new ZaltaNix.KRadioButton();
            this.rbnSetAtStart = new ZaltaNix.KRadioButton();
            this.lblNoteFolderName = new System.Windows.Forms.Label();
            this.rbnFolderName = new ZaltaNix.KRadioButton();
            this.lblSample = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.rbnFirstFile = new ZaltaNix.KRadioButton();
            this.rbnSetNumber = new ZaltaNix.KRadioButton();
            this.chkShort = new ZaltaNix.KCheckBox();
            this.btnOK = new ZaltaNix.KButton();
            this.lblCropping = new System.Windows.Forms.Label();
            this.roundedPanel2 = new ZaltaNix.RoundedPanel();
            this.label11 = new System.Windows.Forms.Label();
            this.lblCropNote2 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.lblCropNote1 = new System.Windows.Forms.Label();
            this.lblApplyCrop = new System.Windows.Forms.Label();
            this.chkApplyCrop = new ZaltaNix.KCheckBox();
            this.roundedPanel1.SuspendLayout();
            this.pnlResizing.SuspendLayout();
            this.pnlNaming.SuspendLayout();
            this.panel1.SuspendLayout();
            this.roundedPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // roundedPanel1
            // 
            this.roundedPanel1.BackColor = Color.FromArgb(247, 247, 247);
            this.roundedPanel1.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Default;
            this.roundedPanel1.Controls.Add(this.lblCropping);
            this.roundedPanel1.Controls.Add(this.roundedPanel2);
            this.roundedPanel1.Controls.Add(this.lblResizing);
            this.roundedPanel1.Controls.Add(this.lblNaming);
            this.roundedPanel1.Controls.Add(this.pnlResizing);
            this.roundedPanel1.Controls.Add(this.pnlNaming);
            this.roundedPanel1.Controls.Add(this.btnOK);
            this.roundedPanel1.ControlType = Quarevel.Misc.ECustomControlType.Default;
            resources.ApplyResources(this.roundedPanel1, "roundedPanel1");
            this.roundedPanel1.Name = "roundedPanel1";
            // 
            // lblResizing
            // 
            resources.ApplyResources(this.lblResizing, "lblResizing");
            this.lblResizing.Name = "lblResizing";
            // 
            // lblNaming
            // 
            resources.ApplyResources(this.lblNaming, "lblNaming");
            this.lblNaming.Name = "lblNaming";
            // 
            // pnlResizing
            // 
            this.pnlResizing.BackColor = Color.FromArgb(236, 236, 236);
            this.pnlResizing.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Default;
            this.pnlResizing.Controls.Add(this.label8);
            this.pnlResizing.Controls.Add(this.lblNote2);
            this.pnlResizing.Controls.Add(this.chkResizeShortEdge);
            this.pnlResizing.Controls.Add(this.label6);
            this.pnlResizing.Controls.Add(this.lblNote3);
            this.pnlResizing.Controls.Add(this.label5);
            this.pnlResizing.Controls.Add(this.lblNote);
            this.pnlResizing.Controls.Add(this.chkResize);
            this.pnlResizing.Controls.Add(this.lblNote1);
            this.pnlResizing.Controls.Add(this.lblWidth);
            this.pnlResizing.Controls.Add(this.label4);
            this.pnlResizing.Controls.Add(this.lblHeight);
            this.pnlResizing.Controls.Add(this.label3);
            this.pnlResizing.Controls.Add(this.txtWidth);
            this.pnlResizing.Controls.Add(this.txtHeight);
            this.pnlResizing.ControlType = Quarevel.Misc.ECustomControlType.Panel;
            resources.ApplyResources(this.pnlResizing, "pnlResizing");
            this.pnlResizing.Name = "pnlResizing";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.BackColor = Color.Transparent;
            this.label8.Name = "label8";
            // 
            // lblNote2
            // 
            this.lblNote2.BackColor = Color.Transparent;
            resources.ApplyResources(this.lblNote2, "lblNote2");
            this.lblNote2.Name = "lblNote2";
            // 
            // chkResizeShortEdge
            // 
            this.chkResizeShortEdge.BackColor = Color.Transparent;
            this.chkResizeShortEdge.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Default;
            this.chkResizeShortEdge.CustomControlSize = Quarevel.Misc.ECustomControlSize.Medium;
            resources.ApplyResources(this.chkResizeShortEdge, "chkResizeShortEdge");
            this.chkResizeShortEdge.Name = "chkResizeShortEdge";
            this.chkResizeShortEdge.UseVisualStyleBackColor = true;
            this.chkResizeShortEdge.CheckedChanged += new System.EventHandler(this.chkResizeShortEdge_CheckedChanged);
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.BackColor = Color.Transparent;
            this.label6.Name = "label6";
            // 
            // lblNote3
            // 
            this.lblNote3.BackColor = Color.Transparent;
            resources.ApplyResources(this.lblNote3, "lblNote3");
            this.lblNote3.Name = "lblNote3";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.BackColor = Color.Transparent;
            this.label5.Name = "label5";
            // 
            // lblNote
            // 
            resources.ApplyResources(this.lblNote, "lblNote");
            this.lblNote.BackColor = Color.Transparent;
            this.lblNote.Name = "lblNote";
            // 
            // chkResize
            // 
            resources.ApplyResources(this.chkResize, "chkResize");
            this.chkResize.BackColor = Color.Transparent;
            this.chkResize.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Default;
            this.chkResize.CustomControlSize = Quarevel.Misc.ECustomControlSize.Small;
            this.chkResize.Name = "chkResize";
            this.chkResize.UseVisualStyleBackColor = true;
            this.chkResize.CheckedChanged += new System.EventHandler(this.chkResize_CheckedChanged);
            // 
            // lblNote1
            // 
            this.lblNote1.BackColor = Color.Transparent;
            resources.ApplyResources(this.lblNote1, "lblNote1");
            this.lblNote1.Name = "lblNote1";
            // 
            // lblWidth
            // 
            resources.ApplyResources(this.lblWidth, "lblWidth");
            this.lblWidth.BackColor = Color.Transparent;
            this.lblWidth.Name = "lblWidth";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.BackColor = Color.Transparent;
            this.label4.Name = "label4";
            // 
            // lblHeight
            // 
            resources.ApplyResources(this.lblHeight, "lblHeight");
            this.lblHeight.BackColor = Color.Transparent;
            this.lblHeight.Name = "lblHeight";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.BackColor = Color.Transparent;
            this.label3.Name = "label3";
            // 
            // txtWidth
            // 
            this.txtWidth.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.txtWidth, "txtWidth");
            this.txtWidth.Name = "txtWidth";
            // 
            // txtHeight
            // 
            this.txtHeight.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.txtHeight, "txtHeight");
            this.txtHeight.Name = "txtHeight";
            // 
            // pnlNaming
            // 
            this.pnlNaming.BackColor = Color.FromArgb(236, 236, 236);
            this.pnlNaming.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Default;
            this.pnlNaming.Controls.Add(this.txtAppend);
            this.pnlNaming.Controls.Add(this.chkConcatenate);
            this.pnlNaming.Controls.Add(this.label1);
            this.pnlNaming.Controls.Add(this.panel1);
            this.pnlNaming.Controls.Add(this.lblNoteFolderName);
            this.pnlNaming.Controls.Add(this.rbnFolderName);
            this.pnlNaming.Controls.Add(this.lblSample);
            this.pnlNaming.Controls.Add(this.label2);
            this.pnlNaming.Controls.Add(this.rbnFirstFile);
            this.pnlNaming.Controls.Add(this.rbnSetNumber);
            this.pnlNaming.Controls.Add(this.chkShort);
            this.pnlNaming.ControlType = Quarevel.Misc.ECustomControlType.Panel;
            resources.ApplyResources(this.pnlNaming, "pnlNaming");
            this.pnlNaming.Name = "pnlNaming";
            // 
            // txtAppend
            // 
            this.txtAppend.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.txtAppend, "txtAppend");
            this.txtAppend.Name = "txtAppend";
            // 
            // chkConcatenate
            // 
            this.chkConcatenate.BackColor = Color.Transparent;
            this.chkConcatenate.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Default;
            this.chkConcatenate.CustomControlSize = Quarevel.Misc.ECustomControlSize.Small;
            resources.ApplyResources(this.chkConcatenate, "chkConcatenate");
            this.chkConcatenate.Name = "chkConcatenate";
            this.chkConcatenate.UseVisualStyleBackColor = false;
            this.chkConcatenate.CheckedChanged += new System.EventHandler(this.ChangeNamingType);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.BackColor = Color.Transparent;
            this.label1.Name = "label1";
            // 
            // panel1
            // 
            this.panel1.BackColor = Color.Transparent;
            this.panel1.Controls.Add(this.rbnSetAtEnd);
            this.panel1.Controls.Add(this.rbnSetAtStart);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // rbnSetAtEnd
            // 
            this.rbnSetAtEnd.BackColor = Color.Transparent;
            this.rbnSetAtEnd.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Default;
            resources.ApplyResources(this.rbnSetAtEnd, "rbnSetAtEnd");
            this.rbnSetAtEnd.Name = "rbnSetAtEnd";
            this.rbnSetAtEnd.Tag = "1";
            this.rbnSetAtEnd.UseVisualStyleBackColor = false;
            this.rbnSetAtEnd.CheckedChanged += new System.EventHandler(this.ChangeNamingType);
            // 
            // rbnSetAtStart
            // 
            this.rbnSetAtStart.BackColor = Color.Transparent;
            this.rbnSetAtStart.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Default;
            resources.ApplyResources(this.rbnSetAtStart, "rbnSetAtStart");
            this.rbnSetAtStart.Name = "rbnSetAtStart";
            this.rbnSetAtStart.Tag = "1";
            this.rbnSetAtStart.UseVisualStyleBackColor = false;
            this.rbnSetAtStart.CheckedChanged += new System.EventHandler(this.ChangeNamingType);
            // 
            // lblNoteFolderName
            // 
            this.lblNoteFolderName.BackColor = Color.Transparent;
            resources.ApplyResources(this.lblNoteFolderName, "lblNoteFolderName");
            this.lblNoteFolderName.Name = "lblNoteFolderName";
            // 
            // rbnFolderName
            // 
            this.rbnFolderName.BackColor = Color.Transparent;
            this.rbnFolderName.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Default;
            resources.ApplyResources(this.rbnFolderName, "rbnFolderName");
            this.rbnFolderName.Name = "rbnFolderName";
            this.rbnFolderName.Tag = "1";
            this.rbnFolderName.UseVisualStyleBackColor = false;
            this.rbnFolderName.EnabledChanged += new System.EventHandler(this.rbnFolderName_EnabledChanged);
            // 
            // lblSample
            // 
            this.lblSample.BackColor = Color.Transparent;
            resources.ApplyResources(this.lblSample, "lblSample");
            this.lblSample.Name = "lblSample";
            // 
            // label2
            // 
            this.label2.BackColor = Color.Transparent;
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // rbnFirstFile
            // 
            this.rbnFirstFile.BackColor = Color.Transparent;
            this.rbnFirstFile.Checked = true;
            this.rbnFirstFile.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Default;
            resources.ApplyResources(this.rbnFirstFile, "rbnFirstFile");
            this.rbnFirstFile.Name = "rbnFirstFile";
            this.rbnFirstFile.TabStop = true;
            this.rbnFirstFile.Tag = "1";
            this.rbnFirstFile.UseVisualStyleBackColor = false;
            this.rbnFirstFile.CheckedChanged += new System.EventHandler(this.ChangeNamingType);
            // 
            // rbnSetNumber
            // 
            this.rbnSetNumber.BackColor = Color.Transparent;
            this.rbnSetNumber.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Default;
            resources.ApplyResources(this.rbnSetNumber, "rbnSetNumber");
            this.rbnSetNumber.Name = "rbnSetNumber";
            this.rbnSetNumber.Tag = "1";
            this.rbnSetNumber.UseVisualStyleBackColor = false;
            this.rbnSetNumber.CheckedChanged += new System.EventHandler(this.ChangeNamingType);
            // 
            // chkShort
            // 
            this.chkShort.BackColor = Color.Transparent;
            this.chkShort.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Default;
            this.chkShort.CustomControlSize = Quarevel.Misc.ECustomControlSize.Small;
            resources.ApplyResources(this.chkShort, "chkShort");
            this.chkShort.Name = "chkShort";
            this.chkShort.UseVisualStyleBackColor = false;
            this.chkShort.CheckedChanged += new System.EventHandler(this.ChangeNamingType);
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.BackColor = Color.Transparent;
            this.btnOK.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Default;
            this.btnOK.ControlType = Quarevel.Misc.ECustomControlType.ButtonPurple;
            this.btnOK.Icon = null;
            this.btnOK.IsExpanded = false;
            this.btnOK.IsFlatButton = false;
            this.btnOK.IsPushButton = false;
            this.btnOK.IsSelectePushButton = true;
            this.btnOK.IsToggleButton = false;
            this.btnOK.IsToggled = false;
            this.btnOK.Name = "btnOK";
            this.btnOK.PushButtonFace = null;
            this.btnOK.UseVisualStyleBackColor = false;
            this.btnOK.Click += new System.EventHandler(this.kButtonOk_Click);
            // 
            // lblCropping
            // 
            resources.ApplyResources(this.lblCropping, "lblCropping");
            this.lblCropping.Name = "lblCropping";
            // 
            // roundedPanel2
            // 
            this.roundedPanel2.BackColor = Color.FromArgb(236, 236, 236);
            this.roundedPanel2.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Default;
            this.roundedPanel2.Controls.Add(this.chkApplyCrop);
            this.roundedPanel2.Controls.Add(this.label11);
            this.roundedPanel2.Controls.Add(this.lblCropNote2);
            this.roundedPanel2.Controls.Add(this.label13);
            this.roundedPanel2.Controls.Add(this.label14);
            this.roundedPanel2.Controls.Add(this.lblCropNote1);
            this.roundedPanel2.Controls.Add(this.lblApplyCrop);
            this.roundedPanel2.ControlType = Quarevel.Misc.ECustomControlType.Panel;
            resources.ApplyResources(this.roundedPanel2, "roundedPanel2");
            this.roundedPanel2.Name = "roundedPanel2";
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.BackColor = Color.Transparent;
            this.label11.Name = "label11";
            // 
            // lblCropNote2
            // 
            this.lblCropNote2.BackColor = Color.Transparent;
            resources.ApplyResources(this.lblCropNote2, "lblCropNote2");
            this.lblCropNote2.Name = "lblCropNote2";
            // 
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.BackColor = Color.Transparent;
            this.label13.Name = "label13";
            // 
            // label14
            // 
            resources.ApplyResources(this.label14, "label14");
            this.label14.BackColor = Color.Transparent;
            this.label14.Name = "label14";
            // 
            // lblCropNote1
            // 
            this.lblCropNote1.BackColor = Color.Transparent;
            resources.ApplyResources(this.lblCropNote1, "lblCropNote1");
            this.lblCropNote1.Name = "lblCropNote1";
            // 
            // lblApplyCrop
            // 
            resources.ApplyResources(this.lblApplyCrop, "lblApplyCrop");
            this.lblApplyCrop.BackColor = Color.Transparent;
            this.lblApplyCrop.Name = "lblApplyCrop";
            // 
            // chkApplyCrop
            // 
            resources.ApplyResources(this.chkApplyCrop, "chkApplyCrop");
            this.chkApplyCrop.BackColor = Color.Transparent;
            this.chkApplyCrop.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Default;
            this.chkApplyCrop.CustomControlSize = Quarevel.Misc.ECustomControlSize.Small;
            this.chkApplyCrop.Name = "chkApplyCrop";
            this.chkApplyCrop.UseVisualStyleBackColor = true;
            // 
            // NamingOptionsForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.roundedPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "NamingOptionsForm";
            this.PreviousLocation = new System.Drawing.Point(15, 15);
            this.WindowMoveOffsetX = 15;
            this.WindowMoveOffsetY = 15;
            this.roundedPanel1.ResumeLayout(false);
            this.pnlResizing.ResumeLayout(false);
            this.pnlResizing.PerformLayout();
            this.pnlNaming.ResumeLayout(false);
            this.pnlNaming.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.roundedPanel2.ResumeLayout(false);
            this.roundedPanel2.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion
    }
}
