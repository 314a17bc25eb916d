/*
 * A dialog for choosing how images are picked from a batch. One mode auto-detects bracketed sets
 * whose size lies between a minimum and a maximum count and whose shots are close enough in time.
 * The other keeps chosen frame positions out of fixed-size sets. The constructor builds the
 * controls, fills the combos and then restores the stored choices from
 * RegistryAccess.BatchSettings; on closing they are written back when sticky settings are enabled.
 * Callers read the public properties, which go straight to control state, while the change
 * handlers keep the min and max combos, the frame list, the panels and the help text in step with
 * each other.
 */
using System;
using System.Text;
using System.Collections;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Quarevel.Misc;
using Quarevel.Utils;

namespace Quarevel.Forms.Batch
{
    /// <summary>
    /// Inherits from QuarevelForm and overrides its dark and light scheme methods to restyle the
    /// help panel and the frame list.
    /// </summary>
    public class AdvancedSelectionOptionsForm : QuarevelForm
    {
        /// <summary>
        /// Raised through OnPropertyChanged; the only raise in this class passes the name
        /// "AutoBracket".
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Bounds of the set sizes offered in both auto-detection combos. SetVariableImagesCombo
        /// also clamps to them.
        /// </summary>
        const int autoDetectSetMinFrames = 2;
        const int autoDetectSetMaxFrames = 11;
        /// <summary>
        /// Whole seconds written into txtMaxSecondsApart when the form loads.
        /// </summary>
        const int maxTimeBetweenPhotos = 2;

        /// <summary>
        /// Ordinal names for every frame of a set except the final one, indexed by position minus
        /// one in SetPartialSelectionChoices.
        /// </summary>
        string[] frameNames = new string[9] {
                                LocalText.TextTxtFirst, LocalText.TextTxtSecond, LocalText.TextTxtThird,
                                LocalText.TextTxtFourth, LocalText.TextTxtFifth, LocalText.TextTxtSixth,
                                LocalText.TextTxtSeventh, LocalText.TextTxtEighth, LocalText.TextTxtNinth,
                               };

        /// <summary>
        /// Set sizes offered for partial selection. The largest, 9, needs eight ordinal names,
        /// which is within frameNames.
        /// </summary>
        int[] partialSelectionNumFramesChoices = new int[] { 3, 5, 7, 9 };

        public AdvancedSelectionOptionsForm()
        {
            // The combos must be filled before ReadStickySettings selects values in them.
            InitializeComponent();
            InitializeComboBoxes();
            // InitializeComponent has already wired the handlers, so the values set here fire them
            // while the form is being constructed.
            ReadStickySettings();
        }

        /// <summary>
        /// The null check covers the case where nothing has subscribed, because the event field is
        /// then null.
        /// </summary>
        protected void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, args);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// base.OnLoad runs first so Load subscribers see the form before the panels and help text
        /// are synced.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            this.txtMaxSecondsApart.Value = maxTimeBetweenPhotos;

            // Sync the panels and help text with the mode restored from sticky settings.
            SetEnability();
            SetHelpText();
        }

        /// <summary>
        /// Returns a flat list of every descendant of c. A control without children gives an empty
        /// list.
        /// </summary>
        private IList GetAllControls(Control c)
        {
            ArrayList allControls = new ArrayList();
            // Depth-first: each control is listed before its children.
            foreach (Control control in c.Controls)
            {
                allControls.Add(control);
                if (control.HasChildren)
                    allControls.AddRange(GetAllControls(control));
            }
            return allControls;
        }

        /// <summary>
        /// A set size plus the frames to keep, given as zero-based indices.
        /// </summary>
        private struct PartialFrameSelection
        {
            public int NumFrames;
            public string Description;
            public int[] SelectedFrames;

            /// <summary>
            /// The caller's array is stored by reference, so later changes to it show through the
            /// struct.
            /// </summary>
            public PartialFrameSelection(int NumFrames, string Description, int[] SelectedFrames)
            {
                this.NumFrames = NumFrames;
                this.Description = Description;
                this.SelectedFrames = SelectedFrames;
            }

            /// <summary>
            /// Returning Description means a list or combo holding this struct displays that text.
            /// </summary>
            public override string ToString()
            {
                return Description;
            }

            public bool[] SelectedFramesAsArray
            {
                get
                {
                    // Each index must lie in 0..NumFrames-1, or the assignment throws.
                    bool[] res = new bool[NumFrames];
                    foreach (int i in SelectedFrames)
                        res[i] = true;
                    return res;
                }
            }

            public string SelectedFramesAsString
            {
                get
                {
                    // NumFrames 5 with frames {0, 2, 4} gives "10101".
                    string res = "";
                    foreach (bool b in SelectedFramesAsArray)
                        res += Convert.ToInt32(b).ToString();
                    return res;
                }
            }
        }

        /// <summary>
        /// Setting this checks or unchecks the radio button, which raises CheckedChanged and so
        /// refreshes the panels and help text.
        /// </summary>
        public bool AutoBracket
        {
            get { return rbnAutoBracketing.Checked; }
            set { this.rbnAutoBracketing.Checked = value; }
        }

        /// <summary>
        /// The selected item is a boxed int, so the cast throws if nothing is selected. A set value
        /// matches an item only if it is one of the listed ints.
        /// </summary>
        public int MaxImagesInSet
        {
            get { return (int)cmbVariableImagesMax.SelectedItem; }
            set { cmbVariableImagesMax.SelectedItem = value; }
        }

        public int MinImagesInSet
        {
            get { return (int)cmbVariableImagesMin.SelectedItem; }
            set { cmbVariableImagesMin.SelectedItem = value; }
        }

        /// <summary>
        /// For example, with the box unchecked the combos list only 3, 5, 7, 9 and 11.
        /// </summary>
        public bool OnlyOddNumberedSets
        {
            // The check box allows even sizes, so this property is its inverse.
            get { return !chkAllowEvenNumber.Checked; }
            set { chkAllowEvenNumber.Checked = !value; }
        }

        public bool DifferentTimeBetweenRAW
        {
            // Always false; assigned values are discarded.
            get { return false; }
            set { }
        }

        public float MaxTimeBetweenImages
        {
            get
            {
                // The slider is logarithmic: seconds = 2^(v/25 - 1), so every 25 steps doubles the
                // time. Over the 0..175 range this gives 0.5 s to 64 s; v = 50 gives 2 s.
                return (float)Math.Pow(2, sldLogMaxSecondsApart.CurrentValue / 25f - 1f);
            }
            set
            {
                // Inverse of the getter, clamped to the slider range. For 4 s: (2 + 1) * 25 = 75.
                // A value of 0 gives negative infinity, which is clamped to the minimum, 0.5 s.
                float val = (float)((Math.Log(value, 2.0) + 1) * 25);

                if (val < sldLogMaxSecondsApart.MinValue)
                    val = sldLogMaxSecondsApart.MinValue;
                if (val > sldLogMaxSecondsApart.MaxValue)
                    val = sldLogMaxSecondsApart.MaxValue;

                // The label is refreshed here directly, in addition to the slider's own change
                // handlers.
                sldLogMaxSecondsApart.CurrentValue = val;
                SetMaxSecondsSliderText();
            }
        }

        public float MaxTimeBetweenRAWImages
        {
            // Shares the one slider with MaxTimeBetweenImages.
            get { return MaxTimeBetweenImages; }
            set { MaxTimeBetweenImages = value; }
        }

        /// <summary>
        /// The getter reports only the partial-selection radio button. When neither radio button is
        /// checked, both AutoBracket and this return false.
        /// </summary>
        public bool PartialSelect
        {
            get { return rbnPartialSelection.Checked; }
            set
            {
                this.rbnPartialSelection.Checked = value;
            }
        }

        /// <summary>
        /// Setting this raises SelectedIndexChanged, which rebuilds the frame list and keeps the
        /// selection by position.
        /// </summary>
        public int PartialSelectionSetSize
        {
            get { return (int)cmbPartialSelectionFrames.SelectedItem; }
            set { this.cmbPartialSelectionFrames.SelectedItem = value; }
        }

        /// <summary>
        /// The number of frames kept per set. btnOK_Click refuses partial selection when this is
        /// below two.
        /// </summary>
        public int PartialSelectionImagesPerFrame
        {
            get
            {
                return lstPartialSelectionChoices.SelectedIndices.Count;
            }
        }

        public bool[] PartialSelectionMask
        {
            get
            {
                // The list holds exactly one item per frame of the set, so every selected index
                // fits in the mask.
                bool[] mask = new bool[(int)cmbPartialSelectionFrames.SelectedItem];
                // For 5 frames with First and Last selected, the mask is {true, false, false,
                // false, true}.
                foreach (int i in lstPartialSelectionChoices.SelectedIndices)
                    mask[i] = true;
                return mask;
            }
        }


        private void btnOK_Click(object sender, EventArgs e)
        {
            bool bCheckPass = true;
            // Partial selection needs at least two frames. On failure DialogResult stays unset and
            // the dialog remains open.
            if (rbnPartialSelection.Checked)
            {
                if (lstPartialSelectionChoices.SelectedIndices.Count == 0)
                {
                    MessageBox.Show(LocalText.TextMsgBatchErrPartSelNone);
                    bCheckPass = false;
                }
                else if (lstPartialSelectionChoices.SelectedIndices.Count == 1)
                {
                    MessageBox.Show(LocalText.TextMsgBatchErrPartSelOne);
                    bCheckPass = false;
                }
            }

            if (bCheckPass == true)
            {
                // Setting DialogResult closes a dialog shown with ShowDialog, and that close then
                // reaches the FormClosing handler.
                this.DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// Both slider events refresh the label the same way, so the text follows every value
        /// change the slider reports.
        /// </summary>
        private void sldLogMaxSecondsApart_SliderValueChanging(object obj, Quarevel.Misc.SliderArgs args)
        {
            SetMaxSecondsSliderText();
        }

        private void sldLogMaxSecondsApart_SliderValueChanged(object obj, Quarevel.Misc.SliderArgs args)
        {
            SetMaxSecondsSliderText();
        }

        /// <summary>
        /// Reads MaxTimeBetweenImages, so the label shows the slider position after the logarithmic
        /// mapping, not the raw value.
        /// </summary>
        private void SetMaxSecondsSliderText()
        {
            string res;
            float val = MaxTimeBetweenImages;
            // One decimal only below 10 s, and only when it changes the text: 1.41 shows "1.4",
            // 2.0 shows "2", 12.7 shows "13".
            if (val < 10 && (Math.Abs(Math.Round(val, 1) - Math.Round(val, 0)) > 0.0001))
                res = String.Format("{0:F1}", val);
            else
                res = String.Format("{0:F0}", val);

            // The singular unit is used whenever the value rounds to 1.0, so 0.98 shows "1
            // second".
            if (Math.Abs(Math.Round(val, 1) - 1) < 0.0001)
                res += " " + LocalText.TextTxtDurationSecond;
            else
                res += " " + LocalText.TextTxtDurationSeconds;

            lblMaxSecondsApart.Text = res;
        }

        /// <summary>
        /// Wired to the auto-detection radio button's CheckedChanged. Checking partial selection
        /// unchecks it, so this runs in both directions.
        /// </summary>
        private void AutoBracketingSettingsChanged(object sender, EventArgs e)
        {
            SetEnability();
            SetHelpText();
        }

        private void ChangeRbnAutoBracketing(object sender, EventArgs e)
        {
            // While the radio button is disabled, its state is not recorded as the last choice.
            if (rbnAutoBracketing.Enabled)
                autoBracketingLastSetting = rbnAutoBracketing.Checked;
            OnPropertyChanged(new PropertyChangedEventArgs("AutoBracket"));
        }

        private string GetPartialSelectionChoicesAsString()
        {
            StringBuilder sb = new StringBuilder();
            // One character per list item, '1' for selected. First and last of 5 frames gives
            // "10001".
            for (int i = 0; i < lstPartialSelectionChoices.Items.Count; i++)
                sb.Append(lstPartialSelectionChoices.GetSelected(i) ? '1' : '0');

            return sb.ToString();
        }

        private void SetPartialSelectionChoicesFromString(string str)
        {
            for (int i = 0; i < str.Length; i++)
            {
                // Extra characters are ignored. Items beyond the string keep their state, which
                // after a Clear is unselected.
                if (i < lstPartialSelectionChoices.Items.Count)
                {
                    lstPartialSelectionChoices.SetSelected(i, str[i] == '1');
                }
            }
        }

        /// <summary>
        /// Any change of set size rebuilds the frame list, keeping the old selection by position.
        /// </summary>
        private void cmbPartialSelectionFrames_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetPartialSelectionChoices();
        }

        /// <summary>
        /// Toggling even sizes rebuilds both combos. SetVariableImagesCombo moves a previous choice
        /// that is no longer listed to a listed neighbour.
        /// </summary>
        private void chkAllowEvenNumber_CheckedChanged(object sender, EventArgs e)
        {
            SetVariableComboChoices();
        }

        /// <summary>
        /// Nesting depth of cmbVariableImagesMin_SelectedIndexChanged. It is above zero only while
        /// that handler is running.
        /// </summary>
        int cmbVariableImagesMinCount = 0;
        private void cmbVariableImagesMin_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Reentrancy guard. SetVariableComboChoices clears and refills this combo and
            // reselects a value, which raises this event again.
            if (cmbVariableImagesMinCount > 0)
                return;
            cmbVariableImagesMinCount++;

            try
            {
                // Worked case in odd-only mode: min changes from 3 to 7 while max is 5. Max is
                // first set to 7, then the rebuild lists 3..11 odd for min and 7, 9, 11 for max,
                // and both stay at 7.
                int minValue = (cmbVariableImagesMin.SelectedItem == null) ? 0 : (int)cmbVariableImagesMin.SelectedItem;
                // Keeps max >= min. The max combo is then rebuilt to list only values from the new
                // min upward.
                if (((cmbVariableImagesMax.SelectedItem == null) ? 0 : (int)cmbVariableImagesMax.SelectedItem) < minValue)
                    cmbVariableImagesMax.SelectedItem = minValue;
                SetVariableComboChoices();
            }
            finally
            {
                cmbVariableImagesMinCount--;
            }
        }

        private void AdvancedSelectionOptionsForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Runs on every close, whatever the dialog result.
            if (RegistryAccess.EnableBatchSingleFileConvStickySettings)
                SaveStickySettings();
        }

        /// <summary>
        /// Both combo casts expect a selection. The mode is stored as 1 for auto-detection and 2
        /// for partial selection, which ReadStickySettings reads back.
        /// </summary>
        private void SaveStickySettings()
        {
            RegistryAccess.BatchSettings.AdvancedSelChoice = (this.rbnAutoBracketing.Checked) ? 1 : 2;
            RegistryAccess.BatchSettings.AutoBracketMin = (int)cmbVariableImagesMin.SelectedItem;
            RegistryAccess.BatchSettings.AutoBracketMax = (int)cmbVariableImagesMax.SelectedItem;
            RegistryAccess.BatchSettings.AutoBracketAllowEven = chkAllowEvenNumber.Checked;
            RegistryAccess.BatchSettings.AutoBracketMaxTimeDiff = MaxTimeBetweenImages;
            RegistryAccess.BatchSettings.PartialSelFrameSize = (int)cmbPartialSelectionFrames.SelectedItem;
            // One character per frame of the current set size. For example, "10001" keeps the
            // first and last of 5 frames.
            RegistryAccess.BatchSettings.PartialSelChoice = GetPartialSelectionChoicesAsString();
        }

        /// <summary>
        /// The auto-detection radio state recorded on its last change while enabled. It starts
        /// true, matching the designer's default of checked.
        /// </summary>
        private bool autoBracketingLastSetting = true;
        private void ReadStickySettings()
        {
            // 1 means auto-detection; any other stored value selects partial selection.
            // SaveStickySettings writes 1 or 2.
            if (RegistryAccess.BatchSettings.AdvancedSelChoice == 1)
                this.rbnAutoBracketing.Checked = true;
            else
                this.rbnPartialSelection.Checked = true;

            // The combos were filled by InitializeComboBoxes, so a stored value that is not listed
            // is clamped and shifted here. Setting min can also raise max and rebuild the lists
            // through the min combo's handler.
            SetVariableImagesCombo(cmbVariableImagesMin, RegistryAccess.BatchSettings.AutoBracketMin);
            SetVariableImagesCombo(cmbVariableImagesMax, RegistryAccess.BatchSettings.AutoBracketMax);
            // Changing the check box rebuilds the combos. The explicit call below rebuilds them
            // even when the check box did not change.
            chkAllowEvenNumber.Checked = RegistryAccess.BatchSettings.AutoBracketAllowEven;
            // The setter clamps the stored time to the slider's 0.5 s to 64 s range and updates
            // the label.
            MaxTimeBetweenImages = RegistryAccess.BatchSettings.AutoBracketMaxTimeDiff;

            SetVariableComboChoices();

            // Selecting the set size raises SelectedIndexChanged, which fills the frame list.
            cmbPartialSelectionFrames.SelectedItem = RegistryAccess.BatchSettings.PartialSelFrameSize;
            // Applied after the frame list has been rebuilt for the stored size. Characters past
            // that size are ignored.
            SetPartialSelectionChoicesFromString(RegistryAccess.BatchSettings.PartialSelChoice);

            MiscUtils.TraceMsg("Selected: " + lstPartialSelectionChoices.SelectedIndices.Count.ToString());
        }

        /// <summary>
        /// Panels are enabled or disabled as a whole, so every control inside follows its panel.
        /// </summary>
        private void SetEnability()
        {
            if (!rbnAutoBracketing.Checked)
            {
                pnlAutoBracketing.Enabled = false;
            }
            else
            {
                pnlAutoBracketing.Enabled = true;
                txtMaxSecondsApart.Enabled = true;
            }

            // Only the panel of the checked mode accepts input.
            pnlPartialSelection.Enabled = rbnPartialSelection.Checked;
        }

        /// <summary>
        /// The help label shows the text for whichever mode is selected. Any state other than
        /// auto-detection gets the partial-selection text.
        /// </summary>
        private void SetHelpText()
        {
            if (this.rbnAutoBracketing.Checked)
                lblHelp.Text = LocalText.TextBatchAdvSelHelpAuto;
            else
                lblHelp.Text = LocalText.TextBatchAdvSelHelpPartial;
        }

        private void SetPartialSelectionChoices()
        {
            // Read the selection before Clear drops it. It carries over by position, so "10001"
            // with 3 frames becomes "100" and only the first frame stays selected.
            string oldSelection = GetPartialSelectionChoicesAsString();

            // The new set size. Clearing the list below drops the selection, which is why the old
            // one was saved first.
            int numFrames = (int)cmbPartialSelectionFrames.SelectedItem;
            lstPartialSelectionChoices.Items.Clear();

            // Items 0..numFrames-2 take ordinal names and the final item is always "Last". For 5
            // frames: First, Second, Third, Fourth, Last. frameNames has 9 entries, enough for set
            // sizes up to 10.
            for (int i = 1; i < numFrames; i++)
                lstPartialSelectionChoices.Items.Add(frameNames[i - 1] + " " + LocalText.TextTxtFrame);
            lstPartialSelectionChoices.Items.Add(LocalText.TextTxtLast + " " + LocalText.TextTxtFrame);

            SetPartialSelectionChoicesFromString(oldSelection);
        }

        /// <summary>
        /// The Count check keeps a second call from adding the set sizes twice.
        /// </summary>
        private void InitializeComboBoxes()
        {

            if (cmbPartialSelectionFrames.Items.Count == 0)
            {
                foreach (int val in this.partialSelectionNumFramesChoices)
                    cmbPartialSelectionFrames.Items.Add(val);
            }

            // On first use nothing is selected and the text is empty, so the min and max lists are
            // filled without any selection.
            SetVariableComboChoices();
        }

        /// <summary>
        /// A value already listed is selected as is. Otherwise it is adjusted first.
        /// </summary>
        private void SetVariableImagesCombo(ComboBox cmb, int value)
        {
            if (cmb.Items.Contains(value))
                cmb.SelectedItem = value;
            else
            {
                // Clamp to 2..11. In odd-only mode an even value then moves to a neighbouring odd
                // one: 1 becomes 2 and then 3, and 4 becomes 5.
                if (value < autoDetectSetMinFrames)
                    value = autoDetectSetMinFrames;
                else if (value > autoDetectSetMaxFrames)
                    value = autoDetectSetMaxFrames;
                // Adjustment happens only in odd-only mode. With even sizes allowed, the clamped
                // value is assigned unchanged.
                if (!cmb.Items.Contains(value))
                {
                    if (OnlyOddNumberedSets)
                    {
                        if (value % 2 == 0)
                        {
                            // Stepping up from the upper limit would leave the range, so step down
                            // there instead.
                            if (value == autoDetectSetMaxFrames)
                                value--;
                            else
                                value++;
                        }
                    }
                }

                // When the value is still not listed, for example below the max combo's lower
                // bound, the assignment finds no matching item.
                cmb.SelectedItem = value;
            }
        }

        // Reset items in the combo used to specify the min or max number of bracketed images in a set. 
        // Takes into account whether we want to use only odd-numbered sets.
        private void SetVariableComboChoices()
        {
            // Capture min and max before the lists are cleared. When nothing is selected, fall
            // back to the displayed text.
            bool bMinSelected = cmbVariableImagesMin.SelectedItem != null;

            bool bValuesSet = false;
            int oldMin = 0;
            int oldMax = 0;
            if (bMinSelected)
            {
                oldMin = (int)cmbVariableImagesMin.SelectedItem;
                oldMax = (int)cmbVariableImagesMax.SelectedItem;
                bValuesSet = true;

            }
            else if (cmbVariableImagesMin.Text != "" && cmbVariableImagesMax.Text != "")
            {
                oldMin = System.Convert.ToInt32(cmbVariableImagesMin.Text);
                oldMax = System.Convert.ToInt32(cmbVariableImagesMax.Text);
                bValuesSet = true;
            }

            // Both lists are emptied together so that they are rebuilt against the same old min
            // and odd/even rule.
            cmbVariableImagesMin.Items.Clear();
            cmbVariableImagesMax.Items.Clear();

            // Items are boxed ints. The properties and SetVariableImagesCombo cast and compare
            // them as int, so adding strings would break them.
            for (int i = autoDetectSetMinFrames; i <= autoDetectSetMaxFrames; i++)
            {
                // Odd-only gives 3, 5, 7, 9, 11 for min. Allowing even sizes gives 2 through 11.
                if (i % 2 == 1 || !OnlyOddNumberedSets)
                {
                    cmbVariableImagesMin.Items.Add(i);

                    // The max combo offers only values not below the old min, so max cannot be
                    // picked below min.
                    if (i >= oldMin)
                        cmbVariableImagesMax.Items.Add(i);
                }
            }

            // Reselection goes through SetVariableImagesCombo, so for example a max of 4 becomes 5
            // after switching to odd-only.
            if (bValuesSet)
            {
                SetVariableImagesCombo(cmbVariableImagesMin, oldMin);
                SetVariableImagesCombo(cmbVariableImagesMax, oldMax);
            }
        }

        #region Dark / Light Background Scheme management

        /// <summary>
        /// The base scheme is applied first, then the help panel and the frame list are overridden
        /// with the darker look.
        /// </summary>
        public override void SetDarkBackgroundScheme()
        {
            base.SetDarkBackgroundScheme();

            this.pnlHelp.ControlType = ECustomControlType.rctPanelDarker;
            this.lstPartialSelectionChoices.BackColor = QuarevelConstants.ColorBackDarker;
            this.lstPartialSelectionChoices.BorderStyle = BorderStyle.None;
        }

        /// <summary>
        /// Restores the help panel type and the list border used in the designer, with a white list
        /// background.
        /// </summary>
        public override void SetLightBackgroundScheme()
        {
            base.SetLightBackgroundScheme();

            this.pnlHelp.ControlType = ECustomControlType.rctPanelHelp;
            this.lstPartialSelectionChoices.BackColor = System.Drawing.Color.White;
            this.lstPartialSelectionChoices.BorderStyle = BorderStyle.FixedSingle;
        }

        #endregion

        #region Windows Form Designer generated code

        private ZaltaNix.RoundedPanel roundedPanelBatchProcessing;
        private ZaltaNix.KButton btnOK;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private ZaltaNix.NumberBox txtMaxSecondsApart;
        private ZaltaNix.NumberBox txtRAWMaxSecondsApart;
        private System.Windows.Forms.Label label1;
        private ZaltaNix.KRadioButton rbnAutoBracketing;
        private System.Windows.Forms.Panel pnlAutoBracketing;
        private ZaltaNix.KCheckBox chkAllowEvenNumber;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Panel pnlPartialSelection;
        private System.Windows.Forms.Label label3;
        private ZaltaNix.KRadioButton rbnPartialSelection;
        private ZaltaNix.KComboBox cmbPartialSelectionFrames;
        private System.Windows.Forms.Label label6;
        /// <summary>
        /// Dispose checks this for null before disposing it.
        /// </summary>
        private System.ComponentModel.Container components = null;
        private ZaltaNix.KComboBox cmbVariableImagesMin;
        private ZaltaNix.KComboBox cmbVariableImagesMax;
        private System.Windows.Forms.Label lblHelp;
        private ZaltaNix.KSlider sldLogMaxSecondsApart;
        private System.Windows.Forms.Label lblMaxSecondsApart;
        private System.Windows.Forms.Label label7;
        private ZaltaNix.RoundedPanel pnlHelp;
        private ZaltaNix.KListBox lstPartialSelectionChoices;

        /// <summary>
        /// ApplyResources loads the localized text and layout of each control. Handlers are
        /// attached here, so they fire for every later value change, including those made during
        /// construction.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AdvancedSelectionOptionsForm));
            this.roundedPanelBatchProcessing = new ZaltaNix.RoundedPanel();
            this.pnlHelp = new ZaltaNix.RoundedPanel();
            this.lblHelp = new System.Windows.Forms.Label();
            this.pnlPartialSelection = new System.Windows.Forms.Panel();
            this.lstPartialSelectionChoices = new ZaltaNix.KListBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.cmbPartialSelectionFrames = new ZaltaNix.KComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.rbnPartialSelection = new ZaltaNix.KRadioButton();
            this.pnlAutoBracketing = new System.Windows.Forms.Panel();
            this.cmbVariableImagesMin = new ZaltaNix.KComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.lblMaxSecondsApart = new System.Windows.Forms.Label();
            this.sldLogMaxSecondsApart = new ZaltaNix.KSlider();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.cmbVariableImagesMax = new ZaltaNix.KComboBox();
            this.chkAllowEvenNumber = new ZaltaNix.KCheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.rbnAutoBracketing = new ZaltaNix.KRadioButton();
            this.btnOK = new ZaltaNix.KButton();
            this.txtRAWMaxSecondsApart = new ZaltaNix.NumberBox();
            this.txtMaxSecondsApart = new ZaltaNix.NumberBox();
            this.roundedPanelBatchProcessing.SuspendLayout();
            this.pnlHelp.SuspendLayout();
            this.pnlPartialSelection.SuspendLayout();
            this.pnlAutoBracketing.SuspendLayout();
            this.SuspendLayout();
            // 
            // roundedPanelBatchProcessing
            // 
            this.roundedPanelBatchProcessing.BackColor = System.Drawing.Color.FromArgb(247, 247, 247);
            this.roundedPanelBatchProcessing.ColorScheme = ECustomControlColorScheme.Default;
            this.roundedPanelBatchProcessing.Controls.Add(this.pnlHelp);
            this.roundedPanelBatchProcessing.Controls.Add(this.pnlPartialSelection);
            this.roundedPanelBatchProcessing.Controls.Add(this.rbnPartialSelection);
            this.roundedPanelBatchProcessing.Controls.Add(this.pnlAutoBracketing);
            this.roundedPanelBatchProcessing.Controls.Add(this.rbnAutoBracketing);
            this.roundedPanelBatchProcessing.Controls.Add(this.btnOK);
            this.roundedPanelBatchProcessing.ControlType = ECustomControlType.rctPanel;
            resources.ApplyResources(this.roundedPanelBatchProcessing, "roundedPanelBatchProcessing");
            this.roundedPanelBatchProcessing.Name = "roundedPanelBatchProcessing";
            // 
            // pnlHelp
            // 
            this.pnlHelp.BackColor = System.Drawing.Color.FromArgb(190, 190, 190);
            this.pnlHelp.ColorScheme = ECustomControlColorScheme.Default;
            this.pnlHelp.Controls.Add(this.lblHelp);
            this.pnlHelp.ControlType = ECustomControlType.rctPanelHelp;
            resources.ApplyResources(this.pnlHelp, "pnlHelp");
            this.pnlHelp.Name = "pnlHelp";
            // 
            // lblHelp
            // 
            this.lblHelp.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.lblHelp, "lblHelp");
            this.lblHelp.Name = "lblHelp";
            // 
            // pnlPartialSelection
            // 
            this.pnlPartialSelection.BackColor = System.Drawing.Color.Transparent;
            this.pnlPartialSelection.Controls.Add(this.lstPartialSelectionChoices);
            this.pnlPartialSelection.Controls.Add(this.label6);
            this.pnlPartialSelection.Controls.Add(this.label3);
            this.pnlPartialSelection.Controls.Add(this.cmbPartialSelectionFrames);
            this.pnlPartialSelection.Controls.Add(this.label2);
            resources.ApplyResources(this.pnlPartialSelection, "pnlPartialSelection");
            this.pnlPartialSelection.Name = "pnlPartialSelection";
            // 
            // lstPartialSelectionChoices
            // 
            this.lstPartialSelectionChoices.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lstPartialSelectionChoices.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            resources.ApplyResources(this.lstPartialSelectionChoices, "lstPartialSelectionChoices");
            this.lstPartialSelectionChoices.Name = "lstPartialSelectionChoices";
            this.lstPartialSelectionChoices.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // cmbPartialSelectionFrames
            // 
            this.cmbPartialSelectionFrames.BackColor = System.Drawing.Color.Transparent;
            this.cmbPartialSelectionFrames.ColorScheme = ECustomControlColorScheme.Default;
            this.cmbPartialSelectionFrames.CustomControlSize = ECustomControlSize.Normal;
            this.cmbPartialSelectionFrames.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.cmbPartialSelectionFrames.DropDownHeight = 160;
            this.cmbPartialSelectionFrames.DropDownItemHeight = 15;
            this.cmbPartialSelectionFrames.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cmbPartialSelectionFrames, "cmbPartialSelectionFrames");
            this.cmbPartialSelectionFrames.ItemsCanBeChecked = true;
            this.cmbPartialSelectionFrames.Name = "cmbPartialSelectionFrames";
            this.cmbPartialSelectionFrames.SelectedIndexChanged += new System.EventHandler(this.cmbPartialSelectionFrames_SelectedIndexChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // rbnPartialSelection
            // 
            this.rbnPartialSelection.BackColor = System.Drawing.Color.Transparent;
            this.rbnPartialSelection.ColorScheme = ECustomControlColorScheme.Default;
            resources.ApplyResources(this.rbnPartialSelection, "rbnPartialSelection");
            this.rbnPartialSelection.Name = "rbnPartialSelection";
            this.rbnPartialSelection.UseVisualStyleBackColor = false;
            // 
            // pnlAutoBracketing
            // 
            this.pnlAutoBracketing.BackColor = System.Drawing.Color.Transparent;
            this.pnlAutoBracketing.Controls.Add(this.cmbVariableImagesMin);
            this.pnlAutoBracketing.Controls.Add(this.label7);
            this.pnlAutoBracketing.Controls.Add(this.lblMaxSecondsApart);
            this.pnlAutoBracketing.Controls.Add(this.sldLogMaxSecondsApart);
            this.pnlAutoBracketing.Controls.Add(this.label5);
            this.pnlAutoBracketing.Controls.Add(this.label4);
            this.pnlAutoBracketing.Controls.Add(this.cmbVariableImagesMax);
            this.pnlAutoBracketing.Controls.Add(this.chkAllowEvenNumber);
            this.pnlAutoBracketing.Controls.Add(this.label1);
            resources.ApplyResources(this.pnlAutoBracketing, "pnlAutoBracketing");
            this.pnlAutoBracketing.Name = "pnlAutoBracketing";
            // 
            // cmbVariableImagesMin
            // 
            this.cmbVariableImagesMin.BackColor = System.Drawing.Color.Transparent;
            this.cmbVariableImagesMin.ColorScheme = ECustomControlColorScheme.Default;
            this.cmbVariableImagesMin.CustomControlSize = ECustomControlSize.Normal;
            this.cmbVariableImagesMin.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.cmbVariableImagesMin.DropDownHeight = 120;
            this.cmbVariableImagesMin.DropDownItemHeight = 15;
            this.cmbVariableImagesMin.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cmbVariableImagesMin, "cmbVariableImagesMin");
            this.cmbVariableImagesMin.ItemsCanBeChecked = true;
            this.cmbVariableImagesMin.Name = "cmbVariableImagesMin";
            this.cmbVariableImagesMin.SelectedIndexChanged += new System.EventHandler(this.cmbVariableImagesMin_SelectedIndexChanged);
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // lblMaxSecondsApart
            // 
            resources.ApplyResources(this.lblMaxSecondsApart, "lblMaxSecondsApart");
            this.lblMaxSecondsApart.Name = "lblMaxSecondsApart";
            // 
            // sldLogMaxSecondsApart
            // 
            this.sldLogMaxSecondsApart.BackColor = System.Drawing.Color.Transparent;
            this.sldLogMaxSecondsApart.BigValue = 0.1f;
            this.sldLogMaxSecondsApart.CurrentValue = 0.4f;
            this.sldLogMaxSecondsApart.DefaultValue = 0f;
            this.sldLogMaxSecondsApart.DisableForSmoothing = true;
            this.sldLogMaxSecondsApart.DoubleClickResetsValue = true;
            resources.ApplyResources(this.sldLogMaxSecondsApart, "sldLogMaxSecondsApart");
            this.sldLogMaxSecondsApart.MaxValue = 175f;
            this.sldLogMaxSecondsApart.MinValue = 0f;
            this.sldLogMaxSecondsApart.Name = "sldLogMaxSecondsApart";
            this.sldLogMaxSecondsApart.RealTime = false;
            this.sldLogMaxSecondsApart.ShowScale = true;
            this.sldLogMaxSecondsApart.ShowText = false;
            this.sldLogMaxSecondsApart.ShowValueAsFloat = false;
            this.sldLogMaxSecondsApart.SliderSize = ZaltaNix.KSlider.ESliderSize.Normal;
            this.sldLogMaxSecondsApart.SmallValue = 1f;
            this.sldLogMaxSecondsApart.SpacingBetweenTextAndSlider = 4;
            this.sldLogMaxSecondsApart.TextBoxValueBackColor = System.Drawing.Color.FromArgb(236, 236, 236);
            this.sldLogMaxSecondsApart.TextHeight = 15;
            this.sldLogMaxSecondsApart.SliderValueChanged += new ZaltaNix.KSlider.SliderValueHandler(this.sldLogMaxSecondsApart_SliderValueChanged);
            this.sldLogMaxSecondsApart.SliderValueChanging += new ZaltaNix.KSlider.SliderValueHandler(this.sldLogMaxSecondsApart_SliderValueChanging);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // cmbVariableImagesMax
            // 
            this.cmbVariableImagesMax.BackColor = System.Drawing.Color.Transparent;
            this.cmbVariableImagesMax.ColorScheme = ECustomControlColorScheme.Default;
            this.cmbVariableImagesMax.CustomControlSize = ECustomControlSize.Normal;
            this.cmbVariableImagesMax.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.cmbVariableImagesMax.DropDownHeight = 120;
            this.cmbVariableImagesMax.DropDownItemHeight = 15;
            this.cmbVariableImagesMax.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cmbVariableImagesMax, "cmbVariableImagesMax");
            this.cmbVariableImagesMax.ItemsCanBeChecked = true;
            this.cmbVariableImagesMax.Name = "cmbVariableImagesMax";
            // 
            // chkAllowEvenNumber
            // 
            this.chkAllowEvenNumber.BackColor = System.Drawing.Color.Transparent;
            this.chkAllowEvenNumber.ColorScheme = ECustomControlColorScheme.Default;
            this.chkAllowEvenNumber.CustomControlSize = ECustomControlSize.Normal;
            resources.ApplyResources(this.chkAllowEvenNumber, "chkAllowEvenNumber");
            this.chkAllowEvenNumber.Name = "chkAllowEvenNumber";
            this.chkAllowEvenNumber.UseVisualStyleBackColor = false;
            this.chkAllowEvenNumber.CheckedChanged += new System.EventHandler(this.chkAllowEvenNumber_CheckedChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // rbnAutoBracketing
            // 
            this.rbnAutoBracketing.BackColor = System.Drawing.Color.Transparent;
            this.rbnAutoBracketing.Checked = true;
            this.rbnAutoBracketing.ColorScheme = ECustomControlColorScheme.Default;
            resources.ApplyResources(this.rbnAutoBracketing, "rbnAutoBracketing");
            this.rbnAutoBracketing.Name = "rbnAutoBracketing";
            this.rbnAutoBracketing.TabStop = true;
            this.rbnAutoBracketing.UseVisualStyleBackColor = false;
            this.rbnAutoBracketing.CheckedChanged += new System.EventHandler(this.AutoBracketingSettingsChanged);
            // 
            // btnOK
            // 
            this.btnOK.ColorScheme = ECustomControlColorScheme.Default;
            this.btnOK.ControlType = ECustomControlType.rctButton;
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
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // txtRAWMaxSecondsApart
            // 
            this.txtRAWMaxSecondsApart.AllowNegative = false;
            resources.ApplyResources(this.txtRAWMaxSecondsApart, "txtRAWMaxSecondsApart");
            this.txtRAWMaxSecondsApart.MaxValue = int.MaxValue;
            this.txtRAWMaxSecondsApart.MinValue = int.MinValue;
            this.txtRAWMaxSecondsApart.Name = "txtRAWMaxSecondsApart";
            this.txtRAWMaxSecondsApart.Value = 10;
            // 
            // txtMaxSecondsApart
            // 
            this.txtMaxSecondsApart.AllowNegative = false;
            resources.ApplyResources(this.txtMaxSecondsApart, "txtMaxSecondsApart");
            this.txtMaxSecondsApart.MaxValue = int.MaxValue;
            this.txtMaxSecondsApart.MinValue = int.MinValue;
            this.txtMaxSecondsApart.Name = "txtMaxSecondsApart";
            this.txtMaxSecondsApart.Value = 2;
            // 
            // AdvancedSelectionOptionsForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.roundedPanelBatchProcessing);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "AdvancedSelectionOptionsForm";
            this.PreviousLocation = new System.Drawing.Point(15, 15);
            this.WindowMoveOffsetX = 15;
            this.WindowMoveOffsetY = 15;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AdvancedSelectionOptionsForm_FormClosing);
            this.roundedPanelBatchProcessing.ResumeLayout(false);
            this.pnlHelp.ResumeLayout(false);
            this.pnlPartialSelection.ResumeLayout(false);
            this.pnlAutoBracketing.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
