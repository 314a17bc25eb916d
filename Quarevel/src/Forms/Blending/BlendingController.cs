/*
 * Runs an exposure-blending session from image selection to a finished result. It gathers source
 * images from automation properties or a chooser dialog, then loads and optionally aligns them
 * with a PreLoader shown in a ProgressForm. ImagesLoaded then builds two Blenders, one over the
 * full-size images and one over downscaled preview copies, along with the blending, crop and
 * histogram windows. At most one preview blend runs at a time, guarded by previewSync, and the
 * first one is awaited on builtPreviewEventHandle before the form is filled. ApplyBlending runs
 * the full-size blend, falling back to a temp-file BatchProcessor when memory runs out, and
 * BlendingStopped shows or auto-saves the result.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Quarevel.Forms;
using Quarevel.Forms.Utils;
using Quarevel.Forms.Utils.Histograms;
using AldeFen;
using AldeFen.Processing;
using AldeFen.Processing.Batch;
using AldeFen.Processing.Settings;
using Quarevel.Misc;
using Quarevel.Misc.Exceptions;
using Quarevel.Utils;

namespace Quarevel.Forms.Blending
{
	/// <summary>
	/// Owns both blenders and every window it creates. Dispose releases the blenders and cleans the
	/// import temp folder for the files, and closing the blending form calls it.
	/// </summary>
	public class BlendingController : IDisposable
	{
		/// <summary>
		/// Edge of the crop region in source pixels. CalculateCropSize scales it to preview
		/// coordinates, so a 6000-wide source with a 768-wide preview gives a box 400*768/6000 = 51
		/// preview pixels wide.
		/// </summary>
		private const int CropSize = 400;
		/// <summary>
		/// Properties an automation client must set when blending runs non-interactively;
		/// BlendingStart fails the controller if any of them is absent.
		/// </summary>
		private static string[] compulsoryBlendingParams = {"Align"};

		private static string ControllerName = "Blending";
		/// <summary>
		/// Cleared when the blending form closes, so the histogram's visibility change during
		/// disposal does not overwrite the saved ShowBlendingHistogram preference.
		/// </summary>
		private bool ImAlive = true;
		private BlendingForm blendingForm;
		private AutomationClientHandler automationHandler;
		private Blender blenderImage;
		private Blender blenderPreview;
		private CropBlendingForm crop100;
		private HistogramBlendingForm histo;
		private PreLoader loader;
		private ProgressForm progressForm;
		private string[] files;
		/// <summary>
		/// Auto-reset event set once for each preview blend, whether it succeeds or fails;
		/// CreateControlledElements waits on it for the first preview.
		/// </summary>
		private AutoResetEvent builtPreviewEventHandle = new AutoResetEvent(false);
		/// <summary>
		/// Full-size loaded photos, shared with blenderImage.InputPhotos.
		/// </summary>
		private PhotoImage[] sourceImages;
		/// <summary>
		/// 8-bit downscaled copies of the sources, sized by GetPreviewSize(768), which the preview
		/// blender blends.
		/// </summary>
		private PhotoImage[] sourcePreviewImages;
		/// <summary>
		/// 72-based thumbnails shown in the form, with red and blue swapped by ExtractPreviewBuf.
		/// </summary>
		private PhotoImage[] thumbImages;
		private bool refreshCrop;
		/// <summary>
		/// Cleared while crop-only mode is checked, so BuildPreviewImage skips the preview blend
		/// and only refires the crop region when RefreshCrop is set.
		/// </summary>
		private bool refreshPreview = true;
		private bool inDragMode;
		/// <summary>
		/// Offset of the cursor from the crop box's corner when a drag starts, so the box moves
		/// with the cursor instead of jumping to it.
		/// </summary>
		private int startDragDeltaX;
		private int startDragDeltaY;
		/// <summary>
		/// Box position at the start of a drag; ImageMouseUp compares against it and refires the
		/// crop only when the box moved.
		/// </summary>
		private Rectangle startCropRectangle;
		private Rectangle cropRectangle;
		private bool startedFromDrag;
		private bool wasCropVisible;
		/// <summary>
		/// Guards previewRunning and previewPending, which the form thread and the preview
		/// completion callback both read and write.
		/// </summary>
		private readonly object previewSync = new object();
		private bool previewRunning;
		/// <summary>
		/// Set when a preview request arrives while one is running; PreviewBuilt then queues a
		/// single rerun, however many requests came in.
		/// </summary>
		private bool previewPending;

		public BlendingController()
		{
		}

		public BlendingController(string[] files, ExternalInputType externalInputType)
			: this(files, externalInputType, null)
		{
		}

		/// <summary>
		/// Runs the whole start sequence. With a null handler the session is interactive; with a
		/// handler it may run without dialogs.
		/// </summary>
		public BlendingController(string[] files, ExternalInputType externalInputType,
			AutomationClientHandler automationHandler)
			: this()
		{
			this.automationHandler = automationHandler;
			this.BlendingStart(files, externalInputType);
		}

		private void BlendingStart(string[] files, ExternalInputType externalInputType)
		{
			this.startedFromDrag = (files != null && files.Length > 0 && externalInputType == ExternalInputType.FILEDROP);

			this.files = files;

			this.blenderImage = new Blender();
			this.blenderImage.Name = "Big Images Blender";

			this.loader = new PreLoader();
			this.loader.Name = "Images PreLoader";

			PhotoImage[] loadedSourceImages = null;
			// Non-interactive automation takes the alignment choice entirely from client
			// properties and shows no dialog. InteractiveBlending defaults to false, so a client
			// that does not set it takes this branch.
			if (this.automationHandler != null && !this.automationHandler.BoolProperty("InteractiveBlending", false))
			{
				foreach (var property in compulsoryBlendingParams)
				{
					if (!this.automationHandler.HasProperty(property))
					{
						ControllerFailed("Missing property " + property);
						// Disposing before returning releases the blender and cleans the temp
						// folder; no loader progress is started.
						this.Dispose();
						return;
					}
				}

				this.loader.AlignImages = this.automationHandler.BoolProperty("Align");
				if (this.loader.AlignImages)
				{
					if (!this.automationHandler.HasProperty("AlignType"))
					{
						ControllerFailed("Missing property AlignType");
						this.Dispose();
						return;
					}
					else
					{
						// AlignType is read as an integer and cast straight to the enum.
						this.loader.AlignmentType = (EAlignmentType)this.automationHandler.IntProperty("AlignType");
					}
				}
			}
			else
			{
				// The chooser is shown when the preferences ask for it or when the images did not
				// arrive by file drop, except for the OPEN_WITH_20PLUS input type.
				if (RegistryAccess.ShowDialog(RegistryAccess.EDialogTypeFlags.BlendingPreferences)
				    || !this.startedFromDrag)
				{
					if (externalInputType != ExternalInputType.OPEN_WITH_20PLUS)
					{
						SourceChooserForm chooser = new SourceChooserForm(this.blenderImage, files, true);
						chooser.Text = LocalText.TextCmbSelectBlending;
						if (chooser.ShowDialog() != DialogResult.OK)
						{
							chooser.Dispose();
							Dispose();
							ControllerFailed(LocalText.TextBlendingProcessingCancel);
							return;
						}

						// The chooser may return already loaded photos; if it does not, its
						// selected file list replaces files for the loop below.
						loadedSourceImages = chooser.FinalSourcePhotos;
						if (loadedSourceImages == null)
						{
							files = chooser.SelectedFiles;
						}
					}
				}

				// Interactive sessions take the alignment from the saved blending preference;
				// aligning is on for any type other than NoAlignment.
				EAlignmentType align = this.loader.AlignmentType = RegistryAccess.CombinationSettings.BlendingAlignment;
				this.loader.AlignImages = (align != EAlignmentType.NoAlignment);
			}

			// When the chooser gave no photos, one unloaded PhotoImage is made per file path, and
			// the loader reads them.
			if (loadedSourceImages == null)
			{
				loadedSourceImages = new PhotoImage[files.Length];
				for (int i = 0; i < files.Length; i++)
				{
					loadedSourceImages[i] = new PhotoImage(files[i], false);
				}
			}

			this.loader.InputPhotos = loadedSourceImages;
			// The loader loads the images and, when an alignment type is set, aligns them as it
			// finishes. The progress form calls ImagesLoaded when the loader is done.
			this.loader.loadImagesOnExit = true;
			this.loader.alignOnExit = (this.loader.AlignmentType != EAlignmentType.NoAlignment);

			ProgressForm pf = new ProgressForm(LocalText.TextTxtLoad2, this.loader, ImagesLoaded, false);
			this.loader.ProgressText = LocalText.TextTxtLoad2;
			pf.Show();
		}

		/// <summary>
		/// Completion callback for the loader. On Finished it builds both blenders, the preview
		/// copies and the forms, and any exception there is reported as FAIL to a connected client
		/// or shown to the user. On Error it picks the message by exception type; any other state
		/// sends FAIL with the cancel text.
		/// </summary>
		private void ImagesLoaded(IProcess process, EProcessDoneState state)
		{
			PhotoProcessor p = (PhotoProcessor) process;
			if (state == EProcessDoneState.Finished)
			{
				try
				{
					this.blenderPreview = new Blender();
					this.blenderPreview.Name = "Preview Blender";
					this.blenderPreview.LoadImagesRequired = true;

					// initialize blenderImage
					this.blenderImage.InputPhotos = this.loader.OutputPhotos;
					foreach (PhotoImage inputPhoto in this.blenderImage.InputPhotos)
					{
						// Each loaded photo is given the loader's common width and height, so the
						// blender sees one size for all inputs.
						inputPhoto.Width = this.loader.w;
						inputPhoto.Height = this.loader.h;
					}

					// Both blenders take their raw info from the loader's InputPhoto before
					// CheckIntegrity runs on the full-size blender.
					this.blenderPreview.rawInfo = this.blenderImage.rawInfo = loader.InputPhoto.Info;
					this.blenderImage.CheckIntegrity();

					// The full-size blender reuses the loader's pixel buffer and colour profile,
					// and BuildPreviewSourceImages reads its samples from this same buffer.
					this.blenderImage.InputPhotosBuffer = this.loader.InputPhotosBuffer;
					this.blenderImage.OutputColorSpace = this.loader.OutputColorSpace;
					this.blenderImage.ProfileBuffer = this.loader.ProfileBuffer;
					this.blenderImage.profileLen = this.loader.profileLen;

					this.sourceImages = this.blenderImage.InputPhotos;
					this.BuildPreviewSourceImages();

					this.blenderPreview.InputPhotos = this.sourcePreviewImages;
					this.blenderPreview.IsPreview = true;
					this.blenderPreview.UseGlobalBuffer = false;
					// UsePreviousSettings restores the last sticky slider settings, which
					// PreviewBuilt saves after each preview; otherwise the defaults are used.
					if (RegistryAccess.UsePreviousSettings)
					{
						this.blenderPreview.CurrentSettings.SetSticky();
					}
					else
					{
						this.blenderPreview.CurrentSettings.SetDefault();
					}

					// CreateControlledElements blocks until the first preview blend ends, so the
					// form opens with a preview and thumbnails ready.
					this.CreateControlledElements();
					this.SetHandlers();

					// A client that asks to hide the main form gets the blending form as a
					// top-level window instead of an MDI child.
					if (this.automationHandler != null && this.automationHandler.HideMainForm)
					{
						MainForm.Instance.Visible = false;
						MainForm.Instance.WindowState = FormWindowState.Maximized;
					}
					else
					{
						this.blendingForm.MdiParent = MainForm.Instance;
					}

					this.blendingForm.Show();
					if (RegistryAccess.ShowBlendingHistogram)
					{
						this.histo.Show();
					}
				}
				catch (Exception e)
				{
					QuarevelException pe = e as QuarevelException;
					if (pe != null)
					{
						if (this.automationHandler != null && this.automationHandler.Connected)
						{
							ControllerFailed(e.Message);
						}
						else
						{
							MainForm.ShowErrorMessageNotification(pe.Message);
						}
					}
					else
					{
						if (this.automationHandler != null && this.automationHandler.Connected)
						{
							ControllerFailed("Got exception: " + e);
						}
						else
						{
							MainForm.ShowCrashErrorMessage("An error occured trying to bring the blending form:\n" +
							                               e);
						}
					}
				}
			}
			else if (state == EProcessDoneState.Error)
			{
				string reason;
				// The out-of-memory and QuarevelException cases show a plain error; any other
				// exception is shown as a crash with its full text.
				if (p.LastException != null && (p.LastException is OutOfMemoryException))
				{
					reason = LocalText.TextMsgOutOfMemCombine;

					if (this.automationHandler == null || !this.automationHandler.Connected)
					{
						MainForm.Instance.ShowErrorMessage(reason);
					}
				}
				else if (p.LastException != null && (p.LastException is QuarevelException))
				{
					reason = p.LastException.Message;

					if (this.automationHandler == null || !this.automationHandler.Connected)
					{
						MainForm.Instance.ShowErrorMessage(reason);
					}
				}
				else
				{
					reason = "An error occured while loading images: \n" + p.LastException;

					if (this.automationHandler == null || !this.automationHandler.Connected)
					{
						MainForm.Instance.ShowCrashMessage(reason);
					}
				}

                // The client receives FAIL for every load error, even when a dialog was also
                // shown.
                ControllerFailed(reason);
			}
			else
			{
				ControllerFailed(LocalText.TextBlendingProcessingCancel);
			}
		}

		/// <summary>
		/// Sizes the preview ratio, runs and awaits the first preview, then creates the crop and
		/// histogram windows owned by the blending form and wires their events. A 6000-wide source
		/// with a 768-wide preview gives a ratio of 0.128; a zero source width falls back to 1 so
		/// nothing is divided by zero.
		/// </summary>
		private void CreateControlledElements()
		{
			Size sourceSize = this.sourceImages[0].Size;
			Size previewSize = this.sourcePreviewImages[0].Size;

			// create and initialize preview objects
			if (sourceSize.Width > 0)
				this.blenderPreview.PreviewToSourceRatio = (float) previewSize.Width/sourceSize.Width;
			else
				this.blenderPreview.PreviewToSourceRatio = 1.0f;

			this.blendingForm = new BlendingForm();

			// The preview blend runs asynchronously. The form's thumbnails and the pano flag need
			// its result, so this thread blocks until PreviewBuilt signals the handle, which a
			// failed start or a failing PreviewBuilt signals too.
			this.BuildPreviewImage(this.CurrentMethod);
			this.builtPreviewEventHandle.WaitOne();

			this.blendingForm.InitForm(this.thumbImages, this.blenderPreview.GetCombinedFileName());
			// The pano option is enabled only when the preview blend's result is wider than it is
			// tall.
			this.blendingForm.SetIsPanoEnability((this.blenderPreview.w > this.blenderPreview.h));

			this.crop100 = new CropBlendingForm(this.blenderImage);
			this.crop100.ShowInTaskbar = false;
			this.crop100.Owner = this.blendingForm;
			this.crop100.ShowWarning = false;

			// The crop box starts at the image's top-left corner.
			this.CropRectangle = new Rectangle(new Point(0, 0), this.CalculateCropSize());

			// This handler is attached after the first CropRectangle assignment, so that
			// assignment does not reach crop100.
			this.CropRegionChanged += new Quarevel.Misc.QuarevelEvents.CropRegionChangedHandler(this.CurrentCropRegionChanged);
			this.blendingForm.CurrentMethodChanged += new Quarevel.Misc.QuarevelEvents.BlendingMethodChangedHandler(this.CurrentMethodChanged);
			this.crop100.Closing += new System.ComponentModel.CancelEventHandler(this.CropClosing);
			this.blendingForm.Closed += new EventHandler(this.BlendingFormClosed);

			this.histo = new HistogramBlendingForm(this.blenderPreview);
			this.histo.ShowInTaskbar = false;
			this.histo.Owner = this.blendingForm;
			this.histo.VisibleChanged += new EventHandler(this.HistogramVisibleChanged);
		}

		private void SetHandlers()
		{
			this.blendingForm.ImageMouseMove += new MouseEventHandler(this.ImageMouseMove);
			this.blendingForm.ImageMouseDown += new MouseEventHandler(this.ImageMouseDown);
			this.blendingForm.ImageMouseUp += new MouseEventHandler(this.ImageMouseUp);
			this.blendingForm.ImageMouseEnter += new EventHandler(this.ImageMouseEnter);
			this.blendingForm.ImageMouseLeave += new EventHandler(this.ImageMouseLeave);

			this.blendingForm.CropOnlyCheckedChanged += new EventHandler(this.CropOnlyCheckedChanged);

			this.blendingForm.SettingsChanged += new Quarevel.Misc.QuarevelEvents.SettingsChangedHandler(this.BlendingSettingsChanged);
			this.blendingForm.ProcessingNeeded += this.BlendingProcessingNeeded;
		}

		/// <summary>
		/// Builds, for each full-size image, a preview copy and a thumbnail by nearest-neighbour
		/// sampling from the shared loaded buffer. The preview copies keep the source's ICC profile
		/// and Exif. It also clears blenderImage.LoadImagesRequired, since the images are already
		/// in memory.
		/// </summary>
		private void BuildPreviewSourceImages()
		{
			PBuffer inputsPBuffer = this.blenderImage.InputPhotosBuffer;
			this.blenderImage.LoadImagesRequired = false;

			this.sourcePreviewImages = new PhotoImage[this.sourceImages.Length];
			this.thumbImages = new PhotoImage[this.sourceImages.Length];
			for (int k = 0; k < this.sourceImages.Length; k++)
			{
				Size previewSize = this.GetPreviewSize(768);
				PhotoImage original = sourceImages[k];

				this.sourcePreviewImages[k] = new PhotoImage(
					previewSize.Width, previewSize.Height,
					original.SamplesPerPixel, 8, original.ImageFormat,
					original.PhotoType);
				this.sourcePreviewImages[k].ImageBuffer = this.ExtractPreviewBuf(k, previewSize, inputsPBuffer, false);

				// The Preview\ prefix keeps preview names apart from the source names.
				this.sourcePreviewImages[k].FileName = "Preview\\" + original.ShortFileName;

				this.sourcePreviewImages[k].IccProfile = original.IccProfile;
				this.sourcePreviewImages[k].ProfileLen = original.ProfileLen;
				this.sourcePreviewImages[k].ExifBuffer = original.ExifBuffer;

				// generate the thumbnails from the original images
				Size thumbSize = this.GetPreviewSize(72);
				// Thumbnails have the source's samples per pixel at 8 bits, as the extractor
				// writes them.
				this.thumbImages[k] = new PhotoImage(thumbSize.Width, thumbSize.Height, original.SamplesPerPixel, 8);
				this.thumbImages[k].FileName = original.FileName;
				this.thumbImages[k].ImageBuffer = this.ExtractPreviewBuf(k, thumbSize, inputsPBuffer, false, true);
			}
		}

		/// <summary>
		/// Same as the full overload with the channels kept in source order.
		/// </summary>
		private byte[] ExtractPreviewBuf(int k, Size previewSize, PBuffer pImagesBuffer, bool keep16)
		{
			return this.ExtractPreviewBuf(k, previewSize, pImagesBuffer, keep16, false);
		}

		/// <summary>
		/// Nearest-neighbour downscale of image k from a buffer holding all the sources back to
		/// back, each with sourceHeight rows of sourceWidth*spp samples. Each destination pixel
		/// takes the source pixel at floor(x*scaleX), floor(y*scaleY), clamped to the last column
		/// and row. A 16-bit sample keeps only its high byte, so 0xABCD becomes 0xAB. With bgr set,
		/// the first and last samples of each pixel trade places.
		/// </summary>
		private unsafe byte[] ExtractPreviewBuf(int k, Size previewSize, PBuffer pImagesBuffer, bool keep16, bool bgr)
		{
			keep16 = false;
			int sourceWidth = this.blenderImage.InputPhoto.Width;
			int sourceHeight = this.blenderImage.InputPhoto.Height;
			int spp = this.blenderImage.InputPhoto.SamplesPerPixel;
			int bpp = this.blenderImage.InputPhoto.BitsPerSample;
			int bytesPerPixel = keep16 ? this.blenderImage.InputPhoto.BytesPerPixel : 1;
			int destWidth = previewSize.Width;
			int destHeight = previewSize.Height;

			// samples per row
			int samplesPerRow = sourceWidth * spp;

			int destSamplesPerRow = destWidth * spp;

			// some constants

			int offsetG = (spp - 1)/2; // 1 if colour, otherwise 0
			// With one sample per pixel both offsets are 0, so all three copies below write the
			// same grey sample.
			int offsetB = spp - 1;

			// A 6000x4000 source scaled to 768x512 gives scaleX = scaleY = 7.8125, so destination
			// column 100 samples source column 781.
			float scaleX = (float) sourceWidth/destWidth;
			float scaleY = (float) sourceHeight/destHeight;

			// index into the destination buffer
			int i = 0;

			// compute required buffer size
			byte[] bytesDest = InteropWrapper.AllocateImageBuffer(false, destWidth, destHeight, destSamplesPerRow,
				spp, bytesPerPixel);

			// Sample offset of image k's first row in the shared buffer; for k = 2 with 6000x4000
			// RGB images it is 2*18000*4000 = 144,000,000.
			int k2 = k*samplesPerRow*sourceHeight;

			byte* pFrom = (byte*) pImagesBuffer.Address;

			// Only 8 and 16 bits per sample are copied; for any other depth the buffer comes back
			// exactly as it was allocated.
			switch (bpp)
			{
				case 8:
					for (int y = 0; y < destHeight; y++)
					{
						int vi = (int) (y*scaleY);
						if (vi >= sourceHeight)
							vi = sourceHeight - 1;

						// a for the current row
						int a = k2 + samplesPerRow*vi;

						// iterate over all x-coords
						for (int x = 0; x < destWidth; x++)
						{
							int ui = (int) (x*scaleX);
							if (ui >= sourceWidth)
								ui = sourceWidth - 1;

							// Sample index of the chosen source pixel's first channel.
							int i1 = a + ui*spp;

							bytesDest[i + (bgr ? offsetB : 0)] = pFrom[i1]; // red
							bytesDest[i + offsetG] = pFrom[i1 + offsetG]; // green
							bytesDest[i + (bgr ? 0 : offsetB)] = pFrom[i1 + offsetB]; // blue

							i += spp;
						}
					}
					break;

				case 16:
					fixed (byte* pTo = bytesDest)
					{
						// Here i1 counts 16-bit source samples, while i still counts destination
						// samples, which are written as bytes when keep16 is off.
						ushort* ush1 = (ushort*) pFrom;
						ushort* ush2 = (ushort*) pTo;

						for (int y = 0; y < destHeight; y++)
						{
							int vi = (int) (y*scaleY);
							if (vi >= sourceHeight)
								vi = sourceHeight - 1;

							int a = k2 + samplesPerRow*vi;

							for (int x = 0; x < destWidth; x++)
							{
								int ui = (int) (x*scaleX);
								if (ui >= sourceWidth)
									ui = sourceWidth - 1;

								int i1 = a + ui*spp;

								if (keep16)
								{
									ush2[i + (bgr ? offsetB : 0)] = ush1[i1]; // red
									ush2[i + offsetG] = ush1[i1 + offsetG]; // green
									ush2[i + (bgr ? 0 : offsetB)] = ush1[i1 + offsetB]; // blue
								}
								else
								{
									bytesDest[i + (bgr ? offsetB : 0)] = (byte) (ush1[i1] >> 8); // red
									bytesDest[i + offsetG] = (byte) (ush1[i1 + offsetG] >> 8); // green
									bytesDest[i + (bgr ? 0 : offsetB)] = (byte) (ush1[i1 + offsetB] >> 8); // blue
								}

								i += spp;
							}
						}
					}
					break;
			}

			return bytesDest;
		}

		/// <summary>
		/// Fits the full-size blender's aspect ratio to a target size. Landscape or square images
		/// get width = size, and portrait images get height = 3/4 of size. Width is then rounded
		/// down to a multiple of 4 and height recomputed from it. 6000x4000 at 768 gives 768x512.
		/// 4000x5500 at 768 gives height 576 and width 418, which is cut to 416, making height
		/// 416*5500/4000 = 572.
		/// </summary>
		public Size GetPreviewSize(int size)
		{
			int width;
			int height;
			if (this.blenderImage.w >= this.blenderImage.h)
			{
				width = size;
				height = width * this.blenderImage.h/this.blenderImage.w;
			}
			else
			{
				height = size*3/4;
				width = height*this.blenderImage.w/this.blenderImage.h;
			}
			if (width%4 != 0)
			{
				width = width - width%4;
				height = width*this.blenderImage.h/this.blenderImage.w;
			}

			return new Size(width, height);
		}

		/// <summary>
		/// Maps a preview-space rectangle to source pixels by the ratio of the sizes. A box at x =
		/// 51 on a 768-wide preview of a 6000-wide source starts at 51*6000/768, truncated to 398.
		/// </summary>
		private Rectangle GetPixelRect(Rectangle screenRect)
		{
			Size sourceSize = this.sourceImages[0].Size;
			Size previewSize = this.sourcePreviewImages[0].Size;

			int x = (int) ((float) (screenRect.X*sourceSize.Width)/previewSize.Width);
			int y = (int) ((float) (screenRect.Y*sourceSize.Height)/previewSize.Height);
			int w = (int) ((float) (screenRect.Width*sourceSize.Width)/previewSize.Width);
			int h = (int) ((float) (screenRect.Height*sourceSize.Height)/previewSize.Height);

			return new Rectangle(x, y, w, h);
		}

		/// <summary>
		/// Starts the preview blend unless only the crop needs refreshing; the blend runs
		/// asynchronously and ends in PreviewBuilt. If starting throws, the running flag is
		/// cleared, the exception stored on the preview blender and the event set, so a waiting
		/// CreateControlledElements is released.
		/// </summary>
		public void BuildPreviewImage(EBlendingType method)
		{
			this.blenderPreview.BlendingType = method;

			try
			{
				// The blend is skipped only when crop-only mode has cleared RefreshPreview and
				// RefreshCrop is set.
				if (RefreshPreview || !RefreshCrop)
				{
					// reset calculated images
					if (this.sourcePreviewImages == null)
					{
						this.BuildPreviewSourceImages();
					}
					
					// do the blending
					lock (this.previewSync)
						this.previewRunning = true;
					this.blenderPreview.StartProcess(this.PreviewBuilt);
				}

				if (this.RefreshCrop)
				{
					// Assigning the rectangle to itself refires CropRegionChanged when the crop is
					// shown, so the 100% crop window redraws.
					this.CropRectangle = this.CropRectangle;
				}
			}
			catch (Exception e)
			{
				lock (this.previewSync)
					this.previewRunning = false;
				this.BlenderPreview.LastException = e;
				this.builtPreviewEventHandle.Set();
			}
		}

		/// <summary>
		/// Entry point for the form's events. It applies the form's slider settings to the preview
		/// blender before starting, and the EnterPreviewRefreshMode call here is ended by
		/// ExitPreviewRefreshMode in PreviewBuilt's finally block.
		/// </summary>
		public void BuildPreview(EBlendingType method)
		{
			// One preview runs at a time; what changes meanwhile is previewed when it ends.
			lock (this.previewSync)
			{
				if (this.previewRunning)
				{
					this.previewPending = true;
					return;
				}
			}
			this.blendingForm.EnterPreviewRefreshMode();
			this.blenderPreview.CurrentSettings.ApplySettings(this.blendingForm.GetSliderSettings());
			// do the blending
			this.BuildPreviewImage(method);
		}

		public void BuildPreview()
		{
			this.BuildPreview(this.CurrentMethod);
		}

		/// <summary>
		/// Completion callback for each preview blend. On success it shows the output and updates
		/// the time estimate. On failure it reports the error and shows a blank image of the
		/// preview's size. It then saves sticky settings, refreshes a visible histogram and sets
		/// the event. The finally block clears the running flag and, if requests arrived meanwhile,
		/// queues one more BuildPreview.
		/// </summary>
		private void PreviewBuilt(IProcess process, EProcessDoneState state)
		{
			try
			{
	
				if (state == EProcessDoneState.Finished)
				{
					this.blendingForm.PreviewImage = this.BlenderPreview.OutputPhoto;
					this.SetEstimate(this.BlenderPreview.ProcessDuration);
				}
				else
				{
					if (this.BlenderPreview.LastException != null)
					{
						MiscUtils.TraceMsg("Caught exception in blending (pb):{0}\n", this.BlenderPreview.LastException);
					}
					MainForm.Instance.ShowCrashMessage(string.Format("An error occured while building the preview.\r\n{0}", this.BlenderPreview.LastException));
					PhotoImage newPi = this.blendingForm.PreviewImage;
					if (newPi == null)
					{
						// A new image is made only when the form has none yet; otherwise the
						// existing one gets a fresh zero-filled buffer.
						newPi = new PhotoImage(this.BlenderPreview.w, this.BlenderPreview.h, this.BlenderPreview.spp, this.BlenderPreview.bpsIn);
					}
					newPi.ImageBuffer = new byte[QuarevelLib.GetImageBufferSize(false, this.BlenderPreview.w, this.BlenderPreview.h, QuarevelLib.CalcRowStride(this.BlenderPreview.w, this.BlenderPreview.spp), this.BlenderPreview.spp, this.BlenderPreview.bpsIn/8)];
					this.blendingForm.PreviewImage = newPi;
				}

				MiscUtils.TraceMsg("***************************prev={0}", this.blenderPreview);
				MiscUtils.TraceMsg("***************************frm={0}", this.blendingForm);
				MiscUtils.TraceMsg("***************************prev={0}", this.blenderPreview);
				this.blenderPreview.CurrentSettings.SaveSticky();
				// Only the Bracketed method makes the preview blender load its images again on the
				// next run.
				this.blenderPreview.LoadImagesRequired = (this.blendingForm.CurrentMethod == EBlendingType.Bracketed);

				if (RegistryAccess.ShowBlendingHistogram && this.histo != null && this.histo.Visible)
				{
					this.histo.SetHistogram();
				}

				this.builtPreviewEventHandle.Set();

			}
			catch (Exception e)
			{
				MainForm.ShowCrashErrorMessage(e.ToString());
				this.builtPreviewEventHandle.Set();
			}
			finally
			{
				this.blendingForm.ExitPreviewRefreshMode();
				bool again;
				lock (this.previewSync)
				{
					this.previewRunning = false;
					again = this.previewPending;
					this.previewPending = false;
				}
				if (again && this.blendingForm != null && this.blendingForm.IsHandleCreated)
				{
					// BeginInvoke runs the rerun on the form's thread after this callback returns,
					// and it needs a created window handle, hence the check.
					this.blendingForm.BeginInvoke(new MethodInvoker(this.BuildPreview));
				}
			}
		}

		/// <summary>
		/// Estimates the full-size time from the preview's duration scaled by the pixel-count
		/// ratio, plus 1 s, times 1.2. For example, 0.5 s on a 768x512 preview of 6000x4000 gives 1
		/// + 0.5*24,000,000/393,216 = 31.5, times 1.2 = 37.8 s, shown as 0 min 38 s.
		/// </summary>
		private void SetEstimate(TimeSpan duration)
		{
			float d = (float) duration.TotalSeconds;
			int min = (int) (d/60);

			float total = 1 + (float)(d * (this.SourceImages[0].Width * this.SourceImages[0].Height)/(this.SourcePreviewImages[0].Width * this.SourcePreviewImages[0].Height));
			int estMin = 0;
			int estSec = 0;
			total *= 1.2f;
			if (this.CurrentMethod == EBlendingType.RadianceIntensive)
			{
				// RadianceIntensive scales the estimate by 3/(radius*0.1), so a radius of 10
				// triples it and a radius of 30 leaves it unchanged.
				total *= (float)(3d / (this.BlenderPreview.CurrentSettings.IntensiveRadius * 0.1));
			}

			estMin = (int)(total / 60f);
			// Seconds are truncated and then raised by one, so 120.0 s shows as 2 min 1 s.
			estSec = (int) (total - estMin*60d) + 1;
			this.blendingForm.SetEstimate(estMin, estSec);
		}

		/// <summary>
		/// Forwards to the automation client and does nothing without one.
		/// </summary>
		protected void OnAutomationEventOccurred(AutomationEventArgs args)
		{
			if (this.automationHandler != null)
			{
				this.automationHandler.EventOccurred(this, args);
			}
		}

		private void ControllerFailed()
		{
			// Sends a FAIL event for this controller with no reason.
			this.OnAutomationEventOccurred(new AutomationEventArgs(BlendingController.ControllerName, "FAIL", new string[0]));
		}
		/// <summary>
		/// Sends a FAIL event carrying the reason as its single argument.
		/// </summary>
		private void ControllerFailed(string reason)
		{
			this.OnAutomationEventOccurred(new AutomationEventArgs(BlendingController.ControllerName, "FAIL", new string[] { reason }));
		}

		/// <summary>
		/// Cleans the import temp folder for the files and disposes both blenders, each followed by
		/// a forced collection of that blender's GC generation. DisposeOutput is false for the
		/// full-size blender, leaving its output photo, which a result form from BlendingStopped
		/// may still show.
		/// </summary>
		public void Dispose()
		{
			FileUtils.CleanImportTempFolder(this.files);
			if (this.blenderPreview != null)
			{
				this.blenderPreview.DisposeOutput = true;
				// The generation is read while the reference is still held, since the lookup needs
				// the object.
				int gen = GC.GetGeneration(this.blenderPreview);
				this.blenderPreview.Dispose();
				this.blenderPreview = null;
				GC.Collect(gen);
			}
			if (this.blenderImage != null)
			{
				this.blenderImage.DisposeOutput = false;
				int gen = GC.GetGeneration(this.blenderImage);
				this.blenderImage.Dispose();
				this.blenderImage = null;
				GC.Collect(gen);
			}
		}

		/// <summary>
		/// Closing the blending form ends the session: the client gets FAIL with the cancel text,
		/// then the owned windows and the blenders are disposed.
		/// </summary>
		private void BlendingFormClosed(object sender, EventArgs e)
		{
			this.ControllerFailed(LocalText.TextBlendingProcessingCancel);
			// Cleared before histo is disposed, so HistogramVisibleChanged leaves the saved
			// preference alone.
			this.ImAlive = false;
			if (this.blendingForm != null && !this.blendingForm.IsDisposed)
			{
				this.blendingForm.Dispose();
				this.blendingForm = null;
			}
			if (this.crop100 != null && !this.crop100.IsDisposed)
			{
				this.crop100.Dispose();
				this.crop100 = null;
			}
			MainForm.Instance.BlendingHistogram = null;
            if (this.histo != null && !histo.IsDisposed)
			{
				this.histo.Dispose();
				this.histo = null;
			}
			this.Dispose();
		}

		/// <summary>
		/// Converts CropSize source pixels to preview pixels on each axis, truncating.
		/// </summary>
		private Size CalculateCropSize()
		{
			Size sourceSize = this.SourceImages[0].Size;
			Size previewSize = this.SourcePreviewImages[0].Size;
			int CropWidth = (int) ((CropSize*previewSize.Width)/(float) sourceSize.Width);
			int CropHeight = (int) ((CropSize*previewSize.Height)/(float) sourceSize.Height);

			return new Size(CropWidth, CropHeight);
		}

		public bool RefreshPreview
		{
			get { return this.refreshPreview; }
			set { this.refreshPreview = value; }
		}

		public bool RefreshCrop
		{
			get { return this.refreshCrop; }
			set { this.refreshCrop = value; }
		}

		public PhotoImage[] SourcePreviewImages
		{
			get { return this.sourcePreviewImages; }
		}

		public PhotoImage[] SourceImages
		{
			get { return this.sourceImages; }
		}

		public PhotoImage[] SourceThumbnailImages
		{
			get { return this.thumbImages; }
		}

		public Blender BlenderImage
		{
			get { return this.blenderImage; }
		}

		public Blender BlenderPreview
		{
			get { return this.blenderPreview; }
		}

		/// <summary>
		/// Delegates to the blending form, so it is usable only once CreateControlledElements has
		/// created it.
		/// </summary>
		public EBlendingType CurrentMethod
		{
			get { return this.blendingForm.CurrentMethod; }
			set { this.blendingForm.CurrentMethod = value; }
		}

		private Cursor Cursor
		{
			set
			{
				if (this.blendingForm != null)
				{
					this.blendingForm.SetCursor(value);
				}
			}
		}

		#region Crop region related

		public event Quarevel.Misc.QuarevelEvents.CropRegionChangedHandler CropRegionChanged;

		/// <summary>
		/// Fires only while the crop is shown and no drag is in progress, so dragging does not
		/// recompute the 100% crop on every mouse move; ImageMouseUp refires it once when the drag
		/// ends.
		/// </summary>
		private void FireCropRegionChanged()
		{
			if (this.CropRegionChanged != null && !this.inDragMode && this.blendingForm.ShowCrop)
			{
				this.CropRegionChanged(this.cropRectangle);
			}
		}

		/// <summary>
		/// In preview-image coordinates; GetPixelRect converts it to source pixels for the crop
		/// window.
		/// </summary>
		public Rectangle CropRectangle
		{
			get { return this.cropRectangle; }
			set
			{
				this.cropRectangle = value;
				if (this.blendingForm.ShowCrop && !this.inDragMode)
				{
					this.FireCropRegionChanged();
				}
			}
		}

		private void CurrentCropRegionChanged(Rectangle newCropRect)
		{
			if (this.crop100 != null)
			{
				this.crop100.CropTo(this.GetPixelRect(newCropRect), this.blenderPreview.Properties);
			}
		}

		private void CropClosing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			this.HideCrop();
		}

		/// <summary>
		/// ShowCrop is set first, so assigning the rectangle to itself reaches crop100 before the
		/// window becomes visible.
		/// </summary>
		public void DisplayCrop()
		{
			blendingForm.ShowCrop = true;
			this.CropRectangle = this.CropRectangle;

			blendingForm.ShowRectangleBox(this.CropRectangle);
			this.crop100.Visible = true;
			this.crop100.Enabled = true;
		}

		public void DisplayCrop(Rectangle cropRect)
		{
			this.CropRectangle = cropRect;
			this.DisplayCrop();
		}

		public void HideCrop()
		{
			blendingForm.ShowCrop = false;
			blendingForm.HideRectangleBox(this.CropRectangle);
			this.crop100.Visible = false;
		}

		public void DoRefreshCrop()
		{

		}

		#endregion

		private void StopProgress(IProcess process, EProcessDoneState state)
		{
			this.blenderImage.ProgressMeter = null;
			if (this.progressForm != null)
			{
				this.progressForm.Dispose();
				this.progressForm = null;
			}
			this.blendingForm.BlendingStopped(process, state);
		}

		/// <summary>
		/// Saves the result for an automation client to OutputFileName. The format comes from
		/// OutputFileFormat or is guessed from the name, and an OutputFileBits of 8 converts a
		/// 16-bit photo down. An existing file is overwritten only after the user confirms. Returns
		/// true only when Save succeeded, in which case the form is marked unmodified and a Save
		/// event is sent.
		/// </summary>
		private bool AutoSaveFile(DisplayableImageForm form)
		{
			bool ret = false;
			if (this.automationHandler.HasProperty("OutputFileName"))
			{
				string fileName = this.automationHandler.Property("OutputFileName");
				form.Photo.FileName = fileName;
				EImageFormatType format;
				if (this.automationHandler.HasProperty("OutputFileFormat"))
				{
					format = (EImageFormatType)this.automationHandler.IntProperty("OutputFileFormat");
				}
				else
				{
					format = PhotoImage.GetProbableFileFormat(fileName);
				}
				form.Photo.ImageFormat = format;

				if (this.automationHandler.HasProperty("OutputFileBits"))
				{
					int bits = this.automationHandler.IntProperty("OutputFileBits");
					if (form.Photo.BitsPerSample != bits && bits == 8 && form.Photo.BitsPerSample == 16)
					{
						form.Photo.From16To8();
					}
				}
				if (System.IO.File.Exists(form.Photo.FileName) &&
					MessageBox.Show(string.Format(LocalText.TextMsgOverwriteFilePrompt, form.Photo.FileName),
						LocalText.TextFileExistsTitle, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) != DialogResult.OK)
				{
					this.ControllerFailed(LocalText.TextFileExistsTitle);
				}
				else
				{
					try
					{
						if (!form.Photo.Save(format))
						{
							this.ControllerFailed(LocalText.TextMsgErrSaveFile);
						}
						else
						{
							ret = true;
						}
					}
					catch (Exception e)
					{
						this.ControllerFailed(string.Format(LocalText.TextMsgErrSaveFileReason, e.Message));
					}
				}
			}
			if (ret)
			{
				form.SetLabel();
				form.IsModified = false;
				this.automationHandler.EventOccurred(this, new AutomationEventArgs(BlendingController.ControllerName, "Save", new string[0]));
			}
			else
			{
				this.ControllerFailed("No output filename given");
			}
			return ret;
		}

		/// <summary>
		/// Completion callback for the full-size blend, run by the blender or by a BatchProcessor.
		/// A batch run that populated no output folder counts as an error, and an out-of-memory
		/// error from the blender retries through BlendWithBatch. On success a batch result is read
		/// from its temp TIFF, XMP blending parameters are inserted, and the result opens in a new
		/// image form or is auto-saved for the client.
		/// </summary>
		private void BlendingStopped(IProcess process, EProcessDoneState state)
		{
			try
			{
				if( process is BatchProcessor && (process as BatchProcessor).PopulatedOutputFolders.Length == 0 )
				{
					state = EProcessDoneState.Error;
				}

				if (state != EProcessDoneState.Finished)
				{
					PhotoProcessor pp = null;
					if (state == EProcessDoneState.Error && process is PhotoProcessor)
					{
						pp = (PhotoProcessor)process;
						if (pp.LastException != null && (pp.LastException is OutOfMemoryException))
						{
							this.BlendWithBatch();
							return;
						}
					}
					if (state == EProcessDoneState.Error)
					{
						if (pp != null)
						{
							MainForm.Instance.ShowCrashMessage(pp.LastException.ToString());
						}
						else
						{
							BatchProcessor bp = (BatchProcessor) process;
							// A return code of -4 gets the out-of-memory message; any other code
							// is shown in the generic blending error.
							if (bp.LastReturnCode == -4)
							{
								MainForm.Instance.ShowErrorMessage(LocalText.TextMsgOutOfMemCombineNoMoreMem);
							}
							else
							{
								MainForm.Instance.ShowErrorMessage(string.Format(LocalText.TextMsgErrBlendingProcess, bp.LastReturnCode));
							}
						}
					}
					else if (state == EProcessDoneState.Cancelled)
					{
						MainForm.Instance.ShowErrorMessage(LocalText.TextBlendingProcessingCancel);
					}
					else if (state == EProcessDoneState.Abord)
					{

						MainForm.Instance.ShowErrorMessage(LocalText.TextBlendingProcessingAbort);
					}
				}
				else
				{
					if (process is BatchProcessor)
					{
						BatchProcessor bp = process as BatchProcessor;
						// The batch run writes its single set under the temp path with this fixed
						// name; the file is deleted once the result form exists.
						string filename = bp.OutputPath + "Set01Adjust.tif";
						this.blenderImage.OutputPhoto = new PhotoImage(filename);
					}
					QuarevelLib.InsertXmpData((int) this.blenderImage.BlendingType, this.blenderImage.CurrentSettings.GetParams(), this.blenderImage.OutputPhoto);
					DisplayableImageForm blendingForm = new DisplayableImageForm(this.blenderImage.OutputPhoto, this.blenderImage.GetCombinedFileName(), MainForm.Instance, true);
					if (process is BatchProcessor)
					{
						FileUtils.DeleteFile(((BatchProcessor)process).OutputPath + "Set01Adjust.tif");
						this.blenderImage.OutputPhoto.FileName = this.blenderImage.GetCombinedFileName();
						blendingForm.SetLabel();
					}
					bool showFinal = true;
					if (this.automationHandler != null)
					{
						bool s = this.AutoSaveFile(blendingForm);
						// Any CloseOnSave value other than "false" closes the result form after a
						// successful save.
						if (s && this.automationHandler.HasProperty("CloseOnSave") && this.automationHandler.Property("CloseOnSave") != "false")
						{
							blendingForm.Close();
							showFinal = false;
						}
						// The handler is dropped after one result, so later blends in this session
						// are shown rather than auto-saved.
						this.automationHandler = null;
					}
					if (showFinal)
					{
						blendingForm.Show();
					}
					// this.blendingForm is the controls form, not the result form held in the
					// local of the same name.
					this.blendingForm.BlendingDone(false);
				}
			}
			catch (Exception e)
			{
				QuarevelException pe = e as QuarevelException;
				if (pe != null)
				{
					MainForm.ShowErrorMessageNotification(pe.Message);
				}
				else
				{
					MainForm.ShowCrashErrorMessage(e.ToString());
				}
			}

		}

		/// <summary>
		/// Reruns the blend as a one-set BatchProcessor that reads the original files from disk,
		/// after freeing the in-memory image buffer. It copies the Adjust settings and the loader's
		/// alignment, writes a 16-bit TIFF to the temp path with no naming, and reports to
		/// BlendingStopped.
		/// </summary>
		private void BlendWithBatch()
		{
			this.blenderImage.DisposeImagesBuffer();
			int numFiles = this.blenderImage.InputPhotos.Length;
			// Setup the batch processor to do the work
			BatchProcessor bp = new BatchProcessor();
			bp.AdjustBlendingPoint = this.blenderImage.CurrentSettings.AdjustBlendingPoint;
			bp.AdjustAccentuation = this.blenderImage.CurrentSettings.AdjustAccentuation;
			// Any fractional part of the colour saturation is dropped before it is passed on as a
			// float.
			bp.AdjustSaturation = (float) (int) this.blenderImage.CurrentSettings.AdjustColorSaturation;
			bp.NumberOfImagesInSet = new int[] {numFiles};
			if (this.loader.AlignImages)
			{
				bp.AlignImages = true;
				bp.AlignmentType = this.loader.AlignmentType;
			}
			else
			{
				bp.AlignImages = false;
			}
			bp.OutputPath = System.IO.Path.GetTempPath();
			bp.InputImages = new string[numFiles];
			for(int i = 0; i < numFiles; i++)
			{
				bp.InputImages[i] = this.loader.InputPhotos[i].FileName;
			}
			bp.NamingType = BatchProcessor.ENamingType.None;
			bp.BlendHSAdjust = true;
			bp.LdrSaveType = EImageFormatType.TIFF;
			bp.LdrBits = 16;
			bp.AdjustShadows = this.blenderImage.CurrentSettings.AdjustShadows;
			bp.AdjustWhite = this.blenderImage.CurrentSettings.AdjustWhiteClip;
			bp.AdjustBlack = this.blenderImage.CurrentSettings.AdjustBlackClip;
			bp.AdjustMidtone = this.blenderImage.CurrentSettings.AdjustMidtone;
			bp.AdjustIs360 = blenderImage.CurrentSettings.Is360 ? 1 : 0;

			this.progressForm = new ProgressForm(string.Format(LocalText.TextBlendingProcessingTitle, this.blenderImage.GetCombinedFileName()), bp, this.BlendingStopped, false);


			bp.OverrideMessage = string.Format(LocalText.TextBlendingProcessingStatus, LocalText.GetMethodName(this.blenderImage.BlendingType));
			this.progressForm.Show();
		}

		/// <summary>
		/// Hides a visible crop, copies the slider settings into the full-size blender and starts
		/// it under a progress form. Layers blends whose MemoryNeeded exceeds 700 go straight to
		/// the batch path.
		/// </summary>
		public void ApplyBlending()
		{
			this.wasCropVisible = this.blendingForm.ShowCrop;
			if (this.wasCropVisible)
			{
				this.HideCrop();
			}
			this.blenderImage.ApplySettings(this.blendingForm.GetSliderSettings());
			MiscUtils.TraceMsg("***** About to blend using {0}, mem needed is: {1}", this.blenderImage.BlendingType, this.blenderImage.MemoryNeeded);
			if (this.blenderImage.BlendingType == EBlendingType.Layers && this.blenderImage.MemoryNeeded > 700)
			{
				this.BlendWithBatch();
			}
			else
			{
				this.progressForm = new ProgressForm(string.Format(LocalText.TextBlendingProcessingTitle, this.blenderImage.GetCombinedFileName()), this.blenderImage, this.BlendingStopped, false);
				this.progressForm.Show();
			}
			
		}

		/// <summary>
		/// For RadianceIntensive the crop refresh and the crop window are disabled; other methods
		/// refresh the crop when it is shown.
		/// </summary>
		private void CurrentMethodChanged(EBlendingType method)
		{
			this.RefreshCrop = (this.CurrentMethod != EBlendingType.RadianceIntensive) && blendingForm.ShowCrop;
			this.crop100.Enabled = (blendingForm.ShowCrop)  && (method != EBlendingType.RadianceIntensive);

			this.BuildPreview();
		}

		/// <summary>
		/// Stores the histogram's visibility as the preference while the session is alive.
		/// </summary>
		private void HistogramVisibleChanged(object sender, EventArgs e)
		{
			if (this.ImAlive)
			{
				RegistryAccess.ShowBlendingHistogram = this.histo.Visible;
			}
		}

		private void ImageMouseEnter(object sender, EventArgs e)
		{
			blendingForm.ShowRectangleBox(this.CropRectangle);
		}

		private void ImageMouseLeave(object sender, EventArgs e)
		{
			blendingForm.HideRectangleBox(this.CropRectangle);
		}

		/// <summary>
		/// While dragging, the box follows the cursor and keeps the grab offset; with the crop
		/// hidden, it follows centred on the cursor. Either way it is clamped inside the image, so
		/// a 51-wide box on a 768-wide image has x from 0 to 717. With the crop shown and no drag,
		/// only the cursor changes.
		/// </summary>
		private void ImageMouseMove(object sender, MouseEventArgs e)
		{
			if (inDragMode || !blendingForm.ShowCrop)
			{
				int x = e.X - (inDragMode ? this.startDragDeltaX : this.CropRectangle.Width/2);
				int y = e.Y - (inDragMode ? this.startDragDeltaY : this.CropRectangle.Height/2);
				if (x < 0)
				{
					x = 0;
				}
				if (y < 0)
				{
					y = 0;
				}
				if (x + this.CropRectangle.Width > this.blendingForm.ImageWidth)
				{
					x = this.blendingForm.ImageWidth - this.CropRectangle.Width;
				}
				if (y + this.CropRectangle.Height > this.blendingForm.ImageHeight)
				{
					y = this.blendingForm.ImageHeight - this.CropRectangle.Height;
				}
				this.CropRectangle = new Rectangle(x, y, this.CropRectangle.Width, this.CropRectangle.Height);
				blendingForm.ShowRectangleBox(this.CropRectangle);
			}
			else
			{
				if (this.CropRectangle.Contains(new Point(e.X, e.Y)) && blendingForm.ShowCrop)
				{
					this.Cursor = Cursors.SizeAll;
				}
				else
				{
					if(blendingForm.ShowCrop)
					{
						this.Cursor = Cursors.Default;

					}
					else
					{
						this.Cursor = Cursors.Default;
					}
				}
			}
		}

		/// <summary>
		/// A press inside the shown box starts a drag; a press anywhere else shows the crop where
		/// it is.
		/// </summary>
		private void ImageMouseDown(object sender, MouseEventArgs e)
		{
			Rectangle rect = this.CropRectangle;
			if (rect.Contains(new Point(e.X, e.Y)) && blendingForm.ShowCrop)
			{
				this.startDragDeltaX = e.X - this.CropRectangle.X;
				this.startDragDeltaY = e.Y - this.CropRectangle.Y;
				this.startCropRectangle = new Rectangle(this.CropRectangle.Location, this.CropRectangle.Size);
				this.inDragMode = true;
			}
			else
			{
				this.DisplayCrop();
			}
		}

		private void ImageMouseUp(object sender, MouseEventArgs e)
		{
			if (this.inDragMode)
			{
				this.inDragMode = false;
				if (this.cropRectangle != this.startCropRectangle)
				{
                    this.Cursor = Cursors.WaitCursor;
					// Now that inDragMode is false, assigning the rectangle to itself fires the
					// crop update that was held back during the drag.
					this.CropRectangle = this.CropRectangle;
					blendingForm.ShowRectangleBox(this.CropRectangle);
					this.Cursor = Cursors.Default;
				}
			}
		}

		/// <summary>
		/// Checking crop-only mode stops preview blends, so only the crop refreshes.
		/// </summary>
		private void CropOnlyCheckedChanged(object sender, EventArgs e)
		{
			CheckBox cb = sender as CheckBox;
			if (cb != null)
			{
				this.RefreshPreview = !cb.Checked;
			}
		}

		/// <summary>
		/// Skips the rebuild when the current method's own sliders equal the preview blender's
		/// settings, for example after a change to a slider that only another method uses. Methods
		/// other than RadianceIntensive and Layers rebuild on every change.
		/// </summary>
		private void BlendingSettingsChanged(bool manual)
		{
			bool rebuild = true;
			BlendingSettings settings = this.blendingForm.GetSliderSettings();
			if (this.CurrentMethod == EBlendingType.RadianceIntensive &&
				this.BlenderPreview.CurrentSettings.IntensiveStrength == settings.IntensiveStrength &&
				this.BlenderPreview.CurrentSettings.IntensiveColorSaturation == settings.IntensiveColorSaturation &&
				this.BlenderPreview.CurrentSettings.IntensiveRadius == settings.IntensiveRadius)
			{
				rebuild = false;
			}
			if (this.CurrentMethod == EBlendingType.Layers &&
				this.BlenderPreview.CurrentSettings.AdjustBlendingPoint == settings.AdjustBlendingPoint &&
				this.BlenderPreview.CurrentSettings.AdjustColorSaturation == settings.AdjustColorSaturation &&
				this.BlenderPreview.CurrentSettings.AdjustAccentuation == settings.AdjustAccentuation &&
				this.BlenderPreview.CurrentSettings.AdjustShadows == settings.AdjustShadows &&
				this.BlenderPreview.CurrentSettings.AdjustWhiteClip == settings.AdjustWhiteClip &&
				this.BlenderPreview.CurrentSettings.AdjustBlackClip == settings.AdjustBlackClip &&
				this.BlenderPreview.CurrentSettings.AdjustMidtone == settings.AdjustMidtone
			    )
			{
				rebuild = false;
			}
			if (rebuild)
			{
				this.BuildPreview();
			}
		}

		/// <summary>
		/// The form asks either for a preview refresh or for the full-size blend.
		/// </summary>
		private void BlendingProcessingNeeded(bool isPreview)
		{
			if (isPreview)
			{
				this.BuildPreview();
			}
			else
			{
				this.ApplyBlending();
			}
		}
	}
}
