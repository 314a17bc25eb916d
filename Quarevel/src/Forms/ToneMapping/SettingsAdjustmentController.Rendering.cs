/*
 * Builds the on-screen tone-mapped or blended preview on a worker thread and runs the final
 * full-size processing. The parameterless ToneMapPreview starts a thread that counts the update,
 * waits on a semaphore while no initial-refresh event exists, feeds preview buffers, brush and
 * selective-adjustment data into the current mapper or blender, and runs it with PreviewToneMapped
 * as the completion step. PreviewToneMapped stores the output, refreshes the preview, histogram
 * and preset windows, undoes the counter and semaphore bookkeeping, and signals the refresh events
 * that other threads wait on. ApplyToneMapping hides the tool windows and either hands off to the
 * batch form after those events fire, or builds a fresh final mapper or blender and shows a
 * progress form. SaveSettings keeps the undo list and GetPreviewSize derives zoomed preview sizes.
 */
#region

using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ZaltaNix;
using Quarevel.Forms.Batch;
using AldeFen;
using AldeFen.Processing;
using AldeFen.Processing.Settings;
using Quarevel.Misc;
using Quarevel.Misc.Exceptions;
using Quarevel.Utils;

#endregion

namespace Quarevel.Forms.ToneMapping
{
    public partial class SettingsAdjustmentController : QuarevelController, IDisposable
    {
        /// <summary>
        /// doSaveSettings pushes the processor's properties onto the undo list once processing has
        /// been started; onlyReplacement makes the processor reuse savedTonemapBuffer and process
        /// only part of the image. Runs on the worker thread started by the parameterless overload,
        /// and each run is finished by PreviewToneMapped, either as the asynchronous callback or by
        /// a direct call.
        /// </summary>
        public void ToneMapPreview(bool doSaveSettings, bool onlyReplacement)
        {
            #region Define local variables...

            // Picks which entry of mappers or blenders is configured for this run.
            int nCurIdx = tmForm.CurrentSubMethodIndex;
            bool isToneMapping = IsToneMapping;

            AldeFen.Processing.ToneMapper tmp = null;
            AldeFen.Processing.Blender blender = null;
            bool hasSelectiveAdjustment;

            #endregion

            #region Count one more refresh so that we can disabled buttons for zoom level...

            // Incremented under the shared lock; PreviewToneMapped decrements it and re-enables
            // the settings only when it reaches zero, so overlapping preview runs keep the zoom
            // buttons and settings disabled until the last one finishes.
            lock (previewUpdateSharedObj)
            {
                previewUpdatesRunning++;
            }

            #endregion

            #region Wait only if there are more than one threads, ...
            // While no initial-refresh event exists, the semaphore lets queued preview threads run
            // one at a time. PreviewToneMapped releases it under the same null check on both its
            // success and failure paths.
            if (initialPreviewRefreshDone == null)
            {
                previewUpdateSemaphore.WaitOne();
            }
            #endregion

            #region Get ready if batch preview processing...

            if (isToneMapping)
            {
                tmp = mappers[nCurIdx];
            }
            else
            {
                blender = blenders[nCurIdx];
            }

            #endregion

            #region Verify if curve's present for next steps...

            // Read once so every later use in this run sees the same value even if the preview
            // form changes meanwhile.
            hasSelectiveAdjustment = previewForm != null && previewForm.HasSelectiveAdjustment;

            #endregion

            #region Build preview...
            // Cleared again in PreviewToneMapped on both its success and failure paths.
            updating = true;
            try
            {
                 MiscUtils.TraceMsg(true, "*****About to tone map preview, size={0}", previewSizeType);

                // The first call runs even without a preview form; firstTime is then cleared, so
                // later calls build a preview only while previewForm exists.
                if (previewForm != null || firstTime)
                {
                    firstTime = false;

                    // The refresh indicator is shown only when sliders are not realtime; zoom
                    // buttons and settings stay disabled until PreviewToneMapped re-enables them.
                    if (previewForm != null && allowGUIcalls)
                    {
                        previewForm.DisplayRefresh = !RegistryAccess.SlidersAreRealtime;
                        previewForm.EnableZoomButtons = false;
                        tmForm.EnableSettings(false);
                    }

                    if (isToneMapping)
                    {
                        // Snapshot of the settings this preview is built with.
                        previousUpdateSettings = (ToneMappingSettings)tmp.CurrentSettings.Clone();

                        // FusionToneMapping reads the contrast optimizer input, whose size
                        // (basePreviewContrastOptimizerW/H) can differ from the regular base
                        // preview size (basePreviewW/H).
                        bool isContrastOptimizerMap =
                            tmp.Method == EToneMappingMethod.FusionToneMapping;
                        tmp.OnlyReplacement = onlyReplacement;
                        tmp.InputPhoto = isContrastOptimizerMap ?
                            basePreviewInputContrastOptimizer : previewInput;
                        tmp.IsIntegre = false;
                        tmp.IsPreview = true;
                        tmp.BasePreviewInputBuffer = PBuffer.GetNewRef(basePreviewInput.ImageBuffer);

                        // Bits per sample come from the generator's first input photo when one
                        // exists, otherwise from the model image.
                        tmp.BpsSourcePhotos = RealInputGenerator != null ?
                            InputGenerator.InputPhotos[0].BitsPerSample :
                            modelImage.BitsPerSample;
                        // With a real input generator the blending sources come from preview
                        // buffers; without one they are derived from the preview image itself
                        // below.
                        if (RealInputGenerator != null)
                        {
                            // Use the bigger buffer for contrast optimizer if the
                            // preview are different size:
                            bool useBiggerBuffer = isContrastOptimizerMap &&
                                (basePreviewW != basePreviewContrastOptimizerW ||
                                basePreviewH != basePreviewContrastOptimizerH);
                            tmp.BlendingSourceImages = useBiggerBuffer ?
                                GetContrastOptimizerBigBuffer() : basePreviewInputBuffer;
                        }
                        else
                        {
                            PhotoImage inputImage = previewInput;
                            // 32-bit float documents are converted with generateOriginalFromHDR
                            // into a separate buffer that becomes the blending source.
                            if (previewInput.DocumentType == EHdrDocumentType.Hdr32F)
                            {
                                if (isContrastOptimizerMap)
                                {
                                    // Width times height times 4 gives the byte count used for
                                    // both the allocation and the copy; for example 600 x 400
                                    // gives 960000.
                                    long rowStrideCo =
                                        basePreviewContrastOptimizerW *
                                        basePreviewContrastOptimizerH * 4;
                                    PBuffer imageBufferCo =
                                        MemoryManager.AllocOptimal(rowStrideCo, false);
                                    InteropPM.CopyMem(
                                        basePreviewInputContrastOptimizer.ImageBuffer, 0,
                                        rowStrideCo, imageBufferCo, 0);

                                    // Wrapping the copied buffer in an image with the contrast
                                    // optimizer dimensions makes the RowStride, Width and Height
                                    // read below describe that larger image instead of
                                    // previewInput.
                                    inputImage = new PhotoImage(
                                        basePreviewContrastOptimizerW,
                                        basePreviewContrastOptimizerH,
                                        previewInput.SamplesPerPixel,
                                        previewInput.BitsPerSample);
                                    inputImage.ImageFormat = EImageFormatType.float32im;
                                    inputImage.ImageBuffer = imageBufferCo;
                                }

                                // The destination is sized from the stride and height of whichever
                                // image was chosen above.
                                PBuffer originalImageBuffer = MemoryManager.AllocOptimal(
                                    inputImage.RowStride * inputImage.Height, false);
                                float[] exponentLut = new float[256];
                                int rowStride = inputImage.RowStride;
                                int w = inputImage.Width;
                                int samples = inputImage.SamplesPerPixel;
                                // Counts only pixel samples per row, for example 600 pixels x 3
                                // samples = 1800, without stride padding.
                                int numFloats = inputImage.Width * inputImage.SamplesPerPixel;
                                InteropWrapper.GetExpLut(exponentLut);
                                float delta = 1.0f;
                                float gamma = 0.45f;
                                // A WhitePoint of 2 gives (100 - 2) / 100 = 0.98; delta is then
                                // 0.98 divided by e raised to percentileWhitePoint, replacing the
                                // initial 1.0.
                                float percentil_white = (100.0f - CurrentMapper.CurrentSettings.WhitePoint) / 100.0f;
                                delta = percentil_white / (float)Math.Exp(percentileWhitePoint);
                                InteropPM.generateOriginalFromHDR(
                                    inputImage.Width, inputImage.Height,
                                    numFloats, inputImage.SamplesPerPixel,
                                    exponentLut, gamma, percentil_white, delta,
                                    inputImage.ImageBuffer, originalImageBuffer);
                                // The temporary float copy made for the contrast optimizer is
                                // disposed once converted, and any previous blending source is
                                // disposed before the new buffer replaces it.
                                if (isContrastOptimizerMap)
                                    inputImage.ImageBuffer.Dispose();
                                if (tmp.BlendingSourceImages != null)
                                    tmp.BlendingSourceImages.Dispose();
                                tmp.BlendingSourceImages = originalImageBuffer;

                            }
                            else
                            {
                                // Non-float documents use a buffer from ClonePBuffer on the base
                                // image; 16-bit images are reduced with ReduceBitDepth before
                                // being handed to the mapper.
                                PhotoImage imageBase = isContrastOptimizerMap ?
                                    basePreviewInputContrastOptimizer : basePreviewInput;

                                // Free previous full size bitmaps buffers:
                                if (tmp.BlendingSourceImages != null)
                                    tmp.BlendingSourceImages.Dispose();

                                PhotoImage imageToSet = new PhotoImage(imageBase);
                                imageToSet.ImageBuffer =
                                    MemoryManager.ClonePBuffer(imageBase.ImageBuffer);
                                if (imageToSet.BitsPerSample == 16)
                                    imageToSet.ReduceBitDepth();

                                tmp.BlendingSourceImages = imageToSet.ImageBuffer;
                            }
                        }
                        // The same relative EV array is used again for final processing in
                        // ApplyToneMapping.
                        tmp.RelativeEV = relativeEvArr;

                        // This parameter tells the core to replace a portion of the image
                        // with the previous processed image without processing the rest.
                        // Used when adjusting a little bit during a GnS
                        if (onlyReplacement)
                            tmp.SavedProcessedBuffer = PBuffer.GetNewRef(savedTonemapBuffer);

                        // Contrast Optimizer output always same size as source photo:
                        if (tmp.Method == EToneMappingMethod.FusionToneMapping)
                        {
                            // Forces FusionToneMapping output to the base preview size even when
                            // its input is the larger contrast optimizer image.
                            tmp.DownsampleWidth = basePreviewW;
                            tmp.DownsampleHeight = basePreviewH;
                        }

                        tmp.BasePreviewWidth = basePreviewInput.Width;
                        tmp.BasePreviewHeight = basePreviewInput.Height;
                        tmp.IsBrushStrokeDrawing = this.isBrushDrawing;

                        tmp.BrushStrokeRectCoords = Rectangle.Empty;
                        // An empty last stroke rectangle turns brush mode off for this run;
                        // otherwise the rectangle and the previously rendered buffer are passed
                        // in. The flag is cleared either way, so the next run is a normal preview
                        // unless another stroke sets it again.
                        if (isBrushDrawing)
                        {
                            Rectangle rect = previewForm.GetLastBrushStrokeCoords();
                            if (rect.IsEmpty)
                            {
                                tmp.IsBrushStrokeDrawing = false;
                            }
                            else
                            {
                                tmp.BrushStrokeRectCoords = rect;
                                tmp.RenderedPreviewImage = this.savedTonemapBuffer;
                            }
                            this.isBrushDrawing = false;
                        }

                        tmp.HasSelectiveAdjustment = hasSelectiveAdjustment;
                        // The mask must match the input size: with FusionToneMapping at a
                        // different contrast optimizer size a resized map is requested after
                        // disposing the previous one, otherwise the preview form's map is passed
                        // as is.
                        if (hasSelectiveAdjustment)
                        {
                            // Local adjustment map should be the same
                            // size as the input image
                            // Set the local adjustment mask, if any
                            if (tmp.Method == EToneMappingMethod.FusionToneMapping &&
                                (basePreviewW != basePreviewContrastOptimizerW ||
                                basePreviewH != basePreviewContrastOptimizerH))
                            {
                                if (tmp.LocalAdjustmentMap != null)
                                    tmp.LocalAdjustmentMap.Dispose();
                                tmp.LocalAdjustmentMap = previewForm.GetResizedLocalAdjustmentMap(
                                    basePreviewContrastOptimizerW, basePreviewContrastOptimizerH);
                            }
                            else
                                tmp.LocalAdjustmentMap = previewForm.LocalAdjustmentMap;

                            tmp.SelectionParametersList = previewForm.SelectionParametersList;
                        }
                        else
                        {
                            tmp.LocalAdjustmentMap = null;
                            tmp.SelectionParametersList = null;
                        }

                        // With GUI calls allowed, processing runs asynchronously and
                        // PreviewToneMapped is the callback; otherwise it runs on this thread and
                        // PreviewToneMapped is called directly with Success.
                        if (allowGUIcalls)
                            tmp.StartProcess(new ProcessingDoneHandler(PreviewToneMapped));
                        else
                        {
                            tmp.ExecuteProcess();
                            PreviewToneMapped(tmp, EProcessDoneState.Success);
                        }
                    }
                    else
                    {
                        // The blender branch mirrors the tone mapper setup, without the float
                        // conversion and buffer handling.
                        previousUpdateSettings = (BlendingSettings)blender.CurrentSettings.Clone();

                        // A non-positive dynamic range on the generator output falls back to 5000.
                        if (InputGenerator.OutputPhoto.DynamicRange > 0)
                            blender.DynamicRange = (long)InputGenerator.OutputPhoto.DynamicRange;
                        else
                            blender.DynamicRange = 5000;

                        // Set the local adjustment mask, if any
                        blender.HasSelectiveAdjustment = hasSelectiveAdjustment;
                        if (hasSelectiveAdjustment)
                        {
                            blender.LocalAdjustmentMap = previewForm.LocalAdjustmentMap;
                            blender.SelectionParametersList = previewForm.SelectionParametersList;
                        }
                        else
                        {
                            blender.LocalAdjustmentMap = null;
                            blender.SelectionParametersList = null;
                        }

                        blender.OnlyReplacement = onlyReplacement;

                        // For example a base preview width of 1200 over a model width of 4800
                        // gives 0.25; a model width of 0 yields 1.0 instead of dividing by zero.
                        float previewToSourceRatio =
                            modelImage.Width > 0 ?
                            ((float)CurrentBasePreviewSize.Width / modelImage.Width) : 1.0f;
                        blender.IsIntegre = false;
                        blender.IsPreview = true;
                        blender.IsLoupe = false;
                        blender.PreviewToSourceRatio = previewToSourceRatio;

                        blender.RelativeEV = relativeEvArr;

                        // This parameters tells the core to replace a portion of the image
                        // with the previous processed image without processing the rest.
                        // Used when adjusting a little bit during a GnS
                        if (onlyReplacement)
                            blender.SavedProcessedBuffer = PBuffer.GetNewRef(savedTonemapBuffer);

                        blender.IsBrushStrokeDrawing = this.isBrushDrawing;
                        blender.BrushStrokeRectCoords = Rectangle.Empty;

                        if (isBrushDrawing)
                        {
                            Rectangle rect = previewForm.GetLastBrushStrokeCoords();
                            if (rect.IsEmpty)
                            {
                                blender.IsBrushStrokeDrawing = false;
                            }
                            else
                            {
                                blender.BrushStrokeRectCoords = rect;
                                blender.RenderedPreviewImage = this.savedTonemapBuffer;
                            }
                            this.isBrushDrawing = false;
                        }
                        if (allowGUIcalls)
                            blender.StartProcess(new ProcessingDoneHandler(PreviewToneMapped));
                        else
                        {
                            blender.ExecuteProcess();
                            PreviewToneMapped(blender, EProcessDoneState.Success);
                        }
                    }
                    // Saving parameters for undo-redo...
                    if (doSaveSettings)
                    {
                        SaveSettings();
                    }
                }
            }
            catch (Exception ex)
            {
                // Signals both refresh events so threads waiting on them are not left blocked when
                // setup throws.
                MiscUtils.TraceMsg("Got Crash Exception in Tone Mapping controller:\n{0}", ex);
                MainForm.ShowCrashErrorMessage(ex.ToString());
                previewRefreshDone.Set();
                if (initialPreviewRefreshDone != null)
                    initialPreviewRefreshDone.Set();
            }
            finally
            {
                // Make sure preview done is signaled:
                if (wait4Preview)
                {
                    // When wait4Preview is set, this thread blocks until PreviewToneMapped or the
                    // catch above signals the refresh, then clears the flag.
                    previewRefreshDone.WaitOne();
                    wait4Preview = false;
                }
            }
            #endregion
        }

        /// <summary>
        /// Shows the wait cursor unless this is a manual change with realtime sliders;
        /// PreviewToneMapped's finally clears it when GUI calls are allowed. Every call starts a
        /// new thread that saves settings and runs a full, non-replacement preview.
        /// </summary>
        public void ToneMapPreview()
        {
            if (! isManualChange || !RegistryAccess.SlidersAreRealtime)
            {
                SetWaitingCursor(true);
            }
            Thread th = new Thread(delegate() {
                ToneMapPreview(true, false);
            });
            th.Start();
        }

        /// <summary>
        /// Only for the LR batch plugin import: the OK button text and tooltip depend on whether
        /// the current settings already match a preset in the preset list.
        /// </summary>
        void SetLrBatchButtonText()
        {
            if (parent != null && parent.PluginImportType == EPluginImportType.LRBatch)
            {
                if (presetForm.IsPresetInList(CurrentlyUsedSettings))
                {
                    previewForm.ButtonOkText = LocalText.TextBatchPluginButtonChooseExistingPreset;
                    previewForm.ButtonOkTooltip = LocalText.TextBatchPluginTooltipChooseExistingPreset;
                }
                else
                {
                    previewForm.ButtonOkText = LocalText.TextBatchPluginButtonChooseNewPreset;
                    previewForm.ButtonOkTooltip = LocalText.TextBatchPluginTooltipChooseNewPreset;
                }

            }
        }

        /// <summary>
        /// Completion step for every preview run. previewFullyDisplayed is reset at the start and
        /// set again in the finally block, so ApplyToneMapping's batch path waits until the whole
        /// display update is done.
        /// </summary>
        public void PreviewToneMapped(IProcess process, EProcessDoneState state)
        {
            try
            {
                previewFullyDisplayed.Reset();

                // The failure path repeats the bookkeeping of the success path (signal, semaphore
                // release, clearing updating, decrementing the counter, re-enabling settings at
                // zero) before throwing; the catch below turns the exception into a crash message.
                if (state != EProcessDoneState.Success)
                {
                    previewRefreshDone.Set();
                    if (initialPreviewRefreshDone == null)
                    {
                        previewUpdateSemaphore.Release();
                    }
                    updating = false;
                    lock (previewUpdateSharedObj)
                    {
                        previewUpdatesRunning--;
                        if (previewUpdatesRunning == 0 && allowGUIcalls && tmForm != null)
                        {
                            tmForm.EnableSettings(true);
                        }
                    }
                    throw new QuarevelException(String.Format(
                        "Error building preview:\n {0}\n",
                        (process as PhotoProcessor).LastException.ToString()));
                }

                PhotoProcessor processor = (PhotoProcessor)process;
                MiscUtils.TracePerf("Elapsed for Method {0}: {1} (bbpresent={2}, )",
                 processor.MethodName, processor.ProcessDuration
					, (InputGenerator != null && InputGenerator.HasGlobalBuffer));

                // The processor's output photo becomes the shared preview image used by the zoom,
                // display and histogram steps below.
                previewLdr = processor.OutputPhoto;

                // Blender output is rotated by the generator's flip angle and its dimensions
                // swapped, for example 1200 x 800 becomes 800 x 1200.
                if (IsExposureFusionAllowed && InputGenerator.FlipAngle > 0 && process is Blender )
                {
                    previewLdr.ImageBuffer = InteropWrapper.GetRotatedLdr(
                        previewLdr, InputGenerator.FlipAngle);
                    previewLdr.Size = new Size(previewLdr.Height, previewLdr.Width);
                }

                previewLdr.ImageFormat = EImageFormatType.jpeg;
                previewLdr.FileName = previewInput.FileName;
                // After a full run the processor's saved buffer is copied into a newly allocated
                // savedTonemapBuffer, disposing the old one, so later replacement and brush runs
                // read the latest full render; replacement runs leave it untouched.
                if (! processor.OnlyReplacement)
                {
                    if (processor.SavedProcessedBuffer != null)
                    {
                        if (savedTonemapBuffer != null)
                        {
                            savedTonemapBuffer.Dispose();
                            savedTonemapBuffer = null;
                        }
                        savedTonemapBuffer = MemoryManager.AllocMem(
                            processor.SavedProcessedBuffer.Length, false);
                        if (InputGenerator != null &&
                            !(InputGenerator is RawExposureGenerator))
                        {
                            MemoryManager.CopyPBuffer(
                                processor.SavedProcessedBuffer, 0, savedTonemapBuffer, 0,
                                processor.SavedProcessedBuffer.Length);
                        }
                        else
                        {
                            MemoryManager.CopyPBuffer(
                                processor.SavedProcessedBuffer, 0, savedTonemapBuffer, 0,
                                processor.SavedProcessedBuffer.Length);
                        }
                    }
                    // Drops the processor's reference now that its content has been copied.
                    processor.SavedProcessedBuffer = null;

                    // The rendered map is kept separately for loupe and main preview runs.
                    if (processor.IsLoupe)
                        coreRenderedMapLoupe = processor.CoreRenderedMap;
                    else
                        coreRenderedMapPreview = processor.CoreRenderedMap;

                }

                if (initialPreviewRefreshDone == null)
                {
                    // Pairs with the WaitOne in ToneMapPreview under the same null check and lets
                    // the next queued preview thread run. The failure path above releases it
                    // itself.
                    previewUpdateSemaphore.Release();
                }

                if (realtimeChanged)
                {
                    realtimeChanged = false;
                }

                // Unblocks the wait in ToneMapPreview's finally block and the batch hand-off
                // thread in ApplyToneMapping.
                previewRefreshDone.Set();
                updating = false;
                lock (previewUpdateSharedObj)
                {
                    previewUpdatesRunning--;
                }

                if (previewForm != null)
                {
                    previewForm.SetCropRectangleSilently(previewForm.CropRectangle);
                    if (previewForm.Visible)
                    {
                        // A pending zoom change is applied only when settings did not change; the
                        // resize goes through Invoke because this method can run on a worker
                        // thread.
                        if (!settingsChanged && zoomChangeRequested)
                        {
                            previewForm.Invoke((MethodInvoker)delegate
                            {
                                SetPreviewFormSize(previewLdr, previewFactor, true);
                            });
                            zoomChangeRequested = false;
                        }
                        settingsChanged = false;
                        // The preview form receives a new reference to the output image together
                        // with the brush stroke rectangle used for this run.
                        previewForm.SetPhoto(previewLdr.GetNewRef(), previewFactor, processor.BrushStrokeRectCoords);
                    }
                }

                if (presetForm != null)
                {
                    presetForm.SetSelectedBox(CurrentlyUsedSettings);
                }
                if (histoForm != null)
                {
                    histoForm.CurrentProcessor = processor;
                    if (allowGUIcalls)
                        histoForm.SetHistogram();
                }

                // Zoom buttons come back once value changes are finished; settings are re-enabled
                // only when no other preview run is still counted.
                if (previewForm != null && changingValuesFinished && allowGUIcalls)
                {
                    if (initialPreviewRefreshDone == null)
                    {
                        // the next one to finish will fail this, so
                        // do not waste time in UI
                        previewForm.DisplayRefresh = false;
                        previewForm.EnableZoomButtons = true;
                    }
                    lock (previewUpdateSharedObj)
                    {
                        if (previewUpdatesRunning == 0)
                        {
                            tmForm.EnableSettings(true);
                        }
                    }
                }




                SetLrBatchButtonText();
            }
            catch (Exception ex)
            {
                MiscUtils.TraceMsg("Got Crash Exception in Tone Mapping controller:\n{0}", ex);
                MainForm.ShowCrashErrorMessage(ex.ToString());
            }
            finally
            {
                // The initial-refresh and fully-displayed events are set on every path, including
                // after a failure, and the inner try keeps an error here from escaping the
                // callback.
                try
                {
                    if (initialPreviewRefreshDone != null)
                    {
                        initialPreviewRefreshDone.Set();
                    }

                    previewFullyDisplayed.Set();
                    if (allowGUIcalls)
                        SetWaitingCursor(false);
                }
                catch (Exception ex)
                {
                    MiscUtils.TraceMsg("Got Crash Exception in Tone Mapping controller preview refreshing:\n{0}", ex);
                    MainForm.ShowCrashErrorMessage(ex.ToString());
                }
            }
        }

        void BlendWithBatch()
        {
        }


        /// <summary>
        /// Reuses the batch form stored on the bracket controller when the session started from
        /// batch; otherwise creates one, links it to the controller and this controller, shows it
        /// and loads the source files. Both cases end by returning to the batch form and clearing
        /// the bracket controller's cache.
        /// </summary>
        void GoToBatchFromPreview()
        {
            BatchForm batch = null;
            if (BracketController.StartedFromBatch)
            {
                batch = BracketController.AssociatedTag as BatchForm;
                batch.Visible = true;
            }
            else
            {
                batch = new BatchForm();
                batch.BracketController = BracketController;
                BracketController.AssociatedTag = batch;

                // Give handler so that this preview window is closed when batch is done
                batch.AssociatedHdrFormForBatchPreview = parent ;
                batch.CtrlSettingsBatchPreview = this;

                batch.Show(MainForm.Instance);

                // Init with source files:
                batch.SetSourceFiles(BracketController.AllPhotoFileNames.ToArray());
            }
            batch.ReturnFromBatchPreview();
            BracketController.ClearCache();
        }


        /// <summary>
        /// Visibility of each tool window is recorded before hiding so a cancelled save dialog can
        /// restore exactly the windows that were shown.
        /// </summary>
        public void ApplyToneMapping()
        {
            SavePreviewZoom(previewZoomLevel, previewForm.ZoomFactor);

            MiscUtils.TraceMsg("About to apply final tone mapping, really tone mapping: {0}", 
				IsToneMapping );
            wasCropVisible = crop100Form != null && crop100Form.Visible;
            bool wasTmVisible = tmForm != null && tmForm.Visible;
            bool wasPreviewVisible = previewForm != null && previewForm.Visible;
            bool wasPresetVisible = presetForm != null && presetForm.Visible;
            bool wasHistoVisible = histoForm != null && histoForm.Visible;
            bool wasBrushToolVisible = brushToolForm != null && brushToolForm.Visible;

            if (tmForm != null)
                tmForm.Visible = false;
            if (previewForm != null)
                previewForm.Visible = false;
            if (crop100Form != null)
                crop100Form.Visible = false;
            if (presetForm != null)
                presetForm.Visible = false;
            if (histoForm != null)
                histoForm.Visible = false;
            if (brushToolForm != null)
                brushToolForm.Visible = false;


            // Batch processing waits on a separate thread for the preview to be refreshed and
            // fully displayed, then opens the batch form on the UI thread; no final processor is
            // built and the hidden windows stay hidden.
            if (ProcessAsBatch)
            {
                new Thread(delegate()
                {
                    previewRefreshDone.WaitOne();
                    previewFullyDisplayed.WaitOne();
                    previewForm.Invoke((MethodInvoker)delegate {
                        GoToBatchFromPreview();
                    });
                }).Start();
                return;
            }

            if (previewForm != null)
            {
                // For example a preview width of 1000 over a model width of 4000 gives a view
                // factor of 0.25.
                float viewFactor = (float)prevSize.Width / modelImage.Width;
                previewForm.DownsizeSourcePhotosForPreview(
                    modelImage.Width, modelImage.Height, viewFactor);
            }


            if (IsToneMapping)
            {
                // Large files pick the output file and format before processing starts.
                if (IsLargeFileProcess)
                {
                    MiscUtils.TraceMsg("Note, Processing large file...");

                    // Ask for output file name:
                    SaveFileDialog dlgOutput = new SaveFileDialog();
                    dlgOutput.Filter = ".tif <TIFF 16-bit>|*.tif|.tif <TIFF 8-bit>|*.tif|.jpg <JPEG>|*.jpg|.dng <DNG>|*.dng";
                    dlgOutput.FilterIndex = RegistryAccess.FilterIndex16bitFormat;
                    if (Directory.Exists(RegistryAccess.LastUsedDirectory))
                    {
                        dlgOutput.InitialDirectory = RegistryAccess.LastUsedDirectory;
                    }
                    dlgOutput.FileName = modelImage.ShortFileNameNoExt;
                    // A cancelled save dialog aborts the final processing, and the windows hidden
                    // above are shown again.
                    if (dlgOutput.ShowDialog() != DialogResult.OK)
                    {
                        dlgOutput.Dispose();
                        if (wasTmVisible) tmForm.Visible = true;
                        if (wasPreviewVisible) previewForm.Visible = true;
                        if (wasCropVisible) crop100Form.Visible = true;
                        if (wasPresetVisible) presetForm.Visible = true;
                        if (wasHistoVisible) histoForm.Visible = true;
                        if (wasBrushToolVisible) brushToolForm.Visible = true;
                        return;
                    }
                    // Filter index 1 is 16-bit TIFF, 2 is 8-bit TIFF, 4 is DNG, and any other index JPEG.
                    EImageFormatType outputFormat = ((dlgOutput.FilterIndex == 1 || dlgOutput.FilterIndex == 2) ?
                        EImageFormatType.tiff : ((dlgOutput.FilterIndex == 4) ?
                        EImageFormatType.dng : EImageFormatType.jpeg ));

                    // The large-file mapper gets the input and output file names and the format
                    // chosen in the dialog; the 8-bit TIFF choice also lowers its output bits to
                    // 8.
                    finalMapper = new LargeFileToneMapper(
                        CurrentMapper.Method, modelImage.FileName,
                        dlgOutput.FileName, outputFormat);
                    if (dlgOutput.FilterIndex == 2)
                        finalMapper.OutputBits = 8;

                    dlgOutput.Dispose();
                }
                else
                {
                    finalMapper = new ToneMapper(CurrentMapper.Method);
                }
                // The final mapper starts from the settings of the mapper that produced the
                // current preview.
                finalMapper.ApplySettings(CurrentMapper.CurrentSettings);

                finalMapper.InputPhoto = modelImage;
                finalMapper.IsIntegre = false;
                finalMapper.IsPreview = false;
                finalMapper.CalledFromPSPlugin = (automationHandler != null) &&
                    automationHandler.CalledFromPSPlugin;

                // The generator's big buffer is loaded from disk first when it is not already held
                // in memory.
                if (RealInputGenerator != null)
                {
                    if (!RealInputGenerator.HasGlobalBuffer)
                    {
                        RealInputGenerator.ReadBigBufferFromDisk();
                    }
                    finalMapper.BlendingSourceImages = RealInputGenerator.InputPhotosBuffer;
                    finalMapper.BpsSourcePhotos = InputGenerator.InputPhotos[0].BitsPerSample;
                }
                else
                {
                    if (modelImage.DocumentType == EHdrDocumentType.Hdr32F)
                    {
                        PhotoImage inputImage = modelImage;
                        PBuffer originalImageBuffer = MemoryManager.AllocOptimal(
                            inputImage.RowStride * inputImage.Height, false);
                        float[] exponentLut = new float[256];
                        // Unlike the preview path, the per-row float count includes stride
                        // padding: width 4000 x 3 samples = 12000 with a RowStride of 12004 gives
                        // 4 extra floats, so numFloats is 12004.
                        int numExtraFloats = inputImage.RowStride -
                            (inputImage.Width * inputImage.SamplesPerPixel);
                        int numFloats = inputImage.Width *
                            inputImage.SamplesPerPixel + numExtraFloats;

                        InteropWrapper.GetExpLut(exponentLut);
                        float delta = 1.0f;
                        float gamma = 0.45f;
                        float percentil_white = (100.0f -
                            CurrentMapper.CurrentSettings.WhitePoint) / 100.0f;
                        delta = percentil_white / (float)Math.Exp(percentileWhitePoint);
                        InteropPM.generateOriginalFromHDR(
                            inputImage.Width, inputImage.Height,
                            numFloats, inputImage.SamplesPerPixel,
                            exponentLut, gamma, percentil_white, delta,
                            inputImage.ImageBuffer, originalImageBuffer);
                        finalMapper.BlendingSourceImages = originalImageBuffer;
                    }
                    else
                    {
                        finalMapper.BlendingSourceImages = PBuffer.GetNewRef(modelImage.ImageBuffer);
                    }
                    finalMapper.BpsSourcePhotos = modelImage.BitsPerSample;
                }

                #region Apply relative EVs..
                finalMapper.RelativeEV = relativeEvArr;
                #endregion

                bool hasSelectiveAdjustment = previewForm.HasSelectiveAdjustment;
                finalMapper.HasSelectiveAdjustment = hasSelectiveAdjustment;

                // Set the local adjustment mask, if any
                if (hasSelectiveAdjustment)
                {
                    finalMapper.LocalAdjustmentMap = previewForm.LocalAdjustmentMap;
                    finalMapper.SelectionParametersList = previewForm.SelectionParametersList;
                }

                // The progress form drives finalMapper and calls ToneMappingStopped when done; its
                // first flag is true only for GoldenTone and FusionToneMapping.
                progressForm = new ProgressForm
                               (
                                 string.Format(LocalText.TextToneMappingProcessingTitle,
                                   finalMapper.InputPhoto.ShortFileName,
                                   LocalText.GetMethodName(finalMapper.Method)),
                                 finalMapper,
                                 new ProcessingDoneHandler(ToneMappingStopped),
                                 finalMapper.Method == EToneMappingMethod.GoldenTone ||
                                 finalMapper.Method == EToneMappingMethod.FusionToneMapping,
                                 false
                               );
            }
            else // Blending
            {
                // The final blender copies type, dynamic range, settings and delta from the
                // blender behind the preview, then reads photos, ghost mask and options from the
                // input generator.
                InputGenerator.InputPhotosBuffer = null;
                finalBlender = new Blender(CurrentBlender.BlendingType);
                finalBlender.DynamicRange = CurrentBlender.DynamicRange;
                finalBlender.ApplySettings(CurrentBlender.CurrentSettings);
                finalBlender.SetDelta(CurrentBlender.GetDelta());
                finalBlender.IsPreview = finalBlender.IsLoupe = false;
                finalBlender.InputPhotos = InputGenerator.InputPhotos;
                finalBlender.GhostMask = PBuffer.GetNewRef(InputGenerator.GhostMask);
                finalBlender.IndexFixedExpo = InputGenerator.IndexFixedExpo;

                // The final blender works from the generator's global buffer, with no alignment or
                // image loading of its own; CheckIntegrity runs after these options are set.
                finalBlender.UseGlobalBuffer = true;
                finalBlender.AlignImages = false;
                finalBlender.LoadImagesRequired = false;
                finalBlender.ReduceNoise = InputGenerator.ReduceNoise;
                finalBlender.ReduceChromaticAberrations = InputGenerator.ReduceChromaticAberrations;
                finalBlender.ExifBuffer = InputGenerator.ExifBuffer;
                finalBlender.CheckIntegrity();

                finalBlender.profileLen = InputGenerator.profileLen;
                finalBlender.ProfileBuffer = InputGenerator.ProfileBuffer;

                #region Apply relative EVs..
                finalBlender.RelativeEV = relativeEvArr;
                #endregion

                #region Figure out if it should use scratch disk in order to avoid page file...
                // The limit is the larger of 1800 MB and 90% of available memory: 8192 MB
                // available gives 7372 MB, while 1024 MB gives 921, which keeps the limit at 1800.
                int maxMemBuffAllowed_MB = 1800;
                // Shifting right by 20 divides by 1048576.
                long memSizeMB = (long)(RegistryAccess.PhysicalMemoryAvailable >> 20);
                float usageFactor = 0.9f;
                int thresholdMemMB = (int)(memSizeMB * usageFactor);
                if (maxMemBuffAllowed_MB < thresholdMemMB)
                {
                    maxMemBuffAllowed_MB = thresholdMemMB;
                }

                // Allocate memory only up to the threshold for 32 bits,
                // the rest will be handled through virtual memory
                int maxMemBuffAllowed = RegistryAccess.IsPlatform64Bits ?
                    maxMemBuffAllowed_MB : 800;

                // Only GoldenLayers can use the scratch disk, and only when the blender's memory
                // need exceeds the platform limit.
                finalBlender.UseScratchDisk = CurrentBlender.BlendingType == EBlendingType.GoldenLayers &&
                    finalBlender.MemoryNeeded > maxMemBuffAllowed;
                #endregion

                // Loads the big buffer from disk when the generator does not already hold it in
                // memory, so the blender gets the generator's current buffer.
                if (!InputGenerator.HasGlobalBuffer)
                {
                    InputGenerator.ReadBigBufferFromDisk();
                }
                finalBlender.InputPhotosBuffer = InputGenerator.InputPhotosBuffer;

                bool hasSelectiveAdjustment = previewForm.HasSelectiveAdjustment;
                finalBlender.HasSelectiveAdjustment = hasSelectiveAdjustment;

                // Set the local adjustment mask, if any
                if (hasSelectiveAdjustment)
                {
                    finalBlender.LocalAdjustmentMap = previewForm.LocalAdjustmentMap;
                    finalBlender.SelectionParametersList = previewForm.SelectionParametersList;
                }

                finalBlender.CalledFromPSPlugin = (automationHandler != null) &&
                    automationHandler.CalledFromPSPlugin;

                // Same progress setup as the tone mapping branch; its first flag is true only for
                // GoldenLayersPlus.
                progressForm = new ProgressForm
                                (
                                    string.Format(
                                       LocalText.TextBlendingProcessingTitle,
                                       finalBlender.GetCombinedFileName()
                                       ),
                                    finalBlender,
                                    new ProcessingDoneHandler(ToneMappingStopped),
                                    finalBlender.BlendingType == EBlendingType.GoldenLayersPlus,
                                    false
                                );
            }
            progressForm.Show();
        }

        /// <summary>
        /// LastMethodUsed holds either the tone mapping method or the blending type as an int,
        /// depending on IsToneMapping at the time of saving.
        /// </summary>
        private void SaveStickySettings()
        {
            tmForm.SaveStickySettings();
            RegistryAccess.LastMethodUsed = IsToneMapping ?
                ((int)CurrentMapper.Method) :
                (int)CurrentBlender.BlendingType;
        }

        private void SavePreviewZoom(int zoomLevel, float zoomFactor)
        {
            RegistryAccess.ToneMappingPreviewZoomLevel = zoomLevel;
        }

        #region Save or remove settings, for undo/redo...
        /// <summary>
        /// settingsIdx points one past the current undo entry, so saving after an undo drops the
        /// redo entries: with 5 entries and index 3, entries 3 and 4 are removed, the new one is
        /// added, and the count and index both become 4.
        /// </summary>
        private void SaveSettings()
        {
            if (settingsIdx < CurrentSettings.Count)
                CurrentSettings.RemoveRange(settingsIdx, CurrentSettings.Count - settingsIdx);

            CurrentSettings.Add(CurrentProcessor.Properties);
            settingsIdx++;
        }
        #endregion


        #region Get Preview Size

        /// <summary>
        /// A zoom of 1 returns the base preview size. Otherwise the longer model side is scaled and
        /// capped at the model size, and the other side keeps the model's proportions: base 1200 x
        /// 800, zoom 2 and model 6000 x 4000 give 2400 x 1600, while zoom 8 is capped to 6000 x
        /// 4000. Square images use the height branch.
        /// </summary>
        private Size GetPreviewSize(float previewZoom)
        {
            int newHeight = 0;
            int newWidth = 0;
            Size basePreviewSize = CurrentBasePreviewSize;
            if (previewZoom == 1.0f)
            {
                newWidth = basePreviewSize.Width;
                newHeight = basePreviewSize.Height;
            }
            else if (modelImage.Width > modelImage.Height)
            {
                newWidth = (int)(basePreviewSize.Width * previewZoom);
                if (modelImage.Width < newWidth)
                    newWidth = modelImage.Width;

                // Preview are always proportions from original size
                newHeight = (int)((float)newWidth * (float)modelImage.Height / (float)modelImage.Width);
            }
            else // Portait, we use height to calculate dimensions
            {
                newHeight = (int)(basePreviewSize.Height * previewZoom);
                if (modelImage.Height < newHeight)
                    newHeight = modelImage.Height;

                // Preview are always proportions from original size
                newWidth = (int)((float)newHeight * (float)modelImage.Width / (float)modelImage.Height);
            }
            return new Size(newWidth, newHeight);

        }

        #endregion
    }
}
