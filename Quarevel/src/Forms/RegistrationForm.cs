/*
 * A dialog that takes a license key and, for the plugin product, a user id, then checks them and
 * saves them. The product type passed to the constructor decides which fields show, which checks
 * count and which title the notifications use. On Register, the key is formatted and tested
 * through RegistrationController. A match is written to RegistryAccess, a success notice is shown
 * and the dialog closes with OK. Otherwise an invalid-license notification is shown and the key
 * field is cleared for another try.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ZaltaNix;
using Quarevel.Forms.Notifications;
using AldeFen;
using Quarevel.Misc;

namespace Quarevel.Forms
{
    public class RegistrationForm : QuarevelForm
    {
        private RoundedPanel roundedPanel1;
        private Label lblEnterLicense;
        private KButton btnCancel;
        private TouchAwareTextBox txtLicenseKey;
        private KButton btnRegister;
        private Label lblKey;
        private Label lblEnterPluginUserId;
        private TouchAwareTextBox txtPluginUserId;
        private Label lblUserId;
        /// <summary>
        /// Stays at the enum's default value when the parameterless constructor is used.
        /// </summary>
        private EProductType productType;
        private Container components = null;

        /// <summary>
        /// Title shown on success notifications: a fixed plugin name for the tone mapping plugin,
        /// otherwise the localized application name.
        /// </summary>
        private string ApplicationName
        {
            get
            {
                return productType == EProductType.eToneMappingPlugin  ? "Tone Mapping Plugin": LocalText.ApplicationName;
            }
        }
        public RegistrationForm()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Chains to this() so the controls exist before the user id fields are hidden below.
        /// </summary>
        public RegistrationForm(EProductType productType) : this()
        {
            this.productType = productType;
            if (this.productType == EProductType.eQuarevelPro)
            {

                // The form is shown at zero opacity while ConcealControl runs, then hidden and set
                // back to full opacity, so nothing flashes on screen.
                this.Opacity = 0;
                this.Visible = true;
                this.ConcealControl(lblEnterPluginUserId, false);
                this.ConcealControl(lblUserId, false);
                txtPluginUserId.Visible = false;
                this.Visible = false;
                this.Opacity = 1; 
            }
        }
        private void SetToolTips()
        {
        }
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            SetToolTips();
            // Focus is set after base.OnLoad so the key box starts with the caret.
            txtLicenseKey.Focus();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(RegistrationForm));
            this.txtLicenseKey = new TouchAwareTextBox();
            this.lblKey = new Label();
            this.btnRegister = new KButton();
            this.btnCancel = new KButton();
            this.roundedPanel1 = new RoundedPanel();
            this.lblEnterLicense = new Label();
            this.lblEnterPluginUserId = new Label();
            this.txtPluginUserId = new TouchAwareTextBox();
            this.lblUserId = new Label();
            this.roundedPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // txtLicenseKey
            // 
            this.txtLicenseKey.BorderStyle = BorderStyle.FixedSingle;
            resources.ApplyResources(this.txtLicenseKey, "txtLicenseKey");
            this.txtLicenseKey.Name = "txtLicenseKey";
            // 
            // lblKey
            // 
            resources.ApplyResources(this.lblKey, "lblKey");
            this.lblKey.Name = "lblKey";
            // 
            // btnRegister
            // 
            this.btnRegister.ControlType = ECustomControlType.ePrimaryButton;
            resources.ApplyResources(this.btnRegister, "btnRegister");
            this.btnRegister.Icon = null;
            this.btnRegister.IsExpanded = false;
            this.btnRegister.IsFlatButton = false;
            this.btnRegister.IsPushButton = false;
            this.btnRegister.IsSelectePushButton = true;
            this.btnRegister.IsToggleButton = false;
            this.btnRegister.IsToggled = false;
            this.btnRegister.Name = "btnRegister";
            this.btnRegister.PushButtonFace = null;
            this.btnRegister.Click += new EventHandler(this.ButtonRegisterClick);
            // 
            // btnCancel
            // 
            this.btnCancel.ControlType = ECustomControlType.eDefault;
            this.btnCancel.DialogResult = DialogResult.Cancel;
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
            this.btnCancel.Click += new EventHandler(this.ButtonCancelClick);
            // 
            // roundedPanel1
            // 
            this.roundedPanel1.BackColor = Color.FromArgb(247, 247, 247);
            this.roundedPanel1.Controls.Add(this.lblEnterLicense);
            this.roundedPanel1.ControlType = ECustomControlType.eRoundedPanel;
            resources.ApplyResources(this.roundedPanel1, "roundedPanel1");
            this.roundedPanel1.Name = "roundedPanel1";
            // 
            // lblEnterLicense
            // 
            resources.ApplyResources(this.lblEnterLicense, "lblEnterLicense");
            this.lblEnterLicense.Name = "lblEnterLicense";
            // 
            // lblEnterPluginUserId
            // 
            resources.ApplyResources(this.lblEnterPluginUserId, "lblEnterPluginUserId");
            this.lblEnterPluginUserId.Name = "lblEnterPluginUserId";
            // 
            // txtPluginUserId
            // 
            this.txtPluginUserId.BorderStyle = BorderStyle.FixedSingle;
            resources.ApplyResources(this.txtPluginUserId, "txtPluginUserId");
            this.txtPluginUserId.Name = "txtPluginUserId";
            // 
            // lblUserId
            // 
            resources.ApplyResources(this.lblUserId, "lblUserId");
            this.lblUserId.Name = "lblUserId";
            // 
            // RegistrationForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.FromArgb(247, 247, 247);
            this.Controls.Add(this.txtPluginUserId);
            this.Controls.Add(this.lblUserId);
            this.Controls.Add(this.lblEnterPluginUserId);
            this.Controls.Add(this.txtLicenseKey);
            this.Controls.Add(this.btnRegister);
            this.Controls.Add(this.lblKey);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.roundedPanel1);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "RegistrationForm";
            this.PreviousLocation = new Point(15, 15);
            this.WindowMoveOffsetX = 15;
            this.WindowMoveOffsetY = 15;
            this.roundedPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        private void ButtonRegisterClick(object sender, EventArgs e)
        {
            // The key is normalized once, and that form is used for every check and for storage.
            string formattedKey = RegistrationController.GetFormattedLicense(txtLicenseKey.Text);
            string pluginUserId = txtPluginUserId.Text;

            // True for Pro 6, 7 or 8 keys.
            bool isPmp6 = RegistrationController.IsQuarevelPro6License(formattedKey) || RegistrationController.IsQuarevelPro7License(formattedKey) || RegistrationController.IsQuarevelPro8License(formattedKey);
            bool isValidForToneMappingPluginLicense = RegistrationController.IsValidForToneMappingPluginLicenseInfo(pluginUserId, formattedKey);
            bool isValidForQuarevelBundleLicense = RegistrationController.isValidForQuarevelBundleLicenseInfo(pluginUserId, formattedKey);
            bool forQuarevelPro = productType == EProductType.eQuarevelPro;
            bool forToneMappingPlugin = productType == EProductType.eToneMappingPlugin;
            // The Pro path stores only the key, so any user id text is ignored.
            if(isPmp6 && forQuarevelPro)
            {
                RegistryAccess.RegistrationKey = formattedKey;

                // When a next version is registered, a note is appended. For example, a major
                // version of "7" formats as 8 and 7.
                string message = LocalText.TextMsgRegOk + (RegistrationController.HasRegisteredNextVersion ? "\n\n" + String.Format(LocalText.TextMsgRegFutureVersionRegistered,
                                                                               int.Parse(LocalText.ApplicationVersionMajor) + 1,
                                                                               LocalText.ApplicationVersionMajor) : "");

                GeneralNotification.ShowMessage(ApplicationName, message);

                DialogResult = DialogResult.OK;
                Close();
                return;
            }
            else if (isValidForToneMappingPluginLicense && forToneMappingPlugin)
            {
                // Bundle licenses go to the PMP registry values. Other valid plugin licenses use
                // the plain user id and key values, the same key value the Pro path writes.
                if (isValidForQuarevelBundleLicense)
                {
                    RegistryAccess.RegistrationUserIDPMP = pluginUserId;
                    RegistryAccess.RegistrationKeyPMP = formattedKey;
                }
                else
                {
                    RegistryAccess.RegistrationUserID = pluginUserId;
                    RegistryAccess.RegistrationKey = formattedKey;
                }
                string message = LocalText.TextMsgRegOk;
                GeneralNotification.ShowMessage(ApplicationName, message);

                DialogResult = DialogResult.OK;
                Close();
                return;
            }
            //Display license error
            RegistrationController.ELicenseType licenceType = RegistrationController.GetQuarevelProLicenseType(formattedKey);
            // For Pro, the legacy notice applies to any key type except free, unknown or trial.
            // For other products, it applies when the key is a Pro 6 to 8 key entered in the wrong
            // dialog.
            bool displayNotificationLegacy = forQuarevelPro ? !(licenceType == RegistrationController.ELicenseType.eFreeLicense || licenceType == RegistrationController.ELicenseType.eUnknown || licenceType == RegistrationController.ELicenseType.eTrialLicense) : isPmp6;
            InvalidLicenseKeyNotification.Display(displayNotificationLegacy, formattedKey, productType);
            // Clearing and refocusing lets the user type a new key at once.
            txtLicenseKey.Text = string.Empty;
            txtLicenseKey.Focus();
        }

        private void ButtonCancelClick(object sender, EventArgs e)
        {
            // The dialog result comes from btnCancel's DialogResult of Cancel.
            Close();
        }
        
    }
}
