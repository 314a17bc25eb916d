/*
 * Implements the tone compressor settings dialog, used for a single file or a batch; in
 * single-file mode the XMP-file checkbox is hidden and the layout shrinks. As in the intensive
 * dialog, the constructor swaps in a code-built preset picker wired to copy presets into the tone
 * compressor control. It also starts an XMP folder watcher that evicts cache entries and marshals
 * refreshes to the UI thread. OnLoad compensates for any height change of the tone compressor
 * control since construction, and for German text it widens the layout and re-centres the
 * controls. Tooltips are attached at load time.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

using AldeFen.Processing.Settings;
using Quarevel.Misc;

namespace Quarevel.Forms.Batch
{
	
	/// <summary>
	/// Form for settings file
	/// </summary>
	/// 
	public class ToneCompressorSettingsForm : QuarevelForm
	{
		private delegate void UpdatePresetHandler();

		ZaltaNix.RoundedPanel roundedPanelToneCompression;
		private ZaltaNix.PresetControl ctrlPreset;
		private ZaltaNix.KButton btnOK;
		private System.ComponentModel.Container components = null;
		private ZaltaNix.KCheckBox chkUseXMPFile;
		private System.Windows.Forms.Label lblPreset;
		private System.Windows.Forms.Panel panelCommand;
		private ZaltaNix.ToneMapping.ToneCompressorControl ctrlTC;

		private FileSystemWatcher presetsWatcher;

		public ZaltaNix.ToneMapping.ToneCompressorControl ToneCompressorUserControl
		{
			get
			{
				return ctrlTC;
			}
		}
		/// <summary>
		/// The "new" modifier hides any inherited SetDefault, so a call through a base-class
		/// reference does not reach this method.
		/// </summary>
		public new void SetDefault()
		{
			ctrlPreset.SetDefault();
			ctrlTC.Reset();
		}

		public bool UseXMPFile
		{
			get {return chkUseXMPFile.Checked;}
			set {chkUseXMPFile.Checked = value;}
		}
		/// <summary>
		/// Holds the tone compressor control's height as measured at the end of construction, so
		/// OnLoad can tell how much it changed before the form is shown.
		/// </summary>
		int initHeightTC;

		public ToneCompressorSettingsForm(bool isSingleFile)
		{
			InitializeComponent();

			// Reclaims the hidden checkbox's height: the panel, the OK button and the form all
			// shrink by it. For example, a 20-pixel checkbox moves OK up 20 and makes the form 20
			// shorter.
			if (isSingleFile)
			{
				chkUseXMPFile.Visible = false;
				panelCommand.Height -= chkUseXMPFile.Height;
				btnOK.Top -= chkUseXMPFile.Height;
				btnOK.BringToFront();
				Size = new Size(Width, Height - chkUseXMPFile.Height);
			}
			initHeightTC = ctrlTC.Height;

			ZaltaNix.PresetControl ctrlInput = new ZaltaNix.PresetControl(Quarevel.Misc.EToneMappingMethod.TONE_COMPRESSOR);
			ctrlInput.Location = ctrlPreset.Location;
			ctrlInput.Size = ctrlPreset.Size;
			ctrlInput.BackColor = ctrlPreset.BackColor;
			ctrlInput.AllowSave = false;
			ctrlInput.AllowDelete = false;

			ctrlInput.CurrentSetting.DefaultSticky = false;
			
			ctrlInput.SettingsChanged += new Quarevel.Misc.QuarevelEvents.SettingsChangedHandler(PresetSettingsChanged);
			this.Controls.Remove(ctrlPreset);
			ctrlPreset.Dispose();
			ctrlPreset = ctrlInput;
			// The replacement goes into panelCommand, and SendToBack places it beneath the label,
			// checkbox and button there.
			panelCommand.Controls.Add(ctrlPreset);
			ctrlPreset.SendToBack();

			presetsWatcher = new FileSystemWatcher();
			presetsWatcher.Path = Quarevel.Misc.RegistryAccess.XmpSettingsPath;
			presetsWatcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.LastWrite | NotifyFilters.LastAccess;
			presetsWatcher.Filter = "*.xmp";
			presetsWatcher.Created += new FileSystemEventHandler(PresetFileCreated);
			presetsWatcher.Changed += new FileSystemEventHandler(PresetFileChanged);
			presetsWatcher.Deleted += new FileSystemEventHandler(PresetFileChanged);
			presetsWatcher.Renamed += new RenamedEventHandler(PresetFileChanged);
		}
		

		/// <summary>
		/// The parameterless form is batch mode, with the XMP checkbox shown.
		/// </summary>
		public ToneCompressorSettingsForm() : this(false)
		{
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			presetsWatcher.EnableRaisingEvents = false;
		}
		
		protected override void OnLoad(EventArgs e)
		{
			// For example, a control built at 300 pixels that now measures 280 gives a difference
			// of 20, so the command panel moves up 20 and the form becomes 20 shorter.
			int difference = initHeightTC - ctrlTC.Height;
			initHeightTC = ctrlTC.Height;
			panelCommand.Top -= difference;
			
			if (LocalText.IsLanguageGerman)
			{
				int settingsWidth = Quarevel.Forms.ToneMapping.SettingsAdjustmentsForm.DefaultSettingsWidth;
				int sliderWidth = Quarevel.Forms.ToneMapping.SettingsAdjustmentsForm.DefaultSliderSize;
				// Half the spare width, used as a left inset; if settings were 400 wide and
				// sliders 300, each non-slider child would shift right by 50.
				int adjustValue = (settingsWidth - sliderWidth) / 2;
				
				// Set back to original size, then adjust by a difference
				ctrlTC.Location = Point.Empty;
				ctrlTC.Size = new Size(settingsWidth, ctrlTC.Height);
				
				int originalWidth = Width;
				// The form becomes the control's width plus the inset, and its height shrinks by
				// the same difference as in the non-German branch.
				Size = new Size(ctrlTC.Width + adjustValue, Height - difference);
				
				// Resize and move each slider
				foreach (Control c in ctrlTC.AssociatedSliders)
				{
					c.Size = new Size(sliderWidth, c.Height);
					// Sliders get the default slider width and sit at x = 0.
					c.Location = new Point(0, c.Top);
				}
				
				// move each child control
				foreach (Control c in ctrlTC.Controls)
					c.Location = new Point(adjustValue, c.Top);
				
				// difference2 is how much the form widened. The preset picker grows by difference2
				// minus 6 and moves right by 6, so its right edge moves by exactly difference2; OK
				// is then right-aligned with it.
				int difference2 = Width - originalWidth;
				// increase panel size
				int panelMargin = 6;
				ctrlPreset.Width += (difference2 - panelMargin);
				ctrlPreset.Left += panelMargin;
				btnOK.Left = ctrlPreset.Right - btnOK.Width;
			}
			else
			{
				Size = new Size(Width, Height - difference);
			}

			// Creates a new ToolTip on each call.
			SetToolTips();

			// Turn off tooltips so they don't show when combobox pops up
			ctrlTC.ToolTipInstance.Active = false;
			
			// Watching starts only after the window exists, because UpdatePresetsList relies on
			// Invoke.
			presetsWatcher.EnableRaisingEvents = true;
			
			base.OnLoad(e);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ToneCompressorSettingsForm));
			this.roundedPanelToneCompression = new ZaltaNix.RoundedPanel();
			this.ctrlTC = new ZaltaNix.ToneMapping.ToneCompressorControl();
			this.panelCommand = new System.Windows.Forms.Panel();
			this.chkUseXMPFile = new ZaltaNix.KCheckBox();
			this.lblPreset = new System.Windows.Forms.Label();
			this.ctrlPreset = new ZaltaNix.PresetControl();
			this.btnOK = new ZaltaNix.KButton();
			this.roundedPanelToneCompression.SuspendLayout();
			this.panelCommand.SuspendLayout();
			this.SuspendLayout();
			// 
			// roundedPanelToneCompression
			// 
			this.roundedPanelToneCompression.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(190)), ((System.Byte)(190)), ((System.Byte)(190)));
			this.roundedPanelToneCompression.Controls.Add(this.ctrlTC);
			this.roundedPanelToneCompression.Controls.Add(this.panelCommand);
			this.roundedPanelToneCompression.ControlType = Quarevel.Misc.ECustomControlType.LIGHT;
			resources.ApplyResources(this.roundedPanelToneCompression, "roundedPanelToneCompression");
			this.roundedPanelToneCompression.Name = "roundedPanelToneCompression";
			// 
			// ctrlTC
			// 
			this.ctrlTC.BackColor = System.Drawing.Color.Transparent;
			this.ctrlTC.InstantSliderChange = true;
			resources.ApplyResources(this.ctrlTC, "ctrlTC");
			this.ctrlTC.Name = "ctrlTC";
			this.ctrlTC.ShowHistogram = false;
			// 
			// panelCommand
			// 
			this.panelCommand.Controls.Add(this.chkUseXMPFile);
			this.panelCommand.Controls.Add(this.lblPreset);
			this.panelCommand.Controls.Add(this.ctrlPreset);
			this.panelCommand.Controls.Add(this.btnOK);
			resources.ApplyResources(this.panelCommand, "panelCommand");
			this.panelCommand.Name = "panelCommand";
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
			this.ctrlPreset.AllowSave = false;
			this.ctrlPreset.AllowDelete = false;
			this.ctrlPreset.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.ctrlPreset, "ctrlPreset");
			this.ctrlPreset.Method = Quarevel.Misc.EToneMappingMethod.TONE_COMPRESSOR;
			this.ctrlPreset.Name = "ctrlPreset";
			// 
			// btnOK
			// 
			this.btnOK.BackColor = System.Drawing.Color.Transparent;
			this.btnOK.ControlType = Quarevel.Misc.ECustomControlType.LIGHT;
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this.btnOK, "btnOK");
			this.btnOK.Icon = null;
			this.btnOK.IsPushButton = false;
			this.btnOK.IsSelectePushButton = true;
			this.btnOK.Name = "btnOK";
			this.btnOK.UseVisualStyleBackColor = false;
			// 
			// ToneCompressorSettingsForm
			// 
			resources.ApplyResources(this, "$this");
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.roundedPanelToneCompression);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "ToneCompressorSettingsForm";
			this.roundedPanelToneCompression.ResumeLayout(false);
			this.panelCommand.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		private void kButtonOk_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void kButtonCancel_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void SetToolTips()
		{
			ToolTip tipInstance = new ToolTip();
			
			// The text comes from LocalText, so it follows the UI language.
			tipInstance.SetToolTip(chkUseXMPFile, LocalText.TextToolTipUseXMPSettingsFile);			
		}
		
		private void PresetSettingsChanged(bool manual)
		{
			// The preset's values are copied into the control's settings before the sliders are
			// redrawn from them.
			ctrlTC.CurrentSettings.ApplySettings(ctrlPreset.CurrentSetting);
			ctrlTC.SetSliderValues();
		}
		
		private void PresetFileChanged(object sender, FileSystemEventArgs e)
		{
			// Forgets cached XMP parameters for the affected path, so later reads do not use
			// outdated values.
			if (XmpSettings.HasXmpParamsInCache(e.FullPath))
				XmpSettings.RemoveFromCache(e.FullPath);
			
			UpdatePresetsList();
		}
		
		private void UpdatePresetsList()
		{
			// FileSystemWatcher callbacks run off the UI thread; Invoke re-enters here on the UI
			// thread and blocks until done, and the return keeps the worker thread away from the
			// controls.
			if (this.InvokeRequired)
			{
				this.Invoke(new UpdatePresetHandler(UpdatePresetsList));
				return;
			}
			
			// refresh the combobox
			ctrlPreset.AllowSave = false;
			ctrlPreset.AllowDelete = false;
		}
		
		private void PresetFileCreated(object sender, FileSystemEventArgs e)
		{
			// Creation goes straight to the refresh, without the cache check that the changed,
			// deleted and renamed paths get.
			UpdatePresetsList();
		}
	}
}
