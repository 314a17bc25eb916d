/*
 * Hosts a preset combo box and a "..." menu button, and lets the user choose the settings of one
 * processing method from them. The settings applied are kept in an XmpSettingsList, and
 * HistorySettingsChanged forwards that list's change notifications as SettingsChanged. Choosing
 * Default or a preset first raises BeforeSettingsChanged, and any listener can cancel the change
 * there. SetMenu rebuilds both the preset list and the menu from the .xmp files in the presets
 * folder. Saving or deleting a preset changes the file, drops it from the XmpSettings cache and
 * then rebuilds the list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using AldeFen.Processing.Settings;
using Quarevel.Misc;

namespace ZaltaNix
{
    /// <summary>
    /// Chooses the settings of one processing method: its defaults or a preset file (*.xmp) of the
    /// presets folder. It keeps the history of the settings applied (undo and redo), and its menu
    /// saves the current settings as a preset or deletes the chosen one.
    /// </summary>
    public class PresetControl : UserControl
    {
        /// <summary>
        /// One combo box entry. A null FileName stands for the method's default settings.
        /// </summary>
        private class PresetItem
        {
            public readonly string FileName;

            public PresetItem(string fileName)
            {
                FileName = fileName;
            }

            public override string ToString()
            {
                // This text is what the combo box shows and what SelectedItemText returns, so a
                // file such as "...\Soft.xmp" is listed as "Soft".
                return FileName == null ? "Default" : Path.GetFileNameWithoutExtension(FileName);
            }
        }

        public event QuarevelEvents.SettingsChangedHandler SettingsChanged;
        public event QuarevelEvents.BeforeSettingsChangedHandler BeforeSettingsChanged;
        public event EventHandler SettingsSaving;
        public event EventHandler SettingsSavingCancelled;
        public event QuarevelEvents.SettingsSavedHandler SettingsSaved;

        private readonly KComboBox cbxPresets;
        private readonly KButton btnMenu;
        private readonly ContextMenuStrip menu;
        /// <summary>
        /// Replaced as a whole by SetHistory. It stays null after the parameterless constructor
        /// until AddSettingsToList, Method or BlendingType creates it.
        /// </summary>
        private XmpSettingsList history;
        private ECustomControlColorScheme colorScheme;
        /// <summary>
        /// Both flags start true, so the menu button starts visible.
        /// </summary>
        private bool allowSave = true;
        private bool allowDelete = true;

        /// <summary>
        /// This constructor leaves history null, so CurrentSetting is null, MethodNumber is -1 and
        /// SetDefault does nothing. At the 150 by 22 size, the square button is 22 wide at x 128
        /// and the combo box gets the other 128 pixels.
        /// </summary>
        public PresetControl()
        {
            cbxPresets = new KComboBox();
            cbxPresets.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            cbxPresets.SelectionChangeCommitted += PresetChosen;
            btnMenu = new KButton();
            btnMenu.Text = "...";
            btnMenu.Anchor = AnchorStyles.Right | AnchorStyles.Top;
            btnMenu.Click += MenuButtonClick;
            menu = new ContextMenuStrip();
            Controls.Add(cbxPresets);
            Controls.Add(btnMenu);
            Size = new Size(150, 22);
            LayoutChildren();
        }

        /// <summary>
        /// Settings of a method number: tone mapping below EBlendingType.Adjust, fusion from it on.
        /// </summary>
        public PresetControl(int methodNumber, XmpSettings settings)
            : this()
        {
            if (settings == null)
            {
                // Numbers below EBlendingType.Adjust are cast to a tone-mapping method, and all
                // other numbers to a blending type.
                if (methodNumber < (int)EBlendingType.Adjust)
                    settings = new ToneMappingSettings((EToneMappingMethod)methodNumber);
                else
                    settings = new BlendingSettings((EBlendingType)methodNumber);
                settings.SetDefault();
            }
            // SetHistory also calls SetMenu, so the list is filled here while ShowAllPresets is
            // still false.
            SetHistory(settings);
        }

        public PresetControl(int methodNumber, XmpSettings settings, bool showAllPresets, bool allowExposureFusion)
            : this(methodNumber, settings)
        {
            ShowAllPresets = showAllPresets;
            AllowExposureFusion = allowExposureFusion;
            // The list is built again because the earlier listing ran before the two flags were
            // set.
            SetMenu();
        }

        public PresetControl(EToneMappingMethod method)
            : this((int)method, null)
        {
        }

        /// <summary>
        /// The settings must not be null here, because their MethodNumber is read before the
        /// chained constructor runs.
        /// </summary>
        public PresetControl(XmpSettings settings)
            : this(settings.MethodNumber, settings)
        {
        }

        #region Properties

        public ECustomControlColorScheme ColorScheme
        {
            get { return colorScheme; }
            set { colorScheme = value; cbxPresets.ColorScheme = value; btnMenu.ColorScheme = value; }
        }

        public bool AllowSave
        {
            get { return allowSave; }
            // The button shows while either action is allowed, and LayoutChildren gives its width
            // back to the combo box when it is hidden.
            set { allowSave = value; btnMenu.Visible = allowSave || allowDelete; LayoutChildren(); }
        }

        public bool AllowDelete
        {
            get { return allowDelete; }
            set { allowDelete = value; btnMenu.Visible = allowSave || allowDelete; LayoutChildren(); }
        }

        /// <summary>
        /// Lists the presets of every tone-mapping method, not just this one's.
        /// </summary>
        public bool ShowAllPresets { get; set; }

        /// <summary>
        /// With ShowAllPresets, the fusion methods' presets are listed too.
        /// </summary>
        public bool AllowExposureFusion { get; set; }

        /// <summary>
        /// Setting it starts the history anew with the method's default settings.
        /// </summary>
        public EToneMappingMethod Method
        {
            get
            {
                ToneMappingSettings settings = CurrentSetting as ToneMappingSettings;
                // Without tone-mapping settings, this casts MethodNumber instead, which is -1 when
                // there is no history.
                return settings != null ? settings.Method : (EToneMappingMethod)MethodNumber;
            }
            set
            {
                // This starts a new history and drops the old undo steps; SettingsChanged is not
                // raised here.
                XmpSettings settings = new ToneMappingSettings(value);
                settings.SetDefault();
                SetHistory(settings);
            }
        }

        public EBlendingType BlendingType
        {
            get
            {
                BlendingSettings settings = CurrentSetting as BlendingSettings;
                return settings != null ? settings.BlendingType : (EBlendingType)MethodNumber;
            }
            set
            {
                XmpSettings settings = new BlendingSettings(value);
                settings.SetDefault();
                SetHistory(settings);
            }
        }

        private int MethodNumber
        {
            // This is -1 without settings, so ListsPreset then matches no file by method number.
            get { return CurrentSetting != null ? CurrentSetting.MethodNumber : -1; }
        }

        public XmpSettingsList SettingsHistory
        {
            get { return history; }
        }

        public XmpSettings CurrentSetting
        {
            // CurrentSetting is read only when the list holds at least one entry.
            get { return history != null && history.Count > 0 ? history.CurrentSetting : null; }
        }

        public bool CanUndo
        {
            get { return history != null && history.CanUndo; }
        }

        public bool CanRedo
        {
            get { return history != null && history.CanRedo; }
        }

        #endregion

        #region Settings history

        private void SetHistory(XmpSettings settings)
        {
            // Unsubscribing first stops a replaced list from still forwarding its changes to this
            // control.
            if (history != null)
                history.SettingsChanged -= HistorySettingsChanged;
            history = new XmpSettingsList(settings);
            history.SettingsChanged += HistorySettingsChanged;
            SetMenu();
        }

        /// <summary>
        /// Whether anyone listens to SettingsChanged.
        /// </summary>
        public bool HasSettingsChanged()
        {
            return SettingsChanged != null;
        }

        /// <summary>
        /// Records settings made outside (sliders moved) as the newest step of the history.
        /// </summary>
        public void AddSettingsToList(XmpSettings settings)
        {
            // Copies are stored, so later edits to the caller's object don't change the recorded
            // step.
            if (history == null)
                SetHistory(settings.GetCopy());
            else
                history.Add(settings.GetCopy());
        }

        /// <summary>
        /// Forgets the settings that were undone, so they can't be redone.
        /// </summary>
        public void RemoveRedoHistory()
        {
            if (history != null)
                history.RemoveRedoHistory();
        }

        /// <summary>
        /// Goes back to the settings before the current ones, and returns them.
        /// </summary>
        public XmpSettings Undo()
        {
            // When nothing can be undone this returns the current settings, which are null without
            // a history.
            return CanUndo ? history.Undo() : CurrentSetting;
        }

        public XmpSettings Redo()
        {
            return CanRedo ? history.Redo() : CurrentSetting;
        }

        /// <summary>
        /// Makes the method's default settings the current ones.
        /// </summary>
        public void SetDefault()
        {
            // Listeners can cancel through BeforeSettingsChanged. Afterwards the Default entry is
            // selected, and SettingsChanged is raised with manual set to false.
            if (history == null || !FireBeforeSettingsChanged())
                return;
            history.SetDefault();
            SelectItem(null);
            FireSettingsChanged(false);
        }

        private void HistorySettingsChanged(bool manual)
        {
            FireSettingsChanged(manual);
        }

        private void FireSettingsChanged(bool manual)
        {
            if (SettingsChanged != null)
                SettingsChanged(manual);
        }

        private bool FireBeforeSettingsChanged()
        {
            BeforeSettingsChangedEventArgs args = new BeforeSettingsChangedEventArgs();
            // With no listener, Cancel stays unset and the change goes ahead.
            if (BeforeSettingsChanged != null)
                BeforeSettingsChanged(this, args);
            return !args.Cancel;
        }

        #endregion

        #region Preset list and menu

        private bool ListsPreset(XmpSettings settings)
        {
            if (settings == null)
                return false;
            if (settings.MethodNumber == MethodNumber)
                return true;
            if (!ShowAllPresets)
                return false;
            // With ShowAllPresets set and AllowExposureFusion unset, a fusion preset is listed
            // only when it belongs to this control's own method.
            return settings is ToneMappingSettings || (AllowExposureFusion && settings is BlendingSettings);
        }

        /// <summary>
        /// Lists the presets folder's presets again, and the menu's choices.
        /// </summary>
        public void SetMenu()
        {
            // The selection is remembered by file name because the items are created anew. A file
            // that is gone falls back to Default.
            string selected = cbxPresets.SelectedItem is PresetItem ? ((PresetItem)cbxPresets.SelectedItem).FileName : null;
            cbxPresets.Items.Clear();
            cbxPresets.Items.Add(new PresetItem(null));
            string folder = RegistryAccess.XmpSettingsPath;
            if (Directory.Exists(folder))
            {
                // Subfolders are searched too, and the files are sorted case-insensitively by
                // their full path.
                List<string> files = new List<string>(Directory.GetFiles(folder, "*.xmp", SearchOption.AllDirectories));
                files.Sort(StringComparer.CurrentCultureIgnoreCase);
                foreach (string file in files)
                {
                    // A file whose settings can't be read (null) is not listed.
                    if (ListsPreset(XmpSettings.GetSettingsForFile(file)))
                        cbxPresets.Items.Add(new PresetItem(file));
                }
            }
            SelectItem(selected);

            menu.Items.Clear();
            if (allowSave)
                menu.Items.Add("Save preset...", null, SaveClicked);
            if (allowDelete)
                menu.Items.Add("Delete preset", null, DeleteClicked).Enabled = SelectedFileName != null;
        }

        /// <summary>
        /// The name of the chosen preset, as listed.
        /// </summary>
        public string SelectedItemText
        {
            get { return cbxPresets.SelectedItem != null ? cbxPresets.SelectedItem.ToString() : string.Empty; }
        }

        private string SelectedFileName
        {
            get
            {
                PresetItem item = cbxPresets.SelectedItem as PresetItem;
                return item != null ? item.FileName : null;
            }
        }

        private void SelectItem(string fileName)
        {
            // The cast holds because SetMenu adds only PresetItem entries.
            foreach (PresetItem item in cbxPresets.Items)
            {
                // File names are compared with ==, so the match is case-sensitive; with no match
                // the first item, Default, is chosen.
                if (item.FileName == fileName)
                {
                    cbxPresets.SelectedItem = item;
                    return;
                }
            }
            if (cbxPresets.Items.Count > 0)
                cbxPresets.SelectedIndex = 0;
        }

        /// <summary>
        /// This runs on SelectionChangeCommitted, so it reacts to the user's choice but not to
        /// SelectItem. Default goes through SetDefault, which asks the listeners itself.
        /// </summary>
        private void PresetChosen(object sender, EventArgs e)
        {
            string fileName = SelectedFileName;
            if (fileName == null)
            {
                SetDefault();
                return;
            }
            if (!FireBeforeSettingsChanged())
                return;
            history.LoadSettings(fileName);
            // When the menu has entries, the list is rebuilt and the loaded file stays selected by
            // its name.
            if (menu.Items.Count > 0)
                SetMenu();
        }

        private void MenuButtonClick(object sender, EventArgs e)
        {
            // The list is rebuilt before the menu opens, so files changed on disk show up and
            // Delete matches the selection.
            SetMenu();
            menu.Show(btnMenu, new Point(0, btnMenu.Height));
        }

        private void SaveClicked(object sender, EventArgs e)
        {
            // After SettingsSaving, a cancelled dialog raises SettingsSavingCancelled and a save
            // raises SettingsSaved with the chosen path.
            if (SettingsSaving != null)
                SettingsSaving(this, EventArgs.Empty);
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = "XMP files (*.xmp)|*.xmp";
                dialog.InitialDirectory = RegistryAccess.XmpSettingsPath;
                if (dialog.ShowDialog(this) != DialogResult.OK)
                {
                    if (SettingsSavingCancelled != null)
                        SettingsSavingCancelled(this, EventArgs.Empty);
                    return;
                }
                CurrentSetting.SaveXmpParams(dialog.FileName);
                // The file is dropped from the cache so that SetMenu reads the newly written file
                // rather than older data for the same path.
                XmpSettings.RemoveFromCache(dialog.FileName);
                SetMenu();
                // This selects the new file if ListsPreset lists it; otherwise it falls back to
                // Default.
                SelectItem(dialog.FileName);
                if (SettingsSaved != null)
                    SettingsSaved(dialog.FileName);
            }
        }

        private void DeleteClicked(object sender, EventArgs e)
        {
            string fileName = SelectedFileName;
            // A missing file or the Default entry leaves everything unchanged.
            if (fileName == null || !File.Exists(fileName))
                return;
            File.Delete(fileName);
            XmpSettings.RemoveFromCache(fileName);
            // The deleted file is no longer listed, so Default is selected. SettingsChanged is not
            // raised, so the current settings stay as they are.
            SetMenu();
        }

        #endregion

        private void LayoutChildren()
        {
            // The button is square, as wide as the control is high: 22 pixels at the 150 by 22
            // size.
            int menuWidth = btnMenu.Visible ? Height : 0;
            // Math.Max keeps the combo box at least 1 pixel wide when the control is narrower than
            // it is high.
            cbxPresets.Bounds = new Rectangle(0, 0, Math.Max(1, Width - menuWidth), Height);
            btnMenu.Bounds = new Rectangle(Width - menuWidth, 0, menuWidth, Height);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Resizing lays out the combo box and button again.
            LayoutChildren();
        }
    }
}
