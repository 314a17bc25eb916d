namespace ZaltaNix
{
    partial class PreprocessingOptionsControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PreprocessingOptionsControl));
            this.dclMoreOptions = new ZaltaNix.DisclosureControl();
            this.pnlRawOptions = new System.Windows.Forms.Panel();
            this.pnlLens = new System.Windows.Forms.Panel();
            this.chkLensCorrection = new ZaltaNix.KCheckBox();
            this.cbxLens = new ZaltaNix.KComboBox();
            this.cbxWB = new ZaltaNix.KComboBox();
            this.txtTemperature = new ZaltaNix.TouchAwareTextBox();
            this.btnPreview = new ZaltaNix.KButton();
            this.cbxRGB = new ZaltaNix.KComboBox();
            this.lblWB = new System.Windows.Forms.Label();
            this.lblLoadingWB = new System.Windows.Forms.Label();
            this.lblColorSpace = new System.Windows.Forms.Label();
            this.lblDenoisStrength = new System.Windows.Forms.Label();
            this.lblStrengthValue = new System.Windows.Forms.Label();
            this.chkCorrectCA = new ZaltaNix.KCheckBox();
            this.sldStrength = new ZaltaNix.KSlider();
            this.chkReduceNoise = new ZaltaNix.KCheckBox();
            this.chkAllowFusion = new ZaltaNix.KCheckBox();
            this.dclMoreOptions.SuspendLayout();
            this.pnlRawOptions.SuspendLayout();
            this.pnlLens.SuspendLayout();
            this.SuspendLayout();
            // 
            // dclMoreOptions
            // 
            this.dclMoreOptions.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(246)))), ((int)(((byte)(246)))), ((int)(((byte)(246)))));
            this.dclMoreOptions.ButtonForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(this.dclMoreOptions, "dclMoreOptions");
            this.dclMoreOptions.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Default;
            this.dclMoreOptions.Controls.Add(this.pnlRawOptions);
            this.dclMoreOptions.Controls.Add(this.lblDenoisStrength);
            this.dclMoreOptions.Controls.Add(this.lblStrengthValue);
            this.dclMoreOptions.Controls.Add(this.chkCorrectCA);
            this.dclMoreOptions.Controls.Add(this.sldStrength);
            this.dclMoreOptions.ControlType = Quarevel.Misc.ECustomControlType.Disclosure;
            this.dclMoreOptions.IconAlwaysVisible = false;
            this.dclMoreOptions.IconLeftMargin = 0;
            this.dclMoreOptions.ImageIcon = null;
            this.dclMoreOptions.IsExpandable = true;
            this.dclMoreOptions.Name = "dclMoreOptions";
            this.dclMoreOptions.ShowIcon = false;
            this.dclMoreOptions.SizeOriginal = new System.Drawing.Size(502, 264);
            this.dclMoreOptions.UseBackgroundImage = true;
            // 
            // pnlRawOptions
            // 
            this.pnlRawOptions.Controls.Add(this.pnlLens);
            this.pnlRawOptions.Controls.Add(this.cbxWB);
            this.pnlRawOptions.Controls.Add(this.txtTemperature);
            this.pnlRawOptions.Controls.Add(this.btnPreview);
            this.pnlRawOptions.Controls.Add(this.cbxRGB);
            this.pnlRawOptions.Controls.Add(this.lblWB);
            this.pnlRawOptions.Controls.Add(this.lblLoadingWB);
            this.pnlRawOptions.Controls.Add(this.lblColorSpace);
            resources.ApplyResources(this.pnlRawOptions, "pnlRawOptions");
            this.pnlRawOptions.Name = "pnlRawOptions";
            // 
            // pnlLens
            // 
            this.pnlLens.Controls.Add(this.chkLensCorrection);
            this.pnlLens.Controls.Add(this.cbxLens);
            resources.ApplyResources(this.pnlLens, "pnlLens");
            this.pnlLens.Name = "pnlLens";
            // 
            // chkLensCorrection
            // 
            this.chkLensCorrection.BackColor = System.Drawing.Color.Transparent;
            this.chkLensCorrection.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Default;
            this.chkLensCorrection.CustomControlSize = Quarevel.Misc.ECustomControlSize.Small;
            resources.ApplyResources(this.chkLensCorrection, "chkLensCorrection");
            this.chkLensCorrection.Name = "chkLensCorrection";
            this.chkLensCorrection.UseVisualStyleBackColor = false;
            // 
            // cbxLens
            // 
            this.cbxLens.BackColor = System.Drawing.Color.Transparent;
            this.cbxLens.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Default;
            this.cbxLens.CustomControlSize = Quarevel.Misc.ECustomControlSize.Small;
            this.cbxLens.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.cbxLens.DropDownHeight = 124;
            this.cbxLens.DropDownItemHeight = 14;
            this.cbxLens.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cbxLens, "cbxLens");
            this.cbxLens.ItemsCanBeChecked = true;
            this.cbxLens.Name = "cbxLens";
            // 
            // cbxWB
            // 
            this.cbxWB.BackColor = System.Drawing.Color.Transparent;
            this.cbxWB.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Default;
            this.cbxWB.CustomControlSize = Quarevel.Misc.ECustomControlSize.Small;
            this.cbxWB.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.cbxWB.DropDownHeight = 200;
            this.cbxWB.DropDownItemHeight = 14;
            this.cbxWB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cbxWB, "cbxWB");
            this.cbxWB.ItemsCanBeChecked = true;
            this.cbxWB.Name = "cbxWB";
            // 
            // txtTemperature
            // 
            this.txtTemperature.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.txtTemperature, "txtTemperature");
            this.txtTemperature.Name = "txtTemperature";
            // 
            // btnPreview
            // 
            this.btnPreview.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Default;
            this.btnPreview.ControlType = Quarevel.Misc.ECustomControlType.ButtonLight;
            resources.ApplyResources(this.btnPreview, "btnPreview");
            this.btnPreview.Icon = null;
            this.btnPreview.IsExpanded = false;
            this.btnPreview.IsFlatButton = false;
            this.btnPreview.IsPushButton = false;
            this.btnPreview.IsSelectePushButton = true;
            this.btnPreview.IsToggleButton = false;
            this.btnPreview.IsToggled = false;
            this.btnPreview.Name = "btnPreview";
            this.btnPreview.PushButtonFace = null;
            // 
            // cbxRGB
            // 
            this.cbxRGB.BackColor = System.Drawing.Color.Transparent;
            this.cbxRGB.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Default;
            this.cbxRGB.CustomControlSize = Quarevel.Misc.ECustomControlSize.Small;
            this.cbxRGB.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.cbxRGB.DropDownHeight = 200;
            this.cbxRGB.DropDownItemHeight = 14;
            this.cbxRGB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cbxRGB, "cbxRGB");
            this.cbxRGB.Items.AddRange(new object[] {
            resources.GetString("cbxRGB.Items"),
            resources.GetString("cbxRGB.Items1"),
            resources.GetString("cbxRGB.Items2")});
            this.cbxRGB.ItemsCanBeChecked = true;
            this.cbxRGB.Name = "cbxRGB";
            // 
            // lblWB
            // 
            resources.ApplyResources(this.lblWB, "lblWB");
            this.lblWB.Name = "lblWB";
            // 
            // lblLoadingWB
            // 
            resources.ApplyResources(this.lblLoadingWB, "lblLoadingWB");
            this.lblLoadingWB.ForeColor = System.Drawing.Color.Green;
            this.lblLoadingWB.Name = "lblLoadingWB";
            // 
            // lblColorSpace
            // 
            resources.ApplyResources(this.lblColorSpace, "lblColorSpace");
            this.lblColorSpace.Name = "lblColorSpace";
            // 
            // lblDenoisStrength
            // 
            resources.ApplyResources(this.lblDenoisStrength, "lblDenoisStrength");
            this.lblDenoisStrength.Name = "lblDenoisStrength";
            // 
            // lblStrengthValue
            // 
            resources.ApplyResources(this.lblStrengthValue, "lblStrengthValue");
            this.lblStrengthValue.Name = "lblStrengthValue";
            // 
            // chkCorrectCA
            // 
            this.chkCorrectCA.BackColor = System.Drawing.Color.Transparent;
            this.chkCorrectCA.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Default;
            this.chkCorrectCA.CustomControlSize = Quarevel.Misc.ECustomControlSize.Normal;
            resources.ApplyResources(this.chkCorrectCA, "chkCorrectCA");
            this.chkCorrectCA.Name = "chkCorrectCA";
            this.chkCorrectCA.UseVisualStyleBackColor = false;
            // 
            // sldStrength
            // 
            this.sldStrength.BackColor = System.Drawing.Color.Transparent;
            this.sldStrength.BigValue = 10F;
            this.sldStrength.CurrentValue = 0.4F;
            this.sldStrength.DefaultValue = 0F;
            this.sldStrength.DisableForSmoothing = true;
            this.sldStrength.DoubleClickResetsValue = true;
            resources.ApplyResources(this.sldStrength, "sldStrength");
            this.sldStrength.MaxValue = 150F;
            this.sldStrength.MinValue = 50F;
            this.sldStrength.Name = "sldStrength";
            this.sldStrength.RealTime = false;
            this.sldStrength.ShowScale = false;
            this.sldStrength.ShowText = false;
            this.sldStrength.ShowValueAsFloat = false;
            this.sldStrength.SliderSize = ZaltaNix.KSlider.ESliderSize.Small;
            this.sldStrength.SmallValue = 5F;
            this.sldStrength.SpacingBetweenTextAndSlider = 4;
            this.sldStrength.TextBoxValueBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
            this.sldStrength.TextHeight = 15;
            // 
            // chkReduceNoise
            // 
            this.chkReduceNoise.BackColor = System.Drawing.Color.Transparent;
            this.chkReduceNoise.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Default;
            this.chkReduceNoise.CustomControlSize = Quarevel.Misc.ECustomControlSize.Normal;
            resources.ApplyResources(this.chkReduceNoise, "chkReduceNoise");
            this.chkReduceNoise.Name = "chkReduceNoise";
            this.chkReduceNoise.UseVisualStyleBackColor = false;
            // 
            // chkAllowFusion
            // 
            this.chkAllowFusion.BackColor = System.Drawing.Color.Transparent;
            this.chkAllowFusion.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Default;
            this.chkAllowFusion.CustomControlSize = Quarevel.Misc.ECustomControlSize.Normal;
            resources.ApplyResources(this.chkAllowFusion, "chkAllowFusion");
            this.chkAllowFusion.Name = "chkAllowFusion";
            this.chkAllowFusion.UseVisualStyleBackColor = false;
            // 
            // PreprocessingOptionsControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(246)))), ((int)(((byte)(246)))), ((int)(((byte)(246)))));
            this.Controls.Add(this.dclMoreOptions);
            this.Controls.Add(this.chkReduceNoise);
            this.Controls.Add(this.chkAllowFusion);
            this.Name = "PreprocessingOptionsControl";
            this.dclMoreOptions.ResumeLayout(false);
            this.dclMoreOptions.PerformLayout();
            this.pnlRawOptions.ResumeLayout(false);
            this.pnlRawOptions.PerformLayout();
            this.pnlLens.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private ZaltaNix.KComboBox cbxLens;
        private ZaltaNix.KCheckBox chkLensCorrection;
        private ZaltaNix.KCheckBox chkAllowFusion;
        private System.Windows.Forms.Label lblLoadingWB;
        private System.Windows.Forms.Label lblColorSpace;
        private System.Windows.Forms.Label lblWB;
        private ZaltaNix.KComboBox cbxRGB;
        private ZaltaNix.KButton btnPreview;
        private ZaltaNix.TouchAwareTextBox txtTemperature;
        private ZaltaNix.KComboBox cbxWB;
        private System.Windows.Forms.Label lblStrengthValue;
        private ZaltaNix.KSlider sldStrength;
        private ZaltaNix.KCheckBox chkReduceNoise;
        private ZaltaNix.KCheckBox chkCorrectCA;
        private System.Windows.Forms.Panel pnlRawOptions;
        private System.Windows.Forms.Panel pnlLens;
        private ZaltaNix.DisclosureControl dclMoreOptions;
        private System.Windows.Forms.Label lblDenoisStrength;
    }
}
