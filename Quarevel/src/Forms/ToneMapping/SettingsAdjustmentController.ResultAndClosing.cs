/*
 * Finishes a tone-mapping or fusion session: builds the output file suffix, hands a completed
 * final render to the parent view, and releases every processor, buffer and window when the
 * session closes. Slider and preset changes go through ToneMappingSettingsChanged, ChangeSettings
 * or ChangeSetting. Each pushes parameters into the current mapper or blender, calls
 * CheckSameCoreHdrParam to decide whether a cached core render can be reused, and then renders a
 * preview. TMClosing saves sticky settings, closes the preview, reopens or closes the parent,
 * reports a cancel to any automation handler and ends in Dispose. ToneMappingDone clears the
 * automation handler before closing the form, so a finished run sends no cancel event.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Media;
using Microsoft.Win32;

using Quarevel.Misc;
using AldeFen.Processing;
using AldeFen.Processing.Settings;
using AldeFen;
using Quarevel.Forms.ToneMapping;
using Quarevel.Utils;

using Quarevel.Forms.Utils;


namespace Quarevel.Forms.ToneMapping
{
    public partial class SettingsAdjustmentController : QuarevelController, IDisposable
    {
        #region Tonemapping

        /// <summary>
        /// Returns "_" plus a suffix, or an empty string when suffix appending is off in the
        /// registry. The Custom type, and any unknown type, returns the stored custom suffix
        /// unchanged, with no underscore added. Example: PresetAndMode with no preset name, while
        /// tone mapping with Tone_Compressor, gives "_" followed by TextFileSuffixToneCompressor.
        /// </summary>
        string GetToneMappedFileSuffix()
        {
            // First pick the correct title string
            PhotoProcessor processor = IsToneMapping ? (PhotoProcessor)finalMapper : (PhotoProcessor)finalBlender;
            // The mode keyword
            string modeString = IsToneMapping ? "hdr" : "fused";
            string suffix = string.Empty;
            // The preset thumbnail form's current name wins, and the preset control's selected
            // item text is used only when that is null or empty.
            string currentPreset = presetForm.CurrentPresetName;
            if (string.IsNullOrEmpty(currentPreset))
            {
                currentPreset = tmForm.CurrentPresetControl.SelectedItemText;
            }
            if (!string.IsNullOrEmpty(currentPreset))
            {
                // Display text can hold a doubled ampersand, which WinForms uses to show a single
                // literal "&". Collapsing it turns "Sun && Sky" into "Sun & Sky" for the file
                // name.
                currentPreset = currentPreset.Replace("&&", "&");
            }
            if (RegistryAccess.PhotoNamingAppendSuffix)
            {
                switch (RegistryAccess.PhotoNamingSuffixType)
                {
                    case EDefaultNameSuffixType.Mode:
                        suffix = modeString;
                        break;
                    case EDefaultNameSuffixType.Preset:
                        // Preset mode falls back to the mode keyword when no preset name exists,
                        // so the suffix is not empty.
                        suffix = string.IsNullOrEmpty(currentPreset) ? modeString : currentPreset;
                        break;
                    case EDefaultNameSuffixType.PresetAndMode:
                        // When a preset name exists, this mode uses only that name. Without one,
                        // it uses a localized suffix for the current method. A method not listed
                        // in the switches below leaves the suffix empty, which returns just "_".
                        if (string.IsNullOrEmpty(currentPreset))
                        {
                            if (IsToneMapping)
                            {
                                switch (finalMapper.Method)
                                {
                                    case EToneMappingMethod.Detail_Enhancer:
                                        suffix = LocalText.TextFileSuffixDetailsEnhancer;
                                        break;
                                    case EToneMappingMethod.Tone_Compressor:
                                        suffix = LocalText.TextFileSuffixToneCompressor;
                                        break;
                                    case EToneMappingMethod.Contrast_Optimized:
                                        suffix = LocalText.TextFileSuffixContrastOptimizer;
                                        break;
                                    case EToneMappingMethod.Double_Exposure:
                                        suffix = LocalText.TextFileSuffixToneBalancer;
                                        break;
                                }
                            }
                            else
                            {
                                switch (finalBlender.BlendingType)
                                {
                                    case EBlendingType.Exposure_Fusion:
                                        suffix = LocalText.TextFileSuffixFusionNatural;
                                        break;
                                    case EBlendingType.Exposure_Fusion_Interior:
                                        suffix = LocalText.TextFileSuffixFusionInterior;
                                        break;
                                    case EBlendingType.Exposure_Fusion_Intensified:
                                        suffix = LocalText.TextFileSuffixFusionIntensive;
                                        break;
                                    case EBlendingType.Exposure_Fusion_Color_Hue_Consistency:
                                        suffix = LocalText.TextFileSuffixFusion2Images;
                                        break;
                                    case EBlendingType.Exposure_Fusion_Auto:
                                        suffix = LocalText.TextFileSuffixFusionAuto;
                                        break;
                                    case EBlendingType.Exposure_Blending:
                                        suffix = LocalText.TextFileSuffixFusionAverage;
                                        break;
                                }
                            }
                        }
                        else
                        {
                            suffix = currentPreset;
                        }
                        break;
                    case EDefaultNameSuffixType.Custom:
                    default:
                        // Returns early, so the underscore prefix below does not apply to custom
                        // suffixes.
                        return RegistryAccess.PhotoNamingCustomSuffix;
                }

                // Example: Mode type while tone mapping gives "_hdr", and while fusing gives
                // "_fused".
                return string.Format("_{0}", suffix);
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Stores the finished state in curState, which Dispose later reads to decide whether the
        /// final processor keeps its output. On Completed, a normal run commits its output to the
        /// parent. A large-file tone mapping only shows a message naming the destination file.
        /// Error and Stopped states only show a message and leave the form open.
        /// </summary>
        private void ToneMappingDone(EProcessDoneState state)
        {
            curState = state;
            if (state == EProcessDoneState.Completed)
            {
                tonemappingSucceeded = true;
                PhotoProcessor processor = IsToneMapping ? (PhotoProcessor)finalMapper : (PhotoProcessor)finalBlender;
                // The large-file branch applies only to tone mapping. Blending always takes this
                // in-memory path, even for a large-file process.
                if (!IsLargeFileProcess || !IsToneMapping)
                {
                    XmpSettings settings = processor.BaseSettings;
                    // The tone-mapping method is cast into EBlendingType, so one integer records
                    // the last method in the registry and in the XMP data for either mode.
                    EBlendingType lastModeUsed = IsToneMapping ? (EBlendingType)finalMapper.Method : (EBlendingType)finalBlender.BlendingType;
                    RegistryAccess.LastMethodUsed = (int)lastModeUsed;
                    // Writes the method number and the current parameter array into the output
                    // photo as XMP metadata.
                    QuarevelLib.InsertXmpData((int)lastModeUsed, settings.GetParams(), processor.OutputPhoto);
                    // Having a tonemapped mapped version, it is necessary to change the initial image
                    // used to apply the tone mapping. If a new preview is needed, it will use that modified
                    // version. This is required for example to avoid having a ghosting slider with a non-ghosting
                    // tonemapped method and vice-versa. This is cleaner than setting it's GhostReduction value
                    initialImage = modelImage;
                    // Without an input processor, the metadata source is the parent's current file
                    // name. It has to be read here, before parent.Photo is replaced by the output
                    // photo below.
                    if (parent.InputProcessor == null)
                    {
                        processor.InputPhoto.SourceImageFileForMetaData = parent.Photo.FileName;
                    }

                    // The image extension is stripped first, and the suffix is then appended to
                    // the parent photo name after that photo becomes the output photo.
                    processor.OutputPhoto.FileName = FileUtils.GetFileWithoutImageExt(processor.OutputPhoto.FileName, true);

                    parent.Photo = processor.OutputPhoto;

                    // Resets zoom because the parent now shows a different photo object.
                    parent.SetOriginalZoom();

                    parent.Photo.FileName = FileUtils.AddSuffixToImage(parent.Photo.FileName, GetToneMappedFileSuffix());

                    parent.LastSettingsUsed = processor.BaseSettings;
                    parent.IsModified = true;
                    parent.SetLabel();
                    parent.OutputProcessor = processor;

                    // Registers the output as an undoable step, using the tone-mapping undo and
                    // redo menu texts.
                    parent.SetDoablePhoto(processor.OutputPhoto, LocalText.TextMenuToneMappingUndo, LocalText.TextMenuToneMappingRedo, processor);

                    // Saves automatically in two cases. One is a PS plugin import with the
                    // skip-adjustments flag set. The other is an automated run from any other
                    // import type when post-process adjustments are not shown.
                    if (((parent.PluginImportType == EPluginImportType.Photoshop) && RegistryAccess.SkipPostProcessAdjustmentsForPSPlugin)  ||
                        ((automationHandler != null) && (parent.PluginImportType != EPluginImportType.Photoshop) && !RegistryAccess.ShowPostProcessAdjustments))
                    {
                        AutoSaveFile(parent);
                    }

                    parent.ToneMappedAlready = true;
                }
                else
                {
                    // This cast relies on finalMapper being a LargeFileToneMapper whenever the
                    // large-file path is taken.
                    MessageBox.Show(String.Format(LocalText.TextLargeFileToneMappingDone, ((LargeFileToneMapper)finalMapper).DestinationFile));
                }

                // ControllerCancelled, run during closing, sends events only through a non-null
                // handler, so clearing it here suppresses the CANCEL event.
                automationHandler = null; // should not call ControllerCancelled() since process has finished.

                if (MiscUtils.TracingEnabled)
                    MiscUtils.TraceMemoryDump(true, "*** Dumping full memory, after final processing:");

                // Within Photoshop, the parent must stay open when the ToneMapping module is closed
                if (parent.PluginImportType == EPluginImportType.Photoshop)
                {
                    // TMClosing reads this flag, and with it false the parent is kept instead of
                    // closed.
                    closeParentOnTMClose = false;
                }

                // Closing the form last means tonemappingSucceeded, closeParentOnTMClose and
                // curState are already set for the closing code.
                tmForm.Close();
            }
            else if (state == EProcessDoneState.TonemappingError)
            {
                MessageBox.Show("Error in process.");
            }
            else if (state == EProcessDoneState.Stopped)
            {
                MessageBox.Show("Process stopped by user");
            }
        }

        /// <summary>
        /// Saves the settings in use as an XMP preset into the folder given by the automation
        /// property "OutputFileName". It expects automationHandler to be set. The file name comes
        /// from the matching preset's last loaded file, or from a fallback based on the method
        /// number, or from the user when no preset matches. Returns false only when no name
        /// results.
        /// </summary>
        public bool PerformLrBatchPresetSaving()
        {
            string fileName = automationHandler.Property("OutputFileName");
            XmpSettings matchedSettings = presetForm.GetMatchingPreset(this.CurrentlyUsedSettings);
            string associatedPresetName = null;
            if (matchedSettings != null)
            {
                associatedPresetName = matchedSettings.LastFileNameLoaded;
                if (string.IsNullOrEmpty(associatedPresetName))
                {
                    int methodNumber = matchedSettings.MethodNumber;
                    // Any method number not listed keeps "Detailed". Example: method 3 gives
                    // "Balanced.xmp", and method 15 gives "Interior.xmp".
                    string prefix = "Detailed";
                    switch (methodNumber)
                    {
                        case 2:
                            prefix = "Photographic";
                            break;
                        case 3:
                            prefix = "Balanced";
                            break;
                        case 4:
                            prefix = "Realistic";
                            break;
                        case 10:
                            prefix = "Natural";
                            break;
                        case 15:
                            prefix = "Interior";
                            break;
                    }

                    associatedPresetName = String.Format("{0}.xmp", prefix);
                }
            }
            else
            {
                Batch.LrPlugin.PromptPresetNameForm promptPresetNameForm = new Batch.LrPlugin.PromptPresetNameForm();
                associatedPresetName = promptPresetNameForm.RequestPresetName();
            }
            if (!string.IsNullOrEmpty(associatedPresetName))
            {
                // GetFileName drops any folder part of the preset path, so "presets/Soft.xmp" is
                // saved as "Soft.xmp" inside the output folder.
                string processedPresetFilename = Path.Combine(fileName, Path.GetFileName(associatedPresetName));
                CurrentlyUsedSettings.SaveXmpParams(processedPresetFilename);
                return true;
            }
            return false;
        }

        #endregion Tonemapping

        #region ControllerClosing

        /// <summary>
        /// Runs the shutdown in order: save sticky settings, close the preview, handle the parent,
        /// close the main form for one import type, report cancel, then Dispose. The whole body is
        /// in a try. An exception is only traced, and the steps after it, including Dispose, do not
        /// run.
        /// </summary>
        protected void TMClosing(object sender, CancelEventArgs e)
        {
            try
            {
                // Set before the preview is closed, so code running during the shutdown can tell
                // the tone-mapping form is closing.
                tmFormClosing = true;
                MiscUtils.TraceMsg("***About to save sticky settings");
                SaveStickySettings();
                MiscUtils.TraceMsg("***Sticky settings saved");

                if (previewForm != null)
                {
                    MiscUtils.TraceMsg("Closing preview...");

                    // previewClosing avoids closing a preview that is already closing itself, but
                    // the preview is still disposed and released.
                    if (!previewClosing)
                        previewForm.Close();

                    MiscUtils.TraceMsg("Disposing preview...");
                    if (previewForm != null)
                        previewForm.Dispose();

                    MiscUtils.TraceMsg("Closing preview");

                    previewForm = null;
                }

                // Reopen/close windows
                if (IsLargeFileProcess)
                {
                    // A large-file process always closes and disposes the parent, with no option
                    // to keep it.
                    MiscUtils.TraceMsg("Closing parent (large file)");
                    parent.Close();
                    MiscUtils.TraceMsg("Disposing parent (large file)");
                    parent.Dispose();
                }
                else
                {
                    MiscUtils.TraceMsg("reopening parent... {0}", parent.Visible);
                    if (parent != null)
                    {
                        if (!parent.IsDisposed)
                        {
                            // A parent marked to close is closed. Otherwise, an interactive
                            // (non-batch) session shows the parent and main form again, and a
                            // batch session leaves them as they are.
                            if (closeParentOnTMClose)
                            {
                                parent.Close();
                                MiscUtils.TraceMsg("parent closed");
                            }
                            else if (!ProcessAsBatch)
                            {
                                // For a PS plugin import, post-processing is needed when the skip
                                // flag is off. For other imports it follows
                                // ShowPostProcessAdjustments. In both cases it is needed only if
                                // tone mapping succeeded, so a cancelled session always gets
                                // false.
                                parent.NeedPostProcess = (parent.PluginImportType == EPluginImportType.Photoshop ? !RegistryAccess.SkipPostProcessAdjustmentsForPSPlugin : RegistryAccess.ShowPostProcessAdjustments) && tonemappingSucceeded;
                                MainForm.Instance.Visible = parent.Visible = true;
                                MiscUtils.TraceMsg("parent reopened... {0}", parent.Visible);
                            }
                        }
                    }
                }

                if (((parent) != null) && parent.PluginImportType == EPluginImportType.AdobeLightroom)
                {
                    // For this import type, the whole main form closes once the session ends.
                    MainForm.Instance.Close();
                }

                MiscUtils.TraceMsg("Before controllerF");
                // Sends CANCEL only if an automation handler is still set, which is not the case
                // after a completed run.
                ControllerCancelled();

                MiscUtils.TraceMsg("Disposing self");
                // Dispose comes last because the steps above still use the parent, preview and
                // automation handler.
                Dispose();
            }
            catch (Exception ex)
            {
                MiscUtils.TraceMsg("Got Exception while TM-closing:\n{0}\n", ex);
            }
        }

        /// <summary>
        /// Sets disposed and stops the preview-size timer. It then releases the preview processors,
        /// cached maps, preset processors, final processor, child forms, main-form event hooks and
        /// image buffers. Finally it forces a full collection and raises ControllerDisposed.
        /// </summary>
        public void Dispose()
        {
            disposed = true;

            if (setPreviewSizeTimer != null)
            {
                // Make sure to stop the timer because otherwise it can call 
                // into a dead mapper/blender
                setPreviewSizeTimer.Enabled = false;
            }

            if (mappers != null)
            {
                for (int i = 0; i < mappers.Length; ++i)
                {
                    ToneMapper mapper = mappers[i];
                    if (mapper != null)
                    {
                        // Preview mappers own both their input and output, so both are released
                        // with them.
                        mapper.DisposeOutput = mapper.DisposeInput = true;
                        int generation = GC.GetGeneration(mapper);
                        mapper.Dispose();
                        mapper = null;
                        mappers[i] = null;

                        // Collects up to the generation the mapper was in before disposal, to free
                        // its memory right away.
                        GC.Collect(generation);
                    }
                }
                mappers = null;
            }

            if (blenders != null)
            {
                for (int i = 0; i < blenders.Length; ++i)
                {
                    Blender blender = blenders[i];
                    if (blender != null)
                    {
                        blender.DisposeOutput = blender.DisposeInput = true;
                        int generation = GC.GetGeneration(blender);
                        blender.Dispose();
                        blender = null;
                        blenders[i] = null;
                        GC.Collect(generation);
                    }
                }
            }

            if (contrastOptimizerBigBuffer != null)
            {
                contrastOptimizerBigBuffer.Dispose();
                contrastOptimizerBigBuffer = null;
            }

            if (coreRenderedMapLoupe != null)
            {
                coreRenderedMapLoupe.Dispose();
                coreRenderedMapLoupe = null;
            }

            if (coreRenderedMapPreview != null)
            {
                coreRenderedMapPreview.Dispose();
                coreRenderedMapPreview = null;
            }

            // The flags are set on all four preset and crop processors before any of them is
            // disposed.
            foreach (PhotoProcessor processor in new PhotoProcessor[] { cropBlender,
				presetBlender, presetBlenderSmall, presetMapper })
            {
                if (processor != null)
                {
                    processor.DisposeOutput = processor.DisposeInput = true;
                }
            }

            if (cropBlender != null)
            {
                int generation = GC.GetGeneration(cropBlender);
                cropBlender.Dispose();
                cropBlender = null;
            }
            if (presetBlender != null)
            {
                int generation = GC.GetGeneration(presetBlender);
                presetBlender.Dispose();
                presetBlender = null;
            }
            if (presetBlenderSmall != null)
            {
                int generation = GC.GetGeneration(presetBlenderSmall);
                presetBlenderSmall.Dispose();
                presetBlenderSmall = null;
            }
            if (presetMapper != null)
            {
                int generation = GC.GetGeneration(presetMapper);
                presetMapper.Dispose();
                presetMapper = null;
            }

            if (finalMapper != null)
            {
                // After a completed run, the output stays alive because ToneMappingDone made it
                // the parent's photo. For any other state it is released. The input is released
                // only for a large-file process.
                finalMapper.DisposeOutput = (curState != EProcessDoneState.Completed);
                finalMapper.DisposeInput = IsLargeFileProcess;
                int generation = GC.GetGeneration(finalMapper);
                finalMapper.Dispose();
                finalMapper = null;
                GC.Collect(generation);
            }
            if (finalBlender != null)
            {
                finalBlender.DisposeOutput = (curState != EProcessDoneState.Completed);
                finalBlender.DisposeInput = IsLargeFileProcess;
                int generation = GC.GetGeneration(finalBlender);
                finalBlender.Dispose();
                finalBlender = null;
                GC.Collect(generation);
            }

            if ((histoForm != null) && !histoForm.IsDisposed)
            {
                // ForceClose runs before Dispose.
                histoForm.ForceClose();
                histoForm.Dispose();
            }

            if ((brushToolForm != null) && !brushToolForm.IsDisposed)
                brushToolForm.Dispose();
            histoForm = null;

            // The main form outlives this controller, so its menu handlers must be removed.
            // Otherwise they would keep the controller reachable and call into released state.
            MainForm.Instance.menuViewPresetThumbnails.Click -= MenuItemViewPresetThumbnailsClick;
            MainForm.Instance.menuViewTogglePresets.Click -= MenuViewTogglePresetClick;
            if ((presetForm != null) && !presetForm.IsDisposed)
            {
                presetForm.Dispose();
            }

            presetForm = null;

            if (tmForm != null && !tmForm.IsDisposed)
            {
                tmForm.Dispose();
            }

            if ((crop100Form != null) && !crop100Form.IsDisposed)
            {
                crop100Form.Dispose();
            }
            crop100Form = null;

            // Removed for the same reason: MainForm.Instance stays alive after this controller is
            // gone.
            MainForm.Instance.LocationChanged -= MainFormLocationChanged;
            tmForm = null;

            if (previewForm != null && !previewForm.IsDisposed)
                previewForm.Dispose();
            previewForm = null;

            if (basePreviewInputBuffer != null)
            {
                basePreviewInputBuffer.Dispose();
                basePreviewInputBuffer = null;
            }

            if (basePreviewInput != null)
            {
                basePreviewInput.Dispose();
                basePreviewInput = null;
            }

            if (basePreviewInputContrastOptimizer != null)
            {
                basePreviewInputContrastOptimizer.Dispose();
            }


            if (thumbnailImages != null)
            {
                foreach (PhotoImage image in thumbnailImages)
                    if (image != null)
                        image.Dispose();
                thumbnailImages = null;
            }

            if (previewMask != null)
            {
                previewMask.Dispose();
                previewMask = null;
            }

            if (presetMask != null)
            {
                presetMask.Dispose();
                presetMask = null;
            }
            if (previewInput != null)
            {
                previewInput.Dispose();
                previewInput = null;
            }

            if (savedTonemapBuffer != null)
            {
                savedTonemapBuffer.Dispose();
                savedTonemapBuffer = null;
            }
            if (smoothColorImage != null)
            {
                smoothColorImage.Dispose();
                smoothColorImage = null;
            }

            // The second collection reclaims objects whose finalizers ran during
            // WaitForPendingFinalizers.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();

            // Raised only after every resource above is released, with null event arguments.
            if (ControllerDisposed != null)
                ControllerDisposed(this, null);
        }

        #endregion ControllerClosing

        #region Automation

        /// <summary>
        /// Without an automation handler, events are dropped silently.
        /// </summary>
        protected void OnAutomationEventOccurred(AutomationEventArgs args)
        {
            if (automationHandler != null)
                automationHandler.EventOccurred(this, args);
        }

        /// <summary>
        /// Imported temp files are cleaned only when the sources did not come through shared
        /// memory, and then FAIL is reported.
        /// </summary>
        void ControllerFailed()
        {
            if ((automationHandler != null) && (!automationHandler.UseSharedMemory))
            {
                FileUtils.CleanImportTempFolder(automationHandler.SourceFiles);
            }
            OnAutomationEventOccurred(new AutomationEventArgs(ControllerName, "FAIL"));
        }

        /// <summary>
        /// Same cleanup as the overload without a reason, but the FAIL event also carries the
        /// reason text.
        /// </summary>
        void ControllerFailed(string reason)
        {
            if ((automationHandler != null) && (!automationHandler.UseSharedMemory))
            {
                FileUtils.CleanImportTempFolder(automationHandler.SourceFiles);
            }
            OnAutomationEventOccurred(new AutomationEventArgs(ControllerName, "FAIL", reason));
        }

        /// <summary>
        /// Same cleanup as ControllerFailed, but reports CANCEL.
        /// </summary>
        void ControllerCancelled()
        {
            if ((automationHandler != null) && (!automationHandler.UseSharedMemory))
            {
                FileUtils.CleanImportTempFolder(automationHandler.SourceFiles);
            }
            OnAutomationEventOccurred(new AutomationEventArgs(ControllerName, "CANCEL"));
        }

        #endregion Automation

        #region UIControlEvents

        /// <summary>
        /// In brush mode, only the color or blending subset goes to the preview as local adjustment
        /// settings. Otherwise the settings are pushed into the current mapper or blender, and an
        /// unchanged result returns without rendering. Settings that differ only in opacity set
        /// applyBlendingOnly. The preview then renders on a new thread.
        /// </summary>
        void ToneMappingSettingsChanged(bool manual)
        {
            changingValuesFinished = true;

            settingsChanged = true;
            realtimeChanged = true;

            bool applyBlendingOnly = false; // Apply the blending settings (opacity and EV) only

            // Brush mode does not touch the processor settings; it only hands the preview the
            // settings for the active brush kind.
            if (isInBrushMode)
            {
                SharedProcessingSettings settings = null;
                SharedProcessingSettings fullSettings = null;

                if (IsToneMapping)
                {
                    fullSettings = tmForm.CurrentToneMappingControl.CurrentSettings;
                }
                else
                {
                    fullSettings = tmForm.GetSliderSettings();
                }

                if (isInColorMode)
                {
                    settings = fullSettings.GetColorSettings();
                }
                else
                {
                    settings = fullSettings.GetBlendingSettings();
                }
                previewForm.SetCurrentLocalAdjustmentSettings(settings);
            }
            else
            {
                // The hook stays off while the form is updated below, and both exits of this block
                // register it again.
                UnRegisterSettingsChangedHook();

                XmpSettings settings = null;

                if (IsToneMapping)
                {
                    settings = tmForm.CurrentToneMappingControl.CurrentSettings;

                    if (settings.MethodNumber != previousUpdateSettings.MethodNumber)
                    {
                        // Invoke runs the method switch on the form's UI thread, and only when the
                        // method number changed.
                        tmForm.Invoke((MethodInvoker)delegate { tmForm.SetMethod(settings.MethodNumber); });
                    }

                    // A mapper takes the raw parameter array, while a blender below uses
                    // ApplySettings.
                    CurrentMapper.CurrentSettings.SetParams(settings.GetParams());
                }
                else
                {
                    settings = tmForm.GetSliderSettings();

                    if (settings.MethodNumber != previousUpdateSettings.MethodNumber)
                    {
                        tmForm.Invoke((MethodInvoker)delegate { tmForm.SetMethod(settings.MethodNumber); });
                    }

                    CurrentBlender.CurrentSettings.ApplySettings(settings);
                }

                tmForm.Invoke((MethodInvoker)delegate { tmForm.SetSelectedPresetControl(); });

                // special treatment for Auto, Average and 2 image fusion, 
                // since ApplySettings does not take them into consideration
                bool settingsCombo = (previousUpdateSettings.MethodNumber == (int)EBlendingType.Auto
                    || previousUpdateSettings.MethodNumber == (int)EBlendingType.Average
                    || previousUpdateSettings.MethodNumber == (int)EBlendingType.TwoImages);
                // Identical settings skip the re-render. These three methods always re-render
                // because Equals does not cover what makes them differ.
                if (previousUpdateSettings != null &&
                    previousUpdateSettings.Equals(settings)
                     && !settingsCombo)
                {
                    // Unchanged settings re-enable the controls and restore the hook, but render
                    // no preview.
                    tmForm.EnableSettings(true);
                    RegisterSettingsChangedHook();
                    return;
                }

                // Copies both settings and gives them the same opacity. If the copies are then
                // equal, only opacity changed. Example: previous opacity 50, new opacity 70,
                // everything else the same, so applyBlendingOnly becomes true. The copies leave
                // the real settings untouched.
                if (previousUpdateSettings.MethodNumber == settings.MethodNumber && ((SharedProcessingSettings)settings).BlendOpacity != ((SharedProcessingSettings)previousUpdateSettings).BlendOpacity)
                {
                    SharedProcessingSettings settingCheck = (SharedProcessingSettings)settings.GetCopy();
                    SharedProcessingSettings previousSettingCheck = (SharedProcessingSettings)previousUpdateSettings.GetCopy();

                    settingCheck.BlendOpacity = previousSettingCheck.BlendOpacity;

                    if (settingCheck.Equals(previousSettingCheck))
                    {
                        applyBlendingOnly = true;
                    }
                }

                if (settings != null)
                {
                    CheckSameCoreHdrParam(settings.MethodNumber);
                }

                RegisterSettingsChangedHook();
            }

            isManualChange = manual;
            // A manual change with realtime sliders shows no waiting cursor; every other change
            // does.
            if (!isManualChange || !RegistryAccess.SlidersAreRealtime)
            {
                SetWaitingCursor(true);
            }
            // The preview renders on its own thread, so this handler returns immediately.
            // isManualChange holds the manual flag only while this call runs.
            Thread thread = new Thread(delegate() { ToneMapPreview(true, applyBlendingOnly); });
            thread.Start();

            isManualChange = false;
        }

        /// <summary>
        /// Same push as ToneMappingSettingsChanged, but it always sets the method and skips the
        /// unchanged and opacity-only checks. The preview renders on the calling thread.
        /// </summary>
        void ChangeSettings(bool manual)
        {
            changingValuesFinished = true;
            settingsChanged = true;
            realtimeChanged = true;

            UnRegisterSettingsChangedHook();

            XmpSettings settings = null;

            if (IsToneMapping)
            {
                settings = tmForm.CurrentToneMappingControl.CurrentSettings;

                tmForm.Invoke((MethodInvoker)delegate { tmForm.SetMethod(settings.MethodNumber); });
                CurrentMapper.CurrentSettings.SetParams(settings.GetParams());
            }
            else
            {
                settings = tmForm.GetSliderSettings();

                tmForm.Invoke((MethodInvoker)delegate { tmForm.SetMethod(settings.MethodNumber); });

                CurrentBlender.CurrentSettings.ApplySettings(settings);
            }

            tmForm.Invoke((MethodInvoker)delegate { tmForm.SetSelectedPresetControl(); });

            if (settings != null)
            {
                CheckSameCoreHdrParam(settings.MethodNumber);
            }

            RegisterSettingsChangedHook();
            isManualChange = manual;
            ToneMapPreview();
            isManualChange = false;
        }

        /// <summary>
        /// Applies a whole settings object, such as a preset. The runtime type (tone-mapping or
        /// blending) decides which processor gets the parameters. The form is then updated and a
        /// preview rendered. A null setting is only traced.
        /// </summary>
        void ChangeSetting(XmpSettings setting)
        {
            settingsChanged = true;

            if (setting != null)
            {
                // The "as" casts yield null on mismatch. A setting of neither type still updates
                // the form and renders a preview, with no processor parameters changed.
                ToneMappingSettings tmSettings = setting as ToneMappingSettings;
                BlendingSettings blendingSettings = setting as BlendingSettings;

                tmForm.SettingsAndMethodChange();

                if (tmSettings != null)
                {
                    tmForm.SetMethod((int)tmSettings.Method);
                    CurrentMapper.CurrentSettings.SetParams(tmSettings.GetParams());
                }
                if (blendingSettings != null)
                {
                    tmForm.SetMethod((int)blendingSettings.BlendingType);
                    CurrentBlender.CurrentSettings.SetParams(blendingSettings.GetParams());
                }

                if (setting != null)
                {
                    CheckSameCoreHdrParam(setting.MethodNumber);
                }

                tmForm.ChangeSettings(setting, true);
                ToneMapPreview();
            }
            else
            {
                MiscUtils.TraceMsg("ChangeSetting got null setting");
            }
        }

        /// <summary>
        /// For methods outside the core HDR set, the cached core map is dropped, the settings are
        /// recorded, and the method returns. For core methods, the previous settings of the same
        /// method are compared through the native check, HasSameParams is set on the processor, and
        /// the cached render for loupe or preview is reattached.
        /// </summary>
        void CheckSameCoreHdrParam(int methodNumber)
        {
            // These methods share a core HDR render that can be reused. For any
            // other method the cached map is dropped and only the settings are recorded.
            if (!(methodNumber == (int)EToneMappingMethod.DetailsEnhancer
                || methodNumber == (int)EToneMappingMethod.ContrastOptimizer
                || methodNumber == (int)EToneMappingMethod.ToneBalancer
                || methodNumber == (int)EBlendingType.Adjust
                || methodNumber == (int)EBlendingType.Intensive
                || methodNumber == (int)EBlendingType.Realistic))
            {
                CurrentProcessor.CoreRenderedMap = null;

                // it is not a core HDR method nor a fusion method: Remember this setting and bail out
                if (IsToneMapping)
                {
                    previousHdrProcessingSettings[methodNumber] = new ToneMappingSettings(CurrentMapper.CurrentSettings);
                }
                else
                {
                    previousHdrProcessingSettings[methodNumber] = new BlendingSettings(CurrentBlender.CurrentSettings);
                }

                prevMethodNumber = methodNumber;
                return;
            }

            isSameCoreHdrParam = false;

            // Only a repeat of the same method is compared. Switching from another method always
            // leaves isSameCoreHdrParam false, so the core render is redone.
            if (methodNumber == prevMethodNumber)
            {
                // check whether the current settings are leading to the same core hdr
                // render as the last render
                float[] currentParams = IsToneMapping ? CurrentMapper.CurrentSettings.GetParams() : CurrentBlender.CurrentSettings.GetParams();

                if (previousHdrProcessingSettings.ContainsKey(methodNumber))
                {
                    float[] lastParams = (previousHdrProcessingSettings[methodNumber]).GetParams();
                    // The native check compares the stored and current parameter arrays for this
                    // method. Only a result of 1 counts as the same core render.
                    int result = InteropPM.has_same_hdr_settings(methodNumber, lastParams, currentParams);

                    isSameCoreHdrParam = (result == 1);
                }
            }

            if (IsToneMapping)
            {
                // Stored per method number, so returning to a method later compares against its
                // own last settings.
                previousHdrProcessingSettings[methodNumber] = new ToneMappingSettings(CurrentMapper.CurrentSettings);
            }
            else
            {
                previousHdrProcessingSettings[methodNumber] = new BlendingSettings(CurrentBlender.CurrentSettings);
            }

            prevMethodNumber = methodNumber;
            if (IsToneMapping)
            {
                CurrentMapper.HasSameParams = isSameCoreHdrParam;
            }
            else
            {
                CurrentBlender.HasSameParams = isSameCoreHdrParam;
            }

            // Transfer the rendered map to the next preview, if it has the same core HDR params
            PBuffer coreRenderedMapBuffer = CurrentProcessor.IsLoupe ? coreRenderedMapLoupe : coreRenderedMapPreview;
            if (coreRenderedMapBuffer != null)
            {
                // The processor gets a reference from GetNewRef instead of the field itself, and
                // the field is still disposed separately in Dispose.
                CurrentProcessor.CoreRenderedMap = coreRenderedMapBuffer.GetNewRef();
            }
        }

        /// <summary>
        /// Presets picked from the thumbnail form go through the same blending check and
        /// ChangeSetting path as presets from the preset control.
        /// </summary>
        void PresetThumbnailSettingsChanged(object sender, EventArgs e)
        {
            XmpSettings settings = presetForm.CurrentSettings;

            CheckPresetBlendingSettings(settings);

            ChangeSetting(settings);
        }

        void PresetControlSettingsChanged(object sender, EventArgs e)
        {
            XmpSettings settings = tmForm.CurrentSettings;
            CheckPresetBlendingSettings(settings);
            ChangeSetting(settings);
        }

        /// <summary>
        /// For a single file or RAW with fusion, any nonzero relative EV sets blend opacity to 0.
        /// This changes the passed settings object in place.
        /// </summary>
        void CheckPresetBlendingSettings(XmpSettings setting)
        {
            SharedProcessingSettings shSetting = (SharedProcessingSettings)setting;

            if (IsSingleFile || IsRAWWithFusion)
            {
                if (shSetting.BlendRelativeEV != 0)
                {
                    shSetting.BlendOpacity = 0; // Disable blending for single images
                }
            }
        }

        #endregion UIControlEvents

        #region Views

        /// <summary>
        /// Toggles thumbnail visibility, then resizes and repositions the preview to fit the new
        /// layout.
        /// </summary>
        void MenuItemViewPresetThumbnailsClick(object sender, EventArgs e)
        {
            if (presetForm == null) return;

            presetForm.Visible = !presetForm.Visible;
            SetPreviewFormSize();
            SetPreviewFormPosition();
        }

        void MenuViewTogglePresetClick(object sender, EventArgs e)
        {
            // Records whether presets were visible before the toggle. The finally block clears the
            // flag whatever ToggleOrientation does.
            presetsTemporarilyInvisibleForOrientationChange = presetForm.Visible;
            try
            {
                // This will resize the prset to match the tm and fit on the screen
                presetForm.ToggleOrientation();

                // The preview is resized only when the presets were hidden before the toggle and
                // are visible now.
                if (!presetsTemporarilyInvisibleForOrientationChange && presetForm.Visible)
                {
                    SetPreviewFormSize();
                    SetPreviewFormPosition();
                }
                presetForm.SetSelectedBox(this.CurrentlyUsedSettings);

            }
            finally
            {
                presetsTemporarilyInvisibleForOrientationChange = false;
            }
        }

        /// <summary>
        /// Shows a 1-based set number: CurrentSetIndex 0 of 5 images gives 1 and 5 in the title
        /// format. The title is set only for a batchable bracket controller and an open preview.
        /// </summary>
        public void SetBatchPreviewTitle()
        {
            if (BracketController == null)
                return;

            if (!BracketController.IsBatchable)
                return;

            string title = string.Format(
                LocalText.TextBatchPreviewTitle,
                BracketController.CurrentSetIndex + 1, BracketController.TotalNumberOfImages);
            if (previewForm != null)
                previewForm.SetTitle(title);
        }

        /// <summary>
        /// Applies the current bracketed set's settings only in batch mode and only when they
        /// differ from those in use. Returns true only in that case.
        /// </summary>
        bool SetBatchPreviewSettings()
        {
            if (BracketController != null && BracketController.ProcessAsBatch)
            {
                XmpSettings settings = BracketController.GetCurrentBracketedSet().CurrentSettings;

                if ((settings != null) && !settings.Equals(CurrentlyUsedSettings))
                {
                    ChangeSetting(settings);
                    return true;
                }
            }

            return false;
        }

        #endregion Views
    }
}
