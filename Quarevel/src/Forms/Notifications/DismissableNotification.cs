/*
 * Shows a modal notification whose display the user can switch off per dialog type. Display first
 * asks RegistryAccess whether the entry should be shown and returns Ignore without building the
 * form if not. Otherwise SetMessage sizes the form to the message, optional button captions widen
 * their buttons, and the dialog type is stored before ShowDialog. The checkbox handler writes the
 * show flag for that stored type as soon as the box is toggled, not when the dialog closes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Quarevel.Misc;
using ZaltaNix;
using AldeFen;

namespace Quarevel.Forms.Notifications
{
	/// <summary>
	/// Summary description for DismissableNotification.
	/// </summary>
	public class DismissableNotification : QuarevelForm
	{
		#region Fields
		/// <summary>
		/// Registry entry the checkbox writes to; Display assigns it after construction and before
		/// ShowDialog, so the handler always targets the entry being displayed.
		/// </summary>
		private RegistryAccess.EDialogTypeFlags dialogType;
		private IContainer components;
		private KCheckBox chkHideDialog;
		private KButton btnCancel;
		private KButton btnOK;
		private Label lblMainText;
		private PictureBox imgLogo;
		private Label lblHeadline;
		#endregion

		#region Delegates
		#endregion

		#region Events
		#endregion

		#region Properties
		#endregion

		#region Constructors

		public DismissableNotification()
		{
			InitializeComponent();
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));

			this.imgLogo.SizeMode = PictureBoxSizeMode.Zoom;
			this.imgLogo.Image = new System.Drawing.Icon(Icon, imgLogo.Size).ToBitmap();

			// The handler is attached after InitializeComponent, so values applied by the designer
			// code don't cause a registry write.
			this.chkHideDialog.CheckedChanged += new System.EventHandler(ShowDialogCheckedChanged);
		}
		#endregion

		#region Methods
		void ShowDialogCheckedChanged(object sender, EventArgs e)
		{
            // A checked box means hide, so the value stored is the inverse of Checked.
            RegistryAccess.SetShowDialog(dialogType, !chkHideDialog.Checked);
		}

		private void SetMessage(string message)
		{
			SetMessage(null, message);
		}

		/// <summary>
		/// With no headline the headline gap is removed, then the main label is resized to the
		/// measured height of the message and every control below it moves by the change.
		/// </summary>
		private void SetMessage(string headline, string message)
		{
			SuspendLayout();

			if (string.IsNullOrEmpty(headline))
			{
				// The gap is the distance between the two label tops; with the headline at 20 and
				// the main text at 50, the buttons, checkbox and label move up 30 and the form
				// gets 30 shorter.
				int margin = lblMainText.Top - lblHeadline.Top;

				lblHeadline.Visible = false;
				btnOK.Top -= margin;
				btnCancel.Top -= margin;
				lblMainText.Top -= margin;
				chkHideDialog.Top -= margin;
				Height -= margin;
			}
			else
			{
				lblHeadline.Text = headline;
			}

			Size s1 = lblMainText.Size;
			// Measuring at the label's width wraps the text, so the height grows with the number
			// of lines. With a 40-pixel label and a message measuring 100, diff is 60 and the form
			// and the controls below it move down 60. A short message gives a negative diff and
			// shrinks the form.
			Size s2 = Graphics.FromHwnd(lblMainText.Handle).MeasureString(message, lblMainText.Font, lblMainText.Size.Width).ToSize();

			lblMainText.Height = s2.Height;

			int diff = s2.Height - s1.Height;

			Height += diff;
			btnCancel.Top += diff;
			btnOK.Top += diff;
			chkHideDialog.Top += diff;

			// The text is assigned after the height change, and all of it happens between
			// SuspendLayout and ResumeLayout.
			lblMainText.Text = message;

			ResumeLayout();
		}

		/// <summary>
		/// The button only ever grows. If the old caption measures 50 and the new one 70, it gets
		/// 20 wider and moves 20 left, so its right edge stays fixed.
		/// </summary>
		string TextButtonOk
		{
			get { return btnOK.Text; }
			set
			{
				var newText = value;
				var oldText = btnOK.Text;

				var g = btnOK.CreateGraphics();
				var f = btnOK.Font;

				int oldWidth = (int)g.MeasureString(oldText, f).Width;
				int newWidth = (int)g.MeasureString(newText, f).Width;

				if (newWidth > oldWidth)
				{
					int dif = newWidth - oldWidth;

					btnOK.Width += dif;
					btnOK.Location = new Point(btnOK.Location.X - dif, btnOK.Location.Y);
				}

                btnOK.Text = value;
			}
		}

		/// <summary>
		/// Cancel is widened the same way, and btnOK also moves left by the same amount, so its
		/// offset from btnCancel's left edge is unchanged.
		/// </summary>
		string TextButtonCancel
		{
			get { return btnCancel.Text; }
			set
			{
				var newText = value;
				var oldText = btnCancel.Text;

				var g = btnCancel.CreateGraphics();
				var f = btnCancel.Font;

				int oldWidth = (int)g.MeasureString(oldText, f).Width;
				int newWidth = (int)g.MeasureString(newText, f).Width;

				if (newWidth > oldWidth)
				{
					int dif = newWidth - oldWidth;

					btnCancel.Width += dif;
					btnCancel.Location = new Point(btnCancel.Location.X - dif, btnCancel.Location.Y);
					btnOK.Location = new Point(btnOK.Location.X - dif, btnOK.Location.Y);
				}

                btnCancel.Text = value;
			}
		}

        public static DialogResult Display(string title, string headline, string message, RegistryAccess.EDialogTypeFlags dialogEntry, string txtButtonOK, string txtButtonCancel)
		{
            // Ignore lets callers tell a suppressed dialog apart from one the user answered with
            // OK or Cancel.
            if (!RegistryAccess.ShowDialog(dialogEntry))
			{
				return DialogResult.Ignore;
			}

			var dial = new DismissableNotification();

            dial.SetMessage(headline, message);

			// A null or empty caption keeps the button text from the resources.
			if (!string.IsNullOrEmpty(txtButtonOK))
			{
				dial.TextButtonOk = txtButtonOK;
			}

			if (!string.IsNullOrEmpty(txtButtonCancel))
			{
				dial.TextButtonCancel = txtButtonCancel;
			}

            dial.Text = title;
            dial.dialogType = dialogEntry;
            dial.TopMost = true;
            dial.StartPosition = FormStartPosition.CenterScreen;

			DialogResult res = dial.ShowDialog();
			dial.Dispose();
			dial = null;

			return res;
		}

		/// <summary>
		/// A null headline makes SetMessage hide the headline label and close its gap.
		/// </summary>
		public static DialogResult Display(string title, string message, RegistryAccess.EDialogTypeFlags dialogEntry, string txtButtonOK, string txtButtonCancel)
		{
            return Display(title, null, message, dialogEntry, txtButtonOK, txtButtonCancel);
		}

		/// <summary>
		/// Null captions keep both default button texts.
		/// </summary>
		public static DialogResult Display(string title, string message, RegistryAccess.EDialogTypeFlags dialogEntry)
		{
			return Display(title, message, dialogEntry, null, null);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows-generated code
		private void InitializeComponent()
		{
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(Quarevel.Forms.Notifications.DismissableNotification));
            this.chkHideDialog = new ZaltaNix.KCheckBox();
            this.btnCancel = new ZaltaNix.KButton();
            this.btnOK = new ZaltaNix.KButton();
            this.lblMainText = new System.Windows.Forms.Label();
            this.imgLogo = new System.Windows.Forms.PictureBox();
            this.lblHeadline = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.imgLogo)).BeginInit();
            this.SuspendLayout();
            // 
            // chkHideDialog
            // 
            this.chkHideDialog.BackColor = System.Drawing.Color.Transparent;
            this.chkHideDialog.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Default;
            this.chkHideDialog.CustomControlSize = Quarevel.Misc.ECustomControlSize.Normal;
            resources.ApplyResources(this.chkHideDialog, "chkHideDialog");
            this.chkHideDialog.Name = "chkHideDialog";
            this.chkHideDialog.UseVisualStyleBackColor = false;
            // 
            // btnCancel
            // 
            this.btnCancel.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Default;
            this.btnCancel.ControlType = Quarevel.Misc.ECustomControlType.PushButtonBlue;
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
            this.btnOK.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Default;
            this.btnOK.ControlType = Quarevel.Misc.ECustomControlType.PushButtonRed;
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
            // lblHeadline
            // 
            resources.ApplyResources(this.lblHeadline, "lblHeadline");
            this.lblHeadline.Name = "lblHeadline";
            // 
            // DismissableNotification
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
            this.Controls.Add(this.lblHeadline);
            this.Controls.Add(this.chkHideDialog);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.lblMainText);
            this.Controls.Add(this.imgLogo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "DismissableNotification";
            this.PreviousLocation = new System.Drawing.Point(15, 15);
            this.WindowMoveOffsetX = 15;
            this.WindowMoveOffsetY = 15;
            ((System.ComponentModel.ISupportInitialize)(this.imgLogo)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion
		#endregion

	}
}
