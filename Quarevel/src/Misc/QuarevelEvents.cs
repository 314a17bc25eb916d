/*
 * Declares the delegate signatures that forms and controllers use to tell each other about
 * settings changes and saves, blending-method and crop changes, tone mapping, and batch progress
 * messages, counts and completion. A handler gets only these arguments, so any other state must be
 * read from elsewhere.
 */
using System.Drawing;

namespace Quarevel.Misc
{
    /// <summary>
    /// The delegate types of the events the forms and controllers raise to each other.
    /// </summary>
    public static class QuarevelEvents
    {
        public delegate void SettingsChangedHandler(bool manual);
        public delegate void BeforeSettingsChangedHandler(object sender, BeforeSettingsChangedEventArgs args);
        public delegate void SettingsSavedHandler(string fileName);
        public delegate void BlendingMethodChangedHandler(EBlendingType method);
        public delegate void CropRegionChangedHandler(Rectangle newCropRect);
        public delegate void ToneMappingHandler();
        public delegate void BatchProgressHandler(string progressMessage, ELoggingType messageType);
        public delegate void BatchProgressNumberHandler(int curVal, int maxVal);
        public delegate void BatchFinishedHandler(bool cancelled);
    }
}
