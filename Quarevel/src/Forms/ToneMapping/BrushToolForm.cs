/*
 * Provides a tool window for a brush tool and a lasso tool, switched by a two-tab panel where tab
 * 0 is the brush and tab 1 is the lasso. Every slider, combo box and checkbox change goes through
 * FireBrushChangedEvent, which reads all controls of the visible tab and raises either
 * BrushChanged or LassoChanged with a full snapshot. Each slider has a text box mirror: slider
 * moves rewrite the text, and validated text is clamped and written back into the slider. Brush
 * settings, help expansion and the selected tab are read from RegistryAccess in the constructor
 * and written back when the window closes, which only hides it. The host calls Init with the image
 * colour mode, and it drives the selection buttons through SetControlsEnability.
 */
namespace Quarevel.Forms.ToneMapping
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using ZaltaNix;
	using ZaltaNix.Utils;
	using Quarevel.Misc;
	using Quarevel.Utils;

	public class BrushToolForm : QuarevelForm
	{
		private IContainer components;
		private KButton btnRemoveSelection;
		private KButton btnNewSelection;
		private RoundedPanel tabContainer;
		private Label lblBrushSize;
		private KCheckBox chkAutoMask;
		private KSlider sldBrushSize;
		private KSlider sldBrushSoftness;
		private TouchAwareTextBox txtBrushSoftnessValue;
		private Label lblBrushSoftness;
		private Label lblBrushOpacity;
		private KSlider sldBrushOpacity;
		private KButton btnUndo;
		private Label lblUndoStroke;
		private DisclosureControl dclHelp;
		private TouchAwareTextBox txtBrushSizeValue;
		private TouchAwareTextBox txtBrushOpacityValue;
		private RoundedPanel pnlHelp;
		private Label lblEditedSelection;
		private Label lblSelectionIdx;
		private KButton btnClearAllSelections;
		private WebBrowser wlblHelp;
		private PanelSwitcher tbcTabSelectionTool;
		private RoundedPanel tbpBrush;
		private RoundedPanel tbpLasso;
		private Label lblLassoType;
		private KComboBox cbxLassoMode;
		private KButton btnAttachToEdges;
		private Label lblEdgeDetectionOptions;
		private RoundedPanel pnlAttachToEdgesSettings;
		private KComboBox cbxContrast;
		private Label lblContrast;
		private Label lblDistance;
		private KSlider sldLassoDistance;
		private TouchAwareTextBox txtDistanceValue;
		private Label lblBrushShape;
		private KComboBox cbxBrushShape;
		private KSlider sldBrushSensitivity;
		private TouchAwareTextBox txtBrushSensitivityValue;
		private Label lblBrushSensitivity;
		private KSlider sldLassoSoftness;
		private Label lblLassoSoftness;
		private TouchAwareTextBox txtLassoSoftnessValue;

		/// <summary>
		/// Receives the complete brush settings each time any brush control changes while tab 0 is
		/// selected.
		/// </summary>
		public delegate void BrushChangedHandler(object sender, BrushArgs args);
		public event BrushChangedHandler BrushChanged;
		public delegate void LassoChangedHandler(object sender, LassoArgs args);
		public event LassoChangedHandler LassoChanged;
		/// <summary>
		/// Raised on every drag step of the distance slider with the truncated integer value, for
		/// example 30.7 gives 30; the release raises LassoChanged instead.
		/// </summary>
		public delegate void LassoDistanceChangingHandler(object sender, int value);
		public event LassoDistanceChangingHandler LassoDistanceChanging;
		public event EventHandler UndoSelection;
		public event EventHandler AddNewSelection;
		public event EventHandler ClearAllSelections;

		/// <summary>
		/// Lets SetControlsEnability re-invoke itself on the form's thread through Invoke.
		/// </summary>
		private delegate void SetControlsEnabilityHandler(bool newSelection, bool undo, bool clearAllSelections);

		/// <summary>
		/// One tooltip component shared by all controls that SetToolTips registers.
		/// </summary>
		private ToolTip tp = new ToolTip();
		/// <summary>
		/// Last colour mode given to Init, true until Init runs; it chooses the help pages and
		/// forces colour mode in BrushArgs.
		/// </summary>
		private bool prevColorMode = true;

		public BrushToolForm()
		{
			this.InitializeComponent();

			// Replaces the designer's 70×40 tab size with a DPI-scaled 70×20; at a ratio of 1.5
			// this gives 105×30.
			this.tbcTabSelectionTool.FixedTabSize = new Size((int)(70 * GraphicsUtils.DpiRatioX), (int)(20 * GraphicsUtils.DpiRatioX));

			this.tbcTabSelectionTool.SelectedIndexChanged += new EventHandler(this.SettingsTabChanged);
			
			this.SetToolTips(true);
			// Assigning the default as well as the current value gives the slider's double-click
			// reset a target of 50 instead of the designer's 0.
			this.sldBrushSize.CurrentValue = this.sldBrushSize.DefaultValue = 50;
			this.sldBrushSize.SliderValueChanging += new KSlider.SliderValueHandler(this.BrushSizeValueChanging);
			// One handler serves both drag steps and release, so the text box and listeners follow
			// every intermediate brush size.
			this.sldBrushSize.SliderValueChanged += new KSlider.SliderValueHandler(this.BrushSizeValueChanging);
			this.chkAutoMask.CheckedChanged += new EventHandler(this.AutoMaskCheckedChanged);
			this.sldBrushSoftness.CurrentValue = 0;
			this.sldBrushSoftness.SliderValueChanging += new KSlider.SliderValueHandler(this.SoftnessSliderValueChanging);
			this.sldBrushSoftness.SliderValueChanged += new KSlider.SliderValueHandler(this.SoftnessSliderValueChanging);

			this.sldBrushOpacity.DefaultValue = 100;
			this.sldBrushOpacity.SliderValueChanging += new KSlider.SliderValueHandler(this.OpacitySliderValueChanging);
			this.sldBrushOpacity.SliderValueChanged += new KSlider.SliderValueHandler(this.OpacitySliderValueChanging);

			// The designer limits this slider to 10–50, so 30 sits inside the range and is the
			// reset target.
			this.sldLassoDistance.CurrentValue = 30;
			this.sldLassoDistance.DefaultValue = 30;
			this.sldLassoDistance.SliderValueChanging += new KSlider.SliderValueHandler(this.LassoDistanceValueChanging);
			// Drag steps and release go to different handlers, so the full LassoChanged snapshot
			// goes out only on release.
			this.sldLassoDistance.SliderValueChanged += new KSlider.SliderValueHandler(this.LassoDistanceValueChanged);

			this.sldLassoSoftness.CurrentValue = 0;
			this.sldLassoSoftness.DefaultValue = 0;
			this.sldLassoSoftness.SliderValueChanging += new KSlider.SliderValueHandler(this.LassoSoftnessValueChanging);
			this.sldLassoSoftness.SliderValueChanged += new KSlider.SliderValueHandler(this.LassoSoftnessValueChanged);
			this.cbxLassoMode.SelectedIndexChanged += new EventHandler(this.LassoModeSelectedIndexChanged);
			// The handler is attached before the index is set, so this runs FireBrushChangedEvent;
			// nothing is raised because no one can subscribe inside the constructor.
			this.cbxLassoMode.SelectedIndex = 1;
			this.cbxContrast.SelectedIndexChanged +=new EventHandler(this.LassoContrastSelectedIndexChanged);
			this.cbxContrast.SelectedIndex = 1;
			
			this.cbxBrushShape.SelectedIndexChanged +=new EventHandler(this.BrushShapeSelectedIndexChanged);
			this.cbxBrushShape.SelectedIndex = 1;
			
			this.sldBrushSensitivity.CurrentValue = this.sldBrushSensitivity.DefaultValue = 50;
			this.sldBrushSensitivity.SliderValueChanging += new KSlider.SliderValueHandler(this.SensitivitySliderValueChanging);
			this.sldBrushSensitivity.SliderValueChanged += new KSlider.SliderValueHandler(this.SensitivitySliderValueChanging);

			this.SetDisclosureControlIcon();
			this.dclHelp.Expanded = false;

			// The label order has to match the tab pages, because IsBrushMode and IsLassoMode test
			// index 0 and 1.
			this.tbcTabSelectionTool.ButtonList = new List<string>(new string[] {LocalText.TextSelectionToolBrush, LocalText.TextSelectionToolLasso});

			// Runs after the defaults so stored values override them; the help expansion was reset
			// just before, so a stored expanded state grows the form through HelpExpandedChanged.
			this.ReadStickySettings();
			
			// Sensitivity controls are usable only while auto-mask is checked; this is set here so
			// it holds even when reading the stored value left the checkbox unchanged.
			this.lblBrushSensitivity.Enabled = this.txtBrushSensitivityValue.Enabled = this.sldBrushSensitivity.Enabled = this.chkAutoMask.Checked;
			// Text boxes are seeded only after the stored settings have moved the sliders.
			this.txtBrushSizeValue.Text = this.sldBrushSize.CurrentValue.ToString();
			this.txtBrushSoftnessValue.Text = this.sldBrushSoftness.CurrentValue.ToString();
			this.txtBrushOpacityValue.Text = this.sldBrushOpacity.CurrentValue.ToString();
			this.txtBrushSensitivityValue.Text = this.sldBrushSensitivity.CurrentValue.ToString();
			this.txtLassoSoftnessValue.Text = this.sldLassoSoftness.CurrentValue.ToString();
			
			// Validating first corrects the text in place, then Validated parses the corrected
			// text into the matching slider; Validating never cancels, so focus always leaves.
			this.txtBrushSizeValue.Validating += new CancelEventHandler(ValueValidating);
			this.txtBrushSizeValue.Validated += new EventHandler(ValueValidated);
			this.txtBrushSoftnessValue.Validating += new CancelEventHandler(ValueValidating);
			this.txtBrushSoftnessValue.Validated += new EventHandler(ValueValidated);
			this.txtBrushOpacityValue.Validating += new CancelEventHandler(ValueValidating);
			this.txtBrushOpacityValue.Validated += new EventHandler(ValueValidated);
			this.txtBrushSensitivityValue.Validating += new CancelEventHandler(ValueValidating);
			this.txtBrushSensitivityValue.Validated += new EventHandler(ValueValidated);
			this.txtDistanceValue.Validating += new CancelEventHandler(ValueValidating);
			this.txtDistanceValue.Validated += new EventHandler(ValueValidated);
			this.txtLassoSoftnessValue.Validating += new CancelEventHandler(ValueValidating);
			this.txtLassoSoftnessValue.Validated += new EventHandler(ValueValidated);
		}

		/// <summary>
		/// During a drag only the text follows; listeners hear about lasso softness on release.
		/// </summary>
		private void LassoSoftnessValueChanging(object obj, SliderArgs args)
		{
			this.txtLassoSoftnessValue.Text = this.sldLassoSoftness.CurrentValue.ToString();
		}

		/// <summary>
		/// On release the lasso snapshot goes out, but only if the lasso tab is the one selected.
		/// </summary>
		private void LassoSoftnessValueChanged(object obj, SliderArgs args)
		{
			this.txtLassoSoftnessValue.Text = this.sldLassoSoftness.CurrentValue.ToString();

			this.FireBrushChangedEvent();
		}

		private void LassoContrastSelectedIndexChanged(object sender, EventArgs e)
		{
			this.FireBrushChangedEvent();
		}

		/// <summary>
		/// The event kind follows the selected tab, not this control, so the raised args depend on
		/// which tab is showing.
		/// </summary>
		private void BrushShapeSelectedIndexChanged(object sender, EventArgs e)
		{
			this.FireBrushChangedEvent();
		}

		private void LassoModeSelectedIndexChanged(object sender, EventArgs e)
		{
			this.FireBrushChangedEvent();
		}

		private void LassoDistanceValueChanging(object obj, SliderArgs args)
		{
			this.txtDistanceValue.Text = this.sldLassoDistance.CurrentValue.ToString();
			if (this.LassoDistanceChanging != null)
			{
				this.LassoDistanceChanging(this, (int)this.sldLassoDistance.CurrentValue);
			}
		}

		private void LassoDistanceValueChanged(object obj, SliderArgs args)
		{
			this.txtDistanceValue.Text = this.sldLassoDistance.CurrentValue.ToString();

			this.FireBrushChangedEvent();
		}

		/// <summary>
		/// Switching tools relabels the undo caption, loads that tool's help page and sends the
		/// host the new tool's full settings.
		/// </summary>
		private void SettingsTabChanged(object sender, EventArgs e)
		{
			this.lblUndoStroke.Text = (this.tbcTabSelectionTool.SelectedIndex == 0) ? LocalText.TextUndoStroke : LocalText.TextUndoLasso;
			this.ShowHelp();
			this.FireBrushChangedEvent();
		}

		/// <summary>
		/// The icon is rebuilt because its image file is skin dependent; the help page is reloaded
		/// so SchemeHelper renders it in the new scheme.
		/// </summary>
		public override void SetDarkBackgroundScheme()
		{
			base.SetDarkBackgroundScheme();
			this.SetDisclosureControlIcon();
			this.dclHelp.RefreshImageIcon();
			this.pnlHelp.ControlType = ECustomControlType.BrushToolHelpBoxDarkTheme;
			this.ShowHelp();
		}

		/// <summary>
		/// Draws the skin's help image into a new DPI-scaled bitmap, for example 27×27 at a ratio
		/// of 1.5, and installs it as the disclosure icon that hides while the box is expanded.
		/// </summary>
		private void SetDisclosureControlIcon()
		{
			Size iconSize = new Size((int)(18 * GraphicsUtils.DpiRatioX), (int)(18 * GraphicsUtils.DpiRatioY));
			Bitmap iconBitmap = new Bitmap(iconSize.Width, iconSize.Height);
			using (Graphics gr = Graphics.FromImage(iconBitmap))
			{
				gr.DrawImage(
					ControlImages.GetImage(ControlImages.GetSkinDependentFileName("HelpIcon", true)),
					new Rectangle(Point.Empty, iconSize));
			}

			this.dclHelp.ShowIcon = true;
			this.dclHelp.ImageIcon = iconBitmap;
			this.dclHelp.HideButtonWhenExpanded = true;
		}

		public override void SetLightBackgroundScheme()
		{
			base.SetLightBackgroundScheme();

			this.SetDisclosureControlIcon();
			this.dclHelp.RefreshImageIcon();
			this.pnlHelp.ControlType = ECustomControlType.BrushToolHelpBox;
			this.ShowHelp();
		}

		/// <summary>
		/// Makes the visible tab page fill the container, if the switcher has a page list and the
		/// selected entry is not null.
		/// </summary>
		private void HandleTabContainerSizeChanged(object sender, EventArgs e)
		{
			if (this.tbcTabSelectionTool.TabPages != null)
			{
				Control currentTab = this.tbcTabSelectionTool.TabPages[this.tbcTabSelectionTool.SelectedIndex];
				if (currentTab != null)
				{
					currentTab.Size = this.tabContainer.Size;
				}
			}
		}

		/// <summary>
		/// Maps the sender to its slider; the brush size slider is the fallback for its own text
		/// box and for any unmatched sender.
		/// </summary>
		private void ValueValidating(object sender, CancelEventArgs e)
		{
			KSlider sld = this.sldBrushSize;
			
			if (sender == this.txtBrushSoftnessValue)
			{
				sld = this.sldBrushSoftness;
			}
			
			if (sender == this.txtBrushOpacityValue)
			{
				sld = this.sldBrushOpacity;
			}
			
			if (sender == this.txtBrushSensitivityValue)
			{
				sld = this.sldBrushSensitivity;
			}

			if (sender == this.txtDistanceValue)
			{
				sld = this.sldLassoDistance;
			}

			if (sender == this.txtLassoSoftnessValue)
			{
				sld = this.sldLassoSoftness;
			}

			try
			{
				// float.Parse follows the current culture; text that cannot be parsed goes to the
				// catch branch and resets to the slider default.
				float nValue = float.Parse(((TextBox)sender).Text);
				// Out-of-range numbers are clamped to the slider range: for brush size (1–100),
				// "150" becomes "100" and "0" becomes "1".
				if (nValue < sld.MinValue || nValue > sld.MaxValue)
				{
					if (nValue < sld.MinValue)
					{
						nValue = sld.MinValue;
					}
					else
					{
						nValue = sld.MaxValue;
					}

					((TextBox)sender).Text = nValue.ToString();
				}
			}
			catch (Exception)
			{
				// For example, "abc" in the brush size box becomes "50", the default set in the
				// constructor.
				float nValue = sld.DefaultValue;

				((TextBox)sender).Text = nValue.ToString();
			}
		}

		/// <summary>
		/// Runs after ValueValidating, so each parse sees text already made numeric and in range.
		/// </summary>
		private void ValueValidated(object sender, EventArgs e)
		{
			if (sender == this.txtBrushSizeValue)
			{
				this.sldBrushSize.SetValue(float.Parse(((TextBox)sender).Text));
			}
			
			if (sender == this.txtBrushSoftnessValue)
			{
				this.sldBrushSoftness.SetValue(float.Parse(((TextBox)sender).Text));
			}

			if (sender == this.txtBrushOpacityValue)
			{
				this.sldBrushOpacity.SetValue(float.Parse(((TextBox)sender).Text));
			}

			if (sender == this.txtBrushSensitivityValue)
			{
				this.sldBrushSensitivity.SetValue(float.Parse(((TextBox)sender).Text));
			}

			if (sender == this.txtDistanceValue)
			{
				this.sldLassoDistance.SetValue(float.Parse(((TextBox)sender).Text));
			}

			if (sender == this.txtLassoSoftnessValue)
			{
				this.sldLassoSoftness.SetValue(float.Parse(((TextBox)sender).Text));
			}
		}

		/// <summary>
		/// ShowAlways lets the tooltips show even when the tool window is not the active form.
		/// </summary>
		private void SetToolTips(bool currentSelection)
		{
			this.tp.ShowAlways = true;
			this.tp.SetToolTip(this.chkAutoMask, LocalText.TextTooltipBrushDetectEdges);
			
			this.tp.SetToolTip(this.btnUndo, LocalText.TextToolTipBrushUndoStroke);
			this.tp.SetToolTip(this.btnNewSelection, LocalText.TextToolTipBrushAddNewSelection);
			this.tp.SetToolTip(this.btnClearAllSelections, LocalText.TextTooltipBrushClearAllSelections);
		}

		private void SensitivitySliderValueChanging(object obj, SliderArgs args)
		{
			this.txtBrushSensitivityValue.Text = this.sldBrushSensitivity.CurrentValue.ToString();
			this.FireBrushChangedEvent();
		}

		private void OpacitySliderValueChanging(object obj, SliderArgs args)
		{
			this.txtBrushOpacityValue.Text = this.sldBrushOpacity.CurrentValue.ToString();
			this.FireBrushChangedEvent();
		}

		/// <summary>
		/// Chooses one of four help pages from the tool tab and the colour mode; any index other
		/// than 1 counts as the brush tool.
		/// </summary>
		private void ShowHelp()
		{
			if (IsLassoMode)
			{
				SchemeHelper.BrowseWithDarkSchemeColor(this.wlblHelp,
				MiscUtils.GetHelpPath(prevColorMode ? EHelpLink.HelpDialog_Selection_Lasso_Color : EHelpLink.HelpDialog_Selection_Lasso_Grayscale));
			}
			else
			{
				SchemeHelper.BrowseWithDarkSchemeColor(this.wlblHelp,
				MiscUtils.GetHelpPath(prevColorMode ? EHelpLink.HelpDialog_Selection_Brush_Color : EHelpLink.HelpDialog_Selection_Brush_Grayscale));
			}
			
		}

		/// <summary>
		/// In colour mode the opacity controls show and the brush shape combo hides; in grayscale
		/// it is the reverse.
		/// </summary>
		public void Init(bool isColorMode)
		{
			this.lblBrushOpacity.Visible = this.sldBrushOpacity.Visible = this.txtBrushOpacityValue.Visible = isColorMode;
			this.lblBrushShape.Visible = this.cbxBrushShape.Visible = !isColorMode;
			
			wlblHelp.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(HelpOpened);
			// Stored before firing, so the snapshot sent next already uses the new mode.
			prevColorMode = isColorMode;
			
			this.FireBrushChangedEvent();
		}

		private void HelpOpened(object sender, WebBrowserDocumentCompletedEventArgs e)
		{
		}

		/// <summary>
		/// Builds the snapshot from the controls' current values, so listeners never need earlier
		/// events to know the full state.
		/// </summary>
		private void FireBrushChangedEvent()
		{
			if(tbcTabSelectionTool.SelectedIndex == 0)
			{
				if (this.BrushChanged != null)
				{
					// Colour mode is forced when the image is in colour; in grayscale it follows
					// the shape combo, so index 0 gives false and index 1 gives true.
					bool bColorMode = prevColorMode || this.cbxBrushShape.SelectedIndex == 1;
				
					// Size is truncated to an integer and opacity turns from a percentage into a
					// fraction, so 75 becomes 0.75.
					BrushArgs args = new BrushArgs(
						(int)this.sldBrushSize.CurrentValue,
						bColorMode,
						this.sldBrushOpacity.CurrentValue * 0.01f,
						this.sldBrushSoftness.CurrentValue,
						this.sldBrushSensitivity.CurrentValue,
						this.chkAutoMask.Checked);

					this.BrushChanged(this, args);
				}
			}
			else
			{
				if (this.LassoChanged != null)
				{
					// Lasso mode and contrast are passed as raw combo indexes; softness (0–10) and
					// distance (10–50) are truncated to integers.
					LassoArgs args = new LassoArgs(
						this.cbxLassoMode.SelectedIndex,
						(int)this.sldLassoSoftness.CurrentValue,
						(int)this.sldLassoDistance.CurrentValue,
						this.cbxContrast.SelectedIndex
						);

					this.LassoChanged(this, args);
				}
			}
		}

		/// <summary>
		/// Each Fire helper checks for subscribers first, so clicks with no listener do nothing.
		/// </summary>
		private void FireUndoSelectionEvent()
		{
			if (this.UndoSelection != null)
			{
				this.UndoSelection(this, new EventArgs());
			}
		}

		private void FireAddNewSelectionEvent()
		{
			if (this.AddNewSelection != null)
			{
				this.AddNewSelection(this, new EventArgs());
			}
		}

		private void FireClearAllSelectionsEvent()
		{
			if (this.ClearAllSelections != null)
			{
				this.ClearAllSelections(this, new EventArgs());
			}
		}

		/// <summary>
		/// Only brush values, help expansion and the selected tab are restored; the lasso controls
		/// keep the constructor defaults. Setting the tab index can run SettingsTabChanged.
		/// </summary>
		private void ReadStickySettings()
		{
			this.chkAutoMask.Checked = RegistryAccess.BrushToolDetectEdges;
			this.sldBrushSize.CurrentValue = (float)RegistryAccess.BrushToolSize;
			this.sldBrushOpacity.CurrentValue = RegistryAccess.BrushToolOpacity;
			this.sldBrushSoftness.CurrentValue = RegistryAccess.BrushToolSoftness;
			this.sldBrushSensitivity.CurrentValue = RegistryAccess.BrushToolSensitivity;
			this.dclHelp.Expanded = RegistryAccess.BrushToolHelpExpanded;
			this.tbcTabSelectionTool.SelectedIndex = RegistryAccess.BrushToolSelectedToolIndex;
		}

		/// <summary>
		/// Mirrors ReadStickySettings; the brush size is stored as a truncated integer.
		/// </summary>
		private void SaveStickySettings()
		{
			RegistryAccess.BrushToolDetectEdges = this.chkAutoMask.Checked;
			RegistryAccess.BrushToolSize = (int)this.sldBrushSize.CurrentValue;
			RegistryAccess.BrushToolOpacity = this.sldBrushOpacity.CurrentValue;
			RegistryAccess.BrushToolHelpExpanded = this.dclHelp.Expanded;
			RegistryAccess.BrushToolSoftness = this.sldBrushSoftness.CurrentValue;
			RegistryAccess.BrushToolSensitivity = this.sldBrushSensitivity.CurrentValue;
			RegistryAccess.BrushToolSelectedToolIndex = this.tbcTabSelectionTool.SelectedIndex;
		}

		/// <summary>
		/// Keeps the sensitivity controls tied to auto-mask and sends the changed flag to
		/// listeners.
		/// </summary>
		private void AutoMaskCheckedChanged(object sender, EventArgs e)
		{
			this.lblBrushSensitivity.Enabled = this.txtBrushSensitivityValue.Enabled = this.sldBrushSensitivity.Enabled = this.chkAutoMask.Checked;
			
			this.FireBrushChangedEvent();
		}

		private void BrushSizeValueChanging(object obj, SliderArgs args)
		{
			this.txtBrushSizeValue.Text = this.sldBrushSize.CurrentValue.ToString();

			this.FireBrushChangedEvent();
		}

		private void SoftnessSliderValueChanging(object obj, SliderArgs args)
		{
			this.txtBrushSoftnessValue.Text = this.sldBrushSoftness.CurrentValue.ToString();
			
			this.FireBrushChangedEvent();
		}

		/// <summary>
		/// Saves settings after the base handling, then cancels the close so the same instance can
		/// be shown again with its state.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);

			this.SaveStickySettings();

			// Don't dispose the form so to be ready in case it opens again
			this.Visible = false;
			// Cancelling means closing never disposes the form; Dispose runs only when the owner
			// disposes it explicitly.
			e.Cancel = true;
		}

		/// <summary>
		/// Grows or shrinks the form by the help box's height difference between its two states; if
		/// GetSize gave heights 252 and 30, expanding adds 222 and collapsing removes 222.
		/// </summary>
		private void HelpExpandedChanged(object sender, EventArgs e)
		{
			DisclosureControl helpBox = (DisclosureControl)sender;
			int deltaHeight = helpBox.GetSize(helpBox.Expanded).Height - helpBox.GetSize(!helpBox.Expanded).Height;
			this.Height += deltaHeight;
		}

		private void UndoStrokeButtonClicked(object sender, EventArgs e)
		{
			this.FireUndoSelectionEvent();
		}

		/// <summary>
		/// The button stays disabled after the request until the host turns it on again through
		/// SetControlsEnability.
		/// </summary>
		private void AddNewSelectionClicked(object sender, EventArgs e)
		{
			this.FireAddNewSelectionEvent();

			this.btnNewSelection.Enabled = false;
		}

		/// <summary>
		/// Calls from other threads are marshalled with the blocking Invoke and the same arguments;
		/// the undo flag also enables the undo caption.
		/// </summary>
		public void SetControlsEnability(bool newSelection, bool undo, bool clearAllSelections)
		{
			if (this.InvokeRequired)
			{
				this.Invoke(new SetControlsEnabilityHandler(SetControlsEnability), new object[] {newSelection, undo, clearAllSelections});
			}
			else
			{
				this.btnNewSelection.Enabled = newSelection;
				this.btnUndo.Enabled = this.lblUndoStroke.Enabled = undo;
				this.btnClearAllSelections.Enabled = clearAllSelections;
			}
		}

		/// <summary>
		/// Values below 1 are shown as "1": for example, 0 or -3 show "1" and 4 shows "4".
		/// </summary>
		public void SetCurrentSelectionIndex(int selectionIdx)
		{
			this.lblSelectionIdx.Text = (selectionIdx < 1) ? "1" : selectionIdx.ToString();
		}

		/// <summary>
		/// Gives the host the help disclosure control itself, not a copy.
		/// </summary>
		public DisclosureControl HelpBox
		{
			get { return this.dclHelp; }
		}

		private void ClearAllSelectionsClicked(object sender, EventArgs e)
		{
			this.FireClearAllSelectionsEvent();
		}

		/// <summary>
		/// True only for tab 0; together with IsLassoMode it mirrors the choice made in
		/// FireBrushChangedEvent.
		/// </summary>
		public bool IsBrushMode
		{
			get
			{
				return this.tbcTabSelectionTool.SelectedIndex == 0;
			}
		}

		public bool IsLassoMode
		{
			get
			{
				return this.tbcTabSelectionTool.SelectedIndex == 1;
			}
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null)) 
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(BrushToolForm));
			this.tbcTabSelectionTool = new ZaltaNix.PanelSwitcher();
			this.tbpBrush = new ZaltaNix.RoundedPanel();
			this.sldBrushSize = new ZaltaNix.KSlider();
			this.lblBrushShape = new System.Windows.Forms.Label();
			this.sldBrushSensitivity = new ZaltaNix.KSlider();
			this.txtBrushSensitivityValue = new ZaltaNix.TouchAwareTextBox();
			this.lblBrushSensitivity = new System.Windows.Forms.Label();
			this.cbxBrushShape = new ZaltaNix.KComboBox();
			this.sldBrushOpacity = new ZaltaNix.KSlider();
			this.sldBrushSoftness = new ZaltaNix.KSlider();
			this.lblSelectionIdx = new System.Windows.Forms.Label();
			this.lblEditedSelection = new System.Windows.Forms.Label();
			this.txtBrushOpacityValue = new ZaltaNix.TouchAwareTextBox();
			this.txtBrushSizeValue = new ZaltaNix.TouchAwareTextBox();
			this.lblBrushOpacity = new System.Windows.Forms.Label();
			this.txtBrushSoftnessValue = new ZaltaNix.TouchAwareTextBox();
			this.lblBrushSoftness = new System.Windows.Forms.Label();
			this.btnRemoveSelection = new ZaltaNix.KButton();
			this.lblBrushSize = new System.Windows.Forms.Label();
			this.chkAutoMask = new ZaltaNix.KCheckBox();
			this.tbpLasso = new ZaltaNix.RoundedPanel();
			this.sldLassoSoftness = new ZaltaNix.KSlider();
			this.lblLassoSoftness = new System.Windows.Forms.Label();
			this.txtLassoSoftnessValue = new ZaltaNix.TouchAwareTextBox();
			this.pnlAttachToEdgesSettings = new ZaltaNix.RoundedPanel();
			this.cbxContrast = new ZaltaNix.KComboBox();
			this.sldLassoDistance = new ZaltaNix.KSlider();
			this.lblDistance = new System.Windows.Forms.Label();
			this.lblContrast = new System.Windows.Forms.Label();
			this.txtDistanceValue = new ZaltaNix.TouchAwareTextBox();
			this.lblEdgeDetectionOptions = new System.Windows.Forms.Label();
			this.btnAttachToEdges = new ZaltaNix.KButton();
			this.cbxLassoMode = new ZaltaNix.KComboBox();
			this.lblLassoType = new System.Windows.Forms.Label();
			this.btnClearAllSelections = new ZaltaNix.KButton();
			this.lblUndoStroke = new System.Windows.Forms.Label();
			this.btnUndo = new ZaltaNix.KButton();
			this.btnNewSelection = new ZaltaNix.KButton();
			this.dclHelp = new ZaltaNix.DisclosureControl();
			this.pnlHelp = new ZaltaNix.RoundedPanel();
			this.wlblHelp = new System.Windows.Forms.WebBrowser();
			this.tabContainer = new ZaltaNix.RoundedPanel();
			this.tbpBrush.SuspendLayout();
			this.tbpLasso.SuspendLayout();
			this.pnlAttachToEdgesSettings.SuspendLayout();
			this.dclHelp.SuspendLayout();
			this.pnlHelp.SuspendLayout();
			this.tabContainer.SuspendLayout();
			this.SuspendLayout();
			// 
			// tbcTabSelectionTool
			// 
			this.tbcTabSelectionTool.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
			this.tbcTabSelectionTool.ButtonIcons = null;
			this.tbcTabSelectionTool.ButtonList = ((System.Collections.Generic.List<string>)(componentResourceManager.GetObject("tbcTabSelectionTool.ButtonList")));
			this.tbcTabSelectionTool.CenterTabs = true;
			this.tbcTabSelectionTool.FixedTabSize = new System.Drawing.Size(70, 40);
			componentResourceManager.ApplyResources(this.tbcTabSelectionTool, "tbcTabSelectionTool");
			this.tbcTabSelectionTool.IconLocation = new System.Drawing.Point(28, 5);
			this.tbcTabSelectionTool.IconSize = new System.Drawing.Size(15, 15);
			this.tbcTabSelectionTool.IsVertical = true;
			this.tbcTabSelectionTool.Name = "tbcTabSelectionTool";
			this.tbcTabSelectionTool.SelectedIndex = 0;
			this.tbcTabSelectionTool.TabPages.Add(this.tbpBrush);
			this.tbcTabSelectionTool.TabPages.Add(this.tbpLasso);
			this.tbcTabSelectionTool.TabSpacing = new System.Drawing.Size(0, 8);
			this.tbcTabSelectionTool.TwoRows = true;
			this.tbcTabSelectionTool.UseFixedTabSize = true;
			// 
			// tbpBrush
			// 
			this.tbpBrush.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
			this.tbpBrush.Controls.Add(this.sldBrushSize);
			this.tbpBrush.Controls.Add(this.lblBrushShape);
			this.tbpBrush.Controls.Add(this.sldBrushSensitivity);
			this.tbpBrush.Controls.Add(this.txtBrushSensitivityValue);
			this.tbpBrush.Controls.Add(this.lblBrushSensitivity);
			this.tbpBrush.Controls.Add(this.cbxBrushShape);
			this.tbpBrush.Controls.Add(this.sldBrushOpacity);
			this.tbpBrush.Controls.Add(this.sldBrushSoftness);
			this.tbpBrush.Controls.Add(this.lblSelectionIdx);
			this.tbpBrush.Controls.Add(this.lblEditedSelection);
			this.tbpBrush.Controls.Add(this.txtBrushOpacityValue);
			this.tbpBrush.Controls.Add(this.txtBrushSizeValue);
			this.tbpBrush.Controls.Add(this.lblBrushOpacity);
			this.tbpBrush.Controls.Add(this.txtBrushSoftnessValue);
			this.tbpBrush.Controls.Add(this.lblBrushSoftness);
			this.tbpBrush.Controls.Add(this.btnRemoveSelection);
			this.tbpBrush.Controls.Add(this.lblBrushSize);
			this.tbpBrush.Controls.Add(this.chkAutoMask);
			this.tbpBrush.ControlType = Quarevel.Misc.ECustomControlType.BrushToolHelpBoxDarkTheme;
			componentResourceManager.ApplyResources(this.tbpBrush, "tbpBrush");
			this.tbpBrush.Name = "tbpBrush";
			// 
			// sldBrushSize
			// 
			this.sldBrushSize.BackColor = System.Drawing.Color.Transparent;
			this.sldBrushSize.BigValue = 20;
			this.sldBrushSize.CurrentValue = 0.4F;
			this.sldBrushSize.DefaultValue = 0;
			this.sldBrushSize.DisableForSmoothing = true;
			this.sldBrushSize.DoubleClickResetsValue = true;
			this.sldBrushSize.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(33)))), ((int)(((byte)(33)))));
			componentResourceManager.ApplyResources(this.sldBrushSize, "sldBrushSize");
			this.sldBrushSize.MaxValue = 100;
			this.sldBrushSize.MinValue = 1;
			this.sldBrushSize.Name = "sldBrushSize";
			this.sldBrushSize.RealTime = false;
			this.sldBrushSize.ShowScale = true;
			this.sldBrushSize.ShowText = false;
			this.sldBrushSize.ShowValueAsFloat = false;
			this.sldBrushSize.SliderSize = ZaltaNix.KSlider.ESliderSize.Size50x7;
			this.sldBrushSize.SmallValue = 1;
			this.sldBrushSize.SpacingBetweenTextAndSlider = 4;
			this.sldBrushSize.TabStop = false;
			this.sldBrushSize.TextBoxValueBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
			this.sldBrushSize.TextHeight = 15;
			// 
			// lblBrushShape
			// 
			componentResourceManager.ApplyResources(this.lblBrushShape, "lblBrushShape");
			this.lblBrushShape.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(33)))), ((int)(((byte)(33)))));
			this.lblBrushShape.Name = "lblBrushShape";
			// 
			// sldBrushSensitivity
			// 
			this.sldBrushSensitivity.BackColor = System.Drawing.Color.Transparent;
			this.sldBrushSensitivity.BigValue = 10;
			this.sldBrushSensitivity.CurrentValue = 0F;
			this.sldBrushSensitivity.Cursor = System.Windows.Forms.Cursors.Default;
			this.sldBrushSensitivity.DefaultValue = 0;
			this.sldBrushSensitivity.DisableForSmoothing = true;
			this.sldBrushSensitivity.DoubleClickResetsValue = true;
			this.sldBrushSensitivity.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(33)))), ((int)(((byte)(33)))));
			componentResourceManager.ApplyResources(this.sldBrushSensitivity, "sldBrushSensitivity");
			this.sldBrushSensitivity.MaxValue = 100;
			this.sldBrushSensitivity.MinValue = 0;
			this.sldBrushSensitivity.Name = "sldBrushSensitivity";
			this.sldBrushSensitivity.RealTime = false;
			this.sldBrushSensitivity.ShowScale = true;
			this.sldBrushSensitivity.ShowText = false;
			this.sldBrushSensitivity.ShowValueAsFloat = false;
			this.sldBrushSensitivity.SliderSize = ZaltaNix.KSlider.ESliderSize.Size50x7;
			this.sldBrushSensitivity.SmallValue = 1;
			this.sldBrushSensitivity.SpacingBetweenTextAndSlider = 4;
			this.sldBrushSensitivity.TabStop = false;
			this.sldBrushSensitivity.TextBoxValueBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
			this.sldBrushSensitivity.TextHeight = 15;
			// 
			// txtBrushSensitivityValue
			// 
			this.txtBrushSensitivityValue.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
			this.txtBrushSensitivityValue.BorderStyle = System.Windows.Forms.BorderStyle.None;
			componentResourceManager.ApplyResources(this.txtBrushSensitivityValue, "txtBrushSensitivityValue");
			this.txtBrushSensitivityValue.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(33)))), ((int)(((byte)(33)))));
			this.txtBrushSensitivityValue.Name = "txtBrushSensitivityValue";
			// 
			// lblBrushSensitivity
			// 
			componentResourceManager.ApplyResources(this.lblBrushSensitivity, "lblBrushSensitivity");
			this.lblBrushSensitivity.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(33)))), ((int)(((byte)(33)))));
			this.lblBrushSensitivity.Name = "lblBrushSensitivity";
			// 
			// cbxBrushShape
			// 
			this.cbxBrushShape.BackColor = System.Drawing.Color.Transparent;
			this.cbxBrushShape.CustomControlSize = Quarevel.Misc.ECustomControlSize.None;
			this.cbxBrushShape.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.cbxBrushShape.DropDownHeight = 200;
			this.cbxBrushShape.DropDownItemHeight = 24;
			this.cbxBrushShape.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			componentResourceManager.ApplyResources(this.cbxBrushShape, "cbxBrushShape");
			this.cbxBrushShape.FormattingEnabled = true;
			this.cbxBrushShape.Items.AddRange(new object[] {
            componentResourceManager.GetString("cbxBrushShape.Items"),
            componentResourceManager.GetString("cbxBrushShape.Items1")});
			this.cbxBrushShape.ItemsCanBeChecked = true;
			this.cbxBrushShape.Name = "cbxBrushShape";
			this.cbxBrushShape.TabStop = false;
			// 
			// sldBrushOpacity
			// 
			this.sldBrushOpacity.BackColor = System.Drawing.Color.Transparent;
			this.sldBrushOpacity.BigValue = 10;
			this.sldBrushOpacity.CurrentValue = 0.4F;
			this.sldBrushOpacity.DefaultValue = 0;
			this.sldBrushOpacity.DisableForSmoothing = true;
			this.sldBrushOpacity.DoubleClickResetsValue = true;
			this.sldBrushOpacity.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(33)))), ((int)(((byte)(33)))));
			componentResourceManager.ApplyResources(this.sldBrushOpacity, "sldBrushOpacity");
			this.sldBrushOpacity.MaxValue = 100;
			this.sldBrushOpacity.MinValue = 0;
			this.sldBrushOpacity.Name = "sldBrushOpacity";
			this.sldBrushOpacity.RealTime = false;
			this.sldBrushOpacity.ShowScale = true;
			this.sldBrushOpacity.ShowText = false;
			this.sldBrushOpacity.ShowValueAsFloat = false;
			this.sldBrushOpacity.SliderSize = ZaltaNix.KSlider.ESliderSize.Size50x7;
			this.sldBrushOpacity.SmallValue = 1;
			this.sldBrushOpacity.SpacingBetweenTextAndSlider = 4;
			this.sldBrushOpacity.TabStop = false;
			this.sldBrushOpacity.TextBoxValueBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
			this.sldBrushOpacity.TextHeight = 15;
			// 
			// sldBrushSoftness
			// 
			this.sldBrushSoftness.BackColor = System.Drawing.Color.Transparent;
			this.sldBrushSoftness.BigValue = 10;
			this.sldBrushSoftness.CurrentValue = 0F;
			this.sldBrushSoftness.Cursor = System.Windows.Forms.Cursors.Default;
			this.sldBrushSoftness.DefaultValue = 0;
			this.sldBrushSoftness.DisableForSmoothing = true;
			this.sldBrushSoftness.DoubleClickResetsValue = true;
			this.sldBrushSoftness.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(33)))), ((int)(((byte)(33)))));
			componentResourceManager.ApplyResources(this.sldBrushSoftness, "sldBrushSoftness");
			this.sldBrushSoftness.MaxValue = 100;
			this.sldBrushSoftness.MinValue = 0;
			this.sldBrushSoftness.Name = "sldBrushSoftness";
			this.sldBrushSoftness.RealTime = false;
			this.sldBrushSoftness.ShowScale = true;
			this.sldBrushSoftness.ShowText = false;
			this.sldBrushSoftness.ShowValueAsFloat = false;
			this.sldBrushSoftness.SliderSize = ZaltaNix.KSlider.ESliderSize.Size50x7;
			this.sldBrushSoftness.SmallValue = 1;
			this.sldBrushSoftness.SpacingBetweenTextAndSlider = 4;
			this.sldBrushSoftness.TabStop = false;
			this.sldBrushSoftness.TextBoxValueBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
			this.sldBrushSoftness.TextHeight = 15;
			// 
			// lblSelectionIdx
			// 
			componentResourceManager.ApplyResources(this.lblSelectionIdx, "lblSelectionIdx");
			this.lblSelectionIdx.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(18)))), ((int)(((byte)(94)))), ((int)(((byte)(227)))));
			this.lblSelectionIdx.Name = "lblSelectionIdx";
			// 
			// lblEditedSelection
			// 
			componentResourceManager.ApplyResources(this.lblEditedSelection, "lblEditedSelection");
			this.lblEditedSelection.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(33)))), ((int)(((byte)(33)))));
			this.lblEditedSelection.Name = "lblEditedSelection";
			// 
			// txtBrushOpacityValue
			// 
			this.txtBrushOpacityValue.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
			this.txtBrushOpacityValue.BorderStyle = System.Windows.Forms.BorderStyle.None;
			componentResourceManager.ApplyResources(this.txtBrushOpacityValue, "txtBrushOpacityValue");
			this.txtBrushOpacityValue.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(33)))), ((int)(((byte)(33)))));
			this.txtBrushOpacityValue.Name = "txtBrushOpacityValue";
			// 
			// txtBrushSizeValue
			// 
			this.txtBrushSizeValue.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
			this.txtBrushSizeValue.BorderStyle = System.Windows.Forms.BorderStyle.None;
			componentResourceManager.ApplyResources(this.txtBrushSizeValue, "txtBrushSizeValue");
			this.txtBrushSizeValue.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(33)))), ((int)(((byte)(33)))));
			this.txtBrushSizeValue.Name = "txtBrushSizeValue";
			// 
			// lblBrushOpacity
			// 
			componentResourceManager.ApplyResources(this.lblBrushOpacity, "lblBrushOpacity");
			this.lblBrushOpacity.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(33)))), ((int)(((byte)(33)))));
			this.lblBrushOpacity.Name = "lblBrushOpacity";
			// 
			// txtBrushSoftnessValue
			// 
			this.txtBrushSoftnessValue.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
			this.txtBrushSoftnessValue.BorderStyle = System.Windows.Forms.BorderStyle.None;
			componentResourceManager.ApplyResources(this.txtBrushSoftnessValue, "txtBrushSoftnessValue");
			this.txtBrushSoftnessValue.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(33)))), ((int)(((byte)(33)))));
			this.txtBrushSoftnessValue.Name = "txtBrushSoftnessValue";
			// 
			// lblBrushSoftness
			// 
			componentResourceManager.ApplyResources(this.lblBrushSoftness, "lblBrushSoftness");
			this.lblBrushSoftness.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(33)))), ((int)(((byte)(33)))));
			this.lblBrushSoftness.Name = "lblBrushSoftness";
			// 
			// btnRemoveSelection
			// 
			this.btnRemoveSelection.ControlType = Quarevel.Misc.ECustomControlType.None;
			componentResourceManager.ApplyResources(this.btnRemoveSelection, "btnRemoveSelection");
			this.btnRemoveSelection.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(33)))), ((int)(((byte)(33)))));
			this.btnRemoveSelection.Icon = null;
			this.btnRemoveSelection.IsExpanded = false;
			this.btnRemoveSelection.IsFlatButton = false;
			this.btnRemoveSelection.IsPushButton = false;
			this.btnRemoveSelection.IsSelectePushButton = true;
			this.btnRemoveSelection.IsToggleButton = false;
			this.btnRemoveSelection.IsToggled = false;
			this.btnRemoveSelection.Name = "btnRemoveSelection";
			this.btnRemoveSelection.PushButtonFace = null;
			this.btnRemoveSelection.TabStop = false;
			// 
			// lblBrushSize
			// 
			componentResourceManager.ApplyResources(this.lblBrushSize, "lblBrushSize");
			this.lblBrushSize.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(33)))), ((int)(((byte)(33)))));
			this.lblBrushSize.Name = "lblBrushSize";
			// 
			// chkAutoMask
			// 
			this.chkAutoMask.BackColor = System.Drawing.Color.Transparent;
			this.chkAutoMask.Checked = true;
			this.chkAutoMask.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkAutoMask.CustomControlSize = Quarevel.Misc.ECustomControlSize.None;
			componentResourceManager.ApplyResources(this.chkAutoMask, "chkAutoMask");
			this.chkAutoMask.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(33)))), ((int)(((byte)(33)))));
			this.chkAutoMask.Name = "chkAutoMask";
			this.chkAutoMask.TabStop = false;
			this.chkAutoMask.UseVisualStyleBackColor = false;
			// 
			// tbpLasso
			// 
			this.tbpLasso.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
			this.tbpLasso.Controls.Add(this.sldLassoSoftness);
			this.tbpLasso.Controls.Add(this.lblLassoSoftness);
			this.tbpLasso.Controls.Add(this.txtLassoSoftnessValue);
			this.tbpLasso.Controls.Add(this.pnlAttachToEdgesSettings);
			this.tbpLasso.Controls.Add(this.lblEdgeDetectionOptions);
			this.tbpLasso.Controls.Add(this.btnAttachToEdges);
			this.tbpLasso.Controls.Add(this.cbxLassoMode);
			this.tbpLasso.Controls.Add(this.lblLassoType);
			this.tbpLasso.ControlType = Quarevel.Misc.ECustomControlType.BrushToolHelpBoxDarkTheme;
			componentResourceManager.ApplyResources(this.tbpLasso, "tbpLasso");
			this.tbpLasso.Name = "tbpLasso";
			// 
			// sldLassoSoftness
			// 
			this.sldLassoSoftness.BackColor = System.Drawing.Color.Transparent;
			this.sldLassoSoftness.BigValue = 2;
			this.sldLassoSoftness.CurrentValue = 0.4F;
			this.sldLassoSoftness.DefaultValue = 0;
			this.sldLassoSoftness.DisableForSmoothing = true;
			this.sldLassoSoftness.DoubleClickResetsValue = true;
			this.sldLassoSoftness.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(33)))), ((int)(((byte)(33)))));
			componentResourceManager.ApplyResources(this.sldLassoSoftness, "sldLassoSoftness");
			this.sldLassoSoftness.MaxValue = 10;
			this.sldLassoSoftness.MinValue = 0;
			this.sldLassoSoftness.Name = "sldLassoSoftness";
			this.sldLassoSoftness.RealTime = false;
			this.sldLassoSoftness.ShowScale = true;
			this.sldLassoSoftness.ShowText = false;
			this.sldLassoSoftness.ShowValueAsFloat = false;
			this.sldLassoSoftness.SliderSize = ZaltaNix.KSlider.ESliderSize.Size50x7;
			this.sldLassoSoftness.SmallValue = 1;
			this.sldLassoSoftness.SpacingBetweenTextAndSlider = 4;
			this.sldLassoSoftness.TabStop = false;
			this.sldLassoSoftness.TextBoxValueBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
			this.sldLassoSoftness.TextHeight = 15;
			// 
			// lblLassoSoftness
			// 
			componentResourceManager.ApplyResources(this.lblLassoSoftness, "lblLassoSoftness");
			this.lblLassoSoftness.Name = "lblLassoSoftness";
			// 
			// txtLassoSoftnessValue
			// 
			this.txtLassoSoftnessValue.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
			this.txtLassoSoftnessValue.BorderStyle = System.Windows.Forms.BorderStyle.None;
			componentResourceManager.ApplyResources(this.txtLassoSoftnessValue, "txtLassoSoftnessValue");
			this.txtLassoSoftnessValue.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(33)))), ((int)(((byte)(33)))));
			this.txtLassoSoftnessValue.Name = "txtLassoSoftnessValue";
			// 
			// pnlAttachToEdgesSettings
			// 
			this.pnlAttachToEdgesSettings.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
			this.pnlAttachToEdgesSettings.Controls.Add(this.cbxContrast);
			this.pnlAttachToEdgesSettings.Controls.Add(this.sldLassoDistance);
			this.pnlAttachToEdgesSettings.Controls.Add(this.lblDistance);
			this.pnlAttachToEdgesSettings.Controls.Add(this.lblContrast);
			this.pnlAttachToEdgesSettings.Controls.Add(this.txtDistanceValue);
			this.pnlAttachToEdgesSettings.ControlType = Quarevel.Misc.ECustomControlType.LassoAdjustmentPanel;
			componentResourceManager.ApplyResources(this.pnlAttachToEdgesSettings, "pnlAttachToEdgesSettings");
			this.pnlAttachToEdgesSettings.Name = "pnlAttachToEdgesSettings";
			// 
			// cbxContrast
			// 
			this.cbxContrast.BackColor = System.Drawing.Color.Transparent;
			this.cbxContrast.CustomControlSize = Quarevel.Misc.ECustomControlSize.None;
			this.cbxContrast.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.cbxContrast.DropDownHeight = 200;
			this.cbxContrast.DropDownItemHeight = 24;
			this.cbxContrast.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			componentResourceManager.ApplyResources(this.cbxContrast, "cbxContrast");
			this.cbxContrast.FormattingEnabled = true;
			this.cbxContrast.Items.AddRange(new object[] {
            componentResourceManager.GetString("cbxContrast.Items"),
            componentResourceManager.GetString("cbxContrast.Items1"),
            componentResourceManager.GetString("cbxContrast.Items2")});
			this.cbxContrast.ItemsCanBeChecked = true;
			this.cbxContrast.Name = "cbxContrast";
			this.cbxContrast.TabStop = false;
			// 
			// sldLassoDistance
			// 
			this.sldLassoDistance.BackColor = System.Drawing.Color.Transparent;
			this.sldLassoDistance.BigValue = 10;
			this.sldLassoDistance.CurrentValue = 0.4F;
			this.sldLassoDistance.DefaultValue = 0;
			this.sldLassoDistance.DisableForSmoothing = true;
			this.sldLassoDistance.DoubleClickResetsValue = true;
			this.sldLassoDistance.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(33)))), ((int)(((byte)(33)))));
			componentResourceManager.ApplyResources(this.sldLassoDistance, "sldLassoDistance");
			this.sldLassoDistance.MaxValue = 50;
			this.sldLassoDistance.MinValue = 10;
			this.sldLassoDistance.Name = "sldLassoDistance";
			this.sldLassoDistance.RealTime = false;
			this.sldLassoDistance.ShowScale = true;
			this.sldLassoDistance.ShowText = false;
			this.sldLassoDistance.ShowValueAsFloat = false;
			this.sldLassoDistance.SliderSize = ZaltaNix.KSlider.ESliderSize.Size50x7;
			this.sldLassoDistance.SmallValue = 1;
			this.sldLassoDistance.SpacingBetweenTextAndSlider = 4;
			this.sldLassoDistance.TabStop = false;
			this.sldLassoDistance.TextBoxValueBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
			this.sldLassoDistance.TextHeight = 15;
			// 
			// lblDistance
			// 
			componentResourceManager.ApplyResources(this.lblDistance, "lblDistance");
			this.lblDistance.Name = "lblDistance";
			// 
			// lblContrast
			// 
			componentResourceManager.ApplyResources(this.lblContrast, "lblContrast");
			this.lblContrast.Name = "lblContrast";
			// 
			// txtDistanceValue
			// 
			this.txtDistanceValue.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
			this.txtDistanceValue.BorderStyle = System.Windows.Forms.BorderStyle.None;
			componentResourceManager.ApplyResources(this.txtDistanceValue, "txtDistanceValue");
			this.txtDistanceValue.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(33)))), ((int)(((byte)(33)))));
			this.txtDistanceValue.Name = "txtDistanceValue";
			// 
			// lblEdgeDetectionOptions
			// 
			componentResourceManager.ApplyResources(this.lblEdgeDetectionOptions, "lblEdgeDetectionOptions");
			this.lblEdgeDetectionOptions.Name = "lblEdgeDetectionOptions";
			// 
			// btnAttachToEdges
			// 
			this.btnAttachToEdges.ControlType = Quarevel.Misc.ECustomControlType.None;
			this.btnAttachToEdges.Icon = null;
			componentResourceManager.ApplyResources(this.btnAttachToEdges, "btnAttachToEdges");
			this.btnAttachToEdges.IsExpanded = false;
			this.btnAttachToEdges.IsFlatButton = false;
			this.btnAttachToEdges.IsPushButton = false;
			this.btnAttachToEdges.IsSelectePushButton = true;
			this.btnAttachToEdges.IsToggleButton = true;
			this.btnAttachToEdges.IsToggled = false;
			this.btnAttachToEdges.Name = "btnAttachToEdges";
			this.btnAttachToEdges.PushButtonFace = null;
			this.btnAttachToEdges.TabStop = false;
			this.btnAttachToEdges.UseVisualStyleBackColor = true;
			// 
			// cbxLassoMode
			// 
			this.cbxLassoMode.BackColor = System.Drawing.Color.Transparent;
			this.cbxLassoMode.CustomControlSize = Quarevel.Misc.ECustomControlSize.None;
			this.cbxLassoMode.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.cbxLassoMode.DropDownHeight = 200;
			this.cbxLassoMode.DropDownItemHeight = 24;
			this.cbxLassoMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			componentResourceManager.ApplyResources(this.cbxLassoMode, "cbxLassoMode");
			this.cbxLassoMode.FormattingEnabled = true;
			this.cbxLassoMode.Items.AddRange(new object[] {
            componentResourceManager.GetString("cbxLassoMode.Items"),
            componentResourceManager.GetString("cbxLassoMode.Items1")});
			this.cbxLassoMode.ItemsCanBeChecked = true;
			this.cbxLassoMode.Name = "cbxLassoMode";
			this.cbxLassoMode.TabStop = false;
			// 
			// lblLassoType
			// 
			componentResourceManager.ApplyResources(this.lblLassoType, "lblLassoType");
			this.lblLassoType.Name = "lblLassoType";
			// 
			// btnClearAllSelections
			// 
			this.btnClearAllSelections.ControlType = Quarevel.Misc.ECustomControlType.None;
			componentResourceManager.ApplyResources(this.btnClearAllSelections, "btnClearAllSelections");
			this.btnClearAllSelections.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(33)))), ((int)(((byte)(33)))));
			this.btnClearAllSelections.Icon = null;
			this.btnClearAllSelections.IsExpanded = false;
			this.btnClearAllSelections.IsFlatButton = false;
			this.btnClearAllSelections.IsPushButton = false;
			this.btnClearAllSelections.IsSelectePushButton = true;
			this.btnClearAllSelections.IsToggleButton = false;
			this.btnClearAllSelections.IsToggled = false;
			this.btnClearAllSelections.Name = "btnClearAllSelections";
			this.btnClearAllSelections.PushButtonFace = null;
			this.btnClearAllSelections.TabStop = false;
			this.btnClearAllSelections.Click += new System.EventHandler(this.ClearAllSelectionsClicked);
			// 
			// lblUndoStroke
			// 
			componentResourceManager.ApplyResources(this.lblUndoStroke, "lblUndoStroke");
			this.lblUndoStroke.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(33)))), ((int)(((byte)(33)))));
			this.lblUndoStroke.Name = "lblUndoStroke";
			// 
			// btnUndo
			// 
			this.btnUndo.ControlType = Quarevel.Misc.ECustomControlType.DarkThemeStandardButton;
			componentResourceManager.ApplyResources(this.btnUndo, "btnUndo");
			this.btnUndo.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(33)))), ((int)(((byte)(33)))));
			this.btnUndo.Icon = null;
			this.btnUndo.IsExpanded = false;
			this.btnUndo.IsFlatButton = false;
			this.btnUndo.IsPushButton = false;
			this.btnUndo.IsSelectePushButton = true;
			this.btnUndo.IsToggleButton = false;
			this.btnUndo.IsToggled = false;
			this.btnUndo.Name = "btnUndo";
			this.btnUndo.PushButtonFace = null;
			this.btnUndo.TabStop = false;
			this.btnUndo.Click += new System.EventHandler(this.UndoStrokeButtonClicked);
			// 
			// btnNewSelection
			// 
			this.btnNewSelection.ControlType = Quarevel.Misc.ECustomControlType.None;
			componentResourceManager.ApplyResources(this.btnNewSelection, "btnNewSelection");
			this.btnNewSelection.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(33)))), ((int)(((byte)(33)))));
			this.btnNewSelection.Icon = null;
			this.btnNewSelection.IsExpanded = false;
			this.btnNewSelection.IsFlatButton = false;
			this.btnNewSelection.IsPushButton = false;
			this.btnNewSelection.IsSelectePushButton = true;
			this.btnNewSelection.IsToggleButton = false;
			this.btnNewSelection.IsToggled = false;
			this.btnNewSelection.Name = "btnNewSelection";
			this.btnNewSelection.PushButtonFace = null;
			this.btnNewSelection.TabStop = false;
			this.btnNewSelection.Click += new System.EventHandler(this.AddNewSelectionClicked);
			// 
			// dclHelp
			// 
			this.dclHelp.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
			this.dclHelp.ButtonForeColor = System.Drawing.Color.White;
			componentResourceManager.ApplyResources(this.dclHelp, "dclHelp");
			this.dclHelp.Controls.Add(this.pnlHelp);
			this.dclHelp.ControlType = Quarevel.Misc.ECustomControlType.BrushToolDisclosure;
			this.dclHelp.ForeColor = System.Drawing.Color.White;
			this.dclHelp.IconAlwaysVisible = true;
			this.dclHelp.IconLeftMargin = 8;
			this.dclHelp.ImageIcon = null;
			this.dclHelp.IsExpandable = true;
			this.dclHelp.Name = "dclHelp";
			this.dclHelp.ShowIcon = false;
			this.dclHelp.SizeOriginal = new System.Drawing.Size(304, 252);
			this.dclHelp.TabStop = false;
			this.dclHelp.UseBackgroundImage = true;
			this.dclHelp.ExpandedChanged += new System.EventHandler(this.HelpExpandedChanged);
			// 
			// pnlHelp
			// 
			this.pnlHelp.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
			this.pnlHelp.Controls.Add(this.wlblHelp);
			this.pnlHelp.ControlType = Quarevel.Misc.ECustomControlType.BrushToolHelpBox;
			this.pnlHelp.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(33)))), ((int)(((byte)(33)))));
			componentResourceManager.ApplyResources(this.pnlHelp, "pnlHelp");
			this.pnlHelp.Name = "pnlHelp";
			// 
			// wlblHelp
			// 
			this.wlblHelp.AllowWebBrowserDrop = false;
			this.wlblHelp.IsWebBrowserContextMenuEnabled = false;
			componentResourceManager.ApplyResources(this.wlblHelp, "wlblHelp");
			this.wlblHelp.Name = "wlblHelp";
			this.wlblHelp.ScriptErrorsSuppressed = true;
			this.wlblHelp.ScrollBarsEnabled = false;
			this.wlblHelp.TabStop = false;
			this.wlblHelp.WebBrowserShortcutsEnabled = false;
			// 
			// tabContainer
			// 
			this.tabContainer.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
			this.tabContainer.Controls.Add(this.tbpLasso);
			this.tabContainer.Controls.Add(this.tbpBrush);
			this.tabContainer.ControlType = Quarevel.Misc.ECustomControlType.BrushToolHelpBoxDarkTheme;
			componentResourceManager.ApplyResources(this.tabContainer, "tabContainer");
			this.tabContainer.Name = "tabContainer";
			// 
			// BrushToolForm
			// 
			componentResourceManager.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
			this.Controls.Add(this.lblUndoStroke);
			this.Controls.Add(this.btnUndo);
			this.Controls.Add(this.btnNewSelection);
			this.Controls.Add(this.btnClearAllSelections);
			this.Controls.Add(this.tbcTabSelectionTool);
			this.Controls.Add(this.tabContainer);
			this.Controls.Add(this.dclHelp);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "BrushToolForm";
			this.PreviousLocation = new System.Drawing.Point(15, 15);
			this.WindowMoveOffsetX = 15;
			this.WindowMoveOffsetY = 15;
			this.tbpBrush.ResumeLayout(false);
			this.tbpBrush.PerformLayout();
			this.tbpLasso.ResumeLayout(false);
			this.tbpLasso.PerformLayout();
			this.pnlAttachToEdgesSettings.ResumeLayout(false);
			this.pnlAttachToEdgesSettings.PerformLayout();
			this.dclHelp.ResumeLayout(false);
			this.pnlHelp.ResumeLayout(false);
			this.tabContainer.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
