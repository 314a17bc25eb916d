/*
 * Checks that the registration window refuses an empty key and a made-up key, and that the stored
 * key and the unregistered state stay the same afterwards. Opening the window from the menu
 * blocks, so a timer acts as the user. Each tick either closes a visible refusal message or, once
 * every earlier key has been refused, types the next key and clicks Register. After the last key
 * it clicks Cancel.
 */
using System.Linq;
using System.Windows.Forms;
using AldeFen;
using Quarevel;
using Quarevel.Forms;
using Quarevel.Misc;
using Xunit;

namespace QuarevelPro.Tests
{
    [Collection("MainWindow")]
    public class RegistrationTests
    {
        [Fact]
        public void RegistrationWindowRefusesAnEmptyKeyAndAMadeUpOneAndTheProgramStaysUnregistered()
        {
            // Read first so the end of the test can confirm it was not overwritten.
            string storedKey = RegistryAccess.RegistrationKey;
            MainForm main = Program.CreateMainForm(new string[0]);
            main.Show();
            string[] keys = { "", "ABCD-EFGH-IJKL-MNOP-QRST-UVWX" };
            int tried = 0, refusals = 0;
            // Turns false if the key box ever holds text when the form is ready for another key.
            bool keyBoxEmptied = true;
            using (var user = new Timer { Interval = 50 })
            {
                // The user types each key and clicks Register; a refusal comes as a message the
                // user closes; then the user cancels.
                user.Tick += (s, e) =>
                {
                    Form message = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && f.Visible);
                    RegistrationForm form = Application.OpenForms.OfType<RegistrationForm>().FirstOrDefault(f => f.Visible);
                    // The message is handled first, because while it is open the registration form
                    // is still visible and must not be touched.
                    if (message != null)
                    {
                        refusals++;
                        message.BeginInvoke((MethodInvoker)message.Close);
                    }
                    else if (form != null && tried == refusals)
                    {
                        Control key = UserActions.Find(form, "txtLicenseKey");
                        // Checked before the first key and after each refusal; the box is expected
                        // to be empty each time.
                        keyBoxEmptied &= key.Text.Length == 0;
                        if (tried == keys.Length)
                        {
                            user.Stop();
                            // Posted so that Cancel is clicked after the tick handler returns.
                            form.BeginInvoke((MethodInvoker)(() => ((IButtonControl)UserActions.Find(form, "btnCancel")).PerformClick()));
                            return;
                        }
                        key.Text = keys[tried++];
                        // Posted so that Register is clicked after this handler returns; any
                        // refusal message is then caught by a later tick.
                        form.BeginInvoke((MethodInvoker)(() => ((IButtonControl)UserActions.Find(form, "btnRegister")).PerformClick()));
                    }
                };
                user.Start();
                UserActions.ClickMenu(main, LocalText.TextMainMenuRegister);
            }
            // One refusal for each key tried.
            Assert.Equal(2, refusals);
            Assert.True(keyBoxEmptied);
            Assert.Equal(storedKey, RegistryAccess.RegistrationKey);
            Assert.True(RegistrationController.UnregisteredVersion(EProductType.Standalone));
            main.Close();
        }
    }
}
