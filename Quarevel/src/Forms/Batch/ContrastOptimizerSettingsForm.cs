/*
 * Shows the contrast optimizer sliders and a preset picker in one dialog, for either a batch run
 * or a single file. The constructor swaps the designer's preset control for one built for the
 * contrast optimizer method, with saving and deleting turned off. Choosing a preset copies its
 * values into the slider control's settings and refreshes the sliders. A file watcher on the XMP
 * settings folder runs only between OnLoad and OnClosed: it drops changed preset files from the
 * XmpSettings cache and hands the preset update to the UI thread.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using Quarevel;
using ZaltaNix;
using ZaltaNix.ToneMapping;
using Quarevel.Forms.ToneMapping;
using AldeFen.Processing;
using AldeFen.Processing.Settings;
using Quarevel.Misc;


namespace Quarevel.Forms.Batch
{
	///<summary>
	///Contrast Optimizer Settings dialog box.
	///</summary>
	/// 
	public class ContrastOptimizerSettingsForm : QuarevelForm
	{
		#region Controls

		private RoundedPanel pnlOptimizer;
		private PresetControl ctrlPreset;
		private KButton btnOK;
		private System.ComponentModel.IContainer components;
		private KCheckBox chkUseXMPFile;
		private System.Windows.Forms.Label lblPreset;
		private System.Windows.Forms.Panel pnlPreset;
		private ContrastOptimizerControl ctrlContrastOptimizer;
		private System.IO.FileSystemWatcher presetsWatcher;
		/// <summary>
		/// Height of the slider control right after construction. OnLoad subtracts the current
		/// height from it to find how far to shrink the dialog, then stores the new height.
		/// </summary>
		private int initHeightTC;

		#endregion


		#region Public Properties

		/// <summary>
		/// Gives callers the slider control, whose CurrentSettings receive the values of each
		/// chosen preset.
		/// </summary>
		public ContrastOptimizerControl ContrastOptimizerUserControl
		{
			get { return this.ctrlContrastOptimizer; }
		}

		/// <summary>
		/// Reads and writes the checkbox directly, so the value can still be read in single-file
		/// mode, where the checkbox is hidden.
		/// </summary>
		public bool UseXMPFile
		{
			get { return this.chkUseXMPFile.Checked; }
			set { this.chkUseXMPFile.Checked = value; }
		}


		#endregion


		#region Constructors 
	
		/// <summary>
		/// With isSingleFile true, the preset panel, the OK button's position and the dialog all
		/// lose the checkbox height. For example, a 20-pixel checkbox makes each of them 20 pixels
		/// shorter or higher.
		/// </summary>
		public ContrastOptimizerSettingsForm(bool isSingleFile)
		{
			this.InitializeComponent();

			// For a single file process, there's no Use XMP File checkbox
			if (isSingleFile)
			{
				this.chkUseXMPFile.Visible = false;
				this.pnlPreset.Height -= this.chkUseXMPFile.Height; // resize panel
				this.btnOK.Top -= this.chkUseXMPFile.Height;
				this.btnOK.BringToFront();
				this.Size = new Size(this.Width, this.Height - this.chkUseXMPFile.Height); // resize dialog box
			}

			// Taken after InitializeComponent and after any single-file resize, so OnLoad measures
			// only the change that happens later.
			this.initHeightTC = this.ctrlContrastOptimizer.Height;


			// Preset control
			// Replicate preset control with save/delete buttons turned off
			PresetControl tmpPresetCtrl = new PresetControl(EToneMappingMethod.ContrastOptimizer);
			// The replacement copies the old control's bounds and colour, so the layout is
			// unchanged when the old one is disposed and the field reassigned.
			tmpPresetCtrl.Location = this.ctrlPreset.Location;
			tmpPresetCtrl.Size = this.ctrlPreset.Size;
			tmpPresetCtrl.BackColor = this.ctrlPreset.BackColor;
			tmpPresetCtrl.AllowSave = false;
			tmpPresetCtrl.AllowDelete = false;
			tmpPresetCtrl.CurrentSetting.DefaultSticky = false; // No favorite for batch for now
			tmpPresetCtrl.SettingsChanged += new Misc.QuarevelEvents.SettingsChangedHandler(PresetSettingsChanged);
			 
			this.Controls.Remove(this.ctrlPreset);
			this.ctrlPreset.Dispose();

			this.ctrlPreset = tmpPresetCtrl;
			this.pnlPreset.Controls.Add(this.ctrlPreset);
			// Sent to the back so the label, checkbox and button in the same panel draw over it.
			this.ctrlPreset.SendToBack();

			// Preset file watcher
			// Update presets in preset control when preset .xmp files are created, changed, deleted or renamed
			this.presetsWatcher = new System.IO.FileSystemWatcher();
			// No events are raised until OnLoad sets EnableRaisingEvents.
			this.presetsWatcher.Path = RegistryAccess.XmpSettingsPath;
			this.presetsWatcher.NotifyFilter = (System.IO.NotifyFilters.FileName | System.IO.NotifyFilters.DirectoryName | System.IO.NotifyFilters.LastWrite | System.IO.NotifyFilters.LastAccess);
			this.presetsWatcher.Filter = "*.xmp";
			this.presetsWatcher.Created += new System.IO.FileSystemEventHandler(this.PresetFileCreated);
			this.presetsWatcher.Changed += new System.IO.FileSystemEventHandler(this.PresetFileChanged);
			this.presetsWatcher.Deleted += new System.IO.FileSystemEventHandler(this.PresetFileChanged);
			this.presetsWatcher.Renamed += new System.IO.RenamedEventHandler(this.PresetFileChanged);
		}

		// Default constructor
		public ContrastOptimizerSettingsForm() : this(false) {}


		#endregion


		#region Public Methods

		/// <summary>
		/// Resets the preset selection first, then the sliders.
		/// </summary>
		public void SetDefault()
		{
			this.ctrlPreset.SetDefault();
			this.ctrlContrastOptimizer.Reset();
		}		

		#endregion


		#region Protected Methods

		protected override void Dispose( bool disposing )
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}


		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			// Once the form has closed, the handlers no longer try to invoke onto it.
			this.presetsWatcher.EnableRaisingEvents = false;
		}


		/// <summary>
		/// Example: if the slider control was 300 pixels tall at construction and is 260 now,
		/// heightDelta is 40, so the preset panel moves up 40 and the dialog shrinks by 40.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			// Remove space reserved on top for histogram or tool modes
			int heightDelta = this.initHeightTC - this.ctrlContrastOptimizer.Height;
			this.initHeightTC = this.ctrlContrastOptimizer.Height;
			this.pnlPreset.Top -= heightDelta;

			if (LocalText.IsLanguageGerman)
			{
				int controlWidth = SettingsAdjustmentsForm.DefaultSettingsWidth;
				int sliderWidth = SettingsAdjustmentsForm.DefaultSliderSize;
				// Sliders are sized to sliderWidth, and every child control, sliders included, is
				// placed at half the spare width. Example: 400 and 300 give an offset of 50.
				int halfWidthDiff = (controlWidth - sliderWidth) / 2;

				this.ctrlContrastOptimizer.Location = Point.Empty;
				this.ctrlContrastOptimizer.Size = new Size(controlWidth, this.ctrlContrastOptimizer.Height);

				// Adjust dialog width to fit the control
				int originalWidth = this.Width;
				// With widths 400 and 300, the dialog becomes 400 + 50 = 450 wide.
				this.Size = new Size(this.ctrlContrastOptimizer.Width + halfWidthDiff, this.Height - heightDelta);

				// Resize and repostion sliders and slider labels/controls
				foreach (Control ctrl in this.ctrlContrastOptimizer.AssociatedSliders)
				{
					ctrl.Size     = new Size(sliderWidth, ctrl.Height);
					ctrl.Location = new Point(0,          ctrl.Top);
				}

				foreach (Control ctrl in this.ctrlContrastOptimizer.Controls)
				{
					ctrl.Location = new Point(halfWidthDiff, ctrl.Top);
				}

				// Make preset panel span the entire width
				int deltaWidth = this.Width - originalWidth;
				int panelLeftMargin = 6;
				this.ctrlPreset.Width += deltaWidth - panelLeftMargin;
				this.ctrlPreset.Left  += panelLeftMargin;
				this.btnOK.Left = this.ctrlPreset.Right - this.btnOK.Width;
			}
			else
			{
				this.Size = new Size(this.Width, this.Height - heightDelta);
			}

			SetToolTips();

			// Turn off global tooltips to avoid interferences (slider labels...)
			this.ctrlContrastOptimizer.ToolTipInstance.Active = false;

			// start watching files now that files have been possibly modified
			this.presetsWatcher.EnableRaisingEvents = true;

			// Called last, so Load handlers see the final layout.
			base.OnLoad(e);
		}


		#endregion


		#region Private Methods

		#region Init

		/// <summary>
		/// Most sizes, positions and texts come from the form's resources. The preset control
		/// created here is replaced in the constructor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ContrastOptimizerSettingsForm));
			this.pnlOptimizer = new ZaltaNix.RoundedPanel();
			this.ctrlContrastOptimizer = new ZaltaNix.ToneMapping.ContrastOptimizerControl();
			this.pnlPreset = new System.Windows.Forms.Panel();
			this.chkUseXMPFile = new ZaltaNix.KCheckBox();
			this.lblPreset = new System.Windows.Forms.Label();
			this.ctrlPreset = new ZaltaNix.PresetControl();
			this.btnOK = new ZaltaNix.KButton();
			this.pnlOptimizer.SuspendLayout();
			this.pnlPreset.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlOptimizer
			// 
			this.pnlOptimizer.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(190)), ((System.Byte)(190)), ((System.Byte)(190)));
			this.pnlOptimizer.Controls.Add(this.ctrlContrastOptimizer);
			this.pnlOptimizer.Controls.Add(this.pnlPreset);
			this.pnlOptimizer.ControlType = Quarevel.Misc.ECustomControlType.VistaControl;
			resources.ApplyResources(this.pnlOptimizer, "pnlOptimizer");
			this.pnlOptimizer.Name = "pnlOptimizer";
			// 
			// ctrlContrastOptimizer
			// 
			this.ctrlContrastOptimizer.BackColor = System.Drawing.Color.Transparent;
			this.ctrlContrastOptimizer.InstantSliderChange = true;
			resources.ApplyResources(this.ctrlContrastOptimizer, "ctrlContrastOptimizer");
			this.ctrlContrastOptimizer.Name = "ctrlContrastOptimizer";
			this.ctrlContrastOptimizer.ShowHistogram = false;
			// 
			// pnlPreset
			// 
			this.pnlPreset.Controls.Add(this.chkUseXMPFile);
			this.pnlPreset.Controls.Add(this.lblPreset);
			this.pnlPreset.Controls.Add(this.ctrlPreset);
			this.pnlPreset.Controls.Add(this.btnOK);
			resources.ApplyResources(this.pnlPreset, "pnlPreset");
			this.pnlPreset.Name = "pnlPreset";
			// 
			// chkUseXMPFile
			// 
			this.chkUseXMPFile.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.chkUseXMPFile, "chkUseXMPFile");
			this.chkUseXMPFile.Name = "chkUseXMPFile";
			this.chkUseXMPFile.UseVisualStyleBackColor = false;
			// 
			// lblPreset
			// 
			resources.ApplyResources(this.lblPreset, "lblPreset");
			this.lblPreset.Name = "lblPreset";
			// 
			// ctrlPreset
			// 
			this.ctrlPreset.AllowDelete = false;
			this.ctrlPreset.AllowSave = false;
			this.ctrlPreset.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.ctrlPreset, "ctrlPreset");
			this.ctrlPreset.Method = Quarevel.Misc.EToneMappingMethod.Exposure;
			this.ctrlPreset.Name = "ctrlPreset";
			// 
			// btnOK
			// 
			this.btnOK.BackColor = System.Drawing.Color.Transparent;
			this.btnOK.ControlType = Quarevel.Misc.ECustomControlType.VistaControl;
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this.btnOK, "btnOK");
			this.btnOK.Icon = null;
			this.btnOK.IsExpanded = false;
			this.btnOK.IsPushButton = false;
			this.btnOK.IsSelectePushButton = true;
			this.btnOK.IsToggleButton = false;
			this.btnOK.IsToggled = false;
			this.btnOK.Name = "btnOK";
			this.btnOK.PushButtonFace = null;
			this.btnOK.UseVisualStyleBackColor = false;
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.pnlOptimizer);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "ContrastOptimizerSettingsForm";
			this.PreviousLocation = new System.Drawing.Point(15, 15);
			this.WindowMoveOffsetX = 15;
			this.WindowMoveOffsetY = 15;
			this.pnlOptimizer.ResumeLayout(false);
			this.pnlPreset.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		/// <summary>
		/// Only closes the form; the OK button's DialogResult is set in InitializeComponent.
		/// </summary>
		private void kButtonOk_Click(object sender, EventArgs e)
		{
			this.Close();
		}						


		private void kButtonCancel_Click(object sender, EventArgs e)
		{
			this.Close();
		}


		// UI
		private void SetToolTips()
		{
			// A new ToolTip is created on each call, and only the checkbox gets a tip.
			System.Windows.Forms.ToolTip toolTip = new System.Windows.Forms.ToolTip();
			toolTip.SetToolTip(this.chkUseXMPFile, LocalText.TextToolTipUseXMPSettingsFile);
		}
		
		#endregion		 


		#region Events


		/// <summary>
		/// The casts throw InvalidCastException unless CurrentSettings is an XmpSettings and
		/// CurrentSetting is a Hashtable.
		/// </summary>
		private void PresetSettingsChanged(bool manual)
		{
			((XmpSettings)this.ctrlContrastOptimizer.CurrentSettings).ApplySettings((Hashtable)this.ctrlPreset.CurrentSetting);
			this.ctrlContrastOptimizer.SetSliderValues();
		}


		/// <summary>
		/// Handles Changed, Deleted and Renamed events. For a rename, FullPath is the new name. A
		/// path is evicted only if it is in the cache.
		/// </summary>
		private void PresetFileChanged(object sender, System.IO.FileSystemEventArgs e)
		{
			// Remove from cache
			if (XmpSettings.HasXmpParamsInCache(e.FullPath))
				XmpSettings.RemoveFromCache(e.FullPath);

			// refresh preset control
			UpdatePresetsList();
		}


		delegate void UpdatePresetHandler();
		/// <summary>
		/// Watcher events arrive on a worker thread, so Invoke reruns this method synchronously on
		/// the UI thread. There it turns off saving and deleting again.
		/// </summary>
		private void UpdatePresetsList()
		{
			if (this.InvokeRequired)
			{
				this.Invoke(new UpdatePresetHandler(UpdatePresetsList), new object[]{});
			}
			else
			{
				this.ctrlPreset.AllowSave = false;
				this.ctrlPreset.AllowDelete = false;
			}
		}


		/// <summary>
		/// A new file has nothing cached yet, so there is nothing to evict before the update.
		/// </summary>
		private void PresetFileCreated(object sender, System.IO.FileSystemEventArgs e)
		{
			// refresh preset control
			UpdatePresetsList();
		}


		#endregion
	}
}
