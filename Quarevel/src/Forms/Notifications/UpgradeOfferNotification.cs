/*
 * Shows a fixed-size tool window with two notice labels, a button that opens UpgradeOfferUrl in
 * the browser, an OK button that returns DialogResult.Cancel, and a checkbox. The checkbox mirrors
 * RegistryAccess.ShowUpgradeOfferDialog inverted, and every toggle writes the new value straight
 * back.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ZaltaNix;
using Quarevel.Misc;
using Quarevel.Utils;

namespace Quarevel.Forms.Notifications
{
    public class UpgradeOfferNotification : QuarevelForm
    {
        public static string UpgradeOfferUrl = "https://shop.example/order.php?ch=promo0318";

        private System.ComponentModel.IContainer components;
        private Label lblCopyIsReserved;
        private Label lblCopyNotEligibleForUpgrade;
        private KButton btnViewUpgrade;
        private KCheckBox chkShowNoMore;
        private KButton btnClose;

        public UpgradeOfferNotification()
        {
            InitializeComponent();

            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;

            // This is set before the handler is attached, so loading the stored value does not
            // trigger a write back to the registry.
            chkShowNoMore.Checked = !RegistryAccess.ShowUpgradeOfferDialog;
            chkShowNoMore.CheckedChanged += HandleShowNoMoreCheckedChanged;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            btnClose.Focus();
        }

        void HandleShowNoMoreCheckedChanged(object sender, EventArgs e)
        {
            // A checked box means hide the window, so the stored show flag is its negation.
            RegistryAccess.ShowUpgradeOfferDialog = !chkShowNoMore.Checked;
        }

        void HandleViewUpgradeButtonClicked(object sender, EventArgs e)
        {
            MiscUtils.OpenUrlInBrowser(UpgradeOfferUrl);

            // Focus returns to OK so Enter closes the window.
            btnClose.Focus();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UpgradeOfferNotification));
            lblCopyIsReserved = new Label();
            lblCopyNotEligibleForUpgrade = new Label();
            btnViewUpgrade = new KButton();
            chkShowNoMore = new KCheckBox();
            btnClose = new KButton();
            SuspendLayout();
            // 
            // lblCopyIsReserved
            // 
            lblCopyIsReserved.Font = new Font("Tahoma", 9F);
            lblCopyIsReserved.ImeMode = ImeMode.NoControl;
            lblCopyIsReserved.Location = new Point(12, 31);
            lblCopyIsReserved.Name = "lblCopyIsReserved";
            lblCopyIsReserved.Size = new Size(434, 49);
            lblCopyIsReserved.TabIndex = 8;
            lblCopyIsReserved.Text = "This copy of Quarevel Pro 5 is reserved for readers of the Shutterline magazine March 2018 issue.";
            // 
            // lblCopyNotEligibleForUpgrade
            // 
            lblCopyNotEligibleForUpgrade.Font = new Font("Tahoma", 8.25F);
            lblCopyNotEligibleForUpgrade.ImeMode = ImeMode.NoControl;
            lblCopyNotEligibleForUpgrade.Location = new Point(12, 89);
            lblCopyNotEligibleForUpgrade.Name = "lblCopyNotEligibleForUpgrade";
            lblCopyNotEligibleForUpgrade.Size = new Size(434, 49);
            lblCopyNotEligibleForUpgrade.TabIndex = 9;
            lblCopyNotEligibleForUpgrade.Text = resources.GetString("lblCopyNotEligibleForUpgrade.Text");
            // 
            // btnViewUpgrade
            // 
            btnViewUpgrade.ControlType = ECustomControlType.Default;
            btnViewUpgrade.Icon = null;
            btnViewUpgrade.IsExpanded = false;
            btnViewUpgrade.IsFlatButton = false;
            btnViewUpgrade.IsPushButton = false;
            btnViewUpgrade.IsSelectePushButton = true;
            btnViewUpgrade.IsToggleButton = false;
            btnViewUpgrade.IsToggled = false;
            btnViewUpgrade.Location = new Point(299, 182);
            btnViewUpgrade.Name = "btnViewUpgrade";
            btnViewUpgrade.PushButtonFace = null;
            btnViewUpgrade.Size = new Size(147, 23);
            btnViewUpgrade.TabIndex = 10;
            btnViewUpgrade.Text = "View Upgrade Offer";
            btnViewUpgrade.UseVisualStyleBackColor = true;
            btnViewUpgrade.Click += HandleViewUpgradeButtonClicked;
            // 
            // chkShowNoMore
            // 
            chkShowNoMore.AutoSize = true;
            chkShowNoMore.BackColor = Color.Transparent;
            chkShowNoMore.CustomControlSize = ECustomControlSize.Default;
            chkShowNoMore.Font = new Font("Tahoma", 8.25F);
            chkShowNoMore.ImeMode = ImeMode.NoControl;
            chkShowNoMore.Location = new Point(15, 220);
            chkShowNoMore.Name = "chkShowNoMore";
            chkShowNoMore.Size = new Size(174, 17);
            chkShowNoMore.TabIndex = 11;
            chkShowNoMore.Text = "Do not show this window again";
            chkShowNoMore.UseVisualStyleBackColor = false;
            // 
            // btnClose
            // 
            btnClose.ControlType = ECustomControlType.Default;
            btnClose.DialogResult = DialogResult.Cancel;
            btnClose.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            btnClose.Icon = null;
            btnClose.IsExpanded = false;
            btnClose.IsFlatButton = false;
            btnClose.IsPushButton = false;
            btnClose.IsSelectePushButton = true;
            btnClose.IsToggleButton = false;
            btnClose.IsToggled = false;
            btnClose.Location = new Point(210, 182);
            btnClose.Name = "btnClose";
            btnClose.PushButtonFace = null;
            btnClose.Size = new Size(75, 23);
            btnClose.TabIndex = 12;
            btnClose.Text = "OK";
            btnClose.UseVisualStyleBackColor = true;
            // 
            // UpgradeOfferNotification
            // 
            AcceptButton = btnClose;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(458, 251);
            Controls.Add(btnClose);
            Controls.Add(chkShowNoMore);
            Controls.Add(btnViewUpgrade);
            Controls.Add(lblCopyNotEligibleForUpgrade);
            Controls.Add(lblCopyIsReserved);
            Name = "UpgradeOfferNotification";
            PreviousLocation = new Point(15, 15);
            Text = "Quarevel Pro 5 - Shutterline magazine custom build";
            WindowMoveOffsetX = 15;
            WindowMoveOffsetY = 15;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
