/*
 * Shows the rendered preview with a button bar and lets the mouse place the loupe or build local
 * adjustments. Brush dabs and lasso fills write selection numbers into a byte map the size of the
 * preview. Each stroke records the old value of every pixel it changes, so UndoLastSelection can
 * put them back, and SetPixel, RestoreStroke and RemoveSelection keep each Selection.Pixels count
 * in step with the map. When the preview size changes, DownsizeSourcePhotosForPreview resamples
 * the map and drops the undo records. Calls from the controller's render threads go through
 * OnUiThread, and the layout follows whichever container the image is moved into.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using AldeFen;
using AldeFen.Processing;
using AldeFen.Processing.Settings;
using Quarevel.Misc;
using ZaltaNix;

namespace Quarevel.Forms.ToneMapping
{
    /// <summary>
    /// The tone-mapping preview window: the preview image at its zoom level and display factor,
    /// with a bar of buttons below it (zoom, fit, original, before/after, refresh, undo and redo,
    /// the batch set navigation, cancel and OK). A click places the 100% loupe. In brush mode the
    /// mouse paints selections, and in lasso mode outlines them, into the local adjustment map: one
    /// byte a pixel of the preview, 0 outside the selections and k inside the k-th selection,
    /// whose settings SelectionParametersList gives.
    /// </summary>
    public class PreviewForm : QuarevelForm
    {
        /// <summary>Lets the controller give the photo to show when the view type changes.</summary>
        public class PreviewTypeChangedEventArgs : EventArgs
        {
            /// <summary>
            /// A handler sets this to replace the displayed photo; the form then takes it over and
            /// disposes the photo it replaces.
            /// </summary>
            public PhotoImage NewPhoto { get; set; }
        }

        public delegate void ImageSizeChangedHandler(object sender, ImageSizeChangedEventArgs args);
        public delegate void BrushToolEventHandler(object sender, BrushToolEventArgs args);
        public delegate void LassoRemovedHandler(object sender, bool attachToEdgesEnabled);
        public delegate void RefreshOnDemandChangedHandler(bool refreshNormally);
        public delegate void PreviewTypeChangedHandler(object sender, PreviewTypeChangedEventArgs e);
        public delegate void ProcessCmdKeyHandler(ref Message msg, Keys keyData);

        public event ImageSizeChangedHandler ImageSizeChanged;
        public event EventHandler FitRequested;
        public event EventHandler NewSelectionAdded;
        public event EventHandler LassoSelectionAdded;
        public event BrushToolEventHandler SelectiveAdjustmentApplied;
        public event BrushToolEventHandler BrushStrokeUndone;
        public event BrushToolEventHandler SelectionRemoved;
        public event LassoRemovedHandler LassoRemoved;
        public event EventHandler StartSelection;
        public event EventHandler EndSelection;
        public event QuarevelEvents.CropRegionChangedHandler CropRegionChanged;
        public event RefreshOnDemandChangedHandler RefreshOnDemandChanged;
        public event PreviewTypeChangedHandler ShowOriginalChanged;
        public event PreviewTypeChangedHandler SplitViewChanged;
        public event PropertyChangedEventHandler ZoomFactorChanged;
        public event ProcessCmdKeyHandler ProcessCmdKeyEvent;

        /// <summary>
        /// The buttons sit centred in the bar, (36-26)/2 = 5 pixels from its top.
        /// </summary>
        private const int BarHeight = 36;
        private const int ButtonHeight = 26;

        /// <summary>One brush or lasso selection; Strokes keep what each stroke overwrote, for undo.</summary>
        private class Selection
        {
            /// <summary>
            /// IsLasso and ColorMode are set when a stroke finishes. Pixels counts map pixels
            /// holding this selection's number and is what SelectionsCount and AddNewSelection test
            /// for emptiness.
            /// </summary>
            public bool IsLasso;
            public bool ColorMode;
            /// <summary>
            /// The brush's opacity at the last brush stroke; lasso strokes leave it unchanged.
            /// </summary>
            public float Opacity = 1f;
            public long Pixels;
            public SharedProcessingSettings Settings;
            public readonly List<Stroke> Strokes = new List<Stroke>();
        }

        private class Stroke
        {
            /// <summary>
            /// Bounds is the map area the stroke touched. Previous maps a map offset to the value
            /// it held before the stroke, recorded only at the first change so undo returns the
            /// value from before the whole stroke.
            /// </summary>
            public Rectangle Bounds = Rectangle.Empty;
            public readonly Dictionary<long, byte> Previous = new Dictionary<long, byte>();
        }

        private readonly SettingsAdjustmentController controller;
        private readonly SettingsAdjustmentController.PreviewSizeGetter previewSizeGetter;
        private readonly DisplayableImageControl displayImage;
        private readonly KButton btnZoomOut, btnZoomIn, btnFit, btnPrevious, btnNext, btnCancel, btnOk;
        private readonly KCheckBox chkOriginal, chkSplit, chkRefresh, chkApplyToAll;
        private readonly List<Control> settingsButtons = new List<Control>();
        private readonly ToolTip toolTip = new ToolTip();
        /// <summary>
        /// The container the image was last moved into; its size changes re-run the layout.
        /// </summary>
        private Control layoutHost;

        /// <summary>
        /// Kept between minimumZoomLevel and maximumZoomLevel by SetZoomLevel and StepZoomLevel.
        /// </summary>
        private int zoomLevel;
        private int minimumZoomLevel = -10;
        private int maximumZoomLevel = 10;
        private bool zoomButtonsEnabled = true;
        private bool isBatch;
        private Rectangle cropRectangle;

        /// <summary>
        /// The selection at index i is painted into the map as i + 1, and 0 means none.
        /// AddSelection adds nothing past 254, so the numbers fit a byte.
        /// </summary>
        private readonly List<Selection> selections = new List<Selection>();
        /// <summary>
        /// -1 until the first selection exists.
        /// </summary>
        private int currentSelection = -1;
        private PBuffer map;
        /// <summary>
        /// The size the map was made for; taken from the shown photo by EnsureMap when
        /// DownsizeSourcePhotosForPreview has not set it.
        /// </summary>
        private Size mapSize = Size.Empty;
        private Rectangle lastStrokeRect = Rectangle.Empty;
        private Stroke stroke;
        /// <summary>
        /// Map position of the previous dab, from which the next mouse move interpolates.
        /// </summary>
        private Point lastPoint;
        /// <summary>
        /// The smoothed colour under the press point while the edge-aware brush paints, else null,
        /// which lets every pixel through.
        /// </summary>
        private byte[] autoMaskColor;
        /// <summary>
        /// Map pixels, already snapped to edges.
        /// </summary>
        private readonly List<Point> lassoPoints = new List<Point>();
        private bool brushActive, lassoActive, colorMode;
        private SharedProcessingSettings brushModeSettings;
        private int brushSize = 50;
        private bool brushRound = true;
        private float brushOpacity = 1f, brushSoftness, brushSensitivity = 50f;
        private bool autoMask;
        private int lassoMode = LassoArgs.ModeFreehand, lassoSoftness, lassoDistance = 30;
        private PBuffer magnetMask;
        private PBuffer smoothColorImage;

        /// <summary>
        /// A 4x4 threshold matrix holding each of 0 to 15 once. Feathered compares a pixel's
        /// falloff against the entry for its position, so a soft edge becomes a fixed dither whose
        /// density follows the falloff.
        /// </summary>
        private static readonly int[,] Bayer = { { 0, 8, 2, 10 }, { 12, 4, 14, 6 }, { 3, 11, 1, 9 }, { 15, 7, 13, 5 } };

        public PreviewForm(SettingsAdjustmentController controller, EPluginImportType pluginImportType, DisplayableImageForm parent, PhotoImage photo,
            EToneMappingPreviewSizeType sizeType, float factor, bool isLargeFile, SettingsAdjustmentController.PreviewSizeGetter previewSizeGetter)
        {
            this.controller = controller;
            this.previewSizeGetter = previewSizeGetter;
            Name = "PreviewForm";
            // The form sees keys before the focused control does.
            KeyPreview = true;
            BackColor = QuarevelConstants.ColorBackDarker;
            // Setting MinimumSize and ClientSize can raise OnSizeChanged before displayImage
            // exists.
            MinimumSize = new Size(640, 400);
            ClientSize = new Size(800, 600);

            displayImage = new DisplayableImageControl();
            displayImage.BackColor = QuarevelConstants.ColorBackDarker;
            displayImage.EnableDoubleBuffering = true;
            displayImage.ZoomFactor = factor;
            displayImage.MouseDown += DisplayMouseDown;
            displayImage.ImageMouseMove += DisplayImageMouseMove;
            displayImage.MouseUp += DisplayMouseUp;
            displayImage.MouseDoubleClick += DisplayMouseDoubleClick;
            // When the image is moved to another container, FollowHost hooks that container's
            // size.
            displayImage.ParentChanged += (sender, e) => FollowHost();
            Controls.Add(displayImage);

            btnZoomOut = NewButton("-", (sender, e) => StepZoomLevel(-1));
            btnZoomIn = NewButton("+", (sender, e) => StepZoomLevel(1));
            btnFit = NewButton(LocalText.TextPreviewFit, (sender, e) => { if (FitRequested != null) FitRequested(this, EventArgs.Empty); });
            chkOriginal = NewToggle(LocalText.TextPreviewShowOriginal, (sender, e) => ViewTypeChanged(chkOriginal, ShowOriginalChanged));
            chkSplit = NewToggle(LocalText.TextPreviewSplitView, (sender, e) => ViewTypeChanged(chkSplit, SplitViewChanged));
            chkRefresh = NewToggle(LocalText.TextPreviewRefresh, (sender, e) => { if (RefreshOnDemandChanged != null) RefreshOnDemandChanged(chkRefresh.Checked); });
            chkRefresh.Checked = true;
            btnPrevious = NewButton("<", (sender, e) => controller.CurrentSettingsAdjustmentForm.ButtonPreviousClick(sender, e));
            // In a batch, Next runs the same handler as OK.
            btnNext = NewButton(">", (sender, e) => controller.CurrentSettingsAdjustmentForm.ButtonOkClick(sender, e));
            chkApplyToAll = new KCheckBox();
            chkApplyToAll.Text = LocalText.TextBatchPreviewApplyToAll;
            chkApplyToAll.ForeColor = QuarevelConstants.ColorForeLight2;
            chkApplyToAll.AutoSize = true;
            Controls.Add(chkApplyToAll);
            btnCancel = NewButton(LocalText.TextCancelButtonText, (sender, e) => Close());
            btnOk = NewButton(LocalText.TextTxtOK, (sender, e) => controller.CurrentSettingsAdjustmentForm.ButtonOkClick(sender, e));
            ButtonOkTooltip = LocalText.TextToolTipProcessButtonTM;
            // The batch controls stay hidden until SetNextPreviousEnabily first runs.
            btnPrevious.Visible = btnNext.Visible = chkApplyToAll.Visible = false;

            SetPhoto(photo, factor);
            SetControlLocationAndVisibility();
        }

        #region Photo, title and view types

        public DisplayableImageControl DisplayImage
        {
            get { return displayImage; }
        }

        public PhotoImage Photo
        {
            get { return displayImage.Photo; }
        }

        public string FileName
        {
            get { return Text; }
            set { Text = value; }
        }

        /// <summary>The exposures in EV order, with their displayed EVs (see the controller's keys).</summary>
        public Dictionary<string, object>[] OrderedExposures { get; set; }

        public PhotoProcessor SourceGenerator { get; set; }

        public void SetTitle(string title)
        {
            OnUiThread(() => Text = title);
        }

        public void SetPhoto(PhotoImage photo)
        {
            SetPhoto(photo, ZoomFactor);
        }

        public void SetPhoto(PhotoImage photo, float factor)
        {
            SetPhoto(photo, factor, Rectangle.Empty);
        }

        /// <summary>
        /// Shows photo (a reference this form takes over) at factor. The original or the
        /// before/after view stays shown until it is turned off; brushStrokeRect is the part the
        /// last stroke changed.
        /// </summary>
        public void SetPhoto(PhotoImage photo, float factor, Rectangle brushStrokeRect)
        {
            OnUiThread(() =>
            {
                // While the original or the split view is shown, a new rendering is disposed
                // instead of shown; it is taken only when nothing is displayed yet.
                if ((ShowOriginal || IsViewSplit) && photo != null && displayImage.Photo != null)
                {
                    photo.Dispose();
                    return;
                }
                PhotoImage old = displayImage.Photo;
                displayImage.Photo = photo;
                displayImage.ZoomFactor = factor;
                // The old photo is disposed unless the same object was set again, which would
                // otherwise dispose what is now shown.
                if (old != null && !ReferenceEquals(old, photo))
                    old.Dispose();
                // Only the screen area of the last stroke is repainted here.
                if (!brushStrokeRect.IsEmpty)
                    displayImage.Invalidate(displayImage.PixelRectToScreen(brushStrokeRect));
            });
        }

        public bool ShowOriginal
        {
            get { return chkOriginal.Checked; }
        }

        public bool IsViewSplit
        {
            get { return chkSplit.Checked; }
        }

        private void ViewTypeChanged(KCheckBox toggle, PreviewTypeChangedHandler handler)
        {
            // Checking one toggle unchecks the other, which runs that toggle's own handler as
            // well.
            KCheckBox other = toggle == chkOriginal ? chkSplit : chkOriginal;
            if (toggle.Checked && other.Checked)
                other.Checked = false;
            if (handler == null)
                return;
            PreviewTypeChangedEventArgs args = new PreviewTypeChangedEventArgs();
            handler(this, args);
            // A handler may supply the photo for the new view; the form takes it and disposes the
            // former one.
            if (args.NewPhoto != null)
            {
                PhotoImage old = displayImage.Photo;
                displayImage.Photo = args.NewPhoto;
                if (old != null)
                    old.Dispose();
            }
        }

        /// <summary>Enables the buttons that act on the rendered preview only while it is shown.</summary>
        public void SetEnability()
        {
            bool rendered = !ShowOriginal && !IsViewSplit;
            btnOk.Enabled = btnNext.Enabled = rendered;
            chkRefresh.Enabled = rendered;
            foreach (Control button in settingsButtons)
                button.Visible = rendered;
        }

        /// <summary>A wait cursor over the image while a preview is being rendered.</summary>
        public bool DisplayRefresh
        {
            // Back to the crosshair while a tool is on, else the arrow.
            set { OnUiThread(() => displayImage.Cursor = value ? Cursors.WaitCursor : SelectionCursor); }
        }

        public string ButtonOkText
        {
            get { return btnOk.Text; }
            set { btnOk.Text = value; }
        }

        public string ButtonOkTooltip
        {
            get { return toolTip.GetToolTip(btnOk); }
            set { toolTip.SetToolTip(btnOk, value); }
        }

        #endregion

        #region Batch navigation

        public bool BatchPreviewAppliesToAll
        {
            get { return chkApplyToAll.Checked; }
        }

        public void SetNextPreviousEnabily(bool hasNext, bool hasPrevious)
        {
            OnUiThread(() =>
            {
                // The first call marks the window as a batch and lays out the batch controls once.
                if (!isBatch)
                {
                    isBatch = true;
                    SetControlLocationAndVisibility();
                }
                btnNext.Enabled = hasNext;
                btnPrevious.Enabled = hasPrevious;
            });
        }

        public void DisableNextPreviousButtons()
        {
            OnUiThread(() => btnNext.Enabled = btnPrevious.Enabled = false);
        }

        #endregion

        #region Zoom and size

        public float ZoomFactor
        {
            get { return displayImage.ZoomFactor; }
        }

        public int MinimumZoomLevel
        {
            get { return minimumZoomLevel; }
            set { minimumZoomLevel = value; UpdateZoomButtons(); }
        }

        public int MaximumZoomLevel
        {
            get { return maximumZoomLevel; }
            set { maximumZoomLevel = value; UpdateZoomButtons(); }
        }

        public bool EnableZoomButtons
        {
            get { return zoomButtonsEnabled; }
            set { zoomButtonsEnabled = value; OnUiThread(UpdateZoomButtons); }
        }

        /// <summary>Takes the zoom level the preview is built at, without asking for a new size.</summary>
        public void SetZoomLevel(int level)
        {
            // Example: with the range -10 to 10, level 12 is kept as 10.
            zoomLevel = Math.Max(minimumZoomLevel, Math.Min(maximumZoomLevel, level));
            UpdateZoomButtons();
        }

        /// <summary>Asks for the preview at level and factor, to fit the window.</summary>
        public void ChangeZoomLevel(int level, float factor)
        {
            SetZoomLevel(level);
            // Unlike StepZoomLevel, passes the given factor and true as the last argument.
            if (ImageSizeChanged != null)
                ImageSizeChanged(this, new ImageSizeChangedEventArgs(zoomLevel, factor, true));
        }

        /// <summary>Shows the preview at factor; the controller then fits the window to it.</summary>
        public void ResetSize(float factor)
        {
            OnUiThread(() =>
            {
                displayImage.ZoomFactor = factor;
                displayImage.UpdateScrollbars();
                if (ZoomFactorChanged != null)
                    ZoomFactorChanged(this, new PropertyChangedEventArgs("ZoomFactor"));
            });
        }

        private void StepZoomLevel(int step)
        {
            int level = Math.Max(minimumZoomLevel, Math.Min(maximumZoomLevel, zoomLevel + step));
            // At a limit the click changes nothing and raises no event.
            if (level == zoomLevel)
                return;
            zoomLevel = level;
            UpdateZoomButtons();
            if (ImageSizeChanged != null)
                ImageSizeChanged(this, new ImageSizeChangedEventArgs(zoomLevel, ZoomFactor, false));
        }

        private void UpdateZoomButtons()
        {
            btnZoomIn.Enabled = zoomButtonsEnabled && zoomLevel < maximumZoomLevel;
            btnZoomOut.Enabled = zoomButtonsEnabled && zoomLevel > minimumZoomLevel;
            btnFit.Enabled = zoomButtonsEnabled;
        }

        /// <summary>Where the image may lie in the client area: all of it above the button bar.</summary>
        public Rectangle MaxPreviewImageRectangle
        {
            get { return new Rectangle(0, 0, ClientSize.Width, Math.Max(0, ClientSize.Height - BarHeight)); }
        }

        /// <summary>The client size that shows img (or, without one, the preview) at factor above the bar.</summary>
        public Size GetOptimalClientSizeToFitPhoto(PhotoImage img, float factor)
        {
            // Without a photo the size comes from previewSizeGetter.
            Size image = img != null ? new Size((int)(img.Width * factor), (int)(img.Height * factor)) : previewSizeGetter(factor);
            // The width never drops below what MinimumSize leaves for the client area once the
            // border is taken off. Example: a 1000x600 photo at 0.5, a minimum of 640 and 16
            // pixels of border give 624 x 336.
            return new Size(Math.Max(image.Width, MinimumSize.Width - (Width - ClientSize.Width)), image.Height + BarHeight);
        }

        /// <summary>Lets the window narrow down to its button bar on a small screen.</summary>
        public void SetLowResMinimumWidth()
        {
            // Example: a minimum of 640 becomes 480; a smaller one stays.
            MinimumSize = new Size(Math.Min(MinimumSize.Width, 480), MinimumSize.Height);
        }

        /// <summary>Gives the image all of its container above the button bar.</summary>
        public void SetDispImageSizeToFitPreview()
        {
            Control host = displayImage.Parent ?? this;
            displayImage.SetBounds(0, 0, host.ClientSize.Width, Math.Max(0, host.ClientSize.Height - BarHeight));
            displayImage.UpdateScrollbars();
        }

        /// <summary>Lays out the image and the button bar in their container, the batch buttons shown in a batch.</summary>
        public void SetControlLocationAndVisibility()
        {
            Control host = displayImage.Parent ?? this;
            SetDispImageSizeToFitPreview();
            btnPrevious.Visible = btnNext.Visible = chkApplyToAll.Visible = isBatch;
            // Example: in a 600-high host the buttons' top is 600 - 36 + 5 = 569.
            int y = host.ClientSize.Height - BarHeight + (BarHeight - ButtonHeight) / 2;
            // Left-hand controls run from x 6 with 4 pixels between them, and the undo and redo
            // buttons follow the view toggles.
            int x = 6;
            foreach (Control control in new Control[] { btnZoomOut, btnZoomIn, btnFit, chkOriginal, chkSplit, chkRefresh })
                x = PlaceInBar(control, x, y);
            foreach (Control control in settingsButtons)
                x = PlaceInBar(control, x, y);
            // Right-hand controls run leftward from 6 pixels inside the right edge with 6 between
            // them, hidden ones skipped, so OK lies rightmost and Apply to all furthest left.
            int right = host.ClientSize.Width - 6;
            foreach (Control control in new Control[] { btnOk, btnCancel, btnNext, btnPrevious, chkApplyToAll })
            {
                if (!control.Visible)
                    continue;
                right -= control.Width;
                control.Location = new Point(right, y + (ButtonHeight - control.Height) / 2);
                right -= 6;
            }
        }

        private static int PlaceInBar(Control control, int x, int y)
        {
            // Centres a control of any height on the button line and returns the x for the next
            // one.
            control.Location = new Point(x, y + (ButtonHeight - control.Height) / 2);
            return x + control.Width + 4;
        }

        /// <summary>The settings window's undo and redo buttons go into the bar.</summary>
        public void PlaceControlsFromSettings(Button undo, Button redo)
        {
            foreach (Button button in new[] { undo, redo })
            {
                // Each is made button height and at least 60 wide, and is added to the image's
                // container so it stays in the bar. SetEnability hides them while the original or
                // split view is shown.
                button.Size = new Size(Math.Max(button.Width, 60), ButtonHeight);
                (displayImage.Parent ?? this).Controls.Add(button);
                settingsButtons.Add(button);
            }
            SetControlLocationAndVisibility();
        }

        /// <summary>Keeps the layout following the container the controls were moved into.</summary>
        private void FollowHost()
        {
            // The old host is unhooked first, so one container at most drives the layout; while
            // the image sits in the form itself, OnSizeChanged does the layout instead.
            if (layoutHost != null)
                layoutHost.SizeChanged -= HostSizeChanged;
            layoutHost = displayImage.Parent;
            if (layoutHost != null && layoutHost != this)
            {
                layoutHost.SizeChanged += HostSizeChanged;
                SetControlLocationAndVisibility();
            }
        }

        private void HostSizeChanged(object sender, EventArgs e)
        {
            SetControlLocationAndVisibility();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Lays out only while the form hosts the image itself.
            if (displayImage != null && displayImage.Parent == this)
                SetControlLocationAndVisibility();
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Handlers see every command key first but cannot stop the form's own handling, as the
            // base result is always returned.
            if (ProcessCmdKeyEvent != null)
                ProcessCmdKeyEvent(ref msg, keyData);
            return base.ProcessCmdKey(ref msg, keyData);
        }

        #endregion

        #region Loupe

        public Crop100Form CropForm { get; set; }

        /// <summary>The loupe's region in the preview's pixels; setting it tells the controller.</summary>
        public Rectangle CropRectangle
        {
            get { return cropRectangle; }
            set
            {
                SetCropRectangleSilently(value);
                if (CropRegionChanged != null)
                    CropRegionChanged(cropRectangle);
            }
        }

        public void SetCropRectangleSilently(Rectangle rect)
        {
            // The field is set at once on the calling thread, and only the drawing is marshalled;
            // the box is shown only while the loupe window is visible.
            cropRectangle = rect;
            OnUiThread(() =>
            {
                if (CropForm != null && CropForm.Visible)
                    displayImage.ShowRectangleBox(cropRectangle);
                else
                    displayImage.HideRectangleBox();
            });
        }

        /// <summary>Centres the loupe on a point of the preview and shows it.</summary>
        private void PlaceLoupe(Point pixel)
        {
            if (CropForm == null || displayImage.Photo == null)
                return;
            Size size = cropRectangle.Size;
            // The loupe keeps its size and is centred on the pixel, clamped inside the image.
            // Example: a 200x200 loupe on a 1000x600 image clicked at (950, 50) lands at (800, 0).
            int x = Math.Max(0, Math.Min(displayImage.ImageWidth - size.Width, pixel.X - size.Width / 2));
            int y = Math.Max(0, Math.Min(displayImage.ImageHeight - size.Height, pixel.Y - size.Height / 2));
            // On first showing, the loupe window goes to the top right of this form's client area,
            // never left of screen x 0.
            if (!CropForm.Visible)
            {
                Point screen = PointToScreen(new Point(ClientSize.Width, 0));
                CropForm.Location = new Point(Math.Max(0, screen.X - CropForm.Width), screen.Y);
                CropForm.Show();
            }
            // Set through the property, so CropRegionChanged is raised.
            CropRectangle = new Rectangle(new Point(x, y), size);
        }

        #endregion

        #region Brush and lasso settings

        public bool HasSelectiveAdjustment
        {
            get { return SelectionsCount > 0; }
        }

        /// <summary>The number of selections that hold pixels.</summary>
        public int SelectionsCount
        {
            // Selections that never had pixels, or lost them all, are not counted.
            get { return selections.FindAll(s => s.Pixels > 0).Count; }
        }

        /// <summary>The current selection's number, from 1.</summary>
        public int CurrentSelectionNumber
        {
            get { return currentSelection + 1; }
        }

        public SharedProcessingSettings CurrentSelectionSettings
        {
            get { return currentSelection >= 0 ? selections[currentSelection].Settings : null; }
        }

        /// <summary>
        /// The settings of each selection, in map order. A brush painted at less than full
        /// opacity scales the selection's colour adjustments or its blend opacity.
        /// </summary>
        public List<SharedProcessingSettings> SelectionParametersList
        {
            get
            {
                List<SharedProcessingSettings> list = new List<SharedProcessingSettings>();
                foreach (Selection selection in selections)
                {
                    SharedProcessingSettings settings = (SharedProcessingSettings)selection.Settings.GetCopy();
                    if (selection.Opacity < 1f)
                    {
                        // A colour selection scales every colour setting of each named colour
                        // except Unknown. Example: at opacity 0.5 a setting of 40 becomes 20.
                        // Otherwise only the blend opacity is scaled, so 80 at 0.5 becomes 40.
                        if (selection.ColorMode)
                        {
                            foreach (ESettingsColorNames color in Enum.GetValues(typeof(ESettingsColorNames)))
                                foreach (SharedProcessingSettings.ESettingColorIndex index in Enum.GetValues(typeof(SharedProcessingSettings.ESettingColorIndex)))
                                    if (color != ESettingsColorNames.Unknown)
                                        settings.SetGivenColorSettingAtIndex(color, index, settings.GetGivenColorSettingAtIndex(color, index) * selection.Opacity);
                        }
                        else
                        {
                            settings.BlendOpacity *= selection.Opacity;
                        }
                    }
                    list.Add(settings);
                }
                return list;
            }
        }

        public PBuffer LocalAdjustmentMap
        {
            // null while no selection holds pixels.
            get { return HasSelectiveAdjustment ? map : null; }
        }

        /// <summary>Enters (bShow or lassoMode) or leaves brush mode; settings start the first selection.</summary>
        public void BrushModeChanged(bool bShow, bool lassoMode, bool colorMode, SharedProcessingSettings settings)
        {
            brushActive = bShow;
            lassoActive = lassoMode;
            this.colorMode = colorMode;
            // A half-drawn lasso is dropped on every change of mode.
            lassoPoints.Clear();
            if (bShow || lassoMode)
            {
                brushModeSettings = settings;
                // A selection is made only when none exists; entering again keeps the current one.
                if (currentSelection < 0)
                    AddSelection(settings);
            }
            displayImage.DrawingMode = bShow || lassoMode ? DisplayableImageControl.EDrawingMode.Free : DisplayableImageControl.EDrawingMode.None;
            displayImage.Cursor = SelectionCursor;
        }

        public void SetBrushSettings(BrushArgs args)
        {
            // Kept at least 1.
            brushSize = Math.Max(1, args.Size);
            brushRound = args.IsRound;
            brushOpacity = args.Opacity;
            brushSoftness = args.Softness;
            brushSensitivity = args.Sensitivity;
            autoMask = args.AutoMask;
            // New brush settings switch to the brush while a tool is on, as new lasso settings
            // switch to the lasso.
            SwitchTool(false);
        }

        public void SetLassoSettings(LassoArgs args)
        {
            lassoMode = args.Mode;
            lassoSoftness = args.Softness;
            lassoDistance = args.Distance;
            MagnetContrast = args.Contrast;
            SwitchTool(true);
        }

        public void LassoDistanceChanging(int value)
        {
            lassoDistance = value;
        }

        private void SwitchTool(bool lasso)
        {
            // Does nothing while both tools are off, so settings sent then do not turn a tool on.
            if (!brushActive && !lassoActive)
                return;
            lassoActive = lasso;
            brushActive = !lasso;
            lassoPoints.Clear();
        }

        private Cursor SelectionCursor
        {
            get { return brushActive || lassoActive ? Cursors.Cross : Cursors.Default; }
        }

        /// <summary>The EMagnetContrast level of the edges the lasso attaches to.</summary>
        public int MagnetContrast { get; private set; } = (int)EMagnetContrast.Medium;

        /// <summary>The edges the lasso attaches to: one bit a pixel of the base preview, lowest bit first.</summary>
        public PBuffer MagnetMask
        {
            get { return magnetMask; }
            set
            {
                // The form owns the mask: a different buffer replaces and disposes it, and the
                // same object is kept.
                if (magnetMask != null && !ReferenceEquals(magnetMask, value))
                    magnetMask.Dispose();
                magnetMask = value;
            }
        }

        /// <summary>The smoothed colours of the base preview (3 bytes a pixel), which the edge-aware brush compares; the form keeps its own reference.</summary>
        public PBuffer SmoothColorImage
        {
            get { return smoothColorImage; }
            set
            {
                PBuffer old = smoothColorImage;
                smoothColorImage = PBuffer.GetNewRef(value);
                if (old != null)
                    old.Dispose();
            }
        }

        public void SetBlendingOpacity(int opacity)
        {
            // Ignored in colour mode, while no tool is on, or without a current selection.
            if ((brushActive || lassoActive) && !colorMode && CurrentSelectionSettings != null)
                CurrentSelectionSettings.BlendOpacity = opacity;
        }

        /// <summary>The sliders' values become the current selection's settings.</summary>
        public void SetCurrentLocalAdjustmentSettings(SharedProcessingSettings settings)
        {
            if (currentSelection >= 0 && settings != null)
            {
                selections[currentSelection].Settings = (SharedProcessingSettings)settings.GetCopy();
                selections[currentSelection].ColorMode = colorMode;
            }
        }

        #endregion

        #region Selections

        /// <summary>Starts another selection, unless the current one is still empty.</summary>
        public void AddNewSelection(bool resetCurrentAdjustmentSettings)
        {
            // Starts from the current selection's settings, or from the brush mode's settings when
            // there is none.
            SharedProcessingSettings settings = CurrentSelectionSettings ?? brushModeSettings;
            if (resetCurrentAdjustmentSettings)
            {
                // With reset, defaults are used, with saturation 0 in colour mode or blend opacity
                // 50 otherwise, and only their colour or blending part is kept.
                SharedProcessingSettings defaults = new SharedProcessingSettings();
                ((XmpSettings)defaults).SetDefault();
                if (colorMode)
                    defaults.GlobalSaturation = 0f;
                else
                    defaults.BlendOpacity = 50f;
                settings = colorMode ? defaults.GetColorSettings() : defaults.GetBlendingSettings();
            }
            // An empty current selection is reused with the new settings instead of adding
            // another; NewSelectionAdded is raised either way.
            if (currentSelection >= 0 && selections[currentSelection].Pixels == 0)
                selections[currentSelection].Settings = (SharedProcessingSettings)settings.GetCopy();
            else
                AddSelection(settings);
            if (NewSelectionAdded != null)
                NewSelectionAdded(this, EventArgs.Empty);
        }

        private void AddSelection(SharedProcessingSettings settings)
        {
            Selection selection = new Selection();
            selection.ColorMode = colorMode;
            selection.Settings = settings != null ? (SharedProcessingSettings)settings.GetCopy() : new SharedProcessingSettings();
            // At 254 selections nothing more is added and the last one becomes current.
            if (selections.Count < 254)
                selections.Add(selection);
            currentSelection = selections.Count - 1;
        }

        /// <summary>
        /// Undoes the current selection's last stroke, or, when it has none left, removes the
        /// selection and goes back to the previous one.
        /// </summary>
        public void UndoLastSelection()
        {
            if (currentSelection < 0)
                return;
            Selection selection = selections[currentSelection];
            if (selection.Strokes.Count > 0)
            {
                Stroke last = selection.Strokes[selection.Strokes.Count - 1];
                selection.Strokes.RemoveAt(selection.Strokes.Count - 1);
                RestoreStroke(last);
                // GetLastBrushStrokeCoords then reports the area the undo changed.
                lastStrokeRect = last.Bounds;
                if (BrushStrokeUndone != null)
                    BrushStrokeUndone(this, NewArgs(!selection.IsLasso));
            }
            else if (selections.Count > 1)
            {
                RemoveSelection(currentSelection);
                if (SelectionRemoved != null)
                    SelectionRemoved(this, NewArgs(!selection.IsLasso));
            }
            // Setting None then Free resets the image control's free drawing.
            displayImage.DrawingMode = DisplayableImageControl.EDrawingMode.None;
            displayImage.DrawingMode = DisplayableImageControl.EDrawingMode.Free;
        }

        public void RemoveAllBrushSelections()
        {
            RemoveSelections(s => !s.IsLasso);
        }

        public void RemoveAllLassoSelections()
        {
            RemoveSelections(s => s.IsLasso);
        }

        public void RemoveAllSelections()
        {
            RemoveSelections(s => true);
        }

        private void RemoveSelections(Predicate<Selection> match)
        {
            // Removed from the end, so the indices still to be tested stay valid while later map
            // numbers shift down.
            for (int i = selections.Count - 1; i >= 0; i--)
                if (match(selections[i]))
                    RemoveSelection(i);
            // While a tool is on there is always a selection to paint into.
            if (selections.Count == 0 && (brushActive || lassoActive))
                AddSelection(brushModeSettings);
            lassoPoints.Clear();
            if (displayImage.DrawingMode == DisplayableImageControl.EDrawingMode.Free)
            {
                displayImage.DrawingMode = DisplayableImageControl.EDrawingMode.None;
                displayImage.DrawingMode = DisplayableImageControl.EDrawingMode.Free;
            }
        }

        /// <summary>Clears the selection's pixels and renumbers the later selections' pixels.</summary>
        private unsafe void RemoveSelection(int index)
        {
            if (map != null)
            {
                byte* m = (byte*)map.Address;
                // Example: removing index 1 (map value 2) clears every 2 and turns each 3 into 2
                // and each 4 into 3, so value k still names selections[k-1].
                byte value = (byte)(index + 1);
                for (long i = 0; i < map.Length; i++)
                {
                    if (m[i] == value)
                        m[i] = 0;
                    else if (m[i] > value)
                        m[i]--;
                }
            }
            selections.RemoveAt(index);
            // Current moves down only when it pointed past the new end, and becomes -1 when the
            // list is empty.
            currentSelection = Math.Min(currentSelection, selections.Count - 1);
        }

        private BrushToolEventArgs NewArgs(bool isBrush)
        {
            Selection selection = currentSelection >= 0 ? selections[currentSelection] : null;
            bool empty = selection == null || selection.Pixels == 0;
            bool sameType = selection != null && selection.Strokes.Count > 0 && selection.ColorMode == colorMode;
            return new BrushToolEventArgs(empty, sameType, !colorMode, isBrush);
        }

        public Rectangle GetLastBrushStrokeCoords()
        {
            return lastStrokeRect;
        }

        #endregion

        #region Local adjustment map

        /// <summary>
        /// The preview is now width x height: the local adjustment map is brought to that size.
        /// Strokes drawn at the former size can no longer be undone one by one.
        /// </summary>
        public void DownsizeSourcePhotosForPreview(int width, int height, float ratioToPrevious)
        {
            // Zero sizes and an unchanged size do nothing.
            if (width <= 0 || height <= 0 || mapSize == new Size(width, height))
                return;
            if (map != null)
            {
                // The full new size is the crop, so the whole map is scaled.
                PBuffer resized = GetResizedLocalAdjustmentMap(width, height, new Rectangle(0, 0, width, height));
                map.Dispose();
                map = resized;
            }
            mapSize = new Size(width, height);
            // Undo records hold map offsets for the old size, so they are dropped.
            foreach (Selection selection in selections)
                selection.Strokes.Clear();
            lastStrokeRect = Rectangle.Empty;
        }

        public PBuffer GetResizedLocalAdjustmentMap(int width, int height)
        {
            return GetResizedLocalAdjustmentMap(width, height, new Rectangle(0, 0, width, height));
        }

        /// <summary>
        /// The part crop of the map brought to srcWidth x srcHeight (nearest pixel), as a new
        /// buffer the caller disposes.
        /// </summary>
        public unsafe PBuffer GetResizedLocalAdjustmentMap(int srcWidth, int srcHeight, Rectangle crop)
        {
            PBuffer result = MemoryManager.AllocMem((long)crop.Width * crop.Height);
            // Cleared first, so without a map the result is all 0, no selection.
            result.Clear();
            if (map == null || mapSize.IsEmpty)
                return result;
            byte* m = (byte*)map.Address;
            byte* r = (byte*)result.Address;
            for (int y = 0; y < crop.Height; y++)
            {
                // Each result pixel reads the map pixel at the same relative place, scaled from
                // srcWidth x srcHeight to the map and clamped to its last row and column. Example:
                // a 400-wide map with srcWidth 800 is read at column 150 for result x 300.
                long sy = Math.Min(mapSize.Height - 1, (long)(crop.Y + y) * mapSize.Height / srcHeight);
                for (int x = 0; x < crop.Width; x++)
                {
                    long sx = Math.Min(mapSize.Width - 1, (long)(crop.X + x) * mapSize.Width / srcWidth);
                    r[(long)y * crop.Width + x] = m[sy * mapSize.Width + sx];
                }
            }
            return result;
        }

        private void EnsureMap()
        {
            // Made once, cleared to 0, at the shown photo's size unless a size was set before.
            if (mapSize.IsEmpty && displayImage.Photo != null)
                mapSize = displayImage.Photo.Size;
            if (map == null && !mapSize.IsEmpty)
            {
                map = MemoryManager.AllocMem((long)mapSize.Width * mapSize.Height);
                map.Clear();
            }
        }

        /// <summary>A point of the shown photo in the map's pixels.</summary>
        private Point ToMap(Point pixel)
        {
            // Without an image size the point is used as is. Example: an image 800 wide and a map
            // 400 wide turn x 300 into 150.
            if (displayImage.ImageWidth == 0 || displayImage.ImageHeight == 0)
                return pixel;
            return new Point(pixel.X * mapSize.Width / displayImage.ImageWidth, pixel.Y * mapSize.Height / displayImage.ImageHeight);
        }

        /// <summary>Sets a map pixel to the current selection, keeping what it held for undo.</summary>
        private unsafe void SetPixel(int x, int y)
        {
            long at = (long)y * mapSize.Width + x;
            byte* m = (byte*)map.Address;
            byte value = (byte)(currentSelection + 1);
            byte old = m[at];
            // Painting over the selection's own pixels changes and records nothing.
            if (old == value)
                return;
            // Only the first old value per stroke is kept.
            if (!stroke.Previous.ContainsKey(at))
                stroke.Previous[at] = old;
            // The pixel moves from its previous owner's count to the current selection's, keeping
            // every count equal to its pixels in the map.
            if (old > 0 && old <= selections.Count)
                selections[old - 1].Pixels--;
            selections[currentSelection].Pixels++;
            m[at] = value;
        }

        private unsafe void RestoreStroke(Stroke last)
        {
            if (map == null)
                return;
            byte* m = (byte*)map.Address;
            foreach (KeyValuePair<long, byte> pixel in last.Previous)
            {
                // Offsets past the map's end are skipped.
                if (pixel.Key >= map.Length)
                    continue;
                // Counts move back from the present owner to the old one.
                byte now = m[pixel.Key];
                if (now > 0 && now <= selections.Count)
                    selections[now - 1].Pixels--;
                if (pixel.Value > 0 && pixel.Value <= selections.Count)
                    selections[pixel.Value - 1].Pixels++;
                m[pixel.Key] = pixel.Value;
            }
        }

        /// <summary>Whether a pixel at distance (0 at the centre, 1 at the edge) of a soft edge is painted.</summary>
        private static bool Feathered(int x, int y, float distance, float softness)
        {
            // Up to 1 - softness everything is painted; beyond that, the falloff runs down to 0 at
            // the edge and is tested against the Bayer entry. Example: softness 0.5 and distance
            // 0.75 give falloff 0.5, so the 8 positions with entries below 8 are painted, half the
            // pattern.
            float inner = 1f - softness;
            if (distance <= inner)
                return true;
            float falloff = (1f - distance) / Math.Max(softness, 0.0001f);
            return falloff * 16f > Bayer[y & 3, x & 3];
        }

        /// <summary>Paints one brush dab centred on a map point.</summary>
        private void PaintDab(Point centre)
        {
            // The brush size is in displayed pixels and is brought to map scale, with radius half
            // of it and at least 1. Example: size 50, a 400-wide map and an 800-wide image give
            // radius 12.
            int radius = Math.Max(1, brushSize * mapSize.Width / Math.Max(1, displayImage.ImageWidth) / 2);
            float softness = brushSoftness / 100f;
            // The square around the centre is clipped to the map, so dabs at the border are cut.
            Rectangle dab = Rectangle.Intersect(new Rectangle(centre.X - radius, centre.Y - radius, 2 * radius + 1, 2 * radius + 1), new Rectangle(Point.Empty, mapSize));
            for (int y = dab.Top; y < dab.Bottom; y++)
                for (int x = dab.Left; x < dab.Right; x++)
                {
                    float dx = (x - centre.X) / (float)radius, dy = (y - centre.Y) / (float)radius;
                    // Round brushes measure straight-line distance and square ones the larger axis
                    // distance; both are 1 at the edge.
                    float distance = brushRound ? (float)Math.Sqrt(dx * dx + dy * dy) : Math.Max(Math.Abs(dx), Math.Abs(dy));
                    if (distance <= 1f && Feathered(x, y, distance, softness) && MatchesAutoMask(x, y))
                        SetPixel(x, y);
                }
            stroke.Bounds = stroke.Bounds.IsEmpty ? dab : Rectangle.Union(stroke.Bounds, dab);
        }

        /// <summary>The edge-aware brush paints only where the smoothed colour is near the colour where the stroke began.</summary>
        private unsafe bool MatchesAutoMask(int x, int y)
        {
            if (autoMaskColor == null)
                return true;
            int at = SmoothIndex(x, y);
            byte* s = (byte*)smoothColorImage.Address;
            // Each channel may differ by up to the tolerance: sensitivity 100 allows 8, 50 allows
            // 68, and 0 allows 128.
            int tolerance = (int)(8 + (100f - brushSensitivity) * 1.2f);
            for (int c = 0; c < 3; c++)
                if (Math.Abs(s[at + c] - autoMaskColor[c]) > tolerance)
                    return false;
            return true;
        }

        /// <summary>The byte offset in the smoothed colour image of a map pixel, the image having the map's proportions.</summary>
        private int SmoothIndex(int x, int y)
        {
            Size size = SizeOfPixels(smoothColorImage.Length / 3);
            int sx = Math.Min(size.Width - 1, x * size.Width / mapSize.Width);
            int sy = Math.Min(size.Height - 1, y * size.Height / mapSize.Height);
            return (sy * size.Width + sx) * 3;
        }

        private Size SizeOfPixels(long pixels)
        {
            // Recovers width and height from a pixel count, assuming the map's proportions.
            // Example: 40000 pixels and a 400x200 map give width round(sqrt(80000)) = 283 and
            // height 141.
            int width = (int)Math.Round(Math.Sqrt((double)pixels * mapSize.Width / mapSize.Height));
            return new Size(Math.Max(1, width), (int)Math.Max(1, pixels / Math.Max(1, width)));
        }

        /// <summary>Fills the lasso's outline (its points in map pixels) into the current selection.</summary>
        private void FillLasso(List<Point> outline)
        {
            // The outline's bounding box, grown by the feather and clipped to the map below.
            Rectangle bounds = Rectangle.Empty;
            foreach (Point p in outline)
                bounds = bounds.IsEmpty ? new Rectangle(p, new Size(1, 1)) : Rectangle.Union(bounds, new Rectangle(p, new Size(1, 1)));
            // The softness in displayed pixels brought to map scale.
            int feather = lassoSoftness * mapSize.Width / Math.Max(1, displayImage.ImageWidth);
            bounds.Inflate(feather, feather);
            bounds.Intersect(new Rectangle(Point.Empty, mapSize));
            for (int y = bounds.Top; y < bounds.Bottom; y++)
                for (int x = bounds.Left; x < bounds.Right; x++)
                {
                    bool inside = Inside(outline, x, y);
                    if (feather > 0)
                    {
                        // Within the feather band the outline itself sits at 0.5, inside pixels
                        // run from 0.5 toward 0 and outside ones toward 1, and Feathered with full
                        // softness dithers them, denser inside.
                        float edge = DistanceToOutline(outline, x, y) / feather;
                        if (edge < 1f && !Feathered(x, y, inside ? 0.5f - edge / 2 : 0.5f + edge / 2, 1f))
                            continue;
                        // Outside pixels beyond the band are never painted.
                        if (!inside && edge >= 1f)
                            continue;
                    }
                    else if (!inside)
                    {
                        continue;
                    }
                    SetPixel(x, y);
                }
            // The stroke's bounds are the whole searched box.
            stroke.Bounds = bounds;
        }

        private static bool Inside(List<Point> polygon, int x, int y)
        {
            // Even-odd rule: each outline edge crossed by a rightward ray from the point flips the
            // result, and the last point joins back to the first.
            bool inside = false;
            for (int i = 0, j = polygon.Count - 1; i < polygon.Count; j = i++)
                if ((polygon[i].Y > y) != (polygon[j].Y > y) &&
                    x < (polygon[j].X - polygon[i].X) * (float)(y - polygon[i].Y) / (polygon[j].Y - polygon[i].Y) + polygon[i].X)
                    inside = !inside;
            return inside;
        }

        private static float DistanceToOutline(List<Point> polygon, int x, int y)
        {
            float best = float.MaxValue;
            // The distance to each closed edge, with the projection clamped to the segment; a
            // zero-length edge is measured to its end point.
            for (int i = 0, j = polygon.Count - 1; i < polygon.Count; j = i++)
            {
                float ax = polygon[j].X, ay = polygon[j].Y, bx = polygon[i].X, by = polygon[i].Y;
                float lengthSq = (bx - ax) * (bx - ax) + (by - ay) * (by - ay);
                float t = lengthSq == 0 ? 0 : Math.Max(0, Math.Min(1, ((x - ax) * (bx - ax) + (y - ay) * (by - ay)) / lengthSq));
                float dx = x - (ax + t * (bx - ax)), dy = y - (ay + t * (by - ay));
                best = Math.Min(best, (float)Math.Sqrt(dx * dx + dy * dy));
            }
            return best;
        }

        /// <summary>Moves a lasso point onto the nearest edge of the magnet mask within the attach distance.</summary>
        private unsafe Point SnapToEdge(Point p)
        {
            if (magnetMask == null || lassoDistance <= 0)
                return p;
            Size size = SizeOfPixels((magnetMask.Length - 1) * 8);
            byte* mask = (byte*)magnetMask.Address;
            // The attach distance is in displayed pixels and is brought to map scale.
            int reach = lassoDistance * mapSize.Width / Math.Max(1, displayImage.ImageWidth);
            Point best = p;
            long bestDistance = long.MaxValue;
            // Searches the square around the point, keeping only the nearest set mask bit within
            // the circle of reach; with none in reach the point stays.
            for (int y = Math.Max(0, p.Y - reach); y <= Math.Min(mapSize.Height - 1, p.Y + reach); y++)
                for (int x = Math.Max(0, p.X - reach); x <= Math.Min(mapSize.Width - 1, p.X + reach); x++)
                {
                    long distance = (long)(x - p.X) * (x - p.X) + (long)(y - p.Y) * (y - p.Y);
                    if (distance >= bestDistance || distance > (long)reach * reach)
                        continue;
                    // The mask is read at the same relative place, where bit n lies in byte n / 8
                    // at bit n mod 8.
                    long bit = (long)Math.Min(size.Height - 1, y * size.Height / mapSize.Height) * size.Width + Math.Min(size.Width - 1, x * size.Width / mapSize.Width);
                    if ((bit >> 3) < magnetMask.Length && (mask[bit >> 3] & (1 << (int)(bit & 7))) != 0)
                    {
                        best = new Point(x, y);
                        bestDistance = distance;
                    }
                }
            return best;
        }

        #endregion

        #region Mouse

        private Point PixelAt(Point location)
        {
            return displayImage.GetImageRectangle(location, Size.Empty).Location;
        }

        private void DisplayMouseDown(object sender, MouseEventArgs e)
        {
            // No tool and no loupe work on the original or the split view.
            if (displayImage.Photo == null || ShowOriginal || IsViewSplit)
                return;
            Point pixel = PixelAt(e.Location);
            // Without a tool, a left click places the loupe.
            if (!brushActive && !lassoActive)
            {
                displayImage.DrawingMode = DisplayableImageControl.EDrawingMode.None;
                if (e.Button == MouseButtons.Left)
                    PlaceLoupe(pixel);
                return;
            }
            // A right click drops an open lasso.
            if (e.Button == MouseButtons.Right && lassoActive && lassoPoints.Count > 0)
            {
                CancelLasso();
                return;
            }
            if (e.Button != MouseButtons.Left)
                return;
            EnsureMap();
            if (map == null || currentSelection < 0)
                return;
            if (lassoActive)
            {
                // StartSelection is raised only for a lasso's first point; in polygon mode each
                // further click adds a point.
                if (lassoPoints.Count == 0 && StartSelection != null)
                    StartSelection(this, EventArgs.Empty);
                lassoPoints.Add(SnapToEdge(ToMap(pixel)));
                return;
            }
            if (StartSelection != null)
                StartSelection(this, EventArgs.Empty);
            stroke = new Stroke();
            lastPoint = ToMap(pixel);
            autoMaskColor = null;
            // The colour under the press point, clamped into the map, is the reference for the
            // whole stroke.
            if (autoMask && smoothColorImage != null)
            {
                int at = SmoothIndex(Math.Max(0, Math.Min(mapSize.Width - 1, lastPoint.X)), Math.Max(0, Math.Min(mapSize.Height - 1, lastPoint.Y)));
                autoMaskColor = new[] { smoothColorImage[at], smoothColorImage[at + 1], smoothColorImage[at + 2] };
            }
            PaintDab(lastPoint);
        }

        private void DisplayImageMouseMove(object sender, MouseEventArgs e)
        {
            if ((e.Button & MouseButtons.Left) == 0 || map == null)
                return;
            Point p = ToMap(e.Location);
            if (stroke != null && brushActive)
            {
                // Dabs are spaced a quarter of the map-scale brush size apart along the line from
                // the last point, so fast moves leave no gaps. Example: size 50 on an 800-wide
                // image with a 400-wide map gives a step of 6, and a 30-pixel move paints 5 dabs.
                int step = Math.Max(1, brushSize * mapSize.Width / Math.Max(1, displayImage.ImageWidth) / 4);
                int steps = Math.Max(1, (int)(Math.Sqrt((p.X - lastPoint.X) * (p.X - lastPoint.X) + (p.Y - lastPoint.Y) * (p.Y - lastPoint.Y)) / step));
                for (int i = 1; i <= steps; i++)
                    PaintDab(new Point(lastPoint.X + (p.X - lastPoint.X) * i / steps, lastPoint.Y + (p.Y - lastPoint.Y) * i / steps));
                lastPoint = p;
            }
            else if (lassoActive && lassoMode == LassoArgs.ModeFreehand && lassoPoints.Count > 0)
            {
                Point last = lassoPoints[lassoPoints.Count - 1];
                // A freehand lasso takes a new point only once it has moved 3 or more pixels, x
                // and y distances added.
                if (Math.Abs(p.X - last.X) + Math.Abs(p.Y - last.Y) >= 3)
                    lassoPoints.Add(SnapToEdge(p));
            }
        }

        private void DisplayMouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return;
            if (stroke != null && brushActive)
            {
                FinishStroke(false);
            }
            else if (lassoActive && lassoMode == LassoArgs.ModeFreehand && lassoPoints.Count > 0)
            {
                CloseLasso();
            }
        }

        private void DisplayMouseDoubleClick(object sender, MouseEventArgs e)
        {
            // A polygon lasso closes on a double click.
            if (lassoActive && lassoMode == LassoArgs.ModePolygon && lassoPoints.Count > 0)
                CloseLasso();
        }

        private void CloseLasso()
        {
            // Fewer than 3 points enclose nothing, so the lasso is cancelled.
            if (lassoPoints.Count < 3)
            {
                CancelLasso();
                return;
            }
            stroke = new Stroke();
            FillLasso(new List<Point>(lassoPoints));
            lassoPoints.Clear();
            FinishStroke(true);
        }

        private void CancelLasso()
        {
            lassoPoints.Clear();
            displayImage.DrawingMode = DisplayableImageControl.EDrawingMode.None;
            displayImage.DrawingMode = DisplayableImageControl.EDrawingMode.Free;
            if (EndSelection != null)
                EndSelection(this, EventArgs.Empty);
            if (LassoRemoved != null)
                LassoRemoved(this, magnetMask != null && lassoDistance > 0);
        }

        /// <summary>Keeps the stroke for undo and has the controller render the selections again.</summary>
        private void FinishStroke(bool isLasso)
        {
            Selection selection = selections[currentSelection];
            // A selection without earlier strokes raises NewSelectionAdded for a brush stroke.
            bool wasEmpty = selection.Strokes.Count == 0;
            selection.IsLasso = isLasso;
            selection.ColorMode = colorMode;
            // Opacity follows the brush at the last brush stroke; a lasso leaves it.
            if (!isLasso)
                selection.Opacity = brushOpacity;
            selection.Strokes.Add(stroke);
            lastStrokeRect = stroke.Bounds;
            stroke = null;
            autoMaskColor = null;
            if (EndSelection != null)
                EndSelection(this, EventArgs.Empty);
            if (isLasso && LassoSelectionAdded != null)
                LassoSelectionAdded(this, EventArgs.Empty);
            else if (wasEmpty && NewSelectionAdded != null)
                NewSelectionAdded(this, EventArgs.Empty);
            if (SelectiveAdjustmentApplied != null)
                SelectiveAdjustmentApplied(this, NewArgs(!isLasso));
        }

        #endregion

        private KButton NewButton(string text, EventHandler click)
        {
            KButton button = new KButton();
            button.Text = text;
            // Wide enough for the text plus 16, and never narrower than it is tall.
            button.Size = new Size(Math.Max(ButtonHeight, TextRenderer.MeasureText(text, Font).Width + 16), ButtonHeight);
            button.Click += click;
            Controls.Add(button);
            return button;
        }

        private KCheckBox NewToggle(string text, EventHandler checkedChanged)
        {
            KCheckBox toggle = new KCheckBox();
            toggle.Appearance = Appearance.Button;
            toggle.Text = text;
            toggle.TextAlign = ContentAlignment.MiddleCenter;
            toggle.Size = new Size(TextRenderer.MeasureText(text, Font).Width + 16, ButtonHeight);
            toggle.CheckedChanged += checkedChanged;
            Controls.Add(toggle);
            return toggle;
        }

        /// <summary>Runs action on the window's thread: the controller calls in from its render threads.</summary>
        private void OnUiThread(Action action)
        {
            // Without a handle BeginInvoke cannot be used, so the action runs on the caller's
            // thread.
            if (IsHandleCreated && InvokeRequired)
                BeginInvoke(action);
            else
                action();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (map != null)
                    map.Dispose();
                if (magnetMask != null)
                    magnetMask.Dispose();
                if (smoothColorImage != null)
                    smoothColorImage.Dispose();
                // The shown photo is disposed here, as SetPhoto and ViewTypeChanged made the form
                // its owner.
                if (displayImage.Photo != null)
                    displayImage.Photo.Dispose();
                toolTip.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
