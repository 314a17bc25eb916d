/*
 * Provides a blend panel with three controls: a combo for choosing which exposure to blend with,
 * an opacity slider, and a button that raises a brush-tool event. SetComboExposureItems builds the
 * combo labels from EV values and keeps those values in evArr, one per combo item, so the selected
 * index maps to an EV. SetSettingsValue writes the selection and opacity into the
 * SharedProcessingSettings of whatever control SettingsGetter returns, and SetSliderValues reads
 * them back. Settings-change notifications are forwarded to that same control. When code sets the
 * combo index, the combo handler is detached first, so only a user's choice writes settings and
 * notifies.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Quarevel.Misc;
using AldeFen;
using AldeFen.Processing.Settings;
using ZaltaNix.Blending;

namespace ZaltaNix.ToneMapping {
    public partial class BlendingBoxControl : ProcessingSettingsControl {

        #region Events management

        //-=-=-=-=-=-=-=-=-=-= ShowBrushToolButtonClicked Event =-=-=-=-=-=-=-=-=-=-

        public event EventHandler ShowBrushToolButtonClicked;

        /// <summary>
        /// Sends plain EventArgs with this control as sender; nothing happens if there are no
        /// subscribers.
        /// </summary>
        private void FireShowBrushToolButtonClicked() {
            if( ShowBrushToolButtonClicked != null ) {
                ShowBrushToolButtonClicked( this, new EventArgs() );
            }
        }

        //-=-=-=-=-=-=-=-=-=-= BlendingOpacityChanged Event =-=-=-=-=-=-=-=-=-=-

        public delegate void BlendingOpacityChangedHandler( object sender, int opacity );
        public event BlendingOpacityChangedHandler BlendingOpacityChanged;

        private void FireBlendingOpacityChanged() {

            if( BlendingOpacityChanged != null ) {
                // The float slider value is cut to an int, so 40.9 is reported as 40.
                BlendingOpacityChanged( this, (int) sldOpacity.CurrentValue );
            }
        }

        //-=-=-=-=-=-=-=-=-=-= SelectedExposureChanged Event =-=-=-=-=-=-=-=-=-=-

        public delegate void SelectedExposureChangedHandler( object sender, int selectedExposure );
        public event SelectedExposureChangedHandler SelectedExposureChanged;

        private void FireSelectedExposureChanged() {

            if( SelectedExposureChanged != null ) {
                // Sends the raw combo index; it points into evArr, not at an EV value.
                SelectedExposureChanged( this, cbxExposures.SelectedIndex );
            }
        }

        #endregion

        /// <summary>
        /// Returns the settings control this box currently serves; it is called on every access, so
        /// the target can change between calls.
        /// </summary>
        public delegate ProcessingSettingsControl ProcessingSettingsGetter();

        private float[] evArr;
        private int defaultBlendingExposure;
        private ProcessingSettingsGetter setGetter = null;
        public ProcessingSettingsGetter SettingsGetter {
            get { return setGetter; }
            set { setGetter = value; }
        }

        public ProcessingSettingsControl CurrentlyAssociatedSettingsControl {
            get {
                // Yields null when no getter is set, which makes CurrentSettings return null and
                // turns the setting-sync methods into no-ops.
                return (SettingsGetter != null ? SettingsGetter() : null);
            }
        }

        public bool HasBorder {
            set {
                hasBorder = value;
                // The border is drawn by the inner panel, so the flag only swaps its ControlType
                // between bordered and borderless.
                pnlControls.ControlType = value ? ECustomControlType.BackgroundControlBorder : ECustomControlType.NoBorder;
            }
            get { return hasBorder; }
        }

        public float OpacityDefaultValue {
            get { return sldOpacity.DefaultValue; }
            set { sldOpacity.DefaultValue = value; }
        }

        public override Color BackColor {
            get => base.BackColor;
            set {
                base.BackColor = value;
                // The panel fills the control, so its colour is mirrored here; otherwise the panel
                // would keep its own grey instead of the new colour.
                pnlControls.BackColor = value;
            }
        }

        private bool hasBorder = true;

        public BlendingBoxControl() {
            InitializeComponent();
            SetStyle( ControlStyles.SupportsTransparentBackColor, true );

            // Wires the button, combo, slider and settings events; the slider starts at 0 even
            // though the designer sets 0.4.
            btnShowBrushDialog.Click += ShowBrushButtonClicked;

            cbxExposures.SelectedIndexChanged += BlendWithExposureIndexChanged;

            sldOpacity.CurrentValue = 0;
            sldOpacity.LabelFunction = GetOpacityValue;
            sldOpacity.SliderValueChanged += SlidersValueChanged;

            SettingsChanged += BlendingSettingsChanged;
            SettingsChanging += BlendingSettingsChanging;

            KSlider.RegisterFocusChanges( this );
        }

        public SharedProcessingSettings CurrentSettings {

            get {
                // Tries each known settings control type in this order and returns the
                // CurrentSettings of the first match; any other type, or no control, gives null.
                ToneMappingControl toneMappingCtrl = CurrentlyAssociatedSettingsControl as ToneMappingControl;
                if( toneMappingCtrl != null ) {
                    return toneMappingCtrl.CurrentSettings;
                }

                AdjustSlidersControl adjustSliders = CurrentlyAssociatedSettingsControl as AdjustSlidersControl;
                if( adjustSliders != null ) {
                    return adjustSliders.CurrentSettings;
                }

                RealisticSlidersControl realisticSliders = CurrentlyAssociatedSettingsControl as RealisticSlidersControl;
                if( realisticSliders != null ) {
                    return realisticSliders.CurrentSettings;
                }

                IntensiveSlidersControl intensiveSliders = CurrentlyAssociatedSettingsControl as IntensiveSlidersControl;
                if( intensiveSliders != null ) {
                    return intensiveSliders.CurrentSettings;
                }

                TwoImagesControl twoImagesControl = CurrentlyAssociatedSettingsControl as TwoImagesControl;
                if( twoImagesControl != null ) {
                    return twoImagesControl.CurrentSettings;
                }

                BlendingControl btc = CurrentlyAssociatedSettingsControl as BlendingControl;
                if( btc != null ) {
                    return btc.CurrentSettings;
                }

                return null;
            }

        }

        #region Public methods

        public override void SetToolTips() {
            ToolTipInstance.SetToolTip( sldOpacity, LocalText.TextTooltipBlendingOpacity );
        }

        //-=-=-=-=-=-=-=-=-=-= TONE MAPPING SETTINGS MANAGEMENT =-=-=-=-=-=-=-=-=-=-

        public void Reset() {
            // Detached while resetting so restoring the default index neither writes settings nor
            // raises a change notification.
            cbxExposures.SelectedIndexChanged -= BlendWithExposureIndexChanged;
            sldOpacity.CurrentValue = 0;
            cbxExposures.SelectedIndex = defaultBlendingExposure;
            cbxExposures.SelectedIndexChanged += BlendWithExposureIndexChanged;
        }

        #endregion

        #region Controls events callbacks

        private void BlendingSettingsChanged( bool manual ) {

            // Needs SettingsGetter to return a control; with none, this call has no target.
            CurrentlyAssociatedSettingsControl.NotifySettingsChanged();
        }

        private void BlendingSettingsChanging( bool manual ) {

            CurrentlyAssociatedSettingsControl.NotifySettingsChanging();
        }

        protected string GetOpacityValue( float sliderValue ) {
            // The label never shows more than OpacityMaxValue: with the brush button enabled, a
            // slider value of 100 is shown as "99", and fractions are cut, so 37.8 shows "37".
            return "" + (int) (sliderValue <= OpacityMaxValue ? sliderValue : OpacityMaxValue);
        }

        private void BlendWithExposureIndexChanged( object sender, EventArgs e ) {
            // Writes the new choice into the shared settings first, so listeners notified next see
            // the updated EV.
            SetSettingsValue();
            NotifySettingsChanged();
        }

        private void ShowBrushButtonClicked( object sender, EventArgs e ) {
            FireShowBrushToolButtonClicked();
        }

        #endregion

        public void SetComboExposureItems( float[] exposures, int defaultIndex ) {

            // A null array leaves the combo, evArr and the default index unchanged.
            if( exposures == null )
                return;

            evArr = exposures;
            cbxExposures.Items.Clear();

            // With a single exposure there is only one item, a blend with the original photo, and
            // no EV label.
            if( exposures.Length == 1 ) {
                cbxExposures.Items.Add( LocalText.TextBlendWithOriginalPhoto );
            }
            else {

                #region Determination of the exposure option values

                // Six bounds form five ranges for the fractional part of an EV, and each range
                // snaps to the value at the same index in possibleEvDecimal (0, 1/3, 1/2, 2/3, 1).
                float[] exposureLimits = new float[] {
                    0f, 0.3f, 0.41f, 0.58f, 0.7f, 1f
                };

                float[] possibleEvDecimal = new float[] {
                    0f, 1f / 3f, 0.5f, 2f / 3f, 1f
                };

                for( int counter = 0; counter < exposures.Length; counter++ ) {

                    float f = exposures[ counter ];

                    // Works on the magnitude and restores the sign later, so -1.4 and 1.4 snap the
                    // same way.
                    float a = f >= 0 ? f : -f;
                    int ev = (int) a;
                    float b = a - (int) ev;

                    if( b < 0 ) {
                        b *= -1;
                    }

                    int exposureInOption = 0, counter2 = 0;
                    for( counter2 = 0; counter2 < 5; counter2++ ) {
                        // Example: for 1.4, b is about 0.4, which lies in [0.3, 0.41) and so gives
                        // index 1, making imageEv 1 + 1/3; for 0.98, b lies in [0.7, 1) and so
                        // gives 1, making imageEv 1.
                        if( b >= exposureLimits[ counter2 ] && b < exposureLimits[ counter2 + 1 ] ) {
                            exposureInOption = counter2;
                            break;
                        }
                    }

                    // Reached only when no range matched, for example b not below 1 or not a
                    // number, and then snaps to a whole EV.
                    if( counter2 == 5 ) {
                        exposureInOption = 4;
                    }

                    float imageEv = ev + possibleEvDecimal[ exposureInOption ];

                    if( f < 0 ) {
                        imageEv *= -1;
                    }

                    int intImageEvRound = (int) Math.Round( imageEv, 3 );
                    // Hundredths of the fraction pick the format: 0 gives no decimals ("+2"), 50
                    // gives one ("+2.5"), anything else gives two. For -1.333 the cast truncates
                    // to -1, the hundredths come out as 33, and the label reads "-1.33".
                    int intImageEvRoundDec = (int) Math.Abs( (Math.Round( imageEv, 3 ) - intImageEvRound) * 100 );

                    string format = "{0:F2}";
                    string sSign = "";
                    if( intImageEvRoundDec == 0 )
                        format = "{0:F0}";
                    else if( intImageEvRoundDec == 50 )
                        format = "{0:F1}";

                    // Only positive values get an explicit "+"; negatives carry their own minus
                    // sign, and 0 shows as "0".
                    if( f > 0 )
                        sSign = "+";
                    format = sSign + format;

                    cbxExposures.Items.Add( string.Format( LocalText.TextBlendWithEvPhoto, string.Format( format, imageEv ) ) );
                }

                #endregion

            }

            // Stored so Reset can return to this index; it is applied without firing the combo
            // handler.
            defaultBlendingExposure = defaultIndex;
            cbxExposures.SelectedIndexChanged -= BlendWithExposureIndexChanged;
            cbxExposures.SelectedIndex         = defaultIndex;
            cbxExposures.SelectedIndexChanged += BlendWithExposureIndexChanged;
        }

        float OpacityMaxValue {
            get {
                // An enabled brush button caps opacity at 99 instead of the slider maximum, which
                // the designer sets to 100.
                if( IsBrushButtonEnabled )
                    return 99;
                else
                    return sldOpacity.MaxValue;
            }
        }

        private void OpacityValueChanged( object obj, SliderArgs args ) {

            // Values above the cap are pushed back to it before the new opacity is reported.
            if( args.SliderValue > OpacityMaxValue ) {
                sldOpacity.CurrentValue = OpacityMaxValue;
            }

            FireBlendingOpacityChanged();
        }

        private void OpacityValueChanging( object obj, SliderArgs args ) {
            // While dragging, the opacity is reported only when the registry setting asks for
            // realtime sliders.
            if( RegistryAccess.SlidersAreRealtime ) {
                FireBlendingOpacityChanged();
            }
        }

        protected override void SetSettingsValue() {
            SharedProcessingSettings sharedSettings = CurrentSettings;
            if( sharedSettings == null )
                return;

            // Opacity is clamped to the same cap the label shows. The EV lookup requires
            // SetComboExposureItems to have filled evArr and an item to be selected.
            sharedSettings.BlendOpacity = Math.Min( sldOpacity.CurrentValue, OpacityMaxValue );
            sharedSettings.BlendRelativeEV = evArr[cbxExposures.SelectedIndex];
        }

        //-=-=-=-=-=-=-=-=-=-= BRUSH TOOL MANAGEMENT =-=-=-=-=-=-=-=-=-=-

        public bool IsBrushToolAvailable {
            get { return btnShowBrushDialog.Visible; }
            set { btnShowBrushDialog.Visible = value; }
        }

        public bool IsBrushButtonEnabled {
            get { return btnShowBrushDialog.Enabled; }
            set { btnShowBrushDialog.Enabled = value; }
        }

        /// <summary>
        /// Reads and writes the same Visible flag as IsBrushToolAvailable.
        /// </summary>
        public bool IsBrushButtonVisible {
            get { return btnShowBrushDialog.Visible; }
            set { btnShowBrushDialog.Visible = value; }
        }

        public override void SetSliderValues() {
            SharedProcessingSettings sharedSettings = CurrentSettings;
            if( sharedSettings == null )
                return;

            // Detached so loading the stored EV does not write it straight back or raise a
            // notification.
            cbxExposures.SelectedIndexChanged -= BlendWithExposureIndexChanged;
            int bestEVindex = InteropPM.getIndexClosestEv( cbxExposures.Items.Count, sharedSettings.BlendRelativeEV, evArr );
            // A single-entry list always selects its only item; otherwise the index returned by
            // InteropPM.getIndexClosestEv is used.
            cbxExposures.SelectedIndex = (evArr.Length == 1 ? 0 : bestEVindex );
            cbxExposures.SelectedIndexChanged += BlendWithExposureIndexChanged;

            // With only the original photo available, the stored opacity is kept only when the
            // stored relative EV is 0; otherwise the slider drops to 0.
            sldOpacity.CurrentValue = (evArr.Length > 1 || sharedSettings.BlendRelativeEV == 0) ? sharedSettings.BlendOpacity : 0;
        }

    }
}
