using System;
using System.Drawing;
using System.Windows.Forms;
using Quarevel.Misc;
using ZaltaNix;

namespace Quarevel.Forms
{
    /// <summary>
    /// Tells an unregistered user that the copy is not registered (or that its trial is over) and
    /// that its results carry a watermark. It registers nothing itself: Continue goes on
    /// unregistered, Register opens the registration window for the product.
    /// </summary>
    public class TrialForm : QuarevelForm
    {
        private readonly EProductType productType;

        public TrialForm(bool trialExpired, EProductType productType)
        {
            this.productType = productType;
            Text = LocalText.TextTrialTitle;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(420, 150);

            Label lblMessage = new Label();
            lblMessage.Text = string.Format(trialExpired ? LocalText.TextTrialExpiredText : LocalText.TextTrialText, LocalText.ApplicationName);
            lblMessage.SetBounds(16, 16, 388, 80);

            KButton btnRegister = new KButton();
            btnRegister.Text = LocalText.TextTrialRegisterButton;
            btnRegister.SetBounds(196, 108, 100, 28);
            btnRegister.Click += RegisterClicked;

            KButton btnContinue = new KButton();
            btnContinue.Text = LocalText.TextContinueButtonText;
            btnContinue.SetBounds(304, 108, 100, 28);
            btnContinue.DialogResult = DialogResult.Cancel;

            Controls.AddRange(new Control[] { lblMessage, btnRegister, btnContinue });
            AcceptButton = CancelButton = btnContinue;
        }

        private void RegisterClicked(object sender, EventArgs e)
        {
            using (RegistrationForm registration = new RegistrationForm(productType))
                registration.ShowDialog(this);
            DialogResult = DialogResult.OK;
        }
    }
}
