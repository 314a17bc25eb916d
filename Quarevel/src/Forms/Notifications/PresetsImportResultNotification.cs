/*
 * Reports a preset import: the constructor takes the valid, invalid and already-existing file
 * names plus a fusion-preset count. It turns each list into bullet lines, capped at 14 names with
 * an "and X more" line after them. Each non-empty category fills its label's format text, is
 * measured, and is stacked below the previous one with an 18-pixel gap; empty categories are
 * hidden and leave no gap. The OK button and form then grow downward if the stack passes the
 * button. Display shows the dialog modally on top and disposes it.
 */
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Quarevel.Misc;

namespace Quarevel.Forms.Notifications
{
	/// <summary>
	/// Shows result and reports of the import performed in Preset Manager
	/// </summary>
	public class PresetsImportResultNotification : QuarevelForm
	{
		#region Controls
		Label lblMainText;
		private PictureBox imgLogo;
		private ZaltaNix.KButton btnOK;
		private Label lblResultSuccess;
		private Label lblResultInvalidFiles;
		private Label lblResultExistingFiles;
		private Label lblResultFusionPresetsWarning;

		private System.ComponentModel.Container components;
		#endregion

		/// <summary>
		/// Don't want infinite lists
		/// </summary>
		private const int maximumFileNamesInCategory = 14;

		#region Designer code

		public PresetsImportResultNotification()
		{
			InitializeComponent();
			imgLogo.SizeMode = PictureBoxSizeMode.Zoom;
			// Needs the form Icon loaded by InitializeComponent; the bitmap is rendered at the
			// picture box's own size.
			imgLogo.Image = new Icon(this.Icon, imgLogo.Size).ToBitmap();
		}

		public PresetsImportResultNotification(string[] valid, string[] invalid, string[] existing, int fusionPresetsCount, bool showFusionWarning)
			: this()
		{
			// Building output strings
			StringBuilder sbValid = new StringBuilder();
			// Example: 20 valid names give 14 bullet lines, then TextImportReportAndXMore
			// formatted with 6.
			for (int i = 0; i < System.Math.Min(valid.Length, maximumFileNamesInCategory); i++)
			{
				sbValid.AppendFormat("- {0}\n", valid[i]);
			}
			if (valid.Length > maximumFileNamesInCategory)
			{
				sbValid.AppendFormat(LocalText.TextImportReportAndXMore, valid.Length - maximumFileNamesInCategory);
			}
			StringBuilder sbInvalid = new StringBuilder();
			for (int i = 0; i < System.Math.Min(invalid.Length, maximumFileNamesInCategory); i++)
			{
				sbInvalid.AppendFormat("- {0}\n", invalid[i]);
			}
			if (invalid.Length > maximumFileNamesInCategory)
			{
				sbInvalid.AppendFormat(LocalText.TextImportReportAndXMore, invalid.Length - maximumFileNamesInCategory);
			}
			StringBuilder sbExisting = new StringBuilder();
			for (int i = 0; i < System.Math.Min(existing.Length, maximumFileNamesInCategory); i++)
			{
				sbExisting.AppendFormat("- {0}\n", existing[i]);
			}
			if (existing.Length > maximumFileNamesInCategory)
			{
				sbExisting.AppendFormat(LocalText.TextImportReportAndXMore, existing.Length - maximumFileNamesInCategory);
			}


			// Positioning labels and resizing the dialog
			int nextUpperMargin = lblResultSuccess.Top;

			if (valid.Length > 0)
			{
				// The label's designer text is a format string; its {0} receives the bullet list.
				lblResultSuccess.Text = string.Format(lblResultSuccess.Text, sbValid);
				// Measured with no width limit, so the height counts only the explicit line
				// breaks.
				lblResultSuccess.Height = (int)Graphics.FromHwnd(this.Handle).MeasureString(lblResultSuccess.Text, lblResultSuccess.Font).Height;
				nextUpperMargin += lblResultSuccess.Height + 18; // 18 - Spacing between items
			}
			else
			{
				lblResultSuccess.Visible = false;
			}

			if (invalid.Length > 0)
			{
				lblResultInvalidFiles.Text = string.Format(lblResultInvalidFiles.Text, sbInvalid);
				lblResultInvalidFiles.Height = (int)Graphics.FromHwnd(this.Handle).MeasureString(lblResultInvalidFiles.Text, lblResultInvalidFiles.Font).Height;
				// Placed at the running position, so a hidden success label leaves no empty space
				// above it.
				lblResultInvalidFiles.Top = nextUpperMargin;
				nextUpperMargin += lblResultInvalidFiles.Height + 18;
			}
			else
			{
				lblResultInvalidFiles.Visible = false;
			}

			if (existing.Length > 0)
			{
				lblResultExistingFiles.Text = string.Format(lblResultExistingFiles.Text, sbExisting);
				lblResultExistingFiles.Height = (int)Graphics.FromHwnd(this.Handle).MeasureString(lblResultExistingFiles.Text, lblResultExistingFiles.Font).Height;
				lblResultExistingFiles.Top = nextUpperMargin;
				nextUpperMargin += lblResultExistingFiles.Height + 18;
			}
			else
			{
				lblResultExistingFiles.Visible = false;
			}

			if (fusionPresetsCount > 0 && showFusionWarning)
			{
				// A count of 1 gets its own singular text in place of the format string.
				if (fusionPresetsCount == 1) // To avoid "1 fusion presets"
				{
					lblResultFusionPresetsWarning.Text = LocalText.TextResultFusionOnePresetWarning;
				}
				else
				{
					lblResultFusionPresetsWarning.Text = string.Format(lblResultFusionPresetsWarning.Text, fusionPresetsCount);
				}

				lblResultFusionPresetsWarning.Top = nextUpperMargin;
				// This label is not measured, so it keeps its designer height.
				nextUpperMargin += lblResultFusionPresetsWarning.Height + 18;
			}
			else
			{
				lblResultFusionPresetsWarning.Visible = false;
			}

			// Example: stack ends at 300 and the button top is 250, so the button moves to 300 and
			// the form grows by 50. A value of zero or less changes nothing, so the form never
			// shrinks.
			int deltaHeight = nextUpperMargin - btnOK.Top;
			if (deltaHeight > 0)
			{
				btnOK.Top += deltaHeight;
				Height += deltaHeight;
			}

		}

		public static DialogResult Display(string[] valid, string[] invalid, string[] existing, int fusionPresetsCount, bool showFusionWarning)
		{
			PresetsImportResultNotification frm = new PresetsImportResultNotification(valid, invalid, existing, fusionPresetsCount, showFusionWarning);
			frm.TopMost = true;

			DialogResult result = frm.ShowDialog();
			// ShowDialog does not dispose the form when it closes, so it is disposed here after
			// the result is read.
			frm.Dispose();	
			return result;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Designer Code

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PresetsImportResultNotification));
			this.btnOK = new ZaltaNix.KButton();
			this.lblMainText = new System.Windows.Forms.Label();
			this.imgLogo = new System.Windows.Forms.PictureBox();
			this.lblResultSuccess = new System.Windows.Forms.Label();
			this.lblResultInvalidFiles = new System.Windows.Forms.Label();
			this.lblResultExistingFiles = new System.Windows.Forms.Label();
			this.lblResultFusionPresetsWarning = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.imgLogo)).BeginInit();
			this.SuspendLayout();
			// 
			// btnOK
			// 
			this.btnOK.ControlType = Quarevel.Misc.ECustomControlType.BUTTON_BLUE_PUSH;
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this.btnOK, "btnOK");
			this.btnOK.Icon = null;
			this.btnOK.IsExpanded = false;
			this.btnOK.IsFlatButton = false;
			this.btnOK.IsPushButton = false;
			this.btnOK.IsSelectePushButton = true;
			this.btnOK.IsToggleButton = false;
			this.btnOK.IsToggled = false;
			this.btnOK.Name = "btnOK";
			this.btnOK.PushButtonFace = null;
			// 
			// lblMainText
			// 
			resources.ApplyResources(this.lblMainText, "lblMainText");
			this.lblMainText.Name = "lblMainText";
			// 
			// imgLogo
			// 
			resources.ApplyResources(this.imgLogo, "imgLogo");
			this.imgLogo.Name = "imgLogo";
			this.imgLogo.TabStop = false;
			// 
			// lblResultSuccess
			// 
			resources.ApplyResources(this.lblResultSuccess, "lblResultSuccess");
			this.lblResultSuccess.Name = "lblResultSuccess";
			// 
			// lblResultInvalidFiles
			// 
			resources.ApplyResources(this.lblResultInvalidFiles, "lblResultInvalidFiles");
			this.lblResultInvalidFiles.Name = "lblResultInvalidFiles";
			// 
			// lblResultExistingFiles
			// 
			resources.ApplyResources(this.lblResultExistingFiles, "lblResultExistingFiles");
			this.lblResultExistingFiles.Name = "lblResultExistingFiles";
			// 
			// lblResultFusionPresetsWarning
			// 
			resources.ApplyResources(this.lblResultFusionPresetsWarning, "lblResultFusionPresetsWarning");
			this.lblResultFusionPresetsWarning.Name = "lblResultFusionPresetsWarning";
			// 
			// PresetsImportResultNotification
			// 
			this.AcceptButton = this.btnOK;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.lblResultFusionPresetsWarning);
			this.Controls.Add(this.lblResultExistingFiles);
			this.Controls.Add(this.lblResultSuccess);
			this.Controls.Add(this.lblMainText);
			this.Controls.Add(this.imgLogo);
			this.Controls.Add(this.lblResultInvalidFiles);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "PresetsImportResultNotification";
			this.PreviousLocation = new System.Drawing.Point(15, 15);
			this.ShowInTaskbar = false;
			this.WindowMoveOffsetX = 15;
			this.WindowMoveOffsetY = 15;
			((System.ComponentModel.ISupportInitialize)(this.imgLogo)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

			#endregion
		}
}
