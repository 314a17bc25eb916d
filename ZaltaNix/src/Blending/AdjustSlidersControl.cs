/*
 * Edits the Adjust fusion's blending settings through seven sliders and a 360° panorama checkbox.
 * Sliders and the BlendingSettings object are kept in step both ways: SetSliderValues pushes the
 * settings onto the controls, SetSettingsValue pulls the slider values back, and each public
 * property writes its slider first and then stores the slider's value into the settings. The
 * panorama flag takes its own path: the checkbox's CheckedChanged handler writes Is360 and, when
 * InstantSliderChange is set, notifies listeners, while SetSliderValues unhooks that handler so
 * loading settings stays silent.
 */
using System;
using System.Drawing;

using AldeFen.Processing.Settings;
using Quarevel.Misc;

namespace ZaltaNix.Blending
{
    /// <summary>
    /// The Adjust fusion's settings: blending point, accentuation, shadows, clipping, midtone and saturation.
    /// </summary>
    public class AdjustSlidersControl : ProcessingSettingsControl
    {
        /// <summary>
        /// Starts as an Adjust settings object; the CurrentSettings setter can replace it with an
        /// outside instance, which the controls then edit in place.
        /// </summary>
        private BlendingSettings currentSettings = new BlendingSettings(EBlendingType.Adjust);
        private readonly KSlider sldBlendingPoint;
        private readonly KSlider sldAccentuation;
        private readonly KSlider sldShadows;
        private readonly KSlider sldWhiteClip;
        private readonly KSlider sldBlackClip;
        private readonly KSlider sldMidtone;
        private readonly KSlider sldColorSaturation;
        private readonly KCheckBox chkPano;

        public AdjustSlidersControl()
        {
            // Defaults are loaded first because every slider and the checkbox take their starting
            // value from these settings.
            currentSettings.SetDefault();
            Width = 250;
            // All ranges are -10 to 10; only the white and black point pass a 0.1 step argument
            // and true as the last argument.
            sldBlendingPoint = AddSlider("Blending point", -10, 10, currentSettings.AdjustBlendingPoint, 1, false);
            sldAccentuation = AddSlider("Accentuation", -10, 10, currentSettings.AdjustAccentuation, 1, false);
            sldShadows = AddSlider("Shadows", -10, 10, currentSettings.AdjustShadows, 1, false);
            sldWhiteClip = AddSlider("White point", -10, 10, currentSettings.AdjustWhiteClip, 0.1f, true);
            sldBlackClip = AddSlider("Black point", -10, 10, currentSettings.AdjustBlackClip, 0.1f, true);
            sldMidtone = AddSlider("Midtone", -10, 10, currentSettings.AdjustMidtone, 1, false);
            sldColorSaturation = AddSlider("Saturation", -10, 10, currentSettings.AdjustColorSaturation, 1, false);

            chkPano = new KCheckBox();
            chkPano.Text = "360\u00b0 panorama";
            chkPano.BackColor = Color.Transparent;
            // Placed at the current Height, under the sliders added above, after which the control
            // grows to the checkbox's bottom plus SliderSpacing.
            chkPano.Bounds = new Rectangle(0, Height, Width, 20);
            chkPano.Checked = currentSettings.Is360;
            chkPano.CheckedChanged += PanoCheckedChanged;
            Controls.Add(chkPano);
            Height = chkPano.Bottom + SliderSpacing;
        }

        /// <summary>
        /// Setting keeps the given object, not a copy, and redraws every control from it; getting
        /// returns the object being edited.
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
        /// Each setter writes the slider, then stores the slider's value read back rather than the
        /// argument, so the settings hold exactly what the slider shows.
        /// </summary>
        public float BlendingPoint
        {
            get { return sldBlendingPoint.CurrentValue; }
            set
            {
                sldBlendingPoint.CurrentValue = value;
                currentSettings.AdjustBlendingPoint = sldBlendingPoint.CurrentValue;
            }
        }

        public float Accentuation
        {
            get { return sldAccentuation.CurrentValue; }
            set
            {
                sldAccentuation.CurrentValue = value;
                currentSettings.AdjustAccentuation = sldAccentuation.CurrentValue;
            }
        }

        public float Shadows
        {
            get { return sldShadows.CurrentValue; }
            set
            {
                sldShadows.CurrentValue = value;
                currentSettings.AdjustShadows = sldShadows.CurrentValue;
            }
        }

        public float WhiteClip
        {
            get { return sldWhiteClip.CurrentValue; }
            set
            {
                sldWhiteClip.CurrentValue = value;
                currentSettings.AdjustWhiteClip = sldWhiteClip.CurrentValue;
            }
        }

        public float BlackClip
        {
            get { return sldBlackClip.CurrentValue; }
            set
            {
                sldBlackClip.CurrentValue = value;
                currentSettings.AdjustBlackClip = sldBlackClip.CurrentValue;
            }
        }

        public float Midtone
        {
            get { return sldMidtone.CurrentValue; }
            set
            {
                sldMidtone.CurrentValue = value;
                currentSettings.AdjustMidtone = sldMidtone.CurrentValue;
            }
        }

        public float ColorSaturation
        {
            get { return sldColorSaturation.CurrentValue; }
            set
            {
                sldColorSaturation.CurrentValue = value;
                currentSettings.AdjustColorSaturation = sldColorSaturation.CurrentValue;
            }
        }

        /// <summary>
        /// Goes straight to the checkbox; a change of state runs PanoCheckedChanged, which copies
        /// it into the settings and may notify.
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
            // Disabling also unchecks the box, which through the handler clears Is360 in the
            // settings too.
            chkPano.Enabled = enable;
            if (!enable)
                chkPano.Checked = false;
        }

        public override void SetSliderValues()
        {
            sldBlendingPoint.CurrentValue = currentSettings.AdjustBlendingPoint;
            sldAccentuation.CurrentValue = currentSettings.AdjustAccentuation;
            sldShadows.CurrentValue = currentSettings.AdjustShadows;
            sldWhiteClip.CurrentValue = currentSettings.AdjustWhiteClip;
            sldBlackClip.CurrentValue = currentSettings.AdjustBlackClip;
            sldMidtone.CurrentValue = currentSettings.AdjustMidtone;
            sldColorSaturation.CurrentValue = currentSettings.AdjustColorSaturation;
            // The handler is detached around this assignment so showing stored settings neither
            // writes Is360 back nor raises a notification.
            chkPano.CheckedChanged -= PanoCheckedChanged;
            chkPano.Checked = currentSettings.Is360;
            chkPano.CheckedChanged += PanoCheckedChanged;
        }

        /// <summary>
        /// Is360 is left out here because the checkbox handler keeps it current.
        /// </summary>
        protected override void SetSettingsValue()
        {
            currentSettings.AdjustBlendingPoint = sldBlendingPoint.CurrentValue;
            currentSettings.AdjustAccentuation = sldAccentuation.CurrentValue;
            currentSettings.AdjustShadows = sldShadows.CurrentValue;
            currentSettings.AdjustWhiteClip = sldWhiteClip.CurrentValue;
            currentSettings.AdjustBlackClip = sldBlackClip.CurrentValue;
            currentSettings.AdjustMidtone = sldMidtone.CurrentValue;
            currentSettings.AdjustColorSaturation = sldColorSaturation.CurrentValue;
        }

        /// <summary>
        /// Restores defaults on the same object and shows them; the checkbox update inside
        /// SetSliderValues stays silent.
        /// </summary>
        public override void Reset()
        {
            currentSettings.SetDefault();
            SetSliderValues();
        }

        private void PanoCheckedChanged(object sender, EventArgs e)
        {
            currentSettings.Is360 = chkPano.Checked;
            // Listeners hear of a panorama change at once only when InstantSliderChange is set;
            // otherwise only the settings change.
            if (InstantSliderChange)
                NotifySettingsChanged();
        }
    }
}
