/*
 * Hosts the four finishing adjustments for one photo: contrast, sharpening, crop and
 * straightening, each on a page of tbcTabAdjustments whose selected index is cast directly to
 * EProcessType. The child controls raise changed and changing events, which pass through
 * ProcessChanged or ProcessChanging into SetCurrentSettings. That method copies values into the
 * shared PostProcessSettings object, keeps the preset combos and per-page change flags in step,
 * and then SettingsChanged or SettingsChanging is raised with the tab index. Switching tabs or
 * expanding an options section resizes tabContainer and moves the buttons, separator and checkbox
 * by the same delta. Selected tab, disclosure state, crop ratio and the show-after checkbox are
 * saved to RegistryAccess, and closing raises ProcessingDone.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Quarevel.Misc;
using AldeFen;
using AldeFen.Processing.Settings;
using System.Collections.Generic;
using ZaltaNix;
using ZaltaNix.Utils;
using System.ComponentModel;
using AldeFen.Processing;
using Quarevel.Utils;
using System.Text;
using System.Windows.Forms.VisualStyles;
using System.Drawing.Imaging;
using Quarevel.Forms.Utils.PostProcess;

namespace Quarevel.Forms.Utils.PostProcess
{
  /// <summary>
  /// Summary description for PostProcessAdjustments.
  /// </summary>
  public class PostProcessAdjustments : QuarevelForm
  {
    /*
     * Class that binds and controls all the adjustment controls within the PostProcessAdjustment
     * **/
    private DisplayableImageForm imageForm;
    /// <summary>
    /// Index of the tab selected before the current switch; SettingsTabChanged reports it as the
    /// previous process and uses it for the contrast disclosure compensation, then overwrites it.
    /// </summary>
    private int selectedTab;
    /// <summary>
    /// Copied from the image form in the constructor; it picks the Done button text, whether Cancel
    /// is shown, whether the crop and straightening pages are removed, and whether LocalizeForm
    /// applies its per-language size overrides.
    /// </summary>
    private EPluginImportType pluginImportType;

    /* ------- Post Process Settings Changed Event ------------------------------ */
    public class PostProcessSettingsChangedArgs : EventArgs
    {
      /// <summary>
      /// Holds the tab index cast to EProcessType, so it is only meaningful while the page order
      /// matches the enum order.
      /// </summary>
      public EProcessType processType;
      /// <summary>
      /// False when raised through SettingsChanged (a finished change), true when raised through
      /// SettingsChanging (an in-progress change).
      /// </summary>
      public bool isChanging;

      public PostProcessSettingsChangedArgs(EProcessType type, bool changing)
      {
        this.processType = type;
        isChanging = changing;
      }
    }

    public delegate void PostProcessSettingsChangedHandler(object sender, PostProcessSettingsChangedArgs e);
    /// <summary>
    /// Both are plain public delegate fields rather than events, so a subscriber must use += or it
    /// replaces every handler already attached; the Fire methods null-check before invoking.
    /// </summary>
    public PostProcessSettingsChangedHandler SettingsChanged;
    public PostProcessSettingsChangedHandler SettingsChanging;

    /// <summary>
    /// Raised from OnFormClosing; the EventArgs passed is the FormClosingEventArgs when Done was
    /// clicked and null otherwise, so handlers tell the two apart by testing for null.
    /// </summary>
    public event EventHandler ProcessingDone;
    /// <summary>
    /// Raised by the Cancel button through FireFinishingTouchCancelled; the form does not close
    /// itself when this fires.
    /// </summary>
    public event EventHandler FinishingTouchCancelled;

    /* ------ enum for the Process type ---------------------------------------- */
    public enum EProcessType
    {
      /// <summary>
      /// Members are cast to and from tab indexes, so their order must stay Contrast 0, Sharpening
      /// 1, Crop 2, Straightening 3 to match the pages added in InitializeComponent.
      /// </summary>
      Contrast,
      Sharpening,
      Crop,
      Straightening
    }

    /* ------- Process Type Change Event ------------------------------------------- */
    public class ProcessTypeChangedArgs : EventArgs
    {
      /// <summary>
      /// Filled from selectedTab before that field is updated, so it names the page being left.
      /// </summary>
      public EProcessType previousProcess;
      public EProcessType currentProcess;

      public ProcessTypeChangedArgs(EProcessType previous, EProcessType current)
      {
        previousProcess = previous;
        currentProcess = current;
      }
    }

    public EProcessType CurrentProcessType
    {
      get
      {
        // A plain cast of the page index; with the crop and straightening pages removed only 0 and
        // 1 can come back.
        return (EProcessType)tbcTabAdjustments.SelectedIndex;
      }
      set
      {
        // Goes through tbcTabAdjustments.SelectedIndex, to which the constructor attaches
        // SettingsTabChanged, so the form relayout runs from here as well.
        tbcTabAdjustments.SelectedIndex = (int)value;
        tbcTabAdjustments.Refresh();
      }
    }

    public delegate void ProcessTypeChangedHandler(Object sender, ProcessTypeChangedArgs e);
    public event ProcessTypeChangedHandler ProcessTypeChanged;

    public event EventHandler ApplyCropClick
    {
      add
      {
        // The crop events are forwarded straight to ctrlCrop; subscribers attach to the child
        // control and this form never sees them.
        ctrlCrop.ApplyCropClick += value;
      }

      remove
      {
        ctrlCrop.ApplyCropClick -= value;
      }
    }

    public event EventHandler UndoCropClick
    {
      add
      {
        ctrlCrop.UndoCropClick += value;
      }

      remove
      {
        ctrlCrop.UndoCropClick -= value;
      }
    }

    public event EventHandler CropRatioChanged
    {
      add
      {
        ctrlCrop.CropRatioChanged += value;
      }

      remove
      {
        ctrlCrop.CropRatioChanged -= value;
      }
    }

    public void FireSettingsChanged(int index)
    {
      if (SettingsChanged != null)
      {
        // The int is the tab index; for example index 1 arrives as EProcessType.Sharpening with
        // isChanging false.
        SettingsChanged(this, new PostProcessSettingsChangedArgs((EProcessType)index, false));
      }
    }

    public void FireSettingsChanging(int index)
    {
      if (SettingsChanging != null)
      {
        // Same as FireSettingsChanged but flagged as an in-progress change, so listeners can
        // handle intermediate values separately from final ones.
        SettingsChanging(this, new PostProcessSettingsChangedArgs((EProcessType)index, true));
      }
    }

    public void FireFinishingTouchCancelled()
    {
      if (FinishingTouchCancelled != null)
      {
        FinishingTouchCancelled(this, new EventArgs());
      }
    }

    /* ------- Crop Ratio ---------------------------------------------------------- */
    public float CropRatio
    {
      get
      {
        // Read live from ctrlCrop on each call; no copy is kept on this form.
        return ctrlCrop.CropRatio;
      }
    }

    /* ------- Adjustment Settings getter ------------------------------------------ */
    public PostProcessSettings CurrentSettings
    {
      // Returns the same instance that SetCurrentSettings mutates, so a caller holding it sees
      // later changes. Crop values are not written into it here.
      get { return processesSettings; }
    }

    /* -- LUT of the Tonal Profile (obtained from the contrastCurve) ------------- */
    public ushort[] CurveLut
    {
      get
      {
        // Same table that SetCurrentSettings copies into CurrentSettings.Lut16 while the contrast
        // page is active.
        return contrastCurve.CurveLUT;
      }
    }


    /* ----------------------- PRIVATE FIELDS ------------------------------------ */
    #region private_fields
    private PostProcessSettings processesSettings;

    /* -- changes flag ---------------------------------------------------------- */
    private bool isContrastChanged;
    private bool isColorChanged;
    /// <summary>
    /// Per-page "differs from default" flags: SetCurrentSettings sets them, ResetButtonClicked
    /// clears them, and SettingsTabChanged reads them to restore the Reset button state when a page
    /// is shown again.
    /// </summary>
    private bool isSharpeningChanged;
    /// <summary>
    /// Set by the preset handlers so that the SetCurrentSettings call triggered by the control's
    /// own change event does not replace the preset just chosen in the combo; SetCurrentSettings
    /// clears them afterwards.
    /// </summary>
    private bool isChangingContrastPreset = false;
    private bool isChangingSharpeningPreset = false;
    /// <summary>
    /// Mirrors ctrlCrop.UndoEnabled the last time SetCurrentSettings ran on the crop page.
    /// </summary>
    private bool isCropChanged;
    private bool isStraighteningChanged;

    /* -- MLS note flag in crop ----------------------------------------------- */
    private bool showMlsNoteInCrop;
    /// <summary>
    /// True while ReadStickySettings restores the Expanded states, so the SaveStickySettings call
    /// made from ShowOptionsExpanded does not write back a half-restored pair (sharpening restored,
    /// contrast still default).
    /// </summary>
    private bool restoringStickySettings = false;
    /// <summary>
    /// Remembers that the MLS note height was subtracted on entering the crop page, so it is added
    /// back exactly once on leaving it.
    /// </summary>
    private bool wasCropSelected = false;

    /* -- flag indicating the Done button has been clicked -------------------- */
    private bool doneButtonWasClicked = false;
    #endregion

    protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
    {
      base.ScaleControl(factor, specified);

      // Accumulates every scale factor applied; two calls with 1.25 and then 1.2 leave 1.5. The
      // constructor multiplies the 70 by 40 tab size by it, giving 105 by 60 in that case.
      this.controlScaling = new SizeF(controlScaling.Width * factor.Width, controlScaling.Height * factor.Height);
    }

    /// <summary>
    /// Field initializers run before the constructor body, so any scaling applied during
    /// InitializeComponent accumulates from 1 by 1.
    /// </summary>
    private SizeF controlScaling = new SizeF(1.0f, 1.0f);

    /* -------------------------------------------------------------
     * --------- FUNCTIONS ----------------------------------------- */


    public PostProcessAdjustments(AldeFen.PhotoImage photo, DisplayableImageForm form)
    {
      // Must run first, since every line below reads or changes designer-created controls.
      InitializeComponent();

      // The note is shown only in real estate mode, in the default language, and for a landscape
      // photo; a square photo (width equal to height) does not qualify.
      showMlsNoteInCrop = RegistryAccess.IsRealEstateMode && LocalText.IsDefaultLanguage && photo.Size.Width > photo.Size.Height;

      // Icon names are listed in EProcessType order, one per page.
      tbcTabAdjustments.ButtonIcons = new List<string>(new string[] {
        "FinishingContrast",
        "FinishingSharpen",
        "FinishingCrop",
        "FinishingStraighten"
      });

      this.tbcTabAdjustments.TwoRows = true;

      if (!this.DesignMode && !LocalText.IsDefaultLanguage)
      {
        LocalizeForm();
      }

      // The 0.001 margin keeps a ratio that is 1 apart from float rounding from counting as a
      // high-DPI screen.
      if (GraphicsUtils.DpiRatioX > 1.001f)
      {
        dscOptionsContrast.SizeOriginal = new Size(dscOptionsContrast.SizeOriginal.Width,
                                                   dscOptionsContrast.SizeOriginal.Height + dscOptionsContrast.Height);
      }

      // set custmo combo boxes properties
      cbxContrastPreset.Height = 22;
      cbxContrastPreset.ItemHeight = 16;
      // Switches from the designer's OwnerDrawFixed to OwnerDrawVariable with fixed item and
      // drop-down heights.
      cbxContrastPreset.DrawMode = DrawMode.OwnerDrawVariable;
      cbxContrastPreset.DropDownHeight = 200;
      cbxSharpen.Height = 22;
      cbxSharpen.ItemHeight = 16;
      cbxSharpen.DrawMode = DrawMode.OwnerDrawVariable;
      cbxSharpen.DropDownHeight = 200;

      // adjust position of buttons taking into account screen resolution
      this.Size = new Size(this.Width, this.Height + (int)(2 * GraphicsUtils.DpiRatioX));
      // Offsets scale with the DPI ratio and are truncated to int; at 1.5 Done and Reset move down
      // 9 pixels, the checkbox 4 (4.5 truncated), and the separator sits 39 pixels above Done.
      btnDone.Location = new Point(btnDone.Left, btnDone.Top + (int)(6 * GraphicsUtils.DpiRatioX));
      btnReset.Location = new Point(btnReset.Left, btnReset.Top + (int)(6 * GraphicsUtils.DpiRatioX));
      this.lineSeparator.Top = this.btnDone.Top - (int)(26 * GraphicsUtils.DpiRatioX);
      this.lineSeparator.Width = this.Width;
      lineSeparator.BringToFront();
      this.chkShowAfterProcessing.Location = new Point(chkShowAfterProcessing.Left, chkShowAfterProcessing.Top + (int)(3 * GraphicsUtils.DpiRatioX));

      pluginImportType = form.PluginImportType;
      if (pluginImportType != EPluginImportType.None)
      {
        // The two import types tested here get the first localized caption; any other non-None
        // type gets the OK text.
        string buttonText = (pluginImportType == EPluginImportType.LightScribe2 ||
                             pluginImportType == EPluginImportType.LightScribePS) ?
                                LocalText.TextButtonProcessToLightroom : LocalText.TextTxtOK;

        btnDone.Text = buttonText;
        // For this import type Done takes Cancel's width, both move down by one and a half button
        // heights and sit side by side with a 10-pixel gap, right-aligned where Done ended, and
        // Cancel becomes visible.
        if (pluginImportType == EPluginImportType.Lightroom1_4_or_greater)
        {
          int right = btnDone.Right;
          btnDone.Width = btnCancel.Width;
          btnDone.Top += (int)(btnDone.Height * 1.5);
          btnCancel.Top = btnDone.Top;
          btnCancel.Left = right - btnCancel.Width;
          btnDone.Left = btnCancel.Left - btnDone.Width - 10;
          btnReset.Top -= 6;
          btnCancel.Visible = true;
          chkShowAfterProcessing.Visible = false;
          // Trims the form so the client area ends where the hidden checkbox began; with a client
          // height of 400 and checkbox top 360 the form shrinks by 40.
          this.Height = this.Height - (this.ClientSize.Height - chkShowAfterProcessing.Top);
          this.tbcTabAdjustments.CenterTabs = true;
          // With these two pages gone only indexes 0 and 1 remain, which is why ReadStickySettings
          // clamps a stored tab index against TabPages.Count.
          this.tbcTabAdjustments.TabPages.Remove(tbpCrop);
          this.tbcTabAdjustments.TabPages.Remove(tbpStraightening);
        }
      }

      contrastCurve.CurveBackColor = QuarevelConstants.ColorBackDarker;
      contrastCurve.CurveBorderColor = Color.FromArgb(100, 107, 114);
      contrastCurve.CurveAxesColor = QuarevelConstants.ColorForeLight3;
      contrastCurve.CurveColor = QuarevelConstants.ColorForeLight3;

      // Keeps the visible page the same size as the container whenever SettingsTabChanged or
      // ShowOptionsExpanded changes the container height.
      tabContainer.SizeChanged += HandleTabContainerSizeChanged;

      this.tbcTabAdjustments.FixedTabSize = new Size((int)(70 * controlScaling.Width),
                                                     (int)(40 * controlScaling.Height));
      this.tbcTabAdjustments.Left = 0;
      this.tbcTabAdjustments.Width = this.ClientSize.Width;
      this.tbcTabAdjustments.IsCenterAlignedInContainer = true;

      if (pluginImportType == EPluginImportType.Lightroom1_4_or_greater)
      {
        this.StickyLocation = false;

        // If the image form plus this window would pass the right edge of the working area, the
        // image form is moved left so both fit, and this window is then placed flush against its
        // right side.
        if (form.Bounds.Right + Width > this.ActiveScreen.WorkingArea.Right)
        {
          form.Left = this.ActiveScreen.WorkingArea.Right - Width - form.Width;
        }

        this.Location = new Point(form.Location.X + form.Width, form.Location.Y);
      }
      else
      {
        // In every other case the window follows the image form, 2 pixels to its right.
        this.StickyLocation = true;
        this.RelativeFormForStickyLocation = form;
        this.Location = new Point(form.Location.X + form.Width + 2, form.Location.Y);
      }

      // init combo boxes
      InitComboBoxes();

      if (pluginImportType != EPluginImportType.Lightroom1_4_or_greater)
      {
        this.StickyLocation = true;
        this.RelativeFormForStickyLocation = form;
      }

      // Kept as the reference form passed in; the relative sticky form was already set above.
      imageForm = form;

      // Created with defaults before any change handler is attached, since SetCurrentSettings
      // writes into it without a null check.
      processesSettings = new PostProcessSettings();
      processesSettings.SetDefault();
      chkShowAfterProcessing.Checked = RegistryAccess.ShowPostProcessAdjustments;

      // set expanded section width
      dscOptionsContrast.Width = tabContainer.Width;
      dclSharpening.Width = tabContainer.Width;

      // more events
      this.tbcTabAdjustments.SelectedIndexChanged += new EventHandler(SettingsTabChanged);

      // Set before the SelectedIndexChanged handlers are attached below, so choosing the first
      // preset here does not reset the curve or the sharpening control.
      cbxContrastPreset.SelectedIndex = 0;
      cbxSharpen.SelectedIndex = 0;

      dclSharpening.ForeColor = dscOptionsContrast.ForeColor = QuarevelConstants.ColorForeLight;

      dscOptionsContrast.ExpandedChanged  += new EventHandler(ShowOptionsExpanded);
      dclSharpening.ExpandedChanged       += new EventHandler(ShowOptionsExpanded);
      cbxSharpen.SelectedIndexChanged     += new EventHandler(SharpeningPresetChanged);
      cbxContrastPreset.SelectedIndexChanged += new EventHandler(ContrastPresetChanged);

      // Both section buttons are placed at x 66 while keeping their existing vertical position.
      dscOptionsContrast.ButtonLocation = new Point(66, dscOptionsContrast.ButtonLocation.Y);
      dclSharpening.ButtonLocation = new Point(66, dclSharpening.ButtonLocation.Y);

      ctrlCrop.ShowMlsInfo = showMlsNoteInCrop;

      // Runs after the ExpandedChanged and SelectedIndexChanged handlers are attached, so
      // restoring the tab and the disclosure states also runs the relayout in SettingsTabChanged
      // and ShowOptionsExpanded.
      this.ReadStickySettings();

      this.Text = String.Format(LocalText.TextFT_Title, photo.ShortFileName);

      // Stays disabled until SetCurrentSettings finds the active page different from its default.
      btnReset.Enabled = false;
      btnReset.Click += new EventHandler(ResetButtonClicked);

      // Change events are hooked last, so the setup above does not pass through
      // SetCurrentSettings. The crop control has no changed event hooked here, so isCropChanged
      // updates only when SetCurrentSettings is called while the crop page is active.
      contrastCurve.CurveChanged += new EventHandler(ProcessChanged);
      contrastCurve.CurveChanging += new EventHandler(ProcessChanging);
      sharpeningAdjustments.SharpeningChanged += new EventHandler(ProcessChanged);
      sharpeningAdjustments.SharpeningChanging += new EventHandler(ProcessChanging);
      ctrlStraightening.StraighteningChanged += new EventHandler(ProcessChanged);
      ctrlStraightening.StraighteningChanging += new EventHandler(ProcessChanging);

      ctrlCrop.SetOriginalImageSize(photo.Size);
    }

    private void HandleTabContainerSizeChanged(object sender, EventArgs e)
    {
      if (tbcTabAdjustments.TabPages != null)
      {
        // Assumes SelectedIndex is a valid page index; only the visible page is resized.
        Control control = tbcTabAdjustments.TabPages[tbcTabAdjustments.SelectedIndex];

        if (control != null)
        {
          control.Size = tabContainer.Size;
        }
      }
    }

    /// <summary>
    /// Uppercases only the first character with the current culture, so "ctrlCrop" becomes
    /// "CtrlCrop"; null or empty input is returned unchanged.
    /// </summary>
    private static string InitCap(string s)
    {
      if (s != null && s.Length > 0)
      {
        StringBuilder builder = new StringBuilder(s);
        builder[0] = s[0].ToString().ToUpper().ToCharArray()[0];
        return builder.ToString();
      }
      return s;
    }


    public override void SetLightBackgroundScheme()
    {
      base.SetLightBackgroundScheme();

      lineSeparator.BackColor = Color.FromArgb(172, 172, 172);
    }

    public override void SetDarkBackgroundScheme()
    {
      base.SetDarkBackgroundScheme();

      lineSeparator.BackColor = QuarevelConstants.ColorForeLight2;
    }




    /* ----------------------------------------------------------------------------------
     *        generate python script to add local text
     *        to be called in the Designer's constructor
     * ----------------------------------------------------------------------------------*/
    private string UnLocalizeForm()
    {
      // Emits one text line per localizable control with its label texts joined by "|", for
      // example FT_LabelsContrastCurve "A|B", followed by one line per button, checkbox and tab
      // page.
      ILocalizableControl[] localizableControls = new ILocalizableControl[] {
        contrastCurve,
        sharpeningAdjustments
      };

      StringBuilder strBuilder = new StringBuilder();
      foreach (ILocalizableControl control in localizableControls)
      {
        List<string> labels = new List<string>();
        foreach (Label label in control.LocalizableLabels)
        {
          labels.Add(label.Text);
        }
        strBuilder.AppendFormat("AddLocalText.py FT_Labels{0} \"{1}\"\r\n", InitCap(((Control)control).Name), string.Join("|", labels.ToArray()));
      }

      foreach (Control item in new Control[] {
        btnDone,
        btnReset,
        chkShowAfterProcessing,
        tbpContrast,
        tbpSharpening,
        tbpCrop
      })
      {
        string text = item.Text;
        // Tab pages keep their caption in TextReal rather than Text, so that is the value written.
        if (item is SkinnableTabPage)
        {
          text = (item as SkinnableTabPage).TextReal;
        }

        strBuilder.AppendFormat("AddLocalText.py FT_{0} \"{1}\"\r\n", InitCap(item.Name), text);
      }

      return strBuilder.ToString();
    }


    // before localization of form the sizes are set manually for the custom combo boxes
    private Label[] PresetsLabel
    {
      // Builds a new array on each read; the order, contrast then sharpening, matches the preset
      // order used in InitComboBoxes.
      get { return new Label[] { lblApplyContrast, lblSharpenPreset }; }
    }

    private KComboBox[] PresetsCombo
    {
      get { return new KComboBox[] { cbxContrastPreset, cbxSharpen }; }
    }

    /* -------------------------------------------------------------------
     *  Localizes the Form
     * -------------------------------------------------------------------*/
    private void LocalizeForm()
    {
      // Each localized string is split on "|" and matched by position to the control's
      // LocalizableLabels, so it must hold at least as many parts as there are labels or labels[i]
      // throws.
      ILocalizableControl[] localizableControls = new ILocalizableControl[] {
        contrastCurve,
        sharpeningAdjustments
      };
      string[] labelStrings = new string[] {
        LocalText.TextFT_LabelsContrastCurve,
        LocalText.TextFT_LabelsSharpeningAdjustments
      };

      // Measures the new texts against the old ones with the form's device context; reading Handle
      // forces the window handle to be created.
      using (Graphics g = Graphics.FromHwnd(this.Handle))
      {
        int maxSizeDif = 0;
        int[] maxSizeDifByControl = new int[localizableControls.Length];
        for (int j = 0; j < localizableControls.Length; j++)
        {
          string[] labels = labelStrings[j].Split("|".ToCharArray());
          for (int i = 0; i < localizableControls[j].LocalizableLabels.Length; i++)
          {
            string newLabel = labels[i];
            string oldLabel = localizableControls[j].LocalizableLabels[i].Text;
            Font font = localizableControls[j].LocalizableLabels[i].Font;

            // A positive result means the new text is wider. The largest excess is kept per
            // control and overall; excesses of 12, -3 and 20 on one control record 20 for it.
            int diff = ControlImages.GetTextSizeDifference(g, font, newLabel, oldLabel);
            if (diff > 0 && maxSizeDifByControl[j] < diff)
            {
              maxSizeDifByControl[j] = diff;
              if (maxSizeDif < diff)
              {
                maxSizeDif = diff;
              }
            }
            localizableControls[j].LocalizableLabels[i].Text = newLabel;
          }
        }

        // For German and Italian the measured widths are replaced by fixed values, except for the
        // import type that trims the form; Italian even narrows the sharpening labels by 10.
        if (LocalText.IsLanguageGerman && pluginImportType != EPluginImportType.Lightroom1_4_or_greater)
        {
          maxSizeDifByControl = new int[] { 40, 40 };
          maxSizeDif = 35;
        }

        if (LocalText.IsLanguageItalian && pluginImportType != EPluginImportType.Lightroom1_4_or_greater)
        {
          maxSizeDifByControl = new int[] { 30, -10 };
          maxSizeDif = 30;
        }

        // The form, container, pages and crop and straightening controls all widen by the same
        // amount, and the tab strip moves right by half of it to stay centered; 30 extra pixels
        // move it by 15.
        if (maxSizeDif > 0)
        {
          btnDone.Location = new Point(btnDone.Left + maxSizeDif, btnDone.Top);
          lineSeparator.Top = this.btnDone.Top - (int)(26 * GraphicsUtils.DpiRatioX);
          lineSeparator.BringToFront();
          this.Size = new Size(this.Width + maxSizeDif, this.Height);
          tabContainer.Size = new Size(tabContainer.Width + maxSizeDif, tabContainer.Height);
          tbcTabAdjustments.Size = new Size(tbcTabAdjustments.Width + maxSizeDif, tbcTabAdjustments.Height);
          tbcTabAdjustments.Left += maxSizeDif / 2;
          tbpContrast.Size = new Size(tbpContrast.Width + maxSizeDif, tbpContrast.Height);
          tbpSharpening.Size = new Size(tbpSharpening.Width + maxSizeDif, tbpSharpening.Height);
          tbpCrop.Size = new Size(tbpCrop.Width + maxSizeDif, tbpCrop.Height);
          ctrlCrop.Size = new Size(ctrlCrop.Width + maxSizeDif, ctrlCrop.Height);
          ctrlStraightening.Size = new Size(ctrlStraightening.Width + maxSizeDif, ctrlStraightening.Height);
          tbpStraightening.Size = new Size(tbpStraightening.Width + maxSizeDif, tbpStraightening.Height);
          for (int i = 0; i < localizableControls.Length; i++)
          {
            localizableControls[i].IncreaseLabelsWidth(maxSizeDif, maxSizeDifByControl[i]);
          }
        }
      }

      Control[] localizableControls2 = new Control[] {
        btnDone,
        btnReset,
        chkShowAfterProcessing,
        tbpContrast,
        tbpSharpening,
        tbpCrop,
        tbpStraightening
      };

      string[] strings2 = new string [] {
        LocalText.TextFT_BtnDone,
        LocalText.TextFT_BtnReset,
        LocalText.TextFT_ChkShowAfterProcessing,
        LocalText.TextFT_TbpContrast,
        LocalText.TextFT_TbpSharpening,
        LocalText.TextFT_TbpCrop,
        LocalText.TextFT_TbpStraightening
      };

      for (int i = 0; i < localizableControls2.Length; i++)
      {
        Control control = localizableControls2[i];
        // Done and Reset are skipped here because LocalizeControlAndAdjustLocation sets their text
        // and position below.
        if (control != btnDone &&
            control != btnReset)
        {
          string text = strings2[i];
          if (control is SkinnableTabPage)
          {
            (control as SkinnableTabPage).TextReal = text;
          }
          else
          {
            control.Text = text;
          }
        }
      }
      // Tab captions are listed in EProcessType order, matching ButtonIcons.
      tbcTabAdjustments.ButtonList = new List<string>(new string[] {
        LocalText.TextFT_TbpContrast,
        LocalText.TextFT_TbpSharpening,
        LocalText.TextFT_TbpCrop,
        LocalText.TextFT_TbpStraightening
      });

      ControlImages.LocalizeControlAndAdjustLocation(btnDone, LocalText.TextFT_BtnDone, true, true);
      ControlImages.LocalizeControlAndAdjustLocation(btnReset, LocalText.TextFT_BtnReset, false, true);

      dscOptionsContrast.ButtonText = LocalText.TextSectionShowOptions;
      dclSharpening.ButtonText = LocalText.TextSectionShowOptions;

      if (LocalText.IsLanguageItalian)
      {
        lblApplyContrast.Location = new Point(lblApplyContrast.Left - 20, lblApplyContrast.Top);
        cbxContrastPreset.Location = new Point(cbxContrastPreset.Left - 20, cbxContrastPreset.Top);
        // The sharpening label takes the contrast label's Top, aligning the two labels vertically
        // after the 20-pixel shift left.
        lblSharpenPreset.Location = new Point(lblSharpenPreset.Left - 20, lblApplyContrast.Top);
        cbxSharpen.Location = new Point(cbxSharpen.Left - 20, cbxSharpen.Top);
      }
    }


    protected override void OnLoad(EventArgs e)
    {
      // Language-specific expand-button margins and combo widths are applied after the base load,
      // once the controls are laid out.
      base.OnLoad(e);

      // german
      if (LocalText.IsLanguageGerman)
      {
        dscOptionsContrast.SetExpandButtonMargins(new Padding(24, 0, -10, 0));
        dclSharpening.SetExpandButtonMargins(new Padding(24, 0, -10, 0));

        cbxContrastPreset.Width = cbxContrastPreset.Width + 4;
        cbxSharpen.Width = cbxSharpen.Width + 8;
      }

      // italian
      if (LocalText.IsLanguageItalian)
      {
        dscOptionsContrast.SetExpandButtonMargins(new Padding(27, 0, 0, 0));
        dclSharpening.SetExpandButtonMargins(new Padding(32, 0, 0, 0));
      }

      // The crop ratio is restored here from the registry and written back in OnFormClosing.
      ctrlCrop.CropRatioSelectedIndex = RegistryAccess.CropRatioSelectedIndex;
    }


    /* --------------------------------------------------------------
     *               EVENTS 
     * ---------------------------------------------------------------*/

    /* ----------------------  SETTINGS CHANGED -------------------*/
    private void ProcessChanged(object sender, EventArgs e)
    {
      // Copies the active page's values first, so listeners reading CurrentSettings inside the
      // event see them.
      SetCurrentSettings();
      this.FireSettingsChanged(this.tbcTabAdjustments.SelectedIndex);
    }

    private void ProcessChanging(object sender, EventArgs e)
    {
      SetCurrentSettings();
      this.FireSettingsChanging(this.tbcTabAdjustments.SelectedIndex);
    }


    /* -- set the adjustment settings ------------------------------------ */
    public void SetCurrentSettings()
    {
      // Acts only on the page that is currently selected; a change on a hidden page is not copied
      // until that page is active and its control raises a change again.
      if (this.CurrentProcessType == EProcessType.Contrast)
      {
        btnReset.Enabled=isContrastChanged = contrastCurve.IsDefault() == false;

        if (!isChangingContrastPreset && !contrastCurve.IsDefault())
        {
          // When the curve was edited by hand the combo moves to index 7. This fires
          // ContrastPresetChanged, which does nothing for 7 beyond setting the flag that the next
          // line clears.
          cbxContrastPreset.SelectedIndex = 7;
        }
        else if (!isChangingContrastPreset && contrastCurve.IsDefault())
        {
          // The handler is detached while the combo returns to 0, so the selection change does not
          // call contrastCurve.Reset again.
          cbxContrastPreset.SelectedIndexChanged -= ContrastPresetChanged;
          cbxContrastPreset.SelectedIndex = 0;
          cbxContrastPreset.SelectedIndexChanged += ContrastPresetChanged;
        }

        isChangingContrastPreset = false;

        // The curve's LUT is copied into the shared settings whenever the contrast page changes.
        CurrentSettings.Lut16 = contrastCurve.CurveLUT;
      }
      else if (CurrentProcessType == EProcessType.Sharpening)
      {
        btnReset.Enabled = isSharpeningChanged = sharpeningAdjustments.IsDefault() == false;

        // set combo to high state if adjustments are different from default
        if (!isChangingSharpeningPreset && !sharpeningAdjustments.IsDefault())
        {
          // Index 5 is not a case in SharpeningPresetChanged, so selecting it changes no
          // sharpening values.
          cbxSharpen.SelectedIndex = 5;
        }
        else if (!isChangingSharpeningPreset && sharpeningAdjustments.IsDefault())
        {
          cbxSharpen.SelectedIndexChanged -= SharpeningPresetChanged;
          cbxSharpen.SelectedIndex = 0;
          cbxSharpen.SelectedIndexChanged += SharpeningPresetChanged;
        }

        isChangingSharpeningPreset = false;

        CurrentSettings.SharpenAmount = sharpeningAdjustments.Amount;
        CurrentSettings.SharpenRadius = sharpeningAdjustments.Radius;
        CurrentSettings.SharpenThreshold = sharpeningAdjustments.Threshold;
      }
      else if (CurrentProcessType == EProcessType.Straightening)
      {
        btnReset.Enabled = isStraighteningChanged = ctrlStraightening.IsDefault() == false;

        // The cast to int drops any fractional part; for example 3.7 becomes 3 and -3.7 becomes
        // -3.
        CurrentSettings.VerticalPerspective = (int)ctrlStraightening.VerticalPerspective;
        CurrentSettings.HorizontalPerspective = (int)ctrlStraightening.HorizontalPerspective;
        CurrentSettings.Rotation = ctrlStraightening.Rotation;
      }
      else if (CurrentProcessType == EProcessType.Crop)
      {
        // For crop only the Reset state follows the control's undo availability; no crop values
        // are written into the settings object.
        btnReset.Enabled = isCropChanged = ctrlCrop.UndoEnabled;
      }
    }

    /* --- Reset button was preoperly reset ------------------------------------ */
    private void ResetButtonClicked(object sender, EventArgs e)
    {
      // Resets only the active page. For contrast and sharpening the combo goes back to index 0
      // with its handler detached, so the preset handler does not reset the control a second time.
      if (this.CurrentProcessType == EProcessType.Contrast)
      {
        contrastCurve.Reset();
        cbxContrastPreset.SelectedIndexChanged -= ContrastPresetChanged;
        cbxContrastPreset.SelectedIndex = 0;
        cbxContrastPreset.SelectedIndexChanged += ContrastPresetChanged;
        isContrastChanged = false;
      }
      else if (CurrentProcessType == EProcessType.Sharpening)
      {
        sharpeningAdjustments.Reset();
        cbxSharpen.SelectedIndexChanged -= SharpeningPresetChanged;
        cbxSharpen.SelectedIndex = 0;
        cbxSharpen.SelectedIndexChanged += SharpeningPresetChanged;
        isSharpeningChanged = false;
      }
      else if (CurrentProcessType == EProcessType.Straightening)
      {
        ctrlStraightening.Reset();
        isStraighteningChanged = false;
      }
      else if (this.CurrentProcessType == EProcessType.Crop)
      {
        ctrlCrop.Reset();
        isCropChanged = false;
      }
    }

    /* ------- indicates if a specifiec process has default values -------------- */
    public bool IsProcessDefault(int process)
    {
      // Crop (2), and any other value, falls to the default branch and is reported as not default.
      switch (process)
      {
        case 0:
          return contrastCurve.IsDefault();
        case 1:
          return sharpeningAdjustments.IsDefault();
        case 3:
          return ctrlStraightening.IsDefault();
        default:
          return false;
      }
    }


    public void SetAllowClose(bool value)
    {
      // The Done button and the window's close button are enabled or disabled together.
      ThreadSafeAccess.SafeSetControlEnability(btnDone, value);
      CloseButtonEnabled = value;
    }

    #region ----------- CONTRAST SECTION ------------------------------

    private void ContrastPresetChanged(object sender, EventArgs e)
    {
      // Set before the curve changes so the SetCurrentSettings call raised by the curve keeps this
      // preset in the combo.
      isChangingContrastPreset = true;
      int index = cbxContrastPreset.SelectedIndex;

      if (index == 0)
      {
        // Index 1 and indexes of 7 and above leave the curve unchanged.
        contrastCurve.Reset();
      }
      else if (index >= 2 && index < 7)
      {
        // Refresh is suspended so the four value sets below produce one RefreshCurve instead of
        // one per property; index 4, for example, gives shadows -50 and highlights 25 with darks
        // and lights at 0.
        contrastCurve.DisableRefresh = true;

        if (index == 2)
        {
          contrastCurve.Shadows = -15;
          contrastCurve.Darks = 0;
          contrastCurve.Lights = 0;
          contrastCurve.Highlights = 10;
        }
        else if (index == 3)
        {
          contrastCurve.Shadows = -25;
          contrastCurve.Darks = 0;
          contrastCurve.Lights = 0;
          contrastCurve.Highlights = 15;
        }
        else if (index == 4)
        {
          contrastCurve.Shadows = -50;
          contrastCurve.Darks = 0;
          contrastCurve.Lights = 0;
          contrastCurve.Highlights = 25;
        }
        else if (index == 5)
        {
          contrastCurve.Shadows = -75;
          contrastCurve.Darks = -25;
          contrastCurve.Lights = 25;
          contrastCurve.Highlights = 50;
        }
        else if (index == 6)
        {
          contrastCurve.Shadows = -100;
          contrastCurve.Darks = -50;
          contrastCurve.Lights = 50;
          contrastCurve.Highlights = 75;
        }

        contrastCurve.DisableRefresh = false;
        contrastCurve.RefreshCurve();
      }
    }
    #endregion

    #region ----------- SHARPENING SECTION ------------------------------ 

    private void SharpeningPresetChanged(object sender, EventArgs e)
    {
      // As with contrast, the flag keeps the chosen preset from being replaced by index 5 when the
      // control reports its new values.
      isChangingSharpeningPreset = true;
      int index = cbxSharpen.SelectedIndex;

      if (index == 0)//none
      {
        sharpeningAdjustments.Reset();
      }
      else if (index == 2)//sharpness
      {
        // Each preset sets amount, radius and threshold with refresh suspended: index 2 gives 50,
        // 1, 5; index 3 gives 100, 2, 5; index 4 gives 150, 3, 2. Index 1 and any index above 4
        // change nothing.
        sharpeningAdjustments.DisableRefresh = true;

        sharpeningAdjustments.Amount = 50;
        sharpeningAdjustments.Radius = 1;
        sharpeningAdjustments.Threshold = 5;

        sharpeningAdjustments.DisableRefresh = false;
        sharpeningAdjustments.RefreshControl();
      }
      else if (index == 3)//details
      {
        sharpeningAdjustments.DisableRefresh = true;

        sharpeningAdjustments.Amount = 100;
        sharpeningAdjustments.Radius = 2;
        sharpeningAdjustments.Threshold = 5;

        sharpeningAdjustments.DisableRefresh = false;
        sharpeningAdjustments.RefreshControl();
      }
      else if (index == 4)//light halo
      {
        sharpeningAdjustments.DisableRefresh = true;

        sharpeningAdjustments.Amount = 150;
        sharpeningAdjustments.Radius = 3;
        sharpeningAdjustments.Threshold = 2;

        sharpeningAdjustments.DisableRefresh = false;
        sharpeningAdjustments.RefreshControl();
      }
    }

    #endregion

    #region ---------------- USER INTERFACE SECTION ---------------------

    private void InitComboBoxes()
    {
      // Preset item lists come from "|"-separated localized strings, contrast first and sharpening
      // second to match PresetsCombo.
      string[] contrastPresets = LocalText.TextFT_PresetsContrast.Split("|".ToCharArray());
      string[] sharpeningPresets = LocalText.TextFT_PresetsSharpening.Split("|".ToCharArray());
      string[][] presets = new string[][] { contrastPresets, sharpeningPresets };
      KComboBox[] combos = PresetsCombo;
      string[] referenceTexts = new string[] { "Very Mild Contrast", "Medium Sharpening" };

      for (int i = 0; i < presets.Length; i++)
      {
        string[] items = presets[i];
        KComboBox combo = combos[i];

        using (Graphics g = Graphics.FromHwnd(combo.Handle))
        {
          int maxSizeDif = 0;
          foreach (string item in items)
          {
            // The combo widens by how much the widest item exceeds the fixed reference text in the
            // combo's font; if it is 14 pixels wider the combo grows by 14, and if none is wider
            // the width stays.
            maxSizeDif = Math.Max(maxSizeDif, ControlImages.GetTextSizeDifference(g, combo.Font, item, referenceTexts[i]));
            combo.Items.Add(new ComboMenuItem(item));
          }

          if (maxSizeDif > 0)
          {
            combo.Size = new Size(combo.Width + maxSizeDif, combo.Height);
          }
        }

        (combo.Items[items.Length - 1] as ComboMenuItem).Enabled = false;
      }
    }
    
    /// <summary>
    /// Returns the largest Bottom among the page's direct children, or 0 for an empty page;
    /// pageIndex must be a valid page index.
    /// </summary>
    private int GetFurthestBottom(int pageIndex)
    {
      Panel container = tbcTabAdjustments.TabPages[pageIndex];
      int furthest = 0;

      foreach (Control control in container.Controls)
      {
        if (control.Bottom > furthest)
        {
          furthest = control.Bottom;
        }
      }
      return furthest;
    }

    // ------------------- called when another tab (settings set) is selected
    private void SettingsTabChanged(object sender, EventArgs e)
    {
      // Contrast and sharpening pages get at least 140 pixels scaled by the DPI ratio; crop and
      // straightening take their control's height.
      int newHeight = 0;

      switch (tbcTabAdjustments.SelectedIndex)
      {
        case 0:
          newHeight = Math.Max(dscOptionsContrast.Bottom, (int)(140 * GraphicsUtils.DpiRatioX));
          break;
        case 1:
          newHeight = Math.Max(dclSharpening.Bottom, (int)(140 * GraphicsUtils.DpiRatioX));
          break;
        case 2:
          newHeight = ctrlCrop.Height;
          break;
        case 3:
          newHeight = ctrlStraightening.Height;
          break;
        default:
          break;
      }

      int diff = GetFurthestBottom(tbcTabAdjustments.SelectedIndex) - GetFurthestBottom(selectedTab);
      // The form grows or shrinks by the container's height change; a container of 200 moving to
      // 260 gives 60.
      diff = newHeight - tabContainer.Height;

      if (tbcTabAdjustments.SelectedIndex == 2 && showMlsNoteInCrop)
      {
        wasCropSelected = true;
        diff -= (int)(20 * GraphicsUtils.DpiRatioX);
      }

      if (tbcTabAdjustments.SelectedIndex != 2 && showMlsNoteInCrop && wasCropSelected)
      {
        wasCropSelected = false;
        diff += (int)(20 * GraphicsUtils.DpiRatioX);
      }

      tabContainer.Height = newHeight;
      // An expanded contrast section takes 42 scaled pixels off the delta when entering the
      // contrast page and gives them back when leaving it.
      if (tbcTabAdjustments.SelectedIndex == 0 && dscOptionsContrast.Expanded)
      {
        diff -= (int)(42 * GraphicsUtils.DpiRatioX);
      }
      else if (selectedTab == 0 && tbcTabAdjustments.SelectedIndex != 0 && dscOptionsContrast.Expanded)
      {
        diff += (int)(42 * GraphicsUtils.DpiRatioX);
      }

      // The form, buttons and checkbox move by the same delta; the separator is re-placed 26
      // scaled pixels above Reset.
      this.Height += diff;
      btnReset.Top += diff;
      btnDone.Top += diff;
      btnCancel.Top = btnDone.Top;
      this.lineSeparator.Top = this.btnReset.Top - (int)(26 * GraphicsUtils.DpiRatioX);
      this.lineSeparator.BringToFront();
      chkShowAfterProcessing.Top += diff;

      if (ProcessTypeChanged != null)
      {
        // Raised before selectedTab is updated, so previousProcess is still the page being left.
        ProcessTypeChanged(this, new PostProcessAdjustments.ProcessTypeChangedArgs((EProcessType)selectedTab, (EProcessType)tbcTabAdjustments.SelectedIndex));
      }
      
      selectedTab = tbcTabAdjustments.SelectedIndex;
      // Saved on every switch; ReadStickySettings reads it back on the next open.
      RegistryAccess.PostProcessSelectedTab = selectedTab;

      // Restored from the stored flags rather than recomputed from the controls.
      if (selectedTab == (int)EProcessType.Contrast)
      {
        btnReset.Enabled = isContrastChanged;
      }
      else if (selectedTab == (int)EProcessType.Sharpening)
      {
        btnReset.Enabled = isSharpeningChanged;
      }
      else if (selectedTab == (int)EProcessType.Straightening)
      {
        btnReset.Enabled = isStraighteningChanged;
      }
      else if (selectedTab == (int)EProcessType.Crop)
      {
        btnReset.Enabled = isCropChanged;
      }

      if (Misc.RegistryAccess.IsXpOrLower)
      {
        InvalidateWindow();
      }
    }

    // ------------------- called when the link button from a section is selected
    private void ShowOptionsExpanded(object sender, EventArgs e)
    {
      // The sender must be a DisclosureControl; the constructor attaches this handler only to the
      // two option sections.
      DisclosureControl expandedControl = (DisclosureControl)sender;

      expandedControl.Width = tabContainer.Width;

      expandedControl.ButtonText = (expandedControl.Expanded) ?
                                    LocalText.TextSectionHideOptions :
                                    LocalText.TextSectionShowOptions;

      // The button text is updated even for a section on a hidden page, but the layout is only
      // redone for the page on view.
      if (tbcTabAdjustments.SelectedTab != expandedControl.Parent)
      {
        return;
      }

      int newHeight = 0;


      int diff = expandedControl.GetSize(expandedControl.Expanded).Height - (int)(100 * GraphicsUtils.DpiRatioX);

      // The container becomes at least 140 scaled pixels, or tall enough to reach the section's
      // bottom.
      newHeight = Math.Max(expandedControl.Bottom, (int)(140 * GraphicsUtils.DpiRatioX));

      diff = newHeight - tabContainer.Height;
      tabContainer.Height = newHeight;

      if (expandedControl == dscOptionsContrast)
      {
        // For the contrast section the delta moves 42 scaled pixels toward zero; at ratio 1 a
        // delta of 100 becomes 58, -100 becomes -58, and 0 becomes -42.
        diff += (diff < 0 ?
                 (int)(42 * GraphicsUtils.DpiRatioX) :
                 (int)(-42 * GraphicsUtils.DpiRatioX));
      }

      Control lastControl = this.Controls[0];
      // The space below the checkbox is measured first so the resized client area keeps the same
      // bottom margin under the lowest control.
      int extraHeight = ClientSize.Height - chkShowAfterProcessing.Bottom;
      foreach (Control control in this.Controls)
      {
        if (control.Top > expandedControl.Top)
        {
          control.Top += diff;
        }

        if (control.Bottom > lastControl.Bottom)
        {
          lastControl = control;
        }
      }
      // The client height is set to the lowest control's bottom plus that margin.
      this.ClientSize = new Size(this.ClientSize.Width, lastControl.Bottom + extraHeight);

      if (this.Parent != null)
      {
        this.Parent.Refresh();
      }
      // Saves both disclosure states unless ReadStickySettings is restoring them.
      SaveStickySettings();

      if (Misc.RegistryAccess.IsXpOrLower)
      {
        InvalidateWindow();
      }
    }

    protected override void OnFormClosing(FormClosingEventArgs e)
    {
      // Base is called first; ProcessingDone then fires and the checkbox and crop ratio are saved.
      base.OnFormClosing(e);

      if (ProcessingDone != null)
      {
        // Passing the closing args only when Done was clicked lets handlers tell Done from any
        // other way of closing.
        ProcessingDone(this, doneButtonWasClicked ? e : null);
      }

      RegistryAccess.ShowPostProcessAdjustments = chkShowAfterProcessing.Checked;
      RegistryAccess.CropRatioSelectedIndex = (int)ctrlCrop.CropRatioSelectedIndex;
    }

    #endregion


    

    // ------------ returns the index of the tab (the process). it is also called "mode"
    public int GetProcessType()
    {
      // Same value as CurrentProcessType, as a raw int.
      return tbcTabAdjustments.SelectedIndex;
    }

    // ---------------- reads sticky settings from registry and restores them
    #region-------------- STICKY SETTINGS --------------------------------------------
    protected void ReadStickySettings()
    {
      // The field holds the current index before the change so SettingsTabChanged reports it as
      // the previous page; the local below hides the field within this method.
      this.selectedTab = tbcTabAdjustments.SelectedIndex;
      int selectedTab = RegistryAccess.PostProcessSelectedTab;
      // A stored index outside the existing pages, such as 3 when only two pages remain, falls
      // back to the first page.
      if (selectedTab >= tbcTabAdjustments.TabPages.Count || selectedTab < 0)
      {
        selectedTab = 0;
      }
      tbcTabAdjustments.SelectedIndex = selectedTab;

      try
      {
        // The try/finally clears the flag even if setting Expanded throws, so later saves are not
        // blocked.
        restoringStickySettings = true;
        dclSharpening.Expanded = RegistryAccess.PostProcessSharpeningSettingsDisclosed;
        dscOptionsContrast.Expanded = RegistryAccess.PostProcessContrastSettingsDisclosed;
      }
      finally
      {
        restoringStickySettings = false;
      }
    }

    protected void SaveStickySettings()
    {
      if (!this.restoringStickySettings)
      {
        RegistryAccess.PostProcessSharpeningSettingsDisclosed = dclSharpening.Expanded;
        RegistryAccess.PostProcessContrastSettingsDisclosed = dscOptionsContrast.Expanded;
      }
    }
    #endregion

    #region ----- Events -------------------------------------------------------
    // --------- onClose event for the form
    private void DoneButtonClick(object sender, System.EventArgs e)
    {
      // Disabling the button stops a second click, and the flag is set before Close so
      // OnFormClosing passes the closing args to ProcessingDone.
      btnDone.Enabled = false;
      this.Cursor = Cursors.AppStarting;

      this.doneButtonWasClicked = true;
      Close();
    }

    private void CancelButtonClick(object sender, EventArgs e)
    {
      // Only notifies listeners; closing the form is left to them.
      this.FireFinishingTouchCancelled();
    }
    #endregion

    public void SetCropControlEnabilityAndVisibility(bool canCrop, bool canUndo, bool canResizeRectangle)
    {
      // Passes the three switches straight to the crop control.
      ctrlCrop.SetControlsEnabilityAndVisibility(canCrop, canUndo, canResizeRectangle);
    }


    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      // Disposes designer components only when called from Dispose, then lets the base class
      // release the form.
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PostProcessAdjustments));
      this.btnReset = new ZaltaNix.KButton();
      this.tbcTabAdjustments = new ZaltaNix.PanelSwitcher();
      this.tbpContrast = new ZaltaNix.RoundedPanel();
      this.dscOptionsContrast = new ZaltaNix.DisclosureControl();
      this.contrastCurve = new Quarevel.Forms.Utils.PostProcess.ContrastCurveControl();
      this.cbxContrastPreset = new ZaltaNix.KComboBox();
      this.lblApplyContrast = new System.Windows.Forms.Label();
      this.tbpSharpening = new ZaltaNix.RoundedPanel();
      this.dclSharpening = new ZaltaNix.DisclosureControl();
      this.sharpeningAdjustments = new Quarevel.Forms.Utils.PostProcess.SharpeningControl();
      this.cbxSharpen = new ZaltaNix.KComboBox();
      this.lblSharpenPreset = new System.Windows.Forms.Label();
      this.tbpCrop = new ZaltaNix.RoundedPanel();
      this.ctrlCrop = new Quarevel.Forms.Utils.PostProcess.CropControl();
      this.tbpStraightening = new ZaltaNix.RoundedPanel();
      this.ctrlStraightening = new Quarevel.Forms.Utils.PostProcess.StraighteningControl();
      this.tabContainer = new ZaltaNix.RoundedPanel();
      this.lineSeparator = new System.Windows.Forms.Label();
      this.chkShowAfterProcessing = new ZaltaNix.KCheckBox();
      this.btnDone = new ZaltaNix.KButton();
      this.btnCancel = new ZaltaNix.KButton();
      this.tbpContrast.SuspendLayout();
      this.dscOptionsContrast.SuspendLayout();
      this.tbpSharpening.SuspendLayout();
      this.dclSharpening.SuspendLayout();
      this.tbpCrop.SuspendLayout();
      this.tbpStraightening.SuspendLayout();
      this.tabContainer.SuspendLayout();
      this.SuspendLayout();
      // 
      // btnReset
      // 
      this.btnReset.ControlType = Quarevel.Misc.ECustomControlType.SecondaryButtonOnLightDialog;
      resources.ApplyResources(this.btnReset, "btnReset");
      this.btnReset.Icon = null;
      this.btnReset.IsExpanded = false;
      this.btnReset.IsFlatButton = false;
      this.btnReset.IsPushButton = false;
      this.btnReset.IsSelectePushButton = true;
      this.btnReset.IsToggleButton = false;
      this.btnReset.IsToggled = false;
      this.btnReset.Name = "btnReset";
      this.btnReset.PushButtonFace = null;
      this.btnReset.UseVisualStyleBackColor = true;
      // 
      // tbcTabAdjustments
      // 
      this.tbcTabAdjustments.ButtonIcons = null;
      this.tbcTabAdjustments.ButtonList = ((System.Collections.Generic.List<string>)(resources.GetObject("tbcTabAdjustments.ButtonList")));
      this.tbcTabAdjustments.CenterTabs = true;
      this.tbcTabAdjustments.FixedTabSize = new System.Drawing.Size(70, 40);
      resources.ApplyResources(this.tbcTabAdjustments, "tbcTabAdjustments");
      this.tbcTabAdjustments.IconLocation = new System.Drawing.Point(28, 5);
      this.tbcTabAdjustments.IconSize = new System.Drawing.Size(17, 17);
      this.tbcTabAdjustments.IsVertical = true;
      this.tbcTabAdjustments.Name = "tbcTabAdjustments";
      this.tbcTabAdjustments.SelectedIndex = 0;
      this.tbcTabAdjustments.TabPages.Add(this.tbpContrast);
      this.tbcTabAdjustments.TabPages.Add(this.tbpSharpening);
      this.tbcTabAdjustments.TabPages.Add(this.tbpCrop);
      this.tbcTabAdjustments.TabPages.Add(this.tbpStraightening);
      this.tbcTabAdjustments.TabSpacing = new System.Drawing.Size(0, 8);
      this.tbcTabAdjustments.TwoRows = true;
      this.tbcTabAdjustments.UseFixedTabSize = true;
      this.tbcTabAdjustments.IsSelectedTabBold = false;
      // 
      // tbpContrast
      // 
      this.tbpContrast.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
      this.tbpContrast.Controls.Add(this.dscOptionsContrast);
      this.tbpContrast.Controls.Add(this.cbxContrastPreset);
      this.tbpContrast.Controls.Add(this.lblApplyContrast);
      this.tbpContrast.ControlType = Quarevel.Misc.ECustomControlType.GroupBox;
      resources.ApplyResources(this.tbpContrast, "tbpContrast");
      this.tbpContrast.Name = "tbpContrast";
      // 
      // dscOptionsContrast
      // 
      this.dscOptionsContrast.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
      this.dscOptionsContrast.ButtonForeColor = System.Drawing.SystemColors.ControlText;
      resources.ApplyResources(this.dscOptionsContrast, "dscOptionsContrast");
      this.dscOptionsContrast.Controls.Add(this.contrastCurve);
      this.dscOptionsContrast.ControlType = Quarevel.Misc.ECustomControlType.ExpandableSectionInGroupBox;
      this.dscOptionsContrast.Expanded = false;
      this.dscOptionsContrast.IconAlwaysVisible = false;
      this.dscOptionsContrast.IconLeftMargin = 0;
      this.dscOptionsContrast.ImageIcon = null;
      this.dscOptionsContrast.IsExpandable = true;
      this.dscOptionsContrast.Name = "dscOptionsContrast";
      this.dscOptionsContrast.ShowIcon = false;
      this.dscOptionsContrast.SizeOriginal = new System.Drawing.Size(150, 325);
      this.dscOptionsContrast.UseBackgroundImage = true;
      // 
      // contrastCurve
      // 
      this.contrastCurve.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
      this.contrastCurve.CurveAxesColor = System.Drawing.Color.Empty;
      this.contrastCurve.CurveBackColor = System.Drawing.Color.White;
      this.contrastCurve.CurveBorderColor = System.Drawing.Color.Empty;
      this.contrastCurve.CurveColor = System.Drawing.Color.FromArgb(((int)(((byte)(222)))), ((int)(((byte)(222)))), ((int)(((byte)(222)))));
      this.contrastCurve.CurveWidth = 1.6F;
      this.contrastCurve.Darks = 0F;
      this.contrastCurve.DisableRefresh = false;
      this.contrastCurve.Highlights = 0F;
      this.contrastCurve.Lights = 0F;
      resources.ApplyResources(this.contrastCurve, "contrastCurve");
      this.contrastCurve.Name = "contrastCurve";
      this.contrastCurve.Shadows = 0F;
      // 
      // cbxContrastPreset
      // 
      this.cbxContrastPreset.BackColor = System.Drawing.Color.Transparent;
      this.cbxContrastPreset.CustomControlSize = Quarevel.Misc.ECustomControlSize.Normal;
      this.cbxContrastPreset.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
      this.cbxContrastPreset.DropDownItemHeight = 15;
      this.cbxContrastPreset.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      resources.ApplyResources(this.cbxContrastPreset, "cbxContrastPreset");
      this.cbxContrastPreset.FormattingEnabled = true;
      this.cbxContrastPreset.ItemsCanBeChecked = true;
      this.cbxContrastPreset.Name = "cbxContrastPreset";
      // 
      // lblApplyContrast
      // 
      resources.ApplyResources(this.lblApplyContrast, "lblApplyContrast");
      this.lblApplyContrast.BackColor = System.Drawing.Color.Transparent;
      this.lblApplyContrast.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
      this.lblApplyContrast.Name = "lblApplyContrast";
      // 
      // tbpSharpening
      // 
      this.tbpSharpening.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
      this.tbpSharpening.Controls.Add(this.dclSharpening);
      this.tbpSharpening.Controls.Add(this.cbxSharpen);
      this.tbpSharpening.Controls.Add(this.lblSharpenPreset);
      this.tbpSharpening.ControlType = Quarevel.Misc.ECustomControlType.GroupBox;
      resources.ApplyResources(this.tbpSharpening, "tbpSharpening");
      this.tbpSharpening.Name = "tbpSharpening";
      // 
      // dclSharpening
      // 
      this.dclSharpening.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
      this.dclSharpening.ButtonForeColor = System.Drawing.SystemColors.ControlText;
      resources.ApplyResources(this.dclSharpening, "dclSharpening");
      this.dclSharpening.Controls.Add(this.sharpeningAdjustments);
      this.dclSharpening.ControlType = Quarevel.Misc.ECustomControlType.ExpandableSectionInGroupBox;
      this.dclSharpening.Expanded = false;
      this.dclSharpening.IconAlwaysVisible = false;
      this.dclSharpening.IconLeftMargin = 0;
      this.dclSharpening.ImageIcon = null;
      this.dclSharpening.IsExpandable = true;
      this.dclSharpening.Name = "dclSharpening";
      this.dclSharpening.ShowIcon = false;
      this.dclSharpening.SizeOriginal = new System.Drawing.Size(150, 150);
      this.dclSharpening.UseBackgroundImage = true;
      // 
      // sharpeningAdjustments
      // 
      this.sharpeningAdjustments.Amount = 0F;
      this.sharpeningAdjustments.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
      this.sharpeningAdjustments.DisableRefresh = false;
      resources.ApplyResources(this.sharpeningAdjustments, "sharpeningAdjustments");
      this.sharpeningAdjustments.Name = "sharpeningAdjustments";
      this.sharpeningAdjustments.Radius = 1F;
      this.sharpeningAdjustments.Threshold = 4F;
      // 
      // cbxSharpen
      // 
      this.cbxSharpen.BackColor = System.Drawing.Color.Transparent;
      this.cbxSharpen.CustomControlSize = Quarevel.Misc.ECustomControlSize.Normal;
      this.cbxSharpen.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
      this.cbxSharpen.DropDownItemHeight = 15;
      this.cbxSharpen.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      resources.ApplyResources(this.cbxSharpen, "cbxSharpen");
      this.cbxSharpen.FormattingEnabled = true;
      this.cbxSharpen.ItemsCanBeChecked = true;
      this.cbxSharpen.Name = "cbxSharpen";
      // 
      // lblSharpenPreset
      // 
      resources.ApplyResources(this.lblSharpenPreset, "lblSharpenPreset");
      this.lblSharpenPreset.BackColor = System.Drawing.Color.Transparent;
      this.lblSharpenPreset.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
      this.lblSharpenPreset.Name = "lblSharpenPreset";
      // 
      // tbpCrop
      // 
      this.tbpCrop.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
      this.tbpCrop.Controls.Add(this.ctrlCrop);
      this.tbpCrop.ControlType = Quarevel.Misc.ECustomControlType.GroupBox;
      resources.ApplyResources(this.tbpCrop, "tbpCrop");
      this.tbpCrop.Name = "tbpCrop";
      // 
      // ctrlCrop
      // 
      this.ctrlCrop.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
      this.ctrlCrop.CropRatioSelectedIndex = -1;
      resources.ApplyResources(this.ctrlCrop, "ctrlCrop");
      this.ctrlCrop.Name = "ctrlCrop";
      this.ctrlCrop.OriginalImageSize = new System.Drawing.Size(0, 0);
      this.ctrlCrop.ShowMlsInfo = false;
      this.ctrlCrop.UndoEnabled = false;
      // 
      // tbpStraightening
      // 
      this.tbpStraightening.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
      this.tbpStraightening.Controls.Add(this.ctrlStraightening);
      this.tbpStraightening.ControlType = Quarevel.Misc.ECustomControlType.GroupBox;
      resources.ApplyResources(this.tbpStraightening, "tbpStraightening");
      this.tbpStraightening.Name = "tbpStraightening";
      // 
      // ctrlStraightening
      // 
      this.ctrlStraightening.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
      resources.ApplyResources(this.ctrlStraightening, "ctrlStraightening");
      this.ctrlStraightening.Name = "ctrlStraightening";
      // 
      // tabContainer
      // 
      this.tabContainer.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
      this.tabContainer.Controls.Add(this.tbpContrast);
      this.tabContainer.Controls.Add(this.tbpSharpening);
      this.tabContainer.Controls.Add(this.tbpCrop);
      this.tabContainer.Controls.Add(this.tbpStraightening);
      this.tabContainer.ControlType = Quarevel.Misc.ECustomControlType.GroupBox;
      resources.ApplyResources(this.tabContainer, "tabContainer");
      this.tabContainer.Name = "tabContainer";
      // 
      // lineSeparator
      // 
      this.lineSeparator.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(172)))), ((int)(((byte)(172)))), ((int)(((byte)(172)))));
      resources.ApplyResources(this.lineSeparator, "lineSeparator");
      this.lineSeparator.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
      this.lineSeparator.Name = "lineSeparator";
      this.lineSeparator.Visible = false;
      // 
      // chkShowAfterProcessing
      // 
      resources.ApplyResources(this.chkShowAfterProcessing, "chkShowAfterProcessing");
      this.chkShowAfterProcessing.BackColor = System.Drawing.Color.Transparent;
      this.chkShowAfterProcessing.CustomControlSize = Quarevel.Misc.ECustomControlSize.Large;
      this.chkShowAfterProcessing.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
      this.chkShowAfterProcessing.Name = "chkShowAfterProcessing";
      this.chkShowAfterProcessing.UseVisualStyleBackColor = true;
      // 
      // btnDone
      // 
      this.btnDone.ControlType = Quarevel.Misc.ECustomControlType.PrimaryButtonOnLightDialog;
      resources.ApplyResources(this.btnDone, "btnDone");
      this.btnDone.Icon = null;
      this.btnDone.IsExpanded = false;
      this.btnDone.IsFlatButton = false;
      this.btnDone.IsPushButton = false;
      this.btnDone.IsSelectePushButton = true;
      this.btnDone.IsToggleButton = false;
      this.btnDone.IsToggled = false;
      this.btnDone.Name = "btnDone";
      this.btnDone.PushButtonFace = null;
      this.btnDone.UseVisualStyleBackColor = true;
      this.btnDone.Click += new System.EventHandler(this.DoneButtonClick);
      // 
      // btnCancel
      // 
      this.btnCancel.ControlType = Quarevel.Misc.ECustomControlType.SecondaryButtonOnLightDialog;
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
      this.btnCancel.UseVisualStyleBackColor = true;
      this.btnCancel.Click += new System.EventHandler(this.CancelButtonClick);
      // 
      // PostProcessAdjustments
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
      this.Controls.Add(this.btnCancel);
      this.Controls.Add(this.btnDone);
      this.Controls.Add(this.btnReset);
      this.Controls.Add(this.tbcTabAdjustments);
      this.Controls.Add(this.tabContainer);
      this.Controls.Add(this.chkShowAfterProcessing);
      this.Controls.Add(this.lineSeparator);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
      this.Name = "PostProcessAdjustments";
      this.PreviousLocation = new System.Drawing.Point(15, 15);
      this.WindowMoveOffsetX = 15;
      this.WindowMoveOffsetY = 15;
      this.tbpContrast.ResumeLayout(false);
      this.tbpContrast.PerformLayout();
      this.dscOptionsContrast.ResumeLayout(false);
      this.tbpSharpening.ResumeLayout(false);
      this.tbpSharpening.PerformLayout();
      this.dclSharpening.ResumeLayout(false);
      this.tbpCrop.ResumeLayout(false);
      this.tbpStraightening.ResumeLayout(false);
      this.tabContainer.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();
    }
    #endregion
      
  
    private KButton btnReset;
    private System.ComponentModel.IContainer components;
    /// <summary>
    /// Its pages are added in InitializeComponent in the order contrast, sharpening, crop,
    /// straightening; that order defines the index-to-EProcessType mapping.
    /// </summary>
    private PanelSwitcher tbcTabAdjustments;
    private Label lineSeparator;
    private DisclosureControl dscOptionsContrast;
    private ContrastCurveControl contrastCurve;
    private KComboBox cbxContrastPreset;
    private KCheckBox chkShowAfterProcessing;
    private Label lblApplyContrast;
    private KComboBox cbxSharpen;
    private Label lblSharpenPreset;
    private CropControl ctrlCrop;
    private StraighteningControl ctrlStraightening;
    private DisclosureControl dclSharpening;
    private RoundedPanel tabContainer;
    private RoundedPanel tbpContrast;
    private RoundedPanel tbpSharpening;
    private RoundedPanel tbpCrop;
    private RoundedPanel tbpStraightening;
    private KButton btnDone;
    private SharpeningControl sharpeningAdjustments;
    private KButton btnCancel;

    // a class that handles custom combo box menu items with custom colors based on "checked" and "selected" state
    protected class ComboMenuItem : MenuItem
    {
      /// <summary>
      /// The combo shows the item's ToString, so this makes it display the menu caption.
      /// </summary>
      public override string ToString()
      {
        return this.Text;
      }

      /// <summary>
      /// Passes the caption to MenuItem; InitComboBoxes creates one per preset and disables the
      /// last.
      /// </summary>
      public ComboMenuItem(string txt)
        : base(txt)
      { 
      }

    }
  }
}
