/*
 * Base class for imaging processes that run on a set of input photos. It checks the photos against
 * each other, then loads them into one shared buffer with one slot per image. It can then denoise,
 * lens-correct and align those slots, hands them to the subclass's ProcessPhoto, and ends with
 * optional output denoising and PostProcess. The fields w, h, spp, bpsIn and size describe one
 * slot, and every step that changes the image size must update them and restack the slots so that
 * slot i stays at i * size. A run can happen on its own thread through StartProcess, with progress
 * reported through ProgressMeter and the outcome reported to a callback. Static helpers build a
 * combined output file name from the input names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using Quarevel.Misc;
using Quarevel.Misc.Exceptions;
using static Quarevel.Misc.QuarevelCallbacks;
using AldeFen.Processing.Settings;
using Quarevel.Utils;

namespace AldeFen.Processing
{
	/// <summary>
	/// Base class for all imaging processes (such as tone mapping and double conversion)
	/// </summary>
	public abstract class PhotoProcessor : IDisposable, IProcess
	{
		/// <summary>
		/// Factor by which the largest input width or height may exceed the smallest in the size
		/// check of CheckIntegrity; for a smallest width of 4000 the limit is 4200.
		/// </summary>
		private const double AllowedSizeVariation = 1.05;

		#region private members

		/// <summary>
		/// Photos the process reads; their order sets each photo's slot in the shared images buffer
		/// when the global buffer is used.
		/// </summary>
		private PhotoImage[] m_inputPhotos;
		private PhotoImage[] m_outputPhotos;
		/// <summary>
		/// Count of asynchronous image loaders still running; LoadImageBufferBase raises it,
		/// OneImageBufferLoaded lowers it, and LoadImages spins until it falls back to zero.
		/// </summary>
		private int m_nbRunningLoader;
		protected bool loadThreaded;
		/// <summary>
		/// Backing store for the indexer, the alignment properties and AllowDifferentSize; reading
		/// those while it is still null throws a NullReferenceException.
		/// </summary>
		protected XmpSettings settings;
		/// <summary>
		/// Set by CheckIntegrity only when every check passes; ExecuteProcess skips the check while
		/// it is true.
		/// </summary>
		protected bool isIntegre;
		/// <summary>
		/// Width and height of each image slot in the images buffer; loading, cropping, alignment
		/// and lens correction change them, and size must be recomputed after each change.
		/// </summary>
		public int w;
		public int h;
		public int bpsIn;
		public int bpsOut;
		public int spp;
		public int flip;
		/// <summary>
		/// Byte length of one image slot, taken from the first photo's bounded buffer size; slot i
		/// starts at i * size.
		/// </summary>
		public long size;
		/// <summary>
		/// Row stride in bytes of the first photo; when it is larger than w * spp the rows carry
		/// padding and bytesUnAligned is set.
		/// </summary>
		public int stride;
		public int profileLen;
		public int ipctLen;
		public int dpi;
		public int orientation;
		protected bool isPreview;
		protected bool isLoupe;
		protected float previewToSourceRatio;
		protected int[] exifBuffer;
		protected int[] gpsBuffer;
		protected byte[] profileBuffer;
		protected byte[] iptcBuffer;
		protected byte[][] coordGhostedRects;
		protected int[] photoAssignedGhostedRects;
		protected PBuffer ghostMask;
		protected int[] indexFixedExpo;
		protected float[] relativeEvArr;
		protected PhotoImage[] selectiveInput;
		protected byte[] xmpDataBuffer;
		protected byte[] lensInfo;
		protected string fileName;
		/// <summary>
		/// True when each source row carries padding beyond w * spp bytes; LoadImages then copies
		/// row by row instead of as one flat block.
		/// </summary>
		protected bool bytesUnAligned;
		/// <summary>
		/// When true, every photo points into imagesBuffer at its GlobalIndex slot instead of being
		/// copied there from a separate buffer.
		/// </summary>
		protected bool useGlobalBuffer;
		/// <summary>
		/// The shared images buffer: NbImages slots of size bytes each, back to back, sometimes
		/// followed by extra room reserved in LoadImages.
		/// </summary>
		protected PBuffer imagesBuffer;
		/// <summary>
		/// Downsampled copy of the inputs, stored at 8 bits per sample with dimensions lowResSize;
		/// GetPreviewBigBuffer can read from it instead of the full buffer.
		/// </summary>
		protected PBuffer lowResImagesBuffer;
		protected Size lowResSize;
		/// <summary>
		/// Temporary file written by WriteBigBufferToDisk; DisposeImagesBuffer deletes it unless
		/// told to keep it.
		/// </summary>
		private string m_storedImageBufferFileName;
		protected EImageFormatType imageFormat;
		protected float rawColorScalingNoHL;
		private DateTime m_startTime;
		private DateTime m_endTime;
		protected int numSteps;
		protected int progress;
		/// <summary>
		/// Set by StopProcessing on the caller's thread and read on the processing thread, which is
		/// why it is volatile.
		/// </summary>
		private volatile bool cancelImagingOperation;
		protected bool loadImage;
		protected Thread processThread;
		/// <summary>
		/// Receives the process and its final state when InvokeExecuteProcess ends, whatever the
		/// outcome.
		/// </summary>
		private ProcessingDoneHandler callBack;
		private ProgressNotifier p_pnProgressMeter;
		/// <summary>
		/// False by default, so output photos outlive Dispose unless DisposeOutput is set.
		/// </summary>
		private bool m_disposeOutput;
		private Exception m_lastException;
		private bool m_blCancelled;
		private bool m_scratchDisk;
		/// <summary>
		/// Reset by CheckIntegrity; while it is false and alignment is enabled, ExecuteProcess
		/// aligns and AlignSteps counts alignment work.
		/// </summary>
		private bool m_imagesAligned;
		/// <summary>
		/// When set through SetDelta, GetDelta returns this array instead of deriving exposures
		/// from Exif data.
		/// </summary>
		private float[] m_savedDeltaT;
		public ImageInfo rawInfo;
		private long m_sizeEstimated;

		private String m_sName = "Unamed process";
		private int m_nProc = 1; // number of thread to use
		protected bool doLoadImages = true; // flag telling to load images in LoadImages()
		private bool m_bIsMaintainingAspectRatioAfterCrop = false;
		protected PBuffer savedBuffer = null;
		protected bool needsBlendingOnly = false;
		protected bool allowSingleFileSelectiveProcessing = true;
		protected int lensCorrectionIndex = -1;
		/// <summary>
		/// When true, LoadImages disposes any existing images buffer first, so a new one is sized
		/// from the current photos.
		/// </summary>
		private bool m_bClearImagesBufferOnLoad = true;
		private bool m_resizeInputImagesAfterAlign = true;
		private bool m_bFlipRawOnLoad = true;
		protected bool loadAsBatch = true;
		/// <summary>
		/// True by default: Dispose and the InputPhotos and SelectiveInputPhotos setters then
		/// dispose the input photos they drop.
		/// </summary>
		private bool m_bDisposeInput = true;
		private bool m_bDisposeBufferOnDisk = true;
		/// <summary>
		/// Zero means no override; NumberOfProcessorsToUse then falls back to the registry value.
		/// </summary>
		private int m_nNumOfProcessorsToUse = 0;


		protected PBuffer coreRenderedMap = null;
		/// <summary>
		/// Guards replacement of coreRenderedMap so that two concurrent setters cannot both dispose
		/// the same previous map; the getter reads without it.
		/// </summary>
		private Object m_oCoreRenderedMapLock = new Object();

		private bool m_bGhostMaskPreview = false;

		#endregion

		/// <summary>
		/// Watermarking is on by default; callers switch it off through ApplyWatermark.
		/// </summary>
		public PhotoProcessor()
		{
			ApplyWatermark = true;
		}

		/// <summary>
		/// Implemented by each process. ExecuteProcess calls it after loading, denoising, lens
		/// correction and alignment, when imagesBuffer holds the prepared slots and w, h and size
		/// describe them.
		/// </summary>
		protected abstract void ProcessPhoto();

		#region settings

		/// <summary>
		/// Sets the settings for the imaging operation using XmpSettings dictionary
		/// </summary>
		/// <param name="dict">Dictionary containing the settings</param>
		public void ApplySettings(XmpSettings dict)
		{
			// Each entry is written through the indexer first, then the whole dictionary is passed
			// to settings.ApplySettings; a key that is not a string throws an InvalidCastException
			// on the cast.
			foreach (DictionaryEntry s in dict)
			{
				this[(string)s.Key] = s.Value;
			}

			settings.ApplySettings(dict);
		}

		#endregion
		
		#region image inputs integrity

		/// <summary>
		/// One pass gives both extremes, each dimension taken separately: index 0 holds the
		/// smallest width and height, index 1 the largest. For photos of 4000x3000 and 3900x3100
		/// the minimum is 3900x3000 and the maximum 4000x3100. With no photos the maximum is
		/// Size.Empty and the minimum int.MaxValue in both dimensions.
		/// </summary>
		private Size[] GetInputPhotoBounds()
		{
			Size sizeMax = Size.Empty;
			Size sizeMin = new Size(int.MaxValue, int.MaxValue);

			foreach (PhotoImage p in this.InputPhotos)
			{
				if (p.Width > sizeMax.Width) sizeMax.Width = p.Width;
				if (p.Height > sizeMax.Height) sizeMax.Height = p.Height;

				if (p.Width < sizeMin.Width) sizeMin.Width = p.Width;
				if (p.Height < sizeMin.Height) sizeMin.Height = p.Height;
			}

			return new Size[] { sizeMin, sizeMax };
		}

		/// <summary>
		/// Gives size of the first image in the group to process
		/// </summary>
		public Size GetInputPhotoFirstSize()
		{
			// Reads index 0 directly, so it throws when no photos are set.
			return new Size(m_inputPhotos[0].Width, m_inputPhotos[0].Height);
		}

		private Size GetInputPhotoMaxSize()
		{
			return GetInputPhotoBounds()[1];
		}

		private Size GetInputPhotoMinSize()
		{
			return GetInputPhotoBounds()[0];
		}

		/// <summary>
		/// set the image properties, size, flip, nbImages...
		/// </summary>
		protected virtual void SetImageProperties(bool useMaxSize)
		{
			// Width and height come from the largest photo so that one slot can hold any input;
			// the per-sample values come from the first photo.
			Size sizeToUse = GetInputPhotoMaxSize();
			w = sizeToUse.Width;
			h = sizeToUse.Height;
			
			bpsIn = InputPhoto.BitsPerSample;
			spp = InputPhoto.SamplesPerPixel;
			flip = InputPhoto.Flip;
			
			// The first photo's bounded size is set to that maximum before its buffer size is
			// read, so size covers the largest image.
			InputPhoto.BoundedSize = sizeToUse;
			size = InputPhoto.GetBoundedImageBufferSize(loadAsBatch);
			stride = InputPhoto.RowStride;
			// With w = 1001 and spp = 3, a stride of 3004 exceeds 3003, so the rows count as
			// padded.
			bytesUnAligned = (stride > w * spp);
			dpi = InputPhoto.DPI;
			orientation = InputPhoto.Orientation;
			imageFormat = InputPhoto.ImageFormat;
			// Raw color scaling is kept only when several raw photos are combined; otherwise it is
			// zero.
			rawColorScalingNoHL = (NbImages > 1 && InputPhoto.IsRaw) ? InputPhoto.RawColorScalingNoHL : 0F;

			// Exif data is taken once, from the photo with the median exposure, and only its first
			// 60 entries are copied; an existing value is kept on later calls.
			if (exifBuffer == null)
			{
				PhotoImage p = m_inputPhotos[MedianPhotoIndex];
				if (p != null && p.ExifBuffer != null)
				{
					int[] ebuffer = new int[60];
					Array.Copy(p.ExifBuffer, ebuffer, 60);
					exifBuffer = ebuffer;
				}
			}
			gpsBuffer = InputPhoto.GpsBuffer;


			// An ICC profile already present is kept unless its recorded length is zero; the GPS,
			// IPTC, XMP and lens data below are always replaced from the first photo.
			if (profileBuffer == null || profileLen == 0)
			{
				profileBuffer = InputPhoto.IccProfile;
				profileLen = InputPhoto.ProfileLen;
			}
			iptcBuffer = InputPhoto.IptcBuffer;
			ipctLen = InputPhoto.IptcLen;

			xmpDataBuffer = InputPhoto.XmpData;

			lensInfo = InputPhoto.LensInfo;
		}

		protected virtual void SetImageProperties()
		{
			SetImageProperties(true);
		}

		/// <summary>
		/// Check the input images to see if they are ok for the imaging operations. i.w. dimensions and such
		/// </summary>
		public virtual void CheckIntegrity()
		{
			// Messages collected here are thrown together as one QuarevelException, joined by
			// newlines; the per-photo mismatches in the loop throw at once instead.
			List<String> errMsg = new List<string>();
			bool flipped = false;

			if (m_inputPhotos != null && m_inputPhotos.Length > 0)
			{
				bool allowDifferentSize = false;

				// Alignment state is reset because a new check may be followed by reloading the
				// buffer, which undoes any earlier alignment.
				m_imagesAligned = false;
				// SetImageProperties fills bpsIn, spp, imageFormat and flip from the first photo;
				// the loop then compares every photo, the first included, against those values.
				SetImageProperties();
				fileName = InputPhoto.FileName;

				foreach (PhotoImage nextImg in m_inputPhotos)
				{
					if (nextImg.Info != null && nextImg.Info.IsTiff16FloatingPointFormat)
					{
						throw new CantOpenImageException(CantOpenImageException.ELoadingImageError.TiffFloat16, fileName);
					}
					if (bpsIn != nextImg.BitsPerSample)
					{
						throw new CantOpenImageException(CantOpenImageException.ELoadingImageError.BPS, fileName, bpsIn, nextImg.FileName, nextImg.BitsPerSample);
					}
					if (spp != nextImg.SamplesPerPixel)
					{
						throw new CantOpenImageException(CantOpenImageException.ELoadingImageError.SPP, fileName,  nextImg.FileName);
					}
					if (imageFormat != nextImg.ImageFormat)
					{
						throw new CantOpenImageException(CantOpenImageException.ELoadingImageError.ImFmt, fileName, nextImg.FileName);
					}
					// A differing orientation flag is not an error; it is resolved after the loop.
					if (flip != nextImg.Flip)
					{
						flipped = true;						
					}
				}

				// 32-bit inputs are accepted only as a single image.
				if (bpsIn == 32 && InputPhotos.Length > 1)
					throw new CantOpenImageException(CantOpenImageException.ELoadingImageError.Tiff32MultiImage);

				Size[] szbounds = GetInputPhotoBounds();
				if (allowDifferentSize && (
						szbounds[1].Width > szbounds[0].Width * AllowedSizeVariation || 
						szbounds[1].Height > szbounds[0].Height * AllowedSizeVariation))
					errMsg.Add(LocalText.TextMsgErrDim);
				
				bytesUnAligned = (stride > w * spp);
			}
			else
			{
				errMsg.Add(LocalText.TextMsgErrProcessNoImages);
			}

			if (errMsg.Count > 0)
			{
				throw new QuarevelException(String.Join("\n", errMsg.ToArray()));
			}

			// When the photos disagree on flip, the process and every photo take flip 1, so all
			// slots are handled the same way.
			if (flipped)
			{
				flip = 1;
				foreach (PhotoImage nextImg in m_inputPhotos)
				{
					nextImg.Flip = 1;
				}
			}

			// Reached only when nothing above threw.
			isIntegre = true;
		}

		#endregion

		#region image loading

		public void SetDelta(float[] deltaT)
		{
			// The array is stored by reference, so later changes the caller makes to it show
			// through GetDelta.
			m_savedDeltaT = deltaT;
		}

		public float[] GetDelta()
		{
			if (m_savedDeltaT != null) return m_savedDeltaT;

			// Seven Exif entries per photo are packed back to back, photo i at offset i * 7, and
			// handed to the native GetEV; afterwards the first NbImages entries are returned, one
			// per photo. A photo without an Exif buffer throws a NullReferenceException here.
			float[] deltaExp = new float[NbImages * 7];
			float[] k = new float[NbImages];

			for (int i = 0; i < NbImages; i++)
				for (int j = 0; j < 7; j++)
				{
					deltaExp[i * 7 + j] = m_inputPhotos[i].ExifBuffer[j];
				}
			
			
			InteropWrapper.GetEV(NbImages, deltaExp);

			for (int i = 0; i < k.Length; i++)
			{
				float l = deltaExp[i];

				k[i] = l;
			}

			return k;
		}


		private int MedianPhotoIndex
		{
			get
			{
				try
				{
					// Without Exif data on the first photo, the first photo counts as the median.
					if (NbImages > 0 && m_inputPhotos[0].ExifBuffer == null)
						return 0;

					float[] times = (float[])GetDelta().Clone();
					// Maps each exposure value to its photo index; when two photos share a value,
					// the later index overwrites the earlier one.
					Hashtable h = new Hashtable(times.Length);

					for (int i = 0; i < times.Length; i++)
					{
						h[times[i]] = i;
					}

					// Sorting happens in place on a copy of the array GetDelta returned, and the middle
					// value picks the photo. With five photos, times[2] after sorting is the
					// median exposure.
					Array.Sort(times);

					return (int)h[times[NbImages / 2]];
				}
				catch (Exception)
				{
					// fall through...
				}

				// Any failure, such as an empty or null photo array or missing Exif data on a
				// later photo, yields index 0.
				return 0;
			}
		}

		public PhotoImage MedianPhoto
		{
			get
			{
				// With no photo array, MedianPhotoIndex yields 0 and this index then throws.
				return m_inputPhotos[MedianPhotoIndex];
			}
		}

		protected virtual void LoadImageBuffer(int imageIndex)
		{
			// Loads the photo's own pixel data, then rotates it by its stored angle when that
			// angle is nonzero.
			m_inputPhotos[imageIndex].LoadBuffer(loadAsBatch);
			if (m_inputPhotos[imageIndex].RotateByAngleAfterLoading != 0)
			{
				m_inputPhotos[imageIndex].UnFlip(m_inputPhotos[imageIndex].RotateByAngleAfterLoading);
			}
		}

		/// <summary>
		/// Builds one entry per photo in display order: KeyIndexOrderedEV holds the photo index,
		/// KeyDisplayedEV its snapped exposure minus that of the middle entry. Without input photos
		/// a single entry with index 0 and EV 0 is returned.
		/// </summary>
		public List<Dictionary<string, object>> GetOrderedExpsoures()
		{
			List<Dictionary<string, object>> orderedExpsoures = new List<Dictionary<string, object>>();

			if (m_inputPhotos != null)
			{
				int n = m_inputPhotos.Length;
				float[] deltaExp = new float[n];
				deltaExp = GetDelta();
				int[] B = new int[n];
				float[] valueToSort = new float[n];
				float[] experr = new float[5] { 0.0F, 0.33333334F, 0.5F, 0.6666667F, 1F };
				for (int i = 0; i < n; i++)
				{
					// Each value is taken in base 2 and the fractional part of its magnitude is
					// snapped to the nearest of 0, 1/3, 1/2, 2/3 and 1. For deltaExp = 3, log2 is
					// 1.585 and d = 0.585 falls in [0.5, 0.667) at or above its midpoint 0.583, so
					// the value becomes 1.667.
					float diffRounded = (float)(Math.Log(deltaExp[i]) / Math.Log(2));
					float reste = diffRounded;
					if (reste < 0)
						reste = -reste;
					int nombreNbit = (int)reste;

					//determiner la valeur de R
					float d = reste - nombreNbit;//valeur a projetter
					int j;
					for (j = 0; j < 4; j++)
					{//faire un filtrage lineaire sur les intervales
						if (d >= experr[j] && d < experr[j + 1])
						{//determiner l'intervale
							if (d < ((experr[j] + experr[j + 1]) / 2))//mise a l'echelle   valeur en 0
								reste = nombreNbit + experr[j];
							else//valeurs en 0.5
								reste = nombreNbit + experr[j + 1];
							break;
						}
					}
					// When no interval matched, the loop ends with j = 4 and the value is rounded
					// up to the next whole number.
					if (j == experr.Length - 1)
					{
						reste = nombreNbit + experr[4];

					}
					// The sign of the original value is restored after the magnitude has been
					// snapped.
					if (diffRounded < 0)
						diffRounded = -reste;
					else
						diffRounded = reste;
					MiscUtils.TraceMsg("photo{0}   deltaT: {1:1.2f}  fraction: {2:1.2f}   isub: {3}   ival: {4}   ev: {5:1.2f} -->  {6:1.2f}", i, deltaExp[i], d, j, nombreNbit, Math.Log(deltaExp[i]) / Math.Log(2), diffRounded);
					valueToSort[i] = diffRounded;
				}
				// The entries of B are used as photo indices in display order; B[n / 2] is the
				// reference entry, whose displayed EV is therefore 0.
				InteropPM.fClassementCroissant(n, valueToSort, B);

				for (int i = 0; i < n; i++)
				{
					Dictionary<string, object> orderedExposure = new Dictionary<string, object>();
					orderedExposure[KeyIndexOrderedEV] = B[i];
					orderedExposure[KeyDisplayedEV] = valueToSort[B[i]] - valueToSort[B[n/2]];
					orderedExpsoures.Add(orderedExposure);
				}
			}
			else
			{
				Dictionary<string, object> orderedExposure = new Dictionary<string, object>();
				orderedExposure[KeyIndexOrderedEV] = 0;
				orderedExposure[KeyDisplayedEV] = 0F;
				orderedExpsoures.Add(orderedExposure);
			}
			return orderedExpsoures;
		}
		public const string KeyIndexOrderedEV = "indexOrderedEV";
		public const string KeyDisplayedEV = "displayedEV";
		private delegate void LoadImageHandler(int imageIndex);
		
		protected virtual void LoadImageBufferBase(int imageIndex)
		{
			// Threaded loading spins until fewer than m_nProc loaders run, then starts
			// LoadImageBuffer through an asynchronous delegate call whose completion runs
			// OneImageBufferLoaded.
			if (LoadThreaded)
			{
				while (m_nbRunningLoader >= m_nProc)
				{
					// wait
				}

				m_nbRunningLoader++;

				MiscUtils.TraceMsg("<*<*<*<*<*Starting a new loader: {0}>*>*>*>*>*", m_nbRunningLoader);
				LoadImageHandler loader = new LoadImageHandler(LoadImageBuffer);
				loader.BeginInvoke(imageIndex, new AsyncCallback(OneImageBufferLoaded), null);
			}
			else
				LoadImageBuffer(imageIndex);
				
		}

		/// <summary>
		/// Called when load is done. Maintains the count of running threads
		/// </summary>		
		protected void OneImageBufferLoaded(IAsyncResult res)
		{
			// Pairs with the increment in LoadImageBufferBase; LoadImages spins until the count
			// returns to zero before resizing slots.
			m_nbRunningLoader--;
			MiscUtils.TraceMsg("<*<*<*<*<*Reducing running loader: {0}>*>*>*>*>*", m_nbRunningLoader);
		}

		/// <summary>
		/// crop the image depending of the size of the smallest image
		/// </summary>
		private void CropPhotos()
		{
			// LoadImages sets w and h to the smallest input size before calling this, so the new
			// buffer holds NbImages slots of that cropped size. With 3 photos of 4000x3000, spp 3
			// and 16 bits that is 216,000,000 bytes.
			long bigBufSize = (long)this.NbImages * w * h * spp * (bpsIn >> 3);
			// A full run with unghosting needs room for a pyramid, so the buffer grows to that
			// size when it is larger.
			if (this is HdrGenerator && !isPreview && ((HdrGenerator)this).DoUnghost)
			{
				long p1SizeNeeded = InteropWrapper.GetPyramLen(w, h) * spp * 4;
				bigBufSize = Math.Max(p1SizeNeeded, bigBufSize);
			}

			PBuffer newImagesBufferForCrop = MemoryManager.AllocMem(bigBufSize, false);
			// The old shared buffer is taken from the first photo; the source offsets below assume
			// each photo sits in it at its GlobalIndex slot.
			PBuffer oldImagesBufferForCrop = this.InputPhotos[0].GlobalImageBuffer;
			imagesBuffer = newImagesBufferForCrop;

			long offSetSrc = 0;
			for (int i = 0; i < this.NbImages; i++)
			{
				PhotoImage pi = this.InputPhotos[i];
				if (i > 0)
				{
					// Each source slot is the photo's bounded size times its GlobalIndex; the
					// first photo is read from offset 0.
					offSetSrc = (long)pi.BoundedSize.Width * pi.BoundedSize.Height * spp * (bpsIn >> 3) * pi.GlobalIndex;
				}

				InteropPM.CropAndMoveImage(
					oldImagesBufferForCrop,
					newImagesBufferForCrop,
					w,
					h,
					pi.Width,
					pi.Height,
					offSetSrc,
					pi.GlobalIndex,
					bpsIn,
					bpsIn,
					spp,
					spp);

				// After the copy every photo describes the cropped size and the new buffer, so
				// later offsets work with w * h.
				pi.Width = w; // resize images too
				pi.Height = h;
				pi.BoundedSize = new Size(w, h);
				pi.GlobalImageBuffer = newImagesBufferForCrop;
			}

			// free unused memory
			oldImagesBufferForCrop.Dispose();
		}

		/// <summary>
		/// Moves slots 1 to NbImages - 1 from a spacing of oldSize to the current size, in
		/// ascending order, copying size bytes each; slot 0 stays at offset 0. With oldSize 100 and
		/// size 80, slot 1 moves from 100 to 80 and slot 2 from 200 to 160. Call it only after size
		/// has been updated.
		/// </summary>
		private void ReStackBigBuffer(long oldSize)
		{
			long newSize = this.size;
			long offSetOld = oldSize;
			long offSetNew = newSize;
			for (int i = 1; i < this.NbImages; i++)
			{
				InteropPM.MoveMem(
					imagesBuffer,
					offSetOld,
					newSize,
					imagesBuffer,
					offSetNew);

				offSetOld += oldSize;
				offSetNew += newSize;
			}
		}

		/// <summary>
		/// Downsamples each of _kMax images of _iMax x _jMax into a newly allocated buffer at
		/// previewSize, one byte per sample, with slots back to back; the caller owns the result.
		/// For a 400x300 preview with 3 samples each slot is 360,000 bytes.
		/// </summary>
		public static PBuffer GetPreviewBigBuffer(Size previewSize, int _iMax, int _jMax, int _kMax, int _spp, int _bps, PBuffer imagesBufData)
		{
			int previewW = previewSize.Width;
			int previewH = previewSize.Height;
			// This is the full byte size of one source image, used as the spacing between source
			// slots.
			long bigBufRowStride = (long)_iMax * _spp * _jMax * (_bps >> 3);
			long bigBufPreviewRowStride = (previewW * _spp) * previewH;
			int nResult = 0;

			int k = 0;
			long offSetSrc = 0;
			long offSetDst = 0;

			PBuffer imagesResized = MemoryManager.AllocMem(bigBufPreviewRowStride * _kMax, false);

			for (k = 0; k < _kMax; k++)
			{
				offSetSrc = k * bigBufRowStride;
				offSetDst = k * bigBufPreviewRowStride;

				imagesResized.SetByte(offSetDst, 0xa8);

				nResult = InteropPM.pm_downsample(_iMax, _jMax, _iMax * _spp,
						previewW, previewH, previewW * _spp,
						_spp, _bps, imagesBufData, offSetSrc, imagesResized, offSetDst);

			}

			return imagesResized;
		}

		public PBuffer GetPreviewBigBuffer(Size previewSize, bool fromLowRes)
		{
			// The low-res buffer is always 8 bits per sample and has its own dimensions; the full
			// buffer uses w, h and bpsIn.
			PBuffer buffer = fromLowRes ? lowResImagesBuffer : imagesBuffer;
			int width = fromLowRes ? lowResSize.Width : w;
			int height = fromLowRes ? lowResSize.Height : h;
			int nb = NbImages;
			int samples = spp;
			int bps = fromLowRes ? 8 : bpsIn; // the buffer has been downsampled to 8 bits when low-res buffer was created
			return GetPreviewBigBuffer(previewSize, width, height, nb, samples, bps, buffer);
		}

		public void WriteBigBufferToDisk()
		{
			// Writes all NbImages slots of size bytes each and registers the file so it can be
			// removed later; the in-memory buffer is kept.
			m_storedImageBufferFileName = InteropWrapper.WriteTemporaryBytes(imagesBuffer, size * NbImages);
			RegistryAccess.AddTemporaryFile(m_storedImageBufferFileName);
		}

		public void ReadBigBufferFromDisk()
		{
			// Depends on the file name stored by WriteBigBufferToDisk or set through
			// StoredImageBufferFileName.
			imagesBuffer = InteropWrapper.ReadTemporaryBytes(m_storedImageBufferFileName);
		}

		/// <summary>
		/// Fills imagesBuffer with one slot per photo, then adjusts the slot layout for bit-depth
		/// reduction, size changes and cropping, and finally reruns CheckIntegrity. When
		/// keepIndividualBuffers is false, each photo's own buffer is dropped afterwards. It
		/// returns 1 whenever it does not throw.
		/// </summary>
		protected virtual int LoadImages(bool keepIndividualBuffers)
		{
			MiscUtils.TraceMemory(String.Format("({0})pp.image.loads.a", Name));
			// Clearing forces the allocation step below to size a new buffer from the current
			// photos.
			if (m_bClearImagesBufferOnLoad)
			{
				if (imagesBuffer != null)
					imagesBuffer.Dispose();
				imagesBuffer = null;
			}
			MiscUtils.TraceMemory(String.Format("({0})pp.image.loads.b", Name));

			// The slot size before loading, used to restack the slots if the final size turns out
			// smaller.
			long oldSize = size;
			for (int imageIndex = 0; imageIndex < NbImages; imageIndex++)
			{
				PhotoImage pi = m_inputPhotos[imageIndex];

				MiscUtils.TraceMemory(String.Format("({0})pp.image.loading.{1}", Name, imageIndex));
				MiscUtils.TraceMsg("({0})\n{1}", Name, pi.GetDebugDump());

				// A photo that already holds pixel data is copied instead of being loaded again.
				loadImage = !pi.HasBuffer;
				
				String s = pi.RealFormat == EImageFormatType.Raw ?
					String.Format(LocalText.TextTxtLoad3, pi.ShortFileName) : LocalText.TextTxtLoad2;

				// Each photo adds 20 to the progress, so with ImageLoadSteps = NbImages * 20 the
				// last photo reaches the end.
				ProgressMeter.SetProgress(s, (imageIndex + 1) * 20, ImageLoadSteps);

				MiscUtils.TraceMemory(String.Format("({0})pp.image.loading.a", Name));

				try
				{
					// The buffer is allocated once, while handling the first photo, after the
					// image properties are known.
					if (imagesBuffer == null)
					{
						MiscUtils.TraceMsg("({0})About to set bb", Name);

						SetImageProperties();
						MiscUtils.TraceMsg("({10})w={0}\r\nh={1}\r\nbps={2}\r\nspp={3}\r\nsize={4}\r\nstride={5}\r\ndpi={6}\r\nimf={7}\r\nipctl={8}\r\npl={9}", w, h, bpsIn, spp, size, stride, dpi, imageFormat, ipctLen, profileLen, Name);
						MiscUtils.TraceMsg("({3})exfl={0}\r\ngpsl={1}\r\nrpl={2}", exifBuffer == null ? -1 : exifBuffer.Length, gpsBuffer == null ? -1 : gpsBuffer.Length, profileBuffer == null ? -1 : profileBuffer.Length, Name);
						long bigBufferSize = size * NbImages;

						if (Downsize16To8)
						{
							// When reducing 16 bits to 8, each slot needs half of size, plus one
							// extra slot. For size = 72,000,000 and 3 photos this gives 36,000,000
							// * 4 = 144,000,000 bytes instead of 216,000,000.
							bigBufferSize = (size/2) * (NbImages + 1); //the input is temporarly treated as using just like the output, i.e an additional buffer of size w*h

							foreach(PhotoImage p in InputPhotos) p.Load16As8 = true;
						}

						MiscUtils.TraceMsg("({0})bblen before raw={1}", Name, bigBufferSize);
						// Raw inputs get extra room: XResolution * YResolution * 8 bytes are added
						// and Width * Height * 6 subtracted.
						if (InputPhoto.IsRaw)
						{
							ImageInfo info = rawInfo != null ? rawInfo : InputPhoto.Info;
							bigBufferSize += (long)info.XResolution * info.YResolution * 4 * 2 -
								(long)info.Width * info.Height * 6;
						}
						// As in CropPhotos, a full run with unghosting needs at least the pyramid
						// size.
						if (this is HdrGenerator && !isPreview && ((HdrGenerator)this).DoUnghost)
						{
							long p1SizeNeeded = InteropWrapper.GetPyramLen(w, h) * spp * 4; //enough space for two images, with bit differences and one for GetOpticalFlowPriorFromFilter - for some supplementary mem
							bigBufferSize = Math.Max(p1SizeNeeded, bigBufferSize);
						}
						MiscUtils.TraceMsg("({0})bblen={1}", Name, bigBufferSize);
						imagesBuffer = MemoryManager.AllocMem(bigBufferSize, false);
						MiscUtils.TraceMemory(String.Format("({0})pp.bb.created", Name));
					}

					// With the global buffer, each photo points into imagesBuffer at its own index
					// and takes the slot dimensions w x h.
					if (useGlobalBuffer)
					{
						pi.GlobalIndex = imageIndex;
						pi.GlobalImageBuffer = imagesBuffer;
						pi.BoundedSize = new Size(w, h);
					}


					MiscUtils.TraceMemory(String.Format("({0})pp.image.loading.aa", Name));

					if (loadImage)
					{
						LoadImageBufferBase(imageIndex);
					}
					else if(useGlobalBuffer)
					{
						// A photo already in memory is copied into its slot at GlobalIndex times
						// its own bounded buffer size.
						long srcImageSize = pi.GetBoundedImageBufferSize(loadAsBatch);
						long offsetDst = pi.GlobalIndex * srcImageSize;

						InteropPM.CopyMem(
							pi.ImageBuffer,
							0,
							srcImageSize,
							imagesBuffer,
							offsetDst);
					}
				}
				catch (OutOfMemoryException e)
				{
					// Out of memory is rethrown with advice based on the photo count, bit depth
					// and format, and the original exception kept as the inner one.
					string msg = LocalText.TextMsgOutOfMemory;

					if (NbImages > 3)
						msg += "\n\n" + String.Format(LocalText.TextMsgOutOfMemoryTooManyPhotos, NbImages);

					if (InputPhoto.BitsPerSample == 16 &&
						(InputPhoto.ImageFormat == EImageFormatType.Psd || InputPhoto.ImageFormat == EImageFormatType.Tiff))
						msg += "\n\n" + String.Format(LocalText.TextMsgOutOfMemory16bitDepth, InputPhoto.ImageFormat == EImageFormatType.Psd? "PSD" : "TIFF");
					else if (InputPhoto.ImageFormat == EImageFormatType.Raw)
						msg += "\n\n" + LocalText.TextMsgOutOfMemoryRawPhotos;

					throw new OutOfMemoryException(msg, e);
				}

				MiscUtils.TraceMemory(String.Format("({0})pp.image.loading.b", Name));

				if (!useGlobalBuffer)
				{
					// Without the global buffer, padded rows need a row-by-row copy into the slot;
					// otherwise the image is copied as one block of size bytes. PreLoader
					// instances take the row copy whenever rows are padded.
					if ((bytesUnAligned && !loadImage) ||
						(this is PreLoader && bytesUnAligned))
						InteropWrapper.LoadImagesBuffer(
							imageIndex,
							w,
							h,
							stride,
							spp,
							bpsIn,
							pi.ImageBuffer,
							imagesBuffer);
					else
						InteropWrapper.LoadImagesBufferFlat(
							imageIndex,
							size,
							pi.ImageBuffer,
							imagesBuffer);
				}
				MiscUtils.TraceMemory(String.Format("({0})pp.image.loading.c", Name));

				// Pixel data loaded just for this call is released once it sits in the shared
				// slot.
				if (loadImage && !useGlobalBuffer)
				{
					pi.RemoveBuffer();
				}
				MiscUtils.TraceMemory(String.Format("({0})pp.image.loading.d.#{1}", Name, imageIndex));
			}
			

			// Single-channel JPEGs in the global buffer are expanded to three samples per pixel in
			// a new buffer three times larger; each source slot is w * h bytes.
			if (useGlobalBuffer && InputPhotos[0].ImageFormat == EImageFormatType.Jpeg && spp == 1)
			{
				PBuffer newBuff = MemoryManager.AllocOptimal(imagesBuffer.Length * 3, false);
				long imageBufferByteSize = w * h;

				for (int imageIndex = 0; imageIndex < NbImages; imageIndex++)
				{
					PhotoImage pi = m_inputPhotos[imageIndex];

					InteropPM.CropAndMoveImage(
						imagesBuffer,
						newBuff,
						w,
						h,
						w,
						h,
						imageIndex * imageBufferByteSize,
						imageIndex,
						8,
						8,
						1,
						3);

					pi.SamplesPerPixel = 3;
					pi.GlobalImageBuffer = newBuff;
				}

				imagesBuffer.Dispose();
				imagesBuffer = newBuff;
			}

			MiscUtils.TraceMsg("({0})Waiting for all Loading done", Name);
			// Threaded loading must finish before the slots are resized or cropped below.
			if (LoadThreaded) while (m_nbRunningLoader > 0) {}

			if (Downsize16To8)
			{
				// Reducing to 8 bits changes the first photo's slot size; the slots are restacked
				// from the old spacing when it changed.
				long sizeBefore = InputPhoto.GetBoundedImageBufferSize(loadAsBatch);
				SetImageProperties();
				long sizeAfter = InputPhoto.GetBoundedImageBufferSize(loadAsBatch);
				if(sizeBefore != sizeAfter) ReStackBigBuffer(sizeBefore);
			}


			//handle different image sizes
			Size sizeToUse = GetInputPhotoMaxSize();
			// If the largest photo is now smaller than the slot size used at allocation, the
			// properties are recomputed and the slots restacked from the spacing used while
			// loading.
			if (sizeToUse.Width < w || sizeToUse.Height < h)
			{
				SetImageProperties();
				ReStackBigBuffer(oldSize);
			}

			// All photos are cropped to the smallest size, and the properties are refreshed inline
			// because SetImageProperties would set w and h back to the largest size.
			if (AllowDifferentSize)
			{
				sizeToUse = GetInputPhotoMinSize();
				w = sizeToUse.Width;
				h = sizeToUse.Height;

				CropPhotos();

				bpsIn = InputPhoto.BitsPerSample;
				spp = InputPhoto.SamplesPerPixel;

				InputPhoto.BoundedSize = sizeToUse;
				size = InputPhoto.GetBoundedImageBufferSize(loadAsBatch);
				stride = InputPhoto.RowStride;
				bytesUnAligned = (stride > w * spp);
				dpi = InputPhoto.DPI;
				orientation = InputPhoto.Orientation;
				imageFormat = InputPhoto.ImageFormat;
				if (exifBuffer == null)
				{
					PhotoImage p = m_inputPhotos[MedianPhotoIndex];
					if (p != null && p.ExifBuffer != null)
					{
						int[] ebuffer = new int[60];
						Array.Copy(p.ExifBuffer, ebuffer, 60);
						exifBuffer = ebuffer;
					}
				}
				gpsBuffer = InputPhoto.GpsBuffer;
				
				if (profileBuffer == null || profileLen == 0)
				{
					profileBuffer = InputPhoto.IccProfile;
					profileLen = InputPhoto.ProfileLen;
				}
				iptcBuffer = InputPhoto.IptcBuffer;
				ipctLen = InputPhoto.IptcLen;

				xmpDataBuffer = InputPhoto.XmpData;

				lensInfo = InputPhoto.LensInfo;
			}

			MiscUtils.TraceMsg("({0})Loading done", Name);

			// Photos keep their own buffers only when asked; the parameterless overload keeps
			// them.
			if (!keepIndividualBuffers)
				foreach (PhotoImage p in InputPhotos) p.RemoveBuffer();

			MiscUtils.TraceMemory(String.Format("({0})pp.image.loaded", Name));

			// Reruns the checks against the final layout; this also resets the alignment state.
			CheckIntegrity();

			return 1;
		}

		public int LoadImages()
		{
			return LoadImages(true);
		}
		#endregion

		#region noisereduction

		/// <summary>
		/// Returns how many photos are denoised before processing. DoNoNoiseReduction gives 0 and
		/// NewPostProcessing gives 1. With 5 photos, ConsecutiveImages gives 2 and AlternateImages
		/// gives 3; with 4 photos both give 2. Any other type keeps every photo.
		/// </summary>
		protected int GetNumberOfImagesToDenoise()
		{
			ENoiseReductionType noiseReductionType = ReduceNoise;
			int nbImagesToProcess = NbImages;
			int numImagesToDenoise = nbImagesToProcess;

			if ((int)noiseReductionType == (int)ENoiseReductionType.DoNoNoiseReduction)
				numImagesToDenoise = 0;
			else if (noiseReductionType == ENoiseReductionType.NewPostProcessing)
				numImagesToDenoise = 1;
			else if (nbImagesToProcess % 2 == 1)
			{
				if (noiseReductionType == ENoiseReductionType.ConsecutiveImages)
					numImagesToDenoise = nbImagesToProcess / 2;
				else if (noiseReductionType == ENoiseReductionType.AlternateImages)
					numImagesToDenoise = (nbImagesToProcess / 2) + 1;
			}
			else
			{
				if ((noiseReductionType == ENoiseReductionType.ConsecutiveImages) ||
					(noiseReductionType == ENoiseReductionType.AlternateImages))
					numImagesToDenoise = nbImagesToProcess / 2;
			}
			return numImagesToDenoise;
		}

		/// <summary>
		/// Denoises photos in place inside imagesBuffer, taking slots in the index order the native
		/// call writes into ii from the exposure values, and stopping after
		/// GetNumberOfImagesToDenoise of them. Exceptions are logged and not rethrown, and both
		/// temporary buffers are freed in every case.
		/// </summary>
		protected void DoNoiseReduction()
		{
			int nbImgs = NbImages;
			int bps = bpsIn;
			int nbProc = RegistryAccess.NumberOfProcessorsToUse;
			float[] deltaT = GetDelta();
			PBuffer image = imagesBuffer;
			int ret = 0;
			// One slot in bytes; the slot for photo ii[i] starts at ii[i] * imageSize.
			long imageSize = (long)w * h * spp * (bps >> 3); //size of one image
			float[] par = new float[21];
			int[] ii = new int[nbImgs];
			ret = InteropPM.fClassementCroissant(nbImgs, deltaT, ii);
			int numImagesToDenoise = GetNumberOfImagesToDenoise();
			InteropPM.NR_def(par);
			// A strength of 100 gives 1.0 and 50 gives 0.5.
			par[0] = ((float)NoiseReductionStrength / 100.0f);		// [0.0, 1.0] range
			String imageFileToDisplay = "";
			// The value depends on whether more than one processor is configured: 512 with
			// several, 2048 with one; mem4denoise sizes the scratch buffer from it.
			int memNeeded4FilthyHack = RegistryAccess.NumberOfProcessorsToUse > 1 ? 512 : 2048;
			int memNeeded =
				InteropPM.mem4denoise(
				w,
				h, memNeeded4FilthyHack,
				RegistryAccess.NumberOfProcessorsToUse);
			PBuffer tmpMem = null;
			PBuffer tmpOut = null;
			try
			{
				tmpMem = MemoryManager.AllocMem(memNeeded, false);
				tmpOut = MemoryManager.AllocMem(imageSize, false);
				progress = 0;
				for (int i = 0; i < numImagesToDenoise; i++)
				{
					// The name shown in progress is updated only when the index is in range;
					// otherwise the previous name stays.
					if (ii[i] < NbImages)
						imageFileToDisplay = m_inputPhotos[ii[i]].ShortFileName;
					ProgressMeter.SetProgress(
						String.Format(LocalText.TextReducingNoiseOnImage, imageFileToDisplay),
						progress, DenoiseSteps);
					ret = InteropPM.Denoise2(w, h, spp, w * spp, bps, memNeeded4FilthyHack, nbProc, par, tmpMem, image, ii[i] * imageSize, tmpOut);

					// Each photo adds 100, matching DenoiseSteps = count * 100.
					progress += 100;
					ProgressMeter.SetProgress(
						String.Format(LocalText.TextReducingNoiseOnImage, imageFileToDisplay),
						progress, DenoiseSteps);
					// The result replaces the slot only when the native call returned zero or
					// more; otherwise the slot keeps its original pixels.
					if (ret >= 0)
						InteropPM.CopyMem(tmpOut, 0, imageSize, image, ii[i] * imageSize);
				}

			}
			catch (Exception e)
			{
				MiscUtils.TraceMsg("Got exception while denoising:\n{0}", e);
			}
			finally
			{
				if (tmpMem != null) MemoryManager.FreeMem(tmpMem);
				if (tmpOut != null) MemoryManager.FreeMem(tmpOut);
			}
		}
		#endregion

		#region align images
		protected void HandleCallBack(float progress, ref int cancel)
		{
			// The native fraction from 0.0 to 1.0 becomes a percentage capped at 100; 0.457 gives
			// 45. The cancel argument is left unchanged.
			int nProgress = (int)(progress * 100f);
			if (nProgress > 100) nProgress = 100;
			this.progress = nProgress;
			ProgressMeter.SetProgress(this.progress, 100);
		}

		public void SetImagesAlignment()
		{
			MiscUtils.TraceMsg("In SetImagesAlignment");
			// The native calls take crop = 1 when AlignmentCrop is off and 0 when it is on.
			int crop = 0;
			if (!AlignmentCrop)
				crop = 1;
		
			float maxShift = settings.AlignmentMaxShiftProportion;
			int origW = w;
			int origH = h;

			// A stored proportion of zero falls back to 0.12.
			if (maxShift == 0)
			{
				maxShift = 0.12f;
			}

			if (AlignmentType == EAlignmentType.Translation)
			{
				MiscUtils.TraceMsg("({0}) Aligning images tr", Name);
				int[] dimRes = InteropWrapper.AlignImagesTranslation(maxShift,
					crop, NbImages, w, h, spp, bpsIn, imagesBuffer,
					HandleCallBack);

				// A non-null result carries the new width and height; a null result leaves w and h
				// as they were.
				if (dimRes != null)
				{
					MiscUtils.TraceMsg("dimRes={0}", MiscUtils.DumpArray(dimRes));
					//if width and height are modified by the alignment : new image size to pass on to the Core
					w = dimRes[0];
					h = dimRes[1];
				}
				else
				{
					MiscUtils.TraceMsg("Alignment by translation returned null, likely meaning it failed, but just ignoring this fact...");
				}
			}
			else if (AlignmentType == EAlignmentType.TranslationRotation || AlignmentType == EAlignmentType.TranslationFast)
			{
				// The shift limits in pixels are proportions of the size: 6000 x 0.12 = 720 and
				// 4000 x 0.12 = 480.
				int imsizeXrot = (int)(w * maxShift);//The max image shift when you rotate
				int imsizeYrot = (int)(h * maxShift);

				MiscUtils.TraceMsg("({0}) Aligning images rt", Name);
				int[] dimRes = null;
				dimRes = InteropWrapper.AlignImagesRotation(
					RegistryAccess.NumberOfProcessorsToUse,
					crop,
					imsizeXrot, imsizeYrot,
					AlignmentType == EAlignmentType.TranslationFast,
					NbImages, w, h, spp, bpsIn, imagesBuffer,
					HandleCallBack);

				// After the long native call, a pending cancellation aborts the thread, but only
				// when this is the thread started by StartProcess.
				if (cancelImagingOperation && (processThread == Thread.CurrentThread))
					Thread.CurrentThread.Abort();

				if (dimRes != null)
				{
					MiscUtils.TraceMsg("dimRes={0}", MiscUtils.DumpArray(dimRes));
					//if width and height are modified by the alignment : new image size to pass on to the Core
					w = dimRes[0];
					h = dimRes[1];
				}
				else
				{
					MiscUtils.TraceMsg("Alignment by rotation returned null, likely meaning it failed, but just ignoring this fact...");
				}
			}

			// When alignment changed the size and the aspect ratio is to be kept, the slots are
			// cropped again to the original ratio.
			if ((w != origW || h != origH) && IsMaintainingAspectRatioAfterCrop)
				MaintainAspectRatioAfterCrop(origW, origH);
			
			// The photo records take the aligned size so that their bounded buffer size matches
			// the slots.
			if (ResizeInputImagesAfterAlign)
				for (int i = 0; i < NbImages; i++)
				{
					m_inputPhotos[i].Width = w;
					m_inputPhotos[i].Height = h;
					m_inputPhotos[i].BoundedSize = new Size(w, h);
				}
			
			// size is recomputed from the first photo, so with ResizeInputImagesAfterAlign off it
			// keeps the pre-alignment slot size.
			size = InputPhoto.GetBoundedImageBufferSize(loadAsBatch);
		}
		#endregion

		#region LensCorrection
		private void LensCorrectImages()
		{
			MiscUtils.TraceMsg("In LensCorrectImages");
			// Each photo is corrected with the first photo as reference and LensCorrectionIndex
			// selecting the camera data.
			for (int i = 0; i < NbImages; i++)
			{
				ProgressMeter.SetProgress(string.Format(LocalText.TextLensCorrectingImage, m_inputPhotos[i].ShortFileName), i, NbImages);
				m_inputPhotos[i].LensCorrection(loadAsBatch, InputPhoto, LensCorrectionIndex);
			}
			// The first photo's new dimensions define the slots; the old size is kept so that the
			// other slots can be restacked.
			w = m_inputPhotos[0].Width;
			h = m_inputPhotos[0].Height;
			stride = m_inputPhotos[0].RowStride;
			long oldSize = size;
			size = InputPhoto.GetBoundedImageBufferSize(loadAsBatch);
			// Without the global buffer and when loading as a batch, the corrected first image is
			// copied row by row into slot 0.
			if (!UseGlobalBuffer && loadAsBatch)
				InteropPM.LoadImagesBuffer(0, w, h, stride, spp, bpsIn, m_inputPhotos[0].ImageBuffer, imagesBuffer);
			ProgressMeter.SetProgress(string.Format(LocalText.TextLensCorrectingImage, m_inputPhotos[NbImages - 1].ShortFileName), NbImages, NbImages);

			// Moves the remaining slots from the old spacing to the corrected size.
			ReStackBigBuffer(oldSize);
		}
		#endregion

		#region core rendered map

		/// <summary>
		/// Returns the core rendered map from processes that generate it
		/// (Tone Mapper, Exposure Blender...)
		/// </summary>
		public PBuffer CoreRenderedMap 
		{ 
			get
			{
				return coreRenderedMap;
			}
			set
			{
				// Replacing the map disposes the previous one unless it is the same instance;
				// assigning null just releases the old map.
				lock (m_oCoreRenderedMapLock)
				{
					if (coreRenderedMap != null && !ReferenceEquals(coreRenderedMap, value))
					{
						coreRenderedMap.Dispose();
						coreRenderedMap = null;
					}

					coreRenderedMap = value;
				}
			}
		}
		#endregion

		/// <summary>
		/// Compares the aspect ratio after alignment with the original, both rounded to hundredths,
		/// and crops every slot to restore it. For 6000x4000 the ratio 1.50 gives 150; after
		/// alignment to 5800x3950 it gives 147, which is lower, so the height becomes (int)(5800 /
		/// 1.5) = 3866 and the width stays 5800.
		/// </summary>
		private void MaintainAspectRatioAfterCrop(int originalW, int originalH)
		{
			// make sure that the new size have the correct aspect ratio
			float aspectRatio = (float)originalW / originalH;
			int origRatio = (int)(aspectRatio * 100 + 0.5);

			int aw = w;
			int ah = h;
			float newAspectRatio = (float)aw / ah;
			int newRatio = (int)(newAspectRatio * 100 + 0.5);

			// try to correct it
			if (newRatio != origRatio)
			{
				int finalW = aw;
				int finalH = ah;

				if (newRatio > origRatio) finalW = (int)(ah * aspectRatio);
				else finalH = (int)(aw / aspectRatio);

				int retVal = 0;
				int spp = this.spp;

				long srcSize = (long)aw * ah * spp * this.bpsIn / 8;
				long dstSize = (long)finalW * finalH * spp * this.bpsIn / 8;
				// Each slot is copied out at the old spacing srcSize and written back at dstSize;
				// because dstSize is not larger, a write never reaches the next slot before that
				// slot has been read.
				for (int iImage = 0; iImage < NbImages; iImage++)
				{
					PBuffer newImagesBufferForCrop = MemoryManager.AllocMem(srcSize, false);

					MemoryManager.CopyPBuffer(
						imagesBuffer,
						iImage * srcSize,
						newImagesBufferForCrop,
						0,
						srcSize);

					PBuffer snap = MemoryManager.AllocMem(dstSize, false);
					// On a failed allocation or crop the loop stops; w and h are then updated only
					// when retVal still holds a positive result.
					if (snap == null)
					{
						newImagesBufferForCrop.Dispose();
						break;
					}

					retVal = InteropPM.extract_crop(1,
						aw,
						ah,
						spp,
						aw * spp,
						this.bpsIn,
						finalW,
						finalH,
						0, 0,
						newImagesBufferForCrop,
						snap);
					newImagesBufferForCrop.Dispose();



					if (retVal > 0)
					{
						MemoryManager.CopyPBuffer(
							snap,
							0,
							imagesBuffer,
							iImage * dstSize,
							dstSize);
						snap.Dispose();
					}
					else
					{
						snap.Dispose();
						break;
					}
				}

				if (retVal > 0)
				{
					w = finalW;
					h = finalH;
				}
			}
		}

		#region main process

		protected virtual void InitProcess()
		{
			// Total progress steps: load, align and denoise weights; NumSteps gives the same sum.
			numSteps = ImageLoadSteps + AlignSteps + DenoiseSteps;
		}

		protected virtual void PreLoading()
		{
		}

		private void TraceMemory()
		{
		}

		/// <summary>
		/// main execution function 
		/// 1. preload and align
		/// 2. call core specific execution function (override core process)
		/// 3. denoise output
		/// </summary>
		/// <returns></returns>
		public bool ExecuteProcess()
		{
			try
			{
				try
				{
					// Each run starts uncancelled, so a cancel flag set before this point is
					// cleared.
					cancelImagingOperation = false;
					m_startTime = DateTime.Now;
					int nbImagesLoaded;

					MiscUtils.TraceMsg("({0}) Initializing process", Name);
					InitProcess();

					MiscUtils.TraceMsg("({0}) Starting progress", Name);
					ProgressMeter.StartProgress();


					MiscUtils.TraceMsg("({0}) Checking integrity: {1}", Name, doLoadImages);
					// The integrity check runs only once; later runs reuse the earlier result
					// until IsIntegre is reset.
					if (!isIntegre) CheckIntegrity();

					TraceMemory();

					MiscUtils.TraceMsg("({0}) Preloading", Name);
					PreLoading();

					MiscUtils.TraceMsg("({0}) About to load images: {1}; Number of images: {2}", Name, doLoadImages, NbImages);
					// Loading is skipped when LoadImagesRequired is false, and the process then
					// works with whatever imagesBuffer holds.
					if (doLoadImages)
					{
						for (int i = 0; i < NbImages; i++)
						{
							MiscUtils.TraceMsg("({0}) image [{1}] path: {2}", Name, i, m_inputPhotos[i].FileName);
						}

						nbImagesLoaded = LoadImages();

						MiscUtils.TraceMsg("({0}) Images loaded: {1}", Name, nbImagesLoaded);
					}
					// Progress jumps to the end of the loading share, whether or not loading ran.
					progress = ImageLoadSteps;

					//denoise: (needs to be placed here so it occurs before colors are changed)
					if ((int)ReduceNoise != (int)ENoiseReductionType.DoNoNoiseReduction &&
						ReduceNoise != ENoiseReductionType.NewPostProcessing)
					{
						DoNoiseReduction();
					}

					// Lens correction runs after denoising and before alignment, so alignment
					// works on the corrected slots and size.
					if (lensCorrectionIndex != -1)
						LensCorrectImages();

					// Alignment needs settings enabling it and more than one photo; progress
					// restarts at 0 for this step.
					if (AlignImages && !m_imagesAligned)
					{
						MiscUtils.TraceMsg("({0}) Aligning images", Name);
						progress = 0;
						ProgressMeter.SetProgress(LocalText.TextTxtAlign, progress, NumSteps);
						SetImagesAlignment();
						ProgressMeter.SetProgress(LocalText.TextTxtAlign, 1, 1);
					}


					MiscUtils.TraceMemory(String.Format("<({1})Before pp {0}>", m_sizeEstimated, Name), m_sizeEstimated / 1024);

					DumpProperties();
					ProcessPhoto();

					//denoise OUTPUT
					if (ReduceNoise == ENoiseReductionType.NewPostProcessing && !(this is HdrGenerator) && !(this is Blender) && !(this is PhotoReducer))
					{
						// Output denoising runs here only for process types other than
						// HdrGenerator, Blender and PhotoReducer.
						OutputPhoto.ReduceNoise();
					}

					// Set only on this success path, so ProcessDuration is meaningful only after a
					// run completes.
					m_endTime = DateTime.Now;

					MiscUtils.TraceMemory(String.Format("<({1})After pp {0}>", ProcessDuration, Name));
				}
				catch (Exception e)
				{
					// Logged and rethrown, so InvokeExecuteProcess can turn it into an Error or
					// Cancelled state.
					MiscUtils.TraceMsg("Got Exception in Process '{0}':\n{1}", Name, e);
					throw;
				}
			}
			finally
			{
				// PostProcess runs even while an exception propagates, as long as this is not a
				// preview and an output buffer exists.
				if (!IsPreview && OutputPhoto != null && OutputPhoto.ImageBuffer != null)
					PostProcess();
					 
			}
		
			return true;
		}

		/// <summary>
		/// Invokes ExecuteProcess in the current thread, and if process is async 
		/// notify a created thread.
		/// </summary>
		public void InvokeExecuteProcess()
		{
			// A normal return gives Success, or Cancelled when Cancelled was set; a
			// ThreadAbortException gives Cancelled; any other exception gives Error and is kept in
			// LastException. The callback then receives the process and state through an
			// asynchronous delegate call, so it runs on another thread.
			EProcessDoneState state = EProcessDoneState.Success;

			try
			{
				ExecuteProcess();
				if (m_blCancelled)
					state = EProcessDoneState.Cancelled;
			}
			catch (Exception e)
			{
				//Check if thread has been aborted
				MiscUtils.TraceMsg("Got Exception in Process invokation of '{0}':\n{1}", Name, e);


				if (e is System.Threading.ThreadAbortException)
					state = EProcessDoneState.Cancelled;
				else
				{
					state = EProcessDoneState.Error;
					LastException = e;
				}
			}
			finally
			{
				if (callBack != null)
				{
					callBack.BeginInvoke(
						this,
						state,
						null,
						null);
				}
			}
		}

		/// <summary>
		/// Previews pass through unchanged. Otherwise a buffer longer than the size for w x h at
		/// bpsOut is copied into one of exactly that size and the original disposed, so callers
		/// must continue with the returned buffer only.
		/// </summary>
		protected PBuffer CapOutputBufferSize(PBuffer outBuf2Cap)
		{
			if (IsPreview)
				return outBuf2Cap;
	
			long itemBuffSize = QuarevelLib.GetImageBufferSize(false, w, h, spp, bpsOut >> 3);
			if (outBuf2Cap.FullLength > itemBuffSize)
			{
				PBuffer resizedBuffer = MemoryManager.AllocOptimal(itemBuffSize, outBuf2Cap.Shareable);
				InteropPM.CopyMem(outBuf2Cap, 0, itemBuffSize, resizedBuffer, 0);
				outBuf2Cap.Dispose();
				return resizedBuffer;
			}
			else
				return outBuf2Cap;
		}

		protected virtual void PostProcess()
		{
			
		}

		public void StartProcess(ProcessingDoneHandler callBack)
		{
			// callBack is stored before the thread starts so that InvokeExecuteProcess can report
			// to it.
			this.callBack = callBack;
        
			MiscUtils.TraceMsg(true, "About to start process with name {0}", Name);
			processThread = new Thread(new ThreadStart(InvokeExecuteProcess));

			processThread.Start();
		}

		/// <summary>
		/// Aborts the processing thread while imaging operation is going on.
		/// </summary>
		public void StopProcessing()
		{
			// A live thread is flagged and aborted, which InvokeExecuteProcess reports as
			// Cancelled; before any thread exists only the flag is set, and a finished thread is
			// left alone.
			if (processThread != null && processThread.IsAlive)
			{
				cancelImagingOperation = true;
				processThread.Abort();
			}
			else if (processThread == null)
			{
				cancelImagingOperation = true;
			}
		}


		/// <summary>
		/// semd back the mask of ghosting without running the merging process
		/// </summary>
		public bool GhostMaskPreview
		{ get { return m_bGhostMaskPreview; } set { m_bGhostMaskPreview = value; } }

		/// <summary>
		/// Performs the selective processing. 
		/// </summary>
		protected PBuffer SelectiveProcessing(PBuffer inputBuff)
		{
			PBuffer maskBuffer = null; // output set (BW images showing ghosting mask for each file)
			PBuffer deghostedBuffer = null; // input set (source images)
			PBuffer outputBuffer = null; // result
			// Replaces ghosted regions of inputBuff with pixels from chosen source photos. Each
			// entry of coordGhostedRects is a mask of w * h bytes, and the matching entry of
			// photoAssignedGhostedRects names its source photo, or -1 to skip it. Masks for the
			// same photo are merged, the sources and inputBuff are packed into one buffer, and
			// brush_selection_preview blends them into a new result that is returned.
			int nbImages = selectiveInput.Length;
			int selectiveBps = SelectiveInputPhotos[0].BitsPerSample;
			// Sources deeper than an 8-bit output, and 32-bit sources, are handled as 8 bits.
			if ((bpsOut == 8 && selectiveBps > 8) || selectiveBps == 32)
				selectiveBps = 8;

			int nActualNbImages = 0;
			int i = 0;
			int[] unGhostedImageIndexes = new int[nbImages];
			int nTmp = 0;

			for (nTmp = 0; nTmp < nbImages; nTmp++) unGhostedImageIndexes[nTmp] = -1;

			long offSetSrc = 0;
			long offSetDst = 0;

			int inputPhotoRowStride = w;
			long inputPhotoByteSize = (long)w * spp * h * (selectiveBps >> 3);
			long maskByteSize = inputBuff.Length;
			// Rows are padded to a multiple of 4 bytes: for w = 1001 and spp = 3, 3003 bytes round
			// up to 3004, leaving 1 byte of padding.
			int srcStrideAlignmentStep = (int)Math.Ceiling((double)(inputPhotoRowStride * spp / 4.0)) * 4;
			int srcStrideAlignmentCount = srcStrideAlignmentStep - (inputPhotoRowStride * spp);

			bool monobufferSingleImage = SelectiveInputPhotos.Length == 1 && bpsOut > 8 && !UsesFakeExposures;
			// With a single source photo, the size of the processed image comes from w, h, spp and
			// bpsOut instead of inputBuff's length.
			if (SelectiveInputPhotos.Length == 1)
			{
				maskByteSize = (long)w * spp * h * (bpsOut >> 3);
				inputPhotoByteSize = (long)w * spp * h * (selectiveBps >> 3);
			}

			// With no ghost regions the input comes back untouched; otherwise both arrays must
			// have the same length.
			if (coordGhostedRects == null || coordGhostedRects.Length == 0) return inputBuff;//nothing to do
			if (coordGhostedRects.Length != photoAssignedGhostedRects.Length) throw new QuarevelException("Ghosting coordinates and images arrays length does not match");


			// Collects each distinct photo index once, in first-seen order, skipping -1. For [2,
			// -1, 0, 2] this gives [2, 0] and nActualNbImages = 2.
			for (i = 0; i < coordGhostedRects.Length; i++)
			{
				if (photoAssignedGhostedRects[i] == -1) continue; //if no input file to allocate to that ghosting region, then ignore

				int currentImageFile = photoAssignedGhostedRects[i];

				if (nActualNbImages == 0)
				{
					//start a new set of images
					unGhostedImageIndexes[0] = currentImageFile;
					nActualNbImages++;
				}
				else
				{
					//add to the existing set
					int j = 0;
					for (j = 0; j < nbImages; j++)
						if (currentImageFile == unGhostedImageIndexes[j])
							break;
					if (j == nbImages) //if here it means that the "currentFileIndex" is not yet in the array
					{
						unGhostedImageIndexes[nActualNbImages] = currentImageFile;
						nActualNbImages++;
					}

				}
			}

			if (nActualNbImages > 0)
			{
         // merge all the masks together
         try
         {
            // One byte per pixel per distinct photo, cleared so that the OR merge starts from
            // zero.
            long maskBufLen = (long)((int)(Math.Ceiling((double)((long)w * h))) * nActualNbImages);
            maskBuffer = maskBufLen > 0 ? MemoryManager.AllocMem(maskBufLen, false) : null;

            if (maskBuffer != null)
               maskBuffer.Clear();
            for (i = 0; i < coordGhostedRects.Length; i++)
            {
               if (photoAssignedGhostedRects[i] == -1) continue; //if no input file to allocate to that ghosting region, then ignore

               byte[] curMask = coordGhostedRects[i];

               int nImageIndex = photoAssignedGhostedRects[i];

               //find the matching index
               int nActualImageIndex = 0;
               // Finds the slot of the region's photo; the region's mask is then ORed into it, so
               // overlapping regions for one photo combine.
               for (nActualImageIndex = 0; nActualImageIndex < nActualNbImages; nActualImageIndex++)
                  if (nImageIndex == unGhostedImageIndexes[nActualImageIndex])
                     break;

               offSetSrc = 0;
               offSetDst = ((long)nActualImageIndex) * w * h;
               MiscUtils.TraceMsg("About to fill curMask #{0}({1}) of length {2} and size: {3}x{4}", i, nActualImageIndex, curMask.Length, w, h);

               InteropPM.mergeBlocksWithOr(h * w, curMask, offSetSrc, maskBuffer, offSetDst);
            }

            outputBuffer = MemoryManager.AllocOptimal((long)stride * (long)h * 4, false);

            // Layout: the chosen source slots first, in the collected order, followed by the bytes
            // of inputBuff.
            deghostedBuffer = MemoryManager.AllocMem(inputPhotoByteSize * nActualNbImages + maskByteSize);

            int t1 = QuarevelLib.CalcRowStride(w, spp);

            offSetDst = 0;
            // With several photos the big buffer first goes through BgrToRgb, then the chosen
            // slots are copied directly; a single photo with padded rows takes the row-converting
            // copy instead.
            if (nbImages > 1 || (w * spp == t1))
            {
               if (nbImages > 1)
                  InteropPM.BgrToRgb(inputPhotoRowStride * nbImages,
                        h,
                        inputPhotoRowStride * spp * nbImages,
                        spp,
                        selectiveBps,
                        imagesBuffer);

               for (i = 0; i < nActualNbImages; i++)
               {
                  InteropPM.CopyMem(
                     imagesBuffer,
                     unGhostedImageIndexes[i] * inputPhotoByteSize,
                     inputPhotoByteSize,
                     deghostedBuffer,
                     offSetDst);
                  offSetDst += inputPhotoByteSize;
               }
               InteropPM.CopyMem(inputBuff, 0, maskByteSize, deghostedBuffer, nActualNbImages * inputPhotoByteSize);
            }
            else
            {
               //if input needs to be resized
               offSetDst = (long)(nActualNbImages) * inputPhotoByteSize;

               InteropPM.copyAndConvertImageRows(w, h,
                  inputPhotoRowStride * spp + (monobufferSingleImage ? srcStrideAlignmentCount : 0),
                  w * spp,
                  spp,
                  selectiveBps,
                  0,
                  imagesBuffer,
                  0,
                  deghostedBuffer,
                  0);

               InteropPM.copyAndConvertImageRows(w, h,
                  inputPhotoRowStride * spp + srcStrideAlignmentCount,
                  w * spp,
                  spp,
                  bpsOut,
                  0,
                  inputBuff,
                  0,
                  deghostedBuffer,
                  offSetDst);
            }
            // When single-file selective processing is off, BgrToRgb runs again over the big
            // buffer after the copies.
            if (nbImages > 1 && !allowSingleFileSelectiveProcessing)
               InteropPM.BgrToRgb(inputPhotoRowStride * nbImages, h, inputPhotoRowStride * spp * nbImages, spp, selectiveBps, imagesBuffer);

            int nRes = 0;

            if (SelectiveInputPhotos.Length == 1 && w != inputPhotoRowStride)
            {
               // nActualNbImages + 1 layers are blended: the chosen sources plus the processed
               // image.
               nRes = InteropPM.brush_selection_preview(0,
                  nActualNbImages + 1,
                  w,
                  h,
                  w * spp,
                  w * spp,
                  3,
                  deghostedBuffer,
                  maskBuffer,
                  outputBuffer);
            }
            else
            {
               nRes = InteropPM.brush_selection_preview(0,
                  nActualNbImages + 1,
                  w,
                  h,
                  w * spp,
                  t1,
                  3,
                  deghostedBuffer,
                  maskBuffer,
                  outputBuffer);
            }

            maskBuffer.Dispose();
            maskBuffer = null;


            MiscUtils.TraceMsg("pm_deghost returned: {0}", nRes);
            // A negative native result becomes a ProcessException; the finally block still
            // releases the buffers.
            if (nRes < 0)
               throw new ProcessException(nRes);

            MemoryManager.FreeMem(deghostedBuffer); deghostedBuffer = null;

            if (SelectiveInputPhotos.Length == 1 && w != inputPhotoRowStride)
            {
               int srcStride = w * spp;
               int dstStride = inputPhotoRowStride * spp + srcStrideAlignmentCount;
               PBuffer outImage = MemoryManager.AllocMem((long)dstStride * h * (bpsOut >> 3));
               InteropPM.copyAndConvertImageRows(inputPhotoRowStride, h,
                  srcStride,
                  dstStride,
                  spp,
                  bpsOut,
                  0,
                  outputBuffer,
                  0,
                  outImage,
                  0);

               w = inputPhotoRowStride;
               inputBuff = outImage;
            }
            else
               inputBuff = PBuffer.GetNewRef(outputBuffer);
         }
         catch (Exception ex)
         {
            MiscUtils.TraceMsg("Caught exception while selective processing:\n{0}", ex.ToString());
            throw;
         }
         finally
         {
            if (deghostedBuffer != null)
               deghostedBuffer.Dispose();

            // outputBuffer is disposed here in every case; the returned result holds the reference
            // taken with PBuffer.GetNewRef.
            if (outputBuffer != null)
               outputBuffer.Dispose();

            if (maskBuffer != null)
               maskBuffer.Dispose();
         }
			}



			// if global buffer option in on, at this time it is no more useful since p_deghost allocates and copies data in another buffer.
			// We need to free memory of the input buffer of p_deghost
			if (this.InputPhotosBuffer != null && allowSingleFileSelectiveProcessing && nbImages > 1)
			{
				this.InputPhotosBuffer.Dispose();
				this.InputPhotosBuffer = null;
			}

			return inputBuff;
		}

		private void DumpProperties()
		{
			// Only when tracing is on, every settings entry is copied into a Hashtable and logged
			// as key=value.
			if (MiscUtils.TracingEnabled)
			{
				if (settings != null)
				{
					Hashtable props = new Hashtable(settings);
					MiscUtils.TraceMsg("Starting dump of props for {0} process:", Name);
					foreach (string key in props.Keys)
					{
						MiscUtils.TraceMsg("{0}={1}", key, props[key]);
					}
					MiscUtils.TraceMsg("Finished dumping props");
				}
				else
					MiscUtils.TraceMsg("Props are null");
			}
		}

		#endregion

		#region photos

		public void LoadInputPhotos(string[] fileNames)
		{
			// Creates one photo per path in the given order and assigns the field directly rather
			// than through the InputPhotos setter.
			m_inputPhotos = new PhotoImage[fileNames.Length];
			for (int i = 0; i < fileNames.Length; i++)
			{
				m_inputPhotos[i] = new PhotoImage(fileNames[i], false);
			}
		}
		#endregion

		#region properties

		public int GetPropertyInt(string key)
		{
			// Returns the stored value only when it is an int; a missing key or a value of another
			// type, such as a long, gives 0.
			if (this[key] != null && this[key] is int)
			{
				return (int)this[key];
			}
			else
				return 0;
		}

		public float GetPropertyFloat(string key)
		{
			// Only a stored float is returned; a double or a missing key gives 0.
			if (this[key] != null && this[key] is float)
			{
				return (float)this[key];
			}
			else
				return 0;
		}

		public string GetPropertyString(string key)
		{
			// Only a stored string is returned; anything else gives String.Empty.
			if (this[key] != null && this[key] is string)
			{
				return (string)this[key];
			}
			else
				return String.Empty;
		}

		public bool GetPropertyBool(string key)
		{
			// Only a stored bool is returned; anything else gives false.
			if (this[key] != null && this[key] is bool)
			{
				return (bool)this[key];
			}
			else
				return false;
		}

		#endregion

		#region file to process helpers

		/// <summary>
		/// Function returning the common beginning of two strings
		/// </summary>	
		private static string DebutCommun(String fic1, String fic2, int minSeuilLen)
		{
			// Returns the longest common prefix when it has at least minSeuilLen characters,
			// otherwise null. i ends one past the matching length: "IMG_0012" and "IMG_0015" match
			// for 7 characters, i becomes 8, and 8 > 2 returns "IMG_001". When one string starts
			// with the other, the shorter one is returned.
			String result = null;
			int i = 1;

			int longMin = fic1.Length;

			if (fic2.Length < longMin)
				longMin = fic2.Length;


			while (i <= longMin)
			{
				if (fic1.Substring(0, i) != fic2.Substring(0, i))
				{
					break;
				}
				i++;
			}
			if (i > minSeuilLen)
				result = fic1.Substring(0, i - 1);

			return result;

		}

		/// <summary>
		/// Function returning the file name the result has to be saved as, given an array of
		/// input file names.
		/// </summary>
		/// <param name="inputFileNames">Input file names</param>
		/// <returns>Output file name</returns>
		public static String GetCombinedFileName(String[] inputFileNames)
		{
			// Null or empty input gives null, and a list of identical names gives the first one.
			if (inputFileNames == null || inputFileNames.Length <= 0)
				return null;

			//if all names are the same return it
			bool allAreTheSame = true;
			for (int i = 1; i < inputFileNames.Length; i++)
				if (inputFileNames[i] == null || inputFileNames[i - 1] == null || inputFileNames[i] != inputFileNames[i - 1])
				{
					allAreTheSame = false;
					break;
				}
			if (allAreTheSame)
				return inputFileNames[0];
			
			// Sorting changes the caller's array in place, and the first sorted name becomes the
			// base of the result.
			Array.Sort(inputFileNames);

			String outputFileName = null;
			String commonStrUnordered = null;
			String leftStrUnordered = null;
			int maxLength = 0;
			int count = 0;

			foreach (String shortFileName in inputFileNames)
			{
				if (shortFileName == null)
					continue;

				if (shortFileName.Length > maxLength)
					maxLength = shortFileName.Length;
				// The first name is kept whole; leftStrUnordered becomes the prefix shared by all
				// names and stays null once two names share fewer than 2 characters.
				if (count == 0)
					commonStrUnordered = shortFileName;
				else if (count == 1)
					leftStrUnordered = DebutCommun(commonStrUnordered, shortFileName, 2);
				else if (count > 1)
				{
					if (leftStrUnordered != null)
						leftStrUnordered = DebutCommun(leftStrUnordered, shortFileName, 2);
				}

				count++;
			}


			count = 0;
			if (leftStrUnordered != null)
			{
				// When the longest name exceeds the shared prefix by fewer than 8 characters, the
				// suffixes of the other names are appended. For IMG_0012, IMG_0013 and IMG_0014
				// the prefix is IMG_001 and the result is IMG_0012_3_4.
				if (maxLength - leftStrUnordered.Length < 8)
				{//concatenate
					outputFileName = commonStrUnordered;
					foreach (String shortFileName in inputFileNames)
					{
						if (count > 0)
							outputFileName = outputFileName + "_" + shortFileName.Substring(leftStrUnordered.Length);
						count++;
					}
				}
			}

			// Without a concatenated name, or with more than 7 names, the result is the first name
			// plus a count, such as IMG_0012And9more for 10 names.
			if (outputFileName == null || inputFileNames.Length > 7)
				if (commonStrUnordered != null)
					outputFileName = commonStrUnordered + "And" + (inputFileNames.Length - 1) + "more";
			return outputFileName;
		}

		public static string GetCombinedFileNameFromLong(string[] inputFileNames)
		{
			// Each path goes through FileUtils.GetFileWithoutExt before the names are combined.
			string[] shortFileNames = new string[inputFileNames.Length];
			for (int i = 0; i < inputFileNames.Length; i++)
			{
				shortFileNames[i] = FileUtils.GetFileWithoutExt(inputFileNames[i], false);
			}
			return GetCombinedFileName(shortFileNames);
		}
		/// <summary>
		/// Function returning the auto-generated output file name (since it depends on the combination of the input names)
		/// </summary>
		/// <returns>An out file name</returns>
		public string GetCombinedFileName()
		{
			String outputFileName = null;
			if (InputPhotos != null && InputPhotos.Length > 0)
			{
				// Uses each photo's short name without extension; the result is null when there
				// are no photos.
				String[] inputFileNames = new String[InputPhotos.Length];
				for (int i = 0; i < InputPhotos.Length; i++)
				{
					inputFileNames[i] = InputPhotos[i].ShortFileNameNoExt;
				}
				outputFileName = GetCombinedFileName(inputFileNames);
			}

			return outputFileName;
		}

		/// <summary>
		/// Returns the filename of the file in the first index
		/// </summary>
		/// <returns></returns>
		public string GetFirstFileName()
		{
			if (InputPhotos == null || InputPhotos.Length == 0)
				return null;

			return InputPhotos[0].ShortFileNameNoExt;
		}

		/// <summary>
		/// Get output file name set in choice of "Bracket Default Name") option
		/// </summary>
		/// <returns>Output file name</returns>
		public string GetSetOutputFileName()
		{
			// The registry's naming choice selects between the combined name and the first photo's
			// name.
			if (RegistryAccess.BracketDefaultNameType == EBracketDefaultNamingType.CombinedFilename)
				return GetCombinedFileName();
			else
				return GetFirstFileName();
		}
		#endregion

		/// <summary>
		/// Check if properties related to the exposure are here. This is important because they are using
		/// to do the tonemappping in a compressive way
		/// </summary>
		public EExposureInfo ExifMissing()
		{
			// Compares the Exif buffers of every pair of photos, and the first pair that matches a
			// rule decides. A null buffer, or a later photo whose entries 0, 1, 2, 3 and 5 are all
			// zero, gives NoExposureData; a pair equal in those entries gives BestGuess; otherwise
			// the result is OK. With a single photo, only its null check applies.
			for (int i = 0; i < NbImages; i++)
			{
				int[] exifRef = m_inputPhotos[i].ExifBuffer;
				if (exifRef == null) return EExposureInfo.NoExposureData;

				for (int j = i + 1; j < NbImages; j++)
				{
					int[] exifOth = m_inputPhotos[j].ExifBuffer;
					if (exifOth == null) return EExposureInfo.NoExposureData;

					//if ExifBuffer is only filled with 0's, display the "exif data missing" warning message
					if (exifOth[0] == 0 && exifOth[1] == 0 && exifOth[2] == 0 &&
						exifOth[3] == 0 && exifOth[5] == 0)
						return EExposureInfo.NoExposureData;

					if (exifRef[0] == exifOth[0] &&
						exifRef[1] == exifOth[1] &&
						exifRef[2] == exifOth[2] &&
						exifRef[3] == exifOth[3] &&
						exifRef[5] == exifOth[5])
						return EExposureInfo.BestGuess;
				}
			}

			return EExposureInfo.OK;
		}

		#region destructor
		/// <summary>
		/// Dispose the Imaging Process
		/// </summary>
		public virtual void Dispose()
		{
			// Inputs are disposed only when DisposeInput is set and outputs only when
			// DisposeOutput is set; after each photo, a collection of the generation read before
			// its disposal runs. The ghost mask, the saved buffers and the images buffer are
			// released in every case.
			if (m_inputPhotos != null && m_bDisposeInput)
			{
				for (int i = 0; i < m_inputPhotos.Length; i++)
				{
					PhotoImage pi = m_inputPhotos[i];
					if (pi != null)
					{
						int piGen = GC.GetGeneration((Object)pi);
						pi.Dispose();
						m_inputPhotos[i] = null;
						GC.Collect(piGen);
					}
				}

				m_inputPhotos = null;
			}

			if (m_outputPhotos != null && m_disposeOutput)
			{
				for (int i = 0; i < m_outputPhotos.Length; i++)
				{
					PhotoImage pi = m_outputPhotos[i];
					if (pi != null)
					{
						int piGen = GC.GetGeneration((Object)pi);
						pi.Dispose();
						m_outputPhotos[i] = null;
						GC.Collect(piGen);
					}
				}

				m_outputPhotos = null;
			}

			if (ghostMask != null)
			{
				ghostMask.Dispose();
				ghostMask = null;
			}
    
			if (savedBuffer != null)
			{
				savedBuffer.Dispose();
				savedBuffer = null;

			}

			if (this.SavedProcessedBuffer != null)
			{
				this.SavedProcessedBuffer.Dispose();
				this.SavedProcessedBuffer = null;
			}

			this.DisposeImagesBuffer();

			if (MiscUtils.TracingEnabled)
				MiscUtils.TraceMemoryDump(false, String.Format("Dumping memory in dispose of PhotoProcessor object named '{0}', of type '{1}':", Name, GetType()));
		}

		public bool DontRemoveBigBufferFromDisk
		{
			// When true, DisposeImagesBuffer leaves the temporary file on disk whatever
			// keepDiskCopy says.
			get { return dontRemoveBigBufferFromDisk; }
			set { dontRemoveBigBufferFromDisk = value; }
		}
		private bool dontRemoveBigBufferFromDisk = false;

		public void DisposeImagesBuffer(bool keepDiskCopy)
		{
			// The in-memory buffer is always released; the disk copy and the low-res buffer follow
			// their own flags.
			if (imagesBuffer != null)
			{
				imagesBuffer.Dispose();
				imagesBuffer = null;
			}

			if (!DontRemoveBigBufferFromDisk)
			{
				if (!keepDiskCopy && m_storedImageBufferFileName != null)
				{
					FileUtils.CleanTempFile(m_storedImageBufferFileName);
					RegistryAccess.RemoveTemporaryFile(m_storedImageBufferFileName);
				}
			}

			if (lowResImagesBuffer != null && m_bDisposeInput && m_disposeOutput)
			{
				lowResImagesBuffer.Dispose();
				lowResImagesBuffer = null;
			}
		}

		public void DisposeImagesBuffer()
		{
			DisposeImagesBuffer(false);
		}

		#endregion

		#region properties

		/// <summary>
		/// Get the settings available in this process instance
		/// </summary>
		public virtual XmpSettings BaseSettings
		{
			get { return this.settings; }
		}


		public bool UsesFakeExposures { get => m_bUsesFakeExposures; set => m_bUsesFakeExposures = value; }
		private bool m_bUsesFakeExposures;

		public bool LoadImagesRequired
		{
			get { return doLoadImages; }
			set { doLoadImages = value; }
		}

		public bool IsMaintainingAspectRatioAfterCrop
		{
			get { return m_bIsMaintainingAspectRatioAfterCrop; }
			set { m_bIsMaintainingAspectRatioAfterCrop = value; }
		}

		public PBuffer GhostMask
		{
			set
			{
				// Assigning disposes the mask held before, so an old mask must not be used after
				// it has been replaced.
				if (ghostMask != null)
					ghostMask.Dispose();
				ghostMask = value;
			}
			get { return ghostMask; }
		}

		public int[] IndexFixedExpo
		{
			set
			{
				indexFixedExpo = value;
			}
			get {
				// Built on first read with one -1 per photo, sized from NbImages at that moment.
				if (indexFixedExpo == null)
				{
					indexFixedExpo = new int[NbImages];
					for (int i = 0; i < NbImages; i++)
						indexFixedExpo[i] = -1;
				}
				return indexFixedExpo;
			}
		}

		public float[] RelativeEV
		{
			set
			{
				relativeEvArr = value;
			}
			get
			{
				// Built on first read with one 0 per photo, sized from NbImages at that moment.
				if (relativeEvArr == null)
				{
					relativeEvArr = new float[NbImages];
					for (int i = 0; i < NbImages; i++)
						relativeEvArr[i] = 0F;
				}
				return relativeEvArr;
			}
		}

		public bool IsBrushStrokeDrawing { get => m_bIsBrushStrokeDrawing; set => m_bIsBrushStrokeDrawing = value; }
		private bool m_bIsBrushStrokeDrawing;


		/// <summary>
		/// Rectangle Coordinates of the brush stroke
		/// </summary>
		public Rectangle BrushStrokeRectCoords { get => m_brushStrokeRectCoords; set => m_brushStrokeRectCoords = value; }
		private Rectangle m_brushStrokeRectCoords;

		/// <summary>
		/// Gets or sets the Exif Buffer of the preocess
		/// </summary>
		public int[] ExifBuffer
		{
			get { return exifBuffer; }
			set { exifBuffer = value; }
		}

		/// <summary>
		/// Gets the Iptc Buffer of the process
		/// </summary>
		public byte[] IptcBuffer
		{
			get { return iptcBuffer; }
		}

		/// <summary>
		/// Gets or sets the output buffer that is used to store the output at the end of the processing.
		/// </summary>
		public PBuffer SavedProcessedBuffer
		{
			get
			{
				return savedBuffer;
			}
			set
			{
				// Assigning disposes the buffer held before.
				if (savedBuffer != null)
					savedBuffer.Dispose();
				savedBuffer = value;
			}
		}

		/// <summary>
		/// Sets if only blending will be performed
		/// </summary>
		public bool OnlyReplacement
		{
			get { return needsBlendingOnly; }
			set { needsBlendingOnly = value; }
		}

		/// <summary>
		/// Array of rectangles ghosting regions apply to, in the blended photo
		/// </summary>
		public byte[][] CoordGhostedRects
		{
			get { return coordGhostedRects; }
			set { coordGhostedRects = value; }
		}

		/// <summary>
		/// Sequence of numbers mapping each ghost region to a photo that is not ghosted. Indexed into InputPhotos
		/// </summary>
		public int[] PhotoAssignedGhostedRects
		{
			get { return photoAssignedGhostedRects; }
			set { photoAssignedGhostedRects = value; }
		}

		/// <summary>
		/// Sets/Gets of the input photos used in the Core. released, like the ghost mask, if the input photo are disposed
		/// </summary>
		public PhotoImage[] SelectiveInputPhotos
		{
			get { return selectiveInput; }
			set
			{
				// When DisposeInput is set, replacing the array disposes each earlier photo.
				if (m_bDisposeInput && selectiveInput != null)
					foreach (PhotoImage inputImage in selectiveInput)
						if (inputImage != null)
							inputImage.Dispose();

				selectiveInput = value;
			}
		}

		/// <summary>
		/// If -1 then dont lens correct, otherwise use the index to pull out cam details.
		/// </summary>
		public int LensCorrectionIndex
		{
			get { return lensCorrectionIndex; }
			set { lensCorrectionIndex = value; }
		}

		/// <summary>
		/// Flag indicating if the global buffer contains the batch loaded data or if the global buffer will only be the destination buffer for individual loading
		/// </summary>
		public bool ClearImagesBufferOnLoad
		{
			get { return m_bClearImagesBufferOnLoad; }
			set { m_bClearImagesBufferOnLoad = value; }
		}

		public bool ResizeInputImagesAfterAlign
		{
			get { return m_resizeInputImagesAfterAlign; }
			set { m_resizeInputImagesAfterAlign = value; }
		}

		public int FlipAngle
		{
			get { return 0; }
		}

		/// <summary>
		/// Enables auto rotation of the raw files based on their orientation (once the raw files are loaded)
		/// </summary>
		public bool FlipRawsOnLoad
		{
			get { return m_bFlipRawOnLoad; }
			set { m_bFlipRawOnLoad = value; }
		}

		public virtual String MethodName
		{
			get { return String.Empty; }
		}

		protected bool ImagingOperationCancelled
		{
			get { return cancelImagingOperation; }
		}

		public ProgressNotifier ProgressMeter
		{
			get
			{
				// Created on first use, so progress calls work even when no notifier has been
				// assigned.
				if (p_pnProgressMeter == null)
				{
					p_pnProgressMeter = new ProgressNotifier();
				}
				return p_pnProgressMeter;
			}
			set{
				p_pnProgressMeter=value;	
			}
		}
		/// <summary>
		/// Gets or sets the input photos.
		/// </summary>
		/// <value>The input photos.</value>
		public PhotoImage[] InputPhotos
		{
			get { return m_inputPhotos; }
			set 
			{
				// When DisposeInput is set, replacing the array disposes each earlier photo.
				if (m_bDisposeInput && m_inputPhotos != null)
					foreach (PhotoImage inputImage in m_inputPhotos)
						if (inputImage != null)
							inputImage.Dispose();

				m_inputPhotos = value; 
			}
		}

		/// <summary>
		/// Gets or sets the input photo.
		/// </summary>
		/// <value>The input photo.</value>
		public PhotoImage InputPhoto
		{
			// Returns the first photo, or null when the array is missing or empty.
			get { return (m_inputPhotos != null && m_inputPhotos.Length > 0) ? m_inputPhotos[0] : null; }
			set
			{
				// The setter replaces slot 0, creating a one-element array when none exists; the
				// photo it replaces is not disposed.
				if (m_inputPhotos == null)
				{
					m_inputPhotos = new PhotoImage[1];
				}
				m_inputPhotos[0] = value;
			}
		}

        public bool Cancelled
        {
            get { return m_blCancelled; }
            set { m_blCancelled = value; }
        }

		/// <summary>
		/// Gets or sets the input photos buffer.
		/// </summary>
		/// <value>The input photos buffer.</value>
		public PBuffer InputPhotosBuffer
		{
			get
			{
				// Reading before the buffer exists runs CheckIntegrity and LoadImages, so this
				// getter can take as long as a full load and throw their exceptions.
				if (imagesBuffer == null)
				{
					CheckIntegrity();
					LoadImages();
				}

				return imagesBuffer;
			}
            set
            {
				// Assigning disposes the buffer held before.
				if (imagesBuffer != null)
				imagesBuffer.Dispose();

                imagesBuffer = value; 
            }
		}

		public PBuffer LowResInputPhotosBuffer
		{
			get
			{
				return lowResImagesBuffer;
			}
			set
			{
				if (lowResImagesBuffer != null)
					lowResImagesBuffer.Dispose();
             lowResImagesBuffer = value;
          }
      }

		public Size LowResInputPhotosImageSize
		{
			get
			{
				return lowResSize;
			}
		}

		public String StoredImageBufferFileName
		{
			get { return m_storedImageBufferFileName;   }
			set { m_storedImageBufferFileName = value; }
		}
		/// <summary>
		/// Gets or sets the output photos.
		/// </summary>
		/// <value>The output photos.</value>
		public virtual PhotoImage[] OutputPhotos
		{
			get { return m_outputPhotos; }
         set
         {
				// When DisposeOutput is set, replacing the array disposes each earlier photo.
				if ((m_outputPhotos != null) && (m_disposeOutput))
					foreach (PhotoImage outputImage in m_outputPhotos)
						if (outputImage != null)
							outputImage.Dispose();

				m_outputPhotos = value; 
			}
		}

      /// <summary>
		/// Gets or sets the output photo.
		/// </summary>
		/// <value>The output photos.</value>
		public virtual PhotoImage OutputPhoto
		{
			get { return (OutputPhotos != null && OutputPhotos.Length > 0) ? OutputPhotos[0] : null; }
			set
			{
				// Goes through the OutputPhotos setter, so the whole previous array is replaced
				// and disposed under the same rule.
				OutputPhotos = new PhotoImage[1];
				OutputPhotos[0] = value;
			}
		}

		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		/// <value>The name.</value>
		public String Name
		{
			get { return m_sName; }
			set { m_sName = value; }
		}


		/// <summary>
		/// Gets or sets a value indicating whether to use global buffer.
		/// </summary>
		/// <value><c>true</c> if [use global buffer]; otherwise, <c>false</c>.</value>
		public bool UseGlobalBuffer
		{
			get { return useGlobalBuffer; }
			set { useGlobalBuffer = value; }
		}

		/// <summary>
		/// Gets a value indicating whether this processes has a global buffer.
		/// </summary>
		/// <value><c>true</c> if this process has global buffer; otherwise, <c>false</c>.</value>
		public bool HasGlobalBuffer
		{
			// True only when the shared buffer exists and photos point into it.
			get { return imagesBuffer != null && useGlobalBuffer; }
		}


		public bool UseScratchDisk
		{
			get { return m_scratchDisk; }
			set { m_scratchDisk = value; }
		}

		public bool LoadThreaded
		{
			// Threaded loading also needs m_nProc above 1.
			get { return loadThreaded && m_nProc > 1; }
			set { loadThreaded = value; }
		}

		public int NumberOfProcessorsToUse
		{
			set
			{
				m_nNumOfProcessorsToUse = value;
			}
			get
			{
				// A positive override wins; otherwise the registry value is used.
				if (m_nNumOfProcessorsToUse > 0)
					return m_nNumOfProcessorsToUse;
				else
					return RegistryAccess.NumberOfProcessorsToUse;
			}
		}

		/// <summary>
		/// Gets the nb images.
		/// </summary>
		/// <value>The nb images.</value>
		public int NbImages
		{
			// Requires the input array to be set; a null array throws a NullReferenceException.
			get { return InputPhotos.Length; }
		}

		protected virtual int NumSteps
		{
			get
			{
				return ImageLoadSteps + DenoiseSteps + AlignSteps;
			}
		}

		/// <summary>
		/// Checks if inputs are integre. This property is a hack to avoid multiple call for
		/// loadinputs from cs.
		/// </summary>
		/// <value><c>true</c> if this instance is integre; otherwise, <c>false</c>.</value>
		public bool IsIntegre
		{
			get { return isIntegre; }
			set { isIntegre = value; }
		}

		public bool IsPreview
		{
			get { return isPreview; }
			set { isPreview = value; }
		}

		public bool IsLoupe
		{
			get { return isLoupe; }
			set { isLoupe = value; }
		}

		public Size NonLoupeImageSize { get => m_nonLoupeImageSize; set => m_nonLoupeImageSize = value; }
		private Size m_nonLoupeImageSize;

		public float PreviewToSourceRatio
		{
			get
			{
				// A ratio of zero or below reads as 1.
				if (previewToSourceRatio > 0f)
					return previewToSourceRatio;
				else
					return 1f;
			}
			set { previewToSourceRatio = value; }
		}

		public EColorProfile OutputColorSpace
		{
			// Stored as an int under the key "OutputColorSpace"; a missing value gives 0.
			get { return (EColorProfile)GetPropertyInt("OutputColorSpace"); }
			set { this["OutputColorSpace"] = (int)value; }
		}

		public bool HasRaws
		{
			get
			{
				bool hasRaws = false;
				if (InputPhotos != null && InputPhotos.Length > 0)
				{
					foreach (PhotoImage p in InputPhotos)
					{
						if (p.IsRaw) hasRaws = true;
					}
				}
				return hasRaws;
			}
		}

		public object this[string key]
		{
			// All keyed access goes straight to settings.
			get { return settings[key]; }
			set { settings[key] = value; }
		}

		public bool AllowDifferentSize
		{
			get { return settings.AllowDifferentSize; }
			set { settings.AllowDifferentSize = value; }
		}

		public bool AlignImages
		{
			// False when settings is null or there are fewer than two photos.
			get { return settings != null && settings.AlignImages && NbImages > 1; }
			set { settings.AlignImages = value; }
		}

		public EAlignmentType AlignmentType
		{
			get { return settings.AlignmentType; }
			set { settings.AlignmentType = value; }
		}

		public float AligmentMaxShiftProportion
		{
			get { return settings.AlignmentMaxShiftProportion; }
			set { settings.AlignmentMaxShiftProportion = value; }
		}

		public bool AlignmentCrop
		{
			get { return settings.AlignmentCrop; }
			set { settings.AlignmentCrop = value; }
		}

		protected int ImageLoadSteps
		{
			// 20 steps per photo, matching the increments in LoadImages.
			get { return NbImages * 20; }
		}

		protected int DenoiseSteps
		{
			// 100 steps per photo to denoise, and 0 when denoising happens after processing.
			get { return (ReduceNoise == ENoiseReductionType.NewPostProcessing ? 0 : GetNumberOfImagesToDenoise() * 100); }
		}

		protected int AlignSteps
		{
			// Half of 100 per photo with integer division: 250 for 5 photos and 150 for 3; 0 once
			// the images count as aligned.
			get { return (AlignImages && !m_imagesAligned) ? (100 * NbImages) / 2 : 0; }
		}


		/// <summary>
		/// Returns the file suffix, that is appended to the output file name based on registry preferences.
		/// </summary>
		public virtual string FileSuffix
		{
			get
			{
				// Empty unless the registry enables a suffix; then either the subclass's default
				// suffix or the custom one.
				if (RegistryAccess.PhotoNamingAppendSuffix)
				{
					if (RegistryAccess.PhotoNamingSuffixType == EDefaultNameSuffixType.Default)
						return DefaultFileSuffix;
					else
						return RegistryAccess.PhotoNamingCustomSuffix;
				}
				else
				{
					return String.Empty;
				}
			}
		}

		/// <summary>
		/// File Suffix set in each imaging operation depending on the type of file to generate
		/// </summary>
		protected virtual string DefaultFileSuffix
		{
			get { return String.Empty; }
		}

		/// <summary>
		/// Gets the process duration.
		/// </summary>
		/// <value>The process duration.</value>
		public TimeSpan ProcessDuration
		{
			get
			{
				// m_endTime is set only when ExecuteProcess finishes without an exception.
				return m_endTime - m_startTime;
			}
		}

		/// <summary>
		/// Get the hashtable containing the properties of the photo processor
		/// </summary>
		public Hashtable Properties
		{
			get
			{
				// Returns a copy, so changes to the returned table do not reach settings.
				Hashtable res = new Hashtable();
				foreach (DictionaryEntry de in settings)
				{
					res.Add(de.Key, de.Value);
				}

				return res;
			}
			set 
			{
				// Null is ignored; each entry is written through the indexer, so keys must be
				// strings.
				if (value != null)
				{
					foreach (DictionaryEntry de in value)
					{

						this[(string)de.Key] = de.Value;
					}
				}
			}
		}

		public bool DisposeInput
		{
			get { return m_bDisposeInput; }
			set 
			{
				m_bDisposeInput = value;
			}
		}

		/// <summary>
		/// if dispose output and dispose inputs are true, then the memory allocated by the global buffers will be released
		/// </summary>
		public bool DisposeOutput
		{
			get { return m_disposeOutput; }
			set 
			{
				m_disposeOutput = value;
			}
		}

		public bool DisposeBufferOnDisk
		{
			get { return m_bDisposeBufferOnDisk; }
			set { m_bDisposeBufferOnDisk = value; }
		}

		/// <summary>
		/// last exception that occured within the process
		/// </summary>
		public Exception LastException
		{
			get { return m_lastException; }
			set { m_lastException = value; }
		}

		/// <summary>
		/// Gets or sets the ICC Profile buffer
		/// </summary>
		public byte[] ProfileBuffer
		{
			get
			{
				return profileBuffer;
			}
			set
			{
				profileBuffer = value;
			}
		}

		/// <summary>
		/// Gets the memory needed for the process
		/// </summary>
		public virtual int MemoryNeeded
		{
			get
			{
				// Estimate in millions of bytes: per pixel 15 + (bytes per pixel + 2) per photo +
				// 4. For 4000x3000, spp 3, 16 bits and 3 photos: 12,000,000 x 43 = 516,000,000,
				// returned as 516.
				long PixSize = spp * (bpsIn >> 3);
				MiscUtils.TraceMsg("pixSize={0}, w={1}, h={2}, nbi={3}", PixSize, w, h, NbImages);
				long memNeeded = (long)w * (long)h * (long)(15 + (PixSize + 2) * NbImages + 4);
				MiscUtils.TraceMsg("memNeeded={0}", memNeeded);

				memNeeded /= 1000000L;
				MiscUtils.TraceMsg("realMemNeeded={0}", memNeeded);
				return (int)memNeeded;
			}
		}

		/// <summary>
		/// shorthand form of whether we need to downsample photos to 8 bits to create output. 
		/// Usually we wait until the very end to downsample photos to preserve quality and usefulness (ie colour correction), 
		/// but on some machines we need to do it earlier
		/// </summary>
		public virtual bool Downsize16To8
		{
			get {
				// True only for 16-bit input with more than 120,000,000 pixels over all photos,
				// and then either on a 32-bit platform or when aligning and w * h * NbImages * 6
				// exceeds 2,147,483,648. For 6000x4000 with 6 photos (144,000,000 pixels) it is
				// true on 32 bits and false on 64 bits, since 864,000,000 stays below the limit.
				return bpsIn == 16 && (long)w * (long)h * NbImages > 120000000L && //if it's a large image with many images
					(!RegistryAccess.IsPlatform64Bits || //and we are on a 32 bits use it by default to avoid overflows
					(long)w * (long)h * NbImages * 3L * 2L > 2147483648L && AlignImages);
			}
		}

		/// <summary>
		/// whether to denoise and try to preserve sharpness
		/// </summary>
		public virtual ENoiseReductionType ReduceNoise
		{
			// In the base class no noise reduction is reported and assignments are ignored.
			get { return ENoiseReductionType.DoNoNoiseReduction; }
			set { }
		}

		/// <summary>
		/// [1-100] 100 being maximum noise reduction
		/// </summary>
		public virtual int NoiseReductionStrength
		{
			// The base class reports full strength and ignores assignments.
			get { return 100; }
			set { }
		}
		/// <summary>
		/// whether to make an attempt to reduce the colour fringing present on high contrast borders
		/// </summary>
		public virtual bool ReduceChromaticAberrations
		{
			get { return false; }
			set { }
		}

		/// <summary>
		/// use this if the colour values for the output buffer must be treated as BGR instead of RGB. 
		/// done as a post-processing step
		/// </summary>
		public virtual bool ProcessBGR2RGB
		{
			get { return false; }
			set { }
		}

		/// <summary>
		/// Set to true by the constructor.
		/// </summary>
		public bool ApplyWatermark { get => m_bApplyWatermark; set => m_bApplyWatermark = value; }

		/// <summary>
		/// If true, indicates that the process was by a plugin of Photoshop
		/// </summary>
		public bool CalledFromPSPlugin { get => m_bCalledFromPSPlugin; set => m_bCalledFromPSPlugin = value; }
		private bool m_bApplyWatermark;

		/// <summary>
		/// An image such as the preview was uploaded with processing and may not contain e.g. the right focus. In this case should use the gui to white balance
		/// </summary>
		public WhiteBalanceInfos WhiteBalancesToUse { get => m_whiteBalancesToUse; set => m_whiteBalancesToUse = value; }
		private WhiteBalanceInfos m_whiteBalancesToUse;
		private bool m_bCalledFromPSPlugin = false;
		#endregion
	}
}
