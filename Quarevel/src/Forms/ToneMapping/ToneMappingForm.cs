/*
 * Hosts two tone-mapping settings controls, DE and TC, one per tab, with one preset control per
 * method that carries undo and redo. It also holds a help panel that shows the hovered control's
 * tooltip text, a progress bar driven by a ProgressNotifier, and a process button that raises
 * ToneMappingStarted. Settings edits and preset changes are mirrored into each other by
 * ToneMappingSettingsChanged and PresetSettingsChanged, which unhook the SettingsChanged handlers
 * around the copy so the change does not echo back. The form keeps its command panel a fixed
 * distance below the active settings control by rebuilding its height in SetFormSize from margins
 * measured once in the constructor, so those margins must be taken before anything is resized. The
 * height is capped at the main window's usable client height, and beyond that the DE tab page
 * scrolls.
 */
using System;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using System.Collections;
using Quarevel.Misc;
using AldeFen;
using Quarevel.Utils;
using AldeFen.Processing;
using AldeFen.Processing.Settings;
using ZaltaNix;
using ZaltaNix.ToneMapping;

namespace Quarevel.Forms.ToneMapping
{
	/// <summary>
	/// Docked tool window holding one tone-mapping control per tab, with one preset control per
	/// method; only the preset matching the selected tab is visible and referenced by ctrlPreset.
	/// </summary>
	public class ToneMappingForm : Form
	{
		/// <summary>
		/// Pixels added to the command area shift when the help panel expands, and taken off when
		/// it collapses.
		/// </summary>
		const int UndoRedoHeightAdjust = 20;
		#region Controls
		private ZaltaNix.KButton btnOK;
		private System.ComponentModel.Container components;

		private DisplayableImageForm parent;
		private PhotoImage initialImage;

		private RoundedPanel panelButtons;
		private System.Windows.Forms.ProgressBar progressBar;
		private ProgressNotifier progress;
		private System.Windows.Forms.OpenFileDialog dlgOpenSettings;
		private System.Windows.Forms.SaveFileDialog dlgSaveSettings;
		private ZaltaNix.KButton btnUndo;
		private ZaltaNix.KButton btnRedo;
		private System.Windows.Forms.Panel panelAction;
		private ZaltaNix.SkinnableTabPage tbpDetailsEnhancer;
		private ZaltaNix.SkinnableTabControl tbcToneMapping;
		private RoundedPanel panelProcess;
		private RoundedPanel panelControls;
		private DetailsEnhancerControl ctrlDE;
		private SkinnableTabPage tbpToneCompressor;
		private ToneCompressorControl ctrlTC;
		private PresetControl ctrlPreset;
		private System.Windows.Forms.Panel panelCommand;
		private Panel pnlInside;
		private DisclosureControl dclHelp;
		private System.Windows.Forms.Label lblHelp;
		private System.Windows.Forms.Label lblPreset;
		private System.Windows.Forms.Label lblProgress;
		#endregion
		#region Declarations
		/// <summary>
		/// Reference control for SetFormSize: its Top is compared with the settings control's
		/// bottom to measure how far that control grew.
		/// </summary>
		private System.Windows.Forms.Control topmostControlBelowDEControl;
		/// <summary>
		/// Gap measured at startup between ctrlDE's bottom and the reference control; SetFormSize
		/// subtracts it from the current gap to get the size change.
		/// </summary>
		private int distFromDEControlToNextControl;
		ArrayList controlsBelowDEControl = new ArrayList();
		/// <summary>
		/// Starts at the designer height and is moved by each size change SetFormSize detects.
		/// </summary>
		private int formNominalHeight;
		private int distCommandFromBottom;
		private int distTabCommand;
		private int distDEFromTab;
		private int distDEToBottom;
		private int distTopToDE;
		private int tbcToneMappingNominalHeight;
		/// <summary>
		/// Indexed by tbcToneMapping.SelectedIndex; SetFormSize writes the selected tab's entry
		/// after each resize.
		/// </summary>
		private int[] formHeightForTabChoice;
		private int[] tbcToneMappingHeightForTabChoice;
		/// <summary>
		/// Parallel to tmControls: presets[i] holds the presets and undo list for tmControls[i].
		/// </summary>
		private PresetControl[] presets;
		private ToneMappingControl[] tmControls;
		/// <summary>
		/// Starts at 0 (DE) and changes only in MethodChanged, when tab 0 or 1 is selected.
		/// </summary>
		private int curMethodIndex;
		/// <summary>
		/// Height the help panel reports for its expanded state, used by InnerControlMouseHover as
		/// the smallest label height.
		/// </summary>
		private int minHelpHeight;
		/// <summary>
		/// Set only by the second constructor; OnLoad and SetToolTips read it to choose the process
		/// button's text and tooltip.
		/// </summary>
		private bool reimportToLightroom;
		#endregion
		#region Events
		/// <summary>
		/// Raised by MethodChanged after a method tab (index 0 or 1) is selected.
		/// </summary>
		public event EventHandler CurrentMethodChanged;
		#endregion

		/// <summary>
		/// Keyed on curMethodIndex rather than the selected tab, so it reflects the last method tab
		/// MethodChanged recorded.
		/// </summary>
		public HistogramControl CurrentHistogram
		{
			get
			{
				// Any index other than 1 falls back to the DE histogram.
				if (CurrentMethodIndex != 1)
					return ctrlDE.Histogram;
				return ctrlTC.Histogram;
			}
		}

		/// <summary>
		/// Captures layout distances from the designer layout. It must run before any resize, since
		/// SetFormSize treats these values as fixed margins.
		/// </summary>
		private void StoreControlsBelowDEControl()
		{
			formNominalHeight = Height;
			// Offset of ctrlDE from the form's top, adding the tab control's, the page's and the
			// control's own Top.
			distTopToDE = tbcToneMapping.Top + tbpDetailsEnhancer.Top + ctrlDE.Top;
			// Space left inside the DE tab page below ctrlDE; SetFormSize adds it back when
			// rebuilding the height.
			distDEToBottom = tbpDetailsEnhancer.Height - ctrlDE.Bottom;
			distCommandFromBottom = Height - panelCommand.Bottom;
			distTabCommand = panelCommand.Top - tbcToneMapping.Bottom;
			distDEFromTab = ctrlDE.Bottom - tbcToneMapping.Height;
			tbcToneMappingNominalHeight = tbcToneMapping.Height;
			// Starts at the form's bottom so any top-level control starting below the DE control
			// can become the topmost one.
			int yMin = Bottom;
			// Only the form's direct children are scanned, each compared by its Top against
			// ctrlDE's bottom.
			foreach (Control control in Controls)
				if (control.Top > ctrlDE.Bottom)
				{
					controlsBelowDEControl.Add(control);
					if (control.Top < yMin)
					{
						yMin = control.Top;
						topmostControlBelowDEControl = control;
					}
				}

			// With no control below the DE control, the gap stays zero and SetFormSize does
			// nothing.
			if (topmostControlBelowDEControl != null)
				distFromDEControlToNextControl = topmostControlBelowDEControl.Top-ctrlDE.Bottom;
		}

		/// <summary>
		/// Every tab starts with the form's and tab control's designer heights; SetFormSize later
		/// overwrites the entry of the selected tab.
		/// </summary>
		private void StoreControlHeights()
		{
			// Sized from the page count, so each tab has its own slot for SetFormSize to
			// overwrite.
			formHeightForTabChoice = new int[tbcToneMapping.TabPages.Count];
			tbcToneMappingHeightForTabChoice = new int[tbcToneMapping.TabPages.Count];
			for (int i = 0; i < tbcToneMapping.TabCount; i++)
			{
				formHeightForTabChoice[i] = Height;
				tbcToneMappingHeightForTabChoice[i] = tbcToneMapping.Height;
			}
		}

		/// <summary>
		/// Called from MethodChanged, ctrlDE_SizeChanged, ExpandedChanged and
		/// InnerControlMouseHover. For example, with distTopToDE 40, a 400-high settings control,
		/// distTabCommand 5, a 120-high command panel, distCommandFromBottom 10 and distDEToBottom
		/// 8, the new height is 583. If the main window's usable client height is 500, the form is
		/// set to 500 and the DE tab page scrolls.
		/// </summary>
		private void SetFormSize(Control settingsCtrl)
		{
			if (topmostControlBelowDEControl != null)
			{
				// Gap between the settings control's bottom and the first control below it;
				// compared with the gap captured at startup to find how far the settings control
				// grew or shrank.
				int bottomOfDE = topmostControlBelowDEControl.Top - settingsCtrl.Bottom;
				// For example, a startup gap of 12 that has shrunk to 2 gives -10, so both nominal
				// heights grow by 10.
				int changeInBottom = bottomOfDE - distFromDEControlToNextControl;
				// Both nominal heights move by the same delta so they stay in step with the
				// settings control's current size.
				formNominalHeight -= changeInBottom;
				tbcToneMappingNominalHeight -= changeInBottom;

				try
				{
					SuspendLayout();
					// Height is rebuilt from the fixed margins captured in
					// StoreControlsBelowDEControl plus the current settings and command panel
					// heights, so those margins must be captured before any resizing.
					int newHeight = distTopToDE + settingsCtrl.Height
						+ distTabCommand + panelCommand.Height + distCommandFromBottom
						+ distDEToBottom;

					int oldTabBottom = tbcToneMapping.Bottom;
					int oldCmdHeight = panelCommand.Height;

					Size sz = new Size(Width, newHeight);
					// The form is capped at the main window's usable client height; the excess is
					// reached by scrolling the tab page instead.
					bool showScrollBar = sz.Height > MainForm.Instance.RealClientSize.Height;
					if (showScrollBar)
					{
						int temp = sz.Height;
						sz.Height = MainForm.Instance.RealClientSize.Height;
					}

					Size = new Size(Width, sz.Height);
					int tempMaximum = Size.Height;
					int tempVisibleRegion = ClientSize.Height;

					tbpDetailsEnhancer.SuspendLayout();
					tbpDetailsEnhancer.HasVerticalScroll
						= tbpDetailsEnhancer.AutoScroll
						= showScrollBar;
					tbpDetailsEnhancer.ResumeLayout();

					// The command panel is pinned to the bottom first, and the tab control then
					// fills the space above it, keeping distTabCommand constant.
					panelCommand.Top = Height - distCommandFromBottom - panelCommand.Height;
					// The tab control's bottom ends distTabCommand above the command panel, whose
					// Top was set on the line before.
					tbcToneMapping.Size = new Size(tbcToneMapping.Width, panelCommand.Top - distTabCommand - tbcToneMapping.Top);

					tbcToneMapping.Refresh();

					// Remembered per tab so each method keeps its own form and tab heights.
					formHeightForTabChoice[tbcToneMapping.SelectedIndex] = this.Height;
					tbcToneMappingHeightForTabChoice[tbcToneMapping.SelectedIndex] = tbcToneMapping.Height;
				}
				finally
				{
					ResumeLayout();
				}
			}
		}


		/// <summary>
		/// Max and min are pinned to the requested bounds around the base call so the resize is not
		/// clamped by earlier limits. Afterward the height is fixed and the width may grow up to
		/// twice the requested width.
		/// </summary>
		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
		{
			this.MaximumSize = new Size(width, height);
			base.SetBoundsCore (x, y, width, height, specified);
			this.MaximumSize = new Size(width * 2, height);
			this.MinimumSize = new Size(width, height);
		}

		private void FireMethodChangedEvent()
		{
			if (CurrentMethodChanged != null)
				CurrentMethodChanged(this, new EventArgs());
		}

		/// <summary>
		/// Exact sizes IsValidSize accepts.
		/// </summary>
		private readonly int[] ValidPreviewSizes = new int[] { 512, 768, 1024 };

		/// <summary>
		/// Linear scan for an exact match: 768 is accepted, while 800 and 0 are rejected.
		/// </summary>
		private bool IsValidSize(int size)
		{
			foreach (int i in ValidPreviewSizes)
				if (size == i)
					return true;
			return false;
		}

		private bool IsVertical
		{
			// A square photo does not count as vertical.
			get { return parent.Photo.Height > parent.Photo.Width; }
		}

		public ProgressNotifier ToneMappingProgressNotifier
		{
			get { return progress; }
		}

		public int RealWidth
		{
			get
			{
				// Adds the system vertical scrollbar width only while the form shows a vertical
				// scrollbar.
				return Width + (VScroll ? SystemInformation.VerticalScrollBarWidth : 0);
			}
		}

		public string FileName
		{
			set
			{
				// Appends to the current title, so setting it twice stacks names.
				Text = string.Format("{0} - {1}", Text, value);
			}
		}

		public EHdrDocumentType DocumentType
		{
			set
			{
			}
		}

		/// <summary>
		/// Unlike CurrentHistogram, this follows the tab selected right now, so the two can differ
		/// while a tab at index 2 or higher is selected.
		/// </summary>
		public ToneMappingControl CurrentToneMappingControl
		{
			get
			{
				// Any tab other than 0 is treated as the Tone Compressor.
				if (tbcToneMapping.SelectedIndex != 0)
                    return ctrlTC;
				else
                    return ctrlDE;
            }
		}

		public EToneMappingMethod CurrentMethod
		{
			get
			{
				// Reports the method of whichever control CurrentToneMappingControl picks.
				return CurrentToneMappingControl.Method;
			}
		}

		//DE=0, TC=1
		public int CurrentMethodIndex
		{
			get { return curMethodIndex; }
		}

		/// <summary>
		/// Returns the visible preset, or null when none is shown.
		/// </summary>
		private PresetControl CurrentPreset
		{
			get
			{
				foreach (PresetControl preset in presets)
					if (preset.Visible) return preset;
				return null;
			}
		}

		#region Define events, fire events
		//
		// Define events
		//
		public event QuarevelEvents.SettingsChangedHandler SettingsChanged;
		/// <summary>
		/// Raised when the process button is clicked or Ctrl+P is pressed.
		/// </summary>
		public event QuarevelEvents.ToneMappingHandler ToneMappingStarted;
		/// <summary>
		/// Raised by ButtonCancelClick, which also shows the process button again.
		/// </summary>
		public event QuarevelEvents.ToneMappingHandler ToneMappingStopped;

		//
		// Fire events
		//
		protected void FireSettingsChangedEvent(bool manual)
		{
			if (SettingsChanged != null)
				SettingsChanged(manual);
		}
		/// <summary>
		/// Used by MethodChanged; a tab switch is reported as a manual change.
		/// </summary>
		protected void FireSettingsChangedEvent()
		{
			FireSettingsChangedEvent(true);
		}

		protected void FireToneMappingStarted()
		{
			if (ToneMappingStarted != null)
				ToneMappingStarted();
		}

		protected void FireToneMappingStopped()
		{
			if (ToneMappingStopped != null)
				ToneMappingStopped();
		}
		#endregion
		/// <summary>
		/// The constructor works in this order: designer setup, help icon, localized tab titles,
		/// DPI-specific widths, layout measurement, presets, resetting settings, then event hooks.
		/// The ctrlDE and ctrlTC SettingsChanged subscriptions made here are the ones the
		/// Unregister and Register pair later removes and adds back, so each control keeps one
		/// subscription.
		/// </summary>
		public ToneMappingForm()
		{
			InitializeComponent();
			#region Init controls
			dclHelp.ImageIcon = ControlImages.GetImage("ButtonHelp2");
			dclHelp.ShowIcon = true;
			// Read once, after the help icon is set, because the icon can affect the measured
			// size.
			minHelpHeight = dclHelp.GetSize(true).Height;

			// Outside the default culture, the tab titles are replaced with the localized resource
			// strings through TextReal.
			if (!MiscUtils.IsDefaultCulture)
			{
				ResourceManager resource = new ResourceManager(typeof(ToneMappingForm));

				tbpToneCompressor.TextReal	= resource.GetString("tbpToneCompressor.Text");
				tbpDetailsEnhancer.TextReal	= resource.GetString("tbpDetailsEnhancer.Text");
			}

            dclHelp.HideButtonWhenExpanded = true;
			// Controls Width
			if (GraphicsUtils.DpiRatioPercentX == 150)
			{
				this.tbcToneMapping.Width = 260;
				Size = new Size(290, Height);
			}
			else if (GraphicsUtils.DpiRatioPercentX == 125)
			{
				this.tbcToneMapping.Width = 250;
				Size = new Size(255, Height);
			}

			BackColor = Color.FromArgb(190, 190, 190);

			// Must precede InitPresets and any size change, because the measured distances assume
			// the designer layout.
			StoreControlsBelowDEControl();
			StoreControlHeights();

			//Setup Preset
			InitPresets();

			// The controls' own settings are reset the same way as the preset copies so that both
			// start equal.
			foreach (ToneMappingControl ctrl in tmControls)
			{
				// UsePreviousSettings picks the values last written by SaveStickySettings;
				// otherwise each method starts from its defaults.
				if (RegistryAccess.UsePreviousSettings)
					ctrl.CurrentSettings.SetSticky();
				else
					ctrl.CurrentSettings.SetDefault();

				// Pushes the reset settings into the sliders so the visible values match.
				ctrl.SetSliderValues();
			}

			ResourceManager resourceManager = new ResourceManager(
					"ZaltaNix.ControlImages", 
					Assembly.GetAssembly(typeof (KButton)));

			btnUndo.Text = "";
			btnRedo.Text = "";

			// Replaces the filters loaded from resources, so both dialogs list only .xmp files.
			dlgOpenSettings.Filter = dlgSaveSettings.Filter = "XMP files (*.xmp)|*.xmp";

			tbcToneMapping.BackColor = Color.Gray;

			// Its NotifyProgress and NotifyStopProgress events drive the progress bar. Callers
			// reach it through ToneMappingProgressNotifier.
			progress = new ProgressNotifier();
			progress.NotifyProgress += new ProgressNotifier.SetProgressHandler(NotifyProgress);
			progress.NotifyStopProgress += new ProgressNotifier.StartStopHandler(NotifyStopProgress);

			ctrlDE.SettingsChanged += new QuarevelEvents.SettingsChangedHandler(this.ToneMappingSettingsChanged);
			ctrlTC.SettingsChanged += new QuarevelEvents.SettingsChangedHandler(this.ToneMappingSettingsChanged);

			ctrlDE.ShowHistogram = true;
			ctrlTC.ShowHistogram = true;
			#endregion

			// Lets the host place the window instead of Windows choosing a position.
			StartPosition = FormStartPosition.Manual;
			MaximizeBox = false;
			KeyPreview = true;
		}

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
			// Ctrl+Z and Ctrl+Y go through the buttons only when they are enabled; KeyPreview lets
			// the form see the keys before child controls do.
			if (e.Control)
			{
				if (e.KeyCode == Keys.Z && btnUndo.Enabled)
					btnUndo.PerformClick();
				if (e.KeyCode == Keys.Y && btnRedo.Enabled)
					btnRedo.PerformClick();
				// Ctrl+P clicks the process button with no Enabled check, unlike Undo and Redo.
				if (e.KeyCode == Keys.P)
					btnOK.PerformClick();
			}
        }

		/// <summary>
		/// Builds one preset control per tone-mapping control, in the same order as tmControls (DE,
		/// TC). The designer's ctrlPreset only supplies position and size and is then disposed.
		/// </summary>
		private void InitPresets()
		{
			// Order matters: index 0 is DE and index 1 is TC, the same as the tab order and
			// curMethodIndex.
			tmControls = new ToneMappingControl[] { ctrlDE, ctrlTC };
			presets = new PresetControl[tmControls.Length];
			for (int i = 0; i < tmControls.Length; i++)
			{
				// Works on a copy so resetting the preset's settings leaves the control's live
				// settings untouched.
				ToneMappingSettings settings = (ToneMappingSettings)tmControls[i].CurrentSettings.GetCopy();
				if (RegistryAccess.UsePreviousSettings)
					settings.SetSticky();
				else
					settings.SetDefault();

				// Each preset owns its settings copy. Its SettingsChanged event goes to
				// PresetSettingsChanged, which copies the chosen preset into the live control.
				presets[i] = new PresetControl(settings);
				presets[i].Location = ctrlPreset.Location;
				presets[i].Size = ctrlPreset.Size;
				presets[i].SettingsChanged += new QuarevelEvents.SettingsChangedHandler(this.PresetSettingsChanged);
				// Every preset is stacked at the same spot in the placeholder's parent panel, and
				// MethodChanged shows only the matching one.
				ctrlPreset.Parent.Controls.Add(presets[i]);
			}

			// The placeholder is disposed only after its Location, Size and Parent have been read.
			ctrlPreset.Dispose();
			// The first preset is the DE one, matching tab 0 selected at startup.
			ctrlPreset = presets[0];
		}

		/// <summary>
		/// Runs the full default construction first, then sets the flag that OnLoad and SetToolTips
		/// read.
		/// </summary>
		public ToneMappingForm(bool reimportToLightroom)
			: this()
		{
			this.reimportToLightroom = reimportToLightroom;
		}

		/// <summary>
		/// Adds the handler to whatever ctrlPreset refers to when called, so it must pair with
		/// UnRegisterSettingsChangedHook under the same ctrlPreset.
		/// </summary>
		protected void RegisterSettingsChangedHook()
		{
			ctrlDE.SettingsChanged += new QuarevelEvents.SettingsChangedHandler(this.ToneMappingSettingsChanged);
			ctrlTC.SettingsChanged += new QuarevelEvents.SettingsChangedHandler(this.ToneMappingSettingsChanged);
			ctrlPreset.SettingsChanged +=new QuarevelEvents.SettingsChangedHandler(this.PresetSettingsChanged);
		}

		protected void UnRegisterSettingsChangedHook()
		{
			ctrlDE.SettingsChanged -= new QuarevelEvents.SettingsChangedHandler(this.ToneMappingSettingsChanged);
			ctrlTC.SettingsChanged -= new QuarevelEvents.SettingsChangedHandler(this.ToneMappingSettingsChanged);
			ctrlPreset.SettingsChanged -= new QuarevelEvents.SettingsChangedHandler(this.PresetSettingsChanged);
		}

		/// <summary>
		/// Insertion-sorts the matching children by Y, then lines them up left to right with a
		/// 5-pixel gap. For example, widths of 100 and 80 give Lefts of 0 and 105, and a parent
		/// width of 190. The parent's height is the tallest child plus 30.
		/// </summary>
		private static void SetHorizontal(Control parentControl, Type ctrl2MoveType)
		{
			int maxHeight = 0;
			int maxLeft = 0;

			ArrayList sortedPanels = new ArrayList();
			foreach (Control ctrl in parentControl.Controls)
			{
				if (ctrl2MoveType.IsInstanceOfType(ctrl))
				{
					bool added = false;
					for (int i = 0; i < sortedPanels.Count; i++)
					{
						Control p2 = (Control)sortedPanels[i];
						if (ctrl.Location.Y < p2.Location.Y)
						{
							sortedPanels.Insert(i, ctrl);
							added = true;
							break;
						}
					}
					if (added == false)
						sortedPanels.Add(ctrl);
				}
			}

			foreach (Control ctrl in sortedPanels)
			{
				if (ctrl.Height > maxHeight)
					maxHeight = ctrl.Height;
				ctrl.Location = new Point(maxLeft, 0);
				maxLeft += ctrl.Width+5;
			}

			parentControl.Size = new Size(maxLeft, maxHeight+30);
		}

		/// <summary>
		/// Insertion-sorts the matching children by X, then stacks them at x = 15 from y = 15 with
		/// a 5-pixel gap. For example, heights of 20 and 30 give Tops of 15 and 40, with maxHeight
		/// 55 and a parent height of 85.
		/// </summary>
		private static void SetVertical(Control parentControl, Type ctrl2MoveType)
		{
			int maxHeight = 0;
			int maxWidth = 0;

			ArrayList sortedPanels = new ArrayList();
			foreach (Control ctrl in parentControl.Controls)
			{
				if (ctrl2MoveType.IsInstanceOfType(ctrl))
				{
					bool added = false;
					for (int i = 0; i < sortedPanels.Count; i++)
					{
						Control p2 = (Control)sortedPanels[i];
						if (ctrl.Location.X < p2.Location.X)
						{
							sortedPanels.Insert(i, ctrl);
							added = true;
							break;
						}
					}
					if (added == false)
						sortedPanels.Add(ctrl);
				}
			}

			foreach (Control ctrl in sortedPanels)
			{
				if (ctrl.Width > maxWidth)
					maxWidth = ctrl.Width;
				ctrl.Location = new Point(15, maxHeight+15);
				maxHeight += ctrl.Height+5;
			}

			parentControl.Size = new Size(maxWidth+30, maxHeight+30);
		}

		/// <summary>
		/// Stacks the buttons in panelButtons vertically, lays the form's RoundedPanels out in a
		/// row, and then sizes the form from that row.
		/// </summary>
		private void SetHorizontal()
		{
			SetVertical(panelButtons, typeof(Button));
			SetHorizontal(this, typeof(RoundedPanel));

			int maxHeight = 0;
			int maxLeft = 0;

			ArrayList controlsType = new ArrayList();
			foreach (Control ctrl in Controls)
			{
				if (ctrl is RoundedPanel)
				{
					bool added = false;
					for (int i = 0; i < controlsType.Count; i++)
					{
						Control p2 = (Control)controlsType[i];
						if (ctrl.Location.Y < p2.Location.Y)
						{
							controlsType.Insert(i, ctrl);
							added = true;
							break;
						}
					}
					if (added == false)
						controlsType.Add(ctrl);
				}
			}

			foreach (Control ctrl in controlsType)
			{
				if (ctrl is RoundedPanel)
				{
					if (ctrl.Height > maxHeight)
						maxHeight = ctrl.Height;
					ctrl.Location = new Point(maxLeft, 0);
					maxLeft += ctrl.Width+5;
				}
				// Reassigned on every pass, so the running totals at the last panel decide the
				// final size.
				Size = new Size(maxLeft, maxHeight+30);
			}
		}

		/// <summary>
		/// Reads ctrlPreset, so it must run after MethodChanged rebinds that field for the buttons
		/// to reflect the new method.
		/// </summary>
		public void SetEnability()
		{
			btnUndo.Enabled = ctrlPreset.CanUndo;
			btnRedo.Enabled = ctrlPreset.CanRedo;
		}

		/// <summary>
		/// Forwarded only to the DE control.
		/// </summary>
		public void SetIsPanoEnability(bool enable)
		{
			ctrlDE.SetIsPanoEnability(enable);
		}

		/// <summary>
		/// Restores the image once; after that, CanUndo is false.
		/// </summary>
		public void UndoToneMapping()
		{
			if (initialImage != null)
			{
				parent.Photo = initialImage;
				initialImage = null;
			}
		}

		/// <summary>
		/// True only while an image to restore is held, and false again after UndoToneMapping.
		/// </summary>
		public bool CanUndo
		{
			get
			{
				return (initialImage != null);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
					components.Dispose();

				// The presets were added to a panel outside the designer container, so they are
				// disposed explicitly here.
				if (tbcToneMapping != null && !tbcToneMapping.IsDisposed)
					tbcToneMapping.Dispose();
				// Cleared so that a second Dispose call skips it.
				tbcToneMapping = null;

				if (presets != null)
				{
					for (int i = 0; i < presets.Length; i++)
					{
						if (presets[i] != null && !presets[i].IsDisposed)
							presets[i].Dispose();
						presets[i] = null;
					}
					presets = null;

					// ctrlPreset refers to one of the presets already disposed, and the IsDisposed
					// check keeps it from being disposed twice.
					if (ctrlPreset != null && !ctrlPreset.IsDisposed)
						ctrlPreset.Dispose();
					ctrlPreset = null;
				}
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Every property is loaded from resources keyed by control name. Wiring made here: OK,
		/// Undo and Redo clicks; the tab change goes to MethodChanged; ctrlDE's size change goes to
		/// SetFormSize. The form's top-level children are panelCommand, panelProcess and
		/// tbcToneMapping, and these are what StoreControlsBelowDEControl scans.
		/// </summary>
		private void InitializeComponent()
		{
			ResourceManager resources = new ResourceManager(typeof(ToneMappingForm));
			this.btnOK = new	ZaltaNix.KButton();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			lblProgress= new System.Windows.Forms.Label();
			this.dlgOpenSettings = new System.Windows.Forms.OpenFileDialog();
			this.dlgSaveSettings = new System.Windows.Forms.SaveFileDialog();
			this.btnUndo = new KButton();
			this.btnRedo = new KButton();
			this.panelAction = new System.Windows.Forms.Panel();
			this.tbpDetailsEnhancer = new SkinnableTabPage();
			this.ctrlDE = new DetailsEnhancerControl();
			this.tbpToneCompressor = new SkinnableTabPage();
			this.ctrlTC = new ToneCompressorControl();
			this.tbcToneMapping = new SkinnableTabControl();
			this.panelProcess = new RoundedPanel();
			this.panelControls = new RoundedPanel();
			this.lblPreset = new System.Windows.Forms.Label();
			this.ctrlPreset = new ZaltaNix.PresetControl();
			this.panelCommand = new System.Windows.Forms.Panel();
			this.dclHelp = new ZaltaNix.DisclosureControl();
			this.lblHelp = new System.Windows.Forms.Label();
			this.pnlInside = new System.Windows.Forms.Panel();
			this.tbpDetailsEnhancer.SuspendLayout();
			this.tbpToneCompressor.SuspendLayout();
			this.tbcToneMapping.SuspendLayout();
			this.panelProcess.SuspendLayout();
			this.panelControls.SuspendLayout();
			this.panelCommand.SuspendLayout();
			this.dclHelp.SuspendLayout();
			this.pnlInside.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnOK
			// 
			this.btnOK.AccessibleDescription = resources.GetString("btnOK.AccessibleDescription");
			this.btnOK.AccessibleName = resources.GetString("btnOK.AccessibleName");
			this.btnOK.Anchor = (System.Windows.Forms.AnchorStyles)(resources.GetObject("btnOK.Anchor"));
			this.btnOK.AutoSize = false;
			this.btnOK.BackgroundImage = (System.Drawing.Image)(resources.GetObject("btnOK.BackgroundImage"));
			this.btnOK.ControlType = Quarevel.Misc.ECustomControlType.Default;
			this.btnOK.Dock = (System.Windows.Forms.DockStyle)(resources.GetObject("btnOK.Dock"));
			this.btnOK.Enabled = ((bool)(resources.GetObject("btnOK.Enabled")));
			this.btnOK.FlatStyle = (System.Windows.Forms.FlatStyle)(resources.GetObject("btnOK.FlatStyle"));
			this.btnOK.Font = ((System.Drawing.Font)(resources.GetObject("btnOK.Font")));
			this.btnOK.Icon = null;
			this.btnOK.Image = (System.Drawing.Image)(resources.GetObject("btnOK.Image"));
			this.btnOK.ImageAlign = (System.Drawing.ContentAlignment)(resources.GetObject("btnOK.ImageAlign"));
			this.btnOK.ImageIndex = ((int)(resources.GetObject("btnOK.ImageIndex")));
			this.btnOK.ImeMode = (System.Windows.Forms.ImeMode)(resources.GetObject("btnOK.ImeMode"));
			this.btnOK.IsPushButton = false;
			this.btnOK.IsSelectePushButton = true;
			this.btnOK.Location = ((System.Drawing.Point)(resources.GetObject("btnOK.Location")));
			this.btnOK.Name = "btnOK";
			this.btnOK.RightToLeft = (System.Windows.Forms.RightToLeft)(resources.GetObject("btnOK.RightToLeft"));
			this.btnOK.Size = ((System.Drawing.Size)(resources.GetObject("btnOK.Size")));
			this.btnOK.TabIndex = ((int)(resources.GetObject("btnOK.TabIndex")));
			this.btnOK.Text = resources.GetString("btnOK.Text");
			this.btnOK.TextAlign = (System.Drawing.ContentAlignment)(resources.GetObject("btnOK.TextAlign"));
			this.btnOK.Visible = ((bool)(resources.GetObject("btnOK.Visible")));
			this.btnOK.Click += new System.EventHandler(this.ButtonOkClick);
			// 
			// progressBar
			// 
			this.progressBar.AccessibleDescription = resources.GetString("progressBar.AccessibleDescription");
			this.progressBar.AccessibleName = resources.GetString("progressBar.AccessibleName");
			this.progressBar.Anchor = (System.Windows.Forms.AnchorStyles)(resources.GetObject("progressBar.Anchor"));
			this.progressBar.BackgroundImage = (System.Drawing.Image)(resources.GetObject("progressBar.BackgroundImage"));
			this.progressBar.Dock = (System.Windows.Forms.DockStyle)(resources.GetObject("progressBar.Dock"));
			this.progressBar.Enabled = ((bool)(resources.GetObject("progressBar.Enabled")));
			this.progressBar.Font = ((System.Drawing.Font)(resources.GetObject("progressBar.Font")));
			this.progressBar.ImeMode = (System.Windows.Forms.ImeMode)(resources.GetObject("progressBar.ImeMode"));
			this.progressBar.Location = ((System.Drawing.Point)(resources.GetObject("progressBar.Location")));
			this.progressBar.Name = "progressBar";
			this.progressBar.RightToLeft = (System.Windows.Forms.RightToLeft)(resources.GetObject("progressBar.RightToLeft"));
			this.progressBar.Size = ((System.Drawing.Size)(resources.GetObject("progressBar.Size")));
			this.progressBar.TabIndex = ((int)(resources.GetObject("progressBar.TabIndex")));
			this.progressBar.Text = resources.GetString("progressBar.Text");
			this.progressBar.Visible = ((bool)(resources.GetObject("progressBar.Visible")));
			// 
			// lblProgress
			// 
			this.lblProgress.AccessibleDescription = resources.GetString("lblProgress.AccessibleDescription");
			this.lblProgress.AccessibleName = resources.GetString("lblProgress.AccessibleName");
			this.lblProgress.Anchor = (System.Windows.Forms.AnchorStyles)(resources.GetObject("lblProgress.Anchor"));
			this.lblProgress.AutoSize = ((bool)(resources.GetObject("lblProgress.AutoSize")));
			this.lblProgress.BackColor = System.Drawing.Color.Transparent;
			this.lblProgress.Dock = (System.Windows.Forms.DockStyle)(resources.GetObject("lblProgress.Dock"));
			this.lblProgress.Enabled = ((bool)(resources.GetObject("lblProgress.Enabled")));
			this.lblProgress.Font = ((System.Drawing.Font)(resources.GetObject("lblProgress.Font")));
			this.lblProgress.Image = (System.Drawing.Image)(resources.GetObject("lblProgress.Image"));
			this.lblProgress.ImageAlign = (System.Drawing.ContentAlignment)(resources.GetObject("lblProgress.ImageAlign"));
			this.lblProgress.ImageIndex = ((int)(resources.GetObject("lblProgress.ImageIndex")));
			this.lblProgress.ImeMode = (System.Windows.Forms.ImeMode)(resources.GetObject("lblProgress.ImeMode"));
			this.lblProgress.Location = ((System.Drawing.Point)(resources.GetObject("lblProgress.Location")));
			this.lblProgress.Name = "lblProgress";
			this.lblProgress.RightToLeft = (System.Windows.Forms.RightToLeft)(resources.GetObject("lblProgress.RightToLeft"));
			this.lblProgress.Size = ((System.Drawing.Size)(resources.GetObject("lblProgress.Size")));
			this.lblProgress.TabIndex = ((int)(resources.GetObject("lblProgress.TabIndex")));
			this.lblProgress.Text = resources.GetString("lblProgress.Text");
			this.lblProgress.TextAlign = (System.Drawing.ContentAlignment)(resources.GetObject("lblProgress.TextAlign"));
			this.lblProgress.Visible = ((bool)(resources.GetObject("lblProgress.Visible")));
			// 
			// dlgOpenSettings
			// 
			this.dlgOpenSettings.Filter = resources.GetString("dlgOpenSettings.Filter");
			this.dlgOpenSettings.Title = resources.GetString("dlgOpenSettings.Title");
			// 
			// dlgSaveSettings
			// 
			this.dlgSaveSettings.Filter = resources.GetString("dlgSaveSettings.Filter");
			this.dlgSaveSettings.Title = resources.GetString("dlgSaveSettings.Title");
			// 
			// btnUndo
			// 
			this.btnUndo.AccessibleDescription = resources.GetString("btnUndo.AccessibleDescription");
			this.btnUndo.AccessibleName = resources.GetString("btnUndo.AccessibleName");
			this.btnUndo.Anchor = (System.Windows.Forms.AnchorStyles)(resources.GetObject("btnUndo.Anchor"));
			this.btnUndo.AutoSize = false;
			this.btnUndo.BackgroundImage = (System.Drawing.Image)(resources.GetObject("btnUndo.BackgroundImage"));
			this.btnUndo.ControlType = Quarevel.Misc.ECustomControlType.Undo;
			this.btnUndo.Dock = (System.Windows.Forms.DockStyle)(resources.GetObject("btnUndo.Dock"));
			this.btnUndo.Enabled = ((bool)(resources.GetObject("btnUndo.Enabled")));
			this.btnUndo.FlatStyle = (System.Windows.Forms.FlatStyle)(resources.GetObject("btnUndo.FlatStyle"));
			this.btnUndo.Font = ((System.Drawing.Font)(resources.GetObject("btnUndo.Font")));
			this.btnUndo.Icon = null;
			this.btnUndo.Image = (System.Drawing.Image)(resources.GetObject("btnUndo.Image"));
			this.btnUndo.ImageAlign = (System.Drawing.ContentAlignment)(resources.GetObject("btnUndo.ImageAlign"));
			this.btnUndo.ImageIndex = ((int)(resources.GetObject("btnUndo.ImageIndex")));
			this.btnUndo.ImeMode = (System.Windows.Forms.ImeMode)(resources.GetObject("btnUndo.ImeMode"));
			this.btnUndo.IsPushButton = false;
			this.btnUndo.IsSelectePushButton = true;
			this.btnUndo.Location = ((System.Drawing.Point)(resources.GetObject("btnUndo.Location")));
			this.btnUndo.Name = "btnUndo";
			this.btnUndo.RightToLeft = (System.Windows.Forms.RightToLeft)(resources.GetObject("btnUndo.RightToLeft"));
			this.btnUndo.Size = ((System.Drawing.Size)(resources.GetObject("btnUndo.Size")));
			this.btnUndo.TabIndex = ((int)(resources.GetObject("btnUndo.TabIndex")));
			this.btnUndo.Text = resources.GetString("btnUndo.Text");
			this.btnUndo.TextAlign = (System.Drawing.ContentAlignment)(resources.GetObject("btnUndo.TextAlign"));
			this.btnUndo.Visible = ((bool)(resources.GetObject("btnUndo.Visible")));
			this.btnUndo.Click += new System.EventHandler(this.ButtonUndoClick);
			// 
			// btnRedo
			// 
			this.btnRedo.AccessibleDescription = resources.GetString("btnRedo.AccessibleDescription");
			this.btnRedo.AccessibleName = resources.GetString("btnRedo.AccessibleName");
			this.btnRedo.Anchor = (System.Windows.Forms.AnchorStyles)(resources.GetObject("btnRedo.Anchor"));
			this.btnRedo.AutoSize = false;
			this.btnRedo.BackgroundImage = (System.Drawing.Image)(resources.GetObject("btnRedo.BackgroundImage"));
			this.btnRedo.ControlType = Quarevel.Misc.ECustomControlType.Redo;
			this.btnRedo.Dock = (System.Windows.Forms.DockStyle)(resources.GetObject("btnRedo.Dock"));
			this.btnRedo.Enabled = ((bool)(resources.GetObject("btnRedo.Enabled")));
			this.btnRedo.FlatStyle = (System.Windows.Forms.FlatStyle)(resources.GetObject("btnRedo.FlatStyle"));
			this.btnRedo.Font = ((System.Drawing.Font)(resources.GetObject("btnRedo.Font")));
			this.btnRedo.Icon = null;
			this.btnRedo.Image = (System.Drawing.Image)(resources.GetObject("btnRedo.Image"));
			this.btnRedo.ImageAlign = (System.Drawing.ContentAlignment)(resources.GetObject("btnRedo.ImageAlign"));
			this.btnRedo.ImageIndex = ((int)(resources.GetObject("btnRedo.ImageIndex")));
			this.btnRedo.ImeMode = (System.Windows.Forms.ImeMode)(resources.GetObject("btnRedo.ImeMode"));
			this.btnRedo.IsPushButton = false;
			this.btnRedo.IsSelectePushButton = true;
			this.btnRedo.Location = ((System.Drawing.Point)(resources.GetObject("btnRedo.Location")));
			this.btnRedo.Name = "btnRedo";
			this.btnRedo.RightToLeft = (System.Windows.Forms.RightToLeft)(resources.GetObject("btnRedo.RightToLeft"));
			this.btnRedo.Size = ((System.Drawing.Size)(resources.GetObject("btnRedo.Size")));
			this.btnRedo.TabIndex = ((int)(resources.GetObject("btnRedo.TabIndex")));
			this.btnRedo.Text = resources.GetString("btnRedo.Text");
			this.btnRedo.TextAlign = (System.Drawing.ContentAlignment)(resources.GetObject("btnRedo.TextAlign"));
			this.btnRedo.Visible = ((bool)(resources.GetObject("btnRedo.Visible")));
			this.btnRedo.Click += new System.EventHandler(this.ButtonRedoClick);
			// 
			// panelAction
			// 
			this.panelAction.AccessibleDescription = resources.GetString("panelAction.AccessibleDescription");
			this.panelAction.AccessibleName = resources.GetString("panelAction.AccessibleName");
			this.panelAction.Anchor = (System.Windows.Forms.AnchorStyles)(resources.GetObject("panelAction.Anchor"));
			this.panelAction.AutoScroll = ((bool)(resources.GetObject("panelAction.AutoScroll")));
			this.panelAction.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("panelAction.AutoScrollMargin")));
			this.panelAction.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("panelAction.AutoScrollMinSize")));
			this.panelAction.BackColor = System.Drawing.Color.Transparent;
			this.panelAction.BackgroundImage = (System.Drawing.Image)(resources.GetObject("panelAction.BackgroundImage"));
			this.panelAction.Dock = (System.Windows.Forms.DockStyle)(resources.GetObject("panelAction.Dock"));
			this.panelAction.Enabled = ((bool)(resources.GetObject("panelAction.Enabled")));
			this.panelAction.Font = ((System.Drawing.Font)(resources.GetObject("panelAction.Font")));
			this.panelAction.ImeMode = (System.Windows.Forms.ImeMode)(resources.GetObject("panelAction.ImeMode"));
			this.panelAction.Location = ((System.Drawing.Point)(resources.GetObject("panelAction.Location")));
			this.panelAction.Name = "panelAction";
			this.panelAction.RightToLeft = (System.Windows.Forms.RightToLeft)(resources.GetObject("panelAction.RightToLeft"));
			this.panelAction.Size = ((System.Drawing.Size)(resources.GetObject("panelAction.Size")));
			this.panelAction.TabIndex = ((int)(resources.GetObject("panelAction.TabIndex")));
			this.panelAction.Text = resources.GetString("panelAction.Text");
			this.panelAction.Visible = ((bool)(resources.GetObject("panelAction.Visible")));
			this.panelAction.Paint += new System.Windows.Forms.PaintEventHandler(this.panelAction_Paint);
			// 
			// tbpDetailsEnhancer
			// 
			this.tbpDetailsEnhancer.AccessibleDescription = resources.GetString("tbpDetailsEnhancer.AccessibleDescription");
			this.tbpDetailsEnhancer.AccessibleName = resources.GetString("tbpDetailsEnhancer.AccessibleName");
			this.tbpDetailsEnhancer.Anchor = (System.Windows.Forms.AnchorStyles)(resources.GetObject("tbpDetailsEnhancer.Anchor"));
			this.tbpDetailsEnhancer.AutoScroll = ((bool)(resources.GetObject("tbpDetailsEnhancer.AutoScroll")));
			this.tbpDetailsEnhancer.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("tbpDetailsEnhancer.AutoScrollMargin")));
			this.tbpDetailsEnhancer.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("tbpDetailsEnhancer.AutoScrollMinSize")));
			this.tbpDetailsEnhancer.BackColor = System.Drawing.Color.Gray;
			this.tbpDetailsEnhancer.BackgroundImage = (System.Drawing.Image)(resources.GetObject("tbpDetailsEnhancer.BackgroundImage"));
			this.tbpDetailsEnhancer.Controls.Add(this.ctrlDE);
			this.tbpDetailsEnhancer.Dock = (System.Windows.Forms.DockStyle)(resources.GetObject("tbpDetailsEnhancer.Dock"));
			this.tbpDetailsEnhancer.Enabled = ((bool)(resources.GetObject("tbpDetailsEnhancer.Enabled")));
			this.tbpDetailsEnhancer.Font = ((System.Drawing.Font)(resources.GetObject("tbpDetailsEnhancer.Font")));
			this.tbpDetailsEnhancer.ImageIndex = ((int)(resources.GetObject("tbpDetailsEnhancer.ImageIndex")));
			this.tbpDetailsEnhancer.ImeMode = (System.Windows.Forms.ImeMode)(resources.GetObject("tbpDetailsEnhancer.ImeMode"));
			this.tbpDetailsEnhancer.Location = ((System.Drawing.Point)(resources.GetObject("tbpDetailsEnhancer.Location")));
			this.tbpDetailsEnhancer.Name = "tbpDetailsEnhancer";
			this.tbpDetailsEnhancer.RightToLeft = (System.Windows.Forms.RightToLeft)(resources.GetObject("tbpDetailsEnhancer.RightToLeft"));
			this.tbpDetailsEnhancer.Size = ((System.Drawing.Size)(resources.GetObject("tbpDetailsEnhancer.Size")));
			this.tbpDetailsEnhancer.TabIndex = ((int)(resources.GetObject("tbpDetailsEnhancer.TabIndex")));
			this.tbpDetailsEnhancer.Text = resources.GetString("tbpDetailsEnhancer.Text");
			this.tbpDetailsEnhancer.ToolTipText = resources.GetString("tbpDetailsEnhancer.ToolTipText");
			this.tbpDetailsEnhancer.Visible = ((bool)(resources.GetObject("tbpDetailsEnhancer.Visible")));
			// 
			// ctrlDE
			// 
			this.ctrlDE.AccessibleDescription = resources.GetString("ctrlDE.AccessibleDescription");
			this.ctrlDE.AccessibleName = resources.GetString("ctrlDE.AccessibleName");
			this.ctrlDE.Anchor = (System.Windows.Forms.AnchorStyles)(resources.GetObject("ctrlDE.Anchor"));
			this.ctrlDE.AutoScroll = ((bool)(resources.GetObject("ctrlDE.AutoScroll")));
			this.ctrlDE.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("ctrlDE.AutoScrollMargin")));
			this.ctrlDE.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("ctrlDE.AutoScrollMinSize")));
			this.ctrlDE.BackColor = System.Drawing.Color.Transparent;
			this.ctrlDE.BackgroundImage = (System.Drawing.Image)(resources.GetObject("ctrlDE.BackgroundImage"));
			this.ctrlDE.Dock = (System.Windows.Forms.DockStyle)(resources.GetObject("ctrlDE.Dock"));
			this.ctrlDE.Enabled = ((bool)(resources.GetObject("ctrlDE.Enabled")));
			this.ctrlDE.Font = ((System.Drawing.Font)(resources.GetObject("ctrlDE.Font")));
			this.ctrlDE.ImeMode = (System.Windows.Forms.ImeMode)(resources.GetObject("ctrlDE.ImeMode"));
			this.ctrlDE.InstantSliderChange = true;
			this.ctrlDE.LightSmoothing = 1;
			this.ctrlDE.Location = ((System.Drawing.Point)(resources.GetObject("ctrlDE.Location")));
			this.ctrlDE.Name = "ctrlDE";
			this.ctrlDE.RightToLeft = (System.Windows.Forms.RightToLeft)(resources.GetObject("ctrlDE.RightToLeft"));
			this.ctrlDE.ShowHistogram = false;
			this.ctrlDE.Size = ((System.Drawing.Size)(resources.GetObject("ctrlDE.Size")));
			this.ctrlDE.TabIndex = ((int)(resources.GetObject("ctrlDE.TabIndex")));
			this.ctrlDE.Visible = ((bool)(resources.GetObject("ctrlDE.Visible")));
			this.ctrlDE.SizeChanged += new System.EventHandler(this.ctrlDE_SizeChanged);
			// 
			// tbpToneCompressor
			// 
			this.tbpToneCompressor.AccessibleDescription = resources.GetString("tbpToneCompressor.AccessibleDescription");
			this.tbpToneCompressor.AccessibleName = resources.GetString("tbpToneCompressor.AccessibleName");
			this.tbpToneCompressor.Anchor = (System.Windows.Forms.AnchorStyles)(resources.GetObject("tbpToneCompressor.Anchor"));
			this.tbpToneCompressor.AutoScroll = ((bool)(resources.GetObject("tbpToneCompressor.AutoScroll")));
			this.tbpToneCompressor.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("tbpToneCompressor.AutoScrollMargin")));
			this.tbpToneCompressor.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("tbpToneCompressor.AutoScrollMinSize")));
			this.tbpToneCompressor.BackColor = System.Drawing.Color.Transparent;
			this.tbpToneCompressor.BackgroundImage = (System.Drawing.Image)(resources.GetObject("tbpToneCompressor.BackgroundImage"));
			this.tbpToneCompressor.Controls.Add(this.ctrlTC);
			this.tbpToneCompressor.Dock = (System.Windows.Forms.DockStyle)(resources.GetObject("tbpToneCompressor.Dock"));
			this.tbpToneCompressor.Enabled = ((bool)(resources.GetObject("tbpToneCompressor.Enabled")));
			this.tbpToneCompressor.Font = ((System.Drawing.Font)(resources.GetObject("tbpToneCompressor.Font")));
			this.tbpToneCompressor.ImageIndex = ((int)(resources.GetObject("tbpToneCompressor.ImageIndex")));
			this.tbpToneCompressor.ImeMode = (System.Windows.Forms.ImeMode)(resources.GetObject("tbpToneCompressor.ImeMode"));
			this.tbpToneCompressor.Location = ((System.Drawing.Point)(resources.GetObject("tbpToneCompressor.Location")));
			this.tbpToneCompressor.Name = "tbpToneCompressor";
			this.tbpToneCompressor.RightToLeft = (System.Windows.Forms.RightToLeft)(resources.GetObject("tbpToneCompressor.RightToLeft"));
			this.tbpToneCompressor.Size = ((System.Drawing.Size)(resources.GetObject("tbpToneCompressor.Size")));
			this.tbpToneCompressor.TabIndex = ((int)(resources.GetObject("tbpToneCompressor.TabIndex")));
			this.tbpToneCompressor.Text = resources.GetString("tbpToneCompressor.Text");
			this.tbpToneCompressor.ToolTipText = resources.GetString("tbpToneCompressor.ToolTipText");
			this.tbpToneCompressor.Visible = ((bool)(resources.GetObject("tbpToneCompressor.Visible")));
			// 
			// ctrlTC
			// 
			this.ctrlTC.AccessibleDescription = resources.GetString("ctrlTC.AccessibleDescription");
			this.ctrlTC.AccessibleName = resources.GetString("ctrlTC.AccessibleName");
			this.ctrlTC.Anchor = (System.Windows.Forms.AnchorStyles)(resources.GetObject("ctrlTC.Anchor"));
			this.ctrlTC.AutoScroll = ((bool)(resources.GetObject("ctrlTC.AutoScroll")));
			this.ctrlTC.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("ctrlTC.AutoScrollMargin")));
			this.ctrlTC.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("ctrlTC.AutoScrollMinSize")));
			this.ctrlTC.BackColor = System.Drawing.Color.Transparent;
			this.ctrlTC.BackgroundImage = (System.Drawing.Image)(resources.GetObject("ctrlTC.BackgroundImage"));
			this.ctrlTC.Dock = (System.Windows.Forms.DockStyle)(resources.GetObject("ctrlTC.Dock"));
			this.ctrlTC.Enabled = ((bool)(resources.GetObject("ctrlTC.Enabled")));
			this.ctrlTC.Font = ((System.Drawing.Font)(resources.GetObject("ctrlTC.Font")));
			this.ctrlTC.ImeMode = (System.Windows.Forms.ImeMode)(resources.GetObject("ctrlTC.ImeMode"));
			this.ctrlTC.InstantSliderChange = true;
			this.ctrlTC.Location = ((System.Drawing.Point)(resources.GetObject("ctrlTC.Location")));
			this.ctrlTC.Name = "ctrlTC";
			this.ctrlTC.RightToLeft = (System.Windows.Forms.RightToLeft)(resources.GetObject("ctrlTC.RightToLeft"));
			this.ctrlTC.ShowHistogram = false;
			this.ctrlTC.Size = ((System.Drawing.Size)(resources.GetObject("ctrlTC.Size")));
			this.ctrlTC.TabIndex = ((int)(resources.GetObject("ctrlTC.TabIndex")));
			this.ctrlTC.Visible = ((bool)(resources.GetObject("ctrlTC.Visible")));
			// 
			// tbcToneMapping
			// 
			this.tbcToneMapping.AccessibleDescription = resources.GetString("tbcToneMapping.AccessibleDescription");
			this.tbcToneMapping.AccessibleName = resources.GetString("tbcToneMapping.AccessibleName");
			this.tbcToneMapping.Alignment = ((System.Windows.Forms.TabAlignment)(resources.GetObject("tbcToneMapping.Alignment")));
			this.tbcToneMapping.Anchor = (System.Windows.Forms.AnchorStyles)(resources.GetObject("tbcToneMapping.Anchor"));
			this.tbcToneMapping.Appearance = ((System.Windows.Forms.TabAppearance)(resources.GetObject("tbcToneMapping.Appearance")));
			this.tbcToneMapping.BackgroundImage = (System.Drawing.Image)(resources.GetObject("tbcToneMapping.BackgroundImage"));
			this.tbcToneMapping.Controls.Add(this.tbpDetailsEnhancer);
			this.tbcToneMapping.Controls.Add(this.tbpToneCompressor);
			this.tbcToneMapping.Dock = (System.Windows.Forms.DockStyle)(resources.GetObject("tbcToneMapping.Dock"));
			this.tbcToneMapping.Enabled = ((bool)(resources.GetObject("tbcToneMapping.Enabled")));
			this.tbcToneMapping.Font = ((System.Drawing.Font)(resources.GetObject("tbcToneMapping.Font")));
			this.tbcToneMapping.ImeMode = (System.Windows.Forms.ImeMode)(resources.GetObject("tbcToneMapping.ImeMode"));
			this.tbcToneMapping.ItemSize = ((System.Drawing.Size)(resources.GetObject("tbcToneMapping.ItemSize")));
			this.tbcToneMapping.Location = ((System.Drawing.Point)(resources.GetObject("tbcToneMapping.Location")));
			this.tbcToneMapping.Name = "tbcToneMapping";
			this.tbcToneMapping.Padding = ((System.Drawing.Point)(resources.GetObject("tbcToneMapping.Padding")));
			this.tbcToneMapping.RightToLeft = (System.Windows.Forms.RightToLeft)(resources.GetObject("tbcToneMapping.RightToLeft"));
			this.tbcToneMapping.SelectedIndex = 0;
			this.tbcToneMapping.ShowToolTips = ((bool)(resources.GetObject("tbcToneMapping.ShowToolTips")));
			this.tbcToneMapping.Size = ((System.Drawing.Size)(resources.GetObject("tbcToneMapping.Size")));
			this.tbcToneMapping.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
			this.tbcToneMapping.TabIndex = ((int)(resources.GetObject("tbcToneMapping.TabIndex")));
			this.tbcToneMapping.Text = resources.GetString("tbcToneMapping.Text");
			this.tbcToneMapping.Visible = ((bool)(resources.GetObject("tbcToneMapping.Visible")));
			this.tbcToneMapping.SelectedIndexChanged += new System.EventHandler(this.MethodChanged);
			// 
			// panelProcess
			// 
			this.panelProcess.AccessibleDescription = resources.GetString("panelProcess.AccessibleDescription");
			this.panelProcess.AccessibleName = resources.GetString("panelProcess.AccessibleName");
			this.panelProcess.Anchor = (System.Windows.Forms.AnchorStyles)(resources.GetObject("panelProcess.Anchor"));
			this.panelProcess.AutoScroll = ((bool)(resources.GetObject("panelProcess.AutoScroll")));
			this.panelProcess.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("panelProcess.AutoScrollMargin")));
			this.panelProcess.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("panelProcess.AutoScrollMinSize")));
			this.panelProcess.BackColor = System.Drawing.Color.FromArgb(190, 190, 190);
			this.panelProcess.BackgroundImage = (System.Drawing.Image)(resources.GetObject("panelProcess.BackgroundImage"));
			this.panelProcess.Controls.Add(this.panelAction);
			this.panelProcess.Controls.Add(this.lblProgress);
			this.panelProcess.Controls.Add(this.progressBar);
			this.panelProcess.ControlType = Quarevel.Misc.ECustomControlType.Default;
			this.panelProcess.Dock = (System.Windows.Forms.DockStyle)(resources.GetObject("panelProcess.Dock"));
			this.panelProcess.Enabled = ((bool)(resources.GetObject("panelProcess.Enabled")));
			this.panelProcess.Font = ((System.Drawing.Font)(resources.GetObject("panelProcess.Font")));
			this.panelProcess.ImeMode = (System.Windows.Forms.ImeMode)(resources.GetObject("panelProcess.ImeMode"));
			this.panelProcess.Location = ((System.Drawing.Point)(resources.GetObject("panelProcess.Location")));
			this.panelProcess.Name = "panelProcess";
			this.panelProcess.RightToLeft = (System.Windows.Forms.RightToLeft)(resources.GetObject("panelProcess.RightToLeft"));
			this.panelProcess.Size = ((System.Drawing.Size)(resources.GetObject("panelProcess.Size")));
			this.panelProcess.TabIndex = ((int)(resources.GetObject("panelProcess.TabIndex")));
			this.panelProcess.Text = resources.GetString("panelProcess.Text");
			this.panelProcess.Visible = ((bool)(resources.GetObject("panelProcess.Visible")));
			// 
			// panelControls
			// 
			this.panelControls.AccessibleDescription = resources.GetString("panelControls.AccessibleDescription");
			this.panelControls.AccessibleName = resources.GetString("panelControls.AccessibleName");
			this.panelControls.Anchor = (System.Windows.Forms.AnchorStyles)(resources.GetObject("panelControls.Anchor"));
			this.panelControls.AutoScroll = ((bool)(resources.GetObject("panelControls.AutoScroll")));
			this.panelControls.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("panelControls.AutoScrollMargin")));
			this.panelControls.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("panelControls.AutoScrollMinSize")));
			this.panelControls.BackColor = System.Drawing.Color.FromArgb(190, 190, 190);
			this.panelControls.BackgroundImage = (System.Drawing.Image)(resources.GetObject("panelControls.BackgroundImage"));
			this.panelControls.Controls.Add(this.lblPreset);
			this.panelControls.Controls.Add(this.ctrlPreset);
			this.panelControls.Controls.Add(this.btnRedo);
			this.panelControls.Controls.Add(this.btnUndo);
			this.panelControls.ControlType = Quarevel.Misc.ECustomControlType.Commands;
			this.panelControls.Dock = (System.Windows.Forms.DockStyle)(resources.GetObject("panelControls.Dock"));
			this.panelControls.Enabled = ((bool)(resources.GetObject("panelControls.Enabled")));
			this.panelControls.Font = ((System.Drawing.Font)(resources.GetObject("panelControls.Font")));
			this.panelControls.ImeMode = (System.Windows.Forms.ImeMode)(resources.GetObject("panelControls.ImeMode"));
			this.panelControls.Location = ((System.Drawing.Point)(resources.GetObject("panelControls.Location")));
			this.panelControls.Name = "panelControls";
			this.panelControls.RightToLeft = (System.Windows.Forms.RightToLeft)(resources.GetObject("panelControls.RightToLeft"));
			this.panelControls.Size = ((System.Drawing.Size)(resources.GetObject("panelControls.Size")));
			this.panelControls.TabIndex = ((int)(resources.GetObject("panelControls.TabIndex")));
			this.panelControls.Text = resources.GetString("panelControls.Text");
			this.panelControls.Visible = ((bool)(resources.GetObject("panelControls.Visible")));
			// 
			// lblPreset
			// 
			this.lblPreset.AccessibleDescription = resources.GetString("lblPreset.AccessibleDescription");
			this.lblPreset.AccessibleName = resources.GetString("lblPreset.AccessibleName");
			this.lblPreset.Anchor = (System.Windows.Forms.AnchorStyles)(resources.GetObject("lblPreset.Anchor"));
			this.lblPreset.AutoSize = ((bool)(resources.GetObject("lblPreset.AutoSize")));
			this.lblPreset.Dock = (System.Windows.Forms.DockStyle)(resources.GetObject("lblPreset.Dock"));
			this.lblPreset.Enabled = ((bool)(resources.GetObject("lblPreset.Enabled")));
			this.lblPreset.Font = ((System.Drawing.Font)(resources.GetObject("lblPreset.Font")));
			this.lblPreset.Image = (System.Drawing.Image)(resources.GetObject("lblPreset.Image"));
			this.lblPreset.ImageAlign = (System.Drawing.ContentAlignment)(resources.GetObject("lblPreset.ImageAlign"));
			this.lblPreset.ImageIndex = ((int)(resources.GetObject("lblPreset.ImageIndex")));
			this.lblPreset.ImeMode = (System.Windows.Forms.ImeMode)(resources.GetObject("lblPreset.ImeMode"));
			this.lblPreset.Location = ((System.Drawing.Point)(resources.GetObject("lblPreset.Location")));
			this.lblPreset.Name = "lblPreset";
			this.lblPreset.RightToLeft = (System.Windows.Forms.RightToLeft)(resources.GetObject("lblPreset.RightToLeft"));
			this.lblPreset.Size = ((System.Drawing.Size)(resources.GetObject("lblPreset.Size")));
			this.lblPreset.TabIndex = ((int)(resources.GetObject("lblPreset.TabIndex")));
			this.lblPreset.Text = resources.GetString("lblPreset.Text");
			this.lblPreset.TextAlign = (System.Drawing.ContentAlignment)(resources.GetObject("lblPreset.TextAlign"));
			this.lblPreset.Visible = ((bool)(resources.GetObject("lblPreset.Visible")));
			// 
			// ctrlPreset
			// 
			this.ctrlPreset.AccessibleDescription = resources.GetString("ctrlPreset.AccessibleDescription");
			this.ctrlPreset.AccessibleName = resources.GetString("ctrlPreset.AccessibleName");
			this.ctrlPreset.AllowSave = true;
			this.ctrlPreset.Anchor = (System.Windows.Forms.AnchorStyles)(resources.GetObject("ctrlPreset.Anchor"));
			this.ctrlPreset.AutoScroll = ((bool)(resources.GetObject("ctrlPreset.AutoScroll")));
			this.ctrlPreset.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("ctrlPreset.AutoScrollMargin")));
			this.ctrlPreset.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("ctrlPreset.AutoScrollMinSize")));
			this.ctrlPreset.BackColor = System.Drawing.Color.Transparent;
			this.ctrlPreset.BackgroundImage = (System.Drawing.Image)(resources.GetObject("ctrlPreset.BackgroundImage"));
			this.ctrlPreset.BlendingType = Quarevel.Misc.EBlendingType.PhotographicImage;
			this.ctrlPreset.Dock = (System.Windows.Forms.DockStyle)(resources.GetObject("ctrlPreset.Dock"));
			this.ctrlPreset.Enabled = ((bool)(resources.GetObject("ctrlPreset.Enabled")));
			this.ctrlPreset.Font = ((System.Drawing.Font)(resources.GetObject("ctrlPreset.Font")));
			this.ctrlPreset.ImeMode = (System.Windows.Forms.ImeMode)(resources.GetObject("ctrlPreset.ImeMode"));
			this.ctrlPreset.Location = ((System.Drawing.Point)(resources.GetObject("ctrlPreset.Location")));
			this.ctrlPreset.Method = Quarevel.Misc.EToneMappingMethod.Tone_Compressor;
			this.ctrlPreset.Name = "ctrlPreset";
			this.ctrlPreset.RightToLeft = (System.Windows.Forms.RightToLeft)(resources.GetObject("ctrlPreset.RightToLeft"));
			this.ctrlPreset.Size = ((System.Drawing.Size)(resources.GetObject("ctrlPreset.Size")));
			this.ctrlPreset.TabIndex = ((int)(resources.GetObject("ctrlPreset.TabIndex")));
			this.ctrlPreset.Visible = ((bool)(resources.GetObject("ctrlPreset.Visible")));
			// 
			// panelCommand
			// 
			this.panelCommand.AccessibleDescription = resources.GetString("panelCommand.AccessibleDescription");
			this.panelCommand.AccessibleName = resources.GetString("panelCommand.AccessibleName");
			this.panelCommand.Anchor = (System.Windows.Forms.AnchorStyles)(resources.GetObject("panelCommand.Anchor"));
			this.panelCommand.AutoScroll = ((bool)(resources.GetObject("panelCommand.AutoScroll")));
			this.panelCommand.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("panelCommand.AutoScrollMargin")));
			this.panelCommand.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("panelCommand.AutoScrollMinSize")));
			this.panelCommand.BackgroundImage = (System.Drawing.Image)(resources.GetObject("panelCommand.BackgroundImage"));
			this.panelCommand.Controls.Add(this.dclHelp);
			this.panelCommand.Controls.Add(this.pnlInside);
			this.panelCommand.Dock = (System.Windows.Forms.DockStyle)(resources.GetObject("panelCommand.Dock"));
			this.panelCommand.Enabled = ((bool)(resources.GetObject("panelCommand.Enabled")));
			this.panelCommand.Font = ((System.Drawing.Font)(resources.GetObject("panelCommand.Font")));
			this.panelCommand.ImeMode = (System.Windows.Forms.ImeMode)(resources.GetObject("panelCommand.ImeMode"));
			this.panelCommand.Location = ((System.Drawing.Point)(resources.GetObject("panelCommand.Location")));
			this.panelCommand.Name = "panelCommand";
			this.panelCommand.RightToLeft = (System.Windows.Forms.RightToLeft)(resources.GetObject("panelCommand.RightToLeft"));
			this.panelCommand.Size = ((System.Drawing.Size)(resources.GetObject("panelCommand.Size")));
			this.panelCommand.TabIndex = ((int)(resources.GetObject("panelCommand.TabIndex")));
			this.panelCommand.Text = resources.GetString("panelCommand.Text");
			this.panelCommand.Visible = ((bool)(resources.GetObject("panelCommand.Visible")));
			// 
			// dclHelp
			// 
			this.dclHelp.AccessibleDescription = resources.GetString("dclHelp.AccessibleDescription");
			this.dclHelp.AccessibleName = resources.GetString("dclHelp.AccessibleName");
			this.dclHelp.Anchor = (System.Windows.Forms.AnchorStyles)(resources.GetObject("dclHelp.Anchor"));
			this.dclHelp.AutoScroll = ((bool)(resources.GetObject("dclHelp.AutoScroll")));
			this.dclHelp.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("dclHelp.AutoScrollMargin")));
			this.dclHelp.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("dclHelp.AutoScrollMinSize")));
			this.dclHelp.BackColor = System.Drawing.Color.FromArgb(190, 190, 190);
			this.dclHelp.BackgroundImage = (System.Drawing.Image)(resources.GetObject("dclHelp.BackgroundImage"));
			this.dclHelp.ButtonSize = new System.Drawing.Size(200, 18);
			this.dclHelp.ButtonText = resources.GetString("dclHelp.ButtonText");
			this.dclHelp.Controls.Add(this.lblHelp);
			this.dclHelp.Dock = (System.Windows.Forms.DockStyle)(resources.GetObject("dclHelp.Dock"));
			this.dclHelp.Enabled = ((bool)(resources.GetObject("dclHelp.Enabled")));
			this.dclHelp.Expanded = false;
			this.dclHelp.Font = ((System.Drawing.Font)(resources.GetObject("dclHelp.Font")));
			this.dclHelp.ImageIcon = null;
			this.dclHelp.ImeMode = (System.Windows.Forms.ImeMode)(resources.GetObject("dclHelp.ImeMode"));
			this.dclHelp.Location = ((System.Drawing.Point)(resources.GetObject("dclHelp.Location")));
			this.dclHelp.Name = "dclHelp";
			this.dclHelp.RightToLeft = (System.Windows.Forms.RightToLeft)(resources.GetObject("dclHelp.RightToLeft"));
			this.dclHelp.ShowIcon = false;
			this.dclHelp.Size = ((System.Drawing.Size)(resources.GetObject("dclHelp.Size")));
			this.dclHelp.SizeOriginal = new System.Drawing.Size(240, 56);
			this.dclHelp.TabIndex = ((int)(resources.GetObject("dclHelp.TabIndex")));
			this.dclHelp.Visible = ((bool)(resources.GetObject("dclHelp.Visible")));
			// 
			// lblHelp
			// 
			this.lblHelp.AccessibleDescription = resources.GetString("lblHelp.AccessibleDescription");
			this.lblHelp.AccessibleName = resources.GetString("lblHelp.AccessibleName");
			this.lblHelp.Anchor = (System.Windows.Forms.AnchorStyles)(resources.GetObject("lblHelp.Anchor"));
			this.lblHelp.AutoSize = ((bool)(resources.GetObject("lblHelp.AutoSize")));
			this.lblHelp.BackColor = System.Drawing.Color.FromArgb(190, 190, 190);
			this.lblHelp.Dock = (System.Windows.Forms.DockStyle)(resources.GetObject("lblHelp.Dock"));
			this.lblHelp.Enabled = ((bool)(resources.GetObject("lblHelp.Enabled")));
			this.lblHelp.Font = ((System.Drawing.Font)(resources.GetObject("lblHelp.Font")));
			this.lblHelp.Image = (System.Drawing.Image)(resources.GetObject("lblHelp.Image"));
			this.lblHelp.ImageAlign = (System.Drawing.ContentAlignment)(resources.GetObject("lblHelp.ImageAlign"));
			this.lblHelp.ImageIndex = ((int)(resources.GetObject("lblHelp.ImageIndex")));
			this.lblHelp.ImeMode = (System.Windows.Forms.ImeMode)(resources.GetObject("lblHelp.ImeMode"));
			this.lblHelp.Location = ((System.Drawing.Point)(resources.GetObject("lblHelp.Location")));
			this.lblHelp.Name = "lblHelp";
			this.lblHelp.RightToLeft = (System.Windows.Forms.RightToLeft)(resources.GetObject("lblHelp.RightToLeft"));
			this.lblHelp.Size = ((System.Drawing.Size)(resources.GetObject("lblHelp.Size")));
			this.lblHelp.TabIndex = ((int)(resources.GetObject("lblHelp.TabIndex")));
			this.lblHelp.Text = resources.GetString("lblHelp.Text");
			this.lblHelp.TextAlign = (System.Drawing.ContentAlignment)(resources.GetObject("lblHelp.TextAlign"));
			this.lblHelp.Visible = ((bool)(resources.GetObject("lblHelp.Visible")));
			// 
			// pnlInside
			// 
			this.pnlInside.AccessibleDescription = resources.GetString("pnlInside.AccessibleDescription");
			this.pnlInside.AccessibleName = resources.GetString("pnlInside.AccessibleName");
			this.pnlInside.Anchor = (System.Windows.Forms.AnchorStyles)(resources.GetObject("pnlInside.Anchor"));
			this.pnlInside.AutoScroll = ((bool)(resources.GetObject("pnlInside.AutoScroll")));
			this.pnlInside.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("pnlInside.AutoScrollMargin")));
			this.pnlInside.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("pnlInside.AutoScrollMinSize")));
			this.pnlInside.BackgroundImage = (System.Drawing.Image)(resources.GetObject("pnlInside.BackgroundImage"));
			this.pnlInside.Controls.Add(this.panelControls);
			this.pnlInside.Controls.Add(this.btnOK);
			this.pnlInside.Dock = (System.Windows.Forms.DockStyle)(resources.GetObject("pnlInside.Dock"));
			this.pnlInside.Enabled = ((bool)(resources.GetObject("pnlInside.Enabled")));
			this.pnlInside.Font = ((System.Drawing.Font)(resources.GetObject("pnlInside.Font")));
			this.pnlInside.ImeMode = (System.Windows.Forms.ImeMode)(resources.GetObject("pnlInside.ImeMode"));
			this.pnlInside.Location = ((System.Drawing.Point)(resources.GetObject("pnlInside.Location")));
			this.pnlInside.Name = "pnlInside";
			this.pnlInside.RightToLeft = (System.Windows.Forms.RightToLeft)(resources.GetObject("pnlInside.RightToLeft"));
			this.pnlInside.Size = ((System.Drawing.Size)(resources.GetObject("pnlInside.Size")));
			this.pnlInside.TabIndex = ((int)(resources.GetObject("pnlInside.TabIndex")));
			this.pnlInside.Text = resources.GetString("pnlInside.Text");
			this.pnlInside.Visible = ((bool)(resources.GetObject("pnlInside.Visible")));
			// 
			// ToneMappingForm
			// 
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScaleBaseSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScaleBaseSize")));
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackColor = System.Drawing.Color.DarkGray;
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.ClientSize = ((System.Drawing.Size)(resources.GetObject("$this.ClientSize")));
			this.Controls.Add(this.panelCommand);
			this.Controls.Add(this.panelProcess);
			this.Controls.Add(this.tbcToneMapping);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.MaximumSize = ((System.Drawing.Size)(resources.GetObject("$this.MaximumSize")));
			this.MinimumSize = ((System.Drawing.Size)(resources.GetObject("$this.MinimumSize")));
			this.Name = "ToneMappingForm";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.StartPosition = ((System.Windows.Forms.FormStartPosition)(resources.GetObject("$this.StartPosition")));
			this.Text = resources.GetString("$this.Text");
			this.tbpDetailsEnhancer.ResumeLayout(false);
			this.tbpToneCompressor.ResumeLayout(false);
			this.tbcToneMapping.ResumeLayout(false);
			this.panelProcess.ResumeLayout(false);
			this.panelControls.ResumeLayout(false);
			this.panelCommand.ResumeLayout(false);
			this.dclHelp.ResumeLayout(false);
			this.pnlInside.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		private void ApplyToneMapPreview()
		{
			MainForm.Instance.SetWaitingCursor();
			try
			{
			}
			finally
			{
				// Restored in finally, so the normal cursor returns even if the body throws.
				MainForm.Instance.SetNormalCursor();
			}
		}

		private void SlidersValueChanged(object obj, SliderArgs args)
		{
			ApplyToneMapPreview();
		}

		private void ButtonOkClick(object sender, EventArgs e)
		{
            try
            {
                // The handlers run synchronously; the cursor is reset after they return or throw.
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

		private void ButtonCancelClick(object sender, EventArgs e)
		{
			FireToneMappingStopped();
			btnOK.Visible = true;
		}
		private void SetToolTips()
		{
			// Tooltips are registered on the current control's ToolTip, which is the one
			// InnerControlMouseHover queries for help text.
			ToolTip ttp = CurrentToneMappingControl.ToolTipInstance;

			ttp.SetToolTip(btnUndo, LocalText.TooltipCmdUndo);
			ttp.SetToolTip(btnRedo, LocalText.TooltipCmdRedo);
			// The tooltip text depends on reimportToLightroom, matching the button text chosen in
			// OnLoad.
			ttp.SetToolTip(btnOK, !reimportToLightroom
						? LocalText.TextToolTipProcessButtonTM
						: LocalText.TextTooltipProcessButtonToLightroom
						);
		}
		/// <summary>
		/// Hooks hover on every nested control recursively, so any control with a tooltip can
		/// update the help panel.
		/// </summary>
		private void SetHelpHandlers(Control parCtrl)
		{
			foreach (Control c in parCtrl.Controls)
			{
				if (c.HasChildren)
					SetHelpHandlers(c);
				// Every child is hooked after its own children; the form itself is not. Each call
				// adds another subscription.
				c.MouseHover += new System.EventHandler(InnerControlMouseHover);
			}
		}
		private void SetHelpHandlers()
		{
			SetHelpHandlers(this);
		}

		/// <summary>
		/// The width is taken before base.OnLoad and applied afterward, scaled by the main window's
		/// DPI ratio. For example, a 255-wide form at a 1.25 ratio becomes (255+5)*1.25 = 325.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			Size size = Size;
			size.Width = (int)((Bounds.Width + 5) * MainForm.Instance.DpiRatioX);

			base.OnLoad (e);

			Size = new Size(size.Width, Height);

			// Hooked here rather than in the constructor, so expanding the help panel resizes the
			// form only after load.
			dclHelp.ExpandedChanged += new System.EventHandler(ExpandedChanged);
			SetEnability();

			if (reimportToLightroom)
				this.btnOK.Text = LocalText.TextButtonProcessToLightroom;

			SetToolTips();
			SetHelpHandlers();

			// Tooltips only feed the help panel through GetToolTip; they are never shown as
			// popups.
			CurrentToneMappingControl.ToolTipInstance.Active = false;
			// Sets the help label's visibility to match the panel's initial expanded state.
			SetToolTipEnability();
			progressBar.Visible = false;
		}

		/// <summary>
		/// Maximum is set before Value so that Value stays within the bar's range.
		/// </summary>
		private void NotifyProgress(string text, int progress, int total)
		{
			// A progress value outside 0 to total makes the Value assignment throw. For example,
			// 30 of 120 shows a quarter-full bar.
			progressBar.Minimum = 0;
			progressBar.Maximum = total;
			progressBar.Value = progress;
			progressBar.Visible = true;
            lblProgress.Text = text;
		}
        
		private void NotifyStopProgress()
		{
			// Hides the bar and clears the label text.
			progressBar.Visible = false;
            lblProgress.Text = "";
		}

		private void ButtonUndoClick(object sender, EventArgs e)
		{
			// Acts on whichever preset MethodChanged bound most recently.
			ctrlPreset.Undo();
		}

		private void ButtonRedoClick(object sender, EventArgs e)
		{
			ctrlPreset.Redo();
		}

		private void LightSmoothingCheckedChanged(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Shows only the preset whose method matches the new tab and rebinds ctrlPreset to it, so
		/// undo, redo and the buttons' enabled state follow the selected method.
		/// </summary>
		private void MethodChanged(object sender, EventArgs e)
		{
			foreach (PresetControl preset in presets)
			{
				// Presets are matched to the tab by tone-mapping method, not by index.
				if (preset.Method == CurrentToneMappingControl.Method)
				{
					preset.Visible = true;
					ctrlPreset = preset;
				}
				else
                {
					preset.Visible = false;
                }
			}

			SetEnability();

            // Only indexes 0 (DE) and 1 (TC) are method tabs that update curMethodIndex and raise
            // events.
            if (tbcToneMapping.SelectedIndex < 2)
            {
				curMethodIndex = tbcToneMapping.SelectedIndex;
                FireSettingsChangedEvent();
                FireMethodChangedEvent();
            }

			// Resizes only when the new page holds ctrlDE or ctrlTC, using that control's height.
			foreach (Control c in tbcToneMapping.TabPages[tbcToneMapping.SelectedIndex].Controls)
				if (c == ctrlDE || c == ctrlTC)
					SetFormSize(c);
		}

		private void panelAction_Paint(object sender, PaintEventArgs e)
		{
		}

		/// <summary>
		/// The hooks are detached while the change is recorded so that updating the preset cannot
		/// trigger PresetSettingsChanged and push the settings back into the controls.
		/// </summary>
		private void ToneMappingSettingsChanged(bool manual)
		{
			// Both handlers subscribe to ctrlPreset at that moment; MethodChanged may have swapped
			// it, so register and unregister must see the same ctrlPreset.
			UnRegisterSettingsChangedHook();

			// Records the live control's settings on the active preset's undo list.
			ctrlPreset.AddSettingsToList(CurrentToneMappingControl.CurrentSettings);
			SetEnability();

			RegisterSettingsChangedHook();

			FireSettingsChangedEvent(manual);
		}

		/// <summary>
		/// This mirrors ToneMappingSettingsChanged. Setting slider values while still hooked would
		/// add the applied preset to the undo list again.
		/// </summary>
		private void PresetSettingsChanged(bool manual)
		{
			UnRegisterSettingsChangedHook();

			// Copies the preset's chosen setting into the live settings, then refreshes the
			// sliders from them.
			CurrentToneMappingControl.CurrentSettings
				.ApplySettings(ctrlPreset.CurrentSetting);
			CurrentToneMappingControl.SetSliderValues();

			SetEnability();

			RegisterSettingsChangedHook();

			FireSettingsChangedEvent(manual);
		}

		/// <summary>
		/// Saves both methods, not just the current one, so the next constructor can restore either
		/// method when UsePreviousSettings is on.
		/// </summary>
		public void SaveStickySettings()
		{
			foreach (ToneMappingControl ctrl in tmControls)
			{
				ctrl.CurrentSettings.SaveSticky();
			}
		}

		public void RefreshSelf()
		{
			CurrentToneMappingControl.RefreshSelf();
		}

		private void ctrlDE_SizeChanged(object sender, EventArgs e)
		{
			// Fires for ctrlDE whichever tab is selected.
			SetFormSize(ctrlDE);
		}

		private void SetToolTipEnability()
		{
			// The label is visible only while the help panel is expanded.
			lblHelp.Visible = dclHelp.Expanded;
		}

		/// <summary>
		/// Moves the command area by the difference between the help panel's expanded and collapsed
		/// heights, plus UndoRedoHeightAdjust in the same direction. For example, 56 versus 18 with
		/// the panel expanding gives 38 + 20 = 58.
		/// </summary>
		private void ExpandedChanged(object sender, EventArgs e)
		{
			DisclosureControl disclosure = (DisclosureControl)sender;

            int yOffset;
			// GetSize(bool) returns the panel's size for the given state, so the difference is the
			// height change caused by this toggle.
			Size actualSize = disclosure.GetSize(disclosure.Expanded);
			yOffset = actualSize.Height
                - disclosure.GetSize(!disclosure.Expanded).Height + (disclosure.Expanded ? UndoRedoHeightAdjust : -UndoRedoHeightAdjust);

			SuspendLayout();

			// pnlInside moves inside the command panel, and the command panel's Top and Height
			// both change by the same offset before SetFormSize rebuilds the form height from it.
			pnlInside.Location = new Point(pnlInside.Left, pnlInside.Top +
				yOffset);
			panelCommand.SetBounds(
				panelCommand.Left,
				panelCommand.Top + yOffset,
				panelCommand.Width,
				panelCommand.Height + yOffset);

			SetFormSize(CurrentToneMappingControl);

			ResumeLayout();

			// The parent is refreshed so that areas the form uncovered by shrinking are repainted.
			if (Parent != null)
				Parent.Refresh();
			SetToolTipEnability();
		}

		private static Size GetLabelSize(Label lb, string text, int fixedWidth)
		{
			Size result;
			using (Graphics g = lb.CreateGraphics())
			{
				// MeasureString wraps at fixedWidth. SizeF.ToSize truncates, so a height of 41.7
				// becomes 41.
				result = g.MeasureString(text, lb.Font, fixedWidth).ToSize();
			}

			return result;
		}

		private static Size GetLabelSize(Label lb, string text)
		{
			// Measures at the label's current width, so only the height adapts to the text.
			return GetLabelSize(lb, text, lb.Width);
		}
		/// <summary>
		/// Resizes the help label to fit the hovered control's tooltip and shifts everything below
		/// it by the same amount. Hovers with no tooltip text leave the label unchanged.
		/// </summary>
		private void InnerControlMouseHover(object sender, EventArgs e)
		{
			if (dclHelp.Expanded)
			{
				string newHelpText = CurrentToneMappingControl.ToolTipInstance.GetToolTip((Control)sender);
				if (newHelpText.Trim().Length > 0)
				{
					Size newSize = GetLabelSize(lblHelp, newHelpText);
					// The label is never shorter than the collapsed help panel. Taller text gets
					// 10 pixels of padding.
					if (newSize.Height < minHelpHeight)
						newSize.Height = minHelpHeight;
					else
						newSize.Height += 10;
					if (newSize.Height != lblHelp.Height)
					{
						// For example, a 60-high label and text measuring 80 (padded to 90) give
						// an offset of 30. The help panel, pnlInside and the command panel all
						// shift by 30, and then SetFormSize rebuilds the form height.
						int yOffset = newSize.Height - lblHelp.Height;
						dclHelp.Size = new Size(dclHelp.Width, dclHelp.Height + yOffset);
						pnlInside.Location = new Point(pnlInside.Left, pnlInside.Top + yOffset);
						tbcToneMapping.SuspendLayout();
						panelCommand.SetBounds(
							panelCommand.Left,
							panelCommand.Top + yOffset,
							panelCommand.Width,
							panelCommand.Height + yOffset);
						SetFormSize(CurrentToneMappingControl);
						tbcToneMapping.ResumeLayout();
					}

					// Text is replaced even when the height is unchanged, so equal-height help
					// updates in place.
					lblHelp.Text = newHelpText;
					lblHelp.Size = new Size(lblHelp.Width, newSize.Height);
				}
			}
		}
	}
}
