/*
 * Shows a tool window that edits the processing settings used for batch output, built for one
 * tone-mapping or blending method picked by number. The constructor creates the matching slider
 * control and places it in the first section above the color and blending sections, then wires the
 * preset picker so that a chosen preset is copied into the current XmpSettings and all three
 * slider groups reload. SetFormSize restacks the sections and resizes the form whenever a section
 * expands, collapses or resizes. A FileSystemWatcher on the XMP settings folder clears cached
 * presets while the form is open: it is enabled in OnLoad and disabled in OnClosed.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using Quarevel.Forms.Blending;
using Quarevel.Forms.ToneMapping;
using ZaltaNix;
using ZaltaNix.Blending;
using Quarevel.Misc;
using System.IO;
using Quarevel.Utils;
using AldeFen.Processing.Settings;
using Controls = ZaltaNix;

namespace Quarevel.Forms.Batch
{
    public class BatchProcessingSettingsForm : QuarevelForm
    {
        /// <summary>
        /// Used with Invoke so that UpdatePresetsList runs again on the UI thread when a watcher
        /// event arrives on another thread.
        /// </summary>
        private delegate void UpdatePresetHandler();

        /// <summary>
        /// Set by StoreControlsBelowDEControl from the layout after any single-file shrink.
        /// </summary>
        private int distFromDEControlToPanelCommand;
        private int formExtraHeight;
        private int formNominalHeight;
        private int roundedPanelMainNominalHeight;

        private ProcessingSettingsControl ctrlProcessing;
        private PresetControl ctrlPreset;
        private KButton btnOK;
        private Panel panelCommand;
        private FileSystemWatcher presetsWatcher;
        private ArrayList controlsBelowDEControl = new ArrayList();
        /// <summary>
        /// Unscaled gap in pixels between stacked sections; read it through SectionMargin so it
        /// follows the DPI ratio.
        /// </summary>
        private int sectionMargin = 16;
        private Panel roundedPanelMain;
        private ZaltaNix.ToneMapping.BlendingBoxControl ctrlBlending;
        private ZaltaNix.ToneMapping.ColorSettingsControl ctrlColor;
        private ZaltaNix.KCheckBox chkUseXMPFile;
        private Label lblPreset;
        private ZaltaNix.DisclosureControl dclHDRSettings;
        private ZaltaNix.DisclosureControl dclColorSettings;
        private ZaltaNix.DisclosureControl dclBlendingSettings;
        private System.ComponentModel.IContainer components;

        private int SectionMargin
        {
            get
            {
                // Scales by the horizontal DPI ratio and truncates; at ratio 1.25 the gap is
                // (int)(16 * 1.25) = 20.
                return (int)(sectionMargin * GraphicsUtils.DpiRatioX);
            }
        }

        /// <summary>
        /// In single-file mode the checkbox is hidden, but this property still reads and writes its
        /// Checked state.
        /// </summary>
        public bool UseXMPFile
        {
            get
            {
                return chkUseXMPFile.Checked;
            }
            set
            {
                chkUseXMPFile.Checked = value;
            }
        }

        /// <summary>
        /// Values of methodNumber below 10 are cast to EToneMappingMethod and the rest to
        /// EBlendingType; the value must match one of the switch cases, or ctrlProcessing stays
        /// null and the lines after the switch throw.
        /// </summary>
        public BatchProcessingSettingsForm(bool isSingleFile, int methodNumber)
        {
            InitializeComponent();

            // The last argument is true for blending methods (10 and above) and false for
            // tone-mapping methods.
            ctrlPreset = new PresetControl(methodNumber, null, false, methodNumber >= 10);
            ctrlPreset.AllowDelete = true;
            ctrlPreset.AllowExposureFusion = false;
            ctrlPreset.AllowSave = true;
            ctrlPreset.BackColor = Color.Transparent;
            ctrlPreset.Name = "ctrlPreset";
            ctrlPreset.ShowAllPresets = false;
            ctrlPreset.Location = new Point((int)(62 * GraphicsUtils.DpiRatioX), (int)(8 * GraphicsUtils.DpiRatioX));
            ctrlPreset.Size = new Size((int)(150 * GraphicsUtils.DpiRatioX), (int)(22 * GraphicsUtils.DpiRatioX));
            panelCommand.Controls.Add(ctrlPreset);

            // Only the color and blending sections can collapse; dclHDRSettings is built with
            // IsExpandable set to false, so it has no handler.
            dclColorSettings.ExpandedChanged += SectionExpandedChanged;
            dclBlendingSettings.ExpandedChanged += SectionExpandedChanged;

            string settingsTypeText = "";
            if (methodNumber < 10)
            {
                switch ((EToneMappingMethod)methodNumber)
                {
                    case EToneMappingMethod.DETAILS_ENHANCER:
                        ctrlProcessing = new Controls.ToneMapping.DetailsEnhancerControl();
                        ((Controls.ToneMapping.DetailsEnhancerControl)ctrlProcessing).LightSmoothing = 1;
                        settingsTypeText = LocalText.TextMethodNameDetailsEnhancer;
                        ((Controls.ToneMapping.DetailsEnhancerControl)ctrlProcessing).DisclosureControlsForeColor = QuarevelConstants.ColorForeDark;
                        break;
                    case EToneMappingMethod.TONE_COMPRESSOR:
                        ctrlProcessing = new Controls.ToneMapping.ToneCompressorControl();
                        settingsTypeText = LocalText.TextMethodNameToneCompressor;
                        break;
                    case EToneMappingMethod.CONTRAST_OPTIMIZER:
                        ctrlProcessing = new Controls.ToneMapping.ContrastOptimizerControl();
                        settingsTypeText = LocalText.TextMethodNameContrastOptimizer;
                        break;
                    case EToneMappingMethod.TONE_BALANCER:
                        ctrlProcessing = new Controls.ToneMapping.ToneBalancerControl();
                        settingsTypeText = LocalText.TextMethodNameToneBalancer;
                        break;
                }
                ((ZaltaNix.ToneMapping.ToneMappingControl)ctrlProcessing).ShowHistogram = false;
                ctrlPreset.Method = (EToneMappingMethod)methodNumber;
            }			
            else
            {
                ctrlPreset.AllowExposureFusion = true;
                switch ((EBlendingType)methodNumber)
                {
                    case EBlendingType.ADJUST:
                        ctrlProcessing = new Controls.Blending.AdjustSlidersControl();
                        settingsTypeText = LocalText.TextMethodNameBlendingAdjust;
                        break;

                    case EBlendingType.INTENSIVE:
                        ctrlProcessing = new Controls.Blending.IntensiveSlidersControl();
                        settingsTypeText = LocalText.TextMethodNameBlendingIntensive;
                        break;

                    case EBlendingType.REALISTIC:
                        ctrlProcessing = new Controls.Blending.RealisticSlidersControl();
                        settingsTypeText = LocalText.TextMethodNameBlendingRealistic;
                        break;
                }
                ctrlPreset.BlendingType = (EBlendingType)methodNumber;
            }
            // The title loaded from resources is used as a format string, and the method name
            // fills its placeholder.
            Text = string.Format(this.Text, settingsTypeText);
            ctrlProcessing.BackColor = Color.Transparent;
            ctrlProcessing.InstantSliderChange = true;
            ctrlProcessing.Name = "ctrlProcessing";
            ctrlProcessing.Location = new Point(0, (int)(20 * GraphicsUtils.DpiRatioX));
            ctrlProcessing.RefreshWhileSliderMove = false;
            // When the sliders change height, the sections below must move down, so this handler
            // restacks the form.
            ctrlProcessing.SizeChanged += ProcessingControlSizeChanged;
            dclHDRSettings.Controls.Add(ctrlProcessing);

            ((ZaltaNix.ToneMapping.ColorSettingsControl)ctrlColor).IsBrushToolAvailable = false;
            ((ZaltaNix.ToneMapping.ColorSettingsControl)ctrlColor).SettingsGetter = new ZaltaNix.ToneMapping.ColorSettingsControl.ProcessingSettingsGetter(GetCurrentProcessingControl);
            // SettingsGetter must be assigned before this call, because the color control reads
            // the current processing control through it.
            ctrlColor.SetSliderValues();

            ((ZaltaNix.ToneMapping.BlendingBoxControl)ctrlBlending).IsBrushToolAvailable = false;
            ((ZaltaNix.ToneMapping.BlendingBoxControl)ctrlBlending).SettingsGetter = new ZaltaNix.ToneMapping.BlendingBoxControl.ProcessingSettingsGetter(GetCurrentProcessingControl);
            // One file gives a single 0 EV entry; several files give 17 entries from -8 to +8 EV.
            float[] exposurePresetList = null;
            if (isSingleFile)
            {
                exposurePresetList = new Single[1];
                exposurePresetList[0] = 0;
            }
            else
            {
                exposurePresetList = new float[17];
                for (int i = -8; i <= 8; i++)
                {
                    // Adding 8 maps the loop range -8..8 onto array indices 0..16.
                    exposurePresetList[i + 8] = (float)i;
                }
            }
            // Length / 2 selects the middle item as the default: 17 / 2 = 8, which is 0 EV; 1 / 2
            // = 0, which is the only 0 entry.
            ctrlBlending.SetComboExposureItems(exposurePresetList, exposurePresetList.Length / 2);
            ctrlBlending.SetSliderValues();

            if (isSingleFile)
            {
                chkUseXMPFile.Visible = false;
                // With the checkbox hidden, the command panel, the OK button and the form all
                // shrink by its height, so no empty band is left at the bottom.
                panelCommand.Height -= chkUseXMPFile.Height;
                btnOK.Top -= chkUseXMPFile.Height;
                btnOK.BringToFront();
                Size = new Size(this.Width, this.Height - chkUseXMPFile.Height);
            }

            // Records heights only after the single-file shrink above, so the stored values
            // describe the final starting layout.
            StoreControlsBelowDEControl();  
            ctrlPreset.AllowSave = false;
            ctrlPreset.AllowDelete = false;
            ctrlPreset.CurrentSetting.DefaultSticky = false;
            // From here on, choosing a preset applies it through PresetSettingsChanged.
            ctrlPreset.SettingsChanged += PresetSettingsChanged;

            btnOK.LocationChanged += btnOK_LocationChanged;
            this.FontChanged += DetailEnhancerSettingsForm_FontChanged;

            //Create watcher:
            presetsWatcher = new FileSystemWatcher();
            // Raising events is left off until OnLoad, so no handler runs before the form is
            // shown.
            presetsWatcher.Path = RegistryAccess.XmpSettingsPath;
            presetsWatcher.NotifyFilter = (NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.LastWrite | NotifyFilters.LastAccess);
            presetsWatcher.Filter = "*.xmp";
            presetsWatcher.Created += PresetFileCreated;
            presetsWatcher.Changed += PresetFileChanged;
            presetsWatcher.Deleted += PresetFileChanged;
            // RenamedEventArgs derives from FileSystemEventArgs, so one handler serves renames as
            // well as changes and deletes.
            presetsWatcher.Renamed += new RenamedEventHandler(PresetFileChanged);
        }

        private void SectionExpandedChanged(object sender, EventArgs e)
        {
            Controls.DisclosureControl changedSection = (Controls.DisclosureControl)sender;
            // Height in the new state minus height in the other state: expanding a section from 30
            // to 207 pixels gives +177, and collapsing it gives -177.
            int sizeExcess = changedSection.GetSize(changedSection.Expanded).Height - changedSection.GetSize(!changedSection.Expanded).Height;
            Control lastControlBeforePanel = roundedPanelMain.Controls[0];
            foreach (Control ctrl in roundedPanelMain.Controls)
            {
                // Only controls whose top lies below the changed section move; controls above it
                // keep their place.
                if (ctrl.Top > changedSection.Top)
                {
                    ctrl.Top += sizeExcess;
                }
                if (ctrl.Bottom > lastControlBeforePanel.Bottom)
                {
                    lastControlBeforePanel = ctrl;
                }
            }
            // Restacks every section from the top, so positions end up the same whatever the shift
            // above did.
            SetFormSize();
        }

        public BatchProcessingSettingsForm(int methodNumber)
            : this(false, methodNumber)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Resets the preset picker first, then the slider control.
        /// </summary>
        public void SetDefault()
        {
            ctrlPreset.SetDefault();
            ctrlProcessing.Reset();
        }

        /// <summary>
        /// CurrentSettings and the argument must both be XmpSettings; any other type makes the cast
        /// throw. The three slider groups reload afterwards so they show the applied values.
        /// </summary>
        public void SetSettings(SharedProcessingSettings settings)
        {
            ((XmpSettings)CurrentSettings).ApplySettings((XmpSettings)settings);
            ctrlProcessing.SetSliderValues();
            ctrlColor.SetSliderValues();
            ctrlBlending.SetSliderValues();
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);            
        }

        protected override void OnClosed(System.EventArgs e)
        {
            base.OnClosed(e);

            // Stops watcher callbacks once the form is gone, so Invoke is not called on a closed
            // form.
            presetsWatcher.EnableRaisingEvents = false;
        }

        /// <summary>
        /// Passed as SettingsGetter to the color and blending controls, so they always read the
        /// slider control chosen in the constructor.
        /// </summary>
        private ProcessingSettingsControl GetCurrentProcessingControl()
        {
            return ctrlProcessing;
        }

        protected override void OnLoad(EventArgs e)
        {
            // At a DPI ratio above 1 the base load runs before the custom layout; at exactly 1 it
            // runs after, at the end of this method.
            if (GraphicsUtils.DpiRatioX > 1)
                base.OnLoad(e);

            SetToolTips();
            ctrlProcessing.ToolTipInstance.Active = true;

            // Panel width is the default settings width minus the section's left inset on both
            // sides.
            int newPanelWidth = SettingsAdjustmentsForm.DefaultSettingsWidth - dclHDRSettings.Left * 2;
            int newSliderSize = SettingsAdjustmentsForm.DefaultSliderSize;
            // Centers sliders in the panel: a width of 300 and a slider size of 200 give a left
            // margin of 50.
            int leftMargin = (newPanelWidth - newSliderSize) / 2;
            ctrlProcessing.Size = new Size(newPanelWidth, ctrlProcessing.Height);
            dclHDRSettings.Size = new Size(ctrlProcessing.Width, ctrlProcessing.Height
                + (int)(20 * GraphicsUtils.DpiRatioX));
            foreach (Control slider in ctrlProcessing.AssociatedSliders)
            {
                slider.Size = new Size(newSliderSize, slider.Height);
                slider.Location = new Point(0, slider.Top);
            }
            foreach (Control ctrl in ctrlProcessing.Controls)
            {
                ctrl.Location = new Point(leftMargin, ctrl.Top);
            }
            //Adjustment for German text
            if (LocalText.IsLanguageGerman)
            {
                int adj = 6;
                ctrlPreset.Left += adj;
                // For German, the preset picker moves right and widens to end at the first
                // slider's right edge, and the OK button's right edge is aligned with it.
                ctrlPreset.Width = ctrlProcessing.AssociatedSliders[0].Right - ctrlPreset.Left;
                btnOK.Left = ctrlPreset.Right - btnOK.Width;
            }
            foreach (Control slider in ctrlColor.AssociatedSliders)
            {
                slider.Location = new Point(leftMargin, slider.Top);
            }
            foreach (Control slider in ctrlBlending.AssociatedSliders)
            {
                slider.Location = new Point(leftMargin, slider.Top);
            }

            if (ctrlProcessing is Controls.ToneMapping.DetailsEnhancerControl)
            {
                Controls.ToneMapping.DetailsEnhancerControl currentControl = ctrlProcessing as Controls.ToneMapping.DetailsEnhancerControl;
                currentControl.LightingAdjustmentsControl.Location = new Point(leftMargin / 2, currentControl.LightingAdjustmentsControl.Top);
                currentControl.LightingAdjustmentsControl.Size = new Size(newPanelWidth - leftMargin, currentControl.LightingAdjustmentsControl.Height);
                currentControl.LightingAdjustmentsControl.ChangeWidth(true);
                // The size is set again after ChangeWidth so the final width is newPanelWidth -
                // leftMargin, whatever ChangeWidth left behind.
                currentControl.LightingAdjustmentsControl.Size = new Size(newPanelWidth - leftMargin, currentControl.LightingAdjustmentsControl.Height);
            }
            presetsWatcher.EnableRaisingEvents = true;

            this.ClientSize = new Size(SettingsAdjustmentsForm.DefaultSettingsWidth, this.ClientSize.Height);

            SetFormSize();

            // Show panels that are at bottom of form
            Rectangle workingArea = Screen.FromControl(this).WorkingArea;
            // If the command panel falls below the screen's working area, the blending section
            // collapses first and then, if that is not enough, the color section.
            if (panelCommand.Bottom + SectionMargin > workingArea.Height)
            {
                dclBlendingSettings.Expanded = false;
                SetFormSize();
                if (panelCommand.Bottom + SectionMargin > workingArea.Height)
                {
                    dclColorSettings.Expanded = false;
                    SetFormSize();
                }
            }
            if (GraphicsUtils.DpiRatioX == 1)
                base.OnLoad(e);

        }

        /// <summary>
        /// Builds the control tree: roundedPanelMain holds the three disclosure sections and
        /// panelCommand, and panelCommand holds the label, the checkbox and the OK button. Layout
        /// stays suspended until every control is added, and sizes and positions come from
        /// resources.
        /// </summary>
        private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BatchProcessingSettingsForm));
            this.btnOK = new ZaltaNix.KButton();
            this.panelCommand = new System.Windows.Forms.Panel();
            this.lblPreset = new System.Windows.Forms.Label();
            this.chkUseXMPFile = new ZaltaNix.KCheckBox();
            this.roundedPanelMain = new System.Windows.Forms.Panel();
            this.dclBlendingSettings = new ZaltaNix.DisclosureControl();
            this.ctrlBlending = new ZaltaNix.ToneMapping.BlendingBoxControl();
            this.dclColorSettings = new ZaltaNix.DisclosureControl();
            this.ctrlColor = new ZaltaNix.ToneMapping.ColorSettingsControl();
            this.dclHDRSettings = new ZaltaNix.DisclosureControl();
            this.panelCommand.SuspendLayout();
            this.roundedPanelMain.SuspendLayout();
            this.dclBlendingSettings.SuspendLayout();
            this.dclColorSettings.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.BackColor = System.Drawing.Color.Transparent;
            this.btnOK.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.None;
            this.btnOK.ControlType = Quarevel.Misc.ECustomControlType.Skyline_Button;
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
            this.btnOK.UseVisualStyleBackColor = false;
            this.btnOK.Click += new System.EventHandler(this.kButtonOk_Click);
            // 
            // panelCommand
            // 
            this.panelCommand.Controls.Add(this.lblPreset);
            this.panelCommand.Controls.Add(this.chkUseXMPFile);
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
            this.chkUseXMPFile.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.None;
            this.chkUseXMPFile.CustomControlSize = Quarevel.Misc.ECustomControlSize.Normal;
            resources.ApplyResources(this.chkUseXMPFile, "chkUseXMPFile");
            this.chkUseXMPFile.Name = "chkUseXMPFile";
            this.chkUseXMPFile.UseVisualStyleBackColor = false;
            // 
            // roundedPanelMain
            // 
            this.roundedPanelMain.BackColor = System.Drawing.Color.Transparent;
            this.roundedPanelMain.Controls.Add(this.dclBlendingSettings);
            this.roundedPanelMain.Controls.Add(this.dclColorSettings);
            this.roundedPanelMain.Controls.Add(this.dclHDRSettings);
            this.roundedPanelMain.Controls.Add(this.panelCommand);
            resources.ApplyResources(this.roundedPanelMain, "roundedPanelMain");
            this.roundedPanelMain.Name = "roundedPanelMain";
            // 
            // dclBlendingSettings
            // 
            this.dclBlendingSettings.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(190)))), ((int)(((byte)(190)))), ((int)(((byte)(190)))));
            this.dclBlendingSettings.ButtonForeColor = System.Drawing.Color.White;
            resources.ApplyResources(this.dclBlendingSettings, "dclBlendingSettings");
            this.dclBlendingSettings.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.None;
            this.dclBlendingSettings.Controls.Add(this.ctrlBlending);
            this.dclBlendingSettings.ControlType = Quarevel.Misc.ECustomControlType.Skyline_Disclosure;
            this.dclBlendingSettings.IconAlwaysVisible = false;
            this.dclBlendingSettings.IconLeftMargin = 0;
            this.dclBlendingSettings.ImageIcon = null;
            this.dclBlendingSettings.IsExpandable = true;
            this.dclBlendingSettings.Name = "dclBlendingSettings";
            this.dclBlendingSettings.ShowIcon = false;
            this.dclBlendingSettings.SizeOriginal = new System.Drawing.Size(248, 100);
            this.dclBlendingSettings.UseBackgroundImage = true;
            // 
            // ctrlBlending
            // 
            this.ctrlBlending.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
            this.ctrlBlending.HasBorder = false;
            this.ctrlBlending.InstantSliderChange = true;
            this.ctrlBlending.IsBrushButtonEnabled = true;
            this.ctrlBlending.IsBrushToolAvailable = true;
            resources.ApplyResources(this.ctrlBlending, "ctrlBlending");
            this.ctrlBlending.Name = "ctrlBlending";
            this.ctrlBlending.OpacityDefaultValue = 0F;
            this.ctrlBlending.RefreshWhileSliderMove = false;
            this.ctrlBlending.SettingsGetter = null;
            // 
            // dclColorSettings
            // 
            this.dclColorSettings.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
            this.dclColorSettings.ButtonForeColor = System.Drawing.Color.White;
            resources.ApplyResources(this.dclColorSettings, "dclColorSettings");
            this.dclColorSettings.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.None;
            this.dclColorSettings.Controls.Add(this.ctrlColor);
            this.dclColorSettings.ControlType = Quarevel.Misc.ECustomControlType.Skyline_Disclosure;
            this.dclColorSettings.IconAlwaysVisible = false;
            this.dclColorSettings.IconLeftMargin = 0;
            this.dclColorSettings.ImageIcon = null;
            this.dclColorSettings.IsExpandable = true;
            this.dclColorSettings.Name = "dclColorSettings";
            this.dclColorSettings.ShowIcon = false;
            this.dclColorSettings.SizeOriginal = new System.Drawing.Size(248, 207);
            this.dclColorSettings.UseBackgroundImage = true;
            // 
            // ctrlColor
            // 
            this.ctrlColor.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
            this.ctrlColor.InstantSliderChange = true;
            this.ctrlColor.IsBrushButtonEnabled = true;
            this.ctrlColor.IsBrushToolAvailable = true;
            resources.ApplyResources(this.ctrlColor, "ctrlColor");
            this.ctrlColor.Name = "ctrlColor";
            this.ctrlColor.RefreshWhileSliderMove = false;
            this.ctrlColor.SettingsGetter = null;
            // 
            // dclHDRSettings
            // 
            this.dclHDRSettings.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
            this.dclHDRSettings.ButtonForeColor = System.Drawing.Color.White;
            resources.ApplyResources(this.dclHDRSettings, "dclHDRSettings");
            this.dclHDRSettings.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.None;
            this.dclHDRSettings.ControlType = Quarevel.Misc.ECustomControlType.Skyline_Disclosure;
            this.dclHDRSettings.IconAlwaysVisible = false;
            this.dclHDRSettings.IconLeftMargin = 0;
            this.dclHDRSettings.ImageIcon = null;
            this.dclHDRSettings.IsExpandable = false;
            this.dclHDRSettings.Name = "dclHDRSettings";
            this.dclHDRSettings.ShowIcon = false;
            this.dclHDRSettings.SizeOriginal = new System.Drawing.Size(248, 150);
            this.dclHDRSettings.UseBackgroundImage = true;
            // 
            // BatchProcessingSettingsForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
            this.Controls.Add(this.roundedPanelMain);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "BatchProcessingSettingsForm";
            this.PreviousLocation = new System.Drawing.Point(15, 15);
            this.WindowMoveOffsetX = 15;
            this.WindowMoveOffsetY = 15;
            this.panelCommand.ResumeLayout(false);
            this.roundedPanelMain.ResumeLayout(false);
            this.dclBlendingSettings.ResumeLayout(false);
            this.dclColorSettings.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		
		/// <summary>
		/// Closing the form also triggers OnClosed, which turns off the preset watcher.
		/// </summary>
		private void kButtonOk_Click(object sender, EventArgs e)
		{
            this.Close();		    
		}

        private void SetToolTips()
        {
            // A new ToolTip is created on each call; it only describes the XMP-file checkbox.
            ToolTip tip = new ToolTip();
            tip.SetToolTip(chkUseXMPFile, LocalText.TextToolTipUseXMPSettingsFile);
        }

        private void StoreControlsBelowDEControl()
        {
            // Stores the form and main-panel heights, the gap between the first section and the
            // command panel, and the form's height beyond the main panel.
            formNominalHeight = this.Height;
            roundedPanelMainNominalHeight = roundedPanelMain.Height;
            distFromDEControlToPanelCommand = panelCommand.Top - dclHDRSettings.Bottom;
            formExtraHeight = this.Height - roundedPanelMain.Height;
        }

        /// <summary>
        /// Stacks the sections from the top, each SectionMargin below the previous one. With a
        /// margin of 16 and the first section ending at 200, the color section starts at 216; if it
        /// is 207 tall, the blending section starts at 439. The client height then ends one margin
        /// below the command panel.
        /// </summary>
        private void SetFormSize()
        {
            try
            {
                this.SuspendLayout();
                dclHDRSettings.Size = new Size(ctrlProcessing.Width, ctrlProcessing.Height
                    + (int)(20 * GraphicsUtils.DpiRatioX));
                dclColorSettings.Top = dclHDRSettings.Bottom + SectionMargin;
                dclBlendingSettings.Top = dclColorSettings.Bottom + SectionMargin;
                panelCommand.Top = dclBlendingSettings.Bottom + SectionMargin;
                ClientSize = new Size(ClientSize.Width, panelCommand.Bottom + SectionMargin);
            }
            finally
            {
                // Layout resumes in the finally block, so an exception while sizing never leaves
                // the form suspended.
                this.ResumeLayout();
            }
        }

        public SharedProcessingSettings CurrentSettings
        {
            get
            {
                // Returns the settings of the first type that matches, in this order, and null
                // when none does.
                if (ctrlProcessing as ZaltaNix.ToneMapping.ToneMappingControl != null)
                {
                    return ((ZaltaNix.ToneMapping.ToneMappingControl)ctrlProcessing).CurrentSettings;
                }
                if (ctrlProcessing as ZaltaNix.Blending.AdjustSlidersControl != null)
                {
                    return ((ZaltaNix.Blending.AdjustSlidersControl)ctrlProcessing).CurrentSettings;
                }
                if (ctrlProcessing as ZaltaNix.Blending.RealisticSlidersControl != null)
                {
                    return ((ZaltaNix.Blending.RealisticSlidersControl)ctrlProcessing).CurrentSettings;
                }
                if (ctrlProcessing as ZaltaNix.Blending.IntensiveSlidersControl != null)
                {
                    return ((ZaltaNix.Blending.IntensiveSlidersControl)ctrlProcessing).CurrentSettings;
                }
                if (ctrlProcessing as ZaltaNix.Blending.TwoImagesControl != null)
                {
                    return ((ZaltaNix.Blending.TwoImagesControl)ctrlProcessing).CurrentSettings;
                }
                if (ctrlProcessing as ZaltaNix.Blending.BlendingControl != null)
                {
                    return ((ZaltaNix.Blending.BlendingControl)ctrlProcessing).CurrentSettings;
                }
                return null;
            }
        }

        private void PresetSettingsChanged(bool manual)
        {
            ((XmpSettings)CurrentSettings).ApplySettings(ctrlPreset.CurrentSetting);
            ctrlProcessing.SetSliderValues();
            ctrlColor.SetSliderValues();
            ctrlBlending.SetSliderValues();
        }

        private void ProcessingControlSizeChanged(object sender, EventArgs e)
        {
            // Restacks first so the control repaints in its new position.
            SetFormSize();
            ctrlProcessing.Refresh();
        }

        private void btnOK_LocationChanged(object sender, EventArgs e)
        {
        }

        private void DetailEnhancerSettingsForm_FontChanged(object sender, EventArgs e)
        {
        }

        private void PresetFileChanged(object sender, System.IO.FileSystemEventArgs e)
        {
            // Removes any cached copy of the changed, deleted or renamed file, so the next read
            // loads it from disk again.
            if (XmpSettings.HasXmpParamsInCache(e.FullPath))
            {
                XmpSettings.RemoveFromCache(e.FullPath);
            }
            UpdatePresetsList();
        }

        private void UpdatePresetsList()
        {
            // Use Invoke of thread safety issues			
            if (this.InvokeRequired)
            {
                // Invoke blocks the watcher thread until the UI-thread call returns, and the early
                // return keeps the rest of the method on the UI thread.
                this.Invoke(new UpdatePresetHandler(UpdatePresetsList), new object[] { });
                return;
            }
            ctrlPreset.AllowSave = false;
            ctrlPreset.AllowDelete = false;            
        }

        private void PresetFileCreated(object sender, System.IO.FileSystemEventArgs e)
        {
            // A newly created file has no cached copy to remove, so this handler skips the cache
            // check.
            UpdatePresetsList();
        }
    }
}
