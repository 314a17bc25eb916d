namespace Quarevel.Forms.Batch {
	using System.Collections;
	using Quarevel;
	using ZaltaNix;
	using Quarevel.Forms.HdrGeneration;
	using Misc;
	using Utils;
	using Quarevel.Utils;
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Windows.Forms;
	using System.IO;
	using AldeFen;
	using Misc;

	public class BatchSettingsForm : QuarevelForm {
		private ArrayList exposuresList;
		private ZaltaNix.RoundedPanel roundedPanelBatchProcessing;
		private ZaltaNix.RoundedPanel pnlEVSpacing;
		private ZaltaNix.KRadioButton rbnForceEvIfNoExif;
		private ZaltaNix.KRadioButton rbnForceEvAlways;
		private ZaltaNix.KComboBox cbxEV;
		private ZaltaNix.RoundedPanel pnlRawConvert;
		private ZaltaNix.KComboBox cbxRGB;
		private System.Windows.Forms.Label lblColors;
		private ZaltaNix.KButton btnPreview;
		private ZaltaNix.TouchAwareTextBox txtTemperature;
		private ZaltaNix.KComboBox cbxWhiteBalance;
		private System.Windows.Forms.Label lblWhiteBalance;
		private ZaltaNix.KButton btnOK;
		private ZaltaNix.RoundedPanel pnlStripByStrip;
		private ZaltaNix.KCheckBox chkStrip;
		private ZaltaNix.KCheckBox chkForceEV;
		private ZaltaNix.KCheckBox chkReduceCA;
		private System.Windows.Forms.Label lblStrengthValue;
		private System.Windows.Forms.Label lblNoiseReductionStrength;
		private ZaltaNix.KSlider sldNoiseReductionStrength;
		private ZaltaNix.KComboBox cbxNoiseReductionSource;
		private ZaltaNix.RoundedPanel pnlAlignment;
		private System.Windows.Forms.Label lblAlignment;
		private ZaltaNix.KCheckBox chkAlignmentIncludePerspectiveCorrection;
		private ZaltaNix.KSlider sldAlignmentMaxShift;
		private System.Windows.Forms.Label lblAlignmentMaxShiftValue;
		private System.Windows.Forms.Label lblAlignmentMaxShift;
		private ZaltaNix.RoundedPanel pnlDeghosting;
		private ZaltaNix.KSlider sldDeghostingStrength;
		private System.Windows.Forms.Label lblDeghostingStrenghValue;
		private System.Windows.Forms.Label lblDeghostingStrength;
		private ZaltaNix.RoundedPanel pnlReduceNoise;
		private System.Windows.Forms.Label lblReduceNoiseOn;
		private System.Windows.Forms.Label lblNoiseReduction;
		private ZaltaNix.RoundedPanel pnlSaveAlignedOutput;
		private ZaltaNix.KCheckBox chkSaveAligned;
		private System.Windows.Forms.Label lblRemoveGhosts;
		private System.Windows.Forms.Label lblDeghostingDescription;
		private ZaltaNix.RoundedPanel pnlReduceCA;
		private System.Windows.Forms.Label lblReduceCA;
		private System.Windows.Forms.Label lblChkStrip;
		private System.Windows.Forms.Label lblRawConversion;
		private System.Windows.Forms.Label lblForceEV;
		private System.Windows.Forms.Label lblDeghostingBaseExposure;
		private ZaltaNix.KComboBox cbxDeghostingBaseExposure;
		private ZaltaNix.KCheckBox chkLensCorrection;
		private ZaltaNix.KRadioButton rbnDeghostCustom;
		private ZaltaNix.KRadioButton rbnDeghostAutomatic;
		private System.Windows.Forms.Label lblMaskFile;
		private System.Windows.Forms.Label lblLoadeMask;
		private ZaltaNix.KButton btnLoadMask;
		private ZaltaNix.KComboBox cbxLensList;
		private System.Windows.Forms.Label lblNotRecognizedLens;
		private ZaltaNix.KButton btnLoadLensSample;
		private System.Windows.Forms.Label lblGetLensList;
		private System.Windows.Forms.Label lblErrLoadMask;
				
		#region Designer	
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		
		public bool ShouldReduceCA {
			get {
				return chkReduceCA.Checked;
			}
		}
			
		/// <summary>
		/// Returns the settings set in this dialog.
		/// </summary>
		public AldeFen.Processing.Settings.HdrSettings Settings {
			get {
				AldeFen.Processing.Settings.HdrSettings settings = new AldeFen.Processing.Settings.HdrSettings();

				settings.ForceEvSpacing = !chkForceEV.Checked ? 0 : rbnForceEvIfNoExif.Checked ? 1 : 2;

				settings.DefaultEV = Quarevel.Utils.MiscUtils.DetermineValueEV(cbxEV.Items[cbxEV.SelectedIndex].ToString());
				settings.ReduceChromaticAberrations = chkReduceCA.Checked;

				settings.ReduceNoise = (ENoiseReductionType)cbxNoiseReductionSource.SelectedIndex;
				settings.NoiseReductionStrength = (int)sldNoiseReductionStrength.CurrentValue;
				settings.SaveAlignedOutput = chkSaveAligned.Checked;
				settings.DeghostingStrength = (int)sldDeghostingStrength.CurrentValue;
				settings.DeghostingBaseExposure = (float)exposuresList[cbxDeghostingBaseExposure.SelectedIndex];

				bool isAutomaticDeghosting = rbnDeghostAutomatic.Checked;
				string maskFile2Load = lblMaskFile.Tag as string;
				if (!CheckMaskFileIsIntegre(maskFile2Load))
					isAutomaticDeghosting = true;

				settings.GhostingType = isAutomaticDeghosting ? EGhostingType.Automatic : EGhostingType.Selective;
				settings.GhostingMaskFile = maskFile2Load;
				
				settings.CurveType = ECurveType.None;
				settings.OutputColorSpace =  cbxRGB.SelectedIndex;
				settings.ColorTemperature = Temperature;
				settings.AutoLensCorrection = chkLensCorrection.Checked;
				settings.CompatibleLens = settings.AutoLensCorrection ? (cbxLensList.SelectedIndex > 0 ? cbxLensList.SelectedItem.ToString() : string.Empty) : string.Empty;
				settings.StripByStrip = chkStrip.Checked;
				
				return settings;
			}
		}

		private void SetToolTips() {
			ToolTip toolTip1 = new ToolTip();
			toolTip1.SetToolTip(rbnForceEvIfNoExif, LocalText.TooltipEVSpacingForceMissing);
			toolTip1.SetToolTip(rbnForceEvAlways, LocalText.TooltipEVSpacingForceAlways);
			toolTip1.SetToolTip(chkStrip, LocalText.TooltipStripProcessing);
			toolTip1.SetToolTip(cbxRGB, LocalText.TooltipHDRColorSpace);
			toolTip1.SetToolTip(chkSaveAligned, LocalText.TooltipChkOutputAlign);
			toolTip1.SetToolTip(chkAlignmentIncludePerspectiveCorrection, LocalText.TextTooltipBatchIncludePerspectiveCorrection);
			toolTip1.SetToolTip(chkLensCorrection, LocalText.TextTooltipBatchAutoLensCorrection);
			toolTip1.SetToolTip(btnLoadLensSample, LocalText.TextTooltipBatchLoadLensSample);
			toolTip1.SetToolTip(cbxLensList, LocalText.TextTooltipBatchLensComboBox);
		}

		/// <summary>
		/// Save the settings in this dialog as the sticky settings for future runs.
		/// </summary>
		public void SaveStickySettings() {
			RegistryAccess.BatchSettings.ReduceCA = chkReduceCA.Checked;
			RegistryAccess.CombinationSettings.SetAlignmentPerspective("Batch", chkAlignmentIncludePerspectiveCorrection.Checked);
			RegistryAccess.CombinationSettings.SetAlignmentMaxShiftPercent("Batch", (int)sldAlignmentMaxShift.CurrentValue);
			RegistryAccess.CombinationSettings.SetReduceNoise("Batch", (ENoiseReductionType)cbxNoiseReductionSource.SelectedIndex);
			RegistryAccess.CombinationSettings.SetNoiseReductionStrength("Batch", (int)sldNoiseReductionStrength.CurrentValue);
			RegistryAccess.BatchSettings.DefaultBatchColorProfile = (EColorProfile)cbxRGB.SelectedIndex;
			RegistryAccess.BatchSettings.AutoLensCorrection = chkLensCorrection.Checked;
			RegistryAccess.CombinationSettings.SetGhostingBaseExposure("Batch", cbxDeghostingBaseExposure.SelectedIndex);
			bool isAutomaticDeghosting = rbnDeghostAutomatic.Checked;
			string maskFile2Load = lblMaskFile.Tag as string;
			if (!CheckMaskFileIsIntegre(maskFile2Load)) {
				isAutomaticDeghosting = true;
				RegistryAccess.BatchSettings.GhostingMaskFile = string.Empty;
			}
			else
				RegistryAccess.BatchSettings.GhostingMaskFile = maskFile2Load;
			RegistryAccess.CombinationSettings.SetGhostingType("Batch", (int)(isAutomaticDeghosting ? EGhostingType.Automatic : EGhostingType.Selective));
		}

		/// <summary>
		/// Set controls on this dialog using the sticky sticky settings.
		/// </summary>
		public void ReadStickySettings() {
			chkReduceCA.Checked = RegistryAccess.BatchSettings.ReduceCA;
			
			chkAlignmentIncludePerspectiveCorrection.Checked = RegistryAccess.CombinationSettings.GetAlignmentPerspective("Batch");
			sldAlignmentMaxShift.CurrentValue = (float)RegistryAccess.CombinationSettings.GetAlignmentMaxShiftPercent("Batch");
			ShowMaxShiftSliderValue();
			ShowDeghostingStrengthSliderValue();

			if (RegistryAccess.CombinationSettings.GetReduceNoise("Batch") == ENoiseReductionType.Unassigned
				|| RegistryAccess.CombinationSettings.GetReduceNoise("Batch") == ENoiseReductionType.Count)
				RegistryAccess.CombinationSettings.SetReduceNoise("Batch", ENoiseReductionType.UnderexposedOnly);

			sldNoiseReductionStrength.SetValue(RegistryAccess.CombinationSettings.GetNoiseReductionStrength("Batch"));
			cbxNoiseReductionSource.SelectedIndex = (int)RegistryAccess.CombinationSettings.GetReduceNoise("Batch");

			cbxRGB.SelectedIndex = (int)RegistryAccess.BatchSettings.DefaultBatchColorProfile;
			chkLensCorrection.Checked = RegistryAccess.BatchSettings.AutoLensCorrection;
			cbxDeghostingBaseExposure.SelectedIndex = RegistryAccess.CombinationSettings.GetGhostingBaseExposure("Batch");

			bool isAutomaticDeghosting = RegistryAccess.CombinationSettings.GetGhostingType("Batch") == (int)EGhostingType.Automatic;
			rbnDeghostAutomatic.Checked = isAutomaticDeghosting;
			rbnDeghostCustom.Checked = !isAutomaticDeghosting;
			string maskFile2Load = RegistryAccess.BatchSettings.GhostingMaskFile;
			if (CheckMaskFileIsIntegre(maskFile2Load))
				SetMaskFileLabel(maskFile2Load);
			}


		#endregion

		private readonly EWhiteBalance[] WhiteBalanceValues = new EWhiteBalance[] {
			EWhiteBalance.AsShot,
			EWhiteBalance.Auto,
			EWhiteBalance.Daylight,
			EWhiteBalance.Cloudy,
			EWhiteBalance.Shade,
			EWhiteBalance.Tungsten,
			EWhiteBalance.Fluorescent,
			EWhiteBalance.Custom
		};

		//******************************************************************************
		#region AddWindow construction
		public BatchSettingsForm() {
			InitializeComponent();

			this.exposuresList = new ArrayList();
			for (int i = 0; i < 17; i++) {
				int exposure = -8 + i;
				this.exposuresList.Add((float)exposure);
				cbxDeghostingBaseExposure.Items.Add($"{exposure.ToString("+#;-#;0")} EV");
			}
			cbxDeghostingBaseExposure.SelectedIndex = 8;

			sldDeghostingStrength.BigValue = .1f;
			sldDeghostingStrength.CurrentValue = .4f;
			sldDeghostingStrength.DefaultValue = 0;


			sldDeghostingStrength.CurrentValue = 50;
			sldDeghostingStrength.DefaultValue = 50;
			lblDeghostingDescription.Text = GetDeghostingAmountDescriptionLabel();
			SetDeghostingDescriptionLocation();

			cbxWhiteBalance.Items.AddRange(new object[] {
																										LocalText.TextCmbWbAsshot,
																										LocalText.TextCmbWbAuto,
																										LocalText.TextCmbWbDaylight,
																										LocalText.TextCmbWbCloudy,
																										LocalText.TextCmbWbShade,
																										LocalText.TextCmbWbTungsten,
																										LocalText.TextCmbWbFluo,
																										LocalText.TextCmbWbCustom});
			 cbxNoiseReductionSource.Items.AddRange(new object[] {
																													 LocalText.TextNoiseReductionUnderexOnly,
																													 LocalText.TextNoiseReductionNormalUnderex,
																													 LocalText.TextNoiseReductionAllImages});
			cbxWhiteBalance.SelectedIndex = 0;

			this.cbxRGB.Items.AddRange(new object[] {"sRGB", 
												  "Adobe RGB", 
												  "ProPhoto RGB"});
			this.cbxRGB.SelectedIndex = 1;

			this.cbxEV.Items.AddRange(new object[] {  "  1/3",
										 "  1/2",
										 "  2/3",
										 "1",
										 "1 1/3",
										 "1 1/2",
										 "1 2/3",
										 "2",
										 "2 1/3",
										 "2 1/2",
										 "2 2/3",
										 "3",
										 "3 1/3",
										 "3 1/2",
										 "3 2/3",
										 "4"});
			cbxEV.SelectedIndex = 7;

			sldAlignmentMaxShift.DefaultValue = 12;
			sldAlignmentMaxShift.SliderSize = KSlider.ESliderSize.VerySmall;

			sldDeghostingStrength.SliderSize = KSlider.ESliderSize.VerySmall;
			

			sldNoiseReductionStrength.DefaultValue = 100;

			//creating this label not defined in resx file
			this.lblErrLoadMask = new Label();
			this.lblErrLoadMask.BackColor = this.lblMaskFile.BackColor;
			this.lblErrLoadMask.Location = this.lblLoadeMask.Location;
			this.lblErrLoadMask.Size = new Size(this.lblMaskFile.Right - this.lblLoadeMask.Left, this.lblMaskFile.Height);
			this.lblErrLoadMask.BorderStyle = this.lblMaskFile.BorderStyle;
			this.lblErrLoadMask.TextAlign = this.lblMaskFile.TextAlign;
			this.lblErrLoadMask.Visible = false;
			this.lblLoadeMask.Parent.Controls.Add(this.lblErrLoadMask);

			this.rbnDeghostAutomatic.CheckedChanged += new EventHandler(this.DeghostingTypeCheckChanged);
			this.rbnDeghostCustom.CheckedChanged += new EventHandler(this.DeghostingTypeCheckChanged);
			this.btnLoadMask.Click += new EventHandler(this.ButtonLoadMaskClicked);
			this.btnLoadLensSample.Click += this.HandleLoadLensSampleClick;
			this.chkLensCorrection.CheckedChanged += this.HandleApplyLensCorrectionChanged;
			this.SetLensControlsEnability();
			ReadStickySettings();
			
			SetToolTips();
		}
		#endregion
		
		#region Overriden members
		protected override void SetInnerControlColors(Control c) {//We don't wan't to set the error mask label color here
				if (c != this.lblErrLoadMask)
					base.SetInnerControlColors(c);
				else {
					c.BackColor = Color.White;
					c.ForeColor = Color.DarkRed;
				}
		}
		
		protected override void OnLoad(EventArgs e) {
			if (RegistryAccess.IsPlatform64Bits) {
				ConcealControl(this.pnlStripByStrip, false, true, true);
			}
			base.OnLoad(e);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion
		//Generated
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BatchSettingsForm));
			this.roundedPanelBatchProcessing = new ZaltaNix.RoundedPanel();
			this.pnlReduceCA = new ZaltaNix.RoundedPanel();
			this.chkReduceCA = new ZaltaNix.KCheckBox();
			this.lblReduceCA = new System.Windows.Forms.Label();
			this.pnlSaveAlignedOutput = new ZaltaNix.RoundedPanel();
			this.chkSaveAligned = new ZaltaNix.KCheckBox();
			this.pnlDeghosting = new ZaltaNix.RoundedPanel();
			this.lblMaskFile = new System.Windows.Forms.Label();
			this.lblLoadeMask = new System.Windows.Forms.Label();
			this.btnLoadMask = new ZaltaNix.KButton();
			this.rbnDeghostCustom = new ZaltaNix.KRadioButton();
			this.rbnDeghostAutomatic = new ZaltaNix.KRadioButton();
			this.lblDeghostingBaseExposure = new System.Windows.Forms.Label();
			this.cbxDeghostingBaseExposure = new ZaltaNix.KComboBox();
			this.lblRemoveGhosts = new System.Windows.Forms.Label();
			this.lblDeghostingDescription = new System.Windows.Forms.Label();
			this.sldDeghostingStrength = new ZaltaNix.KSlider();
			this.lblDeghostingStrenghValue = new System.Windows.Forms.Label();
			this.lblDeghostingStrength = new System.Windows.Forms.Label();
			this.pnlAlignment = new ZaltaNix.RoundedPanel();
			this.sldAlignmentMaxShift = new ZaltaNix.KSlider();
			this.lblAlignmentMaxShiftValue = new System.Windows.Forms.Label();
			this.chkAlignmentIncludePerspectiveCorrection = new ZaltaNix.KCheckBox();
			this.lblAlignment = new System.Windows.Forms.Label();
			this.lblAlignmentMaxShift = new System.Windows.Forms.Label();
			this.pnlReduceNoise = new ZaltaNix.RoundedPanel();
			this.lblReduceNoiseOn = new System.Windows.Forms.Label();
			this.lblNoiseReduction = new System.Windows.Forms.Label();
			this.sldNoiseReductionStrength = new ZaltaNix.KSlider();
			this.cbxNoiseReductionSource = new ZaltaNix.KComboBox();
			this.lblStrengthValue = new System.Windows.Forms.Label();
			this.lblNoiseReductionStrength = new System.Windows.Forms.Label();
			this.pnlStripByStrip = new ZaltaNix.RoundedPanel();
			this.lblChkStrip = new System.Windows.Forms.Label();
			this.chkStrip = new ZaltaNix.KCheckBox();
			this.btnOK = new ZaltaNix.KButton();
			this.pnlRawConvert = new ZaltaNix.RoundedPanel();
			this.cbxLensList = new ZaltaNix.KComboBox();
			this.lblNotRecognizedLens = new System.Windows.Forms.Label();
			this.btnLoadLensSample = new ZaltaNix.KButton();
			this.lblGetLensList = new System.Windows.Forms.Label();
			this.chkLensCorrection = new ZaltaNix.KCheckBox();
			this.lblRawConversion = new System.Windows.Forms.Label();
			this.cbxRGB = new ZaltaNix.KComboBox();
			this.lblColors = new System.Windows.Forms.Label();
			this.btnPreview = new ZaltaNix.KButton();
			this.txtTemperature = new ZaltaNix.TouchAwareTextBox();
			this.cbxWhiteBalance = new ZaltaNix.KComboBox();
			this.lblWhiteBalance = new System.Windows.Forms.Label();
			this.pnlEVSpacing = new ZaltaNix.RoundedPanel();
			this.lblForceEV = new System.Windows.Forms.Label();
			this.cbxEV = new ZaltaNix.KComboBox();
			this.chkForceEV = new ZaltaNix.KCheckBox();
			this.rbnForceEvAlways = new ZaltaNix.KRadioButton();
			this.rbnForceEvIfNoExif = new ZaltaNix.KRadioButton();
			this.roundedPanelBatchProcessing.SuspendLayout();
			this.pnlReduceCA.SuspendLayout();
			this.pnlSaveAlignedOutput.SuspendLayout();
			this.pnlDeghosting.SuspendLayout();
			this.pnlAlignment.SuspendLayout();
			this.pnlReduceNoise.SuspendLayout();
			this.pnlStripByStrip.SuspendLayout();
			this.pnlRawConvert.SuspendLayout();
			this.pnlEVSpacing.SuspendLayout();
			this.SuspendLayout();
			// 
			// roundedPanelBatchProcessing
			// 
			this.roundedPanelBatchProcessing.BackColor = System.Drawing.Color.FromArgb(247, 247, 247);
			this.roundedPanelBatchProcessing.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Regular;
			this.roundedPanelBatchProcessing.Controls.Add(this.pnlReduceCA);
			this.roundedPanelBatchProcessing.Controls.Add(this.pnlSaveAlignedOutput);
			this.roundedPanelBatchProcessing.Controls.Add(this.pnlDeghosting);
			this.roundedPanelBatchProcessing.Controls.Add(this.pnlAlignment);
			this.roundedPanelBatchProcessing.Controls.Add(this.pnlReduceNoise);
			this.roundedPanelBatchProcessing.Controls.Add(this.pnlStripByStrip);
			this.roundedPanelBatchProcessing.Controls.Add(this.btnOK);
			this.roundedPanelBatchProcessing.Controls.Add(this.pnlRawConvert);
			this.roundedPanelBatchProcessing.Controls.Add(this.pnlEVSpacing);
			this.roundedPanelBatchProcessing.ControlType = Quarevel.Misc.ECustomControlType.BackPlate;
			resources.ApplyResources(this.roundedPanelBatchProcessing, "roundedPanelBatchProcessing");
			this.roundedPanelBatchProcessing.Name = "roundedPanelBatchProcessing";
			this.roundedPanelBatchProcessing.Paint += new System.Windows.Forms.PaintEventHandler(this.roundedPanelBatchProcessing_Paint);
			// 
			// pnlReduceCA
			// 
			this.pnlReduceCA.BackColor = System.Drawing.Color.Transparent;
			this.pnlReduceCA.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Regular;
			this.pnlReduceCA.Controls.Add(this.chkReduceCA);
			this.pnlReduceCA.Controls.Add(this.lblReduceCA);
			this.pnlReduceCA.ControlType = Quarevel.Misc.ECustomControlType.Plate;
			resources.ApplyResources(this.pnlReduceCA, "pnlReduceCA");
			this.pnlReduceCA.Name = "pnlReduceCA";
			// 
			// chkReduceCA
			// 
			this.chkReduceCA.BackColor = System.Drawing.Color.Transparent;
			this.chkReduceCA.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Regular;
			this.chkReduceCA.CustomControlSize = Quarevel.Misc.ECustomControlSize.VerySmall;
			resources.ApplyResources(this.chkReduceCA, "chkReduceCA");
			this.chkReduceCA.Name = "chkReduceCA";
			this.chkReduceCA.UseVisualStyleBackColor = false;
			this.chkReduceCA.CheckedChanged += new System.EventHandler(this.ReduceCACheckedChanged);
			// 
			// lblReduceCA
			// 
			resources.ApplyResources(this.lblReduceCA, "lblReduceCA");
			this.lblReduceCA.Name = "lblReduceCA";
			// 
			// pnlSaveAlignedOutput
			// 
			this.pnlSaveAlignedOutput.BackColor = System.Drawing.Color.Transparent;
			this.pnlSaveAlignedOutput.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Regular;
			this.pnlSaveAlignedOutput.Controls.Add(this.chkSaveAligned);
			this.pnlSaveAlignedOutput.ControlType = Quarevel.Misc.ECustomControlType.Plate;
			resources.ApplyResources(this.pnlSaveAlignedOutput, "pnlSaveAlignedOutput");
			this.pnlSaveAlignedOutput.Name = "pnlSaveAlignedOutput";
			// 
			// chkSaveAligned
			// 
			this.chkSaveAligned.BackColor = System.Drawing.Color.Transparent;
			this.chkSaveAligned.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Regular;
			this.chkSaveAligned.CustomControlSize = Quarevel.Misc.ECustomControlSize.Small;
			resources.ApplyResources(this.chkSaveAligned, "chkSaveAligned");
			this.chkSaveAligned.Name = "chkSaveAligned";
			this.chkSaveAligned.UseVisualStyleBackColor = false;
			// 
			// pnlDeghosting
			// 
			this.pnlDeghosting.BackColor = System.Drawing.Color.Transparent;
			this.pnlDeghosting.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Regular;
			this.pnlDeghosting.Controls.Add(this.lblMaskFile);
			this.pnlDeghosting.Controls.Add(this.lblLoadeMask);
			this.pnlDeghosting.Controls.Add(this.btnLoadMask);
			this.pnlDeghosting.Controls.Add(this.rbnDeghostCustom);
			this.pnlDeghosting.Controls.Add(this.rbnDeghostAutomatic);
			this.pnlDeghosting.Controls.Add(this.lblDeghostingBaseExposure);
			this.pnlDeghosting.Controls.Add(this.cbxDeghostingBaseExposure);
			this.pnlDeghosting.Controls.Add(this.lblRemoveGhosts);
			this.pnlDeghosting.Controls.Add(this.lblDeghostingDescription);
			this.pnlDeghosting.Controls.Add(this.sldDeghostingStrength);
			this.pnlDeghosting.Controls.Add(this.lblDeghostingStrenghValue);
			this.pnlDeghosting.Controls.Add(this.lblDeghostingStrength);
			this.pnlDeghosting.ControlType = Quarevel.Misc.ECustomControlType.Plate;
			resources.ApplyResources(this.pnlDeghosting, "pnlDeghosting");
			this.pnlDeghosting.Name = "pnlDeghosting";
			// 
			// lblMaskFile
			// 
			this.lblMaskFile.BackColor = System.Drawing.SystemColors.Window;
			this.lblMaskFile.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.lblMaskFile, "lblMaskFile");
			this.lblMaskFile.ForeColor = System.Drawing.SystemColors.WindowText;
			this.lblMaskFile.Name = "lblMaskFile";
			// 
			// lblLoadeMask
			// 
			resources.ApplyResources(this.lblLoadeMask, "lblLoadeMask");
			this.lblLoadeMask.Name = "lblLoadeMask";
			// 
			// btnLoadMask
			// 
			this.btnLoadMask.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Regular;
			this.btnLoadMask.ControlType = Quarevel.Misc.ECustomControlType.BackPlate;
			resources.ApplyResources(this.btnLoadMask, "btnLoadMask");
			this.btnLoadMask.Icon = null;
			this.btnLoadMask.IsExpanded = false;
			this.btnLoadMask.IsFlatButton = false;
			this.btnLoadMask.IsPushButton = false;
			this.btnLoadMask.IsSelectePushButton = true;
			this.btnLoadMask.IsToggleButton = false;
			this.btnLoadMask.IsToggled = false;
			this.btnLoadMask.Name = "btnLoadMask";
			this.btnLoadMask.PushButtonFace = null;
			// 
			// rbnDeghostCustom
			// 
			this.rbnDeghostCustom.BackColor = System.Drawing.Color.Transparent;
			this.rbnDeghostCustom.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Regular;
			resources.ApplyResources(this.rbnDeghostCustom, "rbnDeghostCustom");
			this.rbnDeghostCustom.Name = "rbnDeghostCustom";
			this.rbnDeghostCustom.Tag = "1";
			this.rbnDeghostCustom.UseVisualStyleBackColor = false;
			// 
			// rbnDeghostAutomatic
			// 
			this.rbnDeghostAutomatic.BackColor = System.Drawing.Color.Transparent;
			this.rbnDeghostAutomatic.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Regular;
			resources.ApplyResources(this.rbnDeghostAutomatic, "rbnDeghostAutomatic");
			this.rbnDeghostAutomatic.Name = "rbnDeghostAutomatic";
			this.rbnDeghostAutomatic.Tag = "1";
			this.rbnDeghostAutomatic.UseVisualStyleBackColor = false;
			// 
			// lblDeghostingBaseExposure
			// 
			resources.ApplyResources(this.lblDeghostingBaseExposure, "lblDeghostingBaseExposure");
			this.lblDeghostingBaseExposure.Name = "lblDeghostingBaseExposure";
			// 
			// cbxDeghostingBaseExposure
			// 
			this.cbxDeghostingBaseExposure.BackColor = System.Drawing.Color.Transparent;
			this.cbxDeghostingBaseExposure.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Regular;
			this.cbxDeghostingBaseExposure.CustomControlSize = Quarevel.Misc.ECustomControlSize.VerySmall;
			this.cbxDeghostingBaseExposure.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.cbxDeghostingBaseExposure.DropDownHeight = 120;
			this.cbxDeghostingBaseExposure.DropDownItemHeight = 15;
			this.cbxDeghostingBaseExposure.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cbxDeghostingBaseExposure, "cbxDeghostingBaseExposure");
			this.cbxDeghostingBaseExposure.ItemsCanBeChecked = true;
			this.cbxDeghostingBaseExposure.Name = "cbxDeghostingBaseExposure";
			// 
			// lblRemoveGhosts
			// 
			resources.ApplyResources(this.lblRemoveGhosts, "lblRemoveGhosts");
			this.lblRemoveGhosts.Name = "lblRemoveGhosts";
			// 
			// lblDeghostingDescription
			// 
			resources.ApplyResources(this.lblDeghostingDescription, "lblDeghostingDescription");
			this.lblDeghostingDescription.Name = "lblDeghostingDescription";
			// 
			// sldDeghostingStrength
			// 
			this.sldDeghostingStrength.BackColor = System.Drawing.Color.Transparent;
			this.sldDeghostingStrength.BigValue = 10F;
			this.sldDeghostingStrength.CurrentValue = 0.4F;
			this.sldDeghostingStrength.DefaultValue = 0F;
			this.sldDeghostingStrength.DisableForSmoothing = true;
			this.sldDeghostingStrength.DoubleClickResetsValue = true;
			resources.ApplyResources(this.sldDeghostingStrength, "sldDeghostingStrength");
			this.sldDeghostingStrength.MaxValue = 100F;
			this.sldDeghostingStrength.MinValue = 1F;
			this.sldDeghostingStrength.Name = "sldDeghostingStrength";
			this.sldDeghostingStrength.RealTime = false;
			this.sldDeghostingStrength.ShowScale = true;
			this.sldDeghostingStrength.ShowText = false;
			this.sldDeghostingStrength.ShowValueAsFloat = false;
			this.sldDeghostingStrength.SliderSize = ZaltaNix.KSlider.ESliderSize.VerySmall;
			this.sldDeghostingStrength.SmallValue = 1F;
			this.sldDeghostingStrength.SpacingBetweenTextAndSlider = 4;
			this.sldDeghostingStrength.TextBoxValueBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
			this.sldDeghostingStrength.TextHeight = 15;
			this.sldDeghostingStrength.SliderValueChanged += new ZaltaNix.KSlider.SliderValueHandler(this.DeghostingStrengthChanged);
			this.sldDeghostingStrength.SliderValueChanging += new ZaltaNix.KSlider.SliderValueHandler(this.DeghostingStrengthChanged);
			// 
			// lblDeghostingStrenghValue
			// 
			resources.ApplyResources(this.lblDeghostingStrenghValue, "lblDeghostingStrenghValue");
			this.lblDeghostingStrenghValue.Name = "lblDeghostingStrenghValue";
			// 
			// lblDeghostingStrength
			// 
			resources.ApplyResources(this.lblDeghostingStrength, "lblDeghostingStrength");
			this.lblDeghostingStrength.Name = "lblDeghostingStrength";
			// 
			// pnlAlignment
			// 
			this.pnlAlignment.BackColor = System.Drawing.Color.Transparent;
			this.pnlAlignment.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Regular;
			this.pnlAlignment.Controls.Add(this.sldAlignmentMaxShift);
			this.pnlAlignment.Controls.Add(this.lblAlignmentMaxShiftValue);
			this.pnlAlignment.Controls.Add(this.chkAlignmentIncludePerspectiveCorrection);
			this.pnlAlignment.Controls.Add(this.lblAlignment);
			this.pnlAlignment.Controls.Add(this.lblAlignmentMaxShift);
			this.pnlAlignment.ControlType = Quarevel.Misc.ECustomControlType.Plate;
			resources.ApplyResources(this.pnlAlignment, "pnlAlignment");
			this.pnlAlignment.Name = "pnlAlignment";
			// 
			// sldAlignmentMaxShift
			// 
			this.sldAlignmentMaxShift.BackColor = System.Drawing.Color.Transparent;
			this.sldAlignmentMaxShift.BigValue = 0.1F;
			this.sldAlignmentMaxShift.CurrentValue = 0.4F;
			this.sldAlignmentMaxShift.DefaultValue = 0F;
			this.sldAlignmentMaxShift.DisableForSmoothing = true;
			this.sldAlignmentMaxShift.DoubleClickResetsValue = true;
			resources.ApplyResources(this.sldAlignmentMaxShift, "sldAlignmentMaxShift");
			this.sldAlignmentMaxShift.MaxValue = 24F;
			this.sldAlignmentMaxShift.MinValue = 1F;
			this.sldAlignmentMaxShift.Name = "sldAlignmentMaxShift";
			this.sldAlignmentMaxShift.RealTime = false;
			this.sldAlignmentMaxShift.ShowScale = true;
			this.sldAlignmentMaxShift.ShowText = false;
			this.sldAlignmentMaxShift.ShowValueAsFloat = false;
			this.sldAlignmentMaxShift.SliderSize = ZaltaNix.KSlider.ESliderSize.VerySmall;
			this.sldAlignmentMaxShift.SmallValue = 1F;
			this.sldAlignmentMaxShift.SpacingBetweenTextAndSlider = 4;
			this.sldAlignmentMaxShift.TextBoxValueBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
			this.sldAlignmentMaxShift.TextHeight = 15;
			this.sldAlignmentMaxShift.SliderValueChanged += new ZaltaNix.KSlider.SliderValueHandler(this.AlignmentMaxShiftValueChanged);
			this.sldAlignmentMaxShift.SliderValueChanging += new ZaltaNix.KSlider.SliderValueHandler(this.AlignmentMaxShiftValueChanged);
			// 
			// lblAlignmentMaxShiftValue
			// 
			resources.ApplyResources(this.lblAlignmentMaxShiftValue, "lblAlignmentMaxShiftValue");
			this.lblAlignmentMaxShiftValue.Name = "lblAlignmentMaxShiftValue";
			// 
			// chkAlignmentIncludePerspectiveCorrection
			// 
			this.chkAlignmentIncludePerspectiveCorrection.BackColor = System.Drawing.Color.Transparent;
			this.chkAlignmentIncludePerspectiveCorrection.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Regular;
			this.chkAlignmentIncludePerspectiveCorrection.CustomControlSize = Quarevel.Misc.ECustomControlSize.VerySmall;
			resources.ApplyResources(this.chkAlignmentIncludePerspectiveCorrection, "chkAlignmentIncludePerspectiveCorrection");
			this.chkAlignmentIncludePerspectiveCorrection.Name = "chkAlignmentIncludePerspectiveCorrection";
			this.chkAlignmentIncludePerspectiveCorrection.UseVisualStyleBackColor = false;
			this.chkAlignmentIncludePerspectiveCorrection.CheckedChanged += new System.EventHandler(this.AlignmentPerspectiveCorrectionCheckedChanged);
			// 
			// lblAlignment
			// 
			resources.ApplyResources(this.lblAlignment, "lblAlignment");
			this.lblAlignment.Name = "lblAlignment";
			// 
			// lblAlignmentMaxShift
			// 
			resources.ApplyResources(this.lblAlignmentMaxShift, "lblAlignmentMaxShift");
			this.lblAlignmentMaxShift.Name = "lblAlignmentMaxShift";
			// 
			// pnlReduceNoise
			// 
			this.pnlReduceNoise.BackColor = System.Drawing.Color.Transparent;
			this.pnlReduceNoise.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Regular;
			this.pnlReduceNoise.Controls.Add(this.lblReduceNoiseOn);
			this.pnlReduceNoise.Controls.Add(this.lblNoiseReduction);
			this.pnlReduceNoise.Controls.Add(this.sldNoiseReductionStrength);
			this.pnlReduceNoise.Controls.Add(this.cbxNoiseReductionSource);
			this.pnlReduceNoise.Controls.Add(this.lblStrengthValue);
			this.pnlReduceNoise.Controls.Add(this.lblNoiseReductionStrength);
			this.pnlReduceNoise.ControlType = Quarevel.Misc.ECustomControlType.Plate;
			resources.ApplyResources(this.pnlReduceNoise, "pnlReduceNoise");
			this.pnlReduceNoise.Name = "pnlReduceNoise";
			// 
			// lblReduceNoiseOn
			// 
			resources.ApplyResources(this.lblReduceNoiseOn, "lblReduceNoiseOn");
			this.lblReduceNoiseOn.Name = "lblReduceNoiseOn";
			// 
			// lblNoiseReduction
			// 
			resources.ApplyResources(this.lblNoiseReduction, "lblNoiseReduction");
			this.lblNoiseReduction.Name = "lblNoiseReduction";
			// 
			// sldNoiseReductionStrength
			// 
			this.sldNoiseReductionStrength.BackColor = System.Drawing.Color.Transparent;
			this.sldNoiseReductionStrength.BigValue = 10F;
			this.sldNoiseReductionStrength.CurrentValue = 0.4F;
			this.sldNoiseReductionStrength.DefaultValue = 0F;
			this.sldNoiseReductionStrength.DisableForSmoothing = true;
			this.sldNoiseReductionStrength.DoubleClickResetsValue = true;
			resources.ApplyResources(this.sldNoiseReductionStrength, "sldNoiseReductionStrength");
			this.sldNoiseReductionStrength.MaxValue = 150F;
			this.sldNoiseReductionStrength.MinValue = 50F;
			this.sldNoiseReductionStrength.Name = "sldNoiseReductionStrength";
			this.sldNoiseReductionStrength.RealTime = false;
			this.sldNoiseReductionStrength.ShowScale = true;
			this.sldNoiseReductionStrength.ShowText = false;
			this.sldNoiseReductionStrength.ShowValueAsFloat = false;
			this.sldNoiseReductionStrength.SliderSize = ZaltaNix.KSlider.ESliderSize.VerySmall;
			this.sldNoiseReductionStrength.SmallValue = 5F;
			this.sldNoiseReductionStrength.SpacingBetweenTextAndSlider = 4;
			this.sldNoiseReductionStrength.TextBoxValueBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
			this.sldNoiseReductionStrength.TextHeight = 15;
			this.sldNoiseReductionStrength.SliderValueChanged += new ZaltaNix.KSlider.SliderValueHandler(this.NoiseSliderValueChanged);
			this.sldNoiseReductionStrength.SliderValueChanging += new ZaltaNix.KSlider.SliderValueHandler(this.NoiseSliderValueChanged);
			// 
			// cbxNoiseReductionSource
			// 
			this.cbxNoiseReductionSource.BackColor = System.Drawing.Color.Transparent;
			this.cbxNoiseReductionSource.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Regular;
			this.cbxNoiseReductionSource.CustomControlSize = Quarevel.Misc.ECustomControlSize.VerySmall;
			this.cbxNoiseReductionSource.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.cbxNoiseReductionSource.DropDownHeight = 160;
			this.cbxNoiseReductionSource.DropDownItemHeight = 15;
			this.cbxNoiseReductionSource.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cbxNoiseReductionSource, "cbxNoiseReductionSource");
			this.cbxNoiseReductionSource.ItemsCanBeChecked = true;
			this.cbxNoiseReductionSource.Name = "cbxNoiseReductionSource";
			// 
			// lblStrengthValue
			// 
			resources.ApplyResources(this.lblStrengthValue, "lblStrengthValue");
			this.lblStrengthValue.Name = "lblStrengthValue";
			// 
			// lblNoiseReductionStrength
			// 
			resources.ApplyResources(this.lblNoiseReductionStrength, "lblNoiseReductionStrength");
			this.lblNoiseReductionStrength.Name = "lblNoiseReductionStrength";
			// 
			// pnlStripByStrip
			// 
			this.pnlStripByStrip.BackColor = System.Drawing.Color.Transparent;
			this.pnlStripByStrip.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Regular;
			this.pnlStripByStrip.Controls.Add(this.lblChkStrip);
			this.pnlStripByStrip.Controls.Add(this.chkStrip);
			this.pnlStripByStrip.ControlType = Quarevel.Misc.ECustomControlType.HorizontalSeparator;
			resources.ApplyResources(this.pnlStripByStrip, "pnlStripByStrip");
			this.pnlStripByStrip.Name = "pnlStripByStrip";
			// 
			// lblChkStrip
			// 
			resources.ApplyResources(this.lblChkStrip, "lblChkStrip");
			this.lblChkStrip.Name = "lblChkStrip";
			// 
			// chkStrip
			// 
			this.chkStrip.BackColor = System.Drawing.Color.Transparent;
			this.chkStrip.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Regular;
			this.chkStrip.CustomControlSize = Quarevel.Misc.ECustomControlSize.VerySmall;
			resources.ApplyResources(this.chkStrip, "chkStrip");
			this.chkStrip.Name = "chkStrip";
			this.chkStrip.UseVisualStyleBackColor = false;
			this.chkStrip.CheckedChanged += new System.EventHandler(this.ChkStripCheckedChanged);
			// 
			// btnOK
			// 
			this.btnOK.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Regular;
			this.btnOK.ControlType = Quarevel.Misc.ECustomControlType.Button30px;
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
			this.btnOK.Click += new System.EventHandler(this.kButtonOk_Click);
			// 
			// pnlRawConvert
			// 
			this.pnlRawConvert.BackColor = System.Drawing.Color.Transparent;
			this.pnlRawConvert.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Regular;
			this.pnlRawConvert.Controls.Add(this.cbxLensList);
			this.pnlRawConvert.Controls.Add(this.lblNotRecognizedLens);
			this.pnlRawConvert.Controls.Add(this.btnLoadLensSample);
			this.pnlRawConvert.Controls.Add(this.lblGetLensList);
			this.pnlRawConvert.Controls.Add(this.chkLensCorrection);
			this.pnlRawConvert.Controls.Add(this.lblRawConversion);
			this.pnlRawConvert.Controls.Add(this.cbxRGB);
			this.pnlRawConvert.Controls.Add(this.lblColors);
			this.pnlRawConvert.Controls.Add(this.btnPreview);
			this.pnlRawConvert.Controls.Add(this.txtTemperature);
			this.pnlRawConvert.Controls.Add(this.cbxWhiteBalance);
			this.pnlRawConvert.Controls.Add(this.lblWhiteBalance);
			this.pnlRawConvert.ControlType = Quarevel.Misc.ECustomControlType.Plate;
			resources.ApplyResources(this.pnlRawConvert, "pnlRawConvert");
			this.pnlRawConvert.Name = "pnlRawConvert";
			// 
			// cbxLensList
			// 
			this.cbxLensList.BackColor = System.Drawing.Color.Transparent;
			this.cbxLensList.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Regular;
			this.cbxLensList.CustomControlSize = Quarevel.Misc.ECustomControlSize.VerySmall;
			this.cbxLensList.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.cbxLensList.DropDownHeight = 160;
			this.cbxLensList.DropDownItemHeight = 15;
			this.cbxLensList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbxLensList.DropDownWidth = 380;
			resources.ApplyResources(this.cbxLensList, "cbxLensList");
			this.cbxLensList.ItemsCanBeChecked = true;
			this.cbxLensList.Name = "cbxLensList";
			// 
			// lblNotRecognizedLens
			// 
			resources.ApplyResources(this.lblNotRecognizedLens, "lblNotRecognizedLens");
			this.lblNotRecognizedLens.Name = "lblNotRecognizedLens";
			// 
			// btnLoadLensSample
			// 
			this.btnLoadLensSample.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Regular;
			this.btnLoadLensSample.ControlType = Quarevel.Misc.ECustomControlType.BackPlate;
			resources.ApplyResources(this.btnLoadLensSample, "btnLoadLensSample");
			this.btnLoadLensSample.Icon = null;
			this.btnLoadLensSample.IsExpanded = false;
			this.btnLoadLensSample.IsFlatButton = false;
			this.btnLoadLensSample.IsPushButton = false;
			this.btnLoadLensSample.IsSelectePushButton = true;
			this.btnLoadLensSample.IsToggleButton = false;
			this.btnLoadLensSample.IsToggled = false;
			this.btnLoadLensSample.Name = "btnLoadLensSample";
			this.btnLoadLensSample.PushButtonFace = null;
			// 
			// lblGetLensList
			// 
			resources.ApplyResources(this.lblGetLensList, "lblGetLensList");
			this.lblGetLensList.Name = "lblGetLensList";
			// 
			// chkLensCorrection
			// 
			this.chkLensCorrection.BackColor = System.Drawing.Color.Transparent;
			this.chkLensCorrection.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Regular;
			this.chkLensCorrection.CustomControlSize = Quarevel.Misc.ECustomControlSize.VerySmall;
			resources.ApplyResources(this.chkLensCorrection, "chkLensCorrection");
			this.chkLensCorrection.Name = "chkLensCorrection";
			this.chkLensCorrection.UseVisualStyleBackColor = false;
			// 
			// lblRawConversion
			// 
			resources.ApplyResources(this.lblRawConversion, "lblRawConversion");
			this.lblRawConversion.Name = "lblRawConversion";
			// 
			// cbxRGB
			// 
			this.cbxRGB.BackColor = System.Drawing.Color.Transparent;
			this.cbxRGB.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Regular;
			this.cbxRGB.CustomControlSize = Quarevel.Misc.ECustomControlSize.VerySmall;
			this.cbxRGB.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.cbxRGB.DropDownHeight = 160;
			this.cbxRGB.DropDownItemHeight = 15;
			this.cbxRGB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cbxRGB, "cbxRGB");
			this.cbxRGB.ItemsCanBeChecked = true;
			this.cbxRGB.Name = "cbxRGB";
			// 
			// lblColors
			// 
			resources.ApplyResources(this.lblColors, "lblColors");
			this.lblColors.Name = "lblColors";
			// 
			// btnPreview
			// 
			this.btnPreview.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Regular;
			this.btnPreview.ControlType = Quarevel.Misc.ECustomControlType.BackPlate;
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
			this.btnPreview.Click += new System.EventHandler(this.ButtonPreviewSampleClick);
			// 
			// txtTemperature
			// 
			this.txtTemperature.BackColor = System.Drawing.SystemColors.Window;
			this.txtTemperature.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.txtTemperature, "txtTemperature");
			this.txtTemperature.ForeColor = System.Drawing.SystemColors.WindowText;
			this.txtTemperature.Name = "txtTemperature";
			// 
			// cbxWhiteBalance
			// 
			this.cbxWhiteBalance.BackColor = System.Drawing.Color.Transparent;
			this.cbxWhiteBalance.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Regular;
			this.cbxWhiteBalance.CustomControlSize = Quarevel.Misc.ECustomControlSize.VerySmall;
			this.cbxWhiteBalance.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.cbxWhiteBalance.DropDownHeight = 160;
			this.cbxWhiteBalance.DropDownItemHeight = 15;
			this.cbxWhiteBalance.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cbxWhiteBalance, "cbxWhiteBalance");
			this.cbxWhiteBalance.ItemsCanBeChecked = true;
			this.cbxWhiteBalance.Name = "cbxWhiteBalance";
			this.cbxWhiteBalance.SelectedIndexChanged += new System.EventHandler(this.WhiteBalanceSelectedIndexChanged);
			// 
			// lblWhiteBalance
			// 
			resources.ApplyResources(this.lblWhiteBalance, "lblWhiteBalance");
			this.lblWhiteBalance.Name = "lblWhiteBalance";
			// 
			// pnlEVSpacing
			// 
			this.pnlEVSpacing.BackColor = System.Drawing.Color.Transparent;
			this.pnlEVSpacing.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Regular;
			this.pnlEVSpacing.Controls.Add(this.lblForceEV);
			this.pnlEVSpacing.Controls.Add(this.cbxEV);
			this.pnlEVSpacing.Controls.Add(this.chkForceEV);
			this.pnlEVSpacing.Controls.Add(this.rbnForceEvAlways);
			this.pnlEVSpacing.Controls.Add(this.rbnForceEvIfNoExif);
			this.pnlEVSpacing.ControlType = Quarevel.Misc.ECustomControlType.Plate;
			resources.ApplyResources(this.pnlEVSpacing, "pnlEVSpacing");
			this.pnlEVSpacing.Name = "pnlEVSpacing";
			// 
			// lblForceEV
			// 
			resources.ApplyResources(this.lblForceEV, "lblForceEV");
			this.lblForceEV.Name = "lblForceEV";
			// 
			// cbxEV
			// 
			this.cbxEV.BackColor = System.Drawing.Color.Transparent;
			this.cbxEV.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Regular;
			this.cbxEV.CustomControlSize = Quarevel.Misc.ECustomControlSize.VerySmall;
			this.cbxEV.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.cbxEV.DropDownHeight = 120;
			this.cbxEV.DropDownItemHeight = 15;
			this.cbxEV.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cbxEV, "cbxEV");
			this.cbxEV.ItemsCanBeChecked = true;
			this.cbxEV.Name = "cbxEV";
			// 
			// chkForceEV
			// 
			this.chkForceEV.BackColor = System.Drawing.Color.Transparent;
			this.chkForceEV.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Regular;
			this.chkForceEV.CustomControlSize = Quarevel.Misc.ECustomControlSize.VerySmall;
			resources.ApplyResources(this.chkForceEV, "chkForceEV");
			this.chkForceEV.Name = "chkForceEV";
			this.chkForceEV.UseVisualStyleBackColor = false;
			this.chkForceEV.CheckedChanged += new System.EventHandler(this.ForceEvCheckedChanged);
			// 
			// rbnForceEvAlways
			// 
			this.rbnForceEvAlways.BackColor = System.Drawing.Color.Transparent;
			this.rbnForceEvAlways.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Regular;
			resources.ApplyResources(this.rbnForceEvAlways, "rbnForceEvAlways");
			this.rbnForceEvAlways.Name = "rbnForceEvAlways";
			this.rbnForceEvAlways.Tag = "1";
			this.rbnForceEvAlways.UseVisualStyleBackColor = false;
			// 
			// rbnForceEvIfNoExif
			// 
			this.rbnForceEvIfNoExif.BackColor = System.Drawing.Color.Transparent;
			this.rbnForceEvIfNoExif.Checked = true;
			this.rbnForceEvIfNoExif.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Regular;
			resources.ApplyResources(this.rbnForceEvIfNoExif, "rbnForceEvIfNoExif");
			this.rbnForceEvIfNoExif.Name = "rbnForceEvIfNoExif";
			this.rbnForceEvIfNoExif.TabStop = true;
			this.rbnForceEvIfNoExif.Tag = "1";
			this.rbnForceEvIfNoExif.UseVisualStyleBackColor = false;
			// 
			// BatchSettingsForm
			// 
			this.AcceptButton = this.btnOK;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
			this.Controls.Add(this.roundedPanelBatchProcessing);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "BatchSettingsForm";
			this.PreviousLocation = new System.Drawing.Point(15, -34);
			this.WindowMoveOffsetX = 15;
			this.WindowMoveOffsetY = -21;
			this.Load += new System.EventHandler(this.BatchSettingsForm_Load);
			this.roundedPanelBatchProcessing.ResumeLayout(false);
			this.pnlReduceCA.ResumeLayout(false);
			this.pnlReduceCA.PerformLayout();
			this.pnlSaveAlignedOutput.ResumeLayout(false);
			this.pnlDeghosting.ResumeLayout(false);
			this.pnlAlignment.ResumeLayout(false);
			this.pnlReduceNoise.ResumeLayout(false);
			this.pnlStripByStrip.ResumeLayout(false);
			this.pnlStripByStrip.PerformLayout();
			this.pnlRawConvert.ResumeLayout(false);
			this.pnlRawConvert.PerformLayout();
			this.pnlEVSpacing.ResumeLayout(false);
			this.pnlEVSpacing.PerformLayout();
			this.ResumeLayout(false);

		}
		private void kButtonOk_Click(object sender, System.EventArgs e) {
			SaveStickySettings();
			Close();
		}

		private void kButtonCancel_Click(object sender, System.EventArgs e) {
			Close();
		}

		private void GhostingCheckedChanged(object sender, EventArgs e) {
		}

		private void ForceEvCheckedChanged(object sender, EventArgs e) {
			this.rbnForceEvIfNoExif.Enabled = this.cbxEV.Enabled = this.rbnForceEvAlways.Enabled = this.chkForceEV.Checked;
		}

		private EWhiteBalance CurrentBalance {
			get {
				if (cbxWhiteBalance.SelectedIndex >= 0) {
					return WhiteBalanceValues[cbxWhiteBalance.SelectedIndex];
				} else { return WhiteBalanceValues[0];/* We default to AsShot, the first*/ }
			}
			set {
				for (int i = 0; i < WhiteBalanceValues.Length; i++) {
					if (WhiteBalanceValues[i] == value) {
						cbxWhiteBalance.SelectedIndex = i; break;
					}
				}
			}
		}

		private int Temperature {
			get {
				int val = 0;
				EWhiteBalance cb = CurrentBalance;
				if (cb == EWhiteBalance.AsShot) {
					val = 0;
				} else if (cb == EWhiteBalance.Auto) {
					val = -1;
				} else {
					try {
						val = int.Parse(this.txtTemperature.Text);
					} catch (FormatException) {
						val = 0;
					}
				}
				return val;
			}
			set {
				if (value > 0) {
					this.txtTemperature.Text = value.ToString();
				} else {
					this.txtTemperature.Text = "";
				}
			}
		}

		private void WhiteBalanceSelectedIndexChanged(object sender, System.EventArgs e) {
			EWhiteBalance curBalance = CurrentBalance;
			if (curBalance != EWhiteBalance.Custom) {
				Temperature = (int)curBalance;
				this.txtTemperature.Enabled = false;
			} else {
				this.txtTemperature.Text = "6500";
				this.txtTemperature.Enabled = true;
			}
		}

		private void AfficheWB(int valTemperature) {
			int index = 0;

			if (valTemperature > 0) {
				switch (valTemperature) {
				case 5500:
					index = 2;		// Do not change these values!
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
					this.txtTemperature.Enabled = true;
					break;
				}
				this.txtTemperature.Text = valTemperature.ToString();
			} else {
				if (valTemperature == 0) {
					index = 0;
				}
				if (valTemperature == -1) {
					index = 1;
				}
			}

			cbxWhiteBalance.SelectedIndex = index;
			// Selecting Custom writes 6500, so a custom value is written again.
			if (index == 7) {
				this.txtTemperature.Text = valTemperature.ToString();
			}
		}

		private void ButtonPreviewSampleClick(object sender, System.EventArgs e) {
			if (Directory.Exists(RegistryAccess.LastOpenDirectory)) {
				MainForm.Instance.PhotoOpenDialog.InitialPath = RegistryAccess.LastOpenDirectory;
			}

			string filter = MiscUtils.GetFilterString(
																								new string[][] { QuarevelConstants.RawExtensions },
																								new string[] { "RAW" });
			
			var dialog = MainForm.Instance.PhotoOpenDialog;
			dialog.Filter = filter;
			var filenames = dialog.OpenFiles();
			if (filenames == null || filenames.Length == 0) {
				return;
			}

			WhiteBalanceForm wbForm = new WhiteBalanceForm(new PhotoImage(filenames[0], false), Temperature);			
			
			if (wbForm.ShowDialog() == DialogResult.OK) {
				int currentWb = wbForm.GetTemperatureSelected();
				Temperature = currentWb;
				AfficheWB(currentWb);
			}
		}
		
		private void SetLensControlsEnability() {
			bool autoLensCorrection;
			this.lblGetLensList.Enabled = this.btnLoadLensSample.Enabled = this.cbxLensList.Enabled = this.lblNotRecognizedLens.Enabled = autoLensCorrection = this.chkLensCorrection.Checked;
			if (autoLensCorrection) {
				this.cbxLensList.Enabled = this.lblNotRecognizedLens.Enabled = this.cbxLensList.Items != null && this.cbxLensList.Items.Count > 0;
			}
		}

		private void HandleApplyLensCorrectionChanged(object sender, System.EventArgs e) {
			SetLensControlsEnability();
		}

		private void HandleLoadLensSampleClick(object sender, System.EventArgs e) {
			if (Directory.Exists(RegistryAccess.LastOpenDirectory)) {
				MainForm.Instance.PhotoOpenDialog.InitialPath = RegistryAccess.LastOpenDirectory;
			}

			string filter = MiscUtils.GetFilterString(
																								new string[][] { QuarevelConstants.RawExtensions },
																								new string[] { "RAW" });
			
			var dialog = MainForm.Instance.PhotoOpenDialog;
			dialog.Filter = filter;
			var filenames = dialog.OpenFiles();
			if (filenames == null || filenames.Length == 0) {
				return;
			}

			var previewingPhoto = new PhotoImage(filenames[0], false);
			if (!previewingPhoto.IsRaw) {
				return;
			}

			AldeFen.InteropWrapper.LensMatchResult lensMatchResult = previewingPhoto.GetMatchingLenses();
			if (lensMatchResult == null || lensMatchResult.Lenses == null || lensMatchResult.Lenses.Length == 0) {
				return;
			}
			var data = new ArrayList(lensMatchResult.Lenses);
			data.Insert(0, LocalText.TextLensCorrectionSelectCompatible);
			this.cbxLensList.DataSource = data;
			this.SetLensControlsEnability();
		}

		private void SetDeghostingEnability() {
			bool isAutomaticDeghosting = rbnDeghostAutomatic.Checked;
			sldDeghostingStrength.Enabled = cbxDeghostingBaseExposure.Enabled = isAutomaticDeghosting;
			btnLoadMask.Enabled = lblMaskFile.Enabled = lblLoadeMask.Enabled = !isAutomaticDeghosting;
			if (isAutomaticDeghosting && lblErrLoadMask.Visible) {
				//Hide Error load mask if was visible when Automatic ghosting was selected
				lblErrLoadMask.Visible = false;
				lblLoadeMask.Visible = lblMaskFile.Visible = true;
				lblMaskFile.Text = string.Empty;
			}
		}

		private void DeghostingTypeCheckChanged(object sender, System.EventArgs e) {
			SetDeghostingEnability();
		}

		private static bool CheckMaskFileIsIntegre(string maskFile2Load) {
			if (!File.Exists(maskFile2Load))
				return false;
			try {
				int[] x = new int[1], y = new int[1], imgCount = new int[1];
				int res = InteropPM.get_mask_info(maskFile2Load, x, y, imgCount);

				if (res > 0) {
					int width = x[0], height = y[0], nbrImagesUsed = imgCount[0];
					int[] num = new int[nbrImagesUsed], relativeSize = new int[nbrImagesUsed];
					int[] pixelsArray = new int[res * 2];

					res = InteropPM.get_mask_data(maskFile2Load, num, relativeSize, pixelsArray);
				}
				return (res > 0);
			} catch (Exception) {
				return false;
			}
		}

		private void SetMaskFileLabel(string maskFile) {
			this.lblMaskFile.Tag = maskFile;
			this.lblMaskFile.Text = FileUtils.GetFileOnly(maskFile);
		}

		private void ButtonLoadMaskClicked(object sender, EventArgs e) {
			string maskFile2Load = @"D:\Images\Samples\SampleVenice\GhostingMask6.pmdat";
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.DefaultExt = GhostingSelectionForm.MaskFileExtension;
			dlg.Filter = string.Format(LocalText.TextGhostingMaskFileDialogMask, dlg.DefaultExt);
			dlg.FileName = string.Empty;
			dlg.InitialDirectory = string.IsNullOrEmpty(lblMaskFile.Text) ? RegistryAccess.LastOpenDirectory : FileUtils.GetFilePath(lblMaskFile.Text);
			if (!Directory.Exists(dlg.InitialDirectory)) dlg.InitialDirectory = string.Empty;
			if (dlg.ShowDialog() != DialogResult.OK)
				return;
			maskFile2Load = dlg.FileName;
			dlg.Dispose();

			bool isIntegre = CheckMaskFileIsIntegre(maskFile2Load);
			if (isIntegre) {
				SetMaskFileLabel(maskFile2Load);
			} else {
				lblErrLoadMask.Text = LocalText.TextBatchGhostingMaskFileErrorLoad;
				this.lblMaskFile.Tag = this.lblMaskFile.Text = string.Empty;
			}
			lblErrLoadMask.Visible = !isIntegre;
			lblLoadeMask.Visible = lblMaskFile.Visible = isIntegre;

		}

		private void ReduceCACheckedChanged(object sender, EventArgs e) {
		}

		private void roundedPanelBatchProcessing_Paint(object sender, PaintEventArgs e) {
	
		}

		private void ReduceNoiseCheckChanged(object sender, EventArgs e) {
		}

		private void NoiseSliderValueChanged(object obj, SliderArgs args) {
			ShowNRStrengthValue();
		}

		private void ShowNRStrengthValue() {
			this.lblStrengthValue.Text = ((int)(this.sldNoiseReductionStrength.CurrentValue)).ToString() + "%";
		}

		private void ChkStripCheckedChanged(object sender, EventArgs e) {
		}

		private void AlignmentPerspectiveCorrectionCheckedChanged(object sender, EventArgs e) {
		}
	
		private void ShowMaxShiftSliderValue() {
			this.lblAlignmentMaxShiftValue.Text = String.Format("{0:F0}%", this.sldAlignmentMaxShift.CurrentValue);
		}

		private void ShowDeghostingStrengthSliderValue() {
			this.lblDeghostingStrenghValue.Text = String.Format("{0:F0}", this.sldDeghostingStrength.CurrentValue);
		}

		private void AlignmentMaxShiftValueChanged(object obj, SliderArgs args) {
			ShowMaxShiftSliderValue();
		}

		private void DeghostingStrengthChanged(object obj, SliderArgs args) {
			ShowDeghostingStrengthSliderValue();
			this.lblDeghostingDescription.Text = this.GetDeghostingAmountDescriptionLabel();
			this.SetDeghostingDescriptionLocation();
		}

		private void SetDeghostingDescriptionLocation() {
			if (this.sldDeghostingStrength.CurrentValue < 1) {
				// Calm
				this.lblDeghostingDescription.TextAlign = ContentAlignment.TopLeft;
				this.lblDeghostingDescription.Left = this.sldDeghostingStrength.Left;
			} else if (this.sldDeghostingStrength.CurrentValue < 80) {
				this.lblDeghostingDescription.TextAlign = ContentAlignment.TopCenter;

				// Find which one of 5 partions the middle is in
				int gapIndex = (int)(this.sldDeghostingStrength.CurrentValue / 20);
				// Change the position of the middle of the label
				this.lblDeghostingDescription.Left = this.sldDeghostingStrength.Left + (int)(this.sldDeghostingStrength.Width * (gapIndex + 0.5f) / 5f - this.lblDeghostingDescription.Width / 2f);
			} else {
				// Strong
				this.lblDeghostingDescription.TextAlign = ContentAlignment.TopRight;
				this.lblDeghostingDescription.Left = this.sldDeghostingStrength.Right - this.lblDeghostingDescription.Width;
			}
		}

		private string GetDeghostingAmountDescriptionLabel() {
			return MiscUtils.GetDeghostingAmountDescriptionLabel((int)this.sldDeghostingStrength.CurrentValue);
		}
		
		private void BatchSettingsForm_Load(object sender, EventArgs e) {
		}
	}	
}
