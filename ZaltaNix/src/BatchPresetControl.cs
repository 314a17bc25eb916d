/*
 * Shows a filter combo and a preset combo, and fills the preset list on demand from the built-in
 * methods and the .xmp files of the presets folder. Nothing is listed until InitializePresets
 * runs. After that, every change of filter or of the ignored list rebuilds the list through
 * FillPresets. Each rebuild keeps the current selection by display name, or falls back to the last
 * name set through SelectedName.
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
    /// Picks the preset a batch processes with: the methods' built-in defaults, the Average and
    /// Auto fusions, and the presets folder's files, filtered by kind (all, tone mapping, fusion).
    /// Names put on the ignored list are left out.
    /// </summary>
    public class BatchPresetControl : UserControl
    {
        /// <summary>
        /// One combo entry. ToString returns Name, so the combo shows Name and SelectByName matches
        /// on it. For built-ins, FileName is "*" plus the method number, or the display text for
        /// Average and Auto.
        /// </summary>
        public class PresetMenuItem
        {
            public string Name { get; private set; }
            public string FileName { get; private set; }
            public bool IsBuiltin { get; private set; }
            public int ProcessingMethod { get; private set; }

            public PresetMenuItem(string name, string fileName, bool isBuiltin, int processingMethod)
            {
                Name = name;
                FileName = fileName;
                IsBuiltin = isBuiltin;
                ProcessingMethod = processingMethod;
            }

            public bool IsFusion
            {
                // The tone-mapping built-ins use method numbers 1 to 4. They count as tone mapping
                // only while EBlendingType.Adjust is above those numbers.
                get { return ProcessingMethod >= (int)EBlendingType.Adjust; }
            }

            public override string ToString()
            {
                return Name;
            }
        }

        /// <summary>
        /// These match the order in which InitializePresets adds filter items. The fusion item,
        /// index 2, only exists when FusionPresetsEnabled, and FillPresets tests it as any index
        /// above FilterToneMapping.
        /// </summary>
        private const int FilterAll = 0;
        private const int FilterToneMapping = 1;

        private readonly Label lblFilter;
        private readonly KComboBox cbxFilter;
        private readonly KComboBox cbxPresets;
        private readonly List<string> ignoredNames = new List<string>();
        /// <summary>
        /// Holds the last name given to SelectedName, even if that name was not listed then.
        /// FillPresets falls back to it when nothing is selected, so the name gets chosen once it
        /// appears.
        /// </summary>
        private string pendingName;

        public BatchPresetControl()
        {
            lblFilter = new Label();
            lblFilter.AutoSize = true;
            lblFilter.Location = new Point(0, 4);
            cbxFilter = new KComboBox();
            cbxFilter.Bounds = new Rectangle(60, 0, 138, 22);
            cbxPresets = new KComboBox();
            cbxPresets.Bounds = new Rectangle(0, 26, 198, 22);
            Controls.AddRange(new Control[] { lblFilter, cbxFilter, cbxPresets });
            cbxFilter.SelectedIndexChanged += FilterChanged;
            // The filter combo reads this only in InitializePresets, while every FillPresets reads
            // it again.
            FusionPresetsEnabled = true;
            Size = new Size(200, 50);
        }

        public Label LabelFilterPresets
        {
            get { return lblFilter; }
        }

        public KComboBox ComboBoxFilterPresets
        {
            get { return cbxFilter; }
        }

        public KComboBox ComboBoxPresetsList
        {
            get { return cbxPresets; }
        }

        public Size PresetComboSize
        {
            get { return cbxPresets.Size; }
            set { cbxPresets.Size = value; }
        }

        public Point FilterPresetsComboBoxLocation
        {
            get { return cbxFilter.Location; }
            set { cbxFilter.Location = value; }
        }

        /// <summary>
        /// A first entry asks the user to choose a preset.
        /// </summary>
        public bool AddSelectOneItem { get; set; }

        public bool FusionPresetsEnabled { get; set; }

        public PresetMenuItem SelectedMenuItem
        {
            get { return cbxPresets.SelectedItem as PresetMenuItem; }
        }

        /// <summary>
        /// The preset's file; null for a built-in preset.
        /// </summary>
        public string SelectedFileName
        {
            get
            {
                PresetMenuItem item = SelectedMenuItem;
                return item != null && !item.IsBuiltin ? item.FileName : null;
            }
        }

        public XmpSettings SelectedPreset
        {
            get
            {
                PresetMenuItem item = SelectedMenuItem;
                // Unlike SelectedFileName, this passes FileName for built-ins too, so
                // GetSettingsForFile receives a "*N" or display-text value rather than a path.
                return item != null ? XmpSettings.GetSettingsForFile(item.FileName) : null;
            }
        }

        /// <summary>
        /// The name shown; setting it chooses the entry of that name, if listed.
        /// </summary>
        public string SelectedName
        {
            // When AddSelectOneItem is set and the first entry is chosen, this returns that prompt
            // text, because it is a plain string.
            get { return cbxPresets.SelectedItem != null ? cbxPresets.SelectedItem.ToString() : null; }
            set
            {
                pendingName = value;
                SelectByName(value);
            }
        }

        public void AddToIgnoredList(string name)
        {
            // The name is not added twice. The list is rebuilt at once, which also happens before
            // InitializePresets has run.
            if (!ignoredNames.Contains(name))
                ignoredNames.Add(name);
            FillPresets();
        }

        public void RemoveFromIgnoredList(string name)
        {
            ignoredNames.Remove(name);
            FillPresets();
        }

        public void ClearIgnoredList()
        {
            ignoredNames.Clear();
            FillPresets();
        }

        /// <summary>
        /// Fills the filter and the preset lists.
        /// </summary>
        public void InitializePresets()
        {
            // Detaching the handler keeps the filter edits from rebuilding the list several times;
            // one FillPresets runs at the end instead.
            cbxFilter.SelectedIndexChanged -= FilterChanged;
            cbxFilter.Items.Clear();
            cbxFilter.Items.Add("All");
            cbxFilter.Items.Add(LocalText.TextMethodNamesTM);
            if (FusionPresetsEnabled)
                cbxFilter.Items.Add(LocalText.TextMethodNamesFusion);
            cbxFilter.SelectedIndex = FilterAll;
            cbxFilter.SelectedIndexChanged += FilterChanged;
            FillPresets();
        }

        private IEnumerable<PresetMenuItem> AllPresets()
        {
            string[] toneMappingNames =
            {
                LocalText.TextMethodNameDetailsEnhancer, LocalText.TextMethodNameToneCompressor,
                LocalText.TextMethodNameContrastOptimizer, LocalText.TextMethodNameToneBalancer,
            };
            // Built-in tone-mapping entries get method numbers 1 to 4 in array order, with file
            // names "*1" to "*4".
            for (int method = 1; method <= toneMappingNames.Length; method++)
                yield return new PresetMenuItem(toneMappingNames[method - 1], "*" + method, true, method);
            if (FusionPresetsEnabled)
            {
                yield return new PresetMenuItem(LocalText.TextMethodNameBlendingAdjust, "*" + (int)EBlendingType.Adjust, true, (int)EBlendingType.Adjust);
                yield return new PresetMenuItem(LocalText.TextMethodNameBlendingRealistic, "*" + (int)EBlendingType.Realistic, true, (int)EBlendingType.Realistic);
                yield return new PresetMenuItem(LocalText.TextMethodNameBlendingIntensive, "*" + (int)EBlendingType.Intensive, true, (int)EBlendingType.Intensive);
                // Average and Auto use their display text as FileName rather than "*" plus a
                // number.
                yield return new PresetMenuItem(LocalText.TextTxtAve, LocalText.TextTxtAve, true, (int)EBlendingType.Average);
                yield return new PresetMenuItem(LocalText.TextPresetThumbnailsFusionAuto, LocalText.TextPresetThumbnailsFusionAuto, true, (int)EBlendingType.Auto);
            }

            string folder = RegistryAccess.XmpSettingsPath;
            if (!Directory.Exists(folder))
                yield break;
            // Files are searched in sub-folders too and sorted by full path, current culture,
            // ignoring case. Files without settings are skipped. Two files with the same name in
            // different folders show the same name, and SelectByName picks the first.
            string[] files = Directory.GetFiles(folder, "*.xmp", SearchOption.AllDirectories);
            Array.Sort(files, StringComparer.CurrentCultureIgnoreCase);
            foreach (string file in files)
            {
                XmpSettings settings = XmpSettings.GetSettingsForFile(file);
                if (settings != null)
                    yield return new PresetMenuItem(Path.GetFileNameWithoutExtension(file), file, false, settings.MethodNumber);
            }
        }

        private void FillPresets()
        {
            // The selection is read before Items.Clear drops it, so a rebuild keeps the same entry
            // when it survives the filter.
            string selected = SelectedName ?? pendingName;
            cbxPresets.Items.Clear();
            if (AddSelectOneItem)
                cbxPresets.Items.Add(LocalText.TextBatchSelectOnePresetItem);
            foreach (PresetMenuItem item in AllPresets())
            {
                if (ignoredNames.Contains(item.Name))
                    continue;
                // Filter 0 keeps everything, 1 keeps only tone mapping, and 2 keeps only fusion.
                // The FusionPresetsEnabled test drops fusion files from the folder, because
                // AllPresets gates only the built-in fusion entries.
                if (cbxFilter.SelectedIndex == FilterToneMapping && item.IsFusion)
                    continue;
                if (cbxFilter.SelectedIndex > FilterToneMapping && !item.IsFusion)
                    continue;
                if (item.IsFusion && !FusionPresetsEnabled)
                    continue;
                cbxPresets.Items.Add(item);
            }
            SelectByName(selected);
        }

        private void SelectByName(string name)
        {
            for (int i = 0; i < cbxPresets.Items.Count; i++)
            {
                // Matches exact, case-sensitive display text and takes the first hit.
                if (cbxPresets.Items[i].ToString() == name)
                {
                    cbxPresets.SelectedIndex = i;
                    return;
                }
            }
            // With no match, an existing selection stays; otherwise the first entry is chosen,
            // which is the prompt when AddSelectOneItem is set.
            if (cbxPresets.SelectedIndex < 0 && cbxPresets.Items.Count > 0)
                cbxPresets.SelectedIndex = 0;
        }

        private void FilterChanged(object sender, EventArgs e)
        {
            FillPresets();
        }
    }
}
