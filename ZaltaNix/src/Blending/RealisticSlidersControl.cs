/*
 * Edits the Realistic fusion's settings with five sliders and a 360° panorama checkbox, in the
 * same pattern as the Adjust editor except in how values are reached: four are read and written
 * through the settings' string indexer by key, with ValueOf turning the stored object into a
 * float, while saturation uses the GlobalSaturation property. SetSliderValues shows the settings,
 * SetSettingsValue stores the sliders, and the checkbox handler keeps Is360 current and notifies
 * when InstantSliderChange is set.
 */
using System;
using System.Drawing;

using AldeFen.Processing.Settings;
using Quarevel.Misc;

namespace ZaltaNix.Blending
{
    /// <summary>
    /// The Realistic fusion's settings: strength, highlights, shadows, sharpness and saturation,
    /// kept under the settings' names RealisticStrength, RealisticHighlights, RealisticShadows,
    /// RealisticSharpness and GlobalSaturation.
    /// </summary>
    public class RealisticSlidersControl : ProcessingSettingsControl
    {
        private BlendingSettings currentSettings = new BlendingSettings(EBlendingType.Realistic);
        private readonly KSlider sldStrength;
        private readonly KSlider sldHighlights;
        private readonly KSlider sldShadows;
        private readonly KSlider sldSharpness;
        private readonly KSlider sldColorSaturation;
        private readonly KCheckBox chkPano;

        public RealisticSlidersControl()
        {
            currentSettings.SetDefault();
            Width = 250;
            // Starting values come through ValueOf, so a key whose value is null starts its slider
            // at 0.
            sldStrength = AddSlider("Strength", 0, 10, ValueOf("RealisticStrength"), 1, false);
            sldHighlights = AddSlider("Highlights", -10, 10, ValueOf("RealisticHighlights"), 1, false);
            sldShadows = AddSlider("Shadows", -10, 10, ValueOf("RealisticShadows"), 1, false);
            sldSharpness = AddSlider("Sharpness", 0, 10, ValueOf("RealisticSharpness"), 1, false);
            sldColorSaturation = AddSlider("Saturation", -10, 10, currentSettings.GlobalSaturation, 1, false);

            chkPano = new KCheckBox();
            chkPano.Text = "360\u00b0 panorama";
            chkPano.BackColor = Color.Transparent;
            // Placed at the current Height, below the sliders, after which the control grows to
            // the checkbox's bottom plus SliderSpacing.
            chkPano.Bounds = new Rectangle(0, Height, Width, 20);
            chkPano.Checked = currentSettings.Is360;
            chkPano.CheckedChanged += PanoCheckedChanged;
            Controls.Add(chkPano);
            Height = chkPano.Bottom + SliderSpacing;
        }

        /// <summary>
        /// Reads one indexed value: null gives 0, anything else goes through Convert.ToSingle, so a
        /// stored double 3.0 becomes 3f and a value with no numeric conversion throws.
        /// </summary>
        private float ValueOf(string name)
        {
            object value = currentSettings[name];
            return value == null ? 0f : Convert.ToSingle(value);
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

        /// <summary>
        /// Each setter writes the slider, then stores its read-back value under the matching key,
        /// so settings and slider agree.
        /// </summary>
        public float Strength
        {
            get { return sldStrength.CurrentValue; }
            set
            {
                sldStrength.CurrentValue = value;
                currentSettings["RealisticStrength"] = sldStrength.CurrentValue;
            }
        }

        public float Highlights
        {
            get { return sldHighlights.CurrentValue; }
            set
            {
                sldHighlights.CurrentValue = value;
                currentSettings["RealisticHighlights"] = sldHighlights.CurrentValue;
            }
        }

        public float Shadows
        {
            get { return sldShadows.CurrentValue; }
            set
            {
                sldShadows.CurrentValue = value;
                currentSettings["RealisticShadows"] = sldShadows.CurrentValue;
            }
        }

        public float Sharpness
        {
            get { return sldSharpness.CurrentValue; }
            set
            {
                sldSharpness.CurrentValue = value;
                currentSettings["RealisticSharpness"] = sldSharpness.CurrentValue;
            }
        }

        public float ColorSaturation
        {
            get { return sldColorSaturation.CurrentValue; }
            set
            {
                sldColorSaturation.CurrentValue = value;
                currentSettings.GlobalSaturation = sldColorSaturation.CurrentValue;
            }
        }

        /// <summary>
        /// Setting goes through the checkbox, whose handler then copies the state into Is360.
        /// </summary>
        public bool Is360
        {
            get { return chkPano.Checked; }
            set { chkPano.Checked = value; }
        }

        /// <summary>
        /// The 360-degree panorama option is offered only for an image that can be one.
        /// </summary>
        public void SetIsPanoEnability(bool enable)
        {
            // Disabling unchecks the box, which through the handler also clears Is360.
            chkPano.Enabled = enable;
            if (!enable)
                chkPano.Checked = false;
        }

        public override void SetSliderValues()
        {
            sldStrength.CurrentValue = ValueOf("RealisticStrength");
            sldHighlights.CurrentValue = ValueOf("RealisticHighlights");
            sldShadows.CurrentValue = ValueOf("RealisticShadows");
            sldSharpness.CurrentValue = ValueOf("RealisticSharpness");
            sldColorSaturation.CurrentValue = currentSettings.GlobalSaturation;
            // Detaching the handler keeps this load from writing Is360 back or notifying
            // listeners.
            chkPano.CheckedChanged -= PanoCheckedChanged;
            chkPano.Checked = currentSettings.Is360;
            chkPano.CheckedChanged += PanoCheckedChanged;
        }

        /// <summary>
        /// Writes under the same keys ValueOf reads, so a round trip keeps each value; Is360 is
        /// left to the checkbox handler.
        /// </summary>
        protected override void SetSettingsValue()
        {
            currentSettings["RealisticStrength"] = sldStrength.CurrentValue;
            currentSettings["RealisticHighlights"] = sldHighlights.CurrentValue;
            currentSettings["RealisticShadows"] = sldShadows.CurrentValue;
            currentSettings["RealisticSharpness"] = sldSharpness.CurrentValue;
            currentSettings.GlobalSaturation = sldColorSaturation.CurrentValue;
        }

        public override void Reset()
        {
            // Defaults go onto the same object before the controls show them.
            currentSettings.SetDefault();
            SetSliderValues();
        }

        private void PanoCheckedChanged(object sender, EventArgs e)
        {
            currentSettings.Is360 = chkPano.Checked;
            // Notification is immediate only with InstantSliderChange; otherwise only the settings
            // change.
            if (InstantSliderChange)
                NotifySettingsChanged();
        }
    }
}
