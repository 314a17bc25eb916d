/*
 * Builds the downsized preview images and keeps them in step with zoom, crop and window events.
 * BuildPreview either cuts a zoomed window from the model image or downsamples it to the fit size.
 * When redimensioning, it also rebuilds a base preview, a copy sized for the contrast optimizer,
 * and, for exposure fusion, a downsampled ghost mask and the blender inputs, then installs a new
 * previewInput. ResizePreview decides when a rebuild is needed, then requests a preview tone
 * mapping and restarts the background magnet-mask thread. That thread smooths the original photo,
 * derives three contrast thresholds from grayscale percentiles and passes a gradient mask to the
 * preview form. Crop-region changes are mapped from screen to model pixels and drive either the
 * 100% crop tone mapper or the fusion crop.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using AldeFen;
using Imaging = AldeFen;
using Quarevel.Misc;
using Quarevel.Utils;

namespace Quarevel.Forms.ToneMapping
{
	public partial class SettingsAdjustmentController : QuarevelController, IDisposable
	{
		#region Preview area management

		/// <summary>
		///	Downsize the source image to the area of the preview form
		/// </summary>
		private void BuildPreview(bool needRedim)
		{
			// Every size and format choice below comes from the full model image's document type,
			// samples per pixel and bits per sample.
			PhotoImage input = modelImage;

			int rowStride = 0;
			int imgSize = 0;
			int imgSize2 = 0;
			// Starts as null so the outer catch disposes it only if it was actually allocated.
			PBuffer imageBuffer = null;
			try
			{
				// Falls back to CurrentBasePreviewSize when no fit size is set; ResizePreview
				// clears fitSize whenever the request is not size-to-fit.
				Size size = this.fitSize;
				if (this.fitSize.IsEmpty)
					size = CurrentBasePreviewSize;

				// Reads the window straight from the full image at cropX, cropY and leaves the
				// base preview untouched.
				if (isCropped)  // Extract zoomed view from source image
				{
					rowStride = QuarevelLib.CalcRowStride(size.Width, input.SamplesPerPixel);
					// Byte count per document type: LOW uses 4 bytes per pixel and ignores the
					// stride, MEDIUM uses two bytes per stride unit, other types one. For example,
					// an 800x600 LOW preview needs 800*600*4 = 1,920,000 bytes.
					imgSize = (input.DocumentType == EHdrDocumentType.LOW) ? size.Width * size.Height * 4 : (input.DocumentType == EHdrDocumentType.MEDIUM) ? rowStride * size.Height * 2 : rowStride * size.Height;

					imageBuffer = MemoryManager.AllocOptimal(imgSize);
					InteropPM.Extract_Zoom((int)input.DocumentType, input.Width, input.Height, input.SamplesPerPixel, input.RowStride, QuarevelLib.CalcRowStride(size.Width, input.SamplesPerPixel), size.Width, size.Height, this.cropX, this.cropY, input.ImageBuffer, imageBuffer);
				}
				else  // Downsize HDR so it fits the Preview Form area
				{
					Size fitSize = this.fitSize;
					if (this.fitSize.IsEmpty)
						fitSize = CurrentBasePreviewSize;

					// The base preview and everything derived from it are rebuilt only when
					// redimensioning; otherwise the existing basePreviewInput is the copy source
					// further down.
					if (needRedim)
					{
						rowStride = QuarevelLib.CalcRowStride(fitSize.Width, input.SamplesPerPixel);
						// imgSize2 follows the same per-type rule and is assigned only on this
						// path; large-file processing reuses it below.
						imgSize2 = (input.DocumentType == EHdrDocumentType.LOW) ? fitSize.Width * fitSize.Height * 4 : (input.DocumentType == EHdrDocumentType.MEDIUM) ? rowStride * fitSize.Height * 2 : rowStride * fitSize.Height;

						PBuffer fitBuffer = MemoryManager.AllocOptimal(imgSize2);

						PBuffer contrastOptimizerBuffer = null;
						// Records whether basePreviewInput has taken over fitBuffer, so the catch
						// does not dispose a buffer an image now owns.
						bool fitBufferOwned = false;
						try
						{
							// Writes into unpadded rows, because the output stride is
							// fitSize.Width * SamplesPerPixel.
							InteropPM.pm_downsample(input.Width, input.Height, input.RowStride, fitSize.Width, fitSize.Height, fitSize.Width * input.SamplesPerPixel, input.SamplesPerPixel, input.BitsPerSample, input.ImageBuffer, 0, fitBuffer, 0);

							if (basePreviewInput != null)
								basePreviewInput.Dispose();

							// The new base preview keeps the fit size and the input's sample
							// layout, and takes ownership of fitBuffer.
							basePreviewInput = new PhotoImage(fitSize.Width, fitSize.Height, input.SamplesPerPixel, input.BitsPerSample);
							basePreviewInput.ImageFormat = input.ImageFormat;
							basePreviewInput.ImageBuffer = fitBuffer;
							fitBufferOwned = true;

							bool update = true;

							// we have to stay square for the Photo Contrast Optimizer for the smoothing to work
							Size correctedSize = QuarevelLib.GetBasePreviewSizeForContrastOptimizer(fitSize, new Size(modelImage.Width, modelImage.Height));
							// The contrast optimizer dimensions come from the helper and may
							// differ from fitSize, while basePreviewW/H keep the plain fit size.
							basePreviewContrastOptimizerW = correctedSize.Width;
							basePreviewContrastOptimizerH = correctedSize.Height;

							// keep it as is
							basePreviewW = fitSize.Width;
							basePreviewH = fitSize.Height;

							// LOW rows are unpadded (width * spp); other types use the padded
							// stride from CalcRowStride.
							int newRowStride = (input.DocumentType == EHdrDocumentType.LOW) ? basePreviewContrastOptimizerW * input.SamplesPerPixel : QuarevelLib.CalcRowStride(basePreviewContrastOptimizerW, input.SamplesPerPixel);
							// LOW takes 4 bytes per pixel; other types take padded stride * height
							// * bytes per sample (BitsPerSample >> 3, so 2 for 16-bit).
							long newSize = (input.DocumentType == EHdrDocumentType.LOW) ? basePreviewContrastOptimizerW * basePreviewContrastOptimizerH * 4 : QuarevelLib.CalcRowStride(basePreviewContrastOptimizerW, input.SamplesPerPixel) * basePreviewContrastOptimizerH * ((input.BitsPerSample >> 3));

							// Only the byte length is compared, so an existing optimizer image
							// whose length matches newSize is kept without being reallocated or
							// resampled.
							if (basePreviewInputContrastOptimizer != null && basePreviewInputContrastOptimizer.ImageBuffer.Length == newSize)
								update = false;

							if (update)
							{
								if (basePreviewInputContrastOptimizer != null)
									basePreviewInputContrastOptimizer.Dispose();

								// The replacement carries the input's format, ICC profile and file
								// name, so it describes the same document at the corrected size.
								basePreviewInputContrastOptimizer = new PhotoImage(basePreviewContrastOptimizerW, basePreviewContrastOptimizerH, input.SamplesPerPixel, input.BitsPerSample);
								basePreviewInputContrastOptimizer.ImageFormat = input.ImageFormat;
								basePreviewInputContrastOptimizer.ProfileLen = input.ProfileLen;
								basePreviewInputContrastOptimizer.IccProfile = input.IccProfile;
								basePreviewInputContrastOptimizer.FileName = input.FileName;

								contrastOptimizerBuffer = MemoryManager.AllocOptimal(newSize);

								// Downsamples the full input again, this time into padded rows of
								// newRowStride.
								InteropPM.pm_downsample(input.Width, input.Height, input.RowStride, basePreviewContrastOptimizerW, basePreviewContrastOptimizerH, newRowStride, input.SamplesPerPixel, input.BitsPerSample, input.ImageBuffer, 0, contrastOptimizerBuffer, 0);

								basePreviewInputContrastOptimizer.ImageBuffer = contrastOptimizerBuffer;
							}
						}
						catch(Exception e)
						{
							// On failure, the buffers allocated in this block that no image owns yet
							// are released before rethrowing, so a partial rebuild does not keep them alive.
							if (!fitBufferOwned)
								fitBuffer.Dispose();

							if (contrastOptimizerBuffer != null)
								contrastOptimizerBuffer.Dispose();

							throw e;
						}

						// For exposure fusion, prepares the ghost mask and the source images at
						// preview size.
						if (IsExposureFusionAllowed)
						{
							if (InputGenerator.GhostMask != null)
							{
								// The ghost mask holds NbImages full-resolution binary masks back
								// to back, one bit per pixel, so each slice is width*height/8
								// bytes.
								long length = InputGenerator.GhostMask.Length;
								long refsize = ((long)input.Width * (long)input.Height) >> 3; // binary mask
								// Byte size of one downsampled mask slice; for an 800x600 fit size
								// it is 60,000 bytes.
								long max = (fitSize.Width * fitSize.Height) >> 3;

								previewMask = MemoryManager.AllocOptimal(max * InputGenerator.NbImages);

								// The loop stops at the first index outside 0..NbImages-1, at the
								// first slice the ghost mask is too short for, or at a negative
								// return from the decimation.
								int[] indices = (int[])InputGenerator.IndexFixedExpo.Clone();
								for (int k = 0; k < InputGenerator.NbImages; k++)
								{
									if (indices[k] < 0 || indices[k] >= InputGenerator.NbImages)
										break;

									if (length < refsize * (k + 1))  // ignore ghost mask if wrong size
									{
										MiscUtils.TraceMsg("inconsistent length at {0}  - ghostMask:  {1}  while  {2}  expected", new object[] {k, length, refsize * (k + 1) });
										break;
									}

									// Slice k is read at offset k*refsize in the full mask and
									// written at offset k*max in previewMask.
									int ret = InteropPM.downsample_decimate(input.Width, input.Height, fitSize.Width, fitSize.Height, 0, 0, 1, 1, 0, 0, InputGenerator.GhostMask, k * refsize, previewMask, k * max);
									if (ret < 0)
										break;
								}
							}

							Size smallerFitSize = fitSize;
							// A positive flip angle swaps width and height for the source images,
							// so an 800x600 fit becomes 600x800.
							if (InputGenerator.FlipAngle > 0)
								smallerFitSize = new Size(fitSize.Height, fitSize.Width);

							// In batch mode there is one 8-bit source per image of the current
							// bracketed set; otherwise one per generator image.
							PhotoImage[] srcs = new PhotoImage[(ProcessAsBatch) ? BracketController.GetCurrentBracketedSet().NumberOfImages : InputGenerator.NbImages];
							for (int k=0 ; k < srcs.Length ; k++)
								srcs[k] = new PhotoImage(smallerFitSize.Width, smallerFitSize.Height, InputGenerator.spp, 8);

							// Big buffer containing all small preview source sized at the size requested here
							if (basePreviewInputBuffer != null)
								MemoryManager.FreeMem(basePreviewInputBuffer);

							// The previous big buffer is freed first, then a new one holding every
							// small source at smallerFitSize is taken from the bracketed set or
							// the generator.
							if (ProcessAsBatch)
								basePreviewInputBuffer = BracketController.GetCurrentBracketedSet().GetResizedPreviewBigBuffer(smallerFitSize);
							else
								basePreviewInputBuffer = generator.GetPreviewBigBuffer(smallerFitSize, true);

							// Every blender shares the same source array and big buffer, and each
							// gets its own PBuffer.GetNewRef reference to previewMask.
							// CheckIntegrity runs before the big buffer is attached.
							foreach (Imaging.Processing.Blender blender in this.blenders)
							{
								blender.InputPhotos = srcs;
								blender.GhostMask = PBuffer.GetNewRef(previewMask);
								blender.IndexFixedExpo = InputGenerator.IndexFixedExpo;
								blender.CheckIntegrity();

								blender.InputPhotosBuffer = basePreviewInputBuffer;
							}

							// Crop Input Photos
							PhotoImage[] cropSrcs = new PhotoImage[srcs.Length];
							// The crop blender gets one CropSize x CropSize 8-bit image per
							// source.
							for (int i=0 ; i < srcs.Length ; i++)
								cropSrcs[i] = new PhotoImage(CropSize, CropSize, modelImage.SamplesPerPixel, 8);

							this.cropBlender.InputPhotos = cropSrcs;
							this.cropBlender.IndexFixedExpo = InputGenerator.IndexFixedExpo;
						}
					}

					// In this branch size equals fitSize, so the same per-type rule gives the
					// final preview buffer size.
					rowStride = QuarevelLib.CalcRowStride(size.Width, input.SamplesPerPixel);
					imgSize = (input.DocumentType == EHdrDocumentType.LOW) ? size.Width * size.Height * 4 : (input.DocumentType == EHdrDocumentType.MEDIUM) ? rowStride * size.Height * 2 : rowStride * size.Height;
					if (this.IsLargeFileProcess)
						imgSize = imgSize2;

					imageBuffer = MemoryManager.AllocOptimal(imgSize);

					// If the padding is significant, we don't copy the precomputed one
					if (input.BitsPerSample <= 16 && size.Width * input.SamplesPerPixel < rowStride)
					{
						// Both row lengths are in bytes, so sample counts are multiplied by bytes
						// per sample.
						int inRow = size.Width * input.SamplesPerPixel * (input.BitsPerSample >> 3);
						int outRow = rowStride * (input.BitsPerSample >> 3);

						InteropPM.copyImageRows(size.Height, inRow, inRow, outRow, basePreviewInput.ImageBuffer, imageBuffer);
					}
					else
					{
						InteropPM.CopyMem(basePreviewInput.ImageBuffer, 0, imgSize, imageBuffer, 0);
					}
				}

				// Before the old preview is replaced, its size is used to rescale the crop
				// rectangle. ratio2PreviousImage must be set first, because
				// CalculateNewCropLocation divides by it.
				if (this.previewInput != null)
				{
					// Saves previous size info, used when cropping in Exposure Fusion
					this.ratio2PreviousImage = new SizeF((float)this.previewInput.Width / (float)size.Width, (float)this.previewInput.Height / (float)size.Height);
					this.previewForm.SetCropRectangleSilently(new Rectangle(CalculateNewCropLocation(), CalculateCropSize(size)));
					this.previewForm.DownsizeSourcePhotosForPreview(size.Width, size.Height, ratio2PreviousImage.Width);
				}

				MiscUtils.TraceMsg("1 ^^^^^^ Image buf[0]={0}", new object[] { imageBuffer.GetByte(0)});

				// Prepare the Preview
				if (this.previewInput != null)
					this.previewInput.Dispose();

				// The new preview owns imageBuffer; prevSize records its size for
				// CropSelectiveProcessing.
				this.previewInput = new PhotoImage(size.Width, size.Height, input.SamplesPerPixel, input.BitsPerSample);
				this.previewInput.ImageFormat = EImageFormatType.TYPE_MEM;
				this.previewInput.ImageBuffer = imageBuffer;
				prevSize = size;
			}
			catch(Exception)
			{
				// A failure anywhere in the build releases the final preview buffer before
				// rethrowing.
				if (imageBuffer != null)
					imageBuffer.Dispose();
				throw;
			}

			// The profile and file name are copied once the preview has been installed
			// successfully.
			this.previewInput.ProfileLen = input.ProfileLen;
			this.previewInput.IccProfile = input.IccProfile;
			this.previewInput.FileName = input.FileName;
			MiscUtils.TraceMsg("2 ^^^^^^ Image buf[0]={0}", new object[] { this.previewInput.ImageBuffer.GetByte(0)});
		}

		/// <summary>
		///	Thread to calculate the masks to be used for the magnet tool
		/// </summary>
		private void CalculateMagnetMask()
		{
			// Without a preview form there is nothing to attach a mask to.
			if (this.previewForm == null)
				return;

			// Kill already running mask calculation thread
			if (this.thread != null)
			{
				// Stopping is cooperative: the flag makes the worker return at its next check,
				// Join waits for that, then the flag is cleared and the completion event reset so
				// waiters block until the new run finishes.
				this.shouldStop = true;
				this.thread.Join();
				this.shouldStop = false;
				this.smoothImageCalculationDone.Reset();
			}

			// Start thread
			thread = new System.Threading.Thread(new System.Threading.ThreadStart(delegate()
				{
					CalculateSmoothImage();
				}));

			thread.Start();
		}

		/// <summary>
		///	Method run in a thread to calculate the mask to be used for the magnet tool.
		/// <remarks>
		///	This method doesn't need to run when the tone mapping window opens since
		///	the magnet isn't used at that moment.
		/// </remarks>
		/// </summary>
		private void CalculateSmoothImage()
		{
			// shouldStop is checked at several points so a restart ends this run quickly; an early
			// return never sets smoothImageCalculationDone.
			if (this.shouldStop)
				return;

			int ret = 0;
			int width  = basePreviewInput.Width;
			int height = basePreviewInput.Height;
			int spp = basePreviewInput.SamplesPerPixel;
			int index = 0;

			// A missing generator counts as a single image.
			int nbImages = (this.generator == null) ? 1 : this.generator.NbImages;
			if (nbImages > 1)
			{
				// The ascending ordering of the exposure deltas is computed once and cached in
				// orderedPhotos.
				if (this.orderedPhotos == null)
				{
					float[] deltas = InputGenerator.GetDelta();
					this.orderedPhotos = new int[nbImages];
					InteropPM.fClassementCroissant(nbImages, deltas, this.orderedPhotos);
				}

				// Picks the middle of the ordering; with 5 images that is orderedPhotos[2]. An
				// out-of-range result falls back to 0.
				index = this.orderedPhotos[nbImages / 2];

				if (index < 0 || index >= nbImages)
					index = 0;
			}

			if (this.shouldStop)
				return;

			if (this.originalPhoto != null)
			{
				// The previous original photo is released and fetched again, so each run works on
				// the current one.
				this.originalPhoto.Dispose();
				this.originalPhoto = null;
			}

			this.originalPhoto = GetOriginalPhoto();

			int stride;
			PBuffer buffer;
			stride = originalPhoto.RowStride;
			buffer = originalPhoto.ImageBuffer;

			if (this.shouldStop)
				return;

			if (this.smoothColorImage != null)
			{
				// The smooth color image is released here, so it is always recomputed from the
				// current photo.
				this.smoothColorImage.Dispose();
				this.smoothColorImage = null;
			}

			if (this.smoothColorImage == null)
			{
				try
				{
					// All smoothing below assumes 8 bits per sample.
					int bitsPerSample = 8;

					// Get rid of padding
					if (width * spp != stride)
					{
						// Padded rows are repacked into tight rows so the smoothing gets stride =
						// width*spp. For example, width 1001, spp 3 and stride 3004 become rows of
						// 3003 bytes.
						PBuffer bufferRestrided = MemoryManager.AllocMem(width * spp * height * (bitsPerSample >> 3), true);
						InteropPM.copyAndConvertImageRows(width, height, stride, width * spp, spp, bitsPerSample, 0, buffer, 0, bufferRestrided, 0);
						buffer = bufferRestrided;
						stride = width * spp;
					}

					if (this.shouldStop)
						return;

					this.smoothColorImage = MemoryManager.AllocMem(width * spp * height * (bitsPerSample >> 3), true);
					ret = InteropPM.SmoothImageColor(RegistryAccess.NumberOfProcessors, width, height, stride, spp, bitsPerSample, buffer, this.smoothColorImage);

					// The preview form receives the same buffer this controller holds.
					this.previewForm.SmoothColorImage = this.smoothColorImage;
				}
				catch
				{
					// Any failure leaves smoothColorImage null, and the grayscale pass still runs.
					if (this.smoothColorImage != null)
						this.smoothColorImage.Dispose();
					this.smoothColorImage = null;
				}
			}

			if (this.smoothGrayscaleImage != null)
			{
				this.smoothGrayscaleImage.Dispose();
				this.smoothGrayscaleImage = null;
			}

			// The binary output mask takes one bit per pixel plus one byte; 800x600 gives 60,001
			// bytes.
			PBuffer buff = MemoryManager.AllocMem((width * height >> 3) + 1, true);

			int strideB  = 0;
			strideB = originalPhoto.RowStride;

			int contrast = this.previewForm.MagnetContrast;

			if (this.smoothGrayscaleImage == null)
			{
				try
				{
					this.smoothGrayscaleImage = MemoryManager.AllocMem(width * height, true);

					// The row stride passed is width*3 whatever spp is.
					ret = InteropPM.SmoothImage(width, height, spp, width * 3, buffer, this.smoothGrayscaleImage);

					// Builds a 256-bin histogram of the smoothed gray levels.
					int[] count = new int[256];

					for (int i=0 ; i<(width * height) ; i++)
						count[(int)this.smoothGrayscaleImage[i]]++;

					// p10 and p50 are the first nonzero bins where the running count reaches 10%
					// and 50% of the pixels. p90 is the first bin reaching 90%, or 255. With 100
					// pixels the targets are 10, 50 and 90.
					int p10 = -1, p50 = -1, p90 = -1;
					int sum = 0;

					int num = width * height;
					int p10num = num * 10 / 100;
					int p50num = num * 50 / 100;
					int p90num = num * 90 / 100;
					for(int bins=0 ; bins<256 ; bins++)
					{
						sum += count[bins];
						if (sum >= p10num && p10 == -1 && bins != 0)
							p10 = bins;
						if (sum >= p50num && p50 == -1 && bins != 0)
							p50 = bins;
						if (sum >= p90num || bins == 255)
						{
							if (p90 == -1)
								p90 = bins;
						}
					}

					// For example, p10=20, p50=60 and p90=200 give f1=3.33 and f2=3, so low=3,
					// medium=4 and high=10.
					float f1 = (float)p90 / (float)p50;
					float f2 = (float)p50 / (float)p10;

					this.lowContrast = (int)Math.Ceiling(f1 < f2 ? f1 : f2);
					this.mediumContrast = (int)Math.Ceiling(f1 > f2 ? f1 : f2);
					this.highContrast = (int)Math.Ceiling((float)p90 / (float)p10);

					// Keeps the thresholds distinct and at least 1: if low equals medium and is
					// above 1, low drops by one; if high equals medium, high rises by one.
					if (this.lowContrast == this.mediumContrast && this.lowContrast > 1)
						this.lowContrast--;
					if (this.lowContrast == 0)
						this.lowContrast = 1;

					if (this.highContrast == this.mediumContrast)
						this.highContrast++;
				}
				catch
				{
					this.smoothGrayscaleImage.Dispose();
					this.smoothGrayscaleImage = null;
				}
			}

			// The Low and Medium settings map to their thresholds; any other value uses the high
			// one.
			switch(contrast)
			{
				case (int)EMagnetContrast.Low:
					contrast = this.lowContrast;
					break;
				case (int)EMagnetContrast.Medium:
					contrast = this.mediumContrast;
					break;
				default:
					contrast = this.highContrast;
					break;
			}

			// The mask is computed only if the grayscale image exists, and the preview form
			// receives a new reference only on a positive result.
			if (this.smoothGrayscaleImage != null)
				ret = InteropPM.ThresholdedGradientMask(contrast, width, height, this.smoothGrayscaleImage, buff);

			if (ret > 0)
				this.previewForm.MagnetMask = PBuffer.GetNewRef(buff);

			buff.Dispose();
			buff = null;

			// The local buffers are released before completion is signaled.
			originalPhoto.Dispose();
			originalPhoto = null;

			this.smoothImageCalculationDone.Set();
		}


		private Size CalculateCropSize()
		{
			return CalculateCropSize(this.previewInput.Size);
		}

		/// <summary>
		/// Scales the full-resolution CropSize to preview pixels; CropSize 400 on an 800-wide
		/// preview of a 3200-wide model gives 100.
		/// </summary>
		private Size CalculateCropSize(Size size)
		{
			int w = (int)((float)(CropSize * size.Width) / (float)this.modelImage.Size.Width);
			int h = (int)((float)(CropSize * size.Height) / (float)this.modelImage.Size.Height);

			return new Size(w, h);
		}

		/// <summary>
		/// Divides the current crop position by the old/new size ratio; X=300 with a ratio of 1.5
		/// becomes 200.
		/// </summary>
		private Point CalculateNewCropLocation()
		{
			float xRatio = this.previewForm.CropRectangle.X / this.ratio2PreviousImage.Width;
			float yRatio = this.previewForm.CropRectangle.Y / this.ratio2PreviousImage.Height;

			return new Point((int)xRatio, (int)yRatio);
		}
		#endregion Preview area management

		#region Event Handling

		/// <summary>
		/// Each window's activation raises the other. If the other handler runs in turn, it sets
		/// its own flag and raises this window again, and this handler then sees both flags set,
		/// clears them and returns, ending the cycle.
		/// </summary>
		protected void ToneMappingActivated(object sender, EventArgs e)
		{
			lock(this)
			{
				if (activated && this.previewActivated)
				{
					activated = previewActivated = false;
					return;
				}

				activated = true;

				if (this.previewForm != null)
					this.previewForm.Activate();
			}
		}

		protected void PreviewActivated(object sender, EventArgs e)
		{
			lock(this)
			{
				if (activated && this.previewActivated)
				{
					activated = previewActivated = false;
					return;
				}

				this.previewActivated = true;

				if (this.tmForm != null)
					this.tmForm.Activate();
			}
		}
		#endregion Event Handling

		/// <summary>
		/// Position is scaled by model/previewInput size and dimensions by model/basePreviewInput
		/// size; long math keeps the products from overflowing int.
		/// </summary>
		private Rectangle GetPixelRect(Rectangle screenRect)
		{

			int x = (int)((long)screenRect.X * modelImage.Size.Width / (long)this.previewInput.Size.Width);
			int y = (int)((long)screenRect.Y * modelImage.Size.Height / (long)this.previewInput.Size.Height);

			int w = (int)((long)screenRect.Width * modelImage.Size.Width / (long)this.basePreviewInput.Size.Width);
			int h = (int)((long)screenRect.Height * modelImage.Size.Height / (long)this.basePreviewInput.Size.Height);

			// Keeps the rectangle inside the model, then clamps to zero. For example, with model
			// width 4000, w=400 and x=3600, x becomes 3599.
			if (x >= (modelImage.Size.Width - w))
				x = (modelImage.Size.Width - 1 - w);

			if (x < 0)
				x = 0;

			if (y >= (modelImage.Size.Height - h))
				y = (modelImage.Size.Height - 1 - h);

			if (y < 0)
				y = 0;

			return new Rectangle(x, y, w, h);
		}

		private void PreviewFormCropRegionChanged(Rectangle newCropRect)
		{
			Rectangle pixRect = GetPixelRect(newCropRect);
			// The size is forced to CropSize square, then the origin is pulled back if the far
			// edge passes the image; X=2800 on a 3000-wide model with CropSize 400 becomes 2600.
			pixRect.Size = new Size(CropSize, CropSize);

			if (pixRect.X + pixRect.Width > modelImage.Width)
				pixRect.X = modelImage.Width - pixRect.Width;

			if (pixRect.Y + pixRect.Height > modelImage.Height)
				pixRect.Y = modelImage.Height - pixRect.Height;

			CropSelectiveProcessing(pixRect);
		}

		private void CropSelectiveProcessing(Rectangle pixRect)
		{
			// Tone mapping configures the 100% crop form's mapper; otherwise the fusion crop runs
			// with the blender settings.
			if (IsToneMapping)
			{
				Imaging.Processing.ToneMapper crop = crop100Form.ToneMapper;

				// Crop for selective processing
				float ratio = 1;
				bool cropAvailable = true;

				// Blending sources are prepared only when a preview form exists and the mapper
				// needs blending.
				if (this.previewForm != null && CurrentMapper.NeedsBlending)
				{
					ratio = (float)this.prevSize.Width / (float)this.modelImage.Width;

					if (CurrentMapper.NeedsBlending)
					{
						if (cropAvailable)
						{
							// The generator's big buffer is loaded from disk when it is not held
							// globally.
							if (this.RealInputGenerator != null && !this.InputGenerator.HasGlobalBuffer)
								InputGenerator.ReadBigBufferFromDisk();

							int nbImages = (this.RealInputGenerator != null) ? this.InputGenerator.NbImages : 1;

							PBuffer srcout = (this.RealInputGenerator != null) ? this.InputGenerator.InputPhotosBuffer : PBuffer.GetNewRef(modelImage.ImageBuffer);

							// A single LOW image is rebuilt into a displayable original from the
							// HDR buffer, using an exponential LUT, gamma 0.45, the white-point
							// clip and a scale.
							if (modelImage.DocumentType == EHdrDocumentType.LOW && nbImages == 1) // not saved to disk
							{
								PBuffer restrided = MemoryManager.AllocOptimal((long)modelImage.RowStride * (long)modelImage.Height);

								float[] lut = new float[256];
								int rowstride = previewInput.RowStride;
								int width = previewInput.Width;
								int spp = previewInput.SamplesPerPixel;

								int rowStrideUnpadded = modelImage.Width * modelImage.SamplesPerPixel;

								InteropWrapper.GetExpLut(lut);

								// need to destandardize
								float scale = 1;
								float gamma = 0.45f;
								// For example, a white point of 2 gives a clip value of 0.98.
								float clip = (100.0f - CurrentMapper.CurrentSettings.WhitePoint) / (100.0f);
								// With clip 0.98 and percentileWhitePoint 0, scale is 0.98.
								scale = clip / (float)Math.Exp((double)this.percentileWhitePoint);

								InteropPM.generateOriginalFromHDR(modelImage.Width, modelImage.Height, rowStrideUnpadded, modelImage.SamplesPerPixel, lut, gamma, clip, scale, modelImage.ImageBuffer, restrided);

								srcout = restrided;
							}

							PhotoImage src = (this.RealInputGenerator != null) ? InputGenerator.InputPhotos[0] : modelImage;

							int bitsPerSample = src.BitsPerSample;
							// fullSize is in bytes for unpadded rows; cropSize1 counts samples
							// only.
							long fullSize = (long)src.Width * (long)src.Height * (long)src.SamplesPerPixel * (bitsPerSample >> 3);
							long cropSize1 = (long)pixRect.Width * (long)pixRect.Height * (long)src.SamplesPerPixel;

							PBuffer concatBuffer = null;

							// concatBuffer is consumed only when there is no real input generator;
							// otherwise ExtractCropBuff supplies the crop sources.
							if (nbImages == 1)
							{
								concatBuffer = MemoryManager.AllocMem(((long)nbImages * cropSize1));

								PBuffer buff = null;

								// Non-LOW sources are repacked into unpadded rows in a separate
								// buffer; LOW uses the rebuilt buffer directly as 8-bit data.
								if (modelImage.DocumentType != EHdrDocumentType.LOW)
								{
									buff = MemoryManager.AllocMem(fullSize);
									InteropPM.copyAndConvertImageRows(src.Width, src.Height, src.RowStride, src.Width * src.SamplesPerPixel, src.SamplesPerPixel, src.BitsPerSample, 0, srcout, 0, buff, 0);
								}
								else
								{
									buff = srcout;
									bitsPerSample = 8;
								}

								// 16-bit data is converted into a half-size 8-bit buffer;
								// 1000x800x3 at 16 bits shrinks from 4,800,000 to 2,400,000 bytes.
								if (src.BitsPerSample == 16)
								{
									int rowstride = src.Width * src.SamplesPerPixel;

									PBuffer new8 = MemoryManager.AllocOptimal((long)(buff.Length *0.5), false);

									InteropPM.from16to8copy(src.Width, src.Height, src.SamplesPerPixel, rowstride * 2 * 1, buff, 0, new8, 0);
									buff.Dispose();
									buff = new8;
									bitsPerSample = 8;
								}

								PBuffer cropBuffer = MemoryManager.AllocMem((long)pixRect.Width * (long)pixRect.Height * (long)src.SamplesPerPixel * (bitsPerSample / 8));

								// Reads from unpadded rows (stride width*spp) at the crop origin.
								InteropPM.extract_crop(1, src.Width, src.Height, src.SamplesPerPixel, src.Width * src.SamplesPerPixel, bitsPerSample, pixRect.Width, pixRect.Height, pixRect.X, pixRect.Y, buff, cropBuffer);

								long cropSize = (long)pixRect.Width * (long)pixRect.Height * (long)src.SamplesPerPixel * (bitsPerSample / 8);
								MemoryManager.CopyPBuffer(cropBuffer, 0, concatBuffer, 0, cropSize);

								// buff is disposed separately only when it is a distinct buffer,
								// which is the non-LOW case.
								srcout.Dispose();
								cropBuffer.Dispose();

								// buff is dissociated from srcout when modelImage.DocumentType != (EHdrDocumentType.LOW) at this point
								if (modelImage.DocumentType != EHdrDocumentType.LOW)
									buff.Dispose();
							}

							// Rescale image back to preview size
							ratio = (float)this.prevSize.Width / (float)this.modelImage.Width;

							if (this.RealInputGenerator != null)
							{
								// this is when the ghost mask is used
								// note: input.index has to be sorted in ascending order
								crop.BlendingSourceImages = ExtractCropBuff(pixRect);
							}
							else
								crop.BlendingSourceImages = concatBuffer;

							// RelativeEV is copied from the current mapper.
							crop.RelativeEV = CurrentMapper.RelativeEV;
						}
						else
							return;
					}
					else
					{
						crop.CoordGhostedRects = null;
						crop.PhotoAssignedGhostedRects = null;
						crop.InputPhotosBuffer = null;
					}
				}
				else if (!CurrentMapper.NeedsBlending)
					crop.BlendingSourceImages = null;

				// A previous local adjustment map is disposed before it is replaced by the map
				// cropped to pixRect.
				bool hasSelectiveAdjustment = previewForm.HasSelectiveAdjustment;
				crop.HasSelectiveAdjustment = hasSelectiveAdjustment;

				if (hasSelectiveAdjustment)
				{
					if (crop.LocalAdjustmentMap != null)
						crop.LocalAdjustmentMap.Dispose();

					crop.LocalAdjustmentMap = ExtractCropLocalAdjustmentMap(pixRect);
					crop.SelectionParametersList = this.previewForm.SelectionParametersList;
				}
				else
				{
					crop.LocalAdjustmentMap = null;
					crop.SelectionParametersList = null;
				}

				// The crop form processes pixRect with the current mapper settings.
				if (cropAvailable)
					crop100Form.CropTo(pixRect, CurrentMapper.CurrentSettings);
			}
			else
				CropToFusion(pixRect, this.CurrentBlender.CurrentSettings);
		}

		/// <summary>
		/// Half maps to 2, Quarter to 4, and any other type to 1.
		/// </summary>
		private int convertSizeTypeToRatio(EToneMappingPreviewSizeType sizeType)
		{
			int ratio = 1;

			if (sizeType == EToneMappingPreviewSizeType.Half)
				ratio = 2;
			else if (sizeType == EToneMappingPreviewSizeType.Quarter)
				ratio = 4;

			return ratio;
		}

		/// <summary>
		/// Scans the size types from last to first and keeps the first whose downscaled model fits
		/// size. If none fits, the ratio for index 0 remains. zoomLevel is always 0.
		/// </summary>
		private void GetRatioAndFactorToFitSize(Size size, out int zoomLevel, out float factor)
		{
			int ratioSizeType = 0;
			zoomLevel = 0;
			int ratio = this.minRatioToOriginal / convertSizeTypeToRatio(EToneMappingPreviewSizeType.Full);

			for (int i = this.availableSizeTypes.Length - 1; i >= 0; i--)
			{
				ratio = this.minRatioToOriginal / convertSizeTypeToRatio(availableSizeTypes[i]);

				if ((int)((float)modelImage.Width / (float)ratio) <= size.Width
					&& (int)((float)modelImage.Height / (float)ratio) <= size.Height)
				{
					ratioSizeType = i;
					break;
				}
			}

			// At full ratio no scaling is needed.
			if (ratio == 1)
			{
				factor = 1.0f;
				return;
			}

			SizeF sizeAfter = new SizeF((float)modelImage.Width / (float)ratio,
				(float)modelImage.Height / (float)ratio);

			// The factor follows the limiting side. A 6000x4000 model at ratio 2 becomes
			// 3000x2000; in a 1920x1080 area its 1.5 aspect is below 1.78, so factor = 1080/2000 =
			// 0.54.
			double ratioToFit = (double)size.Width / (double)size.Height;

			// Figure out the ratio between the image (not preview) and the screen size (we fit the image into the screen, we don't cut at all) so that we display the picture at 100% of feed.
			if (((double)modelImage.Width / (double)modelImage.Height) >= ratioToFit)
				factor = size.Width / sizeAfter.Width; // since we are limited by the width, we want to know how much to multiply with to max the width so that the picture doens't end up any bigger.
			else
				factor = size.Height / sizeAfter.Height; // since we are limited by the height, we want to know how much to multiply with to max the height so that the picture doesn't grow bigger

			// Factors strictly between 1.8 and 1.9 snap to 1.804.
			if (factor > 1.8f && factor < 1.9f)
			{
				factor = 1.804f;
				return;
			}

			// Large factors are scaled by the current type's divisor over the next type's, so 2.4
			// with divisors 2 then 4 becomes 1.2. At the last type the factor becomes 1.804.
			if (factor >= 1.9f || (factor > 1.1f && ratioSizeType == 0))
			{
				if (ratioSizeType < (this.availableSizeTypes.Length - 1))
					// Bump up the ratioSize by half when image is zoomed>150% and above
					factor = factor / convertSizeTypeToRatio(this.availableSizeTypes[ratioSizeType + 1]) * convertSizeTypeToRatio(this.availableSizeTypes[ratioSizeType]);
				else
					factor = 1.804f;
			}
		}

		/// <summary>
		///	Resizes the Preview.
		/// <para>
		///	factor is the previewFactor.
		/// </para>
		/// </summary>
		private void ResizePreview(object sender, ImageSizeChangedEventArgs args)
		{
			// Clearing fitSize makes BuildPreview fall back to CurrentBasePreviewSize.
			if (!args.IsSizeToFit)
			{
				this.fitSize = Size.Empty;
				this.previousFitSize = Size.Empty;
			}

			// Nothing happens unless the zoom level or factor changes, or size-to-fit is
			// requested.
			if (args.ZoomLevel != this.previewZoomLevel || this.previewFactor != args.Factor || args.IsSizeToFit)
			{
				// Batch to TM via SELECT button: selective processing not changing as expected.
				// If code is not reading the updated input generator in the very first setting,
				// then it will not build the preview and will not resize it.
				CheckSameCoreHdrParam((int)(this.IsToneMapping ? ((Quarevel.Misc.EBlendingType)this.CurrentMapper.Method) : this.CurrentBlender.BlendingType));

				// A factor-only change rebuilds nothing; only the zoom is saved.
				bool needRedim = (args.ZoomLevel != this.previewZoomLevel) || args.IsSizeToFit;

				this.previewZoomLevel = args.ZoomLevel;
				this.curRatioToOriginal = SizeRatioForCurrentZoomLevel();
				this.previewFactor = args.Factor;

				// Order matters: the magnet-mask thread reads basePreviewInput, so it starts only
				// after BuildPreview has replaced it.
				if (needRedim)
				{
					BuildPreview(needRedim);

					if (!this.onlyResize)
					{
						this.zoomChangeRequested = true;
						ToneMapPreview(false, false);
					}

					CalculateMagnetMask();
				}
				else if (args.IsSizeToFit)
					this.previewForm.ResetSize(args.Factor);

				// The zoom level and factor are saved on every handled change.
				SavePreviewZoom(args.ZoomLevel, args.Factor);
			}
		}

		/// <summary>
		/// Returns 1.2 raised to the zoom level; level 2 gives 1.44 and level -1 gives about 0.833.
		/// </summary>
		private float SizeRatioForCurrentZoomLevel()
		{
			float ratio = 1.0f;

			int i = 0;
			if (this.previewZoomLevel > 0)
			{
				for (i = 0; i < previewZoomLevel; i++)
					ratio *= 1.2f;
			}
			else
			{
				for (i = 0; i < -previewZoomLevel; i++)
					ratio /= 1.2f;
			}

			return ratio;
		}

		private void AutoSaveFile(DisplayableImageForm form)
		{
			// With a generator, metadata comes from the median photo's file; otherwise from the
			// input photo's metadata source, or its file name when that is null.
			if (InputGenerator != null)
				form.Photo.SourceImageFileForMetaData = this.InputGenerator.MedianPhoto.FileName;
			else
				form.Photo.SourceImageFileForMetaData = parent.OutputProcessor.InputPhoto.SourceImageFileForMetaData ?? parent.OutputProcessor.InputPhoto.FileName;

			// After saving, the callback refreshes the label and clears the modified flag, and
			// flags the parent for closing when CloseOnSave is present and not "false".
			this.automationHandler.AutoSaveFile(form, ControllerName, new MethodInvoker((() =>
			{
				form.SetLabel();
				form.IsModified = false;

				if (automationHandler.HasProperty("CloseOnSave") && (automationHandler.Property("CloseOnSave") != "false"))
					this.closeParentOnTMClose = true;
			})));
		}

		private void PreviewClosing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// In batch mode a Cancel answer keeps the preview open.
			if (ProcessAsBatch && Quarevel.Forms.Notifications.DismissableNotification.Display(null, Quarevel.Misc.LocalText.TextBatchPreviewQuitDialogTitle, Quarevel.Misc.LocalText.TextBatchPreviewQuitDialogText, Quarevel.Misc.RegistryAccess.EDialogTypeFlags.BATCH_PREVIEW_QUIT, Quarevel.Misc.LocalText.TextBatchPreviewQuitDialogQuitButton, Quarevel.Misc.LocalText.TextBatchPreviewQuitDialogCancelButton) == DialogResult.Cancel)
			{
				e.Cancel = true;
				return;
			}

			// Brush mode is left before closing.
			if (this.isInBrushMode)
				BrushModeLeft(this, null);

			MiscUtils.TraceMsg("Inside closing preview...");

			this.previewClosing = true;

			// The 0.002 offset protects against float truncation; a factor of 0.999 is stored as
			// 100 rather than 99.
			RegistryAccess.ToneMappingLandscapePreviewZoomPercent = (int)((this.previewFactor + 0.002) * 100);

			// The tone-mapping form is closed only if it is not already closing.
			if (!tmFormClosing)
				tmForm.Close();

			MiscUtils.TraceMsg("TM Form closed");

			// Batch processing returns to the batch view after the preview closes.
			if (ProcessAsBatch)
				GoToBatchFromPreview();
		}
	}
}
