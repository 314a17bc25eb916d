/*
 * Lets the user pick one of five blending methods with radio buttons, shows that method's settings
 * control, keeps presets for Adjust and Intensive, and raises events that start preview or final
 * processing. The constructor saves the designer text templates, and InitForm must then run once
 * to build the settings controls, presets and handlers. A method change flows from
 * OnCurrentMethodChanged through SetSelectedPreset, a registry save, CurrentMethodChanged and
 * SetInnerControl, which lays out the panels again through ResetMethodSize. curMethod is the
 * shared state read by CurrentControl, GetSliderSettings and SetSelectedPreset. Worker threads
 * call back through methods that move onto the UI thread with Invoke.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using AldeFen.Processing;
using Quarevel.Utils;
using ZaltaNix;
using ZaltaNix.Blending;
using Quarevel.Misc;
using AldeFen;
using AldeFen.Processing.Settings;

namespace Quarevel.Forms.Blending
{
	/// <summary>
	/// curMethod is the single selected method. The checked radio button, the visible settings
	/// control, the visible preset and the settings returned by GetSliderSettings are all derived
	/// from it.
	/// </summary>
	public class BlendingForm : QuarevelForm
	{
        #region Fields

        #region Method Choice Controls

        private KRadioButton rbnAverage;
        private KRadioButton rbnAuto;
        private KRadioButton rbnAdjust;
        private KRadioButton rbnIntensive;
        private KRadioButton rbnTwoImages;
        #endregion

        /// <summary>
        /// The designer text is a format template with a minutes and a seconds placeholder. It is
        /// saved in initialEstimateText so that SetEstimate can fill it again on every call.
        /// </summary>
        private Label lblEstimate;

        #region Settings Controls

        /// <summary>
        /// These three are created in SetCustomControls, not in InitializeComponent, so they are
        /// null until InitForm runs. The SettingsChanged add accessor dereferences the two slider
        /// controls, so a subscription made before then fails.
        /// </summary>
        private IntensiveSlidersControl ctrlIntensive;
        private AdjustSlidersControl ctrlAdjust;
        private TwoImagesControl ctrlTwo;

        /// <summary>
        /// Holds one entry per element of MethodsWithPreset, in the same order. It is null until
        /// InitPresets runs, which the SettingsChanged accessors check for.
        /// </summary>
        private PresetControl[] presets;
        private bool cropEventSet;

        #endregion

        #endregion

        /// <summary>
        /// Only these methods get a PresetControl. For any other method SetSelectedPreset hides
        /// every preset, and lblPreset is hidden with them.
        /// </summary>
        private readonly EBlendingType[] MethodsWithPreset = { EBlendingType.Adjust, EBlendingType.Intensive };

        private bool HasPresets
        {
            get
            {
                foreach (EBlendingType m in MethodsWithPreset)
                {
                    if (CurrentMethod == m)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Order matters: indexes here line up with innerControls, the rbn array in
        /// SetCheckedRadioButton and the Tag strings on the radio buttons.
        /// </summary>
        private static readonly EBlendingType[] Methods = { EBlendingType.Average, EBlendingType.Auto, EBlendingType.Adjust, EBlendingType.TwoPhotos, EBlendingType.Intensive };
        /// <summary>
        /// A full preview refresh is needed only when the preview isn't limited to the crop area.
        /// </summary>
        public bool RefreshPreview
        {
	get { return !chkCrop.Checked; }
	}

        public bool RefreshCrop
	{
	// Crop refresh does not apply to the Intensive method.
	get { return CurrentMethod != EBlendingType.Intensive && ShowCrop; }
	}

        private int CurrentMethodIndex
        {
            get
            {
                for (int i = 0; i < Methods.Length; i++)
                {
                    if (Methods[i] == curMethod)
                        return i;
                }
                return 0;
            }
        }

        /// <summary>
        /// Holds one control per slot of Methods and is filled in SetCustomControls.
        /// ResetMethodSize returns early while it is still null.
        /// </summary>
        private Control[] innerControls;

        private RoundedPanel panelNoMethod;
        private Panel panelSettings;
        /// <summary>
        /// Holds the designer text of lblNoSettings with a placeholder for the method name. The
        /// original must be kept because every read of CurrentControl overwrites
        /// lblNoSettings.Text.
        /// </summary>
        private string initialNoMethodText;
        private string initialEstimateText;
        private DisplayableImageControl dispImage;
        private Label lblRefresh;
        private bool handleIsCreated = false;
        private Panel panelMethod;

        /// <summary>
        /// The initializer reads the last saved method, so the form opens on the previous choice.
        /// OnCurrentMethodChanged writes each new choice back to the registry.
        /// </summary>
        private EBlendingType curMethod = RegistryAccess.BlendingType;

        /// <summary>
        /// The setter changes only the field. It does not check a radio button, swap the settings
        /// control or pick a preset.
        /// </summary>
        public EBlendingType CurrentMethod
        {
            get { return curMethod; }
            set { curMethod = value; }
        }

        /// <summary>
        /// Returns null only if curMethod is not listed in Methods. Callers dereference the result
        /// directly.
        /// </summary>
        private Control CurrentControl
        {
            get
            {
                for (int i = 0; i < Methods.Length; i++)
                {
                    if (Methods[i] == curMethod)
                    {
                        // This getter also rewrites the no-settings label on each read, formatting
                        // the method name into the text kept from the designer.
                        lblNoSettings.Text = String.Format(initialNoMethodText, MethodName);
                        // TwoPhotos falls back to the no-settings panel until ctrlTwo exists and
                        // reports more than two images, since the choice of two images only
                        // matters then.
                        if (curMethod == EBlendingType.TwoPhotos && (ctrlTwo == null || !ctrlTwo.HasMoreThanTwoImages))
                            return panelNoMethod;
                        // For Average and Auto this slot also holds panelNoMethod. Adjust and
                        // Intensive get their slider controls, and TwoPhotos gets ctrlTwo once it
                        // has more than two images.
                        return innerControls[i];
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// InitializeComponent has to run first, because the lines after it copy label texts that
        /// the designer loads from resources.
        /// </summary>
        public BlendingForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // This copy must happen before any read of CurrentControl, since that getter replaces
            // the label text with the formatted result.
            initialNoMethodText = lblNoSettings.Text;
            initialEstimateText = lblEstimate.Text;
            OverrideDpiWidth = true;
        }

        /// <summary>
        /// Overrides the method read from the registry by the field initializer. It takes effect
        /// only when applied before InitForm.
        /// </summary>
        public BlendingForm(EBlendingType method)
            : this()
        {
            curMethod = method;
        }

        #region Presets

        /// <summary>
        /// Builds one PresetControl per method in MethodsWithPreset, placed over the designer
        /// placeholder, then disposes the placeholder. ctrlPreset then points at one of these until
        /// SetSelectedPreset picks another.
        /// </summary>
        private void InitPresets()
        {
            presets = new PresetControl[MethodsWithPreset.Length];

            for (int i = 0; i < MethodsWithPreset.Length; i++)
            {
                // Each preset starts from sticky or default settings, chosen by the same registry
                // flag that SetSelectedPreset and SetSliderValuesFromSettings check.
                BlendingSettings bs = new BlendingSettings(MethodsWithPreset[i]);
                if (RegistryAccess.UsePreviousSettings)
                    bs.SetSticky();
                else
                    bs.SetDefault();
                presets[i] = new PresetControl((int)MethodsWithPreset[i], bs);
                presets[i].Location = ctrlPreset.Location;
                presets[i].Size = ctrlPreset.Size;
                presets[i].Visible = false;
                // When the user picks a preset, PresetSettingsChanged copies its values onto the
                // sliders.
                presets[i].SettingsChanged += new QuarevelEvents.SettingsChangedHandler(PresetSettingsChanged);
                // Each preset is added to the placeholder's parent container at the same location
                // and size, so all presets overlap and only visibility tells them apart.
                ctrlPreset.Parent.Controls.Add(presets[i]);
            }

            // The placeholder's location and size must be read before this call, in the loop
            // above.
            ctrlPreset.Dispose();
            // This call makes the preset for curMethod visible, re-points ctrlPreset at it and
            // pushes its values to the sliders.
            SetSelectedPreset();
        }

        /// <summary>
        /// The hook is removed while the preset list is updated, so events raised by that update
        /// don't re-enter this handler.
        /// </summary>
        private void OnSettingsChanged(bool manual)
        {
            UnRegisterSettingsChangedHook();

            // Adds the current slider values, as GetSliderSettings builds them for curMethod, to
            // the list of the preset that ctrlPreset points at.
            ctrlPreset.AddSettingsToList(GetSliderSettings());

            RegisterSettingsChangedHook();
        }

        private void RegisterSettingsChangedHook()
        {
            // The subscription goes through the custom SettingsChanged accessor, so
            // OnSettingsChanged is attached to both slider controls and to each preset in the
            // array.
            SettingsChanged += OnSettingsChanged;
        }

        private void UnRegisterSettingsChangedHook()
        {
            SettingsChanged -= OnSettingsChanged;
        }

        #endregion

        /// <summary>
        /// Must run once, after construction and before any method change. It creates the inner
        /// controls, wires the radio buttons only after the initial check is set so no change event
        /// fires, then builds the presets.
        /// </summary>
        public void InitForm(PhotoImage[] thumbnailImages, string title)
        {
            SetCheckedRadioButton();
            // This call must come before the lines below, which write to ctrlTwo, and before
            // InitPresets, which copies values onto the sliders it creates.
            SetCustomControls(thumbnailImages);

            // The form title from resources is a format template, and the caller's title fills its
            // first placeholder.
            Text = String.Format(Text, title);

            // The first two thumbnails, when present, are the default pair for the two-image
            // method.
            if (thumbnailImages != null && thumbnailImages.Length > 0)
                ctrlTwo.FirstSelected = thumbnailImages[0];
            if (thumbnailImages != null && thumbnailImages.Length > 1)
                ctrlTwo.SecondSelected = thumbnailImages[1];

            // Copies the crop state, which may have been set through ShowCrop before this call.
            chkCrop.Enabled = showCrop;

            // init event handlers
            rbnTwoImages.CheckedChanged += OnCurrentMethodChanged;
            // All five buttons share one handler, which uses the button's Tag to find the method.
            rbnIntensive.CheckedChanged += OnCurrentMethodChanged;
            rbnAdjust.CheckedChanged += OnCurrentMethodChanged;
            rbnAuto.CheckedChanged += OnCurrentMethodChanged;
            rbnAverage.CheckedChanged += OnCurrentMethodChanged;

            // Presets must exist before RegisterSettingsChangedHook, or the SettingsChanged add
            // accessor will skip them.
            InitPresets();

            RegisterSettingsChangedHook();
        }

        /// <summary>
        /// Checks the button whose slot in Methods equals curMethod. If nothing matches, rbnAverage
        /// stays checked from the designer while curMethod keeps its value.
        /// </summary>
        private void SetCheckedRadioButton()
        {
            RadioButton[] rbn = { rbnAverage, rbnAuto, rbnAdjust, rbnTwoImages, rbnIntensive };

            for (int i = 0; i < Methods.Length; i++)
            {
                if (Methods[i] == curMethod)
                    rbn[i].Checked = true;
            }
        }
        #region Events
        public event MouseEventHandler ImageMouseMove
        {
            // These accessors attach handlers straight to dispImage. To remove a handler, pass the
            // same delegate instance that was added.
            add { dispImage.ImageMouseMove += value; }
            remove { dispImage.ImageMouseMove -= value; }
        }
        public event MouseEventHandler ImageMouseDown
        {
            add { dispImage.MouseDown += value; }
            remove { dispImage.MouseDown -= value; }
        }
        public event MouseEventHandler ImageMouseUp
        {
            add { dispImage.MouseUp += value; }
            remove { dispImage.MouseUp -= value; }
        }
        public event EventHandler ImageMouseEnter
        {
            add { dispImage.MouseEnter += value; }
            remove { dispImage.MouseEnter -= value; }
        }
        public event EventHandler ImageMouseLeave
        {
            add { dispImage.MouseLeave += value; }
            remove { dispImage.MouseLeave -= value; }
        }
        /// <summary>
        /// Subscribing attaches to both slider controls and to every preset created so far. A
        /// handler added before InitPresets never reaches the presets.
        /// </summary>
        public event QuarevelEvents.SettingsChangedHandler SettingsChanged
        {
            add
            {
                ctrlIntensive.SettingsChanged += value;
                ctrlAdjust.SettingsChanged += value;
                if (presets != null)
                {
                    foreach (PresetControl p in presets)
                        if (p != null)
                            p.SettingsChanged += value;
                }
            }
            remove
            {
                ctrlIntensive.SettingsChanged -= value;
                ctrlAdjust.SettingsChanged -= value;
                if (presets != null)
                {
                    foreach (PresetControl p in presets)
                        if (p != null)
                            p.SettingsChanged -= value;
                }
            }
        }
        /// <summary>
        /// Backing delegate for CurrentMethodChanged. It is raised with the new method value after
        /// the radio button change has been handled.
        /// </summary>
        private QuarevelEvents.BlendingMethodChangedHandler currentMethodChanged;
		
        /// <summary>
        /// The add and remove accessors lock on the form so concurrent subscribers don't lose
        /// updates to the delegate.
        /// </summary>
        public event QuarevelEvents.BlendingMethodChangedHandler CurrentMethodChanged
        {
            add
            {
                lock (this)
                {
                    currentMethodChanged = (QuarevelEvents.BlendingMethodChangedHandler)Delegate.Combine(currentMethodChanged, value);
                }
            }
            remove
            {
                lock (this)
                {
                    currentMethodChanged = (QuarevelEvents.BlendingMethodChangedHandler)Delegate.Remove(currentMethodChanged, value);
                }
            }
        }

        /// <summary>
        /// OnCurrentMethodChanged calls this after the registry write and before SetInnerControl.
        /// Listeners therefore see the new curMethod while the old settings control is still shown.
        /// </summary>
        private void FireCurrentMethodChanged()
        {
            if (currentMethodChanged != null)
                currentMethodChanged(CurrentMethod);
        }

        public event EventHandler CropOnlyCheckedChanged
        {
            // Subscribers get the check box's own CheckedChanged event, so they read
            // RefreshPreview themselves to learn the new state.
            add { chkCrop.CheckedChanged += value; }
            remove { chkCrop.CheckedChanged -= value; }
        }
        public bool ShowCrop
        {
            get
            {
                return showCrop;
            }
            set
            {
                showCrop = value;
                chkCrop.Enabled = value;
                // Disabling crop also clears the check, so RefreshPreview reads true again.
                if (value == false)
                    chkCrop.Checked = false;
            }
        }
        /// <summary>
        /// It starts out false, so InitForm disables chkCrop unless ShowCrop was set to true
        /// beforehand.
        /// </summary>
        private bool showCrop;
	
		/// <summary>
		/// Returns the localized name of curMethod. CurrentControl formats this name into
		/// lblNoSettings.
		/// </summary>
		public string MethodName { get { return LocalText.GetMethodName(curMethod); } }

        public event StartProcessHandler ProcessingNeeded
        {
            add
            {
                lock (this)
                {
                    processingNeeded = (StartProcessHandler)Delegate.Combine(processingNeeded, value);
                }
            }
            remove
            {
                lock (this)
                {
                    processingNeeded = (StartProcessHandler)Delegate.Remove(processingNeeded, value);
                }
            }
        }
		
        private BlendingForm.StartProcessHandler processingNeeded;

        /// <summary>
        /// isPreview is true for a preview run, which TwoImagesSelectionChanged raises, and false
        /// for the final run, which ApplyBlending raises.
        /// </summary>
        public delegate void StartProcessHandler(bool isPreview);

        private void FireProcessingNeeded(bool isPreview)
        {
            if (processingNeeded != null)
                processingNeeded(isPreview);
        }

        #endregion

        #region Image, Sliders, etc

        private void SetCustomControls(PhotoImage[] thumbnailImages)
        {
            // Each settings control is created hidden at the origin of panelSettings, so all of
            // them stack in one spot and SetInnerControl shows one at a time. Only ctrlAdjust gets
            // a fixed size of 200 by 368; the others keep their own default sizes.
            ctrlAdjust = new AdjustSlidersControl();
            ctrlAdjust.Visible = false;
            panelSettings.Controls.Add(ctrlAdjust);
            ctrlAdjust.Location = new Point(0, 0);
            ctrlAdjust.Size = new Size(200, 368);

            ctrlIntensive = new IntensiveSlidersControl();
            ctrlIntensive.Visible = false;
            panelSettings.Controls.Add(ctrlIntensive);
            ctrlIntensive.Location = new Point(0, 0);
            // This call runs only after both slider controls exist, because it writes to both of
            // them.
            SetSliderValuesFromSettings();

            ctrlTwo = new TwoImagesControl(thumbnailImages);
            ctrlTwo.Visible = false;
            panelSettings.Controls.Add(ctrlTwo);
            ctrlTwo.Location = new Point(0, 0);
            // Each change to the image pair raises ProcessingNeeded with isPreview set to true.
            ctrlTwo.SelectionChanged += TwoImagesSelectionChanged;

            // Same order as Methods. Average and Auto have no sliders, so both slots share
            // panelNoMethod.
            innerControls = new Control[] { 
                panelNoMethod, 
                panelNoMethod,
                ctrlAdjust,
                ctrlTwo,
                ctrlIntensive, 
            };

            // The first layout pass measures the change against panelNoMethod, because every new
            // control is still hidden at this point.
            SetInnerControl();
        }

        /// <summary>
        /// Only fields for the current method are filled. Others keep whatever the BlendingSettings
        /// constructor gives them.
        /// </summary>
        public BlendingSettings GetSliderSettings()
        {
            // For Average and Auto the object is returned as the BlendingSettings constructor
            // leaves it, since no branch below matches those methods.
            BlendingSettings ts = new BlendingSettings(curMethod);
            if (curMethod == EBlendingType.Intensive)
            {
                ts.IntensiveStrength = ctrlIntensive.Strength;
                ts.IntensiveColorSaturation = ctrlIntensive.ColorSaturation;
                ts.IntensiveRadius = ctrlIntensive.Radius;
            }
            if (curMethod == EBlendingType.Adjust)
            {
                ts.AdjustBlendingPoint = ctrlAdjust.BlendingPoint;
                ts.AdjustColorSaturation = ctrlAdjust.ColorSaturation;
                ts.AdjustAccentuation = ctrlAdjust.Accentuation;
                ts.AdjustShadows = ctrlAdjust.Shadows;
                ts.AdjustWhiteClip = ctrlAdjust.WhiteClip;
                ts.AdjustBlackClip = ctrlAdjust.BlackClip;
                ts.AdjustMidtone = ctrlAdjust.Midtone;
                ts.Is360 = ctrlAdjust.Is360;
            }
            if (curMethod == EBlendingType.TwoPhotos)
            {
                // These are the positions of the two chosen images as ctrlTwo reports them.
                // InitForm preselects thumbnails 0 and 1.
                ts.TwoImagesIndexImage1 = ctrlTwo.GetIndexImage1();
                ts.TwoImagesIndexImage2 = ctrlTwo.GetIndexImage2();
            }

            return ts;
        }
        /// <summary>
        /// Sets the values of the sliders based on the registry values
        /// </summary>
        public void SetSliderValuesFromSettings()
        {
            BlendingSettings settings = new BlendingSettings(CurrentMethod);
            if (RegistryAccess.UsePreviousSettings)
                settings.SetSticky();
            else
                settings.SetDefault();
            SetSliderValuesFromSettings(settings);
        }

        /// <summary>
        /// Intensive and Adjust sliders are both set whatever method is active. Two-image selection
        /// is not part of the settings.
        /// </summary>
        public void SetSliderValuesFromSettings(BlendingSettings settings)
        {
            ctrlIntensive.Strength = settings.IntensiveStrength;
            ctrlIntensive.ColorSaturation = settings.IntensiveColorSaturation;
            ctrlIntensive.Radius = settings.IntensiveRadius;

            ctrlAdjust.BlendingPoint = settings.AdjustBlendingPoint;
            ctrlAdjust.ColorSaturation = settings.AdjustColorSaturation;
            ctrlAdjust.Accentuation = settings.AdjustAccentuation;
            ctrlAdjust.Shadows = settings.AdjustShadows;
            ctrlAdjust.WhiteClip = settings.AdjustWhiteClip;
            ctrlAdjust.BlackClip = settings.AdjustBlackClip;
            ctrlAdjust.Midtone = settings.AdjustMidtone;
            ctrlAdjust.Is360 = settings.Is360;
        }

        public void SetEstimate(int estimatedMn, int estimatedSec)
        {
            // For example, SetEstimate(2, 5) puts 2 into the template's minutes placeholder and 5
            // into its seconds placeholder.
            lblEstimate.Text = String.Format(initialEstimateText, estimatedMn, estimatedSec);
        }

        /// <summary>
        /// This may be called from a worker thread, so it re-invokes on the UI thread. Method and
        /// settings panels stay locked until ExitPreviewRefreshMode.
        /// </summary>
        public void EnterPreviewRefreshMode()
        {
            if (InvokeRequired)
            {
                // Invoke blocks until the UI thread has run the method, so the form is locked by
                // the time the caller continues.
                Invoke(new MethodInvoker(EnterPreviewRefreshMode));
                return;
            }

            // The wait cursor stays until the finally block of ExitPreviewRefreshMode runs on the
            // UI thread.
            Cursor = Cursors.WaitCursor;
            lblRefresh.Visible = true;
            panelMethod.Enabled = false;
            panelSettings.Enabled = false;
        }

        /// <summary>
        /// Errors are only traced. The finally block still restores the default cursor.
        /// </summary>
        public void ExitPreviewRefreshMode()
        {
            try
            {
                if (InvokeRequired)
                {
                    // After this call returns, the finally block runs on the calling thread, where
                    // InvokeRequired is true. The cursor is therefore reset only inside the call
                    // that Invoke runs on the UI thread.
                    Invoke(new MethodInvoker(ExitPreviewRefreshMode));
                    return;
                }

                lblRefresh.Visible = false;
                panelMethod.Enabled = true;
                panelSettings.Enabled = true;
            }
            catch (Exception ex)
            {
                MiscUtils.TraceMsg("Caught exception in ExitPreviewRefreshMode:\n{0}", ex);
            }
            finally
            {
                if (!InvokeRequired)
                    Cursor = Cursors.Default;
            }
        }

        public PhotoImage PreviewImage
        {
            get
            { return dispImage.Photo; }
            set 
            { 
                if (InvokeRequired)
                {
                    // The lambda sets this same property again on the UI thread, where the direct
                    // path below runs.
                    Invoke(new MethodInvoker(() => PreviewImage = value));
                    return;
                }
                dispImage.SetPhotoImage(value);
                // Resizing after the photo changes lets the form grow to fit the new image
                // dimensions.
                ResizeDispImage();
            }
        }

        #endregion

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        public void SetIsPanoEnability(bool enable)
        {
            // Forwards the flag to ctrlAdjust, which exists only after InitForm.
            ctrlAdjust.SetIsPanoEnability(enable);
        }

        #region dispose
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            { components.Dispose(); }
            base.Dispose(disposing);
        }
        #endregion
        #region Designer generated code

        /// <summary>
        /// Most layout values come from the resource file. The wiring that matters for the method
        /// logic is the Tag strings "0" to "4", rbnAverage checked by default, and the ctrlPreset
        /// placeholder that InitPresets replaces.
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(BlendingForm));
            this.rbnAverage = new ZaltaNix.KRadioButton();
            this.rbnAuto = new ZaltaNix.KRadioButton();
            this.rbnAdjust = new ZaltaNix.KRadioButton();
            this.rbnIntensive = new ZaltaNix.KRadioButton();
            this.rbnTwoImages = new ZaltaNix.KRadioButton();
            this.panelNoMethod = new ZaltaNix.RoundedPanel();
            this.lblNoSettings = new System.Windows.Forms.Label();
            this.lblEstimate = new System.Windows.Forms.Label();
            this.btnProcess = new KButton();
            this.dispImage = new ZaltaNix.DisplayableImageControl();
            this.chkCrop = new ZaltaNix.KCheckBox();
            this.panelSettings = new System.Windows.Forms.Panel();
            this.lblRefresh = new System.Windows.Forms.Label();
            this.panelMethod = new System.Windows.Forms.Panel();
            this.pnlMain = new ZaltaNix.RoundedPanel();
            this.pnlProcess = new System.Windows.Forms.Panel();
            this.lblPreset = new System.Windows.Forms.Label();
            this.ctrlPreset = new ZaltaNix.PresetControl();
            this.pnlOptions = new System.Windows.Forms.Panel();
            this.panelNoMethod.SuspendLayout();
            this.panelSettings.SuspendLayout();
            this.panelMethod.SuspendLayout();
            this.pnlMain.SuspendLayout();
            this.pnlProcess.SuspendLayout();
            this.pnlOptions.SuspendLayout();
            this.SuspendLayout();
            // 
            // rbnAverage
            // 
            this.rbnAverage.AccessibleDescription = resources.GetString("rbnAverage.AccessibleDescription");
            this.rbnAverage.AccessibleName = resources.GetString("rbnAverage.AccessibleName");
            this.rbnAverage.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("rbnAverage.Anchor")));
            this.rbnAverage.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("rbnAverage.Appearance")));
            this.rbnAverage.BackColor = System.Drawing.Color.Transparent;
            this.rbnAverage.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("rbnAverage.BackgroundImage")));
            this.rbnAverage.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("rbnAverage.CheckAlign")));
            this.rbnAverage.Checked = true;
            this.rbnAverage.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("rbnAverage.Dock")));
            this.rbnAverage.Enabled = ((bool)(resources.GetObject("rbnAverage.Enabled")));
            this.rbnAverage.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("rbnAverage.FlatStyle")));
            this.rbnAverage.Font = ((System.Drawing.Font)(resources.GetObject("rbnAverage.Font")));
            this.rbnAverage.Image = ((System.Drawing.Image)(resources.GetObject("rbnAverage.Image")));
            this.rbnAverage.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("rbnAverage.ImageAlign")));
            this.rbnAverage.ImageIndex = ((int)(resources.GetObject("rbnAverage.ImageIndex")));
            this.rbnAverage.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("rbnAverage.ImeMode")));
            this.rbnAverage.Location = ((System.Drawing.Point)(resources.GetObject("rbnAverage.Location")));
            this.rbnAverage.Name = "rbnAverage";
            this.rbnAverage.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("rbnAverage.RightToLeft")));
            this.rbnAverage.Size = ((System.Drawing.Size)(resources.GetObject("rbnAverage.Size")));
            this.rbnAverage.TabIndex = ((int)(resources.GetObject("rbnAverage.TabIndex")));
            this.rbnAverage.TabStop = true;
            this.rbnAverage.Tag = "0";
            this.rbnAverage.Text = resources.GetString("rbnAverage.Text");
            this.rbnAverage.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("rbnAverage.TextAlign")));
            this.rbnAverage.Visible = ((bool)(resources.GetObject("rbnAverage.Visible")));
            // 
            // rbnAuto
            // 
            this.rbnAuto.AccessibleDescription = resources.GetString("rbnAuto.AccessibleDescription");
            this.rbnAuto.AccessibleName = resources.GetString("rbnAuto.AccessibleName");
            this.rbnAuto.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("rbnAuto.Anchor")));
            this.rbnAuto.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("rbnAuto.Appearance")));
            this.rbnAuto.BackColor = System.Drawing.Color.Transparent;
            this.rbnAuto.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("rbnAuto.BackgroundImage")));
            this.rbnAuto.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("rbnAuto.CheckAlign")));
            this.rbnAuto.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("rbnAuto.Dock")));
            this.rbnAuto.Enabled = ((bool)(resources.GetObject("rbnAuto.Enabled")));
            this.rbnAuto.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("rbnAuto.FlatStyle")));
            this.rbnAuto.Font = ((System.Drawing.Font)(resources.GetObject("rbnAuto.Font")));
            this.rbnAuto.Image = ((System.Drawing.Image)(resources.GetObject("rbnAuto.Image")));
            this.rbnAuto.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("rbnAuto.ImageAlign")));
            this.rbnAuto.ImageIndex = ((int)(resources.GetObject("rbnAuto.ImageIndex")));
            this.rbnAuto.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("rbnAuto.ImeMode")));
            this.rbnAuto.Location = ((System.Drawing.Point)(resources.GetObject("rbnAuto.Location")));
            this.rbnAuto.Name = "rbnAuto";
            this.rbnAuto.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("rbnAuto.RightToLeft")));
            this.rbnAuto.Size = ((System.Drawing.Size)(resources.GetObject("rbnAuto.Size")));
            this.rbnAuto.TabIndex = ((int)(resources.GetObject("rbnAuto.TabIndex")));
            this.rbnAuto.Tag = "1";
            this.rbnAuto.Text = resources.GetString("rbnAuto.Text");
            this.rbnAuto.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("rbnAuto.TextAlign")));
            this.rbnAuto.Visible = ((bool)(resources.GetObject("rbnAuto.Visible")));
            // 
            // rbnAdjust
            // 
            this.rbnAdjust.AccessibleDescription = resources.GetString("rbnAdjust.AccessibleDescription");
            this.rbnAdjust.AccessibleName = resources.GetString("rbnAdjust.AccessibleName");
            this.rbnAdjust.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("rbnAdjust.Anchor")));
            this.rbnAdjust.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("rbnAdjust.Appearance")));
            this.rbnAdjust.BackColor = System.Drawing.Color.Transparent;
            this.rbnAdjust.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("rbnAdjust.BackgroundImage")));
            this.rbnAdjust.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("rbnAdjust.CheckAlign")));
            this.rbnAdjust.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("rbnAdjust.Dock")));
            this.rbnAdjust.Enabled = ((bool)(resources.GetObject("rbnAdjust.Enabled")));
            this.rbnAdjust.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("rbnAdjust.FlatStyle")));
            this.rbnAdjust.Font = ((System.Drawing.Font)(resources.GetObject("rbnAdjust.Font")));
            this.rbnAdjust.Image = ((System.Drawing.Image)(resources.GetObject("rbnAdjust.Image")));
            this.rbnAdjust.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("rbnAdjust.ImageAlign")));
            this.rbnAdjust.ImageIndex = ((int)(resources.GetObject("rbnAdjust.ImageIndex")));
            this.rbnAdjust.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("rbnAdjust.ImeMode")));
            this.rbnAdjust.Location = ((System.Drawing.Point)(resources.GetObject("rbnAdjust.Location")));
            this.rbnAdjust.Name = "rbnAdjust";
            this.rbnAdjust.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("rbnAdjust.RightToLeft")));
            this.rbnAdjust.Size = ((System.Drawing.Size)(resources.GetObject("rbnAdjust.Size")));
            this.rbnAdjust.TabIndex = ((int)(resources.GetObject("rbnAdjust.TabIndex")));
            this.rbnAdjust.Tag = "2";
            this.rbnAdjust.Text = resources.GetString("rbnAdjust.Text");
            this.rbnAdjust.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("rbnAdjust.TextAlign")));
            this.rbnAdjust.Visible = ((bool)(resources.GetObject("rbnAdjust.Visible")));
            // 
            // rbnIntensive
            // 
            this.rbnIntensive.AccessibleDescription = resources.GetString("rbnIntensive.AccessibleDescription");
            this.rbnIntensive.AccessibleName = resources.GetString("rbnIntensive.AccessibleName");
            this.rbnIntensive.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("rbnIntensive.Anchor")));
            this.rbnIntensive.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("rbnIntensive.Appearance")));
            this.rbnIntensive.BackColor = System.Drawing.Color.Transparent;
            this.rbnIntensive.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("rbnIntensive.BackgroundImage")));
            this.rbnIntensive.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("rbnIntensive.CheckAlign")));
            this.rbnIntensive.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("rbnIntensive.Dock")));
            this.rbnIntensive.Enabled = ((bool)(resources.GetObject("rbnIntensive.Enabled")));
            this.rbnIntensive.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("rbnIntensive.FlatStyle")));
            this.rbnIntensive.Font = ((System.Drawing.Font)(resources.GetObject("rbnIntensive.Font")));
            this.rbnIntensive.Image = ((System.Drawing.Image)(resources.GetObject("rbnIntensive.Image")));
            this.rbnIntensive.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("rbnIntensive.ImageAlign")));
            this.rbnIntensive.ImageIndex = ((int)(resources.GetObject("rbnIntensive.ImageIndex")));
            this.rbnIntensive.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("rbnIntensive.ImeMode")));
            this.rbnIntensive.Location = ((System.Drawing.Point)(resources.GetObject("rbnIntensive.Location")));
            this.rbnIntensive.Name = "rbnIntensive";
            this.rbnIntensive.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("rbnIntensive.RightToLeft")));
            this.rbnIntensive.Size = ((System.Drawing.Size)(resources.GetObject("rbnIntensive.Size")));
            this.rbnIntensive.TabIndex = ((int)(resources.GetObject("rbnIntensive.TabIndex")));
            this.rbnIntensive.Tag = "4";
            this.rbnIntensive.Text = resources.GetString("rbnIntensive.Text");
            this.rbnIntensive.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("rbnIntensive.TextAlign")));
            this.rbnIntensive.Visible = ((bool)(resources.GetObject("rbnIntensive.Visible")));
            // 
            // rbnTwoImages
            // 
            this.rbnTwoImages.AccessibleDescription = resources.GetString("rbnTwoImages.AccessibleDescription");
            this.rbnTwoImages.AccessibleName = resources.GetString("rbnTwoImages.AccessibleName");
            this.rbnTwoImages.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("rbnTwoImages.Anchor")));
            this.rbnTwoImages.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("rbnTwoImages.Appearance")));
            this.rbnTwoImages.BackColor = System.Drawing.Color.Transparent;
            this.rbnTwoImages.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("rbnTwoImages.BackgroundImage")));
            this.rbnTwoImages.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("rbnTwoImages.CheckAlign")));
            this.rbnTwoImages.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("rbnTwoImages.Dock")));
            this.rbnTwoImages.Enabled = ((bool)(resources.GetObject("rbnTwoImages.Enabled")));
            this.rbnTwoImages.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("rbnTwoImages.FlatStyle")));
            this.rbnTwoImages.Font = ((System.Drawing.Font)(resources.GetObject("rbnTwoImages.Font")));
            this.rbnTwoImages.Image = ((System.Drawing.Image)(resources.GetObject("rbnTwoImages.Image")));
            this.rbnTwoImages.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("rbnTwoImages.ImageAlign")));
            this.rbnTwoImages.ImageIndex = ((int)(resources.GetObject("rbnTwoImages.ImageIndex")));
            this.rbnTwoImages.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("rbnTwoImages.ImeMode")));
            this.rbnTwoImages.Location = ((System.Drawing.Point)(resources.GetObject("rbnTwoImages.Location")));
            this.rbnTwoImages.Name = "rbnTwoImages";
            this.rbnTwoImages.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("rbnTwoImages.RightToLeft")));
            this.rbnTwoImages.Size = ((System.Drawing.Size)(resources.GetObject("rbnTwoImages.Size")));
            this.rbnTwoImages.TabIndex = ((int)(resources.GetObject("rbnTwoImages.TabIndex")));
            this.rbnTwoImages.Tag = "3";
            this.rbnTwoImages.Text = resources.GetString("rbnTwoImages.Text");
            this.rbnTwoImages.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("rbnTwoImages.TextAlign")));
            this.rbnTwoImages.Visible = ((bool)(resources.GetObject("rbnTwoImages.Visible")));
            // 
            // panelNoMethod
            // 
            this.panelNoMethod.AccessibleDescription = resources.GetString("panelNoMethod.AccessibleDescription");
            this.panelNoMethod.AccessibleName = resources.GetString("panelNoMethod.AccessibleName");
            this.panelNoMethod.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("panelNoMethod.Anchor")));
            this.panelNoMethod.AutoScroll = ((bool)(resources.GetObject("panelNoMethod.AutoScroll")));
            this.panelNoMethod.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("panelNoMethod.AutoScrollMargin")));
            this.panelNoMethod.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("panelNoMethod.AutoScrollMinSize")));
            this.panelNoMethod.BackColor = System.Drawing.Color.FromArgb(((byte)(190)), ((byte)(190)), ((byte)(190)));
            this.panelNoMethod.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panelNoMethod.BackgroundImage")));
            this.panelNoMethod.Controls.Add(this.lblNoSettings);
            this.panelNoMethod.ControlType = Quarevel.Misc.ECustomControlType.None;
            this.panelNoMethod.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("panelNoMethod.Dock")));
            this.panelNoMethod.Enabled = ((bool)(resources.GetObject("panelNoMethod.Enabled")));
            this.panelNoMethod.Font = ((System.Drawing.Font)(resources.GetObject("panelNoMethod.Font")));
            this.panelNoMethod.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("panelNoMethod.ImeMode")));
            this.panelNoMethod.Location = ((System.Drawing.Point)(resources.GetObject("panelNoMethod.Location")));
            this.panelNoMethod.Name = "panelNoMethod";
            this.panelNoMethod.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("panelNoMethod.RightToLeft")));
            this.panelNoMethod.Size = ((System.Drawing.Size)(resources.GetObject("panelNoMethod.Size")));
            this.panelNoMethod.TabIndex = ((int)(resources.GetObject("panelNoMethod.TabIndex")));
            this.panelNoMethod.Text = resources.GetString("panelNoMethod.Text");
            this.panelNoMethod.Visible = ((bool)(resources.GetObject("panelNoMethod.Visible")));
            this.panelNoMethod.Paint += new System.Windows.Forms.PaintEventHandler(this.panelNoMethod_Paint);
            // 
            // lblNoSettings
            // 
            this.lblNoSettings.AccessibleDescription = resources.GetString("lblNoSettings.AccessibleDescription");
            this.lblNoSettings.AccessibleName = resources.GetString("lblNoSettings.AccessibleName");
            this.lblNoSettings.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("lblNoSettings.Anchor")));
            this.lblNoSettings.AutoSize = ((bool)(resources.GetObject("lblNoSettings.AutoSize")));
            this.lblNoSettings.BackColor = System.Drawing.Color.Transparent;
            this.lblNoSettings.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("lblNoSettings.Dock")));
            this.lblNoSettings.Enabled = ((bool)(resources.GetObject("lblNoSettings.Enabled")));
            this.lblNoSettings.Font = ((System.Drawing.Font)(resources.GetObject("lblNoSettings.Font")));
            this.lblNoSettings.Image = ((System.Drawing.Image)(resources.GetObject("lblNoSettings.Image")));
            this.lblNoSettings.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblNoSettings.ImageAlign")));
            this.lblNoSettings.ImageIndex = ((int)(resources.GetObject("lblNoSettings.ImageIndex")));
            this.lblNoSettings.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("lblNoSettings.ImeMode")));
            this.lblNoSettings.Location = ((System.Drawing.Point)(resources.GetObject("lblNoSettings.Location")));
            this.lblNoSettings.Name = "lblNoSettings";
            this.lblNoSettings.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("lblNoSettings.RightToLeft")));
            this.lblNoSettings.Size = ((System.Drawing.Size)(resources.GetObject("lblNoSettings.Size")));
            this.lblNoSettings.TabIndex = ((int)(resources.GetObject("lblNoSettings.TabIndex")));
            this.lblNoSettings.Text = resources.GetString("lblNoSettings.Text");
            this.lblNoSettings.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblNoSettings.TextAlign")));
            this.lblNoSettings.Visible = ((bool)(resources.GetObject("lblNoSettings.Visible")));
            // 
            // lblEstimate
            // 
            this.lblEstimate.AccessibleDescription = resources.GetString("lblEstimate.AccessibleDescription");
            this.lblEstimate.AccessibleName = resources.GetString("lblEstimate.AccessibleName");
            this.lblEstimate.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("lblEstimate.Anchor")));
            this.lblEstimate.AutoSize = ((bool)(resources.GetObject("lblEstimate.AutoSize")));
            this.lblEstimate.BackColor = System.Drawing.Color.Transparent;
            this.lblEstimate.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("lblEstimate.Dock")));
            this.lblEstimate.Enabled = ((bool)(resources.GetObject("lblEstimate.Enabled")));
            this.lblEstimate.Font = ((System.Drawing.Font)(resources.GetObject("lblEstimate.Font")));
            this.lblEstimate.Image = ((System.Drawing.Image)(resources.GetObject("lblEstimate.Image")));
            this.lblEstimate.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblEstimate.ImageAlign")));
            this.lblEstimate.ImageIndex = ((int)(resources.GetObject("lblEstimate.ImageIndex")));
            this.lblEstimate.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("lblEstimate.ImeMode")));
            this.lblEstimate.Location = ((System.Drawing.Point)(resources.GetObject("lblEstimate.Location")));
            this.lblEstimate.Name = "lblEstimate";
            this.lblEstimate.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("lblEstimate.RightToLeft")));
            this.lblEstimate.Size = ((System.Drawing.Size)(resources.GetObject("lblEstimate.Size")));
            this.lblEstimate.TabIndex = ((int)(resources.GetObject("lblEstimate.TabIndex")));
            this.lblEstimate.Text = resources.GetString("lblEstimate.Text");
            this.lblEstimate.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblEstimate.TextAlign")));
            this.lblEstimate.Visible = ((bool)(resources.GetObject("lblEstimate.Visible")));
            this.lblEstimate.Click += new System.EventHandler(this.lblEstimate_Click);
            // 
            // btnProcess
            // 
            this.btnProcess.AccessibleDescription = resources.GetString("btnProcess.AccessibleDescription");
            this.btnProcess.AccessibleName = resources.GetString("btnProcess.AccessibleName");
            this.btnProcess.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("btnProcess.Anchor")));
            this.btnProcess.AutoSize = false;
            this.btnProcess.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnProcess.BackgroundImage")));
            this.btnProcess.ControlType = Quarevel.Misc.ECustomControlType.None;
            this.btnProcess.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("btnProcess.Dock")));
            this.btnProcess.Enabled = ((bool)(resources.GetObject("btnProcess.Enabled")));
            this.btnProcess.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("btnProcess.FlatStyle")));
            this.btnProcess.Font = ((System.Drawing.Font)(resources.GetObject("btnProcess.Font")));
            this.btnProcess.Icon = null;
            this.btnProcess.Image = ((System.Drawing.Image)(resources.GetObject("btnProcess.Image")));
            this.btnProcess.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("btnProcess.ImageAlign")));
            this.btnProcess.ImageIndex = ((int)(resources.GetObject("btnProcess.ImageIndex")));
            this.btnProcess.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("btnProcess.ImeMode")));
            this.btnProcess.IsPushButton = false;
            this.btnProcess.IsSelectePushButton = true;
            this.btnProcess.Location = ((System.Drawing.Point)(resources.GetObject("btnProcess.Location")));
            this.btnProcess.Name = "btnProcess";
            this.btnProcess.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("btnProcess.RightToLeft")));
            this.btnProcess.Size = ((System.Drawing.Size)(resources.GetObject("btnProcess.Size")));
            this.btnProcess.TabIndex = ((int)(resources.GetObject("btnProcess.TabIndex")));
            this.btnProcess.Text = resources.GetString("btnProcess.Text");
            this.btnProcess.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("btnProcess.TextAlign")));
            this.btnProcess.Visible = ((bool)(resources.GetObject("btnProcess.Visible")));
            this.btnProcess.Click += new System.EventHandler(this.ButtonProcessClick);
            // 
            // dispImage
            // 
            this.dispImage.AccessibleDescription = resources.GetString("dispImage.AccessibleDescription");
            this.dispImage.AccessibleName = resources.GetString("dispImage.AccessibleName");
            this.dispImage.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("dispImage.Anchor")));
            this.dispImage.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("dispImage.BackgroundImage")));
            this.dispImage.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("dispImage.Dock")));
            this.dispImage.Enabled = ((bool)(resources.GetObject("dispImage.Enabled")));
            this.dispImage.ExposureLevel = 1F;
            this.dispImage.Font = ((System.Drawing.Font)(resources.GetObject("dispImage.Font")));
            this.dispImage.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("dispImage.ImeMode")));
            this.dispImage.Location = ((System.Drawing.Point)(resources.GetObject("dispImage.Location")));
            this.dispImage.Name = "dispImage";
            this.dispImage.Photo = null;
            this.dispImage.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("dispImage.RightToLeft")));
            this.dispImage.Size = ((System.Drawing.Size)(resources.GetObject("dispImage.Size")));
            this.dispImage.TabIndex = ((int)(resources.GetObject("dispImage.TabIndex")));
            this.dispImage.TabStop = false;
            this.dispImage.Text = resources.GetString("dispImage.Text");
            this.dispImage.Visible = ((bool)(resources.GetObject("dispImage.Visible")));
            this.dispImage.ZoomFactor = 1F;
            // 
            // chkCrop
            // 
            this.chkCrop.AccessibleDescription = resources.GetString("chkCrop.AccessibleDescription");
            this.chkCrop.AccessibleName = resources.GetString("chkCrop.AccessibleName");
            this.chkCrop.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("chkCrop.Anchor")));
            this.chkCrop.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("chkCrop.Appearance")));
            this.chkCrop.BackColor = System.Drawing.Color.Transparent;
            this.chkCrop.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("chkCrop.BackgroundImage")));
            this.chkCrop.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("chkCrop.CheckAlign")));
            this.chkCrop.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("chkCrop.Dock")));
            this.chkCrop.Enabled = ((bool)(resources.GetObject("chkCrop.Enabled")));
            this.chkCrop.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("chkCrop.FlatStyle")));
            this.chkCrop.Font = ((System.Drawing.Font)(resources.GetObject("chkCrop.Font")));
            this.chkCrop.Image = ((System.Drawing.Image)(resources.GetObject("chkCrop.Image")));
            this.chkCrop.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("chkCrop.ImageAlign")));
            this.chkCrop.ImageIndex = ((int)(resources.GetObject("chkCrop.ImageIndex")));
            this.chkCrop.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("chkCrop.ImeMode")));
            this.chkCrop.Location = ((System.Drawing.Point)(resources.GetObject("chkCrop.Location")));
            this.chkCrop.Name = "chkCrop";
            this.chkCrop.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("chkCrop.RightToLeft")));
            this.chkCrop.Size = ((System.Drawing.Size)(resources.GetObject("chkCrop.Size")));
            this.chkCrop.TabIndex = ((int)(resources.GetObject("chkCrop.TabIndex")));
            this.chkCrop.Text = resources.GetString("chkCrop.Text");
            this.chkCrop.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("chkCrop.TextAlign")));
            this.chkCrop.Visible = ((bool)(resources.GetObject("chkCrop.Visible")));
            // 
            // panelSettings
            // 
            this.panelSettings.AccessibleDescription = resources.GetString("panelSettings.AccessibleDescription");
            this.panelSettings.AccessibleName = resources.GetString("panelSettings.AccessibleName");
            this.panelSettings.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("panelSettings.Anchor")));
            this.panelSettings.AutoScroll = ((bool)(resources.GetObject("panelSettings.AutoScroll")));
            this.panelSettings.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("panelSettings.AutoScrollMargin")));
            this.panelSettings.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("panelSettings.AutoScrollMinSize")));
            this.panelSettings.BackColor = System.Drawing.Color.Transparent;
            this.panelSettings.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panelSettings.BackgroundImage")));
            this.panelSettings.Controls.Add(this.panelNoMethod);
            this.panelSettings.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("panelSettings.Dock")));
            this.panelSettings.Enabled = ((bool)(resources.GetObject("panelSettings.Enabled")));
            this.panelSettings.Font = ((System.Drawing.Font)(resources.GetObject("panelSettings.Font")));
            this.panelSettings.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("panelSettings.ImeMode")));
            this.panelSettings.Location = ((System.Drawing.Point)(resources.GetObject("panelSettings.Location")));
            this.panelSettings.Name = "panelSettings";
            this.panelSettings.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("panelSettings.RightToLeft")));
            this.panelSettings.Size = ((System.Drawing.Size)(resources.GetObject("panelSettings.Size")));
            this.panelSettings.TabIndex = ((int)(resources.GetObject("panelSettings.TabIndex")));
            this.panelSettings.Text = resources.GetString("panelSettings.Text");
            this.panelSettings.Visible = ((bool)(resources.GetObject("panelSettings.Visible")));
            // 
            // lblRefresh
            // 
            this.lblRefresh.AccessibleDescription = resources.GetString("lblRefresh.AccessibleDescription");
            this.lblRefresh.AccessibleName = resources.GetString("lblRefresh.AccessibleName");
            this.lblRefresh.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("lblRefresh.Anchor")));
            this.lblRefresh.AutoSize = ((bool)(resources.GetObject("lblRefresh.AutoSize")));
            this.lblRefresh.BackColor = System.Drawing.Color.FromArgb(((byte)(245)), ((byte)(255)), ((byte)(246)));
            this.lblRefresh.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("lblRefresh.Dock")));
            this.lblRefresh.Enabled = ((bool)(resources.GetObject("lblRefresh.Enabled")));
            this.lblRefresh.Font = ((System.Drawing.Font)(resources.GetObject("lblRefresh.Font")));
            this.lblRefresh.ForeColor = System.Drawing.Color.Black;
            this.lblRefresh.Image = ((System.Drawing.Image)(resources.GetObject("lblRefresh.Image")));
            this.lblRefresh.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblRefresh.ImageAlign")));
            this.lblRefresh.ImageIndex = ((int)(resources.GetObject("lblRefresh.ImageIndex")));
            this.lblRefresh.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("lblRefresh.ImeMode")));
            this.lblRefresh.Location = ((System.Drawing.Point)(resources.GetObject("lblRefresh.Location")));
            this.lblRefresh.Name = "lblRefresh";
            this.lblRefresh.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("lblRefresh.RightToLeft")));
            this.lblRefresh.Size = ((System.Drawing.Size)(resources.GetObject("lblRefresh.Size")));
            this.lblRefresh.TabIndex = ((int)(resources.GetObject("lblRefresh.TabIndex")));
            this.lblRefresh.Text = resources.GetString("lblRefresh.Text");
            this.lblRefresh.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblRefresh.TextAlign")));
            this.lblRefresh.Visible = ((bool)(resources.GetObject("lblRefresh.Visible")));
            // 
            // panelMethod
            // 
            this.panelMethod.AccessibleDescription = resources.GetString("panelMethod.AccessibleDescription");
            this.panelMethod.AccessibleName = resources.GetString("panelMethod.AccessibleName");
            this.panelMethod.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("panelMethod.Anchor")));
            this.panelMethod.AutoScroll = ((bool)(resources.GetObject("panelMethod.AutoScroll")));
            this.panelMethod.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("panelMethod.AutoScrollMargin")));
            this.panelMethod.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("panelMethod.AutoScrollMinSize")));
            this.panelMethod.BackColor = System.Drawing.Color.Transparent;
            this.panelMethod.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panelMethod.BackgroundImage")));
            this.panelMethod.Controls.Add(this.rbnAdjust);
            this.panelMethod.Controls.Add(this.rbnIntensive);
            this.panelMethod.Controls.Add(this.rbnTwoImages);
            this.panelMethod.Controls.Add(this.rbnAuto);
            this.panelMethod.Controls.Add(this.rbnAverage);
            this.panelMethod.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("panelMethod.Dock")));
            this.panelMethod.Enabled = ((bool)(resources.GetObject("panelMethod.Enabled")));
            this.panelMethod.Font = ((System.Drawing.Font)(resources.GetObject("panelMethod.Font")));
            this.panelMethod.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("panelMethod.ImeMode")));
            this.panelMethod.Location = ((System.Drawing.Point)(resources.GetObject("panelMethod.Location")));
            this.panelMethod.Name = "panelMethod";
            this.panelMethod.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("panelMethod.RightToLeft")));
            this.panelMethod.Size = ((System.Drawing.Size)(resources.GetObject("panelMethod.Size")));
            this.panelMethod.TabIndex = ((int)(resources.GetObject("panelMethod.TabIndex")));
            this.panelMethod.Text = resources.GetString("panelMethod.Text");
            this.panelMethod.Visible = ((bool)(resources.GetObject("panelMethod.Visible")));
            // 
            // pnlMain
            // 
            this.pnlMain.AccessibleDescription = resources.GetString("pnlMain.AccessibleDescription");
            this.pnlMain.AccessibleName = resources.GetString("pnlMain.AccessibleName");
            this.pnlMain.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("pnlMain.Anchor")));
            this.pnlMain.AutoScroll = ((bool)(resources.GetObject("pnlMain.AutoScroll")));
            this.pnlMain.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("pnlMain.AutoScrollMargin")));
            this.pnlMain.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("pnlMain.AutoScrollMinSize")));
            this.pnlMain.BackColor = System.Drawing.Color.FromArgb(((byte)(190)), ((byte)(190)), ((byte)(190)));
            this.pnlMain.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pnlMain.BackgroundImage")));
            this.pnlMain.Controls.Add(this.panelSettings);
            this.pnlMain.Controls.Add(this.lblEstimate);
            this.pnlMain.Controls.Add(this.panelMethod);
            this.pnlMain.ControlType = Quarevel.Misc.ECustomControlType.Generic;
            this.pnlMain.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("pnlMain.Dock")));
            this.pnlMain.Enabled = ((bool)(resources.GetObject("pnlMain.Enabled")));
            this.pnlMain.Font = ((System.Drawing.Font)(resources.GetObject("pnlMain.Font")));
            this.pnlMain.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("pnlMain.ImeMode")));
            this.pnlMain.Location = ((System.Drawing.Point)(resources.GetObject("pnlMain.Location")));
            this.pnlMain.Name = "pnlMain";
            this.pnlMain.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("pnlMain.RightToLeft")));
            this.pnlMain.Size = ((System.Drawing.Size)(resources.GetObject("pnlMain.Size")));
            this.pnlMain.TabIndex = ((int)(resources.GetObject("pnlMain.TabIndex")));
            this.pnlMain.Text = resources.GetString("pnlMain.Text");
            this.pnlMain.Visible = ((bool)(resources.GetObject("pnlMain.Visible")));
            // 
            // pnlProcess
            // 
            this.pnlProcess.AccessibleDescription = resources.GetString("pnlProcess.AccessibleDescription");
            this.pnlProcess.AccessibleName = resources.GetString("pnlProcess.AccessibleName");
            this.pnlProcess.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("pnlProcess.Anchor")));
            this.pnlProcess.AutoScroll = ((bool)(resources.GetObject("pnlProcess.AutoScroll")));
            this.pnlProcess.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("pnlProcess.AutoScrollMargin")));
            this.pnlProcess.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("pnlProcess.AutoScrollMinSize")));
            this.pnlProcess.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pnlProcess.BackgroundImage")));
            this.pnlProcess.Controls.Add(this.lblPreset);
            this.pnlProcess.Controls.Add(this.btnProcess);
            this.pnlProcess.Controls.Add(this.ctrlPreset);
            this.pnlProcess.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("pnlProcess.Dock")));
            this.pnlProcess.Enabled = ((bool)(resources.GetObject("pnlProcess.Enabled")));
            this.pnlProcess.Font = ((System.Drawing.Font)(resources.GetObject("pnlProcess.Font")));
            this.pnlProcess.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("pnlProcess.ImeMode")));
            this.pnlProcess.Location = ((System.Drawing.Point)(resources.GetObject("pnlProcess.Location")));
            this.pnlProcess.Name = "pnlProcess";
            this.pnlProcess.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("pnlProcess.RightToLeft")));
            this.pnlProcess.Size = ((System.Drawing.Size)(resources.GetObject("pnlProcess.Size")));
            this.pnlProcess.TabIndex = ((int)(resources.GetObject("pnlProcess.TabIndex")));
            this.pnlProcess.Text = resources.GetString("pnlProcess.Text");
            this.pnlProcess.Visible = ((bool)(resources.GetObject("pnlProcess.Visible")));
            // 
            // lblPreset
            // 
            this.lblPreset.AccessibleDescription = resources.GetString("lblPreset.AccessibleDescription");
            this.lblPreset.AccessibleName = resources.GetString("lblPreset.AccessibleName");
            this.lblPreset.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("lblPreset.Anchor")));
            this.lblPreset.AutoSize = ((bool)(resources.GetObject("lblPreset.AutoSize")));
            this.lblPreset.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("lblPreset.Dock")));
            this.lblPreset.Enabled = ((bool)(resources.GetObject("lblPreset.Enabled")));
            this.lblPreset.Font = ((System.Drawing.Font)(resources.GetObject("lblPreset.Font")));
            this.lblPreset.Image = ((System.Drawing.Image)(resources.GetObject("lblPreset.Image")));
            this.lblPreset.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblPreset.ImageAlign")));
            this.lblPreset.ImageIndex = ((int)(resources.GetObject("lblPreset.ImageIndex")));
            this.lblPreset.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("lblPreset.ImeMode")));
            this.lblPreset.Location = ((System.Drawing.Point)(resources.GetObject("lblPreset.Location")));
            this.lblPreset.Name = "lblPreset";
            this.lblPreset.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("lblPreset.RightToLeft")));
            this.lblPreset.Size = ((System.Drawing.Size)(resources.GetObject("lblPreset.Size")));
            this.lblPreset.TabIndex = ((int)(resources.GetObject("lblPreset.TabIndex")));
            this.lblPreset.Text = resources.GetString("lblPreset.Text");
            this.lblPreset.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblPreset.TextAlign")));
            this.lblPreset.Visible = ((bool)(resources.GetObject("lblPreset.Visible")));
            // 
            // ctrlPreset
            // 
            this.ctrlPreset.AccessibleDescription = resources.GetString("ctrlPreset.AccessibleDescription");
            this.ctrlPreset.AccessibleName = resources.GetString("ctrlPreset.AccessibleName");
            this.ctrlPreset.AllowSave = true;
            this.ctrlPreset.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("ctrlPreset.Anchor")));
            this.ctrlPreset.AutoScroll = ((bool)(resources.GetObject("ctrlPreset.AutoScroll")));
            this.ctrlPreset.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("ctrlPreset.AutoScrollMargin")));
            this.ctrlPreset.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("ctrlPreset.AutoScrollMinSize")));
            this.ctrlPreset.BackColor = System.Drawing.Color.Transparent;
            this.ctrlPreset.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("ctrlPreset.BackgroundImage")));
            this.ctrlPreset.BlendingType = Quarevel.Misc.EBlendingType.Average;
            this.ctrlPreset.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("ctrlPreset.Dock")));
            this.ctrlPreset.Enabled = ((bool)(resources.GetObject("ctrlPreset.Enabled")));
            this.ctrlPreset.Font = ((System.Drawing.Font)(resources.GetObject("ctrlPreset.Font")));
            this.ctrlPreset.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("ctrlPreset.ImeMode")));
            this.ctrlPreset.Location = ((System.Drawing.Point)(resources.GetObject("ctrlPreset.Location")));
            this.ctrlPreset.Method = Quarevel.Misc.EToneMappingMethod.Fusion;
            this.ctrlPreset.Name = "ctrlPreset";
            this.ctrlPreset.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("ctrlPreset.RightToLeft")));
            this.ctrlPreset.Size = ((System.Drawing.Size)(resources.GetObject("ctrlPreset.Size")));
            this.ctrlPreset.TabIndex = ((int)(resources.GetObject("ctrlPreset.TabIndex")));
            this.ctrlPreset.Visible = ((bool)(resources.GetObject("ctrlPreset.Visible")));
            // 
            // pnlOptions
            // 
            this.pnlOptions.AccessibleDescription = resources.GetString("pnlOptions.AccessibleDescription");
            this.pnlOptions.AccessibleName = resources.GetString("pnlOptions.AccessibleName");
            this.pnlOptions.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("pnlOptions.Anchor")));
            this.pnlOptions.AutoScroll = ((bool)(resources.GetObject("pnlOptions.AutoScroll")));
            this.pnlOptions.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("pnlOptions.AutoScrollMargin")));
            this.pnlOptions.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("pnlOptions.AutoScrollMinSize")));
            this.pnlOptions.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pnlOptions.BackgroundImage")));
            this.pnlOptions.Controls.Add(this.pnlMain);
            this.pnlOptions.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("pnlOptions.Dock")));
            this.pnlOptions.Enabled = ((bool)(resources.GetObject("pnlOptions.Enabled")));
            this.pnlOptions.Font = ((System.Drawing.Font)(resources.GetObject("pnlOptions.Font")));
            this.pnlOptions.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("pnlOptions.ImeMode")));
            this.pnlOptions.Location = ((System.Drawing.Point)(resources.GetObject("pnlOptions.Location")));
            this.pnlOptions.Name = "pnlOptions";
            this.pnlOptions.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("pnlOptions.RightToLeft")));
            this.pnlOptions.Size = ((System.Drawing.Size)(resources.GetObject("pnlOptions.Size")));
            this.pnlOptions.TabIndex = ((int)(resources.GetObject("pnlOptions.TabIndex")));
            this.pnlOptions.Text = resources.GetString("pnlOptions.Text");
            this.pnlOptions.Visible = ((bool)(resources.GetObject("pnlOptions.Visible")));
            // 
            // BlendingForm
            // 
            this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
            this.AccessibleName = resources.GetString("$this.AccessibleName");
            this.AutoScaleBaseSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScaleBaseSize")));
            this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
            this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
            this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
            this.BackColor = System.Drawing.Color.FromArgb(((byte)(190)), ((byte)(190)), ((byte)(190)));
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.ClientSize = ((System.Drawing.Size)(resources.GetObject("$this.ClientSize")));
            this.Controls.Add(this.pnlProcess);
            this.Controls.Add(this.pnlOptions);
            this.Controls.Add(this.lblRefresh);
            this.Controls.Add(this.chkCrop);
            this.Controls.Add(this.dispImage);
            this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
            this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
            this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
            this.MaximumSize = ((System.Drawing.Size)(resources.GetObject("$this.MaximumSize")));
            this.MinimumSize = ((System.Drawing.Size)(resources.GetObject("$this.MinimumSize")));
            this.Name = "BlendingForm";
            this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
            this.StartPosition = ((System.Windows.Forms.FormStartPosition)(resources.GetObject("$this.StartPosition")));
            this.Text = resources.GetString("$this.Text");
            this.panelNoMethod.ResumeLayout(false);
            this.panelSettings.ResumeLayout(false);
            this.panelMethod.ResumeLayout(false);
            this.pnlMain.ResumeLayout(false);
            this.pnlProcess.ResumeLayout(false);
            this.pnlOptions.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        private void HideInnerControls()
        {
            // panelNoMethod appears twice in innerControls, so it is simply hidden twice.
            foreach (Control ctrl in innerControls)
                ctrl.Visible = false;
        }

        /// <summary>
        /// True while pnlMain is narrower than pnlOptions by the width of a vertical scroll bar,
        /// which leaves room for that scroll bar.
        /// </summary>
        bool narrowed = false;

        private void FixScrollWidth()
        {
            // narrowed keeps the scroll bar width from being subtracted twice. The width is
            // changed only when the overflow state flips.
            if (pnlMain.Height > pnlOptions.Height && !narrowed)
            {
                // For example, if pnlOptions is 220 wide and the scroll bar is 17 wide, pnlMain
                // becomes 203 wide.
                pnlMain.Width = pnlOptions.Width - SystemInformation.VerticalScrollBarWidth;
                narrowed = true;
            }
            else if (pnlMain.Height <= pnlOptions.Height && narrowed)
            {
                pnlMain.Width = pnlOptions.Width;
                narrowed = false;
            }
        }

        private void ResizeDispImage()
        {
            // Nothing to fit before a photo with nonzero dimensions is loaded.
            if (dispImage == null || dispImage.Photo == null ||
                    dispImage.ImageWidth == 0 || dispImage.ImageHeight == 0)
                return;

            // The image control is set to the photo's pixel size, which is a 1:1 display.
            dispImage.Width = dispImage.ImageWidth;
            dispImage.Height = dispImage.ImageHeight;

            int newHeight = 0;
            int newWidth = 0;
            // Only direct children of the form are scanned. Nested controls count through the
            // bounds of their parent panels.
            foreach (Control ctrl in this.Controls)
            {
                if (ctrl.Bottom > newHeight)
                    newHeight = ctrl.Bottom;
                if (ctrl.Right > newWidth)
                    newWidth = ctrl.Right;
            }
            // The width snaps to the right-most child plus a 20 pixel margin. The height only
            // grows, never shrinks below the current height.
            this.Size = new Size(newWidth+20, ((this.Height < newHeight+20) ? newHeight+20 : this.Height));            
        }

        private void pnlOptions_ControlScaled(
            object sender,
            Quarevel.Misc.ControlScaledEventArgs args)
        {
            if (narrowed)
            {
                pnlMain.Width = pnlOptions.Width - SystemInformation.VerticalScrollBarWidth;
            }
        }

        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            double sx = 1;
            double sy = 1;

            // Zero sizes are skipped to avoid dividing by zero before the form has bounds. Design
            // mode is skipped as well.
            if (Width != 0 && Height != 0 && !DesignMode)
            {
                // The ratios compare the requested size with the current size before
                // base.SetBoundsCore applies it. For example, going from 800 by 600 to 880 by 660
                // gives sx = 1.1 and sy = 1.1, which passes the check below.
                sx = (double)width / (double)Width;
                sy = (double)height / (double)Height;
            }

            base.SetBoundsCore(x, y, width, height, specified);

            if (Width != 0 && Height != 0 && !DesignMode)
            {
                // Method sizes are reset only when width and height both change by more than
                // 0.0001 in ratio. A move or a one-axis resize skips it.
                if (Math.Abs(1 - sx) > 0.0001 && Math.Abs(1 - sy) > 0.0001)
                {
                    ResetMethodSize();
                    // The form resize may have changed the width of pnlOptions, so the narrowed
                    // width is worked out again from the new value.
                    if (narrowed)
                        pnlMain.Width = pnlOptions.Width - SystemInformation.VerticalScrollBarWidth;
                }
            }
        }

        private void ResetMethodSize()
        {
            // SetBoundsCore can reach this method while InitializeComponent is still setting the
            // form size, which is before innerControls exists.
            if (innerControls == null)
                return;

            // With nothing visible yet, as on first layout, the diff is measured against
            // panelNoMethod.
            Control tallestControl = panelNoMethod;

            foreach (Control ctrl in innerControls)
            {
                if (ctrl.Visible)
                {
                    tallestControl = ctrl;
                    break;
                }
            }

            // The first visible inner control is the one now shown, and CurrentControl is the one
            // about to be shown. The height difference moves everything below the method panel.
            // For example, 368 versus 200 pushes later controls down by 168.
            int diffsize = CurrentControl.Height - tallestControl.Height;

            // push down all controls below method panel controls
            foreach (Control ctrl in pnlMain.Controls)
            {
                Point p = ctrl.Location;
                // A control moves only if its top lies below the bottom of panelMethod.
                // panelSettings is excluded because it is resized below instead of moved.
                if (p.Y > panelMethod.Bottom && ctrl != CurrentControl && ctrl != panelMethod && ctrl != panelSettings)
                    ctrl.Location = new Point(ctrl.Location.X, ctrl.Location.Y + diffsize);                
            }

            // When the shown control is already CurrentControl, as on most form resizes, diffsize
            // is 0. Only the clipping of pnlOptions and the placement of the process panel then
            // take effect.
            panelSettings.Size = new Size(panelSettings.Width, panelSettings.Height + diffsize);

            pnlMain.Size = new Size(pnlMain.Width, pnlMain.Height + diffsize);

            // pnlOptions is clipped so the process panel, plus a 4 pixel gap, stays inside the
            // client area.
            int fixedBottom = this.ClientRectangle.Bottom - pnlProcess.Height - 4;
            // For example, with a client bottom of 600 and a process panel 60 tall, fixedBottom is
            // 536. A pnlOptions bottom of 550 then loses 14 pixels of height.
            if (pnlOptions.Bottom > fixedBottom)
                pnlOptions.Height -= pnlOptions.Bottom - fixedBottom;

            int pnlProcessTargetY;
            // When pnlMain overflows pnlOptions, the process panel follows pnlOptions, whose
            // scroll area holds the overflow.
            if (pnlMain.Height > pnlOptions.Height)
                pnlProcessTargetY = pnlOptions.Bottom;
            else
                pnlProcessTargetY = pnlMain.Bottom;
            pnlProcess.Location = new Point(pnlProcess.Location.X, pnlProcessTargetY + 4);

            FixScrollWidth();
        }

        private void SetInnerControl()
        {
            // Resize before hiding, because ResetMethodSize measures against the control that is
            // still visible.
            ResetMethodSize();
            HideInnerControls();
            // CurrentControl is evaluated again here, which also refreshes lblNoSettings with the
            // current method name.
            CurrentControl.Visible = true;
        }

        private void SetSelectedPreset()
        {
            // Each preset for the new method is reloaded from sticky or default settings and
            // copied to the sliders, so switching methods discards unsaved slider edits.
            foreach (PresetControl ctrl in presets)
            {
                // Each preset's BlendingType comes from the method passed to its constructor in
                // InitPresets.
                if (ctrl.BlendingType == curMethod)
                {
                    ctrlPreset = ctrl;                    
                    ctrlPreset.Visible = true;
                    if (RegistryAccess.UsePreviousSettings)
                        ctrlPreset.CurrentSetting.SetSticky();
                    else
                        ctrlPreset.CurrentSetting.SetDefault();
                    if (ctrlPreset.CurrentSetting is BlendingSettings)
                        SetSliderValuesFromSettings((BlendingSettings)ctrlPreset.CurrentSetting);
                }
                else
                {
                    ctrl.Visible = false;
                }
            }
        }

        #region Event Handlers
        private void OnCurrentMethodChanged(object sender, EventArgs e)
        {
            // When the selection moves, both the button being unchecked and the one being checked
            // raise CheckedChanged. The Checked test lets only the newly checked button through.
            RadioButton rbn = (RadioButton)sender;
            if (rbn.Checked)
            {
                // The radio button Tag is an index into Methods, not an enum value: "3" is
                // TwoPhotos and "4" is Intensive, so Tags and Methods order must change together.
                curMethod = Methods[Int32.Parse((string)rbn.Tag)];

                SetSelectedPreset();
                // Methods without a preset hide every preset, and the label follows.
                lblPreset.Visible = ctrlPreset.Visible;

                // The choice is saved before listeners and the layout are updated, so it persists
                // even if those fail.
                RegistryAccess.BlendingType = curMethod;
                FireCurrentMethodChanged();
                SetInnerControl();
            }
        }

        /// <summary>
        /// Changing the image pair asks for a preview run, not the final process.
        /// </summary>
        private void TwoImagesSelectionChanged(object sender, EventArgs e)
        {
            FireProcessingNeeded(true);
        }
        #endregion

        public void ShowRectangleBox(Rectangle pixelRect)
        {
            if (InvokeRequired)
            {
                // pixelRect is packed into the argument array so the call runs again on the UI
                // thread with the same rectangle.
                Invoke(new ParameterDelegateForRectangle(ShowRectangleBox), new object[] { pixelRect });
                return;
            }

            if (dispImage != null)
            {
                dispImage.ShowRectangleBox(pixelRect);
            }
        }

        /// <summary>
        /// The rectangle argument is unused. It exists only to match ParameterDelegateForRectangle.
        /// </summary>
        public void HideRectangleBox(Rectangle pixelRect)
        {
            if (InvokeRequired)
            {
                Invoke(new ParameterDelegateForRectangle(HideRectangleBox), new object[] { pixelRect });
                return;
            }

            if (dispImage != null)
            {
                dispImage.HideRectangleBox();
            }
        }
        #region Parameters for AttributedForm.OnParameterChanged()

        /// <summary>
        /// Both rectangle methods use this delegate to call themselves again through Invoke.
        /// </summary>
        public delegate void ParameterDelegateForRectangle(Rectangle rect);

        #endregion



        public int ImageWidth
        {
            // These are the loaded photo's dimensions. ResizeDispImage treats a zero here as
            // meaning no image is loaded yet.
            get { return dispImage.ImageWidth; }
        }

        public int ImageHeight
        {
            get { return dispImage.ImageHeight; }
        }

        #region Threaded processing over

        /// <summary>
        /// The form is hidden, not closed, while processing runs. BlendingDone shows and then
        /// closes it.
        /// </summary>
        public void ApplyBlending()
        {
            Visible = false;
            FireProcessingNeeded(false);
        }

        public void BlendingDone(bool cancelled)
        {
            // The form was hidden by ApplyBlending, and Show makes it visible again just before it
            // closes.
            Show();
            Close();
        }

        /// <summary>
        /// Any state other than Successful counts as cancelled, though BlendingDone closes the form
        /// either way.
        /// </summary>
        public void BlendingStopped(IProcess process, EProcessDoneState state)
        {
            Visible = true;
            bool cancelled = (state == EProcessDoneState.Successful) ? false : true;
            BlendingDone(cancelled);
        }

        #endregion
        #region Delegates
        private void ButtonProcessClick(object sender, EventArgs e)
        {
            // The process button starts the final run: the form hides and ProcessingNeeded is
            // raised with isPreview set to false.
            ApplyBlending();
        }

        private delegate void SetCursorHandler(System.Windows.Forms.Cursor c);
	
		public void SetCursor (Cursor cursor)
		{
			// Like the other public UI calls, this one moves onto the UI thread when a worker
			// thread calls it.
			if (this.InvokeRequired) 
			{
				this.Invoke(new SetCursorHandler(this.SetCursor),new object[]{cursor});
				return;
			}
			
			this.Cursor = cursor;			
		}       
        #endregion

        private void panelNoMethod_Paint(object sender, PaintEventArgs e)
        {

        }

        private void lblEstimate_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// RefreshPreview reads the check state, and the ShowCrop setter controls whether the box
        /// is enabled and clears the check when crop is turned off.
        /// </summary>
        private KCheckBox chkCrop;

        private Label lblNoSettings;

        /// <summary>
        /// Assumes the visible preset holds BlendingSettings. Any other type throws on the cast.
        /// </summary>
        private void PresetSettingsChanged(bool manual)
        {
            SetSliderValuesFromSettings((BlendingSettings)ctrlPreset.CurrentSetting);
        }

        private System.ComponentModel.Container components;

        private KButton btnProcess;
        private System.Windows.Forms.Panel pnlProcess;
        private System.Windows.Forms.Panel pnlOptions;
        private RoundedPanel pnlMain;

        private Label lblPreset;

        /// <summary>
        /// This starts as the designer placeholder, which InitPresets reads for position and size
        /// and then disposes. After that, SetSelectedPreset points it at the preset for the current
        /// method.
        /// </summary>
        private PresetControl ctrlPreset;
    }
}
