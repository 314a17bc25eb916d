/*
 * Collects the settings for a batch HDR merge in a dialog and then configures and starts a single
 * BatchProcessor. The user picks source files or folders, how images are grouped into bracketed
 * sets, the preprocessing options, and where tone-mapping settings come from (a preset, custom
 * settings, or a batch preview). The user also picks output formats and a destination. OnLoad
 * fills the combos, restores registry settings and builds pathList, which filterFileList narrows
 * into filteredPathList. On Run, SetBatchProperties copies the control state into the processor
 * and builds its image and set-size arrays; the input is then validated, the output folder is
 * created, and StartBatch is called. Processor events are marshalled back to the UI thread to
 * update the log and the progress bars.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using AldeFen;
using AldeFen.Processing;
using AldeFen.Processing.Batch;
using AldeFen.Processing.Settings;
using Quarevel.Misc;
using ZaltaNix;
using ZaltaNix.Utils;
using Quarevel.Utils;
using Quarevel.Forms.Notifications;
using Quarevel.Forms.ToneMapping;

namespace Quarevel.Forms.Batch
{
	/// <summary>
	/// Summary description for BatchForm.
	/// </summary>
	public class BatchForm : QuarevelForm
	{
		/// <summary>
		/// Index of the "all images" entry that InitializeCombobox adds first to cmbBracket.
		/// BracketedSetSize turns it into a set size of 0, and every entry after it stands for
		/// index+1 images.
		/// </summary>
		const int cmbBracketChoiceAll = 0;

		#region Controls

		/// <summary>
		/// Shows a preview of the file selected in fileList. FileListSelectedIndexChanged loads the
		/// image into it.
		/// </summary>
		ZaltaNix.ImagePreviewUserControl imagePreviewControl;
		private System.Windows.Forms.Label lblFilterBy;
		private System.Windows.Forms.Label lblSelectBy;
		private ZaltaNix.KComboBox cbxFilter;
		private ZaltaNix.KCheckBox chkProcessSubfolders;
		private ZaltaNix.KButton btnRemove;
		private ZaltaNix.KButton btnSelect;
		private ZaltaNix.KComboBox cbxSubfolderType;
		private ZaltaNix.RoundedPanel pnlSource;
		private ZaltaNix.RoundedPanel pnlDestination;
		private ZaltaNix.KRadioButton rbnDestUnderSource;
		private ZaltaNix.KRadioButton rbnDestCustom;
		private ZaltaNix.KButton btnDestChoose;
		private ZaltaNix.TouchAwareTextBox txtDest;
		private ZaltaNix.KComboBox cbxSaveAs;
		private System.Windows.Forms.Label lblSaveOutputAs;
		private System.Windows.Forms.Label lblJpegQuality;
		private System.Windows.Forms.Label lblSaveHdrAs;
		private ZaltaNix.KComboBox cbxHdrSavedAs;
		private System.Windows.Forms.Label lblSource;
		private System.Windows.Forms.ProgressBar prgLocal;
		private System.Windows.Forms.ProgressBar prgGlobal;
		private System.Windows.Forms.Label lblDestination;
		private ZaltaNix.KButton btnCancel;
		private ZaltaNix.KButton btnStop;
		private ZaltaNix.BatchPresetControl presetControl;
		private ZaltaNix.KButton btnRun;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;
		
		#region Forms

		/// <summary>
		/// Auxiliary dialogs created once in the constructor with CloseHides set, so their settings
		/// survive between ShowDialog calls. They are read by SetBatchProperties and disposed in
		/// OnClosed.
		/// </summary>
		BatchSettingsForm frmHDR;
		BatchCustomSettings frmCustomSettings;
		NamingOptionsForm frmNaming;
		AdvancedSelectionOptionsForm frmAdvancedSelection;

		#endregion Forms

		#region Strings

		/// <summary>
		/// Folder that files are read from. It starts as the Personal folder, is replaced by the
		/// registry value in OnLoad, and is updated whenever the user picks files or a folder.
		/// </summary>
		private string sourcePath;
		/// <summary>
		/// Folder handed to batchProcessor.OutputPath. updateDest copies it from txtDest,
		/// clickDestCustom sets it, and SetBatchOutputFolder replaces it with the numbered result
		/// folder it creates.
		/// </summary>
		private string destPath;
		/// <summary>
		/// Destination chosen by the user for the custom-destination option. It is stored in the
		/// registry on close and restored in OnLoad.
		/// </summary>
		private string customPath;

		#endregion String Variables

		#region File Lists

		/// <summary>
		/// Raw candidates for the batch. Depending on the mode these are file paths, subfolder
		/// paths, or files interleaved from several subfolders; none of them has been
		/// format-checked yet.
		/// </summary>
		private System.Collections.ArrayList pathList;
		/// <summary>
		/// pathList narrowed by supported extension and by cbxFilter. This is what the list box
		/// shows and what SetBatchFileNamesFromForm feeds to the processor. It is null when
		/// pathList is null.
		/// </summary>
		private System.Collections.ArrayList filteredPathList;

		#endregion
        private ZaltaNix.KListBox fileList;
        private ZaltaNix.KRadioButton rbnSelectionFolder;
        private ZaltaNix.KRadioButton rbnSelectionFiles;
		private System.Windows.Forms.NumericUpDown nudJpgQuality;
        private ZaltaNix.KCheckBox chkSeparateSubfolders;
		
		/// <summary>
		/// Full paths of the immediate subfolders of the source folder. getAndSetPathListFromFolder
		/// fills it whenever subfolder processing is on.
		/// </summary>
		private ArrayList arrFolders;
        private ZaltaNix.RoundedPanel pnlBracketedSeqLength;
        private ZaltaNix.KRadioButton rbnAdvanced;
        private ZaltaNix.KComboBox cmbBracket;
        private ZaltaNix.KRadioButton rbnSelect;
        private System.Windows.Forms.Label lblNotifice;
        private System.Windows.Forms.Label lblSelect2;
        private ZaltaNix.KButton btnSelectAdvanced;
        private ZaltaNix.KCheckBox chkSkipHdrProcessing;
        private ZaltaNix.KCheckBox chkCreateHdrFile;

        private RichTextBox tbxBatchLog;
        private Label lblBracketSelection;
        private Label lblSaveDestination;
        private ZaltaNix.KButton btnMorePreprocessingOptions;
        private ZaltaNix.KCheckBox chkRemoveGhosts;
        private ZaltaNix.KCheckBox chkAlign;
        private System.Windows.Forms.Label lblProcessWith;
        private ZaltaNix.KCheckBox chkReduceNoise;
        private ZaltaNix.KButton btnNaming;
        private ZaltaNix.KCheckBox chkCrop;
        private ZaltaNix.KRadioButton rbnUsePreset;
        private ZaltaNix.KRadioButton rbnUseCustomSettings;
        private KButton btnSetCustomSettings;
        private Label lblMergeWith;
        private Label label1;
        private KComboBox cbxSharpen;
        private KComboBox cbxContrast;
        private Label label7;
        private Label label9;
        private RoundedPanel pnlBatchLogBorder;
        private KButton btnSetWithPreview;
        private KRadioButton rbnUseBatchPreview;
        private KCheckBox chkSaveSettingsInXMP;

		#endregion
		/// <summary>
		/// The log box's own font, captured in the constructor and reapplied to coloured log
		/// entries so that they keep the base font.
		/// </summary>
		Font batchLogFont ;
		ToolTip batchToolTip;

		/// <summary>
		/// Set by HandleOneBracketGenerationDone while HandleSetWithPreviewClicked polls it in a
		/// sleep loop. It is volatile so that each poll reads the current value.
		/// </summary>
		volatile bool oneBracketedSetHandled;

		/// <summary>
		/// Appends one line to the rich-text log and optionally colours it. Calls from other
		/// threads are re-posted to the UI thread through Invoke. Any exception raised by that
		/// check or by Invoke is swallowed, and the append then runs on the current thread.
		/// </summary>
		private void SetBatchLog(string val, Color col, Font font)
		{
			try
			{
				if (InvokeRequired)
				{
					Invoke (new SetText(SetBatchLog), new object[] {val,col,font});
					return;
				}
			}
			catch (Exception) {}			 

			lock (tbxBatchLog)
			{
				// Records the length before appending so that the new text can be selected. For
				// example, with 10 characters already present, appending a newline plus "abc"
				// selects positions 10 to 15, which includes the newline.
				int cLenBefore = tbxBatchLog.Text.Length;
				// Only the first entry goes in without a leading newline.
				if (tbxBatchLog.Lines.Length == 0)
					tbxBatchLog.AppendText(val);
				else tbxBatchLog.AppendText(Environment.NewLine + val);
				int cLenAfter = tbxBatchLog.Text.Length;
				tbxBatchLog.Focus();
				// The colour is saved so that it can be restored once the caret is back at the
				// end. Without this, later appended text would inherit the colour of the last
				// entry.
				Color oldc = tbxBatchLog.SelectionColor;
				// Color.Empty means the entry stays unstyled. The font is applied only together
				// with a colour, and a null font leaves the current font unchanged.
				if (col != Color.Empty)
				{
					tbxBatchLog.Select(cLenBefore,cLenAfter - cLenBefore);
					tbxBatchLog.SelectionColor = col;
					if (font != null)
						tbxBatchLog.SelectionFont = font;
				}
				// Collapses the selection to the end of the text so that the next append and
				// ScrollToCaret start from there.
				tbxBatchLog.Select(cLenAfter,0);
				tbxBatchLog.SelectionColor = oldc;
				try
				{
					tbxBatchLog.ScrollToCaret();
				} catch (Exception) {};
			}
		}

		/// <summary>
		/// Colours an entry while keeping the log's base font.
		/// </summary>
		private void SetBatchLog(string val, Color col)
		{
			SetBatchLog(val, col, batchLogFont);
		}


		/// <summary>
		/// Appends an entry with no colour change.
		/// </summary>
		private void SetBatchLog(string val)
		{
			SetBatchLog(val, Color.Empty);
		}
		
		/// <summary>
		/// Setting this appends a line rather than replacing the log. Reading it returns the whole
		/// log text.
		/// </summary>
		public string BatchLog
		{
			get 
			{
				return this.tbxBatchLog.Text;
			}
			set 
			{
				SetBatchLog(value);
			}
		}

		/// <summary>
		/// Debug messages appear only when MiscUtils tracing is enabled. They are shown in red and
		/// wrapped in parentheses, so "x" becomes "(x)".
		/// </summary>
		public string BatchLogDebug
		{
			get 
			{
				return this.tbxBatchLog.Text;
			}
			set 
			{
				if (MiscUtils.TracingEnabled) 
					SetBatchLog(string.Format("({0})",value), Color.Red);
			}
		}

		/// <summary>
		/// Written in black with a null font, so the existing font is kept. Because DetectUrls is
		/// on, URLs in the text become clickable and are handled by BatchLogLinkClicked.
		/// </summary>
		public string BatchLogLink
		{
			set 
			{
				SetBatchLog(value, Color.Black, null);
			}
		}

		/// <summary>
		/// Raw combo index. SetBatchProperties maps indices 2 to 4 to sharpen values and leaves the
		/// processor alone for index 1.
		/// </summary>
		public int SharpenPreset
		{
			get
			{
				return cbxSharpen.SelectedIndex;
			}
		}

		/// <summary>
		/// Raw combo index. SetBatchProperties maps indices 2 to 5 to contrast values and leaves
		/// the processor alone for index 1.
		/// </summary>
		public int ContrastPreset
		{
			get
			{
				return cbxContrast.SelectedIndex;
			}
		}


		#region Event Handlers

		public event QuarevelEvents.BatchProgressNumberHandler BatchProgressedGlobally;
		public event QuarevelEvents.BatchProgressNumberHandler BatchProgressedLocally;

		/// <summary>
		/// Re-raises a processor progress step as this form's local or global event. Global steps
		/// are also reported to GlobalProgressNotifier, with this form as the task key.
		/// </summary>
		protected void NotifyProgress(bool local, int curVal, int maxVal)
		{
			if (local)
			{
				if ( BatchProgressedLocally != null )
					BatchProgressedLocally(curVal, maxVal);	
			}
			else
			{
				if ( BatchProgressedGlobally != null )
					BatchProgressedGlobally(curVal, maxVal);					
				Quarevel.Utils.GlobalProgressNotifier.Instance.SetTaskProgress(this,curVal,maxVal);
			}
		}

		public event QuarevelEvents.BatchFinishedHandler BatchHasFinished;
		/// <summary>
		/// Always reports false to listeners, whatever the processor passed to BatchFinished.
		/// </summary>
		private void FireBatchFinished()
		{
			if ( BatchHasFinished != null )
			{
				BatchHasFinished(false);
			}
		}

		#endregion



		
        #region Processing Engine members

        /// <summary>
        /// One processor for the whole life of the form. Every run rewrites its properties in
        /// SetBatchProperties before StartBatch, so values that are not rewritten carry over from
        /// the previous run.
        /// </summary>
        AldeFen.Processing.Batch.BatchProcessor batchProcessor =
            new AldeFen.Processing.Batch.BatchProcessor();

        #endregion

		#region Constructor and Destructor
		/// <summary>
		/// Wires the processor's events to forwarders that re-raise them as this form's events. The
		/// form also subscribes to its own events, so external listeners and the progress bars are
		/// both updated. It then adjusts DPI-dependent sizes, wires handlers the designer does not
		/// set, creates the hidden auxiliary dialogs and restores the choice of settings source.
		/// </summary>
		public BatchForm()
		{
            //batchProcessor initialization
            batchProcessor.BatchProgressing +=
                new QuarevelEvents.BatchProgressHandler(this.BatchProgressing);

            // Processor progress reaches the bars in two hops: BatchProgressedGloballyOccured
            // calls NotifyProgress, which raises this form's BatchProgressedGlobally, which runs
            // OnBatchProgressedGlobally.
            batchProcessor.BatchProgressedGlobally +=
                new QuarevelEvents.BatchProgressNumberHandler(this.BatchProgressedGloballyOccured);

            batchProcessor.BatchProgressedLocally += 
                new QuarevelEvents.BatchProgressNumberHandler(this.BatchProgressedLocallyOccured);

            this.BatchProgressedGlobally +=
                new QuarevelEvents.BatchProgressNumberHandler(this.OnBatchProgressedGlobally);

            this.BatchProgressedLocally +=
                new QuarevelEvents.BatchProgressNumberHandler(this.OnBatchProgressedLocally);

            batchProcessor.BatchFinished +=
                new QuarevelEvents.BatchFinishedHandler(this.BatchFinished);

			// Temporary default source folder. OnLoad overwrites it with the registry value.
			sourcePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            // Scales the designer's 138 px drop-down width to the screen DPI. At a ratio of 1.5 it
            // becomes 207 px.
            presetControl.ComboBoxFilterPresets.DropDownWidth = (int)(138 * GraphicsUtils.DpiRatioX);
			presetControl.PresetComboSize = new Size(btnSetCustomSettings.Width, presetControl.PresetComboSize.Height);


			// On screens scaled above 100%, the preset combo is capped at its current size through
			// MaximumSize.
			if (GraphicsUtils.DpiRatioX > 1.0)
			{
				presetControl.ComboBoxFilterPresets.MaximumSize = new Size(presetControl.ComboBoxFilterPresets.Width, presetControl.ComboBoxFilterPresets.Height);

				presetControl.ComboBoxFilterPresets.Width = presetControl.ComboBoxFilterPresets.Width;
				presetControl.ComboBoxFilterPresets.DropDownWidth = presetControl.ComboBoxFilterPresets.DropDownWidth;
			}
			// AutoSize must be off for the explicit height to take effect. The height is 19 px
			// scaled by the DPI ratio.
			txtDest.AutoSize = false ;
			txtDest.Height = (int)(19 * GraphicsUtils.DpiRatioX);

			// ButtonRunClick rejects a run when the selected name equals the select-one text, so a
			// preset must be picked explicitly.
			presetControl.AddSelectOneItem = true;

			this.batchLogFont = tbxBatchLog.Font ;

			// DetectUrls turns logged paths into links and ReadOnly keeps the log from being
			// edited. Link clicks open Explorer through BatchLogLinkClicked.
			tbxBatchLog.DetectUrls = true;
			tbxBatchLog.ReadOnly = true;
			tbxBatchLog.MouseMove +=new MouseEventHandler(BatchLogMouseMove);
			tbxBatchLog.LinkClicked +=new System.Windows.Forms.LinkClickedEventHandler(BatchLogLinkClicked);

			cmbBracket.SelectedIndexChanged +=new System.EventHandler(this.cmbBracketSelectedIndexChanged);

            // All three settings-source radios share one handler, which runs for both the radio
            // being checked and the one being unchecked.
            rbnUsePreset.CheckedChanged += new System.EventHandler(this.UsePresetCheckedChanged);
            rbnUseCustomSettings.CheckedChanged += new System.EventHandler(UsePresetCheckedChanged);
            rbnUseBatchPreview.CheckedChanged += new System.EventHandler(UsePresetCheckedChanged);

			fileList.SelectedValueChanged += new System.EventHandler(this.fileListSelectedValueChanged);
			btnMorePreprocessingOptions.Click +=new System.EventHandler(this.MorePreprocessingOptionsClicked);
			
            chkCreateHdrFile.CheckedChanged += new System.EventHandler(CreateHdrCheckedChanged);
            chkSkipHdrProcessing.CheckedChanged += new System.EventHandler(SkipHdrProcessingCheckedChanged);
			
            chkAlign.CheckedChanged +=new System.EventHandler(this.changeChkAlign);
            btnSetCustomSettings.Click += new EventHandler(SetCustomSettingsClicked);
			btnSetWithPreview.Click += new EventHandler(HandleSetWithPreviewClicked);
            btnNaming.Click += new EventHandler(clickSettingsNaming);
			
            // Both progress bars stay hidden until a run starts. ButtonRunClick shows the global
            // bar only when there is more than one set.
            prgGlobal.Visible = prgLocal.Visible = false;

			// CloseHides keeps each dialog alive when it is closed, so the same instance and its
			// settings are reused. ForceClose is false for the same reason.
			frmHDR = new BatchSettingsForm();
			frmHDR.CloseHides = true; frmHDR.ForceClose = false;
			frmCustomSettings = new BatchCustomSettings();
			frmCustomSettings.CloseHides = true; frmCustomSettings.ForceClose = false;
			frmNaming = new NamingOptionsForm();
			frmNaming.CloseHides = true; frmNaming.ForceClose = false;
			frmAdvancedSelection = new AdvancedSelectionOptionsForm();
			frmAdvancedSelection.CloseHides = true; frmAdvancedSelection.ForceClose = false;

			// Runs after the preprocessing dialog closes so that align and crop can follow its
			// strip-by-strip setting.
			frmHDR.FormClosing +=new FormClosingEventHandler(HdrFormClosing);

			// Stays disabled until an item in the list is selected, which
			// fileListSelectedValueChanged detects.
			this.btnRemove.Enabled = false;

            // Setting Checked raises CheckedChanged, and UsePresetCheckedChanged then writes both
            // radio states back to the registry.
            rbnUseCustomSettings.Checked = RegistryAccess.BatchSettings.CustomPresetUsedLastTime;

            rbnUseBatchPreview.Checked = RegistryAccess.BatchSettings.LastUsedBacthPreview;
        }

        /// <summary>
        /// When HDR processing is skipped, every tone-mapping choice is disabled. When it is
        /// re-enabled, each setter control is enabled only if its own radio is checked.
        /// </summary>
        private void SkipHdrProcessingCheckedChanged(object sender, EventArgs e)
        {
            bool activateProcessingSettings = !chkSkipHdrProcessing.Checked;
            lblProcessWith.Enabled = activateProcessingSettings;
            rbnUsePreset.Enabled = rbnUseCustomSettings.Enabled = rbnUseBatchPreview.Enabled = activateProcessingSettings;

            presetControl.Enabled = activateProcessingSettings && rbnUsePreset.Checked;

            btnSetCustomSettings.Enabled = activateProcessingSettings && rbnUseCustomSettings.Checked;
            btnSetWithPreview.Enabled = activateProcessingSettings && rbnUseBatchPreview.Checked;
            chkSaveSettingsInXMP.Enabled = activateProcessingSettings;
        }

        /// <summary>
        /// Skipping processing is offered only while an HDR file is kept. Unchecking the HDR file
        /// also clears the skip box, which runs SkipHdrProcessingCheckedChanged and re-enables the
        /// processing choices.
        /// </summary>
        private void CreateHdrCheckedChanged(object sender, EventArgs e)
        {
            if (!chkCreateHdrFile.Checked)
            {
                chkSkipHdrProcessing.Checked = false;
            }
            chkSkipHdrProcessing.Enabled = chkCreateHdrFile.Checked;
            cbxHdrSavedAs.Enabled = lblSaveHdrAs.Enabled = chkCreateHdrFile.Checked;
        }

        /// <summary>
        /// Enables only the setter control that belongs to the checked radio, unless processing is
        /// skipped. It also stores the choice in the registry and refreshes the XMP tooltip, whose
        /// text depends on this choice.
        /// </summary>
        private void UsePresetCheckedChanged(object sender, EventArgs e)
        {
            presetControl.Enabled = rbnUsePreset.Checked && !chkSkipHdrProcessing.Checked;
            btnSetCustomSettings.Enabled = rbnUseCustomSettings.Checked && !chkSkipHdrProcessing.Checked;
            btnSetWithPreview.Enabled = rbnUseBatchPreview.Checked && !chkSkipHdrProcessing.Checked;
            RegistryAccess.BatchSettings.CustomPresetUsedLastTime  = rbnUseCustomSettings.Checked;
            RegistryAccess.BatchSettings.LastUsedBacthPreview = rbnUseBatchPreview.Checked;

            SetDynamicToolTips();
        }

		/// <summary>
		/// In strip-by-strip mode align and crop are unchecked and locked. Otherwise only align is
		/// re-enabled, and crop availability is left to changeChkAlign.
		/// </summary>
		private void HdrFormClosing(object sender, FormClosingEventArgs e)
		{
			if (frmHDR.Settings.StripByStrip)
			{
				chkCrop.Checked = false;
				chkAlign.Checked = false;
				chkCrop.Enabled = false;
				chkAlign.Enabled = false;
			}
			else 
				chkAlign.Enabled = true;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			// The batch-preview objects are released outside the disposing check, in this order:
			// the preview form, the settings controller, then the bracket controller. This happens
			// only when a bracket controller exists.
			if (BracketController != null)
			{
				if (AssociatedHdrFormForBatchPreview != null)
				{
					AssociatedHdrFormForBatchPreview.Dispose();
					AssociatedHdrFormForBatchPreview = null;
				}

				if (CtrlSettingsBatchPreview != null)
				{
					CtrlSettingsBatchPreview.Dispose();
					CtrlSettingsBatchPreview = null ;
				}
				BracketController.Dispose();
				BracketController = null ;
			}
			base.Dispose( disposing );
		}

		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BatchForm));
            this.presetControl = new ZaltaNix.BatchPresetControl();
            this.lblSource = new System.Windows.Forms.Label();
            this.prgLocal = new System.Windows.Forms.ProgressBar();
            this.prgGlobal = new System.Windows.Forms.ProgressBar();
            this.lblDestination = new System.Windows.Forms.Label();
            this.lblBracketSelection = new System.Windows.Forms.Label();
            this.lblProcessWith = new System.Windows.Forms.Label();
            this.lblMergeWith = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.btnSetWithPreview = new ZaltaNix.KButton();
            this.rbnUseBatchPreview = new ZaltaNix.KRadioButton();
            this.pnlBatchLogBorder = new ZaltaNix.RoundedPanel();
            this.tbxBatchLog = new System.Windows.Forms.RichTextBox();
            this.cbxSharpen = new ZaltaNix.KComboBox();
            this.lblFilterBy = new System.Windows.Forms.Label();
            this.btnStop = new ZaltaNix.KButton();
            this.btnCancel = new ZaltaNix.KButton();
            this.btnRun = new ZaltaNix.KButton();
            this.btnSelect = new ZaltaNix.KButton();
            this.btnRemove = new ZaltaNix.KButton();
            this.imagePreviewControl = new ZaltaNix.ImagePreviewUserControl();
            this.cbxFilter = new ZaltaNix.KComboBox();
            this.pnlDestination = new ZaltaNix.RoundedPanel();
            this.chkSaveSettingsInXMP = new ZaltaNix.KCheckBox();
            this.txtDest = new ZaltaNix.TouchAwareTextBox();
            this.lblSaveDestination = new System.Windows.Forms.Label();
            this.chkSeparateSubfolders = new ZaltaNix.KCheckBox();
            this.chkSkipHdrProcessing = new ZaltaNix.KCheckBox();
            this.chkCreateHdrFile = new ZaltaNix.KCheckBox();
            this.lblSaveHdrAs = new System.Windows.Forms.Label();
            this.lblJpegQuality = new System.Windows.Forms.Label();
            this.lblSaveOutputAs = new System.Windows.Forms.Label();
            this.cbxHdrSavedAs = new ZaltaNix.KComboBox();
            this.cbxSaveAs = new ZaltaNix.KComboBox();
            this.btnDestChoose = new ZaltaNix.KButton();
            this.rbnDestCustom = new ZaltaNix.KRadioButton();
            this.rbnDestUnderSource = new ZaltaNix.KRadioButton();
            this.nudJpgQuality = new System.Windows.Forms.NumericUpDown();
            this.pnlSource = new ZaltaNix.RoundedPanel();
            this.rbnSelectionFiles = new ZaltaNix.KRadioButton();
            this.fileList = new ZaltaNix.KListBox();
            this.lblSelectBy = new System.Windows.Forms.Label();
            this.rbnSelectionFolder = new ZaltaNix.KRadioButton();
            this.cbxSubfolderType = new ZaltaNix.KComboBox();
            this.chkProcessSubfolders = new ZaltaNix.KCheckBox();
            this.pnlBracketedSeqLength = new ZaltaNix.RoundedPanel();
            this.rbnAdvanced = new ZaltaNix.KRadioButton();
            this.cmbBracket = new ZaltaNix.KComboBox();
            this.rbnSelect = new ZaltaNix.KRadioButton();
            this.lblNotifice = new System.Windows.Forms.Label();
            this.lblSelect2 = new System.Windows.Forms.Label();
            this.btnSelectAdvanced = new ZaltaNix.KButton();
            this.btnMorePreprocessingOptions = new ZaltaNix.KButton();
            this.chkRemoveGhosts = new ZaltaNix.KCheckBox();
            this.chkAlign = new ZaltaNix.KCheckBox();
            this.chkReduceNoise = new ZaltaNix.KCheckBox();
            this.btnNaming = new ZaltaNix.KButton();
            this.chkCrop = new ZaltaNix.KCheckBox();
            this.rbnUsePreset = new ZaltaNix.KRadioButton();
            this.rbnUseCustomSettings = new ZaltaNix.KRadioButton();
            this.btnSetCustomSettings = new ZaltaNix.KButton();
            this.cbxContrast = new ZaltaNix.KComboBox();
            this.presetControl.SuspendLayout();
            this.pnlBatchLogBorder.SuspendLayout();
            this.pnlDestination.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudJpgQuality)).BeginInit();
            this.pnlSource.SuspendLayout();
            this.pnlBracketedSeqLength.SuspendLayout();
            this.SuspendLayout();
            // 
            // presetControl
            // 
            resources.ApplyResources(this.presetControl, "presetControl");
            this.presetControl.AddSelectOneItem = false;
            this.presetControl.BackColor = System.Drawing.Color.Transparent;
            // 
            // presetControl.ComboBoxFilterPresets
            // 
            resources.ApplyResources(this.presetControl.ComboBoxFilterPresets, "presetControl.ComboBoxFilterPresets");
            this.presetControl.ComboBoxFilterPresets.BackColor = System.Drawing.Color.Transparent;
            this.presetControl.ComboBoxFilterPresets.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.QuarevelYellow;
            this.presetControl.ComboBoxFilterPresets.CustomControlSize = Quarevel.Misc.ECustomControlSize.Medium;
            this.presetControl.ComboBoxFilterPresets.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.presetControl.ComboBoxFilterPresets.DropDownHeight = 300;
            this.presetControl.ComboBoxFilterPresets.DropDownItemHeight = 18;
            this.presetControl.ComboBoxFilterPresets.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.presetControl.ComboBoxFilterPresets.DropDownWidth = 138;
            this.presetControl.ComboBoxFilterPresets.ItemsCanBeChecked = true;
            this.presetControl.ComboBoxFilterPresets.Name = "ComboBoxFilterPresets";
            // 
            // presetControl.ComboBoxPresetsList
            // 
            resources.ApplyResources(this.presetControl.ComboBoxPresetsList, "presetControl.ComboBoxPresets");
            this.presetControl.ComboBoxPresetsList.Name = "ComboBoxPresets";
            this.presetControl.FusionPresetsEnabled = true;
            // 
            // presetControl.LabelFilterPresets
            // 
            resources.ApplyResources(this.presetControl.LabelFilterPresets, "presetControl.LabelFilterPresets");
            this.presetControl.LabelFilterPresets.BackColor = System.Drawing.Color.Transparent;
            this.presetControl.LabelFilterPresets.Name = "LabelFilterPresets";
            this.presetControl.Name = "presetControl";
            this.presetControl.SelectedName = null;
            // 
            // lblSource
            // 
            resources.ApplyResources(this.lblSource, "lblSource");
            this.lblSource.Name = "lblSource";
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
            // lblDestination
            // 
            resources.ApplyResources(this.lblDestination, "lblDestination");
            this.lblDestination.Name = "lblDestination";
            // 
            // lblBracketSelection
            // 
            resources.ApplyResources(this.lblBracketSelection, "lblBracketSelection");
            this.lblBracketSelection.Name = "lblBracketSelection";
            // 
            // lblProcessWith
            // 
            resources.ApplyResources(this.lblProcessWith, "lblProcessWith");
            this.lblProcessWith.BackColor = System.Drawing.Color.Transparent;
            this.lblProcessWith.Name = "lblProcessWith";
            // 
            // lblMergeWith
            // 
            resources.ApplyResources(this.lblMergeWith, "lblMergeWith");
            this.lblMergeWith.BackColor = System.Drawing.Color.Transparent;
            this.lblMergeWith.Name = "lblMergeWith";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Name = "label1";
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
            // btnSetWithPreview
            // 
            resources.ApplyResources(this.btnSetWithPreview, "btnSetWithPreview");
            this.btnSetWithPreview.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.QuarevelYellow;
            this.btnSetWithPreview.ControlType = Quarevel.Misc.ECustomControlType.Icon;
            this.btnSetWithPreview.Icon = null;
            this.btnSetWithPreview.IsExpanded = false;
            this.btnSetWithPreview.IsFlatButton = false;
            this.btnSetWithPreview.IsPushButton = false;
            this.btnSetWithPreview.IsSelectePushButton = true;
            this.btnSetWithPreview.IsToggleButton = false;
            this.btnSetWithPreview.IsToggled = false;
            this.btnSetWithPreview.Name = "btnSetWithPreview";
            this.btnSetWithPreview.PushButtonFace = null;
            // 
            // rbnUseBatchPreview
            // 
            resources.ApplyResources(this.rbnUseBatchPreview, "rbnUseBatchPreview");
            this.rbnUseBatchPreview.BackColor = System.Drawing.Color.Transparent;
            this.rbnUseBatchPreview.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.QuarevelYellow;
            this.rbnUseBatchPreview.Name = "rbnUseBatchPreview";
            this.rbnUseBatchPreview.Tag = "1";
            this.rbnUseBatchPreview.UseVisualStyleBackColor = false;
            // 
            // pnlBatchLogBorder
            // 
            resources.ApplyResources(this.pnlBatchLogBorder, "pnlBatchLogBorder");
            this.pnlBatchLogBorder.BackColor = System.Drawing.Color.White;
            this.pnlBatchLogBorder.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.QuarevelYellow;
            this.pnlBatchLogBorder.Controls.Add(this.tbxBatchLog);
            this.pnlBatchLogBorder.ControlType = Quarevel.Misc.ECustomControlType.NoBorderLow;
            this.pnlBatchLogBorder.Name = "pnlBatchLogBorder";
            // 
            // tbxBatchLog
            // 
            resources.ApplyResources(this.tbxBatchLog, "tbxBatchLog");
            this.tbxBatchLog.BackColor = System.Drawing.Color.White;
            this.tbxBatchLog.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbxBatchLog.Name = "tbxBatchLog";
            // 
            // cbxSharpen
            // 
            resources.ApplyResources(this.cbxSharpen, "cbxSharpen");
            this.cbxSharpen.BackColor = System.Drawing.Color.Transparent;
            this.cbxSharpen.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.QuarevelYellow;
            this.cbxSharpen.CustomControlSize = Quarevel.Misc.ECustomControlSize.Medium;
            this.cbxSharpen.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.cbxSharpen.DropDownHeight = 200;
            this.cbxSharpen.DropDownItemHeight = 24;
            this.cbxSharpen.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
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
            // lblFilterBy
            // 
            resources.ApplyResources(this.lblFilterBy, "lblFilterBy");
            this.lblFilterBy.BackColor = System.Drawing.Color.Transparent;
            this.lblFilterBy.Name = "lblFilterBy";
            // 
            // btnStop
            // 
            resources.ApplyResources(this.btnStop, "btnStop");
            this.btnStop.BackColor = System.Drawing.Color.Transparent;
            this.btnStop.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.QuarevelYellow;
            this.btnStop.ControlType = Quarevel.Misc.ECustomControlType.SimpleMedium;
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
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.BackColor = System.Drawing.Color.Transparent;
            this.btnCancel.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.QuarevelYellow;
            this.btnCancel.ControlType = Quarevel.Misc.ECustomControlType.SimpleMedium;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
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
            resources.ApplyResources(this.btnRun, "btnRun");
            this.btnRun.BackColor = System.Drawing.Color.Transparent;
            this.btnRun.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.QuarevelYellow;
            this.btnRun.ControlType = Quarevel.Misc.ECustomControlType.SimpleMediumDefault;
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
            // btnSelect
            // 
            resources.ApplyResources(this.btnSelect, "btnSelect");
            this.btnSelect.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.QuarevelYellow;
            this.btnSelect.ControlType = Quarevel.Misc.ECustomControlType.Icon;
            this.btnSelect.Icon = null;
            this.btnSelect.IsExpanded = false;
            this.btnSelect.IsFlatButton = false;
            this.btnSelect.IsPushButton = false;
            this.btnSelect.IsSelectePushButton = true;
            this.btnSelect.IsToggleButton = false;
            this.btnSelect.IsToggled = false;
            this.btnSelect.Name = "btnSelect";
            this.btnSelect.PushButtonFace = null;
            this.btnSelect.Click += new System.EventHandler(this.clickSelectSource);
            // 
            // btnRemove
            // 
            resources.ApplyResources(this.btnRemove, "btnRemove");
            this.btnRemove.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.QuarevelYellow;
            this.btnRemove.ControlType = Quarevel.Misc.ECustomControlType.Icon;
            this.btnRemove.Icon = null;
            this.btnRemove.IsExpanded = false;
            this.btnRemove.IsFlatButton = false;
            this.btnRemove.IsPushButton = false;
            this.btnRemove.IsSelectePushButton = true;
            this.btnRemove.IsToggleButton = false;
            this.btnRemove.IsToggled = false;
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.PushButtonFace = null;
            this.btnRemove.Click += new System.EventHandler(this.removeFiles);
            // 
            // imagePreviewControl
            // 
            resources.ApplyResources(this.imagePreviewControl, "imagePreviewControl");
            this.imagePreviewControl.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
            this.imagePreviewControl.InfoSelectMultipleVisible = false;
            this.imagePreviewControl.Name = "imagePreviewControl";
            this.imagePreviewControl.PreviewHeight = 130;
            this.imagePreviewControl.PreviewWidth = 130;
            this.imagePreviewControl.ShowPreview = true;
            // 
            // cbxFilter
            // 
            resources.ApplyResources(this.cbxFilter, "cbxFilter");
            this.cbxFilter.BackColor = System.Drawing.Color.Transparent;
            this.cbxFilter.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.QuarevelYellow;
            this.cbxFilter.CustomControlSize = Quarevel.Misc.ECustomControlSize.Small;
            this.cbxFilter.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.cbxFilter.DropDownHeight = 200;
            this.cbxFilter.DropDownItemHeight = 16;
            this.cbxFilter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxFilter.ItemsCanBeChecked = true;
            this.cbxFilter.Name = "cbxFilter";
            // 
            // pnlDestination
            // 
            resources.ApplyResources(this.pnlDestination, "pnlDestination");
            this.pnlDestination.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
            this.pnlDestination.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.QuarevelYellow;
            this.pnlDestination.Controls.Add(this.chkSaveSettingsInXMP);
            this.pnlDestination.Controls.Add(this.txtDest);
            this.pnlDestination.Controls.Add(this.lblSaveDestination);
            this.pnlDestination.Controls.Add(this.chkSeparateSubfolders);
            this.pnlDestination.Controls.Add(this.chkSkipHdrProcessing);
            this.pnlDestination.Controls.Add(this.chkCreateHdrFile);
            this.pnlDestination.Controls.Add(this.lblSaveHdrAs);
            this.pnlDestination.Controls.Add(this.lblJpegQuality);
            this.pnlDestination.Controls.Add(this.lblSaveOutputAs);
            this.pnlDestination.Controls.Add(this.cbxHdrSavedAs);
            this.pnlDestination.Controls.Add(this.cbxSaveAs);
            this.pnlDestination.Controls.Add(this.btnDestChoose);
            this.pnlDestination.Controls.Add(this.rbnDestCustom);
            this.pnlDestination.Controls.Add(this.rbnDestUnderSource);
            this.pnlDestination.Controls.Add(this.nudJpgQuality);
            this.pnlDestination.ControlType = Quarevel.Misc.ECustomControlType.NoBorderLow;
            this.pnlDestination.Name = "pnlDestination";
            // 
            // chkSaveSettingsInXMP
            // 
            resources.ApplyResources(this.chkSaveSettingsInXMP, "chkSaveSettingsInXMP");
            this.chkSaveSettingsInXMP.BackColor = System.Drawing.Color.Transparent;
            this.chkSaveSettingsInXMP.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.QuarevelYellow;
            this.chkSaveSettingsInXMP.CustomControlSize = Quarevel.Misc.ECustomControlSize.Small;
            this.chkSaveSettingsInXMP.Name = "chkSaveSettingsInXMP";
            this.chkSaveSettingsInXMP.UseVisualStyleBackColor = false;
            // 
            // txtDest
            // 
            resources.ApplyResources(this.txtDest, "txtDest");
            this.txtDest.BackColor = System.Drawing.SystemColors.Control;
            this.txtDest.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtDest.Name = "txtDest";
            // 
            // lblSaveDestination
            // 
            resources.ApplyResources(this.lblSaveDestination, "lblSaveDestination");
            this.lblSaveDestination.BackColor = System.Drawing.Color.Transparent;
            this.lblSaveDestination.Name = "lblSaveDestination";
            // 
            // chkSeparateSubfolders
            // 
            resources.ApplyResources(this.chkSeparateSubfolders, "chkSeparateSubfolders");
            this.chkSeparateSubfolders.BackColor = System.Drawing.Color.Transparent;
            this.chkSeparateSubfolders.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.QuarevelYellow;
            this.chkSeparateSubfolders.CustomControlSize = Quarevel.Misc.ECustomControlSize.Small;
            this.chkSeparateSubfolders.Name = "chkSeparateSubfolders";
            this.chkSeparateSubfolders.UseVisualStyleBackColor = false;
            // 
            // chkSkipHdrProcessing
            // 
            resources.ApplyResources(this.chkSkipHdrProcessing, "chkSkipHdrProcessing");
            this.chkSkipHdrProcessing.BackColor = System.Drawing.Color.Transparent;
            this.chkSkipHdrProcessing.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.QuarevelYellow;
            this.chkSkipHdrProcessing.CustomControlSize = Quarevel.Misc.ECustomControlSize.Small;
            this.chkSkipHdrProcessing.Name = "chkSkipHdrProcessing";
            this.chkSkipHdrProcessing.UseVisualStyleBackColor = false;
            // 
            // chkCreateHdrFile
            // 
            resources.ApplyResources(this.chkCreateHdrFile, "chkCreateHdrFile");
            this.chkCreateHdrFile.BackColor = System.Drawing.Color.Transparent;
            this.chkCreateHdrFile.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.QuarevelYellow;
            this.chkCreateHdrFile.CustomControlSize = Quarevel.Misc.ECustomControlSize.Medium;
            this.chkCreateHdrFile.Name = "chkCreateHdrFile";
            this.chkCreateHdrFile.UseVisualStyleBackColor = false;
            // 
            // lblSaveHdrAs
            // 
            resources.ApplyResources(this.lblSaveHdrAs, "lblSaveHdrAs");
            this.lblSaveHdrAs.BackColor = System.Drawing.Color.Transparent;
            this.lblSaveHdrAs.Name = "lblSaveHdrAs";
            // 
            // lblJpegQuality
            // 
            resources.ApplyResources(this.lblJpegQuality, "lblJpegQuality");
            this.lblJpegQuality.BackColor = System.Drawing.Color.Transparent;
            this.lblJpegQuality.Name = "lblJpegQuality";
            // 
            // lblSaveOutputAs
            // 
            resources.ApplyResources(this.lblSaveOutputAs, "lblSaveOutputAs");
            this.lblSaveOutputAs.BackColor = System.Drawing.Color.Transparent;
            this.lblSaveOutputAs.Name = "lblSaveOutputAs";
            // 
            // cbxHdrSavedAs
            // 
            resources.ApplyResources(this.cbxHdrSavedAs, "cbxHdrSavedAs");
            this.cbxHdrSavedAs.BackColor = System.Drawing.Color.Transparent;
            this.cbxHdrSavedAs.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.QuarevelYellow;
            this.cbxHdrSavedAs.CustomControlSize = Quarevel.Misc.ECustomControlSize.Small;
            this.cbxHdrSavedAs.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.cbxHdrSavedAs.DropDownHeight = 200;
            this.cbxHdrSavedAs.DropDownItemHeight = 16;
            this.cbxHdrSavedAs.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxHdrSavedAs.ItemsCanBeChecked = true;
            this.cbxHdrSavedAs.Name = "cbxHdrSavedAs";
            // 
            // cbxSaveAs
            // 
            resources.ApplyResources(this.cbxSaveAs, "cbxSaveAs");
            this.cbxSaveAs.BackColor = System.Drawing.Color.Transparent;
            this.cbxSaveAs.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.QuarevelYellow;
            this.cbxSaveAs.CustomControlSize = Quarevel.Misc.ECustomControlSize.Medium;
            this.cbxSaveAs.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.cbxSaveAs.DropDownHeight = 200;
            this.cbxSaveAs.DropDownItemHeight = 18;
            this.cbxSaveAs.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxSaveAs.ItemsCanBeChecked = true;
            this.cbxSaveAs.Name = "cbxSaveAs";
            // 
            // btnDestChoose
            // 
            resources.ApplyResources(this.btnDestChoose, "btnDestChoose");
            this.btnDestChoose.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.QuarevelYellow;
            this.btnDestChoose.ControlType = Quarevel.Misc.ECustomControlType.Icon;
            this.btnDestChoose.Icon = null;
            this.btnDestChoose.IsExpanded = false;
            this.btnDestChoose.IsFlatButton = false;
            this.btnDestChoose.IsPushButton = false;
            this.btnDestChoose.IsSelectePushButton = true;
            this.btnDestChoose.IsToggleButton = false;
            this.btnDestChoose.IsToggled = false;
            this.btnDestChoose.Name = "btnDestChoose";
            this.btnDestChoose.PushButtonFace = null;
            this.btnDestChoose.Click += new System.EventHandler(this.clickDestCustom);
            // 
            // rbnDestCustom
            // 
            resources.ApplyResources(this.rbnDestCustom, "rbnDestCustom");
            this.rbnDestCustom.BackColor = System.Drawing.Color.Transparent;
            this.rbnDestCustom.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.QuarevelYellow;
            this.rbnDestCustom.Name = "rbnDestCustom";
            this.rbnDestCustom.Tag = "1";
            this.rbnDestCustom.UseVisualStyleBackColor = false;
            this.rbnDestCustom.CheckedChanged += new System.EventHandler(this.changeDestType);
            // 
            // rbnDestUnderSource
            // 
            resources.ApplyResources(this.rbnDestUnderSource, "rbnDestUnderSource");
            this.rbnDestUnderSource.BackColor = System.Drawing.Color.Transparent;
            this.rbnDestUnderSource.Checked = true;
            this.rbnDestUnderSource.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.QuarevelYellow;
            this.rbnDestUnderSource.Name = "rbnDestUnderSource";
            this.rbnDestUnderSource.TabStop = true;
            this.rbnDestUnderSource.Tag = "1";
            this.rbnDestUnderSource.UseVisualStyleBackColor = false;
            this.rbnDestUnderSource.CheckedChanged += new System.EventHandler(this.changeDestType);
            // 
            // nudJpgQuality
            // 
            resources.ApplyResources(this.nudJpgQuality, "nudJpgQuality");
            this.nudJpgQuality.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.nudJpgQuality.Name = "nudJpgQuality";
            // 
            // pnlSource
            // 
            resources.ApplyResources(this.pnlSource, "pnlSource");
            this.pnlSource.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
            this.pnlSource.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.QuarevelYellow;
            this.pnlSource.Controls.Add(this.rbnSelectionFiles);
            this.pnlSource.Controls.Add(this.fileList);
            this.pnlSource.Controls.Add(this.lblSelectBy);
            this.pnlSource.Controls.Add(this.rbnSelectionFolder);
            this.pnlSource.Controls.Add(this.cbxSubfolderType);
            this.pnlSource.Controls.Add(this.chkProcessSubfolders);
            this.pnlSource.Controls.Add(this.btnRemove);
            this.pnlSource.Controls.Add(this.lblFilterBy);
            this.pnlSource.Controls.Add(this.imagePreviewControl);
            this.pnlSource.Controls.Add(this.btnSelect);
            this.pnlSource.Controls.Add(this.cbxFilter);
            this.pnlSource.ControlType = Quarevel.Misc.ECustomControlType.NoBorderLow;
            this.pnlSource.Name = "pnlSource";
            // 
            // rbnSelectionFiles
            // 
            resources.ApplyResources(this.rbnSelectionFiles, "rbnSelectionFiles");
            this.rbnSelectionFiles.BackColor = System.Drawing.Color.Transparent;
            this.rbnSelectionFiles.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.QuarevelYellow;
            this.rbnSelectionFiles.Name = "rbnSelectionFiles";
            this.rbnSelectionFiles.Tag = "1";
            this.rbnSelectionFiles.UseVisualStyleBackColor = false;
            this.rbnSelectionFiles.Click += new System.EventHandler(this.changeSelectionType);
            // 
            // fileList
            // 
            resources.ApplyResources(this.fileList, "fileList");
            this.fileList.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.fileList.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.fileList.Name = "fileList";
            this.fileList.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.fileList.SelectedIndexChanged += new System.EventHandler(this.FileListSelectedIndexChanged);
            // 
            // lblSelectBy
            // 
            resources.ApplyResources(this.lblSelectBy, "lblSelectBy");
            this.lblSelectBy.BackColor = System.Drawing.Color.Transparent;
            this.lblSelectBy.Name = "lblSelectBy";
            // 
            // rbnSelectionFolder
            // 
            resources.ApplyResources(this.rbnSelectionFolder, "rbnSelectionFolder");
            this.rbnSelectionFolder.BackColor = System.Drawing.Color.Transparent;
            this.rbnSelectionFolder.Checked = true;
            this.rbnSelectionFolder.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.QuarevelYellow;
            this.rbnSelectionFolder.Name = "rbnSelectionFolder";
            this.rbnSelectionFolder.TabStop = true;
            this.rbnSelectionFolder.Tag = "1";
            this.rbnSelectionFolder.UseVisualStyleBackColor = false;
            this.rbnSelectionFolder.Click += new System.EventHandler(this.changeSelectionType);
            // 
            // cbxSubfolderType
            // 
            resources.ApplyResources(this.cbxSubfolderType, "cbxSubfolderType");
            this.cbxSubfolderType.BackColor = System.Drawing.Color.Transparent;
            this.cbxSubfolderType.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.QuarevelYellow;
            this.cbxSubfolderType.CustomControlSize = Quarevel.Misc.ECustomControlSize.Small;
            this.cbxSubfolderType.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.cbxSubfolderType.DropDownHeight = 200;
            this.cbxSubfolderType.DropDownItemHeight = 16;
            this.cbxSubfolderType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxSubfolderType.ItemsCanBeChecked = true;
            this.cbxSubfolderType.Name = "cbxSubfolderType";
            // 
            // chkProcessSubfolders
            // 
            resources.ApplyResources(this.chkProcessSubfolders, "chkProcessSubfolders");
            this.chkProcessSubfolders.BackColor = System.Drawing.Color.Transparent;
            this.chkProcessSubfolders.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.QuarevelYellow;
            this.chkProcessSubfolders.CustomControlSize = Quarevel.Misc.ECustomControlSize.Small;
            this.chkProcessSubfolders.Name = "chkProcessSubfolders";
            this.chkProcessSubfolders.UseVisualStyleBackColor = false;
            this.chkProcessSubfolders.CheckedChanged += new System.EventHandler(this.changeChkSubfolder);
            // 
            // pnlBracketedSeqLength
            // 
            resources.ApplyResources(this.pnlBracketedSeqLength, "pnlBracketedSeqLength");
            this.pnlBracketedSeqLength.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
            this.pnlBracketedSeqLength.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.QuarevelYellow;
            this.pnlBracketedSeqLength.Controls.Add(this.rbnAdvanced);
            this.pnlBracketedSeqLength.Controls.Add(this.cmbBracket);
            this.pnlBracketedSeqLength.Controls.Add(this.rbnSelect);
            this.pnlBracketedSeqLength.Controls.Add(this.lblNotifice);
            this.pnlBracketedSeqLength.Controls.Add(this.lblSelect2);
            this.pnlBracketedSeqLength.Controls.Add(this.btnSelectAdvanced);
            this.pnlBracketedSeqLength.ControlType = Quarevel.Misc.ECustomControlType.NoBorderLow;
            this.pnlBracketedSeqLength.Name = "pnlBracketedSeqLength";
            // 
            // rbnAdvanced
            // 
            resources.ApplyResources(this.rbnAdvanced, "rbnAdvanced");
            this.rbnAdvanced.BackColor = System.Drawing.Color.Transparent;
            this.rbnAdvanced.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.QuarevelYellow;
            this.rbnAdvanced.Name = "rbnAdvanced";
            this.rbnAdvanced.Tag = "1";
            this.rbnAdvanced.UseVisualStyleBackColor = false;
            // 
            // cmbBracket
            // 
            resources.ApplyResources(this.cmbBracket, "cmbBracket");
            this.cmbBracket.BackColor = System.Drawing.Color.Transparent;
            this.cmbBracket.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.QuarevelYellow;
            this.cmbBracket.CustomControlSize = Quarevel.Misc.ECustomControlSize.Medium;
            this.cmbBracket.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.cmbBracket.DropDownHeight = 144;
            this.cmbBracket.DropDownItemHeight = 18;
            this.cmbBracket.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbBracket.ItemsCanBeChecked = true;
            this.cmbBracket.Name = "cmbBracket";
            // 
            // rbnSelect
            // 
            resources.ApplyResources(this.rbnSelect, "rbnSelect");
            this.rbnSelect.BackColor = System.Drawing.Color.Transparent;
            this.rbnSelect.Checked = true;
            this.rbnSelect.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.QuarevelYellow;
            this.rbnSelect.Name = "rbnSelect";
            this.rbnSelect.TabStop = true;
            this.rbnSelect.Tag = "1";
            this.rbnSelect.UseVisualStyleBackColor = false;
            // 
            // lblNotifice
            // 
            resources.ApplyResources(this.lblNotifice, "lblNotifice");
            this.lblNotifice.BackColor = System.Drawing.Color.Transparent;
            this.lblNotifice.Name = "lblNotifice";
            // 
            // lblSelect2
            // 
            resources.ApplyResources(this.lblSelect2, "lblSelect2");
            this.lblSelect2.Name = "lblSelect2";
            // 
            // btnSelectAdvanced
            // 
            resources.ApplyResources(this.btnSelectAdvanced, "btnSelectAdvanced");
            this.btnSelectAdvanced.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.QuarevelYellow;
            this.btnSelectAdvanced.ControlType = Quarevel.Misc.ECustomControlType.Icon;
            this.btnSelectAdvanced.Icon = null;
            this.btnSelectAdvanced.IsExpanded = false;
            this.btnSelectAdvanced.IsFlatButton = false;
            this.btnSelectAdvanced.IsPushButton = false;
            this.btnSelectAdvanced.IsSelectePushButton = true;
            this.btnSelectAdvanced.IsToggleButton = false;
            this.btnSelectAdvanced.IsToggled = false;
            this.btnSelectAdvanced.Name = "btnSelectAdvanced";
            this.btnSelectAdvanced.PushButtonFace = null;
            this.btnSelectAdvanced.Click += new System.EventHandler(this.clickSettingsSelectAdvanced);
            // 
            // btnMorePreprocessingOptions
            // 
            resources.ApplyResources(this.btnMorePreprocessingOptions, "btnMorePreprocessingOptions");
            this.btnMorePreprocessingOptions.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.QuarevelYellow;
            this.btnMorePreprocessingOptions.ControlType = Quarevel.Misc.ECustomControlType.Icon;
            this.btnMorePreprocessingOptions.Icon = null;
            this.btnMorePreprocessingOptions.IsExpanded = false;
            this.btnMorePreprocessingOptions.IsFlatButton = false;
            this.btnMorePreprocessingOptions.IsPushButton = false;
            this.btnMorePreprocessingOptions.IsSelectePushButton = true;
            this.btnMorePreprocessingOptions.IsToggleButton = false;
            this.btnMorePreprocessingOptions.IsToggled = false;
            this.btnMorePreprocessingOptions.Name = "btnMorePreprocessingOptions";
            this.btnMorePreprocessingOptions.PushButtonFace = null;
            // 
            // chkRemoveGhosts
            // 
            resources.ApplyResources(this.chkRemoveGhosts, "chkRemoveGhosts");
            this.chkRemoveGhosts.BackColor = System.Drawing.Color.Transparent;
            this.chkRemoveGhosts.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.QuarevelYellow;
            this.chkRemoveGhosts.CustomControlSize = Quarevel.Misc.ECustomControlSize.Medium;
            this.chkRemoveGhosts.Name = "chkRemoveGhosts";
            this.chkRemoveGhosts.UseVisualStyleBackColor = false;
            // 
            // chkAlign
            // 
            resources.ApplyResources(this.chkAlign, "chkAlign");
            this.chkAlign.BackColor = System.Drawing.Color.Transparent;
            this.chkAlign.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.QuarevelYellow;
            this.chkAlign.CustomControlSize = Quarevel.Misc.ECustomControlSize.Medium;
            this.chkAlign.Name = "chkAlign";
            this.chkAlign.UseVisualStyleBackColor = false;
            // 
            // chkReduceNoise
            // 
            resources.ApplyResources(this.chkReduceNoise, "chkReduceNoise");
            this.chkReduceNoise.BackColor = System.Drawing.Color.Transparent;
            this.chkReduceNoise.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.QuarevelYellow;
            this.chkReduceNoise.CustomControlSize = Quarevel.Misc.ECustomControlSize.Medium;
            this.chkReduceNoise.Name = "chkReduceNoise";
            this.chkReduceNoise.UseVisualStyleBackColor = false;
            // 
            // btnNaming
            // 
            resources.ApplyResources(this.btnNaming, "btnNaming");
            this.btnNaming.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.QuarevelYellow;
            this.btnNaming.ControlType = Quarevel.Misc.ECustomControlType.Icon;
            this.btnNaming.Icon = null;
            this.btnNaming.IsExpanded = false;
            this.btnNaming.IsFlatButton = false;
            this.btnNaming.IsPushButton = false;
            this.btnNaming.IsSelectePushButton = true;
            this.btnNaming.IsToggleButton = false;
            this.btnNaming.IsToggled = false;
            this.btnNaming.Name = "btnNaming";
            this.btnNaming.PushButtonFace = null;
            // 
            // chkCrop
            // 
            resources.ApplyResources(this.chkCrop, "chkCrop");
            this.chkCrop.BackColor = System.Drawing.Color.Transparent;
            this.chkCrop.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.QuarevelYellow;
            this.chkCrop.CustomControlSize = Quarevel.Misc.ECustomControlSize.Small;
            this.chkCrop.Name = "chkCrop";
            this.chkCrop.UseVisualStyleBackColor = false;
            // 
            // rbnUsePreset
            // 
            resources.ApplyResources(this.rbnUsePreset, "rbnUsePreset");
            this.rbnUsePreset.BackColor = System.Drawing.Color.Transparent;
            this.rbnUsePreset.Checked = true;
            this.rbnUsePreset.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.QuarevelYellow;
            this.rbnUsePreset.Name = "rbnUsePreset";
            this.rbnUsePreset.TabStop = true;
            this.rbnUsePreset.Tag = "1";
            this.rbnUsePreset.UseVisualStyleBackColor = false;
            // 
            // rbnUseCustomSettings
            // 
            resources.ApplyResources(this.rbnUseCustomSettings, "rbnUseCustomSettings");
            this.rbnUseCustomSettings.BackColor = System.Drawing.Color.Transparent;
            this.rbnUseCustomSettings.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.QuarevelYellow;
            this.rbnUseCustomSettings.Name = "rbnUseCustomSettings";
            this.rbnUseCustomSettings.Tag = "1";
            this.rbnUseCustomSettings.UseVisualStyleBackColor = false;
            // 
            // btnSetCustomSettings
            // 
            resources.ApplyResources(this.btnSetCustomSettings, "btnSetCustomSettings");
            this.btnSetCustomSettings.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.QuarevelYellow;
            this.btnSetCustomSettings.ControlType = Quarevel.Misc.ECustomControlType.Icon;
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
            // cbxContrast
            // 
            resources.ApplyResources(this.cbxContrast, "cbxContrast");
            this.cbxContrast.BackColor = System.Drawing.Color.Transparent;
            this.cbxContrast.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.QuarevelYellow;
            this.cbxContrast.CustomControlSize = Quarevel.Misc.ECustomControlSize.Medium;
            this.cbxContrast.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.cbxContrast.DropDownHeight = 200;
            this.cbxContrast.DropDownItemHeight = 24;
            this.cbxContrast.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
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
            // BatchForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
            this.Controls.Add(this.presetControl);
            this.Controls.Add(this.btnSetWithPreview);
            this.Controls.Add(this.rbnUseBatchPreview);
            this.Controls.Add(this.pnlBatchLogBorder);
            this.Controls.Add(this.cbxSharpen);
            this.Controls.Add(this.cbxContrast);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.btnSetCustomSettings);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lblMergeWith);
            this.Controls.Add(this.btnMorePreprocessingOptions);
            this.Controls.Add(this.chkRemoveGhosts);
            this.Controls.Add(this.chkAlign);
            this.Controls.Add(this.lblProcessWith);
            this.Controls.Add(this.chkReduceNoise);
            this.Controls.Add(this.btnNaming);
            this.Controls.Add(this.chkCrop);
            this.Controls.Add(this.rbnUsePreset);
            this.Controls.Add(this.rbnUseCustomSettings);
            this.Controls.Add(this.btnStop);
            this.Controls.Add(this.lblBracketSelection);
            this.Controls.Add(this.lblDestination);
            this.Controls.Add(this.pnlBracketedSeqLength);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnRun);
            this.Controls.Add(this.prgLocal);
            this.Controls.Add(this.prgGlobal);
            this.Controls.Add(this.lblSource);
            this.Controls.Add(this.pnlDestination);
            this.Controls.Add(this.pnlSource);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "BatchForm";
            this.PreviousLocation = new System.Drawing.Point(-395, 15);
            this.WindowMoveOffsetX = -5;
            this.presetControl.ResumeLayout(false);
            this.pnlBatchLogBorder.ResumeLayout(false);
            this.pnlDestination.ResumeLayout(false);
            this.pnlDestination.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudJpgQuality)).EndInit();
            this.pnlSource.ResumeLayout(false);
            this.pnlBracketedSeqLength.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

		#region Properties

		/// <summary>
		/// True when each subfolder of the source is treated as its own input (subfolder type index
		/// 0). This requires the subfolder box to be both enabled and checked.
		/// </summary>
		bool MultipleSourceFolders
		{
			get { return (this.chkProcessSubfolders.Enabled && this.chkProcessSubfolders.Checked && cbxSubfolderType.SelectedIndex == 0); }
		}

		/// <summary>
		/// Separate output folders apply only when each subfolder is an input and the user asked
		/// for per-subfolder results.
		/// </summary>
		bool MultipleOutputFolders
		{
			get { return MultipleSourceFolders && chkSeparateSubfolders.Checked; }
		}

		/// <summary>
		/// Number of images per set. Simple mode gives 0 for "all" and otherwise index+1, so index
		/// 2 ("3") gives 3 and index 16 gives 17. Advanced mode gives -1 for automatic bracket
		/// detection, or else the partial-selection set size.
		/// </summary>
		int BracketedSetSize
		{
			get
			{
				if (this.rbnSelect.Checked)
				{
					if (this.cmbBracket.SelectedIndex == cmbBracketChoiceAll)
					{
						return 0;
					}
					else  
						return this.cmbBracket.SelectedIndex + 1;
				}
				else 
				{
					if (frmAdvancedSelection.AutoBracket)
						return -1;
					else
						return frmAdvancedSelection.PartialSelectionSetSize;
				}
			}
		}

		/// <summary>
		/// Frames actually kept per set. With partial selection this is the per-frame count from
		/// the advanced dialog, which is smaller than the set size; otherwise it equals
		/// BracketedSetSize.
		/// </summary>
		int ImagesPerSet
		{
			get
			{
				if (PartialSelect)
				{
					return frmAdvancedSelection.PartialSelectionImagesPerFrame;
				}
				else 
					return BracketedSetSize;
			}
		}

		bool AutoBracket
		{
			get
			{
				return (rbnAdvanced.Checked && frmAdvancedSelection.AutoBracket);
			}
		}

		bool PartialSelect
		{
			get
			{
				return (rbnAdvanced.Checked && frmAdvancedSelection.PartialSelect);
			}
		}

		/// <summary>
		/// With alignment on, the registry's per-"Batch" perspective flag chooses between warp and
		/// motion correction.
		/// </summary>
		EAlignmentType AlignmentType
		{
			get
			{
				if (chkAlign.Checked)
				{
					if (!RegistryAccess.CombinationSettings.GetAlignmentPerspective("Batch"))
						return EAlignmentType.MotionCorrection;
					else 
						return EAlignmentType.WarpImage;
				}
				return EAlignmentType.NoAlignment;
			}
		}

		#endregion


		#region Methods

		/// <summary>
		/// Repaints a panel's children for the dark scheme. NumericUpDown controls stay white with
		/// dark text, list boxes keep their own colours, and everything else gets the darker back
		/// colour.
		/// </summary>
		private void SetDarkBackgroundSchemeForPanel(RoundedPanel panel)
		{
			foreach (Control control in panel.Controls)
			{
				if (control is NumericUpDown)
				{
					control.BackColor = Color.White;
					control.ForeColor = QuarevelConstants.ColorForeDark;
				}
				else if (!(control is KListBox))
					control.BackColor = QuarevelConstants.ColorBackDarker;
			}

		}
		/// <summary>
		/// The panels go dark, but the batch log and its border stay white with dark text in both
		/// schemes.
		/// </summary>
		public override void SetDarkBackgroundScheme()
		{
			base.SetDarkBackgroundScheme();
			this.pnlSource.BackColor = QuarevelConstants.ColorBackDarker;
			this.pnlDestination.BackColor = QuarevelConstants.ColorBackDarker;
			this.pnlBracketedSeqLength.BackColor = QuarevelConstants.ColorBackDarker;
			fileList.BackColor = QuarevelConstants.ColorBackDarkList;
			fileList.ForeColor = QuarevelConstants.ColorForeLight3;
			
			this.SetDarkBackgroundSchemeForPanel(this.pnlSource);
			this.SetDarkBackgroundSchemeForPanel(this.pnlDestination);
			this.SetDarkBackgroundSchemeForPanel(this.pnlBracketedSeqLength);
			this.pnlBatchLogBorder.BackColor = Color.White;
			tbxBatchLog.BackColor = Color.White;
			tbxBatchLog.ForeColor = QuarevelConstants.ColorForeDark;

		}

		/// <summary>
		/// Light-scheme counterpart of SetDarkBackgroundSchemeForPanel, with the same exceptions
		/// for NumericUpDown and KListBox.
		/// </summary>
		private void SetLightBackgroundSchemeForPanel(RoundedPanel panel)
		{
			foreach (Control control in panel.Controls)
			{
				if (control is NumericUpDown)
				{
					control.BackColor = Color.White;
					control.ForeColor = QuarevelConstants.ColorForeDark;
				}
				else if (!(control is KListBox))
					control.BackColor = QuarevelConstants.ColorBackPanelLight;
			}
		}

		public override void SetLightBackgroundScheme()
		{
			base.SetLightBackgroundScheme();
			this.pnlSource.BackColor = QuarevelConstants.ColorBackPanelLight;
			this.pnlDestination.BackColor = QuarevelConstants.ColorBackPanelLight;
			this.pnlBracketedSeqLength.BackColor = QuarevelConstants.ColorBackPanelLight;
			fileList.BackColor = Color.White;
			
			this.SetLightBackgroundSchemeForPanel(this.pnlSource);
			this.SetLightBackgroundSchemeForPanel(this.pnlDestination);
			this.SetLightBackgroundSchemeForPanel(this.pnlBracketedSeqLength);
			this.pnlBatchLogBorder.BackColor = Color.White;
			tbxBatchLog.BackColor = Color.White;
			tbxBatchLog.ForeColor = QuarevelConstants.ColorForeDark;

		}

		/// <summary>
		/// Writes the control state to the registry under the "Batch" key. ReadStickySettings reads
		/// it back, so the encodings here and there must stay in step.
		/// </summary>
		private void SaveStickySettings()
		{
			int processSubfolders = 0;

			RegistryAccess.CombinationSettings.SetNeedAlignment("Batch",chkAlign.Checked ? 1 : 0);
            RegistryAccess.CombinationSettings.SetAlignmentBaseType("Batch", 
                EAlignmentType.MotionCorrection);
			// NoCrop is stored inverted: 1 means the crop box was unchecked.
			RegistryAccess.CombinationSettings.SetNoCrop("Batch",chkCrop.Checked ? 0 : 1);
			RegistryAccess.CombinationSettings.SetReduceNoiseChecked("Batch", chkReduceNoise.Checked);
			RegistryAccess.CombinationSettings.SetNeedGhostingReduction("Batch", chkRemoveGhosts.Checked ? 1 : 0);
			
			// Stores the entry index plus one, so index 2 ("3") is stored as 3.
			RegistryAccess.BatchSettings.FrameCount = 
				(cmbBracket.SelectedIndex + 1);
			
			processSubfolders = 0;
			// Packs two flags into one number: bit 0 means subfolders are processed and bit 1
			// means the subfolder type is index 1. Checked together with type 1 gives 3; unchecked
			// with type 0 gives 0.
			if (chkProcessSubfolders.Checked)
				processSubfolders |= (1 << 0);
			if (cbxSubfolderType.SelectedIndex == 1)
				processSubfolders |= (1 << 1);

			RegistryAccess.BatchSettings.ProcessSubfolders = processSubfolders;

			RegistryAccess.BatchSettings.OutputFormatLdr = cbxSaveAs.SelectedIndex;
			RegistryAccess.BatchSettings.OutputFormatHdr = cbxHdrSavedAs.SelectedIndex;
			RegistryAccess.BatchSettings.DoRemoveHdr = !(chkCreateHdrFile.Checked);
			RegistryAccess.BatchSettings.SeparateOutputFolders = chkSeparateSubfolders.Checked;

			RegistryAccess.BatchSettings.JpegQuality = Convert.ToInt32(nudJpgQuality.Value);
            RegistryAccess.BatchSettings.DoSkipHdrProcessing = chkSkipHdrProcessing.Checked ? 1 : 0;
			RegistryAccess.BatchSettings.UseDefaultOutputPath = rbnDestUnderSource.Checked;
		}

		/// <summary>
		/// Restores the control state written by SaveStickySettings. It runs after
		/// InitializeCombobox, because the index checks compare against combo item counts.
		/// </summary>
		private void ReadStickySettings()
		{
			int tempInt;

            chkReduceNoise.Checked =
                RegistryAccess.CombinationSettings.GetReduceNoiseChecked("Batch");
			
			chkRemoveGhosts.Checked = 
				(RegistryAccess.CombinationSettings.GetNeedGhostingReduction("Batch") == 1);
			
			int hdrTmType;
            hdrTmType = RegistryAccess.CombinationSettings.GetSelectionHdrTM("Batch");

            chkAlign.Checked = 
				(RegistryAccess.CombinationSettings.GetNeedAlignment("Batch") == 1);
            chkCrop.Checked =
				(RegistryAccess.CombinationSettings.GetNoCrop("Batch") == 0);
			
			// The stored count minus one is accepted only from 1 to Items.Count-1, so a stored 5
			// selects index 4 ("5"). Any other value selects index 2.
			tempInt = RegistryAccess.BatchSettings.FrameCount - 1;
			if (tempInt > 0 && tempInt < this.cmbBracket.Items.Count)
				cmbBracket.SelectedIndex = tempInt;
			else 
				cmbBracket.SelectedIndex = 2;


			tempInt = RegistryAccess.BatchSettings.ProcessSubfolders;
			chkProcessSubfolders.Checked = ((tempInt & (1 << 0)) == (1 << 0));
			// Bit 1 of the stored flags selects subfolder type index 1, and otherwise index 0.
			cbxSubfolderType.SelectedIndex = ((tempInt >> 1 & 1) == 1) ? 1 : 0;

			tempInt = RegistryAccess.BatchSettings.OutputFormatLdr;
			// Out-of-range stored format indices are ignored and the defaults set in
			// InitializeCombobox are kept.
			if (tempInt >= 0 && tempInt < cbxSaveAs.Items.Count)
				cbxSaveAs.SelectedIndex = tempInt;

			tempInt = RegistryAccess.BatchSettings.OutputFormatHdr;
			if (tempInt >= 0 && tempInt < cbxHdrSavedAs.Items.Count)
				cbxHdrSavedAs.SelectedIndex = tempInt;

			chkCreateHdrFile.Checked = !(RegistryAccess.BatchSettings.DoRemoveHdr);
			chkSeparateSubfolders.Checked = RegistryAccess.BatchSettings.SeparateOutputFolders;

			// NumericUpDown.Value throws if the stored quality lies outside the control's Minimum
			// and Maximum.
			nudJpgQuality.Value = RegistryAccess.BatchSettings.JpegQuality;

            chkSkipHdrProcessing.Checked = RegistryAccess.BatchSettings.DoSkipHdrProcessing > 0;
			// Both radios are set explicitly from the single stored flag.
			rbnDestUnderSource.Checked = RegistryAccess.BatchSettings.UseDefaultOutputPath;
			rbnDestCustom.Checked = !(RegistryAccess.BatchSettings.UseDefaultOutputPath);
		}

		private void SetEnability()
		{
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			// When a batch preview holds settings for its first set and no batch has run since,
			// the user is asked before those settings are lost. Choosing Cancel keeps the form
			// open.
			if (BracketController != null)
			{
				MultiBracketController.BracketedSet aSet = BracketController.GetBracketedSetForIndex(0);
				if (aSet != null && aSet.CurrentSettings != null && !hasRunBatch)
				{
					e.Cancel = (GeneralNotification.ShowMessage(null, LocalText.TextBatchPreviewWarningSettingsLost, 
						null, LocalText.TextBatchPreviewWarningAbandonSettings, MessageBoxButtons.OKCancel) == DialogResult.Cancel);
				}
			}
			base.OnClosing (e);
		}


		protected override void OnClosed(EventArgs e)
		{

			MiscUtils.TraceMsg("About to close BatchForm, src={0}, cust={1}",
                sourcePath,customPath);
			
			// The "&&" escape that menus need for a literal ampersand is turned back into "&"
			// before the name is stored.
			RegistryAccess.BatchSettings.LastUsedPreset = this.presetControl.SelectedName.Replace("&&", "&");
			RegistryAccess.BatchSettings.SourcePath = sourcePath;
			RegistryAccess.BatchSettings.DestinationPath = customPath;
			
			if (RegistryAccess.EnableBatchSingleFileConvStickySettings)
				SaveStickySettings();

			// The auxiliary dialogs were only hidden while in use, so they are disposed here when
			// the batch form closes.
			frmAdvancedSelection.Close();

            frmAdvancedSelection.Dispose();
            frmHDR.Dispose();
            frmNaming.Dispose();
            frmCustomSettings.Dispose();
			base.OnClosed (e);
		}

		/// <summary>
		/// The XMP checkbox tooltip differs between preset mode and the other two settings sources.
		/// It is refreshed whenever those radios change.
		/// </summary>
		private void SetDynamicToolTips()
		{
			if (batchToolTip == null)
				batchToolTip = new ToolTip();

			if (rbnUsePreset.Checked)
			{
				batchToolTip.SetToolTip(this.chkSaveSettingsInXMP, LocalText.TextTooltipSaveInXmpPreset);
			}
			else
				batchToolTip.SetToolTip(this.chkSaveSettingsInXMP, LocalText.TextTooltipSaveInXmpHdr);
		}

		private void SetToolTips()
		{
			if (batchToolTip == null)
				batchToolTip = new ToolTip();

			batchToolTip.SetToolTip(this.imagePreviewControl, LocalText.TooltipPctVignette);
			batchToolTip.SetToolTip(this.rbnSelectionFolder, LocalText.TooltipOptSame);
			batchToolTip.SetToolTip(this.chkProcessSubfolders, LocalText.TooltipChkProcessSubfolders);
			batchToolTip.SetToolTip(this.cbxSubfolderType, LocalText.TooltipProcessSubfoldersOptions);



			batchToolTip.SetToolTip(this.chkAlign, LocalText.TooltipCheckAlign);
			batchToolTip.SetToolTip(this.chkCrop, LocalText.TooltipAlignCrop);
			
			batchToolTip.SetToolTip(this.chkSkipHdrProcessing, LocalText.TextTooltipSkipHdrProcessing);
			batchToolTip.SetToolTip(this.chkRemoveGhosts, LocalText.TextTooltipBatchCheckRemoveGhosts);
			batchToolTip.SetToolTip(this.chkReduceNoise, LocalText.TextTooltipBatchCheckReduceNoise);
			
			batchToolTip.SetToolTip(this.cmbBracket, LocalText.TooltipCmbKmax);

			SetDynamicToolTips();

		}

        /// <summary>
        /// Adds the handlers that keep dependent options consistent. It is called once from OnLoad,
        /// and the handlers are added on top of existing ones, never replaced.
        /// </summary>
        private void SetUpMultipleControlEventHandlers()
        {
			
			// Process subfolders actions on separate subfolder action availability
			chkProcessSubfolders.CheckedChanged += new EventHandler(setSeparateOutputFolderAvailability);
            cbxSubfolderType.SelectedValueChanged += new EventHandler(setSeparateOutputFolderAvailability);
            rbnDestUnderSource.CheckedChanged += new EventHandler(setSeparateOutputFolderAvailability);

            // Process subfolders actions on folder naming option availability
            chkProcessSubfolders.CheckedChanged += new EventHandler(setNamingFolderNamingAvailability);
            cbxSubfolderType.SelectedValueChanged += new EventHandler(setNamingFolderNamingAvailability);

            // Process subfolders actions on advanced selection availability
            chkProcessSubfolders.CheckedChanged += new EventHandler(setAdvancedSelectionAvailability);
            cbxSubfolderType.SelectedValueChanged += new EventHandler(setAdvancedSelectionAvailability);

            // Select/Advanced choice actions on bracket selection availability
            rbnSelect.CheckedChanged +=new EventHandler(setBracketSelectionAvailability);

        }

		/// <summary>
		/// Order matters here. The combos are filled before sticky settings set their indices, the
		/// source list is built from the stored source path, and the help label's original text is
		/// saved in its Tag before SetBracketSelectionHelpText formats it.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
            SetUpMultipleControlEventHandlers();

			InitializeCombobox();
			imagePreviewControl.InfoSelectMultipleVisible = false;
			presetControl.InitializePresets();
			if (!String.IsNullOrEmpty(RegistryAccess.BatchSettings.LastUsedPreset))
			{
				presetControl.SelectedName = RegistryAccess.BatchSettings.LastUsedPreset;
			}

			sourcePath = RegistryAccess.BatchSettings.SourcePath;
			MiscUtils.TraceMsg("BatchForm: sourcePath before path ensurance => {0}",sourcePath);
			// The path may be changed or nulled by EnsurePathValidity. A null path skips the list
			// build entirely.
			MiscUtils.EnsurePathValidity(ref sourcePath);
			MiscUtils.TraceMsg("BatchForm: sourcePath after path ensurance => {0}",sourcePath);
			
            if (sourcePath != null) 
			{
				DirectoryInfo dirData = 
					new DirectoryInfo(sourcePath);
                DisplayDestination(sourcePath);
				// A stored folder that no longer exists falls back to the Personal folder, but the
				// file list is not built from that fallback.
				if (dirData.Exists)
				{
					getAndSetPathListFromFolder(dirData);
					filterFileList();
				}
				else 
				{
					sourcePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
				}
            }
			MiscUtils.TraceMsg("BatchForm: sourcePath after DisplayDest => {0}",sourcePath);
			
			customPath = RegistryAccess.BatchSettings.DestinationPath;
			MiscUtils.EnsurePathValidity(ref customPath);

			if (RegistryAccess.EnableBatchSingleFileConvStickySettings)
				ReadStickySettings();

			// Keeps the unformatted help text so that it can be reformatted each time the bracket
			// size changes.
			lblNotifice.Tag = lblNotifice.Text;
			SetBracketSelectionHelpText();
			SetToolTips();

            // Setter buttons are enabled only for the checked, enabled radio, matching
            // UsePresetCheckedChanged.
            btnSetCustomSettings.Enabled = rbnUseCustomSettings.Checked && rbnUseCustomSettings.Enabled;
            btnSetWithPreview.Enabled = rbnUseBatchPreview.Checked && rbnUseBatchPreview.Enabled;

			base.OnLoad (e);
		}

		/// <summary>
		/// Automatic bracketing: BracketedSetFinder groups files by time gaps and by minimum and
		/// maximum set size from the advanced dialog. The sets found are flattened into
		/// InputImages, with one size entry per set. For example, sets of 3 and 5 give 8 file names
		/// and sizes {3, 5}.
		/// </summary>
		private void SetBatchFileNamesFromSetFinder()
		{
			try
			{
				Cursor = Cursors.WaitCursor;

                Predicate<System.IO.FileInfo> filterPredicate = null;
                
                // A format predicate is used only when a specific format is picked. Index 0 passes
                // every file in a subfolder to the finder.
                if (cbxFilter.SelectedIndex > 0)
                    filterPredicate = 
                        delegate(FileInfo file)
                        { 
                            return (GetValidBatchFileFormat(file.Name)
                                == FileFormatFromIndex(cbxFilter.SelectedIndex));
                        };

				BracketedSetFinder finder = 
                    new BracketedSetFinder(
                        frmAdvancedSelection.MaxTimeBetweenImages,
                        frmAdvancedSelection.MaxTimeBetweenRAWImages,
                        frmAdvancedSelection.MinImagesInSet,
                        frmAdvancedSelection.MaxImagesInSet,
                        // whether to use sets of even size 
                        !frmAdvancedSelection.OnlyOddNumberedSets);

                ArrayList tmpInputFilesArray = new ArrayList();
                ArrayList tmpInputFilesCategory = new ArrayList();

                List<AldeFen.PhotoImage[]> allSets = 
                    new List<AldeFen.PhotoImage[]>();

				if (MultipleSourceFolders)
				{
                    // Each subfolder is searched on its own, so a set never spans two folders.
                    // Folders that no longer exist are skipped.
                    foreach (string folderName in this.arrFolders)
					{
						DirectoryInfo di = new DirectoryInfo (folderName);

                        if (!di.Exists)
                            continue;

                        FileInfo[] files = di.GetFiles();

                        if (filterPredicate != null)
                            files = Array.FindAll(files, filterPredicate);

                        // for RAW files from some cameras (such as 5DmkII)
                        // it is essential to pass the files in alphabetical
                        // order.
                        Array.Sort(files, 
                            delegate(FileInfo x, FileInfo y) 
                            { 
                                return x.FullName.CompareTo(y.FullName); 
                            });

                        PhotoImage[][] tmpSets = finder.GetSets(files);

                        allSets.AddRange(tmpSets);
					}
				}
				else 
				{
                    // In single-source mode the already filtered and naturally sorted list is
                    // used, minus files that no longer exist.
                    List<FileInfo> files = new List<FileInfo>();

					foreach (string fileName  in this.filteredPathList) 
					{
						FileInfo fi = 
							new FileInfo(fileName);
						
						if (!fi.Exists) 
							continue;

						files.Add(fi);
					}
                    
                    // no sorting here, as we trust the caller to pass the
                    // files in alphabetical order

                    PhotoImage[][] tmpSets = finder.GetSets(files);

                    allSets.AddRange(tmpSets);
				}

				foreach (PhotoImage[] photoSet in allSets)
                {
                    foreach(PhotoImage photo in photoSet)
                        tmpInputFilesArray.Add(photo.FileName);
                    // One size entry per set, in the same order as the flattened names.
                    tmpInputFilesCategory.Add(photoSet.Length);
                }

                batchProcessor.InputImages =
                    (string[])tmpInputFilesArray.ToArray(typeof(string));

                batchProcessor.NumberOfImagesInSet =
                    (int[])tmpInputFilesCategory.ToArray(typeof(int));
			}
			finally
			{
				// The wait cursor is reset even if reading files or finding sets throws.
				Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// Fixed-size grouping. With "all", each source becomes one set; otherwise files are cut
		/// into consecutive sets of BracketedSetSize. With partial selection, a boolean mask picks
		/// which positions inside each set are kept, and every set reports the reduced per-frame
		/// count.
		/// </summary>
		private void SetBatchFileNamesFromForm()
		{
			bool allImages = cmbBracket.SelectedIndex == 0;
			bool[] partialMask = 
				PartialSelect ? frmAdvancedSelection.PartialSelectionMask : null;

			// With "all" selected, a single source becomes one set holding every filtered file.
			int imagesPerSet = allImages ? 
				filteredPathList.Count : BracketedSetSize;
			
			int imagesPerFrame = PartialSelect ? 
				frmAdvancedSelection.PartialSelectionImagesPerFrame : imagesPerSet;
			
			// Each subfolder is scanned, format-filtered and grouped on its own. When some folders
			// are selected in the list, only those folders are used, matched by their leaf names.
			if (MultipleSourceFolders)
			{
				int setCount = 0;

				ArrayList tmpInputFilesCategory = new ArrayList();
				ArrayList tmpInputFilesArray = new ArrayList();
				Hashtable selItemsTable = new Hashtable();

                foreach (object selItem in this.fileList.SelectedItems)
					selItemsTable[selItem.ToString()] = true;

				foreach (string folderName in this.arrFolders)
				{
					if ((this.fileList.SelectedItems.Count > 0) &&
						(!selItemsTable.ContainsKey(
						FileUtils.GetFileOnly(folderName))))
						continue; 

					DirectoryInfo di = new DirectoryInfo (folderName);

					if (!di.Exists) // never happens, actually
						continue;

					ArrayList lFiles = new ArrayList();

					foreach (FileInfo fi in di.GetFiles())
					{
						EImageFormatType ext = 
							GetValidBatchFileFormat(fi.FullName);
						
						bool formatIsOk = (ext != 0);

						if (this.cbxFilter.SelectedIndex > 0)
						{
							formatIsOk = (ext == 
								FileFormatFromIndex(
								this.cbxFilter.SelectedIndex));
						}

						if (formatIsOk)
							lFiles.Add(fi.FullName);
					}

					// A folder needs at least 2 files in "all" mode, or at least one full set in
					// fixed mode. Otherwise it is skipped.
					bool folderSuitable = false;

					if (allImages)
					{
						// In "all" mode the set size is reset for every folder, so folders with 4
						// and 6 images give sets of 4 and 6.
						imagesPerFrame = imagesPerSet = lFiles.Count;
						if (imagesPerSet > 1)
							folderSuitable = true;
					}
					else 
					{
                        if (lFiles.Count >= imagesPerSet)
							folderSuitable = true;
					}

					if (folderSuitable)
					{ 
						lFiles.Sort(new NaturalComparer());

						//
						// select the required amount of photos
						//

						if (allImages)
						{
							foreach (string fileName in lFiles) 
								tmpInputFilesArray.Add(fileName);

							// Set sizes are kept as strings and parsed back into
							// NumberOfImagesInSet once all folders are done.
							tmpInputFilesCategory.Add(imagesPerFrame.ToString());
							setCount ++;
						}
						else 
						{
							// Trailing files that do not fill a whole set are dropped. With 10
							// files and sets of 3, useFrom is 9, so three sets are made and the
							// tenth file is ignored.
							int useFrom = (lFiles.Count / imagesPerSet) * imagesPerSet;
							int cnt = 0;

                            foreach (string fileName in lFiles)
							{
								if (cnt < useFrom)
								{
									int mask = cnt % imagesPerSet;
									// With mask {true, false, true}, positions 0 and 2 of each set
									// are kept. Nine files then give 6 inputs and three sets of 2.
									if ((!PartialSelect) || (partialMask[mask]))
										tmpInputFilesArray.Add(fileName);
									// A new set is counted at the first position of each group,
									// whether or not that position is kept by the mask.
									if (mask == 0)
									{
										tmpInputFilesCategory.Add(imagesPerFrame.ToString());
										setCount ++;
									}
								}
								cnt ++;
							}
						}
					}
				}

				// When no folder yields a set, both processor arrays are nulled. ButtonRunClick
				// turns that into a "no files" or "not enough files" message.
				if ((setCount > 0) && (tmpInputFilesArray.Count > 0))
				{
					batchProcessor.InputImages = (string[])tmpInputFilesArray.ToArray(typeof(string));

					batchProcessor.NumberOfImagesInSet = new int[setCount];
					int setNumber = 0;
					foreach (string cnt in tmpInputFilesCategory) 
					{
						batchProcessor.NumberOfImagesInSet[setNumber] = Int32.Parse(cnt);
						setNumber ++;
					}
				}
				else 
				{
					batchProcessor.InputImages = null;
					batchProcessor.NumberOfImagesInSet = null;
					return;
				}
			}
			else  // SingleSourceFolder --> fill straight from filteredPathList
			{
                int filesCount;
                
                // Fewer than 2 files give no sets; otherwise the count is whole sets only. For
                // example, 7 files with a set size of 3 give 2 sets of 3.
                if (filteredPathList.Count < 2)
                    filesCount = 0;
                else
                    filesCount = filteredPathList.Count / imagesPerSet;

				batchProcessor.NumberOfImagesInSet = new int[filesCount]; 
				for (int i = 0; i < filesCount; i++)
					batchProcessor.NumberOfImagesInSet[i] = imagesPerFrame;
				
				if (PartialSelect)
				{
					// Only files inside complete sets are considered, and each is kept only if its
					// position in its set is marked in the mask.
					int useFrom = filesCount * imagesPerSet;
					int cnt = 0;
					ArrayList selectedFiles = new ArrayList();

                    foreach (string fileName in filteredPathList)
					{
						if (cnt < useFrom)
						{
							int mask = cnt % imagesPerSet;
							if (partialMask[mask])
								selectedFiles.Add(fileName);
							cnt ++;
						}
					}

					batchProcessor.InputImages = 
						(string[])selectedFiles.ToArray(typeof(string));
				}
				else 
					batchProcessor.InputImages = 
						(string[])filteredPathList.ToArray(typeof(string));
			}
		}

		public bool SaveCustomSettingsChecked
		{
			get 
			{
				return this.chkSaveSettingsInXMP.Checked;
			}
		}

        /// <summary>
        /// Created by the batch-preview flow. It holds per-set tone-mapping settings and is
        /// disposed when the set list changes or the form is disposed.
        /// </summary>
        public MultiBracketController BracketController { get; set; }

        /// <summary>
        /// Copies the whole form state into the shared processor before a run. Preset inputs and
        /// per-set settings are both reset first, so that only the active settings source is
        /// filled. Image lists are built through the set finder or the form, and format, naming,
        /// resize, sharpen and contrast choices are translated into processor properties.
        /// </summary>
        void SetBatchProperties()
        {
            batchProcessor.GenerateHdrOnly = this.chkSkipHdrProcessing.Checked;
			batchProcessor.HdrGenerationSettings = frmHDR.Settings;

            batchProcessor.SaveCustomSettings = SaveCustomSettingsChecked;
			
            batchProcessor.InputPresets = null;
            batchProcessor.InputSettings = null;


            // Each source counts only if its radio is also enabled. Skipping HDR processing
            // disables all three, which leaves both inputs null.
            if (rbnUsePreset.Checked && rbnUsePreset.Enabled)
            {
                string selectedPresetFileName = 
					this.presetControl.SelectedFileName;

				// For these two built-in entries the display name also serves as the file name.
				if (presetControl.SelectedName == LocalText.TextTxtAve
					|| presetControl.SelectedName == LocalText.TextPresetThumbnailsFusionAuto)
				{
					selectedPresetFileName = presetControl.SelectedName;
				}

				// Preset mode wraps the single selected preset in a one-item list, flagged as
				// built-in or custom according to its menu item.
				CustomSettings presetSetting = new CustomSettings();

				presetSetting.Type = 
					this.presetControl.SelectedMenuItem.IsBuiltin ?
					CustomSettings.SettingsType.BuiltinPreset : 
					CustomSettings.SettingsType.CustomPreset;
				
				presetSetting.FileName = selectedPresetFileName;
				presetSetting.Settings = presetControl.SelectedPreset;
				presetSetting.Name = presetControl.SelectedName;

                presetSetting.ProcessingMethod = 
                    presetControl.SelectedMenuItem.ProcessingMethod;
				
				List<CustomSettings> presetSettings = new List< CustomSettings >();
				presetSettings.Add(presetSetting);
				batchProcessor.InputPresets = presetSettings;
            }
			else if (rbnUseCustomSettings.Checked && rbnUseCustomSettings.Enabled)
			{
				batchProcessor.InputPresets = frmCustomSettings.SelectedPresets;
			}
            else if (rbnUseBatchPreview.Checked && rbnUseBatchPreview.Enabled)
            {
                batchProcessor.InputSettings = BracketController.AllCurrentSettings;
            }

            batchProcessor.AlignImages = chkAlign.Checked;
            
            if (chkAlign.Checked)
            {
				batchProcessor.AlignmentType = AlignmentType;
				// The registry holds a percentage, so 20 becomes a shift proportion of 0.2.
				batchProcessor.AlignmentMaxShiftProportion =
					RegistryAccess.CombinationSettings.GetAlignmentMaxShiftPercent(
						"Batch") / 100f;
			}

			if (!this.chkReduceNoise.Checked)
				batchProcessor.HdrGenerationSettings.ReduceNoise =
					ENoiseReductionType.NotSpecified;

            batchProcessor.HdrGenerationSettings.DeghostingEnabled =
				chkRemoveGhosts.Checked;
			batchProcessor.HdrGenerationSettings.DeghostingStrength =
				frmHDR.Settings.DeghostingStrength;
			batchProcessor.HdrGenerationSettings.DeghostingBaseExposure =
				frmHDR.Settings.DeghostingBaseExposure;
			batchProcessor.HdrGenerationSettings.GhostingType =
				frmHDR.Settings.GhostingType;

			if (batchProcessor.HdrGenerationSettings.GhostingType ==
					EGhostingType.AutoGeneratedGhostMap)
				batchProcessor.HdrGenerationSettings.GhostingMaskFile =
					frmHDR.Settings.GhostingMaskFile;

			batchProcessor.NoCrop = 
				!chkCrop.Checked;

            batchProcessor.SaveAlignedOutput =
				frmHDR.Settings.SaveAlignedOutput;

            // Runs after the selection settings are final. It fills InputImages and
            // NumberOfImagesInSet, which ButtonRunClick validates afterwards.
            if (AutoBracket)
                SetBatchFileNamesFromSetFinder();
            else
                SetBatchFileNamesFromForm();

            // Follows the save-as order from InitializeCombobox: index 0 JPEG, 1 TIFF 8-bit, 2
            // TIFF 16-bit, 3 DNG 8-bit, 4 DNG 16-bit. Indices 3 and above give DNG, 1 and 2 give
            // TIFF.
            batchProcessor.LdrSaveType =
                cbxSaveAs.SelectedIndex == 0 ? EImageFormatType.Jpeg : 
            (cbxSaveAs.SelectedIndex >= 3) ? EImageFormatType.Dng: EImageFormatType.Tiff;
            
            // Bit depth: indices 0, 1 and 3 give 8 bits, and indices 2 and 4 give 16 bits.
            batchProcessor.LdrBits =
				(cbxSaveAs.SelectedIndex < 2 || cbxSaveAs.SelectedIndex == 3) ? 8 : 16;

            batchProcessor.JpegQuality = Convert.ToInt32(nudJpgQuality.Value);
            
            // Follows the HDR combo order: EXR, DNG, 32-bit TIFF, and Radiance for anything else.
            batchProcessor.HdrSaveType =
                cbxHdrSavedAs.SelectedIndex == 0 ? EImageFormatType.Exr :
                    cbxHdrSavedAs.SelectedIndex == 1 ? EImageFormatType.DngHdr :
                        cbxHdrSavedAs.SelectedIndex == 2 ? EImageFormatType.Tiff32 : EImageFormatType.RadianceHdr;
            
            batchProcessor.DeleteHdr = !chkCreateHdrFile.Checked;
            
            // Default naming, which the naming-dialog checks at the end of this method may
            // replace.
            batchProcessor.NamingType = AldeFen.Processing.Batch.BatchProcessor.ENamingType.FileName;

            // Resizing needs the option on and both edges positive. Otherwise all resize values
            // are zeroed, so nothing carries over from a previous run.
            if (frmNaming.ResizeOutput && frmNaming.ResizeHeight > 0 &&
                frmNaming.ResizeWidth > 0)
            {
                batchProcessor.ResizeShortEdge = frmNaming.ResizeHeight;
                batchProcessor.ResizeLongEdge = frmNaming.ResizeWidth;
                batchProcessor.ResizeShortEdgeProportionally =
                    frmNaming.ResizeCalculateShortEdge;
            }
            else
            {
                batchProcessor.ResizeShortEdge = 0;
                batchProcessor.ResizeLongEdge = 0;
                batchProcessor.ResizeShortEdgeProportionally = false;
            }
			
            // Applying the smallest crop to all images requires alignment to be on and crop to be
            // checked.
            batchProcessor.ApplySmallestCropToAllImages =
				frmNaming.ApplySmallestCropToAllImages && batchProcessor.AlignImages && !batchProcessor.NoCrop;

            // Index 1 leaves the processor's sharpen values untouched. Index 2 gives amount 50,
            // radius 1 and threshold 5; index 4 gives 150, 3 and 2; any index without a case gives
            // zeros.
            if (SharpenPreset != 1)
            {
                int amount = 0;
                int threshold = 0;
                float radius = 0.0f;
                switch(SharpenPreset)
                {
                    case 2:
                        amount = 50;
                        radius = 1.0f;
                        threshold = 5;
                        break;
                    case 3:
                        amount = 100;
                        radius = 2.0f;
                        threshold = 5;
                        break;
                    case 4:
                        amount = 150;
                        radius = 3.0f;
                        threshold = 2;
                        break;
                    default:
                        break;
                }
                batchProcessor.SharpenAmount = amount;
                batchProcessor.SharpenRadius = radius;
                batchProcessor.SharpenThreshold = threshold;
            }

			// Index 1 leaves contrast untouched. For example, index 4 gives highlights 50, lights
			// 25, shadows -75 and darks -25; any index without a case gives zeros.
			if (ContrastPreset != 1)
			{
				int lightHigh = 0;
				int lightLow = 0;
				int darkLow = 0;
				int darkHigh = 0;
				switch (ContrastPreset)
				{
					case 2: // medium
						darkLow = -25;
                        darkHigh = 0;
						lightLow = 0;
						lightHigh = 15;
						break;
					case 3: // strong
						darkLow = -50;
						darkHigh = 0;
						lightLow = 0;
						lightHigh = 25;
						break;
					case 4: // extreme
						darkLow = -75;
						darkHigh = -25;
						lightLow = 25;
						lightHigh = 50;
						break;
					case 5: // more extreme
						darkLow = -100;
						darkHigh = -50;
						lightLow = 50;
						lightHigh = 75;
						break;
					default:
						break;
				}

				batchProcessor.ContrastHighlights = lightHigh;
				batchProcessor.ContrastLights = lightLow;
				batchProcessor.ContrastShadows = darkLow;
				batchProcessor.ContrastDarks = darkHigh;
			}


			// Naming checks go in order: the first image's name, then set numbering, then the
			// folder name. When set numbering is chosen with neither start nor end position, the
			// default FileName stays.
			if (frmNaming.StartWithFileNameOfFirstImageInSet)
            {
                if (frmNaming.DontConcatenateDifferentiatingParts)
                {
                    batchProcessor.NamingType =
                        AldeFen.Processing.Batch.BatchProcessor.ENamingType.RootFileName;
                }
                else
                    batchProcessor.NamingType =
                        AldeFen.Processing.Batch.BatchProcessor.ENamingType.FileName;
            }
            else if (frmNaming.UseSetNumbering)
            {
                if (frmNaming.StartWithSetNumber && frmNaming.UseShortenedVersion)
                {
                    batchProcessor.NamingType =
                        AldeFen.Processing.Batch.BatchProcessor.ENamingType.ShortenedSetNumber;
                }
                else if (frmNaming.StartWithSetNumber && !frmNaming.UseShortenedVersion)
                {
                    batchProcessor.NamingType =
                        AldeFen.Processing.Batch.BatchProcessor.ENamingType.SetNumber;
                }
                else if (frmNaming.EndWithSetNumber && frmNaming.UseShortenedVersion)
                {
                    batchProcessor.NamingType =
                        AldeFen.Processing.Batch.BatchProcessor.ENamingType.FileNameShortenedSetNumberAppendix;
                }
                else if (frmNaming.EndWithSetNumber && !frmNaming.UseShortenedVersion)
                {
                    batchProcessor.NamingType =
                        AldeFen.Processing.Batch.BatchProcessor.ENamingType.FileName_SetNumber_Appendix;
                }
            }
            else if (frmNaming.StartWithFolderName)
                batchProcessor.NamingType =
                    AldeFen.Processing.Batch.BatchProcessor.ENamingType.FolderName;

            batchProcessor.NamingSuffix = frmNaming.AppendedString;

        }

		/// <summary>
		/// Returns the first number from 1 upward whose "prefix" plus two digits does not exist as
		/// a folder. If prefix01 and prefix02 exist, it returns 3; the format pads to two digits,
		/// so 100 is written as "100". The loop variable stop actually means "keep going".
		/// </summary>
		private int FindNextAvailableSubfolder(string folder, string prefix)
		{
			int number = 0;
			bool stop = true;
			string folderNameStart = folder + "\\" + prefix;


			while (stop)
			{
				number ++;
				if (new DirectoryInfo(folderNameStart + 
					string.Format("{0:D2}",number)).Exists)
				{
					stop = true;

				}
				else 
				{
					stop = false;
				}
			}
			return number;
		}

		/// <summary>
		/// A result folder may be removed if it is empty, or if it holds no subfolders and exactly
		/// one file with the extension ".xmp", compared case-sensitively.
		/// </summary>
		private bool OutputFolderCanBeDeleted(string folder)
		{
			if (FileUtils.DirectoryIsEmpty(folder))
				return true;

			DirectoryInfo dinf = new DirectoryInfo(folder);

			if (dinf.GetDirectories().Length > 0)
				return false;

			if (dinf.GetFiles().Length > 1)
				return false;

			FileInfo finf = dinf.GetFiles()[0];

			return (finf.Extension == ".xmp");
		}

        /// <summary>
        /// Sets where the processor writes its output. A custom destination is passed through
        /// unchanged; under the source, a new numbered result folder is created, either once or in
        /// every subfolder. Creation failures are logged and rethrown to ButtonRunClick.
        /// </summary>
        private void SetBatchOutputFolder()
        {
            if (!rbnDestUnderSource.Checked)
            {
                batchProcessor.OutputPath = destPath;
            }
            else
            {
                if (MultipleOutputFolders)
                {
                    ArrayList arrSourceFolders = new ArrayList();
                    foreach (DirectoryInfo di in
                        new DirectoryInfo(sourcePath).GetDirectories())
                    {
                        arrSourceFolders.Add(di.FullName);
                    }

                    // Uses the highest next-free number across all subfolders so that every
                    // subfolder gets the same name. If A already has 01 and B has 01 and 02, both
                    // get 03.
                    int maxSubfolderNumber = 0;
					
					foreach (string folder in arrSourceFolders)
					{
						int folderNumber = FindNextAvailableSubfolder(
							folder,LocalText.TextFileBatchResfolder);

						if (folderNumber > (int)maxSubfolderNumber)
							maxSubfolderNumber = folderNumber;
					}

					string destFoldName = LocalText.TextFileBatchResfolder + 
						string.Format("{0:D2}",maxSubfolderNumber);

                    try
                    {
						foreach (string folder in arrSourceFolders)
						{
							Directory.CreateDirectory(folder + "\\" + destFoldName);
						}
                    }
                    catch (SystemException ex)
                    {
                        System.Console.WriteLine(
                            "Creation QuarevelResult directories failed: {0}",
                            ex.ToString());
                        throw;
                    }

                    // With output relative to the source, the processor receives only the folder
                    // name to use inside each source subfolder.
                    batchProcessor.OutputRelativeToSource = true;
                    batchProcessor.OutputPath = destFoldName;
                }
                else
                {
                    int maxSubfolderNumber = FindNextAvailableSubfolder(
						sourcePath,LocalText.TextFileBatchResfolder);


					string realName = sourcePath + "\\" + 
						LocalText.TextFileBatchResfolder + 
						string.Format("{0:D2}",maxSubfolderNumber);

                    try
                    {
                        DirectoryInfo newSousFold =
                            Directory.CreateDirectory(realName);

                        if (!newSousFold.Exists)
                            throw new SystemException(
                                newSousFold.FullName
                                );

                        // destPath now points at the created folder, which ButtonRunClick's
                        // existence check and later runs rely on.
                        destPath = realName;
                    }
                    catch (SystemException ex)
                    {
                        System.Console.WriteLine(
                            "Creation QuarevelResult directory failed: {0}",
                            ex.ToString());
                        throw;
                    }

                    batchProcessor.OutputPath = destPath;
                }
            }
        }

        /// <summary>
        /// Runs after SetBatchProperties, because it reads the processor's inputs. It returns false
        /// to abort the run: when the user cancels a partial folder selection, which also clears
        /// that selection, or when no tone-mapping input exists and the run does more than generate
        /// HDR files.
        /// </summary>
        private bool DoPreRunWarnings()
        {
			if (MultipleSourceFolders  
					&& (this.fileList.SelectedItems.Count > 0) 
					&& (this.fileList.SelectedItems.Count < fileList.Items.Count))
			{
				if (GeneralNotification.ShowMessage("", LocalText.TextMsgBatchQueryPartialFolderSelect, 
					null, MessageBoxButtons.OKCancel) == DialogResult.Cancel)
				{
					this.fileList.ClearSelected();
					return false;
				}
			}
			
            if  ((this.batchProcessor.InputPresets == null || this.batchProcessor.InputPresets.Count == 0) &&
                 (this.batchProcessor.InputSettings == null || this.batchProcessor.InputSettings.Count == 0))
            {

                if (!this.batchProcessor.GenerateHdrOnly)
                {
                    GeneralNotification.ShowMessage(String.Empty, LocalText.TextBatchErrorNoProcess,
                        null, MessageBoxButtons.OK);
                    return false;
                }
            }
            return true;
        }

		/// <summary>
		/// Set when a batch finishes and cleared when a new preview starts. OnClosing uses it to
		/// decide whether preview settings would be lost.
		/// </summary>
		bool hasRunBatch = false;

        /// <summary>
        /// Checks run in this order: a real preset, a non-empty filtered list, full preview
        /// coverage, then SetBatchProperties, the pre-run warnings, set-size checks and
        /// output-folder creation. Only then are the buttons swapped and the processor started; any
        /// failed check returns before anything is written.
        /// </summary>
        void ButtonRunClick(object sender, EventArgs e)
        {
			if ( rbnUsePreset.Checked && presetControl.SelectedName.CompareTo(LocalText.TextBatchSelectOnePresetItem) == 0
                && !chkSkipHdrProcessing.Checked)
			{
				GeneralNotification.ShowMessage("", LocalText.TextMsgBatchNoPresetSelected, 
					null, MessageBoxButtons.OK);
				return;
			}
            #region MiscUtils Traces

            Console.WriteLine("Start Batch Run");
            
            #endregion

            #region Verify file list size

            // A null list, which comes from an unusable folder layout, returns without a message.
            if (this.filteredPathList == null)
                return;

            if (filteredPathList.Count < 1)
            {
				if (chkProcessSubfolders.Checked && cbxSubfolderType.SelectedIndex == 0)
                {
                    GeneralNotification.ShowMessage(
                        LocalText.TextMsgBatchErrNotEnoughFilesToProcessInSubfolders);
					return;
                }
                else
				{
					return; 
				}
            }
            #endregion

            #region Use Batch Preview

            if (this.rbnUseBatchPreview.Checked && !chkSkipHdrProcessing.Checked)
            {
                string message = null;
                // Every image needs preview settings. With 12 images and 9 settings, the message
                // reports 9 of 12.
                if ((BracketController == null) || (BracketController.AllCurrentSettings == null)
                        || (BracketController.AllCurrentSettings.Count < 1))
                {
                    message = LocalText.TextBatchPreviewNoPresetsSet;
                }
                else if (BracketController.AllCurrentSettings.Count < 
                                BracketController.TotalNumberOfImages)
                {
                    message = String.Format(LocalText.TextBatchPreviewNotAllPresetsSet,
                                BracketController.AllCurrentSettings.Count,
                                BracketController.TotalNumberOfImages);
                }
                if (message != null)
                {
                    GeneralNotification.ShowMessage(message);
                    return;
                }
            }
            #endregion

            this.SetBatchProperties();

			if (!DoPreRunWarnings()) 
				return;

			#region Verify batch input

			if (this.batchProcessor.InputImages == null)
            {
                if (chkProcessSubfolders.Checked && cbxSubfolderType.SelectedIndex == 0)
                {
                    if (cmbBracket.SelectedIndex == cmbBracketChoiceAll)
                        GeneralNotification.ShowMessage(
                            LocalText.TextMsgBatchErrNoFiles);
                    else if (AutoBracket)
                        GeneralNotification.ShowMessage(
                            LocalText.TextMsgBatchErrNoSetsFound);
                    else 
                        GeneralNotification.ShowMessage(
                            LocalText.TextMsgBatchErrNotEnoughFilesToProcessInSubfolders);

                    return;
                }
                else
                {
                    return;
                }
            }

			if (this.batchProcessor.NumberOfImagesInSet == null)
            {
                return;
            }

			// Compared with ImagesPerSet rather than the set size, because partial selection puts
			// only the kept frames into InputImages.
			if (cmbBracket.SelectedIndex != cmbBracketChoiceAll && !AutoBracket && 
				this.batchProcessor.InputImages.Length < ImagesPerSet)
			{
				GeneralNotification.ShowMessage(String.Format(
					LocalText.TextMsgBatchErrNotEnoughFilesToProcessAtTime,
					BracketedSetSize,this.batchProcessor.InputImages.Length));
				return;
			}

			// "All" and automatic bracketing both need at least two images to form any set.
			if ((cmbBracket.SelectedIndex == cmbBracketChoiceAll || AutoBracket) 
				&& this.batchProcessor.InputImages.Length < 2)
			{
				if (cmbBracket.SelectedIndex == cmbBracketChoiceAll)
					GeneralNotification.ShowMessage(
						LocalText.TextMsgBatchErrNoFiles);
				else if (AutoBracket)
					GeneralNotification.ShowMessage(
						LocalText.TextMsgBatchErrNoSetsFound);
				return;
			}
			
			#endregion

			try
            {
                this.SetBatchOutputFolder();
				// A result folder under the source has just been created, but a custom destination
				// must already exist.
				if (!rbnDestUnderSource.Checked)
				{	
					if (!Directory.Exists(destPath))
					{
						 GeneralNotification.ShowMessage(
                            LocalText.TextMsgBatchCustomLocationDoesntExist);
                        return;
					}
				}
            }
            catch (SystemException ex)
            {
                GeneralNotification.ShowMessage(
                    String.Format(LocalText.TextMsgBatchErrCreatingOutFolder, ex.Message));
                return;
            }

            this.btnCancel.Visible = this.btnRun.Visible = false;
			this.btnStop.Visible = true;
            // The global bar appears only when there is more than one set.
            this.prgGlobal.Visible = 
                (batchProcessor.NumberOfImagesInSet != null
                && batchProcessor.NumberOfImagesInSet.Length > 1);
            this.tbxBatchLog.Visible = true;

            this.batchProcessor.StartBatch();

        }

        void ButtonCancelClick(object sender, EventArgs e)
        {
            this.Close();
        }

        #region Progress Notification
        
        
        delegate void BatchProcessingDelegate(
            string progressMessage,
            ELoggingType messageType);
        
        /// <summary>
        /// Receives processor log messages, possibly from another thread, and routes them to the
        /// debug, link or plain log styles on the UI thread.
        /// </summary>
        void BatchProgressing(string progressMessage, ELoggingType messageType)
        {
            if (this.InvokeRequired)
            {
                Invoke(new BatchProcessingDelegate(BatchProgressing), 
                    new object[] { progressMessage, messageType });
                return;
            }

			if (messageType == ELoggingType.Debug)
				BatchLogDebug = progressMessage;
			else if (messageType == ELoggingType.Link) 
				BatchLogLink = progressMessage;
			else BatchLog = progressMessage;
        }


        /// <summary>
        /// Removes result folders that stayed empty, reports completion, and restores the idle
        /// button layout. Visibility changes go through ThreadSafeAccess, because this handler may
        /// not run on the UI thread.
        /// </summary>
        void BatchFinished(bool cancelled)
        {
			// delete empty output folder(s)
			string[] emptiedOutputFolders = batchProcessor.UnpopulatedOutputFolders;

			// only if no images were output at all
			if (batchProcessor.PopulatedOutputFolders.Length == 0 && rbnDestUnderSource.Checked)
			{
				// Deletion happens only when no output was written anywhere and the destination
				// was under the source. A folder is deleted only if its name starts with
				// "QuarevelResults" and it is empty or holds just one .xmp file.
				foreach (string emptyfold in emptiedOutputFolders)
				{
					if (OutputFolderCanBeDeleted(emptyfold)
						&& FileUtils.GetImmediateFolderName(emptyfold).StartsWith("QuarevelResults"))
					
					
					try
					{
						Directory.Delete(emptyfold,true);	
					}
					catch (Exception)
					{
					}
				}
			}

            GlobalProgressNotifier.Instance.TaskFinished(this, true);

			FireBatchFinished();

			// From here OnClosing no longer warns about losing preview settings.
			hasRunBatch = true;

			ThreadSafeAccess.SafeSetControlVisibility(this.btnRun, true);
			ThreadSafeAccess.SafeSetControlVisibility(this.btnCancel, true);
			ThreadSafeAccess.SafeSetControlVisibility(this.btnStop, false);
			ThreadSafeAccess.SafeSetControlVisibility(this.prgGlobal, false);
			ThreadSafeAccess.SafeSetControlVisibility(this.prgLocal, false);
			
		}

        void BatchProgressedGloballyOccured(int curVal, int maxVal)
        {
            NotifyProgress(false, curVal, maxVal);
        }

        void BatchProgressedLocallyOccured(int curVal, int maxVal)
        {
            NotifyProgress(true, curVal, maxVal);
        }

        #endregion

		/// <summary>
		/// Fills the combos whose contents come from code. Event handlers are attached only after
		/// the default indices are set, so the defaults do not trigger them.
		/// </summary>
		private void InitializeCombobox()
		{
            cmbBracket.Items.Add(LocalText.TextAllExtensionLabel);
            
            // Index 0 is "all", and indices 1 to 16 hold the set sizes 2 to 17. The default index
            // 2 is a set size of 3.
            for (int i = 2; i <= 17; i++)
                cmbBracket.Items.Add(i.ToString());
			cmbBracket.SelectedIndex = 2;
			
			cbxFilter.Items.Add(LocalText.TextAllExtensionLabel);
            cbxFilter.Items.Add("JPEG");
            cbxFilter.Items.Add("TIFF");
			cbxFilter.Items.Add("PSD");
            cbxFilter.Items.Add("RAW");

            // This order is the one SetBatchProperties relies on when mapping indices to format
            // and bit depth.
            cbxSaveAs.Items.Add(LocalText.TextJpeg8BitLabel);
            cbxSaveAs.Items.Add(LocalText.TextTiff8BitLabel);
            cbxSaveAs.Items.Add(LocalText.TextTiff16BitLabel);
            cbxSaveAs.Items.Add(LocalText.TextDng8BitLabel);
            cbxSaveAs.Items.Add(LocalText.TextDng16BitLabel);

            cbxHdrSavedAs.Items.Add("OpenEXR (.exr)");
            cbxHdrSavedAs.Items.Add("DNG (.dng)");
            cbxHdrSavedAs.Items.Add("Floating Point TIFF (.tif)");
            cbxHdrSavedAs.Items.Add("Radiance (.hdr)");

			cbxSubfolderType.Items.Add(LocalText.TextBatchSubfolderTypeSequential);
			cbxSubfolderType.Items.Add(LocalText.TextBatchSubfolderTypeGrouped);

			cbxFilter.SelectedIndex = 0;
			cbxSubfolderType.SelectedIndex = 0;
			cbxSaveAs.SelectedIndex = 0;
			cbxHdrSavedAs.SelectedIndex = 0;
			
			cbxFilter.SelectedIndexChanged +=new EventHandler(this.clickFilter);
			cbxSubfolderType.SelectedValueChanged +=new EventHandler(this.changeSubfolderType);
			cbxSaveAs.SelectedIndexChanged +=new EventHandler(this.changeCmbSaveAs);
			cbxSaveAs.Click +=new EventHandler(this.changeCmbSaveAs);

			cbxContrast.Items.Clear();
			cbxSharpen.Items.Clear();

            ComponentResourceManager resources = new ComponentResourceManager(typeof(NamingOptionsForm));

			// Contrast and sharpen labels come from '|'-separated localized strings. The inner
			// loop adds every piece except the last one as an item.
			string[] contrastLabel = LocalText.TextFT_PresetsContrast.Split('|');
			string[] sharpenLabel = LocalText.TextFT_PresetsSharpening.Split('|');

			string[][] subMenus = new string[][] {contrastLabel, sharpenLabel};
			KComboBox[] targetCombos = new KComboBox[] { cbxContrast, cbxSharpen };
			string[] longestLabel = new string[] { "Extreme Contrast","Medium Sharpening" };
			int maxWith = 0;
			for (int i = 0; i < subMenus.Length; i++)
			{
				string[] subMenu = subMenus[i];
				KComboBox oneCombo = targetCombos[i];


				// Measures each label against a reference label. Both combos are then widened to
				// the widest width needed, so a 120 px combo with a difference of 15 px becomes
				// 135 px.
				using (Graphics g = Graphics.FromHwnd(oneCombo.Handle))
				{
					int sizeDiff = 0;
					
					for (int ind = 0; ind < subMenu.Length - 1; ind++)
					{
						string item = subMenu[ind];
						sizeDiff = Math.Max (sizeDiff, 
							ControlImages.GetTextSizeDifference(g, oneCombo.Font, item, longestLabel[i]));
						oneCombo.Items.Add(new ComboMenuItem(item));
					}

					maxWith = Math.Max(oneCombo.Width, maxWith);

					if (sizeDiff > 0)
						maxWith = Math.Max(maxWith, oneCombo.Width + sizeDiff);
				}
			}
			cbxContrast.Width = maxWith;
			cbxSharpen.Width = maxWith;

			cbxContrast.SelectedIndex = 0;
			cbxSharpen.SelectedIndex = 0;
		}
		
		private void changeChkGenerateHDR(object sender, EventArgs e)
		{
		}
		
		private void changeChkTM()
		{
		}

		private void changeChkTM1(object sender, EventArgs e)
		{
			changeChkTM();
		}

		private void changeChkTM2(object sender, EventArgs e)
		{
			changeChkTM();
		}
		
		/// <summary>
		/// Crop is available only with alignment. Turning alignment on also checks crop; turning it
		/// off disables crop but leaves it checked.
		/// </summary>
		private void changeChkAlign(object sender, EventArgs e)
		{
			chkCrop.Enabled = chkAlign.Checked;
			if (chkAlign.Checked)
				chkCrop.Checked = true;
		}
		
        /// <summary>
        /// Subscribed to rbnSelect only. Checking rbnAdvanced unchecks rbnSelect, so both
        /// directions reach this handler.
        /// </summary>
        private void setBracketSelectionAvailability(object sender, EventArgs e)
        {
            cmbBracket.Enabled = rbnSelect.Checked;
            lblNotifice.Enabled = rbnSelect.Checked;
            lblSelect2.Enabled = rbnSelect.Checked;
            btnSelectAdvanced.Enabled = rbnAdvanced.Checked;
        }
		
		/// <summary>
		/// Folder mode rebuilds the list from sourcePath. Files mode empties both lists, so files
		/// must be chosen again. Subfolder options are offered only in folder mode.
		/// </summary>
		private void changeSelectionType(object sender, EventArgs e)
		{
			if (rbnSelectionFolder.Checked)
			{
				btnSelect.Text = LocalText.BatchSelectFolder;
				if (sourcePath != null)
					getAndSetPathListFromFolder(
						new DirectoryInfo(sourcePath));
				filterFileList();
			}
			else if (rbnSelectionFiles.Checked)
			{
				btnSelect.Text = LocalText.BatchSelectFiles;
				this.fileList.Items.Clear();
				pathList = new ArrayList();
				filteredPathList = new ArrayList();
			}
			chkProcessSubfolders.Enabled = rbnSelectionFolder.Checked;
			cbxSubfolderType.Enabled = chkProcessSubfolders.Checked;
			btnRemove.Enabled = false;
		}

		/// <summary>
		/// Entry point for callers that already hold a list of files. It forces files mode, batch
		/// preview and advanced selection, and locks the selection controls. The source folder
		/// becomes the directory of the first file.
		/// </summary>
		public void SetSourceFiles(string[] sourceFileNames)
		{
			rbnSelectionFiles.Checked = true;
			this.btnSelect.Enabled = false;
			this.rbnUseBatchPreview.Checked = true;
			this.rbnAdvanced.Checked = true;

			ArrayList lst = new ArrayList(sourceFileNames);
			pathList = lst;

			filterFileList();
			if (sourceFileNames.Length > 0)
			{
				sourcePath = Path.GetDirectoryName(sourceFileNames[0]);
				DisplayDestination(sourcePath);
			}
			lblNotifice.Text = LocalText.TextBatchPreviewBracketsAutoLoaded;
			
			this.rbnAdvanced.Enabled = this.rbnSelect.Enabled = 
				this.rbnSelectionFolder.Enabled = this.rbnSelectionFiles.Enabled = false;

			this.btnSelectAdvanced.Enabled = false;
			this.chkProcessSubfolders.Enabled = false;

		}

		private void setSaveAlignedOutputAvailability(object sender, EventArgs e)
		{
		}
		
		/// <summary>
		/// Separate output folders are offered only when each subfolder is an input and results go
		/// under the source.
		/// </summary>
		private void setSeparateOutputFolderAvailability(object sender, EventArgs e)
		{
			bool allfolders =
				chkProcessSubfolders.Checked &&
				(cbxSubfolderType.SelectedIndex == 0);
			
			chkSeparateSubfolders.Enabled =
				allfolders && rbnDestUnderSource.Checked;
		}

        /// <summary>
        /// Naming by folder name is available only when each subfolder is its own input.
        /// </summary>
        private void setNamingFolderNamingAvailability(object sender, EventArgs e)
        {
            frmNaming.StartWithFolderNameEnabled =
				chkProcessSubfolders.Checked &&
				(cbxSubfolderType.SelectedIndex == 0);
        }

        /// <summary>
        /// Advanced selection is unavailable in grouped subfolder mode, and the form falls back to
        /// simple selection if it was active.
        /// </summary>
        private void setAdvancedSelectionAvailability(object sender, EventArgs e)
        {
            rbnAdvanced.Enabled = !chkProcessSubfolders.Checked ||
                !(cbxSubfolderType.SelectedIndex == 1);

            if (!rbnAdvanced.Enabled && rbnAdvanced.Checked)
            {
                rbnSelect.Checked = true;
            }
        }

		/// <summary>
		/// Remove is allowed only in single-folder mode with a selection. The file list is then
		/// rebuilt for the new subfolder settings.
		/// </summary>
		private void handleProcessSubfolders()
		{
            btnRemove.Enabled = (!MultipleSourceFolders && (this.fileList.SelectedIndices != null)
                    && this.fileList.SelectedIndices.Count > 0);

			MiscUtils.TraceMsg("BatchForm: sourcePath in handleProcessSubfolder => {0}",sourcePath);
			
			if (sourcePath != null)
			{
				MiscUtils.TraceMsg("BatchForm: sourcePath not null in handleProcessSubfolder => {0}\nsourcePath Unicode => {1}",sourcePath, MiscUtils.GetUnicodeString(sourcePath));
				DirectoryInfo dirInfo =
				  new DirectoryInfo(sourcePath);
				MiscUtils.TraceMsg("BatchForm: landed in handleProcessSubfolder after DirectoryInfo");
				getAndSetPathListFromFolder(dirInfo);
				filterFileList();
			}
		}
		
		private void changeChkSubfolder(object sender, EventArgs e)
		{
			this.cbxSubfolderType.Enabled = chkProcessSubfolders.Checked;
			
			handleProcessSubfolders();
		}
		
		private void changeSubfolderType(object sender, EventArgs e)
		{
			handleProcessSubfolders();
		}
		
		private void changeDestType(object sender, EventArgs e)
		{
			updateDest();
		}
		
		/// <summary>
		/// Shows the source or the custom path, then takes destPath from the text box. Because
		/// DisplayDestination blanks the box for a missing folder, destPath becomes empty in that
		/// case. The destination radios need a source path.
		/// </summary>
		private void updateDest()
		{
			btnDestChoose.Enabled = rbnDestCustom.Checked;
			if (!rbnDestCustom.Checked)
				DisplayDestination(sourcePath);
			else DisplayDestination(customPath);

			this.rbnDestCustom.Enabled = 
			this.rbnDestUnderSource.Enabled = (sourcePath != null);
			destPath = txtDest.Text;
		}
		
		private void changeCmbSaveAs(object sender, EventArgs e)
		{
			// JPEG quality applies only to save-as index 0, the JPEG option.
			nudJpgQuality.Enabled = (cbxSaveAs.SelectedIndex == 0);
		}
		
		private void changeChkRemoveHDR(object sender, EventArgs e)
		{
		}
		
		private void MorePreprocessingOptionsClicked(object sender, EventArgs e)
		{
			frmHDR.ShowDialog();
		}

        private void clickSettingsNaming(object sender, EventArgs e)
        {
            this.frmNaming.ShowDialog();
        }
		
		private void clickSettingsSelectAdvanced(object sender, EventArgs e)
		{
			frmAdvancedSelection.ShowDialog();
		}
		
		private void clickFilter(object sender, EventArgs e)
		{
			filterFileList();
		}

		/// <summary>
		/// Compares the ToString value of each item, because the list holds display objects rather
		/// than strings. Null items are skipped.
		/// </summary>
		static bool CollectionToStringContains(ICollection col, string match)
		{
			if (col != null)
			{
				foreach (object obj in col)
				{
					if ((obj != null)
					    && (obj.ToString() == match))
						return true;
				}
			}

			return false;
		}
		
		/// <summary>
		/// Rebuilds pathList without the paths whose file name matches a selected list entry and
		/// that are currently shown. Matching uses the file name only. The selection is then
		/// restored at the old index, clamped: index 5 with 4 items left becomes 3.
		/// </summary>
		private void removeFiles(object sender, EventArgs e)
		{
			int index = this.fileList.SelectedIndex;
			ArrayList tmpPathList = 
				new ArrayList ();
			bool include;
			
            if (this.fileList.SelectedItems.Count > 0)
			{
				foreach (string path in pathList)
				{
					include = true;
					if ( filteredPathList.Contains(path) 
						&& CollectionToStringContains(
                            this.fileList.SelectedItems,
							FileUtils.GetFileOnly(path)))
						include = false;
					if (include)
						tmpPathList.Add(path);
				}
			}

			pathList = tmpPathList;
			filterFileList();
			if (fileList.Items.Count > 0)
			{
				if (index >= fileList.Items.Count)
					index = fileList.Items.Count - 1;
				this.fileList.SelectedIndex = index;
			}
			else btnRemove.Enabled = false;

		}

		/// <summary>
		/// Opens a file or folder picker depending on the mode. Only a confirmed choice reloads the
		/// list, and any exception is shown in a message box.
		/// </summary>
		private void clickSelectSource(object sender, EventArgs e)
		{
			bool needFilter = false;
			ArrayList filesList = new ArrayList();
			try
			{
				if (this.rbnSelectionFiles.Checked)
				{
					OpenFileDialog ofd = new OpenFileDialog();
					
					ofd.RestoreDirectory = true;
					ofd.Multiselect = true;
					ofd.InitialDirectory = sourcePath;
					if ((ofd.ShowDialog() == DialogResult.OK) &&
						(ofd.FileNames.Length > 0))
					{
						needFilter = true;
						foreach (string fileName in ofd.FileNames) 
							filesList.Add(fileName);
						this.pathList = filesList;
						// After the loop, sourcePath is the directory of the last chosen file.
						foreach (string fileName in filesList) 
							sourcePath = FileUtils.GetFilePath(fileName);
					}
					ofd.Dispose();
				}
				else // directories
				{
					FolderBrowserDialog sourSelFolder =
						new FolderBrowserDialog();
					
					sourSelFolder.ShowNewFolderButton = false;
					sourSelFolder.SelectedPath = 
						sourcePath;
					
					if (sourSelFolder.ShowDialog() == DialogResult.OK)
					{
						DirectoryInfo fold =
							new DirectoryInfo(
							sourSelFolder.SelectedPath);

						sourcePath = fold.FullName;

						if (fold.FullName != null)
						{
							needFilter = true;
							getAndSetPathListFromFolder(fold);
							if (this.rbnDestUnderSource.Checked)
								DisplayDestination(fold.FullName);
						}
						// With subfolders on, the destination display is refreshed even if the
						// source-destination radio is not checked.
						if (chkProcessSubfolders.Checked)
							updateDest();
					}
					sourSelFolder.Dispose();
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}

			if (needFilter)
				filterFileList();

		}

		/// <summary>
		/// Builds pathList from a folder in one of three modes. Flat mode takes every file, and an
		/// empty folder leaves pathList as it was. Subfolder type 0 lists the subfolders
		/// themselves. Type 1 interleaves files by position across subfolders.
		/// </summary>
		private void getAndSetPathListFromFolder(DirectoryInfo selectedFolder)
		{
			MiscUtils.TraceMsg("in GST Batch");
			MiscUtils.TraceMsg("sel fold={0}",selectedFolder.Name);
			MiscUtils.TraceMsg("sel full={0}",selectedFolder.FullName);

			if (!chkProcessSubfolders.Checked)
			{
				ArrayList arrFiles = new ArrayList();
				MiscUtils.TraceMsg("Before first fichier getFiles");
				foreach (FileInfo fic in selectedFolder.GetFiles())
				{
					MiscUtils.TraceMsg("File dir={0}",fic.Directory);
					MiscUtils.TraceMsg("File name={0}",fic.Name);
					MiscUtils.TraceMsg("File full={0}",fic.FullName);

					arrFiles.Add(fic.FullName);
				}
				MiscUtils.TraceMsg("After first fichier getFiles");
				if (arrFiles.Count > 0)
				{
					pathList = arrFiles;
				}
			}
			else 
			{
				// Start value for the minimum search, large enough that any real file count is
				// smaller.
				int minNbFiles = 9999999;
				ArrayList arrDirs = new ArrayList();
				ArrayList arrContents = new ArrayList();
				MiscUtils.TraceMsg("Before first dossier getDirs");
				
				foreach (DirectoryInfo dossier in selectedFolder.GetDirectories())
				{
					MiscUtils.TraceMsg("Dossier parent={0}",dossier.Parent);
					MiscUtils.TraceMsg("Dossier name={0}",dossier.Name);
					MiscUtils.TraceMsg("Dossier fullname={0}",dossier.FullName);

					arrDirs.Add(dossier.FullName);
					if (cbxSubfolderType.SelectedIndex == 1)
					{

						arrContents.Add(dossier.GetFiles());
						if (dossier.GetFiles().Length < minNbFiles)
							minNbFiles = dossier.GetFiles().Length;
					}
				}

				MiscUtils.TraceMsg("After first dossier getDirs");

				arrFolders = arrDirs;

				if (arrDirs.Count <= 0)
					minNbFiles = 0;

				if (cbxSubfolderType.SelectedIndex == 1)
				{
					ArrayList tmpPathCollection = new ArrayList();
					int i = 0;

                    List<FileInfo[]> sortedArrayList = new List<FileInfo[]>();
                    foreach (DirectoryInfo dossier in
                            selectedFolder.GetDirectories())
                    {
                        FileInfo[] tmpArray = dossier.GetFiles();
                        NaturalComparer cmp = new NaturalComparer();

                        Array.Sort(tmpArray,
                            delegate(FileInfo x, FileInfo y)
                            {
                                return cmp.Compare(x.FullName, y.FullName);
                            });
                        
                        sortedArrayList.Add(tmpArray);
                    }

					// Takes the i-th naturally sorted file from each subfolder, up to the smallest
					// folder's count. Folders A (a1, a2, a3) and B (b1, b2) give a1, b1, a2, b2.
					for (i = 0; i < minNbFiles; i++)
					{
                        foreach (FileInfo[] fileArray
                            in sortedArrayList)
						{
							tmpPathCollection.Add(fileArray[i].FullName);

							MiscUtils.TraceMsg ("iFile dir={0}",fileArray[i].Directory);
							MiscUtils.TraceMsg ("iFile name={0}",fileArray[i].Name);
							MiscUtils.TraceMsg ("iFile full={0}",fileArray[i].FullName);

						}
					}

					// At least two subfolders and two files each are required. The set size is
					// then set to the number of folders: 2 folders select index 1, which is "2".
					if (arrContents.Count > 1 && minNbFiles > 1)
					{
						pathList = tmpPathCollection;
						if ((arrContents.Count - 1) < this.cmbBracket.Items.Count) 
							this.cmbBracket.SelectedIndex = arrContents.Count - 1;
					}
					else 
					{
						// A null pathList makes filterFileList clear the list, and ButtonRunClick
						// then returns without starting.
						pathList = null;
					}
				}
				else 
					pathList = arrFolders;
			}
		}

		/// <summary>
		/// Exact, case-sensitive match. Callers lowercase the extension first.
		/// </summary>
		static bool ListHasElement (string elem, string[] list)
		{
			foreach (string entry in list)
			{
				if (entry == elem) 
					return true;	
			}

			return false;
		}


		/// <summary>
		/// Classifies a file by the text after its last dot, lowercased, so "a.b.JPG" is checked as
		/// "jpg". A name without a dot, or an unknown extension, returns 0, which callers treat as
		/// unsupported.
		/// </summary>
		private EImageFormatType GetValidBatchFileFormat(string fileName)
		{
			EImageFormatType ftype = 0;
			string[] tmpStrList = fileName.Split(".".ToCharArray());
			
			if (tmpStrList != null && tmpStrList.Length > 1)
			{
				string ext = tmpStrList[tmpStrList.Length - 1].ToLower();
				if (ListHasElement(ext, QuarevelConstants.JpegExtensions))
					ftype = EImageFormatType.Jpeg;
				else if (ListHasElement(ext, QuarevelConstants.TiffExtensions)) 
					ftype = EImageFormatType.Tiff;
				else if (ListHasElement(ext, QuarevelConstants.PsdExtensions)) 
					ftype = EImageFormatType.Psd;
				else if (ListHasElement(ext, QuarevelConstants.RawExtensions)) 
					ftype = EImageFormatType.Raw;
			}

			return ftype;
		}

		/// <summary>
		/// Maps cbxFilter positions to formats in the order InitializeCombobox adds them. Index 0
		/// ("all") and unknown indices give 0.
		/// </summary>
		private EImageFormatType FileFormatFromIndex(int selectedIndex)
		{
			EImageFormatType ret = 0;
			switch (selectedIndex)
			{
				case 1:
					ret = EImageFormatType.Jpeg;
					break;
				case 2:
					ret = EImageFormatType.Tiff;
					break;
				case 3:
					ret = EImageFormatType.Psd;
					break;
				case 4:
					ret = EImageFormatType.Raw;
					break;
				default:
					break;
			}
			return ret;
		}

		/// <summary>
		/// Grouped subfolder mode is not sorted, because its interleaved order defines the sets.
		/// Folder mode adds folder entries instead of file items.
		/// </summary>
		private void LoadFileList(bool multipleFolders)
		{
			this.fileList.Items.Clear();

			if (filteredPathList == null) 
				return;
			
            if ((!chkProcessSubfolders.Checked) || cbxSubfolderType.SelectedIndex != 1)
				filteredPathList.Sort(new NaturalComparer());

			foreach (string e in filteredPathList)
			{
				FileItem fi = new FileItem(e);
				
				if (!multipleFolders)
					this.fileList.Items.Add(fi);
				
				else this.fileList.AddFolderItem(fi.ToString());
				
			}
		}
		
		/// <summary>
		/// Rebuilds filteredPathList from pathList or arrFolders and reloads the list. For file
		/// lists it may then switch the save format to match the input.
		/// </summary>
		private void filterFileList()
		{
			int numFiles = 1;
			EImageFormatType ext = 0;
            EImageFormatType lastExt = 0;
			ArrayList filteredFiles = 
				new ArrayList();

			bool showFolders = 
				(this.rbnSelectionFolder.Checked &&
				chkProcessSubfolders.Checked && 
				(cbxSubfolderType.SelectedIndex == 0));

			// Folder mode lists every subfolder that still exists, without any format check.
			if (showFolders)
			{
				if (arrFolders != null) 
					foreach (string folderPath in arrFolders)
					{
						DirectoryInfo dirInfo = new DirectoryInfo(folderPath);
						if (dirInfo.Exists) 
							filteredFiles.Add(folderPath);
					}
			}
			else if (pathList == null) 
			{
				filteredFiles = null;
			}
			else 
			{
				foreach (string fileName in pathList)
				{
					ext = GetValidBatchFileFormat(fileName);
					bool formatIsOk = (ext != 0);
					if (this.cbxFilter.SelectedIndex > 0)
						formatIsOk = (ext == FileFormatFromIndex(this.cbxFilter.SelectedIndex));

					if (formatIsOk)
					{
						filteredFiles.Add(fileName);
						if (numFiles == 1)
						{
							// lastExt ends up as the format of the last accepted file.
							lastExt = ext;
						}
						else if (ext == lastExt)
							numFiles ++;
					}
				}
			}
			filteredPathList = filteredFiles;
			LoadFileList(showFolders);
			if (showFolders) 
				return;

			if (fileList.Items.Count > 1 &&
				(numFiles >= fileList.Items.Count - 1))  
			{
				ext = lastExt;
				
				// A JPEG output with TIFF input switches to TIFF 8-bit and disables quality. A
				// non-JPEG output with JPEG or PSD input switches back to JPEG.
				if (cbxSaveAs.SelectedIndex == 0)
				{
					if (ext == EImageFormatType.Tiff) 
					{
						cbxSaveAs.SelectedIndex = 1;
						nudJpgQuality.Enabled = false;
						return;
					}
				}
                else if (ext == EImageFormatType.Jpeg || ext == EImageFormatType.Psd)
                {
                    cbxSaveAs.SelectedIndex = 0;
                    nudJpgQuality.Enabled = true;
                }
            }
        }

        private void activateNonHdr(bool active)
        {
        }

        /// <summary>
        /// "All" shows a fixed message. Otherwise the original text saved in the Tag is formatted
        /// with the lowercased combo text, for example "3".
        /// </summary>
        void SetBracketSelectionHelpText()
        {
			if (cmbBracket.SelectedIndex == cmbBracketChoiceAll)
                lblNotifice.Text = LocalText.TextMsgBatchCombinationInfo;
            else
            {
                if (lblNotifice.Tag != null)
                    lblNotifice.Text = String.Format((string)lblNotifice.Tag,
						cmbBracket.Text.ToLower());
            }
        }

        private void clickDestCustom(object sender, EventArgs e)
        {
            try
            {
                FolderBrowserDialog destIO =
                    new FolderBrowserDialog();
                // Sets both customPath and destPath, so the choice is used for this run and stored
                // on close.
                destIO.SelectedPath = customPath;

                if (destIO.ShowDialog() == DialogResult.OK)
                {
                    destPath = destIO.SelectedPath;
					customPath = destIO.SelectedPath;
					DisplayDestination(customPath);
                }
                destIO.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void cmbBracketSelectedIndexChanged(object sender, EventArgs e)
        {
            SetBracketSelectionHelpText();
        }

        private void fileListSelectedValueChanged(object sender, EventArgs e)
        {
            // Only enables removal; disabling happens when the list empties or the mode changes.
            if (this.fileList.SelectedIndex != -1)
                this.btnRemove.Enabled = true;
        }

        private void FileListSelectedIndexChanged(object sender, EventArgs e)
        {
            // Only file entries have a preview; anything else clears the preview.
            if (this.fileList.SelectedItem != null &&
                this.fileList.SelectedItem is FileItem)
            {
                this.imagePreviewControl.LoadImage(
                    ((FileItem)(this.fileList.SelectedItem)).FileName);
            }
            else
                this.imagePreviewControl.LoadImage(string.Empty);
        }

        private void ButtonStopClick(object sender, EventArgs e)
        {
			this.batchProcessor.StopBatch();
        }

		delegate void BatchProgressedDelegate(int curVal, int maxVal);

		/// <summary>
		/// Maximum is set before Value, because ProgressBar throws when Value exceeds Maximum.
		/// </summary>
		void OnBatchProgressedGlobally(int curVal, int maxVal)
		{
			if (this.InvokeRequired)
			{
				Invoke(new BatchProgressedDelegate(OnBatchProgressedGlobally), new object[] { curVal, maxVal} );
				return;
			}

			this.prgGlobal.Maximum = maxVal;
			this.prgGlobal.Value = curVal;
		} 

		void OnBatchProgressedLocally(int curVal, int maxVal)
		{
			if (this.InvokeRequired)
			{
				Invoke(new BatchProgressedDelegate(OnBatchProgressedLocally), new object[] { curVal, maxVal} );
				return;
			}

			prgLocal.Maximum = maxVal;
			prgLocal.Value = curVal;
		}

		/// <summary>
		/// Signature SetBatchLog uses to re-post itself through Invoke.
		/// </summary>
		delegate void SetText (string val, Color col, Font font);

		private void BatchLogClick(object sender, EventArgs e)
		{

		}

		private void BatchLogMouseMove(object sender, MouseEventArgs e)
		{
			// Get the character position where the 
			// mouse pointer currently is.
			tbxBatchLog.GetCharIndexFromPosition(new System.Drawing.Point(e.X, e.Y));
		}

		/// <summary>
		/// Turns the clicked link text back into a file-system path and opens it in Explorer.
		/// </summary>
		private void BatchLogLinkClicked(object sender, LinkClickedEventArgs e)
		{
			Process.Start("explorer.exe",
				MiscUtils.UrlToPath(MiscUtils.FormattedUrlToUrl(e.LinkText)));
		}

		private void DisplayDestination(string destinationString)
		{
			// A missing folder shows an empty box, which updateDest then copies into destPath.
			if ((new DirectoryInfo(destinationString)).Exists)
			{
				txtDest.Text = destinationString;
			}
			else txtDest.Text = "";
		}

        #region Custom settings

        void SetCustomSettingsClicked(object sender, EventArgs e)
        {
			frmCustomSettings.ShowDialog();
        }

        #endregion
        #region Batch Preview

        /// <summary>
        /// Created when a batch preview opens and disposed by ReturnFromBatchPreview or Dispose.
        /// </summary>
        public Quarevel.Forms.ToneMapping.SettingsAdjustmentController CtrlSettingsBatchPreview { get; set; }
        public DisplayableImageForm AssociatedHdrFormForBatchPreview { get; set; }

		/// <summary>
		/// True when both set lists have the same shape and the same file names in the same places.
		/// Null entries compare equal only to null entries.
		/// </summary>
		private static bool CompareBracketedSets(PhotoImage[][] a, PhotoImage[][] b)
		{
			if (a.Length != b.Length)
				return false;

			int innerLength = a.Length; 
			for (int bracketIndex = 0; bracketIndex < innerLength; bracketIndex++)
			{
				if (a[bracketIndex].Length != b[bracketIndex].Length)
					return false;
				int frameLength = a[bracketIndex].Length;
				for (int frameIndex = 0; frameIndex < frameLength; frameIndex++)
				{
					if (a[bracketIndex][frameIndex]?.FileName 
							!= b[bracketIndex][frameIndex]?.FileName)
						return false;
				}
			}
			return true;
		}

        /// <summary>
        /// Builds or reuses a MultiBracketController for the current input. A new controller is
        /// started and the method waits until its first set is ready. The batch form is then hidden
        /// and a preview form with a settings controller is opened. If the new grouping matches the
        /// existing controller, the old one is kept with its settings and the new one is discarded.
        /// </summary>
        void HandleSetWithPreviewClicked(object sender, EventArgs e)
        {
			if (DismissableNotification.Display(LocalText.TextBatchPreviewNotifPreviewTitle, 
				LocalText.TextBatchPreviewNotifPreviewText, RegistryAccess.EDialogTypeFlags.BatchPreview, 
				LocalText.TextContinueButtonText, LocalText.TextCancelButtonText) == DialogResult.Cancel)
				return;

			// Returns three flags (deghosting, noise reduction, CA reduction) in that order, or
			// null when the user cancels.
			bool[] currentSettings = global::Quarevel.Forms.Notifications.BatchPreviewKeepMergeOptions.Display(
				chkRemoveGhosts.Checked,
				this.chkReduceNoise.Checked,
				this.frmHDR.ShouldReduceCA);

			if (currentSettings == null)
				return;

            hasRunBatch = false;

            // Template generator passed to StartMultiBracketProcess: warp alignment with crop,
            // plus the ghosting choice from the preprocessing dialog.
            HdrGenerator dummyHdrGenerator = new HdrGenerator();
			dummyHdrGenerator.InputPhotos = new PhotoImage[] {null, null, null};
			dummyHdrGenerator.AlignmentType = EAlignmentType.WarpImage;
			dummyHdrGenerator.AlignmentCrop = true;
			dummyHdrGenerator.GhostingType = this.frmHDR.Settings.GhostingType;


			dummyHdrGenerator.GhostingStrength = (float)this.frmHDR.Settings.DeghostingStrength;

			// Reuses the batch input builders, so the preview groups images exactly as a run
			// would.
			if (AutoBracket)
				SetBatchFileNamesFromSetFinder();
			else
				SetBatchFileNamesFromForm();

			MultiBracketController.BatchProcessingOptions bpo = new MultiBracketController.BatchProcessingOptions();
			bpo.NumberOfImagesPerSet = this.BracketedSetSize;

			bpo.MaxTimeDifference = frmAdvancedSelection.MaxTimeBetweenImages;
			bpo.MaxTimeDifferenceRAW = frmAdvancedSelection.MaxTimeBetweenRAWImages;
			bpo.MinImages = frmAdvancedSelection.MinImagesInSet;
			bpo.MaxImages = frmAdvancedSelection.MaxImagesInSet;
			bpo.AllowEvenSets = !frmAdvancedSelection.OnlyOddNumberedSets;

			MultiBracketController newMultiBracketController =
				new MultiBracketController(batchProcessor.InputImages, bpo);
			
			if (BracketController != null)
			{
				if (!CompareBracketedSets(newMultiBracketController.Images2Batch,
					BracketController.Images2Batch))
				{
					BracketController.Dispose();
					BracketController = null ;
					if (AssociatedHdrFormForBatchPreview != null)
					{
						AssociatedHdrFormForBatchPreview.Dispose();
						AssociatedHdrFormForBatchPreview = null;
					}
				}
				else 
				{
					newMultiBracketController.Dispose();
					newMultiBracketController = null ;
				}
			}

			if (BracketController == null)
			{ 
				BracketController = newMultiBracketController;
				this.BracketController.ProcessAsBatch = true;
				BracketController.AssociatedTag = this;
				this.BracketController.DoDeghosting = currentSettings[0];
				this.BracketController.DoReduceNoise = currentSettings[1];
				this.BracketController.DoReduceCA = currentSettings[2];
			
				if (frmHDR.Settings.GhostingType == EGhostingType.AutoGeneratedGhostMap)
					this.BracketController.GhostMaskFile = frmHDR.Settings.GhostingMaskFile;

				this.BracketController.OneHdrGenerationDone += new EventHandler(HandleOneBracketGenerationDone);
				oneBracketedSetHandled = false;
				this.BracketController.StartMultiBracketProcess(dummyHdrGenerator);

				// Polls on the calling thread until the first set is generated or the controller
				// reports no images.
				while (!oneBracketedSetHandled && BracketController.TotalNumberOfImages > 0)
				{
					System.Threading.Thread.Sleep(1);
				}
		
				// No images and no finished set means every set failed. The errors go to the log
				// and the preview is not opened.
				if (BracketController.TotalNumberOfImages == 0 
					&& !oneBracketedSetHandled)
				{
					SetBatchPreviewErrorLog();
                    return; 
				}
			}
			else 
			{
				// A reused controller starts from its first set again.
				BracketController.StartedFromBatch = true;
				BracketController.ResetIndex();
			}
                    
			this.Visible = false;
            if (AssociatedHdrFormForBatchPreview == null)
            {
                // The preview form is created only once and then reused across previews.
                PhotoImage aPhotoImage = BracketController.GetBracketedSetForIndex(0).HdrPreview.GetNewRef();
                // form will automatically retrieve the current settings
                // from the 1st SettingsAdjustmentController
                AssociatedHdrFormForBatchPreview =
                    new DisplayableImageForm(
                    aPhotoImage);
				AssociatedHdrFormForBatchPreview.InputProcessor = BracketController.FirstSetGenerator;
            }

			CtrlSettingsBatchPreview =
				new Quarevel.Forms.ToneMapping.SettingsAdjustmentController(
				this.AssociatedHdrFormForBatchPreview, null, BracketController);
			this.CtrlSettingsBatchPreview.SetBatchPreviewTitle();
		}

		void HandleOneBracketGenerationDone(object sender, EventArgs e)
		{
			// Unsubscribes itself, so only the first finished set sets the flag.
			BracketController.OneHdrGenerationDone -= new EventHandler(HandleOneBracketGenerationDone);
			oneBracketedSetHandled = true;
		}

		/// <summary>
		/// Copies each bracket error to the log and shows a summary. The wording depends on whether
		/// some sets still have images or none do.
		/// </summary>
		void SetBatchPreviewErrorLog()
		{
			if (BracketController != null 
				&& BracketController.BracketErrors != null 
				&& BracketController.BracketErrors.Count > 0)
			{
				foreach (string aLogEntry in BracketController.BracketErrors)
					SetBatchLog(aLogEntry);
				
				string mess1 = BracketController.TotalNumberOfImages > 0 ? 
					LocalText.TextBatchPreviewErrorSomeSetsTitle 
					: LocalText.TextBatchPreviewErrorAllSetsTitle;
				string mess2 = BracketController.TotalNumberOfImages > 0 ? 
					LocalText.TextBatchPreviewErrorSomeSetsText 
					: LocalText.TextBatchPreviewErrorAllSetsText;

				GeneralNotification.ShowMessage(mess1, mess2);
			}
		}

        /// <summary>
        /// Copies the controller's grouping options back to the advanced dialog when the controller
        /// was not reused from a previous preview. It then disposes the settings controller and
        /// hides the preview form by zeroing its opacity, keeping it for the next preview.
        /// </summary>
        public void ReturnFromBatchPreview()
        {
            SetBatchPreviewErrorLog();
            if (this.BracketController != null && !this.BracketController.StartedFromBatch)
            {
                this.frmAdvancedSelection.MaxImagesInSet = BracketController.BatchOptions.MaxImages;
                this.frmAdvancedSelection.MinImagesInSet = BracketController.BatchOptions.MinImages;
                this.frmAdvancedSelection.MaxTimeBetweenImages = BracketController.BatchOptions.MaxTimeDifference;
                this.frmAdvancedSelection.MaxTimeBetweenRAWImages = BracketController.BatchOptions.MaxTimeDifferenceRAW;
                this.frmAdvancedSelection.OnlyOddNumberedSets = !BracketController.BatchOptions.AllowEvenSets;
            }
            if (this.CtrlSettingsBatchPreview != null)
            {
                this.CtrlSettingsBatchPreview.Dispose();
            }
            this.CtrlSettingsBatchPreview = null;
            this.AssociatedHdrFormForBatchPreview.Opacity = 0.0;
        }
        #endregion

		#endregion

        /// <summary>
        /// Menu item that carries a preset. The "&amp;&amp;" menu escape is turned back into
        /// "&amp;" for the displayed name.
        /// </summary>
        public class PresetMenuItem : System.Windows.Forms.ToolStripMenuItem
        {
            public XmpSettings Preset { get; set; }
            public string PresetName { get; set; }

            public override string ToString()
            {
                return PresetName;
            }
            public PresetMenuItem(string name, XmpSettings preset)
            {
                this.PresetName = name.Replace("&&", "&");

				this.Preset = preset;
            }
        }

		/// <summary>
		/// ToString returns the label, so the combo boxes display the item text.
		/// </summary>
		protected class ComboMenuItem : MenuItem
		{
			public override string ToString()
			{
				return this.Text;
			}

			public ComboMenuItem(string txt) : base(txt)
			{
			}
		}
	}
}
