/*
 * Hosts the settings panel for tone mapping and exposure fusion. One combo box lists the
 * tone-mapping names first and then the fusion names, and its index picks which sub-method control
 * is shown in the scrollable settings panel, next to the shared color and blending controls. Each
 * sub-method slot owns a PresetControl; ctrlPreset is switched to the current slot's preset, and
 * four parallel ArrayLists record the sequence of method switches so undo and redo can cross
 * methods. Changes from child controls are passed outward as this form's events, with the hooks
 * detached while the form updates controls itself. OnLoad relies on the controls and tooltip built
 * by the parameterized constructor, and the layout methods split the container height among the
 * sections.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Quarevel.Misc;
using Quarevel.Utils;
using AldeFen;
using AldeFen.Processing.Settings;
using ZaltaNix;
using ZaltaNix.ToneMapping;
using ZaltaNix.Blending;

namespace Quarevel.Forms.ToneMapping
{
    public partial class SettingsAdjustmentsForm : QuarevelForm
    {
        /// <summary>
        /// Raised with true from the color section's brush button and with false from the blending
        /// section's brush button, so subscribers can tell which brush tool to open.
        /// </summary>
        public delegate void BrushModeEnteredHandler(bool isColorMode);
        public event EventHandler CurrentMethodChanged;
        public event BlendingBoxControl.BlendingOpacityChangedHandler BlendingOpacityChanged;
        public event BrushModeEnteredHandler BrushModeEntered;
        public event QuarevelEvents.SettingsChangedHandler SettingsChanged;
        public event QuarevelEvents.SettingsChangedHandler SettingsChanging;
        public event EventHandler SettingsPresetChanged;
        public event BlendingBoxControl.SelectedExposureChangedHandler BlendingSelectedExposureChanged;
        /// <summary>
        /// Product of the scale factors passed to ScaleControl before the sub-method controls
        /// exist. Widths such as 278 and 242 are multiplied by it; for example, factors 1.25 and
        /// 1.2 give 1.5.
        /// </summary>
        private SizeF controlScaling = new SizeF(1, 1);
        public event QuarevelEvents.BeforeSettingsChangedHandler BeforePresetChanged;

        /// <summary>
        /// Passes null EventArgs. The constructor subscribes HandleMethodChanged, so after
        /// construction the null check only guards a form built through the parameterless
        /// constructor alone.
        /// </summary>
        private void FireMethodChangedEvent()
        {
            if (CurrentMethodChanged != null)
                CurrentMethodChanged(this, null);
        }

        /// <summary>
        /// The manual flag is passed through unchanged from the child control that reported the
        /// change; the parameterless overload below passes true.
        /// </summary>
        protected void FireSettingsChangedEvent(bool manual)
        {
            if (SettingsChanged != null)
                SettingsChanged(manual);
        }

        protected void FireSettingsChangedEvent()
        {
            FireSettingsChangedEvent(true);
        }

        /// <summary>
        /// Raised while a slider is still moving. The child controls only wire this up in realtime
        /// mode (see RegisterSettingsChangedHook).
        /// </summary>
        protected void FireSettingsChangingEvent(bool manual)
        {
            if (SettingsChanging != null)
                SettingsChanging(manual);
        }

        protected void FireSettingsChangingEvent()
        {
            FireSettingsChangingEvent(true);
        }

        public event QuarevelEvents.SettingsSavedHandler SettingsSaved;
        public event EventHandler SettingsSaving;
        public event EventHandler SettingsSavingCancelled;

        /// <summary>
        /// Subscribed for every preset in InitPresets, so a save from any method's preset reaches
        /// this form's subscribers with the saved file name.
        /// </summary>
        protected void FireSettingsSavedEvent(string fileName)
        {
            if (SettingsSaved != null)
                SettingsSaved(fileName);
        }

        /// <summary>
        /// The sender and args come unchanged from the PresetControl, so handlers see the preset,
        /// not this form, as sender.
        /// </summary>
        protected void FireSettingsSavingEvent(object sender, EventArgs args)
        {
            if (SettingsSaving != null)
                SettingsSaving(sender, args);
        }

        protected void FireSettingsSavingCancelledEvent(object sender, EventArgs args)
        {
            if (SettingsSavingCancelled != null)
                SettingsSavingCancelled(sender, args);
        }
        public event QuarevelEvents.ToneMappingHandler ToneMappingStarted;

        /// <summary>
        /// Raised from ButtonOkClick. ButtonOkClick resets the cursor whether or not a handler
        /// throws.
        /// </summary>
        protected void FireToneMappingStarted()
        {
            if (this.ToneMappingStarted != null)
                this.ToneMappingStarted();
        }
        public event QuarevelEvents.ToneMappingHandler ToneMappingStopped;

        protected void FireToneMappingStopped()
        {
            if (this.ToneMappingStopped != null)
                this.ToneMappingStopped();
        }

        public event QuarevelEvents.ToneMappingHandler PreviousPreviewRequested;
        /// <summary>
        /// Raised from ButtonPreviousClick with no arguments.
        /// </summary>
        protected void FirePreviousPreviewRequested()
        {
            if (this.PreviousPreviewRequested != null)
                this.PreviousPreviewRequested();
        }

        
        /// <summary>
        /// Must stay balanced with UnRegisterSubMethodChanged. A second registration without an
        /// unregistration would run both handlers twice per selection. SetSubMethodList and the
        /// cancel path below detach the handlers before setting SelectedIndex in code and attach
        /// them again afterwards.
        /// </summary>
        private void RegisterSubMethodChanged()
        {
            cbxSubMethod.SelectedIndexChanged += SelectedSubMethodChanged;
            cbxSubMethod.SelectionChangeCommitted += new EventHandler(cbxSubMethod_SelectionChangeCommitted);
        }
        /// <summary>
        /// Runs when the user commits a combo choice. It lets BeforePresetChanged subscribers veto
        /// the method switch. If they cancel, the previous index is restored with the handlers
        /// detached, and selectionHandled makes the next SelectedSubMethodChanged call return at
        /// once.
        /// </summary>
        void cbxSubMethod_SelectionChangeCommitted(object sender, EventArgs e)
        {
            BeforeSettingsChangedEventArgs args = new BeforeSettingsChangedEventArgs();
            args.EventType = SettingsChangedType.Method;
            // The veto event is raised only when the committed index really differs from the last
            // accepted one, so picking the same entry again costs nothing.
            if (BeforePresetChanged != null && (cbxSubMethod.SelectedIndex != previousSelection))
                BeforePresetChanged(this, args);
            if (args.Cancel)
            {
                UnRegisterSubMethodChanged();
                cbxSubMethod.SelectedIndex = previousSelection;
                selectionHandled = true;
                RegisterSubMethodChanged();
            }
        }

        private void UnRegisterSubMethodChanged()
        {
            cbxSubMethod.SelectedIndexChanged -= SelectedSubMethodChanged;
            cbxSubMethod.SelectionChangeCommitted -= cbxSubMethod_SelectionChangeCommitted;
        }
        
        /// <summary>
        /// Connects each sub-method control's change events to the form. Every handler that reacts
        /// to those events calls UnRegisterSettingsChangedHook and then this method again, so the
        /// two must stay symmetric. Otherwise a control would end up with zero or duplicate
        /// subscriptions.
        /// </summary>
        public void RegisterSettingsChangedHook()
        {
            ctrlDE.SettingsChanged += ToneMappingSettingsChanged;
            ctrlTC.SettingsChanged += ToneMappingSettingsChanged;
            ctrlContrastOptimizer.SettingsChanged += ToneMappingSettingsChanged;
            ctrlToneBalancer.SettingsChanged += ToneMappingSettingsChanged;
            // The Changing hooks exist only in realtime mode. UnRegisterSettingsChangedHook checks
            // the same setting before removing them.
            if (RegistryAccess.SlidersAreRealtime)
            {
                ctrlDE.SettingsChanging += ToneMappingSettingsChanging;
                ctrlTC.SettingsChanging += ToneMappingSettingsChanging;
                ctrlContrastOptimizer.SettingsChanging += ToneMappingSettingsChanging;
                ctrlToneBalancer.SettingsChanging += ToneMappingSettingsChanging;
            }
            // The preset's handlers are added only when HasSettingsChanged reports false. The undo
            // and redo code uses the same check before temporarily attaching these handlers.
            if (!ctrlPreset.HasSettingsChanged())
            {
                ctrlPreset.SettingsChanged += PresetSettingsChanged;
                ctrlPreset.BeforeSettingsChanged += BeforePresetSettingsChanged;
            }
            // The fusion controls are created only when exposure fusion is allowed, and they are
            // null otherwise. Only the three slider-based fusion controls get Changing hooks;
            // ctrlAverage and ctrlTwo report only final changes.
            if (allowExposureFusion)
            {
                // exposure fusion

                ctrlIntensive.SettingsChanged += ExposureFusionSettingsChanged;
                ctrlAdjust.SettingsChanged += ExposureFusionSettingsChanged;
                ctrlRealistic.SettingsChanged += ExposureFusionSettingsChanged;
                ctrlAverage.SettingsChanged += ExposureFusionSettingsChanged;
                ctrlTwo.SettingsChanged += ExposureFusionSettingsChanged;

                if (RegistryAccess.SlidersAreRealtime)
                {
                    ctrlIntensive.SettingsChanging += ExposureFusionSettingsChanging;
                    ctrlAdjust.SettingsChanging += ExposureFusionSettingsChanging;
                    ctrlRealistic.SettingsChanging += ExposureFusionSettingsChanging;
                }

                // A new image pair in the two-image control is reported as a settings change
                // through TwoImagesSelectionChanged, without adding anything to preset history.
                ctrlTwo.SelectionChanged += new EventHandler(TwoImagesSelectionChanged);
            }
        }

        /// <summary>
        /// Removes what RegisterSettingsChangedHook added. Removing a handler that is not attached
        /// does nothing, so the preset handlers are removed without the HasSettingsChanged check.
        /// </summary>
        protected void UnRegisterSettingsChangedHook()
        {
            ctrlDE.SettingsChanged -= ToneMappingSettingsChanged;
            ctrlTC.SettingsChanged -= ToneMappingSettingsChanged;
            ctrlContrastOptimizer.SettingsChanged -= ToneMappingSettingsChanged;
            ctrlToneBalancer.SettingsChanged -= ToneMappingSettingsChanged;
            if (RegistryAccess.SlidersAreRealtime)
            {
                ctrlDE.SettingsChanging -= ToneMappingSettingsChanging;
                ctrlTC.SettingsChanging -= ToneMappingSettingsChanging;
                ctrlContrastOptimizer.SettingsChanging -= ToneMappingSettingsChanging;
                ctrlToneBalancer.SettingsChanging -= ToneMappingSettingsChanging;
            }
            ctrlPreset.SettingsChanged -= PresetSettingsChanged;
            ctrlPreset.BeforeSettingsChanged -= BeforePresetSettingsChanged;
            if (allowExposureFusion)
            {
                // exposure fusion

                ctrlIntensive.SettingsChanged -= ExposureFusionSettingsChanged;
                ctrlAdjust.SettingsChanged -= ExposureFusionSettingsChanged;
                ctrlRealistic.SettingsChanged -= ExposureFusionSettingsChanged;
                ctrlAverage.SettingsChanged -= ExposureFusionSettingsChanged;
                ctrlTwo.SettingsChanged -= ExposureFusionSettingsChanged;

                if (RegistryAccess.SlidersAreRealtime)
                {
                    ctrlIntensive.SettingsChanging -= ExposureFusionSettingsChanging;
                    ctrlAdjust.SettingsChanging -= ExposureFusionSettingsChanging;
                    ctrlRealistic.SettingsChanging -= ExposureFusionSettingsChanging;
                }

                // A new delegate built from the same instance method compares equal to the one
                // added earlier, so this removal finds and detaches the registered handler.
                ctrlTwo.SelectionChanged -= new EventHandler(TwoImagesSelectionChanged);
            }
        }

        /// <summary>
        /// Handed to ctrlColor and ctrlBlendBox as their SettingsGetter in SetMethod, so they look
        /// up the current sub-method control each time they need settings rather than keeping a
        /// fixed reference.
        /// </summary>
        private ProcessingSettingsControl GetCurrentProcessingControl()
        {
            return CurrentProcessingSettingsControl;
        }

        #region public properties

        /// <summary>
        /// These four lists run in parallel, and index i in each describes one history step: the
        /// method name, the PresetControl used, whether that step combined a method switch with a
        /// settings change, and how many consecutive steps used the same method. curMethodIndex
        /// points into them.
        /// </summary>
        ArrayList methodsList = new ArrayList();
        ArrayList methodsControlsList = new ArrayList();
        ArrayList methodsAndSettingsList = new ArrayList();
        ArrayList methodsChainLen = new ArrayList();
        /// <summary>
        /// isAddingToHistory gates both the moving of preset handlers and the history append in
        /// SetSelectedPresetControl.
        /// </summary>
        bool isAddingToHistory = true;
        bool isToneMapping = true;
        /// <summary>
        /// Cleared by HandleParentSizeChange so that SetFormContentSize, reached through
        /// SetFormSize, does not suspend and refresh layout inside the outer suspend.
        /// </summary>
        bool shouldRefreshFormContent = true;

        /// <summary>
        /// Slot 0 remembers the tone-mapping index and slot 1 the fusion index, both relative to
        /// their own family. SetSubMethodList reads them to rebuild the combo selection.
        /// </summary>
        private int[] selectedSubMethods = new int[2];
        /// <summary>
        /// Combo index i selects ToneMappingMethodsValues[i], tmControls[i],
        /// ToneMappingMethodsNames[i] and presets[i] together, so these must stay in the same
        /// order.
        /// </summary>
        private EToneMappingMethod[] ToneMappingMethodsValues = new EToneMappingMethod[]
        {
        	EToneMappingMethod.DetailsEnhancer,
        	EToneMappingMethod.Compressor,
            EToneMappingMethod.Balancer,
            EToneMappingMethod.FineTone
        };
        /// <summary>
        /// A colon-separated localized list. The combo lists these first, so its length is the
        /// offset subtracted from combo indices to get fusion indices.
        /// </summary>
        private string[] ToneMappingMethodsNames = LocalText.TextMethodNamesTM.Split(new char[]{':'});
        /// <summary>
        /// Fusion index i pairs with innerControls[i] and ExposureFusionMethodsNames[i]. TwoImages
        /// comes last so the constructor can drop it by trimming the last name.
        /// </summary>
        private EBlendingType[] ExposureFusionMethodsValues = new EBlendingType[]
        {
            EBlendingType.Adjust,
            EBlendingType.Realistic,
            EBlendingType.Intensive,
            EBlendingType.Average,
            EBlendingType.TwoImages
        };
        private string[] ExposureFusionMethodsNames = LocalText.TextMethodNamesFusion.Split(new char[]{':'});
        /// <summary>
        /// Index of the last accepted combo selection; -1 until SetSubMethodList first runs.
        /// </summary>
        private int previousSelection = -1;
        /// <summary>
        /// Captured on the first SetFormSize call only, so later calls measure the non-scrolling
        /// part of the form against that first layout and not against a client size they changed
        /// themselves.
        /// </summary>
        private Size modelClientSize = Size.Empty;

        /// <summary>
        /// The sub-method controls plus the color and blending sections. OnLoad uses it to turn on
        /// slider scales and realtime mode for all of them.
        /// </summary>
        private ProcessingSettingsControl[] AllMethodsSettingsControls
        {
            get
            {
                return new List<ProcessingSettingsControl>(AllSubMethodsSettingsControls) { ctrlColor, ctrlBlendBox }.ToArray();
            }
        }

        /// <summary>
        /// Keeps only entries that are ProcessingSettingsControl. A null slot fails the is test, so
        /// it is skipped as well.
        /// </summary>
        private ProcessingSettingsControl[] AllSubMethodsSettingsControls
        {
            get
            {
                List<ProcessingSettingsControl> controls = new List<ProcessingSettingsControl>();
                foreach (Control ctrl in subMethodControls)
                {
                    if (ctrl is ProcessingSettingsControl)
                        controls.Add(ctrl as ProcessingSettingsControl);
                }
                return controls.ToArray();
            }
        }

        public PresetControl CurrentPresetControl
        {
            get { return ctrlPreset; }
        }
        /// <summary>
        /// Falls back to the form itself when no host container was assigned. All height and width
        /// calculations size this control.
        /// </summary>
        public Control ContainerForUX
        {
            get { return uxContainer ?? this; }
            set { uxContainer = value; }
        }
        public SettingsAdjustmentController SettingsController { get; set; }
        /// <summary>
        /// Follows ctrlPreset, which SetSelectedPresetControl replaces on each method switch, so
        /// the returned object changes with the current method.
        /// </summary>
        public XmpSettings CurrentSettings
        {
            get { return ctrlPreset.CurrentSetting; }
        }

        public bool IsToneMapping
        {
            get { return isToneMapping; }
        }

        public bool IsExposureFusion
        {
            get { return !IsToneMapping; }
        }

        /// <summary>
        /// Only meaningful while a fusion entry is selected. With four tone-mapping names, combo
        /// index 6 maps to fusion name 2, while a tone-mapping index would give a negative array
        /// index.
        /// </summary>
        public string MethodName
        {
            get
            {
                return ExposureFusionMethodsNames[cbxSubMethod.SelectedIndex - ToneMappingMethodsNames.Length];
            }
        }
        /// <summary>
        /// Shows only the current sub-method control. A null slot in fusion mode is represented by
        /// a lazily created placeholder panel whose label names the method. cntControls tracks the
        /// position in subMethodControls, so cntControls minus the tone-mapping count is the fusion
        /// index compared with curSubMethodIndex.
        /// </summary>
        private void ShowSelectedSubMethod()
        {
            Control curControl = CurrentSubMethodControl;

            int cntControls = 0;
            // The placeholder is hidden first, so it only reappears when the loop finds the
            // current slot empty.
            if (pnlNoSettings != null)
            {
                pnlNoSettings.Visible = false;
            }
            foreach (Control ctrl in subMethodControls)
            {
                if (ctrl != null)
                {
                    ctrl.Visible = (ctrl == curControl);
                }
                else if (IsExposureFusion)
                {
                    if ((cntControls - tmControls.Length) == curSubMethodIndex)
                    {
                        if (pnlNoSettings == null)
                        {
                            pnlNoSettings = new Panel();
                            pnlNoSettings.TabStop = false;
                            pnlNoSettings.Size = new Size(ctrlAdjust.Width, 100);
                            pnlNoSettings.BackColor = Color.Transparent;
                            pnlNoSettings.ForeColor = ForeColor;

                            lblNoSettings = new Label();
                            lblNoSettings.TextAlign = ContentAlignment.MiddleCenter;
                            // Japanese text gets a label the size of the settings panel. Other
                            // languages autosize so the centering below uses the measured text
                            // width.
                            if (LocalText.IsLanguageJapanese)
                                lblNoSettings.Size = new Size(pnlSettings.Width, pnlSettings.Height);
                            else
                                lblNoSettings.AutoSize = true;

                            pnlNoSettings.Visible = false;
                            pnlSettings.Controls.Add(pnlNoSettings);
                            pnlNoSettings.Controls.Add(lblNoSettings);
                        }
                        lblNoSettings.Text = string.Format(LocalText.TextInitialNoMethodText, MethodName);
                        // Centers the label in the placeholder. With a 200-pixel-wide panel of
                        // height 100 and a 120 by 20 label, the label lands at (40, 40).
                        lblNoSettings.Location = new Point((pnlNoSettings.Width-lblNoSettings.Width)/2, (pnlNoSettings.Height-lblNoSettings.Height)/2);
                        pnlNoSettings.Visible = true;
                    }
                }
                cntControls++;
            }
        }

        /// <summary>
        /// Besides the base scheme, the details enhancer control is switched and the help icon is
        /// reloaded for the dark background.
        /// </summary>
        public override void SetDarkBackgroundScheme()
        {
            base.SetDarkBackgroundScheme();

            ctrlDE.SetDarkBackgroundScheme();
            dclHelp.ImageIcon = GetHelpIcon();
            dclHelp.RefreshImageIcon();
        }

        /// <summary>
        /// Converts the combo index to a fusion index by subtracting the tone-mapping count. In
        /// tone-mapping mode it returns Adjust as a neutral value.
        /// </summary>
        public EBlendingType CurrentBlendingType
        {
            get
            {
                if (IsExposureFusion)
                {
                    return ExposureFusionMethodsValues[cbxSubMethod.SelectedIndex - ToneMappingMethodsNames.Length];
                }
                return EBlendingType.Adjust;
            }
        }

        /// <summary>
        /// In fusion mode it returns DetailsEnhancer as a neutral value, so callers must check
        /// IsToneMapping when the value matters.
        /// </summary>
        public EToneMappingMethod CurrentToneMappingMethod
        {
            get
            {
                if (IsToneMapping)
                {
                    return ToneMappingMethodsValues[cbxSubMethod.SelectedIndex];
                }
                return EToneMappingMethod.DetailsEnhancer;
            }
        }

        /// <summary>
        /// Only bounds-checks curSubMethodIndex against tmControls. In fusion mode a small fusion
        /// index would also pass, which is why CurrentSubMethodControl checks the mode before
        /// calling it.
        /// </summary>
        public ToneMappingControl CurrentToneMappingControl
        {
            get
            {
                if (curSubMethodIndex>=0 && curSubMethodIndex<tmControls.Length)
                    return tmControls[curSubMethodIndex];
                return null;
            }
        }

        /// <summary>
        /// An empty fusion slot is replaced by the placeholder panel. innerControls is only created
        /// when exposure fusion is allowed, so this getter relies on fusion being enabled.
        /// </summary>
        public Control CurrentExposureFusionControl
        {
            get
            {
                if (curSubMethodIndex>=0 && curSubMethodIndex<innerControls.Length)
                {
                    Control ctrl = innerControls[curSubMethodIndex];
                    if (ctrl==null) ctrl=pnlNoSettings;
                    return ctrl;
                }
                return null;
            }
        }

        public Control CurrentSubMethodControl
        {
            get
            {
                if (IsToneMapping)
                    return CurrentToneMappingControl;
                else
                    return CurrentExposureFusionControl;
            }
        }

        /// <summary>
        /// Yields null for the placeholder panel or any current control that is not a
        /// ProcessingSettingsControl, so callers compare against specific controls rather than
        /// dereference it.
        /// </summary>
        private ProcessingSettingsControl CurrentProcessingSettingsControl
        {
            get
            {
                return CurrentSubMethodControl as ProcessingSettingsControl;
            }
        }

        /// <summary>
        /// Returns the total visible width of the settings window
        /// (including scrollbars)
        /// </summary>
        public int RealWidth
        {
            get
            {
                return Width + (VScroll ? SystemInformation.VerticalScrollBarWidth : 0);
            }
        }

        /// <summary>
        /// Appends " - name" to the current title, and each assignment appends again. Setting
        /// "a.xmp" on a window titled "Settings" gives "Settings - a.xmp"; a later "b.xmp" gives
        /// "Settings - a.xmp - b.xmp".
        /// </summary>
        public string FileName
        {
            set
            {
                Text = string.Format("{0} - {1}", Text, value);
            }
        }
        #endregion
        private OpenFileDialog dlgOpenSettings;
        private SaveFileDialog dlgSaveSettings;
        private DetailsEnhancerControl ctrlDE;
        private ContrastOptimizerControl ctrlContrastOptimizer;
        private ToneBalancerControl ctrlToneBalancer;
        private ToneCompressorControl ctrlTC;
        private AdjustSlidersControl ctrlAdjust;
        private RealisticSlidersControl ctrlRealistic;
        private IntensiveSlidersControl ctrlIntensive;
        private TwoImagesControl ctrlTwo;
        private BlendingControl ctrlAverage;
        private Panel pnlNoSettings;
        private Label lblNoSettings;
        /// <summary>
        /// tmControls holds the four tone-mapping controls. innerControls holds four or five fusion
        /// controls. subMethodControls joins them in combo order, so a combo index is also a
        /// subMethodControls and presets index.
        /// </summary>
        private ToneMappingControl[] tmControls;
        private Control[] innerControls;
        private Control[] subMethodControls;
        private PresetControl[] presets;
        private bool isChangedMethodAndSettings;
        /// <summary>
        /// Position of the current step in the four history lists; undo and redo move it and
        /// SetSelectedPresetControl resets it to the last entry.
        /// </summary>
        private int curMethodIndex;
        /// <summary>
        /// Set during undo and redo so that SetSelectedPresetControl does not treat the resulting
        /// method switch as a new history step.
        /// </summary>
        private bool isUndoingOrRedoing;
        /// <summary>
        /// True between a Changing event and the matching Changed event from a slider. While it is
        /// set, SetSelectedPresetControl does not append history.
        /// </summary>
        private bool isSettingsChanging;
        private FileSystemWatcher presetsWatcher;

        private bool isPreviewOriginal = false;
        private bool isBrushMode = false;
        private bool allowExposureFusion;

        int curSubMethodIndex;
        public int CurrentSubMethodIndex
        {
            get
            {
                return curSubMethodIndex;
            }
        }
        /// <summary>
        /// Stays false until SetFormSize has recorded the layout baselines, so SetFormContentSize
        /// does nothing before then.
        /// </summary>
        private bool contenSizeEnabled = false;

        ToolTip tonemappingToolTip = null;

        /// <summary>
        /// Captured in the constructor after InitializeComponent. HandleParentSizeChange restores
        /// these before recomputing, so each resize starts from the same baseline.
        /// </summary>
        Size initialMinimumSize;
        Size initialMaximumSize;
        Size initialClientSize;
        Size initialPanelSettingsSize;
        Point initialPanelCommandLocation;
        Point initialPanelMethodLocation;
        int previousParentHeight = 0;

        Control uxContainer;
        
        /// <summary>
        /// sectionMargin is the gap between stacked sections and helpBottomMargin the space under
        /// the help frame. The two public constants are the unscaled slider and panel widths that
        /// the DPI-scaled properties below multiply.
        /// </summary>
        const int sectionMargin = 25;
        const int UndoRedoHeightAdjust = 20;
        const int helpBottomMargin = 15;
        public const int defaultSliderSize = 242;
        public const int defaultSettingsWidth = 278;

        private RoundedPanel pnlHelp;
        /// <summary>
        /// Vertical gap between the settings frame's bottom and the command panel's top, measured
        /// in SetFormSize.
        /// </summary>
        private int deltaPanels;
        private Size originalSize;

        /// <summary>
        /// Builds the layout from InitializeComponent, localizes the reset label, wires undo and
        /// redo, and records the initial sizes. The parameterized constructor chains here and then
        /// builds the sub-method controls.
        /// </summary>
        public SettingsAdjustmentsForm()
            : base()
        {
            InitializeComponent();
            if (!LocalText.IsDefaultLanguage)
            {
                btnDefault.Text = LocalText.TextSF_LabelReset;
            }
            StickyLocation = true;

            SuspendLayout();

            Size = new Size(Width, Height); // pour forcer le ajustements pour la taille du CaptionFooterIcon
            btnUndo.Click += new EventHandler(ButtonUndoClick);
            btnRedo.Click += new EventHandler(ButtonRedoClick);

            ResumeLayout(false);

            // Read after ResumeLayout so they reflect the finished initial layout that
            // HandleParentSizeChange returns to.
            initialMinimumSize = MinimumSize;
            initialMaximumSize = MaximumSize;
            initialClientSize = ClientSize;
            initialPanelSettingsSize = pnlSettings.Size;
            initialPanelCommandLocation = panelCommand.Location;

            // The color and blending brush buttons both end in BrushModeEntered, and the handler
            // tells them apart by the flag it passes.
            ctrlColor.ShowBrushToolButtonClicked += ShowColorBrushToolButtonClicked;
            
            ctrlBlendBox.ShowBrushToolButtonClicked += ShowBlendingBrushToolButtonClicked;
            ctrlBlendBox.BlendingOpacityChanged += BlendingBrushOpacityChanged;
            ctrlBlendBox.SelectedExposureChanged += BlendingExposureChanged;
        }

        /// <summary>
        /// Passes on the blend box's own sender, while the opacity relay below passes this form as
        /// sender.
        /// </summary>
        void BlendingExposureChanged(object sender, int selectedExposure)
        {
            if (BlendingSelectedExposureChanged != null)
                BlendingSelectedExposureChanged(sender, selectedExposure);
        }

        void BlendingBrushOpacityChanged(object sender, int opacity)
        {
            if (BlendingOpacityChanged != null)
                BlendingOpacityChanged(this, opacity);
        }

        void HandleMethodChanged (object sender, EventArgs e)
        {
        }
        EPluginImportType pluginImportType;
        /// <summary>
        /// Order matters here. subMethodControls must exist before SetSubMethodList and InitPresets
        /// read it. InitPresets must run before InitHelp and SetSelectedPresetControl use the
        /// presets. Once subMethodControls is set, ScaleControl stops accumulating controlScaling.
        /// </summary>
        public SettingsAdjustmentsForm(SettingsAdjustmentController controller, EPluginImportType importType, EBlendingAllowed exposureFusionAllowed,
                                        PhotoImage[] thumbnails, EHdrDocumentType docType)
            : this()
        {
            pluginImportType = importType;
            this.SettingsController = controller;
            this.documentType = docType;
            SuspendLayout();

            // Init Controls
            allowExposureFusion = (exposureFusionAllowed != EBlendingAllowed.No);
            dlgOpenSettings = new OpenFileDialog();
            dlgSaveSettings = new SaveFileDialog();

            ctrlDE = new DetailsEnhancerControl(this.documentType);
            ctrlContrastOptimizer = new ContrastOptimizerControl();
            ctrlToneBalancer = new ToneBalancerControl();
            ctrlTC = new ToneCompressorControl();
            // The chained assignment turns the histogram off on all four tone-mapping controls at
            // once.
            ctrlDE.ShowHistogram = ctrlTC.ShowHistogram = ctrlContrastOptimizer.ShowHistogram = ctrlToneBalancer.ShowHistogram = false;
            // This order must match ToneMappingMethodsValues and the localized tone-mapping names,
            // since one combo index selects from all three.
            tmControls = new ToneMappingControl[4] { ctrlDE, ctrlTC, ctrlToneBalancer, ctrlContrastOptimizer };

            if (allowExposureFusion)
            {
                ctrlAdjust = new AdjustSlidersControl();
                ctrlRealistic = new RealisticSlidersControl();
                ctrlIntensive = new IntensiveSlidersControl();
                ctrlTwo = new TwoImagesControl(thumbnails);
                ctrlAverage = new BlendingControl(EBlendingType.Average);

                // The two-image control starts with the first two thumbnails as its pair.
                ctrlTwo.IndexImage1 = 0;
                ctrlTwo.IndexImage2 = 1;

                // Only Pano documents outside the Lr import get the two-image method. Otherwise
                // the control list stops at Average, and the last localized name is dropped so
                // names and controls stay aligned, for example five names trimmed to four.
                if (exposureFusionAllowed == EBlendingAllowed.Pano && pluginImportType != EPluginImportType.Lr)
                {
                    innerControls = new Control[]
                    {
                        ctrlAdjust,
                        ctrlRealistic,
                        ctrlIntensive,
                        ctrlAverage,
                        ctrlTwo
                    };
                }
                else
                {
                    innerControls = new Control[]
                    {
                        ctrlAdjust,
                        ctrlRealistic,
                        ctrlIntensive,
                        ctrlAverage,
                    };
                    string[] methodsNames = new string[ExposureFusionMethodsNames.Length - 1];
                    Array.Copy(ExposureFusionMethodsNames, methodsNames, methodsNames.Length);
                    ExposureFusionMethodsNames = methodsNames;
                }
            }

            // Init SubMethod ControlsGroup
            int ctrl_idx = 0;
            // Its length is 4 plus 0, 4 or 5 depending on fusion support, matching the combo item
            // count built in SetSubMethodList.
            subMethodControls = new Control[tmControls.Length + (allowExposureFusion ? innerControls.Length : 0)];
            foreach (Control ctrl in tmControls) subMethodControls[ctrl_idx++] = ctrl;
            if (allowExposureFusion)
            {
                foreach (Control ctrl in innerControls) subMethodControls[ctrl_idx++] = ctrl;
            }

            foreach (Control ctrl in subMethodControls)
            {
                if (ctrl != null)
                {
                    // Add to the scrollable panel
                    pnlSettings.Controls.Add(ctrl);
                    // Rescale submethod group
                    MiscUtils.TraceMsg("-----RESCALING BY {0}", controlScaling);
                    int dx = Width-ctrl.Width;
                    ctrl.Size = new Size(dclHdrSettings.Width, ctrl.Height);
                    foreach (Control c in ctrl.Controls) {
                        ctrl.Location = new Point(ctrl.Left + (dx / 2), ctrl.Top);
                    }

                    // Each sub-method control gets a transparent background and takes part in tab
                    // order; ShowSelectedSubMethod later decides which one is visible.
                    ctrl.BackColor = Color.Transparent;
                    ctrl.TabIndex = 0;
                    ctrl.TabStop = true;
                }
            }

            CurrentMethodChanged += new EventHandler(HandleMethodChanged);
            // The handlers are attached before SetSubMethodList, which detaches them while filling
            // the combo and then attaches them again.
            RegisterSubMethodChanged();

            SetSubMethodList();

            #region help texts
            dclHelp.ImageIcon = GetHelpIcon();
            dclHelp.ShowIcon = true;
            // Recorded before InitHelp replaces the help frame's SizeOriginal with one fitted to
            // the longest tooltip.
            minHelpHeight = dclHelp.GetSize(true).Height;
            dclHelp.HideButtonWhenExpanded = true;
            InitPresets();
            InitHelp();
            #endregion

            // Restores the stored blending state. PanelsSizeChanged is only attached to this event
            // later, so the restore does not run the height layout.
            dclBlendingBox.Expanded = RegistryAccess.ShowSettingsBlending;

            // Makes the current method's preset visible. Because InitPresets already seeded
            // history entry 0, this call appends the first real entry.
            SetSelectedPresetControl();

            dlgOpenSettings.Filter = dlgSaveSettings.Filter = "XMP files (*.xmp)|*.xmp";
            StartPosition = FormStartPosition.Manual;
            MaximizeBox = false;
            KeyPreview = true;

            // Attached last so the state changes made during construction do not trigger the
            // height layout.
            dclBlendingBox.ExpandedChanged += PanelsSizeChanged;
            dclHelp.ExpandedChanged += PanelsSizeChanged;
            ctrlDE.ExpandedStateChanged += PanelsSizeChanged;
            
            ResumeLayout(false);
        }

        /// <summary>
        /// DPI-scaled slider width; at a DPI ratio of 1.5 it gives 363.
        /// </summary>
        public static int DefaultSliderSize
        {
            get
            {
                return (int)(242f * GraphicsUtils.DpiRatioX);
            }
        }

        /// <summary>
        /// DPI-scaled settings width; at a DPI ratio of 1.5 it gives 417.
        /// </summary>
        public static int DefaultSettingsWidth
        {
            get
            {
                return (int)(278f * GraphicsUtils.DpiRatioX);
            }
        }

        #region Within-methods procedures
        /// <summary>
        /// Sizes the form, runs an initial height layout outside unified mode, and wires parent
        /// resizing. It prepares every slider, starts watching the preset folder and installs the
        /// wheel filter. When the window is minimized, base.OnLoad runs first; otherwise it runs
        /// after this setup.
        /// </summary>
        protected override void OnLoad( EventArgs e )
        {
            if (WindowIsMinimized)
            {
                base.OnLoad(e);
            }

            SuspendLayout();
            SetFormSize();

            // First adjustment to the parent window height
            if (!RegistryAccess.IsUnifiedMode)
            {
                // Passing the form as sender makes PanelsSizeChanged treat the call as
                // user-driven, so it may expand or collapse the blending and help frames that have
                // no stored state.
                PanelsSizeChanged(this, null);
            }

            dclHelp.ExpandedChanged += new EventHandler(HelpExpandedChanged);
            ctrlDE.ExpandedStateChanged += ControlExpandedStateChanged;

            // Removed again in Dispose, so main-window resizes stop reaching a disposed form.
            MainForm.Instance.Resize += new EventHandler(ParentResized);
            foreach (ProcessingSettingsControl ctrl in AllMethodsSettingsControls)
            {
                foreach (KSlider s in ctrl.AssociatedSliders)
                    s.ShowScale = true;

                if (RegistryAccess.SlidersAreRealtime)
                    ctrl.SetRealtime();
            }

            SetEnability();
            tonemappingToolTip.Active = false;      // This timer would cause a couple of problems (font change, exception locking the PS interface)...

            SetToolTipEnability();
            ResumeLayout(false);
            btnDefault.Click += new EventHandler(ButtonDefaultClick);

            // Watches the preset folder and its subfolders for .xmp files. Creation and changes go
            // to PresetFileChanged, deletion and renames to PresetFileRemoved, and both evict the
            // cache and rebuild the preset menu. Watcher events come on worker threads, hence the
            // Invoke in UpdatePresetsList.
            presetsWatcher = new FileSystemWatcher();
            presetsWatcher.Path = RegistryAccess.XmpSettingsPath;
            presetsWatcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.LastWrite;
            presetsWatcher.Filter = "*.xmp";
            presetsWatcher.Created += new FileSystemEventHandler(PresetFileChanged);
            presetsWatcher.Changed += new FileSystemEventHandler(PresetFileChanged);
            presetsWatcher.Deleted += new FileSystemEventHandler(PresetFileRemoved);
            presetsWatcher.Renamed += new RenamedEventHandler(PresetFileRemoved);
            presetsWatcher.EnableRaisingEvents = true;
            presetsWatcher.IncludeSubdirectories = true;
            prevWindowState = MainForm.Instance.CustomWindowState;
            previousParentHeight = MainForm.Instance.Height;

            // Installed for the whole application so wheel messages over this form can be caught
            // before they reach other windows; Dispose removes it.
            mFilter = new MouseMessageFilter(this);
            Application.AddMessageFilter(mFilter);

            if (!WindowIsMinimized)
            {
                base.OnLoad(e);
            }

            // The Lr import hides and disables preset handling and turns off both brush tools.
            if (pluginImportType == EPluginImportType.Lr)
            {
                ctrlBlendBox.IsBrushToolAvailable = false;
                ctrlColor.IsBrushToolAvailable = false;
                ctrlPreset.Visible = ctrlPreset.Enabled = false;
                lblPreset.Visible = false;
            }
        }

        /// <summary>
        /// Settings width scaled by the accumulated factor, for example 278 times 1.25 gives 347.
        /// </summary>
        public int GetSettingsWindowWidth()
        {
            return (int)(278f * controlScaling.Width);
        }

        private int minHelpHeight;
        private EHdrDocumentType documentType;


        /// <summary>
        /// Computes the panel width and sizes the settings frame to fill the main window height. It
        /// centers the command children and records the baselines initCmdY, initSetH, deltaPanels
        /// and lastHeight, then enables content sizing. HandleParentSizeChange resets the baseline
        /// sizes first, so this method starts from the initial layout.
        /// </summary>
        private void SetFormSize()
        {
            originalSize = ContainerForUX.Size;
            // +5 pour bien égaliser avec la fenêtre canvasPanel
            originalSize.Width = ContainerForUX.Bounds.Width+5;
            originalSize.Width = (int)(278f*controlScaling.Width);
            // The frame, its rounded outer panel and the scroll panel are sized as a chain: outer
            // panel equals frame height minus the disclosure button height, and the scroll panel
            // is one pixel narrower than the outer panel.
            dclHdrSettings.Size = new Size(250, pnlSettings.Height);
            pnlSettingsOuter.Size = new Size(250, dclHdrSettings.Height - dclHdrSettings.ButtonSize.Height);
            pnlSettings.Size = new Size(pnlSettingsOuter.Width - 1, pnlSettingsOuter.Height);
            pnlInside.Size = new Size(originalSize.Width, dclHelp.Bottom + helpBottomMargin);
            panelCommand.Size = new Size(originalSize.Width, pnlInside.Height);

            int dx = 0;
            foreach (Control ctrl in tmControls)
            {
                if (ctrl != null)
                {
                    ctrl.Size = new Size((int)(pnlSettings.Width * controlScaling.Width), ctrl.Height);
                    dx = (int)(pnlSettings.Width * controlScaling.Width) - ctrl.Width;
                    ctrl.Location = new Point(dx / 4, ctrl.Top);
                }
            }
            ctrlDE.Location = new Point(dx / 4, ctrlDE.Top);
            ctrlDE.Size = new Size(ctrlDE.Width + dx / 2, ctrlDE.Height);
            // Keeps the lighting adjustments block one DPI-scaled pixel from the left edge of the
            // details enhancer control.
            ctrlDE.LightingAdjustmentsControl.Location = new Point((int)(1 * GraphicsUtils.DpiRatioX), ctrlDE.LightingAdjustmentsControl.Top);
            ctrlDE.LightingAdjustmentsControl.Size = new Size((int)(ctrlDE.LightingAdjustmentsControl.Width * controlScaling.Width), ctrlDE.LightingAdjustmentsControl.Height);
            if (allowExposureFusion)
            {
                foreach (Control ctrl in innerControls)
                {
                    if (ctrl != null)
                    {
                        ctrl.Size = new Size((int)(pnlSettings.Width * controlScaling.Width), ctrl.Height);
                        dx = (int)(pnlSettings.Width * controlScaling.Width) - ctrl.Width;
                        // The two-image control is offset by half the spare width, the other
                        // fusion controls by a quarter.
                        if (ctrl is TwoImagesControl)
                            ctrl.Location = new Point(dx / 2, ctrl.Top);
                        else
                            ctrl.Location = new Point(dx / 4, ctrl.Top);
                    }
                }
            }
            // The target height never drops below 600 pixels, even when the main window's client
            // area is smaller.
            int wndHeight = Math.Max(600, MainForm.Instance.RealClientRectangle.Height);
            Rectangle wndRect = MainForm.Instance.RectangleToScreen(MainForm.Instance.ClientRectangle);
            // Change height
            if (modelClientSize.IsEmpty)
                modelClientSize = ClientSize;
            // Everything except the settings scroll area counts as fixed height. With a 700-pixel
            // model client height and a 400-pixel scroll client height, the fixed part is 300; in
            // a 900-pixel window the scroll area gets 900 - 300 - 2 = 598.
            int nonScrollHeight = modelClientSize.Height - pnlSettings.ClientSize.Height;
            int scrollHeight = wndHeight - nonScrollHeight - 2;
            dclHdrSettings.Size = pnlSettings.Size = new Size((int)(pnlSettings.Width * controlScaling.Width), scrollHeight);
            pnlSettingsOuter.Size = new Size(dclHdrSettings.Width, dclHdrSettings.Height - dclHdrSettings.ButtonSize.Height);
            pnlSettings.Size = new Size(pnlSettingsOuter.Width - 1, pnlSettingsOuter.Height);
            // The command panel sits one sectionMargin below the settings frame.
            panelCommand.Location = new Point(panelCommand.Left, dclHdrSettings.Bottom + sectionMargin);
            ContainerForUX.ClientSize = new Size(originalSize.Width, ContainerForUX.ClientSize.Height);
            originalSize = ContainerForUX.Size;
            ContainerForUX.Height = wndHeight;
            pnlInside.Location = Point.Empty;
            panelCommand.Size = new Size(pnlInside.Width, panelCommand.Height);

            // Shifts each command child by half the width difference, for example 11 pixels when
            // the form is 300 wide and the panel 278.
            dx = Width-panelCommand.Width;
            foreach(Control c in panelCommand.Controls) {
                c.Location = new Point(c.Left+(dx/2), c.Top);
            }
            
            deltaPanels = panelCommand.Top-dclHdrSettings.Bottom;
            initCmdY = panelCommand.Top;
            // When the help panel is visible, initCmdY is reduced by the difference between the
            // help frame's expanded and collapsed heights; HelpExpandedChanged keeps adjusting it
            // by the same kind of delta.
            if (pnlHelp.Visible)
            {
                initCmdY -= dclHelp.GetSize(true).Height - dclHelp.GetSize(false).Height;
            }
            initSetH = pnlSettings.Height;

            // From here on SetFormContentSize does its work, since every baseline it needs has now
            // been set.
            contenSizeEnabled = true;
            SetFormContentSize();

            lastHeight = Height;
        }

        /// <summary>
        /// Restores defaults through the current method's preset. The resulting change reaches the
        /// form through the preset's SettingsChanged handler.
        /// </summary>
        private void ButtonDefaultClick(object sender, EventArgs e)
        {
            ctrlPreset.SetDefault();
        }

        /// <summary>
        /// Stops watcher events once the form is closed, so file changes no longer Invoke onto it.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed (e);
            if (presetsWatcher!=null)
                presetsWatcher.EnableRaisingEvents = false;
        }

        /// <summary>
        /// Accumulates scale factors only while subMethodControls is still null. Scaling that
        /// arrives after the parameterized constructor has built the controls leaves controlScaling
        /// unchanged.
        /// </summary>
        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            base.ScaleControl(factor, specified);
            if (subMethodControls == null)
                controlScaling = new SizeF(controlScaling.Width*factor.Width, controlScaling.Height*factor.Height);
        }
        private int initCmdY;
        private int initSetH;
        private int lastHeight;

        /// <summary>
        /// Fits every slider to the available width: 242 scaled, minus the scroll bar thickness
        /// when that panel's vertical bar shows. At scale 1 with a 12-pixel bar this gives 230. The
        /// blending section uses the full width without a scroll bar check. Each section gets a
        /// fresh treatedDC list so its disclosure frames are each handled once.
        /// </summary>
        private void SizeSliders()
        {
            int mrg = (int)(5f * controlScaling.Width);
            bool vsbVisible = pnlSettings.VerticalScrollVisible;
            int sdwidth = (int)(242f * controlScaling.Width);
            if (vsbVisible)
            {
                sdwidth -= pnlSettings.VerticalScrollThickness;
            }
            List<DisclosureControl> treatedDC = new List<DisclosureControl>();
            foreach (ProcessingSettingsControl subCtrl in AllSubMethodsSettingsControls)
            {
                ResizeChildSliders(subCtrl, mrg, sdwidth, treatedDC);
            }
            // Only while the details enhancer is the current control, its lighting block is told
            // to widen when no vertical scroll bar is visible.
            if (CurrentProcessingSettingsControl == ctrlDE)
            {
                ctrlDE.LightingAdjustmentsControl.ChangeWidth(!vsbVisible);
            }
            // colors
            mrg = (int)(5f * controlScaling.Width);
            vsbVisible = pnlColors.VerticalScrollVisible;
            sdwidth = (int)(242f * controlScaling.Width);
            if (vsbVisible)
            {
                sdwidth -= pnlColors.VerticalScrollThickness;
            }
            treatedDC = new List<DisclosureControl>();
            ResizeChildSliders(ctrlColor, mrg, sdwidth, treatedDC);
            sdwidth = (int)(242f * controlScaling.Width);
            treatedDC = new List<DisclosureControl>();
            ResizeChildSliders(ctrlBlendBox, mrg, sdwidth, treatedDC);
        }

        /// <summary>
        /// Sets each slider's width and left margin. The first time a disclosure frame is met as a
        /// slider's parent it is moved to the left edge and added to treatedDC, so sibling sliders
        /// in the same frame do not repeat that work.
        /// </summary>
        private void ResizeChildSliders(ProcessingSettingsControl ctrl, int margin, int sliderWidth, List<DisclosureControl> treatedDC)
        {
            foreach (KSlider s in ctrl.AssociatedSliders)
            {
                s.Size = new Size(sliderWidth, s.Height);
                if (s.Parent is DisclosureControl || s.Parent is DetailsEnhancerControl)
                {
                    s.Location = new Point(margin, s.Top);
                }
                else
                {
                    s.Location = new Point(margin, s.Top);
                }
                if ((s.Parent is DisclosureControl) && !treatedDC.Contains(s.Parent as DisclosureControl))
                {
                    DisclosureControl dc = s.Parent as DisclosureControl;
                    int closedDCWidth = 0;
                    foreach (Control c in dc.Controls)
                    {
                        if (c.Right > closedDCWidth)
                            closedDCWidth = c.Right;
                    }
                    dc.Left = 0;
                    treatedDC.Add(dc);
                }
            }
        }

        /// <summary>
        /// Skips the layout pass when the main window's height is the same as at the last pass.
        /// </summary>
        private void ParentResizeEnd(object sender, EventArgs e)
        {
            if (MainForm.Instance.Height == previousParentHeight)
                return;

            HandleParentSizeChange();
        }

        FormWindowState prevWindowState;
        /// <summary>
        /// Ignored in unified mode. It reacts only when the main window's custom state changed and
        /// neither the new nor the previous state is minimized; otherwise it just records the state
        /// and returns.
        /// </summary>
        private void ParentResized(object sender, EventArgs e)
        {
            if (RegistryAccess.IsUnifiedMode)
                return;

            if (MainForm.Instance.CustomWindowState == prevWindowState ||
                MainForm.Instance.WindowState == FormWindowState.Minimized || prevWindowState == FormWindowState.Minimized)
            {
                prevWindowState = MainForm.Instance.WindowState;
                return;
            }
            prevWindowState = MainForm.Instance.CustomWindowState;
            
            HandleParentSizeChange();
        }

        // Called at dock window refresh to fit height of the window in main window
        public void FitInMainForm()
        {
            HandleParentSizeChange();
        }

        /// <summary>
        /// Puts the form and the settings frame back to their initial sizes and the command panel
        /// back to its initial spot, then recomputes everything through SetFormSize.
        /// shouldRefreshFormContent is cleared for the duration so the nested content sizing does
        /// not suspend or refresh layout inside this suspend.
        /// </summary>
        private void HandleParentSizeChange()
        {
            previousParentHeight = MainForm.Instance.Height;

            SuspendLayout();
            shouldRefreshFormContent = false;

            MinimumSize = initialMinimumSize;
            MaximumSize = initialMaximumSize;
            ClientSize = new Size(ClientSize.Width, initialClientSize.Height);
            dclHdrSettings.Size = new Size(pnlSettings.Width, initialPanelSettingsSize.Height);
            pnlSettingsOuter.Size = new Size(dclHdrSettings.Width, dclHdrSettings.Height - dclHdrSettings.ButtonSize.Height);
            pnlSettings.Size = new Size(pnlSettingsOuter.Width - 1, pnlSettingsOuter.Height);
            panelCommand.Location = initialPanelCommandLocation;

            SetFormSize();

            shouldRefreshFormContent = true;

            ResumeLayout(false);
        }

        private void ControlExpandedStateChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Only undo and redo are handed to the preview form; the reset button is just taken out of
        /// this panel. Their click handlers stay bound to this form's undo and redo methods.
        /// </summary>
        public void MoveSomeControlsToPreviewForm(PreviewForm destForm)
        {
            panelControls.Controls.Remove(btnDefault);
            panelControls.Controls.Remove(btnUndo);
            panelControls.Controls.Remove(btnRedo);
            destForm.PlaceControlsFromSettings(btnUndo, btnRedo);
        }

        public void SetComboExposureItems(float[] exposures, int defaultIndex)
        {
            ctrlBlendBox.SetComboExposureItems(exposures, defaultIndex);
        }

        /// <summary>
        /// KeyPreview is set in the constructor, so Ctrl+Z and Ctrl+Y reach the form even when a
        /// child has focus. They click the buttons only when those are enabled, which keeps the
        /// brush-mode and original-preview rules.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Control)
            {
                if (e.KeyCode == Keys.Z)
                {
                    if (btnUndo.Enabled)
                        btnUndo.PerformClick();
                }
                if (e.KeyCode == Keys.Y)
                {
                    if (btnRedo.Enabled)
                        btnRedo.PerformClick();
                }
            }
        }

        #region Scroll wheel handling

        #region Message filter to solve frenetic zoom of canvasPanel
        private MouseMessageFilter mFilter;

        /// <summary>
        /// Application-wide filter for wheel messages. lParam carries the pointer position in
        /// screen coordinates (low word x, high word y) and the high word of wParam carries the
        /// wheel delta. Returning true swallows the message, and returning false lets it go on
        /// normally.
        /// </summary>
        private class MouseMessageFilter : IMessageFilter
        {
            private const int WM_MOUSEWHEEL = 0x020A;
            private Control parent;

            public MouseMessageFilter(Control ctrl)
            {
                parent = ctrl;
            }

            public bool PreFilterMessage(ref Message m)
            {
                if (m.Msg == WM_MOUSEWHEEL)
                {
                    int x = m.LParam.ToInt32() & 0xFFFF;
                    int y = m.LParam.ToInt32() >> 16;
                    Point origin = parent.PointToScreen(Point.Empty);
                    // The pointer must lie inside the form's screen rectangle, found by mapping
                    // the client origin to the screen and adding the form's width and height.
                    if (x >= origin.X && y >= origin.Y && x <= origin.X + parent.Width && y <= origin.Y + parent.Height)
                    {
                        int delta;
                        // On 64-bit platforms wParam is read as a 64-bit value before the shift,
                        // since IntPtr.ToInt32 throws when the value does not fit in 32 bits.
                        if (RegistryAccess.IsPlatform64Bits)
                            delta = (int)m.WParam.ToInt64() >> 16;
                        else
                            delta = m.WParam.ToInt32() >> 16;
                        MouseEventArgs args = new MouseEventArgs(MouseButtons.None, 0, x, y, delta);
                        return ((SettingsAdjustmentsForm)parent).RaiseMouseWheelEvent(args);
                    }
                }
                return false;
            }
        }
        #endregion

        /// <summary>
        /// Forwards a mouse wheel event from MouseMessageFilter to the settings panel
        /// when the mouse is located over one of its subcontrols
        /// </summary>
        public bool RaiseMouseWheelEvent(MouseEventArgs e)
        {
            // Nothing to scroll, so the message is left for normal dispatch.
            if (pnlSettings.VerticalScrollVisible == false)
            {
                return false;
            }

            Point loc = pnlSettings.PointToClient(e.Location);

            // Scrolls only when the pointer is over the settings panel and focus is not on a child
            // that uses the wheel itself. Allowed focus is none, a radio button, a scroll bar, or
            // a settings control whose focused child is none or a disclosure frame whose focused
            // child is none or a button. A focused slider therefore keeps receiving the wheel.
            if (pnlSettings.ClientRectangle.Contains(loc)
                && ((ActiveControl == null) || (ActiveControl is KRadioButton) || (ActiveControl is KScrollBar)
                    || ((ActiveControl is ProcessingSettingsControl)
                        && ((ActiveControl as ProcessingSettingsControl).ActiveControl == null 
                            || ((ActiveControl as ProcessingSettingsControl).ActiveControl is DisclosureControl
                                && (((ActiveControl as ProcessingSettingsControl).ActiveControl as DisclosureControl).ActiveControl == null 
                                    || ((ActiveControl as ProcessingSettingsControl).ActiveControl as DisclosureControl).ActiveControl is KButton))))))
            {
                // forwards the mouse wheel event to this control
                mouseWheelEvent = true;
                OnMouseWheel(e);
                return true;
            }
            return false;
        }

        private bool mouseWheelEvent = false;
        /// <summary>
        /// Handles the mouse wheel event only if forwarded from MouseMessageFilter
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);

            // The flag means only wheel messages forwarded by RaiseMouseWheelEvent scroll the
            // panel; Ctrl+wheel is left alone.
            if (mouseWheelEvent == false || pnlSettings.VerticalScrollVisible == false || ModifierKeys == Keys.Control) return;

            Point loc = pnlSettings.PointToClient(e.Location);
            if (pnlSettings.ClientRectangle.Contains(loc) == false) return;

            // The wheel delta moves the scroll bar in the opposite direction and the result is
            // clamped. With value 50 and one notch up (delta 120), the new value -70 is raised to
            // the minimum.
            int newValue = pnlSettings.VerticalScrollbar.Value - e.Delta;

            if (newValue < pnlSettings.VerticalScrollbar.Minimum)
                newValue = pnlSettings.VerticalScrollbar.Minimum;

            if (newValue > pnlSettings.VerticalScrollbar.Maximum)
                newValue = pnlSettings.VerticalScrollbar.Maximum;

            if (pnlSettings.VerticalScrollbar.Visible)
                pnlSettings.VerticalScrollbar.Value = newValue;

            // Cleared so a later wheel message that did not come through the filter is ignored.
            mouseWheelEvent = false;
        }
        #endregion
        
        /// <summary>
        /// The undo, redo and reset buttons share the tooltip used for the help text, so hovering
        /// them also fills the help label.
        /// </summary>
        private void SetToolTips()
        {
            ToolTip tm2ToolTip = tonemappingToolTip;
            // Initialize the ToolTip
            tm2ToolTip.SetToolTip(btnUndo, LocalText.TooltipCmdUndo);
            tm2ToolTip.SetToolTip(btnRedo, LocalText.TooltipCmdRedo);
            tm2ToolTip.SetToolTip(btnDefault, LocalText.TextTooltipResetMethodDefaults);
        }

        /// <summary>
        /// The help label shows only while the help frame is expanded.
        /// </summary>
        private void SetToolTipEnability()
        {
            if (dclHelp.Expanded)
            {
                lblHelp.Visible = true;
            }
            else
            {
                lblHelp.Visible = false;
            }
        }

        /// <summary>
        /// Walks every descendant, children before the parent itself, and attaches the hover
        /// handler that copies a control's tooltip into the help label.
        /// </summary>
        private void SetHelpHandlers(Control parCtrl)
        {
            foreach (Control ctrl in parCtrl.Controls)
            {
                if (ctrl.HasChildren)
                    SetHelpHandlers(ctrl);
                ctrl.MouseHover += InnerControlMouseHover;
            }
        }
        private void SetHelpHandlers() { SetHelpHandlers(this); }

        /// <summary>
        /// Loads each tone-mapping control's settings with a fixed priority: the automation
        /// handler's settings when its method matches, otherwise the previous (sticky) settings
        /// when the registry asks for them, otherwise defaults. It gives every section the shared
        /// tooltip and then builds the help panel, sized to the tallest tooltip text so the frame
        /// does not resize while hovering.
        /// </summary>
        private void InitHelp()
        {
            tonemappingToolTip = new ToolTip();
            
            // Set all ToolTip to their controls
            foreach (ToneMappingControl ctrl in tmControls)
            {
                // All three automation references must be non-null and the handler's method number
                // must equal this control's method before its settings are used.
                if(SettingsController!=null && SettingsController.AttachedAutomationHandler!=null 
                    && SettingsController.AttachedAutomationHandler.ProcessingSettings!=null
                    && SettingsController.AttachedAutomationHandler.ProcessingMethod==(int)ctrl.CurrentSettings.Method)
                {
                    ctrl.CurrentSettings.SetParams(SettingsController.AttachedAutomationHandler.ProcessingSettings);
                }
                else if (RegistryAccess.UsePreviousSettings)
                {
                    ctrl.CurrentSettings.SetSticky();
                }
                else
                    ctrl.CurrentSettings.SetDefault();
                ctrl.SetSliderValues();
                ctrl.ToolTipInstance = tonemappingToolTip;
                ctrl.SetToolTips();
            }
            
            if (allowExposureFusion)
            {
                // Exposure Fusions
                ctrlAdjust.ToolTipInstance = tonemappingToolTip;
                ctrlAdjust.SetToolTips();
                ctrlIntensive.ToolTipInstance = tonemappingToolTip;
                ctrlIntensive.SetToolTips();
                ctrlRealistic.ToolTipInstance = tonemappingToolTip;
                ctrlRealistic.SetToolTips();
            }

            // Color section controls
            ctrlColor.ToolTipInstance = tonemappingToolTip;
            ctrlColor.SetToolTips();
            // Blending section controls
            ctrlBlendBox.ToolTipInstance = tonemappingToolTip;
            ctrlBlendBox.SetToolTips();

            // Set last one of the settings panel
            SetToolTips();

            SetHelpHandlers();

            // Help panel

            // Panel (helpPanel) insilde the help label
            pnlHelp = new RoundedPanel();
            pnlHelp.Name = "pnlHelp";
            pnlHelp.BackColor = Color.FromArgb(255, 255, 255);
            pnlHelp.ControlType = ECustomControlType.KControlExteriorBorder;
            pnlHelp.Location = lblHelp.Location;

            // The help label is taken out of the frame and placed inside a white rounded panel. It
            // sits 4 pixels in, and the panel is 8 pixels larger, so a 230 by 60 text area gives a
            // 238 by 68 panel.
            dclHelp.Controls.Remove(lblHelp);
            // determine max height
            Size lblHelpSz = GetMaxTooltipTextSize();
            
            // Resize the labels
            lblHelp.Location = new Point(4, 4);
            lblHelp.Size = lblHelpSz;
            lblHelp.TextAlign = ContentAlignment.TopLeft;
            // Resize the panel
            pnlHelp.Size = new Size(lblHelpSz.Width + 8, lblHelpSz.Height + 8);

            // The frame's full size is set from the help panel plus a 4-pixel right margin, before
            // the stored expanded state is restored.
            dclHelp.SizeOriginal = new Size(pnlHelp.Right + 4, pnlHelp.Height + pnlHelp.Top);
            dclHelp.Expanded = RegistryAccess.ShowSettingsHelp;

            // Set all panels to controls (text boxes)
            pnlHelp.Controls.Add(lblHelp);
            dclHelp.Controls.Add(pnlHelp);
            pnlHelp.Visible = dclHelp.Expanded;
        }

        /// <summary>
        /// Creates one PresetControl per sub-method slot, parallel to subMethodControls, using the
        /// same automation, sticky or default settings priority as InitHelp. Fusion presets are
        /// enabled only for Intensive, Realistic and Adjust. Each preset is stacked at the original
        /// preset's location and size, and the original is disposed. The history lists are then
        /// seeded with one entry whose chain length is 0.
        /// </summary>
        private void InitPresets()
        {
            presets = new PresetControl[subMethodControls.Length];

            for (int i = 0; i < subMethodControls.Length; i++)
            {
                XmpSettings settings = null;

                // CreateSettingsPreset
                bool enablePreset = true;
                int methodNum;
                // Slots below the tone-mapping count are tone-mapping methods; the rest index
                // ExposureFusionMethodsValues after subtracting that count.
                bool isToneMappingMethod = i < tmControls.Length;
                if (isToneMappingMethod)
                {
                    methodNum = (int)tmControls[i].CurrentSettings.Method;
                    settings = tmControls[i].CurrentSettings.GetCopy();
                }
                else
                {
                    int subMethod = i - tmControls.Length;
                    EBlendingType blendingType = ExposureFusionMethodsValues[subMethod];
                    settings = new BlendingSettings(ExposureFusionMethodsValues[subMethod]);
                    switch (blendingType)
                    {
                        case EBlendingType.Intensive:
                        case EBlendingType.Realistic:
                        case EBlendingType.Adjust:
                            enablePreset = true;
                            break;
                        default:
                            enablePreset = false;
                            break;
                    }
                    methodNum = (int)blendingType;
                }

                if(SettingsController!=null && SettingsController.AttachedAutomationHandler!=null 
                    && SettingsController.AttachedAutomationHandler.ProcessingSettings!=null
                    && SettingsController.AttachedAutomationHandler.ProcessingMethod==methodNum)
                {
                    if (isToneMappingMethod)
                    {
                        ((ToneMappingSettings)settings).SetParams(SettingsController.AttachedAutomationHandler.ProcessingSettings);
                    }
                    else
                    {
                        ((BlendingSettings)settings).SetParams(SettingsController.AttachedAutomationHandler.ProcessingSettings);
                    }
                }
                else if (RegistryAccess.UsePreviousSettings)
                {
                    settings.SetSticky();
                }
                else
                    settings.SetDefault();

                // SetMethod treats method numbers below Adjust as tone mapping, so under that
                // numbering only fusion slots match these checks. They copy the chosen settings
                // into the matching fusion slider control and refresh its sliders.
                if (methodNum == (int)EBlendingType.Adjust)
                {
                    ctrlAdjust.CurrentSettings.ApplySettings(settings as BlendingSettings);
                    ctrlAdjust.SetSliderValues();
                }
                if (methodNum == (int)EBlendingType.Intensive)
                {
                    ctrlIntensive.CurrentSettings.ApplySettings(settings as BlendingSettings);
                    ctrlIntensive.SetSliderValues();
                }
                if (methodNum == (int)EBlendingType.Realistic)
                {
                    ctrlRealistic.CurrentSettings.ApplySettings(settings as BlendingSettings);
                    ctrlRealistic.SetSliderValues();
                }

                // AddPresetControl
                if (settings != null)
                {
                    presets[i] = new PresetControl(methodNum, settings, true, allowExposureFusion);
                    presets[i].Enabled = enablePreset;
                    // Every preset shares one position and size; SetSelectedPresetControl shows
                    // the current one and hides the rest.
                    presets[i].Location = ctrlPreset.Location;
                    presets[i].Size = ctrlPreset.Size;
                    ctrlPreset.Parent.Controls.Add(presets[i]);
                }
                else
                    presets[i] = ctrlPreset;

                presets[i].SettingsSaving += FireSettingsSavingEvent;
                presets[i].SettingsSavingCancelled += FireSettingsSavingCancelledEvent;
                // The anonymous method adapts the preset's one-argument saved event to
                // FireSettingsSavedEvent.
                presets[i].SettingsSaved += delegate(string fileName) { FireSettingsSavedEvent(fileName); };

                presets[i].TabStop = false;
            }

            ctrlPreset.Dispose();

            // Add current
            if (isToneMapping)
                methodsList.Add(ToneMappingMethodsNames[cbxSubMethod.SelectedIndex]);
            else
                methodsList.Add(ExposureFusionMethodsNames[cbxSubMethod.SelectedIndex - ToneMappingMethodsNames.Length]);
            methodsControlsList.Add(ctrlPreset);
            methodsAndSettingsList.Add(false);
            methodsChainLen.Add(0);
        }

        /// <summary>
        /// Refills the combo with tone-mapping names and then fusion names while the selection
        /// handlers are detached, so selecting in code does not run SelectedSubMethodChanged. The
        /// combo index is the remembered index, plus the tone-mapping count in fusion mode; fusion
        /// index 2 with four tone-mapping names gives 6. previousSelection is updated to match.
        /// </summary>
        private void SetSubMethodList()
        {
            UnRegisterSubMethodChanged();

            cbxSubMethod.Items.Clear();

            var allMethods = new List<string>(ToneMappingMethodsNames);
            if (allowExposureFusion)
                allMethods.AddRange(ExposureFusionMethodsNames);
            foreach (string name in allMethods)
                cbxSubMethod.Items.Add(name);

            curSubMethodIndex = selectedSubMethods[IsToneMapping ? 0 : 1];
            cbxSubMethod.SelectedIndex = IsToneMapping ? curSubMethodIndex : (curSubMethodIndex + ToneMappingMethodsNames.Length);

            previousSelection = cbxSubMethod.SelectedIndex;
            ShowSelectedSubMethod();

            RegisterSubMethodChanged();
        }

        /// <summary>
        /// Finds the preset for the current method, makes it ctrlPreset and shows it, except under
        /// Lr; all others are hidden. Preset handlers move from the old preset to the new one.
        /// Outside undo, redo and slider dragging it also records a history step: the redo tail is
        /// discarded and a new last entry is appended.
        /// </summary>
        public void SetSelectedPresetControl()
        {
            foreach (PresetControl p in presets)
            {
                if ((IsToneMapping && p.Method == CurrentToneMappingControl.Method)
                    || (IsExposureFusion && p.BlendingType == ExposureFusionMethodsValues[curSubMethodIndex]))
                {
                    if (isAddingToHistory)
                    {
                        ctrlPreset.SettingsChanged -= PresetSettingsChanged;
                        ctrlPreset.BeforeSettingsChanged -= BeforePresetSettingsChanged;
                    }
                    p.Visible = !(pluginImportType == EPluginImportType.Lr);
                    ctrlPreset = p;
                    if (isAddingToHistory)
                    {
                        ctrlPreset.SettingsChanged += PresetSettingsChanged;
                        ctrlPreset.BeforeSettingsChanged += BeforePresetSettingsChanged;
                    }

                    if (!isUndoingOrRedoing && isAddingToHistory && !isSettingsChanging)
                    {
                        // Before the lists are cut back, each preset in the discarded tail drops
                        // its own redo history, so it cannot redo into a branch that no longer
                        // exists.
                        for (int i = curMethodIndex + 1; i < methodsList.Count; i++)
                        {
                            (methodsControlsList[i] as PresetControl).RemoveRedoHistory();
                        }
                        if (methodsList.Count - curMethodIndex - 1 > 0)
                        {
                            methodsList.RemoveRange(curMethodIndex + 1, methodsList.Count - curMethodIndex - 1);
                            methodsAndSettingsList.RemoveRange(curMethodIndex + 1, methodsAndSettingsList.Count - curMethodIndex - 1);
                            methodsControlsList.RemoveRange(curMethodIndex + 1, methodsControlsList.Count - curMethodIndex - 1);
                            methodsChainLen.RemoveRange(curMethodIndex + 1, methodsChainLen.Count - curMethodIndex - 1);
                        }
                        if (isToneMapping)
                            methodsList.Add(ToneMappingMethodsNames[cbxSubMethod.SelectedIndex]);
                        else
                            methodsList.Add(ExposureFusionMethodsNames[cbxSubMethod.SelectedIndex - ToneMappingMethodsNames.Length]);

                        // Chain length counts consecutive entries with the same method, and the
                        // seed entry is never counted. With [DE, DE] the new entry gets 1 because
                        // the count is not above 2. Appending TC to [DE, DE, TC] gives 1, and
                        // appending TC again gives 2.
                        if (methodsList.Count > 2 && methodsList[methodsList.Count - 1].Equals(methodsList[methodsList.Count - 2]))
                            methodsChainLen.Add((int)methodsChainLen[methodsChainLen.Count - 1] + 1);
                        else
                            methodsChainLen.Add(1);
                        methodsControlsList.Add(ctrlPreset);
                        methodsAndSettingsList.Add(isChangedMethodAndSettings);
                        if (isChangedMethodAndSettings)
                            isChangedMethodAndSettings = false;

                        // The new entry becomes current, which SetEnability uses to enable undo.
                        curMethodIndex = (methodsList.Count - 1);

                        SetEnability();
                    }
                }
                else
                    p.Visible = false;
            }
        }

        /// <summary>
        /// Switches the form to a numeric method. Values below Adjust count as tone mapping. The
        /// matching index is searched linearly, and an unknown fusion number falls back to index 0.
        /// The combo is then rebuilt, and the color and blending sections are pointed back at the
        /// current control.
        /// </summary>
        public void SetMethod(int method)
        {
            bool isMethodTM = method < ((int)EBlendingType.Adjust);

            if (!isToneMapping && isMethodTM)
                isToneMapping = true;
            else if (isToneMapping && !isMethodTM)
                isToneMapping = false;
            if (isToneMapping)
            {
                int subMethodIdx = 0;
                for (; subMethodIdx<ToneMappingMethodsValues.Length; subMethodIdx++)
                {
                    if (method==(int)ToneMappingMethodsValues[subMethodIdx])
                        break;
                }
                selectedSubMethods[0] = subMethodIdx;
                SetSubMethodList();
            }
            else
            {
                int subMethodIdx = 0;
                for (; subMethodIdx<ExposureFusionMethodsValues.Length; subMethodIdx++)
                {
                    if (method==(int)ExposureFusionMethodsValues[subMethodIdx])
                        break;
                }
                if (subMethodIdx == ExposureFusionMethodsValues.Length) subMethodIdx = 0;
                selectedSubMethods[1] = subMethodIdx;
                SetSubMethodList();
            }

            // Update color and blending settings
            ctrlColor.SettingsGetter = GetCurrentProcessingControl;
            ctrlColor.SetSliderValues();
            ctrlBlendBox.SettingsGetter = GetCurrentProcessingControl;
            ctrlBlendBox.SetSliderValues();
            // Content sizing only runs once SetFormSize has enabled it; before that this call
            // returns immediately.
            SetFormContentSize();
        }

        public void EnableSettings(bool value)
        {
        }

        /// <summary>
        /// One-shot flag set when a committed selection was cancelled; the next
        /// SelectedSubMethodChanged clears it and does nothing else.
        /// </summary>
        private bool selectionHandled = false;
        /// <summary>
        /// Handles a real combo change. It sets the mode and relative index, resets the color
        /// settings of the newly selected method to defaults, and shows its control. Then it fires
        /// SettingsChanged before MethodChanged and updates previousSelection last.
        /// </summary>
        private void SelectedSubMethodChanged(object sender, EventArgs e)
        {
            if (selectionHandled)
            {
                selectionHandled = false;
                return;
            }

            MiscUtils.TraceInDebugForm("In Form.SelectedSubMethodChanged");
            if (previousSelection == cbxSubMethod.SelectedIndex)	// no change was made
                return;

            // The mode follows from the combo index alone: indices below the tone-mapping count
            // are tone mapping.
            isToneMapping = cbxSubMethod.SelectedIndex < ToneMappingMethodsNames.Length;
            if (IsToneMapping)
                selectedSubMethods[0] = cbxSubMethod.SelectedIndex;
            curSubMethodIndex = isToneMapping ? cbxSubMethod.SelectedIndex : (cbxSubMethod.SelectedIndex - ToneMappingMethodsNames.Length);

            // Fusion settings come from the slider controls; tone-mapping settings from the
            // current control.
            SharedProcessingSettings currentSettings = IsExposureFusion ? (SharedProcessingSettings)GetSliderSettings() : CurrentToneMappingControl.CurrentSettings;
            if (currentSettings != null)
            {
                SharedProcessingSettings defaultSettings = new SharedProcessingSettings();
                // The details enhancer takes its color defaults from a details enhancer settings
                // object; every other method uses the generic shared defaults.
                if (currentSettings.MethodNumber == (int)EToneMappingMethod.DetailsEnhancer)
                {
                    defaultSettings = new ToneMappingSettings(EToneMappingMethod.DetailsEnhancer);
                }
                defaultSettings.SetDefault();
                currentSettings.ApplyColorSettings(defaultSettings);
            }
            ShowSelectedSubMethod();

            FireSettingsChangedEvent();
            FireMethodChangedEvent();
            previousSelection = cbxSubMethod.SelectedIndex;
        }

        /// <summary>
        /// Handles a finished slider change. Hooks are detached while the settings go into the
        /// preset's history, and nothing is recorded in brush mode. The undo and redo buttons are
        /// refreshed and the hooks reattached before the change is passed on with its manual flag.
        /// </summary>
        private void ToneMappingSettingsChanged(bool manual)
        {
            MiscUtils.TraceInDebugForm("In Form.ToneMappingSettingsChanged");
            isSettingsChanging = false;
            UnRegisterSettingsChangedHook();
            if (!isBrushMode)
                ctrlPreset.AddSettingsToList(CurrentToneMappingControl.CurrentSettings);
            SetEnability();
            RegisterSettingsChangedHook();
            FireSettingsChangedEvent(manual);
        }

        /// <summary>
        /// Handles a slider move in realtime mode. The flag set here stops SetSelectedPresetControl
        /// from recording history until the matching Changed event clears it.
        /// </summary>
        private void ToneMappingSettingsChanging(bool manual)
        {
            isSettingsChanging = true;

            UnRegisterSettingsChangedHook();
            SetEnability();
            RegisterSettingsChangedHook();

            FireSettingsChangingEvent(manual);
        }

        /// <summary>
        /// Same sequence as the tone-mapping handler, with history fed from the current fusion
        /// slider settings.
        /// </summary>
        private void ExposureFusionSettingsChanged(bool manual)
        {
            isSettingsChanging = false;

            UnRegisterSettingsChangedHook();
            if (!isBrushMode)
                ctrlPreset.AddSettingsToList(GetSliderSettings());
            SetEnability();
            RegisterSettingsChangedHook();

            FireSettingsChangedEvent(manual);
        }

        private void ExposureFusionSettingsChanging(bool manual)
        {
            isSettingsChanging = true;

            UnRegisterSettingsChangedHook();
            SetEnability();
            RegisterSettingsChangedHook();

            FireSettingsChangingEvent(manual);
        }

        /// <summary>
        /// Reported as a user change (manual true) without adding to preset history.
        /// </summary>
        private void TwoImagesSelectionChanged (object sender, EventArgs e)
        {
            FireSettingsChangedEvent ();
        }
        
        /// <summary>
        /// Applies settings supplied from outside. If the previous setting in the preset's history
        /// used another method, the form switches method first. The settings are then applied to
        /// the tone-mapping control or the fusion sliders, the color and blend sections are
        /// refreshed, the preset is reselected and the settings are added to its history. The
        /// finally block reattaches hooks only if this call detached them.
        /// </summary>
        public void ChangeSettings (XmpSettings newSetting, bool unRegisterSettingsHook)
        {
            MiscUtils.TraceInDebugForm("In Form.ChangeSettings");
            try
            {
                if (unRegisterSettingsHook)
                    UnRegisterSettingsChangedHook();

                XmpSettings prevSetting = CurrentPresetControl.SettingsHistory.PreviousSetting;
                // With no previous setting in the history, no method switch is attempted.
                if (prevSetting!=null && prevSetting.MethodNumber!=newSetting.MethodNumber)
                {
                    SetMethod(newSetting.MethodNumber);
                }

                if (IsToneMapping)
                {
                    CurrentToneMappingControl.CurrentSettings.ApplySettings(newSetting);
                    CurrentToneMappingControl.SetSliderValues();
                }
                else
                {
                    SetSliderValuesFromSettings(newSetting as BlendingSettings);
                }
                ctrlColor.SetSliderValues();
                ctrlBlendBox.SetSliderValues();
                SetSelectedPresetControl();
                ctrlPreset.AddSettingsToList(newSetting);
            }
            finally
            {
                if (unRegisterSettingsHook)
                    RegisterSettingsChangedHook();
            }
        }
        
        /// <summary>
        /// Color values go through ApplyColorSettings; for blending only opacity and relative EV
        /// are copied.
        /// </summary>
        public void SetColorAndBlendingSettings(SharedProcessingSettings settings)
        {
            ctrlColor.CurrentSettings.ApplyColorSettings(settings);
            ctrlColor.SetSliderValues();

            ctrlBlendBox.CurrentSettings.BlendOpacity = settings.BlendOpacity;
            ctrlBlendBox.CurrentSettings.BlendRelativeEV = settings.BlendRelativeEV;
            ctrlBlendBox.SetSliderValues();
        }
        
        public void SetColorSettings(SharedProcessingSettings settings)
        {
            ctrlColor.CurrentSettings.ApplyColorSettings(settings);
            ctrlColor.SetSliderValues();
        }
        
        public void SetBlendingSettings(SharedProcessingSettings settings)
        {
            ctrlBlendBox.CurrentSettings.BlendOpacity = settings.BlendOpacity;
            ctrlBlendBox.CurrentSettings.BlendRelativeEV = settings.BlendRelativeEV;
            ctrlBlendBox.SetSliderValues();
        }
        
        public void DisableBrushTools()
        {
            ctrlColor.IsBrushButtonVisible = ctrlColor.IsBrushButtonEnabled = ctrlBlendBox.IsBrushButtonVisible = ctrlBlendBox.IsBrushButtonEnabled = false;
        }
        
        /// <summary>
        /// Consumed by the next history append in SetSelectedPresetControl, which stores it in
        /// methodsAndSettingsList and clears it; undo and redo read that flag.
        /// </summary>
        public void SettingsAndMethodChange()
        {
            isChangedMethodAndSettings = true;
        }

        public void ResetBlendingSettings()
        {
            ctrlBlendBox.Reset();
        }

        /// <summary>
        /// The manual flag is not passed on; subscribers only learn that the preset's settings
        /// changed.
        /// </summary>
        private void PresetSettingsChanged(bool manual) 
        {
            if (SettingsPresetChanged != null)
                SettingsPresetChanged(this, null);
        }

        /// <summary>
        /// Returns the settings held by the fusion control for the given type, or a new settings
        /// object for any other type. For TwoImages the image indices are refreshed from the
        /// control before returning. It needs the fusion controls, which exist only when fusion is
        /// allowed.
        /// </summary>
        public BlendingSettings GetSliderSettings(EBlendingType blendingType)
        {
            BlendingSettings newworkSettings = null;
            if (blendingType == EBlendingType.Intensive)
            {
                newworkSettings = ctrlIntensive.CurrentSettings;
            }
            else if (blendingType == EBlendingType.Adjust)
            {
                newworkSettings = ctrlAdjust.CurrentSettings;
            }
            else if (blendingType == EBlendingType.Realistic)
            {
                newworkSettings = ctrlRealistic.CurrentSettings;
            }
            else if (blendingType == EBlendingType.TwoImages)
            {
                newworkSettings = ctrlTwo.CurrentSettings;
            }
            else if (blendingType == EBlendingType.Average)
            {
                newworkSettings = ctrlAverage.CurrentSettings;
            }
            else {
                newworkSettings = new BlendingSettings(blendingType);
            }

            // Special handling for TwoImages
            if (blendingType == EBlendingType.TwoImages)
            {
                newworkSettings.TwoImagesIndexImage1 = ctrlTwo.GetIndexImage1();
                newworkSettings.TwoImagesIndexImage2 = ctrlTwo.GetIndexImage2();
            }

            return newworkSettings;
        }

        /// <summary>
        /// In tone-mapping mode CurrentBlendingType is Adjust, so this returns the Adjust control's
        /// settings.
        /// </summary>
        public BlendingSettings GetSliderSettings()
        {
            return GetSliderSettings(CurrentBlendingType);
        }

        /// <summary>
        /// Builds settings for the current fusion type with the same automation, sticky or default
        /// priority used at startup, then loads them into the sliders.
        /// </summary>
        public void SetSliderValuesFromSettings()
        {
            BlendingSettings settings = new BlendingSettings(CurrentBlendingType);
            if (SettingsController != null && SettingsController.AttachedAutomationHandler != null
                    && SettingsController.AttachedAutomationHandler.ProcessingSettings != null
                    && SettingsController.AttachedAutomationHandler.ProcessingMethod == settings.MethodNumber)
            {
                settings.SetParams(SettingsController.AttachedAutomationHandler.ProcessingSettings);
            }
            else if (RegistryAccess.UsePreviousSettings)
                settings.SetSticky();
            else
                settings.SetDefault();

            SetSliderValuesFromSettings(settings);
        }

        /// <summary>
        /// Applies the settings to the control for the current fusion type; TwoImages has no branch
        /// here. The final refresh is skipped when the current control is the placeholder panel.
        /// </summary>
        public void SetSliderValuesFromSettings(BlendingSettings settings)
        {
            if (CurrentBlendingType == EBlendingType.Intensive)
            {
                ctrlIntensive.CurrentSettings.ApplySettings(settings);
            }
            else if (CurrentBlendingType == EBlendingType.Adjust)
            {
                ctrlAdjust.CurrentSettings.ApplySettings(settings);
            }
            else if (CurrentBlendingType == EBlendingType.Realistic)
            {
                ctrlRealistic.CurrentSettings.ApplySettings(settings);
            }
            else if (CurrentBlendingType == EBlendingType.Average)
            {
                ctrlAverage.CurrentSettings.ApplySettings(settings);
            }
            if (CurrentExposureFusionControl is ProcessingSettingsControl)
                (CurrentExposureFusionControl as ProcessingSettingsControl).SetSliderValues();
        }

        #region Helper methods
        /// <summary>
        /// Measures text wrapped at the given width with the label's font; the using block disposes
        /// the graphics object.
        /// </summary>
        private static Size GetLabelSize(Label lb, string text, int fixedWidth)
        {
            using (Graphics g = lb.CreateGraphics())
            {
                SizeF size = g.MeasureString(text, lb.Font, fixedWidth);
                return size.ToSize();
            }
        }
        private static Size GetLabelSize(Label lb, string text)
        {
            Size sz = GetLabelSize(lb, text, lb.Width);
            return GraphicsUtils.GetScaledSize(sz);
        }
        /// <summary>
        /// Recursively finds the tallest measured tooltip text among a control and its descendants;
        /// the width comes along with that tallest entry. A null control yields an empty size.
        /// </summary>
        private Size GetMaxTooltipTextSize(Control pc)
        {
            if (pc != null)
            {
                Size sz = Size.Empty;
                if (pc.HasChildren)
                {
                    foreach (Control c in pc.Controls)
                    {
                        Size childSz = GetMaxTooltipTextSize(c);
                        if (childSz.Height > sz.Height)
                        {
                            sz = childSz;
                        }
                    }
                }
                string ttxt = tonemappingToolTip.GetToolTip(pc);
                if (!string.IsNullOrEmpty(ttxt))
                {
                    Size ctrlSz = GetLabelSize(lblHelp, ttxt);
                    if (ctrlSz.Height > sz.Height)
                    {
                        sz = ctrlSz;
                    }
                }
                return sz;
            }
            return Size.Empty;
        }
        /// <summary>
        /// Largest tooltip height over all sub-method controls; an empty slot contributes an empty
        /// size.
        /// </summary>
        private Size GetMaxTooltipTextSize()
        {
            Size sz = Size.Empty;
            foreach (Control ctrl in subMethodControls)
            {
                Size ctrlSz = GetMaxTooltipTextSize(ctrl);
                if (ctrlSz.Height > sz.Height)
                {
                    sz = ctrlSz;
                }
            }
            return sz;
        }
        #endregion
        /// <summary>
        /// Only while help is expanded, and only for non-blank tooltips, so hovering a control
        /// without help leaves the previous text in place.
        /// </summary>
        private void InnerControlMouseHover(object sender, EventArgs e)
        {
            if (dclHelp.Expanded)
            {
                string ttxt = tonemappingToolTip.GetToolTip((Control)sender);
                if (ttxt.Trim().Length > 0)
                {
                    lblHelp.Text = ttxt;
                }
            }
        }
        
        /// <summary>
        /// delta is the frame's new height minus its old one. Expanding from 56 to 150 pixels gives
        /// 94, and initCmdY is lowered by that amount. The help panel's visibility follows the
        /// frame.
        /// </summary>
        private void HelpExpandedChanged(object sender, EventArgs e)
        {
            DisclosureControl dc = (DisclosureControl)sender;

            int delta = dc.GetSize(dc.Expanded).Height - dc.GetSize(!dc.Expanded).Height;
            SuspendLayout();
            initCmdY -= delta;
            pnlHelp.Visible = dc.Expanded;
            ResumeLayout();
            if (Parent!=null)
                Parent.Refresh();

            SetToolTipEnability();
        }

        /// <summary>
        /// Does nothing until SetFormSize enables it. It resizes the sliders, and suspends, resumes
        /// and refreshes layout only when shouldRefreshFormContent is set, since
        /// HandleParentSizeChange already holds layout suspended.
        /// </summary>
        private void SetFormContentSize()
        {
            if (!contenSizeEnabled)
                return;
            if (shouldRefreshFormContent)
                SuspendLayout();

            int height = initCmdY - deltaPanels - dclHdrSettings.Top;

            if (CurrentSubMethodControl.Bottom < height)
            {
                height = CurrentSubMethodControl.Bottom+8;
            }

            Rectangle workArea = MainForm.Instance.RectangleToScreen(MainForm.Instance.ClientRectangle);
            
            SizeSliders();

            if (shouldRefreshFormContent)
            {
                ResumeLayout();
                pnlSettings.Refresh();
                MainParent.Refresh();
                Refresh();
            }
        }

        /// <summary>
        /// Steps the history index back, not below 0. If the entry there names a different method,
        /// BeforePresetChanged may veto the switch; otherwise the combo is switched. The preset is
        /// also undone when the step being undone was a combined method and settings change and the
        /// target entry's chain length is 1. Without a method change, only the preset's settings
        /// are undone and the first changed color is selected.
        /// </summary>
        private void ButtonUndoClick(object sender, EventArgs e)
        {
            isUndoingOrRedoing = true;

            int prevIdx = curMethodIndex;
            if(curMethodIndex > 0)
                curMethodIndex--;

            string methodName = isToneMapping ? ToneMappingMethodsNames[cbxSubMethod.SelectedIndex] : ExposureFusionMethodsNames[cbxSubMethod.SelectedIndex - ToneMappingMethodsNames.Length];
            if (methodName != (string)methodsList[curMethodIndex])
            {
                BeforeSettingsChangedEventArgs args = new BeforeSettingsChangedEventArgs();
                args.EventType = SettingsChangedType.Method;
                if (BeforePresetChanged != null)
                    BeforePresetChanged(this, args);
                if (args.Cancel)
                {
                    curMethodIndex = prevIdx;
                }
                else
                {
                	ChangeMethodAndSubMethod ();
                	// For example, if the entry after the new index was recorded with the combined
                	// flag and the new entry's chain length is 1, one undo click reverts both the
                	// method and its settings.
                	if (ctrlPreset.CanUndo && (bool)methodsAndSettingsList[curMethodIndex + 1] && (int)methodsChainLen[curMethodIndex] == 1) {
                		bool unregister = true;
                		// When the preset currently has no handlers, they are attached only for
                		// this undo, so the change it causes still reaches SettingsPresetChanged,
                		// and removed afterwards.
                		if(!ctrlPreset.HasSettingsChanged ()) {
                			ctrlPreset.SettingsChanged += PresetSettingsChanged;
                            ctrlPreset.BeforeSettingsChanged += BeforePresetSettingsChanged;
                            unregister = false;
                		}
                		ctrlPreset.Undo ();
                        ctrlColor.SelectGivenColor(ESettingsColorNames.Unknown);
                		if(!unregister) {
                			ctrlPreset.SettingsChanged -= PresetSettingsChanged;
                            ctrlPreset.BeforeSettingsChanged -= BeforePresetSettingsChanged;
                		}
                	}
                }
            }
            else if (ctrlPreset.CanUndo)
            {
            	bool unregister = true;
            	if(!ctrlPreset.HasSettingsChanged ()) {
            		ctrlPreset.SettingsChanged += PresetSettingsChanged;
                    ctrlPreset.BeforeSettingsChanged += BeforePresetSettingsChanged;
            		unregister = false;
            	}

                XmpSettings currentSettings = CurrentSettings;
                XmpSettings previousSettings = ctrlPreset.Undo();
                // Highlights the first color whose value differs between the settings before and
                // after the undo.
                ctrlColor.SelectGivenColor(SharedProcessingSettings.GetFirstDifferentColor(currentSettings as SharedProcessingSettings,
                    previousSettings as SharedProcessingSettings));
            	if(!unregister) {
            		ctrlPreset.SettingsChanged -= PresetSettingsChanged;
                    ctrlPreset.BeforeSettingsChanged -= BeforePresetSettingsChanged;
            	}
            }
            SetEnability ();
            isUndoingOrRedoing = false;
        }

        /// <summary>
        /// Passes the veto request on with this form as sender, so a cancel from a subscriber lands
        /// in the preset's args.
        /// </summary>
        void BeforePresetSettingsChanged(object sender, BeforeSettingsChangedEventArgs args)
        {
            if (BeforePresetChanged != null)
                BeforePresetChanged(this, args);
        }

        /// <summary>
        /// Selects the combo entry named by the current history entry. Items are compared by
        /// reference, which matches because both the combo and the history take their names from
        /// the same name arrays. Setting SelectedIndex here raises SelectedIndexChanged, so
        /// SelectedSubMethodChanged runs.
        /// </summary>
        void ChangeMethodAndSubMethod ()
        {
        	int i = 0;
        	
        	for (i = 0; i < cbxSubMethod.Items.Count; i++) {
        		if (cbxSubMethod.Items[i] == methodsList [curMethodIndex]) {
        			cbxSubMethod.SelectedIndex = i;
        			break;
        		}
        	}
        	if (i == cbxSubMethod.Items.Count) {			
        		for (i = 0; i < cbxSubMethod.Items.Count; i++) {
        			if (cbxSubMethod.Items[i] == methodsList [curMethodIndex]) {
        				cbxSubMethod.SelectedIndex = i;
        				return;
        			}
        		}
        	}
        }

        /// <summary>
        /// Mirror of undo: steps forward, not past the last entry. A method switch also redoes the
        /// preset when that entry was a combined change and is either last or followed by a
        /// different method. Without a method change only the preset's settings are redone.
        /// </summary>
        private void ButtonRedoClick(object sender, EventArgs e)
        {
            isUndoingOrRedoing = true;
            if (curMethodIndex < methodsList.Count - 1)
                curMethodIndex++;
            if ((isToneMapping ? ToneMappingMethodsNames[cbxSubMethod.SelectedIndex] : ExposureFusionMethodsNames[cbxSubMethod.SelectedIndex - ToneMappingMethodsNames.Length]) != (string)methodsList[curMethodIndex])
            {
                ChangeMethodAndSubMethod();
                if (ctrlPreset.CanRedo && (bool)methodsAndSettingsList[curMethodIndex] && (curMethodIndex == methodsList.Count - 1 || (string)methodsList[curMethodIndex] != (string)methodsList[curMethodIndex + 1]))
                {
                    bool unregister = true;
                    if (!ctrlPreset.HasSettingsChanged())
                    {
                        ctrlPreset.SettingsChanged += PresetSettingsChanged;
                        ctrlPreset.BeforeSettingsChanged += BeforePresetSettingsChanged;
                        unregister = false;
                    }
                    ctrlPreset.Redo();
                    ctrlColor.SelectGivenColor(ESettingsColorNames.Unknown);
                    if (!unregister)
                    {
                        ctrlPreset.SettingsChanged -= PresetSettingsChanged;
                        ctrlPreset.BeforeSettingsChanged -= BeforePresetSettingsChanged;
                    }
                }
            }
            else if (ctrlPreset.CanRedo)
            {
                bool unregister = true;
                if (!ctrlPreset.HasSettingsChanged())
                {
                    ctrlPreset.SettingsChanged += PresetSettingsChanged;
                    ctrlPreset.BeforeSettingsChanged += BeforePresetSettingsChanged;
                    unregister = false;
                }
                XmpSettings currentSettings = CurrentSettings;
                XmpSettings nextSettings = ctrlPreset.Redo();
                ctrlColor.SelectGivenColor(SharedProcessingSettings.GetFirstDifferentColor(currentSettings as SharedProcessingSettings,
                    nextSettings as SharedProcessingSettings));
                if (!unregister)
                {
                    ctrlPreset.SettingsChanged -= PresetSettingsChanged;
                    ctrlPreset.BeforeSettingsChanged -= BeforePresetSettingsChanged;
                }
            }
            SetEnability();
            isUndoingOrRedoing = false;
        }

        /// <summary>
        /// The Aps import without registration shows the trial dialog first. The Lr import saves
        /// the batch preset, closes only on success and never starts tone mapping. Everything else
        /// raises ToneMappingStarted and resets the cursor afterwards.
        /// </summary>
        public void ButtonOkClick(object sender, EventArgs e)
        {
            if ((pluginImportType == EPluginImportType.Aps) && RegistrationController.UnregisteredVersion(EProductType.ToneMapping))
            {
                TrialForm regForm = new TrialForm(false, EProductType.ToneMapping);
                regForm.StartPosition = FormStartPosition.Manual;
                regForm.ShowDialog(null);		// No parent as we are coming from the PAInstance's UI thread
                regForm.Dispose();
            }

            if (pluginImportType == EPluginImportType.Lr)
            {
                if (SettingsController.PerformLrBatchPresetSaving())
                    Close();
                return;
            }

            try
            {
                FireToneMappingStarted();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                MainForm.Instance.SetNormalCursor();
            }
        }

        public void ButtonPreviousClick(object sender, EventArgs e)
        {
            FirePreviousPreviewRequested();
        }

        /// <summary>
        /// Every preset saves its current settings as sticky. The remembered last choice depends on
        /// the current method: TwoImages stores an empty string, Average and Auto store localized
        /// labels, and any other method stores the sticky file name.
        /// </summary>
        public void SaveStickySettings()
        {
            foreach (PresetControl preset in presets)
            {
                if (preset != null)
                    preset.CurrentSetting.SaveSticky();
            }
            if (ctrlPreset.CurrentSetting.MethodNumber != (int)EBlendingType.TwoImages)
            {
                if (ctrlPreset.CurrentSetting.MethodNumber == (int)EBlendingType.Average)
                    RegistryAccess.LastSettingsUsed = LocalText.TextTxtAve;
                else if (ctrlPreset.CurrentSetting.MethodNumber == (int)EBlendingType.Auto)
                    RegistryAccess.LastSettingsUsed = LocalText.TextPresetThumbnailsFusionAuto;
                else
                    RegistryAccess.LastSettingsUsed = ctrlPreset.CurrentSetting.StickyFileName;
            }
            else RegistryAccess.LastSettingsUsed = "";
        }

        public void RefreshSelf()
        {
            if (IsToneMapping)
                CurrentToneMappingControl.RefreshSelf();
        }

        /// <summary>
        /// Both buttons are off in brush mode or while the original is shown. Otherwise undo needs
        /// preset undo or a history index above 2. Redo needs preset redo or an index of at least 2
        /// that is not the last; with 5 entries, index 3 enables redo.
        /// </summary>
        public void SetEnability()
        {
            btnUndo.Enabled = !isBrushMode && !isPreviewOriginal && (ctrlPreset.CanUndo || curMethodIndex > 2);
            btnRedo.Enabled = !isBrushMode && !isPreviewOriginal && (ctrlPreset.CanRedo || curMethodIndex >= 2 && curMethodIndex < methodsList.Count - 1);
        }

        public void SetShowOriginal(bool originalIsShown)
        {
            isPreviewOriginal = originalIsShown;
            SetEnability();
        }

        /// <summary>
        /// The fusion slider controls exist only with fusion support, so the Adjust control's
        /// presence stands for both.
        /// </summary>
        public void SetIsPanoEnability(bool enable)
        {
            ctrlDE.SetIsPanoEnability(enable);
            ctrlContrastOptimizer.SetIsPanoEnability(enable);
            ctrlToneBalancer.SetIsPanoEnability(enable);
            if(ctrlAdjust!=null)
            {
                ctrlAdjust.SetIsPanoEnability(enable);
                ctrlRealistic.SetIsPanoEnability(enable);
            }
        }

        /// <summary>
        /// Detaches the main window resize handler and removes the application-wide wheel filter,
        /// so neither reaches this form after disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) 
                components.Dispose();
            MainForm.Instance.Resize -= ParentResized;

            if (tonemappingToolTip != null)
                tonemappingToolTip.Dispose();
            tonemappingToolTip = null;

            Application.RemoveMessageFilter(mFilter);

            base.Dispose(disposing);
        }

        /// <summary>
        /// Drops the cached parameters for the removed or renamed file, then rebuilds the preset
        /// menu.
        /// </summary>
        void PresetFileRemoved(object sender, FileSystemEventArgs e)
        {
            if (XmpSettings.HasXmpParamsInCache(e.FullPath))
                XmpSettings.RemoveFromCache(e.FullPath);
            UpdatePresetsList();
        }

        void PresetFileChanged(object sender, FileSystemEventArgs e)
        {
            if (XmpSettings.HasXmpParamsInCache(e.FullPath))
                XmpSettings.RemoveFromCache(e.FullPath);
            UpdatePresetsList();
        }

        private delegate void UpdatePresetHandler();
        /// <summary>
        /// Watcher events come on worker threads, so the call is re-posted to the UI thread with
        /// Invoke, which waits until it has run.
        /// </summary>
        private void UpdatePresetsList()
        {
            if (this.InvokeRequired)
            {
                Invoke(new UpdatePresetHandler(this.UpdatePresetsList));
                return;
            }
            ctrlPreset.AllowSave = ctrlPreset.AllowSave;
            ctrlPreset.SetMenu();
        }
        /// <summary>
        /// In brush mode, the settings and command panels are disabled and only the section being
        /// painted stays enabled. Its brush button is disabled so the mode cannot be entered again.
        /// Blending brushes start with opacity 50, and leaving brush mode restores 0 and re-enables
        /// both sections. Undo and redo are refreshed.
        /// </summary>
        public void SetBrushModeEnability(bool isBrushMode, bool isColorMode)
        {
            panelControls.Enabled = pnlSettings.Enabled = !isBrushMode;
            this.isBrushMode = isBrushMode;
            if (isBrushMode)
            {
                ctrlColor.Enabled = isColorMode;
                ctrlBlendBox.Enabled = !isColorMode;

                if (!isColorMode)
                    ctrlBlendBox.OpacityDefaultValue = 50;

                if (isColorMode)
                    ctrlColor.IsBrushButtonEnabled = false;
                else
                    ctrlBlendBox.IsBrushButtonEnabled = false;
            }
            else
            {
                ctrlColor.Enabled = ctrlBlendBox.Enabled = true;
                ctrlBlendBox.OpacityDefaultValue = 0;
                ctrlColor.IsBrushButtonEnabled = true;
                ctrlBlendBox.IsBrushButtonEnabled = true;
            }
            SetEnability();
        }

        private void ShowBlendingBrushToolButtonClicked(object sender, EventArgs e)
        {
            if (BrushModeEntered != null)
                BrushModeEntered(false);
        }
        private void ShowColorBrushToolButtonClicked(object sender, EventArgs e)
        {
            if (BrushModeEntered != null)
                BrushModeEntered(true);
        }

        #endregion

        #region Insertion procedures
        /// <summary>
        /// Shows or hides the blend box and moves every sibling below the frame by the height
        /// change. Expanding from 20 to 100 pixels moves them down 80.
        /// </summary>
        private void BlendingDisclosureExpandedChanged(object sender, EventArgs e)
        {
            ctrlBlendBox.Visible = dclBlendingBox.Expanded;

            SuspendLayout();
            DisclosureControl dc = (DisclosureControl)sender;

            int delta = dc.GetSize(dc.Expanded).Height - dc.GetSize(!dc.Expanded).Height;
            foreach (Control c in dc.Parent.Controls)
                if (c.Top > dc.Top)
                    c.Top += delta;

            ResumeLayout();
        }

        
        /// <summary>
        /// Passing the form makes the layout treat the call as user-driven and allows automatic
        /// expand or collapse; passing null forbids it.
        /// </summary>
        public void UpdateControlsSizeAndVisibility(bool allowExpand)
        {
            PanelsSizeChanged(allowExpand ? (object)this : null, null);
        }

        /// <summary>
        /// Divides the container height among the settings, colors, blending, help and command
        /// sections. When space is short it tries, in order: all expanded with five
        /// details-enhancer sliders, collapsed blending, three sliders, collapsed help, and finally
        /// a squeezed colors frame. Expanded states change automatically only for user-driven calls
        /// on frames with no stored preference, with the layout handlers detached meanwhile to
        /// avoid re-entry.
        /// </summary>
        private void PanelsSizeChanged(object sender, EventArgs e)
        {
            ContainerForUX.SuspendLayout();

            #region Constants
            int disclosureButtonHeight = dclBlendingBox.ButtonSize.Height;
            int topMargin = sectionMargin + disclosureButtonHeight;
            int settingsScrollTop = dclHdrSettings.Top;

            int topDetails = disclosureButtonHeight + settingsScrollTop;
            int blendingToControlsGap = panelControls.Top - dclBlendingBox.Bottom;
            int leftSlidersDiff = 1;

            // Bottom limit for the stacked sections: the client height minus the current gap
            // between the blending frame and the preset controls.
            int commandBottom = ContainerForUX.ClientSize.Height - blendingToControlsGap;
            int freeHeight = commandBottom - (dclBlendingBox.Height + sectionMargin + (dclHelp.Height + helpBottomMargin + leftSlidersDiff) + panelControls.Height);

            // Minimum and full settings-frame heights are taken from the details enhancer with
            // three and five sliders visible, plus header offsets.
            int heightWith3Sliders = ctrlDE.GetHeightForNumberOfSlidersVisible(3) + topDetails + pnlSettingsOuter.Top + helpBottomMargin;
            int DEHeight = ctrlDE.GetHeightForNumberOfSlidersVisible(5) + topDetails + pnlSettingsOuter.Top;
            int HDRSettingsHeight = topDetails + pnlSettingsOuter.Top + pnlSettings.Top + ctrlDE.ExpandedHeight;

            int colorHeight = ctrlColor.Height + topMargin+3;
            #endregion
            #region Determine expansion state
            // Calls raised by one of the frames themselves, or with a null sender, keep every
            // expanded state as it is.
            bool userExpand = (sender != dclBlendingBox) && (sender != dclHelp) && (sender != ctrlDE) && (sender != null);
            // Automatic blending and help decisions apply only while the registry holds no stored
            // choice for that frame.
            bool bBlending = userExpand && !RegistryAccess.HasShowSettingsBlending;
            bool bHelp = userExpand && !RegistryAccess.HasShowSettingsHelp;

            int expandedBlendingHeight = (bBlending ? dclBlendingBox.GetSize(true).Height : dclBlendingBox.GetSize(dclBlendingBox.Expanded).Height) + sectionMargin;
            int collapsedBlendingHeight = (bBlending ? dclBlendingBox.ButtonSize.Height : dclBlendingBox.GetSize(dclBlendingBox.Expanded).Height) + sectionMargin;
            // For a collapsed frame that is not being decided automatically, both heights are
            // reduced by the difference between its collapsed size and its button height.
            if (!bBlending && !dclBlendingBox.Expanded)
            {
                int dt = dclBlendingBox.GetSize(false).Height - dclBlendingBox.ButtonSize.Height;
                expandedBlendingHeight -= dt;
                collapsedBlendingHeight -= dt;
            }
            int expandedHelpHeight = (bHelp ? dclHelp.GetSize(true).Height : dclHelp.GetSize(dclHelp.Expanded).Height) + helpBottomMargin;
            int collapsedHelpHeight = (bHelp ? dclHelp.ButtonSize.Height : dclHelp.GetSize(dclHelp.Expanded).Height) + helpBottomMargin;
            if (!bHelp && !dclHelp.Expanded)
            {
                int dt = dclHelp.GetSize(false).Height - dclHelp.ButtonSize.Height;
                expandedHelpHeight -= dt;
                collapsedHelpHeight -= dt;
            }
            #endregion

            int colorInitialHeight = dclColors.Height;

            int minHeightNeeded = userExpand ? (DEHeight + colorHeight) : (heightWith3Sliders + colorHeight);

            // With enough room, the settings frame is capped at its fully expanded height or the
            // space left after colors, whichever is smaller.
            if (freeHeight < minHeightNeeded)
            {
                dclBlendingBox.ExpandedChanged -= PanelsSizeChanged;
                dclHelp.ExpandedChanged -= PanelsSizeChanged;
                ctrlDE.ExpandedStateChanged -= PanelsSizeChanged;

                // Expanded
                if (commandBottom >= DEHeight + colorHeight + expandedBlendingHeight + panelControls.Height + expandedHelpHeight)
                {
                    dclHdrSettings.Height = DEHeight - settingsScrollTop;
                    dclColors.Height = colorHeight - sectionMargin;
                    if (userExpand)
                    {
                        if (!dclBlendingBox.Expanded & bBlending)
                            dclBlendingBox.Expanded = true;
                        if (!dclHelp.Expanded & bHelp)
                            dclHelp.Expanded = true;
                    }
                }
                // Collapsed blending
                else if (commandBottom >= DEHeight + colorHeight + collapsedBlendingHeight + panelControls.Height + expandedHelpHeight)
                {
                    // Spare height goes to the settings frame: with 900 pixels available and 820
                    // needed, the frame grows by 80.
                    int extraHeight = commandBottom - (DEHeight + colorHeight + collapsedBlendingHeight + panelControls.Height + expandedHelpHeight);
                    dclHdrSettings.Height = DEHeight - settingsScrollTop + extraHeight;
                    dclColors.Height = colorHeight - sectionMargin;
                    if (userExpand)
                    {
                        if (dclBlendingBox.Expanded & bBlending)
                            dclBlendingBox.Expanded = false;
                        if (!dclHelp.Expanded & bHelp)
                            dclHelp.Expanded = true;
                    }
                }
                else if (commandBottom >= heightWith3Sliders + colorHeight + collapsedBlendingHeight + panelControls.Height + expandedHelpHeight)
                {
                    int extraHeight = commandBottom - (heightWith3Sliders + colorHeight + collapsedBlendingHeight + panelControls.Height + expandedHelpHeight);
                    dclHdrSettings.Height = heightWith3Sliders - settingsScrollTop + extraHeight;
                    dclColors.Height = colorHeight - sectionMargin;
                    if (userExpand)
                    {
                        if (dclBlendingBox.Expanded & bBlending)
                            dclBlendingBox.Expanded = false;
                        if (!dclHelp.Expanded & bHelp)
                            dclHelp.Expanded = true;
                    }
                }
                else if (commandBottom >= heightWith3Sliders + colorHeight + collapsedBlendingHeight + panelControls.Height + collapsedHelpHeight)
                {
                    int
                        extraHeight = commandBottom - (heightWith3Sliders + colorHeight + collapsedBlendingHeight + panelControls.Height + collapsedHelpHeight);
                    dclHdrSettings.Height = heightWith3Sliders - settingsScrollTop + extraHeight;
                    dclColors.Height = colorHeight - sectionMargin;
                    if (userExpand)
                    {
                        if (dclBlendingBox.Expanded & bBlending)
                            dclBlendingBox.Expanded = false;
                        if (dclHelp.Expanded & bHelp)
                            dclHelp.Expanded = false;
                    }
                }
                // Collapsed both
                else
                {
                    dclHdrSettings.Height = heightWith3Sliders - settingsScrollTop;
                    int sectionH = commandBottom - (heightWith3Sliders + collapsedBlendingHeight + panelControls.Height + collapsedHelpHeight) - sectionMargin;
                    int dover = 0;
                    // The colors frame keeps at least 60 pixels. If only 40 remain, the settings
                    // frame gives up 20 and colors gets 60.
                    int dover2 = 60;
                    if (sectionH < dover2)
                    {
                        dover = dover2 - sectionH;
                        dclHdrSettings.Height -= dover;
                        sectionH = dover2;
                    }
                    dclColors.Height = sectionH;
                    if (userExpand)
                    {
                        if (dclBlendingBox.Expanded & bBlending)
                            dclBlendingBox.Expanded = false;
                        if (dclHelp.Expanded & bHelp)
                            dclHelp.Expanded = false;
                    }
                }

                dclBlendingBox.ExpandedChanged += PanelsSizeChanged;
                dclHelp.ExpandedChanged += PanelsSizeChanged;
                ctrlDE.ExpandedStateChanged += PanelsSizeChanged;
            }
            else
            {
                dclHdrSettings.Height = Math.Min(HDRSettingsHeight - settingsScrollTop, freeHeight - colorHeight - settingsScrollTop);
                dclColors.Height = colorHeight - sectionMargin;
            }

            #region scroll panels sizes
            pnlSettingsOuter.Height = dclHdrSettings.Height - dclHdrSettings.ButtonSize.Height;
            // The scroll panel is the outer panel minus its own top offset and one pixel.
            pnlSettings.Height = pnlSettingsOuter.Height - pnlSettings.Top - 1;

            pnlColorsOuter.Height = pnlColors.Height = dclColors.Height - dclColors.ButtonSize.Height;

            panelCommand.Top = dclHdrSettings.Bottom + sectionMargin;
            #endregion

            #region Additional adjustments
            // Controls below the colors frame move up by the amount it shrank, or down if it grew.
            foreach (Control c in dclColors.Parent.Controls)
            {
                if (c.Top > dclColors.Top)
                    c.Top -= colorInitialHeight - dclColors.Height;
            }
            // The inner panel fills from the command panel's top to the container's bottom, and
            // the help frame is pinned helpBottomMargin above that bottom.
            pnlInside.Height = ContainerForUX.ClientSize.Height - panelCommand.Top;
            panelCommand.Height = pnlInside.Height;
            dclHelp.Top = pnlInside.Height - helpBottomMargin - (dclHelp.Expanded ? dclHelp.GetSize(true).Height : dclHelp.ButtonSize.Height);

            SizeSliders();

            pnlSettings.Refresh();
            ContainerForUX.ResumeLayout();

            // A choice is stored only when the frame itself raised the change, so automatic
            // toggles here do not overwrite the user's preference.
            if (sender == dclBlendingBox)
                RegistryAccess.ShowSettingsBlending = (sender as DisclosureControl).Expanded;
            if (sender == dclHelp)
                RegistryAccess.ShowSettingsHelp = (sender as DisclosureControl).Expanded;
            #endregion
        }

        /// <summary>
        /// Returns the screen point where a brush window of the given height ends at the bottom of
        /// the settings frame (color) or the colors section (blending). If that point is above the
        /// screen top, help is collapsed, and blending as well in color mode. Through the
        /// ExpandedChanged handlers this can rearrange the sections, so the point is computed
        /// again.
        /// </summary>
        public Point GetLocationForBrushToolWindow(bool isColorMode, int height)
        {
            int top = (isColorMode ? dclHdrSettings.Bottom : pnlColorsOuter.Bottom + pnlInside.Location.Y + panelCommand.Location.Y) - height;
            Point location = ContainerForUX.PointToScreen(new Point(0, top));
            if (location.Y < 0)
            {
                dclHelp.Expanded = false;
                if (isColorMode)
                    dclBlendingBox.Expanded = false;
                top = (isColorMode ? dclHdrSettings.Bottom : pnlColorsOuter.Bottom + pnlInside.Location.Y + panelCommand.Location.Y) - height;
                location = ContainerForUX.PointToScreen(new Point(0, top));
            }
            return location;
        }
        #endregion
    }
}
