namespace Quarevel.Forms.Utils.PostProcess
{
    partial class StraighteningControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StraighteningControl));
            this.sldRotation = new ZaltaNix.KSlider();
            this.sldHorizPerspect = new ZaltaNix.KSlider();
            this.sldVertPerspect = new ZaltaNix.KSlider();
            this.lblHorizPerspectVal = new System.Windows.Forms.TextBox();
            this.lblHorizPerspect = new System.Windows.Forms.Label();
            this.cbxCropping = new ZaltaNix.KCheckBox();
            this.lblRotationVal = new System.Windows.Forms.TextBox();
            this.lblVertPerspectVal = new System.Windows.Forms.TextBox();
            this.lblRotation = new System.Windows.Forms.Label();
            this.lblVertPerspect = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // sldRotation
            // 
            this.sldRotation.BackColor = System.Drawing.Color.Transparent;
            this.sldRotation.BigValue = 0.5F;
            this.sldRotation.CurrentValue = 0F;
            this.sldRotation.DefaultValue = 0F;
            this.sldRotation.DisableForSmoothing = true;
            this.sldRotation.DoubleClickResetsValue = true;
            resources.ApplyResources(this.sldRotation, "sldRotation");
            this.sldRotation.MaxValue = 5F;
            this.sldRotation.MinValue = -5F;
            this.sldRotation.Name = "sldRotation";
            this.sldRotation.RealTime = true;
            this.sldRotation.ShowScale = true;
            this.sldRotation.ShowText = false;
            this.sldRotation.ShowValueAsFloat = false;
            this.sldRotation.SliderSize = ZaltaNix.KSlider.ESliderSize.Full;
            this.sldRotation.SmallValue = 0.05F;
            this.sldRotation.TextBoxValueBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
            this.sldRotation.TextHeight = 15;
            this.sldRotation.SliderValueChanged += new ZaltaNix.KSlider.SliderValueHandler(this.SliderValueChanged);
            this.sldRotation.SliderValueChanging += new ZaltaNix.KSlider.SliderValueHandler(this.SliderValueChanging);
            // 
            // sldHorizPerspect
            // 
            this.sldHorizPerspect.BackColor = System.Drawing.Color.Transparent;
            this.sldHorizPerspect.BigValue = 10F;
            this.sldHorizPerspect.CurrentValue = 0F;
            this.sldHorizPerspect.DefaultValue = 0F;
            this.sldHorizPerspect.DisableForSmoothing = true;
            this.sldHorizPerspect.DoubleClickResetsValue = true;
            resources.ApplyResources(this.sldHorizPerspect, "sldHorizPerspect");
            this.sldHorizPerspect.MaxValue = 100F;
            this.sldHorizPerspect.MinValue = -100F;
            this.sldHorizPerspect.Name = "sldHorizPerspect";
            this.sldHorizPerspect.RealTime = true;
            this.sldHorizPerspect.ShowScale = true;
            this.sldHorizPerspect.ShowText = false;
            this.sldHorizPerspect.ShowValueAsFloat = false;
            this.sldHorizPerspect.SliderSize = ZaltaNix.KSlider.ESliderSize.Full;
            this.sldHorizPerspect.SmallValue = 1F;
            this.sldHorizPerspect.TextBoxValueBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
            this.sldHorizPerspect.TextHeight = 15;
            this.sldHorizPerspect.SliderValueChanged += new ZaltaNix.KSlider.SliderValueHandler(this.SliderValueChanged);
            this.sldHorizPerspect.SliderValueChanging += new ZaltaNix.KSlider.SliderValueHandler(this.SliderValueChanging);
            // 
            // sldVertPerspect
            // 
            this.sldVertPerspect.BackColor = System.Drawing.Color.Transparent;
            this.sldVertPerspect.BigValue = 10F;
            this.sldVertPerspect.CurrentValue = 0F;
            this.sldVertPerspect.DefaultValue = 0F;
            this.sldVertPerspect.DisableForSmoothing = true;
            this.sldVertPerspect.DoubleClickResetsValue = true;
            resources.ApplyResources(this.sldVertPerspect, "sldVertPerspect");
            this.sldVertPerspect.MaxValue = 100F;
            this.sldVertPerspect.MinValue = -100F;
            this.sldVertPerspect.Name = "sldVertPerspect";
            this.sldVertPerspect.RealTime = true;
            this.sldVertPerspect.ShowScale = true;
            this.sldVertPerspect.ShowText = false;
            this.sldVertPerspect.ShowValueAsFloat = false;
            this.sldVertPerspect.SliderSize = ZaltaNix.KSlider.ESliderSize.Full;
            this.sldVertPerspect.SmallValue = 1F;
            this.sldVertPerspect.TextBoxValueBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
            this.sldVertPerspect.TextHeight = 15;
            this.sldVertPerspect.SliderValueChanged += new ZaltaNix.KSlider.SliderValueHandler(this.SliderValueChanged);
            this.sldVertPerspect.SliderValueChanging += new ZaltaNix.KSlider.SliderValueHandler(this.SliderValueChanging);
            // 
            // lblHorizPerspectVal
            // 
            this.lblHorizPerspectVal.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
            this.lblHorizPerspectVal.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.lblHorizPerspectVal, "lblHorizPerspectVal");
            this.lblHorizPerspectVal.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            this.lblHorizPerspectVal.Name = "lblHorizPerspectVal";
            this.lblHorizPerspectVal.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.KeyPressed);
            this.lblHorizPerspectVal.Validating += new System.ComponentModel.CancelEventHandler(this.ValueValidating);
            this.lblHorizPerspectVal.Validated += new System.EventHandler(this.ValueValidated);
            // 
            // lblHorizPerspect
            // 
            resources.ApplyResources(this.lblHorizPerspect, "lblHorizPerspect");
            this.lblHorizPerspect.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            this.lblHorizPerspect.Name = "lblHorizPerspect";
            // 
            // cbxCropping
            // 
            resources.ApplyResources(this.cbxCropping, "cbxCropping");
            this.cbxCropping.BackColor = System.Drawing.Color.Transparent;
            this.cbxCropping.CustomControlSize = Quarevel.Misc.ECustomControlSize.Normal;
            this.cbxCropping.Name = "cbxCropping";
            this.cbxCropping.UseVisualStyleBackColor = false;
            this.cbxCropping.CheckedChanged += new System.EventHandler(this.cbxCropping_CheckedChanged);
            // 
            // lblRotationVal
            // 
            this.lblRotationVal.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
            this.lblRotationVal.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.lblRotationVal, "lblRotationVal");
            this.lblRotationVal.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            this.lblRotationVal.Name = "lblRotationVal";
            this.lblRotationVal.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.KeyPressed);
            this.lblRotationVal.Validating += new System.ComponentModel.CancelEventHandler(this.ValueValidating);
            this.lblRotationVal.Validated += new System.EventHandler(this.ValueValidated);
            // 
            // lblVertPerspectVal
            // 
            this.lblVertPerspectVal.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
            this.lblVertPerspectVal.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.lblVertPerspectVal, "lblVertPerspectVal");
            this.lblVertPerspectVal.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            this.lblVertPerspectVal.Name = "lblVertPerspectVal";
            this.lblVertPerspectVal.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.KeyPressed);
            this.lblVertPerspectVal.Validating += new System.ComponentModel.CancelEventHandler(this.ValueValidating);
            this.lblVertPerspectVal.Validated += new System.EventHandler(this.ValueValidated);
            // 
            // lblRotation
            // 
            resources.ApplyResources(this.lblRotation, "lblRotation");
            this.lblRotation.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            this.lblRotation.Name = "lblRotation";
            // 
            // lblVertPerspect
            // 
            resources.ApplyResources(this.lblVertPerspect, "lblVertPerspect");
            this.lblVertPerspect.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            this.lblVertPerspect.Name = "lblVertPerspect";
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(96)))), ((int)(((byte)(96)))), ((int)(((byte)(96)))));
            this.Controls.Add(this.sldRotation);
            this.Controls.Add(this.sldHorizPerspect);
            this.Controls.Add(this.sldVertPerspect);
            this.Controls.Add(this.lblHorizPerspectVal);
            this.Controls.Add(this.lblHorizPerspect);
            this.Controls.Add(this.cbxCropping);
            this.Controls.Add(this.lblRotationVal);
            this.Controls.Add(this.lblVertPerspectVal);
            this.Controls.Add(this.lblRotation);
            this.Controls.Add(this.lblVertPerspect);
            this.Name = "StraighteningControl";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private ZaltaNix.KSlider sldVertPerspect;
        private ZaltaNix.KSlider sldRotation;
        private System.Windows.Forms.Label lblVertPerspect;
        private System.Windows.Forms.Label lblRotation;
        private System.Windows.Forms.TextBox lblVertPerspectVal;
        private System.Windows.Forms.TextBox lblRotationVal;
        private ZaltaNix.KCheckBox cbxCropping;
        private System.Windows.Forms.TextBox lblHorizPerspectVal;
        private System.Windows.Forms.Label lblHorizPerspect;
        private ZaltaNix.KSlider sldHorizPerspect;


    }
}
