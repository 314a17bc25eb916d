/*
 * Shows the detail-enhancer slider control in a tool window whose height follows that control. The
 * window also holds a preset selector, an optional use-XMP-file checkbox and an OK button. The
 * constructor trims the layout for single-file use, then records the gaps that SetFormSize keeps
 * whenever the slider control changes size. OnLoad widens and centers the sliders and starts a
 * watcher on the XMP settings folder; OnClosed stops it. Picking a preset pushes its values into
 * the sliders. Preset file events evict cached XMP parameters before updating the selector on the
 * UI thread.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Collections;
using System.IO;

using Quarevel.Forms.ToneMapping;
using ZaltaNix;
using ZaltaNix.ToneMapping;
using Quarevel.Utils;
using Quarevel.Misc;
using AldeFen.Processing.Settings;

namespace Quarevel.Forms.ToneMapping
{
    public class DetailEnhancerSettingsForm : QuarevelForm
    {
        /// <summary>
        /// The first two fields hold the gap from the slider control's bottom to the command panel
        /// and the height the form adds around the main panel. Both are measured by
        /// StoreControlsBelowDEControl and reapplied by SetFormSize.
        /// </summary>
        private int distFromDEControlToPanelCommand;
        private int formExtraHeight;
        private int formNominalHeight;
        private int roundedPanelMainNominalHeight;

        private DetailsEnhancerControl ctrlDE;
        private PresetControl ctrlPreset;
        private KButton btnOK;
        private RoundedPanel roundedPanelMain;
        private Panel panelCommand;
        private KCheckBox chkUseXMPFile;
        private Label lblPreset;
        private FileSystemWatcher presetsWatcher;

        private Container components = null;
        public DetailsEnhancerControl DetailsEnhancerUserControl
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return this.ctrlDE;
            }
        }
        public bool UseXMPFile
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return this.chkUseXMPFile.Checked;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                this.chkUseXMPFile.Checked = value;
            }
        }

        /// <summary>
        /// The controls below DE control.
        /// </summary>
        private ArrayList controlsBelowDEControl = new ArrayList();

        public DetailEnhancerSettingsForm(bool isSingleFile)
        {
            this.InitializeComponent();

            this.ctrlDE.DisclosureControlsForeColor = QuarevelConstants.ColorForeLight;

            // For a single file the checkbox is hidden. Its height, say 17 pixels, comes off the
            // command panel, the OK button's top and the form alike, so the button stays inside
            // the shorter panel.
            if (isSingleFile)
            {
                this.chkUseXMPFile.Visible = false;
                this.panelCommand.Height -= this.chkUseXMPFile.Height;
                this.btnOK.Top -= this.chkUseXMPFile.Height;
                this.btnOK.BringToFront();
                this.Size = new System.Drawing.Size(this.Width, this.Height - this.chkUseXMPFile.Height);
            }
            
            // Measured after the single-file trim so the stored gap and extra height match the
            // layout shown.
            this.StoreControlsBelowDEControl();

            this.ctrlPreset.AllowSave = false;
            this.ctrlPreset.AllowDelete = false;
            this.ctrlPreset.CurrentSetting.DefaultSticky = false;
            this.ctrlPreset.SettingsChanged += new QuarevelEvents.SettingsChangedHandler(PresetSettingsChanged);
            this.btnOK.LocationChanged += new EventHandler(this.btnOK_LocationChanged);

            this.FontChanged += new EventHandler(DetailEnhancerSettingsForm_FontChanged);

            // Add notification when the XMP preset files changes
            presetsWatcher = new FileSystemWatcher();
            presetsWatcher.Path = RegistryAccess.XmpSettingsPath;
            presetsWatcher.NotifyFilter = (NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.LastWrite | NotifyFilters.LastAccess);
            presetsWatcher.Filter = "*.xmp";
            presetsWatcher.Created += new FileSystemEventHandler(PresetFileCreated);
            presetsWatcher.Changed += new FileSystemEventHandler(PresetFileChanged);
            presetsWatcher.Deleted += new FileSystemEventHandler(PresetFileChanged);
            presetsWatcher.Renamed += new RenamedEventHandler(PresetFileChanged);
        }
        public DetailEnhancerSettingsForm()
            : this(false)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets the default.
        /// </summary>
        public void SetDefault()
        {
            this.ctrlPreset.SetDefault();
            this.ctrlDE.Reset();
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            this.presetsWatcher.EnableRaisingEvents = false;
        }

        protected override void OnLoad(EventArgs e)
        {
            //HACK: On some machine increasing the DPI to make the application appear bigger create
            //      scrolling on the Form, this gets rid of the scroll box
            if (GraphicsUtils.DpiRatioX > 1)
            {
                base.OnLoad(e);
            }

            this.SetToolTips();

            this.ctrlDE.ToolTipInstance.Active = false;

            // Widens the slider control to the default settings width and sets each associated
            // slider to the default slider size at x 0. With width 300 and sliders 260, deltaLeft
            // is 20, and every direct child of the slider control is placed 20 pixels in.
            int width = SettingsAdjustmentsForm.DefaultSettingsWidth;
            int newSliderSize = SettingsAdjustmentsForm.DefaultSliderSize;
            int deltaLeft = (width - newSliderSize) / 2;

            this.ctrlDE.Location = Point.Empty;
            this.ctrlDE.Size = new Size(width, this.ctrlDE.Height);

            foreach (Control ctrlSlider in this.ctrlDE.AssociatedSliders)
            {
                ctrlSlider.Size = new Size(newSliderSize, ctrlSlider.Height);
                ctrlSlider.Location = new Point(0, ctrlSlider.Top);
            }

            foreach (Control ctrl in this.ctrlDE.Controls)
            {
                ctrl.Location = new Point(deltaLeft, ctrl.Top);
            }

            if (Misc.LocalText.IsLanguageGerman)
            {
                //HACK: Some control spacing need to be adjusted
                int deltaX = 6;
                this.ctrlPreset.Left += deltaX;
                // Stretches the selector to end at the first slider's right edge, then
                // right-aligns OK with the selector.
                this.ctrlPreset.Width = this.ctrlDE.AssociatedSliders[0].Right - this.ctrlPreset.Left;
                this.btnOK.Left = this.ctrlPreset.Right - this.btnOK.Width;
            }

            // Insets the lighting panel by deltaLeft / 2 on each side: with deltaLeft 20 it sits
            // at x 10, 280 wide in a 300-wide control. It and the slider control both take the
            // form's back color.
            this.ctrlDE.LightingAdjustmentsControl.Location = new Point(deltaLeft / 2, this.ctrlDE.LightingAdjustmentsControl.Top);
            this.ctrlDE.LightingAdjustmentsControl.Size = new Size(width - deltaLeft, this.ctrlDE.LightingAdjustmentsControl.Height);
            this.ctrlDE.LightingAdjustmentsControl.BackColor = this.ctrlDE.BackColor = this.BackColor;
            this.ctrlDE.LightingAdjustmentsControl.ChangeWidth(true);

            this.presetsWatcher.EnableRaisingEvents = true;

            // Set again after ChangeWidth, so the panel ends at width - deltaLeft whatever
            // ChangeWidth left.
            this.ctrlDE.LightingAdjustmentsControl.Size = new Size(width - deltaLeft, this.ctrlDE.LightingAdjustmentsControl.Height);

            // At exactly 1x scaling the base load runs after all the resizing above.
            if (GraphicsUtils.DpiRatioX == 1)
            {
                base.OnLoad(e);
            }

        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DetailEnhancerSettingsForm));
            this.ctrlDE = new ZaltaNix.ToneMapping.DetailsEnhancerControl();
            this.ctrlPreset = new ZaltaNix.PresetControl();
            this.btnOK = new ZaltaNix.KButton();
            this.roundedPanelMain = new ZaltaNix.RoundedPanel();
            this.panelCommand = new System.Windows.Forms.Panel();
            this.lblPreset = new System.Windows.Forms.Label();
            this.chkUseXMPFile = new ZaltaNix.KCheckBox();
            this.roundedPanelMain.SuspendLayout();
            this.panelCommand.SuspendLayout();
            this.SuspendLayout();
            // 
            // ctrlDE
            // 
            this.ctrlDE.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.ctrlDE, "ctrlDE");
            this.ctrlDE.InstantSliderChange = true;
            this.ctrlDE.LightSmoothing = 1;
            this.ctrlDE.Name = "ctrlDE";
            this.ctrlDE.ShowHistogram = false;
            this.ctrlDE.SizeChanged += new System.EventHandler(this.ctrlDE_SizeChanged);
            // 
            // ctrlPreset
            // 
            this.ctrlPreset.AllowSave = true;
            this.ctrlPreset.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.ctrlPreset, "ctrlPreset");
            this.ctrlPreset.Method = Quarevel.Misc.EToneMappingMethod.Tone_Mapping;
            this.ctrlPreset.Name = "ctrlPreset";
            // 
            // btnOK
            // 
            this.btnOK.BackColor = System.Drawing.Color.Transparent;
            this.btnOK.ControlType = Quarevel.Misc.ECustomControlType.Button;
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Icon = null;
            this.btnOK.IsPushButton = false;
            this.btnOK.IsSelectePushButton = true;
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = false;
            this.btnOK.Click += new System.EventHandler(this.kButtonOk_Click);
            // 
            // roundedPanelMain
            // 
            this.roundedPanelMain.BackColor = System.Drawing.Color.Transparent;
            this.roundedPanelMain.Controls.Add(this.panelCommand);
            this.roundedPanelMain.Controls.Add(this.ctrlDE);
            this.roundedPanelMain.ControlType = Quarevel.Misc.ECustomControlType.Button;
            resources.ApplyResources(this.roundedPanelMain, "roundedPanelMain");
            this.roundedPanelMain.Name = "roundedPanelMain";
            // 
            // panelCommand
            // 
            this.panelCommand.Controls.Add(this.lblPreset);
            this.panelCommand.Controls.Add(this.chkUseXMPFile);
            this.panelCommand.Controls.Add(this.ctrlPreset);
            this.panelCommand.Controls.Add(this.btnOK);
            resources.ApplyResources(this.panelCommand, "panelCommand");
            this.panelCommand.Name = "panelCommand";
            // 
            // lblPreset
            // 
            resources.ApplyResources(this.lblPreset, "lblPreset");
            this.lblPreset.Name = "lblPreset";
            // 
            // chkUseXMPFile
            // 
            this.chkUseXMPFile.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.chkUseXMPFile, "chkUseXMPFile");
            this.chkUseXMPFile.Name = "chkUseXMPFile";
            this.chkUseXMPFile.UseVisualStyleBackColor = false;
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(190)))), ((int)(((byte)(190)))), ((int)(((byte)(190)))));
            this.Controls.Add(this.roundedPanelMain);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "DetailEnhancerSettingsForm";
            this.roundedPanelMain.ResumeLayout(false);
            this.panelCommand.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private void kButtonOk_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// Builds a new ToolTip on each call; OnLoad calls it once and then turns the slider
        /// control's own tooltips off.
        /// </summary>
        private void SetToolTips()
        {
            ToolTip ttCommand = new ToolTip();
            ttCommand.SetToolTip(this.chkUseXMPFile, LocalText.TextToolTipUseXMPSettingsFile);
        }

        /// <summary>
        /// SetFormSize reads the panel gap and the extra form height from this snapshot.
        /// </summary>
        private void StoreControlsBelowDEControl()
        {
            this.formNominalHeight = this.Height;
            this.roundedPanelMainNominalHeight = this.roundedPanelMain.Height;
            this.distFromDEControlToPanelCommand = this.panelCommand.Top - this.ctrlDE.Bottom;
            this.formExtraHeight = this.Height - this.roundedPanelMain.Height;
        }


        /// <summary>
        /// Keeps the stored gap when the slider control resizes. With ctrlDE.Bottom at 400 and a
        /// gap of 10, the command panel moves to 410. A 60-high panel then ends at 470, which
        /// becomes the main panel's height. Layout resumes in finally even if a step throws.
        /// </summary>
        private void SetFormSize()
        {
            try
            {
                this.SuspendLayout();
                this.panelCommand.Location = new Point(this.panelCommand.Location.X, this.ctrlDE.Bottom + this.distFromDEControlToPanelCommand);
                this.roundedPanelMain.Size = new Size(this.roundedPanelMain.Width, this.panelCommand.Bottom);
                // The form's height is set to the panel height plus formExtraHeight, the stored
                // title-bar and border height.
                this.Size = new Size(this.Width, this.roundedPanelMain.Height + this.formExtraHeight);
            }
            finally
            {
                this.ResumeLayout();
            }
        }

        /// <summary>
        /// Applies the chosen preset to the slider control's XMP settings, then refreshes the
        /// sliders from them.
        /// </summary>
        private void PresetSettingsChanged(bool manual)
        {
            ((XmpSettings)ctrlDE.CurrentSettings).ApplySettings((Hashtable)ctrlPreset.CurrentSetting);
            ctrlDE.SetSliderValues();
        }

        /// <summary>
        /// Each size change of the slider control refits the command panel and the form around it.
        /// </summary>
        private void ctrlDE_SizeChanged(object sender, EventArgs e)
        {
            this.SetFormSize();
        }

        private void btnOK_LocationChanged(object sender, EventArgs e)
        {
        }

        private void DetailEnhancerSettingsForm_FontChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Shared by change, delete and rename events; evicting the path's cached entry makes the
        /// next read load the file again.
        /// </summary>
        private void PresetFileChanged(object sender, FileSystemEventArgs e)
        {
            if (XmpSettings.HasXmpParamsInCache(e.FullPath))
            {
                XmpSettings.RemoveFromCache(e.FullPath);
            }

            UpdatePresetsList();
        }
        /// <summary>
        /// Watcher events arrive off the UI thread, so the method re-invokes itself there before
        /// touching the preset control.
        /// </summary>
        private void UpdatePresetsList()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new UpdatePresetHandler(UpdatePresetsList), new object[] { });
            }
            else
            {
                // Since not all presets available for selection here (exposure vs. tonemapping), let's not autoselect this.
                ctrlPreset.AllowSave = false;
                ctrlPreset.AllowDelete = false;
            }
        }
        private delegate void UpdatePresetHandler();

        /// <summary>
        /// Created files have nothing cached yet, so only the selector update runs.
        /// </summary>
        private void PresetFileCreated(object sender, FileSystemEventArgs e)
        {
            UpdatePresetsList();
        }
    }
}
