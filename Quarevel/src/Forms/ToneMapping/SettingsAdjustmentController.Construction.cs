/*
 * Builds the tone-mapping session around one input image and then reacts to brush and lasso edits
 * made in its preview. The constructor picks a preview size ratio from the image dimensions and
 * stored settings, and chooses a starting method and plugin import type. It then creates the
 * settings, preview, preset-thumbnail, histogram, crop and brush-tool forms and subscribes to
 * their events. It renders the first preview and blocks until initialPreviewRefreshDone is
 * signalled, then finishes layout and clears isStartUp. The selection handlers share one pattern:
 * mark settings as changed, hand the cached core rendered map back to the active processor, set
 * photoReplaced and call ToneMapPreview again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using AldeFen;
using Imaging = AldeFen;
using AldeFen.Processing;
using Quarevel.Forms;
using Quarevel.Misc;

namespace Quarevel.Forms.ToneMapping
{
    public partial class SettingsAdjustmentController : QuarevelController, IDisposable
    {
        /// <summary>
        /// Deferred preview-form resize. The ZoomFactorChanged handler enables it after startup,
        /// and its Tick handler turns it off again after one resize.
        /// </summary>
        System.Windows.Forms.Timer setPreviewSizeTimer = new System.Windows.Forms.Timer();

        private Size previewFormMinSize = Size.Empty;
        /// <summary>
        /// Zoom fraction of the preview. The constructor seeds it from stored settings, clamped to
        /// 0.5–1.5, and ZoomFactorChanged overwrites it with the form's zoom factor.
        /// </summary>
        private float previewFactor = 1f;
        private bool presetsDocked = true;
        private SettingsDockType settingsDockType = SettingsDockType.Left;

        private readonly EToneMappingMethod[] ToneMappingMethods = new EToneMappingMethod[] { EToneMappingMethod.DetailsEnhancer, EToneMappingMethod.ToneCompressor, EToneMappingMethod.ToneBalancer, EToneMappingMethod.ContrastOptimizer };
        /// <summary>
        /// Not readonly because the constructor can replace it with a filtered copy.
        /// </summary>
        private EBlendingType[] ExposureFusionMethods = new EBlendingType[] { EBlendingType.Adjust, EBlendingType.Realistic, EBlendingType.Intensive, EBlendingType.Average, EBlendingType.TwoImages };

        bool allowGUIcalls = true;
        bool changingValuesFinished = true;


        Size previousFitSize = Size.Empty;
        Size previousPreviewSize = Size.Empty;
        Size prevPreviewSize = Size.Empty;
        bool firstTime = true;

        /// <summary>
        /// Auto-reset and initially unsignalled, so each Set releases a single WaitOne.
        /// </summary>
        AutoResetEvent previewRefreshDone = new AutoResetEvent(false);
        /// <summary>
        /// Manual-reset and initially signalled, so waits pass until something resets it.
        /// </summary>
        ManualResetEvent previewFullyDisplayed = new ManualResetEvent(true);
        /// <summary>
        /// The constructor waits on it once and then closes it and sets it to null, so after
        /// construction this field is null.
        /// </summary>
        AutoResetEvent initialPreviewRefreshDone = new AutoResetEvent(false);
        Size defaultDimension = Size.Empty;
        Size initPreviewDimension = Size.Empty;
        Size previewFormInitSize = Size.Empty;

        Size prevContrastOptimizerSize = Size.Empty;

        /// <summary>
        /// Initial and maximum count of one, so a single holder at a time.
        /// </summary>
        Semaphore previewUpdateSemaphore = new Semaphore(1, 1);
        object previewUpdateSharedObj = new object();

        SizeF ratio2PreviousImage = new SizeF(1f, 1f);

        Size fitSize = Size.Empty;

        /// <summary>
        /// Manual-reset and initially unsignalled.
        /// </summary>
        ManualResetEvent smoothImageCalculationDone = new ManualResetEvent(false);
        EProcessDoneState curState = EProcessDoneState.PreviewDone;

        Dictionary<int, Imaging.Processing.Settings.SharedProcessingSettings> previousHdrProcessingSettings = new Dictionary<int, Imaging.Processing.Settings.SharedProcessingSettings>();
        /// <summary>
        /// Starts at -1, the same value the automation handler uses to mean no processing method
        /// given.
        /// </summary>
        private int prevMethodNumber = -1;

        /// <summary>
        /// Construction order matters. Forms must exist before their events are wired, and the
        /// first preview must be rendered and awaited before the photo, zoom limits and crop
        /// rectangle are set on the preview form.
        /// </summary>
        public SettingsAdjustmentController(DisplayableImageForm hdrParent, Forms.Utils.AutomationClientHandler automationHandler, Imaging.Processing.MultiBracketController mbCtrl)
        {
            // Stays true until near the end of the constructor, so zoom changes raised during
            // setup do not start the resize timer.
            isStartUp = true;
            parent = hdrParent;
            this.automationHandler = automationHandler;
            BracketController = mbCtrl;
            generator = parent.InputProcessor;
            // With RAW plus fusion there is no real input generator; otherwise it is the parent's
            // input processor.
            if (IsRAWWithFusion)
            {
                RealInputGenerator = null;
            }
            else
            {
                RealInputGenerator = generator;
            }
            // These three conditions also yield EBlendingAllowed.NoAlignments below; in them
            // Smooth is removed from the fusion choices.
            if (this.IsRAWWithFusion || this.ProcessAsBatch || RegistryAccess.IsPhotogrammetryMode)
            {
                ExposureFusionMethods = Array.FindAll(ExposureFusionMethods, new Predicate<EBlendingType>(x => x != EBlendingType.Smooth));
            }
            curRatioToOriginal = 1f;
            PreviewSizeGetter getPreviewSizeDele = GetPreviewSize;

            // Fit-to-window gives 1; otherwise the stored percent is divided by 100. For example,
            // 200 gives 2, which is clamped to 1.5, and 30 gives 0.3, which is raised to 0.5.
            this.previewFactor = (RegistryAccess.PreviewSizeFitToWindow ? 1f : (RegistryAccess.ToneMappingLandscapePreviewZoomPercent / 100f));
            if (this.previewFactor < 0.5f)
            {
                this.previewFactor = 0.5f;
            }
            if (this.previewFactor > 1.5f)
            {
                this.previewFactor = 1.5f;
            }
            // The larger side of the model image drives the preview size type and the minimum
            // ratio below.
            int biggerDim = (modelImage.Width >= modelImage.Height ? modelImage.Width : modelImage.Height);
            // The Low check runs after the large-file downgrade, so a small image ends up Low
            // regardless. An image under 2048 on its longer side cannot stay Large.
            if (IsLargeFileProcess && previewSizeType == EToneMappingPreviewSizeType.Large)
            {
                previewSizeType = EToneMappingPreviewSizeType.Regular;
            }
            if (biggerDim < QVDIM2)
            {
                previewSizeType = EToneMappingPreviewSizeType.Low;
            }
            else if (biggerDim < 2048 && previewSizeType == EToneMappingPreviewSizeType.Large)
            {
                previewSizeType = EToneMappingPreviewSizeType.Regular;
            }
            int level = QuarevelLib.LevelForTargetDim(QVDIM2, modelImage.Width, modelImage.Height);
            // 2 to the power of the level, e.g. level 2 gives ratio 4, so an image whose longer
            // side exceeds 1536 gets a minimum ratio of 16.
            int ratio = (int)Math.Pow(2, level);
            // Small images keep full resolution (ratio 1) up to 768 and half resolution (ratio 2)
            // up to 1536.
            if (biggerDim <= 768)
            {
                minRatioToOriginal = 1;
            }
            else if (biggerDim <= 1536)
            {
                minRatioToOriginal = 2;
            }
            else
            {
                minRatioToOriginal = ratio * 4;
            }
            previewImagesBuffers = new PBuffer[0];
            // Provisional value; it is replaced by SizeRatioForCurrentZoomLevel once the zoom
            // level is settled.
            curRatioToOriginal = minRatioToOriginal / convertSizeTypeToRatio(previewSizeType);
            InitMappers();
            orderedExposures = getOrderedExposures();

            // Fusion disallowed gives NotAllowed. Otherwise it is NoAlignments in RAW-with-fusion,
            // batch or photogrammetry mode, and Allowed in all other cases.
            EBlendingAllowed blendingAllowed = IsExposureFusionAllowed ? 
                (IsRAWWithFusion || ProcessAsBatch || RegistryAccess.IsPhotogrammetryMode ? EBlendingAllowed.NoAlignments : EBlendingAllowed.Allowed) : 
                EBlendingAllowed.NotAllowed;


            EPluginImportType pluginImportType = EPluginImportType.None;
            // CloseOnSave selects the plugin type: shared memory if UseSharedMemory is present,
            // else C1Edit or Photoshop depending on IsForC1.
            if (this.automationHandler != null && this.automationHandler.HasProperty("CloseOnSave"))
            {
                if (this.automationHandler.HasProperty("UseSharedMemory"))
                {
                    pluginImportType = EPluginImportType.PhotoflowSharedMemory;
                }
                else
                {
                    pluginImportType = this.automationHandler.IsForC1 ? EPluginImportType.C1Edit : EPluginImportType.Photoshop;
                }
            }
            // PresetOnly overrides whatever the CloseOnSave branch chose.
            if (this.automationHandler != null && this.automationHandler.PresetOnly)
            {
                pluginImportType = EPluginImportType.PluginBatch;
            }
            // In these two plugin modes, closing the tone-mapping window also closes the parent.
            if (pluginImportType == EPluginImportType.PhotoflowSharedMemory || pluginImportType == EPluginImportType.PluginBatch)
            {
                this.closeParentOnTMClose = true;
            }
            tmForm = new SettingsAdjustmentsForm(this, pluginImportType, blendingAllowed, thumbnailImages, modelImage.DocumentType);
            tmForm.ShowInTaskbar = false;
            parent.PluginImportType = pluginImportType;
            this.InitBlendingExposureItems(orderedExposures);
            // Method priority: the automation handler's method if it is not -1, then the last used
            // method when previous settings are reused, else Natural.
            int method ;
            if (this.automationHandler != null && this.automationHandler.ProcessingMethod != -1)
            {
                method = this.automationHandler.ProcessingMethod;
            }
            else
            {
                if (RegistryAccess.UsePreviousSettings)
                {
                    method = RegistryAccess.LastMethodUsed;
                }
                else
                {
                    method = (int)EToneMappingMethod.Natural;
                }
            }

            // dpp check for lr and -m for default method
            if (!IsExposureFusionAllowed && method >= (int)EBlendingType.Natural) {
                method = (int)EToneMappingMethod.Natural;
            }
            
            // no smooth check for lr and -a
            if(blendingAllowed == EBlendingAllowed.NoAlignments) {
                // This matches the removal of Smooth from ExposureFusionMethods under the same
                // conditions.
                if(method == (int)EBlendingType.Smooth) {
                    method = (int)EToneMappingMethod.Natural;
                }
            }
            // The method is set before the preset control is selected, so the selection reflects
            // the chosen method.
            this.tmForm.SetMethod(method);
            this.tmForm.SetSelectedPresetControl();
            this.tmForm.FileName = modelImage.ShortFileName;
            if (pluginImportType == EPluginImportType.PluginBatch)
            {
                RegistryAccess.ShowHistogram = false;
            }
            // In batch processing no histogram form is created, and histoForm stays null; later
            // code checks for that.
            if (!ProcessAsBatch)
            {
                this.histoForm = new Forms.Utils.Histograms.HistogramToneMappingForm(this.CurrentMapper, modelImage.IsVertical);
            }
            // Portrait images (taller than wide) disable the pano option.
            if (modelImage.Height > modelImage.Width)
                tmForm.SetIsPanoEnability(false);

            tmForm.RegisterSettingsChangedHook();
            tmForm.BrushModeEntered += BrushModeEntered;
            tmForm.BlendingOpacityChanged += BlendingOpacityChanged;
            tmForm.BlendingSelectedExposureChanged += BlendingExposureChanged;
            // The preview form gets its own reference to previewLdr, or null when there is none.
            previewForm = new PreviewForm(this, pluginImportType, parent, previewLdr == null ? null : previewLdr.GetNewRef(), previewSizeType,
                previewFactor, IsLargeFileProcess, getPreviewSizeDele);
            stickyPreviewSize = RegistryAccess.GetStickySize(previewForm.Name);
            previewForm.OrderedExposures = orderedExposures.ToArray();
            previewForm.FileName = modelImage.ShortFileName;
            previewForm.SourceGenerator = generator;
            previewForm.ShowInTaskbar = false;
            // Computed only while still empty: the model image size scaled proportionally into the
            // display control's size.
            if (this.defaultDimension.IsEmpty)
            {
                this.defaultDimension = modelImage.Size.GetProportionalSize(previewForm.DisplayImage.Size);
                this.initPreviewDimension = this.defaultDimension;
                SetMaxAndMinZoomLevels();
            }
            // In unified mode this is the main form's client position of screen origin. Otherwise
            // it is the settings form's right edge in client coordinates, at y 0. The rectangle is
            // the client area to the right of the settings form.
            Point point = RegistryAccess.IsUnifiedMode ? MainForm.Instance.PointToClient(new Point(0, 0)) : new Point(MainForm.Instance.PointToClient(new Point((tmForm.Bounds.Right), 0)).X, 0);
            Rectangle rectangle = new Rectangle(tmForm.Bounds.Right, 0, MainForm.Instance.RealClientSize.Width - point.X, MainForm.Instance.RealClientSize.Height - point.Y);
            presetForm = new PresetThumbnails(!this.IsExposureFusionAllowed, rectangle, this.tmForm.Bounds, 0, modelImage.DocumentType);

            int zoomLevel = RegistryAccess.ToneMappingPreviewZoomLevel;
            // Fit-to-window in unified mode takes the zoom level from CalculatePreviewFitSize and
            // discards the factor. Otherwise the stored level is clamped to the preview form's
            // range and kept in previewZoomLevel.
            if (RegistryAccess.PreviewSizeFitToWindow && RegistryAccess.IsUnifiedMode)
            {
                float fitZoomFactor ;
                this.CalculatePreviewFitSize(out zoomLevel, out fitZoomFactor);
            }
            else
            {
                if (zoomLevel > previewForm.MaximumZoomLevel)
                {
                    zoomLevel = previewForm.MaximumZoomLevel;
                }
                else if (zoomLevel < previewForm.MinimumZoomLevel)
                {
                    zoomLevel = previewForm.MinimumZoomLevel;
                }
                previewZoomLevel = zoomLevel;
            }
            // Recomputed now that the zoom level is known, before the preview is built with it.
            curRatioToOriginal = SizeRatioForCurrentZoomLevel();
            // Build, tone-map, then compute the magnet mask (skipped in batch).
            BuildPreview(true);
            ToneMapPreview(true, false);
            if (!ProcessAsBatch)
                CalculateMagnetMask();
            // Blocks the UI thread until the initial render signals the event. The event is then
            // disposed, so later signals must not rely on it.
            initialPreviewRefreshDone.WaitOne();
            initialPreviewRefreshDone.Close();
            initialPreviewRefreshDone = null;
            previewForm.DisplayRefresh = false;
            previewForm.EnableZoomButtons = true;
            previewForm.SetPhoto(previewLdr == null ? null : previewLdr.GetNewRef());
            // Called again now that the rendered photo is set on the preview form.
            SetMaxAndMinZoomLevels();
            previewForm.CropRectangle = new Rectangle(new Point(0, 0), CalculateCropSize());
            previewForm.DisplayImage.DrawingMode = ZaltaNix.DisplayableImageControl.EDrawingMode.Free;
            previewForm.DownsizeSourcePhotosForPreview(prevSize.Width, prevSize.Height, 1f);
            // When automation hides the main form, the forms are not attached to the window
            // manager.
            if (this.automationHandler != null && this.automationHandler.HideMainForm)
            {
                MainForm.Instance.Visible = false;
                MainForm.Instance.WindowState = FormWindowState.Maximized;
            }
            else
            {
                QuarevelWindowManager.AttachForm(tmForm);
                QuarevelWindowManager.AttachForm(previewForm);
            }
            previewForm.ImageSizeChanged += ResizePreview;
            previewForm.FitRequested += FitPreview;
            previewForm.NewSelectionAdded += NewBrushSelectionAdded;
            previewForm.LassoSelectionAdded += LassoSelectionAdded;
            previewForm.SelectiveAdjustmentApplied += SelectiveAdjustmentApplied;
            previewForm.BrushStrokeUndone += BrushStrokeUndone;
            previewForm.SelectionRemoved += BrushSelectionRemoved;
            previewForm.LassoRemoved += LassoSelectionRemoved;
            previewForm.StartSelection += PreviewFormStartSelection;
            previewForm.EndSelection += PreviewFormEndSelection;
            previewForm.SizeChanged += PreviewSizeChanged;
            MainForm.Instance.LocationChanged += MainFormLocationChanged;
            tmForm.Closing += TMClosing;
            previewForm.Closing += PreviewClosing;
            previewForm.Visible = false;
            crop100Form = new Crop100Form(modelImage);
            crop100Form.ShowInTaskbar = false;
            crop100Form.Owner = previewForm;
            previewForm.CropForm = crop100Form;
            previewForm.CropRegionChanged += PreviewFormCropRegionChanged;
            previewForm.RefreshOnDemandChanged += RefreshOnDemandChanged;
            previewForm.ShowOriginalChanged += ShowOriginalChanged;
            previewForm.SplitViewChanged += SplitViewChanged;
            brushToolForm = new BrushToolForm();
            brushToolForm.ShowInTaskbar = false;
            brushToolForm.Owner = previewForm;
            brushToolForm.FormClosing += BrushModeLeft;
            brushToolForm.BrushChanged += BrushChanged;
            brushToolForm.LassoChanged += LassoChanged;
            brushToolForm.LassoDistanceChanging += LassoDistanceChanging;
            brushToolForm.UndoSelection += UndoLastSelection;
            brushToolForm.AddNewSelection += AddNewSelection;
            brushToolForm.ClearAllSelections += ClearAllSelections;
            previewForm.DisplayImage.ManualScrollbarRefreshOnZoom = true;
            // Records the new zoom factor. After startup it enables the 250 ms timer, so the form
            // resize happens on a later tick instead of inside the zoom change.
            previewForm.ZoomFactorChanged += new System.ComponentModel.PropertyChangedEventHandler((Object sender, System.ComponentModel.PropertyChangedEventArgs args) =>
            {
                previewFactor = previewForm.ZoomFactor;
                setPreviewSizeTimer.Interval = 250;
                if (!isStartUp)
                {
                    setPreviewSizeTimer.Enabled = true;
                }
            });

            // Runs only if the controller is not disposed. It resizes the preview form for the
            // current photo and zoom, refreshes scrollbars, then stops the timer so one resize
            // follows each enable.
            setPreviewSizeTimer.Tick += ((Object sender, EventArgs evt) =>
            {
                if (!this.disposed)
                {
                    SetPreviewFormSize(previewForm.Photo, previewForm.ZoomFactor, true);
                    previewForm.DisplayImage.UpdateScrollbars();
                    setPreviewSizeTimer.Enabled = false;
                }
            });

            // The parent image window is hidden while the tone-mapping forms are open.
            parent.Visible = false;
            this.activated = false;
            this.previewActivated = false;
            tmForm.SettingsChanged += ToneMappingSettingsChanged;
            tmForm.SettingsChanging += ToneMappingSettingsChanging;
            tmForm.ToneMappingStarted += ToneMappingStarted;
            tmForm.ToneMappingStopped += ToneMappingStopped;
            tmForm.PreviousPreviewRequested += PreviousPreviewRequested;
            // Saving settings to a file refreshes the preset thumbnails so the new preset shows.
            tmForm.SettingsSaved += (fileName) =>
                {
                    this.presetForm.RefreshPresets();
                };
            tmForm.LocationChanged += SettingsFormLocationChanged;
            tmForm.WindowDragComplete += SettingsFormWindowDragComplete;
            tmForm.LocationInParent = new Point(0, 0);
            // In unified mode the form is shown fully transparent and later moved into the preview
            // by MoveFormsIntoPreview.
            if (RegistryAccess.IsUnifiedMode)
            {
                tmForm.Opacity = 0.0;
            }
            tmForm.Show();
            tmForm.SettingsSaving += presetForm.SettingsSaving;
            tmForm.SettingsSavingCancelled += presetForm.SettingsSavingCancelled;
            tmForm.SettingsPresetChanged += PresetControlSettingsChanged;
            // Both the settings form and the preset form route preset or method changes through
            // PresetOrMethodChanged, so either can prompt about discarding selections.
            tmForm.BeforePresetChanged += PresetOrMethodChanged;
            this.presetForm.AttachToParent();
            this.CalculateThumbnailsForPresets();
            this.presetForm.InitControls(this.presetMapper, this.presetBlender, this.presetBlenderSmall);
            presetForm.ShowInTaskbar = false;
            presetForm.Owner = previewForm;
            presetForm.SettingsChanged += PresetThumbnailSettingsChanged;
            presetForm.HorizontalPresetThumbnailsSizeChanged += PresetThumbnailHeightChanged;
            presetForm.ZoomClicked += PresetFormThumbnailsZoomClicked;
            presetForm.LocationChanged += PresetFormLocationChanged;
            presetForm.WindowDragComplete += PresetFormWindowDragComplete;
            presetForm.ThumbnailsSizeChanged += PresetFormThumbnailsSizeChanged;
            presetForm.PresetTabChanged += PresetFormPresetTabChanged;
            presetForm.PresetCategoryChanged += PresetCategoryChanged;
            presetForm.BeforePresetChanged += PresetOrMethodChanged;
            presetForm.FormClosing += PresetFormClosing;
            presetForm.Shown += PresetThumbnailsFormShown;
            MainForm.Instance.menuViewPresetThumbnails.Click += MenuItemViewPresetThumbnailsClick;
            MainForm.Instance.menuViewTogglePresets.Click += MenuViewTogglePresetClick;
            EPresetThumbOrientation pref = RegistryAccess.PresetThumbOrientation;

            {
                presetForm.IsOrientationSet = true;
                // Auto docks vertically for vertical photos or in unified mode. Portrait sets
                // presetsDockedVertically to false and Landscape sets it to true.
                // ToggleOrientationInitial runs only when the form's current orientation differs
                // from the wanted one.
                switch (pref)
                {
                    case EPresetThumbOrientation.Auto:
                        if (previewForm.DisplayImage.Photo.IsVertical || RegistryAccess.IsUnifiedMode)
                        {
                            this.presetsDockedVertically = true;
                            this.presetForm.IsOrientationSet = true;
                            if (!this.presetForm.IsVertical)
                            {
                                presetForm.ToggleOrientationInitial();
                            }
                        }
                        else
                        {
                            this.presetsDockedVertically = false;
                            this.presetForm.IsOrientationSet = true;
                            if (this.presetForm.IsVertical)
                            {
                                presetForm.ToggleOrientationInitial();
                            }
                        }
                        break;
                    case EPresetThumbOrientation.Portrait:
                        this.presetsDockedVertically = false;
                        this.presetForm.IsOrientationSet = true;
                        if (this.presetForm.IsVertical)
                        {
                            presetForm.ToggleOrientationInitial();
                        }
                        break;
                    case EPresetThumbOrientation.Landscape:
                        this.presetsDockedVertically = true;
                        this.presetForm.IsOrientationSet = true;
                        if (!this.presetForm.IsVertical)
                        {
                            presetForm.ToggleOrientationInitial();
                        }
                        break;
                }
            }

            previewForm.StartPosition = FormStartPosition.Manual;
            previewForm.LocationInParent = point;
            presetForm.FinishOrientation();
            presetForm.SetSettingsDockType(this.settingsDockType);
            // Preset thumbnails appear only when thumbnail rendering is enabled. In unified mode
            // they are shown transparent and then hidden.
            if (RegistryAccess.ShouldRenderThumbnails)
            {
                if (RegistryAccess.IsUnifiedMode)
                {
                    presetForm.Opacity = 0.0;
                }
                presetForm.Show();
                if (RegistryAccess.IsUnifiedMode)
                {
                    presetForm.Visible = false;
                }
            }
            // Sized once before showing and again after the zoom level is applied.
            SetPreviewFormSize();
            if (parent != null)
            {
                // Batch plugin and shared-memory plugin modes get their own window titles; other
                // modes keep the form's own title.
                if (parent.PluginImportType == EPluginImportType.PluginBatch)
                {
                    previewForm.Text = LocalText.TextBatchPluginTitlePreview;
                }
                else if (parent.PluginImportType == EPluginImportType.PhotoflowSharedMemory)
                {
                    previewForm.Text = $"{LocalText.ApplicationName} {LocalText.ApplicationVersionFull} - Quarevel Pro - {((previewForm.Photo == null) ? "" : previewForm.Photo.ShortFileName)}";
                }
            }
            if (RegistryAccess.IsUnifiedMode)
            {
                previewForm.Opacity = 0.0;
            }
            previewForm.Show();
            // Fit-to-window outside unified mode fits now. In unified mode the fit was already
            // computed into zoomLevel.
            if (RegistryAccess.PreviewSizeFitToWindow && !RegistryAccess.IsUnifiedMode)
            {
                this.FitPreview(null, new EventArgs());
            }
            previewForm.SetZoomLevel(zoomLevel);
            // If the preview's minimum width plus the settings form's width exceeds the main
            // client width (e.g. 900 + 400 > 1200), a smaller minimum width is used.
            if (previewForm.MinimumSize.Width + tmForm.Width > MainForm.Instance.RealClientSize.Width)
            {
                previewForm.SetLowResMinimumWidth();
            }
            SetPreviewFormSize();
            SetLrBatchButtonText();
            previewForm.DisplayImage.UpdateScrollbars();
            previewForm.BringToFront();
            // The docked default position is used only when no sticky location was stored for the
            // preset form.
            if (RegistryAccess.GetStickyLocation(presetForm.Name).Equals(RegistryAccess.UndefinedPoint))
            {
                presetForm.SetDockedWindowPosition();
            }
            if (histoForm != null)
            {
                histoForm.ShowInTaskbar = false;
                histoForm.Owner = previewForm;
                // Horizontal images put the histogram below the preview at the settings form's
                // right edge. Other images put it at the preview's top right.
                histoForm.DefaultPosition = modelImage.IsHorizontal ? new Point(tmForm.Right, previewForm.Bottom) : new Point(previewForm.Right, previewForm.Top);
                histoForm.Show();
            }
            // From here on, zoom changes enable the resize timer.
            this.isStartUp = false;
            tmForm.MoveSomeControlsToPreviewForm(previewForm);
            // Unified mode merges the forms into the preview and shows it in the taskbar for
            // plugin modes. Otherwise the two forms get their own size-change handlers.
            if (RegistryAccess.IsUnifiedMode)
            {
                MoveFormsIntoPreview();
                if (parent != null)
                {
                    if (parent.PluginImportType == EPluginImportType.PluginBatch || parent.PluginImportType == EPluginImportType.PhotoflowSharedMemory
                        || parent.PluginImportType == EPluginImportType.C1Edit)
                    {
                        previewForm.ShowInTaskbar = true;
                    }
                }
                previewForm.Refresh();
            }
            else
            {
                tmForm.SizeChanged += new EventHandler(SettingsFormSizeChanged);
                presetForm.SizeChanged += new EventHandler(HandlePresetThumbsSizeChanged);
            }
            previewForm.Opacity = 100.0;
            // In batch processing brush tools are disabled and failures refresh the batch title
            // and navigation. A batch not started from the batch view loads its preview while the
            // form is transparent. One started from batch applies batch settings and runs the
            // failure handler directly to set title and buttons.
            if (BracketController != null && BracketController.ProcessAsBatch)
            {
                tmForm.DisableBrushTools();
                BracketController.OneHdrGenerationFailed += OneBatchHdrGenerationFailed;
                OneBatchPreviewFailed += HandleOneBatchPreviewFailed;
                if (!BracketController.StartedFromBatch)
                {
                    previewForm.Opacity = 0.0;
                    BracketController.OneHdrGenerationDone += OneBatchHdrGenerationDone;
                    ChangePreviewImage(null);
                    previewForm.Opacity = 1.0;
                }
                else
                {
                    SetBatchPreviewSettings();
                    HandleOneBatchPreviewFailed(null, null);
                }
            }
        }



        /// <summary>
        /// Raised by OneBatchHdrGenerationFailed and handled by HandleOneBatchPreviewFailed, which
        /// is subscribed only in batch processing.
        /// </summary>
        event EventHandler OneBatchPreviewFailed;

        /// <summary>
        /// Only sets the flag. Other code reads oneBatchSetDone to learn a bracket set finished.
        /// </summary>
        void OneBatchHdrGenerationDone(object sender, EventArgs e)
        {
            oneBatchSetDone = true;
        }

        /// <summary>
        /// Forwards the bracket controller's failure as this controller's event; the null check
        /// covers the case where there is no subscriber.
        /// </summary>
        void OneBatchHdrGenerationFailed(object sender, EventArgs e)
        {
            if (OneBatchPreviewFailed != null)
            {
                OneBatchPreviewFailed(this, null);
            }
        }

        /// <summary>
        /// Ignores its arguments, so the constructor can call it with nulls. It refreshes the title
        /// and the next/previous buttons from BracketController.
        /// </summary>
        void HandleOneBatchPreviewFailed(object sender, EventArgs e)
        {
            this.SetBatchPreviewTitle(); 			
            previewForm.SetNextPreviousEnabily(BracketController.HasNextSet, BracketController.HasPreviousSet);
        }

        void LassoDistanceChanging(object sender, int value)
        {
            previewForm.LassoDistanceChanging(value);
        }

        /// <summary>
        /// A new lasso loads its settings into the settings form and enables all three brush-tool
        /// control groups.
        /// </summary>
        void LassoSelectionAdded(object sender, EventArgs e)
        {
            UpdateColorAndBlendingSettingsFromSelection();
            brushToolForm.SetControlsEnability(true, true, true);
        }

        void LassoChanged(object sender, LassoArgs args)
        {
            previewForm.SetLassoSettings(args);
        }

        void SettingsFormSizeChanged(object sender, EventArgs e)
        {
            tmForm.UpdateControlsSizeAndVisibility(false);
        }

        /// <summary>
        /// After a selection is removed, brush controls follow the event arguments while selections
        /// remain, and are all disabled when none are left.
        /// </summary>
        void BrushSelectionRemoved(object sender, BrushToolEventArgs args)
        {
            settingsChanged = true;
            if (previewForm.SelectionsCount > 0)
            {
                brushToolForm.SetControlsEnability(args.IsSelectionEmpty, args.SameAdjustmentType, true);
            }
            else
            {
                brushToolForm.SetControlsEnability(false, false, false);
            }
            // Sets HasSameParams on whichever processor is active, tone mapper or blender.
            if (IsToneMapping)
                CurrentMapper.HasSameParams = true;
            else
                CurrentBlender.HasSameParams = true;

            // The loupe or preview core map cached earlier is handed back as a new reference, so
            // the re-render starts from it; nothing is set when none is cached.
            PBuffer coreBuf = CurrentProcessor.IsLoupe ? coreRenderedMapLoupe : coreRenderedMapPreview;

            if (coreBuf != null)
            {
                CurrentProcessor.CoreRenderedMap = coreBuf.GetNewRef();
            }
            // photoReplaced is set before ToneMapPreview, and the form controls are synced only
            // after the re-render.
            photoReplaced = true;
            ToneMapPreview(false, false);
            UpdateColorAndBlendingSettingsFromSelection();
        }

        void LassoSelectionRemoved(object sender, bool attachToEdgesEnabled)
        {
            // Brush controls are disabled only when the last selection is gone; otherwise their
            // state is left as is.
            if (previewForm.SelectionsCount == 0)
            {
                brushToolForm.SetControlsEnability(false, false, false);
            }
            UpdateColorAndBlendingSettingsFromSelection();
        }

        /// <summary>
        /// Removes brush and lasso selections together, then re-renders. Unlike removal of a single
        /// selection, it leaves HasSameParams and the core map untouched.
        /// </summary>
        void ClearAllSelections(object sender, EventArgs e)
        {
            previewForm.RemoveAllBrushSelections();
            previewForm.RemoveAllLassoSelections();
            brushToolForm.SetControlsEnability(false, false, false);
            photoReplaced = true;
            ToneMapPreview(false, false);
        }

        void NewBrushSelectionAdded(object sender, EventArgs e)
        {
            UpdateColorAndBlendingSettingsFromSelection();
            brushToolForm.SetCurrentSelectionIndex(previewForm.CurrentSelectionNumber);
        }

        /// <summary>
        /// SettingsChanged is detached while the selection's settings are pushed into the form, so
        /// this programmatic update does not run ToneMappingSettingsChanged, and it is reattached
        /// afterwards. Color mode loads color settings; otherwise blending settings are loaded.
        /// </summary>
        void UpdateColorAndBlendingSettingsFromSelection()
        {
            tmForm.SettingsChanged -= ToneMappingSettingsChanged;
            if (previewForm.CurrentSelectionSettings != null)
            {
                if (isInColorMode)
                    tmForm.SetColorSettings(previewForm.CurrentSelectionSettings);
                else
                    tmForm.SetBlendingSettings(previewForm.CurrentSelectionSettings);
            }
            tmForm.SettingsChanged += ToneMappingSettingsChanged;
        }

        /// <summary>
        /// Acts only when selective adjustments exist. If the discard dialog is enabled, the user
        /// is asked with a message chosen by change type (preset text by default). OK clears the
        /// selections and anything else cancels the change. With the dialog disabled, selections
        /// are cleared silently and the change proceeds.
        /// </summary>
        void PresetOrMethodChanged(object sender, BeforeSettingsChangedEventArgs args)
        {
            if (previewForm.HasSelectiveAdjustment)
            {
                if (RegistryAccess.ShowDialog(RegistryAccess.EDialogTypeFlags.DiscardLocalizedAdjustment))
                {
                    string notifyText = LocalText.TextDiscardSelectionsNewPreset;
                    switch (args.EventType)
                    {
                        case SettingsChangedType.Method:
                            notifyText = LocalText.TextDiscardSelectionsNewMethod;
                            break;
                        case SettingsChangedType.PreviousSession:
                            notifyText = LocalText.TextDiscardSelectionsPreviousSession;
                            break;
                        case SettingsChangedType.UndoClicked:
                            notifyText = LocalText.TextDiscardSelectionsUndoClicked;
                            break;
                    }
                    bool msgRes = Notifications.SelectionsWillBeClearedNotification.Display(notifyText) == DialogResult.OK;
                    if (msgRes)
                    {
                        previewForm.RemoveAllSelections();
                    }
                    args.Cancel = !msgRes;
                }
                else
                {
                    previewForm.RemoveAllSelections();
                    args.Cancel = false;
                }
            }
        }

        /// <summary>
        /// Same re-render sequence as removing a selection, but brush controls are enabled when the
        /// selection is not empty.
        /// </summary>
        void BrushStrokeUndone(object sender, BrushToolEventArgs args)
        {
            settingsChanged = true;
            brushToolForm.SetControlsEnability(!args.IsSelectionEmpty, args.SameAdjustmentType, true);
            if (IsToneMapping)
                CurrentMapper.HasSameParams = true;
            else
                CurrentBlender.HasSameParams = true;

            PBuffer coreBuf = CurrentProcessor.IsLoupe ? coreRenderedMapLoupe : coreRenderedMapPreview;

            if (coreBuf != null)
            {
                CurrentProcessor.CoreRenderedMap = coreBuf.GetNewRef();
            }
            photoReplaced = true;
            ToneMapPreview(false, false);
        }

        void SelectiveAdjustmentApplied(object sender, BrushToolEventArgs args)
        {
            // A blending-only change at zero opacity, outside color and brush mode, changes
            // nothing visible, so no re-render is started.
            if (!isInColorMode && args.NeedsOnlyBlending && !isInBrushMode && previewForm.CurrentSelectionSettings.BlendOpacity == 0f)
                return;
            settingsChanged = true;
            brushToolForm.SetControlsEnability(true, true, true);
            // HasSameParams follows isInColorMode here rather than being forced to true.
            if (IsToneMapping)
                CurrentMapper.HasSameParams = isInColorMode;
            else
                CurrentBlender.HasSameParams = isInColorMode;

            PBuffer coreBuf = CurrentProcessor.IsLoupe ? coreRenderedMapLoupe : coreRenderedMapPreview;

            if (coreBuf != null)
            {
                CurrentProcessor.CoreRenderedMap = coreBuf.GetNewRef();
            }
            photoReplaced = true;
            // The brush-drawing flag and the blending-only flag from the event are passed on so
            // ToneMapPreview can limit its work.
            isBrushDrawing = args.IsSelectionBrush;
            ToneMapPreview(false, args.NeedsOnlyBlending);
        }
    }
}
