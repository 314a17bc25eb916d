using ZaltaNix;
using ZaltaNix.ToneMapping;

namespace Quarevel.Forms.ToneMapping
{
    partial class SettingsAdjustmentsForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel pnlInside;
        private System.Windows.Forms.Panel panelControls;
        private System.Windows.Forms.Label lblPreset;
        private KButton btnRedo;
        private KButton btnUndo;
        private KScrollablePanel pnlSettings;
        private DisclosureControl dclHelp;
        private System.Windows.Forms.Label lblHelp;
        private System.Windows.Forms.Panel panelCommand;
        private KButton btnDefault;
        private PresetControl ctrlPreset;
        private KComboBox cbxSubMethod;
        private ColorSettingsControl ctrlColor;
        private DisclosureControl dclBlendingBox;
        private BlendingBoxControl ctrlBlendBox;
        private RoundedPanel pnlColorsOuter;
        private RoundedPanel pnlSettingsOuter;
        private KScrollablePanel pnlColors;
        private DisclosureControl dclColors;
        private DisclosureControl dclHdrSettings;


        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
        	this.components = new System.ComponentModel.Container();
        	System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SettingsAdjustmentsForm));
        	this.pnlInside = new System.Windows.Forms.Panel();
        	this.dclColors = new ZaltaNix.DisclosureControl();
        	this.pnlColorsOuter = new ZaltaNix.RoundedPanel();
        	this.pnlColors = new ZaltaNix.KScrollablePanel();
        	this.ctrlColor = new ZaltaNix.ToneMapping.ColorSettingsControl();
        	this.dclBlendingBox = new ZaltaNix.DisclosureControl();
        	this.ctrlBlendBox = new ZaltaNix.ToneMapping.BlendingBoxControl();
        	this.dclHelp = new ZaltaNix.DisclosureControl();
        	this.lblHelp = new System.Windows.Forms.Label();
        	this.panelControls = new System.Windows.Forms.Panel();
        	this.ctrlPreset = new ZaltaNix.PresetControl();
        	this.btnDefault = new ZaltaNix.KButton();
        	this.btnRedo = new ZaltaNix.KButton();
        	this.btnUndo = new ZaltaNix.KButton();
        	this.lblPreset = new System.Windows.Forms.Label();
        	this.panelCommand = new System.Windows.Forms.Panel();
        	this.dclHdrSettings = new ZaltaNix.DisclosureControl();
        	this.pnlSettingsOuter = new ZaltaNix.RoundedPanel();
        	this.pnlSettings = new ZaltaNix.KScrollablePanel();
        	this.cbxSubMethod = new ZaltaNix.KComboBox();
        	this.pnlInside.SuspendLayout();
        	this.dclColors.SuspendLayout();
        	this.pnlColorsOuter.SuspendLayout();
        	this.pnlColors.SuspendLayout();
        	this.dclBlendingBox.SuspendLayout();
        	this.dclHelp.SuspendLayout();
        	this.panelControls.SuspendLayout();
        	this.panelCommand.SuspendLayout();
        	this.dclHdrSettings.SuspendLayout();
        	this.pnlSettingsOuter.SuspendLayout();
        	this.SuspendLayout();
        	// 
        	// pnlInside
        	// 
        	this.pnlInside.BackColor = System.Drawing.Color.Transparent;
        	this.pnlInside.Controls.Add(this.dclColors);
        	this.pnlInside.Controls.Add(this.dclBlendingBox);
        	this.pnlInside.Controls.Add(this.dclHelp);
        	this.pnlInside.Controls.Add(this.panelControls);
        	this.pnlInside.ForeColor = System.Drawing.Color.White;
        	resources.ApplyResources(this.pnlInside, "pnlInside");
        	this.pnlInside.Name = "pnlInside";
        	// 
        	// dclColors
        	// 
        	this.dclColors.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(190)))), ((int)(((byte)(190)))), ((int)(((byte)(190)))));
        	this.dclColors.ButtonForeColor = System.Drawing.Color.White;
        	resources.ApplyResources(this.dclColors, "dclColors");
        	this.dclColors.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Auto;
        	this.dclColors.Controls.Add(this.pnlColorsOuter);
        	this.dclColors.ControlType = Quarevel.Misc.ECustomControlType.Frame;
        	this.dclColors.IconAlwaysVisible = false;
        	this.dclColors.IconLeftMargin = 0;
        	this.dclColors.ImageIcon = null;
        	this.dclColors.IsExpandable = false;
        	this.dclColors.Name = "dclColors";
        	this.dclColors.ShowIcon = false;
        	this.dclColors.SizeOriginal = new System.Drawing.Size(250, 200);
        	this.dclColors.UseBackgroundImage = true;
        	// 
        	// pnlColorsOuter
        	// 
        	this.pnlColorsOuter.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
        	this.pnlColorsOuter.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Auto;
        	this.pnlColorsOuter.Controls.Add(this.pnlColors);
        	this.pnlColorsOuter.ControlType = Quarevel.Misc.ECustomControlType.KControlExteriorBorder;
        	resources.ApplyResources(this.pnlColorsOuter, "pnlColorsOuter");
        	this.pnlColorsOuter.Name = "pnlColorsOuter";
        	// 
        	// pnlColors
        	// 
        	this.pnlColors.BackColor = System.Drawing.Color.Transparent;
        	this.pnlColors.Controls.Add(this.ctrlColor);
        	this.pnlColors.Flipped = false;
        	this.pnlColors.HorizontalScrollEnabled = true;
        	this.pnlColors.HorizontalScrollSize = Quarevel.Misc.ECustomControlSize.Small;
        	this.pnlColors.HorizontalScrollVisible = false;
        	resources.ApplyResources(this.pnlColors, "pnlColors");
        	this.pnlColors.Name = "pnlColors";
        	this.pnlColors.VerticalScrollEnabled = true;
        	this.pnlColors.VerticalScrollSize = Quarevel.Misc.ECustomControlSize.Large;
        	this.pnlColors.VerticalScrollVisible = false;
        	// 
        	// ctrlColor
        	// 
        	this.ctrlColor.BackColor = System.Drawing.Color.Transparent;
        	this.ctrlColor.InstantSliderChange = true;
        	this.ctrlColor.IsBrushButtonEnabled = true;
        	this.ctrlColor.IsBrushButtonVisible = true;
        	this.ctrlColor.IsBrushToolAvailable = true;
        	resources.ApplyResources(this.ctrlColor, "ctrlColor");
        	this.ctrlColor.Name = "ctrlColor";
        	this.ctrlColor.RefreshWhileSliderMove = false;
        	this.ctrlColor.SettingsGetter = null;
        	// 
        	// dclBlendingBox
        	// 
        	this.dclBlendingBox.BackColor = System.Drawing.Color.Transparent;
        	this.dclBlendingBox.ButtonForeColor = System.Drawing.Color.White;
        	resources.ApplyResources(this.dclBlendingBox, "dclBlendingBox");
        	this.dclBlendingBox.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Flat;
        	this.dclBlendingBox.Controls.Add(this.ctrlBlendBox);
        	this.dclBlendingBox.ControlType = Quarevel.Misc.ECustomControlType.Frame;
        	this.dclBlendingBox.ForeColor = System.Drawing.Color.White;
        	this.dclBlendingBox.IconAlwaysVisible = false;
        	this.dclBlendingBox.IconLeftMargin = 0;
        	this.dclBlendingBox.ImageIcon = null;
        	this.dclBlendingBox.IsExpandable = true;
        	this.dclBlendingBox.Name = "dclBlendingBox";
        	this.dclBlendingBox.ShowIcon = false;
        	this.dclBlendingBox.SizeOriginal = new System.Drawing.Size(250, 100);
        	this.dclBlendingBox.UseBackgroundImage = true;
        	this.dclBlendingBox.ExpandedChanged += new System.EventHandler(this.BlendingDisclosureExpandedChanged);
        	// 
        	// ctrlBlendBox
        	// 
        	this.ctrlBlendBox.HasBorder = true;
        	this.ctrlBlendBox.InstantSliderChange = true;
        	this.ctrlBlendBox.IsBrushButtonEnabled = true;
        	this.ctrlBlendBox.IsBrushButtonVisible = true;
        	this.ctrlBlendBox.IsBrushToolAvailable = true;
        	resources.ApplyResources(this.ctrlBlendBox, "ctrlBlendBox");
        	this.ctrlBlendBox.Name = "ctrlBlendBox";
        	this.ctrlBlendBox.OpacityDefaultValue = 0F;
        	this.ctrlBlendBox.RefreshWhileSliderMove = false;
        	this.ctrlBlendBox.SettingsGetter = null;
        	// 
        	// dclHelp
        	// 
        	this.dclHelp.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
        	this.dclHelp.ButtonForeColor = System.Drawing.Color.White;
        	resources.ApplyResources(this.dclHelp, "dclHelp");
        	this.dclHelp.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Auto;
        	this.dclHelp.Controls.Add(this.lblHelp);
        	this.dclHelp.ControlType = Quarevel.Misc.ECustomControlType.WhiteBoardPanel;
        	this.dclHelp.Expanded = false;
        	this.dclHelp.ForeColor = System.Drawing.Color.White;
        	this.dclHelp.IconAlwaysVisible = true;
        	this.dclHelp.IconLeftMargin = 8;
        	this.dclHelp.ImageIcon = null;
        	this.dclHelp.IsExpandable = true;
        	this.dclHelp.Name = "dclHelp";
        	this.dclHelp.ShowIcon = false;
        	this.dclHelp.SizeOriginal = new System.Drawing.Size(250, 56);
        	this.dclHelp.TabStop = false;
        	this.dclHelp.UseBackgroundImage = true;
        	// 
        	// lblHelp
        	// 
        	this.lblHelp.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(237)))), ((int)(((byte)(237)))), ((int)(((byte)(237)))));
        	resources.ApplyResources(this.lblHelp, "lblHelp");
        	this.lblHelp.Name = "lblHelp";
        	// 
        	// panelControls
        	// 
        	this.panelControls.BackColor = System.Drawing.Color.Transparent;
        	this.panelControls.Controls.Add(this.ctrlPreset);
        	this.panelControls.Controls.Add(this.btnDefault);
        	this.panelControls.Controls.Add(this.btnRedo);
        	this.panelControls.Controls.Add(this.btnUndo);
        	this.panelControls.Controls.Add(this.lblPreset);
        	this.panelControls.ForeColor = System.Drawing.Color.White;
        	resources.ApplyResources(this.panelControls, "panelControls");
        	this.panelControls.Name = "panelControls";
        	// 
        	// ctrlPreset
        	// 
        	this.ctrlPreset.AllowDelete = true;
        	this.ctrlPreset.AllowExposureFusion = false;
        	this.ctrlPreset.AllowSave = true;
        	this.ctrlPreset.BackColor = System.Drawing.Color.Transparent;
        	this.ctrlPreset.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Flat;
        	resources.ApplyResources(this.ctrlPreset, "ctrlPreset");
        	this.ctrlPreset.Method = Quarevel.Misc.EToneMappingMethod.DetailsEnhancer;
        	this.ctrlPreset.Name = "ctrlPreset";
        	this.ctrlPreset.ShowAllPresets = false;
        	this.ctrlPreset.TabStop = false;
        	// 
        	// btnDefault
        	// 
        	this.btnDefault.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Flat;
        	this.btnDefault.ControlType = Quarevel.Misc.ECustomControlType.SelectePushButton;
        	resources.ApplyResources(this.btnDefault, "btnDefault");
        	this.btnDefault.Icon = null;
        	this.btnDefault.IsExpanded = false;
        	this.btnDefault.IsFlatButton = false;
        	this.btnDefault.IsPushButton = false;
        	this.btnDefault.IsSelectePushButton = true;
        	this.btnDefault.IsToggleButton = false;
        	this.btnDefault.IsToggled = false;
        	this.btnDefault.Name = "btnDefault";
        	this.btnDefault.PushButtonFace = null;
        	this.btnDefault.TabStop = false;
        	this.btnDefault.UseVisualStyleBackColor = true;
        	// 
        	// btnRedo
        	// 
        	this.btnRedo.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Flat;
        	this.btnRedo.ControlType = Quarevel.Misc.ECustomControlType.KRedo;
        	this.btnRedo.Icon = null;
        	resources.ApplyResources(this.btnRedo, "btnRedo");
        	this.btnRedo.IsExpanded = false;
        	this.btnRedo.IsFlatButton = false;
        	this.btnRedo.IsPushButton = false;
        	this.btnRedo.IsSelectePushButton = true;
        	this.btnRedo.IsToggleButton = false;
        	this.btnRedo.IsToggled = false;
        	this.btnRedo.Name = "btnRedo";
        	this.btnRedo.PushButtonFace = null;
        	this.btnRedo.TabStop = false;
        	// 
        	// btnUndo
        	// 
        	this.btnUndo.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Flat;
        	this.btnUndo.ControlType = Quarevel.Misc.ECustomControlType.KUndo;
        	this.btnUndo.Icon = null;
        	resources.ApplyResources(this.btnUndo, "btnUndo");
        	this.btnUndo.IsExpanded = false;
        	this.btnUndo.IsFlatButton = false;
        	this.btnUndo.IsPushButton = false;
        	this.btnUndo.IsSelectePushButton = true;
        	this.btnUndo.IsToggleButton = false;
        	this.btnUndo.IsToggled = false;
        	this.btnUndo.Name = "btnUndo";
        	this.btnUndo.PushButtonFace = null;
        	this.btnUndo.TabStop = false;
        	// 
        	// lblPreset
        	// 
        	resources.ApplyResources(this.lblPreset, "lblPreset");
        	this.lblPreset.BackColor = System.Drawing.Color.Transparent;
        	this.lblPreset.Name = "lblPreset";
        	// 
        	// panelCommand
        	// 
        	this.panelCommand.BackColor = System.Drawing.Color.Transparent;
        	this.panelCommand.Controls.Add(this.pnlInside);
        	this.panelCommand.ForeColor = System.Drawing.Color.White;
        	resources.ApplyResources(this.panelCommand, "panelCommand");
        	this.panelCommand.Name = "panelCommand";
        	// 
        	// dclHdrSettings
        	// 
        	this.dclHdrSettings.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(190)))), ((int)(((byte)(190)))), ((int)(((byte)(190)))));
        	this.dclHdrSettings.ButtonForeColor = System.Drawing.Color.White;
        	resources.ApplyResources(this.dclHdrSettings, "dclHdrSettings");
        	this.dclHdrSettings.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Flat;
        	this.dclHdrSettings.Controls.Add(this.pnlSettingsOuter);
        	this.dclHdrSettings.ControlType = Quarevel.Misc.ECustomControlType.Frame;
        	this.dclHdrSettings.IconAlwaysVisible = false;
        	this.dclHdrSettings.IconLeftMargin = 0;
        	this.dclHdrSettings.ImageIcon = null;
        	this.dclHdrSettings.IsExpandable = false;
        	this.dclHdrSettings.Name = "dclHdrSettings";
        	this.dclHdrSettings.ShowIcon = false;
        	this.dclHdrSettings.SizeOriginal = new System.Drawing.Size(250, 201);
        	this.dclHdrSettings.UseBackgroundImage = true;
        	// 
        	// pnlSettingsOuter
        	// 
        	this.pnlSettingsOuter.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
        	this.pnlSettingsOuter.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Auto;
        	this.pnlSettingsOuter.Controls.Add(this.pnlSettings);
        	this.pnlSettingsOuter.Controls.Add(this.cbxSubMethod);
        	this.pnlSettingsOuter.ControlType = Quarevel.Misc.ECustomControlType.KControlExteriorBorder;
        	resources.ApplyResources(this.pnlSettingsOuter, "pnlSettingsOuter");
        	this.pnlSettingsOuter.Name = "pnlSettingsOuter";
        	// 
        	// pnlSettings
        	// 
        	this.pnlSettings.BackColor = System.Drawing.Color.Transparent;
        	this.pnlSettings.Flipped = false;
        	this.pnlSettings.HorizontalScrollEnabled = true;
        	this.pnlSettings.HorizontalScrollSize = Quarevel.Misc.ECustomControlSize.Small;
        	this.pnlSettings.HorizontalScrollVisible = false;
        	resources.ApplyResources(this.pnlSettings, "pnlSettings");
        	this.pnlSettings.Name = "pnlSettings";
        	this.pnlSettings.VerticalScrollEnabled = true;
        	this.pnlSettings.VerticalScrollSize = Quarevel.Misc.ECustomControlSize.Large;
        	this.pnlSettings.VerticalScrollVisible = false;
        	// 
        	// cbxSubMethod
        	// 
        	this.cbxSubMethod.BackColor = System.Drawing.Color.Transparent;
        	this.cbxSubMethod.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Flat;
        	this.cbxSubMethod.CustomControlSize = Quarevel.Misc.ECustomControlSize.Large;
        	this.cbxSubMethod.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
        	this.cbxSubMethod.DropDownHeight = 350;
        	this.cbxSubMethod.DropDownItemHeight = 15;
        	this.cbxSubMethod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        	resources.ApplyResources(this.cbxSubMethod, "cbxSubMethod");
        	this.cbxSubMethod.FormattingEnabled = true;
        	this.cbxSubMethod.ItemsCanBeChecked = true;
        	this.cbxSubMethod.Name = "cbxSubMethod";
        	this.cbxSubMethod.TabStop = false;
        	// 
        	// SettingsAdjustmentsForm
        	// 
        	resources.ApplyResources(this, "$this");
        	this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        	this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
        	this.Controls.Add(this.dclHdrSettings);
        	this.Controls.Add(this.panelCommand);
        	this.ForeColor = System.Drawing.Color.White;
        	this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
        	this.Name = "SettingsAdjustmentsForm";
        	this.PreviousLocation = new System.Drawing.Point(15, 15);
        	this.WindowMoveOffsetX = 15;
        	this.WindowMoveOffsetY = 15;
        	this.pnlInside.ResumeLayout(false);
        	this.dclColors.ResumeLayout(false);
        	this.pnlColorsOuter.ResumeLayout(false);
        	this.pnlColors.ResumeLayout(false);
        	this.dclBlendingBox.ResumeLayout(false);
        	this.dclHelp.ResumeLayout(false);
        	this.panelControls.ResumeLayout(false);
        	this.panelControls.PerformLayout();
        	this.panelCommand.ResumeLayout(false);
        	this.dclHdrSettings.ResumeLayout(false);
        	this.pnlSettingsOuter.ResumeLayout(false);
        	this.ResumeLayout(false);
        }
        #endregion
    }
}
