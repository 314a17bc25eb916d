/*
 * Edits the Intensive fusion's strength, saturation and radius with three sliders kept in step
 * with a BlendingSettings object: SetSliderValues shows the settings, SetSettingsValue stores the
 * sliders, and each property setter writes its slider and then stores the value read back from it.
 */
using System;

using AldeFen.Processing.Settings;
using Quarevel.Misc;

namespace ZaltaNix.Blending
{
    /// <summary>
    /// The Intensive fusion's settings: strength, saturation and radius.
    /// </summary>
    public class IntensiveSlidersControl : ProcessingSettingsControl
    {
        private BlendingSettings currentSettings = new BlendingSettings(EBlendingType.Intensive);
        private readonly KSlider sldStrength;
        private readonly KSlider sldColorSaturation;
        private readonly KSlider sldRadius;

        public IntensiveSlidersControl()
        {
            currentSettings.SetDefault();
            Width = 250;
            // Strength starts its range at 0 and radius at 1, unlike the -10 to 10 of saturation.
            sldStrength = AddSlider("Strength", 0, 10, currentSettings.IntensiveStrength, 1, false);
            sldColorSaturation = AddSlider("Saturation", -10, 10, currentSettings.IntensiveColorSaturation, 1, false);
            sldRadius = AddSlider("Radius", 1, 100, currentSettings.IntensiveRadius, 1, false);
        }

        /// <summary>
        /// Setting it shows the given settings on the sliders, which then edit them.
        /// </summary>
        public BlendingSettings CurrentSettings
        {
            get { return currentSettings; }
            set
            {
                currentSettings = value;
                SetSliderValues();
            }
        }

        protected internal override SharedProcessingSettings SharedSettings
        {
            get { return currentSettings; }
        }

        public float Strength
        {
            get { return sldStrength.CurrentValue; }
            set
            {
                sldStrength.CurrentValue = value;
                currentSettings.IntensiveStrength = sldStrength.CurrentValue;
            }
        }

        public float ColorSaturation
        {
            get { return sldColorSaturation.CurrentValue; }
            set
            {
                sldColorSaturation.CurrentValue = value;
                currentSettings.IntensiveColorSaturation = sldColorSaturation.CurrentValue;
            }
        }

        /// <summary>
        /// Radius is kept whole: the getter passes the slider value to Math.Round, which rounds
        /// halves to even, so 12.6 gives 13 and 12.5 gives 12.
        /// </summary>
        public int Radius
        {
            get { return (int)Math.Round(sldRadius.CurrentValue); }
            set
            {
                sldRadius.CurrentValue = value;
                // Stores the rounded read-back, not the argument, so the settings agree with the
                // getter.
                currentSettings.IntensiveRadius = Radius;
            }
        }

        public override void SetSliderValues()
        {
            sldStrength.CurrentValue = currentSettings.IntensiveStrength;
            sldColorSaturation.CurrentValue = currentSettings.IntensiveColorSaturation;
            sldRadius.CurrentValue = currentSettings.IntensiveRadius;
        }

        /// <summary>
        /// Radius goes through the rounding getter, so the settings are always given a whole radius
        /// here.
        /// </summary>
        protected override void SetSettingsValue()
        {
            currentSettings.IntensiveStrength = sldStrength.CurrentValue;
            currentSettings.IntensiveColorSaturation = sldColorSaturation.CurrentValue;
            currentSettings.IntensiveRadius = Radius;
        }

        /// <summary>
        /// Restores defaults on the current object, then shows them on the sliders.
        /// </summary>
        public override void Reset()
        {
            currentSettings.SetDefault();
            SetSliderValues();
        }
    }
}
