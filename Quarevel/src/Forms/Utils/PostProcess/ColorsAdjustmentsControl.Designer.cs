namespace Quarevel.Forms.Utils.PostProcess
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    using ZaltaNix;
    using Quarevel.Misc;

    /// <summary>
    /// User control that holds a list of sliders for adjustments of saturation of certain colors
    /// This control should be used for post-processing controls
    /// </summary>
	
    partial class ColorsAdjustmentsControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ColorsAdjustmentsControl));
            this.sldRed = new ZaltaNix.KSlider();
            this.sldOrange = new ZaltaNix.KSlider();
            this.sldYellow = new ZaltaNix.KSlider();
            this.sldGreen = new ZaltaNix.KSlider();
            this.sldAqua = new ZaltaNix.KSlider();
            this.sldBlue = new ZaltaNix.KSlider();
            this.sldPurple = new ZaltaNix.KSlider();
            this.sldMagenta = new ZaltaNix.KSlider();
            this.lblRed = new System.Windows.Forms.Label();
            this.lblOrange = new System.Windows.Forms.Label();
            this.lblYellow = new System.Windows.Forms.Label();
            this.lblGreen = new System.Windows.Forms.Label();
            this.lblAqua = new System.Windows.Forms.Label();
            this.lblBlue = new System.Windows.Forms.Label();
            this.lblPurple = new System.Windows.Forms.Label();
            this.lblMagenta = new System.Windows.Forms.Label();
            this.lblRedVal = new System.Windows.Forms.TextBox();
            this.lblOrangeVal = new System.Windows.Forms.TextBox();
            this.lblYellowVal = new System.Windows.Forms.TextBox();
            this.lblGreenVal = new System.Windows.Forms.TextBox();
            this.lblAquaVal = new System.Windows.Forms.TextBox();
            this.lblBlueVal = new System.Windows.Forms.TextBox();
            this.lblPurpleVal = new System.Windows.Forms.TextBox();
            this.lblMagentaVal = new System.Windows.Forms.TextBox();
            this.lblAdjustSaturation = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // sldRed
            // 
            this.sldRed.BackColor = System.Drawing.Color.Transparent;
            this.sldRed.BigValue = 10F;
            this.sldRed.CurrentValue = 0F;
            this.sldRed.DefaultValue = 0F;
            this.sldRed.DisableForSmoothing = true;
            this.sldRed.DoubleClickResetsValue = true;
            resources.ApplyResources(this.sldRed, "sldRed");
            this.sldRed.MaxValue = 100F;
            this.sldRed.MinValue = -100F;
            this.sldRed.Name = "sldRed";
            this.sldRed.RealTime = true;
            this.sldRed.ShowScale = true;
            this.sldRed.ShowText = false;
            this.sldRed.ShowValueAsFloat = false;
            this.sldRed.SliderSize = ZaltaNix.KSlider.ESliderSize.Small;
            this.sldRed.SmallValue = 1F;
            this.sldRed.TextBoxValueBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
            this.sldRed.TextHeight = 15;
            this.sldRed.SliderValueChanged += new ZaltaNix.KSlider.SliderValueHandler(this.SliderValueChanged);
            this.sldRed.SliderValueChanging += new ZaltaNix.KSlider.SliderValueHandler(this.SliderValueChanging);
            // 
            // sldOrange
            // 
            this.sldOrange.BackColor = System.Drawing.Color.Transparent;
            this.sldOrange.BigValue = 10F;
            this.sldOrange.CurrentValue = 0F;
            this.sldOrange.DefaultValue = 0F;
            this.sldOrange.DisableForSmoothing = true;
            this.sldOrange.DoubleClickResetsValue = true;
            resources.ApplyResources(this.sldOrange, "sldOrange");
            this.sldOrange.MaxValue = 100F;
            this.sldOrange.MinValue = -100F;
            this.sldOrange.Name = "sldOrange";
            this.sldOrange.RealTime = true;
            this.sldOrange.ShowScale = true;
            this.sldOrange.ShowText = false;
            this.sldOrange.ShowValueAsFloat = false;
            this.sldOrange.SliderSize = ZaltaNix.KSlider.ESliderSize.Small;
            this.sldOrange.SmallValue = 1F;
            this.sldOrange.TextBoxValueBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
            this.sldOrange.TextHeight = 15;
            this.sldOrange.SliderValueChanged += new ZaltaNix.KSlider.SliderValueHandler(this.SliderValueChanged);
            this.sldOrange.SliderValueChanging += new ZaltaNix.KSlider.SliderValueHandler(this.SliderValueChanging);
            // 
            // sldYellow
            // 
            this.sldYellow.BackColor = System.Drawing.Color.Transparent;
            this.sldYellow.BigValue = 10F;
            this.sldYellow.CurrentValue = 0F;
            this.sldYellow.DefaultValue = 0F;
            this.sldYellow.DisableForSmoothing = true;
            this.sldYellow.DoubleClickResetsValue = true;
            resources.ApplyResources(this.sldYellow, "sldYellow");
            this.sldYellow.MaxValue = 100F;
            this.sldYellow.MinValue = -100F;
            this.sldYellow.Name = "sldYellow";
            this.sldYellow.RealTime = true;
            this.sldYellow.ShowScale = true;
            this.sldYellow.ShowText = false;
            this.sldYellow.ShowValueAsFloat = false;
            this.sldYellow.SliderSize = ZaltaNix.KSlider.ESliderSize.Small;
            this.sldYellow.SmallValue = 1F;
            this.sldYellow.TextBoxValueBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
            this.sldYellow.TextHeight = 15;
            this.sldYellow.SliderValueChanged += new ZaltaNix.KSlider.SliderValueHandler(this.SliderValueChanged);
            this.sldYellow.SliderValueChanging += new ZaltaNix.KSlider.SliderValueHandler(this.SliderValueChanging);
            // 
            // sldGreen
            // 
            this.sldGreen.BackColor = System.Drawing.Color.Transparent;
            this.sldGreen.BigValue = 10F;
            this.sldGreen.CurrentValue = 0F;
            this.sldGreen.DefaultValue = 0F;
            this.sldGreen.DisableForSmoothing = true;
            this.sldGreen.DoubleClickResetsValue = true;
            resources.ApplyResources(this.sldGreen, "sldGreen");
            this.sldGreen.MaxValue = 100F;
            this.sldGreen.MinValue = -100F;
            this.sldGreen.Name = "sldGreen";
            this.sldGreen.RealTime = true;
            this.sldGreen.ShowScale = true;
            this.sldGreen.ShowText = false;
            this.sldGreen.ShowValueAsFloat = false;
            this.sldGreen.SliderSize = ZaltaNix.KSlider.ESliderSize.Small;
            this.sldGreen.SmallValue = 1F;
            this.sldGreen.TextBoxValueBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
            this.sldGreen.TextHeight = 15;
            this.sldGreen.SliderValueChanged += new ZaltaNix.KSlider.SliderValueHandler(this.SliderValueChanged);
            this.sldGreen.SliderValueChanging += new ZaltaNix.KSlider.SliderValueHandler(this.SliderValueChanging);
            // 
            // sldAqua
            // 
            this.sldAqua.BackColor = System.Drawing.Color.Transparent;
            this.sldAqua.BigValue = 10F;
            this.sldAqua.CurrentValue = 0F;
            this.sldAqua.DefaultValue = 0F;
            this.sldAqua.DisableForSmoothing = true;
            this.sldAqua.DoubleClickResetsValue = true;
            resources.ApplyResources(this.sldAqua, "sldAqua");
            this.sldAqua.MaxValue = 100F;
            this.sldAqua.MinValue = -100F;
            this.sldAqua.Name = "sldAqua";
            this.sldAqua.RealTime = true;
            this.sldAqua.ShowScale = true;
            this.sldAqua.ShowText = false;
            this.sldAqua.ShowValueAsFloat = false;
            this.sldAqua.SliderSize = ZaltaNix.KSlider.ESliderSize.Small;
            this.sldAqua.SmallValue = 1F;
            this.sldAqua.TextBoxValueBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
            this.sldAqua.TextHeight = 15;
            this.sldAqua.SliderValueChanged += new ZaltaNix.KSlider.SliderValueHandler(this.SliderValueChanged);
            this.sldAqua.SliderValueChanging += new ZaltaNix.KSlider.SliderValueHandler(this.SliderValueChanging);
            // 
            // sldBlue
            // 
            this.sldBlue.BackColor = System.Drawing.Color.Transparent;
            this.sldBlue.BigValue = 10F;
            this.sldBlue.CurrentValue = 0F;
            this.sldBlue.DefaultValue = 0F;
            this.sldBlue.DisableForSmoothing = true;
            this.sldBlue.DoubleClickResetsValue = true;
            resources.ApplyResources(this.sldBlue, "sldBlue");
            this.sldBlue.MaxValue = 100F;
            this.sldBlue.MinValue = -100F;
            this.sldBlue.Name = "sldBlue";
            this.sldBlue.RealTime = true;
            this.sldBlue.ShowScale = true;
            this.sldBlue.ShowText = false;
            this.sldBlue.ShowValueAsFloat = false;
            this.sldBlue.SliderSize = ZaltaNix.KSlider.ESliderSize.Small;
            this.sldBlue.SmallValue = 1F;
            this.sldBlue.TextBoxValueBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
            this.sldBlue.TextHeight = 15;
            this.sldBlue.SliderValueChanged += new ZaltaNix.KSlider.SliderValueHandler(this.SliderValueChanged);
            this.sldBlue.SliderValueChanging += new ZaltaNix.KSlider.SliderValueHandler(this.SliderValueChanging);
            // 
            // sldPurple
            // 
            this.sldPurple.BackColor = System.Drawing.Color.Transparent;
            this.sldPurple.BigValue = 10F;
            this.sldPurple.CurrentValue = 0F;
            this.sldPurple.DefaultValue = 0F;
            this.sldPurple.DisableForSmoothing = true;
            this.sldPurple.DoubleClickResetsValue = true;
            resources.ApplyResources(this.sldPurple, "sldPurple");
            this.sldPurple.MaxValue = 100F;
            this.sldPurple.MinValue = -100F;
            this.sldPurple.Name = "sldPurple";
            this.sldPurple.RealTime = true;
            this.sldPurple.ShowScale = true;
            this.sldPurple.ShowText = false;
            this.sldPurple.ShowValueAsFloat = false;
            this.sldPurple.SliderSize = ZaltaNix.KSlider.ESliderSize.Small;
            this.sldPurple.SmallValue = 1F;
            this.sldPurple.TextBoxValueBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
            this.sldPurple.TextHeight = 15;
            this.sldPurple.SliderValueChanged += new ZaltaNix.KSlider.SliderValueHandler(this.SliderValueChanged);
            this.sldPurple.SliderValueChanging += new ZaltaNix.KSlider.SliderValueHandler(this.SliderValueChanging);
            // 
            // sldMagenta
            // 
            this.sldMagenta.BackColor = System.Drawing.Color.Transparent;
            this.sldMagenta.BigValue = 10F;
            this.sldMagenta.CurrentValue = 0F;
            this.sldMagenta.DefaultValue = 0F;
            this.sldMagenta.DisableForSmoothing = true;
            this.sldMagenta.DoubleClickResetsValue = true;
            resources.ApplyResources(this.sldMagenta, "sldMagenta");
            this.sldMagenta.MaxValue = 100F;
            this.sldMagenta.MinValue = -100F;
            this.sldMagenta.Name = "sldMagenta";
            this.sldMagenta.RealTime = true;
            this.sldMagenta.ShowScale = true;
            this.sldMagenta.ShowText = false;
            this.sldMagenta.ShowValueAsFloat = false;
            this.sldMagenta.SliderSize = ZaltaNix.KSlider.ESliderSize.Small;
            this.sldMagenta.SmallValue = 1F;
            this.sldMagenta.TextBoxValueBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
            this.sldMagenta.TextHeight = 15;
            this.sldMagenta.SliderValueChanged += new ZaltaNix.KSlider.SliderValueHandler(this.SliderValueChanged);
            this.sldMagenta.SliderValueChanging += new ZaltaNix.KSlider.SliderValueHandler(this.SliderValueChanging);
            // 
            // lblRed
            // 
            resources.ApplyResources(this.lblRed, "lblRed");
            this.lblRed.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            this.lblRed.Name = "lblRed";
            // 
            // lblOrange
            // 
            resources.ApplyResources(this.lblOrange, "lblOrange");
            this.lblOrange.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            this.lblOrange.Name = "lblOrange";
            // 
            // lblYellow
            // 
            resources.ApplyResources(this.lblYellow, "lblYellow");
            this.lblYellow.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            this.lblYellow.Name = "lblYellow";
            // 
            // lblGreen
            // 
            resources.ApplyResources(this.lblGreen, "lblGreen");
            this.lblGreen.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            this.lblGreen.Name = "lblGreen";
            // 
            // lblAqua
            // 
            resources.ApplyResources(this.lblAqua, "lblAqua");
            this.lblAqua.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            this.lblAqua.Name = "lblAqua";
            // 
            // lblBlue
            // 
            resources.ApplyResources(this.lblBlue, "lblBlue");
            this.lblBlue.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            this.lblBlue.Name = "lblBlue";
            // 
            // lblPurple
            // 
            resources.ApplyResources(this.lblPurple, "lblPurple");
            this.lblPurple.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            this.lblPurple.Name = "lblPurple";
            // 
            // lblMagenta
            // 
            resources.ApplyResources(this.lblMagenta, "lblMagenta");
            this.lblMagenta.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            this.lblMagenta.Name = "lblMagenta";
            // 
            // lblRedVal
            // 
            this.lblRedVal.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.lblRedVal, "lblRedVal");
            this.lblRedVal.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            this.lblRedVal.Name = "lblRedVal";
            this.lblRedVal.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.KeyPressed);
            this.lblRedVal.Validating += new System.ComponentModel.CancelEventHandler(this.ValueValidating);
            this.lblRedVal.Validated += new System.EventHandler(this.ValueValidated);
            // 
            // lblOrangeVal
            // 
            this.lblOrangeVal.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.lblOrangeVal, "lblOrangeVal");
            this.lblOrangeVal.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            this.lblOrangeVal.Name = "lblOrangeVal";
            this.lblOrangeVal.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.KeyPressed);
            this.lblOrangeVal.Validating += new System.ComponentModel.CancelEventHandler(this.ValueValidating);
            this.lblOrangeVal.Validated += new System.EventHandler(this.ValueValidated);
            // 
            // lblYellowVal
            // 
            this.lblYellowVal.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.lblYellowVal, "lblYellowVal");
            this.lblYellowVal.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            this.lblYellowVal.Name = "lblYellowVal";
            this.lblYellowVal.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.KeyPressed);
            this.lblYellowVal.Validating += new System.ComponentModel.CancelEventHandler(this.ValueValidating);
            this.lblYellowVal.Validated += new System.EventHandler(this.ValueValidated);
            // 
            // lblGreenVal
            // 
            this.lblGreenVal.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.lblGreenVal, "lblGreenVal");
            this.lblGreenVal.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            this.lblGreenVal.Name = "lblGreenVal";
            this.lblGreenVal.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.KeyPressed);
            this.lblGreenVal.Validating += new System.ComponentModel.CancelEventHandler(this.ValueValidating);
            this.lblGreenVal.Validated += new System.EventHandler(this.ValueValidated);
            // 
            // lblAquaVal
            // 
            this.lblAquaVal.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.lblAquaVal, "lblAquaVal");
            this.lblAquaVal.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            this.lblAquaVal.Name = "lblAquaVal";
            this.lblAquaVal.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.KeyPressed);
            this.lblAquaVal.Validating += new System.ComponentModel.CancelEventHandler(this.ValueValidating);
            this.lblAquaVal.Validated += new System.EventHandler(this.ValueValidated);
            // 
            // lblBlueVal
            // 
            this.lblBlueVal.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.lblBlueVal, "lblBlueVal");
            this.lblBlueVal.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            this.lblBlueVal.Name = "lblBlueVal";
            this.lblBlueVal.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.KeyPressed);
            this.lblBlueVal.Validating += new System.ComponentModel.CancelEventHandler(this.ValueValidating);
            this.lblBlueVal.Validated += new System.EventHandler(this.ValueValidated);
            // 
            // lblPurpleVal
            // 
            this.lblPurpleVal.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.lblPurpleVal, "lblPurpleVal");
            this.lblPurpleVal.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            this.lblPurpleVal.Name = "lblPurpleVal";
            this.lblPurpleVal.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.KeyPressed);
            this.lblPurpleVal.Validating += new System.ComponentModel.CancelEventHandler(this.ValueValidating);
            this.lblPurpleVal.Validated += new System.EventHandler(this.ValueValidated);
            // 
            // lblMagentaVal
            // 
            this.lblMagentaVal.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.lblMagentaVal, "lblMagentaVal");
            this.lblMagentaVal.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            this.lblMagentaVal.Name = "lblMagentaVal";
            this.lblMagentaVal.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.KeyPressed);
            this.lblMagentaVal.Validating += new System.ComponentModel.CancelEventHandler(this.ValueValidating);
            this.lblMagentaVal.Validated += new System.EventHandler(this.ValueValidated);
            // 
            // lblAdjustSaturation
            // 
            resources.ApplyResources(this.lblAdjustSaturation, "lblAdjustSaturation");
            this.lblAdjustSaturation.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            this.lblAdjustSaturation.Name = "lblAdjustSaturation";
            // 
            // ColorsAdjustmentsControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(96)))), ((int)(((byte)(96)))), ((int)(((byte)(96)))));
            this.Controls.Add(this.lblAdjustSaturation);
            this.Controls.Add(this.lblMagentaVal);
            this.Controls.Add(this.lblPurpleVal);
            this.Controls.Add(this.lblBlueVal);
            this.Controls.Add(this.lblAquaVal);
            this.Controls.Add(this.lblGreenVal);
            this.Controls.Add(this.lblYellowVal);
            this.Controls.Add(this.lblOrangeVal);
            this.Controls.Add(this.lblRedVal);
            this.Controls.Add(this.lblMagenta);
            this.Controls.Add(this.lblPurple);
            this.Controls.Add(this.lblBlue);
            this.Controls.Add(this.lblAqua);
            this.Controls.Add(this.lblGreen);
            this.Controls.Add(this.lblYellow);
            this.Controls.Add(this.lblOrange);
            this.Controls.Add(this.lblRed);
            this.Controls.Add(this.sldMagenta);
            this.Controls.Add(this.sldPurple);
            this.Controls.Add(this.sldBlue);
            this.Controls.Add(this.sldAqua);
            this.Controls.Add(this.sldGreen);
            this.Controls.Add(this.sldYellow);
            this.Controls.Add(this.sldOrange);
            this.Controls.Add(this.sldRed);
            this.Name = "ColorsAdjustmentsControl";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        public override Label[] LocalizableLabels
        {
            get
            {
                return new Label[] { this.lblRed, this.lblOrange, this.lblYellow, this.lblGreen, this.lblAqua,
                    this.lblBlue, this.lblPurple, this.lblMagenta };
            }
        }

        public override TextBox[] ValueLabels
        {
            get
            {
                return new TextBox[] { this.lblRedVal, this.lblOrangeVal, this.lblYellowVal, this.lblGreenVal, this.lblAquaVal,
                    this.lblBlueVal, this.lblPurpleVal, this.lblMagentaVal };
            }
        }

        public override KSlider[] Sliders
        {
            get
            {
                return new KSlider[] { this.sldRed, this.sldOrange, this.sldYellow, this.sldGreen, this.sldAqua,
                    this.sldBlue, this.sldPurple, this.sldMagenta };
            }
        }

        public string TitleLabelText
        {
            set { this.lblAdjustSaturation.Text = value; }
        }

        #region Private Variables and Methods

        private ZaltaNix.KSlider sldRed;
        private ZaltaNix.KSlider sldOrange;
        private ZaltaNix.KSlider sldYellow;
        private ZaltaNix.KSlider sldGreen;
        private ZaltaNix.KSlider sldAqua;
        private ZaltaNix.KSlider sldBlue;
        private ZaltaNix.KSlider sldPurple;
        private ZaltaNix.KSlider sldMagenta;
        private System.Windows.Forms.Label lblRed;
        private System.Windows.Forms.Label lblOrange;
        private System.Windows.Forms.Label lblYellow;
        private System.Windows.Forms.Label lblGreen;
        private System.Windows.Forms.Label lblAqua;
        private System.Windows.Forms.Label lblBlue;
        private System.Windows.Forms.Label lblPurple;
        private System.Windows.Forms.Label lblMagenta;
        private System.Windows.Forms.TextBox lblRedVal;
        private System.Windows.Forms.TextBox lblOrangeVal;
        private System.Windows.Forms.TextBox lblYellowVal;
        private System.Windows.Forms.TextBox lblGreenVal;
        private System.Windows.Forms.TextBox lblAquaVal;
        private System.Windows.Forms.TextBox lblBlueVal;
        private System.Windows.Forms.TextBox lblPurpleVal;
        private System.Windows.Forms.TextBox lblMagentaVal;
        private System.Windows.Forms.Label lblAdjustSaturation;

        #endregion
    }

}
