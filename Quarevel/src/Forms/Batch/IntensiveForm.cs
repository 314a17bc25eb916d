/*
 * Implements a batch settings dialog around an intensive-blending slider control, exposing its
 * strength, colour saturation and radius as integer properties plus a "use XMP file" flag. The
 * constructor swaps the designer-built preset picker for one built in code and routes its
 * SettingsChanged event into the slider control. A FileSystemWatcher on the XMP settings folder is
 * created in the constructor, started in OnLoad and stopped in OnClosed. Its events evict changed
 * files from the XmpSettings cache and then hop to the UI thread through UpdatePresetsList.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using ZaltaNix.Blending;
using AldeFen.Processing.Settings;
using Quarevel.Misc;

namespace Quarevel.Forms.Batch
{
	public class IntensiveForm : QuarevelForm
	{
		private delegate void UpdatePresetHandler();

		private ZaltaNix.Blending.IntensiveSlidersControl ctrlIntensive;
		private ZaltaNix.KButton btnOK;
		private ZaltaNix.KCheckBox chkUseXMPFile;
		private System.Windows.Forms.Label lblPreset;
		private ZaltaNix.PresetControl ctrlPreset;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Watches the XMP settings folder for *.xmp changes; it raises events only between OnLoad
		/// and OnClosed.
		/// </summary>
		private FileSystemWatcher presetsWatcher;

		public IntensiveSlidersControl IntensiveUserControl
		{
			get
			{
				return ctrlIntensive;
			}
		}
		public bool UseXMPFile
		{
			get { return chkUseXMPFile.Checked; }
			set { chkUseXMPFile.Checked = value; }
		}
		public int Strength
		{
			// The control stores a float and the cast truncates toward zero, so a slider value of
			// 12.7 reads back as 12.
			get { return (int)ctrlIntensive.Strength; }
			set { ctrlIntensive.Strength = (float)value; }
		}
		public int ColorSaturation
		{
			get { return (int)ctrlIntensive.ColorSaturation; }
			set { ctrlIntensive.ColorSaturation = (float)value; }
		}
		public int Radius
		{
			get { return ctrlIntensive.Radius; }
			set { ctrlIntensive.Radius = value; }
		}

		public IntensiveForm()
		{
			InitializeComponent();

			// The replacement copies the designer instance's location, size and back colour so it
			// takes the same spot on the form.
			ZaltaNix.PresetControl ctrlInput = new ZaltaNix.PresetControl(11, (XmpSettings)null);
			ctrlInput.Location = ctrlPreset.Location;
			ctrlInput.Size = ctrlPreset.Size;
			ctrlInput.BackColor = ctrlPreset.BackColor;
			ctrlInput.AllowSave = false;
			ctrlInput.AllowDelete = false;

			ctrlInput.CurrentSetting.DefaultSticky = false;
			
			// Removing the old control before disposing it and repointing the field makes
			// SetDefault and PresetSettingsChanged reach the new instance.
			ctrlInput.SettingsChanged += new Quarevel.Misc.QuarevelEvents.SettingsChangedHandler(PresetSettingsChanged);
			this.Controls.Remove(ctrlPreset);
			ctrlPreset.Dispose();
			ctrlPreset = ctrlInput;
			ctrlPreset.AllowExposureFusion = true;
			this.Controls.Add(ctrlPreset);
			// Controls.Add puts the new control at the bottom of the z-order, so BringToFront
			// lifts it above overlapping controls.
			ctrlPreset.BringToFront();
			
			presetsWatcher = new FileSystemWatcher();
			// The FileSystemWatcher.Path setter throws if the folder does not exist, so
			// construction fails in that case.
			presetsWatcher.Path = RegistryAccess.XmpSettingsPath;
			presetsWatcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.LastWrite | NotifyFilters.LastAccess;
			presetsWatcher.Filter = "*.xmp";
			presetsWatcher.Created += new FileSystemEventHandler(PresetFileCreated);
			presetsWatcher.Changed += new FileSystemEventHandler(PresetFileChanged);
			// RenamedEventArgs derives from FileSystemEventArgs, so renames share this handler;
			// for a rename, FullPath is the new name.
			presetsWatcher.Deleted += new FileSystemEventHandler(PresetFileChanged);
			presetsWatcher.Renamed += new RenamedEventHandler(PresetFileChanged);
		}


		public void SetDefault()
		{
			// Resets both the preset selection and the sliders.
			ctrlPreset.SetDefault();
			ctrlIntensive.Reset();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			// Stops callbacks after the form has closed, so none of them call Invoke on a closed
			// window.
			presetsWatcher.EnableRaisingEvents = false;
		}
		
		protected override void OnLoad(EventArgs e)
		{
			// Turn off tooltips so they don't show when combobox pops up
			ctrlIntensive.ToolTipInstance.Active = false;
			
			// Enabled only at load time, once the window handle exists, which Invoke in
			// UpdatePresetsList needs.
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IntensiveForm));
			this.lblPreset = new System.Windows.Forms.Label();
			this.chkUseXMPFile = new ZaltaNix.KCheckBox();
			this.ctrlPreset = new ZaltaNix.PresetControl();
			this.ctrlIntensive = new ZaltaNix.Blending.IntensiveSlidersControl();
			this.btnOK = new ZaltaNix.KButton();
			this.SuspendLayout();
			// 
			// lblPreset
			// 
			resources.ApplyResources(this.lblPreset, "lblPreset");
			this.lblPreset.Name = "lblPreset";
			// 
			// chkUseXMPFile
			// 
			this.chkUseXMPFile.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.chkUseXMPFile, "chkUseXMPFile");
			this.chkUseXMPFile.Name = "chkUseXMPFile";
			this.chkUseXMPFile.UseVisualStyleBackColor = false;
			// 
			// ctrlPreset
			// 
			this.ctrlPreset.AllowSave = false;
			this.ctrlPreset.AllowDelete = false;
			this.ctrlPreset.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.ctrlPreset, "ctrlPreset");
			this.ctrlPreset.Method = Quarevel.Misc.EToneMappingMethod.LOCAL_CONTRAST;
			this.ctrlPreset.Name = "ctrlPreset";
			// 
			// ctrlIntensive
			// 
			this.ctrlIntensive.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(190)))), ((int)(((byte)(190)))), ((int)(((byte)(190)))));
			this.ctrlIntensive.ColorSaturation = 0F;
			resources.ApplyResources(this.ctrlIntensive, "ctrlIntensive");
			this.ctrlIntensive.Name = "ctrlIntensive";
			this.ctrlIntensive.Radius = 40;
			this.ctrlIntensive.Strength = 0F;
			// 
			// btnOK
			// 
			this.btnOK.BackColor = System.Drawing.Color.Transparent;
			this.btnOK.ControlType = Quarevel.Misc.ECustomControlType.LIGHT;
			resources.ApplyResources(this.btnOK, "btnOK");
			this.btnOK.Icon = null;
			this.btnOK.IsPushButton = false;
			this.btnOK.IsSelectePushButton = true;
			this.btnOK.Name = "btnOK";
			this.btnOK.UseVisualStyleBackColor = false;
			this.btnOK.Click += new System.EventHandler(this.kButtonOk_Click);
			// 
			// IntensiveForm
			// 
			resources.ApplyResources(this, "$this");
			this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(190)))), ((int)(((byte)(190)))), ((int)(((byte)(190)))));
			this.Controls.Add(this.chkUseXMPFile);
			this.Controls.Add(this.lblPreset);
			this.Controls.Add(this.ctrlPreset);
			this.Controls.Add(this.ctrlIntensive);
			this.Controls.Add(this.btnOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "IntensiveForm";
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
		
		private void PresetSettingsChanged(bool manual)
		{
			// The preset's values are applied to the control's settings first, and only then are
			// the sliders refreshed.
			ctrlIntensive.CurrentSettings.ApplySettings(ctrlPreset.CurrentSetting);
			ctrlIntensive.SetSliderValues();
		}
		
		private void PresetFileChanged(object sender, FileSystemEventArgs e)
		{
			// Drops any cached parameters for the changed, deleted or renamed path, so stale
			// values are not reused.
			if (XmpSettings.HasXmpParamsInCache(e.FullPath))
				XmpSettings.RemoveFromCache(e.FullPath);
			
			UpdatePresetsList();
		}
		
		private void UpdatePresetsList()
		{
			// Watcher events arrive on a worker thread; Invoke runs this method again on the UI
			// thread and waits, and the return keeps the worker away from the controls.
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
			// A created file skips the cache eviction that the other watcher events do.
			UpdatePresetsList();
		}
	}
}
