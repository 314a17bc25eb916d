/*
 * A modal notice that asks whether to reduce noise before tone mapping a single jpeg. Its OK and
 * Cancel buttons set the DialogResult that the caller receives. Its checkbox writes a show-or-hide
 * flag to the registry as soon as it changes, not when the dialog closes. The logo comes from
 * ZaltaNix.ControlImages, and a tooltip explains the checkbox. A static helper loads icons from
 * embedded manifest resources.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using Quarevel.Utils;
using ZaltaNix;
using Quarevel.Misc;

namespace Quarevel.Forms.Notifications
{
    /// <summary>
    /// Notification asking whether to reduce noise before tone mapping a single jpeg image
    /// </summary>
    public class ToneMapSingleLdrNotification : QuarevelForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private KCheckBox chkHideDialog;
        private KButton btnCancel;
        private KButton btnOK;
        private Label lblMainText;
        private PictureBox imgLogo;

        /// <summary>
        /// Returns an icon of the given size from the first embedded resource whose name ends with
        /// name, compared case-insensitively in the current culture; for example "X.ico" matches a
        /// resource named "A.B.X.ico". Throws ArgumentException when no resource name matches.
        /// </summary>
        public static Icon GetIconFromEmbeddedResource(string name, Size size)
        {
            var assembly = Assembly.GetExecutingAssembly();
            var resources = assembly.GetManifestResourceNames();

            var resourceName = name;
            foreach (string resource in resources)
            {
                if (resource.EndsWith(resourceName, StringComparison.CurrentCultureIgnoreCase))
                {
                    // The resource stream is disposed as soon as the Icon has been built and
                    // returned.
                    using (var resourceStream = assembly.GetManifestResourceStream(resource))
                        return new Icon(resourceStream, size);
                }
            }
            throw new ArgumentException("Icon not found");
        }

        public ToneMapSingleLdrNotification()
        {
            InitializeComponent();
            SetToolTips();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MainForm));
            imgLogo.SizeMode = PictureBoxSizeMode.Zoom;
            imgLogo.Image = (Image)ZaltaNix.ControlImages.GetImage("QuarevelProLogo");
            this.chkHideDialog.CheckedChanged += new EventHandler(ShowDialogCheckedChanged);
        }

        private void SetToolTips()
        {
            ToolTip toolTip1 = new ToolTip();
            toolTip1.SetToolTip(this.chkHideDialog, "If you check this box, you will not be asked whether to reduce noise the next time you want to "
                                                    + "tone map a jpeg file, but you will still be able to re-enable the showing of this message in Preferences.");
        }

        private void ShowDialogCheckedChanged(object sender, EventArgs e)
        {
            // Stores the negation of the checkbox: checked means the dialog should no longer be
            // shown, so SetShowDialog gets false, and unchecking sets it back to true.
            Quarevel.Misc.RegistryAccess.SetShowDialog(Quarevel.Misc.RegistryAccess.EDialogTypeFlags.NotificationToneMapSingleLdr, !chkHideDialog.Checked);
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ToneMapSingleLdrNotification));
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
            this.chkHideDialog.CustomControlSize = Quarevel.Misc.ECustomControlSize.BigButton2;
            resources.ApplyResources(this.chkHideDialog, "chkHideDialog");
            this.chkHideDialog.Name = "chkHideDialog";
            this.chkHideDialog.UseVisualStyleBackColor = false;
            // 
            // btnCancel
            // 
            this.btnCancel.ControlType = Quarevel.Misc.ECustomControlType.ButtonDarkGray;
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
            this.btnOK.ControlType = Quarevel.Misc.ECustomControlType.ButtonGreen;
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
            // ToneMapSingleLdrNotification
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
            this.Name = "ToneMapSingleLdrNotification";
            this.PreviousLocation = new System.Drawing.Point(15, 15);
            this.WindowMoveOffsetX = 15;
            this.WindowMoveOffsetY = 15;
            ((System.ComponentModel.ISupportInitialize)(this.imgLogo)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }

}
