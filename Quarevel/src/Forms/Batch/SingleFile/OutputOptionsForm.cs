/*
 * Presents a dialog that collects a file-name suffix and an optional resize width and height, and
 * exposes them to the caller through read-only properties. The suffix is checked only when OK is
 * pressed, and that check may trim it, clear it or keep the dialog open. The size boxes are
 * corrected each time they lose focus and once more in OnClosed, using the last accepted values
 * held in w and h, so the size properties parse cleanly after closing. The resize check box
 * enables or disables both size boxes together.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Quarevel.Misc;
using ZaltaNix;


namespace Quarevel.Forms.Batch.SingleFile
{
  /// <summary>
  /// Dialog for batch output naming and optional resizing; OK closes it only when the suffix passes
  /// ValidateSuffix.
  /// </summary>
  public class OutputOptionsForm : QuarevelForm
  {
    RoundedPanel roundedPanel1;
    RoundedPanel pnlResizing;
    KButton btnOK;
    Label label4;
    Label label3;
    TouchAwareTextBox txtHeight;
    TouchAwareTextBox txtWidth;
    Label lblHeight;
    Label lblWidth;
    KCheckBox chkResize;
    Label lblNote1;
    Label lblNote;
    Label lblNote2;
    Label label6;
    Label label5;
    Label lblResizing;
    Label lblNaming;
    RoundedPanel pnlNaming;
    TouchAwareTextBox txtSuffix;
    Label label1;
    Label lblSample;
    /// <summary>
    /// InitializeComponent never assigns this, so it stays null and Dispose skips it.
    /// </summary>
    System.ComponentModel.Container components;

    public string Suffix
    {
      get
      {
        return this.txtSuffix.Text;
      }
    }

    public bool ResizeOutput
    {
      get
      {
        return this.chkResize.Checked;
      }
    }

    /// <summary>
    /// Parses the box text. After the box loses focus this is always a positive integer.
    /// </summary>
    public int ResizeWidth
    {
      get
      {
        // Once the form has closed, OnClosed has already replaced any rejected text with the last
        // accepted value, so this parse succeeds.
        return int.Parse(this.txtWidth.Text);
      }
    }

    public int ResizeHeight
    {
      get
      {
        return int.Parse(this.txtHeight.Text);
      }
    }


    bool onlyOneMethod;


    public OutputOptionsForm()
    {
      this.InitializeComponent();

      // Starts equal to w and h, so an early bad entry reverts to 1000.
      txtWidth.Text  = "1000";
      // LostFocus fires on every focus change, so bad text is corrected as soon as the user leaves
      // the box.
      txtWidth.LostFocus += ValidateWidth;

      txtHeight.Text = "1000";
      txtHeight.LostFocus += ValidateHeight;
    }



    /// <summary>
    /// Returns false to keep the dialog open. An over-long suffix is cut to 32 characters on OK (a
    /// 40-character suffix keeps its first 32), and Cancel aborts. Invalid file-name characters
    /// clear the box. An empty suffix passes.
    /// </summary>
    bool ValidateSuffix()
    {
      // Only more than 32 characters triggers the prompt; a suffix of exactly 32 passes unchanged.
      if (this.txtSuffix.Text.Length > 32)
      {
        if (MessageBox.Show(string.Format(Misc.LocalText.TextMsgBatchSuffixTooLong, this.txtSuffix.Text.Length), "", MessageBoxButtons.OKCancel) == DialogResult.OK)
          this.txtSuffix.Text = this.txtSuffix.Text.Substring(0, 32);
        else
          return false;
      }

      // The character check runs after truncation, so a 40-character suffix with an invalid
      // character at position 35 is cut to 32 and then passes.
      if (this.txtSuffix.Text.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) != -1)
      {
        MessageBox.Show(Misc.LocalText.TextMsgBatchSuffixContainsInvalidCharacters, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
        this.txtSuffix.Text = "";
        // Returning focus to the emptied box lets the user type a new suffix at once.
        this.txtSuffix.Focus();
        return false;
      }

      return true;
    }



    /// <summary>
    /// Last accepted positive sizes, written back into the box when an entry is rejected.
    /// </summary>
    int w = 1000;
    int h = 1000;


    /// <summary>
    /// A non-number, zero or a negative value, or anything beyond int range (e.g. "99999999999"),
    /// reverts to the last accepted height.
    /// </summary>
    void ValidateHeight(object sender, EventArgs e)
    {
      try
      {
        // int.Parse accepts surrounding spaces and a leading sign, so " +250 " is taken as 250 and
        // stored in h.
        int i = int.Parse(txtHeight.Text);
        if (i <= 0)
          txtHeight.Text = h.ToString();
        else
          h = i;
      }
      catch(System.FormatException) { txtHeight.Text = h.ToString(); }
      catch(System.OverflowException) { txtHeight.Text = h.ToString(); }
    }


    /// <summary>
    /// Same rules as ValidateHeight, applied to w: typing "0" restores the last accepted width,
    /// while "640" becomes the new w.
    /// </summary>
    void ValidateWidth(object sender, EventArgs e)
    {
      try
      {
        int i = int.Parse(txtWidth.Text);
        if (i <= 0)
          txtWidth.Text = w.ToString();
        else
          w = i;
      }
      catch(System.FormatException) { txtWidth.Text = w.ToString(); }
      catch(System.OverflowException) { txtWidth.Text = w.ToString(); }
    }


    /// <summary>
    /// Disposes resources used by the form.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      // The component container is disposed only on an explicit Dispose, not from a finalizer.
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }


    /// <summary>
    /// Called when the form closes.
    /// </summary>
    /// <param name="e"></param>
    protected override void OnClosed(EventArgs e)
    {
      base.OnClosed(e);
      // Checking again here covers a box whose text changed but never lost focus, so the size
      // properties read valid numbers after closing.
      ValidateWidth(this, EventArgs.Empty);
      ValidateHeight(this, EventArgs.Empty);
    }


    /// <summary>
    /// Text, sizes and positions come from the form's resources through ApplyResources, keyed by
    /// each control's name. Layout is suspended while the control tree is built and resumed at the
    /// end.
    /// </summary>
    void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OutputOptionsForm));
      this.roundedPanel1 = new ZaltaNix.RoundedPanel();
      this.lblNaming = new System.Windows.Forms.Label();
      this.pnlNaming = new ZaltaNix.RoundedPanel();
      this.txtSuffix = new ZaltaNix.TouchAwareTextBox();
      this.label1 = new System.Windows.Forms.Label();
      this.lblSample = new System.Windows.Forms.Label();
      this.lblResizing = new System.Windows.Forms.Label();
      this.pnlResizing = new ZaltaNix.RoundedPanel();
      this.label6 = new System.Windows.Forms.Label();
      this.lblNote2 = new System.Windows.Forms.Label();
      this.label5 = new System.Windows.Forms.Label();
      this.lblNote = new System.Windows.Forms.Label();
      this.chkResize = new ZaltaNix.KCheckBox();
      this.lblNote1 = new System.Windows.Forms.Label();
      this.lblWidth = new System.Windows.Forms.Label();
      this.label4 = new System.Windows.Forms.Label();
      this.lblHeight = new System.Windows.Forms.Label();
      this.label3 = new System.Windows.Forms.Label();
      this.txtWidth = new ZaltaNix.TouchAwareTextBox();
      this.txtHeight = new ZaltaNix.TouchAwareTextBox();
      this.btnOK = new ZaltaNix.KButton();
      this.roundedPanel1.SuspendLayout();
      this.pnlNaming.SuspendLayout();
      this.pnlResizing.SuspendLayout();
      this.SuspendLayout();
      // 
      // roundedPanel1
      // 
      this.roundedPanel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
      this.roundedPanel1.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Grey;
      this.roundedPanel1.Controls.Add(this.lblNaming);
      this.roundedPanel1.Controls.Add(this.pnlNaming);
      this.roundedPanel1.Controls.Add(this.lblResizing);
      this.roundedPanel1.Controls.Add(this.pnlResizing);
      this.roundedPanel1.Controls.Add(this.btnOK);
      this.roundedPanel1.ControlType = Quarevel.Misc.ECustomControlType.NoShadow;
      resources.ApplyResources(this.roundedPanel1, "roundedPanel1");
      this.roundedPanel1.Name = "roundedPanel1";
      // 
      // lblNaming
      // 
      resources.ApplyResources(this.lblNaming, "lblNaming");
      this.lblNaming.Name = "lblNaming";
      // 
      // pnlNaming
      // 
      this.pnlNaming.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
      this.pnlNaming.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Grey;
      this.pnlNaming.Controls.Add(this.txtSuffix);
      this.pnlNaming.Controls.Add(this.label1);
      this.pnlNaming.Controls.Add(this.lblSample);
      this.pnlNaming.ControlType = Quarevel.Misc.ECustomControlType.Panel;
      resources.ApplyResources(this.pnlNaming, "pnlNaming");
      this.pnlNaming.Name = "pnlNaming";
      // 
      // txtSuffix
      // 
      resources.ApplyResources(this.txtSuffix, "txtSuffix");
      this.txtSuffix.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.txtSuffix.Name = "txtSuffix";
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.BackColor = System.Drawing.Color.Transparent;
      this.label1.Name = "label1";
      // 
      // lblSample
      // 
      resources.ApplyResources(this.lblSample, "lblSample");
      this.lblSample.Name = "lblSample";
      // 
      // lblResizing
      // 
      resources.ApplyResources(this.lblResizing, "lblResizing");
      this.lblResizing.Name = "lblResizing";
      // 
      // pnlResizing
      // 
      this.pnlResizing.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
      this.pnlResizing.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Grey;
      this.pnlResizing.Controls.Add(this.label6);
      this.pnlResizing.Controls.Add(this.lblNote2);
      this.pnlResizing.Controls.Add(this.label5);
      this.pnlResizing.Controls.Add(this.lblNote);
      this.pnlResizing.Controls.Add(this.chkResize);
      this.pnlResizing.Controls.Add(this.lblNote1);
      this.pnlResizing.Controls.Add(this.lblWidth);
      this.pnlResizing.Controls.Add(this.label4);
      this.pnlResizing.Controls.Add(this.lblHeight);
      this.pnlResizing.Controls.Add(this.label3);
      this.pnlResizing.Controls.Add(this.txtWidth);
      this.pnlResizing.Controls.Add(this.txtHeight);
      this.pnlResizing.ControlType = Quarevel.Misc.ECustomControlType.Panel;
      resources.ApplyResources(this.pnlResizing, "pnlResizing");
      this.pnlResizing.Name = "pnlResizing";
      // 
      // label6
      // 
      resources.ApplyResources(this.label6, "label6");
      this.label6.BackColor = System.Drawing.Color.Transparent;
      this.label6.Name = "label6";
      // 
      // lblNote2
      // 
      this.lblNote2.BackColor = System.Drawing.Color.Transparent;
      resources.ApplyResources(this.lblNote2, "lblNote2");
      this.lblNote2.Name = "lblNote2";
      // 
      // label5
      // 
      resources.ApplyResources(this.label5, "label5");
      this.label5.BackColor = System.Drawing.Color.Transparent;
      this.label5.Name = "label5";
      // 
      // lblNote
      // 
      resources.ApplyResources(this.lblNote, "lblNote");
      this.lblNote.BackColor = System.Drawing.Color.Transparent;
      this.lblNote.Name = "lblNote";
      // 
      // chkResize
      // 
      resources.ApplyResources(this.chkResize, "chkResize");
      this.chkResize.BackColor = System.Drawing.Color.Transparent;
      this.chkResize.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Grey;
      this.chkResize.CustomControlSize = Quarevel.Misc.ECustomControlSize.Small;
      this.chkResize.Name = "chkResize";
      this.chkResize.UseVisualStyleBackColor = true;
      this.chkResize.CheckedChanged += new System.EventHandler(this.chkResize_CheckedChanged);
      // 
      // lblNote1
      // 
      this.lblNote1.BackColor = System.Drawing.Color.Transparent;
      resources.ApplyResources(this.lblNote1, "lblNote1");
      this.lblNote1.Name = "lblNote1";
      // 
      // lblWidth
      // 
      resources.ApplyResources(this.lblWidth, "lblWidth");
      this.lblWidth.BackColor = System.Drawing.Color.Transparent;
      this.lblWidth.Name = "lblWidth";
      // 
      // label4
      // 
      resources.ApplyResources(this.label4, "label4");
      this.label4.BackColor = System.Drawing.Color.Transparent;
      this.label4.Name = "label4";
      // 
      // lblHeight
      // 
      resources.ApplyResources(this.lblHeight, "lblHeight");
      this.lblHeight.BackColor = System.Drawing.Color.Transparent;
      this.lblHeight.Name = "lblHeight";
      // 
      // label3
      // 
      resources.ApplyResources(this.label3, "label3");
      this.label3.BackColor = System.Drawing.Color.Transparent;
      this.label3.Name = "label3";
      // 
      // txtWidth
      // 
      this.txtWidth.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      resources.ApplyResources(this.txtWidth, "txtWidth");
      this.txtWidth.Name = "txtWidth";
      // 
      // txtHeight
      // 
      this.txtHeight.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      resources.ApplyResources(this.txtHeight, "txtHeight");
      this.txtHeight.Name = "txtHeight";
      // 
      // btnOK
      // 
      resources.ApplyResources(this.btnOK, "btnOK");
      this.btnOK.BackColor = System.Drawing.Color.Transparent;
      this.btnOK.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Grey;
      this.btnOK.ControlType = Quarevel.Misc.ECustomControlType.MediumButtonBottom;
      this.btnOK.Icon = null;
      this.btnOK.IsExpanded = false;
      this.btnOK.IsFlatButton = false;
      this.btnOK.IsPushButton = false;
      this.btnOK.IsSelectePushButton = true;
      this.btnOK.IsToggleButton = false;
      this.btnOK.IsToggled = false;
      this.btnOK.Name = "btnOK";
      this.btnOK.PushButtonFace = null;
      this.btnOK.UseVisualStyleBackColor = false;
      this.btnOK.Click += new System.EventHandler(this.kButtonOk_Click);
      // 
      // OutputOptionsForm
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.roundedPanel1);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
      this.Name = "OutputOptionsForm";
      this.PreviousLocation = new System.Drawing.Point(15, 15);
      this.WindowMoveOffsetX = 15;
      this.WindowMoveOffsetY = 15;
      this.roundedPanel1.ResumeLayout(false);
      this.pnlNaming.ResumeLayout(false);
      this.pnlNaming.PerformLayout();
      this.pnlResizing.ResumeLayout(false);
      this.pnlResizing.PerformLayout();
      this.ResumeLayout(false);
    }


    void chkResize_CheckedChanged(object sender, EventArgs e)
    {
      // The boxes keep their text while disabled, so ResizeWidth and ResizeHeight still return the
      // last values whatever the check box says.
      if (this.chkResize.Checked)
        txtHeight.Enabled = txtWidth.Enabled = true;
      else
        txtHeight.Enabled = txtWidth.Enabled = false;
    }


    /// <summary>
    /// Validation runs first because it may truncate or clear the suffix before the caller reads
    /// it.
    /// </summary>
    void kButtonOk_Click(object sender, EventArgs e)
    {
      if (!ValidateSuffix())
        return;

      Close();
    }


    public override void SetDarkBackgroundScheme()
    {
      base.SetDarkBackgroundScheme();

      // Only the two inner panels change type; roundedPanel1 keeps the NoShadow type set in
      // InitializeComponent.
      this.pnlNaming.ControlType = ECustomControlType.DarkPanel;
      this.pnlResizing.ControlType = ECustomControlType.DarkPanel;
    }


    /// <summary>
    /// Unlike the dark scheme, this also resets the panels' back colour.
    /// </summary>
    public override void SetLightBackgroundScheme()
    {
      base.SetLightBackgroundScheme();

      this.pnlNaming.ControlType = ECustomControlType.Panel;
      // Replaces the grey back colour assigned in InitializeComponent with the shared light-panel
      // constant.
      this.pnlNaming.BackColor = QuarevelConstants.ColorBackPanelLight;

      this.pnlResizing.ControlType = ECustomControlType.Panel;
      this.pnlResizing.BackColor = QuarevelConstants.ColorBackPanelLight;
    }
  }
}
