/*
 * Base panel that binds sliders to named values of a ToneMappingSettings for one method.
 * AddParamSlider records each slider with its value name, starting it at that name's default.
 * SetSliderValues copies every named value onto its slider, and SetSettingsValue copies every
 * slider back. The histogram and the panorama check box are added below the existing content when
 * first needed. Each of them grows Height by its own height plus SliderSpacing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using AldeFen.Processing.Settings;
using Quarevel.Misc;

namespace ZaltaNix.ToneMapping
{
    /// <summary>
    /// Base of the tone-mapping panels. Each slider edits one named value of the method's
    /// ToneMappingSettings.
    /// </summary>
    public class ToneMappingControl : ProcessingSettingsControl
    {
        private readonly EToneMappingMethod method;
        private ToneMappingSettings currentSettings;
        /// <summary>
        /// Never changed after construction. It only supplies each slider's starting value; Reset
        /// restores currentSettings through SetDefault instead.
        /// </summary>
        private readonly ToneMappingSettings defaultSettings;
        /// <summary>
        /// Keyed by slider, so several sliders may be bound to the same name, and each is loaded
        /// and saved in turn.
        /// </summary>
        private readonly Dictionary<KSlider, string> sliderParams = new Dictionary<KSlider, string>();
        private readonly KCheckBox chkPano;
        private HistogramControl histogram;

        public ToneMappingControl(EToneMappingMethod method)
        {
            this.method = method;
            currentSettings = new ToneMappingSettings(method);
            currentSettings.SetDefault();
            defaultSettings = new ToneMappingSettings(method);
            defaultSettings.SetDefault();

            chkPano = new KCheckBox();
            chkPano.Text = "360\u00b0 panorama";
            chkPano.BackColor = Color.Transparent;
            // Hidden and not yet in Controls; SetIsPanoEnability adds it on its first call. Its
            // width is taken from Width as it is at construction.
            chkPano.Visible = false;
            chkPano.Size = new Size(Width, 20);
            chkPano.CheckedChanged += PanoCheckedChanged;
        }

        public EToneMappingMethod Method
        {
            get { return method; }
        }

        /// <summary>
        /// Setting it shows the given settings on the sliders, which then edit them.
        /// </summary>
        public ToneMappingSettings CurrentSettings
        {
            get { return currentSettings; }
            set
            {
                currentSettings = value;
                // The sliders and the panorama box are refreshed straight from the assigned
                // settings.
                SetSliderValues();
            }
        }

        protected internal override SharedProcessingSettings SharedSettings
        {
            get { return currentSettings; }
        }

        public HistogramControl Histogram
        {
            get
            {
                // Created hidden and added on first access, so reading Histogram alone never
                // changes Height.
                if (histogram == null)
                {
                    histogram = new HistogramControl();
                    histogram.Visible = false;
                    Controls.Add(histogram);
                }
                return histogram;
            }
        }

        /// <summary>
        /// The histogram of the result sits under the sliders while shown.
        /// </summary>
        public bool ShowHistogram
        {
            get { return histogram != null && histogram.Visible; }
            set
            {
                // Returning when nothing changes keeps Height from being grown or shrunk twice.
                if (value == ShowHistogram)
                    return;
                if (value)
                {
                    // The histogram is placed at the current bottom, 80 pixels high. With
                    // SliderSpacing 5, a 300-pixel panel becomes 385.
                    Histogram.Bounds = new Rectangle(0, Height, Width, 80);
                    Height += Histogram.Height + SliderSpacing;
                }
                else
                {
                    // Uses the field, which exists here because ShowHistogram was true.
                    Height -= histogram.Height + SliderSpacing;
                }
                Histogram.Visible = value;
            }
        }

        /// <summary>
        /// The 360-degree panorama option is offered only for an image that can be one.
        /// </summary>
        public void SetIsPanoEnability(bool enable)
        {
            // A null Parent means the box has not been added yet. It is then placed at the current
            // bottom once, and later calls only change its visibility and enabling.
            if (chkPano.Parent == null)
            {
                chkPano.Location = new Point(0, Height);
                Controls.Add(chkPano);
                Height += chkPano.Height + SliderSpacing;
            }
            chkPano.Visible = true;
            chkPano.Enabled = enable;
            // A disabled option is also unchecked, so it cannot stay on.
            if (!enable && chkPano.Checked)
                chkPano.Checked = false;
        }

        private static float ValueOf(ToneMappingSettings settings, string name)
        {
            // A null value reads as 0; any other value is converted with Convert.ToSingle.
            object value = settings[name];
            return value == null ? 0f : Convert.ToSingle(value);
        }

        protected KSlider AddParamSlider(string caption, string name, float min, float max, float smallValue, bool showAsFloat)
        {
            KSlider slider = AddSlider(caption, min, max, ValueOf(defaultSettings, name), smallValue, showAsFloat);
            sliderParams[slider] = name;
            return slider;
        }

        protected KSlider AddParamSlider(string caption, string name, float min, float max, float smallValue, bool showAsFloat, Control parent, int top)
        {
            // The slider goes into the given parent's controls, positioned within that parent.
            KSlider slider = AddSlider(caption, min, max, ValueOf(defaultSettings, name), smallValue, showAsFloat, top);
            sliderParams[slider] = name;
            parent.Controls.Add(slider);
            return slider;
        }

        public override void SetSliderValues()
        {
            foreach (KeyValuePair<KSlider, string> pair in sliderParams)
                pair.Key.CurrentValue = ValueOf(currentSettings, pair.Value);
            // The handler is detached while the box is set. Loading settings therefore neither
            // writes IsPano360 back nor sends NotifySettingsChanged.
            chkPano.CheckedChanged -= PanoCheckedChanged;
            chkPano.Checked = currentSettings.IsPano360;
            chkPano.CheckedChanged += PanoCheckedChanged;
        }

        protected override void SetSettingsValue()
        {
            // Every bound value is written, not only the value of the slider that moved.
            foreach (KeyValuePair<KSlider, string> pair in sliderParams)
                currentSettings[pair.Value] = pair.Key.CurrentValue;
        }

        public override void Reset()
        {
            // Only currentSettings is reset; defaultSettings stays as constructed.
            currentSettings.SetDefault();
            SetSliderValues();
        }

        /// <summary>
        /// Shows the settings again, after they were changed from outside the panel.
        /// </summary>
        public void RefreshSelf()
        {
            SetSliderValues();
            Refresh();
        }

        private void PanoCheckedChanged(object sender, EventArgs e)
        {
            currentSettings.IsPano360 = chkPano.Checked;
            // The change is announced only while InstantSliderChange is set; otherwise the flag
            // just waits in the settings.
            if (InstantSliderChange)
                NotifySettingsChanged();
        }
    }
}
