/*
 * Handles moving between bracketed sets in batch mode. It also puts the forms back after tone
 * mapping ends and builds the "original" and split-view images that can replace the processed
 * preview. ChangePreviewImage waits on previewRefreshDone on a worker thread, then runs on the
 * preview form's UI thread. There it saves the set being left, loads the new set's HDR image and
 * rebuilds the blenders, the preview and the preset thumbnails. ToneMappingStarted either copies
 * settings to every remaining set, moves to the next set, or stamps the last set before
 * ApplyToneMapping. Both the show-original and split-view handlers rely on GetOriginalPhoto, which
 * converts previewInput to 8 bits according to the exposure count and document type.
 */
using System;
using System.Windows.Forms;
using Quarevel.Utils;
using AldeFen;
using AldeFen.Processing;
using AldeFen.Processing.Settings;
using System.Drawing;
using Quarevel.Misc;
using Quarevel.Misc.Exceptions;
using System.Threading;

namespace Quarevel.Forms.ToneMapping
{
  public partial class SettingsAdjustmentController : QuarevelController, IDisposable
  {
    private static string ControllerName = "ToneMapping";

    private struct BestFitAreaForPreview
    {
      public int xBest;
      public int yBest;
      public int wBest;
      public int hBest;
      public int xMovedSettingsPanel;
      public int xMovedThumbsPanel;
      public bool needMoveSettingsPanel;
      public bool needMoveThumbsPanel;
    }

    /// <summary>
    /// Callback shape that returns a preview size for a given scale factor.
    /// </summary>
    public delegate Size PreviewSizeGetter(float factor);

    #region private functions

    /// <summary>
    /// prevSet is the set being left; when it is non-null it receives a clone of the current
    /// settings tagged with the current preset name. The work runs on a new thread so the caller
    /// returns at once, and every UI change is marshalled through previewForm.Invoke.
    /// </summary>
    void ChangePreviewImage(MultiBracketController.BracketedSet prevSet)
    {
      Thread t = new Thread(()=>
      {
        // Blocks only this worker thread until previewRefreshDone is signalled, so the image is
        // not swapped while a refresh is still pending.
        previewRefreshDone.WaitOne();
        previewForm.Invoke(new Action(() => 
        {
          if(prevSet != null)
          { 
            XmpSettings settings = (XmpSettings)this.CurrentlyUsedSettings.Clone();
            settings.PresetName = this.presetForm.CurrentPresetName;
            prevSet.CurrentSettings = settings;
          }
          this.SetBatchPreviewTitle();
          // Takes a new reference to the current set's HDR image; the old previewInput is disposed
          // before being replaced.
          PhotoImage img = this.BracketController.GetCurrentHdrImage().GetNewRef();
          if(previewInput != null)
            previewInput.Dispose();

          curBatchImage = previewInput = img;
          // The preview dimension is recomputed by fitting modelImage proportionally into the
          // display area, and the cached fitSize is cleared.
          defaultDimension = QuarevelLib.GetProportionalSize(modelImage.Size, previewForm.DisplayImage.Size);
          this.initPreviewDimension = defaultDimension;
          this.fitSize = Size.Empty;

          var currentSet = BracketController.GetCurrentBracketedSet();
          // For exposure fusion, every blender shares one array of blank 3-channel 8-bit images,
          // one per exposure at the set's preview size. Each blender also gets its own new
          // reference to the big buffer.
          if(IsExposureFusionAllowed)
          {
            var tmpImags = new PhotoImage[currentSet.NumberOfImages];
            for(int i = 0; i < tmpImags.Length; i++)
              tmpImags[i] = new PhotoImage(currentSet.PreviewSize.Width, currentSet.PreviewSize.Height, 3, 8);
            
            foreach(var blender in this.blenders)
            {
              blender.InputPhotos = tmpImags;
              blender.InputPhotosBuffer = BracketController.GetCurrentBigBuffer().GetNewRef();
            }
          }
          // The contrast optimizer tied to the previous input is disposed and cleared.
          if(basePreviewInputContrastOptimizer != null)
          {
            this.basePreviewInputContrastOptimizer.Dispose();
            this.basePreviewInputContrastOptimizer = null;
          }
          // Marking HasSameParams false on mapper and blender makes them treat the next run as
          // having changed parameters. When SetBatchPreviewSettings reports no preset,
          // ToneMapPreview runs after BuildPreview.
          var hadPreset = SetBatchPreviewSettings();
          if(this.CurrentMapper != null)
            this.CurrentMapper.HasSameParams = false;
          if(this.CurrentBlender != null)
            this.CurrentBlender.HasSameParams = false;
          this.BuildPreview(true);
          // Re-synced after BuildPreview so curBatchImage matches whatever previewInput now holds.
          curBatchImage = this.previewInput;
          if(!hadPreset)
            this.ToneMapPreview();
          this.previewForm.SetNextPreviousEnabily(this.BracketController.HasNextSet, this.BracketController.HasPreviousSet);
          previewForm.SetControlLocationAndVisibility();
          // The preset mapper and blenders are disposed and nulled here; the fields are read again
          // below when passed to presetForm.InitControls.
          this.presetMapper.Dispose();
          this.presetMapper = null;
          this.presetBlender.Dispose();
          this.presetBlender = null;
          this.presetBlenderSmall.Dispose();
          this.presetBlenderSmall = null;
          // The exposure order is recomputed for the new set before the blending items and preset
          // thumbnails are rebuilt from it.
          this.orderedExposures = getOrderedExposures();
          InitBlendingExposureItems(orderedExposures);
          CalculateThumbnailsForPresets();
          presetForm.InitControls(presetMapper, presetBlender, presetBlenderSmall, true);
          this.presetForm.RefreshPresets();
          this.presetForm.SetOrientation();
          this.previewForm.SetNextPreviousEnabily(this.BracketController.HasNextSet, this.BracketController.HasPreviousSet);
        }));
      });
      t.Start();
    }

    /// <summary>
    /// Stops thumbnail calculation first. Outside batch mode it goes straight to ApplyToneMapping.
    /// In batch mode, "applies to all" copies the settings to every set. Otherwise it advances to
    /// the next set without tone mapping, or stamps the last set and then tone maps.
    /// </summary>
    void ToneMappingStarted()
    {
      this.presetForm.StopCalcThumbnailsThread();
      bool doPreview = true;
      if(ProcessAsBatch)
      {
        previewForm.DisableNextPreviousButtons();
        var currentSet = BracketController.GetCurrentBracketedSet();
        if(previewForm.BatchPreviewAppliesToAll)
        { 
          XmpSettings settings = (XmpSettings)this.CurrentlyUsedSettings.Clone();
          settings.PresetName = this.presetForm.CurrentPresetName;
          currentSet.CurrentSettings = settings;
          // Walks forward to the last set, giving each one the same settings object as the current
          // set; the index is left on the last set.
          while(BracketController.GoToNextSetIndex())
          {
            var node = BracketController.GetCurrentBracketedSet();
            node.CurrentSettings = currentSet.CurrentSettings;
          }
        }
        else
        {
          //get next before apply tm
          if(BracketController.YieldToNextSetIndex())
          {
            // Another set exists, so the current set's settings are saved by ChangePreviewImage
            // and tone mapping waits until the user reaches the last set.
            doPreview = false;
            ChangePreviewImage(currentSet);
          }
          else
          {
            XmpSettings settings = (XmpSettings)this.CurrentlyUsedSettings.Clone();
            settings.PresetName = this.presetForm.CurrentPresetName;
            this.BracketController.GetCurrentBracketedSet().CurrentSettings = settings;
          }
        }
      }
      if(doPreview)
        this.ApplyToneMapping();
    }

    /// <summary>
    /// The current set is captured before moving back so ChangePreviewImage can store its settings;
    /// when there is no previous set, nothing happens.
    /// </summary>
    void PreviousPreviewRequested()
    {
      var currentSet = BracketController.GetCurrentBracketedSet();
      if(BracketController.GoToPreviousSetIndex())
      {
        previewForm.DisableNextPreviousButtons();
        ChangePreviewImage(currentSet);
      }
    }

    /// <summary>
    /// Stops the current mapper and detaches its progress meter. It then disposes the progress form
    /// and shows the hidden forms again; the crop form reappears only if it was visible before.
    /// </summary>
    void ToneMappingStopped()
    {
      this.CurrentMapper.StopProcessing();
      this.CurrentMapper.ProgressMeter = null;

      if(this.progressForm != null)
      {
        this.progressForm.Dispose();
        this.progressForm = null;
      }
      if(this.tmForm != null)
      {
        this.tmForm.Show();
      }
      if(this.previewForm != null)
      {
        this.previewForm.Show();
      }
      // Restore the visibility of the crop dialog
      if(crop100Form != null && this.wasCropVisible)
      {
        this.crop100Form.Show();
      }
      if(this.histoForm != null)
        histoForm.Show();
    }

    /// <summary>
    /// Completion callback for the processor. A successful run goes to ToneMappingDone. Any other
    /// state shows a message chosen by exception type and re-shows the forms; with no
    /// LastException, no message is shown. The generator's input buffer is released in both paths.
    /// </summary>
    void ToneMappingStopped(IProcess process, EProcessDoneState state)
    {
      MiscUtils.TraceMsg("ToneMapping has finished, with state: {0}", state);
      PhotoProcessor processor = (PhotoProcessor)process;

      if(this.progressForm != null)
      {
        this.progressForm = null;
      }

      if(state != EProcessDoneState.Done)
      {
        MiscUtils.TraceMsg("Tone Mapping not sucessfull Last Exceptions is:\n {0}", processor.LastException);
        bool isTone = InputGenerator == null;
        if (processor.LastException != null &&
            processor.LastException is OutOfMemoryException)
        {
          // No InputGenerator means the single-image message. Otherwise a non-large process picks
          // the tone-mapping or fusion message, and a large process gets the preview message.
          MainForm.Instance.ShowErrorMessage(isTone ? LocalText.TextMsgOutOfMemTonemappingSingleImage : (!IsLargeFileProcess) ? (this.IsToneMapping ? LocalText.TextMsgOutOfMemTonemapping : LocalText.TextMsgOutOfMemFusion) : LocalText.TextMsgOutOfMemTonemappingPreview);      
        }
        else if(processor.LastException != null &&
                 processor.LastException is QuarevelException)
        {
          MainForm.Instance.ShowErrorMessage(processor.LastException.Message);
        }
        else if(processor.LastException != null)
        {
          MainForm.Instance.ShowCrashMessage(String.Format(LocalText.TextMsgErrProcessTM, processor.LastException));
        }

        if(this.tmForm != null)
        {
          this.tmForm.Show();
        }
        if(this.previewForm != null)
        {
          this.previewForm.Show();
        }
        if(this.presetForm != null)
        {
          this.presetForm.Show();
        }
        // Restore the visibility of the crop dialog
        if(crop100Form != null && this.wasCropVisible)
        {
          this.crop100Form.Show();
        }
      }
      else
      {
        ToneMappingDone(state);
      }
      if(this.InputGenerator != null)
      {
        this.InputGenerator.InputPhotosBuffer = null;
      }
    }

    /// <summary>
    /// True registers the settings-changed hook and refreshes the tone form immediately; false
    /// unregisters it, so settings changes no longer refresh the preview.
    /// </summary>
    void RefreshOnDemandChanged(bool refreshNormally)
    {
      
      if(refreshNormally)
      {
        RegisterSettingsChangedHook();
        tmForm.RefreshSelf();
      }
      else
        UnRegisterSettingsChangedHook();

    }

    /// <summary>
    /// While the original is shown, the tone controls are disabled and the preset controls stay
    /// disabled whenever brush mode is on. e.NewPhoto gets either a freshly built original or a new
    /// reference to previewLdr.
    /// </summary>
    void ShowOriginalChanged(object sender, PreviewForm.PreviewTypeChangedEventArgs e)
    {
      
        var enabled = ! previewForm.ShowOriginal;

        tmForm.ContainerForUX.Enabled = enabled;
        tmForm.SetShowOriginal(!enabled);
        presetForm.SetControlsEnability(enabled && !isInBrushMode);
       
        previewForm.SetEnability();
        if(previewForm.ShowOriginal)
          e.NewPhoto = GetOriginalPhoto();
        else
          e.NewPhoto = previewLdr.GetNewRef();
        MiscUtils.TraceMsg("Out of Show original, new photo dump is: {0}", e.NewPhoto.GetDebugDump());

    }

    /// <summary>
    /// Same enabling rules as show-original. The split image keeps the original on the left and
    /// copies the processed preview onto its right half.
    /// </summary>
    void SplitViewChanged(object sender, PreviewForm.PreviewTypeChangedEventArgs e)
    {
      var enabled = !previewForm.IsViewSplit;

      tmForm.ContainerForUX.Enabled = enabled;
      tmForm.SetShowOriginal(!enabled);
      presetForm.SetControlsEnability(enabled && !isInBrushMode);
      previewForm.SetEnability();
      if(previewForm.IsViewSplit)
      {
        var originalPhoto = GetOriginalPhoto();
        var bitmap = originalPhoto.GetAsBitmap();
        var graphics = Graphics.FromImage(bitmap);
        // The right half starts at Width/2 with width Width/2. For example, Width 801 gives x 400
        // and width 400, covering columns 400 to 799, so the last column stays original.
        var rect = new Rectangle(previewLdr.Width/2, 0, previewLdr.Width/2, previewLdr.Height); 
        graphics.DrawImage(previewLdr.GetAsBitmap(), rect , rect, GraphicsUnit.Pixel);
        // img starts from previewLdr's properties; its buffer is then replaced with the composited
        // bitmap's pixels.
        var img = new PhotoImage(previewLdr);
        
        var pixelFormat = System.Drawing.Imaging.PixelFormat.Format24bppRgb;
        var bData = bitmap.LockBits(new Rectangle(Point.Empty, bitmap.Size), 
                                    System.Drawing.Imaging.ImageLockMode.ReadOnly, 
                                    pixelFormat);
        // Stride includes GDI+'s 4-byte row alignment. For example, 801 pixels at 3 bytes is 2403
        // bytes, padded to 2404.
        long fullSize = bData.Stride * bData.Height;
        var buffer = MemoryManager.AllocOptimal(fullSize, true);
        memcpy(buffer.Address, bData.Scan0, new UIntPtr((uint)fullSize));
        bitmap.UnlockBits(bData);
        graphics.Dispose();
        bitmap.Dispose();
        originalPhoto.Dispose();
        img.ImageBuffer = buffer;
        img.ProfileLen = previewInput.ProfileLen;
        img.IccProfile = previewInput.IccProfile;
        e.NewPhoto = img;
        
      }
      else
      {
        e.NewPhoto = previewLdr.GetNewRef();
      }


      MiscUtils.TraceMsg("Out of Split View, new photo dump is: {0}", e.NewPhoto.GetDebugDump());

    }

    /// <summary>
    /// Allocates an 8-bit buffer of RowStride × Height for the original view. If anything throws,
    /// the buffer is disposed and the exception rethrown; on success the buffer is handed to the
    /// returned image.
    /// </summary>
    private PhotoImage GetOriginalPhoto()
    {
      var originalImagePhoto = MemoryManager.AllocOptimal(previewInput.RowStride * previewInput.Height, false);
      try
      {
        PhotoImage img = new PhotoImage(previewInput.Width, previewInput.Height, previewInput.SamplesPerPixel, 8);// presentation format is 8 Bits
        long? startIndex = new long?();
        // A missing RealInputGenerator counts as a single exposure.
        var exposureCount = RealInputGenerator == null ? 1 : RealInputGenerator.NbImages;
        if(exposureCount > 1)
        {
          // The exposure order is computed once from the generator's deltas and cached in
          // orderedPhotos.
          if(orderedPhotos == null)
          {
            var deltas = InputGenerator.GetDelta();
            orderedPhotos = new int[exposureCount];
            InteropPM.fClassementCroissant(exposureCount, deltas, orderedPhotos);
          }
          // Picks the middle entry of the order, e.g. index 1 of 3 or index 2 of 4. An
          // out-of-range value falls back to exposure 0.
          int simplePosition = orderedPhotos[exposureCount/2];
          if(simplePosition < 0 || simplePosition >= exposureCount)
              simplePosition = 0;
          // Byte offset of that exposure in basePreviewInputBuffer. For example, position 1 at
          // 1000×800×3 gives 2,400,000; the long casts keep the product from overflowing int.
          startIndex = new long?((long)simplePosition * (long)previewInput.Width * previewInput.Height * previewInput.SamplesPerPixel);
        
        }
        // Row padding is RowStride minus Width × SamplesPerPixel. The step adds it only for
        // multi-exposure input or Regular documents, otherwise rows are read unpadded.
        int padding = previewInput.RowStride - previewInput.Width*previewInput.SamplesPerPixel;
        int input_size = previewInput.Width*previewInput.SamplesPerPixel;
        int step_size = input_size;
        if(exposureCount > 1 || previewInput.DocumentType == EHdrDocumentType.Regular)
        {
          step_size += padding;
        }
        int alpha = exposureCount > 1 ? 1 : 0;
        // Multi-exposure input copies the chosen exposure from the 8-bit base buffer. An HDR
        // document copies previewInput's own buffer at its bit depth.
        if(startIndex.HasValue || previewInput.DocumentType == EHdrDocumentType.Hdr)
        {
          PBuffer buffer;
          int bps;
          if(startIndex.HasValue)
          {
            buffer = basePreviewInputBuffer;
            bps = 8;
          }
          else
          {
            buffer = previewInput.ImageBuffer;
            bps = previewInput.BitsPerSample;
          }

          InteropPM.copyAndConvertImageRows(previewInput.Width, previewInput.Height, 
                                            input_size , step_size, 
                                            previewInput.SamplesPerPixel, bps, alpha,
                                            buffer, startIndex.HasValue ? startIndex.Value : 0, 
                                            originalImagePhoto, 0);
          
        
        }
        else
        {
          switch(previewInput.DocumentType)
          {
            case EHdrDocumentType.Regular:
              { 
                float[] inlut = new float[256];
                    
                InteropWrapper.GetExpLut(inlut);
                float Gain = 1.0f;
                float Gamma = 0.45f;
                if(CurrentMapper.CoreRenderedMap != null)
                {
                  CurrentMapper.CoreRenderedMap.GetNewRef().Dispose();
                }
  
                // For example, WhitePoint 20 gives ExpComp 0.8, and PercentileWhitePoint 0 gives
                // Gain 0.8 / e^0 = 0.8.
                float ExpComp = (100f - CurrentMapper.CurrentSettings.WhitePoint)/100f;
                Gain = ExpComp/(float)Math.Exp(CurrentMapper.PercentileWhitePoint);
                // The percentile used is stored on the controller.
                percentileWhitePoint = CurrentMapper.PercentileWhitePoint;
                InteropPM.generateOriginalFromHDR(previewInput.Width, previewInput.Height, step_size, previewInput.SamplesPerPixel, 
                                                  inlut, Gamma, ExpComp, Gain, previewInput.ImageBuffer, 
                                                  originalImagePhoto);
              }
              break;
            case EHdrDocumentType.Bit16:
              {
                InteropPM.generateOriginalFrom16Bit(previewInput.Width, previewInput.Height,
                                                    input_size, step_size, previewInput.SamplesPerPixel, previewInput.ImageBuffer,
                                                    originalImagePhoto);
              }
              break;
            // Other document types leave the buffer as allocated.
            default:
              break;
          }
        }
        // The returned image takes the converted buffer and previewInput's ICC profile and its
        // length.
        img.ImageBuffer = originalImagePhoto;
        img.ProfileLen = previewInput.ProfileLen;
        img.IccProfile = previewInput.IccProfile;
        return img;
      }
      catch(Exception)
      {
        originalImagePhoto.Dispose();
        throw;
      }
    }
    #endregion
  }
}
