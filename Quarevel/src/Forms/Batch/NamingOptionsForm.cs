/*
 * Shows the batch options dialog for how output sets are named, whether output is resized, and
 * whether the smallest crop is applied to all images. The constructor loads the stored choices
 * from RegistryAccess.BatchSettings into the controls, and SaveStickySettings writes them back
 * when the form closes or when the folder-name option is enabled or disabled. Any change to the
 * naming controls goes through ChangeNamingType. That handler enables the controls that depend on
 * the chosen mode and rebuilds the sample file name. The width and height boxes are checked when
 * they lose focus and fall back to the last accepted values kept in w and h. Callers read the
 * choices through the public properties.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using Quarevel.Misc;


namespace Quarevel.Forms.Batch
{
	public partial class NamingOptionsForm : QuarevelForm
    {
        private bool onlyOneMethod;
		/// <summary>
		/// The order matters here. InitializeComponent must create the controls before
		/// ReadStickySettings fills them. RefreshSample is then called directly, because the stored
		/// settings may leave every control in its designer state, and then no CheckedChanged event
		/// would refresh the sample.
		/// </summary>
		public NamingOptionsForm()
		{
			//
			// Required for Windows Form Designer support
			//
			this.InitializeComponent();

            this.ReadStickySettings();

            this.RefreshSample();

            this.txtWidth.LostFocus += new System.EventHandler(this.ValidateWidth);            
            this.txtHeight.LostFocus += new System.EventHandler(this.ValidateHeight);

		}

        /// <summary>
        /// Last accepted positive width and height. ReadStickySettings seeds them from the
        /// settings, and a rejected entry in the matching text box is replaced with them.
        /// </summary>
        private int w;        
        private int h;

        /// <summary>
        /// Parses the height box and accepts only positive values. Non-numeric text ("abc" raises
        /// FormatException), zero or negative numbers, and values beyond int range (such as
        /// "3000000000", which raises OverflowException) all restore the text of h. For example, if
        /// h is 1080, typing "0" puts "1080" back.
        /// </summary>
        private void ValidateHeight(object sender, System.EventArgs e)
        {
            try
            {
                int n = int.Parse(this.txtHeight.Text);
                if (n <= 0)
                {                    
                    this.txtHeight.Text = this.h.ToString();
                }
                else
                {
                    this.h = n;
                }
            }
            catch (System.FormatException)
            {
                this.txtHeight.Text = this.h.ToString();
            }
            catch (System.OverflowException)
            {
                this.txtHeight.Text = this.h.ToString();
            }
        }

        /// <summary>
        /// Parses the width box the same way ValidateHeight does, but keeps and restores w.
        /// </summary>
        private void ValidateWidth(object sender, System.EventArgs e)
        {
            try
            {
                int n = int.Parse(this.txtWidth.Text);
                if (n <= 0)
                {
                    this.txtWidth.Text = this.w.ToString();
                }
                else
                {
                    this.w = n;
                }
            }
            catch (System.FormatException)
            {
                this.txtWidth.Text = this.w.ToString();
            }
            catch (System.OverflowException)
            {
                this.txtWidth.Text = this.w.ToString();
            }
        }

         /// <summary>
         /// Reads as the inverse of chkConcatenate's check state.
         /// </summary>
         public bool DontConcatenateDifferentiatingParts
        {
            get
            {
                return !chkConcatenate.Checked;
            }
            set
            {
                chkConcatenate.Checked = value;
            }
        }
        public bool UseSetNumbering
        {
            get
            {
                return this.rbnSetNumber.Checked;
            }
            set
            {
                this.rbnSetNumber.Checked = value;
            }
        }
        /// <summary>
        /// rbnSetAtStart and rbnSetAtEnd sit together inside panel1, apart from the three
        /// naming-mode radios in pnlNaming.
        /// </summary>
        public bool StartWithSetNumber
        {
            get
            {
                return this.rbnSetAtStart.Checked;
            }
            set
            {
                this.rbnSetAtStart.Checked = value;
            }
        }
        public bool EndWithSetNumber
        {
            get
            {
                return this.rbnSetAtEnd.Checked;
            }
            set
            {
                this.rbnSetAtEnd.Checked = value;
            }
        }
        public bool UseShortenedVersion
        {
            get
            {
                return this.chkShort.Checked;
            }
            set
            {
                this.chkShort.Checked = value;
            }
        }
        public bool StartWithFileNameOfFirstImageInSet
        {
            get
            {
                return this.rbnFirstFile.Checked;
            }
            set
            {
                this.rbnFirstFile.Checked = value;
            }
        }
        public bool ResizeOutput
        {
            get
            {
                return this.chkResize.Checked;
            }
        }
        public bool ResizeCalculateShortEdge
        {
            get
            {
                return this.chkResizeShortEdge.Checked;
            }
        }
        /// <summary>
        /// Parses whatever the box holds at the moment of the call. SaveStickySettings runs
        /// ValidateWidth first so that the text is a positive integer before it parses it.
        /// </summary>
        public int ResizeWidth
        {
            get
            {
                return int.Parse(this.txtWidth.Text);
            }
        }
        public int ResizeHeight
        {
            get
            {
                return int.Parse(this.txtHeight.Text);
            }
        }
        public bool ApplySmallestCropToAllImages
        {
            get
            {
                return this.chkApplyCrop.Checked;
            }
        }
        public bool StartWithFolderName
        {
            get
            {
                return this.rbnFolderName.Checked;
            }
            set
            {
                this.rbnFolderName.Checked = value;
            }
        }
        public string AppendedString
        {
            get
            {
                return this.txtAppend.Text;
            }
            set
            {
                this.txtAppend.Text = value;
            }
        }
        /// <summary>
        /// Before the option is disabled, a selected folder-name radio hands the selection to the
        /// first-file radio, so a disabled choice is not left selected. The new state is saved at
        /// once. Changing Enabled also raises rbnFolderName_EnabledChanged, which greys the note
        /// label.
        /// </summary>
        public bool StartWithFolderNameEnabled
        {
            get
            {
                return this.rbnFolderName.Enabled;
            }
            set
            {
                if (!value && rbnFolderName.Checked) rbnFirstFile.Checked = true;                
                this.rbnFolderName.Enabled = value;
                this.SaveStickySettings();
            }
        }
        /// <summary>
        /// Assigns the stored naming type through the properties, so the radios' CheckedChanged
        /// handlers run. Unknown values of the naming type leave the designer default, first file,
        /// selected.
        /// </summary>
        private void ReadStickySettings()
        {
            switch (RegistryAccess.BatchSettings.SetNamingType)
            {
                case EBatchSetNamingType.FirstFileName:
                    this.StartWithFileNameOfFirstImageInSet = true;
                    this.DontConcatenateDifferentiatingParts = RegistryAccess.BatchSettings.ConcatenateDifferentiatingPart;
                    break;

                case EBatchSetNamingType.SetNumber:
                    this.UseSetNumbering = true;
                    break;

                case EBatchSetNamingType.FolderName:
                    // When Folder Name is disabled, First File is selected instead.
                    if (StartWithFolderNameEnabled) this.StartWithFolderName = true;
                    else this.StartWithFileNameOfFirstImageInSet = true;
                    break;                                    
            }
            // Exactly one of the two position radios is checked from the single stored flag.
            if (RegistryAccess.BatchSettings.StartWithSetNumber)
                this.StartWithSetNumber = true;
            else
                this.EndWithSetNumber = true;

            this.UseShortenedVersion = RegistryAccess.BatchSettings.UseShortenedVersion;

            this.chkResize.Checked = RegistryAccess.BatchSettings.ResizeOutput;
            // w and h are set before the text boxes, so a later validation has stored values to
            // fall back on.
            this.w = RegistryAccess.BatchSettings.ResizeOutputWidth;
            this.h = RegistryAccess.BatchSettings.ResizeOutputHeight;
            this.txtWidth.Text = RegistryAccess.BatchSettings.ResizeOutputWidth.ToString();
            this.txtHeight.Text = RegistryAccess.BatchSettings.ResizeOutputHeight.ToString();
            this.chkResizeShortEdge.Checked = RegistryAccess.BatchSettings.ResizeOutputProportionally;
        }
        /// <summary>
        /// The naming type comes from the first checked radio in the order first file, set number,
        /// folder name. It stays FirstFileName if none is checked.
        /// </summary>
        private void SaveStickySettings()
        {
            EBatchSetNamingType setNamingType = EBatchSetNamingType.FirstFileName;

            if (this.StartWithFileNameOfFirstImageInSet)
            {
                setNamingType = EBatchSetNamingType.FirstFileName;
            }
            else if (this.UseSetNumbering)
            {
                setNamingType = EBatchSetNamingType.SetNumber;
            }
            else if (this.StartWithFolderName)
            {
                setNamingType = EBatchSetNamingType.FolderName;
            }
            RegistryAccess.BatchSettings.SetNamingType = setNamingType;
            RegistryAccess.BatchSettings.StartWithSetNumber = this.StartWithSetNumber;
            RegistryAccess.BatchSettings.UseShortenedVersion = this.UseShortenedVersion;
            // The double negation stores chkConcatenate's check state directly.
            RegistryAccess.BatchSettings.ConcatenateDifferentiatingPart = !this.DontConcatenateDifferentiatingParts;

            RegistryAccess.BatchSettings.ResizeOutput = this.chkResize.Checked;
            // The validators run first so the int.Parse calls below see a positive number, either
            // the user's entry or the last accepted one.
            this.ValidateWidth(this, EventArgs.Empty);
            this.ValidateHeight(this, EventArgs.Empty);
            RegistryAccess.BatchSettings.ResizeOutputWidth = int.Parse(this.txtWidth.Text);
            RegistryAccess.BatchSettings.ResizeOutputHeight = int.Parse(this.txtHeight.Text);
            RegistryAccess.BatchSettings.ResizeOutputProportionally = this.chkResizeShortEdge.Checked;
        }

        /// <summary>
        /// Saving here covers every way the dialog closes, including the OK button and the window's
        /// close box.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            this.SaveStickySettings();
        }
    

    /// <summary>
    /// A suffix longer than 32 characters prompts the user: OK keeps the first 32 characters,
    /// Cancel clears the suffix. For example, a 40-character suffix is shown as 40 in the message,
    /// and OK trims it to 32. The invalid file-name character check runs after that trimming. If it
    /// fails, the box is cleared and focused, and the dialog stays open.
    /// </summary>
    private void kButtonOk_Click(object sender, System.EventArgs e)
    {
        if (this.txtAppend.Text.Length > 32)
        {
            if (MessageBox.Show(string.Format(Quarevel.Misc.LocalText.TextMsgBatchSuffixTooLong, this.txtAppend.Text.Length), "", MessageBoxButtons.OKCancel) == DialogResult.OK)
            {
                this.txtAppend.Text = this.txtAppend.Text.Substring(0, 32);
            }
            else
            {
                this.txtAppend.Text = "";                    
            }
        }
        if (this.txtAppend.Text.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) != -1)
        {
            MessageBox.Show(Quarevel.Misc.LocalText.TextMsgBatchSuffixContainsInvalidCharacters, "", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            this.txtAppend.Text ="";
            this.txtAppend.Focus();
            return;
        }
        this.Close();
    }

    /// <summary>
    /// Keeps the folder-name note label's enabled state in step with its radio button.
    /// </summary>
    private void rbnFolderName_EnabledChanged(object sender, System.EventArgs e)
    {
        this.lblNoteFolderName.Enabled = this.rbnFolderName.Enabled;
    }
    /// <summary>
    /// Handles CheckedChanged from the first-file and set-number radios, the two position radios,
    /// chkShort and chkConcatenate. Concatenation is offered only for first-file naming. The
    /// shortened option and the start/end position are offered only for set numbering.
    /// </summary>
    private void ChangeNamingType(object sender, System.EventArgs e)
    {
        this.chkConcatenate.Enabled = this.rbnFirstFile.Checked;
        this.chkShort.Enabled = this.rbnSetNumber.Checked;
        this.rbnSetAtEnd.Enabled = this.rbnSetNumber.Checked;
        this.rbnSetAtStart.Enabled = this.rbnSetNumber.Checked;

        // When the position radios become usable with neither one checked, "at start" is chosen,
        // so set numbering always has a position.
        if (this.rbnSetAtStart.Enabled && !this.rbnSetAtStart.Checked && !this.rbnSetAtEnd.Checked)
        {
            this.rbnSetAtStart.Checked = true;
        }
        this.RefreshSample();
    }

    /// <summary>
    /// Shows a fixed example name for the current choices. For example, set number at the end
    /// without shortening gives "Enhancer3from_IMG_3421Set01.jpg", and first file with
    /// concatenation gives "IMG_3421_2_3Enhancer.jpg". Any mode other than set number or first file
    /// shows the folder-name sample.
    /// </summary>
    private void RefreshSample()
    {            
        if (this.rbnSetNumber.Checked)
        {
            if (this.rbnSetAtStart.Checked)
            {
                if (this.chkShort.Checked)
                {
                    this.lblSample.Text = "Set01Enhancer.jpg";
                }
                else
                {
                    this.lblSample.Text = "Set01Enhancer3from_IMG_3421.jpg";
                }
            }
            else
            {
                if (this.chkShort.Checked)
                {
                    this.lblSample.Text = "Set01.jpg";
                }
                else
                {
                    this.lblSample.Text = "Enhancer3from_IMG_3421Set01.jpg";
                }
            }
        }
        else if (this.rbnFirstFile.Checked)
        {
            if (this.chkConcatenate.Checked)
            {
                this.lblSample.Text = "IMG_3421_2_3Enhancer.jpg";
            }
            else
            {
                this.lblSample.Text = "IMG_3421And2moreEnhancer.jpg";
            }                
        }
        else
        {
            this.lblSample.Text = "MySubfolderEnhancer.jpg";
        }
    }
    /// <summary>
    /// With resizing on, width and the short-edge option are enabled, and height is enabled only
    /// when the short-edge option is off. With resizing off, all three are disabled.
    /// </summary>
    private void chkResize_CheckedChanged(object sender, System.EventArgs e)
    {
        if (this.chkResize.Checked)
        {
            this.chkResizeShortEdge.Enabled = this.txtWidth.Enabled = true;
            this.txtHeight.Enabled = !this.chkResizeShortEdge.Checked;
        }
        else
        {
                
            this.chkResizeShortEdge.Enabled = this.txtHeight.Enabled = this.txtWidth.Enabled = false;
        }
    }

    /// <summary>
    /// The height box is unused while the short-edge option is checked. That option is stored as
    /// ResizeOutputProportionally.
    /// </summary>
    private void chkResizeShortEdge_CheckedChanged(object sender, System.EventArgs e)
    {
        this.txtHeight.Enabled = ! this.chkResizeShortEdge.Checked;
    }

    #region Overridden Methods

    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        // Tooltips are attached once the form is loading, after the base class has run its OnLoad.
        this.SetToolTips();
    }

    private void SetToolTips()
    {
        System.Windows.Forms.ToolTip toolTip = new System.Windows.Forms.ToolTip();
        toolTip.SetToolTip(this.chkResizeShortEdge, Quarevel.Misc.LocalText.TextBatchTooltipResizeProportionally);
    }

    /// <summary>
    /// Changes only the ControlType of the naming and resizing panels. The light scheme below also
    /// resets their BackColor.
    /// </summary>
    public override void SetDarkBackgroundScheme()
    {
        base.SetDarkBackgroundScheme();
        this.pnlNaming.ControlType = ECustomControlType.PanelDarkBackground;
        this.pnlResizing.ControlType = ECustomControlType.PanelDarkBackground;   
    }
    public override void SetLightBackgroundScheme()
    {
        base.SetLightBackgroundScheme();
        this.pnlNaming.ControlType = ECustomControlType.PanelLightBackground;
        this.pnlNaming.BackColor = QuarevelConstants.ColorBackPanelLight;
        this.pnlResizing.ControlType = ECustomControlType.PanelLightBackground;
        this.pnlResizing.BackColor = QuarevelConstants.ColorBackPanelLight;

    }

    #endregion
}
}
