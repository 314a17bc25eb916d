/*
 * Paints a panel's background from skin bitmaps. On first paint it picks an image name from the
 * control type and color scheme, cuts the image into strips and caches them. Every background
 * paint then joins those strips to the panel's current size. Setting the color scheme drops the
 * cache, so the next paint reloads the strips. Controls of type ProfessionalColorTable get only
 * the base background.
 */
namespace ZaltaNix
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using Quarevel.Misc;
	using Quarevel.Utils;
	#region RoundedPanel
	public class RoundedPanel : System.Windows.Forms.Panel, IQuarevelControl
	{
		private Bitmap[] images = null;
		private Bitmap[] imagesDisabled = null;
		private int cWidth;
		private int cHeight;
		private ECustomControlType ctrlType;
		public ECustomControlType ControlType
		{
			get {return ctrlType;}
			set
			{
				ctrlType = value;
			}
		}

		private ECustomControlColorScheme colorScheme;
		public ECustomControlColorScheme ColorScheme
		{
		      get {return colorScheme;}
			set {colorScheme = value;CleanupSkinImages();}
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public RoundedPanel()
		{
			this.BackColor = Color.FromArgb(190,190,190);
			// Forces a full repaint on resize, so the joined background is rebuilt at the new
			// size.
			this.ResizeRedraw = true;
		}

		public void CleanupSkinImages()
		{
			images = null;
			imagesDisabled = null;
		}

		/// <summary>
		/// Types with no matching branch fall back to "GroupBox"; GroupBoxHelp cuts one-pixel
		/// strips instead of eight.
		/// </summary>
		private void SliceImages()
		{
			int sliceHeight = 8;
			string sFileName = "GroupBox";
			if ( ctrlType == ECustomControlType.GroupBoxWorkflow )
				sFileName = "GroupBoxWorkflow";
			if ( ctrlType == ECustomControlType.GroupBoxMainTools )
				sFileName = "GroupBoxMainTools";
			if ( ctrlType == ECustomControlType.GroupBoxTutorial )
				sFileName = "GroupBoxTutorial";
			if ( ctrlType == ECustomControlType.GroupBoxNew )
				sFileName = "TabBox";
			if ( ctrlType == ECustomControlType.GroupBoxSettings )
				sFileName = "GroupBoxSettings";
			if ( ctrlType == ECustomControlType.GroupBoxSettingsClosed )
				sFileName = "GroupBoxSettingsClosed";
			if ( ctrlType == ECustomControlType.GroupBoxSettingsSingle )
				sFileName = "GroupBoxSettingsSingle";
			if ( ctrlType == ECustomControlType.GroupBoxPreview )
				sFileName = "GroupBoxPreview";
			if ( ctrlType == ECustomControlType.GroupBoxLightingAdjustments )
				sFileName = "GroupBoxLightingAdjustments";
			if ( ctrlType == ECustomControlType.GroupBoxHelp )
			{
				sFileName = "GroupBoxHelp";
				sliceHeight = 1;
			}
			
			// For example, GroupBoxPreview with the Dark scheme loads "GroupBoxPreview_Dark".
			if ( ColorScheme == ECustomControlColorScheme.Dark)
			{
				sFileName += "_Dark";
			}

			// WindowFrame replaces the whole name, so the Dark suffix has no effect here. Both
			// requests use half the source height (a 200x60 image gives 200x30), with index 0
			// filling the enabled strips and index 1 the disabled strips.
			if ( ctrlType == ECustomControlType.WindowFrame )
			{
				sFileName = "Windowframe_Titlebar";
				Bitmap imgControl = ControlImages.GetImage(sFileName);
				Size sizeNewControl = new Size(imgControl.Width, (imgControl.Height / 2));
				images = ControlImages.SliceImage(ControlImages.GetImage(sFileName, true, 0, sizeNewControl ), sliceHeight);
				imagesDisabled = ControlImages.SliceImage(ControlImages.GetImage(sFileName, true, 1, sizeNewControl ), sliceHeight);
				return;
			}

			Bitmap imgFrame = ControlImages.GetImage(sFileName);
			images = ControlImages.SliceImage(imgFrame, sliceHeight);
		}

		#region RoundedPanel:  Painting Event Handlers
		/// <summary>
		/// RoundedPanel OnPaintBackground
		/// </summary>
		/// <param name="pevent">The PaintEventArgs</param>
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
			base.OnPaintBackground(pevent);

			if ( ControlType == ECustomControlType.ProfessionalColorTable )
				return;

			// Strips are loaded lazily here, and again after CleanupSkinImages clears them.
			if ( images == null )
			{
				SliceImages();
				cWidth = images[0].Width;
				cHeight = images[0].Height;
			}

			Bitmap[] useImages = images;
			// Disabled strips are used only when the panel is disabled and such strips were
			// loaded.
			if ( imagesDisabled != null && !this.Enabled )
				useImages = imagesDisabled;

			if ( this.Size != Size.Empty ) 
			{
				MiscUtils.TraceMsg("In RounderPanel.OnPaintBackground for control named: {0} of type: {1} with size of: {2} ({3})", this.Name, ctrlType, this.Size, this);
				if ( this.Parent != null )
					MiscUtils.TraceMsg("Parent named: {0} of type: {1} with size of: {2} ({3})", this.Parent.Name, this.Parent.GetType(), this.Parent.Size, this.Parent);
				else
					MiscUtils.TraceMsg("Parent is null");
				Bitmap bitmapBackground = null;
				// If joining throws or returns null, the panel keeps just the base background for
				// this paint.
				try
				{
					bitmapBackground = ControlImages.BuildJoinedControl(useImages, this.Size, false);
				}
				catch ( Exception eJoin )
				{
					MiscUtils.TraceMsg("Recovered from exception in RounderPanel.OnPaintBackground:\n{0}", eJoin);
					return;
				}
				
				if ( bitmapBackground == null )
					return;

				pevent.Graphics.DrawImage(bitmapBackground,0,0);
			}
		}
		#endregion

	}
	#endregion
}
