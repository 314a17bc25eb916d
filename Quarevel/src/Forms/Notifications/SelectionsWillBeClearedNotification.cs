/*
 * Asks the user to confirm, with OK and Cancel, that settings and selections will be cleared; the
 * caller supplies the message text. Display shows it modally, on top and centered, and returns the
 * DialogResult of the button pressed. Each toggle of the hide box is saved at once, not on
 * closing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ZaltaNix;
using Quarevel.Misc;

namespace Quarevel.Forms.Notifications
{
	/// <summary>
	/// Warns that the current settings and selections will be cleared.
	/// </summary>
	public class SelectionsWillBeClearedNotification : QuarevelForm
	{
		private IContainer components;

		#region Designer Code
		/// <summary>
		/// Returns the first manifest resource whose name ends with the given text, compared
		/// case-insensitively under the current culture, as an icon of the requested size. If no
		/// name matches, it throws ArgumentException.
		/// </summary>
		public static Icon GetIconFromEmbeddedResource(string name, Size size)
		{
			System.Reflection.Assembly thisExe = System.Reflection.Assembly.GetExecutingAssembly();
			string[] names = thisExe.GetManifestResourceNames();
			string wantedName = name;

			foreach (string curName in names)
			{
				if (curName.EndsWith(wantedName, StringComparison.CurrentCultureIgnoreCase))
				{
					using (System.IO.Stream file = thisExe.GetManifestResourceStream(curName))
					{
						return new Icon(file, size);
					}
				}
			}
			throw new ArgumentException("Icon not found");
		}

		public SelectionsWillBeClearedNotification(string message)
		{
			InitializeComponent();	
			
			// Setting main text
			lblMainText.Text = message;

			// Assigning logo
			imgLogo.SizeMode = PictureBoxSizeMode.Zoom;
			// Needs the form Icon loaded by InitializeComponent; the bitmap is rendered at the
			// picture box's size.
			imgLogo.Image = new Icon(this.Icon, imgLogo.Size).ToBitmap();

			chkHideDialog.CheckedChanged += this.ShowDialogCheckedChanged;
		}
		
		private void ShowDialogCheckedChanged(object sender, EventArgs e)
		{
			// Stores the inverse of the box, so checking it hides the dialog in future and
			// unchecking it shows it again.
			RegistryAccess.SetShowDialog(RegistryAccess.EDialogTypeFlags.SettingsAndSelectionsWillBeCleared, !chkHideDialog.Checked);
		}

		public static DialogResult Display(string message)
		{
			SelectionsWillBeClearedNotification frm = new SelectionsWillBeClearedNotification(message);
			frm.TopMost = true;
			frm.StartPosition = FormStartPosition.CenterScreen;
			DialogResult result = frm.ShowDialog();
			frm.Dispose();
			return result;
		}
		#endregion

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

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectionsWillBeClearedNotification));
			this.chkHideDialog = new ZaltaNix.KCheckBox();
			this.btnCancel = new ZaltaNix.KButton();
			this.btnOK = new ZaltaNix.KButton();
			this.lblMainText = new System.Windows.Forms.Label();
			this.imgLogo = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.imgLogo)).BeginInit();
			this.SuspendLayout();
			// 
			// chkHideDialog
			// 
			this.chkHideDialog.BackColor = System.Drawing.Color.Transparent;
			this.chkHideDialog.CustomControlSize = Quarevel.Misc.ECustomControlSize.OPTION1;
			resources.ApplyResources(this.chkHideDialog, "chkHideDialog");
			this.chkHideDialog.Name = "chkHideDialog";
			this.chkHideDialog.UseVisualStyleBackColor = false;
			// 
			// btnCancel
			// 
			this.btnCancel.ControlType = Quarevel.Misc.ECustomControlType.BUTTON_GREY_PUSH;
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.Icon = null;
			this.btnCancel.IsExpanded = false;
			this.btnCancel.IsFlatButton = false;
			this.btnCancel.IsPushButton = false;
			this.btnCancel.IsSelectePushButton = true;
			this.btnCancel.IsToggleButton = false;
			this.btnCancel.IsToggled = false;
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.PushButtonFace = null;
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
			this.lblMainText.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
			resources.ApplyResources(this.lblMainText, "lblMainText");
			this.lblMainText.Name = "lblMainText";
			// 
			// imgLogo
			// 
			resources.ApplyResources(this.imgLogo, "imgLogo");
			this.imgLogo.Name = "imgLogo";
			this.imgLogo.TabStop = false;
			// 
			// SelectionsWillBeClearedNotification
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
			this.Controls.Add(this.chkHideDialog);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.lblMainText);
			this.Controls.Add(this.imgLogo);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "SelectionsWillBeClearedNotification";
			this.PreviousLocation = new System.Drawing.Point(15, 15);
			this.WindowMoveOffsetX = 15;
			this.WindowMoveOffsetY = 15;
			((System.ComponentModel.ISupportInitialize)(this.imgLogo)).EndInit();
			this.ResumeLayout(false);
		}

		#region Controls
		KButton btnCancel;
		Label lblMainText;

		private PictureBox imgLogo;

		private KButton btnOK;

		private KCheckBox chkHideDialog;
		#endregion
	}
}
