/*
 * A dialog that compares the running application's version with a latest version string and shows
 * one of three messages. The string constructor stores both versions. OnLoad then computes the
 * state with GetUpdatedState, hides the controls that do not apply, moves the remaining ones up,
 * shrinks the form by the freed height and fills the version numbers into the labels' resource
 * text. Download, Ignore and OK close the dialog with Yes, Ignore and OK as the DialogResult, and
 * the caller decides what to do.
 */
using System.Windows.Forms;
using Quarevel.Utils;
using ZaltaNix;
using System;
using System.Drawing;
using System.Linq;
using System.ComponentModel;
using Quarevel.Misc;

namespace Quarevel.Forms.Notifications
{
    /// <summary>
    ///  UpdateNotification class.
    /// </summary>

    public class UpdateNotification : QuarevelForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private Label lblMainText;
        private PictureBox imgLogo;
        private KButton btnOK;
        private Label lblVersionInfo;
        private Label lblNextStep;
        private KButton btnDownload;
        private KButton btnIgnore;
        private Container components;

        private string lastVersion;
        private string curVersion;
        private Label lblUpdateInfo;

        /// <summary>
        /// Constructor
        /// </summary>
        public UpdateNotification()
        {
            InitializeComponent();
            imgLogo.Image = new Icon(this.Icon, imgLogo.Size).ToBitmap();
        }

        /// <summary>
        /// Initialization
        /// </summary>
        public UpdateNotification(string latestVersion) : this()
        {
            this.lastVersion = latestVersion;
            // Joins major, minor and revision with dots and trims dots from both ends, so an empty
            // revision turns "2.1." into "2.1".
            this.curVersion = string.Format("{0}.{1}.{2}", LocalText.ApplicationVersionMajor, LocalText.ApplicationVersionMinor, LocalText.ApplicationVersionRevision).Trim(".".ToCharArray());
        }

        /// <summary>
        /// Gets new update state which can be different from cached one.
        /// </summary>
        private EUpdateState GetUpdatedState()
        {
            // Compares component by component and stops at the first difference. With {2,1,0}
            // current and {2,3,0} latest, index 0 ties and index 1 gives UpdateNeeded. A newer
            // current component gives NoUpdateNeeded, and if no component differs the result stays
            // UpToDate. The loop runs over the current version's length.
            int[] currentVersion = MiscUtils.GetVersion(curVersion);
            int[] lastVersion = MiscUtils.GetVersion(this.lastVersion);
            EUpdateState newState = EUpdateState.UpToDate;
            for (int i = 0; i < currentVersion.Length; i++)
            {
                if (lastVersion[i] > currentVersion[i])
                {
                    newState = EUpdateState.UpdateNeeded;
                    break;
                }
                else if (currentVersion[i] > lastVersion[i])
                {
                    newState = EUpdateState.NoUpdateNeeded;
                    break;
                }
            }
            return newState;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            EUpdateState state = GetUpdatedState();
            int vertDisplace = 0;
            int x = 0;
            switch (state)
            {
                case EUpdateState.NoUpdateNeeded:
                    lblMainText.Text = LocalText.TextUpdateNotNeeded;
                    lblUpdateInfo.Visible = false;
                    lblNextStep.Visible = false;
                    this.btnDownload.Visible = this.btnIgnore.Visible = false;
                    // Download and Ignore are hidden, so the height between the OK button's bottom
                    // and theirs is cut from the form.
                    vertDisplace = btnDownload.Bottom - btnOK.Bottom;
                    break;
                case EUpdateState.UpToDate:
                    lblMainText.Text = LocalText.TextUpdateUpToDate;
                    lblUpdateInfo.Visible = true;
                    lblNextStep.Visible = false;
                    // This text replaces the designer text before the string.Format call at the
                    // end, so that call formats this message instead.
                    lblUpdateInfo.Text = LocalText.TextUpdateNotNeeded;
                    vertDisplace = btnDownload.Bottom - btnOK.Bottom;
                    lblNextStep.Location = new Point(lblNextStep.Left, lblNextStep.Top - x);
                    this.btnDownload.Visible = this.btnIgnore.Visible = false;
                    break;
                case EUpdateState.UpdateNeeded:
                    // The update info label is hidden. The next-step text and both buttons move up
                    // by its height, and the same height is removed from the form. OK is hidden,
                    // which leaves Download and Ignore as the only choices.
                    vertDisplace = lblUpdateInfo.Height;
                    lblUpdateInfo.Visible = false;
                    lblNextStep.Location = new Point(lblNextStep.Left, lblNextStep.Top - vertDisplace);
                    btnDownload.Location = new Point(btnDownload.Left, btnDownload.Top - vertDisplace);
                    btnIgnore.Location = new Point(btnIgnore.Left, btnIgnore.Top - vertDisplace);
                    this.btnOK.Visible = false;
                    break;
            }

            this.Size = new Size(this.Width, this.Height - vertDisplace);
            // The labels' current text serves as a format template: {0} receives the latest
            // version and, for the version label, {1} receives the current one.
            lblVersionInfo.Text = string.Format(lblVersionInfo.Text, lastVersion, curVersion);
            lblUpdateInfo.Text = string.Format(lblUpdateInfo.Text, lastVersion);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UpdateNotification));
            this.btnOK = new ZaltaNix.KButton();
            this.lblMainText = new System.Windows.Forms.Label();
            this.imgLogo = new System.Windows.Forms.PictureBox();
            this.lblVersionInfo = new System.Windows.Forms.Label();
            this.lblNextStep = new System.Windows.Forms.Label();
            this.lblUpdateInfo = new System.Windows.Forms.Label();
            this.btnDownload = new ZaltaNix.KButton();
            this.btnIgnore = new ZaltaNix.KButton();
            ((System.ComponentModel.ISupportInitialize)(this.imgLogo)).BeginInit();
            this.SuspendLayout();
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
            resources.ApplyResources(this.lblMainText, "lblMainText");
            this.lblMainText.Name = "lblMainText";
            // 
            // imgLogo
            // 
            resources.ApplyResources(this.imgLogo, "imgLogo");
            this.imgLogo.Name = "imgLogo";
            this.imgLogo.TabStop = false;
            // 
            // lblVersionInfo
            // 
            resources.ApplyResources(this.lblVersionInfo, "lblVersionInfo");
            this.lblVersionInfo.Name = "lblVersionInfo";
            // 
            // lblNextStep
            // 
            resources.ApplyResources(this.lblNextStep, "lblNextStep");
            this.lblNextStep.Name = "lblNextStep";
            // 
            // lblUpdateInfo
            // 
            resources.ApplyResources(this.lblUpdateInfo, "lblUpdateInfo");
            this.lblUpdateInfo.Name = "lblUpdateInfo";
            // 
            // btnDownload
            // 
            this.btnDownload.ControlType = Quarevel.Misc.ECustomControlType.ButtonNormal;
            this.btnDownload.DialogResult = System.Windows.Forms.DialogResult.Yes;
            resources.ApplyResources(this.btnDownload, "btnDownload");
            this.btnDownload.Icon = null;
            this.btnDownload.IsExpanded = false;
            this.btnDownload.IsFlatButton = false;
            this.btnDownload.IsPushButton = false;
            this.btnDownload.IsSelectePushButton = true;
            this.btnDownload.IsToggleButton = false;
            this.btnDownload.IsToggled = false;
            this.btnDownload.Name = "btnDownload";
            this.btnDownload.PushButtonFace = null;
            // 
            // btnIgnore
            // 
            this.btnIgnore.ControlType = Quarevel.Misc.ECustomControlType.ButtonNormal;
            this.btnIgnore.DialogResult = System.Windows.Forms.DialogResult.Ignore;
            resources.ApplyResources(this.btnIgnore, "btnIgnore");
            this.btnIgnore.Icon = null;
            this.btnIgnore.IsExpanded = false;
            this.btnIgnore.IsFlatButton = false;
            this.btnIgnore.IsPushButton = false;
            this.btnIgnore.IsSelectePushButton = true;
            this.btnIgnore.IsToggleButton = false;
            this.btnIgnore.IsToggled = false;
            this.btnIgnore.Name = "btnIgnore";
            this.btnIgnore.PushButtonFace = null;
            // 
            // UpdateNotification
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
            this.Controls.Add(this.btnIgnore);
            this.Controls.Add(this.btnDownload);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.lblUpdateInfo);
            this.Controls.Add(this.lblNextStep);
            this.Controls.Add(this.lblVersionInfo);
            this.Controls.Add(this.lblMainText);
            this.Controls.Add(this.imgLogo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "UpdateNotification";
            this.PreviousLocation = new System.Drawing.Point(15, 15);
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.WindowMoveOffsetX = 15;
            this.WindowMoveOffsetY = 15;
            ((System.ComponentModel.ISupportInitialize)(this.imgLogo)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

    }
}
