/*
 * Shows error text in a read-only text box, with a button that copies all of it to the clipboard
 * and reports the time of the copy in the status bar. ShowError fills in the text and shows the
 * form modally or modelessly. When it is called off the UI thread, the showing is marshalled onto
 * the main form's thread.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

using ZaltaNix;
using Quarevel.Misc;


namespace Quarevel.Forms.Notifications
{
	/// <summary>
	/// Summary description for ErrorNotification.
	/// </summary>
	public class ErrorNotification : QuarevelForm
	{
		#region Fields
		private TouchAwareTextBox txtError;
		private KButton btnCopy;
		private KButton btnOK;
		private StatusBar stbInfo;
		private Container components;
		#endregion

		#region Properties
		public string ErrorText
		{
			get { return txtError.Text; }
			set { txtError.Text = value; }
		}
		#endregion

		#region Constructors
		public ErrorNotification()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}
		#endregion

		#region Methods

		public static ErrorNotification ShowError(bool modal, string errTitle, string errText)
		{
            var errDial = new ErrorNotification();

			errDial.ErrorText = errText;

            // The delegate captures modal and errDial, so it does the same work whether it runs
            // here or through Invoke.
            MethodInvoker m = new MethodInvoker(delegate()
            {
                if (modal) errDial.ShowDialog();
                else errDial.Show();
            });

            // Invoke is used only when the main form exists, isn't disposed and belongs to another
            // thread; Invoke waits, so a modal call returns only after the dialog closes.
            if (MainForm.Instance != null && !MainForm.Instance.IsDisposed && MainForm.Instance.InvokeRequired)
                MainForm.Instance.Invoke(m);
            else m();
            // In the modal case the returned form has already been closed.
            return errDial;
		}

        /// <summary>
        /// This overload passes an empty title; the overloads below default to modal.
        /// </summary>
        public static void ShowError(bool modal, string errText)
		{
            ShowError(modal, string.Empty, errText);
		}

        public static void ShowError(string errTitle, string errText)
		{
            ShowError(true, errTitle, errText);
		}

        public static void ShowError(string errText)
		{
            ShowError(true, errText);
		}
		#endregion

		private void ButtonCopyClick(object sender, System.EventArgs e)
		{
			txtError.SelectAll();
			txtError.Copy();
			// The current time is the argument of the localized "copied" template.
			stbInfo.Text = string.Format(LocalText.TextTxtCopiedToClipboard, DateTime.Now);
		}




		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(Quarevel.Forms.Notifications.ErrorNotification));
            this.txtError = new ZaltaNix.TouchAwareTextBox();
            this.btnCopy = new ZaltaNix.KButton();
            this.btnOK = new ZaltaNix.KButton();
            this.stbInfo = new System.Windows.Forms.StatusBar();
            this.SuspendLayout();
            // 
            // txtError
            // 
            resources.ApplyResources(this.txtError, "txtError");
            this.txtError.Name = "txtError";
            this.txtError.ReadOnly = true;
            // 
            // btnCopy
            // 
            this.btnCopy.BackColor = System.Drawing.Color.Transparent;
            this.btnCopy.ControlType = Quarevel.Misc.ECustomControlType.PushButtonBlack;
            resources.ApplyResources(this.btnCopy, "btnCopy");
            this.btnCopy.Icon = null;
            this.btnCopy.IsExpanded = false;
            this.btnCopy.IsFlatButton = false;
            this.btnCopy.IsPushButton = false;
            this.btnCopy.IsSelectePushButton = true;
            this.btnCopy.IsToggleButton = false;
            this.btnCopy.IsToggled = false;
            this.btnCopy.Name = "btnCopy";
            this.btnCopy.PushButtonFace = null;
            this.btnCopy.UseVisualStyleBackColor = false;
            this.btnCopy.Click += new System.EventHandler(this.ButtonCopyClick);
            // 
            // btnOK
            // 
            this.btnOK.BackColor = System.Drawing.Color.Transparent;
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
            this.btnOK.UseVisualStyleBackColor = false;
            // 
            // stbInfo
            // 
            resources.ApplyResources(this.stbInfo, "stbInfo");
            this.stbInfo.Name = "stbInfo";
            // 
            // ErrorNotification
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.stbInfo);
            this.Controls.Add(this.btnCopy);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.txtError);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "ErrorNotification";
            this.PreviousLocation = new System.Drawing.Point(15, 15);
            this.WindowMoveOffsetX = 15;
            this.WindowMoveOffsetY = 15;
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
	}
}
