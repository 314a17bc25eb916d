/*
 * Builds the tone-mapping panel for the DetailsEnhancer method. It has four sliders at the top, a
 * LightingAdjustmentsControl under them and a DisclosureControl holding ten more sliders, each
 * bound by AddParamSlider to a named settings value. Two values are kept in CurrentSettings by
 * hand: "LightingAdjustment", the lighting button step, and "LightingSliderMode", mirrored by
 * LightSmoothing, which decides whether the lighting slider or the lighting buttons are enabled.
 * SetSliderValues reads both back after the base reload. Opening or closing the section resizes
 * the panel and raises ExpandedStateChanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Quarevel.Misc;

namespace ZaltaNix.ToneMapping
{
    /// <summary>
    /// The Details Enhancer's settings: strength, luminosity, detail contrast and lighting above,
    /// the finer sliders in a section that opens below. The lighting is one of the five
    /// light-smoothing steps of the buttons, or, with LightSmoothing set to 1, the lighting slider's
    /// value.
    /// </summary>
    public class DetailsEnhancerControl : ToneMappingControl
    {
        public event EventHandler ExpandedStateChanged;

        /// <summary>
        /// Only returned by DocumentType; nothing else in this class reads it.
        /// </summary>
        private readonly EHdrDocumentType documentType;
        private readonly KSlider sldLighting;
        private readonly LightingAdjustmentsControl lightingAdjustments;
        private readonly DisclosureControl dclAdvanced;
        /// <summary>
        /// Holds the "LightingSliderMode" value that LightSmoothing last wrote.
        /// </summary>
        private int lightSmoothing;

        public DetailsEnhancerControl(EHdrDocumentType documentType)
            : base(EToneMappingMethod.DetailsEnhancer)
        {
            this.documentType = documentType;
            Width = 250;
            AddParamSlider("Strength", "Strength", 0, 100, 1, false);
            AddParamSlider("Luminosity", "Luminosity", -10, 10, 0.1f, true);
            AddParamSlider("Detail contrast", "DetailContrast", -10, 10, 0.1f, true);
            sldLighting = AddParamSlider("Lighting", "LightingSmoothing", -10, 10, 0.1f, true);
            // Marks the one slider that LightSmoothing switches on and off.
            sldLighting.DisableForSmoothing = true;

            lightingAdjustments = new LightingAdjustmentsControl();
            // The buttons are placed at the panel's current height, full width, and the panel then
            // grows to one SliderSpacing below them.
            lightingAdjustments.Bounds = new Rectangle(0, Height, Width, lightingAdjustments.Height);
            lightingAdjustments.LightingChanged += LightingPresetChanged;
            Controls.Add(lightingAdjustments);
            Height = lightingAdjustments.Bottom + SliderSpacing;

            dclAdvanced = new DisclosureControl();
            dclAdvanced.ButtonText = "Advanced";
            dclAdvanced.IsExpandable = true;
            dclAdvanced.Location = new Point(0, Height);
            dclAdvanced.Width = Width;
            string[][] advanced =
            {
                new[] { "Smooth highlights", "SmoothHighlights" }, new[] { "White point", "WhitePoint" },
                new[] { "Black point", "BlackPoint" }, new[] { "Gamma", "Gamma" },
                new[] { "Micro-smoothing", "MicroSmoothing" }, new[] { "Microcontrast", "MicroContrast" },
                new[] { "Highlights saturation", "SaturationHighlights" }, new[] { "Shadows saturation", "SaturationShadows" },
                new[] { "Shadows smoothness", "ShadowsSmoothness" }, new[] { "Shadows clipping", "ShadowsClipping" },
            };
            // The section's sliders are added to dclAdvanced, not to the panel, so their tops
            // count from the section and start below its button.
            int top = dclAdvanced.ButtonSize.Height;
            foreach (string[] slider in advanced)
            {
                string name = slider[1];
                // These four names get 0 to 100 in whole steps. Gamma gets 0.1 to 2.5 in steps of
                // 0.01, WhitePoint and BlackPoint get 0 to 10 in steps of 0.05, and the rest get
                // -10 to 10 in steps of 0.1.
                bool percent = name == "SmoothHighlights" || name == "MicroSmoothing" || name == "ShadowsSmoothness" || name == "ShadowsClipping";
                if (name == "Gamma")
                    AddParamSlider(slider[0], name, 0.1f, 2.5f, 0.01f, true, dclAdvanced, top).Width = Width;
                else if (name == "WhitePoint" || name == "BlackPoint")
                    AddParamSlider(slider[0], name, 0, 10, 0.05f, true, dclAdvanced, top).Width = Width;
                else if (percent)
                    AddParamSlider(slider[0], name, 0, 100, 1, false, dclAdvanced, top).Width = Width;
                else
                    AddParamSlider(slider[0], name, -10, 10, 0.1f, true, dclAdvanced, top).Width = Width;
                // After the loop, top is the button height plus ten slider pitches. With a
                // 20-pixel button, SliderHeight 30 and SliderSpacing 5, that is 20 + 10 * 35 =
                // 370.
                top += SliderHeight + SliderSpacing;
            }
            // The open size is stored before Expanded is cleared. The handler is attached only
            // afterwards, so this first collapse never reaches AdvancedExpandedChanged.
            dclAdvanced.SizeOriginal = new Size(Width, top);
            dclAdvanced.Expanded = false;
            dclAdvanced.ExpandedChanged += AdvancedExpandedChanged;
            Controls.Add(dclAdvanced);
            // The panel ends at the disclosure control's bottom, at whatever size it has after
            // collapsing.
            Height = dclAdvanced.Bottom;
            // Loads the sliders, the lighting step and the mode from the default settings the base
            // constructor created.
            SetSliderValues();
        }

        /// <summary>
        /// The document type defaults to EHdrTypeFloat.
        /// </summary>
        public DetailsEnhancerControl()
            : this(EHdrDocumentType.EHdrTypeFloat)
        {
        }

        public EHdrDocumentType DocumentType
        {
            get { return documentType; }
        }

        public LightingAdjustmentsControl LightingAdjustmentsControl
        {
            get { return lightingAdjustments; }
        }

        /// <summary>
        /// 1: the lighting follows the lighting slider; 0: the light-smoothing buttons.
        /// </summary>
        public int LightSmoothing
        {
            get { return lightSmoothing; }
            // Any value other than 0 enables the lighting slider and disables the lighting
            // buttons; 0 does the opposite. The value is stored as a float, so 2 is saved as 2f
            // and enables the slider just as 1 does.
            set
            {
                lightSmoothing = value;
                CurrentSettings["LightingSliderMode"] = (float)value;
                // Only sliders with DisableForSmoothing set are switched, which here means
                // sldLighting.
                foreach (KSlider slider in AssociatedSliders)
                {
                    if (slider.DisableForSmoothing)
                        slider.Enabled = value != 0;
                }
                lightingAdjustments.Enabled = value == 0;
            }
        }

        public Color DisclosureControlsForeColor
        {
            get { return dclAdvanced.ButtonForeColor; }
            set { dclAdvanced.ButtonForeColor = value; }
        }

        /// <summary>
        /// Height of the panel with its section open.
        /// </summary>
        public int ExpandedHeight
        {
            // Counts from the disclosure control's top to its open bottom, even while it is
            // closed. A top of 200 and an open height of 370 give 570.
            get { return dclAdvanced.Top + dclAdvanced.GetSize(true).Height; }
        }

        public int GetHeightForNumberOfSlidersVisible(int sliderCount)
        {
            // Counts slider pitches only, with no disclosure button or lighting buttons. For
            // example, 3 sliders with a 35-pixel pitch give 105.
            return sliderCount * (SliderHeight + SliderSpacing);
        }

        public void SetDarkBackgroundScheme()
        {
            dclAdvanced.ColorScheme = ECustomControlColorScheme.Dark;
            lightingAdjustments.ColorScheme = ECustomControlColorScheme.Dark;
            foreach (KSlider slider in AssociatedSliders)
                slider.ForeColor = QuarevelConstants.ColorForeLight;
        }

        public override void SetSliderValues()
        {
            base.SetSliderValues();
            // A missing value gives step 0. Stored floats are rounded by Convert.ToInt32, so 2.6
            // becomes 3.
            object step = CurrentSettings["LightingAdjustment"];
            lightingAdjustments.Step = step == null ? 0 : Convert.ToInt32(step);
            object mode = CurrentSettings["LightingSliderMode"];
            // Assigning the property, not the field, also writes the mode back into the settings
            // and switches which controls are enabled.
            LightSmoothing = mode == null ? 0 : Convert.ToInt32(mode);
        }

        private void LightingPresetChanged(object sender, EventArgs e)
        {
            // The step is saved as a float under the key SetSliderValues reads. The change is
            // announced only while InstantSliderChange is set.
            CurrentSettings["LightingAdjustment"] = (float)lightingAdjustments.Step;
            if (InstantSliderChange)
                NotifySettingsChanged();
        }

        private void AdvancedExpandedChanged(object sender, EventArgs e)
        {
            // The panel is resized to the disclosure control's new bottom before listeners are
            // told, so they already see the new Height.
            Height = dclAdvanced.Bottom;
            if (ExpandedStateChanged != null)
                ExpandedStateChanged(this, e);
        }
    }
}
