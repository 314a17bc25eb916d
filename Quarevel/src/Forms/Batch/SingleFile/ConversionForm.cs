/*
 * Lets the user pick a folder, list its image files and run one batch conversion over them through
 * a single Converter that the form owns. OnLoad restores the paths and, when enabled, the sticky
 * settings. SetSourceFiles then uses SetBatchProperties to derive the conversion type from the
 * checkboxes, lists the files with matching extensions, and calls SetEnability to switch controls
 * on or off. ButtonRunClick fills the converter again, detaches the checkbox handlers and starts
 * the batch; log lines, progress and completion arrive from the converter's thread, and the
 * handlers that touch controls move to the UI thread with Invoke. With pseudo-HDR checked,
 * BatchFinished starts a second phase over phase one's outputs, and only the final stage restores
 * the UI, removes an empty output folder and may write an XMP file. The fields rawEnabled and
 * hasCustomSettings carry state between listing, configuring and finishing.
 */
using System;
using System.Collections;
using System.IO;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

using ZaltaNix;
using Quarevel.Forms.HdrGeneration;
using AldeFen;
using AldeFen.Processing.Batch;
using AldeFen.Processing.Settings;
using Quarevel.Misc;
using Quarevel.Utils;

namespace Quarevel.Forms.Batch.SingleFile
{

    /// <summary>
    /// One Converter instance serves every listing and every run for the form's whole life. Each
    /// call to SetBatchProperties overwrites only the properties it sets, so anything it leaves
    /// alone keeps the value from an earlier run.
    /// </summary>
    public class ConversionForm : QuarevelForm
    {
	    #region Fields

	    /// <summary>
	    /// Read only when Run is pressed, for the suffix and resize values. It is disposed in
	    /// OnClosed.
	    /// </summary>
	    private OutputOptionsForm frmOutputOptionsForm;
	    private ZaltaNix.KComboBox cbxLdrDest;
	    private ZaltaNix.KButton btnCancel;
	    private ZaltaNix.KButton btnRun;
	    private System.ComponentModel.Container components;
	    private System.Windows.Forms.ProgressBar prgLocal;
	    private System.Windows.Forms.ProgressBar prgGlobal;
	    private ZaltaNix.KButton btnStop;
	    private System.Windows.Forms.RichTextBox tbxBatchLog;
	    /// <summary>
	    /// Created in the constructor before InitializeComponent, and its events are subscribed
	    /// there exactly once.
	    /// </summary>
	    private Converter converter;
	    /// <summary>
	    /// The four settings forms are built in the constructor and opened by
	    /// SetCustomSettingsButtonClicked according to the index of cbxProcessingMethod.
	    /// SetBatchProperties reads their CurrentSettings.
	    /// </summary>
	    private BatchProcessingSettingsForm frmDetailsEnhancer;
	    private BatchProcessingSettingsForm frmToneCompressor;
	    private BatchProcessingSettingsForm frmContrastOptimizer;
	    private BatchProcessingSettingsForm frmToneBalancer;
	    /// <summary>
	    /// The SourcePath setter keeps this dialog's SelectedPath in step with the text box, so
	    /// browsing starts at the current folder.
	    /// </summary>
	    private System.Windows.Forms.FolderBrowserDialog dirSource;
	    /// <summary>
	    /// The DestinationPath setter keeps this dialog's SelectedPath in step with the destination
	    /// text box.
	    /// </summary>
	    private System.Windows.Forms.FolderBrowserDialog dirDest;
	    private ZaltaNix.TouchAwareTextBox txtSource;
	    private ZaltaNix.KButton btnSource;
	    private ZaltaNix.KButton btnDest;
	    private ZaltaNix.TouchAwareTextBox txtDest;
	    /// <summary>
	    /// Holds FileItem objects added by SetSourceFiles. Multi-extended selection lets a
	    /// selection restrict the batch to those files.
	    /// </summary>
	    private System.Windows.Forms.ListBox lstSource;
	    private System.Windows.Forms.Label lblSource;
	    private ZaltaNix.RoundedPanel pnlSource;
	    private System.Windows.Forms.Label lblNoteSelectFiles;
	    private System.Windows.Forms.Label lblDest;
	    private ZaltaNix.RoundedPanel pnlDestination;
	    private ZaltaNix.KRadioButton rbnSameAsSource;
	    private ZaltaNix.KRadioButton rbnCustomLocation;
	    private System.Windows.Forms.Label label3;
	    private System.Windows.Forms.NumericUpDown nudJpgQuality;
	    private System.Windows.Forms.Label lblLdrDest;
	    private System.Windows.Forms.Panel pnlLdrDest;
	    private ZaltaNix.KComboBox cbxHdrDest;
	    private System.Windows.Forms.Label lblHdrDest;
	    private ZaltaNix.KCheckBox chkSaveCustomSettingsInXmp;
	    private ZaltaNix.KButton btnOutputOptions;
	    private ZaltaNix.BatchPresetControl presetControl;
	    private ZaltaNix.KComboBox cbxProcessingMethod;
	    private ZaltaNix.KRadioButton rbnUsePreset;
	    private ZaltaNix.KRadioButton rbnUseCustomSettings;
	    private ZaltaNix.KButton btnSetCustomSettings;
	    private System.Windows.Forms.Label lblProcessWith;
	    private ZaltaNix.KCheckBox chkPseudoHdr;
	    private System.Windows.Forms.Label lblRawColorSpace;
	    private System.Windows.Forms.Label lblRawWhiteBalance;
	    private ZaltaNix.KComboBox cbxWB;
	    private ZaltaNix.KComboBox cbxRGB;
	    private System.Windows.Forms.Label lblStrengthValue;
	    private ZaltaNix.KCheckBox chkWatermark;
	    private ZaltaNix.KSlider sldStrength;
	    private System.Windows.Forms.Panel pnlWatermark;
	    private ZaltaNix.KCheckBox chkReduceNoise;
	    private ZaltaNix.KCheckBox chkReduceCA;
	    private System.Windows.Forms.Label lblSaveDestination;
	    private System.Windows.Forms.Label label1;
	    private System.Windows.Forms.Label label2;
	    private ZaltaNix.KComboBox cbxSharpen;
	    private ZaltaNix.KComboBox cbxContrast;
	    private System.Windows.Forms.Label label7;
	    private System.Windows.Forms.Label label9;
	    private ZaltaNix.RoundedPanel pnlBatchLogBorder;
	    private ZaltaNix.KCheckBox chkLensCorrection;

	    /// <summary>
	    /// Written by SetBatchProperties: true in custom-settings mode and false in preset mode.
	    /// BatchFinished reads it to decide whether an XMP file may be written.
	    /// </summary>
	    private bool hasCustomSettings;
	    /// <summary>
	    /// Recomputed by every successful SetSourceFiles and read by SetEnability.
	    /// </summary>
	    private bool rawEnabled;
	    private bool tcEnabled = true;

	    #endregion

	    #region Calculated Properties

	    #region convType stuff

	    /// <summary>
	    /// Parallel to BitDepthsImageToLdr and to the five items of cbxLdrDest. Reordering either
	    /// the arrays or the combo items changes what gets written.
	    /// </summary>
	    private readonly EImageFormatType[] TypesImageToLdr
				    = {	EImageFormatType.Tiff,
        				EImageFormatType.Tiff,
        				EImageFormatType.Jpg,
        				EImageFormatType.Png,
        				EImageFormatType.Png,
    				    };
	    /// <summary>
	    /// Row by row with TypesImageToLdr, for example index 0 gives Tiff at 16 bits, index 2
	    /// gives Jpg at 8 bits and index 3 gives Png at 16 bits.
	    /// </summary>
	    private readonly int[] BitDepthsImageToLdr
				    = {	16,
        				8,
        				8,
        				16,
        				8,
    				    };

	    /// <summary>
	    /// Parallel to BitDepthsImageToHdr and to the three items of cbxHdrDest.
	    /// </summary>
	    private readonly EImageFormatType[] TypesImageToHdr
				    = {	EImageFormatType.HdrExr,
        				EImageFormatType.HdrHdr16,
        				EImageFormatType.HdrHdr32,
    				    };
	    /// <summary>
	    /// Index 1 gives HdrHdr16 with 16 bits, while both other rows use 32 bits.
	    /// </summary>
	    private readonly int[] BitDepthsImageToHdr
				    = {	32,
        				16,
        				32,
    				    };
	    /// <summary>
	    /// With nothing selected (index -1), the first table entry is used.
	    /// </summary>
	    public EImageFormatType TypeImageToLdr
	    {
		    get
		    {
			    if (cbxLdrDest.SelectedIndex < 0)
			    {
				    return TypesImageToLdr[0];
			    }
			    else
			    {
				    // Any index past the fifth table entry would throw IndexOutOfRangeException,
				    // so items must not be added to cbxLdrDest without extending both tables.
				    return TypesImageToLdr[cbxLdrDest.SelectedIndex];
			    }
		    }
	    }
	    /// <summary>
	    /// Uses the same index as TypeImageToLdr, so format and bit depth always come from the same
	    /// row.
	    /// </summary>
	    public int BitDepthImageToLdr
	    {
		    get
		    {
			    if (cbxLdrDest.SelectedIndex < 0)
			    {
				    return BitDepthsImageToLdr[0];
			    }
			    else
			    {
				    return BitDepthsImageToLdr[cbxLdrDest.SelectedIndex];
			    }
		    }
	    }

	    /// <summary>
	    /// Same fallback as TypeImageToLdr: with index -1 the result is HdrExr, the first row.
	    /// </summary>
	    public EImageFormatType TypeImageToHdr
	    {
		    get
		    {
			    if (cbxHdrDest.SelectedIndex < 0)
			    {
				    return TypesImageToHdr[0];
			    }
			    else
			    {
				    return TypesImageToHdr[cbxHdrDest.SelectedIndex];
			    }
		    }
	    }
	    /// <summary>
	    /// With index -1 this gives 32, the bit depth of the first row.
	    /// </summary>
	    public int BitDepthImageToHdr
	    {
		    get
		    {
			    if (cbxHdrDest.SelectedIndex < 0)
			    {
				    return BitDepthsImageToHdr[0];
			    }
			    else
			    {
				    return BitDepthsImageToHdr[cbxHdrDest.SelectedIndex];
			    }
		    }
	    }
	    #endregion convType stuff

	    #region Source

	    /// <summary>
	    /// An empty or missing folder falls back to Documents. In same-as-source mode the
	    /// destination follows.
	    /// </summary>
	    public string SourcePath
	    {
		    get
		    {
			    return txtSource.Text;
		    }
		    set
		    {
			    string path = value;

			    if (path == "")
			    {
				    path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			    }

			    // A null value is not replaced above and makes DirectoryInfo throw, as does a
			    // malformed path; OnLoad wraps its calls in try/catch for that reason.
			    DirectoryInfo dir = new DirectoryInfo(path);
			    if (!dir.Exists)
			    {
				    path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			    }

			    // Updated before the text box so the folder dialog opens at the accepted folder.
			    dirSource.SelectedPath = path;
			    txtSource.Text = path;
			    if (rbnSameAsSource.Checked)
			    {
				    // Here the destination becomes the source folder itself.
				    // SetDestinationPathUnderSource, called from SetSourceFiles and
				    // ButtonRunClick, later replaces it with a numbered subfolder.
				    DestinationPath = path;
			    }
		    }
	    }

	    /// <summary>
	    /// The folder restored when custom location is selected again. OnLoad seeds it with the
	    /// source folder, and ButtonDestinationClick replaces it with each browsed folder.
	    /// </summary>
	    private string customPath;
	    public string CustomPath
	    {
		    get
		    {
			    return this.customPath;
		    }
		    set
		    {
			    this.customPath = value;
		    }
	    }

	    #endregion

	    #region Destination

	    /// <summary>
	    /// The converter's OutputPath is copied from this text in SetBatchProperties, so changing
	    /// it between SetBatchProperties and StartBatch does not affect a run.
	    /// </summary>
	    public string DestinationPath
	    {
		    get
		    {
			    return txtDest.Text;
		    }
		    set
		    {
			    string path = value;

			    if (path == "")
			    {
				    path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			    }

				DirectoryInfo dir = new DirectoryInfo(path);

			    if (!dir.Exists && !rbnSameAsSource.Checked)
			    {
				    path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			    }

			    dirDest.SelectedPath = value;
			    txtDest.Text = value;
		    }
	    }

	    #endregion

	    #region Log

	    /// <summary>
	    /// May be called from the converter's thread, and then re-posts itself to the UI thread.
	    /// </summary>
	    private delegate void SetText(string val, Color col);
	    /// <summary>
	    /// Must run on the UI thread for the RichTextBox calls below, which is why the thread check
	    /// comes first.
	    /// </summary>
	    private void SetBatchLog(string val, Color col)
	    {
		    try
		    {
			    if (this.InvokeRequired)
			    {
				    // Invoke is synchronous. The converter thread waits until the UI thread has
				    // appended the line, so lines keep the order in which they were produced.
				    this.Invoke(new SetText(SetBatchLog), new object[] { val, col });
				    return;
			    }
		    }
		    catch (Exception)
		    {
		    }

		    // The range from start to limit is exactly the text just appended, so only that range
		    // gets the requested colour. Color.Empty keeps the default colour.
		    int start = tbxBatchLog.Text.Length;
		    // The first entry gets no leading newline, so the log never starts with a blank line.
		    if (tbxBatchLog.Lines.Length == 0)
		    {
			    tbxBatchLog.AppendText(val);
		    }
		    else
		    {
			    tbxBatchLog.AppendText(Environment.NewLine + val);					
		    }

		    int limit = tbxBatchLog.Text.Length;
		    tbxBatchLog.Focus();
		    Color tmp = tbxBatchLog.SelectionColor;

		    if (col != Color.Empty)
		    {
			    tbxBatchLog.Select(start, limit - start);
			    tbxBatchLog.SelectionColor = col;
		    }

		    // The caret goes back to the end with the earlier colour, so later text does not
		    // inherit the line's colour.
		    tbxBatchLog.Select(limit, 0);
		    tbxBatchLog.SelectionColor = tmp;
		    try
		    {
			    tbxBatchLog.ScrollToCaret();
		    }
		    catch (Exception)
		    {
		    }
	    }
	    /// <summary>
	    /// Appends the text in the box's default colour.
	    /// </summary>
	    private void SetBatchLog(string val)
	    {
		    SetBatchLog(val, Color.Empty);
	    }
	    /// <summary>
	    /// Assigning appends a new line instead of replacing the text. For example, setting "a" and
	    /// then "b" leaves "a", a newline and "b", while the getter returns the whole log.
	    /// </summary>
	    public string BatchLog
	    {
		    get
		    {
			    return tbxBatchLog.Text;
		    }
		    set
		    {
			    SetBatchLog(value);
		    }
	    }

	    /// <summary>
	    /// The getter returns the same full text as BatchLog.
	    /// </summary>
	    public string BatchLogDebug
	    {
		    get
		    {
			    return tbxBatchLog.Text;
		    }
		    set
		    {
		    }
	    }
	    #endregion

	    #endregion

	    #region Global Events

	    /// <summary>
	    /// Local progress only raises BatchProgressedLocally. Global progress is also reported to
	    /// GlobalProgressNotifier.
	    /// </summary>
	    public event QuarevelEvents.BatchProgressNumberHandler 
		    BatchProgressedGlobally;
	    /// <summary>
	    /// Called through BatchProgressedGloballyOccured and BatchProgressedLocallyOccured on
	    /// whatever thread the converter raises from. The handlers attached in the constructor move
	    /// to the UI thread themselves.
	    /// </summary>
	    protected void NotifyProgress(bool local, int curVal, int maxVal)
	    {
		    if (local)
		    {
			    if (BatchProgressedLocally != null)
			    {
				    BatchProgressedLocally(curVal, maxVal);
			    }
		    }
		    else
		    {
			    if (BatchProgressedGlobally != null)
			    {
				    BatchProgressedGlobally(curVal, maxVal);
			    }
			    // Reported even when no handler is attached to BatchProgressedGlobally.
			    GlobalProgressNotifier.Instance.SetTaskProgress(this, curVal, maxVal);
		    }
	    }
	    public event QuarevelEvents.BatchProgressNumberHandler 
		    BatchProgressedLocally;

	    /// <summary>
	    /// Raised once per run from BatchFinished's final branch. In a pseudo-HDR run that is after
	    /// phase two, or after a stopped phase one.
	    /// </summary>
	    public event QuarevelEvents.BatchFinishedHandler 
		    BatchHasFinished;
	    /// <summary>
	    /// Always reports false, whatever the converter passed.
	    /// </summary>
	    private void FireBacthFinished()
	    {
		    if (BatchHasFinished != null)
		    {
			    BatchHasFinished(false);
		    }
	    }

	    #endregion

	    #region Settings Changed Hook
	    /// <summary>
	    /// Must mirror the subscriptions made in the constructor and RegisterSettingsChangedHook.
	    /// An unmatched add makes a handler fire twice. The handlers stay detached from StartBatch
	    /// until BatchFinished.
	    /// </summary>
	    protected void UnregisterSettingsChangedHook()
	    {
		    // Removing a handler that is not attached does nothing, so repeated calls have no
		    // effect beyond the first.
		    chkPseudoHdr.CheckedChanged -= new System.EventHandler(this.PseudoHdrCheckedChanged);
		    rbnUsePreset.CheckedChanged -= new System.EventHandler(this.UsePresetCheckedChanged);
		    chkWatermark.CheckedChanged -= new System.EventHandler(this.WatermarkCheckedChanged);
		    chkReduceNoise.CheckedChanged -= new System.EventHandler(this.ConvertRawCheckedChanged);
		    chkReduceCA.CheckedChanged -= new System.EventHandler(this.ToneMapCheckedChanged);
	    }
	    /// <summary>
	    /// Covers the same five controls as the constructor. btnSetCustomSettings.Click is not part
	    /// of this pair and stays attached while a batch runs.
	    /// </summary>
	    protected void RegisterSettingsChangedHook()
	    {
		    chkPseudoHdr.CheckedChanged += new System.EventHandler(this.PseudoHdrCheckedChanged);
		    rbnUsePreset.CheckedChanged += new System.EventHandler(this.UsePresetCheckedChanged);
		    chkWatermark.CheckedChanged += new System.EventHandler(this.WatermarkCheckedChanged);
		    chkReduceNoise.CheckedChanged += new System.EventHandler(this.ConvertRawCheckedChanged);
		    chkReduceCA.CheckedChanged += new System.EventHandler(this.ToneMapCheckedChanged);
	    }
	    #endregion

	    #region Others

        /// <summary>
        /// Builds the converter, the controls, the event wiring and the hidden settings dialogs.
        /// Values from the registry are applied later, in OnLoad.
        /// </summary>
        public ConversionForm()
        {
			if (RegistryAccess.IsVista)
				EnableCreateParams = false;

			this.FormBorderStyle = FormBorderStyle.None;

			converter = new Converter();

            InitializeComponent();

			// The preset combo gets the same width as btnSetCustomSettings and keeps its own
			// height.
			this.presetControl.PresetComboSize = new Size(
				this.btnSetCustomSettings.Width, 
				this.presetControl.PresetComboSize.Height);

			// These five subscriptions are the set that UnregisterSettingsChangedHook removes and
			// RegisterSettingsChangedHook adds again.
			chkPseudoHdr.CheckedChanged += 
				new System.EventHandler(this.PseudoHdrCheckedChanged);
			rbnUsePreset.CheckedChanged += 
				new System.EventHandler(this.UsePresetCheckedChanged);
			chkWatermark.CheckedChanged += 
				new System.EventHandler(this.WatermarkCheckedChanged);
			chkReduceNoise.CheckedChanged += 
				new System.EventHandler(this.ConvertRawCheckedChanged);
			chkReduceCA.CheckedChanged +=
				new System.EventHandler(this.ToneMapCheckedChanged);

			btnSetCustomSettings.Click += 
				new System.EventHandler(this.SetCustomSettingsButtonClicked);

			// The placeholder item must exist before InitializePresets, and ButtonRunClick checks
			// for it.
			presetControl.AddSelectOneItem = true;
			// Overrides the true value set in InitializeComponent before the presets are loaded.
			presetControl.FusionPresetsEnabled = false;
			presetControl.InitializePresets();
			
			// Resize for HiDPI mode
			if (GraphicsUtils.DpiRatioX > 1d)
			{
				// On scaled displays the current size becomes the maximum, so later scaling cannot
				// widen the combo beyond it.
				presetControl.ComboBoxFilterPresets.MaximumSize = 
					new Size(presetControl.ComboBoxFilterPresets.Width, 
						presetControl.ComboBoxFilterPresets.Height);

				presetControl.ComboBoxFilterPresets.Width = 
					presetControl.ComboBoxFilterPresets.Width;
				presetControl.ComboBoxFilterPresets.DropDownWidth = 
					presetControl.ComboBoxFilterPresets.DropDownWidth;
			}

			// The user cannot type into the log, but SetBatchLog still appends through AppendText,
			// which works on a read-only box.
			tbxBatchLog.ReadOnly = true;

			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			SizeGripStyle = SizeGripStyle.Hide;

			if (RegistryAccess.IsVistaOrGreater)
			{
				borderStyle = this.FormBorderStyle;
			}

			// Must come after InitializeComponent, because it clears and refills combos created
			// there.
			this.InitializeComboBoxes();

			// Only an initial value: SetBatchProperties replaces it before any listing or run.
			converter.ConversionType = EConvertType.Ldr2Ldr;

			// The converter raises these events from its own thread. Each handler path that
			// reaches a control goes through an InvokeRequired check.
			converter.BatchProgressing += 
				new QuarevelEvents.BatchProgressHandler(this.BatchProgressing);

			converter.BatchProgressedGlobally += 
				new QuarevelEvents.BatchProgressNumberHandler(this.BatchProgressedGloballyOccured);
			converter.BatchProgressedLocally += 
				new QuarevelEvents.BatchProgressNumberHandler(this.BatchProgressedLocallyOccured);

			// The form subscribes to its own events, so progress flows from the converter to the
			// relay handlers, then to NotifyProgress, then to these handlers, which set the bars.
			this.BatchProgressedGlobally += 
				new QuarevelEvents.BatchProgressNumberHandler(this.OnBatchProgressedGlobally);
			this.BatchProgressedLocally += 
				new QuarevelEvents.BatchProgressNumberHandler(this.OnBatchProgressedLocally);

			converter.BatchFinished += 
				new QuarevelEvents.BatchFinishedHandler(this.BatchFinished);

			// Both the final value and the in-drag value update the percentage label, so it
			// follows the thumb while dragging.
			sldStrength.SliderValueChanged += 
				new ZaltaNix.KSlider.SliderValueHandler(NoiseSliderValueChanged);
			sldStrength.SliderValueChanging += 
				new ZaltaNix.KSlider.SliderValueHandler(NoiseSliderValueChanged);

			// Links written into the log are opened in Explorer by BatchLogLinkClicked.
			this.tbxBatchLog.LinkClicked += new LinkClickedEventHandler(this.BatchLogLinkClicked);

			// CloseHides keeps each settings form alive between openings, so SetBatchProperties
			// reads the last edited values.
			frmDetailsEnhancer = new BatchProcessingSettingsForm(true, 1);
			frmDetailsEnhancer.CloseHides = true;
			frmDetailsEnhancer.ForceClose = false;
			frmToneCompressor = new BatchProcessingSettingsForm(true, 2);
			frmToneCompressor.CloseHides = true;
			frmToneCompressor.ForceClose = false;
			frmContrastOptimizer = new BatchProcessingSettingsForm(true, 3);
			frmContrastOptimizer.CloseHides = true;
			frmContrastOptimizer.ForceClose = false;
			frmToneBalancer = new BatchProcessingSettingsForm(true, 4);
			frmToneBalancer.CloseHides = true;
			frmToneBalancer.ForceClose = false;
			// Also kept alive on close. OnClosed disposes it.
			frmOutputOptionsForm = new OutputOptionsForm();
			frmOutputOptionsForm.CloseHides = true;
			frmOutputOptionsForm.ForceClose = false;

			// OnLoad reads Enabled to decide whether to hide the watermark panel.
			chkWatermark.Enabled = false;
			// Only with this right is the box both enabled and visible; otherwise OnLoad hides its
			// whole panel.
			if (RegistrationController.CanRemoveWatermarks)
			{
				chkWatermark.Enabled = chkWatermark.Visible = true;
			}
        }

		/// <summary>
		/// Replaces the resource-loaded items of cbxWB, cbxRGB, cbxContrast and cbxSharpen, and
		/// fills cbxProcessingMethod, which has no items from resources.
		/// </summary>
		private void InitializeComboBoxes()
		{
			cbxWB.Items.Clear();
			cbxWB.Items.AddRange(WhiteBalanceHelper.WhiteBalanceTexts);
			// CurrentBalance maps combo indexes straight into WhiteBalanceValues, so the remaining
			// items must keep that order. The last text is never offered.
			cbxWB.Items.RemoveAt(cbxWB.Items.Count - 1);

			cbxRGB.Items.Clear();
			cbxRGB.Items.AddRange(GenerateHdrForm.TextsMenuColorProfile);

			// The order must match cases 0 to 3 in SetBatchProperties and
			// SetCustomSettingsButtonClicked: Details Enhancer, Contrast Optimizer, Tone Balancer,
			// Tone Compressor.
			cbxProcessingMethod.Items.Add(LocalText.TextMethodNameDetailsEnhancer);
			cbxProcessingMethod.Items.Add(LocalText.TextMethodNameContrastOptimizer);
			cbxProcessingMethod.Items.Add(LocalText.TextMethodNameToneBalancer);
			cbxProcessingMethod.Items.Add(LocalText.TextMethodNameToneCompressor);
			cbxProcessingMethod.SelectedIndex = 0;

			cbxContrast.Items.Clear();
			cbxSharpen.Items.Clear();

			ComponentResourceManager resources = new ComponentResourceManager(typeof(OutputOptionsForm));

			// Each list arrives as one '|'-separated string. For example, "A|B|C" splits into
			// three parts, and the loop below adds only A and B.
			string[] Contrasts = LocalText.TextFT_PresetsContrast.Split("|".ToCharArray());
			string[] Sharpenings = LocalText.TextFT_PresetsSharpening.Split("|".ToCharArray());
			string[][] ComboSettingsArray = new string[][]{Contrasts, Sharpenings};
			KComboBox[] ComboArray = new KComboBox[] {cbxContrast, cbxSharpen};
			// Reference labels that every title is measured against. Only the width difference is
			// used, and these strings are never added as items.
			string[] ComboDefaults = new string[] {"Extreme Contrast", "Medium Sharpening"};

			int maxWidth = 0;

			for (int i = 0; i < ComboSettingsArray.Length; i++)
			{
				string[] arrSettings = ComboSettingsArray[i];
				KComboBox combo = ComboArray[i];

				// Graphics from the combo's window handle measures text for that window, and the
				// using block releases it after each combo.
				using (Graphics graphics = Graphics.FromHwnd(combo.Handle))
				{
					int extraWidth = 0; 

					// The last element of each split list is never added.
					for (int j = 0; j < arrSettings.Length - 1; j++)
					{
						string settingsTitle = arrSettings[j];

						// extraWidth ends as the largest positive difference over all titles, or 0
						// when none is wider. For example, differences of -5, 12 and 3 give 12.
						extraWidth = Math.Max(extraWidth, 
							ControlImages.GetTextSizeDifference(graphics, combo.Font, settingsTitle, ComboDefaults[i]));

						combo.Items.Add(new ComboMenuItem(settingsTitle));
					}

					// Both combos get one common width: the widest current width, or the width
					// plus the largest text overflow measured against the reference label.
					maxWidth = Math.Max(combo.Width, maxWidth);
					if (extraWidth > 0)
					{
						maxWidth = Math.Max(maxWidth, combo.Width + extraWidth);
					}
				}
			}

			cbxContrast.Width = maxWidth;
			cbxSharpen.Width = maxWidth;

			// Selecting index 0 needs at least one item per combo, which means each source string
			// must have at least two parts; otherwise SelectedIndex throws
			// ArgumentOutOfRangeException.
			cbxContrast.SelectedIndex = 0;
			cbxSharpen.SelectedIndex = 0;
		}

		/// <summary>
		/// When nothing is selected, or on setting a value not found among the combo's indexes,
		/// index 0 is used.
		/// </summary>
		private EWhiteBalance CurrentBalance
		{
			get
			{
				if (cbxWB.SelectedIndex >= 0)
				{
					return GenerateHdrForm.WhiteBalanceValues[cbxWB.SelectedIndex];
				}
				else
				{
					return GenerateHdrForm.WhiteBalanceValues[0];
				}
			}
			set
			{
				// The loop is bounded by the combo's item count, so WhiteBalanceValues must have
				// at least that many entries.
				for (int i = 0; i < cbxWB.Items.Count; i++)
				{
					// If a value occurs twice, the first matching index is selected.
					if (GenerateHdrForm.WhiteBalanceValues[i] == value)
					{
						cbxWB.SelectedIndex = i;
						return;
					}
				}

				cbxWB.SelectedIndex = 0;
			}
		}

        /// <summary>
        /// Disposes the components container when it exists, then lets the base class dispose the
        /// form and its child controls.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if ( disposing && components != null )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }
		

        /// <summary>
        /// Creates every control, applies text, positions and sizes from the form's resources, and
        /// adds the controls with layout suspended until all are in place. It checks
        /// rbnSameAsSource and rbnUsePreset by default and starts nudJpgQuality at 80.
        /// DestinationTypeCheckChanged is hooked to both destination radio buttons, and both format
        /// combos call SetEnability on a change. The items it loads into cbxWB, cbxRGB, cbxContrast
        /// and cbxSharpen are replaced by InitializeComboBoxes, and AddSelectOneItem and
        /// FusionPresetsEnabled are overridden by the constructor.
        /// </summary>
        private void InitializeComponent()
        {
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ConversionForm));
			this.presetControl = new ZaltaNix.BatchPresetControl();
			this.cbxLdrDest = new ZaltaNix.KComboBox();
			this.btnCancel = new ZaltaNix.KButton();
			this.btnRun = new ZaltaNix.KButton();
			this.prgLocal = new System.Windows.Forms.ProgressBar();
			this.prgGlobal = new System.Windows.Forms.ProgressBar();
			this.btnStop = new ZaltaNix.KButton();
			this.tbxBatchLog = new System.Windows.Forms.RichTextBox();
			this.txtSource = new ZaltaNix.TouchAwareTextBox();
			this.btnSource = new ZaltaNix.KButton();
			this.btnDest = new ZaltaNix.KButton();
			this.txtDest = new ZaltaNix.TouchAwareTextBox();
			this.lstSource = new System.Windows.Forms.ListBox();
			this.lblSource = new System.Windows.Forms.Label();
			this.pnlSource = new ZaltaNix.RoundedPanel();
			this.chkLensCorrection = new ZaltaNix.KCheckBox();
			this.lblRawWhiteBalance = new System.Windows.Forms.Label();
			this.cbxRGB = new ZaltaNix.KComboBox();
			this.cbxWB = new ZaltaNix.KComboBox();
			this.lblRawColorSpace = new System.Windows.Forms.Label();
			this.lblNoteSelectFiles = new System.Windows.Forms.Label();
			this.lblDest = new System.Windows.Forms.Label();
			this.pnlDestination = new ZaltaNix.RoundedPanel();
			this.lblSaveDestination = new System.Windows.Forms.Label();
			this.pnlLdrDest = new System.Windows.Forms.Panel();
			this.chkSaveCustomSettingsInXmp = new ZaltaNix.KCheckBox();
			this.cbxHdrDest = new ZaltaNix.KComboBox();
			this.lblHdrDest = new System.Windows.Forms.Label();
			this.lblLdrDest = new System.Windows.Forms.Label();
			this.nudJpgQuality = new System.Windows.Forms.NumericUpDown();
			this.label3 = new System.Windows.Forms.Label();
			this.chkPseudoHdr = new ZaltaNix.KCheckBox();
			this.rbnCustomLocation = new ZaltaNix.KRadioButton();
			this.rbnSameAsSource = new ZaltaNix.KRadioButton();
			this.btnOutputOptions = new ZaltaNix.KButton();
			this.dirSource = new System.Windows.Forms.FolderBrowserDialog();
			this.dirDest = new System.Windows.Forms.FolderBrowserDialog();
			this.cbxProcessingMethod = new ZaltaNix.KComboBox();
			this.rbnUsePreset = new ZaltaNix.KRadioButton();
			this.rbnUseCustomSettings = new ZaltaNix.KRadioButton();
			this.btnSetCustomSettings = new ZaltaNix.KButton();
			this.lblProcessWith = new System.Windows.Forms.Label();
			this.lblStrengthValue = new System.Windows.Forms.Label();
			this.chkWatermark = new ZaltaNix.KCheckBox();
			this.sldStrength = new ZaltaNix.KSlider();
			this.pnlWatermark = new System.Windows.Forms.Panel();
			this.chkReduceNoise = new ZaltaNix.KCheckBox();
			this.chkReduceCA = new ZaltaNix.KCheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.cbxSharpen = new ZaltaNix.KComboBox();
			this.cbxContrast = new ZaltaNix.KComboBox();
			this.label7 = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.pnlBatchLogBorder = new ZaltaNix.RoundedPanel();
			this.presetControl.SuspendLayout();
			this.pnlSource.SuspendLayout();
			this.pnlDestination.SuspendLayout();
			this.pnlLdrDest.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudJpgQuality)).BeginInit();
			this.pnlWatermark.SuspendLayout();
			this.pnlBatchLogBorder.SuspendLayout();
			this.SuspendLayout();
			// 
			// presetControl
			// 
			this.presetControl.AddSelectOneItem = false;
			this.presetControl.BackColor = System.Drawing.Color.Transparent;
			// 
			// 
			// 
			this.presetControl.ComboBoxFilterPresets.BackColor = System.Drawing.Color.Transparent;
			this.presetControl.ComboBoxFilterPresets.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Light;
			this.presetControl.ComboBoxFilterPresets.CustomControlSize = Quarevel.Misc.ECustomControlSize.Large;
			this.presetControl.ComboBoxFilterPresets.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.presetControl.ComboBoxFilterPresets.DropDownHeight = 300;
			this.presetControl.ComboBoxFilterPresets.DropDownItemHeight = 18;
			this.presetControl.ComboBoxFilterPresets.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.presetControl.ComboBoxFilterPresets.DropDownWidth = 148;
			resources.ApplyResources(this.presetControl.ComboBoxFilterPresets, "presetControl.ComboBoxFilterPresets");
			this.presetControl.ComboBoxFilterPresets.ItemsCanBeChecked = true;
			this.presetControl.ComboBoxFilterPresets.Name = "ComboBoxFilterPresets";
			// 
			// 
			// 
			resources.ApplyResources(this.presetControl.ComboBoxPresetsList, "presetControl.ComboBoxPresets");
			this.presetControl.ComboBoxPresetsList.Name = "ComboBoxPresets";
			resources.ApplyResources(this.presetControl, "presetControl");
			this.presetControl.FusionPresetsEnabled = true;
			// 
			// 
			// 
			this.presetControl.LabelFilterPresets.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.presetControl.LabelFilterPresets, "presetControl.LabelFilterPresets");
			this.presetControl.LabelFilterPresets.Name = "LabelFilterPresets";
			this.presetControl.Name = "presetControl";
			this.presetControl.SelectedName = null;
			// 
			// cbxLdrDest
			// 
			this.cbxLdrDest.BackColor = System.Drawing.Color.Transparent;
			this.cbxLdrDest.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Light;
			this.cbxLdrDest.CustomControlSize = Quarevel.Misc.ECustomControlSize.Large;
			this.cbxLdrDest.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.cbxLdrDest.DropDownHeight = 200;
			this.cbxLdrDest.DropDownItemHeight = 18;
			this.cbxLdrDest.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cbxLdrDest, "cbxLdrDest");
			this.cbxLdrDest.Items.AddRange(new object[] {
            resources.GetString("cbxLdrDest.Items"),
            resources.GetString("cbxLdrDest.Items1"),
            resources.GetString("cbxLdrDest.Items2"),
            resources.GetString("cbxLdrDest.Items3"),
            resources.GetString("cbxLdrDest.Items4")});
			this.cbxLdrDest.ItemsCanBeChecked = true;
			this.cbxLdrDest.Name = "cbxLdrDest";
			this.cbxLdrDest.SelectedIndexChanged += new System.EventHandler(this.cbxLdrDest_SelectedIndexChanged);
			// 
			// btnCancel
			// 
			this.btnCancel.BackColor = System.Drawing.Color.Transparent;
			this.btnCancel.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Light;
			this.btnCancel.ControlType = Quarevel.Misc.ECustomControlType.MenuButton;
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
			this.btnCancel.UseVisualStyleBackColor = false;
			this.btnCancel.Click += new System.EventHandler(this.ButtonCancelClick);
			// 
			// btnRun
			// 
			this.btnRun.BackColor = System.Drawing.Color.Transparent;
			this.btnRun.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Light;
			this.btnRun.ControlType = Quarevel.Misc.ECustomControlType.ActionButton;
			resources.ApplyResources(this.btnRun, "btnRun");
			this.btnRun.Icon = null;
			this.btnRun.IsExpanded = false;
			this.btnRun.IsFlatButton = false;
			this.btnRun.IsPushButton = false;
			this.btnRun.IsSelectePushButton = true;
			this.btnRun.IsToggleButton = false;
			this.btnRun.IsToggled = false;
			this.btnRun.Name = "btnRun";
			this.btnRun.PushButtonFace = null;
			this.btnRun.UseVisualStyleBackColor = false;
			this.btnRun.Click += new System.EventHandler(this.ButtonRunClick);
			// 
			// prgLocal
			// 
			resources.ApplyResources(this.prgLocal, "prgLocal");
			this.prgLocal.Name = "prgLocal";
			// 
			// prgGlobal
			// 
			resources.ApplyResources(this.prgGlobal, "prgGlobal");
			this.prgGlobal.Name = "prgGlobal";
			// 
			// btnStop
			// 
			this.btnStop.BackColor = System.Drawing.Color.Transparent;
			this.btnStop.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Light;
			this.btnStop.ControlType = Quarevel.Misc.ECustomControlType.MenuButton;
			resources.ApplyResources(this.btnStop, "btnStop");
			this.btnStop.Icon = null;
			this.btnStop.IsExpanded = false;
			this.btnStop.IsFlatButton = false;
			this.btnStop.IsPushButton = false;
			this.btnStop.IsSelectePushButton = true;
			this.btnStop.IsToggleButton = false;
			this.btnStop.IsToggled = false;
			this.btnStop.Name = "btnStop";
			this.btnStop.PushButtonFace = null;
			this.btnStop.UseVisualStyleBackColor = false;
			this.btnStop.Click += new System.EventHandler(this.ButtonStopClick);
			// 
			// tbxBatchLog
			// 
			this.tbxBatchLog.BackColor = System.Drawing.Color.White;
			this.tbxBatchLog.BorderStyle = System.Windows.Forms.BorderStyle.None;
			resources.ApplyResources(this.tbxBatchLog, "tbxBatchLog");
			this.tbxBatchLog.Name = "tbxBatchLog";
			// 
			// txtSource
			// 
			this.txtSource.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.txtSource, "txtSource");
			this.txtSource.Name = "txtSource";
			this.txtSource.ReadOnly = true;
			// 
			// btnSource
			// 
			this.btnSource.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Light;
			this.btnSource.ControlType = Quarevel.Misc.ECustomControlType.MenuDropButton;
			resources.ApplyResources(this.btnSource, "btnSource");
			this.btnSource.Icon = null;
			this.btnSource.IsExpanded = false;
			this.btnSource.IsFlatButton = false;
			this.btnSource.IsPushButton = false;
			this.btnSource.IsSelectePushButton = true;
			this.btnSource.IsToggleButton = false;
			this.btnSource.IsToggled = false;
			this.btnSource.Name = "btnSource";
			this.btnSource.PushButtonFace = null;
			this.btnSource.Click += new System.EventHandler(this.ButtonSourceClick);
			// 
			// btnDest
			// 
			this.btnDest.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Light;
			this.btnDest.ControlType = Quarevel.Misc.ECustomControlType.MenuDropButton;
			resources.ApplyResources(this.btnDest, "btnDest");
			this.btnDest.Icon = null;
			this.btnDest.IsExpanded = false;
			this.btnDest.IsFlatButton = false;
			this.btnDest.IsPushButton = false;
			this.btnDest.IsSelectePushButton = true;
			this.btnDest.IsToggleButton = false;
			this.btnDest.IsToggled = false;
			this.btnDest.Name = "btnDest";
			this.btnDest.PushButtonFace = null;
			this.btnDest.Click += new System.EventHandler(this.ButtonDestinationClick);
			// 
			// txtDest
			// 
			this.txtDest.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.txtDest, "txtDest");
			this.txtDest.Name = "txtDest";
			this.txtDest.ReadOnly = true;
			// 
			// lstSource
			// 
			this.lstSource.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.lstSource, "lstSource");
			this.lstSource.Name = "lstSource";
			this.lstSource.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			// 
			// lblSource
			// 
			resources.ApplyResources(this.lblSource, "lblSource");
			this.lblSource.Name = "lblSource";
			// 
			// pnlSource
			// 
			this.pnlSource.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
			this.pnlSource.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Light;
			this.pnlSource.Controls.Add(this.chkLensCorrection);
			this.pnlSource.Controls.Add(this.lblRawWhiteBalance);
			this.pnlSource.Controls.Add(this.cbxRGB);
			this.pnlSource.Controls.Add(this.cbxWB);
			this.pnlSource.Controls.Add(this.lblRawColorSpace);
			this.pnlSource.Controls.Add(this.lblNoteSelectFiles);
			this.pnlSource.Controls.Add(this.btnSource);
			this.pnlSource.Controls.Add(this.txtSource);
			this.pnlSource.Controls.Add(this.lstSource);
			this.pnlSource.ControlType = Quarevel.Misc.ECustomControlType.StaticLabel;
			resources.ApplyResources(this.pnlSource, "pnlSource");
			this.pnlSource.Name = "pnlSource";
			// 
			// chkLensCorrection
			// 
			this.chkLensCorrection.BackColor = System.Drawing.Color.Transparent;
			this.chkLensCorrection.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Light;
			this.chkLensCorrection.CustomControlSize = Quarevel.Misc.ECustomControlSize.Small;
			resources.ApplyResources(this.chkLensCorrection, "chkLensCorrection");
			this.chkLensCorrection.Name = "chkLensCorrection";
			this.chkLensCorrection.UseVisualStyleBackColor = false;
			// 
			// lblRawWhiteBalance
			// 
			this.lblRawWhiteBalance.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblRawWhiteBalance, "lblRawWhiteBalance");
			this.lblRawWhiteBalance.Name = "lblRawWhiteBalance";
			// 
			// cbxRGB
			// 
			this.cbxRGB.BackColor = System.Drawing.Color.Transparent;
			this.cbxRGB.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Light;
			this.cbxRGB.CustomControlSize = Quarevel.Misc.ECustomControlSize.Large;
			this.cbxRGB.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.cbxRGB.DropDownHeight = 200;
			this.cbxRGB.DropDownItemHeight = 18;
			this.cbxRGB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cbxRGB, "cbxRGB");
			this.cbxRGB.Items.AddRange(new object[] {
            resources.GetString("cbxRGB.Items"),
            resources.GetString("cbxRGB.Items1"),
            resources.GetString("cbxRGB.Items2")});
			this.cbxRGB.ItemsCanBeChecked = true;
			this.cbxRGB.Name = "cbxRGB";
			// 
			// cbxWB
			// 
			this.cbxWB.BackColor = System.Drawing.Color.Transparent;
			this.cbxWB.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Light;
			this.cbxWB.CustomControlSize = Quarevel.Misc.ECustomControlSize.Large;
			this.cbxWB.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.cbxWB.DropDownHeight = 200;
			this.cbxWB.DropDownItemHeight = 18;
			this.cbxWB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cbxWB, "cbxWB");
			this.cbxWB.Items.AddRange(new object[] {
            resources.GetString("cbxWB.Items"),
            resources.GetString("cbxWB.Items1"),
            resources.GetString("cbxWB.Items2")});
			this.cbxWB.ItemsCanBeChecked = true;
			this.cbxWB.Name = "cbxWB";
			// 
			// lblRawColorSpace
			// 
			this.lblRawColorSpace.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblRawColorSpace, "lblRawColorSpace");
			this.lblRawColorSpace.Name = "lblRawColorSpace";
			// 
			// lblNoteSelectFiles
			// 
			this.lblNoteSelectFiles.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblNoteSelectFiles, "lblNoteSelectFiles");
			this.lblNoteSelectFiles.Name = "lblNoteSelectFiles";
			// 
			// lblDest
			// 
			resources.ApplyResources(this.lblDest, "lblDest");
			this.lblDest.Name = "lblDest";
			// 
			// pnlDestination
			// 
			this.pnlDestination.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
			this.pnlDestination.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Light;
			this.pnlDestination.Controls.Add(this.lblSaveDestination);
			this.pnlDestination.Controls.Add(this.pnlLdrDest);
			this.pnlDestination.Controls.Add(this.btnDest);
			this.pnlDestination.Controls.Add(this.rbnCustomLocation);
			this.pnlDestination.Controls.Add(this.rbnSameAsSource);
			this.pnlDestination.Controls.Add(this.txtDest);
			this.pnlDestination.ControlType = Quarevel.Misc.ECustomControlType.StaticLabel;
			resources.ApplyResources(this.pnlDestination, "pnlDestination");
			this.pnlDestination.Name = "pnlDestination";
			// 
			// lblSaveDestination
			// 
			this.lblSaveDestination.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblSaveDestination, "lblSaveDestination");
			this.lblSaveDestination.Name = "lblSaveDestination";
			// 
			// pnlLdrDest
			// 
			this.pnlLdrDest.BackColor = System.Drawing.Color.Transparent;
			this.pnlLdrDest.Controls.Add(this.chkSaveCustomSettingsInXmp);
			this.pnlLdrDest.Controls.Add(this.cbxHdrDest);
			this.pnlLdrDest.Controls.Add(this.lblHdrDest);
			this.pnlLdrDest.Controls.Add(this.cbxLdrDest);
			this.pnlLdrDest.Controls.Add(this.lblLdrDest);
			this.pnlLdrDest.Controls.Add(this.nudJpgQuality);
			this.pnlLdrDest.Controls.Add(this.label3);
			this.pnlLdrDest.Controls.Add(this.chkPseudoHdr);
			resources.ApplyResources(this.pnlLdrDest, "pnlLdrDest");
			this.pnlLdrDest.Name = "pnlLdrDest";
			// 
			// chkSaveCustomSettingsInXmp
			// 
			this.chkSaveCustomSettingsInXmp.BackColor = System.Drawing.Color.Transparent;
			this.chkSaveCustomSettingsInXmp.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Light;
			this.chkSaveCustomSettingsInXmp.CustomControlSize = Quarevel.Misc.ECustomControlSize.Small;
			resources.ApplyResources(this.chkSaveCustomSettingsInXmp, "chkSaveCustomSettingsInXmp");
			this.chkSaveCustomSettingsInXmp.Name = "chkSaveCustomSettingsInXmp";
			this.chkSaveCustomSettingsInXmp.UseVisualStyleBackColor = false;
			// 
			// cbxHdrDest
			// 
			this.cbxHdrDest.BackColor = System.Drawing.Color.Transparent;
			this.cbxHdrDest.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Light;
			this.cbxHdrDest.CustomControlSize = Quarevel.Misc.ECustomControlSize.Large;
			this.cbxHdrDest.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.cbxHdrDest.DropDownHeight = 200;
			this.cbxHdrDest.DropDownItemHeight = 16;
			this.cbxHdrDest.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cbxHdrDest, "cbxHdrDest");
			this.cbxHdrDest.Items.AddRange(new object[] {
            resources.GetString("cbxHdrDest.Items"),
            resources.GetString("cbxHdrDest.Items1"),
            resources.GetString("cbxHdrDest.Items2")});
			this.cbxHdrDest.ItemsCanBeChecked = true;
			this.cbxHdrDest.Name = "cbxHdrDest";
			this.cbxHdrDest.SelectedIndexChanged += new System.EventHandler(this.cbxHdrDest_SelectedIndexChanged);
			// 
			// lblHdrDest
			// 
			this.lblHdrDest.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblHdrDest, "lblHdrDest");
			this.lblHdrDest.Name = "lblHdrDest";
			// 
			// lblLdrDest
			// 
			this.lblLdrDest.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblLdrDest, "lblLdrDest");
			this.lblLdrDest.Name = "lblLdrDest";
			// 
			// nudJpgQuality
			// 
			this.nudJpgQuality.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.nudJpgQuality, "nudJpgQuality");
			this.nudJpgQuality.Name = "nudJpgQuality";
			this.nudJpgQuality.Value = new decimal(new int[] {
            80,
            0,
            0,
            0});
			// 
			// label3
			// 
			this.label3.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// chkPseudoHdr
			// 
			this.chkPseudoHdr.BackColor = System.Drawing.Color.Transparent;
			this.chkPseudoHdr.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Light;
			this.chkPseudoHdr.CustomControlSize = Quarevel.Misc.ECustomControlSize.Small;
			resources.ApplyResources(this.chkPseudoHdr, "chkPseudoHdr");
			this.chkPseudoHdr.Name = "chkPseudoHdr";
			this.chkPseudoHdr.UseVisualStyleBackColor = false;
			// 
			// rbnCustomLocation
			// 
			this.rbnCustomLocation.BackColor = System.Drawing.Color.Transparent;
			this.rbnCustomLocation.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Light;
			resources.ApplyResources(this.rbnCustomLocation, "rbnCustomLocation");
			this.rbnCustomLocation.Name = "rbnCustomLocation";
			this.rbnCustomLocation.UseVisualStyleBackColor = false;
			this.rbnCustomLocation.CheckedChanged += new System.EventHandler(this.DestinationTypeCheckChanged);
			// 
			// rbnSameAsSource
			// 
			this.rbnSameAsSource.BackColor = System.Drawing.Color.Transparent;
			this.rbnSameAsSource.Checked = true;
			this.rbnSameAsSource.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Light;
			resources.ApplyResources(this.rbnSameAsSource, "rbnSameAsSource");
			this.rbnSameAsSource.Name = "rbnSameAsSource";
			this.rbnSameAsSource.TabStop = true;
			this.rbnSameAsSource.UseVisualStyleBackColor = false;
			this.rbnSameAsSource.CheckedChanged += new System.EventHandler(this.DestinationTypeCheckChanged);
			// 
			// btnOutputOptions
			// 
			this.btnOutputOptions.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Light;
			this.btnOutputOptions.ControlType = Quarevel.Misc.ECustomControlType.MenuDropButton;
			resources.ApplyResources(this.btnOutputOptions, "btnOutputOptions");
			this.btnOutputOptions.Icon = null;
			this.btnOutputOptions.IsExpanded = false;
			this.btnOutputOptions.IsFlatButton = false;
			this.btnOutputOptions.IsPushButton = false;
			this.btnOutputOptions.IsSelectePushButton = true;
			this.btnOutputOptions.IsToggleButton = false;
			this.btnOutputOptions.IsToggled = false;
			this.btnOutputOptions.Name = "btnOutputOptions";
			this.btnOutputOptions.PushButtonFace = null;
			this.btnOutputOptions.Click += new System.EventHandler(this.OutputOptionsButtonClicked);
			// 
			// dirSource
			// 
			this.dirSource.ShowNewFolderButton = false;
			// 
			// cbxProcessingMethod
			// 
			this.cbxProcessingMethod.BackColor = System.Drawing.Color.Transparent;
			this.cbxProcessingMethod.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Light;
			this.cbxProcessingMethod.CustomControlSize = Quarevel.Misc.ECustomControlSize.Large;
			this.cbxProcessingMethod.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.cbxProcessingMethod.DropDownHeight = 200;
			this.cbxProcessingMethod.DropDownItemHeight = 18;
			this.cbxProcessingMethod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cbxProcessingMethod, "cbxProcessingMethod");
			this.cbxProcessingMethod.ItemsCanBeChecked = true;
			this.cbxProcessingMethod.Name = "cbxProcessingMethod";
			// 
			// rbnUsePreset
			// 
			this.rbnUsePreset.BackColor = System.Drawing.Color.Transparent;
			this.rbnUsePreset.Checked = true;
			this.rbnUsePreset.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Light;
			resources.ApplyResources(this.rbnUsePreset, "rbnUsePreset");
			this.rbnUsePreset.Name = "rbnUsePreset";
			this.rbnUsePreset.TabStop = true;
			this.rbnUsePreset.Tag = "1";
			this.rbnUsePreset.UseVisualStyleBackColor = false;
			// 
			// rbnUseCustomSettings
			// 
			this.rbnUseCustomSettings.BackColor = System.Drawing.Color.Transparent;
			this.rbnUseCustomSettings.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Light;
			resources.ApplyResources(this.rbnUseCustomSettings, "rbnUseCustomSettings");
			this.rbnUseCustomSettings.Name = "rbnUseCustomSettings";
			this.rbnUseCustomSettings.Tag = "1";
			this.rbnUseCustomSettings.UseVisualStyleBackColor = false;
			// 
			// btnSetCustomSettings
			// 
			this.btnSetCustomSettings.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Light;
			this.btnSetCustomSettings.ControlType = Quarevel.Misc.ECustomControlType.MenuDropButton;
			resources.ApplyResources(this.btnSetCustomSettings, "btnSetCustomSettings");
			this.btnSetCustomSettings.Icon = null;
			this.btnSetCustomSettings.IsExpanded = false;
			this.btnSetCustomSettings.IsFlatButton = false;
			this.btnSetCustomSettings.IsPushButton = false;
			this.btnSetCustomSettings.IsSelectePushButton = true;
			this.btnSetCustomSettings.IsToggleButton = false;
			this.btnSetCustomSettings.IsToggled = false;
			this.btnSetCustomSettings.Name = "btnSetCustomSettings";
			this.btnSetCustomSettings.PushButtonFace = null;
			// 
			// lblProcessWith
			// 
			this.lblProcessWith.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblProcessWith, "lblProcessWith");
			this.lblProcessWith.Name = "lblProcessWith";
			// 
			// lblStrengthValue
			// 
			resources.ApplyResources(this.lblStrengthValue, "lblStrengthValue");
			this.lblStrengthValue.Name = "lblStrengthValue";
			// 
			// chkWatermark
			// 
			this.chkWatermark.BackColor = System.Drawing.Color.Transparent;
			this.chkWatermark.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Light;
			this.chkWatermark.CustomControlSize = Quarevel.Misc.ECustomControlSize.Small;
			resources.ApplyResources(this.chkWatermark, "chkWatermark");
			this.chkWatermark.Name = "chkWatermark";
			this.chkWatermark.UseVisualStyleBackColor = false;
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
			this.sldStrength.SliderSize = ZaltaNix.KSlider.ESliderSize.Small;
			this.sldStrength.SmallValue = 5F;
			this.sldStrength.SpacingBetweenTextAndSlider = 4;
			this.sldStrength.TextBoxValueBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
			this.sldStrength.TextHeight = 15;
			// 
			// pnlWatermark
			// 
			this.pnlWatermark.BackColor = System.Drawing.Color.Transparent;
			this.pnlWatermark.Controls.Add(this.chkWatermark);
			resources.ApplyResources(this.pnlWatermark, "pnlWatermark");
			this.pnlWatermark.Name = "pnlWatermark";
			// 
			// chkReduceNoise
			// 
			this.chkReduceNoise.BackColor = System.Drawing.Color.Transparent;
			this.chkReduceNoise.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Light;
			this.chkReduceNoise.CustomControlSize = Quarevel.Misc.ECustomControlSize.Large;
			resources.ApplyResources(this.chkReduceNoise, "chkReduceNoise");
			this.chkReduceNoise.Name = "chkReduceNoise";
			this.chkReduceNoise.UseVisualStyleBackColor = false;
			// 
			// chkReduceCA
			// 
			this.chkReduceCA.BackColor = System.Drawing.Color.Transparent;
			this.chkReduceCA.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Light;
			this.chkReduceCA.CustomControlSize = Quarevel.Misc.ECustomControlSize.Large;
			resources.ApplyResources(this.chkReduceCA, "chkReduceCA");
			this.chkReduceCA.Name = "chkReduceCA";
			this.chkReduceCA.UseVisualStyleBackColor = false;
			// 
			// label1
			// 
			this.label1.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// label2
			// 
			this.label2.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// cbxSharpen
			// 
			this.cbxSharpen.BackColor = System.Drawing.Color.Transparent;
			this.cbxSharpen.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Light;
			this.cbxSharpen.CustomControlSize = Quarevel.Misc.ECustomControlSize.Large;
			this.cbxSharpen.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.cbxSharpen.DropDownHeight = 200;
			this.cbxSharpen.DropDownItemHeight = 18;
			this.cbxSharpen.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cbxSharpen, "cbxSharpen");
			this.cbxSharpen.FormattingEnabled = true;
			this.cbxSharpen.Items.AddRange(new object[] {
            resources.GetString("cbxSharpen.Items"),
            resources.GetString("cbxSharpen.Items1"),
            resources.GetString("cbxSharpen.Items2"),
            resources.GetString("cbxSharpen.Items3"),
            resources.GetString("cbxSharpen.Items4"),
            resources.GetString("cbxSharpen.Items5")});
			this.cbxSharpen.ItemsCanBeChecked = true;
			this.cbxSharpen.Name = "cbxSharpen";
			// 
			// cbxContrast
			// 
			this.cbxContrast.BackColor = System.Drawing.Color.Transparent;
			this.cbxContrast.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Light;
			this.cbxContrast.CustomControlSize = Quarevel.Misc.ECustomControlSize.Large;
			this.cbxContrast.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.cbxContrast.DropDownHeight = 200;
			this.cbxContrast.DropDownItemHeight = 18;
			this.cbxContrast.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cbxContrast, "cbxContrast");
			this.cbxContrast.FormattingEnabled = true;
			this.cbxContrast.Items.AddRange(new object[] {
            resources.GetString("cbxContrast.Items"),
            resources.GetString("cbxContrast.Items1"),
            resources.GetString("cbxContrast.Items2"),
            resources.GetString("cbxContrast.Items3"),
            resources.GetString("cbxContrast.Items4"),
            resources.GetString("cbxContrast.Items5")});
			this.cbxContrast.ItemsCanBeChecked = true;
			this.cbxContrast.Name = "cbxContrast";
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.BackColor = System.Drawing.Color.Transparent;
			this.label7.Name = "label7";
			// 
			// label9
			// 
			resources.ApplyResources(this.label9, "label9");
			this.label9.BackColor = System.Drawing.Color.Transparent;
			this.label9.Name = "label9";
			// 
			// pnlBatchLogBorder
			// 
			this.pnlBatchLogBorder.BackColor = System.Drawing.Color.White;
			this.pnlBatchLogBorder.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Light;
			this.pnlBatchLogBorder.Controls.Add(this.tbxBatchLog);
			this.pnlBatchLogBorder.ControlType = Quarevel.Misc.ECustomControlType.StaticLabel;
			resources.ApplyResources(this.pnlBatchLogBorder, "pnlBatchLogBorder");
			this.pnlBatchLogBorder.Name = "pnlBatchLogBorder";
			// 
			// ConversionForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
			this.Controls.Add(this.pnlBatchLogBorder);
			this.Controls.Add(this.cbxSharpen);
			this.Controls.Add(this.cbxContrast);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.label9);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.btnOutputOptions);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnRun);
			this.Controls.Add(this.presetControl);
			this.Controls.Add(this.cbxProcessingMethod);
			this.Controls.Add(this.rbnUsePreset);
			this.Controls.Add(this.rbnUseCustomSettings);
			this.Controls.Add(this.btnSetCustomSettings);
			this.Controls.Add(this.lblProcessWith);
			this.Controls.Add(this.lblStrengthValue);
			this.Controls.Add(this.sldStrength);
			this.Controls.Add(this.pnlWatermark);
			this.Controls.Add(this.chkReduceNoise);
			this.Controls.Add(this.chkReduceCA);
			this.Controls.Add(this.pnlDestination);
			this.Controls.Add(this.pnlSource);
			this.Controls.Add(this.prgLocal);
			this.Controls.Add(this.prgGlobal);
			this.Controls.Add(this.btnStop);
			this.Controls.Add(this.lblSource);
			this.Controls.Add(this.lblDest);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "ConversionForm";
			this.PreviousLocation = new System.Drawing.Point(15, -37);
			this.WindowMoveOffsetX = 15;
			this.WindowMoveOffsetY = -52;
			this.presetControl.ResumeLayout(false);
			this.pnlSource.ResumeLayout(false);
			this.pnlSource.PerformLayout();
			this.pnlDestination.ResumeLayout(false);
			this.pnlDestination.PerformLayout();
			this.pnlLdrDest.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.nudJpgQuality)).EndInit();
			this.pnlWatermark.ResumeLayout(false);
			this.pnlBatchLogBorder.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

        }
        #endregion

	    #region Skins
		/// <summary>
		/// Recolours only the panel's direct children, not controls nested inside them. Because
		/// pnlLdrDest sits inside pnlDestination, SetDarkBackgroundScheme passes it separately.
		/// </summary>
		private void SetDarkBackgroundSchemeForPanel(Panel panel)
		{
			foreach (Control ctrl in panel.Controls)
			{
				// Numeric fields stay white with dark text in both schemes, and KListBox controls
				// keep their own colours.
				if (ctrl is NumericUpDown)
				{
					ctrl.BackColor = Color.White;
					ctrl.ForeColor = QuarevelConstants.ColorForeDark;
				}
				else if (!(ctrl is KListBox))
				{
					ctrl.BackColor = QuarevelConstants.ColorBackDarker;
				}
			}
		}
		/// <summary>
		/// Runs the base scheme first and then overrides the panels, the file list and the log,
		/// which stays white with dark text in both schemes.
		/// </summary>
		public override void SetDarkBackgroundScheme()
		{
			base.SetDarkBackgroundScheme ();

			pnlSource.BackColor = QuarevelConstants.ColorBackDarker;
			pnlDestination.BackColor = QuarevelConstants.ColorBackDarker;
			SetDarkBackgroundSchemeForPanel(pnlSource);
			SetDarkBackgroundSchemeForPanel(pnlDestination);
			SetDarkBackgroundSchemeForPanel(pnlLdrDest);
			lstSource.BackColor = QuarevelConstants.ColorBackDarkList;
			lstSource.ForeColor = QuarevelConstants.ColorForeLight3;
			pnlBatchLogBorder.BackColor = Color.White;
			tbxBatchLog.BackColor = Color.White;
			tbxBatchLog.ForeColor = QuarevelConstants.ColorForeDark;
		}

		/// <summary>
		/// Same rules as SetDarkBackgroundSchemeForPanel, using the light panel colour.
		/// </summary>
		private void SetLightBackgroundSchemeForPanel(Panel panel)
		{
			foreach (Control ctrl in panel.Controls)
			{
				if (ctrl is NumericUpDown)
				{
					ctrl.BackColor = Color.White;
					ctrl.ForeColor = QuarevelConstants.ColorForeDark;
				}
				else if (!(ctrl is KListBox))
				{
					ctrl.BackColor = QuarevelConstants.ColorBackPanelLight;
				}
			}
		}
		public override void SetLightBackgroundScheme()
		{
			base.SetLightBackgroundScheme ();
			
			pnlSource.BackColor = QuarevelConstants.ColorBackPanelLight;
			pnlDestination.BackColor = QuarevelConstants.ColorBackPanelLight;
			SetLightBackgroundSchemeForPanel(pnlSource);
			SetLightBackgroundSchemeForPanel(pnlDestination);
			SetLightBackgroundSchemeForPanel(pnlLdrDest);
			// Unlike the dark scheme, the light scheme leaves the list's text colour as it was.
			lstSource.BackColor = Color.White;
			pnlBatchLogBorder.BackColor = Color.White;
			tbxBatchLog.BackColor = Color.White;
			tbxBatchLog.ForeColor = QuarevelConstants.ColorForeDark;
		}

	    #endregion

	    #region Helpers

		/// <summary>
		/// Writes CA, noise strength and lens correction into the "General" combination settings,
		/// and the colour profile, white balance and raw options into flat registry values.
		/// ReadStickySettings reads white balance and colour profile from the flat values and the
		/// rest from "General".
		/// </summary>
		private void SaveStickySettings()
		{
			RegistryAccess.CombinationSettings.SetCorrectCA("General", 
				this.chkReduceCA.Checked);
			// The cast truncates the slider's float, so 87.6 is stored as 87.
			RegistryAccess.CombinationSettings.SetNoiseReductionStrength("General", 
				(int)sldStrength.CurrentValue);
			// The combo index is cast straight to EColorProfile, so the order of the cbxRGB items
			// must follow that enum.
			RegistryAccess.DefaultColorProfile = (EColorProfile)cbxRGB.SelectedIndex;
			RegistryAccess.DefaultWhiteBalance = (int)CurrentBalance;
			RegistryAccess.RawCorrectCA = this.chkReduceCA.Checked;
			// The checkbox only ever chooses between Normal and Off.
			RegistryAccess.RawReduceNoise = (chkReduceNoise.Checked ? ENoiseReductionType.Normal : ENoiseReductionType.Off);
			RegistryAccess.RawReduceNoiseStrenth = (int)sldStrength.CurrentValue;
			RegistryAccess.CombinationSettings.SetDoLensCorrection("General",
				this.chkLensCorrection.Checked);
			// Saved as index + 1, so "nothing selected" (-1) is stored as 0 and is ignored when
			// read back.
			RegistryAccess.SingleFileConvSettings.ToneMapOutputFormat = cbxLdrDest.SelectedIndex + 1;
			RegistryAccess.SingleFileConvSettings.ConvertRAWOutputFormat = cbxHdrDest.SelectedIndex + 1;
			RegistryAccess.SingleFileConvSettings.JpegQuality = (int)nudJpgQuality.Value;
		}
		/// <summary>
		/// Called only from OnLoad, and only before SetSourceFiles. The SetEnability calls
		/// triggered by checkbox handlers here therefore run against an empty list and are redone
		/// afterwards.
		/// </summary>
		private void ReadStickySettings()
		{
			CurrentBalance = RegistryAccess.DefaultWhiteBalanceEnum;
			// A stored profile beyond the combo's items makes SelectedIndex throw
			// ArgumentOutOfRangeException.
			cbxRGB.SelectedIndex = (int)RegistryAccess.DefaultColorProfile;
			this.chkReduceCA.Checked = 
				RegistryAccess.CombinationSettings.GetCorrectCA("General");
			// Any type ordered after Off checks the box, so a stored Normal restores the box as
			// checked.
			ENoiseReductionType nrType = 
				RegistryAccess.CombinationSettings.GetReduceNoise("General");
			// Setting Checked fires ConvertRawCheckedChanged, which may clear the watermark option
			// and calls SetEnability.
			sldStrength.Enabled = 
				(chkReduceNoise.Checked = nrType > ENoiseReductionType.Off);
			sldStrength.CurrentValue = 
				(float)RegistryAccess.CombinationSettings.GetNoiseReductionStrength("General");
			// Updates the label from the restored value; a stored 75 shows as "75%".
			ShowNRStrengthValue();
			this.chkLensCorrection.Checked = 
				RegistryAccess.CombinationSettings.GetDoLensCorrection("General");
			// Formats are stored one-based (see SaveStickySettings). A stored 0, or a value past
			// the list, gives an index outside the list, and the combo keeps its current choice.
			int list_index = RegistryAccess.SingleFileConvSettings.ToneMapOutputFormat - 1;
			if ((list_index >= 0) && (list_index < cbxLdrDest.Items.Count)) {
				cbxLdrDest.SelectedIndex = list_index;
			}
			list_index = RegistryAccess.SingleFileConvSettings.ConvertRAWOutputFormat - 1;
			if ((list_index >= 0) && (list_index < cbxHdrDest.Items.Count)) {
				cbxHdrDest.SelectedIndex = list_index;
			}
			// NumericUpDown throws ArgumentOutOfRangeException for a stored value outside its
			// Minimum to Maximum range.
			this.nudJpgQuality.Value = RegistryAccess.SingleFileConvSettings.JpegQuality;
		}

		/// <summary>
		/// Watermark mode disables both the preset and custom choices. Everything except the radio
		/// buttons, preset, custom settings and destination controls needs listed files, and the
		/// raw-only controls also need a raw file. Run is enabled only when InputImages is
		/// non-empty.
		/// </summary>
		private void SetEnability()
        {
			rbnUseCustomSettings.Enabled = (!this.chkWatermark.Checked);
			rbnUsePreset.Enabled = (!this.chkWatermark.Checked);

			// Depends on converter.InputImages, which SetBatchProperties fills from the list, so
			// callers need a fresh SetBatchProperties for an up-to-date result.
			bool readyProcess = converter.InputImages != null && converter.InputImages.Length > 0;
			bool convertingLDR = (!this.chkWatermark.Checked) && readyProcess;

			// Destination formats, noise and CA share one condition: files are listed and
			// watermark mode is off.
			pnlLdrDest.Enabled = chkReduceNoise.Enabled = 
				chkReduceCA.Enabled = convertingLDR;
			presetControl.Enabled = rbnUsePreset.Checked && (!this.chkWatermark.Checked);
			btnSetCustomSettings.Enabled = 
				cbxProcessingMethod.Enabled = (rbnUseCustomSettings.Checked && (!this.chkWatermark.Checked));

			// For example, with only JPEG files listed rawEnabled is false, so white balance,
			// colour space and pseudo-HDR stay disabled even though Run is enabled.
			bool rawSettingsEnabled = (convertingLDR && this.rawEnabled);
			cbxWB.Enabled = cbxRGB.Enabled = rawSettingsEnabled;
			chkPseudoHdr.Enabled = lblRawWhiteBalance.Enabled = 
				lblRawColorSpace.Enabled = rawSettingsEnabled;
			sldStrength.Enabled = lblStrengthValue.Enabled = 
				(chkReduceNoise.Checked && convertingLDR);
    		// Browsing for a folder is possible only in custom-location mode.
    		btnDest.Enabled = rbnCustomLocation.Checked;
			// Quality applies only when cbxLdrDest's row resolves to Jpg, which is index 2; no
			// selection resolves to Tiff.
			nudJpgQuality.Enabled = TypeImageToLdr == EImageFormatType.Jpg;

			// The HDR format combo also needs pseudo-HDR checked, on top of the raw conditions.
			lblHdrDest.Enabled = cbxHdrDest.Enabled = 
				(this.chkPseudoHdr.Checked && convertingLDR && this.rawEnabled);

			btnRun.Enabled = readyProcess;
		}

		protected override void OnClosed(EventArgs e)
		{
			// Its values were already copied into the converter when Run was pressed, so disposing
			// it first loses nothing those runs need.
			frmOutputOptionsForm.Dispose();
			// Paths are saved on every close. Other options are saved only when sticky settings
			// are enabled.
			RegistryAccess.SingleFileConvSettings.SourcePath = SourcePath;
			RegistryAccess.SingleFileConvSettings.DestinationPath = DestinationPath;
			if (RegistryAccess.EnableBatchSingleFileConvStickySettings)
			{
				SaveStickySettings();
			}
			base.OnClosed(e);
		}

		/// <summary>
		/// Creates a new ToolTip on each call; OnLoad is the only caller in this form.
		/// </summary>
		private void SetToolTips()
		{
			ToolTip toolTip = new ToolTip();
			toolTip.SetToolTip(chkWatermark, LocalText.TooltipChkRemoveWatermark);
		}

		/// <summary>
		/// base.OnLoad runs exactly once: before the setup when watermark removal is unavailable,
		/// and after it otherwise.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			if (!chkWatermark.Enabled)
			{
				base.OnLoad(e);
				// Without the right to remove watermarks, the whole panel is hidden rather than
				// just disabled.
				pnlWatermark.Visible = false;
			}

			try
			{
				// A null stored path makes the setter throw, and the catch below then falls back
				// to Documents.
				SourcePath = RegistryAccess.SingleFileConvSettings.SourcePath;
				// DirectoryInfo throws on a malformed stored path, which the catch turns into the
				// Documents folder.
				if (!new DirectoryInfo(SourcePath).Exists)
				{
					SourcePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
				}
			}
			catch (Exception)
			{
				SourcePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			}
			// Custom destination mode starts at the source folder until the user picks another.
			CustomPath = SourcePath;

			try
			{
				// A missing or unreadable stored destination falls back to the source folder, not
				// to Documents.
				DestinationPath = RegistryAccess.SingleFileConvSettings.DestinationPath;
				if (!new DirectoryInfo(DestinationPath).Exists)
				{
					DestinationPath = SourcePath;
				}
			}
			catch (Exception)
			{
				DestinationPath = SourcePath;
			}

			// Both options start unchecked on every load and are not among the sticky settings.
			chkPseudoHdr.Checked = false;
			chkWatermark.Checked = false;

			// Sticky values are read before the -1 defaults below, so a stored choice wins.
			if (RegistryAccess.EnableBatchSingleFileConvStickySettings)
			{
				ReadStickySettings();
			}

			if (cbxLdrDest.SelectedIndex == -1)
			{
				cbxLdrDest.SelectedIndex = 0;
			}
			if (cbxHdrDest.SelectedIndex == -1)
			{
				cbxHdrDest.SelectedIndex = 0;
			}

			// Runs before the list exists. SetSourceFiles calls it again once the files are known.
			SetEnability();
			// false because the list is still empty and has no selection to keep.
			SetSourceFiles(false);
			SetToolTips();
			cbxHdrDest.Refresh();
			cbxLdrDest.Refresh();

			if (chkWatermark.Enabled)
			{
				base.OnLoad(e);
			}
		}

	    #endregion

		#region Two-phase conversion helpers

		/// <summary>
		/// OnePhaseOnly also serves SetSourceFiles, which only needs the conversion type for
		/// listing.
		/// </summary>
		enum TwoPhaseConversionType 
		{
			OnePhaseOnly,
			PhaseOneOfTwo,
			PhaseTwoOfTwo
		}

		/// <summary>
		/// Read again in BatchFinished, so its value when phase one ends decides whether phase two
		/// starts.
		/// </summary>
		private bool TwoPhaseConversion
		{
			get
			{
				return this.chkPseudoHdr.Checked;
			}
		}

		/// <summary>
		/// Fills the converter for one stage. In phase two it builds its inputs from the current
		/// InputImages, so it must run before anything else overwrites them.
		/// </summary>
		private void SetBatchProperties(TwoPhaseConversionType stageConvType)
		{
			// In phase two this is the only place OutputPath is set, and the phase-two input names
			// below are built from it.
			converter.OutputPath = DestinationPath;

			string[] fileNames;

			bool convertingRaw = true;

			if (stageConvType == TwoPhaseConversionType.OnePhaseOnly ||
				stageConvType == TwoPhaseConversionType.PhaseOneOfTwo)
			{
				// Pseudo-HDR takes precedence over watermark, and otherwise the type is Raw2Ldr.
				converter.ConversionType = 
					(this.chkPseudoHdr.Checked ? 
						EConvertType.Raw2Hdr : 
						(this.chkWatermark.Checked ? 
							EConvertType.Phm2Watermark : 
							(convertingRaw ? 
								EConvertType.Raw2Ldr : 
								EConvertType.Raw2Ldr)));
				if (converter.ConversionType == EConvertType.Ldr2Ldr)
				{
					if (chkReduceNoise.Checked || chkReduceCA.Checked)
					{
						converter.ConversionType = EConvertType.Raw2Ldr;
					}
				}
				converter.OutputPath = 
					DestinationPath;

				// When files are selected only those are processed, otherwise every listed file
				// is.
				bool limitToSelected = 
					(lstSource.SelectedItems != null) &&
					(lstSource.SelectedItems.Count > 0);
				// For example, with 10 files listed and 3 selected, lim is 3 and only the three
				// selected files are sent.
				int lim = 
					limitToSelected? 
						lstSource.SelectedItems.Count : 
						lstSource.Items.Count;

				fileNames = new string[lim];
				for (int i = 0; i < lim; i++)
				{
					// Every entry must be a FileItem, as SetSourceFiles adds; any other object
					// would make this cast throw.
					FileItem item = 
						(FileItem)
						(limitToSelected ? 
							lstSource.SelectedItems[i] : 
							lstSource.Items[i]);

					fileNames[i] = item.FileName;
				}
				// Only the last stage should report completion, so phase one suppresses its done
				// message.
				converter.OmitDoneMessage = (stageConvType == TwoPhaseConversionType.PhaseOneOfTwo);
			} 
			else // stageConvType == TwoPhaseConversionType.PhaseTwoOfTwo
			{
				// The extension written by phase one names the files that phase two reads.
				string fileExt = converter.OutputFileExt;
				// Phase two converts phase one's outputs with Raw2Ldr.
				converter.ConversionType = 
					(convertingRaw ? 
						EConvertType.Raw2Ldr : 
						(this.chkWatermark.Checked ? 
							EConvertType.Phm2Watermark : 
							(this.chkPseudoHdr.Checked ? 
								EConvertType.Raw2Hdr : 
								EConvertType.Ldr2Ldr)));

				// Each phase-two input is the name from FileUtils.GetFileWithoutExt, then ".",
				// then the phase-one extension, placed under OutputPath with exactly one
				// backslash. For example, "D:\Out" and "D:\Out\" both give "D:\Out\" followed by
				// that name.
				fileNames = new string[converter.InputImages.Length];
				for (int i = 0; i < fileNames.Length; i++)
				{
					string newFName = 
						FileUtils.GetFileWithoutExt(
							converter.InputImages[i]) + "." + fileExt;
					
					if (converter.OutputPath.EndsWith("\\"))
					{
						newFName = converter.OutputPath + newFName;
					}
					else
					{
						newFName = converter.OutputPath + "\\" + newFName;
					}
					fileNames[i] = newFName;
				}
				converter.OmitDoneMessage = false;
			}

			converter.InputImages = fileNames;

			// Other conversion types keep whatever output format the converter already holds.
			if (converter.ConversionType == EConvertType.Raw2Ldr)
			{
				converter.OutputImageFormat = TypeImageToLdr;
				converter.OutputImageBitDepth = BitDepthImageToLdr;
			}
			else if (converter.ConversionType == EConvertType.Raw2Hdr)
			{
				converter.OutputImageFormat = TypeImageToHdr;
				converter.OutputImageBitDepth = BitDepthImageToHdr;
			}

			// All method flags are cleared, so at most one tone-mapping method is active
			// afterwards.
			converter.ToneBalance = converter.ContrastOptimize = 
				converter.DetailsEnhance = converter.ToneCompress = false;
			if (rbnUsePreset.Checked)
			{
				this.hasCustomSettings = false;

				// A preset file name takes priority over an in-memory preset object.
				if (this.presetControl.SelectedFileName != null)
				{
					// An unrecognised method number from the preset file enables no method.
					int method = InteropPM.ParseXmp(this.presetControl.SelectedFileName, -1, null);

					ToneMappingSettings settings = 
						new ToneMappingSettings((EToneMappingMethod)method, this.presetControl.SelectedFileName);

					switch (method)
					{
						case (int)EToneMappingMethod.DetailsEnhancer:
							converter.DetailsEnhance = true;
							converter.DetailsEnhancerSettings = settings;
							break;

						case (int)EToneMappingMethod.ToneCompressor:
							converter.ToneCompress = true;
							converter.ToneCompressorSettings = settings;
							break;

						case (int)EToneMappingMethod.ContrastOptimizer:
							converter.ContrastOptimize = true;
							converter.ContrastOptimizerSettings = settings;
							break;

						case (int)EToneMappingMethod.ToneBalancer:
							converter.ToneBalance = true;
							converter.ToneBalancerSettings = settings;
							break;
						default:
							break;
					}
				}
				else if (((ToneMappingSettings)this.presetControl.SelectedPreset) != null)
				{
					ToneMappingSettings settings;
					switch ( (settings = (ToneMappingSettings)this.presetControl.SelectedPreset).Method)
					{
						case EToneMappingMethod.DetailsEnhancer:
							converter.DetailsEnhance = true;
							converter.DetailsEnhancerSettings = settings;
							break;

						case EToneMappingMethod.ToneCompressor:
							converter.ToneCompress = true;
							converter.ToneCompressorSettings = settings;
							break;

						case EToneMappingMethod.ContrastOptimizer:
							converter.ContrastOptimize = true;
							converter.ContrastOptimizerSettings = settings;
							break;

						case EToneMappingMethod.ToneBalancer:
							converter.ToneBalance = true;
							converter.ToneBalancerSettings = settings;
							break;
						default:
							break;
					}
				}
			}
			else
			{
				// Read by BatchFinished to decide whether to write the XMP file.
				this.hasCustomSettings = true;
				// Index -1 matches no case and leaves every method flag off.
				switch (this.cbxProcessingMethod.SelectedIndex)
				{
					case 0:
						converter.DetailsEnhance = true;
						// The as cast yields null when the form's settings are of another type,
						// and that null becomes the converter's settings.
						converter.DetailsEnhancerSettings = frmDetailsEnhancer.CurrentSettings as ToneMappingSettings;
						break;
					case 1:
						converter.ContrastOptimize = true;
						converter.ContrastOptimizerSettings = frmContrastOptimizer.CurrentSettings as ToneMappingSettings;
						break;
					case 2:
						converter.ToneBalance = true;
						converter.ToneBalancerSettings = frmToneBalancer.CurrentSettings as ToneMappingSettings;
						break;
					case 3:
						converter.ToneCompress = true;
						converter.ToneCompressorSettings = frmToneCompressor.CurrentSettings as ToneMappingSettings;
						break;
				}
			}

			// Always taken from the Details Enhancer settings form, whatever method is chosen.
			converter.IsPano = ((ToneMappingSettings)frmDetailsEnhancer.CurrentSettings).IsPano360;

			// Set on every call, whatever the output format.
			converter.JpegQuality = (int)nudJpgQuality.Value;
			converter.ScratchDisk = 0;
		}

	    #endregion

		#region Integrity Checks

		/// <summary>
		/// Starts from 1 and ANDs in each condition, so the result is true exactly when InputImages
		/// has at least one entry; more checks can be ANDed into ret the same way.
		/// </summary>
		private bool CheckIntegrity()
		{
			int ret = 1;

			bool valueIsDefined = 
				(converter.InputImages != null) && 
				(converter.InputImages.Length > 0);
			ret &= (valueIsDefined ? 1 : 0);

			return (ret != 0);
		}

		#endregion

		#region Events

		#region Top Buttons

		/// <summary>
		/// The placeholder preset entry blocks a run, except for pseudo-HDR or watermark runs.
		/// </summary>
		private void ButtonRunClick(object sender, System.EventArgs e)
		{
			if (rbnUsePreset.Checked && presetControl.SelectedName.CompareTo(LocalText.TextBatchSelectOnePresetItem) == 0 
				&& !this.chkPseudoHdr.Checked && !this.chkWatermark.Checked)
			{
				MessageBox.Show(LocalText.TextMsgBatchNoPresetSelected, "", MessageBoxButtons.OK);
				return;
			}

			// In same-as-source mode each run picks the next unused numbered result folder.
			SetDestinationPathUnderSource();

			// A pseudo-HDR run starts with phase one, and BatchFinished starts phase two when it
			// ends.
			if (TwoPhaseConversion)
			{
				SetBatchProperties(TwoPhaseConversionType.PhaseOneOfTwo);
			}
			else
			{
				SetBatchProperties(TwoPhaseConversionType.OnePhaseOnly);
			}

			if (CheckIntegrity())
			{
				if (rbnSameAsSource.Checked)
				{
					try
					{
						// Only the same-as-source folder is created here. A failure is logged and
						// the batch still starts.
						Directory.CreateDirectory(DestinationPath);
					}
					catch (Exception ex)
					{
						this.BatchLog = 
							string.Format(
							"Creation QuarevelResult directory failed: {0}", 
							ex.ToString());
					}
				}
				// Run and Cancel stay hidden and Stop stays shown until BatchFinished's final
				// branch restores them.
				this.btnCancel.Visible = this.btnRun.Visible = false;
				// The overall progress bar appears only when more than one file is processed.
				this.prgGlobal.Visible = (converter.InputImages != null && converter.InputImages.Length > 1);
				this.btnStop.Visible = true;
				// Saved on every run whether or not sticky settings are enabled; OnLoad reads them
				// back only when they are.
				SaveStickySettings();

				// IncludeSuffix is false for the run and set back to true at the start of
				// BatchFinished.
				converter.IncludeSuffix = false;
				converter.Suffix = this.frmOutputOptionsForm.Suffix;
				converter.Resize = this.frmOutputOptionsForm.ResizeOutput;
				converter.ResizeTo = 
					new System.Drawing.Size(
						this.frmOutputOptionsForm.ResizeWidth, 
						this.frmOutputOptionsForm.ResizeHeight);
				converter.SharpnessPreset = this.SharpenPreset;
				converter.ContrastPreset = this.ContrastPreset;

				// Checkbox handlers rebuild the file list and converter state, so they are
				// detached while the batch runs.
				UnregisterSettingsChangedHook();
				converter.StartBatch();
			}
			else
			{
				MessageBox.Show(LocalText.TextMsgConvErrNoInput);
			}
		}

		/// <summary>
		/// Closing runs OnClosed, which saves the paths and, if enabled, the sticky settings.
		/// </summary>
		private void ButtonCancelClick(object sender, System.EventArgs e)
		{
			this.Close();
		}
	    #endregion

		#region Event Handlers

		/// <summary>
		/// The CA, noise and pseudo-HDR options each clear the watermark option, and checking
		/// watermark clears noise and CA. This keeps watermark mode exclusive.
		/// </summary>
		private void ToneMapCheckedChanged(object sender, System.EventArgs e)
		{
			if (chkReduceCA.Checked)
			{
				chkWatermark.Checked = false;
			}
			SetEnability();
		}

		private void DetailsEhancerCheckedChanged(object sender, System.EventArgs e)
		{
			SetEnability();
		}

		private void ToneCompressorCheckedChanged(object sender, System.EventArgs e)
		{
			SetEnability();
		}

		private void ConvertRawCheckedChanged(object sender, System.EventArgs e)
		{
			if (chkReduceNoise.Checked)
			{
				// Clearing the watermark box raises WatermarkCheckedChanged, which calls
				// SetEnability and rebuilds the file list.
				chkWatermark.Checked = false;
			}
			SetEnability();
		}

		private void PseudoHdrCheckedChanged(object sender, System.EventArgs e)
		{
			if (chkPseudoHdr.Checked)
			{
				// If watermark was checked, clearing it raises WatermarkCheckedChanged, so the
				// list can be rebuilt twice for one click.
				chkWatermark.Checked = false;
			}
			SetEnability();
			// The pseudo-HDR and watermark options change ConversionType and so change which
			// extensions are listed. The selection is kept.
			SetSourceFiles(true);
		}

		private void WatermarkCheckedChanged(object sender, System.EventArgs e)
		{
			if (chkWatermark.Checked)
			{
				// Unchecking these raises their handlers, which do not check watermark again, so
				// the chain stops there.
				chkReduceNoise.Checked = chkReduceCA.Checked = false;
			}
			SetEnability();
			SetSourceFiles(true);
		}

		/// <summary>
		/// Debug-level messages go to BatchLogDebug instead of the visible log.
		/// </summary>
		void BatchProgressing(string progressMessage, ELoggingType messageType)
		{
			if (messageType == ELoggingType.Debug)
			{
				this.BatchLogDebug = progressMessage;
			}
			else
			{
				this.BatchLog = progressMessage;
			}
		}

		/// <summary>
		/// Missing files are skipped and delete failures are ignored.
		/// </summary>
		private void DeleteFiles(string[] fileNames)
		{
			// fileNames must not be null, because foreach over a null array throws
			// NullReferenceException.
			foreach (string outputImage in fileNames)
			{
				if (File.Exists(outputImage))
				{
					try
					{
						File.Delete(outputImage);
					}
					catch (Exception)
					{
					}
				}
			}
		}
		/// <summary>
		/// Raised from the converter's thread. It re-enters itself on the UI thread through Invoke,
		/// so everything after the InvokeRequired check runs there.
		/// </summary>
		private void BatchFinished(bool cancelled)
		{
			// Runs before the thread check, so it executes once on the converter's thread and
			// again after Invoke.
			converter.IncludeSuffix = true;

			if (this.InvokeRequired)
			{
				// Invoke waits until the UI-thread call returns, including any phase-two
				// StartBatch made there.
				this.Invoke(
					new QuarevelEvents.BatchFinishedHandler(this.BatchFinished), 
					new object[] {cancelled});
			}
			else
			{
				// Finishing phase one leaves ConversionType at Raw2Hdr. Phase two sets Raw2Ldr, so
				// its own finish goes to the else branch and restores the UI only once. A stopped
				// phase one also goes there, once its partial HDR outputs are removed.
				bool phaseOneEnded = TwoPhaseConversion && converter.ConversionType == EConvertType.Raw2Hdr;
				if (phaseOneEnded && !cancelled)
				{
					SetBatchProperties(TwoPhaseConversionType.PhaseTwoOfTwo);
					converter.StartBatch();
				}
				else
				{
					if (phaseOneEnded && cancelled)
						this.DeleteFiles(converter.OutputImages);

					// A run that wrote nothing leaves no empty result folder behind.
					if (FileUtils.DirectoryIsEmpty(converter.OutputPath))
					{
						Directory.Delete(converter.OutputPath);
					}

					GlobalProgressNotifier.Instance.TaskFinished(this, true);
					FireBacthFinished();

					// Pairs with UnregisterSettingsChangedHook in ButtonRunClick. Phase one's
					// finish skips this branch, so the handlers stay detached until the final
					// stage ends.
					RegisterSettingsChangedHook();
					this.btnRun.Visible = this.btnCancel.Visible = true;
					this.btnStop.Visible = false;
					this.prgGlobal.Visible = prgLocal.Visible = false;

					// An XMP file is written only for custom settings, never for presets. The
					// method is chosen in this priority: Details Enhancer, Tone Compressor, Tone
					// Balancer, and otherwise Contrast Optimizer.
					if (this.chkSaveCustomSettingsInXmp.Checked && this.hasCustomSettings)
					{
						XmpSettings settings = 
							(converter.DetailsEnhance ? 
								(XmpSettings)converter.DetailsEnhancerSettings :
								(converter.ToneCompress ?
									(XmpSettings)converter.ToneCompressorSettings :
									(converter.ToneBalance ?
										(XmpSettings)converter.ToneBalancerSettings 
											: (XmpSettings)converter.ContrastOptimizerSettings)));

						int method = settings.MethodNumber;
						string methodName = "";

						switch (settings.MethodNumber)
						{
							case (int)EToneMappingMethod.DetailsEnhancer:
								methodName = "DetailsEnhancer";
								break;
							case (int)EToneMappingMethod.ToneCompressor:
								methodName = "ToneCompressor";
								break;
							case (int)EToneMappingMethod.ContrastOptimizer:
								methodName = "ContrastOptimizer";
								break;
							case (int)EToneMappingMethod.ToneBalancer:
								methodName = "ToneBalancer";
								break;
						}

						// The file name is OutputPath followed directly by the method name and
						// ".xmp". For example, "C:\Out\" with ToneCompressor gives
						// "C:\Out\ToneCompressor.xmp".
						InteropPM.WriteXmp(string.Format("{0}{1}.xmp", converter.OutputPath, methodName), method, settings.GetParams());
					}
				}
			}
		}

		/// <summary>
		/// Relays the converter's overall progress into NotifyProgress as non-local.
		/// </summary>
		private void BatchProgressedGloballyOccured(int curVal, int maxVal)
		{
			this.NotifyProgress(false, curVal, maxVal);
		}
		/// <summary>
		/// Relays per-file progress into NotifyProgress as local.
		/// </summary>
		private void BatchProgressedLocallyOccured(int curVal, int maxVal)
		{
			this.NotifyProgress(true, curVal, maxVal);
		}

		private void ButtonSettingsDEClick(object sender, System.EventArgs e)
		{
			frmDetailsEnhancer.ShowDialog();
		}
		private void ButtonSettingsTCClick(object sender, System.EventArgs e)
		{
			frmToneCompressor.ShowDialog();
		}

		/// <summary>
		/// Rebuilds the file list for the current conversion type. The selection is captured as
		/// text before the list is cleared and restored by exact string match, so files that are no
		/// longer listed simply stay unselected.
		/// </summary>
		private void SetSourceFiles(bool rememberSelection)
		{
			// SelectedItems is a live view of the list, so the texts are copied out before
			// Items.Clear empties it.
			ListBox.SelectedObjectCollection objColl = this.lstSource.SelectedItems;
			// When rememberSelection is false, the array still has the selection's length but
			// holds only nulls and is never read.
			string[] selected_files = new string[objColl.Count];
			if (rememberSelection)
			{
				for (int i = 0; i < selected_files.Length; i++)
				{
					selected_files[i] = objColl[i].ToString();
				}
			}
			DirectoryInfo dir = null;
			try
			{
				dir = new DirectoryInfo(SourcePath);
			}
			catch (SystemException)
			{
				// An unusable or missing source folder returns early and leaves the previous list
				// and converter state untouched.
				return;
			}

			if (dir != null && !dir.Exists)
			{
				return;
			}

			// ConversionType decides which extensions are listed, so it has to be computed from
			// the checkboxes first.
			SetBatchProperties(TwoPhaseConversionType.OnePhaseOnly);

			// Raw2Ldr lists every supported family, Raw2Hdr only raw files, and watermark mode
			// only JPEG and TIFF; any other type lists nothing.
			ArrayList exts = new ArrayList();

			if (converter.ConversionType == EConvertType.Raw2Ldr)
			{
				foreach (string ext in QuarevelConstants.HdrExtensions)
				{
					exts.Add(ext);
				}
				foreach (string ext in QuarevelConstants.ExrExtensions)
				{
					exts.Add(ext);
				}
				foreach (string ext in QuarevelConstants.RawExtensions)
				{
					exts.Add(ext);
				}
				foreach (string ext in QuarevelConstants.JpegExtensions)
				{
					exts.Add(ext);
				}
				foreach (string ext in QuarevelConstants.TiffExtensions)
				{
					exts.Add(ext);
				}
			}
			else if (converter.ConversionType == EConvertType.Raw2Hdr)
			{
				foreach (string ext in QuarevelConstants.RawExtensions)
				{
					exts.Add(ext);
				}
			}
			else if (converter.ConversionType == EConvertType.Phm2Watermark)
			{
				foreach (string ext in QuarevelConstants.JpegExtensions)
				{
					exts.Add(ext);
				}
				foreach (string ext in QuarevelConstants.TiffExtensions)
				{
					exts.Add(ext);
				}
			}

			// Clearing the list also drops the selection, which is why the selection was saved
			// above.
			this.lstSource.Items.Clear();
			tcEnabled = true;
			// rawEnabled becomes true only if at least one file matched a raw extension.
			// SetEnability uses it to enable the raw-only controls.
			rawEnabled = false;
			foreach (string strExt in exts)
			{
				// Files are grouped by extension in the order of exts, not sorted across groups.
				foreach (FileInfo file in 
					dir.GetFiles(string.Format("*.{0}", strExt)))
				{
					// string.Equals is case-sensitive here, so only an extension spelled exactly
					// as in RawExtensions sets rawEnabled.
					if (Array.Exists<string>(QuarevelConstants.RawExtensions, new Predicate<string>(strExt.Equals)))
					{
						rawEnabled = true;
					}
					this.lstSource.Items.Add(
						new FileItem(file.FullName));
				}
			}

			// Recomputes the numbered result folder under the possibly changed source folder.
			this.SetDestinationPathUnderSource();

			// go back to original
			SetBatchProperties(TwoPhaseConversionType.OnePhaseOnly);

			// Runs after the second SetBatchProperties, so Run's state reflects the rebuilt list.
			SetEnability();

			if (rememberSelection)
			{
				foreach (string selFile in selected_files)
				{
					for (int i = 0; i < lstSource.Items.Count; i++)
					{
						string curFile = lstSource.Items[i].ToString();
						if (selFile.CompareTo(curFile) == 0)
						{
							lstSource.SetSelected(i, true);
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Cancelling the dialog leaves the source and the list unchanged.
		/// </summary>
		private void ButtonSourceClick(object sender, System.EventArgs e)
		{
			if (dirSource.ShowDialog() == DialogResult.OK)
			{
				// The setter may also move the destination, and the list is then rebuilt,
				// reselecting entries whose text still matches.
				SourcePath = dirSource.SelectedPath;
				SetSourceFiles(true);
			}
		}
		/// <summary>
		/// Both are updated, so switching to same-as-source and back restores this folder.
		/// </summary>
		private void ButtonDestinationClick(object sender, System.EventArgs e)
		{
			if (dirDest.ShowDialog() == DialogResult.OK)
			{
				DestinationPath = dirDest.SelectedPath;
				CustomPath = dirDest.SelectedPath;
			}
		}

		/// <summary>
		/// Picks the first missing folder named after the result-folder text plus a number: "01" to
		/// "09", then "10", "11" and so on. It only computes the path and does not create the
		/// folder.
		/// </summary>
		private void SetDestinationPathUnderSource()
		{
			// Outside same-as-source mode the destination is left as it is.
			if (rbnSameAsSource.Checked)
			{
				int i = 1;
				bool cont = true;
				string suggestedDir =
					SourcePath + "\\" + LocalText.TextFileConvResfolder;
				string retStr = suggestedDir;
				// For example, with the folders ending in 01 and 02 present and 03 missing, the
				// loop stops at 03. From 10 on there is no leading zero, giving 10, 11 and so on.
				while (cont)
				{
					if (i < 10)
					{
						retStr = suggestedDir + string.Format("0{0}", i);
					}
					else
					{
						retStr = suggestedDir + string.Format("{0}", i);
					}

					if (!new DirectoryInfo(retStr).Exists)
					{
						cont = false;
					}
					++i;
				}
				DestinationPath = retStr;
			}
		}

		/// <summary>
		/// Hooked to both radio buttons, so it runs for the one being unchecked and for the one
		/// being checked.
		/// </summary>
		private void DestinationTypeCheckChanged(object sender, System.EventArgs e)
		{
			SetEnability();
			if (rbnCustomLocation.Checked)
			{
				// Switching to custom restores the last custom folder, which OnLoad sets to the
				// source folder.
				DestinationPath = CustomPath;
			}
			else
			{
				SetDestinationPathUnderSource();
			}
		}

		private void ShowNRStrengthValue()
		{
			// The value is truncated to an integer percentage, so 87.6 shows as "87%".
			lblStrengthValue.Text = ((int)sldStrength.CurrentValue).ToString() + "%";
		}

		private void NoiseSliderValueChanged(object obj, SliderArgs args)
		{
			ShowNRStrengthValue();
		}

		#endregion

		/// <summary>
		/// A format change can enable or disable the JPEG quality field.
		/// </summary>
		private void cbxLdrDest_SelectedIndexChanged(object sender, EventArgs e)
		{
			SetEnability();
		}

		/// <summary>
		/// A format change reruns SetEnability, which recalculates every control's enabled state.
		/// </summary>
		private void cbxHdrDest_SelectedIndexChanged(object sender, EventArgs e)
		{
			SetEnability();
		}

		#endregion

		/// <summary>
		/// Completion handling, including the UI reset, happens in BatchFinished, not here.
		/// </summary>
		private void ButtonStopClick(object sender, EventArgs e)
		{
			this.converter.StopBatch();
		}

		/// <summary>
		/// The link text is converted to a URL, then to a path, and passed to Explorer as its
		/// argument.
		/// </summary>
		private void BatchLogLinkClicked(object sender, LinkClickedEventArgs e)
		{
			Process.Start("explorer.exe", 
				MiscUtils.UrlToPath(
					MiscUtils.FormattedUrlToUrl(e.LinkText)));
		}

		/// <summary>
		/// Used only to re-post the two progress handlers below to the UI thread.
		/// </summary>
		private delegate void BatchProgressedHandler(int curVal, int maxVal);
		private void OnBatchProgressedGlobally(int curVal, int maxVal)
		{
			if (this.InvokeRequired)
			{
				this.Invoke(
					new BatchProgressedHandler(
						this.OnBatchProgressedGlobally), 
					new object[] { curVal, maxVal });
			}
			else
			{
				// Maximum is set before Value so that Value stays in range. ProgressBar throws
				// when Value exceeds Maximum.
				this.prgGlobal.Maximum = maxVal;
				// A curVal above maxVal or below the bar's Minimum still throws
				// ArgumentOutOfRangeException.
				this.prgGlobal.Value = curVal;
			}
		}
		private void OnBatchProgressedLocally(int curVal, int maxVal)
		{
			if (this.InvokeRequired)
			{
				this.Invoke(
					new BatchProgressedHandler(
					this.OnBatchProgressedLocally), 
					new object[] { curVal, maxVal });
			}
			else
			{
				// Maximum is set before Value, as for the global bar.
				this.prgLocal.Maximum = maxVal;
				this.prgLocal.Value = curVal;
			}
		}

		/// <summary>
		/// ToString returns Text so the combo shows the item's label.
		/// </summary>
		protected class ComboMenuItem : MenuItem
		{
			public override string ToString()
			{
				return this.Text;
			}

			/// <summary>
			/// The MenuItem base constructor stores txt as Text, which ToString returns.
			/// </summary>
			public ComboMenuItem(string txt) : base(txt) { }
		}

		/// <summary>
		/// Hooked only to rbnUsePreset, but it still runs in both directions because unchecking a
		/// radio button also raises CheckedChanged.
		/// </summary>
		private void UsePresetCheckedChanged(object sender, EventArgs e)
		{
			// Unlike SetEnability, this ignores watermark mode and the file list.
			this.presetControl.Enabled = this.rbnUsePreset.Checked;
			this.cbxProcessingMethod.Enabled = this.btnSetCustomSettings.Enabled = 
				this.rbnUseCustomSettings.Checked;
		}

		private void SetCustomSettingsButtonClicked(object sender, EventArgs e)
		{
			// Index -1 matches no case, so no dialog opens.
			switch (this.cbxProcessingMethod.SelectedIndex)
			{
				case 0:
					this.frmDetailsEnhancer.ShowDialog();
					break;
				case 1:
					this.frmContrastOptimizer.ShowDialog();
					break;
				case 2:
					this.frmToneBalancer.ShowDialog();
					break;
				case 3:
					this.frmToneCompressor.ShowDialog();
					break;
			}
		}

		/// <summary>
		/// Values chosen here are read only when Run is pressed.
		/// </summary>
		private void OutputOptionsButtonClicked(object sender, EventArgs e)
		{
			this.frmOutputOptionsForm.ShowDialog();
		}

		/// <summary>
		/// With nothing selected, the -1 index passes through unchanged as -1.
		/// </summary>
		public int SharpenPreset
		{
			get
			{
				// Indexes 0 and 1 pass through unchanged, and higher indexes drop by one. For
				// example, 0→0, 1→1, 2→1, 3→2, 5→4.
				return (this.cbxSharpen.SelectedIndex <= 1)? this.cbxSharpen.SelectedIndex : this.cbxSharpen.SelectedIndex - 1;
			}
		}
        
		/// <summary>
		/// Also -1 when nothing is selected.
		/// </summary>
		public int ContrastPreset
		{
			get
			{
				// Same mapping as SharpenPreset: 0→0, 1→1, 2→1, 3→2.
				return (this.cbxContrast.SelectedIndex <= 1)? this.cbxContrast.SelectedIndex : this.cbxContrast.SelectedIndex - 1;
			}
		}
    }
}
