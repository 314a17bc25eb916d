/*
 * Edits the RAW conversion settings for one photo: white balance and temperature, color profile,
 * chromatic aberration correction, noise reduction, exposure fusion and lens correction. The
 * constructor fills the combo boxes and restores stored values from RegistryAccess into the
 * controls, then attaches the event handlers, so restoring the values fires none of them. OnLoad
 * fills the lens list from the photo's matching lenses, and the preview button opens a white
 * balance picker whose result is fed back through AfficheWB. Clicking OK writes the control values
 * back to RegistryAccess, and the caller can then read LensCorrectionIndex.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using ZaltaNix;
using AldeFen;
using static AldeFen.InteropWrapper;
using AldeFen.Processing.Settings;
using Quarevel.Misc;

#endregion

namespace Quarevel.Forms.HdrGeneration {
    /// <summary>
    /// This dialog allows rapid changing of RAW processing parameters
    /// </summary>
    public class RawProcessingOptions : QuarevelForm {
        #region Private vars
        /// <summary>
        /// Set only by the photo constructor. OnLoad and the preview button both read it, so the
        /// parameterless constructor alone leaves the form unable to load.
        /// </summary>
        private PhotoImage inputPhoto;
        /// <summary>
        /// InitializeComponent never assigns this, so Dispose finds it null unless something else
        /// sets it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private Label lblStrengthValue;
        /// <summary>
        /// The designer limits it to 50 through 150, with steps of 5 and 10.
        /// </summary>
        private KSlider sldStrength;
        private KCheckBox chkReduceNoise;
        private KCheckBox chkCorrectCA;
        private KComboBox cbxRGB;
        private KButton btnPreview;
        private TouchAwareTextBox txtTemperature;
        private KComboBox cbxWB;
        private KButton btnOK;
        private KButton btnCancel;
        private Label lblWB;
        private Label lblColorSpace;
        private Label lblLoadingWB;
        private KCheckBox chkAllowFusion;
        private KCheckBox chkLensCorrection;
        /// <summary>
        /// Holds either the matched LensInfo objects or a single message string when no lens
        /// matched.
        /// </summary>
        private KComboBox cbxLens;
        private Label label1;
        #endregion

        #region Window
        /// <summary>
        /// Runs the designer setup, fills the lists, restores the stored settings and only then
        /// wires the handlers. Moving the handler lines above the restore would make them fire on
        /// the restored values.
        /// </summary>
        public RawProcessingOptions() {
            InitializeComponent();
            // Entry order must match GenerateHdrForm.WhiteBalanceValues, because CurrentBalance
            // maps SelectedIndex straight into that array.
            cbxWB.Items.AddRange(WhiteBalanceHelper.WhiteBalanceTexts);


            // The three designer items are replaced, so the selected index maps directly onto
            // EColorProfile when it is saved and read.
            cbxRGB.Items.Clear();
            cbxRGB.Items.AddRange(GenerateHdrForm.TextsMenuColorProfile);


            // The handlers are not attached yet, so the checkbox, slider and balance values set
            // here trigger none of this form's handlers.
            ReadStickySettings();

            // The slider's change handlers are not attached yet, so the label has to be filled
            // from the restored value by hand.
            ShowNRStrengthValue();
            ReadStickySettings();

            // Both live dragging and the final value refresh the label.
            sldStrength.SliderValueChanged += NoiseSliderValueChanged;
            // Both events go to one handler, which only redraws the label.
            sldStrength.SliderValueChanging += NoiseSliderValueChanged;

            // Refresh value of strength when noise checkbox changed
            this.chkReduceNoise.CheckedChanged += new System.EventHandler(this.ReduceNoiseCheckChanged);
            // This is attached only after ReadStickySettings, so restoring the stored balance does
            // not replace the restored custom temperature.
            this.cbxWB.SelectedIndexChanged += new System.EventHandler(this.WhiteBalanceSelectedIndexChanged);
            this.btnPreview.Click += new System.EventHandler(this.PreviewWhiteBalanceClick);
            this.btnOK.Click += new System.EventHandler(this.ButtonOKClick);

            CenterInParent();
        }
        /// <summary>
        /// Chains to the parameterless constructor first, so the settings are already restored
        /// before the photo is stored.
        /// </summary>
        public RawProcessingOptions(PhotoImage inputPhoto)
            : this() {
            this.inputPhoto = inputPhoto;
            // The title text is used as a format string. It needs a {0} slot for the file name,
            // and a stray brace in it throws FormatException.
            this.Text = string.Format(this.Text, inputPhoto.ShortFileName);
        }

        private void SetToolTips() {
            System.Windows.Forms.ToolTip tooltip = new System.Windows.Forms.ToolTip();

            // Each sentence ends on its own line. For example, "A. B." becomes "A.\n B.\n".
            tooltip.SetToolTip(this.chkCorrectCA, String.Join(".\n", LocalText.TextToolTipGenHdrReduceCA.Split(".".ToCharArray())));
            tooltip.SetToolTip(this.sldStrength, String.Join(".\n", LocalText.TextTooltipNoiseStrength.Split(".".ToCharArray())));
            tooltip.SetToolTip(this.chkReduceNoise, String.Join(".\n", LocalText.TextToolTipGenHdrReduceNoise.Split(".".ToCharArray())));
            tooltip.SetToolTip(this.chkAllowFusion, LocalText.TextTooltipEnableExposureFusion);
        }


        /// <summary>
        /// inputPhoto must be set through the photo constructor before the form loads.
        /// </summary>
        protected override void OnLoad(EventArgs e) {
            SetToolTips();

            // The lens list depends on the photo, so it is built at load time and not in the
            // constructor.
            LensMatchResult lensResult = inputPhoto.GetMatchingLenses();
            if (lensResult.Lenses.Length == 0) {
                string message;
                // A negative status with a message shows that message. Any other empty result
                // shows the generic no-lens text.
                if (lensResult.StatusCode < 0 && lensResult.StatusMessage != "") {
                    // For example, a status message "X" is shown as "(X)".
                    message = "(" + lensResult.StatusMessage + ")";
                }
                else {
                    message = "(" + LocalText.TextMsgLensCorrectionNoLenses + ")";
                }

                // Unchecking here means a later OK stores lens correction as off, because
                // SaveStickySettings saves this checkbox state.
                chkLensCorrection.Checked = false;
                this.cbxLens.Enabled = this.chkLensCorrection.Enabled = false;
                this.cbxLens.DataSource = new List<string>(new string[] { 
                    message
                });
            }
            else {
                // The items are LensInfo objects, which LensCorrectionIndex casts back when the
                // box is checked.
                this.cbxLens.DataSource = lensResult.Lenses;
            }

            // The base call comes last, so Load subscribers see the lens list already filled.
            base.OnLoad(e);
        }


        #endregion Window

        #region Properties
        /// <summary>
        /// Maps by position between the combo selection and GenerateHdrForm.WhiteBalanceValues.
        /// </summary>
        private EWhiteBalance CurrentBalance {
            get {
                // With nothing selected, the first balance value is assumed.
                if (cbxWB.SelectedIndex >= 0)
                    return GenerateHdrForm.WhiteBalanceValues[cbxWB.SelectedIndex];
                else
                    return GenerateHdrForm.WhiteBalanceValues[0];
            }
            set {
                // A value that is not in the list leaves the selection unchanged.
                for (int i = 0; i < GenerateHdrForm.WhiteBalanceValues.Length; i++) {
                    if (GenerateHdrForm.WhiteBalanceValues[i] == value) {
                        // Once the constructor has attached the handler, this assignment raises
                        // WhiteBalanceSelectedIndexChanged.
                        cbxWB.SelectedIndex = i;
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// The getter depends on the current balance as well as the text. For example, Custom with
        /// "4200" returns 4200, while Auto returns -1 whatever the box holds.
        /// </summary>
        private int Temperature {
            // From camera returns 0 and auto returns -1. Text that cannot be parsed also returns
            // 0.
            get {
                int temperature = 0;
                EWhiteBalance balance = CurrentBalance;

                if (balance == EWhiteBalance.Cameras)
                    temperature = 0;

                else if (balance == EWhiteBalance.Auto)
                    temperature = -1;

                else {
                    try {
                        // Parses the text as the user typed it. An empty box falls into the catch
                        // and gives 0.
                        temperature = int.Parse(txtTemperature.Text);
                    } catch (FormatException) {
                        temperature = 0;
                    }
                }

                return temperature;
            }
            set {
                // Sentinel values 0 and -1 are never shown. They clear the box instead.
                if (value > 0) {
                    txtTemperature.Text = value.ToString();
                }
                else {
                    txtTemperature.Text = "";
                }
            }
        }

        /// <summary>
        /// Read by the caller after the dialog closes. It gives -1 when lens correction is off or
        /// unavailable.
        /// </summary>
        public int LensCorrectionIndex {
            get {
                // When no lens matched, the list holds only a message string and the checkbox is
                // disabled. This check keeps that string from reaching the LensInfo cast.
                if (!chkLensCorrection.Enabled || !chkLensCorrection.Checked) {
                    return -1;
                }
                else {
                    return (cbxLens.SelectedItem as LensInfo).CorrectionIndex;
                }
            }
        }

        #endregion

        #region Private methodes :
        /// <summary>
        /// Writes the values both to the "General" combination settings and to the global RAW
        /// defaults. Chromatic aberration and strength go into both stores.
        /// </summary>
        private void SaveStickySettings() {
            RegistryAccess.CombinationSettings.SetCorrectCA("General", chkCorrectCA.Checked);
            RegistryAccess.AllowRAWFusion = chkAllowFusion.Checked;
            RegistryAccess.CombinationSettings.SetNoiseReductionStrength("General", (int)sldStrength.CurrentValue);

            // Relies on the profile list order set in the constructor, so index 0 is stored as the
            // first EColorProfile value.
            RegistryAccess.DefaultColorProfile = (EColorProfile)cbxRGB.SelectedIndex;
            RegistryAccess.DefaultWhiteBalance = (int)CurrentBalance;
            RegistryAccess.RawCorrectCA = chkCorrectCA.Checked;
            // Only Chroma or None is ever written from this dialog.
            RegistryAccess.RawReduceNoise = (chkReduceNoise.Checked ? ENoiseReductionType.Chroma : ENoiseReductionType.None);
            // The float slider value is truncated, so 99.7 is stored as 99.
            RegistryAccess.RawReduceNoiseStrenth = (int)sldStrength.CurrentValue;
            RegistryAccess.CombinationSettings.SetDoLensCorrection("General", chkLensCorrection.Checked);

            // Only a custom choice updates the stored custom temperature, so picking a preset
            // keeps the earlier custom value.
            if (CurrentBalance == EWhiteBalance.Custom)
                RegistryAccess.DefaultWhiteBalanceCustomTemperature = this.Temperature;
        }
        /// <summary>
        /// The balance is restored first because the temperature branch below tests it.
        /// </summary>
        private void ReadStickySettings() {

            // If the stored balance is not in the list, the setter leaves the selection unchanged.
            CurrentBalance = RegistryAccess.DefaultWhiteBalanceEnum;
            cbxRGB.SelectedIndex = (int)RegistryAccess.DefaultColorProfile;
            chkCorrectCA.Checked = RegistryAccess.CombinationSettings.GetCorrectCA("General");
            chkAllowFusion.Checked = RegistryAccess.AllowRAWFusion;
            ENoiseReductionType nrType = RegistryAccess.CombinationSettings.GetReduceNoise("General");
            // Any stored type of zero or above counts as noise reduction on.
            chkReduceNoise.Checked = lblStrengthValue.Enabled = (int)nrType > -1;
            sldStrength.Enabled = chkReduceNoise.Checked;
            // The value is set after enabling. The label text is refreshed separately by
            // ShowNRStrengthValue.
            sldStrength.CurrentValue = RegistryAccess.CombinationSettings.GetNoiseReductionStrength("General");
            chkLensCorrection.Checked = RegistryAccess.CombinationSettings.GetDoLensCorrection("General");

            if (CurrentBalance == EWhiteBalance.Custom) {
                this.Temperature = RegistryAccess.DefaultWhiteBalanceCustomTemperature;
            }
            else {
                // For non-custom balances the stored preset number is shown as a temperature. Zero
                // and -1 leave the box empty.
                this.Temperature = RegistryAccess.DefaultWhiteBalance;

                // disable the temperature text box
                txtTemperature.Enabled = false;
            }
        }

        /// <summary>
        /// Switching to Custom shows the stored custom temperature, not the text already in the
        /// box. For example, with a stored 4200 the box shows "4200" and becomes editable.
        /// </summary>
        private void WhiteBalanceSelectedIndexChanged(object sender, EventArgs e) {
            EWhiteBalance WB = CurrentBalance;

            if (WB == EWhiteBalance.Custom) {
                txtTemperature.Text = RegistryAccess.DefaultWhiteBalanceCustomTemperature.ToString();
                txtTemperature.Enabled = true;
            }
            else {
                // The preset's enum value is used as its temperature, which matches the values
                // AfficheWB recognises, such as 5500.
                this.Temperature = (int)WB;

                // disable the temperature text box
                txtTemperature.Enabled = false;
            }

        }

        /// <summary>
        /// The hard-coded indices assume the combo order is 0 from camera, 1 auto, presets 2 to 6
        /// and 7 for a custom value. A temperature of -2 or lower falls through and selects entry
        /// 0.
        /// </summary>
        private void AfficheWB(int valTemperature) {
            // Zero selects "from camera" and is also the fallback for any value below -1.
            int index = 0;
            if (valTemperature > 0) {
                switch (valTemperature) {
                    case 5500:
                        index = 2;
                        break;
                    case 6500:
                        index = 3;
                        break;
                    case 7500:
                        index = 4;
                        break;
                    case 2850:
                        index = 5;
                        break;
                    case 3800:
                        index = 6;
                        break;
                    default:
                        index = 7;
                        // Only a temperature with no preset makes the box editable here. The
                        // preset cases leave its enabled state as it was.
                        txtTemperature.Enabled = true;
                        break;
                }
                // Every positive temperature is shown, so the preset cases display the same value
                // the picker returned.
                txtTemperature.Text = valTemperature.ToString();
            }
            else {
                if (valTemperature == 0)
                    index = 0;// From camera
                if (valTemperature == -1)
                    index = 1;// Auto
            }

            // Callers detach the index-change handler before calling this, so this assignment does
            // not reload the stored custom temperature.
            cbxWB.SelectedIndex = index;
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// The picker gets a new PhotoImage built from the same file and starts from the current
        /// temperature, which is 0 or -1 for the camera or auto balance.
        /// </summary>
        private void PreviewWhiteBalanceClick(object sender, EventArgs e) {
            WhiteBalanceForm wbMatch = new WhiteBalanceForm(new PhotoImage(inputPhoto.FileName,false), this.Temperature);
            if (wbMatch.ShowDialog() == DialogResult.OK) {
                int temperatureWB = wbMatch.GetTemperatureSelected();
                // For example, 6500 fills the box and then selects entry 3, while 4200 selects the
                // custom entry 7 and enables the box. Zero or -1 clear the box and select entry 0
                // or 1.
                this.Temperature = temperatureWB;
                // The handler is detached while AfficheWB selects the matching entry. Otherwise
                // choosing the custom entry would overwrite the picked temperature with the stored
                // custom one, and a preset would reset the text box.
                this.cbxWB.SelectedIndexChanged -= new System.EventHandler(this.WhiteBalanceSelectedIndexChanged);
                AfficheWB(temperatureWB);
                this.cbxWB.SelectedIndexChanged += new System.EventHandler(this.WhiteBalanceSelectedIndexChanged);
            }
        }

        private void ReduceNoiseCheckChanged(object sender, EventArgs e) {
            // The slider and its value label are enabled together, following the checkbox.
            sldStrength.Enabled = lblStrengthValue.Enabled = chkReduceNoise.Checked;
        }
        private void NoiseSliderValueChanged(object obj, SliderArgs args) {
            ShowNRStrengthValue();
        }
        private void ShowNRStrengthValue() {
            // The slider runs from 50 to 150 and is shown truncated as a percent, so 99.7 displays
            // as "99%".
            lblStrengthValue.Text = ((int)sldStrength.CurrentValue).ToString() + "%";
        }
        /// <summary>
        /// btnOK has DialogResult OK, so the form closes after this handler has saved the settings.
        /// </summary>
        private void ButtonOKClick(object sender, EventArgs e) {
            // Settings are saved only on OK. Cancel stores nothing.
            SaveStickySettings();
        }


        #endregion Event handlers


        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            // Owned components are released only on an explicit Dispose, not from the finalizer
            // path.
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            // Called last, so the base form runs its own cleanup after the components are
            // released.
            base.Dispose(disposing);
        }

        #region InitializeComponent method

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RawProcessingOptions));
            this.lblStrengthValue = new System.Windows.Forms.Label();
            this.sldStrength = new ZaltaNix.KSlider();
            this.chkReduceNoise = new ZaltaNix.KCheckBox();
            this.chkCorrectCA = new ZaltaNix.KCheckBox();
            this.cbxRGB = new ZaltaNix.KComboBox();
            this.btnPreview = new ZaltaNix.KButton();
            this.txtTemperature = new ZaltaNix.TouchAwareTextBox();
            this.cbxWB = new ZaltaNix.KComboBox();
            this.btnOK = new ZaltaNix.KButton();
            this.btnCancel = new ZaltaNix.KButton();
            this.lblWB = new System.Windows.Forms.Label();
            this.lblColorSpace = new System.Windows.Forms.Label();
            this.lblLoadingWB = new System.Windows.Forms.Label();
            this.chkAllowFusion = new ZaltaNix.KCheckBox();
            this.chkLensCorrection = new ZaltaNix.KCheckBox();
            this.cbxLens = new ZaltaNix.KComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblStrengthValue
            // 
            resources.ApplyResources(this.lblStrengthValue, "lblStrengthValue");
            this.lblStrengthValue.Name = "lblStrengthValue";
            // 
            // sldStrength
            // 
            this.sldStrength.BackColor = System.Drawing.Color.Transparent;
            this.sldStrength.BigValue = 10F;
            this.sldStrength.CurrentValue = 0.4F;
            this.sldStrength.DefaultValue = 0F;
            this.sldStrength.DisableForSmoothing = true;
            this.sldStrength.DoubleClickResetsValue = true;
            resources.ApplyResources(this.sldStrength, "sldStrength");
            this.sldStrength.MaxValue = 150F;
            this.sldStrength.MinValue = 50F;
            this.sldStrength.Name = "sldStrength";
            this.sldStrength.RealTime = false;
            this.sldStrength.ShowScale = false;
            this.sldStrength.ShowText = false;
            this.sldStrength.ShowValueAsFloat = false;
            this.sldStrength.SliderSize = ZaltaNix.KSlider.ESliderSize.Medium;
            this.sldStrength.SmallValue = 5F;
            this.sldStrength.TextHeight = 15;
            // 
            // chkReduceNoise
            // 
            this.chkReduceNoise.BackColor = System.Drawing.Color.Transparent;
            this.chkReduceNoise.CustomControlSize = Quarevel.Misc.ECustomControlSize.Normal;
            resources.ApplyResources(this.chkReduceNoise, "chkReduceNoise");
            this.chkReduceNoise.Name = "chkReduceNoise";
            this.chkReduceNoise.UseVisualStyleBackColor = false;
            // 
            // chkCorrectCA
            // 
            this.chkCorrectCA.BackColor = System.Drawing.Color.Transparent;
            this.chkCorrectCA.CustomControlSize = Quarevel.Misc.ECustomControlSize.Normal;
            resources.ApplyResources(this.chkCorrectCA, "chkCorrectCA");
            this.chkCorrectCA.Name = "chkCorrectCA";
            this.chkCorrectCA.UseVisualStyleBackColor = false;
            // 
            // cbxRGB
            // 
            this.cbxRGB.BackColor = System.Drawing.Color.Transparent;
            this.cbxRGB.CustomControlSize = Quarevel.Misc.ECustomControlSize.Normal;
            this.cbxRGB.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.cbxRGB.DropDownHeight = 160;
            this.cbxRGB.DropDownItemHeight = 15;
            this.cbxRGB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cbxRGB, "cbxRGB");
            this.cbxRGB.Items.AddRange(new object[] {
            resources.GetString("cbxRGB.Items"),
            resources.GetString("cbxRGB.Items1"),
            resources.GetString("cbxRGB.Items2")});
            this.cbxRGB.ItemsCanBeChecked = true;
            this.cbxRGB.Name = "cbxRGB";
            // 
            // btnPreview
            // 
            this.btnPreview.ControlType = Quarevel.Misc.ECustomControlType.Button;
            resources.ApplyResources(this.btnPreview, "btnPreview");
            this.btnPreview.Icon = null;
            this.btnPreview.IsExpanded = false;
            this.btnPreview.IsFlatButton = false;
            this.btnPreview.IsPushButton = false;
            this.btnPreview.IsSelectePushButton = true;
            this.btnPreview.IsToggleButton = false;
            this.btnPreview.IsToggled = false;
            this.btnPreview.Name = "btnPreview";
            this.btnPreview.PushButtonFace = null;
            // 
            // txtTemperature
            // 
            resources.ApplyResources(this.txtTemperature, "txtTemperature");
            this.txtTemperature.Name = "txtTemperature";
            // 
            // cbxWB
            // 
            this.cbxWB.BackColor = System.Drawing.Color.Transparent;
            this.cbxWB.CustomControlSize = Quarevel.Misc.ECustomControlSize.Normal;
            this.cbxWB.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.cbxWB.DropDownHeight = 160;
            this.cbxWB.DropDownItemHeight = 15;
            this.cbxWB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cbxWB, "cbxWB");
            this.cbxWB.ItemsCanBeChecked = true;
            this.cbxWB.Name = "cbxWB";
            // 
            // btnOK
            // 
            this.btnOK.ControlType = Quarevel.Misc.ECustomControlType.DefaultButton;
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Icon = null;
            this.btnOK.IsExpanded = false;
            this.btnOK.IsFlatButton = false;
            this.btnOK.IsPushButton = false;
            this.btnOK.IsSelectePushButton = true;
            this.btnOK.IsToggleButton = false;
            this.btnOK.IsToggled = false;
            this.btnOK.Name = "btnOK";
            this.btnOK.PushButtonFace = null;
            // 
            // btnCancel
            // 
            this.btnCancel.ControlType = Quarevel.Misc.ECustomControlType.CancelButton;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Icon = null;
            this.btnCancel.IsExpanded = false;
            this.btnCancel.IsFlatButton = false;
            this.btnCancel.IsPushButton = false;
            this.btnCancel.IsSelectePushButton = true;
            this.btnCancel.IsToggleButton = false;
            this.btnCancel.IsToggled = false;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.PushButtonFace = null;
            // 
            // lblWB
            // 
            resources.ApplyResources(this.lblWB, "lblWB");
            this.lblWB.Name = "lblWB";
            // 
            // lblColorSpace
            // 
            resources.ApplyResources(this.lblColorSpace, "lblColorSpace");
            this.lblColorSpace.Name = "lblColorSpace";
            // 
            // lblLoadingWB
            // 
            resources.ApplyResources(this.lblLoadingWB, "lblLoadingWB");
            this.lblLoadingWB.ForeColor = System.Drawing.Color.Green;
            this.lblLoadingWB.Name = "lblLoadingWB";
            // 
            // chkAllowFusion
            // 
            this.chkAllowFusion.BackColor = System.Drawing.Color.Transparent;
            this.chkAllowFusion.CustomControlSize = Quarevel.Misc.ECustomControlSize.Normal;
            resources.ApplyResources(this.chkAllowFusion, "chkAllowFusion");
            this.chkAllowFusion.Name = "chkAllowFusion";
            this.chkAllowFusion.UseVisualStyleBackColor = false;
            // 
            // chkLensCorrection
            // 
            this.chkLensCorrection.BackColor = System.Drawing.Color.Transparent;
            this.chkLensCorrection.CustomControlSize = Quarevel.Misc.ECustomControlSize.Normal;
            resources.ApplyResources(this.chkLensCorrection, "chkLensCorrection");
            this.chkLensCorrection.Name = "chkLensCorrection";
            this.chkLensCorrection.UseVisualStyleBackColor = false;
            // 
            // cbxLens
            // 
            this.cbxLens.BackColor = System.Drawing.Color.Transparent;
            this.cbxLens.CustomControlSize = Quarevel.Misc.ECustomControlSize.Normal;
            this.cbxLens.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.cbxLens.DropDownHeight = 160;
            this.cbxLens.DropDownItemHeight = 15;
            this.cbxLens.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cbxLens, "cbxLens");
            this.cbxLens.ItemsCanBeChecked = true;
            this.cbxLens.Name = "cbxLens";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // RawProcessingOptions
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cbxLens);
            this.Controls.Add(this.chkLensCorrection);
            this.Controls.Add(this.chkAllowFusion);
            this.Controls.Add(this.lblLoadingWB);
            this.Controls.Add(this.lblColorSpace);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.lblWB);
            this.Controls.Add(this.cbxRGB);
            this.Controls.Add(this.btnPreview);
            this.Controls.Add(this.txtTemperature);
            this.Controls.Add(this.cbxWB);
            this.Controls.Add(this.lblStrengthValue);
            this.Controls.Add(this.sldStrength);
            this.Controls.Add(this.chkReduceNoise);
            this.Controls.Add(this.chkCorrectCA);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "RawProcessingOptions";
            this.PreviousLocation = new System.Drawing.Point(15, 15);
            this.WindowMoveOffsetX = 15;
            this.WindowMoveOffsetY = 15;
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion
		#endregion
    }
}
