namespace Quarevel.Forms.Utils
{
	partial class EmbeddedSettingsForm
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

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EmbeddedSettingsForm));
			this.lblMethod = new System.Windows.Forms.Label();
			this.lblMethodName = new System.Windows.Forms.Label();
			this.lblSettingName = new System.Windows.Forms.Label();
			this.lblSettingValue = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lblMethod
			// 
			resources.ApplyResources(this.lblMethod, "lblMethod");
			this.lblMethod.Name = "lblMethod";
			// 
			// lblMethodName
			// 
			resources.ApplyResources(this.lblMethodName, "lblMethodName");
			this.lblMethodName.Name = "lblMethodName";
			// 
			// lblSettingName
			// 
			resources.ApplyResources(this.lblSettingName, "lblSettingName");
			this.lblSettingName.Name = "lblSettingName";
			// 
			// lblSettingValue
			// 
			resources.ApplyResources(this.lblSettingValue, "lblSettingValue");
			this.lblSettingValue.Name = "lblSettingValue";
			// 
			// EmbeddedSettingsForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.lblSettingValue);
			this.Controls.Add(this.lblSettingName);
			this.Controls.Add(this.lblMethodName);
			this.Controls.Add(this.lblMethod);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "EmbeddedSettingsForm";
			this.PreviousLocation = new System.Drawing.Point(15, 15);
			this.WindowMoveOffsetX = 15;
			this.WindowMoveOffsetY = 15;
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Label lblMethod;
		private System.Windows.Forms.Label lblMethodName;
		private System.Windows.Forms.Label lblSettingName;
		private System.Windows.Forms.Label lblSettingValue;
	}
}
