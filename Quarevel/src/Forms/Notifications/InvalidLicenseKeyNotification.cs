using Quarevel.Misc;

namespace Quarevel.Forms.Notifications
{
    /// <summary>
    /// Tells the user that the licence key entered was refused; a key of another version or
    /// product also gets the note that it does not register this one.
    /// </summary>
    public static class InvalidLicenseKeyNotification
    {
        public static void Display(bool keyOfAnotherVersion, string key, EProductType productType)
        {
            string message = string.Format(LocalText.TextMsgRegInvalidKey, key);
            if (keyOfAnotherVersion)
                message += "\n\n" + LocalText.TextMsgRegKeyOfAnotherVersion;
            GeneralNotification.ShowMessage(message);
        }
    }
}
