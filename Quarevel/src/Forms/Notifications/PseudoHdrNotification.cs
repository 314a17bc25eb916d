/*
 * Fixed modal notice with a logo, main text, a note and an OK button, all of them from resources.
 * Display shows it, disposes it, and returns the result, which the OK button sets to OK.
 */
using System.Drawing;
using System.Windows.Forms;
using Quarevel.Misc;

namespace Quarevel.Forms.Notifications
{
	/// <summary>
	/// Pseudo-HDR notification dialog
	/// </summary>
	public class PseudoHdrNotification : QuarevelForm
	{
		#region Controls
		Label lblMainText;
		private PictureBox imgLogo;
		private ZaltaNix.KButton btnOK;
		private Label lblNote;
		private System.ComponentModel.Container components;
		#endregion

		#region Designer Code

		public PseudoHdrNotification()
		{
			InitializeComponent();
		}

		public static DialogResult Display()
		{
			PseudoHdrNotification frm = new PseudoHdrNotification();

			// Disposed here once the modal dialog returns, because closing a modal form does not
			// dispose it.
			DialogResult result = frm.ShowDialog();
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

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PseudoHdrNotification));
			this.btnOK = new ZaltaNix.KButton();
			this.lblMainText = new System.Windows.Forms.Label();
			this.imgLogo = new System.Windows.Forms.PictureBox();
			this.lblNote = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.imgLogo)).BeginInit();
			this.SuspendLayout();
			// 
			// btnOK
			// 
			this.btnOK.ControlType = Quarevel.Misc.ECustomControlType.BUTTON_BLUE_PUSH;
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Icon = null;
			resources.ApplyResources(this.btnOK, "btnOK");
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
			// PseudoHdrNotification
			// 
			this.AcceptButton = this.btnOK;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
			this.Controls.Add(this.lblNote);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.lblMainText);
			this.Controls.Add(this.imgLogo);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "PseudoHdrNotification";
			this.PreviousLocation = new System.Drawing.Point(15, 15);
			this.ShowInTaskbar = false;
			this.WindowMoveOffsetX = 15;
			this.WindowMoveOffsetY = 15;
			((System.ComponentModel.ISupportInitialize)(this.imgLogo)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}
	}
