/*
 * Asks the user whether a dragged file should be opened or generated from, and remembers the
 * choice through RegistryAccess. GetDragOption is the entry point: if the dialog is disabled it
 * returns the stored option straight away; otherwise it shows this dialog modally over the main
 * form, preset to the stored option. OK returns the radio selection, and any other close returns
 * Cancel. OnClosing writes the radio state back on every close.
 */
using System;
using Quarevel.Misc;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace Quarevel.Forms.Notifications
{
	/// <summary>
	/// Summary description for DraggedFileNotification.
	/// </summary>
	public class DraggedFileNotification : QuarevelForm
	{
		#region Fields
		private Label lblNote;
		private Label lblMainText;
		private PictureBox imgLogo;
		private ZaltaNix.KButton btnOK;
		private RadioButton rbnGenerate;
		private RadioButton rbnOpen;
		private Container components;
		#endregion

		#region Delegates
		#endregion

		#region Events
		#endregion

		#region Properties
		/// <summary>
		/// Anything other than rbnOpen being checked reads as Generate. Setting a value that is
		/// neither Open nor Generate, such as Cancel, unchecks both buttons, and the getter then
		/// reports Generate.
		/// </summary>
		public EDragOption DragOption
		{
			get { return rbnOpen.Checked ? EDragOption.Open : EDragOption.Generate; }
			set
			{
				rbnOpen.Checked = (value == EDragOption.Open);
				rbnGenerate.Checked = (value == EDragOption.Generate);
			}
		}
		#endregion

		#region Constructors
		public DraggedFileNotification()
		{
			InitializeComponent();
			imgLogo.SizeMode = PictureBoxSizeMode.Zoom;
			imgLogo.Image = new Icon(Icon, imgLogo.Size).ToBitmap();

			DragOption = RegistryAccess.DragOption;
		}
		#endregion

		#region Methods
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			SetDragOption();

			// The handlers are attached only in OnLoad, so the preset done in the constructor does
			// not trigger them.
			rbnGenerate.CheckedChanged += new EventHandler(DragOptionCheckedChanged);
			rbnOpen.CheckedChanged += new EventHandler(DragOptionCheckedChanged);
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);

			// This runs whatever button closed the form, so the radio selection is saved even when
			// the result is Cancel.
			RegistryAccess.DragOption = DragOption;
		}

		public static EDragOption GetDragOption()
		{
            EDragOption res = RegistryAccess.DragOption;

			if (RegistryAccess.DragShowDialog)
			{
				DraggedFileNotification dial = new DraggedFileNotification();
				// The main form owns the dialog and gets focus first, so the dialog opens on top
				// of it.
				dial.Owner = MainForm.Instance;
				MainForm.Instance.Focus();
				if (dial.ShowDialog() == DialogResult.OK)
				{
					res = dial.DragOption;
				}
				else
				{
					// Any result other than OK, including closing the window, maps to Cancel.
					res = EDragOption.Cancel;
				}

				dial.Dispose();
			}

			return res;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void SetDragOption(EDragOption opt)
		{
		}

		private void SetDragOption()
		{
			SetDragOption(DragOption);
		}

		#region Windows-generated code
		private void InitializeComponent()
		{
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(DraggedFileNotification));
            this.lblNote = new System.Windows.Forms.Label();
            this.btnOK = new ZaltaNix.KButton();
            this.lblMainText = new System.Windows.Forms.Label();
            this.imgLogo = new System.Windows.Forms.PictureBox();
            this.rbnGenerate = new System.Windows.Forms.RadioButton();
            this.rbnOpen = new System.Windows.Forms.RadioButton();
            ((System.ComponentModel.ISupportInitialize)(this.imgLogo)).BeginInit();
            this.SuspendLayout();
            // 
            // lblNote
            // 
            resources.ApplyResources(this.lblNote, "lblNote");
            this.lblNote.Name = "lblNote";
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
            // rbnGenerate
            // 
            resources.ApplyResources(this.rbnGenerate, "rbnGenerate");
            this.rbnGenerate.Name = "rbnGenerate";
            // 
            // rbnOpen
            // 
            resources.ApplyResources(this.rbnOpen, "rbnOpen");
            this.rbnOpen.Name = "rbnOpen";
            // 
            // DraggedFileNotification
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
            this.Controls.Add(this.rbnOpen);
            this.Controls.Add(this.rbnGenerate);
            this.Controls.Add(this.lblNote);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.lblMainText);
            this.Controls.Add(this.imgLogo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "DraggedFileNotification";
            this.PreviousLocation = new System.Drawing.Point(15, 15);
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.WindowMoveOffsetX = 15;
            this.WindowMoveOffsetY = 15;
            ((System.ComponentModel.ISupportInitialize)(this.imgLogo)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion

		private void DragOptionCheckedChanged(object sender, EventArgs e)
		{
			SetDragOption();
		}
		#endregion
	}
}
