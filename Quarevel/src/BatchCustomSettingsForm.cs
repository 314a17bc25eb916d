/*
 * Builds and stores the ordered list of processing setups for a batch run. Each list entry is a
 * CustomSettings object held in a two-column DataTable, and a read-only DataGridView shows the
 * table. Entries come from three places: the preset picker, one of six settings dialogs for custom
 * values, and the "Batch" sticky settings read while the form is being built. When OK is clicked,
 * the old stored names are removed, the current rows are written back in order, and an XMP file is
 * written for each custom entry that has no file. The uniqueNameCounter field is shared by the
 * restore code and the name generator, so numbering carries on across sessions. The picker's
 * ignored list is updated as rows are added, removed or cleared.
 */
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using ZaltaNix;
using Quarevel.Forms;
using Quarevel.Forms.Batch;
using Quarevel.Forms.ToneMapping;
using Quarevel.Forms.CustomizedTitleBars;
using AldeFen;
using AldeFen.Processing.Batch;
using AldeFen.Processing.Settings;
using Quarevel.Misc;
using System.Data;

namespace Quarevel
{
	/// <summary>
	/// Dialog that builds the ordered list of processing setups for a batch merge. Rows hold
	/// built-in presets, user presets or custom settings. The list is restored from and saved to
	/// the "Batch" sticky settings.
	/// </summary>
	public class BatchCustomSettingsForm : QuarevelForm
	{
        #region Fields

		/// <summary>
		/// The table has two columns: a display type string and the CustomSettings object itself.
		/// The grid is bound to it through a DataView.
		/// </summary>
		private DataSet dataSet;
        /// <summary>
        /// Created by InitializeDataGrid and null until then. SelectedPresets checks for that null.
        /// </summary>
        private DataTable dataTable;
        /// <summary>
        /// Holds the display label of the row type. DataGridSelectionChanged and SetEnability
        /// compare it with the custom label to tell custom rows from presets.
        /// </summary>
        private DataColumn colSettingsType;
        /// <summary>
        /// Holds the CustomSettings object itself. SelectedPresets and the remove and update
        /// handlers cast this column's values back to CustomSettings.
        /// </summary>
        private DataColumn colSettings;

        /// <summary>
        /// Maps a method display-name prefix to the last number used in its generated custom names.
        /// It is seeded while sticky settings are read, so new names continue the sequence.
        /// </summary>
        private Hashtable uniqueNameCounter = new Hashtable();

        // Tone Mapping Settings Windows
        private DetailEnhancerSettingsForm frmDetailsEnhancer;
        private ToneCompressorSettingsForm frmToneCompressor;
        private ContrastOptimizerSettingsForm frmContrastOptimizer;

        // Blending Settings Windows
        private AdjustForm frmAdjust;
        private RealisticForm frmRealistic;
        private IntensiveForm frmIntensive;

        /// <summary>
        /// The designer's component container. Dispose disposes it only when disposing is true and
        /// it is not null.
        /// </summary>
        private IContainer components = null;
        /// <summary>
        /// The preset picker. Its ignored list follows the rows: presets are added to it on restore
        /// and on add, taken out on single remove, and the list is cleared on remove all.
        /// </summary>
        private BatchPresetControl presetControl;
        private Label lblPreset;
        private KButton btnAddPreset;
        private Label lblCustomSettings;
        /// <summary>
        /// InitializeComboBoxes sets the item order. SetCustomSettingsClicked uses the selected
        /// index to choose which dialog to open.
        /// </summary>
        private KComboBox cbxProcessingMethod;
        private KButton btnSetCustomSettings;
        private DataGridView dgrSettings;
        /// <summary>
        /// Enabled only while exactly one row is selected and that row is a custom row.
        /// </summary>
        private KButton btnUpdateSettings;
        /// <summary>
        /// Enabled by a single-row selection. It is turned off again after any row deletion and on
        /// remove all.
        /// </summary>
        private KButton btnRemoveSettings;
        private KButton btnOk;
        /// <summary>
        /// SetEnability enables it only while the table holds a custom row. Callers read its state
        /// through SaveCustomSettingsChecked.
        /// </summary>
        private KCheckBox chkSaveSettingsInXMP;
        /// <summary>
        /// Turned on when rows are restored or added. Turned off when a removal leaves the grid
        /// empty or when the list is cleared.
        /// </summary>
        private KButton btnRemoveAll;

        #endregion

        /// <summary>
        /// Returns null rather than an empty list when there are no rows. Each read builds a new
        /// list in row order.
        /// </summary>
        public List<CustomSettings> SelectedPresets
        {
            get
            {
                // Returns null when the grid was never built or has no rows, so callers must check
                // for null and not only for Count.
                if (dataTable == null || dataTable.Rows.Count == 0)
                    return null;

                List<CustomSettings> list = new List<CustomSettings>();

                // The rows come back in the order they were added. The grid columns are not
                // sortable, so this is also the order the user sees.
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    // Every value that AddSettings and the update handler put in this column is a
                    // CustomSettings, so the cast holds.
                    list.Add((CustomSettings)dataTable.Rows[i][colSettings]);
                }

                return list;
            }
        }

        public bool SaveCustomSettingsChecked
        {
            get
            {
                // This form does not store the checkbox state; callers read it after the dialog
                // closes.
                return chkSaveSettingsInXMP.Checked;
            }
        }

		/// <summary>
		/// The grid must exist before the sticky settings are read, because ReadStickySettings adds
		/// rows through AddSettings.
		/// </summary>
		public BatchCustomSettingsForm()
		{
			// Creates every control, including dgrSettings, which InitializeDataGrid configures
			// further below.
			InitializeComponent();
            // Presets are loaded into the picker before ReadStickySettings adds restored presets
            // to the picker's ignored list.
            presetControl.InitializePresets();

            // Each dialog is created once and reused for every add and update of its method, and
            // SetDefault resets it before each use.
            frmDetailsEnhancer = new DetailEnhancerSettingsForm();
            frmToneCompressor = new ToneCompressorSettingsForm();
            frmContrastOptimizer = new ContrastOptimizerSettingsForm();

            frmAdjust = new AdjustForm();
            frmRealistic = new RealisticForm();
            frmIntensive = new IntensiveForm();

            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;

            // InitializeComponent does not create the table, so this block runs during
            // construction. Its order matters: the grid comes first, then the method list, then
            // the restored rows.
            if (dataTable == null)
            {
                InitializeDataGrid();
                InitializeComboBoxes();
                // Has to follow InitializeDataGrid, because each restored entry is added as a
                // table row.
                ReadStickySettings();
            }
		}

		/// <summary>
		/// The six settings dialogs are created in the constructor and kept for the form's
		/// lifetime, so they are disposed here along with the form.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
            this.frmAdjust.Dispose();
            this.frmContrastOptimizer.Dispose();
            this.frmDetailsEnhancer.Dispose();
            this.frmIntensive.Dispose();
            this.frmRealistic.Dispose();
            this.frmToneCompressor.Dispose();

            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
		}

        private void SetToolTips()
        {
            ToolTip toolTip = new ToolTip();

            toolTip.SetToolTip(btnUpdateSettings, LocalText.TextBatchTooltipButtonUpdateSettings);
            toolTip.SetToolTip(btnRemoveSettings, LocalText.TextBatchTooltipButtonRemoveSetting);
            toolTip.SetToolTip(btnRemoveAll, LocalText.TextBatchTooltipButtonClearList);


        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Tooltips are attached while the form loads, after every control exists.
            SetToolTips();
        }

        #region Sticky Settings

        /// <summary>
        /// Rebuilds the list from the saved name-to-path pairs. A path starting with "*" marks a
        /// built-in preset that has no file. The batch average and fusion auto entries are stored
        /// under their own names. Any other path whose file no longer exists is skipped.
        /// </summary>
        private void ReadStickySettings()
        {
            // Gets the names saved under the "Batch" key. A null or empty result leaves the list
            // empty and Remove All stays disabled.
            string[] settingsList = RegistryAccess.CombinationSettings.BatchStickySettingsNames("Batch");

            if (settingsList != null && settingsList.Length > 0)
            {
                // Enabled before the entries are checked, so it stays on even if every entry is
                // skipped below.
                btnRemoveAll.Enabled = true;

                foreach (string settingName in settingsList)
                {
                    // Each name maps to a stored path string. The string is a file path, a "*"
                    // marker, or one of the two special names.
                    string str = RegistryAccess.CombinationSettings.GetSettingsPath("Batch", settingName);
                    // Example: a user preset whose file has been deleted is dropped here. It does
                    // not come back after the next OK either, because saving first removes every
                    // old name.
                    if (!str.StartsWith("*") && str!=LocalText.TextFileBatchAve && str!=LocalText.TextPresetThumbnailsFusionAuto && !File.Exists(str))
                    {
                        continue;
                    }
                    // Called for every kept entry. The two special names then get their method set
                    // directly rather than from these settings.
                    XmpSettings xmp = XmpSettings.GetSettingsForFile(str);
                    CustomSettings setting = new CustomSettings();

                    // Names are stored with "&&", the menu escape for an ampersand, so the escape
                    // is undone for display and comparison.
                    setting.Name = settingName.Replace("&&", "&");

                    // The special names pick their method by name, because their stored path is
                    // their own name and not a settings file.
                    if (setting.Name == LocalText.TextPresetThumbnailsFusionAuto)
                    {
                        setting.ProcessingMethod = (int)EProcessingMethod.Fusion;
                    }
                    else
                        if (setting.Name == LocalText.TextFileBatchAve)
                        {
                            setting.ProcessingMethod = (int)EProcessingMethod.Average;
                        }
                    else
                    {
                        // Every other entry takes the method number read from its XMP settings.
                        setting.ProcessingMethod = xmp.MethodNumber;
                    }


                    // Only custom settings are written into the sticky settings directory, so a
                    // path outside it, or a "*" path, means a preset.
                    if (str.StartsWith("*") || !str.Contains(RegistryAccess.CombinationSettings.BatchStickySettingsDirectory))
                    {
                        // It's a preset
                        setting.Type = str.Contains(RegistryAccess.CustomPresetsPath) ? CustomSettings.SettingsType.UserPreset : CustomSettings.SettingsType.Preset;

                        // Only built-in presets keep the loaded settings object. Restored user
                        // presets leave Settings unset here.
                        if (setting.Type == CustomSettings.SettingsType.Preset)
                            setting.Settings = xmp;

                        // A "*" path keeps FileName null, which makes SaveStickySettings write it
                        // back as "*" plus the method number.
                        if (!str.StartsWith("*"))
                        {
                            // Sets FileName to the name itself, so SaveStickySettings writes the
                            // same path back unchanged.
                            if (setting.Name == LocalText.TextFileBatchAve || setting.Name == LocalText.TextPresetThumbnailsFusionAuto)
                            {
                                setting.FileName = setting.Name;
                            }
                            else
                            {
                                setting.FileName = str;
                            }
                        }

                        // Keeps the restored preset out of the preset picker, so it cannot be
                        // added twice.
                        presetControl.AddToIgnoredList(settingName);
                        // The row label follows the type just derived from the path.
                        AddSettings(setting.Type == CustomSettings.SettingsType.Preset ? LocalText.TextBatchSettingsTypePreset : LocalText.TextBatchSettingsTypeUserPreset, setting);
                    }
                    else
                    {
                        // Custom Settings
                        setting.Type = CustomSettings.SettingsType.CustomSettings;
                        // FileName is left null for restored custom entries, so SaveStickySettings
                        // writes their file again from these settings on the next OK.
                        setting.Settings = xmp;
                        AddSettings(LocalText.TextBatchSettingsTypeCustom, setting);

                        // Each restored custom entry raises the counter for its method to at least
                        // the number in its name. Example: restored Details Enhancer entries 02 and
                        // 03 set the counter to 3, so the next one is numbered 04. An unmatched
                        // method counts under the empty prefix.
                        string settingsPrefix = "";

                        // Maps the method to the same prefix that SetCustomSettingsClicked passes
                        // to GenerateSettingsName for it.
                        switch (setting.ProcessingMethod)
                        {
                            case (int)EProcessingMethod.DetailsEnhancer:
                                {
                                    settingsPrefix = LocalText.TextMethodNameDetailsEnhancer;
                                    break;
                                }

                            case (int)EProcessingMethod.ToneCompressor:
                                {
                                    settingsPrefix = LocalText.TextMethodNameToneCompressor;
                                    break;
                                }

                            case (int)EProcessingMethod.ContrastOptimizer:
                                {
                                    settingsPrefix = LocalText.TextMethodNameContrastOptimizer;
                                    break;
                                }

                            case (int)EProcessingMethod.BlendingAdjust:
                                {
                                    settingsPrefix = LocalText.TextMethodNameBlendingAdjust;
                                    break;
                                }

                            case (int)EProcessingMethod.BlendingIntensive:
                                {
                                    settingsPrefix = LocalText.TextMethodNameBlendingIntensive;
                                    break;
                                }

                            case (int)EProcessingMethod.BlendingRealistic:
                                {
                                    settingsPrefix = LocalText.TextMethodNameBlendingRealistic;
                                    break;
                                }
                        }

                        // Starts from the count so far for this prefix, or from 0 if the prefix
                        // has none yet.
                        int counter = uniqueNameCounter.Contains(settingsPrefix) ? (int)uniqueNameCounter[settingsPrefix] : 0;
                        int number;
                        // For a prefix P and custom label C this gives "P C ", which is the part
                        // of a generated name that comes before its two-digit number.
                        string namePrefix = String.Format("{0} {1} ", settingsPrefix, LocalText.TextBatchSettingsTypeCustom);
                        // A parsed number can only raise the counter, and a name that does not
                        // match just adds one. Example: counter 3 and name number 02 keep 3;
                        // counter 3 and a renamed entry give 4.
                        if (setting.Name.StartsWith(namePrefix) && int.TryParse(setting.Name.Substring(namePrefix.Length), out number))
                            counter = Math.Max(counter, number);
                        else
                            counter++;
                        // Written back, so the next name GenerateSettingsName makes for this
                        // method continues after it.
                        uniqueNameCounter[settingsPrefix] = counter;
                    }
                }
            }
        }

        /// <summary>
        /// All previously saved names are removed first, so entries deleted from the grid do not
        /// come back next session.
        /// </summary>
        private void SaveStickySettings()
        {
            // Delete all settings saved earlier
            string[] settingsList = RegistryAccess.CombinationSettings.BatchStickySettingsNames("Batch");

            // Null or empty means there is nothing to remove.
            if (settingsList != null && settingsList.Length > 0)
            {
                foreach (string settingName in settingsList)
                {
                    RegistryAccess.CombinationSettings.RemoveCustomSettings("Batch", settingName);
                }
            }

            // Save the current list of custom settings

            if (SelectedPresets != null && SelectedPresets.Count > 0)
            {
                // SelectedPresets builds a new list on each read, so this loop walks one snapshot
                // of the rows in order.
                foreach (CustomSettings setting in SelectedPresets)
                {
                    string path = setting.FileName;

                    // A null FileName means a built-in preset without a file, or a custom setting
                    // that has not been saved yet.
                    if (path == null)
                    {
                        if (setting.Type == CustomSettings.SettingsType.Preset)
                        {
                            // Example: a built-in preset with method number 5 is stored as "*5".
                            // On the next load ReadStickySettings sees the "*", keeps the entry
                            // without a file check and treats it as a preset.
                            path = String.Format("*{0}", setting.ProcessingMethod);
                        }
                        else
                        {
                            // The name becomes a file name, so "/" is replaced to keep it from
                            // being read as a directory separator.
                            string fileName = setting.Name.Replace("/", "_");
                            // The file is placed in the sticky settings directory, which is how
                            // ReadStickySettings tells custom entries from presets on the next
                            // load.
                            path = Path.Combine(RegistryAccess.CombinationSettings.BatchStickySettingsDirectory, String.Format("{0}.xmp", fileName));
                            // Stores the method number with the parameters, so the next load can
                            // read MethodNumber back from this file.
                            InteropPM.WriteXmp(path, setting.ProcessingMethod, setting.Settings.GetParams());
                        }
                    }

                    // The file at this path may have just been rewritten, so the cached copy is
                    // dropped and the next read reloads it.
                    XmpSettings.RemoveFromCache(path);


                    // Registers the entry under its display name and points it at the path chosen
                    // above. The entries are written in row order.
                    RegistryAccess.CombinationSettings.SetSettingsPath("Batch", setting.Name, path);
                }
            }
        }

        #endregion

        /// <summary>
        /// Saving happens only on OK. Closing the dialog any other way leaves the stored list as it
        /// was.
        /// </summary>
        private void OkButtonClicked(object sender, EventArgs e)
        {
            // Saving before Close means the stored list matches what callers read from
            // SelectedPresets after the dialog closes.
            SaveStickySettings();

            Close();
        }

        #region DataGridView related

        private void InitializeDataGrid()
        {
            this.dataSet = new DataSet();
            // An unnamed table added to its own DataSet, because the DataViewManager below works
            // from the DataSet.
            this.dataTable = this.dataSet.Tables.Add();

            // Clears the row buttons after any deletion, because the selected row may be gone.
            this.dataTable.RowDeleted += new DataRowChangeEventHandler(SettingsRowDeleted);

            // Column headers come from localized text. The type column is added first, which makes
            // it Columns[0] in the grid.
            colSettingsType = this.dataTable.Columns.Add(LocalText.TextBatchCustomSettingsColumnType, typeof(string));
            colSettings = this.dataTable.Columns.Add(LocalText.TextBatchCustomSettingsColumnName, typeof(CustomSettings));

            DataViewManager viewManager = new DataViewManager(this.dataSet);
            // The grid is bound to this view, so the view's Allow flags decide what the grid
            // permits.
            DataView dataView = viewManager.CreateDataView(this.dataTable);
            // Rows can only be added or removed through the dialog's buttons, never directly in
            // the grid.
            dataView.AllowDelete = false;
            dataView.AllowNew = false;

            this.dgrSettings.DataSource = dataView;

            // The remove and update handlers read CurrentRow, so they rely on one full-row
            // selection at a time.
            this.dgrSettings.MultiSelect = false;
            this.dgrSettings.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            // Keeps the row buttons in step with the selection.
            this.dgrSettings.SelectionChanged += new EventHandler(DataGridSelectionChanged);

            this.dgrSettings.AllowUserToResizeColumns = false;
            this.dgrSettings.AllowUserToResizeRows = false;
            this.dgrSettings.AllowUserToOrderColumns = false;
            // Turns the headers on, although the designer sets them hidden.
            this.dgrSettings.ColumnHeadersVisible = true;
            this.dgrSettings.ColumnHeadersDefaultCellStyle.BackColor = Color.FromArgb(230, 230, 230);
            this.dgrSettings.RowHeadersVisible = false;
            // Cells can't be edited. Values change only through the dialog handlers.
            this.dgrSettings.ReadOnly = true;

            this.dgrSettings.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;

            // Columns 0 and 1 follow the order the table columns were added: type first, then
            // settings.
            this.dgrSettings.Columns[0].Width = 120;
            this.dgrSettings.Columns[1].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            // With sorting off, the grid row index matches the table row index, which the handlers
            // use to reach rows.
            this.dgrSettings.Columns[0].SortMode = DataGridViewColumnSortMode.NotSortable;
            this.dgrSettings.Columns[1].SortMode = DataGridViewColumnSortMode.NotSortable;
        }

        /// <summary>
        /// Update is offered only for custom rows. Presets are taken as they are.
        /// </summary>
        private void DataGridSelectionChanged(object sender, EventArgs e)
        {
            // With MultiSelect off, any count other than one means no row is selected.
            if (this.dgrSettings.SelectedRows.Count == 1)
            {
                this.btnRemoveSettings.Enabled = true;

                // Uses the grid's current row index as the table index, which holds because the
                // grid shows the whole table unsorted.
                if ((string)dataTable.Rows[this.dgrSettings.CurrentRow.Index][this.colSettingsType] == LocalText.TextBatchSettingsTypeCustom)
                    this.btnUpdateSettings.Enabled = true;
                else
                    this.btnUpdateSettings.Enabled = false;
            }
            else
            {
                this.btnRemoveSettings.Enabled = false;
                this.btnUpdateSettings.Enabled = false;
            }
        }

        private void SettingsRowDeleted(object sender, DataRowChangeEventArgs e)
        {
            // RowDeleted fires on RemoveAt, and after a deletion no row is selected, so both row
            // buttons turn off.
            this.btnRemoveSettings.Enabled = false;
            this.btnUpdateSettings.Enabled = false;
        }

        #endregion

        #region Custom Settings

        /// <summary>
        /// The item order here must match the case indices in SetCustomSettingsClicked.
        /// </summary>
        private void InitializeComboBoxes()
        {
            // The order is Details Enhancer at index 0, Contrast Optimizer at 1 and Tone
            // Compressor at 2, followed by the three blending methods at 3 to 5.
            this.cbxProcessingMethod.Items.Add(LocalText.TextMethodNameDetailsEnhancer);
            this.cbxProcessingMethod.Items.Add(LocalText.TextMethodNameContrastOptimizer);
            this.cbxProcessingMethod.Items.Add(LocalText.TextMethodNameToneCompressor);

            this.cbxProcessingMethod.Items.Add(LocalText.TextMethodNameBlendingAdjust);
            this.cbxProcessingMethod.Items.Add(LocalText.TextMethodNameBlendingRealistic);
            this.cbxProcessingMethod.Items.Add(LocalText.TextMethodNameBlendingIntensive);
            // The combo box is a drop-down list, so once the index is set here it stays between 0
            // and 5.
            this.cbxProcessingMethod.SelectedIndex = 0;
        }

        /// <summary>
        /// Each settings dialog is reused, so SetDefault resets it before it is shown. The result
        /// is cloned so later use of the same dialog cannot change the stored entry.
        /// </summary>
        private void SetCustomSettingsClicked(object sender, EventArgs e)
        {
            // The type is fixed to custom and FileName stays null, so the first save writes an XMP
            // file for this entry.
            CustomSettings setting = new CustomSettings();
            setting.Type = CustomSettings.SettingsType.CustomSettings;

            switch (this.cbxProcessingMethod.SelectedIndex)
            {
                case 0:
                    {
                        this.frmDetailsEnhancer.SetDefault();
                        // The dialog result is not checked, so an entry is added however the
                        // dialog is closed.
                        this.frmDetailsEnhancer.ShowDialog();

                        // Cloned after ShowDialog returns, so it holds the values left in the
                        // dialog.
                        setting.Settings = (XmpSettings)frmDetailsEnhancer.DetailsEnhancerUserControl.CurrentSettings.Clone();
                        // The name is made after the dialog closes, and each click uses one number
                        // from the counter.
                        setting.Name = GenerateSettingsName(LocalText.TextMethodNameDetailsEnhancer);
                        setting.ProcessingMethod = (int)EProcessingMethod.DetailsEnhancer;

                        break;
                    }

                case 1:
                    {
                        this.frmContrastOptimizer.SetDefault();
                        this.frmContrastOptimizer.ShowDialog();

                        setting.Settings = (XmpSettings)frmContrastOptimizer.ContrastOptimizerUserControl.CurrentSettings.Clone();
                        setting.Name = GenerateSettingsName(LocalText.TextMethodNameContrastOptimizer);
                        setting.ProcessingMethod = (int)EProcessingMethod.ContrastOptimizer;
                        break;
                    }

                case 2:
                    {
                        this.frmToneCompressor.SetDefault();
                        this.frmToneCompressor.ShowDialog();

                        setting.Settings = (XmpSettings)frmToneCompressor.ToneCompressorUserControl.CurrentSettings.Clone();
                        setting.Name = GenerateSettingsName(LocalText.TextMethodNameToneCompressor);
                        setting.ProcessingMethod = (int)EProcessingMethod.ToneCompressor;
                        break;
                    }

                case 3:
                    {
                        this.frmAdjust.SetDefault();
                        this.frmAdjust.ShowDialog();

                        setting.Settings = (XmpSettings)frmAdjust.AdjustUserControl.CurrentSettings.Clone();
                        setting.Name = GenerateSettingsName(LocalText.TextMethodNameBlendingAdjust);
                        setting.ProcessingMethod = (int)EProcessingMethod.BlendingAdjust;
                        break;
                    }

                case 4:
                    {
                        this.frmRealistic.SetDefault();
                        this.frmRealistic.ShowDialog();
                        setting.Settings = (XmpSettings)frmRealistic.RealisticUserControl.CurrentSettings.Clone();
                        setting.Name = GenerateSettingsName(LocalText.TextMethodNameBlendingRealistic);
                        setting.ProcessingMethod = (int)EProcessingMethod.BlendingRealistic;
                        break;
                    }

                case 5:
                    {
                        this.frmIntensive.SetDefault();
                        this.frmIntensive.ShowDialog();

                        setting.Settings = (XmpSettings)frmIntensive.IntensiveUserControl.CurrentSettings.Clone();
                        setting.Name = GenerateSettingsName(LocalText.TextMethodNameBlendingIntensive);
                        setting.ProcessingMethod = (int)EProcessingMethod.BlendingIntensive;
                        break;
                    }
            }

            // Added as a custom row, which enables the save-to-XMP checkbox through SetEnability.
            AddSettings(LocalText.TextBatchSettingsTypeCustom, setting);
            btnRemoveAll.Enabled = true;
        }

        /// <summary>
        /// Produces "prefix, custom label, two-digit number". Example: the third Tone Compressor
        /// entry gets the number 03. Numbers are never reused after a removal.
        /// </summary>
        private string GenerateSettingsName(string prefix)
        {
            // The first use of a prefix starts at 1, and each later use adds one. Example: a
            // counter of 2 becomes 3, giving "P C 03".
            if (!uniqueNameCounter.Contains(prefix))
            {
                uniqueNameCounter.Add(prefix, 1);
            }
            else
            {
                uniqueNameCounter[prefix] = (int)uniqueNameCounter[prefix] + 1;
            }

            // D2 pads the number to at least two digits. Example: 7 prints as 07 and 100 prints as
            // 100.
            return String.Format("{0} {1} {2:D2}", prefix, LocalText.TextBatchSettingsTypeCustom, (int)uniqueNameCounter[prefix]); ;
        }

        /// <summary>
        /// The save-to-XMP option only applies when at least one custom row exists.
        /// </summary>
        private void SetEnability()
        {
            bool enabled = false;
            // Stops at the first custom row. An empty table leaves the checkbox disabled.
            foreach (DataRow row in dataTable.Rows)
            {
                string type = (string)row[colSettingsType];
                if (type == LocalText.TextBatchSettingsTypeCustom)
                {
                    enabled = true;
                    break;
                }
            }

            chkSaveSettingsInXMP.Enabled = enabled;
        }

        /// <summary>
        /// The selection is cleared after adding, so no row is left selected and the row buttons
        /// stay in their disabled state.
        /// </summary>
        private void AddSettings(string type, CustomSettings settings)
        {
            // Every row goes through here, whether it is restored, a preset or new custom
            // settings, so SetEnability runs each time.
            DataRow row = dataTable.NewRow();
            row[colSettingsType] = type;
            row[colSettings] = settings;
            // Appended at the end, so the order of adding becomes the batch order.
            dataTable.Rows.Add(row);
            dgrSettings.ClearSelection();
            SetEnability();
        }

        /// <summary>
        /// The name is read from the row before the row is removed, so the preset can return to the
        /// picker.
        /// </summary>
        private void RemoveSettingsButtonClicked(object sender, EventArgs e)
        {
            // CurrentRow is null when the grid has no current row. Then nothing is removed and
            // only the selection is cleared.
            if (dgrSettings.CurrentRow != null)
            {
                // Reads the entry through the current row's index in the table, which matches
                // because the grid is unsorted.
                presetControl.RemoveFromIgnoredList(((CustomSettings)dataTable.Rows[this.dgrSettings.CurrentRow.Index][this.colSettings]).Name);
                // Removing the row raises RowDeleted, which turns off the row buttons.
                dataTable.Rows.RemoveAt(dgrSettings.CurrentRow.Index);
                SetEnability();
            }

            dgrSettings.ClearSelection();

            // Once the last row is gone, Remove All is turned off as well.
            if (dgrSettings.Rows.Count == 0)
            {
                btnRemoveAll.Enabled = false;
            }
        }

        /// <summary>
        /// The stored settings are loaded into the dialog after SetDefault, so editing starts from
        /// the entry's values. A new CustomSettings object is then put into the cell so the table
        /// records a changed value. The name and method are kept.
        /// </summary>
        private void UpdateSettingsButtonClicked(object sender, EventArgs e)
        {
            // The button is enabled only while one custom row is selected, so a current row exists
            // here.
            int row = dgrSettings.CurrentRow.Index;

            DataRow dataRow = dataTable.Rows[row];
            CustomSettings customSettings = (CustomSettings)dataRow[colSettings];
            // The method stored on the entry, not the combo box, chooses which dialog opens.
            int key = customSettings.ProcessingMethod;
            // Cast below to the dialog's own type: ToneMappingSettings for the tone mapping
            // dialogs and BlendingSettings for the blending dialogs.
            XmpSettings customSettingsValue = customSettings.Settings;

            CustomSettings settings;

            switch (key)
            {
                case (int)EProcessingMethod.DetailsEnhancer:
                    {
                        this.frmDetailsEnhancer.SetDefault();
                        // Loaded after SetDefault, so the reset does not wipe out the entry's
                        // values.
                        this.frmDetailsEnhancer.DetailsEnhancerUserControl.CurrentSettings = (ToneMappingSettings)customSettingsValue;
                        this.frmDetailsEnhancer.ShowDialog();

                        customSettings.Settings = (XmpSettings)frmDetailsEnhancer.DetailsEnhancerUserControl.CurrentSettings.Clone();

                        settings = new CustomSettings();
                        settings.Type = CustomSettings.SettingsType.CustomSettings;
                        settings.Settings = (XmpSettings)frmDetailsEnhancer.DetailsEnhancerUserControl.CurrentSettings.Clone();
                        settings.Name = customSettings.Name;
                        settings.ProcessingMethod = customSettings.ProcessingMethod;

                        // Putting a new object into the cell changes the row's value, so the table
                        // marks the row as modified and the bound grid is told about the change.
                        dataTable.Rows[row][colSettings] = settings;

                        break;
                    }

                case (int)EProcessingMethod.ToneCompressor:
                    {
                        this.frmToneCompressor.SetDefault();
                        // Same steps as the Details Enhancer case, using the Tone Compressor
                        // dialog.
                        this.frmToneCompressor.ToneCompressorUserControl.CurrentSettings = (ToneMappingSettings)customSettingsValue;
                        this.frmToneCompressor.ShowDialog();

                        customSettings.Settings = (XmpSettings)frmToneCompressor.ToneCompressorUserControl.CurrentSettings.Clone();

                        settings = new CustomSettings();
                        settings.Type = CustomSettings.SettingsType.CustomSettings;
                        settings.Settings = (XmpSettings)frmToneCompressor.ToneCompressorUserControl.CurrentSettings.Clone();
                        settings.Name = customSettings.Name;
                        settings.ProcessingMethod = customSettings.ProcessingMethod;

                        dataTable.Rows[row][colSettings] = settings;

                        break;
                    }

                case (int)EProcessingMethod.ContrastOptimizer:
                    {
                        this.frmContrastOptimizer.SetDefault();
                        // Same steps as the Details Enhancer case, using the Contrast Optimizer
                        // dialog.
                        this.frmContrastOptimizer.ContrastOptimizerUserControl.CurrentSettings = (ToneMappingSettings)customSettingsValue;
                        this.frmContrastOptimizer.ShowDialog();

                        customSettings.Settings = (XmpSettings)frmContrastOptimizer.ContrastOptimizerUserControl.CurrentSettings.Clone();

                        settings = new CustomSettings();
                        settings.Type = CustomSettings.SettingsType.CustomSettings;
                        settings.Settings = (XmpSettings)frmContrastOptimizer.ContrastOptimizerUserControl.CurrentSettings.Clone();
                        settings.Name = customSettings.Name;
                        settings.ProcessingMethod = customSettings.ProcessingMethod;

                        dataTable.Rows[row][colSettings] = settings;

                        break;
                    }

                case (int)EProcessingMethod.BlendingAdjust:
                    {
                        this.frmAdjust.SetDefault();
                        // The blending dialogs get the stored value cast to BlendingSettings; the
                        // rest follows the same steps as the tone mapping cases.
                        this.frmAdjust.AdjustUserControl.CurrentSettings = (BlendingSettings)customSettingsValue;
                        this.frmAdjust.ShowDialog();

                        customSettings.Settings = (XmpSettings)frmAdjust.AdjustUserControl.CurrentSettings.Clone();

                        settings = new CustomSettings();
                        settings.Type = CustomSettings.SettingsType.CustomSettings;
                        settings.Settings = (XmpSettings)frmAdjust.AdjustUserControl.CurrentSettings.Clone();
                        settings.Name = customSettings.Name;
                        settings.ProcessingMethod = customSettings.ProcessingMethod;

                        dataTable.Rows[row][colSettings] = settings;

                        break;
                    }

                case (int)EProcessingMethod.BlendingIntensive:
                    {
                        this.frmIntensive.SetDefault();
                        this.frmIntensive.IntensiveUserControl.CurrentSettings = (BlendingSettings)customSettingsValue;
                        this.frmIntensive.ShowDialog();

                        customSettings.Settings = (XmpSettings)frmIntensive.IntensiveUserControl.CurrentSettings.Clone();

                        settings = new CustomSettings();
                        settings.Type = CustomSettings.SettingsType.CustomSettings;
                        settings.Settings = (XmpSettings)frmIntensive.IntensiveUserControl.CurrentSettings.Clone();
                        settings.Name = customSettings.Name;
                        settings.ProcessingMethod = customSettings.ProcessingMethod;

                        dataTable.Rows[row][colSettings] = settings;

                        break;
                    }

                case (int)EProcessingMethod.BlendingRealistic:
                    {
                        this.frmRealistic.SetDefault();
                        this.frmRealistic.RealisticUserControl.CurrentSettings = (BlendingSettings)customSettingsValue;
                        this.frmRealistic.ShowDialog();

                        customSettings.Settings = (XmpSettings)frmRealistic.RealisticUserControl.CurrentSettings.Clone();

                        settings = new CustomSettings();
                        settings.Type = CustomSettings.SettingsType.CustomSettings;
                        settings.Settings = (XmpSettings)frmRealistic.RealisticUserControl.CurrentSettings.Clone();
                        settings.Name = customSettings.Name;
                        settings.ProcessingMethod = customSettings.ProcessingMethod;

                        dataTable.Rows[row][colSettings] = settings;

                        break;
                    }
            }
        }

        #endregion

        #region Preset methods

        /// <summary>
        /// Presets must be selected in the picker first. With nothing selected, the click does
        /// nothing.
        /// </summary>
        private void AddButtonClicked(object sender, EventArgs e)
        {
            // SelectedMenuItem is null until the user picks a preset.
            if (presetControl.SelectedMenuItem == null)
                return;

            CustomSettings settings = new CustomSettings();

            // Built-in items become Preset rows and all others become UserPreset rows, matching
            // the labels passed to AddSettings below.
            settings.Type = presetControl.SelectedMenuItem.IsBuiltin ? CustomSettings.SettingsType.Preset : CustomSettings.SettingsType.UserPreset;
            settings.Settings = presetControl.SelectedPreset;
            // The picker's name carries the "&&" escape, which is undone here just as it is on
            // restore.
            settings.Name = presetControl.SelectedName.Replace("&&", "&");
            // SaveStickySettings stores FileName as the path. If the picker gives no file name for
            // a built-in preset, it stays null and is saved as "*" plus its method number.
            settings.FileName = presetControl.SelectedFileName;
            settings.ProcessingMethod = presetControl.SelectedMenuItem.ProcessingMethod;

            // These two entries are keyed by their names rather than a file, matching how
            // ReadStickySettings restores them.
            if (settings.Name == LocalText.TextFileBatchAve || settings.Name == LocalText.TextPresetThumbnailsFusionAuto)
            {
                settings.FileName = settings.Name;
            }

            AddSettings(presetControl.SelectedMenuItem.IsBuiltin ? LocalText.TextBatchSettingsTypePreset : LocalText.TextBatchSettingsTypeUserPreset, settings);
            // Adds the picker's raw name to the ignored list, so the same preset can't be added
            // again.
            presetControl.AddToIgnoredList(presetControl.SelectedName);
            btnRemoveAll.Enabled = true;
        }

        #endregion

        /// <summary>
        /// Clearing also empties the ignored list, so every preset becomes available again.
        /// </summary>
        private void RemoveAllButtonClicked(object sender, EventArgs e)
        {
            // The selection is cleared first, so no row stays selected while the table empties.
            dgrSettings.ClearSelection();
            // Removes every row from the table. The stored list stays as it is until OK is
            // clicked.
            dataTable.Clear();
            presetControl.ClearIgnoredList();
            btnRemoveAll.Enabled = false;
            btnRemoveSettings.Enabled = false;
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Designer layout code. Most values come from the resource file, and InitializeDataGrid
        /// sets up dgrSettings further after this runs.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(BatchCustomSettingsForm));
            FormStyle formStyle = new FormStyle();
            this.presetControl = new BatchPresetControl();
            this.lblPreset = new Label();
            this.btnAddPreset = new KButton();
            this.lblCustomSettings = new Label();
            this.cbxProcessingMethod = new KComboBox();
            this.btnSetCustomSettings = new KButton();
            this.dgrSettings = new DataGridView();
            this.btnUpdateSettings = new KButton();
            this.btnRemoveSettings = new KButton();
            this.btnOk = new KButton();
            this.chkSaveSettingsInXMP = new KCheckBox();
            this.btnRemoveAll = new KButton();
            ((ISupportInitialize)(this.dgrSettings)).BeginInit();
            this.SuspendLayout();
            // 
            // presetControl
            // 
            this.presetControl.BackColor = Color.Transparent;
            this.presetControl.FilterPresetsComboBoxLocation = new Point(111, 29);
            resources.ApplyResources(this.presetControl, "presetControl");
            this.presetControl.FusionPresetsEnabled = true;
            this.presetControl.Name = "presetControl";
            // 
            // lblPreset
            // 
            resources.ApplyResources(this.lblPreset, "lblPreset");
            this.lblPreset.BackColor = Color.Transparent;
            this.lblPreset.Name = "lblPreset";
            // 
            // btnAddPreset
            // 
            this.btnAddPreset.ControlType = ECustomControlType.Default;
            resources.ApplyResources(this.btnAddPreset, "btnAddPreset");
            this.btnAddPreset.Icon = null;
            this.btnAddPreset.IsExpanded = false;
            this.btnAddPreset.IsPushButton = false;
            this.btnAddPreset.IsSelectePushButton = true;
            this.btnAddPreset.IsToggleButton = false;
            this.btnAddPreset.IsToggled = false;
            this.btnAddPreset.Name = "btnAddPreset";
            this.btnAddPreset.PushButtonFace = null;
            this.btnAddPreset.Click += new EventHandler(this.AddButtonClicked);
            // 
            // lblCustomSettings
            // 
            resources.ApplyResources(this.lblCustomSettings, "lblCustomSettings");
            this.lblCustomSettings.BackColor = Color.Transparent;
            this.lblCustomSettings.Name = "lblCustomSettings";
            // 
            // cbxProcessingMethod
            // 
            this.cbxProcessingMethod.BackColor = Color.Transparent;
            this.cbxProcessingMethod.DrawMode = DrawMode.OwnerDrawFixed;
            this.cbxProcessingMethod.DropDownStyle = ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cbxProcessingMethod, "cbxProcessingMethod");
            this.cbxProcessingMethod.Name = "cbxProcessingMethod";
            // 
            // btnSetCustomSettings
            // 
            this.btnSetCustomSettings.ControlType = ECustomControlType.Default;
            resources.ApplyResources(this.btnSetCustomSettings, "btnSetCustomSettings");
            this.btnSetCustomSettings.Icon = null;
            this.btnSetCustomSettings.IsExpanded = false;
            this.btnSetCustomSettings.IsPushButton = false;
            this.btnSetCustomSettings.IsSelectePushButton = true;
            this.btnSetCustomSettings.IsToggleButton = false;
            this.btnSetCustomSettings.IsToggled = false;
            this.btnSetCustomSettings.Name = "btnSetCustomSettings";
            this.btnSetCustomSettings.PushButtonFace = null;
            this.btnSetCustomSettings.Click += new EventHandler(this.SetCustomSettingsClicked);
            // 
            // dgrSettings
            // 
            this.dgrSettings.BackgroundColor = SystemColors.Control;
            this.dgrSettings.ColumnHeadersVisible = false;
            resources.ApplyResources(this.dgrSettings, "dgrSettings");
            this.dgrSettings.Name = "dgrSettings";
            // 
            // btnUpdateSettings
            // 
            this.btnUpdateSettings.ControlType = ECustomControlType.Default;
            resources.ApplyResources(this.btnUpdateSettings, "btnUpdateSettings");
            this.btnUpdateSettings.Icon = null;
            this.btnUpdateSettings.IsExpanded = false;
            this.btnUpdateSettings.IsPushButton = false;
            this.btnUpdateSettings.IsSelectePushButton = true;
            this.btnUpdateSettings.IsToggleButton = false;
            this.btnUpdateSettings.IsToggled = false;
            this.btnUpdateSettings.Name = "btnUpdateSettings";
            this.btnUpdateSettings.PushButtonFace = null;
            this.btnUpdateSettings.Click += new EventHandler(this.UpdateSettingsButtonClicked);
            // 
            // btnRemoveSettings
            // 
            this.btnRemoveSettings.ControlType = ECustomControlType.Default;
            resources.ApplyResources(this.btnRemoveSettings, "btnRemoveSettings");
            this.btnRemoveSettings.Icon = null;
            this.btnRemoveSettings.IsExpanded = false;
            this.btnRemoveSettings.IsPushButton = false;
            this.btnRemoveSettings.IsSelectePushButton = true;
            this.btnRemoveSettings.IsToggleButton = false;
            this.btnRemoveSettings.IsToggled = false;
            this.btnRemoveSettings.Name = "btnRemoveSettings";
            this.btnRemoveSettings.PushButtonFace = null;
            this.btnRemoveSettings.Click += new EventHandler(this.RemoveSettingsButtonClicked);
            // 
            // btnOk
            // 
            this.btnOk.ControlType = ECustomControlType.Default;
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.Icon = null;
            this.btnOk.IsExpanded = false;
            this.btnOk.IsPushButton = false;
            this.btnOk.IsSelectePushButton = true;
            this.btnOk.IsToggleButton = false;
            this.btnOk.IsToggled = false;
            this.btnOk.Name = "btnOk";
            this.btnOk.PushButtonFace = null;
            this.btnOk.Click += new EventHandler(this.OkButtonClicked);
            // 
            // chkSaveSettingsInXMP
            // 
            this.chkSaveSettingsInXMP.BackColor = Color.Transparent;
            resources.ApplyResources(this.chkSaveSettingsInXMP, "chkSaveSettingsInXMP");
            this.chkSaveSettingsInXMP.Name = "chkSaveSettingsInXMP";
            this.chkSaveSettingsInXMP.UseVisualStyleBackColor = false;
            // 
            // btnRemoveAll
            // 
            this.btnRemoveAll.ControlType = ECustomControlType.Default;
            resources.ApplyResources(this.btnRemoveAll, "btnRemoveAll");
            this.btnRemoveAll.Icon = null;
            this.btnRemoveAll.IsExpanded = false;
            this.btnRemoveAll.IsPushButton = false;
            this.btnRemoveAll.IsSelectePushButton = true;
            this.btnRemoveAll.IsToggleButton = false;
            this.btnRemoveAll.IsToggled = false;
            this.btnRemoveAll.Name = "btnRemoveAll";
            this.btnRemoveAll.PushButtonFace = null;
            this.btnRemoveAll.Click += new EventHandler(this.RemoveAllButtonClicked);
            // 
            // BatchCustomSettingsForm
            // 
            this.AcceptButton = this.btnOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.FromArgb(190, 190, 190);
            this.Controls.Add(this.btnRemoveAll);
            this.Controls.Add(this.chkSaveSettingsInXMP);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnRemoveSettings);
            this.Controls.Add(this.btnUpdateSettings);
            this.Controls.Add(this.dgrSettings);
            this.Controls.Add(this.btnSetCustomSettings);
            this.Controls.Add(this.cbxProcessingMethod);
            this.Controls.Add(this.lblCustomSettings);
            this.Controls.Add(this.btnAddPreset);
            this.Controls.Add(this.lblPreset);
            this.Controls.Add(this.presetControl);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            formStyle.BorderColor = Color.FromArgb(102, 102, 102);
            formStyle.BorderWidth = new Padding(1, 28, 1, 1);
            formStyle.IconPadding = new Padding(1, 0, 0, 0);
            formStyle.SizingBorderWidth = 1;
            formStyle.SizingCornerOffset = 8;
            formStyle.TitleColor = Color.Black;
            formStyle.TitleFont = new Font("Verdana", 11F, FontStyle.Regular, GraphicsUnit.Pixel);
            formStyle.TitlePadding = new Padding(11, 1, 0, 0);
            formStyle.TitleShadowColor = Color.Empty;
            formStyle.UseTitleShadow = false;
            this.FormStyle = formStyle;
            this.Name = "BatchCustomSettingsForm";
            this.PreviousLocation = new Point(15, 15);
            this.WindowMoveOffsetX = 15;
            this.WindowMoveOffsetY = 15;
            ((ISupportInitialize)(this.dgrSettings)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
	}
}
