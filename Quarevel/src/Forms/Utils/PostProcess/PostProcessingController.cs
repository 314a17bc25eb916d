/*
 * Runs an interactive post-processing session on the image shown in a DisplayableImageForm. It
 * opens a PostProcessAdjustments form, reacts to its settings, process-type and crop events, and
 * renders previews into the parent's photo through one shared PostProcessor. The controller keeps
 * an 8-bit working buffer (imageBuffer) and an 8-bit originalPhoto as the source for straightening
 * and cropping. For 16-bit input it also keeps an exact copy of that input (imageBuffer16), which
 * only the final render and RestoreSourceImage read. Preview renders start on worker threads, are
 * throttled by a one-slot semaphore and a running counter, and finish in PreviewAdjustments, which
 * copies the result into the parent and may start one follow-up render. Final processing runs when
 * the adjustments form reports done or the parent prepares to save; listeners are then notified
 * and Dispose releases every buffer the controller holds.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.IO;
using System.Windows.Forms;

using AldeFen;
using AldeFen.Processing.Settings;
using AldeFen.Processing;
using ZaltaNix;
using Quarevel.Misc;
using Quarevel.Misc.Exceptions;
using Quarevel.Utils;


namespace Quarevel.Forms.Utils.PostProcess
{
    /// <summary>
    /// Owns the buffers and photos it allocates or clones; Dispose releases them and detaches the
    /// handlers this class added to the parent.
    /// </summary>
    public class PostProcessingController : QuarevelController, IDisposable
    {
        // Data
        private DisplayableImageForm parent;
        /// <summary>
        /// The adjustments form is the source of the current settings, the curve LUT and the
        /// selected process type for every render.
        /// </summary>
        private PostProcessAdjustments postProcessForm;
        /// <summary>
        /// True while the Straightening process type is active. Previews then keep perspective and
        /// rotation and work on a downscaled copy of originalPhoto.
        /// </summary>
        private bool straighteningMode = false;
        /// <summary>
        /// Saved by PrepareToSaveBeforeClosing so SaveBeforeClosingCancelled can re-enter
        /// straightening after the save is cancelled.
        /// </summary>
        private bool wasInStraighteningMode = false;
        private bool straighteningExitedWhileDeactivated;

        /// <summary>
        /// Source for straightening, cropping, undo and the 8-bit final render in straightening
        /// mode. Crops and undo replace it, and origWidth/origHeight follow its size.
        /// </summary>
        private PhotoImage originalPhoto = null;//always 8 bit
        /// <summary>
        /// Deep copy of originalPhoto taken before the first crop. Undo restores from it, and the
        /// 16-bit paths take their full-size description from it when a crop exists.
        /// </summary>
        private PhotoImage uncroppedPhoto;
        /// <summary>
        /// 8-bit working image. Each preview clones it, so it is left unchanged by rendering;
        /// outside straightening it already carries any perspective and rotation.
        /// </summary>
        private PBuffer imageBuffer;
        /// <summary>
        /// Photo handed to the PostProcessor as input; its buffer is swapped before each run and
        /// the output is read back from it.
        /// </summary>
        private PhotoImage photoForProcessing;

        //for 16-bit (imageBuffer16 is source image)
        private PBuffer imageBuffer16;
        /// <summary>
        /// Set once a 16-bit input has been loaded and not reset afterwards; it selects the 16-bit
        /// final render and restore paths.
        /// </summary>
        private bool is16bit = false;

        /// <summary>
        /// Size of originalPhoto, which is the full-resolution source after any crop.
        /// </summary>
        private int origWidth;
        private int origHeight;
        /// <summary>
        /// Size of imageBuffer, which is smaller than the original in straightening mode and may
        /// change after perspective or rotation is applied.
        /// </summary>
        private int currWidth;
        private int currHeight;
        /// <summary>
        /// Set when the constructor calls InteropPM.RemoveWatermark; FinalProcessing then calls
        /// ApplyUnregisteredWatermark on the rendered result.
        /// </summary>
        private bool redoWatermark = false;

        /// <summary>
        /// Win32 message that suspends a window's repainting when wParam is false and resumes it
        /// when true.
        /// </summary>
        private const int WM_SETREDRAW = 11;

        /// <summary>
        /// Event data for ControllerFinished; hasChanged comes from HasChanged, true when any of
        /// the form's processes is not at its default.
        /// </summary>
        public class FinishingTouchFinishedArgs : EventArgs
        {
            public bool hasChanged;

            public FinishingTouchFinishedArgs(bool changed)
            {
                hasChanged = changed;
            }
        }

        public delegate void FinishingTouchFinishedHandler(object sender, FinishingTouchFinishedArgs e);

        /// <summary>
        /// Raised by FinalProcessingAndClose after the final render and before any automation save.
        /// </summary>
        public FinishingTouchFinishedHandler ControllerFinished;

        /// <summary>
        /// Tag passed to the automation handler with auto-save and CANCEL events.
        /// </summary>
        private static string ControllerName = "ToneMapping";

        private PostProcessor postProcessor;
        private CropController cropHandler;

        /// <summary>
        /// Set when the parent form starts closing; Close and FinalProcessingAndClose then return
        /// early so teardown happens only once.
        /// </summary>
        private bool isClosing = false;

        public PostProcessAdjustments.EProcessType CurrentProcessType
        {
            // getter for current post processing type
            get { return postProcessForm.CurrentProcessType; }

            // setter for current post processing type
            set
            {
                // Selecting the form after the change gives it focus; the form's own
                // ProcessTypeChanged event drives the crop and straightening switches here.
                postProcessForm.CurrentProcessType = value;
                postProcessForm.Select();
            }
        }

        /// <summary>
        /// Reflects originalPhoto's current size, including any applied crop, not the downscaled
        /// size shown while straightening.
        /// </summary>
        public Size OriginalSize
        {
            get { return new Size(this.origWidth, this.origHeight); }
        }

        /// <summary>
        /// Raised at the end of Dispose with null event arguments.
        /// </summary>
        public event EventHandler ControllerDisposed;

        /// <summary>
        /// Used only by SetRedraw to send WM_SETREDRAW to the display control.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd, int wMsg, bool wParam, int lParam);

        // event handler taking care of things to do BEFORE giving control back for saving after closing this form
        private void PrepareToSaveBeforeClosing(object sender, EventArgs args)
        {
            // The mode must be recorded before FinalProcessing, because the final render takes a
            // different path in straightening mode; the flag is cleared afterwards so the saved
            // image is treated as leaving straightening.
            this.wasInStraighteningMode = this.straighteningMode;

            // Process all remaining tasks and apply changes to image canvas
            this.FinalProcessing();

            this.straighteningMode = false;
        }

        // If the SaveBefore dialog box gets cancelled
        private void SaveBeforeClosingCancelled(object sender, EventArgs args)
        {
            // Revert back to origial image in parent
            this.RestoreSourceImage();
            // Rebuilds all working buffers from the restored image and starts a preview.
            // straighteningMode is false at this point, so any perspective and rotation is baked
            // into the working buffer instead.
            this.UpdateInputImageForProcess(false);

            // Straightening is re-entered only after the buffers are rebuilt, because
            // SetImageForStraightening downsamples from the new originalPhoto.
            if (this.wasInStraighteningMode)
            {
                this.straighteningMode = true;
                this.SetImageForStraightening();
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public PostProcessingController(DisplayableImageForm hdrParent, EPluginImportType pluginImportType)
        {
            // Construction order matters: the optional watermark removal, then the crop handler,
            // the processor and the form with its handlers, then the input buffers, and finally
            // straightening when the form opens on it.
            parent = hdrParent;

            ToneMapper tone = parent.OutputProcessor as ToneMapper;
            Blender blender = parent.OutputProcessor as Blender;
            // Only for an unregistered product type and only for the listed tone-mapping or
            // blending methods; the mark is removed in place from the parent photo and
            // redoWatermark makes FinalProcessing apply it again.
            if (RegistrationController.UnregisteredVersion(pluginImportType == EPluginImportType.Photoshop ? EProductType.Photoshop : EProductType.Standalone))
            {
                if ((tone != null && (tone.Method == EToneMappingMethod.Fusion || tone.Method == EToneMappingMethod.Grouping || tone.Method == EToneMappingMethod.Surrealism)) || (blender != null && (blender.BlendingType == EBlendingType.Fusion || blender.BlendingType == EBlendingType.Grouping || blender.BlendingType == EBlendingType.Smoothing || blender.BlendingType == EBlendingType.Exposure)))
                {
                    redoWatermark = true;
                    InteropPM.RemoveWatermark(parent.Photo.Width, parent.Photo.Height, parent.Photo.RowStride, parent.Photo.SamplesPerPixel, parent.Photo.BitsPerSample, Path.Combine(RegistryAccess.MainApplicationPath, "pm.dat"), parent.Photo.ImageBuffer);
                    parent.DisplayImage.Refresh(true);
                }
            }

            // The crop handler draws on the parent's display image; its state changes enable or
            // disable the form's crop buttons.
            cropHandler = new CropController(parent.DisplayImage);
            cropHandler.CropStateChanged += HandleCropStateChanged;

            postProcessor = new PostProcessor();
            postProcessor.CurrentSettings.SetDefault();
            
            postProcessForm = new PostProcessAdjustments(parent.Photo, parent);
            postProcessForm.SettingsChanged += this.PostProcessSettingsChanged;
            postProcessForm.SettingsChanging += this.PostProcessSettingsChanging;
            postProcessForm.ProcessTypeChanged += this.ProcessTypeChanged;
            postProcessForm.ProcessingDone += this.FinalProcessingAndClose;

            // Closing the parent closes the adjustments form and disposes this controller through
            // DisplayableFormClosing.
            parent.FormClosing += this.DisplayableFormClosing;

            this.parent.PrepareToSaveBeforeClosing += this.PrepareToSaveBeforeClosing;
            this.parent.SaveBeforeClosingCancelled += this.SaveBeforeClosingCancelled;

            // Whenever the adjustments form closes, the grid is hidden and crop mode is left if
            // the crop tab was active.
            postProcessForm.FormClosing += new System.Windows.Forms.FormClosingEventHandler(
                delegate(object sender, FormClosingEventArgs args)
                {
                    // Hide the grid and leave crop mode when the adjustments form closes
                    parent.ShowGrid = false;

                    if (postProcessForm.CurrentProcessType == PostProcessAdjustments.EProcessType.Crop)
                    {
                        cropHandler.StopCropMode();
                    }
                }
            );

            postProcessForm.ApplyCropClick += new EventHandler(HandleApplyCropButtonClicked);
            postProcessForm.UndoCropClick += new EventHandler(HandleUndoCropButtonClicked);
            postProcessForm.CropRatioChanged += new EventHandler(HandleCropRatioChanged);
            // Cancel reports CANCEL to automation first, when there is a handler, then closes the
            // parent, which tears down this controller through DisplayableFormClosing.
            postProcessForm.FinishingTouchCancelled += delegate(object sender, System.EventArgs args)
            {
                if (this.parent.AutomationHandler != null)
                {
                    this.ControllerCancelled();
                }

                this.parent.Close();
            };
            // Crop buttons start disabled; HandleCropStateChanged enables them once the crop
            // handler reports a selection or an undoable crop.
            postProcessForm.AttachToParent();
            postProcessForm.SetCropControlEnabilityAndVisibility(false, false, false);
            if (postProcessForm.CurrentProcessType == PostProcessAdjustments.EProcessType.Crop)
            {
                cropHandler.StartCropMode();
            }
            postProcessForm.Show();
            
            // Startup load: buffers are built from the parent photo, but no HSL reset, geometry
            // pass or preview render is done.
            this.UpdateInputImageForProcess(true);

            // If the form opens already on Straightening, the downscaled straightening image is
            // prepared right away.
            straighteningMode = postProcessForm.CurrentProcessType == PostProcessAdjustments.EProcessType.Straightening;
            if (straighteningMode)
            {
                this.SetImageForStraightening();
            }
        }

        private void HandleCropStateChanged(object sender, EventArgs e)
        {
            if (postProcessForm != null)
            {
                // Mirrors the crop handler's CanCrop and CanUndo onto the form's crop controls,
                // with false as the third setting.
                postProcessForm.SetCropControlEnabilityAndVisibility(cropHandler.CanCrop, cropHandler.CanUndo, false);
            }
        }

        public void Close()
        {
            // When the parent is already closing, DisplayableFormClosing closes the adjustments
            // form itself, so nothing is done here.
            if (this.isClosing)
            {
                return;
            }

            this.postProcessForm.Close();
        }

        private void DisplayableFormClosing(Object sender, FormClosingEventArgs e)
        {
            // If another handler cancelled the parent's close, the session continues untouched.
            if (e.Cancel)
            {
                return;
            }

            // The flag is set before the form closes so any route back into Close or
            // FinalProcessingAndClose during teardown returns early.
            this.isClosing = true;
            this.postProcessForm.Close();

            this.Dispose();
        }

        /// <summary>
        /// Marshals to the UI thread when called from a worker, then toggles repainting so that a
        /// zoom reset and image swap are not drawn half done.
        /// </summary>
        private static void SetRedraw(Control c, bool redraw)
        {
            if (c.InvokeRequired)
            {
                c.Invoke((MethodInvoker)delegate { PostProcessingController.SetRedraw(c, redraw); });
                return;
            }

            SendMessage(c.Handle, WM_SETREDRAW, redraw, 0);
        }

        /// <summary>
        /// Enables double buffering and a 50-pixel grid, and downsizes the straightening image when
        /// the parent photo exceeds maxPixels. Smaller images keep the current working buffer and
        /// are not re-rendered here.
        /// </summary>
        private void SetImageForStraightening()
        {
            parent.DisplayImage.EnableDoubleBuffering = true;
            parent.ShowGrid = true;
            parent.GridSpacing = 50;

            int maxPixels = 1500000;

            if (parent.Photo.Width * parent.Photo.Height > maxPixels)
            {
                PhotoImage scaledDownPhoto = new PhotoImage(this.originalPhoto);
                // The scale keeps the aspect ratio and brings the pixel count to about maxPixels.
                // Example: 3000×2000 = 6,000,000 pixels gives dScale =
                // sqrt(1,500,000)/sqrt(6,000,000) = 0.5, so the copy is 1500×1000.
                double dScale = Math.Sqrt((double) maxPixels) / Math.Sqrt((double) (parent.Photo.Width * parent.Photo.Height));
                int nNewWidth = (int) (parent.Photo.Width * dScale), nNewHeight = (int) (parent.Photo.Height * dScale);

                scaledDownPhoto.Width = nNewWidth;
                scaledDownPhoto.Height = nNewHeight;

                PBuffer newImageBuffer = MemoryManager.AllocMem(scaledDownPhoto.RowStride * (scaledDownPhoto.BitsPerSample >> 3) * nNewHeight);
                scaledDownPhoto.ImageBuffer = newImageBuffer;

                // Decimates the full-size originalPhoto into the new buffer; originalPhoto itself
                // is kept for the full-size final render and for leaving straightening.
                InteropPM.downsample_decimate(
                    this.originalPhoto.Width,
                    this.originalPhoto.Height,
                    nNewWidth,
                    nNewHeight,
                    this.originalPhoto.SamplesPerPixel,
                    scaledDownPhoto.SamplesPerPixel,
                    this.originalPhoto.BitsPerSample,
                    scaledDownPhoto.BitsPerSample,
                    this.originalPhoto.RowStride,
                    scaledDownPhoto.RowStride,
                    this.originalPhoto.ImageBuffer,
                    0L,
                    scaledDownPhoto.ImageBuffer,
                    0L
                    );

                // The parent and the working buffer both switch to the reduced size, so
                // straightening previews render on the small image.
                this.parent.Photo.Width = scaledDownPhoto.Width;
                this.parent.Photo.Height = scaledDownPhoto.Height;

                if (this.imageBuffer != null)
                {
                    this.imageBuffer.Dispose();
                }

                this.imageBuffer = scaledDownPhoto.ImageBuffer;

                this.currWidth = scaledDownPhoto.Width;
                this.currHeight = scaledDownPhoto.Height;

                // The HSL map is cleared because the image size changed.
                this.postProcessor.SetHslMap(null);

                // The render runs on a worker thread with repainting suspended; the zoom is reset
                // to fit the new size and the display is refreshed on the UI thread.
                Thread newThread = new Thread(new ThreadStart(
                    delegate
                    {
                        SetRedraw(this.parent.DisplayImage, false);
                        this.ProcessSync(false, false);
                        parent.SetOriginalZoom();
                        SetRedraw(this.parent.DisplayImage, true);
                        this.parent.DisplayImage.Invoke((MethodInvoker)delegate
                            {
                                this.parent.DisplayImage.Refresh(true);
                            }
                        );
                    }
                ));

                newThread.Start();
            }
        }

        /// <summary>
        /// Builds a curve table of the same length as the form's curve LUT from get_contrast_lut
        /// with four zero parameters. Geometry-only runs use it in place of the form's curve.
        /// </summary>
        private ushort[] GetIdentityLUT()
        {
            int[] lut = new int[this.postProcessForm.CurveLut.Length];
            InteropPM.get_contrast_lut(new float[] { 0, 0, 0, 0 }, lut);

            ushort[] toRet = new ushort[lut.Length];
            for (int i = 0; i < toRet.Length; i++)
            {
                toRet[i] = (ushort) lut[i];
            }

            return toRet;
        }

        // straightening mode set to false and all its related settings are reset
        public void ExitFromStraightening()
        {
            this.ExitFromStraightening(null);
        }

        /// <summary>
        /// Rebuilds the working image from a fresh full-size clone of originalPhoto with only the
        /// form's perspective and rotation applied, then re-renders the preview. postCommands runs
        /// on the UI thread and only after a successful run.
        /// </summary>
        public void ExitFromStraightening(MethodInvoker postCommands)
        {
            parent.DisplayImage.EnableDoubleBuffering = false;

            //grid off
            parent.ShowGrid = false;
                
            // make a copy of original photo here
            PBuffer temp_buffer = MemoryManager.ClonePBuffer(this.originalPhoto.ImageBuffer);
            // Processing writes its output into photoForProcessing, so a clone keeps originalPhoto
            // untouched.
            photoForProcessing.ImageBuffer = temp_buffer;
            photoForProcessing.Width = origWidth;
            photoForProcessing.Height = origHeight;

            // Only the perspective and rotation settings are applied here
            PostProcessSettings tempStrSettings = new PostProcessSettings();
            tempStrSettings.VerticalPerspective = this.postProcessForm.CurrentSettings.VerticalPerspective;
            tempStrSettings.HorizontalPerspective = this.postProcessForm.CurrentSettings.HorizontalPerspective;
            tempStrSettings.Rotation = this.postProcessForm.CurrentSettings.Rotation;
            postProcessor.CurrentSettings = tempStrSettings;
            // The identity curve keeps tone adjustments out of the buffer that becomes the new
            // working image, because previews apply the curve again.
            postProcessor.CurrentSettings.Lut16 = this.GetIdentityLUT();

            postProcessor.InputPhoto = photoForProcessing;
            postProcessor.IsIntegre = false;
            postProcessor.LoadImagesRequired = false;
            postProcessor.IsPreview = true;
            postProcessor.DisposeInput = false;
            postProcessor.DisposeOutput = false;

            postProcessor.SetHslMap(null);

            // Cleared before the worker starts, so the ProcessSync call there zeroes geometry; the
            // working buffer already has it and would otherwise get it twice.
            straighteningMode = false;

            // The form is disabled for the whole background run and re-enabled even when
            // ExecuteProcess returns false. The buffer swap, preview and postCommands happen only
            // on success.
            new Thread(new ThreadStart(
                delegate
                {
                    parent.DisplayImage.Invoke((MethodInvoker)delegate
                    {
                        postProcessForm.Enabled = false;
                    });

                    if (postProcessor.ExecuteProcess())
                    {
                        postProcessor.SetHslMap(null);
                        // The parent photo and imageBuffer each take their own reference from
                        // GetNewRef; the previous working buffer is disposed before imageBuffer is
                        // replaced.
                        parent.Photo.ImageBuffer = photoForProcessing.ImageBuffer.GetNewRef();
                        parent.Photo.Width = photoForProcessing.Width;
                        parent.Photo.Height = photoForProcessing.Height;

                        if (this.imageBuffer != null)
                        {
                            this.imageBuffer.Dispose();
                        }

                        this.imageBuffer = parent.Photo.ImageBuffer.GetNewRef();
                        this.currWidth = photoForProcessing.Width;
                        this.currHeight = photoForProcessing.Height;

                        SetRedraw(parent.DisplayImage, false);
                        // Runs the preview on this worker thread and returns after
                        // PreviewAdjustments signals previewRefreshDone.
                        this.ProcessSync(false, false);
                        parent.SetOriginalZoom();
                        SetRedraw(parent.DisplayImage, true);
                        
                        parent.DisplayImage.Invoke((MethodInvoker)delegate
                        {
                            parent.Refresh();
                        });

                        if (postCommands != null)
                        {
                            parent.DisplayImage.Invoke((MethodInvoker)delegate
                            {
                                postCommands();
                            });
                        }
                    }
                    parent.DisplayImage.Invoke((MethodInvoker)delegate
                    {
                        postProcessForm.Enabled = true;
                    });
                }
            )).Start();
        }
        // method called when post processing type changed
        private void ProcessTypeChanged(object sender, PostProcessAdjustments.ProcessTypeChangedArgs e)
        {
            //start crop mode
            if (e.currentProcess == PostProcessAdjustments.EProcessType.Crop)
            {
                // Entering crop takes priority; leaving crop stops crop mode. These checks are
                // independent of the straightening checks below.
                cropHandler.StartCropMode();
            }
            //stop crop mode
            else if (e.previousProcess == PostProcessAdjustments.EProcessType.Crop)
            {
                cropHandler.StopCropMode();
            }

            //start straighteningMode
            if (e.currentProcess == PostProcessAdjustments.EProcessType.Straightening)
            {
                straighteningMode = true;
                // Returns early so the exit branch below is not reached when the process type
                // switches onto Straightening.
                this.SetImageForStraightening();
                return;
            }
            
            //stop straighteningMode
            if (e.previousProcess == PostProcessAdjustments.EProcessType.Straightening)
            {
                // Leaving Straightening for any other type rebuilds the full-size working image
                // with the chosen geometry.
                this.ExitFromStraightening();
                return;
            }
        }
        private void FinalProcessing()
        {
            // Process(bIsFinal, bAreSettingsChanging):
            // bIsFinal - final render (true) or preview render (false)
            // areSettingsChanging - used to distinguish different levels of preview quality, only
            Process(true, false);
            
            // The mark is re-applied after the final render so it is part of the image that is
            // saved or handed on.
            if (redoWatermark)
            {
                parent.Photo.ApplyUnregisteredWatermark();
                parent.DisplayImage.Invoke((MethodInvoker)delegate
                {
                    parent.DisplayImage.Refresh(true);
                });
            }
        }
        // perform the final processing only when user click on [OK] button and then close the form
        public void FinalProcessingAndClose(object sender, EventArgs e)
        {
            // Once the parent has started closing, finishing is skipped because the controller is
            // being disposed.
            if (this.isClosing)
            {
                return;
            }

            // The final render happens before listeners are notified, so ControllerFinished sees
            // the finished image in the parent.
            FinalProcessing();
            
            // Notify listeners that the finishing touch (post processing) has finished.
            if (ControllerFinished != null)
            {
                ControllerFinished(this, new FinishingTouchFinishedArgs(this.HasChanged()));
            }

            // OS Automation
            if (parent.AutomationHandler != null && parent.Photo != null)
            {
                // The metadata source is chosen in order: the input processor's median photo, then
                // the output processor's input, then the parent's previous photo. When none
                // applies, the current value is kept.
                if (parent.InputProcessor != null && parent.InputProcessor.InputPhoto != null && parent.InputProcessor.InputPhoto.FileName != null)
                {
                    parent.Photo.SourceImageFileForMetaData = parent.InputProcessor.MedianPhoto.FileName;
                }
                else if (parent.OutputProcessor != null && parent.OutputProcessor.InputPhoto != null)
                {
                    parent.Photo.SourceImageFileForMetaData = parent.OutputProcessor.InputPhoto.SourceImageFileForMetaData;
                }
                else if (parent.HasPreviousImage)
                {
                    parent.Photo.SourceImageFileForMetaData = parent.PreviousPhoto.FileName;
                }

                // When this handler is called with null event arguments for the one plugin import
                // type tested here, automation gets CANCEL instead of an auto-save.
                if (!(e == null && parent.PluginImportType == EPluginImportType.LightroomDirectTemp))
                {
                    parent.AutomationHandler.AutoSaveFile(parent, ControllerName, delegate
                    {
                        parent.SetLabel();
                        parent.IsModified = false;

                        // The parent closes after saving unless the CloseOnSave property is absent
                        // or is exactly "false".
                        if (parent.AutomationHandler.HasProperty("CloseOnSave") && parent.AutomationHandler.Property("CloseOnSave") != "false")
                        {
                            parent.Close();
                        }
                    }
                    );
                }
                else
                {
                    parent.AutomationHandler.EventOccurred(this, new AutomationEventArgs(ControllerName, "CANCEL"));
                }
            }

            // Dispose runs here on every path that gets past the isClosing check, including
            // automation saves.
            this.Dispose();
        }

        // returns true if any of the processes differs from its default settings
        private bool HasChanged()
        {
            // Checks process indices 0, 1 and 2 on the form; any one not at its default counts as
            // a change.
            return !postProcessForm.IsProcessDefault(0) || !postProcessForm.IsProcessDefault(1) || !postProcessForm.IsProcessDefault(2);
        }

        // Event handler when value in post processing form changed
        private void PostProcessSettingsChanged(object sender, PostProcessAdjustments.PostProcessSettingsChangedArgs args)
        {
            // to prevent background processing while a preview is still being processed
            if (this.isProcessing)
            {
                // A change that arrives while a preview is rendering is dropped here. The
                // follow-up render that an asynchronous preview requests picks up the form's
                // latest settings.
                return;
            }
            
            Thread newThread = new Thread(new ThreadStart(delegate { this.Process(false, false); }));
            newThread.Start();
        }

        /// <summary>
        /// Handles continuous changes, such as trackbar drags; the true second argument lets
        /// ProcessImpl skip the render when the single render slot is busy.
        /// </summary>
        private void PostProcessSettingsChanging(object sender, PostProcessAdjustments.PostProcessSettingsChangedArgs args)
        {
            if (this.isProcessing)
            {
                // Update one more time when trackbar's mouse up-ed.
                if (!args.isChanging)
                {
                    // A release event that arrives during a render sets the follow-up flag, so the
                    // final value is drawn once the current render completes.
                    this.additionalRefreshRequested = true;
                }
                return;
            }

            Thread newThread = new Thread(new ThreadStart(delegate { this.Process(false, true); }));
            newThread.Start();
        }

        private void HandleCropRatioChanged(object sender, EventArgs e)
        {
            // Passes the form's chosen aspect ratio to the crop selection.
            this.cropHandler.SetRatio(this.postProcessForm.CropRatio);
        }

        /// <summary>
        /// Crops the parent photo from the working buffer at 8 bits, takes the uncropped snapshot
        /// before the first crop, crops originalPhoto with the same rectangle, then rebuilds the
        /// working image and restarts crop mode.
        /// </summary>
        private void HandleApplyCropButtonClicked2(object sender, EventArgs e)
        {
            if (!this.cropHandler.CanCrop)
            {
                return;
            }

            this.parent.Photo.ImageBuffer = this.imageBuffer.GetNewRef();
            this.parent.Photo.BitsPerSample = 8;

            PhotoImage workPhoto = this.parent.Photo;

            workPhoto.ImageBuffer = this.parent.Photo.ImageBuffer.GetNewRef();

            if (!this.cropHandler.IsCropped)
            {
                if (this.uncroppedPhoto != null)
                {
                    this.uncroppedPhoto.Dispose();
                }

                this.uncroppedPhoto = new PhotoImage(this.originalPhoto);
                this.uncroppedPhoto.ImageBuffer = MemoryManager.ClonePBuffer(this.originalPhoto.ImageBuffer);
            }

            bool ifChanged = this.HasChanged();
            this.cropHandler.DoCrop(workPhoto, !ifChanged);

            this.origWidth = workPhoto.Width;
            this.origHeight = workPhoto.Height;
            this.currWidth = workPhoto.Width;
            this.currHeight = workPhoto.Height;

            this.cropHandler.CropImage(this.originalPhoto.GetNewRef(), this.cropHandler.CropRectangle);

            // final up-to-date source image should be sent to Exit()
            this.ExitFromStraightening();

            this.cropHandler.StopCropMode();
            this.cropHandler.StartCropMode();

            this.postProcessForm.SetCurrentSettings();
        }

        /// <summary>
        /// Crops originalPhoto with the current selection, then rebuilds the working image from it
        /// through ExitFromStraightening. Crop mode and the form's settings are refreshed only
        /// after that background run succeeds.
        /// </summary>
        private void HandleApplyCropButtonClicked(object sender, EventArgs e)
        {
            if (!this.cropHandler.CanCrop)
            {
                return;
            }

            // The snapshot is taken only before the first crop, so later crops keep it and undo
            // returns to the image as it was before any crop.
            if (!this.cropHandler.IsCropped)
            {
                if (this.uncroppedPhoto != null)
                {
                    this.uncroppedPhoto.Dispose();
                }

                this.uncroppedPhoto = new PhotoImage(this.originalPhoto);
                this.uncroppedPhoto.ImageBuffer = MemoryManager.ClonePBuffer(this.originalPhoto.ImageBuffer);
            }

            // DoCrop changes originalPhoto's size, which the next lines read back into both size
            // pairs.
            this.cropHandler.DoCrop(this.originalPhoto, false);

            this.origWidth = this.currWidth = this.originalPhoto.Width;
            this.origHeight = this.currHeight = this.originalPhoto.Height;

            // final up-to-date source image should be sent to Exit()
            this.ExitFromStraightening(delegate
            {
                this.cropHandler.StopCropMode();
                this.cropHandler.StartCropMode();

                // post processings should be kept progressing with current adjusted parameter(s)
                this.postProcessForm.SetCurrentSettings();
            });
        }
        /// <summary>
        /// Undo swaps originalPhoto back to a reference to the pre-crop snapshot and rebuilds the
        /// working image. Crop mode is restarted only while the crop tab is still selected.
        /// </summary>
        private void HandleUndoCropButtonClicked(object sender, EventArgs e)
        {
            if (this.cropHandler.CanUndo)
            {
                this.cropHandler.UndoCrop();

                // The cropped original is released before being replaced; uncroppedPhoto stays
                // set, so a later undo can restore it again.
                this.originalPhoto.Dispose();
                this.originalPhoto = this.uncroppedPhoto.GetNewRef();
                this.origWidth = this.originalPhoto.Width;
                this.origHeight = this.originalPhoto.Height;

                // final up-to-date source image should be sent to Exit()
                this.ExitFromStraightening();

                this.cropHandler.StopCropMode();
                this.parent.SetOriginalZoom();

                if (postProcessForm.CurrentProcessType == PostProcessAdjustments.EProcessType.Crop)
                {
                    this.cropHandler.StartCropMode();
                    postProcessForm.SetCurrentSettings();
                }
            }
        }


        /// <summary>
        /// Asynchronous variant: the preview path starts the processor with PreviewAdjustments as
        /// its callback, but this call still blocks until previewRefreshDone is set. Final renders
        /// ignore the flag.
        /// </summary>
        private void Process(bool isFinal, bool areSettingsChanging)
        {
            ProcessImpl(isFinal, areSettingsChanging, false);
        }

        /// <summary>
        /// Synchronous variant: the processor runs on the calling thread and PreviewAdjustments is
        /// called directly with the result.
        /// </summary>
        private void ProcessSync(bool isFinal, bool areSettingChanging)
        {
            ProcessImpl(isFinal, areSettingChanging, true);
        }

        /// <summary>
        /// isProcessing is read from UI event handlers while workers write it;
        /// previewUpdatesRunning counts callers inside the preview path and is guarded by
        /// previewUpdateSharedObj; the semaphore allows one render at a time.
        /// </summary>
        volatile bool isProcessing;
        int previewUpdatesRunning;
        object previewUpdateSharedObj = new object();
        Semaphore previewUpdateSemaphore = new Semaphore(1, 1);
        AutoResetEvent previewRefreshDone = new AutoResetEvent(false);

        private void ProcessImpl(bool isFinal, bool areSettingsChanging, bool synchronous)
        {
            // Previews clone imageBuffer and render with the form's settings. The final render
            // either re-renders the full-size source or, for 8-bit outside straightening, keeps
            // the last preview.
            PostProcessSettings currentSettings = postProcessForm.CurrentSettings;

            // Preview Rendering...
            if (!isFinal)
            {
                // Perspective and rotation are not applied to the preview outside straightening mode
                if (!this.straighteningMode)
                {
                    // A separate settings object is filled and then has its geometry zeroed, so
                    // the form's own settings object is not modified.
                    PostProcessSettings tcSet = new PostProcessSettings();
                    tcSet.ApplySettings(currentSettings);
                    currentSettings = tcSet;
                    currentSettings.VerticalPerspective = 0;
                    currentSettings.HorizontalPerspective = 0;
                    currentSettings.Rotation = 0;
                }

                // Disable closing the form until the final processing is completed
                this.postProcessForm.SetAllowClose(false);

                lock (previewUpdateSharedObj)
                {
                    previewUpdatesRunning++;
                }
                // Every asynchronous preview requests one follow-up render, which the completion
                // handler runs and then clears, so the latest settings are drawn even when events
                // were dropped.
                additionalRefreshRequested = !synchronous;

                // Example: with one render running, a committed change makes the count 2 and waits
                // for the slot, so it is drawn next. A drag update, or a third caller, tries
                // without waiting and gives up when the slot is taken.
                if (previewUpdatesRunning == 2 && !areSettingsChanging)
                {
                    // Just wait and handle the next update
                    previewUpdateSemaphore.WaitOne();
                }
                else if (!previewUpdateSemaphore.WaitOne(0, false))
                {
                    // Skip processing this update, if this update is the mouse-curve-release update, then we will have
                    // more than MAX processings at once, but this will clear out as they fall through below due to the
                    // additionalRefreshRequested = false above
                    lock (previewUpdateSharedObj)
                    {
                        previewUpdatesRunning--;
                    }

                    return;
                }

                // The busy flag is set only after the slot is acquired; the changed handlers drop
                // or defer events while it is true.
                isProcessing = true;

                // The processor writes into photoForProcessing, so each preview works on a fresh
                // clone and imageBuffer stays the unmodified base.
                PBuffer localImageBuffer = MemoryManager.ClonePBuffer(imageBuffer);
                photoForProcessing.ImageBuffer = localImageBuffer;
                photoForProcessing.Width = this.currWidth;
                photoForProcessing.Height = this.currHeight;

                PostProcessSettings currentSettingsRef = currentSettings;
                postProcessor.CurrentSettings = currentSettingsRef;
                // The curve is taken from the form at render time, so it matches the settings
                // captured above.
                postProcessor.CurrentSettings.Lut16 = this.postProcessForm.CurveLut;
                postProcessor.InputPhoto = photoForProcessing;
                postProcessor.IsIntegre = false;
                postProcessor.LoadImagesRequired = false;
                postProcessor.IsPreview = true;
                postProcessor.DisposeInput = false;
                postProcessor.DisposeOutput = false;

                if (synchronous)
                {
                    EProcessDoneState res = postProcessor.ExecuteProcess() ? EProcessDoneState.Finished : EProcessDoneState.Abrupt;
                    this.PreviewAdjustments(postProcessor, res);
                }
                else
                {
                    postProcessor.StartProcess(new ProcessingDoneHandler(PreviewAdjustments));
                }

                // Marks that at least one preview ran; the 16-bit final render runs only when this
                // is true.
                changed = true;

                // Blocks until the completion handler signals, then resets the event for the next
                // preview.
                previewRefreshDone.WaitOne();
                previewRefreshDone.Reset();

                return;
            }

            // ...Preview Rendering

            // Final Rendering...

            // For straightening mode 8 bit
            if (!is16bit && this.straighteningMode)
            {
                // get original photo and initial size and process
                photoForProcessing.ImageBuffer = this.originalPhoto.ImageBuffer.GetNewRef();
                photoForProcessing.Width = this.origWidth;
                photoForProcessing.Height = this.origHeight;

                postProcessor.IsPreview = false;

                postProcessor.SetHslMap(null);

                postProcessor.InputPhoto = photoForProcessing;

                // processing is same as Exit()
                postProcessor.ExecuteProcess();

                // setting parent's stuff(front end)
                this.parent.Photo.ImageBuffer = photoForProcessing.ImageBuffer.GetNewRef();
                parent.Photo.Width = photoForProcessing.Width;
                parent.Photo.Height = photoForProcessing.Height;

                // Repainting is suspended while the zoom resets to the new full size, then the
                // parent is refreshed on the UI thread.
                SetRedraw(this.parent.DisplayImage, false);
                parent.SetOriginalZoom();
                SetRedraw(this.parent.DisplayImage, true);

                parent.DisplayImage.Invoke((MethodInvoker)delegate
                    {
                        this.parent.Refresh();
                    }
                );
            }
            // for 16 bit final rendering
            else if (is16bit && changed)
            {
                photoForProcessing.Dispose();

                // imageBuffer16 holds the input as loaded, so the description comes from the
                // pre-crop snapshot when one exists and the crop rectangle is applied afterwards.
                PhotoImage backup = new PhotoImage(this.uncroppedPhoto ?? this.originalPhoto);

                backup.BitsPerSample = 16;

                backup.ImageBuffer = MemoryManager.ClonePBuffer(this.imageBuffer16);

                if (cropHandler.IsCropped)
                {
                    cropHandler.CropImage(backup, cropHandler.CropRectangle);
                }

                photoForProcessing = backup;

                PostProcessSettings newSettings = new PostProcessSettings();
                newSettings.SetDefault();

                postProcessor.IsPreview = false;

                postProcessor.SetHslMap(null);

                postProcessor.InputPhoto = photoForProcessing;

                // The 16-bit render uses the form's full settings, including perspective and
                // rotation, with its curve LUT.
                postProcessor.CurrentSettings = this.postProcessForm.CurrentSettings;
                postProcessor.CurrentSettings.Lut16 = this.postProcessForm.CurveLut;

                postProcessor.ExecuteProcess();

                this.parent.Photo.ImageBuffer = photoForProcessing.ImageBuffer.GetNewRef();
                this.parent.Photo.Width = photoForProcessing.Width;
                this.parent.Photo.Height = photoForProcessing.Height;
                // The parent is marked 16-bit again because previews had set it to 8.
                this.parent.Photo.BitsPerSample = 16;

                SetRedraw(parent.DisplayImage, false);
                this.parent.SetOriginalZoom();
                SetRedraw(parent.DisplayImage, true);

                parent.DisplayImage.Invoke((MethodInvoker)delegate
                {
                    parent.Refresh();
                }
                );
            }
            // ...Final Rendering
        }

        bool additionalRefreshRequested;
        bool changed;

        /// <summary>
        /// Completion callback for previews. It frees the render slot and wakes the waiting caller,
        /// copies the output into the parent under a lock, and then either runs the follow-up
        /// render or re-enables closing.
        /// </summary>
        public void PreviewAdjustments(IProcess process, EProcessDoneState state)
        {
            try
            {
                // On failure the semaphore and busy state are released and closing is re-enabled;
                // the event is still set so the waiting thread does not hang.
                if (state != EProcessDoneState.Finished)
                {
                    previewUpdateSemaphore.Release();
                    lock (previewUpdateSharedObj)
                    {
                        previewUpdatesRunning--;
                    }
                    isProcessing = false;
                    additionalRefreshRequested = false;
                    postProcessForm.SetAllowClose(true);
                    previewRefreshDone.Set();
                    // The exception is caught below and reported through the crash dialog after
                    // every shared counter and flag has been restored.
                    throw new QuarevelException(String.Format("Error building preview:\n {0}\n", (process as PhotoProcessor).LastException.ToString()));
                }

                // The slot and the event are released before the copy, so the waiting caller and
                // the next render can proceed while the display updates.
                previewUpdateSemaphore.Release();
                previewRefreshDone.Set();
                lock (previewUpdateSharedObj)
                {
                    previewUpdatesRunning--;
                }

                lock (this)
                {
                    // Set the zoom only if the image size has changed
                    bool resetZoom = parent.Photo.Width != photoForProcessing.Width || parent.Photo.Height != photoForProcessing.Height;

                    // Post process preview
                    parent.Photo.BitsPerSample = 8;
                    parent.Photo.ImageBuffer = photoForProcessing.ImageBuffer.GetNewRef();
                    parent.Photo.Width = photoForProcessing.Width;
                    parent.Photo.Height = photoForProcessing.Height;

                    if (resetZoom)
                    {
                        SetRedraw(parent.DisplayImage, false);
                        parent.SetOriginalZoom();
                        SetRedraw(parent.DisplayImage, true);
                    }

                    parent.DisplayImage.Invoke((MethodInvoker)delegate
                    {
                        parent.DisplayImage.Refresh(true);
                    });

                    isProcessing = false;

                    // Check if we need to go through again
                    if (additionalRefreshRequested)
                    {
                        // The follow-up runs in this callback's context and blocks until its own
                        // completion, then the flag is cleared.
                        Process(false, false);
                        additionalRefreshRequested = false;
                    }
                    else
                    {
                        // Enable close again
                        postProcessForm.SetAllowClose(true);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in this callback, including the rethrown preview error, is traced
                // and shown as a crash message instead of propagating into the processor.
                MiscUtils.TraceMsg("Got Crash Exception in Tone Mapping controller:\n{0}", ex);
                MainForm.ShowCrashErrorMessage(ex.ToString());
            }
        }

        protected void OnAutomationEventOccurred(AutomationEventArgs args)
        {
            if (parent.AutomationHandler != null)
            {
                parent.AutomationHandler.EventOccurred(this, args);
            }
        }

        /// <summary>
        /// Import temp files are removed only when the automation handler does not use shared
        /// memory; CANCEL is reported either way.
        /// </summary>
        private void ControllerCancelled()
        {
            // clean up the folder
            if (parent.AutomationHandler != null && !parent.AutomationHandler.UseSharedMemory)
            {
                FileUtils.CleanImportTempFolder(parent.AutomationHandler.SourceFiles);
            }

            OnAutomationEventOccurred(new AutomationEventArgs(ControllerName, "CANCEL"));
        }

        public void Dispose()
        {
            // Unhooks from the parent first so later parent events no longer reach this released
            // controller.
            parent.FormClosing -= DisplayableFormClosing;
            this.parent.PrepareToSaveBeforeClosing -= this.PrepareToSaveBeforeClosing;
            this.parent.SaveBeforeClosingCancelled -= this.SaveBeforeClosingCancelled;

            if (this.postProcessor != null)
            {
                // Setting both flags makes the processor's Dispose also release its input and
                // output images.
                postProcessor.DisposeInput = postProcessor.DisposeOutput = true;

                // The processor's generation is read before it is released, so the collection that
                // follows can target that generation.
                int gen = GC.GetGeneration(this.postProcessor);
                this.postProcessor.Dispose();
                this.postProcessor = null;
                GC.Collect(gen);
            }

            if (this.photoForProcessing != null)
            {
                this.photoForProcessing.Dispose();
                this.photoForProcessing = null;
            }

            if (this.imageBuffer != null)
            {
                this.imageBuffer.Dispose();
                this.imageBuffer = null;
            }

            if (this.imageBuffer16 != null)
            {
                this.imageBuffer16.Dispose();
                this.imageBuffer16 = null;
            }

            if (this.originalPhoto != null)
            {
                this.originalPhoto.Dispose();
                this.originalPhoto = null;
            }

            if (this.uncroppedPhoto != null)
            {
                this.uncroppedPhoto.Dispose();
                this.uncroppedPhoto = null;
            }

            // Collect, wait for finalizers, then collect again, so that objects released by
            // finalizers are reclaimed too.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();

            if (ControllerDisposed != null)
            {
                ControllerDisposed(this, null);
            }
        }

        public void RestoreSourceImage()
        {
            // In 16-bit mode the parent gets the input buffer back, cropped when a crop was
            // applied; its size is taken from originalPhoto.
            if (is16bit)
            {
                // A crop applied to originalPhoto was never applied to imageBuffer16, so the same
                // rectangle is applied to a temporary copy, which is disposed after the parent
                // takes its own reference.
                if (cropHandler.IsCropped)
                {
                    PhotoImage source16 = new PhotoImage(this.uncroppedPhoto ?? this.originalPhoto);
                    source16.BitsPerSample = 16;
                    source16.ImageBuffer = MemoryManager.ClonePBuffer(imageBuffer16);
                    cropHandler.CropImage(source16, cropHandler.CropRectangle);
                    parent.Photo.ImageBuffer = source16.ImageBuffer.GetNewRef();
                    source16.Dispose();
                }
                else
                {
                    parent.Photo.ImageBuffer = imageBuffer16.GetNewRef();
                }
                parent.Photo.BitsPerSample = 16;
            }
            else
            {
                // For 8-bit input the parent gets the current originalPhoto, which includes any
                // applied crop but no adjustments.
                parent.Photo.ImageBuffer = originalPhoto.ImageBuffer.GetNewRef();
            }
            parent.Photo.Width = originalPhoto.Width;
            parent.Photo.Height = originalPhoto.Height;
        }

        public void UpdateInputImageForProcess(bool isStartUp)
        {
            this.UpdateInputImageForProcess(isStartUp, null, false);
        }

        /// <summary>
        /// Rebuilds every working buffer from the parent's current photo and resets both size
        /// pairs. Unless called at startup, it then re-applies straightening or geometry and starts
        /// a preview. A non-null originalImage becomes originalPhoto instead of a copy of the 8-bit
        /// buffer.
        /// </summary>
        public void UpdateInputImageForProcess(bool isStartUp, PhotoImage originalImage, bool forcePerspective)
        {
            PhotoImage photo = parent.Photo;

            int width = photo.Width;
            int height = photo.Height;

            int origBitsPerSample = photo.BitsPerSample;
            int samples = photo.SamplesPerPixel;

            // rowSize counts samples per row. Example: 16-bit RGB, 1000 pixels wide, with 6000
            // bytes per row gives 6000 / 2 = 3000, so the 8-bit copy needs height × 3000 bytes.
            int rowSize = photo.BytesPerRow / (origBitsPerSample >> 3);
            long bufferSize = (long) height * rowSize;


            if (photoForProcessing != null)
            {
                photoForProcessing.Dispose();
            }

            // The processing photo copies the parent's description but is set to 8 bits per
            // sample, because all previews run on the 8-bit buffer.
            photoForProcessing = new PhotoImage(photo);

            // These 3 attributes are required by the processor classes
            photoForProcessing.FileName = photo.FileName;
            photoForProcessing.IccProfile = photo.IccProfile;
            photoForProcessing.ProfileLen = photo.ProfileLen;

            photoForProcessing.BitsPerSample = 8;

            // At startup there is no HSL map from an earlier run to clear.
            if (!isStartUp)
            {
                postProcessor.SetHslMap(null);
            }

            this.origWidth = photo.Width;
            this.origHeight = photo.Height;
            this.currWidth = photo.Width;
            this.currHeight = photo.Height;

            try
            {
                if (origBitsPerSample == 8)
                {
                    // imageBuffer is always an 8bit image
                    if (this.imageBuffer != null)
                    {
                        this.imageBuffer.Dispose();
                    }

                    this.imageBuffer = MemoryManager.ClonePBuffer(photo.ImageBuffer);
                }
                else if (origBitsPerSample == 16)
                {
                    // imageBuffer is always an 8bit image
                    if (this.imageBuffer != null)
                    {
                        this.imageBuffer.Dispose();
                    }

                    this.imageBuffer = MemoryManager.AllocMem(bufferSize);

                    // Converts the 16-bit input to 8 bits into the new working buffer, using width
                    // × samples × 2 as the source row length.
                    InteropPM.from16to8copy(width, height, samples, width * samples * 2, photo.ImageBuffer, 0, this.imageBuffer, 0);
                    is16bit = true;

                    // imageBuffer16 is exact input image given
                    if (this.imageBuffer16 != null)
                    {
                        this.imageBuffer16.Dispose();
                    }

                    // The exact 16-bit input is kept for the final render and for
                    // RestoreSourceImage.
                    this.imageBuffer16 = MemoryManager.ClonePBuffer(photo.ImageBuffer);
                }

                if (originalPhoto != null)
                {
                    originalPhoto.Dispose();
                }

                // Without a supplied image, originalPhoto becomes a deep copy of the 8-bit working
                // buffer, so later changes to imageBuffer do not reach it.
                if (originalImage == null)
                {
                    originalPhoto = new PhotoImage(photoForProcessing);
                    originalPhoto.ImageBuffer = MemoryManager.ClonePBuffer(this.imageBuffer);
                }
                else
                {
                    originalPhoto = originalImage.GetNewRef();
                }
            }
            catch (Exception ex)
            {
                // On failure the user is told, the adjustments form closes and both working
                // buffers are released before returning.
                MessageBox.Show(string.Format(LocalText.TextMsgErrShowFinishingTouch, ex.Message));
                postProcessForm.Close();

                if (this.imageBuffer != null)
                {
                    this.imageBuffer.Dispose();
                    this.imageBuffer = null;
                }

                if (this.imageBuffer16 != null)
                {
                    this.imageBuffer16.Dispose();
                    this.imageBuffer16 = null;
                }

                return;
            }

            if (this.imageBuffer != null)
            {
                photoForProcessing.ImageBuffer = this.imageBuffer.GetNewRef();
            }

            // After startup, straightening mode downsizes the image. Otherwise any non-zero
            // perspective or rotation is baked into the working buffer once, because
            // non-straightening previews zero the geometry.
            if (!isStartUp)
            {
                if (straighteningMode)
                {
                    this.SetImageForStraightening();
                }
                // apply the current perspective and rotation settings to the working image
                else if (postProcessForm.CurrentSettings.HorizontalPerspective != 0 || postProcessForm.CurrentSettings.VerticalPerspective != 0 || postProcessForm.CurrentSettings.Rotation != 0)
                {
                    PBuffer buffer = MemoryManager.ClonePBuffer(imageBuffer);

                    photoForProcessing.ImageBuffer = buffer;
                    photoForProcessing.Width = currWidth;
                    photoForProcessing.Height = currHeight;

                    PostProcessSettings currentSettingsRef = new PostProcessSettings();
                    currentSettingsRef.SetDefault();

                    currentSettingsRef.HorizontalPerspective = this.postProcessForm.CurrentSettings.HorizontalPerspective;
                    currentSettingsRef.VerticalPerspective = this.postProcessForm.CurrentSettings.VerticalPerspective;
                    currentSettingsRef.Rotation = this.postProcessForm.CurrentSettings.Rotation;
                    postProcessor.CurrentSettings = currentSettingsRef;

                    postProcessor.InputPhoto = photoForProcessing;
                    // The curve table from GetIdentityLUT keeps the form's tone curve out of the
                    // working buffer, since previews apply it again.
                    postProcessor.CurrentSettings.Lut16 = this.GetIdentityLUT();
                    postProcessor.IsIntegre = false;
                    postProcessor.LoadImagesRequired = false;
                    postProcessor.IsPreview = true;
                    postProcessor.DisposeInput = false;
                    postProcessor.DisposeOutput = false;

                    postProcessor.ExecuteProcess();

                    // The result of ExecuteProcess is not checked; the parent and the working
                    // buffer take the processed output size either way.
                    parent.Photo.Width = photoForProcessing.Width;
                    parent.Photo.Height = photoForProcessing.Height;

                    if (this.imageBuffer != null)
                    {
                        this.imageBuffer.Dispose();
                    }

                    this.imageBuffer = photoForProcessing.ImageBuffer.GetNewRef();

                    currWidth = photoForProcessing.Width;
                    currHeight = photoForProcessing.Height;
                }

                // Starts a preview of the rebuilt working image with the form's current settings.
                this.Process(false, false);
            }
        }
    }
}
