/*
 * Collects batch output options in a dialog: whether to resize, the target width and height, and a
 * sharpening and a contrast preset. The constructor builds the controls and replaces the combo
 * items with localized preset names. It then gives both combo boxes one shared width and sets the
 * size fields to 1000 by 1000. Each size box is checked when it loses focus and falls back to the
 * last accepted value kept in w or h. Callers read the public properties, and the OK button only
 * closes the form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Text;

using Quarevel;
using Quarevel.Misc;
using AldeFen;
using ZaltaNix;

namespace Quarevel.Forms.Batch
{
	public class OutputOptionsForm : QuarevelForm {

		private bool			onlyOneMethod;
		private RoundedPanel roundedPanel1;
		private Label			label4;
		private Label			label3;
		private TextBox		txtHeight;
		private TextBox		txtWidth;
		private Label			lblHeight;
		private Label			lblWidth;
		private KCheckBox		chkResize;
		private Label			lblNote1;
		private KButton		btnOK;
		private RoundedPanel pnlFinishing;
		private Label			label7;
		private Label			label9;
		private RoundedPanel pnlResizing;
		private KComboBox		cbxSharpen;
		private KComboBox		cbxContrast;
		private Label			lblNote;
		private Label			lblNote2;
		private Label			label6;
		private Label			label5;
		private Label lblFinishing;
		private Label lblResizing;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private Container	components = null;

		public bool ResizeOutput {
			get { return chkResize.Checked; }
		}

		/// <summary>
		/// Last accepted width and height, which the validators restore. They start equal to the
		/// default text set in the constructor.
		/// </summary>
		private int w=1000, h=1000;

		public int SharpenPreset {
			get {
				// Index 0 gives 0 and index 1 gives 1, but every later index is shifted down by
				// one. So index 2 also gives 1, and index 3 gives 2.
				if (cbxSharpen.SelectedIndex <= 1)
					return cbxSharpen.SelectedIndex;
				else
					return cbxSharpen.SelectedIndex - 1;
			}
		}
		public int ContrastPreset {
			get {
				if (cbxContrast.SelectedIndex <= 1)
					return cbxContrast.SelectedIndex;
				else
					return cbxContrast.SelectedIndex - 1;
			}
		}

		public int ResizeWidth {
			// Parses the box text, not w. A positive value is only assured once the LostFocus
			// check has run.
			get { return Int32.Parse(txtWidth.Text); }
		}

		public int ResizeHeight {
			get { return Int32.Parse(txtHeight.Text); }
		}

		public OutputOptionsForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			InitComboBoxes();

			// Default values
			txtWidth.Text = "1000";
			txtWidth.LostFocus += new EventHandler(ValidateWidth);
			txtHeight.Text = "1000";
			txtHeight.LostFocus += new EventHandler(ValidateHeight);
		}

		private void InitComboBoxes() {
			// Drops the items loaded from resources so that only the localized names are shown.
			cbxContrast.Items.Clear();
			cbxSharpen.Items.Clear();

			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OutputOptionsForm));
			string[] contrastNames, sharpenNames;
			// Each preset list is one pipe-separated localized string.
			contrastNames = LocalText.TextFT_PresetsContrast.Split("|".ToCharArray());
			sharpenNames = LocalText.TextFT_PresetsSharpening.Split("|".ToCharArray());

			string[][] names = {contrastNames, sharpenNames};
			KComboBox[] cbxBoxes = {cbxContrast, cbxSharpen};
			string[] sizeExampleNames = { "Extreme Contrast", "Medium Sharpening" };

			int currentWidth = 0;
			for (int j=0 ; j<names.Length ; j++) {
				string[] cbxNames = names[j];
				KComboBox cbx = cbxBoxes[j];

				using (Graphics g = Graphics.FromHwnd(cbx.Handle)) {
					int wDifference = 0;
					for (int i=0 ; i<cbxNames.Length-1; i++) { // -1 to avoid custom option
						string text = cbxNames[i];
						// Keeps the largest difference that GetTextSizeDifference returns for any
						// item against the sample name for this box.
						wDifference = Math.Max(wDifference, ControlImages.GetTextSizeDifference(g, cbx.Font, text, sizeExampleNames[j]));
						cbx.Items.Add(new ComboMenuItem(text));
					}
					// currentWidth carries over between both boxes, so both end up at the widest
					// result. For example, a 120 px box with a difference of 15 needs 135 px.
					currentWidth = Math.Max(cbx.Width, currentWidth);
					if (wDifference > 0)
						currentWidth = Math.Max(currentWidth, cbx.Width + wDifference);
				}
			}

			cbxContrast.Width = currentWidth;
			cbxSharpen.Width = currentWidth;

			// Selecting the first entry makes both preset properties return 0 until the user picks
			// another.
			cbxContrast.SelectedIndex = 0;
			cbxSharpen.SelectedIndex = 0;
		}

		#region Events

		private void ValidateHeight(object sender, EventArgs e) {
			try {
				// Text that is not a number, overflows Int32, or is zero or less is replaced by
				// the last good h. For example, "-5" goes back to "1000" at first.
				int value = Int32.Parse(txtHeight.Text);
				if (value <= 0)
					txtHeight.Text = h.ToString();
				else
					h = value;
			}
			catch(FormatException) {
				txtHeight.Text = h.ToString();
			}
			catch(OverflowException) {
				txtHeight.Text = h.ToString();
			}
		}

		private void ValidateWidth(object sender, EventArgs e) {
			try {
				// Same rules as ValidateHeight, with w as the fallback value.
				int value = Int32.Parse(txtWidth.Text);
				if (value <= 0)
					txtWidth.Text = w.ToString();
				else
					w = value;
			}
			catch(FormatException) {
				txtWidth.Text = w.ToString();
			}
			catch(OverflowException) {
				txtWidth.Text = w.ToString();
			}
		}				
		
		#endregion

		#region Dispose
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if (components != null) 
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion
		
		#region Component Designer generated code
		protected override void OnClosed(System.EventArgs e)
		{
			base.OnClosed(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OutputOptionsForm));
			Quarevel.Forms.CustomizedTitleBars.FormStyle formStyle1 = new Quarevel.Forms.CustomizedTitleBars.FormStyle();
			this.roundedPanel1 = new ZaltaNix.RoundedPanel();
			this.lblFinishing = new System.Windows.Forms.Label();
			this.lblResizing = new System.Windows.Forms.Label();
			this.pnlFinishing = new ZaltaNix.RoundedPanel();
			this.cbxSharpen = new ZaltaNix.KComboBox();
			this.cbxContrast = new ZaltaNix.KComboBox();
			this.label7 = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.pnlResizing = new ZaltaNix.RoundedPanel();
			this.label6 = new System.Windows.Forms.Label();
			this.lblNote2 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.lblNote = new System.Windows.Forms.Label();
			this.chkResize = new ZaltaNix.KCheckBox();
			this.lblNote1 = new System.Windows.Forms.Label();
			this.lblWidth = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.lblHeight = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.txtWidth = new System.Windows.Forms.TextBox();
			this.txtHeight = new System.Windows.Forms.TextBox();
			this.btnOK = new ZaltaNix.KButton();
			this.roundedPanel1.SuspendLayout();
			this.pnlFinishing.SuspendLayout();
			this.pnlResizing.SuspendLayout();
			this.SuspendLayout();
			// 
			// roundedPanel1
			// 
			this.roundedPanel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(190)))), ((int)(((byte)(190)))), ((int)(((byte)(190)))));
			this.roundedPanel1.Controls.Add(this.lblFinishing);
			this.roundedPanel1.Controls.Add(this.lblResizing);
			this.roundedPanel1.Controls.Add(this.pnlFinishing);
			this.roundedPanel1.Controls.Add(this.pnlResizing);
			this.roundedPanel1.Controls.Add(this.btnOK);
			this.roundedPanel1.ControlType = Quarevel.Misc.ECustomControlType.cctWindowsForm;
			resources.ApplyResources(this.roundedPanel1, "roundedPanel1");
			this.roundedPanel1.Name = "roundedPanel1";
			// 
			// lblFinishing
			// 
			resources.ApplyResources(this.lblFinishing, "lblFinishing");
			this.lblFinishing.Name = "lblFinishing";
			// 
			// lblResizing
			// 
			resources.ApplyResources(this.lblResizing, "lblResizing");
			this.lblResizing.Name = "lblResizing";
			// 
			// pnlFinishing
			// 
			this.pnlFinishing.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(190)))), ((int)(((byte)(190)))), ((int)(((byte)(190)))));
			this.pnlFinishing.Controls.Add(this.cbxSharpen);
			this.pnlFinishing.Controls.Add(this.cbxContrast);
			this.pnlFinishing.Controls.Add(this.label7);
			this.pnlFinishing.Controls.Add(this.label9);
			this.pnlFinishing.ControlType = Quarevel.Misc.ECustomControlType.cctWindowsForm;
			resources.ApplyResources(this.pnlFinishing, "pnlFinishing");
			this.pnlFinishing.Name = "pnlFinishing";
			// 
			// cbxSharpen
			// 
			this.cbxSharpen.BackColor = System.Drawing.Color.Transparent;
			this.cbxSharpen.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.cbxSharpen.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cbxSharpen, "cbxSharpen");
			this.cbxSharpen.FormattingEnabled = true;
			this.cbxSharpen.Items.AddRange(new object[] {
            resources.GetString("cbxSharpen.Items"),
            resources.GetString("cbxSharpen.Items1"),
            resources.GetString("cbxSharpen.Items2"),
            resources.GetString("cbxSharpen.Items3"),
            resources.GetString("cbxSharpen.Items4"),
            resources.GetString("cbxSharpen.Items5")});
			this.cbxSharpen.Name = "cbxSharpen";
			// 
			// cbxContrast
			// 
			this.cbxContrast.BackColor = System.Drawing.Color.Transparent;
			this.cbxContrast.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.cbxContrast.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cbxContrast, "cbxContrast");
			this.cbxContrast.FormattingEnabled = true;
			this.cbxContrast.Items.AddRange(new object[] {
            resources.GetString("cbxContrast.Items"),
            resources.GetString("cbxContrast.Items1"),
            resources.GetString("cbxContrast.Items2"),
            resources.GetString("cbxContrast.Items3"),
            resources.GetString("cbxContrast.Items4"),
            resources.GetString("cbxContrast.Items5")});
			this.cbxContrast.Name = "cbxContrast";
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.BackColor = System.Drawing.Color.Transparent;
			this.label7.Name = "label7";
			// 
			// label9
			// 
			resources.ApplyResources(this.label9, "label9");
			this.label9.BackColor = System.Drawing.Color.Transparent;
			this.label9.Name = "label9";
			// 
			// pnlResizing
			// 
			this.pnlResizing.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(190)))), ((int)(((byte)(190)))), ((int)(((byte)(190)))));
			this.pnlResizing.Controls.Add(this.label6);
			this.pnlResizing.Controls.Add(this.lblNote2);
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
			this.pnlResizing.ControlType = Quarevel.Misc.ECustomControlType.cctWindowsForm;
			resources.ApplyResources(this.pnlResizing, "pnlResizing");
			this.pnlResizing.Name = "pnlResizing";
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.BackColor = System.Drawing.Color.Transparent;
			this.label6.Name = "label6";
			// 
			// lblNote2
			// 
			this.lblNote2.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblNote2, "lblNote2");
			this.lblNote2.Name = "lblNote2";
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.BackColor = System.Drawing.Color.Transparent;
			this.label5.Name = "label5";
			// 
			// lblNote
			// 
			resources.ApplyResources(this.lblNote, "lblNote");
			this.lblNote.BackColor = System.Drawing.Color.Transparent;
			this.lblNote.Name = "lblNote";
			// 
			// chkResize
			// 
			resources.ApplyResources(this.chkResize, "chkResize");
			this.chkResize.BackColor = System.Drawing.Color.Transparent;
			this.chkResize.Name = "chkResize";
			this.chkResize.UseVisualStyleBackColor = true;
			this.chkResize.CheckedChanged += new System.EventHandler(this.chkResize_CheckedChanged);
			// 
			// lblNote1
			// 
			this.lblNote1.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblNote1, "lblNote1");
			this.lblNote1.Name = "lblNote1";
			// 
			// lblWidth
			// 
			resources.ApplyResources(this.lblWidth, "lblWidth");
			this.lblWidth.BackColor = System.Drawing.Color.Transparent;
			this.lblWidth.Name = "lblWidth";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.BackColor = System.Drawing.Color.Transparent;
			this.label4.Name = "label4";
			// 
			// lblHeight
			// 
			resources.ApplyResources(this.lblHeight, "lblHeight");
			this.lblHeight.BackColor = System.Drawing.Color.Transparent;
			this.lblHeight.Name = "lblHeight";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.BackColor = System.Drawing.Color.Transparent;
			this.label3.Name = "label3";
			// 
			// txtWidth
			// 
			resources.ApplyResources(this.txtWidth, "txtWidth");
			this.txtWidth.Name = "txtWidth";
			// 
			// txtHeight
			// 
			resources.ApplyResources(this.txtHeight, "txtHeight");
			this.txtHeight.Name = "txtHeight";
			// 
			// btnOK
			// 
			resources.ApplyResources(this.btnOK, "btnOK");
			this.btnOK.BackColor = System.Drawing.Color.Transparent;
			this.btnOK.ControlType = Quarevel.Misc.ECustomControlType.cctWindowsForm;
			this.btnOK.Icon = null;
			this.btnOK.IsExpanded = false;
			this.btnOK.IsPushButton = false;
			this.btnOK.IsSelectePushButton = true;
			this.btnOK.IsToggleButton = false;
			this.btnOK.IsToggled = false;
			this.btnOK.Name = "btnOK";
			this.btnOK.PushButtonFace = null;
			this.btnOK.UseVisualStyleBackColor = false;
			this.btnOK.Click += new System.EventHandler(this.kButtonOk_Click);
			// 
			// OutputOptionsForm
			// 
			formStyle1.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(102)))), ((int)(((byte)(102)))), ((int)(((byte)(102)))));
			formStyle1.BorderWidth = new System.Windows.Forms.Padding(1, 28, 1, 1);
			formStyle1.IconPadding = new System.Windows.Forms.Padding(1, 0, 0, 0);
			formStyle1.SizingBorderWidth = 1;
			formStyle1.SizingCornerOffset = 8;
			formStyle1.TitleColor = System.Drawing.Color.Black;
			formStyle1.TitleFont = new System.Drawing.Font("Verdana", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			formStyle1.TitlePadding = new System.Windows.Forms.Padding(11, 1, 0, 0);
			formStyle1.TitleShadowColor = System.Drawing.Color.Empty;
			formStyle1.UseTitleShadow = false;
			this.ActiveFormStyle = formStyle1;
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.roundedPanel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.FormStyle = formStyle1;
			this.Name = "OutputOptionsForm";
			this.PreviousLocation = new System.Drawing.Point(15, 15);
			this.WindowMoveOffsetX = 15;
			this.WindowMoveOffsetY = 15;
			this.roundedPanel1.ResumeLayout(false);
			this.pnlFinishing.ResumeLayout(false);
			this.pnlFinishing.PerformLayout();
			this.pnlResizing.ResumeLayout(false);
			this.pnlResizing.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		private void chkResize_CheckedChanged(object sender, EventArgs e) {
			// Both size boxes can be edited only while resizing is checked.
			if (chkResize.Checked)
				txtHeight.Enabled = txtWidth.Enabled = true;
			else
				txtHeight.Enabled = txtWidth.Enabled = false;
		}

		#region Button events
	
		// OK button clicked
		private void kButtonOk_Click(object sender, EventArgs e) {
			this.Close();
		}

		#endregion

		/// <summary>
		/// ToString returns Text so that the combo box shows the preset name for each item.
		/// </summary>
		protected class ComboMenuItem : MenuItem {
			
			public override string ToString() {
				return this.Text;
			}

			public ComboMenuItem(string txt) : base(txt) {}
		}
	}
}
