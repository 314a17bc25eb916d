/*
 * Shows one embedded web page listing the new features, with an OK button and a "show no more"
 * check box. The constructor moves browserVersion60 out of its disclosure control into pnlSingle
 * and shrinks the layout to fit the screen's working area. It then hides both disclosure controls
 * and navigates the browser to the help resource. OnLoad runs FillDescription and then centers the
 * form. Closing with the box checked turns the dialog off through RegistryAccess.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ZaltaNix;
using Quarevel.Misc;
using Quarevel.Utils;

namespace Quarevel.Forms.Notifications
{
	/// <summary>
	/// Dialog presenting the new features of this version.
	/// </summary>
	public class NewFeaturesNotification : QuarevelForm
	{
		private System.ComponentModel.IContainer components;

		#region Controls
		private ZaltaNix.KCheckBox chkShowNoMore;
		private ZaltaNix.KButton btnOK;
		private System.Windows.Forms.Panel pnlBottom;
		private ZaltaNix.DisclosureControl dlcUpdates_v61;
		private System.Windows.Forms.WebBrowser browserVersion61;
		private ZaltaNix.DisclosureControl dlcUpdates_v60;
		private System.Windows.Forms.WebBrowser browserVersion60;
		private System.Windows.Forms.Label lblHeading;
		private System.Windows.Forms.Panel pnlSingle;
		#endregion

		/// <summary>
		/// Parallel arrays of seven localized strings; FillDescription copies both and drops their
		/// last entries together, so index i of one always matches index i of the other.
		/// </summary>
		private string[] featureTitles = { LocalText.TextNewFeatureTitle1, LocalText.TextNewFeatureTitle2, LocalText.TextNewFeatureTitle3, LocalText.TextNewFeatureTitle4, LocalText.TextNewFeatureTitle5, LocalText.TextNewFeatureTitle6, LocalText.TextNewFeatureTitle7 };
		private string[] featureDescrs = { LocalText.TextNewFeatureDescr1, LocalText.TextNewFeatureDescr2, LocalText.TextNewFeatureDescr3, LocalText.TextNewFeatureDescr4, LocalText.TextNewFeatureDescr5, LocalText.TextNewFeatureDescr6, LocalText.TextNewFeatureDescr7 };

		#region Initialization

		public NewFeaturesNotification()
		{
			// Must run first: every step below touches controls that the designer code creates.
			InitializeComponent();
			
			// Size of expandable divs does not correctly adapts, but setting their size smaller matches the contet perfectly
			if (LocalText.IsLanguageFrench)
			{
				dlcUpdates_v60.ButtonSize = new Size(300, 25);
				dlcUpdates_v61.ButtonSize = new Size(300, 25);
			}
	
			if (MainForm.Instance != null)
			{
				Icon = MainForm.Instance.Icon;
			}

			// The OK button is both accept and cancel button, so Enter and Escape both click it,
			// and it closes the form through ButtonOkClick.
			AcceptButton = CancelButton = btnOK;
			btnOK.Click += this.ButtonOkClick;
			
			// Frame-less embedded browser
			browserVersion60.AllowWebBrowserDrop = false;
			browserVersion60.IsWebBrowserContextMenuEnabled = false;
			browserVersion60.WebBrowserShortcutsEnabled = false;
			// Exposes this form to script running in the embedded page.
			browserVersion60.ObjectForScripting = this;

			// Remove browser from expandable div
			dlcUpdates_v60.Controls.Remove(browserVersion60);

			// Sizing happens before the small-screen shrink below, so the browser starts out
			// filling the panel and then shrinks by the same delta.
			browserVersion60.Size = pnlSingle.Size;
			
			#region Adjust browser for small-resolution screens
			
			Rectangle workArea = Screen.FromControl(this).WorkingArea;
			if (workArea.Height < Height)
			{
				// Example: form 700 high, working area 600, delta 100; browser, panel and form all
				// lose 100 and the bottom panel moves up 100, so the OK button stays on screen.
				int delta = Height - workArea.Height;

				browserVersion60.Height -= delta;
				pnlSingle.Height -= delta;
				pnlBottom.Top -= delta;
				Height -= delta;
			}		
			
			#endregion
			
			// Re-add browser to panel
			pnlSingle.Controls.Add(browserVersion60);

			// Only the single browser in pnlSingle is shown; the per-version disclosure controls
			// stay hidden.
			dlcUpdates_v60.Visible = dlcUpdates_v61.Visible = false;
			browserVersion60.Navigate(MiscUtils.GetHelpPath(EHelpLink.NewFeaturesSingleResource));
		}
		#endregion

		#region Control handling
		
		/// <summary>
		/// Gets a Label that is used to provide the content at runtime
		/// It is created based on how the resized Designer label will look like
		/// </summary>
		/// <param name="lblModel">Dummy, resized Designer text label</param>
		/// <param name="name">Name of the resulting label</param>
		/// <param name="txt">Content to put into it</param>
		/// <returns>Resulting actual label</returns>
		private Label GetFeatureLabel(Label lblModel, string name, string txt)
		{
			Label lbl = new Label();

			lbl.Font = lblModel.Font;
			lbl.AutoSize = lblModel.AutoSize;
			lbl.TextAlign = lblModel.TextAlign;

			lbl.Name = name;
			lbl.Text = txt;

			Graphics g = Graphics.FromHwnd(this.Handle);
			// Wraps the text at the model's width to get the height, then forces the width back to
			// the model's so every label lines up with it.
			Size size = g.MeasureString(txt, lbl.Font, lblModel.Width).ToSize();
			size.Width = lblModel.Width;

			lbl.Size = size;

			return lbl;
		}

		/// <summary>
		/// Prepares the localized feature titles and descriptions
		/// These are already localized within static variables of this class
		/// </summary>
		private void FillDescription()
		{
			System.Collections.Generic.List<string> titles =
				new System.Collections.Generic.List<string>(featureTitles);
			System.Collections.Generic.List<string> descrs =
				new System.Collections.Generic.List<string>(featureDescrs);

			if (!RegistryAccess.IsPlatform64Bits)
			{
				// On 32-bit platforms the final title and description are dropped from the copies;
				// the field arrays stay unchanged.
				titles.RemoveAt(titles.Count - 1);
				descrs.RemoveAt(descrs.Count - 1);
			}
		}

		private void DisclosureControlExpandedChanged(object sender, EventArgs e)
		{
			DisclosureControl dc = (DisclosureControl)sender;

			// Difference between the new state's height and the other state's. If the new state
			// measures 242 and the old one 25, delta is +217; collapsing gives -217.
			int deltaHeight = dc.GetSize(dc.Expanded).Height - dc.GetSize(!dc.Expanded).Height;
			Height += deltaHeight;

			foreach (Control ctrl in Controls)
			{
				// Only controls lying below the toggled one move, so the controls above it keep
				// their place.
				if (ctrl.Top > dc.Top)
				{
					ctrl.Top += deltaHeight;
				}
			}

			if (RegistryAccess.IsXpOrLower)
			{
				// NOTE - workaround for old whacked out version of Windows Forms
				// The part of the control that has just appeared is already visible, but with incorrect contents
				InvalidateWindow();
			}
		}
		#endregion

		#region Overrides

		protected override void OnLoad(EventArgs e)
		{
			// CenterToScreen runs last, so centering uses the final height set by the constructor.
			FillDescription();
			base.OnLoad(e);
			CenterToScreen();
		}

		private void ButtonOkClick(object sender, EventArgs e)
		{
			Close();
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);

			if (chkShowNoMore.Checked)
			{
				// Unchecked leaves the stored setting as it is; only a checked box writes false.
				RegistryAccess.ShowNewFeaturesDialog = false;
			}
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

		#endregion

		#region Designer Code

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewFeaturesNotification));
			this.chkShowNoMore = new ZaltaNix.KCheckBox();
			this.btnOK = new ZaltaNix.KButton();
			this.pnlBottom = new System.Windows.Forms.Panel();
			this.dlcUpdates_v61 = new ZaltaNix.DisclosureControl();
			this.browserVersion61 = new System.Windows.Forms.WebBrowser();
			this.dlcUpdates_v60 = new ZaltaNix.DisclosureControl();
			this.browserVersion60 = new System.Windows.Forms.WebBrowser();
			this.lblHeading = new System.Windows.Forms.Label();
			this.pnlSingle = new System.Windows.Forms.Panel();
			this.pnlBottom.SuspendLayout();
			this.dlcUpdates_v61.SuspendLayout();
			this.dlcUpdates_v60.SuspendLayout();
			this.SuspendLayout();
			// 
			// chkShowNoMore
			// 
			this.chkShowNoMore.BackColor = System.Drawing.Color.Transparent;
			this.chkShowNoMore.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.DEFAULT;
			this.chkShowNoMore.CustomControlSize = Quarevel.Misc.ECustomControlSize.OPTION1;
			resources.ApplyResources(this.chkShowNoMore, "chkShowNoMore");
			this.chkShowNoMore.Name = "chkShowNoMore";
			this.chkShowNoMore.UseVisualStyleBackColor = false;
			// 
			// btnOK
			// 
			this.btnOK.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.DEFAULT;
			this.btnOK.ControlType = Quarevel.Misc.ECustomControlType.BUTTON_BLUE_PUSH;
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
			this.btnOK.UseVisualStyleBackColor = true;
			// 
			// pnlBottom
			// 
			this.pnlBottom.Controls.Add(this.chkShowNoMore);
			this.pnlBottom.Controls.Add(this.btnOK);
			resources.ApplyResources(this.pnlBottom, "pnlBottom");
			this.pnlBottom.Name = "pnlBottom";
			// 
			// dlcUpdates_v61
			// 
			this.dlcUpdates_v61.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
			this.dlcUpdates_v61.ButtonForeColor = System.Drawing.SystemColors.ControlText;
			resources.ApplyResources(this.dlcUpdates_v61, "dlcUpdates_v61");
			this.dlcUpdates_v61.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.DEFAULT;
			this.dlcUpdates_v61.Controls.Add(this.browserVersion61);
			this.dlcUpdates_v61.ControlType = Quarevel.Misc.ECustomControlType.DEFAULT;
			this.dlcUpdates_v61.IconAlwaysVisible = false;
			this.dlcUpdates_v61.IconLeftMargin = 0;
			this.dlcUpdates_v61.ImageIcon = null;
			this.dlcUpdates_v61.IsExpandable = true;
			this.dlcUpdates_v61.Name = "dlcUpdates_v61";
			this.dlcUpdates_v61.ShowIcon = false;
			this.dlcUpdates_v61.SizeOriginal = new System.Drawing.Size(611, 242);
			this.dlcUpdates_v61.UseBackgroundImage = false;
			// 
			// browserVersion61
			// 
			resources.ApplyResources(this.browserVersion61, "browserVersion61");
			this.browserVersion61.Name = "browserVersion61";
			// 
			// dlcUpdates_v60
			// 
			this.dlcUpdates_v60.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
			this.dlcUpdates_v60.ButtonForeColor = System.Drawing.SystemColors.ControlText;
			resources.ApplyResources(this.dlcUpdates_v60, "dlcUpdates_v60");
			this.dlcUpdates_v60.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.DEFAULT;
			this.dlcUpdates_v60.Controls.Add(this.browserVersion60);
			this.dlcUpdates_v60.ControlType = Quarevel.Misc.ECustomControlType.DEFAULT;
			this.dlcUpdates_v60.IconAlwaysVisible = false;
			this.dlcUpdates_v60.IconLeftMargin = 0;
			this.dlcUpdates_v60.ImageIcon = null;
			this.dlcUpdates_v60.IsExpandable = true;
			this.dlcUpdates_v60.Name = "dlcUpdates_v60";
			this.dlcUpdates_v60.ShowIcon = false;
			this.dlcUpdates_v60.SizeOriginal = new System.Drawing.Size(611, 145);
			this.dlcUpdates_v60.UseBackgroundImage = false;
			// 
			// browserVersion60
			// 
			resources.ApplyResources(this.browserVersion60, "browserVersion60");
			this.browserVersion60.Name = "browserVersion60";
			this.browserVersion60.ScrollBarsEnabled = false;
			// 
			// lblHeading
			// 
			resources.ApplyResources(this.lblHeading, "lblHeading");
			this.lblHeading.Name = "lblHeading";
			// 
			// pnlSingle
			// 
			resources.ApplyResources(this.pnlSingle, "pnlSingle");
			this.pnlSingle.Name = "pnlSingle";
			// 
			// NewFeaturesNotification
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.lblHeading);
			this.Controls.Add(this.dlcUpdates_v60);
			this.Controls.Add(this.dlcUpdates_v61);
			this.Controls.Add(this.pnlBottom);
			this.Controls.Add(this.pnlSingle);
			this.Name = "NewFeaturesNotification";
			this.PreviousLocation = new System.Drawing.Point(15, 15);
			this.WindowMoveOffsetX = 15;
			this.WindowMoveOffsetY = 15;
			this.pnlBottom.ResumeLayout(false);
			this.dlcUpdates_v61.ResumeLayout(false);
			this.dlcUpdates_v60.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
