/*
 * Edits saturation, temperature and brightness for one entry of ESettingsColorNames. The values
 * are kept in the SharedProcessingSettings of another panel, which SettingsGetter is asked for on
 * every access, not in this control. Choosing a colour in the combo box reloads the three sliders
 * from that panel's settings, and SetSettingsValue writes them back under the chosen colour. This
 * control's SettingsChanged and SettingsChanging events are passed on to that panel's
 * NotifySettingsChanged and NotifySettingsChanging. With no getter, or a getter that gives null,
 * reads, writes and notices do nothing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using AldeFen.Processing.Settings;
using Quarevel.Misc;

namespace ZaltaNix.ToneMapping
{
    /// <summary>
    /// Saturation, temperature and brightness, of all colours or of one chosen colour, in the
    /// settings of the panel its SettingsGetter gives; that panel is told of each change.
    /// </summary>
    public class ColorSettingsControl : ProcessingSettingsControl
    {
        /// <summary>
        /// The getter is called on each access, so the target panel can change without this control
        /// being told.
        /// </summary>
        public delegate ProcessingSettingsControl ProcessingSettingsGetter();

        public event EventHandler ShowBrushToolButtonClicked;

        private readonly KComboBox cbxColor;
        private readonly KSlider sldSaturation;
        private readonly KSlider sldTemperature;
        private readonly KSlider sldBrightness;
        private readonly KButton btnBrush;
        /// <summary>
        /// Null until SettingsGetter is set; until then CurrentSettings and
        /// CurrentlyAssociatedSettingsControl give null.
        /// </summary>
        private ProcessingSettingsGetter setGetter;

        public ColorSettingsControl()
        {
            Width = 250;
            cbxColor = new KComboBox();
            // Every enum value except Unknown becomes an item, in declaration order, so index 0 is
            // the first value that is not Unknown. The items are the enum values themselves, which
            // SelectedColor casts back.
            foreach (ESettingsColorNames color in Enum.GetValues(typeof(ESettingsColorNames)))
            {
                if (color != ESettingsColorNames.Unknown)
                    cbxColor.Items.Add(color);
            }
            // The first colour is selected before the SelectedIndexChanged handler is attached, so
            // no slider reload runs while there is no getter.
            cbxColor.SelectedIndex = 0;
            cbxColor.Bounds = new Rectangle(0, 0, 150, 22);
            cbxColor.SelectedIndexChanged += ColorIndexChanged;
            Controls.Add(cbxColor);

            btnBrush = new KButton();
            btnBrush.Text = "Brush";
            // The button sits flush with the right edge of the 250-pixel width, at x 170, and its
            // right anchor keeps it there when the control widens.
            btnBrush.Bounds = new Rectangle(Width - 80, 0, 80, 22);
            btnBrush.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnBrush.Click += BrushButtonClick;
            Controls.Add(btnBrush);

            // The first slider starts at y 26, just under the 22-pixel combo box row. Each later
            // one is a further SliderHeight plus SliderSpacing down. Saturation and temperature
            // run from -100 to 100 in whole steps; brightness runs from -10 to 10 in steps of 0.1,
            // shown as a float.
            sldSaturation = AddSlider("Saturation", -100, 100, 0, 1, false, 26);
            sldTemperature = AddSlider("Temperature", -100, 100, 0, 1, false, 26 + SliderHeight + SliderSpacing);
            sldBrightness = AddSlider("Brightness", -10, 10, 0, 0.1f, true, 26 + 2 * (SliderHeight + SliderSpacing));
            Controls.AddRange(new Control[] { sldSaturation, sldTemperature, sldBrightness });
            // The height ends one SliderSpacing below the brightness slider.
            Height = sldBrightness.Bottom + SliderSpacing;

            SettingsChanged += ColorSettingsChanged;
            SettingsChanging += ColorSettingsChanging;
        }

        public ProcessingSettingsGetter SettingsGetter
        {
            get { return setGetter; }
            set { setGetter = value; }
        }

        public ProcessingSettingsControl CurrentlyAssociatedSettingsControl
        {
            get { return setGetter != null ? setGetter() : null; }
        }

        public SharedProcessingSettings CurrentSettings
        {
            get
            {
                ProcessingSettingsControl associated = CurrentlyAssociatedSettingsControl;
                return associated != null ? associated.SharedSettings : null;
            }
        }

        public ESettingsColorNames SelectedColor
        {
            get { return (ESettingsColorNames)cbxColor.SelectedItem; }
        }

        /// <summary>
        /// This property shares btnBrush.Visible with IsBrushButtonVisible, so setting either one
        /// changes what both return.
        /// </summary>
        public bool IsBrushToolAvailable
        {
            get { return btnBrush.Visible; }
            set { btnBrush.Visible = value; }
        }

        public bool IsBrushButtonVisible
        {
            get { return btnBrush.Visible; }
            set { btnBrush.Visible = value; }
        }

        public bool IsBrushButtonEnabled
        {
            get { return btnBrush.Enabled; }
            set { btnBrush.Enabled = value; }
        }

        /// <summary>
        /// Shows the given colour's values; Unknown keeps the colour shown.
        /// </summary>
        public void SelectGivenColor(ESettingsColorNames color)
        {
            // Unknown is never an item of the combo box, so it is ignored here.
            if (color == ESettingsColorNames.Unknown)
                return;
            cbxColor.SelectedItem = color;
        }

        public override void SetSliderValues()
        {
            SharedProcessingSettings settings = CurrentSettings;
            // With no associated panel, the sliders keep whatever they show.
            if (settings == null)
                return;
            ESettingsColorNames color = SelectedColor;
            sldSaturation.CurrentValue = settings.GetGivenColorSaturation(color);
            sldTemperature.CurrentValue = settings.GetGivenColorTemperature(color);
            sldBrightness.CurrentValue = settings.GetGivenColorBrightness(color);
        }

        /// <summary>
        /// All three values are written under the colour selected at that moment, even when only
        /// one slider moved. To edit another colour, select it first.
        /// </summary>
        protected override void SetSettingsValue()
        {
            SharedProcessingSettings settings = CurrentSettings;
            if (settings == null)
                return;
            ESettingsColorNames color = SelectedColor;
            settings.SetGivenColorSaturation(color, sldSaturation.CurrentValue);
            settings.SetGivenColorTemperature(color, sldTemperature.CurrentValue);
            settings.SetGivenColorBrightness(color, sldBrightness.CurrentValue);
        }

        public override void Reset()
        {
            // The colour choice goes back to the first item before base.Reset runs.
            cbxColor.SelectedIndex = 0;
            base.Reset();
        }

        /// <summary>
        /// Choosing another colour only reloads the sliders from the stored values; it writes
        /// nothing.
        /// </summary>
        private void ColorIndexChanged(object sender, EventArgs e)
        {
            SetSliderValues();
        }

        private void ColorSettingsChanged(bool manual)
        {
            // The manual flag is not used; the associated panel is notified either way.
            ProcessingSettingsControl associated = CurrentlyAssociatedSettingsControl;
            if (associated != null)
                associated.NotifySettingsChanged();
        }

        private void ColorSettingsChanging(bool manual)
        {
            ProcessingSettingsControl associated = CurrentlyAssociatedSettingsControl;
            if (associated != null)
                associated.NotifySettingsChanging();
        }

        private void BrushButtonClick(object sender, EventArgs e)
        {
            // The click does nothing else: with no subscriber the event is skipped, otherwise it
            // is raised with this control as the sender.
            if (ShowBrushToolButtonClicked != null)
                ShowBrushToolButtonClicked(this, EventArgs.Empty);
        }
    }
}
