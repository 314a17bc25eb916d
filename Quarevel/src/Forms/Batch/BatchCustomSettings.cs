/*
 * Builds an ordered list of batch processing settings from two sources: built-in or user presets
 * picked in presetControl, and custom settings made in one of seven per-method settings dialogs.
 * Each row of dataTable holds a type caption and a CustomSettings object; the table reaches
 * dgrSettings through a read-only DataView. The constructor restores the list from the "Batch"
 * sticky settings in RegistryAccess, and the OK button writes it back, including xmp files for
 * custom rows. The grid's own scroll bars are off and scrollVertical stands in for them, so
 * UpdateScrollbarVisibility must run after every change in row count. uniqueNameCounter is shared
 * by new custom rows and restored ones so that their numbers don't collide.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using AldeFen;
using AldeFen.Processing.Batch;
using AldeFen.Processing.Settings;
using Quarevel.Misc;
using Quarevel.Utils;
using ZaltaNix;
using Quarevel.Forms;
using System.IO;

namespace Quarevel.Forms.Batch
{
    /// <summary>
    /// Summary description for BatchCustomSettings.
    /// </summary>
    public partial class BatchCustomSettings : QuarevelForm
    {
        /// <summary>
        /// Maps a name prefix to the last number handed out for it. SetCustomSettingsClicked draws
        /// from two keys per method: the localized method name for the row caption and a fixed
        /// identifier for the xmp file name. ReadStickySettings raises both keys.
        /// </summary>
        private Hashtable uniqueNameCounter = new Hashtable();
        /// <summary>
        /// Grid width as laid out by the designer, taken before any scroll bar is shown;
        /// UpdateScrollbarVisibility narrows the grid from this value and restores it when the
        /// scroll bar hides.
        /// </summary>
        private int defaultSettingsGridWidth;

        public BatchCustomSettings()
        {
            // Everything below works on controls created here, and defaultSettingsGridWidth must
            // be read before UpdateScrollbarVisibility can shrink the grid.
            InitializeComponent();
            
            defaultSettingsGridWidth = dgrSettings.Width;

            // AddSelectOneItem is set before InitializePresets so that the preset list is built
            // with this option already in place.
            presetControl.AddSelectOneItem = false;
            presetControl.InitializePresets();

            // On high-DPI screens the filter drop-down is widened by the same ratio, and the
            // preset combo is given the width of cbxProcessingMethod so both combos line up.
            if (GraphicsUtils.DpiRatioX > 1.0)
            {
                presetControl.ComboBoxFilterPresets.DropDownWidth = (int)(presetControl.ComboBoxFilterPresets.DropDownWidth * GraphicsUtils.DpiRatioX);
                presetControl.PresetComboSize = new Size(cbxProcessingMethod.Width, presetControl.PresetComboSize.Height);
            }
            // One dialog per method is created once and reused for every add and update. That is
            // why each use calls SetDefault first and clones CurrentSettings afterwards. The
            // designer's Dispose releases all seven.
            frmDetailsEnhancer = new BatchProcessingSettingsForm((Int32)EProcessingMethod.DetailEnhancer);
            frmToneCompressor = new BatchProcessingSettingsForm((Int32)EProcessingMethod.ToneCompressor);
            frmContrastOptimizer = new BatchProcessingSettingsForm((Int32)EProcessingMethod.ContrastOptimizer);
            frmToneBalancer = new BatchProcessingSettingsForm((Int32)EProcessingMethod.ToneBalancer);
            frmAdjust = new BatchProcessingSettingsForm((Int32)EProcessingMethod.BlendingAdjust);
            frmRealistic = new BatchProcessingSettingsForm((Int32)EProcessingMethod.BlendingRealistic);
            frmIntensive = new BatchProcessingSettingsForm((Int32)EProcessingMethod.BlendingIntensive);


            // All seven dialogs are configured the same way, so that closing one after ShowDialog
            // leaves the instance in place for the next use.
            foreach (BatchProcessingSettingsForm form in new[] { frmDetailsEnhancer, frmToneCompressor, frmContrastOptimizer, frmToneBalancer, frmAdjust, frmRealistic, frmIntensive })
            {
                form.CloseHides = true;
                form.ForceClose = false;
            }

            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;

            // dataTable is assigned only in InitializeDataGrid, so this is true when the
            // constructor runs. The grid must exist before ReadStickySettings, because it adds
            // rows through AddSettings.
            if (dataTable == null)
            {
                this.InitializeDataGrid();
                this.InitializeComboBoxes();
                ReadStickySettings();
            }

        }

        /// <summary>
        /// Gets the array containing the selected presets 
        /// </summary>
        public List<CustomSettings> SelectedPresets
        {
            // Returns null rather than an empty list when there are no rows, so callers test for
            // null. Each call builds a new list in grid order.
            get
            {
                if (dataTable == null || dataTable.Rows.Count == 0)
                {
                    return null;
                }
                List<CustomSettings> settings = new List<CustomSettings>();
                for (Int32 row = 0; row < dataTable.Rows.Count; row++)
                {
                    settings.Add((CustomSettings)dataTable.Rows[row][colSettings]);
                }
                return settings;
            }
        }

        /// <summary>
        /// Runs on each OnLoad and creates a new ToolTip holding the texts for the three row
        /// buttons.
        /// </summary>
        private void SetToolTips()
        {
            ToolTip toolTip = new ToolTip();

            toolTip.SetToolTip(btnUpdateSettings, LocalText.TextBatchTooltipButtonUpdateSettings);
            toolTip.SetToolTip(btnRemoveSettings, LocalText.TextBatchTooltipButtonRemoveSetting);
            toolTip.SetToolTip(btnRemoveAll, LocalText.TextBatchTooltipButtonClearList);
        }

        /// <summary>
        /// The scroll bar is reset and its visibility computed again here, because the rows added
        /// in the constructor were counted before the form was shown and sized.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            SetToolTips();
            scrollVertical.Value = 0;
            UpdateScrollbarVisibility();
        }


        /// <summary>
        /// Rebuilds the rows from the names stored under "Batch", each mapped to a path. Entries
        /// are skipped when their path fails the test below or the xmp can't be read. Custom rows
        /// also raise the name counters.
        /// </summary>
        private void ReadStickySettings()
        {

            // Reads the same list that SaveStickySettings clears and rewrites.
            String[] stickySettings = RegistryAccess.CombinationSettings.BatchStickySettingsNames("Batch");

            if ((stickySettings != null) && (stickySettings.Length > 0))
            {
                btnRemoveAll.Enabled = true;

                foreach (String fullName in stickySettings)
                {
                    String fileName = RegistryAccess.CombinationSettings.GetSettingsPath("Batch", fullName);
                    // Built-in presets are saved as "*" followed by the method number, and Average
                    // and Fusion Auto are saved under their own captions. None of these point to a
                    // real file, so they pass without the File.Exists check.
                    if (fileName.StartsWith("*") ||
                        (fileName == LocalText.TextTxtAve) ||
                        (fileName == LocalText.TextPresetThumbnailsFusionAuto) ||
                        File.Exists(fileName)) //This is to avoid showing custom settings whose xmp file no longer exist.
                    {
                        // A null result drops the entry without notice.
                        XmpSettings xmp = XmpSettings.GetSettingsForFile(fileName);

                        if (xmp != null)
                        {
                            CustomSettings settings = new CustomSettings();
                            settings.Name = fullName.Replace("&&", "&");  //WinForm needs '&' character to be doubled in a caption.
                            xmp.PresetName = settings.Name;
                            // Average and Fusion Auto are recognised by caption, and their method
                            // is set directly rather than taken from the xmp.
                            if (settings.Name == LocalText.TextPresetThumbnailsFusionAuto)
                            {
                                settings.ProcessingMethod = (Int32)EProcessingMethod.BlendingAuto;
                            }
                            else if (settings.Name == LocalText.TextTxtAve)
                            {
                                settings.ProcessingMethod = (Int32)EProcessingMethod.Average;
                            }
                            else
                            {
                                settings.ProcessingMethod = xmp.MethodNumber;
                            }

                            // A path outside the sticky settings directory, or a "*" path, is a
                            // preset. It counts as a user preset when the path lies under
                            // CustomPresetsPath, and as a built-in preset otherwise.
                            if (fileName.StartsWith("*") ||
                                !fileName.Contains(RegistryAccess.CombinationSettings.BatchStickySettingsDirectory)) // builtin or user preset
                            {
                                //builtin or user preset
                                settings.Type = (fileName.Contains(RegistryAccess.CustomPresetsPath) ? CustomSettings.SettingsType.UserPreset : CustomSettings.SettingsType.Preset);
                                // Only built-in presets keep the loaded xmp in Settings; for user
                                // presets Settings is not assigned here.
                                if (settings.Type == CustomSettings.SettingsType.Preset)
                                {
                                    settings.Settings = xmp;
                                }

                                // For "*" entries FileName stays unset, so SaveStickySettings
                                // rebuilds "*<method>" from ProcessingMethod. Average and Fusion
                                // Auto store their caption as FileName, which makes them match the
                                // caption test above on the next read.
                                if (!fileName.StartsWith("*"))
                                {

                                    if (settings.Name == LocalText.TextTxtAve || settings.Name == LocalText.TextPresetThumbnailsFusionAuto)
                                    {
                                        settings.FileName = settings.Name;
                                    }
                                    else
                                    {
                                        settings.FileName = fileName;
                                    }
                                }
                                // The name as stored, with "&&" still doubled, goes to the ignored
                                // list, as AddButtonClicked does with SelectedName.
                                presetControl.AddToIgnoredList(fullName);
                                this.AddSettings((settings.Type == CustomSettings.SettingsType.Preset ? LocalText.TextBatchSettingsTypePreset : LocalText.TextBatchSettingsTypeUserPreset), settings);
                            }
                            else // custom
                            {
                                 // The part between the last backslash and ".xmp" becomes
                                 // CustomSettingsFileName, so "dir\X.xmp" gives "X". The path must
                                 // contain ".xmp": otherwise posExt is -1, the length is negative
                                 // and Substring throws.
                                 Int32 pos = fileName.LastIndexOf('\\');
                                Int32 posExt = fileName.LastIndexOf(".xmp");
                                settings.CustomSettingsFileName = fileName.Substring(pos + 1, posExt - pos - 1);
                                settings.Type = CustomSettings.SettingsType.Custom;
                                settings.Settings = xmp;
                                // Custom rows keep their xmp in Settings but no FileName, so every
                                // save writes their xmp file again.
                                this.AddSettings(LocalText.TextBatchSettingsTypeCustom, settings);

                                String processingMethod = "";
                                String fileNamePrefix = "";

                                // The caption and file prefixes are the same pairs that
                                // SetCustomSettingsClicked passes to GenerateSettingsName, so
                                // restored and new names are counted under the same keys.
                                switch (settings.ProcessingMethod)
                                {
                                    case (Int32)EProcessingMethod.DetailEnhancer:
                                        processingMethod = LocalText.TextMethodNameDetailsEnhancer;
                                        fileNamePrefix = "DetailsEnhancer";
                                        break;
                                    case (Int32)EProcessingMethod.ToneCompressor:
                                        processingMethod = LocalText.TextMethodNameToneCompressor;
                                        fileNamePrefix = "ToneCompressor";
                                        break;
                                    case (Int32)EProcessingMethod.ContrastOptimizer:
                                        processingMethod = LocalText.TextMethodNameContrastOptimizer;
                                        fileNamePrefix = "ContrastOptimizer";
                                        break;
                                    case (Int32)EProcessingMethod.ToneBalancer:
                                        processingMethod = LocalText.TextMethodNameToneBalancer;
                                        fileNamePrefix = "ToneBalancer";
                                        break;
                                    case (Int32)EProcessingMethod.BlendingAdjust:
                                        processingMethod = LocalText.TextMethodNameBlendingAdjust;
                                        fileNamePrefix = "FusionAdjust";
                                        break;
                                    case (Int32)EProcessingMethod.BlendingIntensive:
                                        processingMethod = LocalText.TextMethodNameBlendingIntensive;
                                        fileNamePrefix = "FusionIntensive";
                                        break;
                                    case (Int32)EProcessingMethod.BlendingRealistic:
                                        processingMethod = LocalText.TextMethodNameBlendingRealistic;
                                        fileNamePrefix = "FusionRealEstate";
                                        break;
                                    case (Int32)EProcessingMethod.NoProcessing:
                                    case (Int32)EProcessingMethod.Bracket: //not possible
                                    case (Int32)EProcessingMethod.HDR: //not possible
                                    case (Int32)EProcessingMethod.HDRLayers: //not possible
                                    case (Int32)EProcessingMethod.HdrLayersGhostRemoval: //not possible
                                        break;
                                }

                                // Restored custom rows raise the caption and file-name counters to
                                // at least the numbers in their names, so new captions and file names
                                // continue after them. For example, restored Tone Compressor rows 02
                                // and 03 leave the counters at 3, and the next one is numbered 04.
                                // Methods outside the switch count under the empty-string key.
                                RaiseNameCounter(processingMethod, settings.Name);
                                RaiseNameCounter(fileNamePrefix, settings.CustomSettingsFileName);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stored names are removed first, so rows deleted in this session don't come back on the
        /// next read. Each remaining row is then written back as a name-to-path entry.
        /// </summary>
        private void SaveStickySettings()
        {
            String[] stickySettings = RegistryAccess.CombinationSettings.BatchStickySettingsNames("Batch");

            if ((stickySettings != null) && (stickySettings.Length > 0))
            {
                foreach (String name in stickySettings)
                {
                    RegistryAccess.CombinationSettings.RemoveCustomSettings("Batch", name);
                }
            }

            // SelectedPresets builds a new list on each call; it is null when the table is empty.
            if ((this.SelectedPresets != null) && (this.SelectedPresets.Count > 0))
            {
                foreach (CustomSettings settings in this.SelectedPresets)
                {
                    Int32 methodNumber = settings.ProcessingMethod;
                    String fileName = settings.FileName;
                    String name = settings.Name;

                    // FileName is null for built-in presets read from a "*" path and for all
                    // custom rows. User presets, Average and Fusion Auto keep the path or caption
                    // they already have.
                    if (fileName == null)
                    {
                        if (settings.Type == CustomSettings.SettingsType.Preset)
                        {
                            // For example, method number 3 is stored as "*3", which
                            // ReadStickySettings treats as a built-in preset.
                            fileName = String.Format("*{0}", methodNumber);
                        }
                        else
                        {
                            // "/" is replaced with "_" so the generated name stays a single file
                            // name inside the sticky settings directory.
                            String escapedFileName = settings.CustomSettingsFileName.Replace("/", "_");
                            fileName = Path.Combine(RegistryAccess.CombinationSettings.BatchStickySettingsDirectory, String.Format("{0}.xmp", escapedFileName));
                            // A custom row's parameters are written to the xmp file each time,
                            // overwriting the file written for the same name by an earlier save.
                            InteropPM.WriteXmp(fileName, methodNumber, settings.Settings.GetParams());
                        }
                    }

                    // The cached copy is dropped so the next GetSettingsForFile call reads the
                    // file as just written.
                    XmpSettings.RemoveFromCache(fileName);
                    RegistryAccess.CombinationSettings.SetSettingsPath("Batch", name, fileName);
                }
            }

        }

        /// <summary>
        /// In the code shown, only this handler saves; edits made in the form reach the registry
        /// only through OK.
        /// </summary>
        private void OkButtonClicked(Object sender, EventArgs e)
        {
            SaveStickySettings();
            Close();
        }

        /// <summary>
        /// Column 0 holds the type caption shown in the grid, and column 1 holds the CustomSettings
        /// object itself. The DataView refuses new and deleted rows from the grid, so the list
        /// changes only through the button handlers.
        /// </summary>
        private void InitializeDataGrid()
        {

            dataSet = new DataSet();
            dataTable = dataSet.Tables.Add();
            dataTable.RowDeleted += SettingsRowDeleted;
            colSettingsType = dataTable.Columns.Add(LocalText.TextBatchCustomSettingsColumnType, typeof(String));
            colSettings = dataTable.Columns.Add(LocalText.TextBatchCustomSettingsColumnName, typeof(CustomSettings));
            DataViewManager dataViewManager = new DataViewManager(dataSet);
            DataView dataView = dataViewManager.CreateDataView(dataTable);
            dataView.AllowDelete = false;
            dataView.AllowNew = false;
            dgrSettings.DataSource = dataView;
            // The grid's own scroll bars are off. Scrolling runs through OnSettingsListMouseWheel
            // and scrollVertical, which InitializeDataGrid wires together here.
            dgrSettings.ScrollBars = ScrollBars.None;
            dgrSettings.MouseWheel += OnSettingsListMouseWheel;

            dgrSettings.MultiSelect = false;
            dgrSettings.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dgrSettings.SelectionChanged += DataGridSelectionChanged;
            dgrSettings.AllowUserToResizeColumns = false;
            dgrSettings.AllowUserToResizeRows = false;
            dgrSettings.AllowUserToOrderColumns = false;
            dgrSettings.ColumnHeadersVisible = true;
            dgrSettings.ColumnHeadersDefaultCellStyle.BackColor = Color.FromArgb(230, 230, 230);
            dgrSettings.ColumnHeadersDefaultCellStyle.ForeColor = QuarevelConstants.ColorForeDark;
            dgrSettings.RowHeadersVisible = false;
            dgrSettings.ReadOnly = true;
            // The header height and the width of the type column are scaled by DpiRatioX. German
            // captions get 130 instead of 120 base pixels, and column 1 fills the rest.
            dgrSettings.ColumnHeadersHeight = (Int32)(23 * GraphicsUtils.DpiRatioX);
            dgrSettings.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            if (LocalText.IsLanguageGerman)
            {
                dgrSettings.Columns[0].Width = (Int32)(130 * GraphicsUtils.DpiRatioX);
            }
            else
            {
                dgrSettings.Columns[0].Width = (Int32)(120 * GraphicsUtils.DpiRatioX);
            }

            dgrSettings.Columns[1].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

            // Sorting is disabled, so a grid row index always equals the dataTable row index. The
            // handlers rely on this when they index dataTable.Rows with CurrentRow.Index.
            dgrSettings.Columns[0].SortMode = DataGridViewColumnSortMode.NotSortable;
            dgrSettings.Columns[1].SortMode = DataGridViewColumnSortMode.NotSortable;
            scrollVertical.Scroll += ScrollbarScrollValueChanged;

        }

        /// <summary>
        /// Each wheel event moves one row whatever the size of Delta, and stays between row 0 and
        /// the last row.
        /// </summary>
        private void OnSettingsListMouseWheel(Object sender, MouseEventArgs e)
        {
            if (e.Delta > 0 && dgrSettings.FirstDisplayedScrollingRowIndex > 0)
            {
                dgrSettings.FirstDisplayedScrollingRowIndex--;
            }
            else if (e.Delta < 0 && dgrSettings.FirstDisplayedScrollingRowIndex < dgrSettings.RowCount - 1)
            {
                dgrSettings.FirstDisplayedScrollingRowIndex++;
            }

            // FirstDisplayedScrollingRowIndex is -1 when no row is shown, which is not a valid
            // scroll bar value, so syncing is skipped then.
            if (dgrSettings.FirstDisplayedScrollingRowIndex >= 0)
            {
                scrollVertical.Value = dgrSettings.FirstDisplayedScrollingRowIndex;
            }
        }

        /// <summary>
        /// Ignored while the scroll bar is hidden; its range is then reset to 1 by
        /// UpdateScrollbarVisibility.
        /// </summary>
        private void ScrollbarScrollValueChanged(Object sender, ScrollEventArgs e)
        {
            if (scrollVertical.Visible)
            {
                dgrSettings.FirstDisplayedScrollingRowIndex = scrollVertical.Value;
            }
        }

        /// <summary>
        /// The base scheme does not cover the grid, so its cells, header and background are
        /// recoloured here and in SetLightBackgroundScheme.
        /// </summary>
        public override void SetDarkBackgroundScheme()
        {
            base.SetDarkBackgroundScheme();
            dgrSettings.DefaultCellStyle.BackColor = dgrSettings.ColumnHeadersDefaultCellStyle.BackColor = dgrSettings.BackgroundColor = QuarevelConstants.ColorBackDarkList;
            dgrSettings.DefaultCellStyle.ForeColor = dgrSettings.ColumnHeadersDefaultCellStyle.ForeColor = QuarevelConstants.ColorForeLight3;
        }

        public override void SetLightBackgroundScheme()
        {
            base.SetLightBackgroundScheme();
            dgrSettings.ColumnHeadersDefaultCellStyle.BackColor = Color.FromArgb(230, 230, 230);
            dgrSettings.BackgroundColor = dgrSettings.DefaultCellStyle.BackColor = Color.White;
            dgrSettings.DefaultCellStyle.ForeColor = dgrSettings.ColumnHeadersDefaultCellStyle.ForeColor = QuarevelConstants.ColorForeDark;
        }



        /// <summary>
        /// Remove is enabled for any single selected row. Update is enabled only for rows whose
        /// type caption is the custom text, because UpdateSettingsButtonClicked can only edit
        /// settings from the seven method dialogs.
        /// </summary>
        private void DataGridSelectionChanged(Object sender, EventArgs e)
        {
            if (dgrSettings.SelectedRows.Count == 1)
            {
                btnRemoveSettings.Enabled = true;
                if ((String)this.dataTable.Rows[dgrSettings.CurrentRow.Index][colSettingsType] == LocalText.TextBatchSettingsTypeCustom)
                {
                    btnUpdateSettings.Enabled = true;
                }
                else
                {
                    btnUpdateSettings.Enabled = false;
                }
            }
            else
            {
                btnRemoveSettings.Enabled = false;
                btnUpdateSettings.Enabled = false;
            }
        }


        /// <summary>
        /// Runs after RemoveAt, while RemoveSettingsButtonClicked has SelectionChanged detached,
        /// and leaves both row buttons disabled until another row is selected.
        /// </summary>
        private void SettingsRowDeleted(Object sender, DataRowChangeEventArgs e)
        {

            btnRemoveSettings.Enabled = false;
            btnUpdateSettings.Enabled = false;
        }

        /// <summary>
        /// The order of these items sets the indices that SetCustomSettingsClicked switches on: 0
        /// Details Enhancer through 6 Intensive. Adding or reordering items means changing that
        /// switch too.
        /// </summary>
        private void InitializeComboBoxes()
        {
            cbxProcessingMethod.Items.Add(LocalText.TextMethodNameDetailsEnhancer);
            cbxProcessingMethod.Items.Add(LocalText.TextMethodNameContrastOptimizer);
            cbxProcessingMethod.Items.Add(LocalText.TextMethodNameToneBalancer);
            cbxProcessingMethod.Items.Add(LocalText.TextMethodNameToneCompressor);
            cbxProcessingMethod.Items.Add(LocalText.TextMethodNameBlendingAdjust);
            cbxProcessingMethod.Items.Add(LocalText.TextMethodNameBlendingRealistic);
            cbxProcessingMethod.Items.Add(LocalText.TextMethodNameBlendingIntensive);
            cbxProcessingMethod.SelectedIndex = 0;

        }

        /// <summary>
        /// Opens the dialog for the chosen method with default values and stores a clone of its
        /// result. The clone lets the row keep its own copy while the dialog instance is reused.
        /// The row is added whatever way the dialog was closed.
        /// </summary>
        private void SetCustomSettingsClicked(Object sender, EventArgs e)
        {

            CustomSettings newSettings = new CustomSettings();
            newSettings.Type = CustomSettings.SettingsType.Custom;
            switch (cbxProcessingMethod.SelectedIndex)
            {
                case 0: //Details Enhancer
                    frmDetailsEnhancer.SetDefault();
                    frmDetailsEnhancer.ShowDialog();
                    newSettings.Settings = (XmpSettings)((Hashtable)frmDetailsEnhancer.CurrentSettings).Clone();
                    // Each case draws two numbers, one for the localized caption and one for the
                    // fixed file prefix. For example, the first Tone Compressor in a session gets
                    // the caption ending in "01", and its file name starts "ToneCompressor" and
                    // also ends in "01".
                    newSettings.Name = this.GenerateSettingsName(LocalText.TextMethodNameDetailsEnhancer);
                    newSettings.CustomSettingsFileName = GenerateSettingsName("DetailsEnhancer");
                    newSettings.ProcessingMethod = (Int32)EProcessingMethod.DetailEnhancer;
                    break;
                case 1: //Contrast Optimizer
                    frmContrastOptimizer.SetDefault();
                    frmContrastOptimizer.ShowDialog();
                    newSettings.Settings = (XmpSettings)((Hashtable)frmContrastOptimizer.CurrentSettings).Clone();
                    newSettings.Name = this.GenerateSettingsName(LocalText.TextMethodNameContrastOptimizer);
                    newSettings.CustomSettingsFileName = GenerateSettingsName("ContrastOptimizer");
                    newSettings.ProcessingMethod = (Int32)EProcessingMethod.ContrastOptimizer;
                    break;
                case 2: //Tone Balancer
                    frmToneBalancer.SetDefault();
                    frmToneBalancer.ShowDialog();
                    newSettings.Settings = (XmpSettings)((Hashtable)frmToneBalancer.CurrentSettings).Clone();
                    newSettings.Name = this.GenerateSettingsName(LocalText.TextMethodNameToneBalancer);
                    newSettings.CustomSettingsFileName = GenerateSettingsName("ToneBalancer");
                    newSettings.ProcessingMethod = (Int32)EProcessingMethod.ToneBalancer;
                    break;
                case 3: //Tone Compressor
                    frmToneCompressor.SetDefault();
                    frmToneCompressor.ShowDialog();
                    newSettings.Settings = (XmpSettings)((Hashtable)frmToneCompressor.CurrentSettings).Clone();
                    newSettings.Name = this.GenerateSettingsName(LocalText.TextMethodNameToneCompressor);
                    newSettings.CustomSettingsFileName = GenerateSettingsName("ToneCompressor");
                    newSettings.ProcessingMethod = (Int32)EProcessingMethod.ToneCompressor;
                    break;
                case 4: //Adjust
                    frmAdjust.SetDefault();
                    frmAdjust.ShowDialog();
                    newSettings.Settings = (XmpSettings)((Hashtable)frmAdjust.CurrentSettings).Clone();
                    newSettings.Name = this.GenerateSettingsName(LocalText.TextMethodNameBlendingAdjust);
                    newSettings.CustomSettingsFileName = GenerateSettingsName("FusionAdjust");
                    newSettings.ProcessingMethod = (Int32)EProcessingMethod.BlendingAdjust;
                    break;
                case 5: //Realistic
                    frmRealistic.SetDefault();
                    frmRealistic.ShowDialog();
                    newSettings.Settings = (XmpSettings)((Hashtable)frmRealistic.CurrentSettings).Clone();
                    newSettings.Name = this.GenerateSettingsName(LocalText.TextMethodNameBlendingRealistic);
                    newSettings.CustomSettingsFileName = GenerateSettingsName("FusionRealEstate");
                    newSettings.ProcessingMethod = (Int32)EProcessingMethod.BlendingRealistic;
                    break;
                case 6: //Intensive
                    frmIntensive.SetDefault();
                    frmIntensive.ShowDialog();
                    newSettings.Settings = (XmpSettings)((Hashtable)frmIntensive.CurrentSettings).Clone();
                    newSettings.Name = this.GenerateSettingsName(LocalText.TextMethodNameBlendingIntensive);
                    newSettings.CustomSettingsFileName = GenerateSettingsName("FusionIntensive");
                    newSettings.ProcessingMethod = (Int32)EProcessingMethod.BlendingIntensive;
                    break;
            }

            AddSettings(LocalText.TextBatchSettingsTypeCustom, newSettings);
            btnRemoveAll.Enabled = true;
        }

        /// <summary>
        /// The first call for a prefix gives 1, and each later call adds 1. The counter never goes
        /// down when rows are removed, so numbers are not reused in a session.
        /// </summary>
        private String GenerateSettingsName(String prefix)
        {
            if (!uniqueNameCounter.Contains(prefix))
            {
                uniqueNameCounter.Add(prefix, 1);
            }
            else
            {
                uniqueNameCounter[prefix] = (Int32)uniqueNameCounter[prefix] + 1;
            }

            // D2 pads to two digits: 1 gives "01", while 100 stays "100".
            return String.Format("{0} {1} {2:D2}", prefix, LocalText.TextBatchSettingsTypeCustom, (Int32)uniqueNameCounter[prefix]);
        }

        /// <summary>
        /// Raises the counter of a prefix to the number at the end of a restored name made by
        /// GenerateSettingsName, or by one for a name of another form.
        /// </summary>
        private void RaiseNameCounter(String prefix, String name)
        {
            // The counter for a prefix not seen before starts at 0.
            Int32 counter = uniqueNameCounter.Contains(prefix) ? (Int32)uniqueNameCounter[prefix] : 0;
            Int32 number;
            // Same text as GenerateSettingsName writes before the number, so only names of that
            // form take the parsed path. For example, with the counter at 3 and a name ending in
            // "07", the counter becomes 7. A renamed row just adds 1.
            String namePrefix = String.Format("{0} {1} ", prefix, LocalText.TextBatchSettingsTypeCustom);
            if (name.StartsWith(namePrefix) && Int32.TryParse(name.Substring(namePrefix.Length), out number))
                counter = Math.Max(counter, number);
            else
                counter++;
            uniqueNameCounter[prefix] = counter;
        }



        private void SetEnability()
        {

        }

        /// <summary>
        /// Appends a row at the end of the list. ClearSelection leaves no row selected, so the
        /// remove and update buttons stay off until the user picks a row.
        /// </summary>
        private void AddSettings(String type, CustomSettings settings)
        {
            DataRow newRow = dataTable.NewRow();
            newRow[colSettingsType] = type;
            newRow[colSettings] = settings;
            dataTable.Rows.Add(newRow);
            dgrSettings.ClearSelection();
            SetEnability();
            UpdateScrollbarVisibility();
        }


        /// <summary>
        /// DisplayedRowCount(false) counts only rows that are fully visible, and it is read before
        /// the grid width changes. When more rows exist than fit, the grid narrows by the scroll
        /// bar's width once and the bar is placed at its right edge. Maximum becomes the row count
        /// and LargeChange the visible count.
        /// </summary>
        private void UpdateScrollbarVisibility()
        {
            if (dataTable.Rows.Count > dgrSettings.DisplayedRowCount(false))
            {
                if (!scrollVertical.Visible)
                {
                    dgrSettings.Width = defaultSettingsGridWidth - scrollVertical.Width;
                    scrollVertical.Left = dgrSettings.Right;
                    scrollVertical.Visible = true;
                }
                scrollVertical.Maximum = dataTable.Rows.Count;
                scrollVertical.LargeChange = dgrSettings.DisplayedRowCount(false);
            }
            else
            {
                // Width is restored only on the change from visible to hidden, so repeated calls
                // do not reset it.
                if (scrollVertical.Visible)
                {
                    dgrSettings.Width = defaultSettingsGridWidth;
                }
                scrollVertical.Visible = false;
                scrollVertical.Maximum = 1; // not 0, otherwise this may throw an exception when mouse wheel is used
                scrollVertical.LargeChange = 1;
            }
        }

        /// <summary>
        /// The preset's name is first taken out of presetControl's ignored list, so it can be added
        /// again. SelectionChanged is detached during RemoveAt, which means
        /// DataGridSelectionChanged does not run then; SettingsRowDeleted resets the buttons
        /// instead.
        /// </summary>
        private void RemoveSettingsButtonClicked(Object sender, EventArgs e)
        {
            if (dgrSettings.CurrentRow != null)
            {
                presetControl.RemoveFromIgnoredList(((CustomSettings)this.dataTable.Rows[dgrSettings.CurrentRow.Index][colSettings]).Name);
                dgrSettings.SelectionChanged -= DataGridSelectionChanged;
                dataTable.Rows.RemoveAt(dgrSettings.CurrentRow.Index);
                dgrSettings.SelectionChanged += DataGridSelectionChanged;
                SetEnability();
            }
            dgrSettings.ClearSelection();

            // Remove All is turned off once the last row is gone; AddSettings callers turn it on
            // again.
            if (dgrSettings.Rows.Count == 0)
            {
                btnRemoveAll.Enabled = false;
            }

            UpdateScrollbarVisibility();

        }

        /// <summary>
        /// Only reachable for a selected custom row, since DataGridSelectionChanged enables the
        /// button only then, so CurrentRow is set and Settings holds that row's xmp.
        /// </summary>
        private void UpdateSettingsButtonClicked(object sender, EventArgs e)
        {
            Int32 index = dgrSettings.CurrentRow.Index;
            CustomSettings settings = (CustomSettings)dataTable.Rows[index][colSettings];
            Int32 methodNumber = settings.ProcessingMethod;
            SharedProcessingSettings s = (SharedProcessingSettings)settings.Settings;
            BatchProcessingSettingsForm form = null;
            // Picks the shared dialog for the row's method. The five cases that break leave form
            // null; rows with those methods have no dialog here.
            switch (methodNumber)
            {
                case (Int32)EProcessingMethod.DetailEnhancer:
                    form = frmDetailsEnhancer;
                    break;
                case (Int32)EProcessingMethod.ToneCompressor:
                    form = frmToneCompressor;
                    break;
                case (Int32)EProcessingMethod.ContrastOptimizer:
                    form = frmContrastOptimizer;
                    break;
                case (Int32)EProcessingMethod.ToneBalancer:
                    form = frmToneBalancer;
                    break;
                case (Int32)EProcessingMethod.BlendingAdjust:
                    form = frmAdjust;
                    break;
                case (Int32)EProcessingMethod.BlendingIntensive:
                    form = frmIntensive;
                    break;
                case (Int32)EProcessingMethod.BlendingRealistic:
                    form = frmRealistic;
                    break;
                case (Int32)EProcessingMethod.NoProcessing:
                case (Int32)EProcessingMethod.Bracket: //not possible
                case (Int32)EProcessingMethod.HDR: //not possible
                case (Int32)EProcessingMethod.HDRLayers: //not possible
                case (Int32)EProcessingMethod.HdrLayersGhostRemoval: //not possible
                    break;
            }

            // SetDefault runs before SetSettings so that keys missing from the stored settings
            // show defaults rather than values left over from the last use of this dialog.
            form.SetDefault();
            form.SetSettings(s);
            form.ShowDialog();
            settings.Settings = (XmpSettings)((Hashtable)form.CurrentSettings).Clone();

            // A new object keeps the row's Name and CustomSettingsFileName, so the xmp written on
            // save keeps its path. Putting it in the cell, rather than only changing the old
            // object, gives the DataTable a new value for the column.
            CustomSettings updatedSettings = new CustomSettings();
            updatedSettings.Type = CustomSettings.SettingsType.Custom;
            updatedSettings.Settings = (XmpSettings)((Hashtable)form.CurrentSettings).Clone();
            updatedSettings.Name = settings.Name;
            updatedSettings.CustomSettingsFileName = settings.CustomSettingsFileName;
            updatedSettings.ProcessingMethod = settings.ProcessingMethod;

            dataTable.Rows[index][colSettings] = updatedSettings;
        }


        /// <summary>
        /// Does nothing when no preset is selected in presetControl.
        /// </summary>
        private void AddButtonClicked(Object sender, EventArgs e)
        {
            if (presetControl.SelectedMenuItem == null)
            {
                return;
            }

            CustomSettings settings = new CustomSettings();
            settings.Type = presetControl.SelectedMenuItem.IsBuiltin ? CustomSettings.SettingsType.Preset : CustomSettings.SettingsType.UserPreset;
            settings.Settings = presetControl.SelectedPreset;
            settings.Name = presetControl.SelectedName.Replace("&&", "&");
            settings.FileName = presetControl.SelectedFileName;
            settings.ProcessingMethod = presetControl.SelectedMenuItem.ProcessingMethod;

            // Average and Fusion Auto store their caption as FileName, matching what
            // ReadStickySettings expects when it meets those captions.
            if (settings.Name == LocalText.TextTxtAve || settings.Name == LocalText.TextPresetThumbnailsFusionAuto)
            {
                settings.FileName = settings.Name;
            }

            this.AddSettings(presetControl.SelectedMenuItem.IsBuiltin ? LocalText.TextBatchSettingsTypePreset : LocalText.TextBatchSettingsTypeUserPreset, settings);
            // RemoveSettingsButtonClicked and RemoveAllButtonClicked undo this entry.
            presetControl.AddToIgnoredList(presetControl.SelectedName);
            btnRemoveAll.Enabled = true;
        }

        /// <summary>
        /// Clears the rows and presetControl's ignored list, but not uniqueNameCounter, so custom
        /// rows added afterwards keep counting on. The registry stays unchanged until OK is
        /// pressed.
        /// </summary>
        private void RemoveAllButtonClicked(Object sender, EventArgs e)
        {
            dgrSettings.ClearSelection();
            dataTable.Clear();
            presetControl.ClearIgnoredList();
            btnRemoveAll.Enabled = false;
            btnRemoveSettings.Enabled = false;
            UpdateScrollbarVisibility();
        }
    }
}
