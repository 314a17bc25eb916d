/*
 * Shows a strip of preset thumbnails and lets a click on one make its settings current.
 * RefreshPresets rebuilds one PresetBox per preset, either from the built-in method entries or
 * from the .xmp files of the user's presets folder or a chosen subfolder.
 * StartCalcThumbnailsThread then renders each box's settings on a background thread and hands each
 * finished bitmap back to the window's thread through BeginInvoke. InitControls has to run first,
 * because nothing renders without a mapper or a small blender. Orientation and the zoom toggle set
 * the strip's thickness, and DockedBounds uses that thickness to place the strip against the main
 * window's client area.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using AldeFen;
using AldeFen.Processing;
using AldeFen.Processing.Settings;
using Quarevel.Misc;
using Quarevel.Utils;
using ZaltaNix;

namespace Quarevel.Forms.ToneMapping
{
    /// <summary>
    /// The strip of preset thumbnails beside the preview: each preset (the built-in defaults of
    /// each method, or the user's .xmp presets, one folder a category) is shown rendered on a small
    /// copy of the image, rendered on a worker thread with the controller's preset mapper and
    /// blenders. A click on a thumbnail makes its settings the current ones (SettingsChanged). The
    /// strip lies vertically or horizontally and docks to the main window's client area.
    /// </summary>
    public class PresetThumbnails : QuarevelForm
    {
        /// <summary>
        /// Values of currentTab; the constructor's initialTab is expected to be one of them.
        /// </summary>
        private const int TabBuiltin = 0;
        private const int TabUser = 1;
        /// <summary>
        /// BarHeight is the row height of the tab buttons and of the category box, LabelHeight the
        /// name line under each thumbnail, and BoxMargin both a box's inner border and its spacing
        /// in the panel.
        /// </summary>
        private const int BarHeight = 30;
        private const int LabelHeight = 18;
        private const int BoxMargin = 4;

        /// <summary>
        /// The methods whose default presets the built-in tab lists, in this order; the fusion ones
        /// are added only when toneMappingOnly is false. Each becomes a "*" entry that is passed to
        /// XmpSettings.GetSettingsForFile like a file name.
        /// </summary>
        private static readonly EBlendingType[] ToneMappingBuiltins = { EBlendingType.DETAIL_ENHANCER, (EBlendingType)EToneMappingMethod.ToneCompressor, EBlendingType.TONE_BALANCER, EBlendingType.CONTRAST_OPTIMIZER };
        private static readonly EBlendingType[] FusionBuiltins = { EBlendingType.Realistic, EBlendingType.Intensive, EBlendingType.Adjust, EBlendingType.Auto };

        private readonly bool toneMappingOnly;
        private readonly KButton btnBuiltin;
        private readonly KButton btnUser;
        private readonly KComboBox cbxCategory;
        private readonly KButton btnZoom;
        private readonly FlowLayoutPanel pnlThumbs;
        private readonly List<PresetBox> boxes = new List<PresetBox>();
        /// <summary>
        /// Held for the whole of each render, as the shared mapper and blenders keep the settings
        /// last applied to them.
        /// </summary>
        private readonly object renderLock = new object();
        private ToneMapper mapper;
        private Blender blender;
        private Blender blenderSmall;
        private Thread calcThread;
        /// <summary>
        /// Set by StopCalcThumbnailsThread and polled by the worker between thumbnails; volatile so
        /// the worker sees the change without a lock.
        /// </summary>
        private volatile bool stopCalc;
        private FileSystemWatcher watcher;
        private int currentTab;
        private bool showCategories;
        /// <summary>
        /// Edge of the square a thumbnail is fitted in: 120, or 180 after the zoom button.
        /// </summary>
        private int thumbSize = 120;
        private bool isVertical = true;
        /// <summary>
        /// Kept so the parameterless SetDockedWindowPosition can dock against the last known
        /// settings window.
        /// </summary>
        private Rectangle settingsBounds;
        private SettingsDockType settingsDockType = SettingsDockType.Left;
        /// <summary>
        /// Cleared on every rebuild and found again by file name, so the frame survives a refresh.
        /// </summary>
        private PresetBox selectedBox;
        /// <summary>
        /// What the last click handed out, taken from the box through GetCopy and given the
        /// preset's name.
        /// </summary>
        private XmpSettings currentSettings;

        public event EventHandler SettingsChanged;
        public event EventHandler HorizontalPresetThumbnailsSizeChanged;
        public event EventHandler ZoomClicked;
        public event EventHandler ThumbnailsSizeChanged;
        public event EventHandler PresetTabChanged;
        public event EventHandler PresetCategoryChanged;
        public event QuarevelEvents.BeforeSettingsChangedHandler BeforePresetChanged;

        /// <param name="toneMappingOnly">Only tone-mapping presets (a single image: no fusion).</param>
        /// <param name="area">The part of the main window (screen coordinates) the strip starts in.</param>
        /// <param name="settingsBounds">Bounds of the settings window, which the strip docks beside.</param>
        /// <param name="initialTab">0 shows the built-in presets, 1 the user's.</param>
        public PresetThumbnails(bool toneMappingOnly, Rectangle area, Rectangle settingsBounds, int initialTab, EHdrDocumentType docType)
        {
            this.toneMappingOnly = toneMappingOnly;
            this.settingsBounds = settingsBounds;
            currentTab = initialTab;
            Name = "PresetThumbnails";
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            StartPosition = FormStartPosition.Manual;
            BackColor = QuarevelConstants.ColorBackDark;

            btnBuiltin = NewTabButton(LocalText.TextPresetThumbnailsBuiltin, TabBuiltin);
            btnUser = NewTabButton(LocalText.TextPresetThumbnailsUser, TabUser);
            cbxCategory = new KComboBox();
            cbxCategory.DropDownStyle = ComboBoxStyle.DropDownList;
            cbxCategory.SelectedIndexChanged += CategoryChanged;
            btnZoom = new KButton();
            btnZoom.Text = "+";
            btnZoom.Click += ZoomButtonClicked;
            pnlThumbs = new FlowLayoutPanel();
            pnlThumbs.AutoScroll = true;
            pnlThumbs.WrapContents = false;
            pnlThumbs.BackColor = QuarevelConstants.ColorBackDark;
            Controls.AddRange(new Control[] { btnBuiltin, btnUser, cbxCategory, btnZoom, pnlThumbs });

            // Starts at the right edge of area, one strip thick and at least 200 pixels tall.
            // Example: area right at 1000 and a thickness of 153 put the strip at x 847.
            Bounds = new Rectangle(area.Right - DefaultThickness, area.Top, DefaultThickness, Math.Max(area.Height, 200));
            SetOrientation();
        }

        public XmpSettings CurrentSettings
        {
            get { return currentSettings; }
        }

        /// <summary>Name of the chosen preset while the settings are still its own, else null.</summary>
        public string CurrentPresetName
        {
            get { return selectedBox != null ? selectedBox.PresetName : null; }
        }

        public bool IsVertical
        {
            get { return isVertical; }
        }

        public bool IsOrientationSet { get; set; }

        /// <summary>The next docking gives the strip its default thickness again.</summary>
        public bool FitPreview { get; set; }

        /// <summary>Whether preset files added, changed or removed on disk refresh the strip.</summary>
        public bool ListenToFileSystemChanges
        {
            get { return watcher != null && watcher.EnableRaisingEvents; }
            set
            {
                // The watcher is made once, and only if the presets folder exists at that moment;
                // afterwards only EnableRaisingEvents is switched.
                if (value && watcher == null && Directory.Exists(RegistryAccess.XmpSettingsPath))
                {
                    watcher = new FileSystemWatcher(RegistryAccess.XmpSettingsPath, "*.xmp");
                    watcher.IncludeSubdirectories = true;
                    // SynchronizingObject makes the handlers run on the window's thread, where
                    // RefreshPresets may touch the controls.
                    watcher.SynchronizingObject = this;
                    // Any create, change, delete or rename of an .xmp anywhere below the folder
                    // rebuilds the whole list; Renamed needs its own lambda because its handler
                    // type differs.
                    FileSystemEventHandler refresh = (sender, e) => RefreshPresets();
                    watcher.Created += refresh;
                    watcher.Changed += refresh;
                    watcher.Deleted += refresh;
                    watcher.Renamed += (sender, e) => RefreshPresets();
                }
                if (watcher != null)
                    watcher.EnableRaisingEvents = value;
            }
        }

        private int DefaultThickness
        {
            // A thumbnail with its box margins, the scrollbar and 8 pixels of slack, plus the tab
            // bar and name line when the strip is horizontal. Example: vertical at 120 with a
            // 17-pixel scrollbar gives 120+8+17+8 = 153, and horizontal adds 30+18 for 201.
            get { return thumbSize + 2 * BoxMargin + SystemInformation.VerticalScrollBarWidth + (isVertical ? 0 : BarHeight + LabelHeight) + 8; }
        }

        #region Presets and thumbnails

        /// <summary>
        /// Hides the base class's member of the same name and hands the form to
        /// QuarevelWindowManager.
        /// </summary>
        public new void AttachToParent()
        {
            QuarevelWindowManager.AttachForm(this);
        }

        /// <summary>
        /// Takes the processors the thumbnails are rendered with, lists the presets and renders
        /// them. reset renders them again for a new image (the next set of a batch).
        /// </summary>
        public void InitControls(ToneMapper presetMapper, Blender presetBlender, Blender presetBlenderSmall, bool reset = false)
        {
            // The worker reads mapper and the blenders for every thumbnail, so it is stopped
            // before they are swapped.
            StopCalcThumbnailsThread();
            mapper = presetMapper;
            blender = presetBlender;
            blenderSmall = presetBlenderSmall;
            // With boxes already listed and no reset, only the thumbnails are rendered again with
            // the new processors.
            if (reset || boxes.Count == 0)
                RefreshPresets();
            else
                StartCalcThumbnailsThread();
            // From here on, changes on disk rebuild the list.
            ListenToFileSystemChanges = true;
        }

        /// <summary>Lists the presets of the current tab and category again and renders them.</summary>
        public void RefreshPresets()
        {
            // The worker renders from a snapshot of the boxes, so it is stopped before they are
            // disposed.
            StopCalcThumbnailsThread();
            FillCategories();
            // The chosen preset is remembered by file name and framed again if the same file is
            // listed after the rebuild.
            string selectedName = selectedBox != null ? selectedBox.FileName : null;
            pnlThumbs.SuspendLayout();
            foreach (PresetBox box in boxes)
                box.Dispose();
            boxes.Clear();
            pnlThumbs.Controls.Clear();
            selectedBox = null;
            foreach (string fileName in ListPresetFiles())
            {
                XmpSettings settings = XmpSettings.GetSettingsForFile(fileName);
                // Entries that give no settings are skipped, as are non-tone-mapping presets when
                // only tone mapping is allowed.
                if (settings == null || (toneMappingOnly && !(settings is ToneMappingSettings)))
                    continue;
                // Built-in entries are named by their method, user files by their file name
                // without extension.
                string name = fileName.StartsWith("*") ? LocalText.GetMethodName((EBlendingType)settings.MethodNumber) : Path.GetFileNameWithoutExtension(fileName);
                PresetBox box = new PresetBox(fileName, name, settings, thumbSize);
                box.Click += BoxClicked;
                boxes.Add(box);
                pnlThumbs.Controls.Add(box);
                if (fileName == selectedName)
                    Select(box);
            }
            pnlThumbs.ResumeLayout();
            StartCalcThumbnailsThread();
        }

        /// <summary>
        /// Built-in entries keep the fixed order of the arrays. User files come from the presets
        /// folder at category index 0, else from the chosen subfolder, and are sorted by name
        /// ignoring case.
        /// </summary>
        private IEnumerable<string> ListPresetFiles()
        {
            List<string> files = new List<string>();
            if (currentTab == TabBuiltin)
            {
                foreach (EBlendingType method in ToneMappingBuiltins)
                    files.Add("*" + (int)method);
                if (!toneMappingOnly)
                    foreach (EBlendingType method in FusionBuiltins)
                        files.Add("*" + (int)method);
                return files;
            }
            string folder = RegistryAccess.XmpSettingsPath;
            if (cbxCategory.SelectedIndex > 0)
                folder = Path.Combine(folder, (string)cbxCategory.SelectedItem);
            if (Directory.Exists(folder))
                files.AddRange(Directory.GetFiles(folder, "*.xmp"));
            files.Sort(StringComparer.CurrentCultureIgnoreCase);
            return files;
        }

        /// <summary>The user's presets folder and each of its subfolders are the categories.</summary>
        private void FillCategories()
        {
            // The handler is taken off while the items are rebuilt, since clearing and reselecting
            // would otherwise run RefreshPresets from inside RefreshPresets.
            object selected = cbxCategory.SelectedItem;
            cbxCategory.SelectedIndexChanged -= CategoryChanged;
            cbxCategory.Items.Clear();
            // Entry 0 stands for the presets folder itself; the trailing separator is trimmed so
            // GetFileName yields the folder's own name.
            cbxCategory.Items.Add(Path.GetFileName(RegistryAccess.XmpSettingsPath.TrimEnd(Path.DirectorySeparatorChar)));
            if (Directory.Exists(RegistryAccess.XmpSettingsPath))
                foreach (string dir in Directory.GetDirectories(RegistryAccess.XmpSettingsPath))
                    cbxCategory.Items.Add(Path.GetFileName(dir));
            // The previous category is kept by name. If it has gone, IndexOf gives -1 and Math.Max
            // falls back to 0, the top folder.
            int index = selected != null ? cbxCategory.Items.IndexOf(selected) : 0;
            cbxCategory.SelectedIndex = Math.Max(0, index);
            cbxCategory.SelectedIndexChanged += CategoryChanged;
            // Categories are shown only on the user tab; showCategories tells UpdateControlsSize
            // to make room for the box.
            showCategories = cbxCategory.Visible = currentTab == TabUser;
        }

        private void StartCalcThumbnailsThread()
        {
            // Nothing renders until InitControls has given a mapper or a small blender.
            if (mapper == null && blenderSmall == null)
                return;
            stopCalc = false;
            // A snapshot, so the worker is unaffected by boxes being cleared or added on the
            // window's thread.
            PresetBox[] toRender = boxes.ToArray();
            calcThread = new Thread(() =>
            {
                foreach (PresetBox box in toRender)
                {
                    // stopCalc is checked before and after each render, as a render can take long;
                    // a bitmap made after a stop is disposed instead of shown.
                    if (stopCalc)
                        return;
                    Bitmap thumb = RenderThumbnail(box.Settings);
                    // A failed render leaves that box without a picture and moves on to the next.
                    if (thumb == null)
                        continue;
                    if (stopCalc || IsDisposed)
                    {
                        thumb.Dispose();
                        return;
                    }
                    // Controls are touched only on their own thread. BeginInvoke queues the call
                    // without waiting, so the Join in StopCalcThumbnailsThread does not wait on
                    // the window's thread.
                    BeginInvoke((MethodInvoker)delegate { box.SetThumbnail(thumb); });
                }
            });
            // A background thread does not keep the process alive on exit.
            calcThread.IsBackground = true;
            calcThread.Name = "Preset thumbnails";
            calcThread.Start();
        }

        public void StopCalcThumbnailsThread()
        {
            stopCalc = true;
            // Waits for the worker to finish its current thumbnail; the thread check keeps the
            // worker from joining itself.
            if (calcThread != null && calcThread.IsAlive && Thread.CurrentThread != calcThread)
                calcThread.Join();
            calcThread = null;
        }

        /// <summary>The preview image rendered with settings, reduced to the thumbnail size; null on failure.</summary>
        private Bitmap RenderThumbnail(XmpSettings settings)
        {
            lock (renderLock)
            {
                try
                {
                    PhotoProcessor processor;
                    if (settings is BlendingSettings)
                    {
                        // Blending presets use the full blender only for the large size, else the
                        // small one. Example: thumbSize 120 picks blenderSmall, and 180 picks
                        // blender when it exists.
                        processor = thumbSize > 150 && blender != null ? blender : blenderSmall;
                        if (processor == null)
                            return null;
                        ((XmpSettings)((Blender)processor).CurrentSettings).ApplySettings(settings);
                    }
                    else
                    {
                        // Tone-mapping presets run through the shared mapper after its settings
                        // are overwritten with the preset's.
                        if (mapper == null)
                            return null;
                        mapper.CurrentSettings.ApplySettings(settings);
                        mapper.HasSameParams = false;
                        processor = mapper;
                    }
                    // A failed run, no output, or any exception gives null; exceptions are traced.
                    if (!processor.ExecuteProcess() || processor.OutputPhoto == null)
                        return null;
                    // The full-size bitmap is disposed once the reduced copy is made.
                    using (Bitmap full = processor.OutputPhoto.GetAsBitmap())
                    {
                        Size size = QuarevelLib.GetProportionalSize(full.Size, thumbSize);
                        return new Bitmap(full, size);
                    }
                }
                catch (Exception ex)
                {
                    MiscUtils.TraceMsg("Preset thumbnail failed: {0}", ex);
                    return null;
                }
            }
        }

        #endregion

        #region Choosing a preset

        private void BoxClicked(object sender, EventArgs e)
        {
            ChoosePreset((PresetBox)sender);
        }

        private void ChoosePreset(PresetBox box)
        {
            // Any BeforePresetChanged handler can veto by setting Cancel, and then neither the
            // frame nor the settings change.
            if (BeforePresetChanged != null)
            {
                BeforeSettingsChangedEventArgs args = new BeforeSettingsChangedEventArgs();
                args.EventType = SettingsChangedType.Preset;
                BeforePresetChanged(this, args);
                if (args.Cancel)
                    return;
            }
            currentSettings = box.Settings.GetCopy();
            currentSettings.PresetName = box.PresetName;
            Select(box);
            if (SettingsChanged != null)
                SettingsChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Unframes the old box, frames the new one and scrolls it into view; null only clears the
        /// frame.
        /// </summary>
        private void Select(PresetBox box)
        {
            if (selectedBox != null)
                selectedBox.Selected = false;
            selectedBox = box;
            if (box != null)
            {
                box.Selected = true;
                pnlThumbs.ScrollControlIntoView(box);
            }
        }

        /// <summary>Marks the thumbnail whose preset has settings, or none; on the window's thread, as the controller calls in from its preview thread.</summary>
        public void SetSelectedBox(XmpSettings settings)
        {
            if (IsHandleCreated && InvokeRequired)
                BeginInvoke((MethodInvoker)delegate { Select(FindBox(settings)); });
            else
                Select(FindBox(settings));
        }

        /// <summary>
        /// A box matches when its method number and its settings equal the given ones. The first
        /// match wins, so of two identical presets the earlier one is always found.
        /// </summary>
        private PresetBox FindBox(XmpSettings settings)
        {
            if (settings == null)
                return null;
            foreach (PresetBox box in boxes)
                if (box.Settings.MethodNumber == settings.MethodNumber && box.Settings.Equals(settings))
                    return box;
            return null;
        }

        /// <summary>The listed preset with these settings, or null.</summary>
        public XmpSettings GetMatchingPreset(XmpSettings settings)
        {
            PresetBox box = FindBox(settings);
            return box != null ? box.Settings : null;
        }

        public bool IsPresetInList(XmpSettings settings)
        {
            return FindBox(settings) != null;
        }

        /// <summary>The arrow keys choose the previous or next preset.</summary>
        public void TreatKeyDown(KeyEventArgs e)
        {
            if (boxes.Count == 0 || !pnlThumbs.Enabled)
                return;
            // Left and Up step back, Right and Down forward; any other key is left unhandled.
            int step = (e.KeyCode == Keys.Left || e.KeyCode == Keys.Up) ? -1 : (e.KeyCode == Keys.Right || e.KeyCode == Keys.Down) ? 1 : 0;
            if (step == 0)
                return;
            // With nothing chosen, the start lies just outside the list, so the first step lands
            // on an end: forward from -1 gives 0, and back from Count gives the last box. Past
            // either end nothing happens and the key stays unhandled.
            int index = selectedBox == null ? (step > 0 ? -1 : boxes.Count) : boxes.IndexOf(selectedBox);
            index += step;
            if (index >= 0 && index < boxes.Count)
            {
                ChoosePreset(boxes[index]);
                e.Handled = true;
            }
        }

        public void HandleMouseWheel(MouseEventArgs e)
        {
            // AutoScrollPosition reads back negative, so it is negated before being set again. One
            // wheel notch toward the user (Delta -120) scrolls 60 pixels down or right along the
            // strip.
            Point pos = pnlThumbs.AutoScrollPosition;
            int delta = -e.Delta / 2;
            pnlThumbs.AutoScrollPosition = isVertical ? new Point(-pos.X, -pos.Y + delta) : new Point(-pos.X + delta, -pos.Y);
        }

        public void SetControlsEnability(bool enableButtons)
        {
            // The zoom button stays usable.
            pnlThumbs.Enabled = btnBuiltin.Enabled = btnUser.Enabled = cbxCategory.Enabled = enableButtons;
        }

        public void SettingsSaving(object sender, EventArgs e)
        {
            // Changes on disk are ignored while settings are being saved, and listened to again if
            // the save is cancelled.
            ListenToFileSystemChanges = false;
        }

        public void SettingsSavingCancelled(object sender, EventArgs e)
        {
            ListenToFileSystemChanges = true;
        }

        private KButton NewTabButton(string text, int tab)
        {
            KButton button = new KButton();
            button.Text = text;
            button.Click += (sender, e) =>
            {
                // A click on the tab already shown does nothing. Otherwise the list is rebuilt,
                // which also shows or hides the category box, and the layout is redone to fit.
                if (currentTab == tab)
                    return;
                currentTab = tab;
                RefreshPresets();
                UpdateControlsSize();
                if (PresetTabChanged != null)
                    PresetTabChanged(this, EventArgs.Empty);
            };
            return button;
        }

        private void CategoryChanged(object sender, EventArgs e)
        {
            RefreshPresets();
            if (PresetCategoryChanged != null)
                PresetCategoryChanged(this, EventArgs.Empty);
        }

        private void ZoomButtonClicked(object sender, EventArgs e)
        {
            // Toggles between 120 and 180, with the button showing + to grow and - to shrink.
            // FitPreview makes the next docking take the new thickness, and the list is rebuilt
            // because boxes are sized when they are made.
            thumbSize = thumbSize == 120 ? 180 : 120;
            btnZoom.Text = thumbSize == 120 ? "+" : "-";
            if (ZoomClicked != null)
                ZoomClicked(this, EventArgs.Empty);
            FitPreview = true;
            SetOrientation();
            SetDockedWindowPosition();
            RefreshPresets();
            if (ThumbnailsSizeChanged != null)
                ThumbnailsSizeChanged(this, EventArgs.Empty);
        }

        #endregion

        #region Orientation, docking and layout

        /// <summary>Turns the strip between vertical and horizontal and docks it again.</summary>
        public void ToggleOrientation()
        {
            ToggleOrientationInitial();
            FitPreview = true;
            SetOrientation();
            SetDockedWindowPosition();
            if (ThumbnailsSizeChanged != null)
                ThumbnailsSizeChanged(this, EventArgs.Empty);
        }

        /// <summary>Turns the strip before it is first shown; FinishOrientation lays it out.</summary>
        public void ToggleOrientationInitial()
        {
            isVertical = !isVertical;
            IsOrientationSet = true;
        }

        public void FinishOrientation()
        {
            FitPreview = true;
            SetOrientation();
        }

        /// <summary>Lays the thumbnails out along the strip's orientation.</summary>
        public void SetOrientation()
        {
            pnlThumbs.FlowDirection = isVertical ? FlowDirection.TopDown : FlowDirection.LeftToRight;
            // The strip may not shrink below its default thickness across, nor below 200 pixels
            // along.
            MinimumSize = isVertical ? new Size(DefaultThickness, 200) : new Size(200, DefaultThickness);
            // The thickness snaps to the default only when FitPreview is set; the length is kept.
            if (FitPreview)
                Size = isVertical ? new Size(DefaultThickness, Height) : new Size(Width, DefaultThickness);
            UpdateControlsSize();
        }

        public void SetSettingsDockType(SettingsDockType dockType)
        {
            settingsDockType = dockType;
        }

        public void SetDockedWindowPosition()
        {
            // Docks against the owner's bounds, or its own when it has no owner.
            Rectangle preview = Owner != null ? Owner.Bounds : Bounds;
            SetDockedWindowPosition(preview, settingsBounds, settingsDockType);
        }

        public void SetDockedWindowPosition(Rectangle previewBounds, Rectangle settingsBounds, SettingsDockType dockType)
        {
            this.settingsBounds = settingsBounds;
            settingsDockType = dockType;
            Bounds = DockedBounds(previewBounds, settingsBounds, dockType);
            // FitPreview holds for one docking only; after it, the user's own size is kept.
            FitPreview = false;
        }

        /// <summary>
        /// Where the strip docks, in screen coordinates: a vertical strip along the main window's
        /// client edge away from the docked settings, a horizontal one along its bottom, beside
        /// the settings.
        /// </summary>
        public Rectangle DockedBounds(Rectangle previewBounds, Rectangle settingsBounds, SettingsDockType dockType)
        {
            Rectangle client = MainForm.Instance.RealClientRectangle;
            if (isVertical)
            {
                // Vertical: the full client height, on the right edge unless the settings dock
                // right, then on the left. Example: client 0–1600, width 153 and settings docked
                // left give x 1447.
                int width = FitPreview ? DefaultThickness : Width;
                int x = dockType == SettingsDockType.Right ? client.Left : client.Right - width;
                return new Rectangle(x, client.Top, width, client.Height);
            }
            // Horizontal: along the bottom, between the client edge and the settings window on its
            // docking side, never narrower than the minimum width. Example: client 0–1600 with
            // settings docked left and ending at 300 gives left 300 and width 1300.
            int height = FitPreview ? DefaultThickness : Height;
            int left = dockType == SettingsDockType.Left ? Math.Max(client.Left, settingsBounds.Right) : client.Left;
            int right = dockType == SettingsDockType.Right ? Math.Min(client.Right, settingsBounds.Left) : client.Right;
            return new Rectangle(left, client.Bottom - height, Math.Max(right - left, MinimumSize.Width), height);
        }

        /// <summary>The width the strip takes beside the preview: 0 when it lies horizontally.</summary>
        public int GetPresetsWindowWidth()
        {
            return isVertical && Visible ? Width : 0;
        }

        /// <summary>Fits the tab bar and the thumbnails to the window, or to the panel holding them.</summary>
        public void UpdateControlsSize()
        {
            // Setting form properties in the constructor can raise OnSizeChanged before pnlThumbs
            // exists.
            if (pnlThumbs == null)
                return;
            Control host = pnlThumbs.Parent ?? this;
            Size size = host.ClientSize;
            // Two equal tab buttons share the width left of a 40-pixel zoom area, each at least 40
            // wide. Example: 200 wide gives tabWidth 80, with tabs at x 2 and 80 and zoom at 164.
            int tabWidth = Math.Max(40, (size.Width - 40) / 2);
            btnBuiltin.SetBounds(2, 2, tabWidth - 4, BarHeight - 4);
            btnUser.SetBounds(tabWidth, 2, tabWidth - 4, BarHeight - 4);
            btnZoom.SetBounds(size.Width - 36, 2, 32, BarHeight - 4);
            int top = BarHeight;
            if (showCategories)
            {
                cbxCategory.SetBounds(2, top, size.Width - 4, BarHeight - 4);
                top += BarHeight;
            }
            pnlThumbs.SetBounds(0, top, size.Width, Math.Max(0, size.Height - top));
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            UpdateControlsSize();
            if (!isVertical && HorizontalPresetThumbnailsSizeChanged != null)
                HorizontalPresetThumbnailsSizeChanged(this, EventArgs.Empty);
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The worker is joined before the watcher and the controls go, so no render ends
                // on a disposed form.
                StopCalcThumbnailsThread();
                if (watcher != null)
                    watcher.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>One preset: its thumbnail with its name below, framed while it is chosen.</summary>
        private class PresetBox : Control
        {
            private Bitmap thumbnail;
            private bool selected;

            public PresetBox(string fileName, string presetName, XmpSettings settings, int thumbSize)
            {
                FileName = fileName;
                PresetName = presetName;
                Settings = settings;
                // Room for the thumbnail square and its name line inside a BoxMargin border.
                // Example: 120 gives a box of 128 x 146.
                Size = new Size(thumbSize + 2 * BoxMargin, thumbSize + LabelHeight + 2 * BoxMargin);
                Margin = new Padding(BoxMargin);
                ForeColor = QuarevelConstants.ColorForeLight2;
                Cursor = Cursors.Hand;
                // Painted entirely by OnPaint with double buffering, so setting a thumbnail does
                // not flicker.
                SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer, true);
            }

            public string FileName { get; private set; }

            public string PresetName { get; private set; }

            public XmpSettings Settings { get; private set; }

            public bool Selected
            {
                get { return selected; }
                set { selected = value; Invalidate(); }
            }

            /// <summary>
            /// Takes ownership of bitmap and disposes the one it replaces.
            /// </summary>
            public void SetThumbnail(Bitmap bitmap)
            {
                if (thumbnail != null)
                    thumbnail.Dispose();
                thumbnail = bitmap;
                Invalidate();
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                e.Graphics.Clear(Parent != null ? Parent.BackColor : BackColor);
                // The square above the name line, inside the margin.
                Rectangle image = new Rectangle(BoxMargin, BoxMargin, Width - 2 * BoxMargin, Height - LabelHeight - 2 * BoxMargin);
                if (thumbnail != null)
                {
                    // The thumbnail is centred in that square. Example: a 128x146 box gives a
                    // 120x120 square at (4,4), and a 120x80 thumbnail is drawn at (4,24).
                    Rectangle fit = new Rectangle(image.X + (image.Width - thumbnail.Width) / 2, image.Y + (image.Height - thumbnail.Height) / 2, thumbnail.Width, thumbnail.Height);
                    e.Graphics.DrawImage(thumbnail, fit);
                }
                if (selected)
                    using (Pen pen = new Pen(QuarevelConstants.ColorForeLight, 2))
                        e.Graphics.DrawRectangle(pen, 1, 1, Width - 2, Height - 2);
                // The name is centred and cut with an ellipsis when it is wider than the box.
                TextRenderer.DrawText(e.Graphics, PresetName, Font, new Rectangle(0, Height - LabelHeight - BoxMargin, Width, LabelHeight),
                    ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.EndEllipsis);
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing && thumbnail != null)
                    thumbnail.Dispose();
                base.Dispose(disposing);
            }
        }
    }
}
