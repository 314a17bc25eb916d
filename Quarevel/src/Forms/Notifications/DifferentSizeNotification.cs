/*
 * Shows a topmost modal dialog either about two images whose dimensions differ or with any header
 * and message the caller passes. Both parameterised constructors chain to the default one through
 * this(), so the controls exist and the logo is drawn before they write into the labels. Each
 * Display method builds the form, blocks on ShowDialog, disposes it and returns whichever button
 * result closed it, OK or Cancel.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using AldeFen;
using Quarevel.Misc;
using ZaltaNix;

namespace Quarevel.Forms.Notifications
{
	public class DifferentSizeNotification : QuarevelForm
	{
		#region Fields
		private Label lblMainText;
		private PictureBox imgLogo;
		private KButton btnOK;
		private Label lblNote;
		private KButton btnCancel;
		private Container components;
		#endregion

		#region Properties
		#endregion

		#region Constructors
		public DifferentSizeNotification()
		{
			InitializeComponent();
			imgLogo.SizeMode = PictureBoxSizeMode.Zoom;
			// The form's icon is re-rendered at the picture box's size and turned into a bitmap,
			// and Zoom keeps its aspect ratio if the sizes still differ.
			imgLogo.Image = new Icon(Icon, imgLogo.Size).ToBitmap();
		}

		public DifferentSizeNotification(PhotoImage image1, PhotoImage imageN, int imageIndex) : this()
		{
			var s1 = string.Format("{0}x{1}", image1.Width, image1.Height);
			var s2 = string.Format("{0}x{1}", imageN.Width, imageN.Height);

			// The resource text of lblNote is the format template: {0} receives the first size,
			// {1} the one-based index and {2} the other size, so 640x480, 800x600 and imageIndex 2
			// fill in "640x480", 3 and "800x600".
			lblNote.Text = string.Format(lblNote.Text, s1, imageIndex + 1, s2);
		}

		public DifferentSizeNotification(string header, string message) : this()
		{
			lblMainText.Text = header;
			lblNote.Text = message;
		}

		public static DialogResult Display(PhotoImage image1, PhotoImage imageN, int imageIndex)
		{
			var dial = new DifferentSizeNotification(image1, imageN, imageIndex) { TopMost = true };

			var res = dial.ShowDialog();
			// The result is read before Dispose, because a form shown with ShowDialog is only
			// hidden when it closes, not disposed.
			dial.Dispose();

			return res;
		}

		public static DialogResult Display(string header, string message)
		{
            var dial = new DifferentSizeNotification(header, message) { TopMost = true };

			var res = dial.ShowDialog();
			dial.Dispose();

			return res;
		}
		#endregion

		#region Methods
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)  //  Destructeur.
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(DifferentSizeNotification));
            this.btnOK = new ZaltaNix.KButton();
            this.lblMainText = new System.Windows.Forms.Label();
            this.imgLogo = new System.Windows.Forms.PictureBox();
            this.lblNote = new System.Windows.Forms.Label();
            this.btnCancel = new ZaltaNix.KButton();
            ((System.ComponentModel.ISupportInitialize)(this.imgLogo)).BeginInit();
            this.SuspendLayout();
            // 
            // btnOK
            // 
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
            resources.ApplyResources(this.lblMainText, "lblMainText");
            this.lblMainText.Name = "lblMainText";
            // 
            // imgLogo
            // 
            resources.ApplyResources(this.imgLogo, "imgLogo");
            this.imgLogo.Name = "imgLogo";
            this.imgLogo.TabStop = false;
            // 
            // lblNote
            // 
            resources.ApplyResources(this.lblNote, "lblNote");
            this.lblNote.Name = "lblNote";
            // 
            // btnCancel
            // 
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
            // DifferentSizeNotification
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.lblNote);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.lblMainText);
            this.Controls.Add(this.imgLogo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "DifferentSizeNotification";
            this.PreviousLocation = new System.Drawing.Point(15, 15);
            this.ShowInTaskbar = false;
            this.WindowMoveOffsetX = 15;
            this.WindowMoveOffsetY = 15;
            ((System.ComponentModel.ISupportInitialize)(this.imgLogo)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion

		#region Events
		#endregion
	}
}
