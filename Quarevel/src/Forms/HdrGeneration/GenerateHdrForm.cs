/*
 * Collects the options for building an HDR image from a set of photos: alignment, ghost removal,
 * chromatic aberration, noise reduction, lens correction and, for raw input, white balance and
 * output color space. The constructor fills the combos, restores stored choices from
 * RegistryAccess and attaches handlers in a set order, because many control setters raise events
 * that rewrite other controls. OnLoad uses the HdrGenerator, when one was passed in, to fill the
 * lens list or to hide the raw-only panels, and then restacks the panels. The preset combo and the
 * max-shift and perspective controls keep each other in step through SelectAlignmentPreset and
 * AlignmentPresetSelectedIndexChanged. OK and Cancel both write the settings back, and OK also
 * hands the color space and temperature to the generator for raw input.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Quarevel.Utils;
using ZaltaNix;
using ZaltaNix.Utils;

using Quarevel.Misc;
using Quarevel.Forms.Notifications;

using QuarevelForm = Quarevel.Forms.Base.QuarevelForm;
using AldeFen;
using static AldeFen.InteropWrapper;
using AldeFen.Processing;
using AldeFen.Processing.Settings;


namespace Quarevel.Forms.HdrGeneration {
	public class GenerateHdrForm : QuarevelForm {

		/// <summary>
		/// Only the position in this array matters: the selected index is cast straight to
		/// EColorProfile when settings are saved and when OK is pressed.
		/// </summary>
		public static readonly object[] TextsMenuColorProfile = new Object[]{
			"sRGB", "Adobe RGB", "ProPhoto RGB"
		};
		
		/// <summary>
		/// The position in this array is the white balance combo index. AfficheWB hard-codes these
		/// positions, and only the Custom entry at index 7 enables typing a temperature.
		/// </summary>
		public static readonly EWhiteBalance[] WhiteBalanceValues = { EWhiteBalance.AsShot,
																	  EWhiteBalance.AutoWhiteBalance,
																	  EWhiteBalance.Sunny,
																	  EWhiteBalance.Cloudy,
																	  EWhiteBalance.Shade,
																	  EWhiteBalance.Tungsten,
																	  EWhiteBalance.Fluorescent,
																	  EWhiteBalance.Custom
																	};
		
		private KButton btnOK;
		private KButton btnCancel;
		private Label lblWB;
		private KComboBox cbxWB;
		private KButton btnPreview;
		private Label lblColors;
		private KComboBox cbxRGB;
		private Panel panelRaw;
		private KCheckBox chkAlign;
		private KCheckBox chkGhosting;
		private KCheckBox chkCrop;
		private RoundedPanel panelGhosting;
		private RoundedPanel panelAlignment;
		private DisablableTextBox txtTemperature;
		private KCheckBox chkCorrectCA;
		private RoundedPanel panelCA;
		private System.Windows.Forms.Panel panelButtons;
		private KCheckBox chkReduceNoise;
		private RoundedPanel panelNoise;
		private KComboBox cbxNoiseReductionSource;
		private KSlider sldStrength;
		private Label lblStrengthValue;
		private Label lblAlignmentPreset;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private ZaltaNix.RoundedPanel pnlHelp;
		private ZaltaNix.HelpLabel lblHelp;

		#region Form code
		
		private ZaltaNix.DisclosureControl dlcRawConversionOptions;
		private ZaltaNix.DisclosureControl dlcAlignmentOptions;
		private System.Windows.Forms.Label txtMaxShift;
		private System.Windows.Forms.Label lblMaxShift;
		private ZaltaNix.KSlider sldMaxShift;
		private KCheckBox chkPerspectiveCorrection;
		private Label lblNoiseReductionStrength;
		private KComboBox cbxAlignmentPreset;
		private ZaltaNix.RoundedPanel panelShow32HDR;
		private ZaltaNix.KCheckBox chkShowHDRImage;
		private ZaltaNix.RoundedPanel panelLens;
		private ZaltaNix.KCheckBox chkLensCorrection;
		private ZaltaNix.KComboBox cbxLens;
		private ZaltaNix.KRadioButton rbnDirectlyToneMap;
		private ZaltaNix.KRadioButton rbnDisplayHdrImage;
		private System.Windows.Forms.Label lblAfterMerging;
		
		/// <summary>
		/// Assigned only by the generator constructor after this() has finished, so it is still
		/// null during the whole parameterless constructor, including ReadStickySettings.
		/// </summary>
		private HdrGenerator generator;
		
		// ---------- Constructors, Destructors, Open/Close--------- //

		public GenerateHdrForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Makes the disclosure button wider for the longer text, and copies the current width
			// into SizeOriginal while keeping the stored height.
			if( LocalText.IsLanguageFrench )
			{
				dlcAlignmentOptions.ButtonSize = new Size( 128, 18 );
				dlcAlignmentOptions.SizeOriginal = new Size( dlcAlignmentOptions.Size.Width, dlcAlignmentOptions.SizeOriginal.Height );
			}
			// Scales the 170-pixel designer width by the horizontal DPI ratio. For example, a
			// ratio of 1.5 gives 255.
			if( GraphicsUtils.DpiRatioX > 1 )
				cbxAlignmentPreset.DropDownWidth = (int)( cbxAlignmentPreset.DropDownWidth * GraphicsUtils.DpiRatioX );
			// These handlers are attached before ReadStickySettings runs, so restoring the
			// perspective checkbox and the slider can already recompute the preset.
			this.chkPerspectiveCorrection.CheckedChanged += new EventHandler( PerspectiveCorrectionCheckedChanged );
			dlcAlignmentOptions.ExpandedChanged += new EventHandler( AlignmentOptionsExpandedChanged );
			// Both the changing and the changed events use the same handler, so the percent label
			// and the preset combo update while the slider is being dragged.
			this.sldMaxShift.SliderValueChanged += new KSlider.SliderValueHandler(SldMaxShiftSliderValueChanged);
			this.sldMaxShift.SliderValueChanging += new KSlider.SliderValueHandler(SldMaxShiftSliderValueChanged);
			// These are the values a double-click resets to. 12 matches preset 1.
			sldStrength.DefaultValue = 100;
			sldMaxShift.DefaultValue = 12;
			sldMaxShift.SliderSize = KSlider.ESliderSize.Normal;
			sldStrength.SliderSize = KSlider.ESliderSize.Normal;

			// WhiteBalance
			foreach( String s in WhiteBalanceHelper.WhiteBalanceTexts )
			{
				// Combo order must match WhiteBalanceValues, because CurrentBalance maps
				// SelectedIndex straight into that array.
				this.cbxWB.Items.Add( new ComboMenuItem( s ) );
			}

			// Kept out of the list until the preview returns per-image balances. It is then
			// appended after the eight standard entries.
			itemMultipleWB = new ComboMenuItem( LocalText.TextWhiteBalanceMultipleItem );
			itemMultipleWB.Enabled = false;

			this.cbxNoiseReductionSource.Items.AddRange( new Object[]{	LocalText.TextNoiseReductionUnderexOnly,
																		LocalText.TextNoiseReductionNormalUnderex,
																		LocalText.TextNoiseReductionAllImages } );

			// Setting this selects a combo index, which runs WhiteBalanceSelectedIndexChanged from
			// the designer wiring. The multiple-balance item is not in the list yet, so that
			// handler does not reach generator, which is still null here.
			this.CurrentBalance = RegistryAccess.HdrGenerationWhiteBalanceEnum;
						
			// RGB
			cbxRGB.Items.Clear();
			cbxRGB.Items.AddRange( TextsMenuColorProfile );
			// The stored enum is used as an index, so EColorProfile must follow the order of
			// TextsMenuColorProfile.
			cbxRGB.SelectedIndex = (int)RegistryAccess.HdrGenerationDefaultColorProfile;
			
			// Alignment Preset
			string[] p = LocalText.TextAlignmentPresets.Split( "|".ToCharArray() );
			// The localized preset names are split on '|'. The last entry is marked disabled, and
			// SelectAlignmentPreset selects it in code as index 4 for any combination that matches
			// no preset.
			foreach( String s in p )
			{
				this.cbxAlignmentPreset.Items.Add( new ComboMenuItem( s ) );
			}
			(this.cbxAlignmentPreset.Items[ this.cbxAlignmentPreset.Items.Count - 1 ] as ComboMenuItem ).Enabled = false;
			// Attached only after the items exist, so the assignment in ReadStickySettings
			// triggers the preset mapping.
			this.cbxAlignmentPreset.SelectedIndexChanged += new EventHandler( AlignmentPresetSelectedIndexChanged );
			this.cbxAlignmentPreset.ItemsCanBeChecked = false;

			// Photogrammetry
			this.rbnDirectlyToneMap.Visible = this.rbnDisplayHdrImage.Visible = this.lblAfterMerging.Visible = RegistryAccess.IsPhotogrammetryMode;
			this.chkShowHDRImage.Visible = !RegistryAccess.IsPhotogrammetryMode;

			// The ghosting handler is attached only after this, so the button text is set
			// explicitly below.
			ReadStickySettings();

			UpdateProcessButtonText();
			this.chkGhosting.CheckedChanged += new EventHandler(RemoveGhostCheckedChanged);
			
			ShowNRStrengthValue();
			
			MiscUtils.TraceMsg( "GenerateHdrForm: Finished constructor" );
		}

		/// <summary>
		/// Toggling perspective correction can turn a preset into a custom combination or the other
		/// way round, so the preset combo is recomputed.
		/// </summary>
		void PerspectiveCorrectionCheckedChanged(object sender, EventArgs e)
		{
			SelectAlignmentPreset();
		}
		
		void AlignmentPresetSelectedIndexChanged(object sender, EventArgs e)
		{
			// Presets map to a max shift and a perspective setting: 0 is 5% without perspective, 1
			// is 12% without, 2 is 12% with, and 3 is 20% with. Index 4, the custom entry, has no
			// case and leaves both controls as they are.
			switch( this.cbxAlignmentPreset.SelectedIndex )
			{
				case 0:
					this.chkPerspectiveCorrection.Checked = false;
					this.sldMaxShift.SetValue( 5 );
					break;
				case 1:
					this.chkPerspectiveCorrection.Checked = false;
					this.sldMaxShift.SetValue( 12 );
					break;
				case 2:
					this.chkPerspectiveCorrection.Checked = true;
					this.sldMaxShift.SetValue( 12 );
					break;
				case 3:
					this.chkPerspectiveCorrection.Checked = true;
					this.sldMaxShift.SetValue( 20 );
					break;
			}
		}
		
		/// <summary>
		/// Expanding or collapsing the alignment options grows or shrinks the alignment panel and
		/// the form, and moves the controls below it.
		/// </summary>
		void AlignmentOptionsExpandedChanged(object sender, EventArgs e)
		{
			DisclosureControl a = sender as DisclosureControl;
			MoveControlsAfterDisclosureControlSizeChanged( a, this.panelAlignment );
		}

		/// <summary>
		/// The distance is measured while the panel is still visible. doResize lets a caller hide
		/// the panel without changing the form height.
		/// </summary>
		public void DisableOptionToDisplayHdrPhoto( bool doResize )
		{
			// Shrinks the form by the distance between the bottoms of panelCA and panelShow32HDR.
			int dy = ( this.panelShow32HDR.Bottom - this.panelCA.Bottom );
			if( doResize )
				this.Height -= dy;
			// Once hidden, ShowIntermed32BitHDRImage always reads false.
			this.panelShow32HDR.Visible = false;
		}

		/// <summary>
		/// Besides the base styling, this switches the help panel and the preview button to their
		/// dark control types.
		/// </summary>
		public override void SetDarkBackgroundScheme()
		{
			base.SetDarkBackgroundScheme();
			this.pnlHelp.BackColor = QuarevelConstants.ColorBackDark;
			this.pnlHelp.ControlType = ECustomControlType.WindowDarkPartHighlight;
			btnPreview.ControlType = ECustomControlType.ButtonDark;
		}
		
		public override void SetLightBackgroundScheme()
		{
			base.SetLightBackgroundScheme();
			btnPreview.ControlType = ECustomControlType.ButtonLight;
			pnlHelp.ControlType = ECustomControlType.WindowPartHighlightLight;
		}
		
		/// <summary>
		/// Writes the current control values to RegistryAccess. Most of them go under the
		/// "GenerateHDR" key, and the two disclosure states and the color profile and white balance
		/// defaults are stored outside it. It is called from both OK and Cancel, and
		/// ReadStickySettings reads the same values back.
		/// </summary>
		private void SaveStickySettings()
		{
			// Stored as an integer flag, where 1 means align. ReadStickySettings compares it with
			// 1.
			RegistryAccess.CombinationSettings.SetNeedAlignment( "GenerateHDR", chkAlign.Checked ? 1 : 0 );
			RegistryAccess.CombinationSettings.SetAlignmentPreset( "GenerateHDR", this.cbxAlignmentPreset.SelectedIndex );
			// The base type is always saved as MatchFeatures, whatever the controls show.
			RegistryAccess.CombinationSettings.SetAlignmentBaseType( "GenerateHDR", EAlignmentType.MatchFeatures );
			// Rounded to whole percent. The label shows F0, so 12.4 is shown as "12%" and saved as
			// 12.
			RegistryAccess.CombinationSettings.SetAlignmentMaxShiftPercent( "GenerateHDR", (int)Math.Round( sldMaxShift.CurrentValue ) );
			RegistryAccess.CombinationSettings.SetAlignmentPerspective( "GenerateHDR", this.chkPerspectiveCorrection.Checked );
			// Stored inverted: 1 means no crop.
			RegistryAccess.CombinationSettings.SetNoCrop( "GenerateHDR", chkCrop.Checked ? 0 : 1 );

			RegistryAccess.CombinationSettings.AlignmentSettingsDiclosure = dlcAlignmentOptions.Expanded;
			
			RegistryAccess.CombinationSettings.SetCorrectCA( "GenerateHDR", chkCorrectCA.Checked );
			RegistryAccess.CombinationSettings.RawConversionSettingsDiclosure = dlcRawConversionOptions.Expanded;
			// The combo index is stored as the enum value, so the three source entries must follow
			// the enum order.
			RegistryAccess.CombinationSettings.SetReduceNoise( "GenerateHDR", ( ENoiseReductionType )cbxNoiseReductionSource.SelectedIndex );
			RegistryAccess.CombinationSettings.SetReduceNoiseChecked( "GenerateHDR", chkReduceNoise.Checked );
			// Truncated. The label truncates the same way, so 99.7 shows and saves as 99.
			RegistryAccess.CombinationSettings.SetNoiseReductionStrength( "GenerateHDR", ( int )sldStrength.CurrentValue );

			RegistryAccess.CombinationSettings.SetDoLensCorrection( "GenerateHDR", chkLensCorrection.Checked );
			
			// The index is stored as the enum, so this and the cast in ButtonOKClick depend on the
			// order of TextsMenuColorProfile.
			RegistryAccess.HdrGenerationDefaultColorProfile = (EColorProfile)this.cbxRGB.SelectedIndex;
			RegistryAccess.HdrGenerationWhiteBalanceEnum = this.CurrentBalance;
			
			RegistryAccess.CombinationSettings.SetNeedGhostingReduction( "GenerateHDR", chkGhosting.Checked ? 1 : 0 );
			// Without a generator, raw input is assumed and the curve type is left alone. It is
			// reset to 0 only for non-raw input.
			bool hasRaws = true;
			if(generator!=null ){
				hasRaws = generator.HasRaws;
			}
			if(!hasRaws)
				RegistryAccess.CombinationSettings.SetCurveType( "GenerateHDR", 0 );

			RegistryAccess.SetDialogUsed( RegistryAccess.EDialogTypeFlags.DisplayHdr, true );

			// The property reads false while panelShow32HDR is hidden, so after
			// DisableOptionToDisplayHdrPhoto the stored value becomes false.
			RegistryAccess.ShowIntermed32BitHDRImage = this.ShowIntermed32BitHDRImage;

		}

		/// <summary>
		/// Restores the controls from RegistryAccess. Many assignments here raise change handlers
		/// that were attached earlier, so the order matters. Restoring the preset combo last but
		/// one among the alignment values decides the final max shift and perspective.
		/// </summary>
		private void ReadStickySettings()
		{
			this.chkAlign.Checked = ( RegistryAccess.CombinationSettings.GetNeedAlignment( "GenerateHDR" ) == 1 );
			this.sldMaxShift.CurrentValue = RegistryAccess.CombinationSettings.GetAlignmentMaxShiftPercent( "GenerateHDR" );
			// The label is refreshed directly, without relying on an event from setting
			// CurrentValue.
			ShowMaxShiftSliderValue();
			this.chkPerspectiveCorrection.Checked = RegistryAccess.CombinationSettings.GetAlignmentPerspective( "GenerateHDR" );
			SetPerspectiveCorrectionAvailability();
			this.chkCrop.Checked = RegistryAccess.CombinationSettings.GetNoCrop( "GenerateHDR" ) == 0;
			dlcAlignmentOptions.Expanded = RegistryAccess.CombinationSettings.AlignmentSettingsDiclosure;
			dlcRawConversionOptions.Expanded = RegistryAccess.CombinationSettings.RawConversionSettingsDiclosure;
			// Selecting the saved preset runs AlignmentPresetSelectedIndexChanged, so presets 0 to
			// 3 overwrite the max shift and perspective read above. Only index 4 keeps the stored
			// custom values.
			this.cbxAlignmentPreset.SelectedIndex = RegistryAccess.CombinationSettings.GetAlignmentPreset( "GenerateHDR" );
			this.chkCorrectCA.Checked = RegistryAccess.CombinationSettings.GetCorrectCA( "GenerateHDR" );
			// Should never have "enabled" status for NR
			if( (int) RegistryAccess.CombinationSettings.GetReduceNoise( "GenerateHDR" ) == -1 ||
			   RegistryAccess.CombinationSettings.GetReduceNoise( "GenerateHDR" ) == ENoiseReductionType.UnderExposedAndEnabled )
			{
				// The corrected value is written back to storage before the source combo below
				// reads it. The combo is then always given an index for one of its three entries.
				RegistryAccess.CombinationSettings.SetReduceNoise( "GenerateHDR", ENoiseReductionType.UnderExposedOnly );
			}
			// Changing this runs ReduceNoiseCheckChanged, which enables or disables the strength
			// and source controls and saves the same value straight back.
			this.chkReduceNoise.Checked = RegistryAccess.CombinationSettings.GetReduceNoiseChecked( "GenerateHDR" );
			this.sldStrength.SetValue( RegistryAccess.CombinationSettings.GetNoiseReductionStrength( "GenerateHDR" ) );
			this.cbxNoiseReductionSource.SelectedIndex = (int) RegistryAccess.CombinationSettings.GetReduceNoise( "GenerateHDR" );

			this.chkLensCorrection.Checked = RegistryAccess.CombinationSettings.GetDoLensCorrection( "GenerateHDR" );
			
			// A custom temperature is restored only for Custom. Other balances got their text when
			// CurrentBalance was set in the constructor.
			if( this.CurrentBalance == EWhiteBalance.Custom )
			{
				Temperature = RegistryAccess.HdrGenerationWhiteBalanceCustomTemperature;
			}

			this.chkGhosting.Checked = RegistryAccess.CombinationSettings.GetNeedGhostingReduction( "GenerateHDR" ) > 0;
		
			ShowIntermed32BitHDRImage = RegistryAccess.ShowIntermed32BitHDRImage;
		}
		
		/// <summary>
		/// AcceptButton and CancelButton let Enter and Escape act as OK and Cancel. Because this()
		/// runs first, everything done in the parameterless constructor sees a null generator.
		/// </summary>
		public GenerateHdrForm( HdrGenerator generator ) : this()
		{
			AcceptButton = btnOK;
			CancelButton = btnCancel;
			this.generator = generator;
		}

		/// <summary>
		/// The texts are registered on a tooltip that is then made inactive. The same ToolTip is
		/// passed to lblHelp, which handles the help display for the form.
		/// </summary>
		private void SetToolTips()
		{
			ToolTip tt = new ToolTip();

			tt.SetToolTip( chkAlign, LocalText.TooltipCheckAlign );
			tt.SetToolTip( cbxAlignmentPreset, LocalText.TextTooltipAlignmentPreset );
			tt.SetToolTip( chkCrop, LocalText.TooltipAlignCrop );
			tt.SetToolTip( chkPerspectiveCorrection, LocalText.TextTooltipPerspectiveCorrection );
			tt.SetToolTip( sldMaxShift, LocalText.TextToolTipMaxShift );
			tt.SetToolTip( chkGhosting, LocalText.TooltipCheckGhosting );
			tt.SetToolTip( txtTemperature, LocalText.TooltipTxtTemperature );
			tt.SetToolTip( btnPreview, LocalText.TooltipCmdPreview );
			tt.SetToolTip( cbxRGB, LocalText.TooltipCmbCC );
			tt.SetToolTip( chkCorrectCA, LocalText.TextToolTipGenHdrReduceCA );
			tt.SetToolTip( sldStrength, LocalText.TextTooltipNoiseStrength );
			tt.SetToolTip( chkReduceNoise, LocalText.TextToolTipGenHdrReduceNoise );
			tt.SetToolTip( chkShowHDRImage, LocalText.TooltipShowIntermed32BitHDR );

			tt.SetToolTip( rbnDisplayHdrImage, LocalText.TooltipShowIntermed32BitHDR );
			tt.SetToolTip( rbnDirectlyToneMap, LocalText.TextTooltipHdrAdjust );

			tt.Active = false;
			lblHelp.SetHelpHandlers( this, tt );
		}
		
		/// <summary>
		/// Scarce means the work area cannot fit the form plus the extra height the alignment
		/// options need when expanded.
		/// </summary>
		bool ScreenHeightIsScarce { get{ return System.Windows.Forms.Screen.FromControl(this).WorkingArea.Height < Height + ( dlcAlignmentOptions.GetSize( true ).Height - dlcAlignmentOptions.GetSize( false ).Height ); }}
		
		/// <summary>
		/// When the screen is too short, this trims fixed amounts from the layout: 10 from the
		/// alignment options, 24 from the raw panel and 20 from the help panel and its label. It
		/// then restacks the visible panels. For example, if a 300-pixel raw panel starts at 0, it
		/// becomes 276 high, and the next visible panel moves to 276.
		/// </summary>
		private void AdaptForScarceHeight()
		{
			if( ScreenHeightIsScarce)
			{
				List<System.Windows.Forms.Panel> panels = GetTopLevelSortedPanels();
				
				dlcAlignmentOptions.SizeOriginal = new Size(dlcAlignmentOptions.SizeOriginal.Width, dlcAlignmentOptions.SizeOriginal.Height - 10);

				panelRaw.Height -= 24;
				lblHelp.Height -= 20;
				pnlHelp.Height -= 20;
				
				Panel previousPanel = null;
				// Visible panels are stacked edge to edge in the order GetTopLevelSortedPanels
				// returns. Hidden panels are skipped.
				foreach(Panel panel in panels) {
					if(panel.Visible) {
						if( previousPanel != null)
							panel.Top = previousPanel.Top + previousPanel.Height;
						previousPanel = panel;
					}
				}
			}
		}
		
		/// <summary>
		/// Set window size according to the panels height - handy when we alter visibility
		/// </summary>
		private void SetWindowSize()
		{
			// The compaction works only if the panels come back ordered from top to bottom,
			// because a hidden panel lifts only the panels after it.
			List<System.Windows.Forms.Panel> panels = GetTopLevelSortedPanels();
			
			int windowHeight = 0, compact = 0, bottomMostY = 0;
			// Each visible panel moves up by the total height of hidden panels before it. For
			// example, a hidden 150-pixel panel lifts every later panel by 150.
			foreach(Panel panel in panels) {
				if(panel.Visible) {
					windowHeight += panel.Height;
					panel.Location = new Point(panel.Location.X, panel.Location.Y - compact);
					bottomMostY = panel.Location.Y + panel.Height;
				}
				else {
					compact += panel.Height;
				}
			}
			// Fits the client area to the bottom of the last visible panel plus an 8-pixel margin.
			ClientSize = new Size(ClientSize.Width, bottomMostY + 8 );
		}
	
		public void DisableAlign()
		{
			// This may be called from another thread, so the call is marshalled to the UI thread.
			if( this.InvokeRequired )
			{
				this.Invoke( new MethodInvoker( DisableAlign ) );
				return;
			}
			// Enabled is cleared first. Unchecking then runs AlignmentChanged, which disables the
			// dependent controls.
			this.chkAlign.Checked = this.chkAlign.Enabled = false;
		}
	
		/// <summary>
		/// Runs before the form is shown, once the generator has been assigned. The Load event
		/// raised by base.OnLoad therefore sees the lens list and the final layout.
		/// </summary>
		protected override void OnLoad( EventArgs e )
		{
			// Runs before SetWindowSize below, which stacks the panels again if the raw panels are
			// hidden.
			AdaptForScarceHeight();

			if( generator != null )
			{
				if( this.generator.HasRaws )
				{
					// Lens data is looked up only for raw input.
					LensMatchResult lensMatches = this.generator.InputPhoto.GetMatchingLenses();
					// With no lenses, the reason becomes the only combo entry, and both controls
					// are disabled.
					if( lensMatches.Lenses.Length == 0 )
					{
						PMControlUtils.ConcealControl( panelLens, false, true, false );
						string error;
						// The reason given by the lookup is preferred, and the generic no-lens
						// text is used only when that reason is empty.
						if( lensMatches.StatusMessage != "" )
							error = "(" + lensMatches.StatusMessage + ")";
						else
							error = "(" + LocalText.TextMsgLensCorrectionNoLenses + ")";
						MiscUtils.TraceMsg( "**Couldn't retrieve lens info, reason: {0}", error );
						this.chkLensCorrection.Checked = false;
						this.cbxLens.Enabled = this.chkLensCorrection.Enabled = false;
						this.cbxLens.DataSource = new List<string>() { error };
					}
					else
					{
						// Lenses are split into matching and other lenses, and one of three
						// layouts is chosen. For example, 2 matching and 3 other lenses give six
						// entries: the two matches, a "-" separator, then the three others.
						int nbMatches = 0, nbOthers = 0;
						foreach( LensInfo li in lensMatches.Lenses )
						{
							if( li.IsMatching )
								++nbMatches;
							else
								++nbOthers;
						}
						if( nbOthers == 0 )
						{
							// This branch is reached with at least one lens, and all of them
							// match. A single match is shown but cannot be changed, while the lens
							// correction checkbox stays usable.
							this.cbxLens.DataSource = lensMatches.Lenses;
							// With only matching lenses, the combo is enabled only when there is
							// more than one to choose from.
							this.cbxLens.Enabled = (nbMatches > 1);
						}
						else if( nbMatches == 0 )
						{
							List<LensInfo> l = new List<LensInfo>();
							// With no match, a leading placeholder with index -1 ensures no
							// correction is applied until a lens is chosen.
							l.Add( new LensInfo() { CorrectionIndex = -1, IsMatching = false, LensName = LocalText.TextLensCorrectionSelectCompatible } );
							l.AddRange( lensMatches.Lenses );
							this.cbxLens.DataSource = l;
						}
						else
						{
							List<LensInfo> l = new List<LensInfo>();
							foreach( LensInfo li in lensMatches.Lenses )
							{
								if( li.IsMatching )
									l.Add( li );
							}
							// Separator with index -1 between the matching and the other lenses.
							l.Add( new LensInfo() { CorrectionIndex = -1, IsMatching = false, LensName = "-" } );
							foreach( LensInfo li in lensMatches.Lenses )
							{
								if( !li.IsMatching )
									l.Add( li );
							}
							this.cbxLens.DataSource = l;
						}
					}
				}
				else
				{
					// For input that is not raw, the raw conversion and lens panels are hidden,
					// and SetWindowSize closes the gaps they leave.
					panelRaw.Visible = false;
					panelLens.Visible = false;
					this.cbxLens.Enabled = this.chkLensCorrection.Enabled = false;
					SetWindowSize();
				}
			}
			
			SetToolTips();

			// Puts the focus on the process button, which is also the AcceptButton when a
			// generator was given.
			this.btnOK.Focus();

			base.OnLoad(e);
			
			MiscUtils.TraceMsg( "GenerateHdrForm: Finished OnLoad" );
		}

		/// <summary>
		/// Disposes the designer container when disposing is true, then leaves the rest to the base
		/// form.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null ) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		
		#endregion
		
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(GenerateHdrForm));
			this.panelRaw = new System.Windows.Forms.Panel();
			this.dlcRawConversionOptions = new ZaltaNix.DisclosureControl();
			this.panelLens = new ZaltaNix.RoundedPanel();
			this.cbxLens = new ZaltaNix.KComboBox();
			this.chkLensCorrection = new ZaltaNix.KCheckBox();
			this.cbxRGB = new ZaltaNix.KComboBox();
			this.lblColors = new System.Windows.Forms.Label();
			this.btnPreview = new ZaltaNix.KButton();
			this.txtTemperature = new ZaltaNix.DisablableTextBox();
			this.cbxWB = new ZaltaNix.KComboBox();
			this.lblWB = new System.Windows.Forms.Label();
			this.panelButtons = new System.Windows.Forms.Panel();
			this.btnOK = new ZaltaNix.KButton();
			this.btnCancel = new ZaltaNix.KButton();
			this.pnlHelp = new ZaltaNix.RoundedPanel();
			this.lblHelp = new ZaltaNix.HelpLabel();
			this.panelNoise = new ZaltaNix.RoundedPanel();
			this.lblNoiseReductionStrength = new System.Windows.Forms.Label();
			this.sldStrength = new ZaltaNix.KSlider();
			this.cbxNoiseReductionSource = new ZaltaNix.KComboBox();
			this.lblStrengthValue = new System.Windows.Forms.Label();
			this.chkReduceNoise = new ZaltaNix.KCheckBox();
			this.panelCA = new ZaltaNix.RoundedPanel();
			this.chkCorrectCA = new ZaltaNix.KCheckBox();
			this.panelAlignment = new ZaltaNix.RoundedPanel();
			this.lblAlignmentPreset = new System.Windows.Forms.Label();
			this.cbxAlignmentPreset = new ZaltaNix.KComboBox();
			this.dlcAlignmentOptions = new ZaltaNix.DisclosureControl();
			this.txtMaxShift = new System.Windows.Forms.Label();
			this.lblMaxShift = new System.Windows.Forms.Label();
			this.sldMaxShift = new ZaltaNix.KSlider();
			this.chkPerspectiveCorrection = new ZaltaNix.KCheckBox();
			this.chkAlign = new ZaltaNix.KCheckBox();
			this.chkCrop = new ZaltaNix.KCheckBox();
			this.panelGhosting = new ZaltaNix.RoundedPanel();
			this.chkGhosting = new ZaltaNix.KCheckBox();
			this.panelShow32HDR = new ZaltaNix.RoundedPanel();
			this.lblAfterMerging = new System.Windows.Forms.Label();
			this.rbnDirectlyToneMap = new ZaltaNix.KRadioButton();
			this.rbnDisplayHdrImage = new ZaltaNix.KRadioButton();
			this.chkShowHDRImage = new ZaltaNix.KCheckBox();
			this.panelRaw.SuspendLayout();
			this.dlcRawConversionOptions.SuspendLayout();
			this.panelLens.SuspendLayout();
			this.panelButtons.SuspendLayout();
			this.pnlHelp.SuspendLayout();
			this.panelNoise.SuspendLayout();
			this.panelCA.SuspendLayout();
			this.panelAlignment.SuspendLayout();
			this.dlcAlignmentOptions.SuspendLayout();
			this.panelGhosting.SuspendLayout();
			this.panelShow32HDR.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelRaw
			// 
			this.panelRaw.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
			this.panelRaw.Controls.Add(this.dlcRawConversionOptions);
			resources.ApplyResources(this.panelRaw, "panelRaw");
			this.panelRaw.Name = "panelRaw";
			// 
			// dlcRawConversionOptions
			// 
			this.dlcRawConversionOptions.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
			this.dlcRawConversionOptions.ButtonForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(31)))), ((int)(((byte)(31)))), ((int)(((byte)(31)))));
			resources.ApplyResources(this.dlcRawConversionOptions, "dlcRawConversionOptions");
			this.dlcRawConversionOptions.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Normal;
			this.dlcRawConversionOptions.Controls.Add(this.panelLens);
			this.dlcRawConversionOptions.Controls.Add(this.cbxRGB);
			this.dlcRawConversionOptions.Controls.Add(this.lblColors);
			this.dlcRawConversionOptions.Controls.Add(this.btnPreview);
			this.dlcRawConversionOptions.Controls.Add(this.txtTemperature);
			this.dlcRawConversionOptions.Controls.Add(this.cbxWB);
			this.dlcRawConversionOptions.Controls.Add(this.lblWB);
			this.dlcRawConversionOptions.ControlType = Quarevel.Misc.ECustomControlType.OtherControl;
			this.dlcRawConversionOptions.IconAlwaysVisible = false;
			this.dlcRawConversionOptions.IconLeftMargin = 0;
			this.dlcRawConversionOptions.ImageIcon = null;
			this.dlcRawConversionOptions.IsExpandable = true;
			this.dlcRawConversionOptions.Name = "dlcRawConversionOptions";
			this.dlcRawConversionOptions.ShowIcon = false;
			this.dlcRawConversionOptions.SizeOriginal = new System.Drawing.Size(430, 150);
			this.dlcRawConversionOptions.TabStop = false;
			this.dlcRawConversionOptions.UseBackgroundImage = true;
			this.dlcRawConversionOptions.ExpandedChanged += new System.EventHandler(this.RawConversionOptionsExpandedChanged);
			// 
			// panelLens
			// 
			this.panelLens.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
			this.panelLens.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Normal;
			this.panelLens.Controls.Add(this.cbxLens);
			this.panelLens.Controls.Add(this.chkLensCorrection);
			this.panelLens.ControlType = Quarevel.Misc.ECustomControlType.BackMainPart;
			resources.ApplyResources(this.panelLens, "panelLens");
			this.panelLens.Name = "panelLens";
			// 
			// cbxLens
			// 
			this.cbxLens.BackColor = System.Drawing.Color.Transparent;
			this.cbxLens.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Normal;
			this.cbxLens.CustomControlSize = Quarevel.Misc.ECustomControlSize.Normal;
			this.cbxLens.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.cbxLens.DropDownHeight = 162;
			this.cbxLens.DropDownItemHeight = 18;
			this.cbxLens.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cbxLens, "cbxLens");
			this.cbxLens.ItemsCanBeChecked = true;
			this.cbxLens.Name = "cbxLens";
			// 
			// chkLensCorrection
			// 
			this.chkLensCorrection.BackColor = System.Drawing.Color.Transparent;
			this.chkLensCorrection.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Normal;
			this.chkLensCorrection.CustomControlSize = Quarevel.Misc.ECustomControlSize.Normal;
			resources.ApplyResources(this.chkLensCorrection, "chkLensCorrection");
			this.chkLensCorrection.Name = "chkLensCorrection";
			this.chkLensCorrection.UseVisualStyleBackColor = false;
			// 
			// cbxRGB
			// 
			this.cbxRGB.BackColor = System.Drawing.Color.Transparent;
			this.cbxRGB.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Normal;
			this.cbxRGB.CustomControlSize = Quarevel.Misc.ECustomControlSize.Normal;
			this.cbxRGB.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.cbxRGB.DropDownHeight = 200;
			this.cbxRGB.DropDownItemHeight = 14;
			this.cbxRGB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cbxRGB, "cbxRGB");
			this.cbxRGB.Items.AddRange(new object[] {
            resources.GetString("cbxRGB.Items"),
            resources.GetString("cbxRGB.Items1"),
            resources.GetString("cbxRGB.Items2")});
			this.cbxRGB.ItemsCanBeChecked = true;
			this.cbxRGB.Name = "cbxRGB";
			// 
			// lblColors
			// 
			resources.ApplyResources(this.lblColors, "lblColors");
			this.lblColors.Name = "lblColors";
			// 
			// btnPreview
			// 
			this.btnPreview.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Normal;
			this.btnPreview.ControlType = Quarevel.Misc.ECustomControlType.ButtonLight;
			resources.ApplyResources(this.btnPreview, "btnPreview");
			this.btnPreview.Icon = null;
			this.btnPreview.IsExpanded = false;
			this.btnPreview.IsFlatButton = false;
			this.btnPreview.IsPushButton = false;
			this.btnPreview.IsSelectePushButton = true;
			this.btnPreview.IsToggleButton = false;
			this.btnPreview.IsToggled = false;
			this.btnPreview.Name = "btnPreview";
			this.btnPreview.PushButtonFace = null;
			this.btnPreview.Click += new System.EventHandler(this.ButtonPreviewSampleClick);
			// 
			// txtTemperature
			// 
			this.txtTemperature.BackColor = System.Drawing.Color.White;
			this.txtTemperature.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.txtTemperature, "txtTemperature");
			this.txtTemperature.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(186)))), ((int)(((byte)(186)))), ((int)(((byte)(186)))));
			this.txtTemperature.IsEnabled = false;
			this.txtTemperature.Name = "txtTemperature";
			this.txtTemperature.TextBoxBorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			// 
			// cbxWB
			// 
			this.cbxWB.BackColor = System.Drawing.Color.Transparent;
			this.cbxWB.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Normal;
			this.cbxWB.CustomControlSize = Quarevel.Misc.ECustomControlSize.Normal;
			this.cbxWB.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.cbxWB.DropDownHeight = 200;
			this.cbxWB.DropDownItemHeight = 14;
			this.cbxWB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cbxWB, "cbxWB");
			this.cbxWB.ItemsCanBeChecked = true;
			this.cbxWB.Name = "cbxWB";
			this.cbxWB.SelectedIndexChanged += new System.EventHandler(this.WhiteBalanceSelectedIndexChanged);
			// 
			// lblWB
			// 
			resources.ApplyResources(this.lblWB, "lblWB");
			this.lblWB.Name = "lblWB";
			// 
			// panelButtons
			// 
			this.panelButtons.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
			this.panelButtons.Controls.Add(this.btnOK);
			this.panelButtons.Controls.Add(this.btnCancel);
			resources.ApplyResources(this.panelButtons, "panelButtons");
			this.panelButtons.Name = "panelButtons";
			// 
			// btnOK
			// 
			this.btnOK.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Normal;
			this.btnOK.ControlType = Quarevel.Misc.ECustomControlType.ButtonDefault;
			resources.ApplyResources(this.btnOK, "btnOK");
			this.btnOK.Icon = null;
			this.btnOK.IsExpanded = false;
			this.btnOK.IsFlatButton = false;
			this.btnOK.IsPushButton = false;
			this.btnOK.IsSelectePushButton = true;
			this.btnOK.IsToggleButton = false;
			this.btnOK.IsToggled = false;
			this.btnOK.Name = "btnOK";
			this.btnOK.PushButtonFace = null;
			this.btnOK.Click += new System.EventHandler(this.ButtonOKClick);
			// 
			// btnCancel
			// 
			this.btnCancel.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Normal;
			this.btnCancel.ControlType = Quarevel.Misc.ECustomControlType.ButtonCancel;
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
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
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// pnlHelp
			// 
			this.pnlHelp.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(237)))), ((int)(((byte)(237)))), ((int)(((byte)(237)))));
			this.pnlHelp.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Normal;
			this.pnlHelp.Controls.Add(this.lblHelp);
			this.pnlHelp.ControlType = Quarevel.Misc.ECustomControlType.WindowPartHighlightLight;
			resources.ApplyResources(this.pnlHelp, "pnlHelp");
			this.pnlHelp.Name = "pnlHelp";
			// 
			// lblHelp
			// 
			this.lblHelp.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblHelp, "lblHelp");
			this.lblHelp.HelpToolTip = null;
			this.lblHelp.Name = "lblHelp";
			// 
			// panelNoise
			// 
			this.panelNoise.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
			this.panelNoise.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Normal;
			this.panelNoise.Controls.Add(this.lblNoiseReductionStrength);
			this.panelNoise.Controls.Add(this.sldStrength);
			this.panelNoise.Controls.Add(this.cbxNoiseReductionSource);
			this.panelNoise.Controls.Add(this.lblStrengthValue);
			this.panelNoise.Controls.Add(this.chkReduceNoise);
			this.panelNoise.ControlType = Quarevel.Misc.ECustomControlType.BackMainPart;
			resources.ApplyResources(this.panelNoise, "panelNoise");
			this.panelNoise.Name = "panelNoise";
			// 
			// lblNoiseReductionStrength
			// 
			this.lblNoiseReductionStrength.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblNoiseReductionStrength, "lblNoiseReductionStrength");
			this.lblNoiseReductionStrength.Name = "lblNoiseReductionStrength";
			// 
			// sldStrength
			// 
			this.sldStrength.BackColor = System.Drawing.Color.Transparent;
			this.sldStrength.BigValue = 10F;
			this.sldStrength.CurrentValue = 0.4F;
			this.sldStrength.DefaultValue = 0F;
			this.sldStrength.DisableForSmoothing = true;
			this.sldStrength.DoubleClickResetsValue = true;
			resources.ApplyResources(this.sldStrength, "sldStrength");
			this.sldStrength.MaxValue = 150F;
			this.sldStrength.MinValue = 50F;
			this.sldStrength.Name = "sldStrength";
			this.sldStrength.RealTime = false;
			this.sldStrength.ShowScale = false;
			this.sldStrength.ShowText = false;
			this.sldStrength.ShowValueAsFloat = false;
			this.sldStrength.SliderSize = ZaltaNix.KSlider.ESliderSize.Large;
			this.sldStrength.SmallValue = 5F;
			this.sldStrength.SpacingBetweenTextAndSlider = 4;
			this.sldStrength.TextBoxValueBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
			this.sldStrength.TextHeight = 15;
			this.sldStrength.SliderValueChanged += new ZaltaNix.KSlider.SliderValueHandler(this.NoiseSliderValueChanged);
			this.sldStrength.SliderValueChanging += new ZaltaNix.KSlider.SliderValueHandler(this.NoiseSliderValueChanged);
			// 
			// cbxNoiseReductionSource
			// 
			this.cbxNoiseReductionSource.BackColor = System.Drawing.Color.Transparent;
			this.cbxNoiseReductionSource.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Normal;
			this.cbxNoiseReductionSource.CustomControlSize = Quarevel.Misc.ECustomControlSize.Normal;
			this.cbxNoiseReductionSource.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.cbxNoiseReductionSource.DropDownHeight = 200;
			this.cbxNoiseReductionSource.DropDownItemHeight = 17;
			this.cbxNoiseReductionSource.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cbxNoiseReductionSource, "cbxNoiseReductionSource");
			this.cbxNoiseReductionSource.ItemsCanBeChecked = true;
			this.cbxNoiseReductionSource.Name = "cbxNoiseReductionSource";
			// 
			// lblStrengthValue
			// 
			this.lblStrengthValue.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblStrengthValue, "lblStrengthValue");
			this.lblStrengthValue.Name = "lblStrengthValue";
			// 
			// chkReduceNoise
			// 
			this.chkReduceNoise.BackColor = System.Drawing.Color.Transparent;
			this.chkReduceNoise.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Normal;
			this.chkReduceNoise.CustomControlSize = Quarevel.Misc.ECustomControlSize.Small;
			resources.ApplyResources(this.chkReduceNoise, "chkReduceNoise");
			this.chkReduceNoise.Name = "chkReduceNoise";
			this.chkReduceNoise.UseVisualStyleBackColor = false;
			this.chkReduceNoise.CheckedChanged += new System.EventHandler(this.ReduceNoiseCheckChanged);
			// 
			// panelCA
			// 
			this.panelCA.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
			this.panelCA.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Normal;
			this.panelCA.Controls.Add(this.chkCorrectCA);
			this.panelCA.ControlType = Quarevel.Misc.ECustomControlType.BackMainPart;
			resources.ApplyResources(this.panelCA, "panelCA");
			this.panelCA.Name = "panelCA";
			// 
			// chkCorrectCA
			// 
			this.chkCorrectCA.BackColor = System.Drawing.Color.Transparent;
			this.chkCorrectCA.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Normal;
			this.chkCorrectCA.CustomControlSize = Quarevel.Misc.ECustomControlSize.Small;
			resources.ApplyResources(this.chkCorrectCA, "chkCorrectCA");
			this.chkCorrectCA.Name = "chkCorrectCA";
			this.chkCorrectCA.UseVisualStyleBackColor = false;
			// 
			// panelAlignment
			// 
			this.panelAlignment.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
			this.panelAlignment.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Normal;
			this.panelAlignment.Controls.Add(this.lblAlignmentPreset);
			this.panelAlignment.Controls.Add(this.cbxAlignmentPreset);
			this.panelAlignment.Controls.Add(this.dlcAlignmentOptions);
			this.panelAlignment.Controls.Add(this.chkAlign);
			this.panelAlignment.Controls.Add(this.chkCrop);
			this.panelAlignment.ControlType = Quarevel.Misc.ECustomControlType.BackMainPart;
			resources.ApplyResources(this.panelAlignment, "panelAlignment");
			this.panelAlignment.Name = "panelAlignment";
			// 
			// lblAlignmentPreset
			// 
			this.lblAlignmentPreset.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblAlignmentPreset, "lblAlignmentPreset");
			this.lblAlignmentPreset.Name = "lblAlignmentPreset";
			// 
			// cbxAlignmentPreset
			// 
			this.cbxAlignmentPreset.BackColor = System.Drawing.Color.Transparent;
			this.cbxAlignmentPreset.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Normal;
			this.cbxAlignmentPreset.CustomControlSize = Quarevel.Misc.ECustomControlSize.Normal;
			this.cbxAlignmentPreset.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.cbxAlignmentPreset.DropDownHeight = 200;
			this.cbxAlignmentPreset.DropDownItemHeight = 16;
			this.cbxAlignmentPreset.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbxAlignmentPreset.DropDownWidth = 170;
			resources.ApplyResources(this.cbxAlignmentPreset, "cbxAlignmentPreset");
			this.cbxAlignmentPreset.ItemsCanBeChecked = true;
			this.cbxAlignmentPreset.Name = "cbxAlignmentPreset";
			// 
			// dlcAlignmentOptions
			// 
			this.dlcAlignmentOptions.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
			this.dlcAlignmentOptions.ButtonForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(31)))), ((int)(((byte)(31)))), ((int)(((byte)(31)))));
			resources.ApplyResources(this.dlcAlignmentOptions, "dlcAlignmentOptions");
			this.dlcAlignmentOptions.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Normal;
			this.dlcAlignmentOptions.Controls.Add(this.txtMaxShift);
			this.dlcAlignmentOptions.Controls.Add(this.lblMaxShift);
			this.dlcAlignmentOptions.Controls.Add(this.sldMaxShift);
			this.dlcAlignmentOptions.Controls.Add(this.chkPerspectiveCorrection);
			this.dlcAlignmentOptions.ControlType = Quarevel.Misc.ECustomControlType.OtherControl;
			this.dlcAlignmentOptions.Expanded = false;
			this.dlcAlignmentOptions.IconAlwaysVisible = false;
			this.dlcAlignmentOptions.IconLeftMargin = 0;
			this.dlcAlignmentOptions.ImageIcon = null;
			this.dlcAlignmentOptions.IsExpandable = true;
			this.dlcAlignmentOptions.Name = "dlcAlignmentOptions";
			this.dlcAlignmentOptions.ShowIcon = false;
			this.dlcAlignmentOptions.SizeOriginal = new System.Drawing.Size(403, 94);
			this.dlcAlignmentOptions.UseBackgroundImage = true;
			// 
			// txtMaxShift
			// 
			this.txtMaxShift.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.txtMaxShift, "txtMaxShift");
			this.txtMaxShift.Name = "txtMaxShift";
			// 
			// lblMaxShift
			// 
			this.lblMaxShift.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblMaxShift, "lblMaxShift");
			this.lblMaxShift.Name = "lblMaxShift";
			// 
			// sldMaxShift
			// 
			this.sldMaxShift.BackColor = System.Drawing.Color.Transparent;
			this.sldMaxShift.BigValue = 0.1F;
			this.sldMaxShift.CurrentValue = 0.4F;
			this.sldMaxShift.DefaultValue = 0F;
			this.sldMaxShift.DisableForSmoothing = true;
			this.sldMaxShift.DoubleClickResetsValue = true;
			resources.ApplyResources(this.sldMaxShift, "sldMaxShift");
			this.sldMaxShift.MaxValue = 24F;
			this.sldMaxShift.MinValue = 1F;
			this.sldMaxShift.Name = "sldMaxShift";
			this.sldMaxShift.RealTime = false;
			this.sldMaxShift.ShowScale = false;
			this.sldMaxShift.ShowText = false;
			this.sldMaxShift.ShowValueAsFloat = false;
			this.sldMaxShift.SliderSize = ZaltaNix.KSlider.ESliderSize.Large;
			this.sldMaxShift.SmallValue = 1F;
			this.sldMaxShift.SpacingBetweenTextAndSlider = 4;
			this.sldMaxShift.TextBoxValueBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
			this.sldMaxShift.TextHeight = 15;
			// 
			// chkPerspectiveCorrection
			// 
			this.chkPerspectiveCorrection.BackColor = System.Drawing.Color.Transparent;
			this.chkPerspectiveCorrection.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Normal;
			this.chkPerspectiveCorrection.CustomControlSize = Quarevel.Misc.ECustomControlSize.Normal;
			resources.ApplyResources(this.chkPerspectiveCorrection, "chkPerspectiveCorrection");
			this.chkPerspectiveCorrection.Name = "chkPerspectiveCorrection";
			this.chkPerspectiveCorrection.UseVisualStyleBackColor = false;
			// 
			// chkAlign
			// 
			this.chkAlign.BackColor = System.Drawing.Color.Transparent;
			this.chkAlign.Checked = true;
			this.chkAlign.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkAlign.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Normal;
			this.chkAlign.CustomControlSize = Quarevel.Misc.ECustomControlSize.Small;
			resources.ApplyResources(this.chkAlign, "chkAlign");
			this.chkAlign.Name = "chkAlign";
			this.chkAlign.UseVisualStyleBackColor = false;
			this.chkAlign.CheckedChanged += new System.EventHandler(this.AlignmentChanged);
			// 
			// chkCrop
			// 
			this.chkCrop.BackColor = System.Drawing.Color.Transparent;
			this.chkCrop.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Normal;
			this.chkCrop.CustomControlSize = Quarevel.Misc.ECustomControlSize.Normal;
			resources.ApplyResources(this.chkCrop, "chkCrop");
			this.chkCrop.Name = "chkCrop";
			this.chkCrop.UseVisualStyleBackColor = false;
			// 
			// panelGhosting
			// 
			this.panelGhosting.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
			this.panelGhosting.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Normal;
			this.panelGhosting.Controls.Add(this.chkGhosting);
			this.panelGhosting.ControlType = Quarevel.Misc.ECustomControlType.BackMainPart;
			resources.ApplyResources(this.panelGhosting, "panelGhosting");
			this.panelGhosting.Name = "panelGhosting";
			// 
			// chkGhosting
			// 
			this.chkGhosting.BackColor = System.Drawing.Color.Transparent;
			this.chkGhosting.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Normal;
			this.chkGhosting.CustomControlSize = Quarevel.Misc.ECustomControlSize.Small;
			resources.ApplyResources(this.chkGhosting, "chkGhosting");
			this.chkGhosting.Name = "chkGhosting";
			this.chkGhosting.UseVisualStyleBackColor = false;
			// 
			// panelShow32HDR
			// 
			this.panelShow32HDR.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
			this.panelShow32HDR.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Normal;
			this.panelShow32HDR.Controls.Add(this.lblAfterMerging);
			this.panelShow32HDR.Controls.Add(this.rbnDirectlyToneMap);
			this.panelShow32HDR.Controls.Add(this.rbnDisplayHdrImage);
			this.panelShow32HDR.Controls.Add(this.chkShowHDRImage);
			this.panelShow32HDR.ControlType = Quarevel.Misc.ECustomControlType.BackMainPart;
			resources.ApplyResources(this.panelShow32HDR, "panelShow32HDR");
			this.panelShow32HDR.Name = "panelShow32HDR";
			// 
			// lblAfterMerging
			// 
			resources.ApplyResources(this.lblAfterMerging, "lblAfterMerging");
			this.lblAfterMerging.Name = "lblAfterMerging";
			// 
			// rbnDirectlyToneMap
			// 
			resources.ApplyResources(this.rbnDirectlyToneMap, "rbnDirectlyToneMap");
			this.rbnDirectlyToneMap.BackColor = System.Drawing.Color.Transparent;
			this.rbnDirectlyToneMap.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Normal;
			this.rbnDirectlyToneMap.Name = "rbnDirectlyToneMap";
			this.rbnDirectlyToneMap.UseVisualStyleBackColor = false;
			// 
			// rbnDisplayHdrImage
			// 
			resources.ApplyResources(this.rbnDisplayHdrImage, "rbnDisplayHdrImage");
			this.rbnDisplayHdrImage.BackColor = System.Drawing.Color.Transparent;
			this.rbnDisplayHdrImage.Checked = true;
			this.rbnDisplayHdrImage.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Normal;
			this.rbnDisplayHdrImage.Name = "rbnDisplayHdrImage";
			this.rbnDisplayHdrImage.TabStop = true;
			this.rbnDisplayHdrImage.UseVisualStyleBackColor = false;
			// 
			// chkShowHDRImage
			// 
			this.chkShowHDRImage.BackColor = System.Drawing.Color.Transparent;
			this.chkShowHDRImage.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Normal;
			this.chkShowHDRImage.CustomControlSize = Quarevel.Misc.ECustomControlSize.Normal;
			resources.ApplyResources(this.chkShowHDRImage, "chkShowHDRImage");
			this.chkShowHDRImage.Name = "chkShowHDRImage";
			this.chkShowHDRImage.UseVisualStyleBackColor = true;
			// 
			// GenerateHdrForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(246)))), ((int)(((byte)(246)))), ((int)(((byte)(246)))));
			this.Controls.Add(this.panelRaw);
			this.Controls.Add(this.panelShow32HDR);
			this.Controls.Add(this.pnlHelp);
			this.Controls.Add(this.panelNoise);
			this.Controls.Add(this.panelCA);
			this.Controls.Add(this.panelAlignment);
			this.Controls.Add(this.panelGhosting);
			this.Controls.Add(this.panelButtons);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "GenerateHdrForm";
			this.PreviousLocation = new System.Drawing.Point(15, -31);
			this.WindowMoveOffsetX = 15;
			this.WindowMoveOffsetY = 4;
			this.panelRaw.ResumeLayout(false);
			this.dlcRawConversionOptions.ResumeLayout(false);
			this.panelLens.ResumeLayout(false);
			this.panelButtons.ResumeLayout(false);
			this.pnlHelp.ResumeLayout(false);
			this.panelNoise.ResumeLayout(false);
			this.panelCA.ResumeLayout(false);
			this.panelAlignment.ResumeLayout(false);
			this.dlcAlignmentOptions.ResumeLayout(false);
			this.panelGhosting.ResumeLayout(false);
			this.panelShow32HDR.ResumeLayout(false);
			this.panelShow32HDR.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		private void ButtonOKClick(object sender, System.EventArgs e)
{
			MiscUtils.TraceMsg( "GenerateHdrForm: OK clicked" );

			// If the user confirms the notification, the click is abandoned and the dialog stays
			// open. Aspect ratios above 1.9, such as 3:1, trigger the panorama warning.
			if (chkAlign.Checked && generator.InputPhoto != null && generator.InputPhoto.AspectRatio>1.9
			    && DismissableNotification.Display(LocalText.TextTitleNotifPanoWithAlign, LocalText.TextMessNotifPanoWithAlign, RegistryAccess.EDialogTypeFlags.PanoramaWarning)==DialogResult.OK) {
				return;
			}
			if(chkGhosting.Checked &&RegistryAccess.IsRealEstateMode && DismissableNotification.Display(LocalText.TextTitleNotifDeghostingWithRE, LocalText.TextMessNotifDeghostingWithRE, RegistryAccess.EDialogTypeFlags.DeghostingRealEstateWarning)==DialogResult.OK) {
				return;
			}

			// Settings are saved before the generator is updated. A click dropped by one of the
			// warnings above saves nothing.
			SaveStickySettings();

			// Color space and temperature apply only to raw input.
			if( this.generator.HasRaws )
			{
				// Temperature follows the selected balance: 0 for AsShot, -1 for Auto, and
				// otherwise the number typed in the box.
				this.generator.OutputColorSpace = (EColorProfile)this.cbxRGB.SelectedIndex;
				this.generator.ColorTemperature = this.Temperature;
			}

			// Setting DialogResult to OK before Close lets a caller using ShowDialog tell OK apart
			// from Cancel.
			this.DialogResult = DialogResult.OK;
			Close();
		}

		
		/// <summary>
		/// Every alignment sub-control follows the align checkbox, and the button text changes with
		/// it. DisableAlign relies on this to grey out the whole group.
		/// </summary>
		private void AlignmentChanged(object sender, System.EventArgs e)
		{
			UpdateProcessButtonText();
			this.chkCrop.Enabled = this.chkAlign.Checked;
			this.sldMaxShift.Enabled = this.txtMaxShift.Enabled = this.lblMaxShift.Enabled = this.chkAlign.Checked;
			this.lblAlignmentPreset.Enabled = this.cbxAlignmentPreset.Enabled = this.chkAlign.Checked;
			SetPerspectiveCorrectionAvailability();
		}
		
		private void AlignTypeChanged(object sender, System.EventArgs e)
		{
			SetPerspectiveCorrectionAvailability();
			ShowMaxShiftSliderValue();
		}

		private void ReduceNoiseCheckChanged(object sender, System.EventArgs e)
		{
			this.lblNoiseReductionStrength.Enabled = this.lblStrengthValue.Enabled =
				this.sldStrength.Enabled = this.cbxNoiseReductionSource.Enabled = this.chkReduceNoise.Checked;
			// Saved at once, independent of OK or Cancel.
			RegistryAccess.CombinationSettings.SetReduceNoiseChecked( "GenerateHDR", chkReduceNoise.Checked );
		}

		private EWhiteBalance CurrentBalance
		{
			// Any index outside the array, including -1 and the appended multiple-balance item,
			// reads as AsShot.
			get{ if( this.cbxWB.SelectedIndex >= 0 && cbxWB.SelectedIndex < WhiteBalanceValues.Length )
			         return WhiteBalanceValues[ this.cbxWB.SelectedIndex ];
				 else return WhiteBalanceValues[0];}
			set{
			  // A value not in the array leaves the current selection unchanged.
			  for( int i = 0; i < WhiteBalanceValues.Length; ++i )
			   if( WhiteBalanceValues[i] == value )
			   {
			    	this.cbxWB.SelectedIndex = i;
			    	return;
			   }
			}
		}
		
		private int Temperature
		{
			get{
				int temp = 0;
				EWhiteBalance whiteBalance = this.CurrentBalance;
				// AsShot yields 0, Auto yields -1, and any other balance takes the typed value.
				// Text that is not a number yields 0.
				if( whiteBalance == EWhiteBalance.AsShot )
				   temp = 0;
				else if( whiteBalance == EWhiteBalance.AutoWhiteBalance )
					temp = -1;
				else
				{
					try { temp = int.Parse( this.txtTemperature.Text ); }
					catch( FormatException ) { temp = 0; }
				}
				return temp;
				}
			// Only positive values are shown. For example, 5500 becomes "5500", while 0 for AsShot
			// and -1 for Auto clear the box.
			set{
				if( value > 0 )
					this.txtTemperature.Text = value.ToString();
				else
					this.txtTemperature.Text = "";
				}
		}
		
		public bool ShowIntermed32BitHDRImage
		{
			// Always false while the panel is hidden. In photogrammetry mode the radio pair is
			// used instead of the checkbox.
			get{return ( this.panelShow32HDR.Visible && ( RegistryAccess.IsPhotogrammetryMode && this.rbnDisplayHdrImage.Checked || this.chkShowHDRImage.Checked ) );}
			// In photogrammetry mode both radio buttons are set explicitly, so exactly one of them
			// is checked after any assignment.
			set{ if( RegistryAccess.IsPhotogrammetryMode ) { this.rbnDisplayHdrImage.Checked = value; this.rbnDirectlyToneMap.Checked = !value; } else this.chkShowHDRImage.Checked = value; }
		}

		public int LensCorrectionIndex
		{
			get
			{
				// The Enabled check keeps the cast from running when the combo holds only the
				// error string. The placeholder and separator entries also give -1.
				return ( this.chkLensCorrection.Enabled && this.chkLensCorrection.Checked ) ? ( this.cbxLens.SelectedItem as LensInfo ).CorrectionIndex : -1;
			}
		}
		
		#region WhiteBalance
		/// <summary>
		/// Combo entries are MenuItem objects so that each one carries an Enabled flag. This is
		/// used for the multiple-balance entry and for the last alignment preset.
		/// </summary>
		protected class ComboMenuItem : MenuItem 
		{
			/// <summary>
			/// The combo shows each item through ToString, so this returns the menu text.
			/// </summary>
			public override string ToString( ) { return this.Text; }
			public ComboMenuItem( string txt ):base( txt )
				{}
		}
		
		/// <summary>
		/// Special white balance item, used when the different images have different white balances
		/// </summary>
		ComboMenuItem itemMultipleWB;
		
		/// <summary>
		/// Created on the first preview click. The image, temperature and generator given then stay
		/// with it on later clicks.
		/// </summary>
		WhiteBalanceForm frmWhiteBalance;
		
		private void WhiteBalanceSelectedIndexChanged(object sender, System.EventArgs e)
		{
			if( ( this.cbxWB.SelectedItem as ComboMenuItem) == itemMultipleWB )
					return;
					
			// Choosing a standard entry while per-image balances are active drops them. generator
			// is dereferenced here, but this branch is reachable only after the preview has added
			// the item.
			if( this.cbxWB.Items.Contains( itemMultipleWB ) && ( this.cbxWB.SelectedItem as ComboMenuItem) != itemMultipleWB )
			{
				generator.WhiteBalancesToUse = null;
				cbxWB.Items.Remove( itemMultipleWB );
			}
			
			EWhiteBalance balance = this.CurrentBalance;
			if( balance != EWhiteBalance.Custom )
			{
				// The enum's numeric value is written as the temperature. Non-positive values
				// clear the text box.
				this.Temperature = ( int )balance;
				this.txtTemperature.IsEnabled = false;
			}
			else
			{
				// Custom always starts at 6500 here. ReadStickySettings and AfficheWB write the
				// real custom value after this handler has run.
				this.txtTemperature.Text = "6500";
				this.txtTemperature.IsEnabled = true;
			}
		}
		
		/// <summary>
		/// Selects the combo entry that matches a temperature returned by the white balance form.
		/// For example, 6500 selects index 3, while 4200 selects Custom at index 7 and shows "4200"
		/// again after the select handler has written 6500.
		/// </summary>
		private void AfficheWB(int valTemperature)
		{
			int balance = 0;
			if (valTemperature >0)
			   {
					// The resulting indices follow the order of WhiteBalanceValues: Sunny 2,
					// Cloudy 3, Shade 4, Tungsten 5, Fluorescent 6, Custom 7. Values below -1 fall
					// back to index 0.
					switch (valTemperature)
					{
						// Setting Checked first re-enters SelectAlignmentPreset through
						// CheckedChanged while the slider still holds the old shift. That can
						// select index 4 in between, and case 4 has no branch, so the detour
						// changes nothing else.
						case 5500:
						    // Day_light
							balance = 2;
							break;
						case 6500:
							// Cloudy
							balance = 3;
							break;
						case 7500:
							// Shade
							balance = 4;
							break;
						case 2850:
							// Tungsten
							balance = 5;
							break;
						case 3800:
							// Fluorescent
							balance = 6;
							break;
						default:
							// Custom
							balance = 7;
							this.txtTemperature.Enabled = true;
							break;
					}
					this.txtTemperature.Text = valTemperature.ToString();
				}
				else 
				{
					// AsShot
					if (valTemperature == 0)  {balance = 0;}
					// Auto
					if (valTemperature == -1) {balance = 1;}
				}
			// Selecting the index runs WhiteBalanceSelectedIndexChanged, which rewrites
			// txtTemperature after the text set above, so a custom value is written again.
			this.cbxWB.SelectedIndex = balance;
			if( balance == 7 )
				this.txtTemperature.Text = valTemperature.ToString();
		}

		
		#endregion
			
		private void SetPerspectiveCorrectionAvailability()
		{
			this.chkPerspectiveCorrection.Enabled = chkAlign.Checked;
		}
		
		/// <summary>
		/// Previews on the file of the generator's median photo. If the dialog returns per-image
		/// balances, they are passed to the generator and the multiple-balance entry is shown.
		/// Otherwise that entry is removed and the single chosen temperature is applied.
		/// </summary>
		private void ButtonPreviewSampleClick(object sender, EventArgs e)
		{
			string filename = this.generator.MedianPhoto.FileName;
			if( filename != null && !string.IsNullOrEmpty( filename ) )
			{
				PhotoImage image = new PhotoImage( filename, false );
				// The form is built once and reused on later clicks, keeping its state between
				// openings.
				if( this.frmWhiteBalance == null )
					this.frmWhiteBalance = new WhiteBalanceForm( image, this.Temperature, this.generator );
				if( this.frmWhiteBalance.ShowDialog() == DialogResult.OK )
				{
					if( this.frmWhiteBalance.WhiteBalances != null )
					{
						generator.WhiteBalancesToUse = this.frmWhiteBalance.WhiteBalances;
						if( !cbxWB.Items.Contains( itemMultipleWB ) )
							cbxWB.Items.Add( itemMultipleWB );
						// The multiple-balance item is always last, so this selects it. The
						// handler then returns early and keeps the per-image balances.
						cbxWB.SelectedIndex = cbxWB.Items.Count - 1;
					}
					else
					{
						if( cbxWB.Items.Contains( itemMultipleWB ) )
						{
							cbxWB.Items.Remove( itemMultipleWB );
						}
						// The temperature is written to the box first, and AfficheWB then selects
						// the matching combo entry.
						int temp = this.frmWhiteBalance.GetTemperatureSelected();
						this.Temperature = temp;
						this.AfficheWB( temp );
					}
				}
			}
		}

		/// <summary>
		/// The button's DialogResult is Cancel from the designer, which closes the dialog after
		/// this handler has saved.
		/// </summary>
		private void btnCancel_Click( object sender, EventArgs e )
		{
			// Cancel also persists the choices.
			SaveStickySettings();
		}
		
		private void NoiseSliderValueChanged( object obj, SliderArgs args )
		{
			ShowNRStrengthValue();
		}

		/// <summary>
		/// The value is truncated to a whole number, so 87.6 is shown as "87%".
		/// </summary>
		private void ShowNRStrengthValue()
		{
			this.lblStrengthValue.Text = ((int)this.sldStrength.CurrentValue).ToString() + "%";
		}

		/// <summary>
		/// Picks one of four button texts from the ghosting and align checkboxes. For example,
		/// ghosting on and align off shows the deghosting-only text.
		/// </summary>
		private void UpdateProcessButtonText()
		{
			this.btnOK.Text = this.chkGhosting.Checked ? ( this.chkAlign.Checked ? LocalText.TextGenerateHdrWithAlignDeghosting : LocalText.TextGenerateHdrWithDeghosting ) :
				( this.chkAlign.Checked ? LocalText.TextGenerateHdrAndAlign: LocalText.TextGenerateHdrProcessButton );
		}

		private void RemoveGhostCheckedChanged(object sender, System.EventArgs e)
		{
			UpdateProcessButtonText();
		}
		
		private void SelectAlignmentPreset()
		{
			int preset;
			// Exact float comparison. Only the slider values 5, 12 and 20 match a preset. Any
			// other value, such as 12.5, selects the last entry.
			if( this.sldMaxShift.CurrentValue == 5 && !this.chkPerspectiveCorrection.Checked )
				preset = 0;
			else if( this.sldMaxShift.CurrentValue == 12 && !this.chkPerspectiveCorrection.Checked )
				preset = 1;
			else if( this.sldMaxShift.CurrentValue == 12 && this.chkPerspectiveCorrection.Checked )
				preset = 2;
			else if( this.sldMaxShift.CurrentValue == 20 && this.chkPerspectiveCorrection.Checked )
				preset = 3;
			else preset = 4;
			// Setting the index runs AlignmentPresetSelectedIndexChanged. Presets 0 to 3 apply the
			// same values they were matched on, and index 4 has no case, so the controls are left
			// untouched.
			this.cbxAlignmentPreset.SelectedIndex = preset;
		}
		
		/// <summary>
		/// Attached to both slider events, so the label and the preset combo follow the slider
		/// while it is dragged and after it is released.
		/// </summary>
		private void SldMaxShiftSliderValueChanged(object obj, SliderArgs args)
		{
			ShowMaxShiftSliderValue();
			SelectAlignmentPreset();
		}

		private void ShowMaxShiftSliderValue()
		{
			this.txtMaxShift.Text = string.Format("{0:F0}%", sldMaxShift.CurrentValue );
		}
		
		private void RawConversionOptionsExpandedChanged(object sender, EventArgs e)
		{
			DisclosureControl src = sender as DisclosureControl;
		}
		
		/// <summary>
		/// Grows or shrinks the form and the given panel by the height change of the disclosure
		/// control, then shifts down or up every top-level control that starts below that control.
		/// For example, with the control 30 pixels into a panel at 200, y is 230, so only controls
		/// starting below 230 move, and the panel itself grows instead.
		/// </summary>
		private void MoveControlsAfterDisclosureControlSizeChanged( DisclosureControl src, Panel panel )
		{
			// The change is positive when expanding and negative when collapsing. For example,
			// heights of 94 and 20 give +74 or -74.
			int dy = src.GetSize( src.Expanded ).Height - src.GetSize( !src.Expanded ).Height;
			
			this.Height += dy;
			panel.Height += dy;
			
			Control dialog = this.Controls[0];
			// Converts the control's top to form coordinates, accounting for one level of nesting
			// only.
			int y = src.Top + ( ( src.Parent != this ) ? src.Parent.Top : 0 );
			foreach( Control c in this.Controls )
				if( c.Top > y )
					c.Top += dy;
			
			// On older Windows versions the whole window is also invalidated after the move.
			if( RegistryAccess.IsXpOrLower )
				this.InvalidateWindow();
		}
	}
}
