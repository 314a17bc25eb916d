namespace Quarevel.Forms.Utils.PostProcess
{
    partial class SharpeningControl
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
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SharpeningControl));
            this.sldThreshold = new ZaltaNix.KSlider();
            this.sldRadius = new ZaltaNix.KSlider();
            this.sldAmount = new ZaltaNix.KSlider();
            this.lblThresholdVal = new System.Windows.Forms.TextBox();
            this.lblRadiusVal = new System.Windows.Forms.TextBox();
            this.lblAmountVal = new System.Windows.Forms.TextBox();
            this.lblAmount = new System.Windows.Forms.Label();
            this.lblThreshold = new System.Windows.Forms.Label();
            this.lblRadius = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // sldThreshold
            // 
            this.sldThreshold.BackColor = System.Drawing.Color.Transparent;
            this.sldThreshold.BigValue = 1F;
            this.sldThreshold.CurrentValue = 0.4F;
            this.sldThreshold.DefaultValue = 0F;
            this.sldThreshold.DisableForSmoothing = true;
            this.sldThreshold.DoubleClickResetsValue = true;
            resources.ApplyResources(this.sldThreshold, "sldThreshold");
            this.sldThreshold.MaxValue = 20F;
            this.sldThreshold.MinValue = 0F;
            this.sldThreshold.Name = "sldThreshold";
            this.sldThreshold.RealTime = true;
            this.sldThreshold.ShowScale = true;
            this.sldThreshold.ShowText = false;
            this.sldThreshold.ShowValueAsFloat = false;
            this.sldThreshold.SliderSize = ZaltaNix.KSlider.ESliderSize.Medium;
            this.sldThreshold.SmallValue = 1F;
            this.sldThreshold.TextBoxValueBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
            this.sldThreshold.TextHeight = 15;
            this.sldThreshold.SliderValueChanged += new ZaltaNix.KSlider.SliderValueHandler(this.SliderValueChanged);
            this.sldThreshold.SliderValueChanging += new ZaltaNix.KSlider.SliderValueHandler(this.SliderValueChanging);
            // 
            // sldRadius
            // 
            this.sldRadius.BackColor = System.Drawing.Color.Transparent;
            this.sldRadius.BigValue = 1F;
            this.sldRadius.CurrentValue = 1F;
            this.sldRadius.DefaultValue = 1F;
            this.sldRadius.DisableForSmoothing = true;
            this.sldRadius.DoubleClickResetsValue = true;
            resources.ApplyResources(this.sldRadius, "sldRadius");
            this.sldRadius.MaxValue = 3F;
            this.sldRadius.MinValue = 0.5F;
            this.sldRadius.Name = "sldRadius";
            this.sldRadius.RealTime = true;
            this.sldRadius.ShowScale = true;
            this.sldRadius.ShowText = false;
            this.sldRadius.ShowValueAsFloat = false;
            this.sldRadius.SliderSize = ZaltaNix.KSlider.ESliderSize.Medium;
            this.sldRadius.SmallValue = 0.1F;
            this.sldRadius.TextBoxValueBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
            this.sldRadius.TextHeight = 15;
            this.sldRadius.SliderValueChanged += new ZaltaNix.KSlider.SliderValueHandler(this.SliderValueChanged);
            this.sldRadius.SliderValueChanging += new ZaltaNix.KSlider.SliderValueHandler(this.SliderValueChanging);
            // 
            // sldAmount
            // 
            this.sldAmount.BackColor = System.Drawing.Color.Transparent;
            this.sldAmount.BigValue = 1F;
            this.sldAmount.CurrentValue = 0F;
            this.sldAmount.DefaultValue = 0F;
            this.sldAmount.DisableForSmoothing = true;
            this.sldAmount.DoubleClickResetsValue = true;
            resources.ApplyResources(this.sldAmount, "sldAmount");
            this.sldAmount.MaxValue = 150F;
            this.sldAmount.MinValue = 0F;
            this.sldAmount.Name = "sldAmount";
            this.sldAmount.RealTime = true;
            this.sldAmount.ShowScale = true;
            this.sldAmount.ShowText = false;
            this.sldAmount.ShowValueAsFloat = false;
            this.sldAmount.SliderSize = ZaltaNix.KSlider.ESliderSize.Medium;
            this.sldAmount.SmallValue = 1F;
            this.sldAmount.TextBoxValueBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
            this.sldAmount.TextHeight = 15;
            this.sldAmount.SliderValueChanged += new ZaltaNix.KSlider.SliderValueHandler(this.SliderValueChanged);
            this.sldAmount.SliderValueChanging += new ZaltaNix.KSlider.SliderValueHandler(this.SliderValueChanging);
            // 
            // lblThresholdVal
            // 
            this.lblThresholdVal.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
            this.lblThresholdVal.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.lblThresholdVal, "lblThresholdVal");
            this.lblThresholdVal.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            this.lblThresholdVal.Name = "lblThresholdVal";
            this.lblThresholdVal.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.KeyPressed);
            this.lblThresholdVal.Validating += new System.ComponentModel.CancelEventHandler(this.ValueValidating);
            this.lblThresholdVal.Validated += new System.EventHandler(this.ValueValidated);
            // 
            // lblRadiusVal
            // 
            this.lblRadiusVal.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
            this.lblRadiusVal.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.lblRadiusVal, "lblRadiusVal");
            this.lblRadiusVal.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            this.lblRadiusVal.Name = "lblRadiusVal";
            this.lblRadiusVal.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.KeyPressed);
            this.lblRadiusVal.Validating += new System.ComponentModel.CancelEventHandler(this.ValueValidating);
            this.lblRadiusVal.Validated += new System.EventHandler(this.ValueValidated);
            // 
            // lblAmountVal
            // 
            this.lblAmountVal.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
            this.lblAmountVal.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.lblAmountVal, "lblAmountVal");
            this.lblAmountVal.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            this.lblAmountVal.Name = "lblAmountVal";
            this.lblAmountVal.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.KeyPressed);
            this.lblAmountVal.Validating += new System.ComponentModel.CancelEventHandler(this.ValueValidating);
            this.lblAmountVal.Validated += new System.EventHandler(this.ValueValidated);
            // 
            // lblAmount
            // 
            resources.ApplyResources(this.lblAmount, "lblAmount");
            this.lblAmount.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            this.lblAmount.Name = "lblAmount";
            // 
            // lblThreshold
            // 
            resources.ApplyResources(this.lblThreshold, "lblThreshold");
            this.lblThreshold.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            this.lblThreshold.Name = "lblThreshold";
            // 
            // lblRadius
            // 
            resources.ApplyResources(this.lblRadius, "lblRadius");
            this.lblRadius.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            this.lblRadius.Name = "lblRadius";
            // 
            // SharpeningControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(96)))), ((int)(((byte)(96)))), ((int)(((byte)(96)))));
            this.Controls.Add(this.sldThreshold);
            this.Controls.Add(this.sldRadius);
            this.Controls.Add(this.sldAmount);
            this.Controls.Add(this.lblThresholdVal);
            this.Controls.Add(this.lblRadiusVal);
            this.Controls.Add(this.lblAmountVal);
            this.Controls.Add(this.lblAmount);
            this.Controls.Add(this.lblThreshold);
            this.Controls.Add(this.lblRadius);
            this.Name = "SharpeningControl";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private ZaltaNix.KSlider sldAmount;
        private ZaltaNix.KSlider sldRadius;
        private ZaltaNix.KSlider sldThreshold;
        private System.Windows.Forms.Label lblRadius;
        private System.Windows.Forms.Label lblThreshold;
        private System.Windows.Forms.Label lblAmount;
        private System.Windows.Forms.TextBox lblAmountVal;
        private System.Windows.Forms.TextBox lblRadiusVal;
        private System.Windows.Forms.TextBox lblThresholdVal;


    }
}
