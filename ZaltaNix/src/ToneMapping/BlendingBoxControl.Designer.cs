using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using ZaltaNix;

namespace ZaltaNix.ToneMapping {
    partial class BlendingBoxControl {

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		#region Component Designer generated code

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing && (components != null) ) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BlendingBoxControl));
            this.pnlControls = new ZaltaNix.RoundedPanel();
            this.cbxExposures = new ZaltaNix.KComboBox();
            this.sldOpacity = new ZaltaNix.KSlider();
            this.btnShowBrushDialog = new ZaltaNix.KButton();
            this.pnlControls.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlControls
            // 
            this.pnlControls.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
            this.pnlControls.Controls.Add(this.cbxExposures);
            this.pnlControls.Controls.Add(this.sldOpacity);
            this.pnlControls.Controls.Add(this.btnShowBrushDialog);
            this.pnlControls.ControlType = Quarevel.Misc.ECustomControlType.BackgroundControlBorder;
            resources.ApplyResources(this.pnlControls, "pnlControls");
            this.pnlControls.Name = "pnlControls";
            // 
            // cbxExposures
            // 
            this.cbxExposures.BackColor = System.Drawing.Color.Transparent;
            this.cbxExposures.CustomControlSize = Quarevel.Misc.ECustomControlSize.Medium;
            this.cbxExposures.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.cbxExposures.DropDownHeight = 135;
            this.cbxExposures.DropDownItemHeight = 15;
            this.cbxExposures.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cbxExposures, "cbxExposures");
            this.cbxExposures.FormattingEnabled = true;
            this.cbxExposures.ItemsCanBeChecked = true;
            this.cbxExposures.Name = "cbxExposures";
            this.cbxExposures.TabStop = false;
            // 
            // sldOpacity
            // 
            this.sldOpacity.BackColor = System.Drawing.Color.Transparent;
            this.sldOpacity.BigValue = 5F;
            this.sldOpacity.CurrentValue = 0.4F;
            this.sldOpacity.DefaultValue = 0F;
            this.sldOpacity.DisableForSmoothing = true;
            this.sldOpacity.DoubleClickResetsValue = true;
            resources.ApplyResources(this.sldOpacity, "sldOpacity");
            this.sldOpacity.MaxValue = 100F;
            this.sldOpacity.MinValue = 0F;
            this.sldOpacity.Name = "sldOpacity";
            this.sldOpacity.RealTime = false;
            this.sldOpacity.ShowScale = false;
            this.sldOpacity.ShowText = true;
            this.sldOpacity.ShowValueAsFloat = false;
            this.sldOpacity.SliderSize = ZaltaNix.KSlider.ESliderSize.Normal;
            this.sldOpacity.SmallValue = 1F;
            this.sldOpacity.SpacingBetweenTextAndSlider = 4;
            this.sldOpacity.TextBoxValueBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
            this.sldOpacity.TextHeight = 12;
            // 
            // btnShowBrushDialog
            // 
            this.btnShowBrushDialog.ControlType = Quarevel.Misc.ECustomControlType.ThirdColorButton;
            resources.ApplyResources(this.btnShowBrushDialog, "btnShowBrushDialog");
            this.btnShowBrushDialog.Icon = null;
            this.btnShowBrushDialog.IsExpanded = false;
            this.btnShowBrushDialog.IsFlatButton = false;
            this.btnShowBrushDialog.IsPushButton = false;
            this.btnShowBrushDialog.IsSelectePushButton = true;
            this.btnShowBrushDialog.IsToggleButton = false;
            this.btnShowBrushDialog.IsToggled = false;
            this.btnShowBrushDialog.Name = "btnShowBrushDialog";
            this.btnShowBrushDialog.PushButtonFace = null;
            this.btnShowBrushDialog.TabStop = false;
            this.btnShowBrushDialog.UseVisualStyleBackColor = true;
            // 
            // BlendingBoxControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pnlControls);
            this.Name = "BlendingBoxControl";
            this.pnlControls.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        private RoundedPanel pnlControls;
        private KComboBox cbxExposures;
        private KSlider sldOpacity;
        private KButton btnShowBrushDialog;
    }
}
