using AldeFen.Processing.Settings;
using Quarevel.Misc;

namespace ZaltaNix.Blending
{
    /// <summary>
    /// A fusion method without sliders of its own (its colours and blending are set in the boxes
    /// beside it): it holds the method's settings.
    /// </summary>
    public class BlendingControl : ProcessingSettingsControl
    {
        private readonly BlendingSettings currentSettings;

        public BlendingControl(EBlendingType blendingType)
        {
            currentSettings = new BlendingSettings(blendingType);
            currentSettings.SetDefault();
            Width = 250;
            Height = 0;
        }

        public BlendingSettings CurrentSettings
        {
            get { return currentSettings; }
        }

        protected internal override SharedProcessingSettings SharedSettings
        {
            get { return currentSettings; }
        }

        public override void Reset()
        {
            currentSettings.SetDefault();
        }
    }
}
