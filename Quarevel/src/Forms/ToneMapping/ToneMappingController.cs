using System;
using System.IO;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;
using System.Windows.Forms;
using System.ComponentModel;

using AldeFen;
using AldeFen.Processing;
using AldeFen.Processing.Settings;
using AldeFen.ExifMetadata.Writer;
using ZaltaNix.ToneMapping;
using Quarevel.Forms.Utils;
using Quarevel.Forms.ToneMapping;
using Quarevel.Forms.MainWindow;
using Quarevel.Misc;
using Quarevel.Forms.Utils.Histograms;
using Quarevel.Utils;

namespace Quarevel.Forms.ToneMapping
{
	/// <summary>
	/// Summary description for ToneMappingController.
	/// </summary>
	public class ToneMappingController: IDisposable
	{
		public delegate Size PreviewSizeGetter(float factor);

		private const int QVDIM2	= 1024; // Target dimension for preview
		private const int CropSize	= 400;	// Size of crop
		private const int NumMethods = 2;

		private PreviewForm preview;
		private Crop100Form crop100;
		private ToneMappingForm tmForm;
		private ProgressForm progressForm;
		private AutomationClientHandler automationHandler;

		private DisplayableImageForm parent;

		// Tells if the tone mapping form should close when it itself closes
		//  -> is set true after automatic saving
		private bool closeParentOnTMClose = false;

		private PhotoImage initialImage;
		// The input image, ie. the one it has TM applied to
		private PhotoImage previewInput;
		// The input image at its "full" size (before preview divided it)
		private PhotoImage basePreviewInput;
		// The ldr, ie. the one with TM applied
		private PhotoImage previewLdr;

		private static string ControllerName = "ToneMapping";

		// The preview size actually used
		private EToneMappingPreviewSizeType previewSizeType; 
		private float previewFactor = 1;

		// The minimum ratio to original
		private int minRatioToOriginal;
		// The current ratio to original
		private int curRatioToOriginal;

		// The available sizes for the preview
		private EToneMappingPreviewSizeType[] availableSizeTypes;

		// Possible methods
		private readonly EToneMappingMethod[] ToneMappingMethods = new EToneMappingMethod[]
			{EToneMappingMethod.DECONVOLUTION, EToneMappingMethod.LDR};

		// The mappers to use for each ToneMappingMethod
		private ToneMapper[] mappers;
		// The final mapper for the full image
		private ToneMapper finalMapper;

		// The previous settings used to process the displayed images
		private ArrayList[] settingsList;
		private int settingsIdx;

		private bool firstTime = true;

		private bool previewClosing = false;
		private bool activated = false;
		private bool previewActivated = false;
		private bool isCropped = false;
		private int cropX;
		private int cropY;

		private AutoResetEvent previewRefreshDone = new AutoResetEvent(false);

		private HistogramToneMappingForm histoForm;

		private SizeF ratio2PreviousImage = new SizeF(1.0f, 1.0f);
		private bool wasCropVisible = false;
		private EProcessDoneState curState = EProcessDoneState.Stopped;

		// The settings history of the current method
		private ArrayList CurrentSettings
		{
			get
			{
				// Null until InitMappers has built one list per method.
				if (settingsList == null || settingsList.Length != NumMethods)
					return null;
				return settingsList[tmForm.CurrentMethodIndex];
			}
		}

		public ToneMapper CurrentMapper
		{
			get
			{
				if (mappers == null || mappers.Length <= 0)
					return null;
				return mappers[tmForm.CurrentMethodIndex];
			}
		}

		public ToneMappingControl CurrentToneMappingControl
		{
			get { return tmForm.CurrentToneMappingControl; }
		}

		// Tells whether tone mapping requires going through a file on disk, instead of memory
		private bool IsLargeFileProcess
		{
			get { return parent.IsLargeFileProcess; }
			set { parent.IsLargeFileProcess = value; }
		}

		private IWin32Window GetWindowFromHost(int hwnd)
		{
			IntPtr hdl = new IntPtr(hwnd);
			return Control.FromChildHandle(hdl);
		}

		public ToneMappingController(DisplayableImageForm hdrParent) : this(hdrParent, null) 
		{
		}

		public ToneMappingController(DisplayableImageForm hdrParent, AutomationClientHandler automationHandler) 
		{
            parent = hdrParent;
            this.automationHandler = automationHandler;

            tmForm = new ToneMappingForm(
                (this.automationHandler != null) &&
                this.automationHandler.HasProperty("CloseOnSave")
                );
			
            tmForm.FileName = parent.Photo.ShortFileName;
            InitMappers();

            histoForm = new HistogramToneMappingForm(CurrentMapper);

            // Portrait images disable the pano option.
            if (parent.Photo.Height > parent.Photo.Width)
                tmForm.SetIsPanoEnability(false);

            tmForm.DocumentType = parent.Photo.DocumentType;

			curRatioToOriginal = 1; // Start at maximum: at original preview size and at max zoom

			// Functions to calculate the preview size and factor
			PreviewSizeGetter previewSizeGetter = new PreviewSizeGetter(GetPreviewSize);

			previewSizeType = parent.Photo.IsVertical 
				? RegistryAccess.ToneMappingPortraitPreviewSizeType
				: RegistryAccess.ToneMappingLandscapePreviewSizeType;

			previewFactor = ((parent.Photo.IsVertical ? 
						   RegistryAccess.ToneMappingPortraitPreviewZoomPercent : 
 						  RegistryAccess.ToneMappingLandscapePreviewZoomPercent) / 100.0f);

			// Allow factor up to 2
			if (previewFactor < 1.0)
              previewFactor = 1;
			if (previewFactor > 2.0)
				previewFactor = 2;

	        // Longer side of the photo; every size threshold below is tested against it.
	        int maxSize = (parent.Photo.Width >= parent.Photo.Height) ? parent.Photo.Width : parent.Photo.Height;
			// These availability thresholds (768, 1536) differ from the 1024 and 2048 limits used
			// below to restrict the stored size type.
			bool DoubleAvail = (maxSize > 768);
			bool QuadAvail   = (maxSize > 1536);
			
			// if large file type processing is used, then can't allow a quad preview
			if (IsLargeFileProcess && (previewSizeType == EToneMappingPreviewSizeType.Quad))
				previewSizeType = EToneMappingPreviewSizeType.Double;

			// restrict the preview type to what the image size allows
			if (maxSize < 1024)
				previewSizeType = EToneMappingPreviewSizeType.Single;
			else if ((maxSize < 2048) && (previewSizeType == EToneMappingPreviewSizeType.Quad))
				previewSizeType = EToneMappingPreviewSizeType.Double;

			// now calculate the basic preview ratio from the target pixels
			int levelForTarget = QuarevelLib.LevelForTargetDim(QVDIM2, parent.Photo.Width, parent.Photo.Height);
			// Power of two for the level. Example: level 2 gives a base ratio of 4.
			int baseRatio = (int)System.Math.Pow(2.0, levelForTarget);

			// set min ratio to original based on image size
			if (maxSize <= 768)
				minRatioToOriginal = 1; // Size  8 -> single sizes only
			else if (maxSize <= 1536)
				minRatioToOriginal = 2; // Size 16 -> single, double availble
			else
				minRatioToOriginal = baseRatio * 4; // Size >16 -> single double, quad avail

			// build the availale size types
			curRatioToOriginal = minRatioToOriginal / convertSizeTypeToRatio(previewSizeType);

			if (QuadAvail)
				availableSizeTypes = new EToneMappingPreviewSizeType[] {EToneMappingPreviewSizeType.Single,
                                                                       EToneMappingPreviewSizeType.Double,
                                                                       EToneMappingPreviewSizeType.Quad};
			else	if (DoubleAvail)
				availableSizeTypes = new EToneMappingPreviewSizeType[] {EToneMappingPreviewSizeType.Single,
                                                                         EToneMappingPreviewSizeType.Double};
			else
				availableSizeTypes = new EToneMappingPreviewSizeType[] {EToneMappingPreviewSizeType.Single};

			BuildPreview(true);

			preview = null;
			ToneMapPreview();

			// Blocks until PreviewToneMapped sets the event, because the PreviewForm built next
			// needs previewLdr. The preview is still null here, so that callback skips every
			// preview update. If the first run never reports back, the constructor waits for ever.
			previewRefreshDone.WaitOne();
			preview = new PreviewForm(parent, previewLdr, previewSizeType, previewFactor, IsLargeFileProcess, previewSizeGetter);
			preview.CropRectangle = new Rectangle(new Point(0,0), CalculateCropSize());
			preview.SetSizeTypeVisibilityAndName(DoubleAvail, QuadAvail, maxSize, baseRatio);

			// TM Forms resizing
			tmForm.Location = new Point(0, 0);
			preview.StartPosition = FormStartPosition.Manual;
            // Placed to the right of the settings form with a 5-pixel gap, scaled by DPI.
            preview.Location = new Point((int)((tmForm.RealWidth + 5) * MainForm.Instance.DpiRatioX), 0);

			if (this.automationHandler != null && this.automationHandler.HideMainForm)
			{
				MainForm.Instance.Visible = false;
				MainForm.Instance.WindowState = FormWindowState.Maximized;
			} else {
				preview.MdiParent = tmForm.MdiParent = MainForm.Instance;
			}
			
			tmForm.Activated += ToneMappingActivated;
			preview.Activated += PreviewActivated;
			preview.ImageSizeChanged += ResizePreview;
			tmForm.Closing += TMClosing;
			preview.Closing += PreviewClosing;

			preview.Show();
			preview.BringToFront();

			crop100 = new Crop100Form(parent.Photo);
	    
			crop100.ShowInTaskbar = false;

			crop100.Owner = preview;

			preview.CropForm = crop100;
			preview.CropRegionChanged += PreviewFormCropRegionChanged;
			preview.RefreshOnDemandChanged += RefreshOnDemandChanged;
			preview.ShowOriginalChanged += ShowOriginalChanged;

			// Hide main window
			parent.Visible = false;

			activated = previewActivated = false;

			tmForm.SettingsChanged += ToneMappingSettingsChanged;
			tmForm.ToneMappingStarted += ToneMappingStarted;
			tmForm.ToneMappingStopped += ToneMappingStopped;
			// Get the CurrentMethod whenever it is changed.
			tmForm.CurrentMethodChanged += MethodChanged;
			tmForm.Show();

            ResizePreview(this, new ImageSizeChangedEventArgs(previewSizeType, previewFactor));

			histoForm.ShowInTaskbar = false;

			// Owner needs to be the tone mapping form, so that the histogram form can be made to hide precisely when the tone mapping form is hidden from a MinimizeAll
			histoForm.Owner = tmForm;

			// Show the histogram
			histoForm.Show();
		}

		protected void RegisterSettingsChangedHook() 
		{
			tmForm.SettingsChanged += ToneMappingSettingsChanged;
		}

		protected void UnRegisterSettingsChangedHook()  
		{
			tmForm.SettingsChanged -= ToneMappingSettingsChanged;
		}

		// Each method has its own settings and own mapper 
		private void InitMappers() 
		{
			mappers = new ToneMapper[ToneMappingMethods.Length];
			settingsList = new ArrayList[NumMethods];

			for (int i = 0; i < ToneMappingMethods.Length; i++) 
			{
				settingsList[i] = new ArrayList();
				mappers[i] = new ToneMapper(ToneMappingMethods[i], parent.Photo.DocumentType);

				// Each mapper starts from either the sticky settings or the defaults, depending on
				// the stored preference.
				if (RegistryAccess.UsePreviousSettings)
					((XmpSettings)mappers[i].CurrentSettings).SetSticky();
				else
					((XmpSettings)mappers[i].CurrentSettings).SetDefault();

				// Each history starts with the initial properties of its mapper.
				settingsList[i].Add(mappers[i].Properties);
			}
		}

		private void SetWaitingCursor(bool waiting)
		{
			if (waiting)
			{
				MainForm.Instance.SetWaitingCursor();
			}
			else
			{
				MainForm.Instance.SetNormalCursor();
			}
		}

		public void ToneMapPreview(bool doSaveSettings) 
		{
			try 
			{
				SetWaitingCursor(true);
				
				// firstTime forces the very first run even though no preview exists yet. After
				// that, a run happens only while the preview has refresh ticked.
				if ((preview != null && preview.RefreshPreview) || firstTime) 
				{  // Only if ticked, don't do real time. or first time
					firstTime = false;

					if (preview != null)
						preview.DisplayRefresh = true;

					CurrentMapper.InputPhoto = previewInput;
					CurrentMapper.IsIntegre = false;
					CurrentMapper.IsPreview = true;

					// These properties allow the interpolation value to be based on things other than the preview size
					//  so that when the preview size changes the interpo level doesn't keep changing
					CurrentMapper.BasePreviewInputBuffer = basePreviewInput.ImageBuffer;
					CurrentMapper.BasePreviewWidth = basePreviewInput.Width;
					CurrentMapper.BasePreviewHeight = basePreviewInput.Height;

					CurrentMapper.StartProcess(new ProcessingDoneHandler(PreviewToneMapped));

					// Only runs that were actually started are pushed to the history. A crop-only
					// refresh below adds nothing.
					if (doSaveSettings)
						SaveSettings();
				} 
				else if (preview != null && !preview.RefreshPreview && crop100.Visible) 
				{ // Refresh the crop as well
					// Need to determine the corresponding rectangle in the parent (if base config is used...
					crop100.CropTo(GetPixelRect(preview.CropRectangle), ((PhotoProcessor)CurrentMapper).Properties);

				}
			} 
			catch(Exception e) 
			{
				MiscUtils.TraceMsg("Got Crash Exception in Tone Mapping controller:\n{0}", e);
				MainForm.ShowCrashErrorMessage(e.ToString());
				previewRefreshDone.Set();
			}
		}

		public void PreviewToneMapped(IProcess process, EProcessDoneState state) 
		{
			try
			{
				try
				{
					previewLdr = CurrentMapper.OutputPhoto;
					previewLdr.ImageFormat = EImageFormatType.JPEG;
					previewLdr.FileName = previewInput.FileName;

					if (preview != null)
					{
						preview.SetCropRectangleSilently(preview.CropRectangle);
						preview.Photo = previewLdr;
					}

					if (histoForm != null)
					{
						histoForm.CurrentMapper = CurrentMapper;
						histoForm.SetHistogram();
					}

					if (preview != null)
					{
						preview.DisplayRefresh = false;
					}
				}
				catch (Exception e)
				{
					MiscUtils.TraceMsg("Got Crash Exception in Tone Mapping controller:\n{0}", e);
					MainForm.ShowCrashErrorMessage(e.ToString());
				}
			}
			finally
			{
				try
				{
					previewRefreshDone.Set();

					SetWaitingCursor(false);
				}
				catch(Exception e)
				{
					MiscUtils.TraceMsg("Got Crash Exception in Tone Mapping controller preview refreshing:\n{0}", e);
					MainForm.ShowCrashErrorMessage(e.ToString());
				}
			}
		}

		public void ToneMapPreview() 
		{
			// Save the settings only if the settings have changed
			ToneMapPreview(true);
		}

		public void ApplyToneMapping() 
		{
			MiscUtils.TraceMsg("About to apply final tone mapping");

			if (IsLargeFileProcess) 
			{
			  // Bring up save dialog
			  MiscUtils.TraceMsg("Note, Processing large file...");
	
			  var fileDialog = new SaveFileDialog();
			  fileDialog.Filter = ".tif <TIFF 16-bit>|*.tif|.tif <TIFF 8-bit>|*.tif|.jpg <JPEG>|*.jpg";
			  fileDialog.FilterIndex = RegistryAccess.FilterIndex16bitFormat;
			  fileDialog.InitialDirectory = RegistryAccess.LastUsedDirectory;
			  fileDialog.FileName = parent.Photo.ShortFileNameNoExt;

			  // A cancelled dialog returns before any window is hidden, so nothing needs
			  // restoring.
			  if (fileDialog.ShowDialog() != DialogResult.OK)
				return;

			  // FilterIndex is 1-based and follows the order of the filter string.
			  var format = fileDialog.FilterIndex == 1 ? EImageFormatType.TIFF :
				  fileDialog.FilterIndex == 2 ? EImageFormatType.TIFF8 :
				  EImageFormatType.JPEG;
			
			  finalMapper = new LargeFileToneMapper(CurrentMapper.Method, parent.Photo.FileName, fileDialog.FileName, format);
			  fileDialog.Dispose();

			} 
			else
			  finalMapper = new ToneMapper(CurrentMapper.Method);

			// Recorded so that stopping or failing re-shows the crop only if it was open.
			wasCropVisible = crop100 != null && crop100.Visible;

			if (tmForm != null)
				tmForm.Visible = false;
			
			if (preview != null)
				preview.Visible = false;

			if (crop100 != null)
				crop100.Visible = false;
			
			// First put on preview settings as a base (use ApplySettings)
			finalMapper.ApplySettings(CurrentMapper.Properties);
			finalMapper.InputPhoto = parent.Photo;
            
			// Then override below values
			finalMapper.IsIntegre = false;
			finalMapper.IsPreview = false;
            MiscUtils.TraceMsg("*DBG* Input Profile is: {0}", 
                               MiscUtils.DumpArray(finalMapper.InputPhoto.IccProfile));

            // Start the process window
            var title = string.Format(LocalText.TextToneMappingProcessingTitle,
                finalMapper.InputPhoto.ShortFileName, LocalText.GetMethodName(finalMapper.Method));
            progressForm = new ProgressForm(title, finalMapper, ToneMappingStopped, finalMapper.Method == EToneMappingMethod.DECONVOLUTION);
            progressForm.Show();
        }

		// Save settings in a stack (this stack can be used for undo/redo operations)
		private void SaveStickySettings()
		{
			tmForm.SaveStickySettings ();
		}
		
	
		private void SaveSettings() 
		{
			// Transfer the page values into the current settings
			if (settingsIdx < CurrentSettings.Count) 
			{
				CurrentSettings.RemoveRange(settingsIdx, CurrentSettings.Count - settingsIdx);
				// If someone does an undo and then does a new action, the idea is that this new action replaces not only the old action
				// but all the old actions that precede it, and we don't want a redo of those actions anymore.
			}
		
			CurrentSettings.Add(CurrentMapper.Properties);
			settingsIdx++;
		}

		private Size GetPreviewSize(float previewZoom)
		{
			// Preview size is determined by scaling the base preview size by the ratio determined based on
			// the preview zoom factor.

			int height = 0, width = 0;

			var basePreviewSize = QuarevelLib.GetBasePreviewSize(parent.Photo.Size, curRatioToOriginal);

			// Exact float test: only a factor of exactly 1 uses the base size unchanged.
			if (previewZoom == 1) // Single
			{
				width = basePreviewSize.Width;
				height = basePreviewSize.Height;
			}
			else 
			{
				// Only the longer side is scaled and capped at the photo's own size; the other
				// side follows from the aspect ratio. Example: photo 4000x3000, base 1000x750,
				// zoom 1.5 gives 1500x1125.
				if (parent.Photo.Width > parent.Photo.Height) 
				{
					width = (int)(basePreviewSize.Width * previewZoom);
					if (parent.Photo.Width < width)
						width = parent.Photo.Width;
					height = (int)(((float)width * (float)parent.Photo.Height) / (float)parent.Photo.Width);
				} 
				else 
				{
					height = (int)(basePreviewSize.Height * previewZoom);
					if (parent.Photo.Height < height)
						height = parent.Photo.Height;
					width = (int)(((float)height * (float)parent.Photo.Width) / (float)parent.Photo.Height);
				}
			}
			return new Size(width, height);
		}

		// Make the preview image from the finput file
		private unsafe void BuildPreview(bool needRedim)
		{
			PhotoImage photo = parent.Photo;

			// Calculate preview ratio
			int rowStride = 0;
			int pixBufferLen = 0;
			int baseBufferLen = 0;

			// Prepare new buffer
			byte[] imageBufferPreview;
			var zoomSize = GetPreviewSize(previewFactor);
			
			if (isCropped) 
			{
				rowStride = QuarevelLib.CalcRowStride(zoomSize.Width, photo.SamplesPerPixel);
				// Buffer size by document type: LDR takes 4 bytes per pixel, TIFF16 takes two
				// bytes per stride unit, anything else one byte per stride unit.
				pixBufferLen = (photo.DocumentType == EHdrDocumentType.LDR) ? (zoomSize.Width * zoomSize.Height * 4) :
					(photo.DocumentType == EHdrDocumentType.TIFF16)  ? (rowStride * zoomSize.Height * 2) :
					(rowStride * zoomSize.Height);

				imageBufferPreview = new byte[pixBufferLen];
      
				fixed (byte* srcBuffer = photo.ImageBuffer, destBuffer = imageBufferPreview) 
				{
					InteropPM.Extract_Zoom((int)photo.DocumentType, photo.Width, photo.Height, photo.SamplesPerPixel, photo.RowStride,
						QuarevelLib.CalcRowStride(zoomSize.Width, photo.SamplesPerPixel), 
						zoomSize.Width, zoomSize.Height, cropX, cropY,
						srcBuffer, destBuffer);
				}
      
			} 
			else 
			{
				var basePreviewSize = QuarevelLib.GetBasePreviewSize(parent.Photo.Size, curRatioToOriginal);

				if (needRedim)
				{
				  rowStride = QuarevelLib.CalcRowStride(basePreviewSize.Width, photo.SamplesPerPixel);
				  baseBufferLen = (photo.DocumentType == EHdrDocumentType.LDR) ? 
				  					(basePreviewSize.Width * basePreviewSize.Height * 4) :
									(photo.DocumentType == EHdrDocumentType.TIFF16) ?
									(rowStride * basePreviewSize.Height * 2) :
									(rowStride * basePreviewSize.Height);

				  byte[] imageBufferBasePreview = new byte[baseBufferLen];

				  fixed (byte* srcBuffer = photo.ImageBuffer, destBuffer = imageBufferBasePreview) 
				  {
					InteropPM.Extract_Base_Preview((int)photo.DocumentType, photo.Width, photo.Height, 
											   photo.SamplesPerPixel, photo.RowStride, 
											   basePreviewSize.Width, basePreviewSize.Height,
											   srcBuffer, srcBuffer, srcBuffer, destBuffer);
				  }

				  basePreviewInput = new PhotoImage(basePreviewSize.Width, basePreviewSize.Height, photo.SamplesPerPixel, photo.BitsPerSample);
				  basePreviewInput.ImageFormat = EImageFormatType.PFM;
				  basePreviewInput.ImageBuffer = imageBufferBasePreview;
				}

				rowStride = QuarevelLib.CalcRowStride(zoomSize.Width, photo.SamplesPerPixel);
				pixBufferLen = (photo.DocumentType == EHdrDocumentType.LDR) ? (zoomSize.Width * zoomSize.Height * 4) :
					(photo.DocumentType == EHdrDocumentType.TIFF16) ? (rowStride * zoomSize.Height * 2) :
					(rowStride * zoomSize.Height);

				//Force to use preview buffer
				if (IsLargeFileProcess)
					pixBufferLen = baseBufferLen;

				imageBufferPreview = new byte[pixBufferLen];

				if (pixBufferLen == baseBufferLen)
				{
					// The base buffer holds rows packed at width*SamplesPerPixel shorts, while the
					// destination rows are padded to rowStride. A single block copy would shift
					// each row by the padding, so rows are copied one at a time.
					if(photo.BitsPerSample == 16 
					  && zoomSize.Width * photo.SamplesPerPixel < rowStride) // for 16-bit, we need to copy line-by-line, otherwise false results at width boundary
					{
						// Copy line by line...
						fixed(byte* srcBuffer = basePreviewInput.ImageBuffer, destBuffer = imageBufferPreview) 
						{
							short* pSrcBuffer = (short*)srcBuffer;
							short* pDestBuffer = (short*)destBuffer;
							int pSrcIndex = 0;
							int pDestIndex = 0;
							for (int i = 0; i < zoomSize.Height; i++ ) {
								for (int j = 0; j < zoomSize.Width * photo.SamplesPerPixel; j++)
									pDestBuffer[pDestIndex + j] = pSrcBuffer[pSrcIndex + j];
					
								pSrcIndex += zoomSize.Width * photo.SamplesPerPixel;
								pDestIndex += rowStride;
							}
						}
					} else {					    
						Array.Copy(basePreviewInput.ImageBuffer, imageBufferPreview, pixBufferLen);
					}
				} else {  // Include Decimation down from base preview or full size
					fixed (byte* srcBuffer = photo.ImageBuffer, destBuffer = imageBufferPreview) 
					{
						InteropPM.Extract_Preview((int)photo.DocumentType, photo.Width, photo.Height, 
												photo.SamplesPerPixel, photo.RowStride, 
												QuarevelLib.CalcRowStride(zoomSize.Width, photo.SamplesPerPixel), 
												zoomSize.Width, zoomSize.Height, 
												srcBuffer, destBuffer);
					}
				}
			}

			if (previewInput != null) 
			{
				// Old size divided by new size, taken before previewInput is replaced.
				// CalculateNewCropLocation divides the old crop position by it. Example: old width
				// 1000, new 2000 gives 0.5, so a crop X of 100 moves to 200 and stays over the
				// same image area.
				ratio2PreviousImage = new SizeF((float)previewInput.Width / (float)zoomSize.Width, (float)previewInput.Height / (float)zoomSize.Height);
				preview.SetCropRectangleSilently(new Rectangle(CalculateNewCropLocation(), CalculateCropSize(zoomSize)));
			} 

			// DEBUG stuff
			MiscUtils.TraceMsg("1 ^^^^^^ Image buf[0]={0}", imageBufferPreview[0]);

			// Build the PhotoImage
			previewInput = new PhotoImage(zoomSize.Width, zoomSize.Height, photo.SamplesPerPixel, photo.BitsPerSample);
			previewInput.ImageFormat = EImageFormatType.PFM;
			previewInput.ImageBuffer = imageBufferPreview;

			previewInput.ProfileLen = photo.ProfileLen;
			previewInput.IccProfile = photo.IccProfile;
			previewInput.FileName = photo.FileName;

			// Debug info
			MiscUtils.TraceMsg("2 ^^^^^^ Image buf[0]={0}", previewInput.ImageBuffer[0]);
		}

		private Size CalculateCropSize()
		{
			return CalculateCropSize(previewInput.Size);
		}

		private Size CalculateCropSize(Size size)
		{
			// The 400-pixel crop of the original, scaled to preview pixels. Example: photo width
			// 4000 and preview width 1000 give a crop width of 100.
			int width = (int)((float)(CropSize * size.Width) / (float)parent.Photo.Size.Width);
			int height = (int)((float)(CropSize * size.Height) / (float)parent.Photo.Size.Height);
			return new Size(width, height);
		}

		private Point CalculateNewCropLocation()
		{
			var existingCrop = preview.CropRectangle;

			return new Point((int)(existingCrop.X / ratio2PreviousImage.Width), (int)(preview.CropRectangle.Y / ratio2PreviousImage.Height));
		}

		protected void ToneMappingActivated(object sender, EventArgs e) 
		{
			lock(this) 
			{
				// Each form activates the other so that both come to the front together. Once both
				// flags are set, they are reset, which stops the two handlers from activating each
				// other endlessly.
				if (activated && previewActivated) 
				{
					activated = false;
					previewActivated = false;
				} 
				else 
				{
					activated = true;
					if (preview != null)
						preview.Activate();					
				}
			}
		}

		protected void PreviewActivated(object sender, EventArgs e) 
		{
			lock(this) 
			{
				if (activated && previewActivated) 
				{
					activated = false;
					previewActivated = false;
				} 
				else 
				{
					previewActivated = true;
					if (tmForm != null)
						tmForm.Activate();
				}
			}
		}

		private Rectangle GetPixelRect(Rectangle screenRect) 
		{
			// Position scales against the current preview, size against the base preview. The
			// clamps keep X+Width and Y+Height below the photo size and X, Y at zero or above.
			// Example: photo width 4000, crop width 400 and X 3700 becomes 3599.
			int X = (int)((float)(screenRect.X * parent.Photo.Size.Width) / (float)previewInput.Size.Width);
			int Y = (int)((float)(screenRect.Y * parent.Photo.Size.Height) / (float)previewInput.Size.Height);
			int Width = (int)((float)(screenRect.Width * parent.Photo.Size.Width) / (float)basePreviewInput.Size.Width);
			int Height = (int)((float)(screenRect.Height * parent.Photo.Size.Height)  / (float)basePreviewInput.Size.Height);
		
			if (X >= parent.Photo.Size.Width - Width) 
				X = parent.Photo.Size.Width - 1 - Width;
			if (X < 0) 
				X = 0;
			if (Y >= parent.Photo.Size.Height - Height) 
				Y = parent.Photo.Size.Height - 1 - Height;
			if (Y < 0) 
				Y = 0;
			return new Rectangle(X, Y, Width, Height);
		}

		// Called when the user moves the crop region
		private void PreviewFormCropRegionChanged(Rectangle newCropRect) 
		{
			// Need to determine the corresponding rectangle in the parent (if base config is used...
			crop100.CropTo(GetPixelRect(newCropRect), ((PhotoProcessor)CurrentMapper).Properties);

		}

		// Converts size type to ratio -> no longer really used because base ratio is included in min
		private int convertSizeTypeToRatio(EToneMappingPreviewSizeType sizeType)
		{
			int ratio = 1;
			if (sizeType == EToneMappingPreviewSizeType.Double)
				ratio = 2;
			else if (sizeType == EToneMappingPreviewSizeType.Quad)
				ratio = 4;
			return ratio;
		}

		private void GetRatioAndFactorToFitSize(Size size, out EToneMappingPreviewSizeType sizeType, out float factor)
		{
			int index = 0;
			int ratio = minRatioToOriginal / convertSizeTypeToRatio(EToneMappingPreviewSizeType.Single);
			
			// Go through all the options, starting at the highest ration (smallest preivew) moving down
			for (int i = availableSizeTypes.Length - 1; i >= 0; i--) 
			{
				ratio = minRatioToOriginal / convertSizeTypeToRatio(availableSizeTypes[i]);
				
				// If this preview size is smaller than the display area, use it
				if ((int)((float)parent.Photo.Width / ratio) <= size.Width && 
					(int)((float)parent.Photo.Height / ratio) <= size.Height)
				{
					index = i;  // This is the size type we're going to use
					break;
				}
			}

			// This is the size type we're going to use
			sizeType = availableSizeTypes[index];

			// If the preview size we're going to display gives an image that is larger than the
			// display area, we scale it down so that it fits within display area.  Only pixels of
			// the preview action are *representative* of the actual image, all other pixels are 
			// simply artifacts of the scaling, so we don't want to scale up too far.
			if(ratio == 1) // If this is base preview, we want 100%.
			{
				factor = 1;
				return;
			}

			// Example: photo 4000x3000 at ratio 16 is 250x187.5. A 600x400 area has aspect 1.5,
			// the photo 1.33, so the height limits: factor = 400/187.5 = 2.13.
			var previewSize = new SizeF((float)parent.Photo.Width / ratio, (float)parent.Photo.Height / ratio);
			
			// determine aspect ratio of display area
			double aspect = (double)size.Width / (double)size.Height;

			// If preview image is wider than display area...
			if (((double)parent.Photo.Width / (double)parent.Photo.Height) >= aspect) 
			{
				factor = size.Width / previewSize.Width;
			} 
			else 
			{
				factor = size.Height / previewSize.Height;
			}

			// Make it a bit bigger
			if(factor > 1.8 && factor < 1.9)
			{
				factor = 1.804F;
				return;
			}

			// Bump it up since factor 1.9 is leaving a blank stripe in the screen
			if(factor >= 1.9)
			{
				if(index < availableSizeTypes.Length - 1)
				{
					// If there is any preview size larger than that, we use that one.
					sizeType = availableSizeTypes[index + 1];
					factor = 1;
				} else {
					// Else, we use an odd-sized base preview.
					factor = 1.804F;
				}
				return;
			}
		}

		private void ResizePreview(object sender, ImageSizeChangedEventArgs args)
		{
			if (args.IsSizeToFit) 
			{
				EToneMappingPreviewSizeType sizeType = args.SizeType;
				float factor = args.Factor;
				GetRatioAndFactorToFitSize(args.SizeToFit, out sizeType, out factor);
				args.Factor = factor;
				args.SizeType = sizeType;
			}

			if(args.SizeType != previewSizeType || previewFactor != args.Factor) 
			{
				// Only a size-type change rebuilds the base preview. Zoom-only changes reuse
				// basePreviewInput.
				bool doBuildPreview = (args.SizeType != previewSizeType); // Build the preview only if the size type changes
				previewSizeType = args.SizeType;
				curRatioToOriginal = minRatioToOriginal / convertSizeTypeToRatio(args.SizeType);
				previewFactor = args.Factor;

				// The small offset keeps float truncation from losing a percent. Example: 1.1f
				// times 100 may come out just under 110; with the offset it stays 110.
				int percentage = (int)((args.Factor + 0.002) * 100);
				if(parent.Photo.IsVertical) 
				{
					RegistryAccess.ToneMappingPortraitPreviewSizeType = args.SizeType;
					RegistryAccess.ToneMappingPortraitPreviewZoomPercent = percentage;
				} 
				else 
				{
					RegistryAccess.ToneMappingLandscapePreviewSizeType = args.SizeType;
					RegistryAccess.ToneMappingLandscapePreviewZoomPercent = percentage;
				}

				BuildPreview(doBuildPreview);
				// false keeps resizes out of the settings history.
				ToneMapPreview(false);
			}
		}

		// The process is done (in implicit automation) and the file needs to be saved
		//  CANNOT BE CALLED FROM INTERNAL (interactive) PROCESSING
		private void AutoSaveFile(DisplayableImageForm form) 
		{
			// Note, all these automationhandler.HasProperties look like they should have << != null >> at the 
			// start of them to check whether it exists.  However, if the property doesn't exist, HasProperty returns false, 
			// which is what we need below.  However, we can't just return false as a non-existent property should throw 
			// a well formed exception.
			bool saved = false;
			// Buffer mode hands the bytes to the client and returns early. saved stays false, but
			// the failure branch at the end is never reached.
			if (automationHandler.HasProperty("TempBufferFileName")) 
			{
				automationHandler.SaveBytes(form.Photo.ImageBuffer);

				// Let the controller worry about whether the file can really be saved!
				automationHandler.EventOccurred(this, new AutomationEventArgs(ControllerName, "Save"));
				closeParentOnTMClose = true;
				return;
			} 
			else if (automationHandler.HasProperty("OutputFileName")) 
			{
				string fileName = automationHandler.Property("OutputFileName");
				form.Photo.FileName = fileName;
		
				// Get the desired output format
				EImageFormatType format = (automationHandler.HasProperty("OutputFileFormat")) ?
					(EImageFormatType)automationHandler.IntProperty("OutputFileFormat") :
					PhotoImage.GetProbableFileFormat(fileName);
				form.Photo.ImageFormat = format;

				// Get the desired bit depth
				if (automationHandler.HasProperty("OutputFileBits")) 
				{
					int desiredBits = automationHandler.IntProperty("OutputFileBits");
					if (form.Photo.BitsPerSample != desiredBits) 
					{
						// Changing from 16 -> 8, and we need to shift the bits down
						if (desiredBits == 8 && form.Photo.BitsPerSample == 16) 
							form.Photo.From16To8();
					}
				}

				// Ask for overwrite confirmation when the file exists
				if (File.Exists(form.Photo.FileName)
					&& (MessageBox.Show(string.Format(LocalText.TextMsgOverwriteFilePrompt, form.Photo.FileName), LocalText.TextFileExistsTitle,
					MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) != DialogResult.OK))
				{
					// Processing failed: we need to tell the controller, so it tries the next method. If this is the last one, 
					//  it'll signal a failure.
					ControllerFailed(LocalText.TextFileExistsTitle);
				}
				else
				{
					try 
					{
						if (!form.Photo.Save())
							ControllerFailed(LocalText.TextUnknownFileFormat);
						else
							saved = true;
					}
					catch (Exception e)
					{
						ControllerFailed(string.Format(LocalText.TextMsgErrSaveFileReason, e.Message));
					}
				}
			}

			if (saved) 
			{
				((DisplayableImageForm)form).SetLabel();
				((DisplayableImageForm)form).IsModified = false;
				automationHandler.EventOccurred(this, new AutomationEventArgs(ControllerName, "Save"));

				// Close down this application if TMClosing was called earlier
				if (automationHandler.HasProperty("CloseOnSave") && automationHandler.Property("CloseOnSave") != "false") 
					closeParentOnTMClose = true;
			}
			else
			{
				// Also reached after a failed save, which has already reported its own FAIL, so
				// the client then gets a second one.
				ControllerFailed("No output filename given");
			}
		}



		private void PreviewClosing(object sender, CancelEventArgs e) 
		{
			MiscUtils.TraceMsg("Inside closing preview...");		

			previewClosing = true;
			tmForm.Close();
			MiscUtils.TraceMsg("TM Form closed");		
		}

		
		private void ToneMappingDone(EProcessDoneState state) 
		{
			curState = state;
			if (state ==  EProcessDoneState.Done) 
			{
				MiscUtils.TraceMsg("*DBG* TM Output Profile is: {0}", 
									MiscUtils.DumpArray(finalMapper.OutputPhoto.IccProfile));

				QuarevelLib.InsertXmpData((int)finalMapper.Method, ((XmpSettings)finalMapper.CurrentSettings).GetParams(), 
							   finalMapper.OutputPhoto);

				// Update parent image
				if (!IsLargeFileProcess) 
				{
					// Save current photo, for undo
					initialImage = parent.Photo;
					parent.Photo = finalMapper.OutputPhoto;
					parent.LastSettingsUsed = finalMapper.CurrentSettings;
					parent.IsModified = true;

					// Update parent label
					parent.SetLabel();

					// Save & close if we're automating
					if (automationHandler != null)
						AutoSaveFile(parent);
				} 
				else
				{
					MessageBox.Show(string.Format(LocalText.TextLargeFileToneMappingDone, ((LargeFileToneMapper)finalMapper).DestinationFile));
				}

				// Clear the automation handler
				automationHandler = null;

				// Close raises TMClosing, which restores or closes the parent and disposes this
				// controller.
				tmForm.Show();
				tmForm.Close();
			}
			else if (state == EProcessDoneState.Error)
			{
				MessageBox.Show("Error in process.");
			}
			else if (state == EProcessDoneState.Stopped)
			{
				MessageBox.Show("Process stopped by user");
			}
		}
		private void SetXmpData() 
		{
		}

		protected void TMClosing(object sender, CancelEventArgs e) 
		{
			try 
			{
				// Save stick settings
				MiscUtils.TraceMsg("***About to save sticky settings");
				SaveStickySettings();
				MiscUtils.TraceMsg("***Sticky settings saved");

				// Handle removing stuff from the preview form
				if (preview != null) 
				{
					MiscUtils.TraceMsg("Closing preview...");
					// When the close began at the preview, it is already closing and is not closed
					// a second time.
					if (!previewClosing) 
					{
						preview.Close();
					}

					MiscUtils.TraceMsg("Disposing preview...");
					if (preview != null) 
					{
						preview.Dispose();
						preview = null;
					}

					MiscUtils.TraceMsg("Closing preview");
				}

				// Close the parent for large files, re-show it otherwise
				if (IsLargeFileProcess) 
				{
					MiscUtils.TraceMsg("Closing parent (large file)");
					parent.Close();
					MiscUtils.TraceMsg("Disposing parent (large file)");
					parent.Dispose();
				} 
				else 
				{
					MiscUtils.TraceMsg("reopening parent... {0}", parent.Visible);
					// After an automated save, the parent may already be gone, so it is not
					// re-shown.
					if (!closeParentOnTMClose) { // Make sure that form is not disposed already
						if (parent != null && !parent.IsDisposed) {
							parent.Visible = true;
						}
					}
					MiscUtils.TraceMsg("parent reopened... {0}", parent.Visible);
				}

				MiscUtils.TraceMsg("Before controllerF");
				// Notify the automation client of the closing
				ControllerFailed(LocalText.TextToneMapCancel);
                MiscUtils.TraceMsg("Disposing self");
				Dispose();
			}
			catch(Exception ee)
			{
				MiscUtils.TraceMsg("Got Exception while TM-closing:\n{0}\n", ee);
			}
		}
	
		public void Dispose() 
		{
			if (mappers != null) {
				for (int i = 0; i < mappers.Length; i++) {
					ToneMapper mapper = mappers[i];
					if (mapper != null) {
						// Preview mappers own their preview input and output, so both are released
						// here.
						mapper.DisposeInput = mapper.DisposeOutput = true;
						var gen = GC.GetGeneration(mapper);
						mapper.Dispose();
						mapper = null;
						mappers[i] = null;
						GC.Collect(gen);
					}
				}

				mappers = null;
			}

			if (finalMapper != null) {
				// After success, the output now belongs to the parent and must survive. The input
				// is the parent's photo in the in-memory case, so it is disposed only for large
				// files.
				finalMapper.DisposeOutput = (curState != EProcessDoneState.Done);
				finalMapper.DisposeInput = IsLargeFileProcess;
				var gen = GC.GetGeneration(finalMapper);
				finalMapper.Dispose();

				finalMapper = null;
				GC.Collect(gen);
			}

			if (histoForm != null && !histoForm.IsDisposed)
			{
				histoForm.ForceClose();
				histoForm.Dispose();
			}
			histoForm = null; 

			if (tmForm != null && !tmForm.IsDisposed)
			{
				tmForm.Dispose();
			}
			tmForm = null;

			if (preview != null && !preview.IsDisposed)
			{
				preview.Dispose();
			}
			preview = null;

			// The second collect reclaims objects whose finalizers ran in between.
			GC.Collect();
			GC.WaitForPendingFinalizers();
			GC.Collect();
		}

		// All parameters are optional (for now)
		protected void OnAutomationEventOccurred(AutomationEventArgs args) 
		{
			if (automationHandler != null)
				automationHandler.EventOccurred(this, args);
		}

		private void ControllerFailed() 
		{
			OnAutomationEventOccurred(new AutomationEventArgs(ControllerName, "FAIL"));
		}

		private void ControllerFailed(string reason) 
		{
			OnAutomationEventOccurred(new AutomationEventArgs(ControllerName, "FAIL", reason));
		}

		private void ToneMappingSettingsChanged(bool manual)
		{	
			// The handler stays detached while the params are copied into the mapper, so any
			// SettingsChanged raised during the copy is not handled again.
			UnRegisterSettingsChangedHook();
			// The tone mapper works with field based settings while the tone mapping control supplies param based settings
			CurrentMapper.CurrentSettings.SetParams(((XmpSettings)((ToneMappingForm)tmForm).CurrentToneMappingControl.CurrentSettings).GetParams());
			RegisterSettingsChangedHook();
			ToneMapPreview();			
		}

		// Say that when the user clicks 'Save'
		private void ToneMappingStarted() 
		{
			ApplyToneMapping();
		}

		private void ToneMappingStopped() 
		{
			// Stop process in mapper
			CurrentMapper.StopProcessing();
			// The callback receives the process, which is cast to PhotoProcessor to read
			// LastException.
			CurrentMapper.ProgressMeter = null;
			// needed because of disposeinput and dispose at ProcessDone closing 

			if (progressForm != null) 
			{
				progressForm.Dispose();
				progressForm = null;
			}

			if (tmForm != null)
			  tmForm.Show();
			if (preview != null)
				preview.Show();
			if (crop100 != null && wasCropVisible)
				crop100.Show();
		}

		private void ToneMappingStopped(IProcess process, EProcessDoneState state) 
		{
			MiscUtils.TraceMsg("ToneMapping has finished, with state: {0}", state);

			PhotoProcessor mapper = (PhotoProcessor)process;
			if (progressForm != null) 
			{
				// progress form is closing in all cases.
				progressForm = null;
			}

			// On any outcome but Done, the message depends on the exception type: out of memory,
			// an own exception, or a crash message. Then the hidden windows are restored.
			if (state != EProcessDoneState.Done) 
			{
                MiscUtils.TraceMsg("Tone Mapping not sucessfull Last Exceptions is:\n {0}", mapper.LastException);

                if (mapper.LastException != null && mapper.LastException is OutOfMemoryException)
                {
                    string message;
                    if(IsLargeFileProcess == false)
                        message = LocalText.TextMsgOutOfMemTonemapping;
                    else
                        message = LocalText.TextMsgOutOfMemTonemappingPreview;

					MainForm.Instance.ShowErrorMessage(message);
                }
                else if (mapper.LastException != null && mapper.LastException is Quarevel.Misc.Exceptions.QuarevelException)
                {
                    MainForm.Instance.ShowErrorMessage(mapper.LastException.Message);
                }
                else
                {
                    string message = string.Format(LocalText.TextMsgErrProcessTM, mapper.LastException);
                    MainForm.Instance.ShowCrashMessage(message);
				}

				if (tmForm != null)
					tmForm.Show();	// Un-hide the Form in case there is an Exception
		    
				if (preview != null) 
					preview.Show();

				if (crop100 != null && wasCropVisible)
					crop100.Show();
			    return;
			}

			// there was not exception, let it reach the end
			// This function in turn calls tmForm.Close()
			ToneMappingDone(state);
		}
	
		private void MethodChanged(object sender, EventArgs e) 
		{
			// Shows the crop warning only for the DECONVOLUTION method.
			crop100.ShowWarning = (CurrentToneMappingControl.Method == EToneMappingMethod.DECONVOLUTION);
		}

		private void RefreshOnDemandChanged(bool refreshNormally) 
		{
			// Turning refresh back on re-attaches the hook and refreshes, so changes made
			// meanwhile are applied.
			if (refreshNormally) 
			{
				RegisterSettingsChangedHook();
				tmForm.RefreshSelf();
			} 
			else 
			{
				UnRegisterSettingsChangedHook();
			}
		}

		private void ShowOriginalChanged(object sender, PreviewForm.ShowOriginalChangedEventArgs e)
		{
			if (preview.ShowOriginal)
			{
				// Derive the output
				var buffer = new byte[previewInput.RowStride * previewInput.Height];
				var image = new PhotoImage(previewInput.Width, previewInput.Height, previewInput.SamplesPerPixel, 8);

				// Padding bytes at the end of each output row, skipped after each row is written.
				var bufferPadding = previewInput.RowStride - previewInput.Width * previewInput.SamplesPerPixel;

				unsafe
				{
					fixed(byte* pBuffer = buffer)
					{
						var pb = pBuffer;
		
						switch(previewInput.BytesPerPixel)
						{
							case 2:
                            {
								fixed(byte* pSrc = previewInput.ImageBuffer)
								{
									var pSrcShort = (short*)pSrc;
					
									for(var y = 0; y < previewInput.Height; y++)
									{
							
										for(var x = 0; x < previewInput.Width*previewInput.SamplesPerPixel; x++)
										{
											*pb++ = (byte)(*pSrcShort++ >> 8);
										}
					
										pb += bufferPadding;
									}
								}
								break;
                            }
							case 4:								
							{	// We surrounded this block in a block so we could declare things in the switch block
								// We're looking at a floating point image here.

									var expLut = new float[256];

									fixed(byte* pSrc = previewInput.ImageBuffer)
									fixed(float* pExpLut = expLut)
									{
										// Each source row holds four planes of Width bytes at
										// offsets 0, Width, 2*Width and 3*Width. j advances by
										// Width per row, plus 3*Width after it, so the rows are
										// 4*Width apart.
										int yellow = previewInput.Width;    // U
										int green = previewInput.Width * 2; // Y
										int red = previewInput.Width * 3;	// V
							
										InteropPM.GetExpLut(pExpLut);
										var gamma = 0.45F;

										// Example: WhitePoint 20 gives 0.8, which is then divided
										// by e raised to PercentileWhitePoint.
										var ratio = (100.0F - (float)CurrentMapper.CurrentSettings.WhitePoint) / 100.0F;

										float constant = 0.0F;
										constant = ratio / (float)Math.Exp(CurrentMapper.PercentileWhitePoint);

										var j = 0;
										for(var y = 0; y < previewInput.Height; y++)
										{
											for(var x = 0; x < previewInput.Width; x++)
											{
												var v = *(pSrc + j + red);

												// A zero in the red plane gives black directly and
												// skips the lookup.
												if(v == 0)
												{
													*pb = 0;
													*(pb + 1) = 0;
													*(pb + 2) = 0;
												}
												else
												{
													var color = ((float)((float)*(pExpLut + v) * constant));
													// Each channel is the plane byte times the scaled
													// LUT value, raised to gamma 0.45, times 256 and
													// clamped to 0..255. Plane 0 goes to byte 2, yellow
													// to byte 1, green to byte 0.
													var b = ((float)(256.0*Math.Pow(color**(pSrc+j), gamma)));
													if(b > 255) b = 255;
													if(b < 0) b = 0;
													*(pb + 2) = (byte)b;
									
													b = ((float)(256.0*Math.Pow((color**(pSrc+j+yellow)), gamma)));
													if(b > 255) b = 255;
													if(b < 0) b = 0;
													*(pb + 1) = (byte)b;
									
													b = ((float)(256.0*Math.Pow((color**(pSrc+j+green)), gamma)));
													if(b > 255) b = 255;
													if(b < 0) b = 0;
													*pb = (byte)b;
												}
												j++;
												pb += 3;
											}
											pb += bufferPadding;
											j += red;
										}
									}

								break;
							}
						}
					}
				}

				image.ImageBuffer = buffer;
				image.ProfileLen = previewInput.ProfileLen;
				image.IccProfile = previewInput.IccProfile;

				e.NewPhoto = image;
			}
			else
			{
				// Turning off the original brings back the last tone-mapped preview.
				e.NewPhoto = previewLdr;
			}
			MiscUtils.TraceMsg("Out of Show original, new photo dump is: {0}", e.NewPhoto.GetDebugDump());
		}

	}
}
