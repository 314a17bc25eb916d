using System;
using System.ComponentModel;
using System.Windows.Forms;

using ZaltaNix;
using Quarevel.Misc;

namespace Quarevel.Forms.Batch.LrPlugin
{
  /// <summary>
  /// Prompt for the name of the preset we're saving.
  /// </summary>
  public class PromptPresetNameForm : QuarevelForm
  {
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Label lblGiveName;
    private System.Windows.Forms.Label lblPresetName;
    private System.Windows.Forms.TextBox txtPresetName;
    private ZaltaNix.KButton btnCancel;
    private ZaltaNix.KButton btnOK;

    /// <summary>
    /// Initialize a new prompt form for the name of the xmp preset file.
    /// </summary>
    public PromptPresetNameForm()
    {
      InitializeComponent();

      this.CenterToScreen();

      // select the existing preset name for easy overwrite if they want
      this.txtPresetName.SelectAll();
    }

    /// <summary>
    /// Show the prompt and wait for the user to respond.
    /// </summary>
    /// <returns>Null if they cancelled, otherwise the preset name they chose.</returns>
    public string RequestPresetName()
    {
      // Blocks until the form closes; the OK and Cancel buttons close it through their
      // DialogResult.
      DialogResult dr = ShowDialog(MainForm.Instance);

      string filename = null;
      // Any other result, including closing the window, returns null. The name is not checked, so
      // "Sunset" becomes "Sunset.xmp".
      if (DialogResult.OK == dr)
      {
        // add the xmp
        filename = String.Format("{0}.xmp", txtPresetName.Text);
      }

      return filename;
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">True if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PromptPresetNameForm));
      this.lblGiveName = new System.Windows.Forms.Label();
      this.lblPresetName = new System.Windows.Forms.Label();
      this.txtPresetName = new System.Windows.Forms.TextBox();
      this.btnCancel = new ZaltaNix.KButton();
      this.btnOK = new ZaltaNix.KButton();
      this.SuspendLayout();
      // 
      // lblGiveName
      // 
      resources.ApplyResources(this.lblGiveName, "lblGiveName");
      this.lblGiveName.Name = "lblGiveName";
      // 
      // lblPresetName
      // 
      resources.ApplyResources(this.lblPresetName, "lblPresetName");
      this.lblPresetName.Name = "lblPresetName";
      // 
      // txtPresetName
      // 
      resources.ApplyResources(this.txtPresetName, "txtPresetName");
      this.txtPresetName.Name = "txtPresetName";
      // 
      // btnCancel
      // 
      this.btnCancel.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Grey;
      this.btnCancel.ControlType = Quarevel.Misc.ECustomControlType.MediumButton;
      this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      resources.ApplyResources(this.btnCancel, "btnCancel");
      this.btnCancel.Icon = null;
      this.btnCancel.IsExpanded = false;
      this.btnCancel.IsFlatButton = false;
      this.btnCancel.IsPushButton = false;
      this.btnCancel.IsSelectePushButton = true;
      this.btnCancel.IsToggleButton = false;
      this.btnCancel.IsToggled = false;
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.PushButtonFace = null;
      // 
      // btnOK
      // 
      this.btnOK.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Grey;
      this.btnOK.ControlType = Quarevel.Misc.ECustomControlType.MediumButtonBottom;
      this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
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
      this.btnOK.UseVisualStyleBackColor = true;
      // 
      // PromptPresetNameForm
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.btnCancel);
      this.Controls.Add(this.btnOK);
      this.Controls.Add(this.txtPresetName);
      this.Controls.Add(this.lblPresetName);
      this.Controls.Add(this.lblGiveName);
      this.Name = "PromptPresetNameForm";
      this.PreviousLocation = new System.Drawing.Point(15, 15);
      this.WindowMoveOffsetX = 15;
      this.WindowMoveOffsetY = 15;
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion
  }
}
