/*
 * Shows a tool window where a batch run sets the realistic look, with a preset selector and a
 * slider control. The float and int properties read and write the slider values directly. Choosing
 * a preset copies its values into the sliders. A watcher on the XMP settings folder runs only
 * between load and close. It drops changed preset files from the XmpSettings cache and then
 * updates the selector on the UI thread.
 */
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections;
using System.IO;

using ZaltaNix;
using ZaltaNix.Blending;
using Quarevel.Misc;
using AldeFen.Processing.Settings;
using Quarevel.Utils;
using System;

namespace Quarevel.Forms.Batch
{
    public class RealisticForm : QuarevelForm
    {
        private RealisticSlidersControl ctrlRealistic;
        private KButton btnOK;
        private KCheckBox chkUseXMPFile;
        private Label lblPreset;
        private PresetControl ctrlPreset;
        private IContainer components;
        private FileSystemWatcher presetsWatcher;
        public RealisticSlidersControl RealisticUserControl
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return this.ctrlRealistic;
            }
        }

        

        public void SetDefault()
        {
            this.ctrlPreset.SetDefault();
            this.ctrlRealistic.Reset();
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
        /// These pass-through properties cast the slider control's values to float on read and
        /// store straight into it on write, so the form keeps no copy of its own.
        /// </summary>
        public float Strength
        {
            get
            {
                return (float)this.ctrlRealistic.Strength;
            }
            set
            {
                this.ctrlRealistic.Strength = value;
            }
        }
        public float Shadows
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return (float)this.ctrlRealistic.Shadows;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                this.ctrlRealistic.Shadows = value;
            }
        }
        public float ColorSaturation
        {
            get
            {
                return (float)this.ctrlRealistic.ColorSaturation;
            }
            set
            {
                this.ctrlRealistic.ColorSaturation = value;
            }
        }
        public float Sharpness
        {
            get
            {
                return (float)this.ctrlRealistic.Sharpness;
            }
            set
            {
                this.ctrlRealistic.Sharpness = value;
            }
        }
        /// <summary>
        /// Maps the control's boolean to an int: reads give 1 or 0, and on write only 1 turns it
        /// on, so writing 2 stores false and reads back 0.
        /// </summary>
        public int Is360
        {
            get
            {
                return this.ctrlRealistic.Is360 ? 1 : 0;
            }
            set
            {
                this.ctrlRealistic.Is360 = (value == 1);
            }
        }

        public RealisticForm()
        {
            this.InitializeComponent();
            this.lblPreset.Text = Quarevel.Misc.LocalText.TextEFR_LabelPreset;
            this.chkUseXMPFile.Text = Quarevel.Misc.LocalText.TextEFR_UseXMPFile;
            this.btnOK.Text = Quarevel.Misc.LocalText.TextEFR_BtnOK;
            this.Text = Quarevel.Misc.LocalText.TextEFR_Title;
            // Italian and French grow the form by 14 pixels and move OK down 14. French also
            // widens the label by 25 and shifts the selector right by 25 while narrowing it by 20,
            // so its right edge moves 5 pixels right. German passes the outer test but changes
            // nothing.
            if (LocalText.IsLanguageGerman || LocalText.IsLanguageItalian || LocalText.IsLanguageFrench)
            {
                if (LocalText.IsLanguageItalian || LocalText.IsLanguageFrench)
                {
                    this.Size = new System.Drawing.Size(Width, Height + 14);
                    this.btnOK.Location = new System.Drawing.Point(this.btnOK.Left, this.btnOK.Top + 14);
                    if (LocalText.IsLanguageFrench)
                    {
                        this.lblPreset.Width += 25;
                        this.ctrlPreset.Width -= 20;
                        this.ctrlPreset.Left += 25;
                    }
                }
            }

            // Swaps the designer's preset control for one built here at the same location, size
            // and color. The old one is removed and disposed before the field is repointed, and
            // BringToFront keeps the new one on top.
            PresetControl ctrl = new PresetControl(15, null);
            ctrl.Location = this.ctrlPreset.Location;
            ctrl.Size = this.ctrlPreset.Size;
            ctrl.BackColor = this.ctrlPreset.BackColor;
            ctrl.AllowSave = false;
            ctrl.AllowDelete = false;
            ctrl.CurrentSetting.DefaultSticky = false;
            ctrl.SettingsChanged += new QuarevelEvents.SettingsChangedHandler(PresetSettingsChanged);
            this.Controls.Remove(this.ctrlPreset);
            this.ctrlPreset.Dispose();
            this.ctrlPreset = ctrl;
            this.ctrlPreset.AllowExposureFusion = true;
            this.Controls.Add(this.ctrlPreset);
            this.ctrlPreset.BringToFront();

            // Events start only in OnLoad. Deleted and Renamed share the Changed handler, since
            // RenamedEventArgs derives from FileSystemEventArgs.
            presetsWatcher = new FileSystemWatcher();
            presetsWatcher.Path = RegistryAccess.XmpSettingsPath;
            presetsWatcher.NotifyFilter = (NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.LastWrite | NotifyFilters.LastAccess);
            presetsWatcher.Filter = "*.xmp";
            presetsWatcher.Created += new FileSystemEventHandler(PresetFileCreated);
            presetsWatcher.Changed += new FileSystemEventHandler(PresetFileChanged);
            presetsWatcher.Deleted += new FileSystemEventHandler(PresetFileChanged);
            presetsWatcher.Renamed += new RenamedEventHandler(PresetFileChanged);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        

        /// <summary>
        /// ShowAlways lets slider tooltips show while the window is inactive. Watching starts only
        /// once the form loads, so Invoke has a handle to marshal to.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            this.ctrlRealistic.ToolTipInstance.ShowAlways = true;

            this.presetsWatcher.EnableRaisingEvents = true;

            base.OnLoad(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            this.presetsWatcher.EnableRaisingEvents = false;
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RealisticForm));
            this.lblPreset = new System.Windows.Forms.Label();
            this.chkUseXMPFile = new ZaltaNix.KCheckBox();
            this.ctrlPreset = new ZaltaNix.PresetControl();
            this.btnOK = new ZaltaNix.KButton();
            this.ctrlRealistic = new ZaltaNix.Blending.RealisticSlidersControl();
            this.SuspendLayout();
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
            // ctrlPreset
            // 
            this.ctrlPreset.AllowDelete = false;
            this.ctrlPreset.AllowSave = false;
            this.ctrlPreset.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.ctrlPreset, "ctrlPreset");
            this.ctrlPreset.Method = Quarevel.Misc.EToneMappingMethod.Tone_Mapping;
            this.ctrlPreset.Name = "ctrlPreset";
            this.ctrlPreset.ShowAllPresets = false;
            // 
            // btnOK
            // 
            this.btnOK.BackColor = System.Drawing.Color.Transparent;
            this.btnOK.ControlType = Quarevel.Misc.ECustomControlType.Button;
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Icon = null;
            this.btnOK.IsExpanded = false;
            this.btnOK.IsPushButton = false;
            this.btnOK.IsSelectePushButton = true;
            this.btnOK.IsToggleButton = false;
            this.btnOK.IsToggled = false;
            this.btnOK.Name = "btnOK";
            this.btnOK.PushButtonFace = null;
            this.btnOK.UseVisualStyleBackColor = false;
            this.btnOK.Click += new System.EventHandler(this.kButtonOk_Click);
            // 
            // ctrlRealistic
            // 
            this.ctrlRealistic.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(190)))), ((int)(((byte)(190)))), ((int)(((byte)(190)))));
            this.ctrlRealistic.ColorSaturation = 0F;
            this.ctrlRealistic.Highlights = 0F;
            this.ctrlRealistic.InstantSliderChange = true;
            this.ctrlRealistic.Is360 = false;
            resources.ApplyResources(this.ctrlRealistic, "ctrlRealistic");
            this.ctrlRealistic.Name = "ctrlRealistic";
            this.ctrlRealistic.RefreshWhileSliderMove = false;
            this.ctrlRealistic.Shadows = 0F;
            this.ctrlRealistic.Sharpness = 2F;
            this.ctrlRealistic.Strength = 0F;
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(190)))), ((int)(((byte)(190)))), ((int)(((byte)(190)))));
            this.Controls.Add(this.chkUseXMPFile);
            this.Controls.Add(this.lblPreset);
            this.Controls.Add(this.ctrlPreset);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.ctrlRealistic);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "RealisticForm";
            this.PreviousLocation = new System.Drawing.Point(15, 15);
            this.WindowMoveOffsetX = 15;
            this.WindowMoveOffsetY = 15;
            this.ResumeLayout(false);

        }
        private void kButtonOk_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// Copies the selected preset into the slider control's settings, then SetSliderValues
        /// moves the sliders to match; both casts must hold.
        /// </summary>
        private void PresetSettingsChanged(bool manual)
        {
            ((XmpSettings)this.ctrlRealistic.CurrentSettings).ApplySettings((Hashtable)this.ctrlPreset.CurrentSetting);
            this.ctrlRealistic.SetSliderValues();
        }
        /// <summary>
        /// Evicting the path's cached parameters makes a later read load the file again; then the
        /// selector is updated.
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
        /// Watcher events arrive on a thread-pool thread, so the method re-enters itself through
        /// Invoke before touching the preset control.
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
        /// A new file has no cache entry to evict, so only the selector update runs.
        /// </summary>
        private void PresetFileCreated(object sender, FileSystemEventArgs e)
        {
            UpdatePresetsList();
        }

    }
}
