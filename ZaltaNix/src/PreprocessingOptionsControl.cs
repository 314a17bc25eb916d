/*
 * A panel of photo preprocessing options: white balance and temperature, color profile, noise
 * reduction and its strength, chromatic aberration, lens correction and exposure fusion. The photo
 * constructor fills the combo boxes, loads the saved values through RegistryAccess, and only then
 * attaches the change handlers. OnLoad shows the raw-only panel and builds the lens list from the
 * photo's matching lenses. SaveStickySettings writes the current control values back. The preview
 * button asks the caller-supplied GetTemperature delegate for a new temperature and syncs both the
 * box and the combo to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

using Quarevel.Misc;
using AldeFen;
using static AldeFen.InteropWrapper;
using ZaltaNix.Utils;

namespace ZaltaNix
{
    public partial class PreprocessingOptionsControl : UserControl
    {
        /// <summary>
        /// Parallel to WhiteBalanceValues: the combo's SelectedIndex picks the label here and the
        /// value there, so both arrays must keep the same order and length.
        /// </summary>
        public static readonly object[] TextsMenuWhiteBalance = new object[] { LocalText.TextCmbWbAsshot, LocalText.TextCmbWbAuto, LocalText.TextCmbWbDaylight, LocalText.TextCmbWbCloudy,
            LocalText.TextCmbWbShade, LocalText.TextCmbWbTungsten, LocalText.TextCmbWbFluo, LocalText.TextCmbWbCustom };
        /// <summary>
        /// The cast entries are preset temperatures: on selection they are written into the
        /// temperature box as they stand. AfficheWB hard-codes indices 2 to 7 against this same
        /// order.
        /// </summary>
        public static readonly EWhiteBalance[] WhiteBalanceValues = new EWhiteBalance[] { EWhiteBalance.As_Shot, EWhiteBalance.Auto, (EWhiteBalance)5500, (EWhiteBalance)6500, (EWhiteBalance)7500, (EWhiteBalance)2850, (EWhiteBalance)3800, EWhiteBalance.Custom };
        /// <summary>
        /// SaveStickySettings casts the selected index straight to EColorProfile, so this order
        /// must follow that enum's numeric values.
        /// </summary>
        public static readonly object[] TextsMenuColorProfile = new object[] { "sRGB", "Adobe RGB", "ProPhoto RGB" };

        /// <summary>
        /// Receives the photo and the starting temperature and returns the chosen temperature, or
        /// null to leave the current one unchanged.
        /// </summary>
        public delegate int? WhiteBalanceTemperatureGetter(PhotoImage inputPhoto, int initTemperature);
        private PhotoImage inputPhoto;
        /// <summary>
        /// Must be assigned before the preview button is clicked, because PreviewWhiteBalanceClick
        /// invokes it without a check.
        /// </summary>
        public WhiteBalanceTemperatureGetter GetTemperature;

        public PreprocessingOptionsControl()
        {
            this.InitializeComponent();

            // Sets the initial skin from the stored preference; SetScheme can later replace it
            // based on the parent form's color.
            this.btnPreview.ControlType = RegistryAccess.UseLightUISkin ? ECustomControlType.ButtonLight : ECustomControlType.ButtonDark;
        }

        public PreprocessingOptionsControl(PhotoImage inputPhoto)
            : this()
        {
            this.inputPhoto = inputPhoto;
            this.BackColor = Color.FromArgb(190, 190, 190);

            this.cbxWB.Items.AddRange(TextsMenuWhiteBalance);
            this.cbxRGB.Items.Clear();
            this.cbxRGB.Items.AddRange(TextsMenuColorProfile);

            // Runs before the handlers below are attached. Restoring the combo selection here
            // therefore does not fire WhiteBalanceSelectedIndexChanged, which would overwrite the
            // restored temperature.
            ReadStickySettings();
            ShowNRStrengthValue();

            this.sldStrength.SliderValueChanged += new KSlider.SliderValueHandler(NoiseSliderValueChanged);
            // Both events refresh the label, so the percentage tracks the slider while it is
            // dragged as well as when it is released.
            this.sldStrength.SliderValueChanging += new KSlider.SliderValueHandler(NoiseSliderValueChanged);
            this.chkReduceNoise.CheckedChanged += new EventHandler(ReduceNoiseCheckChanged);
            this.cbxWB.SelectedIndexChanged += new EventHandler(WhiteBalanceSelectedIndexChanged);
            this.btnPreview.Click += new EventHandler(PreviewWhiteBalanceClick);

        }
        public void SetScheme()
        {
            Form parentForm = this.FindForm();
            // Treats the form as light when its background brightness is above 0.5. With no parent
            // form, the dark button is used.
            bool parentIsLight = parentForm != null && parentForm.BackColor.GetBrightness() > 0.5f;
            this.btnPreview.ControlType = parentIsLight ? ECustomControlType.ButtonLight : ECustomControlType.ButtonDark;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            SetToolTips();

            if (inputPhoto.IsRaw)
            {
                this.pnlRawOptions.Visible = true;
                LensMatchResult matches = inputPhoto.GetMatchingLenses();
                // With no known lenses, the lens panel is concealed and the method returns, so the
                // lens combo is never filled.
                if (matches.Lenses.Length == 0)
                {
                    PMControlUtils.ConcealControl(this.pnlLens, false, true, false);
                    return;
                }
                int matchingCount = 0;
                int nonMatchingCount = 0;
                foreach (LensInfo lens in matches.Lenses)
                {
                    if (lens.IsMatching)
                        ++matchingCount;
                    else
                        ++nonMatchingCount;
                }
                // When every lens matches, the list is used as is. The combo is enabled only when
                // there is a choice, so a single match leaves it disabled.
                if (nonMatchingCount == 0)
                {
                    this.cbxLens.DataSource = matches.Lenses;
                    this.cbxLens.Enabled = matchingCount > 1;
                }
                else if (matchingCount == 0)
                {
                    // When none match, a leading placeholder with CorrectionIndex -1 asks the user
                    // to pick a compatible lens.
                    List<LensInfo> dataSource = new List<LensInfo>();
                    dataSource.Add(new LensInfo
                    {
                        CorrectionIndex = -1,
                        IsMatching = false,
                        LensName = LocalText.TextLensCorrectionSelectCompatible
                    });
                    dataSource.AddRange(matches.Lenses);
                    this.cbxLens.DataSource = dataSource;
                }
                else
                {
                    // With mixed results, the list holds the matching lenses first, then a "-"
                    // separator with index -1, then the rest. For example, 2 matching and 3 other
                    // lenses give 6 items, with the separator at position 2.
                    List<LensInfo> dataSource = new List<LensInfo>();
                    foreach (LensInfo lens in matches.Lenses)
                    {
                        if (lens.IsMatching)
                            dataSource.Add(lens);
                    }
                    dataSource.Add(new LensInfo
                    {
                        CorrectionIndex = -1,
                        IsMatching = false,
                        LensName = "-"
                    });
                    foreach (LensInfo lens in matches.Lenses)
                    {
                        if (!lens.IsMatching)
                            dataSource.Add(lens);
                    }
                    this.cbxLens.DataSource = dataSource;
                }
            }
            else
            {
                this.pnlRawOptions.Visible = false;
                // Exposure fusion applies only to raw input, so other formats hide the option.
                PMControlUtils.ConcealControl(this.chkAllowFusion, false, true, false);
            }
        }

        private void SetToolTips()
        {
            ToolTip toolTip = new System.Windows.Forms.ToolTip();
            // Splitting on '.' and joining with ".\n" puts each sentence on its own line. For
            // example, "A. B." splits into "A", " B" and "" and becomes "A.\n B.\n".
            toolTip.SetToolTip(this.chkCorrectCA, string.Join(".\n", LocalText.TextToolTipGenHdrReduceCA.Split(new char[] { '.' })));
            toolTip.SetToolTip(this.sldStrength, string.Join(".\n", LocalText.TextTooltipNoiseStrength.Split(new char[] { '.' }))); 
            toolTip.SetToolTip(this.chkReduceNoise, string.Join(".\n", LocalText.TextToolTipGenHdrReduceNoise.Split(new char[] { '.' })));
            toolTip.SetToolTip(this.chkAllowFusion, LocalText.TextTooltipEnableExposureFusion);
        }

        private EWhiteBalance CurrentBalance
        {
            get
            {
                // When nothing is selected (index -1), the first entry, As_Shot, is reported.
                if (this.cbxWB.SelectedIndex >= 0)
                    return WhiteBalanceValues[this.cbxWB.SelectedIndex];
                else
                    return WhiteBalanceValues[0];
            }
            set
            {
                // A value that is not in the table leaves the selection unchanged.
                for (int i = 0; i < WhiteBalanceValues.Length; ++i)
                {
                    EWhiteBalance val = WhiteBalanceValues[i];
                    if (val == value)
                    {
                        this.cbxWB.SelectedIndex = i;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Encodes As_Shot as 0 and Auto as -1. Every other entry reads the number in the text box,
        /// where preset choices have placed their own value, and non-numeric text yields 0.
        /// </summary>
        private int Temperature
        {
            get
            {
                int temperature = 0;
                EWhiteBalance current = CurrentBalance;

                if (current == EWhiteBalance.As_Shot)
                    temperature = 0;
                else if (current == EWhiteBalance.Auto)
                    temperature = -1;
                else
                {
                    try
                    {
                        temperature = int.Parse(this.txtTemperature.Text);
                    }
                    catch (FormatException)
                    {
                        temperature = 0;
                    }
                }
                return temperature;
            }
            set
            {
                // Zero and negative values, including the 0 and -1 codes above, leave the box
                // empty.
                if(value>0)
                    this.txtTemperature.Text = value.ToString();
                else
                this.txtTemperature.Text = "";
            }
        }

        public int LensCorrectionIndex
        {
            get
            {
                // Returns -1 unless the lens checkbox is visible, enabled and checked. Selecting
                // the placeholder or the separator also yields -1 through its CorrectionIndex.
                if (this.chkLensCorrection.Visible && this.chkLensCorrection.Enabled && this.chkLensCorrection.Checked)
                {
                    LensInfo selected = this.cbxLens.SelectedItem as LensInfo;
                    return selected.CorrectionIndex;
                }
                else
                    return -1;
            }
        }
        #region " Sticky Settings"

        /// <summary>
        /// Mirrors ReadStickySettings: each control is written to the same key it was read from.
        /// </summary>
        public void SaveStickySettings()
        {
            RegistryAccess.CombinationSettings.SetCorrectCA("General", this.chkCorrectCA.Checked);
            RegistryAccess.AllowRAWFusion = this.chkAllowFusion.Checked;
            RegistryAccess.CombinationSettings.SetNoiseReductionStrength("General", (int)sldStrength.CurrentValue);
            RegistryAccess.DefaultColorProfile = (EColorProfile)cbxRGB.SelectedIndex;
            RegistryAccess.DefaultWhiteBalance = (int)CurrentBalance;
            RegistryAccess.RawCorrectCA = this.chkCorrectCA.Checked;
            // The checkbox maps to NearlyAll or None, stored per image format of the photo.
            RegistryAccess.CombinationSettings.SetReduceNoise("General", inputPhoto.ImageFormat, (chkReduceNoise.Checked ? ENoiseReductionType.NearlyAll : ENoiseReductionType.None));
            RegistryAccess.RawReduceNoiseStrenth = (int)sldStrength.CurrentValue;
            RegistryAccess.CombinationSettings.SetDoLensCorrection("General", chkLensCorrection.Checked);

            // The custom temperature is saved only while Custom is selected, so choosing a preset
            // does not overwrite the stored custom value.
            if (CurrentBalance == EWhiteBalance.Custom)
                RegistryAccess.DefaultWhiteBalanceCustomTemperature = Temperature;
            RegistryAccess.PreprocessMoreOptionsExpanded = this.dclMoreOptions.Expanded;

        }

        private void ReadStickySettings()
        {
            CurrentBalance = RegistryAccess.DefaultWhiteBalanceEnum;
            this.cbxRGB.SelectedIndex = (int)RegistryAccess.DefaultColorProfile;
            this.chkCorrectCA.Checked = RegistryAccess.CombinationSettings.GetCorrectCA("General");
            this.chkAllowFusion.Checked = RegistryAccess.AllowRAWFusion;
            ENoiseReductionType noiseReduceSetting = RegistryAccess.CombinationSettings.GetReduceNoise("General", inputPhoto.ImageFormat);
            // The chained assignment derives one flag from the stored setting being above None.
            // That flag checks the box and enables the slider and both labels, because
            // ReduceNoiseCheckChanged is not yet attached to do it.
            this.sldStrength.Enabled = this.lblStrengthValue.Enabled = this.lblDenoisStrength.Enabled = chkReduceNoise.Checked = this.lblStrengthValue.Enabled = (((int)noiseReduceSetting) > ((int)ENoiseReductionType.None));
            this.sldStrength.CurrentValue = RegistryAccess.CombinationSettings.GetNoiseReductionStrength("General");
            this.chkLensCorrection.Checked = RegistryAccess.CombinationSettings.GetDoLensCorrection("General");
            // For Custom, the saved custom temperature is restored and stays editable. Otherwise
            // the box gets the stored default value, which is empty for 0 or -1, and editing is
            // disabled.
            if (CurrentBalance == EWhiteBalance.Custom)
                Temperature = RegistryAccess.DefaultWhiteBalanceCustomTemperature;
            else
            {
                Temperature = RegistryAccess.DefaultWhiteBalance;
                txtTemperature.Enabled = false;
            }
            dclMoreOptions.Expanded = RegistryAccess.PreprocessMoreOptionsExpanded;

        }

        #endregion

        #region " WB Sync "
        /// <summary>
        /// When the user picks a preset, its number goes into the box and editing is disabled.
        /// Picking Custom restores the saved custom temperature and enables editing.
        /// </summary>
        void WhiteBalanceSelectedIndexChanged(object sender, EventArgs e)
        {
            EWhiteBalance newBalance = CurrentBalance;
            if (newBalance != EWhiteBalance.Custom)
            {
            Temperature = (int)newBalance;
            txtTemperature.Enabled = false;
            }
            else
            {
                this.txtTemperature.Text = RegistryAccess.DefaultWhiteBalanceCustomTemperature.ToString();
                this.txtTemperature.Enabled = true;                
            }
        }

        /// <summary>
        /// Maps a temperature back to a combo index. For example, 5500 gives 2, 4200 gives 7
        /// (Custom) and unlocks the box, 0 gives As_Shot and -1 gives Auto. Any other negative
        /// value falls back to index 0.
        /// </summary>
        private void AfficheWB(int valTemperature)
        {
            int indice = 0;
            if (valTemperature > 0)
            {
                switch (valTemperature)
                {
                    case 5500: indice = 2; break;
                    case 6500: indice = 3; break;
                    case 7500: indice = 4; break;
                    case 2850: indice = 5; break;
                    case 3800: indice = 6; break;
                    default:
                        indice = 7;
                        txtTemperature.Enabled = true;
                        break;
                }
                txtTemperature.Text = valTemperature.ToString();
            }
            else
            {
                if (valTemperature == 0)
                    indice = 0;
                if (valTemperature == -1)
                    indice = 1;
            }
            cbxWB.SelectedIndex = indice;
        }

        private void PreviewWhiteBalanceClick(object sender, EventArgs e)
        {
            // A separate PhotoImage is opened from the same file and handed to the getter, so
            // inputPhoto itself is not passed to the caller.
            PhotoImage tempPhoto = new PhotoImage(inputPhoto.FileName, false);
            int? outputTemperature = GetTemperature(tempPhoto, Temperature);
            if (outputTemperature != null)
            {
                int temperature = outputTemperature.Value;
                Temperature = temperature;
                // The handler is detached while AfficheWB changes the selection. Otherwise,
                // choosing Custom would replace the returned temperature with the saved registry
                // value.
                this.cbxWB.SelectedIndexChanged -= WhiteBalanceSelectedIndexChanged;
                //Affichage WB diapo apres Preview clicked
                AfficheWB(temperature);
                this.cbxWB.SelectedIndexChanged += WhiteBalanceSelectedIndexChanged;
            }
        }
        
        void ReduceNoiseCheckChanged(object sender, EventArgs e)
        {
            // The slider and both labels are enabled only while noise reduction is checked.
            this.sldStrength.Enabled = this.lblDenoisStrength.Enabled = this.lblStrengthValue.Enabled = chkReduceNoise.Checked;
        }

        void NoiseSliderValueChanged(object obj, SliderArgs args)
        {
            ShowNRStrengthValue();
        }

        void ShowNRStrengthValue()
        {
            // The value is truncated, not rounded: 87.6 shows as "87%".
            lblStrengthValue.Text = ((int)sldStrength.CurrentValue).ToString() + "%";
        }

        #endregion

    }
}
