using System.Drawing;
using System.Windows.Forms;
using ZaltaNix;
using Quarevel.Forms;
using AldeFen.Processing.Settings;
using Quarevel.Misc;
using Quarevel.Utils;

namespace Quarevel.Forms.Batch
{
    partial class BatchCustomSettings
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            frmAdjust.Dispose();
            frmContrastOptimizer.Dispose();
            frmToneBalancer.Dispose();
            frmDetailsEnhancer.Dispose();
            frmIntensive.Dispose();
            frmRealistic.Dispose();
            frmToneCompressor.Dispose();

            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BatchCustomSettings));
            this.lblPreset = new System.Windows.Forms.Label();
            this.btnAddPreset = new ZaltaNix.KButton();
            this.lblCustomSettings = new System.Windows.Forms.Label();
            this.cbxProcessingMethod = new ZaltaNix.KComboBox();
            this.btnSetCustomSettings = new ZaltaNix.KButton();
            this.dgrSettings = new System.Windows.Forms.DataGridView();
            this.btnUpdateSettings = new ZaltaNix.KButton();
            this.btnRemoveSettings = new ZaltaNix.KButton();
            this.btnOk = new ZaltaNix.KButton();
            this.btnRemoveAll = new ZaltaNix.KButton();
            this.presetControl = new ZaltaNix.BatchPresetControl();
            this.scrollVertical = new ZaltaNix.KScrollBar();
            this.presetControl.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgrSettings)).BeginInit();
            this.SuspendLayout();
            // 
            // presetControl.AddSelectOneItem
            // 
            this.presetControl.AddSelectOneItem = false;
            // 
            // presetControl.BackColor
            // 
            this.presetControl.BackColor = System.Drawing.Color.Transparent;
            // 
            // presetControl.ComboBoxFilterPresets.BackColor
            // 
            this.presetControl.ComboBoxFilterPresets.BackColor = System.Drawing.Color.Transparent;
            // 
            // presetControl.ComboBoxFilterPresets.ColorScheme
            // 
            this.presetControl.ComboBoxFilterPresets.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Gray;
            // 
            // presetControl.ComboBoxFilterPresets.CustomControlSize
            // 
            this.presetControl.ComboBoxFilterPresets.CustomControlSize = Quarevel.Misc.ECustomControlSize.Size2;
            // 
            // presetControl.ComboBoxFilterPresets.DrawMode
            // 
            this.presetControl.ComboBoxFilterPresets.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            // 
            // presetControl.ComboBoxFilterPresets.DropDownHeight
            // 
            this.presetControl.ComboBoxFilterPresets.DropDownHeight = 300;
            // 
            // presetControl.ComboBoxFilterPresets.DropDownItemHeight
            // 
            this.presetControl.ComboBoxFilterPresets.DropDownItemHeight = 15;
            // 
            // presetControl.ComboBoxFilterPresets.DropDownStyle
            // 
            this.presetControl.ComboBoxFilterPresets.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            // 
            // presetControl.ComboBoxFilterPresets.DropDownWidth
            // 
            this.presetControl.ComboBoxFilterPresets.DropDownWidth = 118;
            // 
            // presetControl.ComboBoxFilterPresets
            // 
            resources.ApplyResources(this.presetControl.ComboBoxFilterPresets, "presetControl.ComboBoxFilterPresets");
            this.presetControl.ComboBoxFilterPresets.ItemsCanBeChecked = true;
            this.presetControl.ComboBoxFilterPresets.Name = "ComboBoxFilterPresets";
            resources.ApplyResources(this.presetControl.ComboBoxPresetsList, "presetControl.ComboBoxPresets");
            this.presetControl.ComboBoxPresetsList.Name = "ComboBoxPresets";
            resources.ApplyResources(this.presetControl, "presetControl");
            // 
            // presetControl.FusionPresetsEnabled
            // 
            this.presetControl.FusionPresetsEnabled = true;
            // 
            // presetControl.LabelFilterPresets.BackColor
            // 
            this.presetControl.LabelFilterPresets.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.presetControl.LabelFilterPresets, "presetControl.LabelFilterPresets");
            this.presetControl.LabelFilterPresets.Name = "LabelFilterPresets";
            this.presetControl.Name = "presetControl";
            this.presetControl.SelectedName = null;
            // 
            // lblPreset
            // 
            this.lblPreset.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.lblPreset, "lblPreset");
            this.lblPreset.Name = "lblPreset";
            // 
            // btnAddPreset
            // 
            this.btnAddPreset.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Gray;
            this.btnAddPreset.ControlType = Quarevel.Misc.ECustomControlType.Normal;
            resources.ApplyResources(this.btnAddPreset, "btnAddPreset");
            this.btnAddPreset.Icon = null;
            this.btnAddPreset.IsExpanded = false;
            this.btnAddPreset.IsFlatButton = false;
            this.btnAddPreset.IsPushButton = false;
            this.btnAddPreset.IsSelectePushButton = true;
            this.btnAddPreset.IsToggleButton = false;
            this.btnAddPreset.IsToggled = false;
            this.btnAddPreset.Name = "btnAddPreset";
            this.btnAddPreset.PushButtonFace = null;
            this.btnAddPreset.Click += new System.EventHandler(this.AddButtonClicked);
            // 
            // lblCustomSettings
            // 
            this.lblCustomSettings.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.lblCustomSettings, "lblCustomSettings");
            this.lblCustomSettings.Name = "lblCustomSettings";
            // 
            // cbxProcessingMethod
            // 
            this.cbxProcessingMethod.BackColor = System.Drawing.Color.Transparent;
            this.cbxProcessingMethod.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Gray;
            this.cbxProcessingMethod.CustomControlSize = Quarevel.Misc.ECustomControlSize.Size1;
            this.cbxProcessingMethod.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.cbxProcessingMethod.DropDownHeight = 300;
            this.cbxProcessingMethod.DropDownItemHeight = 17;
            this.cbxProcessingMethod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cbxProcessingMethod, "cbxProcessingMethod");
            this.cbxProcessingMethod.ItemsCanBeChecked = true;
            this.cbxProcessingMethod.Name = "cbxProcessingMethod";
            // 
            // btnSetCustomSettings
            // 
            this.btnSetCustomSettings.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Gray;
            this.btnSetCustomSettings.ControlType = Quarevel.Misc.ECustomControlType.Normal;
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
            this.btnSetCustomSettings.Click += new System.EventHandler(this.SetCustomSettingsClicked);
            //
            // dgrSettings.BackgroundColor
            // 
            this.dgrSettings.BackgroundColor = System.Drawing.SystemColors.Control;
            // 
            // dgrSettings.ColumnHeadersVisible
            // 
            this.dgrSettings.ColumnHeadersVisible = false;
            resources.ApplyResources(this.dgrSettings, "dgrSettings");
            this.dgrSettings.Name = "dgrSettings";
            // 
            // btnUpdateSettings
            // 
            this.btnUpdateSettings.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Gray;
            this.btnUpdateSettings.ControlType = Quarevel.Misc.ECustomControlType.Normal;
            resources.ApplyResources(this.btnUpdateSettings, "btnUpdateSettings");
            this.btnUpdateSettings.Icon = null;
            this.btnUpdateSettings.IsExpanded = false;
            this.btnUpdateSettings.IsFlatButton = false;
            this.btnUpdateSettings.IsPushButton = false;
            this.btnUpdateSettings.IsSelectePushButton = true;
            this.btnUpdateSettings.IsToggleButton = false;
            this.btnUpdateSettings.IsToggled = false;
            this.btnUpdateSettings.Name = "btnUpdateSettings";
            this.btnUpdateSettings.PushButtonFace = null;
            this.btnUpdateSettings.Click += new System.EventHandler(this.UpdateSettingsButtonClicked);
            // 
            // btnRemoveSettings
            // 
            this.btnRemoveSettings.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Gray;
            this.btnRemoveSettings.ControlType = Quarevel.Misc.ECustomControlType.Normal;
            resources.ApplyResources(this.btnRemoveSettings, "btnRemoveSettings");
            this.btnRemoveSettings.Icon = null;
            this.btnRemoveSettings.IsExpanded = false;
            this.btnRemoveSettings.IsFlatButton = false;
            this.btnRemoveSettings.IsPushButton = false;
            this.btnRemoveSettings.IsSelectePushButton = true;
            this.btnRemoveSettings.IsToggleButton = false;
            this.btnRemoveSettings.IsToggled = false;
            this.btnRemoveSettings.Name = "btnRemoveSettings";
            this.btnRemoveSettings.PushButtonFace = null;
            this.btnRemoveSettings.Click += new System.EventHandler(this.RemoveSettingsButtonClicked);
            // 
            // btnOk
            // 
            this.btnOk.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Gray;
            this.btnOk.ControlType = Quarevel.Misc.ECustomControlType.Dialog;
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.Icon = null;
            this.btnOk.IsExpanded = false;
            this.btnOk.IsFlatButton = false;
            this.btnOk.IsPushButton = false;
            this.btnOk.IsSelectePushButton = true;
            this.btnOk.IsToggleButton = false;
            this.btnOk.IsToggled = false;
            this.btnOk.Name = "btnOk";
            this.btnOk.PushButtonFace = null;
            this.btnOk.Click += new System.EventHandler(this.OkButtonClicked);
            // 
            // btnRemoveAll
            // 
            this.btnRemoveAll.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Gray;
            this.btnRemoveAll.ControlType = Quarevel.Misc.ECustomControlType.Normal;
            resources.ApplyResources(this.btnRemoveAll, "btnRemoveAll");
            this.btnRemoveAll.Icon = null;
            this.btnRemoveAll.IsExpanded = false;
            this.btnRemoveAll.IsFlatButton = false;
            this.btnRemoveAll.IsPushButton = false;
            this.btnRemoveAll.IsSelectePushButton = true;
            this.btnRemoveAll.IsToggleButton = false;
            this.btnRemoveAll.IsToggled = false;
            this.btnRemoveAll.Name = "btnRemoveAll";
            this.btnRemoveAll.PushButtonFace = null;
            this.btnRemoveAll.Click += new System.EventHandler(this.RemoveAllButtonClicked);
            // 
            // scrollVertical
            // 
            this.scrollVertical.AllowMouseWheelEvents = true;
            this.scrollVertical.BackColor = System.Drawing.Color.Transparent;
            this.scrollVertical.ChannelColorDisabled = System.Drawing.SystemColors.ControlDark;
            this.scrollVertical.ChannelColorNormal = System.Drawing.SystemColors.ScrollBar;
            this.scrollVertical.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Gray;
            this.scrollVertical.CustomControlSize = Quarevel.Misc.ECustomControlSize.Size1;
            this.scrollVertical.GripEnabled = false;
            this.scrollVertical.IsChannelImageEnabled = true;
            this.scrollVertical.LargeChange = 1;
            resources.ApplyResources(this.scrollVertical, "scrollVertical");
            this.scrollVertical.Name = "scrollVertical";
            this.scrollVertical.PmeSlider = false;
            this.scrollVertical.TabStop = false;
            this.scrollVertical.TrackColor = System.Drawing.SystemColors.Highlight;
            this.scrollVertical.UseFlatSkin = false;
            // 
            // $this
            // 
            this.AcceptButton = this.btnOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
            this.Controls.Add(this.scrollVertical);
            this.Controls.Add(this.btnAddPreset);
            this.Controls.Add(this.presetControl);
            this.Controls.Add(this.btnRemoveAll);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnRemoveSettings);
            this.Controls.Add(this.btnUpdateSettings);
            this.Controls.Add(this.dgrSettings);
            this.Controls.Add(this.btnSetCustomSettings);
            this.Controls.Add(this.cbxProcessingMethod);
            this.Controls.Add(this.lblCustomSettings);
            this.Controls.Add(this.lblPreset);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "BatchCustomSettings";
            this.PreviousLocation = new System.Drawing.Point(15, 15);
            this.WindowMoveOffsetX = 15;
            this.WindowMoveOffsetY = 15;
            this.presetControl.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgrSettings)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Data.DataSet dataSet;
        private System.Data.DataTable dataTable;
        private System.Data.DataColumn colSettingsType;
        private System.Data.DataColumn colSettings;
        private System.Windows.Forms.Label lblPreset;
        private KButton btnAddPreset;
        private System.Windows.Forms.Label lblCustomSettings;
        private KComboBox cbxProcessingMethod;
        private KButton btnSetCustomSettings;
        private System.Windows.Forms.DataGridView dgrSettings;
        private BatchProcessingSettingsForm frmDetailsEnhancer;
        private BatchProcessingSettingsForm frmToneCompressor;
        private BatchProcessingSettingsForm frmContrastOptimizer;
        private BatchProcessingSettingsForm frmToneBalancer;
        private BatchProcessingSettingsForm frmAdjust;
        private BatchProcessingSettingsForm frmRealistic;
        private BatchProcessingSettingsForm frmIntensive;
        private KButton btnUpdateSettings;
        private KButton btnRemoveSettings;
        private KButton btnOk;
        private KButton btnRemoveAll;
        private BatchPresetControl presetControl;
        private KScrollBar scrollVertical;
    }
}
