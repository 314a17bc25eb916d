using System;
using System.Collections.Generic;
using Quarevel.Misc;
using Quarevel.Utils;
using System.Text;
using Quarevel.Misc.Exceptions;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Diagnostics;


namespace AldeFen
{
	/// <remarks>Represents an Image for internal usage in Quarevel's applications
	/// <para>This class contains information on the image (fileName, width, height, SamplesPerPixel, etc... as well as the pixels themselves.</para>
	/// <para>Information on images (Orientation, Profile, exif &amp; Gps meta data as well as many other relevant information can be retrieved from the underlying protected "Info" property</para>
	/// </remarks>
	public class PhotoImage : IDisposable
	{
		public delegate bool BoolInvoker(EProductType productType);

		public static BoolInvoker UnregisteredVersion = new BoolInvoker(RegistrationController.UnregisteredVersion);

		private object refLock = new object();

		/// <summary>
		/// Every instance starts with one reference, held by its creator. Dispose releases the
		/// buffers only when the last reference is released.
		/// </summary>
		private int refCount = 1;

		/// <summary>
		/// PhotoImage constructor
		/// </summary>
		/// <param name="w">image width</param>
		/// <param name="h">image height</param>
		/// <param name="spp">image Sample Per Pixel</param>
		/// <param name="bps">image Bits Per Sample</param>
		/// <param name="format">image file format</param>
		/// <param name="type">type of image</param>
		public PhotoImage(int w, int h, int spp, int bps, EImageFormatType format, EPhotoImageType type)
		{
			this.w = w;
			this.h = h;
			this.spp = spp;
			this.bps = bps;
			this.imageFormat = format;
			this.pType = type;
		}

		/// <summary>
		/// Chaining PhotoImage constructor
		/// </summary>
		/// <param name="w">image width</param>
		/// <param name="h">image height</param>
		/// <param name="spp">image Sample Per Pixel</param>
		/// <param name="bps">image Bits Per Sample</param>
		public PhotoImage(int w, int h, int spp, int bps) : this(w, h, spp, bps, ((bps == 8) ? EImageFormatType.FileFormatJpg : EImageFormatType.FileFormatTiff), EPhotoImageType.PhotoImageTypeNone)
		{
		}

		/// <summary>
		/// PhotoImage constructor
		/// </summary>
		/// <param name="srcImage">Source Image (will get its width, height, sampleperpixel bitsPerSample, format and photo type</param>
		public PhotoImage(PhotoImage srcImage) : this(srcImage.Width, srcImage.Height, srcImage.SamplesPerPixel, srcImage.BitsPerSample, srcImage.ImageFormat, srcImage.PhotoType)
		{
		}

		/// <summary>
		/// This returns the same instance, not a copy. Every call must be matched by one extra
		/// Dispose, or the buffers are never freed.
		/// </summary>
		public PhotoImage GetNewRef()
		{
			lock (refLock)
			{
				++refCount;
				return this;
			}
		}

		/// <summary>
		/// retrieves the row stride of the image
		/// </summary>
		/// <remarks>
		/// <para>The "row Stride" is sometimes called row  pitch: it the the <b>aligned</b> size of a row in the image.
		/// A <b>row stride</b> is always multiple of 4 bytes.
		/// For instance, a 5-pixels-wide image that is an 24bit Image its <b>width = 5 x 3bytes = 15 bytes</b> but its <b>rowstride = 16 = 5x3+1 (next multiple of 4)</b>
		/// </para>
		/// <para>Row stride is calculated from w and SamplesPerPixel</para>
		/// </remarks>
		public int RowStride { get { return QuarevelLib.CalcRowStride(this.w, this.spp); } }

		/// <summary>
		/// retrieves the full size of the image buffer
		/// </summary>
		/// <remarks>
		/// <para><b>Size in bytes</b> of the image that is in memory</para>
		/// <para>This size is calculated from Width,Height,SampePerPixel and BytesPerPixel</para>
		/// </remarks>
		public long ImageStride { get { return ((long)Width * (long)Height * SamplesPerPixel * BytesPerPixel); } }

		public float RawColorScalingNoHL { get => rawColorScalingNoHL; set => rawColorScalingNoHL = value; }

		public int LensCorrectionIndex { get { return lensCorrectionIndex; } set { lensCorrectionIndex = value; } }

		/// <summary>
		/// retrieves or sets the width of the image
		/// </summary>
		public int Width { get { return w; } set { w = value; } }

		/// <summary>
		/// retrieves or sets the height of the image
		/// </summary>
		public int Height { get { return h; } set { h = value; } }

		/// <summary>
		/// retrieves the longest side of the image
		/// </summary>
		public int LongestSide { get { return Math.Max(w, h); } }

		/// <summary>
		/// retrieves or sets the Size of the image
		/// </summary>
		public Size Size { get { return new Size(w, h); } set { w = value.Width; h = value.Height; } }

		/// <summary>
		/// retrieves or sets the number of samples per pixel (normally 1 or 3 for non transparent images)
		/// This value is meaningful because for "simple" image we use "packed format" for displaying/saving (all values are packed) 
		/// whereas for processing we use a "planar format" (all red samples, followed by all greens followed by all blues)
		/// </summary>
		public int SamplesPerPixel { get { return spp; } set { spp = value; } }

		/// <summary>
		/// retrieves or sets the number of Bits Per Sample. <para>Value should be 8, 16 or 32 </para>
		/// </summary>
		public int BitsPerSample { get { return bps; } set { bps = value; } }

		/// <summary>
		/// retrieves or sets the number of Bits Per Sample in the file <para>Value should be 8 or 16 </para>
		/// </summary>
		public int BitsPerSampleForSave { get { return bpsSave; } set { bpsSave = value; } }

		/// <summary>
		/// Get the Bit depth from Sample per pixel and bits per sample
		/// </summary>
		public int PixelDepth { get { return BitsPerSample * SamplesPerPixel; } }

		/// <summary>
		/// retrieves or sets the length of the icc color profile if (image has one)
		/// </summary>
		public int ProfileLen { get { return profileLen; } set { profileLen = value; } }

		/// <summary>
		/// retrieves or sets the length of the Iptc buffer
		/// </summary>
		public int IptcLen { get { return iptcLen; } set { iptcLen = value; } }

		/// <summary>
		/// Retrieves or sets the color Space to which the image should be output
		/// </summary>
		public EColorProfile OutputColorSpace { get { return outputColorSpace; } set { outputColorSpace = value; } }

		/// <summary>
		/// Retrieves or sets the colorTemperature of the image
		/// </summary>
		public int ColorTemperature { get { return colorTemperature; } set { colorTemperature = value; } }

		/// <summary>
		/// Retrieves  or sets the number of IPTC keyword added to the image 
		/// </summary>
		public int KeywordAdded { get { return keywordAdded; } set { keywordAdded = value; } }

		/// <summary>
		/// retrieves the image DPI
		/// </summary>
		public int DPI { get { return dpi; } set { dpi = value; } }

		/// <summary>
		/// retrieves the image orientation (see Exif specs)
		/// </summary>
		public int Orientation { get { return orientation; } set { orientation = value; } }
		/// <summary>
		/// retrieves the image flip
		/// </summary>
		public int Flip { get { return flip; } set { flip = value; } }


		/// <summary>
		/// Retrieves the number of Bytes per Pixel (<b>BitsPerSample / 8</b>)
		/// </summary>
		public int BytesPerPixel { get { return bps / 8; } }

		/// <summary>
		/// Retrieves the number of Bytes per Row (<b>RowStride * BytesPerPixel</b>)
		/// </summary>
		public int BytesPerRow { get { return RowStride * BytesPerPixel; } }

		/// <summary>
		/// Retrieves or sets the type of the image
		/// </summary>
		/// <seealso cref="EPhotoImageType"/>
		public EPhotoImageType PhotoType { get { return pType; } set { pType = value; } }

		/// <summary>
		/// retrieves or sets the image file format
		/// </summary>
		public EImageFormatType ImageFormat { get { return imageFormat; } set { imageFormat = value; } }
		/// <summary>
		/// retrieves or sets the real image file format (for instance if the image was used for a global or flat image)
		/// </summary>
		public EImageFormatType RealFormat { get { return HasBuffer ? realType : ImageFormat; } set { realType = value; } }

		/// <summary>
		/// retrieves or sets the image file full path
		/// </summary>
		public string FileName { get { return photoFileName; } set { photoFileName = value; } }
		
		public string SourceImageFileForMetaData { get { return srcMetaFile; } set { srcMetaFile = value; } }
		/// <summary>
		/// retrieves the image file name (without path but with extension)
		/// </summary>
		public string ShortFileName { get { return FileUtils.GetFileOnly(photoFileName); } }
		/// <summary>
		/// retrieves the image file name (without path and without extension)
		/// </summary>
		public string ShortFileNameNoExt { get { return FileUtils.GetFileWithoutImageExt(photoFileName, false); } }
		/// <summary>
		/// retrieves the image file path (without file name)
		/// </summary>
		public string FilePath { get { return FileUtils.GetFilePath(photoFileName); } }

		/// <summary>
		/// Retrieves or sets the underlying image buffer. (will remove previous one if applicable)
		/// </summary>
		public PBuffer ImageBuffer { get { return bufImage; } set { if (HasBuffer) RemoveBuffer(); bufImage = value; } }
		/// <summary>
		/// retrieves or sets the Global buffer to which belongs this image
		/// </summary>
		public PBuffer GlobalImageBuffer { get { return globalBuffer; } set { globalBuffer = value; } }

		/// <summary>
		/// Retrieve or set the global index (used by UI for sorting)
		/// </summary>
		public int GlobalIndex { get { return globIndex; } set { globIndex = value; } }

		/// <summary>
		/// deep copies image buffer and returns it (used by plugin)
		/// </summary>
		/// <returns>a PBuffer</returns>
		public PBuffer GetImageBufferCopy()
		{
			if(bufImage != null)
				return Quarevel.Misc.MemoryManager.ClonePBuffer(bufImage);
			return null;
		}

		/// <summary>
		/// Retrieves or sets a bool telling if the image is a in "Flat format" <para>Flat format means that the various images are concatenated into a single stream (instead of being aligned)</para>
		/// </summary>
		public bool IsBufferFlat { get { return isBufferFlat; } set { isBufferFlat = value; } }

		/// <summary>
		/// Retrieves or sets the underlying BaseImage that was used to create this image
		/// </summary>
		public ImageInfo Info { get { return info; } set { info = value; } }

		/// <summary>
		/// Retrieves or sets the Exif buffer that was read from the image (if applicable)
		/// </summary>
		public int[] ExifBuffer { get { return exifBuffer; } set { exifBuffer = value; } }
		
		/// <summary>
		/// Retrieves or sets the Gps buffer that was read from the image (if applicable)
		/// </summary>
		public int[] GpsBuffer { get { return gpsBuffer; } set { gpsBuffer = value; } }

		/// <summary>
		/// Retrieves or sets the Icc profile that was read from the image (if applicable)
		/// </summary>
		public byte[] IccProfile { get { return iccProfile; } set { iccProfile = value; } }

		/// <summary>
		/// Retrieves or sets the Iptc Buffer that was read from the image (if applicable)
		/// </summary>
		public byte[] IptcBuffer { get { return iptcBuffer; } set { iptcBuffer = value; } }

		/// <summary>
		/// Retrieves or sets the tone mapping settings used for tone mappign this image
		/// </summary>
		public float[] ToneMappingSettings { get { return toneMappingSettings; } set { toneMappingSettings = value; } }

		/// <summary>
		/// retrieves or sets the pixel dimensions
		/// </summary>
		public float[] PixelDimensions
		{
			get
			{
				return new float[] { pixelMin, pixelMax, pixelAverage };
			}
			set
			{
				pixelMin = value[0];
				pixelMax = value[1];
				pixelAverage = value[2];
			}
		}

		public float PixelMin { get { return pixelMin; } set { pixelMin = value; } }
		public float PixelMax { get { return pixelMax; } set { pixelMax = value; } }
		public float PixelAverage { get { return pixelAverage; } set { pixelAverage = value; } }

		/// <summary>
		/// Retrieves a bool value telling if the image ha a buffer
		/// </summary>
		public bool HasBuffer { get { return (ImageBuffer != null); } } 

		/// <summary>
		/// Retrieves a bool value telling if the image is an HDR Image
		/// </summary>
		public bool IsHdr
		{
			get
			{
				return ((imageFormat == EImageFormatType.FileFormatTif32) ||
						(imageFormat == EImageFormatType.FileFormatExr) ||
						(imageFormat == EImageFormatType.FileFormatHdr) ||
						(imageFormat == EImageFormatType.FileFormatPsd32) ||
						(imageFormat == EImageFormatType.FileFormatDNG32));
			}
		}

		/// <summary>
		/// Retrieves a bool value telling if the image is a Tone Mappable Image (that is an 8, 16 or 32 bits image)
		/// </summary>
		public bool IsToneMappable { get { return ((BitsPerSample == 32) || (BitsPerSample == 16) || (BitsPerSample == 8)); } }


		/// <summary>
		/// Retrieves a bool value telling if the image is not an HDR Image
		/// </summary>
		public bool IsLdr { get { return !IsHdr; } }

		/// <summary>
		/// Retrieves a bool value telling if the image is a pseudo HDR (bps == 16 only here)Image
		/// </summary>
		public bool IsPseudoHdr { get { return (imageFormat == EImageFormatType.FileFormatRaw); } }
		/// <summary>
		/// Retrieves a bool value telling if the image is a pseudo RAW (bps == 16 only here)Image
		/// </summary>
		public bool IsRaw { get { return (imageFormat == EImageFormatType.FileFormatRaw); } }

		/// <summary>
		/// Retrieves a bool value telling if the image is a pure or "real" HDR Image (not pseudoHdr)
		/// </summary>
		public bool IsPureHdr { get { return (IsHdr && (!IsPseudoHdr)); } }

		/// <summary>
		/// Retrieves a bool value telling if the image is Vertical (h > w)
		/// </summary>
		public bool IsVertical { get { return Height > Width; } }
		/// <summary>
		/// Retrieves a bool value telling if the image is Horizontal (h &lt;= w)
		/// </summary>
		public bool IsHorizontal { get { return !IsVertical; } }

		/// <summary>
		/// Retrieves the aspect ratio (w/h)
		/// </summary>
		public float AspectRatio
		{
			get
			{
				if (Width > 0)
					return (float)Width / (float)Height;
				else
					return 0;
			}
		}

		/// <summary>
		/// Retrieves the inversed aspect ratio (h/w)
		/// </summary>
		public float InvertAspectRatio
		{
			get
			{
				float ratio = AspectRatio;
				if (ratio > 0)
					return 1 / ratio;
				else
					return 0;
			}
		}

		/// <summary>
		/// Used for Preview/qv purpose, this bool value tells the user "preview mode" to be used (for White Balance Dialog)
		/// This is used so as to know if we want to decompress/read using lower quality to speed up the processing
		/// </summary>
		public bool IsLowQualityRaw { get { return this.lowQuality; } set { this.lowQuality = value; } }

		/// <summary>
		/// Problem for RAW loading via LibRaw: we wanted an image loaded without gamma applies which is
		/// retrieved from LibRaw in sRGB (even though the theory says linear RGB as stated in the header
		/// Thus we discard the actual gramm applying when we hope to retrieve images with gamma=1
		/// Here we keep track of the action done so as to undo it prior to applying our acutal gamme (which is itself in SRGB)
		/// </summary>
		public bool LoadRAWWithoutGammaCorrection { get => loadRAWWithoutGammaCorrection; set => loadRAWWithoutGammaCorrection = value; }

		/// <summary>
		/// Retrieves a bool value telling if we want the "Raw HighLight recovery" to be activated or not
		/// </summary>
		public bool RAWHighlightRecovery
		{
			get
			{
				// For preview (image of WhiteBalance) we do not want to use HighLightRecovery
				// Note The GlobalIndex property is set from the imageControl object and is always >=0 for preview image (cf ImageControl.GetQvImage())
				return ((GlobalIndex < 0) && IsRaw);
			}
		}

		/// <summary>
		/// Retrieves the approximative median value of the image (calculated on the fly but no stored here)
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int ImageMedian
		{
			get
			{
				return InteropWrapper.GetImageMedian(1, w, h, RowStride, spp, bps, ImageBuffer)[0];
			}
		}

		/// <summary>
		/// Retrieves the number of Megapixel (w*h/1000000) of the image
		/// </summary>
		public int MegaPixels { get { return (int)(((long)Width * (long)Height) / 1000000L); } }

		/// <summary>
		/// Retrieves a bool value telling if the image is a "large file" (always false)
		/// </summary>
		public bool IsLargeFile { get { return false; } }


		/// <summary>
		/// retrieves the image doument type (8, 16 or 32 bits)
		/// </summary>
		public EHdrDocumentType DocumentType
		{
			get
			{
				// Any bit depth other than 32 or 16 is treated as 8-bit.
				return ((BitsPerSample == 32) ? EHdrDocumentType.EHdrTypeFloat : (BitsPerSample == 16) ? EHdrDocumentType.EHdrTypeExtended : EHdrDocumentType.EHdrTypeByte);
			}
		}

		/// <summary>
		/// retrieves the image histogram that of an hdr image (returns null if ldr image) 
		/// </summary>
		public int[] Histogram { get { return histogram; } }

		/// <summary>
		/// retrieves of sets  a bool value telling if 16 bit images should be loaded as 8 bit images
		/// </summary>
		public bool Load16As8
		{
			get { return load16As8; }
			set { load16As8 = value; }
		}

		/// <summary>
		/// retrieves of sets  a bool value telling if noise has been reduced in the image 
		/// </summary>
		public bool NoiseHasBeenReduced { get { return denoised; } }

		/// <summary>
		/// retrieves of sets  a bool value telling if CA reduction has been applied
		/// </summary>
		public bool CAReductionHasBeenApplied { get { return caReduced; } }

		/// <summary>
		/// retrieves of sets  a value that can be passed as "notifier" object to track the progress
		/// </summary>
		public ProgressNotifier NotifierForProgress
		{
			get { return progNotifier; }
			set { progNotifier = value; }
		}

		/// <summary>
		/// retrieves of sets the size in which we can and should load the image if possible (some RAW decoders allow for full decompression of a portion of the image)
		/// </summary>
		public Size BoundedSize
		{
			get { return boundedSize; }
			set { boundedSize = value; }
		}

		/// <summary>
		/// Retrieves/Sets the Tone Mapping Proccesing method from xmp info
		/// </summary>
		public int ProcessingMethod { get { return processingMethod; } set { processingMethod = value; } }


		/// <summary>
		/// Retrieves/Sets the detecter Xmp data from file
		/// </summary>
		public byte[] XmpData { get { return xmpData; } set { xmpData = value; } }

		/// <summary>
		/// Retrieves/Sets the detecter Xmp length of xmp data from file
		/// </summary>
		public int XmpLen { get { return xmpLen; } set { xmpLen = value; } }

		/// <summary>
		/// retrieves of sets  a value indicating the best matching lens if any
		/// </summary>
		public byte[] LensInfo { get {return lensInfo; } set { lensInfo = value; } }

		/// <summary>
		/// retrieves a String based on the lensInfo property
		/// </summary>
		public string LensInfoString { get { return MiscUtils.GetStringFromArrayOfChar8(lensInfo); } }

		/// <summary>
		/// retrieves of sets a value indicating that the RAW converted buffer will have accurate (>= image width) row stride  
		/// </summary>
		public bool RawConvertFillsRowStride
		{
			get { return fillRawsRowStride; }
			set { fillRawsRowStride = value; }
		}


		/// <summary>
		/// retrieves of sets the bool that indicates if this image was created from a PS plugin thereby getting far more restrictive watermarkings
		/// </summary>
		public bool CreatedFromPSPlugin { get => createdFromPSPlugin; set => createdFromPSPlugin = value; }

		/// <summary>
		/// retrieves an int array of the histogram value at percentiles
		/// </summary>
		public int[] PixelIntensityAtPerc { get { return pixelIntensityAtPerc; } }

		/// <summary>
		/// retrieves the dynamic range (bighest pixel value / median pixel value) - only meaningful for HDR images
		/// </summary>
		public float DynamicRange
		{
			get
			{
				if (histoInfo32 != null)
					return histoInfo32[9];
				else
				{
					// Without HDR histogram info, 0 is returned, so DynamicRangeInEV and
					// Percentile995th become 0 too.
					MiscUtils.TraceMsg("***ALERT couldn't retrieve DynamicRange because histInfo32 is null for {0} ", this);
					return 0;
				}

			}
		}

		/// <summary>
		/// retrieves the dynamic range expressed in stops - only meaningful for HDR images
		/// </summary>
		public int DynamicRangeInEV
		{
			get
			{
				// The stop count is log2 of the ratio, truncated. For example, a ratio of 1000
				// gives 9.
				if (DynamicRange > 0)
					return (int)(Math.Log(DynamicRange, 2));
				else
					return 0;
			}
		}

		/// <summary>
		/// retrieves the 0.02% (percentile) pixel value - only meaningful for HDR images
		/// </summary>
		public float Percentile02th
		{
			get
			{
				if (histoInfo32 != null)
					return histoInfo32[6];
				else
				{
					MiscUtils.TraceMsg("***ALERT couldn't retrieve Percentile 0.02th because histInfo32 is null for {0} ", this);
					return 0;
				}

			}
		}

		/// <summary>
		/// retrieves the 99.5% (percentile) pixel value - only meaningful for HDR images
		/// </summary>
		public float Percentile995th
		{
			get
			{
				// The 99.5% value is derived as the 0.02% value times the dynamic range ratio.
				return ((DynamicRange * Percentile02th));
			}
		}


		// image definition
		private bool lowQuality = false; // is set to true only when used for QV (and in this case we want a "low quality (faster) decompresion to speed up processing			
		private int w, h, spp, bps;
		private int profileLen;	// length of the profile embedded (if any)
		private int iptcLen;
		private int dpi; //dpi of image
		private int orientation;
		private int flip;

		private int bpsSave; // set to 8 for 16 bits images when a save resizing is needed


		private int keywordAdded = 0;

		// photo type contains attribute "normal" or "vignetting correcting" or ...
		// file format (tif, bmp, ...)  
		private EPhotoImageType pType;

		private int colorTemperature;
		private EColorProfile outputColorSpace;
		private EImageFormatType imageFormat, realType;

		// file source information
		private string photoFileName, srcMetaFile;


		// image buffer (allocated ptr)
		// Dispose the allocated buffer when image is disposed
		private PBuffer bufImage;

		private PBuffer globalBuffer;

		private int globIndex = -1;

		private bool isBufferFlat = false;

		// meta data of image file
		private ImageInfo info;

		private bool load16As8;
		private bool denoised;
		private bool caReduced;
		// a notifier that is notified of progress. Used for long processings
		private ProgressNotifier progNotifier;
		// Real Size to load for RAW images (partial decompression)
		private Size boundedSize = Size.Empty;
		// Tone mapping processing method
		private int processingMethod;
		// Xmp data
		private byte[] xmpData;
		private int xmpLen;
		// ImageLens used
		private byte[] lensInfo;

		private int lensCorrectionIndex = -1; // -1 means unset
		private int[] pixelIntensityAtPerc;
		private float[] rgbwCoords;
		private int[] exifBuffer;
		private int[] gpsBuffer;			// this is an int since its alignement should be 4
		private byte[] iccProfile;
		private byte[] iptcBuffer;

		private float[] toneMappingSettings;

		private float pixelMin, pixelMax, pixelAverage;
		private int[] histogram;
        private float rawColorScalingNoHL;
		private float[] histoInfo32;
		private float[] inToOutMatrix;

		private bool fillRawsRowStride = true;

		private bool loadRAWWithoutGammaCorrection;

		private bool createdFromPSPlugin;

		/// <summary>
		/// Image constructor (from a file)
		/// </summary>
		/// <param name="photoFileName">tthe file name (path included)</param>
		/// <param name="loadBuffer">loads the buffer now or later</param>
		public PhotoImage(string photoFileName, bool loadBuffer)
		{ 
			pType = EPhotoImageType.PhotoImageTypeNone;
			
			this.photoFileName = photoFileName;

			// init parameters
			MiscUtils.TraceMsg("About to load image {0}", this.photoFileName);

			SetFileInfo();
			MiscUtils.TraceMsg("Info looaded for {0}", this.photoFileName);
			if (loadBuffer)
				LoadBuffer();
			MiscUtils.TraceMsg("PhotoImage {0} loaded", this.photoFileName);
		}

		/// <summary>
		/// Chaining Image constructor (always load buffer, for load without buffer, use the constructor with 2 params
		/// </summary>
		/// <param name="photoFileName">the file name (path included)</param>
		public PhotoImage(string photoFileName) : this(photoFileName, true)
		{
		}

		/// <summary>
		/// creates a photo with external buffer. This is used when the shared memory isn't managed by the application.
		/// This occurs from an external program (like C# app sharing memory with CPP)
		/// </summary>
		/// <param name="w"></param>
		/// <param name="h"></param>
		/// <param name="spp"></param>
		/// <param name="bps"></param>
		/// <param name="rowStride"></param>
		/// <param name="mappingName"></param>
		/// <param name="iccProfileSize"></param>
		/// <param name="iccMappingName"></param>
		/// <returns></returns>
		public static PhotoImage CreateFromSharedMemory(int w, int h, int spp, int bps, int rowStride, string mappingName, int iccProfileSize, string iccMappingName)
		{
			// rowStride here is counted in samples, not bytes. For example, rowStride 3000, h 100
			// and bps 16 give 3000 * 100 * 2 = 600000 bytes.
			long dataSize = (long)rowStride * h * (bps >> 3);
			var photoImage = new PhotoImage(w, h, spp, bps, EImageFormatType.FileFormatNone, EPhotoImageType.PhotoImageTypeNone);

			if (bps == 32)
			{
				// For 32-bit data the image uses the mapped shared memory directly as its buffer,
				// with no copy. The histogram and pixel dimensions are therefore computed from the
				// external memory.
				photoImage.ImageBuffer = PBuffer.MakeExternalBuffer(dataSize, mappingName);
				// The format must be set before the two calls below, because they derive values
				// that are only meaningful for HDR images.
				photoImage.ImageFormat = EImageFormatType.FileFormatHdr;// will use to retrieve histo + pixel dims values below
				photoImage.SetHdrPixelDimensions();
				photoImage.SetHdrHistogram();
			}
			else
			{
				var quarevelBuffer = MemoryManager.AllocMem((long)(h * photoImage.RowStride * (bps >> 3)));
				// The mapping view is released as soon as the rows are copied. From then on the
				// image owns only the buffer allocated here, which uses its own aligned row
				// stride.
				using (var normalizedBuffer = PBuffer.MakeExternalBuffer(dataSize, mappingName))
					InteropPM.copyAndConvertImageRows(w, h, rowStride, photoImage.RowStride, spp, bps, 0, normalizedBuffer, quarevelBuffer);

				photoImage.ImageBuffer = quarevelBuffer;
			}


			// The ICC profile is optional. A null mapping name leaves the profile empty and
			// ProfileLen unchanged.
			if (iccMappingName != null)
			{
				using (var iccProfileBuffer = PBuffer.MakeExternalBuffer((long)iccProfileSize, iccMappingName))
				{
					photoImage.iccProfile = iccProfileBuffer.GetByteArray();
					photoImage.profileLen = photoImage.iccProfile.Length;
				}
			}
			return photoImage;
		}

		/// <summary>
		/// Loads the image Buffer
		/// </summary>
		/// <param name="isBatch">used only by raw file when we want to load the image in an image container in order to load more than one image if memory allows for it.</param>
		public void LoadBuffer(bool isBatch, int nbImages)
		{
			// The memory address space is cleared before every load, whichever format is read.
			MemoryManager.ClearMemAddressSpace();
			isBufferFlat = isBatch;
			// RealFormat reports realType only while a buffer exists, so it is recorded here
			// before the format-specific import runs.
			realType = this.imageFormat;
			MiscUtils.TraceMsg("About to load buff w={0}, h={1}, spp={2} bps={3}", Width, Height, SamplesPerPixel, BitsPerSample);
			switch (imageFormat)
			{
				case EImageFormatType.FileFormatBmp:
					ImportFromBmp(isBatch);
					break;
				case EImageFormatType.FileFormatExr:
					ImportFromExr();
					break;
				case EImageFormatType.FileFormatHdr:
					ImportFromHdr();
					break;
				case EImageFormatType.FileFormatJpg:
					ImportFromJpeg(isBatch);
					break;
				case EImageFormatType.FileFormatPsd16:
				case EImageFormatType.FileFormatPsd32:
					ImportFromPsd(isBatch);
					break;
				case EImageFormatType.FileFormatDNG32:
				case EImageFormatType.FileFormatRaw:
					ImportFromRaw(isBatch);
					break;
				case EImageFormatType.FileFormatTiff:
					ImportFromTiff(isBatch);
					break;
				case EImageFormatType.FileFormatTif32:
					// be default: deal with "Quarevel RGBe 32 bits" or with generic 32 bits
					ImportFromTif32();
					break;
			}
		}

		/// <summary>
		/// Loads the image Buffer 
		/// </summary>
		public void LoadBuffer(bool isBatch)
		{
			LoadBuffer(isBatch, 1);
		}
        /// <summary>
		/// Loads the image Buffer (used for the flat image that is the unique buffer - this buffer is reused when reading the images one after the other if ram memory allows for it
		/// </summary>
		public void LoadBuffer()
		{
			LoadBuffer(false); // not batch
		}

		#region Get/Load Stride/Size/Buffer information
		/// <summary>
		/// gets the size of the data.
		/// </summary>
		/// <param name="isBatch">if true, returns the size for all images, false for a unique image</param>
		/// <returns>retrieve the buffer size</returns>
		public long GetImageBufferSize(bool isBatch)
		{
			return QuarevelLib.GetImageBufferSize(isBatch, Width, h, RowStride, SamplesPerPixel, BytesPerPixel);
		}
		/// <summary>
		/// gets the size of the data
		/// </summary>
		/// <returns>retrieve the buffer size</returns>
		public long GetImageBufferSize()
		{
			return GetImageBufferSize(true);
		}


		/// <summary>
		/// get the bounded buffer size = size to load for some RAW images (partial decompressin)
		/// </summary>
		/// <param name="isBatch">if true, returns the size for all images, false for a unique image</param>
		/// <returns>retrieve the bounded buffer size</returns>
		public long GetBoundedImageBufferSize(bool isBatch)
		{
			return QuarevelLib.GetImageBufferSize(isBatch, boundedSize != Size.Empty ? boundedSize.Width : Width, boundedSize != Size.Empty ? boundedSize.Height : Height, RowStride, SamplesPerPixel, BytesPerPixel);
		}

		/// <summary>
		/// get the bounded buffer size = size to load for some RAW images (partial decompressin)
		/// </summary>
		/// <returns>retrieve the bounded buffer size</returns>
		public long GetBoundedImageBufferSize()
		{
			return GetBoundedImageBufferSize(true);
		}
		#endregion

		#region Various Import Functions

		/// <summary>
		/// Read the image from file (jpeg is SWMR: must be protected)
		/// </summary>
		private void ImportFromJpeg(bool isBatch)
		{
			if (GlobalIndex >= 0)
			{
				// Each image sits at a fixed slot in the shared global buffer. For example, index
				// 2 with a 12000000-byte bounded image size starts at byte 24000000.
				long offset = GlobalIndex * GetBoundedImageBufferSize(isBatch);
				InteropWrapper.ReadJpegFile(isBatch, photoFileName, w, h, RowStride, spp, GlobalImageBuffer, offset);
			}
			else
			{
				// When an image owns its buffer, the old buffer is freed first so that two
				// full-size buffers are never held at once.
				if (HasBuffer)
					RemoveBuffer();
				// contains the bitmap loaded from the picture file
				bufImage = InteropWrapper.ReadJpegFile(isBatch, photoFileName, w, h, RowStride, spp);

				// Since loading rotates the image, we rotate back the image right away
				// We shouldn't do that... yet it would imply modifying Quarevel5 (the "host" program)
				var mustFlip = ((flip == 6) || (flip == 5));
				if (mustFlip)
				{
					ImageBuffer = InteropWrapper.GetRotatedLdr(this, (flip == 5) ? 270 : 90);
					this.Size = new Size(Height, Width);
				}


				// Grey JPEGs are expanded to three channels. The rest of the pipeline is given 3
				// samples per pixel for them.
				if ((bufImage != null) && (spp == 1))
				{
					// Non raw DNG from 3dsMax/Maya/Photoshop cannot be loaded due
					// to a bug in Quarevel.dll(actually due to 64 bit limitation
					// while calculating the new row stride for the new three channel image
					// Update: all originals rows and new rows are aligned with padding bytes
					int origStride = QuarevelLib.CalcRowStride(Width, spp);
					// The target row length uses the file's own sample count, while origStride
					// uses the current spp.
					int newRowLen = Width * info.SamplesPerPixel;
					PBuffer v;
					// The padded rows are repacked only when padding exists. For a width that is
					// already a multiple of 4, the buffer is used as is.
					if (newRowLen != origStride)
					{
						// Realign source buffer copy from 1 channel origRowStride to 1 channel size rows
						v = MemoryManager.AllocMem((long)newRowLen * h);
						InteropPM.copyAndConvertImageRows(w, h, origStride, newRowLen, spp, 8, 0, bufImage, v);
						ImageBuffer = v;
					}
					// Buffer is now in single channel + padding format - convert to 3 channel + NO padding
					int stride3 = Width * 3;
					PBuffer cv = MemoryManager.AllocOptimal((long)stride3 * Height);

					InteropPM.CropAndMoveImage(bufImage, cv, w, h, Width, Height, 0, 0, BitsPerSample, BitsPerSample, SamplesPerPixel, 3);
					// spp must become 3 before the alignment step below, because origStride and
					// alignedStride are both computed from it.
					SamplesPerPixel = 3;
					ImageBuffer = cv;
					// Finally make sure stride is aligned on 32 bit (new source image have no padding)
					origStride = Width * spp;
					int alignedStride = QuarevelLib.CalcRowStride(Width, spp);
					// The row stride is rounded up to the next multiple of 4. For example, 5
					// pixels * 3 = 15 bytes become 16, so one padding byte is added per row.
					if (alignedStride != origStride)
					{
						v = MemoryManager.AllocMem((long)alignedStride * h);
						InteropPM.copyAndConvertImageRows(w, h, origStride, alignedStride, spp, 8, 0, bufImage, v);
						ImageBuffer = v;
					}
				}
			}
		}

		/// <summary>
		/// Read the image from file (tif is SWMR: must be protected)
		/// </summary>
		private void ImportFromTiff(bool isBatch)
		{
			// always correct for Cmyk only used by mac for Tif and Psd
			if ((spp == 4) || (spp == 2))
				spp--;

			if (GlobalIndex >= 0)
			{
				long offset = GlobalIndex * GetBoundedImageBufferSize(isBatch);
				// When 16-bit data is loaded as 8-bit, each slot in the global buffer is half the
				// bounded 16-bit size, so the offset is halved too.
				if (Load16As8) offset /= 2;
				InteropWrapper.ReadTiffFile(isBatch, FileName, w, h, RowStride, spp, BytesPerPixel, GlobalImageBuffer, offset);
			}
			else
			{
				if (HasBuffer)
					RemoveBuffer();

				bufImage = InteropWrapper.ReadTiffFile(isBatch, FileName, w, h, RowStride, spp, BytesPerPixel);
			}

			// The 16-to-8 reduction runs after the read, whichever buffer was the target.
			if (Load16As8)
				ReduceBitDepth(isBatch, 8);
		}

		/// <summary>
		/// Read the image from file (psd is SWMR: must be protected)
		/// </summary>
		private void ImportFromPsd(bool isBatch)
		{
			// CMYK images are read as 3 SPP (read needs rectifying!!
			if ((spp == 4) || (spp == 2))
				spp--;

			if (GlobalIndex >= 0)
			{
				long offset = GlobalIndex * GetBoundedImageBufferSize(isBatch);
				if (Load16As8) offset /= 2;
				// The reader receives isBatch and its negation as separate flags.
				InteropWrapper.ReadPsdFile(isBatch, !isBatch, photoFileName, info, RowStride, GlobalImageBuffer, offset);
			}
			else
			{
				if (HasBuffer)
					RemoveBuffer();
				bufImage = InteropWrapper.ReadPsdFile(isBatch, !isBatch, photoFileName, info, RowStride);
			}

			// PSD16 only needs the optional bit reduction. PSD32 is HDR and needs pixel dimensions
			// and a histogram for DynamicRange and the percentiles.
			if (imageFormat == EImageFormatType.FileFormatPsd16)
			{
				// 8 bit image that was requested as 16 bits
				if (Load16As8)
					ReduceBitDepth(isBatch, 8);
			}
			else
			{
				SetHdrPixelDimensions();
				SetHdrHistogram();
			}
		}

		/// <summary>
		/// Read the image from a bmp file (no longer supported)
		/// </summary>
		private void ImportFromBmp(bool isBatch)
		{
			throw new NotImplementedException("Loading from BMP is no longer supported");
		}

		/// <summary>
		/// Read the image from file (hdr file doesn't contain path  so working directory is changed before opening file)
		/// </summary>
		private void ImportFromHdr()
		{
			if (HasBuffer)
				RemoveBuffer();
			ImageBuffer = InteropWrapper.GetHdrImage(FileName, w, this.Height);

			// The pixel dimensions must be set before the histogram, which is built using
			// PixelDimensions.
			this.SetHdrPixelDimensions();
			this.SetHdrHistogram();


			inToOutMatrix = new float[10];
			int ret;
			float[] identityMatrix = new  float[10];
			// The conversion matrix is built only when the file carried chromaticity coordinates
			// with a positive first value.
			if ((rgbwCoords != null) && (rgbwCoords[0] > 0))
			{
				ret = InteropPM.GetRgbwToMatrix(rgbwCoords, identityMatrix);
				if (ret > 0)
					ret = InteropPM.GetInToOutMatrix(identityMatrix, inToOutMatrix);
			}
			// Element 0 is cleared after any computation, so the matrix is never treated as
			// identity.
			inToOutMatrix[0] = 0; // not identity
		}

		/// <summary>
		/// Read the image from file (exr is SWMR: must be protected)
		/// </summary>
		private void ImportFromExr()
		{
			if (HasBuffer)
				RemoveBuffer();
			bufImage = MemoryManager.AllocOptimal((long)this.Width * this.Height * 4);
			this.PixelDimensions = InteropWrapper.GetExrPixelDimensionsAndBuffer(FileName, ImageBuffer);
			this.SetHdrHistogram();
		}

		/// <summary>
		/// Read the image from file (tif32 is SWMR: must be protected)
		/// </summary>
		private void ImportFromTif32()
		{
			if (HasBuffer)
				RemoveBuffer();
			int err;
			var pixelMin = new float[1];
			var pixelMax = new float[1];
			var pixelAverage = new float[1];
			PBuffer buffer = null;
			var tifInfo = new int[20];
			// The TIFF header info is read before the allocation and is passed unchanged to the
			// conversion.
			InteropPM.GetTiffInfoMac(FileName, tifInfo);
			try
			{
				// Four bytes per pixel are used, matching the RGBE-style buffer the conversion
				// fills. For example, 1000x500 gives 2000000 bytes.
				buffer = MemoryManager.AllocOptimal(Width * Height * 4);
				err = InteropPM.FloatingPointTiff2Rgbe(FileName, tifInfo, pixelMin, pixelMax, pixelAverage, buffer);
				if (err < 0)
					throw new CantOpenHdrException(err, CantOpenHdrException.ExceptionLocation.ExceptionLocationInvalidFormat);
			}
			catch (Exception)
			{
				if (buffer != null)
					buffer.Dispose();
				throw;
			}
			// Assign HDR buffer from min, max, avg arguments
			ImageBuffer = buffer;
			PixelMin = pixelMin[0];
			PixelMax = pixelMax[0];
			PixelAverage = pixelAverage[0];
			SetHdrHistogram();
		}

		#endregion

		/// <summary>
		/// Retrieves a RAW image buffer
		/// </summary>
		/// <param name="isBatch">Retrieves all image or only a single image</param>
		/// <param name="conversionType">the type of conversion: debayer Linear, AHD ...</param>
		/// <param name="outColorSpace">the color space to which we want to convert the raw image</param>
		/// <param name="colorTemperature">the color temperature to use</param>
		/// <returns>A PBuffer with a gamma 2.2 raw buffer</returns>
		public PBuffer GetRawBuffer(bool isBatch, int conversionType, int outColorSpace, int colorTemperature)
		{
			DateTime allstart = DateTime.Now;
			PBuffer buf = null;
			try
			{
				// Compute offset
				long offset;
				if (GlobalIndex >= 0)
				{
					offset = GlobalIndex * GetBoundedImageBufferSize(true);
					if (Load16As8) offset /= 2;
					MiscUtils.TraceMsg("<*<*<*<*<*Raw Start Offset is: {0} ({1})>*>*>*>*>*", offset, GlobalIndex);
					// In global mode the converter writes straight into the shared buffer, and buf
					// stays null. The caller then receives null and must read from
					// GlobalImageBuffer.
					InteropWrapper.RawConvert(FileName, conversionType, RAWHighlightRecovery, outColorSpace, colorTemperature, info.InfoBuffer, 0 , !isBatch, true, GlobalImageBuffer, offset);
				}
				else
				{
					// Room is made for the larger of the resolution-based and pixel-based sizes,
					// at 4 samples of 2 bytes. For example, 6000x4000 needs 192000000 bytes.
					long outBufSize = Math.Max(((long)info.XResolution * info.YResolution * 4 * 2), ((long)info.Width * info.Height * 4 * 2));
					buf = MemoryManager.AllocOptimal(outBufSize);

					int[] convInfo = new int[info.InfoBuffer.Length];
					Array.Copy(info.InfoBuffer, convInfo, convInfo.Length);
					// Entries 6 to 8 are zeroed on a copy, so the converter ignores earlier
					// orientation and flip data while info keeps the original values.
					convInfo[6] = convInfo[7] = convInfo[8] = 0;

					InteropWrapper.RawConvert(FileName, conversionType, RAWHighlightRecovery, outColorSpace, colorTemperature, convInfo, 0 , !isBatch, !LoadRAWWithoutGammaCorrection, buf, 0L);
					// Reset Actual Width/Height since GetRawBuffer can change W/H
					// without modifying calling PhotoImage width/height
					var convInfoObj = new ImageInfo(convInfo, 0, EImageFormatType.FileFormatRaw, rgbwCoords);
					info.RawColorScalingNoHL = convInfoObj.RawColorScalingNoHL;
					info.Width = convInfoObj.Width;
					info.Height = convInfoObj.Height;
				}
				// Width and Height follow info in both branches. Any rotation must therefore
				// happen after this call.
				Width = info.Width;
				Height = info.Height;
				RawColorScalingNoHL = info.RawColorScalingNoHL;

				MiscUtils.TraceMsg("Raw conversion took: {0}", (DateTime.Now - allstart).TotalMilliseconds);

				// convert to 8 bit if what the user prefers
				if (Load16As8 == true)
				{
					if (GlobalIndex >= 0)
						ReduceBitDepth(true, 8);
					else
					{
						// The pixels are still in buf, not in ImageBuffer.
						InteropPM.from16to8(Width, Height, SamplesPerPixel, Width * SamplesPerPixel * 2, buf, 0L);
						bps = 8;
					}
				}
				// Enforce buffer/stride size when converting a full size high rez RAW or a global buffer
				if ((imageFormat == EImageFormatType.FileFormatRaw) && (GlobalIndex < 0)
					&& (RawConvertFillsRowStride == true) && ((Width % 4) != 0))
					QuarevelLib.FillRowStride(Width, Height, SamplesPerPixel, bps, Width * SamplesPerPixel, RowStride, buf);
				return buf;
			}
			catch (Exception)
			{
				// A buffer allocated here is freed on any failure, so a failed conversion holds no
				// memory.
				if (buf != null)
					buf.Dispose();
				throw;
			}
		}
		/// <summary>
		///  Retrieves a RAW image buffer (backward compatibility: color temp and outcolor space should be set in dataObject)
		/// </summary>
		/// <param name="isBatch"></param>
		/// <param name="conversionType"></param>
		/// <returns></returns>
		public PBuffer GetRawBuffer(bool isBatch, int conversionType)
		{
			return this.GetRawBuffer(isBatch, conversionType, (int)this.OutputColorSpace, this.ColorTemperature);
		}

		/// <summary>
		/// Retrieves a RAW image buffer (backward compatibility: qualkiry settings and color temp and outcolor space should be set in dataObject)
		/// </summary>
		/// <param name="isBatch"></param>
		/// <returns></returns>
		public PBuffer GetRawBuffer(bool isBatch)
		{
			// Demosaicing quality is set active from PhotoImageCtrl
			EDemosaicingQuality conversionType = this.IsLowQualityRaw ? EDemosaicingQuality.LinearDemosaicing : RegistryAccess.DemosaicingQuality;
			return this.GetRawBuffer(isBatch, (int)conversionType);
		}

		public void SetDefaultColorProfile()
		{
			MiscUtils.TraceMsg("*PFN* In SetDefaultColorProfile");

			// If batch conversion DNG/RAW set in option dialog we nerdely load another profile here
			// since RAW Converter doesn't know option dialog settings -> they're in registry!
			byte[] profileBuffer = QuarevelLib.GetColorProfileBuffer(RegistryAccess.DefaultColorProfile);
			if ((profileBuffer != null) && (profileBuffer.Length > 0))
			{
				this.IccProfile = profileBuffer;
				this.ProfileLen = profileBuffer.Length;
				MiscUtils.TraceMsg("*PFN* Loaded Profile:\n{0}", MiscUtils.DumpArray(this.IccProfile));
			}
			MiscUtils.TraceMsg("*PFN* Out of SetDefaultColorProfile");
		}

        /// <summary>
        /// This value is stored only and is not read by this class.
        /// </summary>
        public int RotateByAngleAfterLoading { get; set; }
        
		/// <summary>
		/// ImportFromRaw is SWMR and protected, supports tif/cr2 dng/cr2/etc...
		/// </summary>
		private void ImportFromRaw(bool isBatch)
		{
			try
			{
				// A default white balance of -2 selects the custom temperature. Any other value is
				// used as the temperature itself.
				ColorTemperature = (RegistryAccess.DefaultWhiteBalance == -2) ?
										RegistryAccess.DefaultWhiteBalanceCustomTemperature : RegistryAccess.DefaultWhiteBalance;
				OutputColorSpace = RegistryAccess.DefaultColorProfile;
				EDemosaicingQuality conversionType = IsLowQualityRaw ? EDemosaicingQuality.LinearDemosaicing : RegistryAccess.DemosaicingQuality;
				int rawType = (int)conversionType;
				MiscUtils.TraceMsg("Before gcpb");

				// Since we have by default sRGB for DNGs we need to set global/default profiles
				// since loaded DNGs keep embedded profile which is usually NOT what we want
				if (info != null)
					SetDefaultColorProfile();

				// The flip is captured before info is reloaded, so the later rotation uses the
				// value read at construction.
				int actualFlip = Flip;
				bool flipped45 = (actualFlip == 5) || (actualFlip == 6);
				MiscUtils.TraceMsg("Before Get Raw Buff");

				info = QuarevelLib.GetImageFileInfo(FileName, ImageFormat);
				LensInfo = Info.ExifInfo.LensInfo;

				// Non raw DNGs read as 8 bits are loaded as 16 bits
				if ((imageFormat == EImageFormatType.FileFormatRaw) && info.IsNonRawDNG && LoadRAWWithoutGammaCorrection)
				{
					// An 8-bit non-raw DNG loaded without gamma is widened to 16 bits, both on the
					// image and in info, before conversion.
					if (info.BitsPerSample == 8)
						BitsPerSample = info.BitsPerSample = 16;
				}

				// This loads the RAW via Libraw into memory by demosaicing,applying ICC Profiles etc...
				ImageBuffer = GetRawBuffer(isBatch);

				if (flipped45)
				{
					// The rotation must follow GetRawBuffer, because that call resets Width and
					// Height from info.
					ImageBuffer = InteropWrapper.GetRotatedLdr(this, (actualFlip == 5) ? 270 : 90);
					Size = new Size(Height, Width);
				}

				if ((imageFormat == EImageFormatType.FileFormatRaw))
				{

					// CA and noise reduction work on gamma-encoded data. A linear buffer is lifted
					// to gamma 2.2 here and brought back by the inverse step below. The two
					// conditions must stay identical, or the data ends up with a different gamma.
					if (LoadRAWWithoutGammaCorrection && (RegistryAccess.RawCorrectCA || RegistryAccess.RawReduceNoise != ENoiseReductionType.None))
						// Apply gamma 2.2 prior to noise/CA removal
						InteropPM.adjustImageLevels(RegistryAccess.NumberOfProcessorsToUse, Width, Height, 
							                        SamplesPerPixel, 1 /*mt*/, 1/*simd*/, RowStride, RowStride, BitsPerSample, BitsPerSample, 
							                        1 /*gamma*/, 0 /*blackpoint=0%)*/, 100 /*whitepoint=100%)*/, 2.2f /*outgamma*/, 100 /*opacity=100%)*/, ImageBuffer, ImageBuffer);

					if (RegistryAccess.RawCorrectCA)
					{
						if (progNotifier != null)
							progNotifier.SetProgress(LocalText.TextTxtReduceCA, 0, 1);
						// 16 is passed whatever the current BitsPerSample is.
						this.ReduceCA(16);
					}
					if (RegistryAccess.RawReduceNoise != ENoiseReductionType.None)
					{
						if (progNotifier != null)
							progNotifier.SetProgress(LocalText.TextTxtReduceNoise, 0, 1);
						ReduceNoise2(RegistryAccess.RawReduceNoiseStrenth / 100f);
					}

					// Un-gamma after noise/CA removal
					if (LoadRAWWithoutGammaCorrection == true &&
						(RegistryAccess.RawCorrectCA || RegistryAccess.RawReduceNoise != ENoiseReductionType.None))
						InteropPM.adjustImageLevels(RegistryAccess.NumberOfProcessorsToUse, Width, 
							                        Height, SamplesPerPixel, 1 /*mt*/, 1/*simd*/, RowStride, 
							                        RowStride, BitsPerSample, BitsPerSample, 1 /*gamma*/, 
							                        0 /*blackpoint=0%)*/, 100 /*whitepoint=100%)*/, (1 / 2.2f) /*outgamma*/, 
							                        100 /*opacity=100%)*/, ImageBuffer, ImageBuffer);


					// The enhancement uses the colour scaling reported by the converter. It is
					// skipped for non-raw DNGs.
					if(!info.IsNonRawDNG)
						InteropWrapper.EnhanceRawConvertedImage(RegistryAccess.NumberOfProcessorsToUse, w, h, RowStride, BitsPerSample, RawColorScalingNoHL, 2.2f, ImageBuffer, 0L);

					// -1 means no lens was chosen, so no correction runs.
					if (LensCorrectionIndex != -1)
					{
						if (progNotifier != null)
							progNotifier.SetProgress(LocalText.TextTxtLensCorrection, 0, 1);
						LensCorrection(isBatch, LensCorrectionIndex);
					}
				}
				else if (imageFormat == EImageFormatType.FileFormatDNG32)
				{
					SetHdrPixelDimensions();
					SetHdrHistogram();

				}
			}
			catch (SystemException ex)
			{
				// Only SystemException is wrapped. Other exceptions, such as the library's own,
				// pass through unchanged.
				throw new CantOpenImageException(CantOpenImageException.ELoadingImageError.ELoadingError, ex);
			}
		}

		/// <summary>
		/// Gets a preview just above the size of the UI, in LQ and maximum 500x500 pixels (for speed and ram usage) without registering any watermak (for WB)
		/// </summary>
		/// <param name="fileName"></param>
		/// <returns></returns>
		public static PhotoImage GetLowQualityRaw(string fileName)
		{
			// The image is created without a buffer so that the low-quality flag is already set
			// when LoadBuffer picks the demosaicing method.
			var pi = new PhotoImage(fileName, false);
			pi.IsLowQualityRaw = true;
			pi.LoadBuffer();
			return pi;
		}

		/// <summary>
		/// Unflips the image buffer based on negative of the orientation flag
		/// </summary>
		public void UnFlip(int flipAngle)
		{
			DateTime allStart = DateTime.Now;
			// Only images inside the global buffer are rotated. For an image with its own buffer,
			// this method does nothing.
			if (GlobalIndex >= 0)
			{
				long offset = GlobalIndex * GetBoundedImageBufferSize(true);
				int bps = this.BitsPerSample;
				// The temporary buffer holds one unpadded image. For example, 100x50 pixels, 3
				// samples, 16 bits gives 30000 bytes.
				long bytesPerImage = (long)Width * Height * SamplesPerPixel * ((long)bps >> 3);
				// no alignment in temp buffer
				PBuffer tmp = MemoryManager.AllocMem(bytesPerImage, false);
				try
				{
					if (tmp != null)
					{
						int res = InteropPM.pm_rotate(flipAngle, Width, Height, SamplesPerPixel, bps, GlobalImageBuffer, offset, tmp, 0);
						// The result is copied back only if the rotation succeeded.
						if (res > 0)
						{
							InteropPM.CopyMem(tmp, 0, bytesPerImage, GlobalImageBuffer, offset);
						}
					}
					// The size is swapped even when the allocation or rotation failed.
					Size = new Size(Height, Width);
				}
				finally
				{
					MemoryManager.FreeMem(tmp);
				}
				MiscUtils.TraceMsg("Unflip took: {0}", (DateTime.Now - allStart));
			}
		}

		#region Load From Image Type functions

		/// <summary>
		/// An unknown type is reported as a bad file type error.
		/// </summary>
		private void ImportFromUnknown()
		{
			throw new UknownFileTypeException(LocalText.TextMsgErrBadFileType);
		}

		#endregion

		#region write to image type functions

		/// <summary>
		/// creates the array of ints that will be sent to PS plugins
		/// </summary>
		/// <returns></returns>
		private int[] GetSaveInfoBuffer()
		{
			// Buffer of int passed to dll to allocate/free memory 
			int[] infoBuffer = new int[72]; // all zeroed
			// Size in Pixel
			infoBuffer[0] = w;
			infoBuffer[1] = h;
			infoBuffer[2] = spp;   // Sample (or colors) per pixels
			infoBuffer[3] = bps;       // Bits par pixel
			// Forcing save color depth from 16 to 8 bits per sample
			if (bpsSave == 8)
				infoBuffer[3] = bpsSave;
			// Resolution:
			if (dpi < 72)
				dpi = 300;
			infoBuffer[4] = dpi;        // dpi
			infoBuffer[5] = dpi;
			// Profile
			infoBuffer[6] = this.ProfileLen;// The length of the ICC profile 
			infoBuffer[7] = 0;			// currently always zero
			// Entry 7 acts as a flag that forces 8-bit output when saving is set to 8 bits.
			if (bpsSave == 8)
				infoBuffer[7] = 1; //FORCE_8_BITS;
			infoBuffer[10] = orientation;		// Orientation of picture: This value is returned in the Exif info
			return infoBuffer;
		}
		#endregion

		#region private Utilities functions

		/// <summary>
		/// Retrieves the ToneMappingSettings for the image
		/// </summary>
		/// <returns></returns>
		private float[] GetToneMappingSettings()
		{
			if (this.ToneMappingSettings != null)
				return ToneMappingSettings;
			// When no settings are stored, 61 zeroed values are passed, so the writers always
			// receive an array.
			float[] tonemappingSettings = new float[61];
			return tonemappingSettings;
		}

		/// <summary>
		/// Adds a keyword to the Iptc buffer of the image
		/// </summary>
		/// <param name="strKeyword"></param>
		private void AddIptcKeyword(string strKeyword)
		{
			// Each keyword adds 5 bytes plus its characters, and an empty buffer needs 7 more for
			// the record header. For example, "HDR" into an empty buffer gives 0 + 5 + 3 + 7 = 15
			// bytes.
			int newIptcLen = IptcLen + 5 + strKeyword.Length;
			if (IptcLen == 0)
				newIptcLen += 7;
			byte[] newIptcBuffer = InteropWrapper.AddIptcKeyword(iptcBuffer, iptcLen, newIptcLen, strKeyword);
			// A null result leaves the buffer, its length and the added-keyword count unchanged.
			if (newIptcBuffer != null)
			{
				IptcBuffer = newIptcBuffer;
				IptcLen = newIptcLen;
				keywordAdded++;
			}
		}

		/// <summary>
		/// Retrieves a jpeg thumbnail of the image as an array of bytes
		/// </summary>
		/// <returns></returns>
		private byte[] WriteThumb()
		{
			Bitmap thumb = GetPreview(160, 160);
			MemoryStream ms = new MemoryStream(20000);
			thumb.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
			// Position, not the buffer capacity, gives the bytes actually written, because the
			// stream was pre-sized to 20000.
			long length = ms.Position;
			byte[] thumbData = new byte[length];
			ms.Position = 0;
			ms.Read(thumbData, 0, (int)length);
			return thumbData;
		}

		/// <summary>
		/// Writes a jpeg thumbnail of the image to disk
		/// </summary>
		/// <param name="thumbFileName"></param>
		private void WriteThumbToDisk(string thumbFileName)
		{
			Bitmap thumb = GetPreview(160, 160);
			thumb.Save(thumbFileName, System.Drawing.Imaging.ImageFormat.Jpeg);
			MiscUtils.TraceMsg("Written thumb file as: {0}", thumbFileName);
		}

		/// <summary>
		/// Retrieves the embedded thumbnail through exiftool
		/// </summary>
		/// <returns></returns>
		private PhotoImage GetThumbnailFromExiftool()
		{
			string exifToolPath = Path.Combine(RegistryAccess.MainApplicationPath, "exiftool.exe");
			string thumbFileName = Path.GetTempPath() + Guid.NewGuid().ToString() + ".jpg";
			PhotoImage thumbnail = null;
			if (InteropPM.readThumbnailIntoFile(FileName, thumbFileName, exifToolPath) >= 0)
			{
				thumbnail = new PhotoImage(thumbFileName);
				// The temporary JPEG is deleted right after it is loaded. This relies on the
				// constructor loading the pixels immediately.
				File.Delete(thumbFileName);
			}
			return thumbnail;
		}

		/// <summary>
		/// Copies the metadata of the source meta data file into the saved file
		/// </summary>
		/// <param name="removeWB"></param>
		/// <returns></returns>
		private bool WrapMetaData(bool removeWB)
		{
			if ((srcMetaFile != null) && File.Exists(srcMetaFile))
			{
				string softwareName = string.Format("{0} ({1}-bit)", LocalText.GetApplicationNameWithFullVersion(false), RegistryAccess.RunningPlatformBits);
				string exifToolPath = Path.Combine(RegistryAccess.MainApplicationPath, "exiftool.exe");
				string thumbFileName = Path.Combine(RegistryAccess.TemporaryDirectory, string.Format("{0}-thumb.{1}", ShortFileNameNoExt, QuarevelConstants.JpegDefaultExtension));
				string tempFileName1 = RegistryAccess.GetTemporaryFileName();
				string tempFileName2 = RegistryAccess.GetTemporaryFileName();
				List<string> tempFiles = new List<string>(new string[] { tempFileName1, tempFileName2 });
				// An existing thumbnail file is reused and is not added to the cleanup list, so it
				// is left on disk.
				if (!File.Exists(thumbFileName))
				{
					WriteThumbToDisk(thumbFileName);
					tempFiles.Add(thumbFileName);
				}
				RegistryAccess.AddTemporaryFiles(tempFiles.ToArray());
				int res = InteropPM.wrapMetadata(srcMetaFile, photoFileName, exifToolPath, thumbFileName, tempFileName1, softwareName, 1, removeWB ? 1 : 0);
				MiscUtils.TraceMsg("Wrap metadata returned: {0}", res);
				FileUtils.CleanTempFiles(tempFiles.ToArray(), true);
				// wrapMetadata returns 0 on success.
				return res == 0;
			}
			return false;
		}

		private bool WrapMetaData()
		{
			return WrapMetaData(false);
		}

		private bool EmbedMetaData()
		{
			if ((srcMetaFile != null) && File.Exists(srcMetaFile))
			{
				byte[] thumbData = WriteThumb();
				int res = 0;
				MiscUtils.TraceMsg("Copy metadata returned: {0}", res);
				return res != 0;
			}
			return false;
		}

		#endregion

		#region public  functions

		public void ResetSaveTo16()
		{
			bpsSave = 16;
		}

		public void From16To8()
		{
			bpsSave = 8;
		}

		/// <summary>
		/// Saves to jpeg file format the pixel buffer
		/// </summary>
		/// <param name="quality">the jpeg quality (0-100). Other setting like CMYK conversion (if image given is CMYK must be set in prefs directly)</param>
		/// <returns></returns>
		public bool SaveAsJpeg(int quality)
		{
            MiscUtils.TraceMsg("*PFN* In SaveAsJpeg");
            // The tag keyword is added only once per image, even across repeated saves.
            if (MiscUtils.StringIsSet(RegistryAccess.TagKeyword) && (keywordAdded == 0))
				AddIptcKeyword(RegistryAccess.TagKeyword);
			// The writers expect RGB while the buffer is BGR. The same swap is applied again after
			// writing to restore it, so both calls must stay paired.
			if (spp > 1)
				InteropWrapper.BgrToRgb(w, h, RowStride, spp, bps, ImageBuffer);
			float[] tmParams = GetToneMappingSettings();
			MiscUtils.TraceMsg("tmparams={0}", MiscUtils.DumpArray(tmParams));

			MiscUtils.TraceMsg("*PFN* About to write Jpeg Profile is:\n{0}", MiscUtils.DumpArray(IccProfile));
			bool ok = (InteropWrapper.WriteJpeg(photoFileName, quality, GetSaveInfoBuffer(), RowStride, IccProfile, ExifBuffer, GpsBuffer, IptcLen, IptcBuffer, processingMethod, tmParams, ImageBuffer) > 0);
			// back to BGR
			if (spp > 1)
				InteropWrapper.BgrToRgb(w, h, RowStride, spp, bps, ImageBuffer);
            WrapMetaData();
            return ok;
		}
		/// <summary>
		/// Saves to jpeg file format the pixel buffer with defaults prefs for jpeg compression factor
		/// </summary>
		/// <returns>saveAsJpeg(quality from Preferences)</returns>
		public bool SaveAsJpeg()
		{
			return SaveAsJpeg(RegistryAccess.JpegQuality);
		}

		/// <summary>
		/// Saves to tiff file format the pixel buffer
		/// </summary>
		/// <returns></returns>
		public bool SaveAsTiff()
		{
			MiscUtils.TraceMsg("In SaveAsTiff, spp={0} fileName={1}", spp, FileName);
			if (MiscUtils.StringIsSet(RegistryAccess.TagKeyword) && (keywordAdded == 0))
				AddIptcKeyword(RegistryAccess.TagKeyword);
			if (spp > 1)
				InteropWrapper.BgrToRgb(w, h, RowStride, spp, bps, ImageBuffer);
			int[] infoBuf = GetSaveInfoBuffer();
			MiscUtils.TraceMsg("save info buf={0}", MiscUtils.DumpArray(infoBuf));
			float[] tonemappingParams = GetToneMappingSettings();
			MiscUtils.TraceMsg("tmparams={0}", MiscUtils.DumpArray(tonemappingParams));

			MiscUtils.TraceMsg("tmparams={0}", MiscUtils.DumpArray(tonemappingParams));
			bool ok = InteropWrapper.Buf2Tif(ImageBuffer, infoBuf, RowStride * (infoBuf[3] >> 3),
					IccProfile, ExifBuffer, GpsBuffer, IptcLen, IptcBuffer, processingMethod, tonemappingParams, XmpLen, xmpData, photoFileName) > 0;
			MiscUtils.TraceMsg("After Buf2Tif");
			// back to BGR
			if (spp > 1)
				InteropWrapper.BgrToRgb(w, h, RowStride, spp, bps, ImageBuffer);
			bool isOnNetworOrRemovableDrive = false;
			// Finds buggy windows Share on network path
			var drivesInfo = System.IO.DriveInfo.GetDrives();
			// The first three characters, such as a drive root, are compared with the drive names.
			// FileName must therefore be at least 3 characters long.
			string fileDriveName = FileName.Substring(0, 3);
			foreach (var driveInfo in drivesInfo)
			{
				if (driveInfo.Name == fileDriveName)
				{
					// Share on Network or File is on Removable
					if ((driveInfo.DriveType == DriveType.Network) || (driveInfo.DriveType == DriveType.Removable))
						isOnNetworOrRemovableDrive = true;
					break;
				}
			}
			// Metadata is wrapped unless the file is a 16-bit save to a network or removable drive
			// on a system older than Vista.
			if ((BitsPerSampleForSave == 8) || RegistryAccess.IsVistaOrGreater || (!isOnNetworOrRemovableDrive))
			{
				WrapMetaData();
			}
			MiscUtils.TraceMsg("Exiting SaveAsTiff");
			return ok;
		}

		/// <summary>
		/// Saves to dng file format the pixel buffer
		/// </summary>
		/// <returns></returns>
		public bool SaveAsDng()
		{
			MiscUtils.TraceMsg("In SaveAsDng, bps2SaveTo={0} fileName={1}", bpsSave, FileName);
			EColorProfile dngProfile = EColorProfile.profileEmbedded;
			// supports profiles == sRGB and ProPhoto
			byte[] name = null;
			if (ProfileLen > 0 && IccProfile!= null)
			{
				name = new byte[32]; // always present?
				int profile = InteropWrapper.GetProfileName(ProfileLen, IccProfile, name);
				// The profile name lookup returns 9 for sRGB and 12 for ProPhoto. Any other value
				// keeps the embedded profile.
				if (profile == 9) // sRGB defined in dng_temperature.cpp 
					dngProfile = EColorProfile.profileSRGB;
				else if (profile == 12) // ProPhoto adobe RGB
					dngProfile = EColorProfile.profileProPhotoRGB;
			}
			if (spp > 1)
				InteropWrapper.BgrToRgb(w, h, RowStride, spp, bps, ImageBuffer);
			
			MiscUtils.TraceMsg("Before WriteDng, profile={0}", dngProfile);

			// Saving DNGs 16 bits from HDR or 8 bits from LDR formats: go back to original bit depth
			PBuffer buffer = this.ImageBuffer;
			// A 16-bit buffer saved as 8-bit is converted into a temporary copy, so the image's
			// own buffer stays 16-bit. The same condition at the dispose below frees only that
			// copy.
			if ((BitsPerSample == 16) && (BitsPerSampleForSave == 8))
			{
				buffer = MemoryManager.AllocOptimal((long)(RowStride * Height));
				InteropPM.from16to8copy(Width, Height, SamplesPerPixel, RowStride * 2, ImageBuffer, 0, buffer, 0);
			}
			// Any bit depth other than 8 or 16 falls back to the image depth. The fallback is
			// stored on the image.
			if (BitsPerSampleForSave != 16 && BitsPerSampleForSave != 8)
				BitsPerSampleForSave = BitsPerSample;
			int ret = InteropWrapper.WriteDng(photoFileName, w, h, spp, BitsPerSampleForSave, RowStride, dngProfile, buffer);
			bool ok = ret > 0;
			MiscUtils.TraceMsg("After WriteDng");
			if ((BitsPerSample == 16) && (BitsPerSampleForSave == 8))
				buffer.Dispose();
			// back to BGR
			if (spp > 1)
				InteropWrapper.BgrToRgb(w, h, RowStride, spp, bps, ImageBuffer);
			MiscUtils.TraceMsg("Calling ExifTool");
			// true is passed for removeWB when wrapping the DNG's metadata.
			WrapMetaData(true);
			MiscUtils.TraceMsg("Exiting SaveAsDng");
			return ok;
		}

        /// <summary>
        /// Save to Bmp file format the pixel buffer
        /// </summary>
        /// <returns></returns>
        public bool SaveAsBmp()
		{
			if (spp > 1)
				InteropWrapper.BgrToRgb(w, h, RowStride, spp, bps, ImageBuffer);
			bool ok = (InteropWrapper.WriteBmp(photoFileName, w, h, RowStride, spp, bps, ImageBuffer) > 0);
			if (spp > 1)
				InteropWrapper.BgrToRgb(w, h, RowStride, spp, bps, ImageBuffer);
			return ok;
		}

		/// <summary>
		/// Saves to Rgbe (Hdr) file format the pixel buffer
		/// </summary>
		/// <returns></returns>
		public bool SaveAsRgbe() // .hdr
		{
			int[] exifBuffer = (ExifBuffer != null) ? ExifBuffer : new int[60];
			float[] rgbwCoords = (this.rgbwCoords != null) ? this.rgbwCoords : new float[7];
			byte[] profile = new byte[32]; // always present?
			bool ok = false;
			if (ProfileLen > 0 && iccProfile != null)
				ok = (InteropWrapper.GetProfileName(ProfileLen, iccProfile, profile) > 0);
			ok = (InteropWrapper.WriteRgbe(photoFileName, w, h, exifBuffer, rgbwCoords, profile, ImageBuffer) > 0);
			return ok;
		}

		/// <summary>
		/// Saves to exr file format the pixel buffer
		/// </summary>
		/// <param name="compress"></param>
		public bool SaveAsExr(bool compress)
		{
			return InteropWrapper.WriteExr(photoFileName, w, h, compress ? 4 : 3, ImageBuffer)>0;
		}

		/// <summary>
		/// saves fp tiff
		/// </summary>
		/// <returns></returns>
		public bool SaveAsFloatingPointTiff()
		{
			return InteropWrapper.WriteFloatingPointTiff(photoFileName, w, h, 1, ImageBuffer)>0;
		}

		/// <summary>
		/// saves fp dng
		/// </summary>
		/// <returns></returns>
		public bool SaveAsFloatingPointDNG()
		{
			return SaveAsFloatingPointDNG(false);
		}

		/// <summary>
		/// saves half floating point dng
		/// </summary>
		/// <returns></returns>
		public bool SaveAsHalfFloatingPointDNG()
		{
			return SaveAsFloatingPointDNG(true);
		}

		/// <summary>
		/// saves fp/half floating dng
		/// </summary>
		/// <returns></returns>
		public bool SaveAsFloatingPointDNG(bool halfFloat)
		{
			// supports profiles == sRGB and ProPhoto
			EColorProfile dngProfile = EColorProfile.profileEmbedded;
			byte[] name = null;
			if (ProfileLen > 0 && IccProfile != null)
			{
				name = new byte[32]; // always present?
				int profile = InteropWrapper.GetProfileName(ProfileLen, IccProfile, name);
				if (profile == 9) // sRGB defined in dng_temperature.cpp 
					dngProfile = EColorProfile.profileSRGB;
				else if (profile == 12) // ProPhoto adobe RGB
					dngProfile = EColorProfile.profileProPhotoRGB;
			}
			// The row stride passed is the unpadded width * spp, not RowStride.
			bool ok = (InteropWrapper.WriteNormalizedFloatDNG(photoFileName, w, h, spp, (halfFloat ? 16 : 32), w * spp, dngProfile, ImageBuffer)>0);
			if(ok)
				WrapMetaData();
			
			return ok;
		}

		/// <summary>
		/// Saves the image in the given format
		/// </summary>
		/// <param name="format">the image format</param>
		/// <returns></returns>
		public bool Save(EImageFormatType format)
		{
			switch (format)
			{
				case EImageFormatType.FileFormatJpg:
					return SaveAsJpeg();
				case EImageFormatType.FileFormatTiff:
					return SaveAsTiff();
				case EImageFormatType.FileFormatDNG16:
					return SaveAsDng();
				case EImageFormatType.FileFormatBmp:
					return SaveAsBmp();
				case EImageFormatType.FileFormatHdr:
					return SaveAsRgbe();
				case EImageFormatType.FileFormatExr:
					return SaveAsExr(true);
				case EImageFormatType.FileFormatTif32:
					return SaveAsFloatingPointTiff();
				case EImageFormatType.FileFormatDNG32:
					return SaveAsFloatingPointDNG();
				default:
					throw new UknownFileTypeException(LocalText.TextMsgErrBadFileType);
			}
		}

		/// <summary>
		/// Save this PhotoImage to shared memory
		/// </summary>
		/// <param name="mappingName"></param>
		/// <returns></returns>
		public bool SaveToSharedMemory(string mappingName, int outRowStride)
		{
			int bitsPerSample = BitsPerSample;
			PBuffer imageBuffer = this.ImageBuffer;
			try
			{
				// Apply 16 to 8 buffer conversion into temp buffer
				if ((BitsPerSample == 16) && (BitsPerSampleForSave == BitsPerSample >> 1))
				{
					imageBuffer = MemoryManager.AllocOptimal((long)(RowStride * Height));
					bitsPerSample >>= 1;
					InteropPM.from16to8copy(Width, Height, SamplesPerPixel, RowStride << 1, ImageBuffer, 0, imageBuffer, 0);
				}

				// then send to shared memory
				using (var sharedBuffer = PBuffer.MakeExternalBuffer((long)outRowStride * (bitsPerSample >> 3) * Height, mappingName))
					InteropPM.copyAndConvertImageRows(Width, Height, RowStride, outRowStride, SamplesPerPixel, bitsPerSample, 0, imageBuffer, sharedBuffer);

				return true;

			}
			finally
			{
				// Clear up 16 to 8 temp buffer if any
				if (imageBuffer != ImageBuffer)
					imageBuffer.Dispose();
			}
		}

		/// <summary>
		/// Saves the image in its own format
		/// </summary>
		/// <returns></returns>
		public bool Save()
		{
			return Save(ImageFormat);
		}
		#endregion

		#region Histogram & Dimension functions

		/// <summary>
		/// Sets the histogram for a HDR image
		/// </summary>
		public void SetHdrHistogram()
		{
			if (GlobalIndex >= 0)
			{
				// The histogram offset uses the full image size, while the loaders use the bounded
				// size. The two agree only when no bounded size is set.
				long offset = GlobalIndex * GetImageBufferSize(true);
				histogram = InteropWrapper.GetHdrHistogram(Width, Height, GlobalImageBuffer, offset, this.PixelDimensions);
			}
			else
				histogram = InteropWrapper.GetHdrHistogram(Width, Height, ImageBuffer, 0, this.PixelDimensions);
			if (histogram != null)
			{
				// histoInfo32 is filled only when a histogram exists. Without it, DynamicRange and
				// Percentile02th return 0.
				this.histoInfo32 = new float[11];
				InteropPM.GetInfoHdrHisto(this.PixelDimensions, this.BitsPerSample, histogram, histoInfo32);
			}
		}

		/// <summary>
		/// Retrieves an array of floats of the histo normalized info: retrieves minOf[R,G,B], , numberOfStopsDynamic range  for an HDR image and its histogram
		/// </summary>
		/// <returns></returns>
		public float[] GetInfoHdrHisto()
		{
			if (histogram == null)
				return null;
			return InteropWrapper.GetInfoHdrHisto(PixelDimensions, BitsPerSample, histogram);
		}

		/// <summary>
		/// Sets the PixelDimensions
		/// </summary>
		public void SetHdrPixelDimensions()
		{
			float[] newPixelDimensions = null;

			if (GlobalIndex >= 0)
			{
				long offset = GlobalIndex * GetImageBufferSize(true);
				newPixelDimensions = InteropWrapper.GetHdrPixelDimensions(w, Height, GlobalImageBuffer, offset);
			}
			else
				newPixelDimensions = InteropWrapper.GetHdrPixelDimensions(w, Height, ImageBuffer);

			// A null result means the pixels could not be measured. It is raised as an HDR open
			// error rather than left as stale values.
			if (newPixelDimensions == null)
				throw new CantOpenHdrException(0, CantOpenHdrException.ExceptionLocation.ExceptionLocationPixelDimensions);
			PixelDimensions = newPixelDimensions;
		}
		#endregion

		#region Various private/static helpers funcions

		private static bool ListHasElement(string elem, string[] list)
		{
			foreach (string e in list)
			{
				if (e == elem)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Retrieves an "guess" as to what file format the filename is
		/// </summary>
		/// <param name="fileName"></param>
		/// <returns></returns>
		public static EImageFormatType GetProbableFileFormat(string fileName)
		{
			EImageFormatType format = EImageFormatType.FileFormatNone;
			// The extension is the text after the last dot. A name with no dot gives
			// FileFormatNone.
			string[] splittedFileName = fileName.Split(".".ToCharArray());
			if (splittedFileName != null && splittedFileName.Length > 1)
			{
				string ext = splittedFileName[splittedFileName.Length - 1].ToLower();
				if (ListHasElement(ext, QuarevelConstants.JpegExtensions))
					format = EImageFormatType.FileFormatJpg;
				else if (ListHasElement(ext, QuarevelConstants.TiffExtensions))
					format = EImageFormatType.FileFormatTiff;
				// No BMP supported anymore
				else if (ListHasElement(ext, QuarevelConstants.PsdExtensions))
					format = EImageFormatType.FileFormatPsd16;
				else if (ListHasElement(ext, QuarevelConstants.HdrExtensions))
					format = EImageFormatType.FileFormatHdr;
				else if (ListHasElement(ext, QuarevelConstants.ExrExtensions))
					format = EImageFormatType.FileFormatExr;
				else if (ListHasElement(ext, QuarevelConstants.RawExtensions))
					format = EImageFormatType.FileFormatRaw;
			}
			return format;
		}

		private bool TifIsRaw(string fileName)
		{
			int[] infoBufferIn = new int[72];
			float[] rgbwCoords = null;
			rgbwCoords = new float[13];
			InteropPM.GetRawInfo(fileName, rgbwCoords, infoBufferIn);
			// A format index of 45 from the raw info marks a TIFF that holds raw data.
			return (infoBufferIn[10] == 45); // format index: raw
		}
		#endregion

		/// <summary>
		/// Retrieves all the info on a file (called by constructor)
		/// </summary>
		public void SetFileInfo()
		{
			MiscUtils.TraceMsg("About to guess format");
			// Guess based on extension first
			imageFormat = GetProbableFileFormat(photoFileName);
			MiscUtils.TraceMsg("Format is {0}", (int)imageFormat);

			// Check for tif RAW
			if ((imageFormat == EImageFormatType.FileFormatTiff) && (RegistryAccess.ConsiderTiffAsRaw))
			{
				if (TifIsRaw(photoFileName))
					imageFormat = EImageFormatType.FileFormatRaw;
			}

			MiscUtils.TraceMsg("Before info");
			// now, opens the file properly in order to retrieve the file information (except pixel data itself of course
			if (imageFormat != EImageFormatType.FileFormatNone)
			{
				info = QuarevelLib.GetImageFileInfo(photoFileName, imageFormat);
				if (info != null)
				{
					Width = info.Width;
					Height = info.Height;
					// Grey images are treated as 3 samples, except JPEG, which keeps 1 and is
					// expanded in ImportFromJpeg.
					SamplesPerPixel = ((info.SamplesPerPixel == 1) && (imageFormat != EImageFormatType.FileFormatJpg)) ? 3 : info.SamplesPerPixel;
					BitsPerSample = info.BitsPerSample;
					// RAW images always get 300 DPI, whatever their stored resolution.
					DPI = (IsRaw ? 300 : info.XResolution);
					Orientation = info.Orientation;
					Flip = info.Flip;
					rgbwCoords = info.RgbwCoords;
					exifBuffer = info.ExifBuffer;
					gpsBuffer = info.GpsBuffer;
					iccProfile = info.IccProfile;
					iptcBuffer = info.IptcBuffer;
					ProfileLen = info.IccProfileLength;
					IptcLen = info.IptcLen;
					xmpData = null;

					// Reset these from info
					if (info.ExifInfo.EmbeddedXmpLength > 0)
					{
						// load xmp
						byte[] destXmpData = new byte[info.ExifInfo.EmbeddedXmpLength + 1];
						int processingMethodFlag = -1;
						processingMethodFlag = InteropPM.ExtractXmp(FileName, info.ExifInfo.EmbeddedXmpLength, info.ExifInfo.EmbeddedXmpOffset, destXmpData);
						// Only flags 1 to 4, 10 to 12 and 15 set the processing method. Any
						// non-negative flag still keeps the XMP data.
						if (((processingMethodFlag >= 1) && (processingMethodFlag <= 4)) ||
							 ((processingMethodFlag >= 10) && (processingMethodFlag <= 12)) ||
							 (processingMethodFlag == 15))
						{
							this.processingMethod = processingMethodFlag;
						}

						if (processingMethodFlag >= 0)
						{
							xmpData = destXmpData;

							byte[] lensInfoBuf = new byte[64];
							processingMethodFlag = InteropPM.GetSettingsFromXmp(100, xmpData.Length, destXmpData, lensInfoBuf, null);
							if (processingMethodFlag > 0)
								lensInfo = lensInfoBuf;
								
						}
					}
					// Lens info from the EXIF is used only when the XMP did not supply one.
					if (LensInfo == null)
						LensInfo = Info.ExifInfo.LensInfo;
					// no keyword added yet
					KeywordAdded = 0;
					// if a psd or tiff is read with bps == 32 according to its type it should be read as psd 32 or tif32 (if pm gave error cotrol or color might be f-ed
					if (imageFormat == EImageFormatType.FileFormatPsd16)
					{
						// The extension alone cannot tell 32-bit files apart, so the bit depth
						// read from the file picks the HDR variant.
						if (info.BitsPerSample == 32)
							imageFormat = EImageFormatType.FileFormatPsd32;
					}
					if(imageFormat == EImageFormatType.FileFormatTiff)
					{
						if (info.BitsPerSample == 32)
							imageFormat = EImageFormatType.FileFormatTif32;
					}
					if(imageFormat == EImageFormatType.FileFormatRaw)
					{
						if (info.BitsPerSample == 32)
							imageFormat = EImageFormatType.FileFormatDNG32;
					}
				}
				else
				{
					// A file whose info cannot be read is marked FileFormatNone, and LoadBuffer
					// then loads nothing.
					imageFormat = EImageFormatType.FileFormatNone;
				}
			}
		}

		/// <summary>
		/// Retrives Metadata (used by plugins when they write svae a file based on metadata
		/// </summary>
		public byte[] GetBinaryMetadata()
		{
			return QuarevelLib.GetBinaryMetadata(ExifBuffer, GpsBuffer, Orientation);
		}
		#region Utility Methods for actual use of this class

		/// <summary>
		/// Makes a bitmap from the image 
		/// </summary>
		/// <returns></returns>
		public Bitmap GetAsBitmap()
		{
			return GetAsBitmap(false);
		}

		/// <summary>
		/// Makes a bitmap from the image without padding flag will be interpreted only in LDR images
		/// </summary>
		/// <returns></returns>
		public unsafe Bitmap GetAsBitmap(bool isFlat)
		{
			PixelFormat pixFormat = PixelFormat.Format24bppRgb;

			// not a colour image
			if (SamplesPerPixel == 1)
				pixFormat = PixelFormat.Format16bppGrayScale;

			// creates the bitmap that will hold the image
			Bitmap b = new Bitmap(Width, Height, pixFormat);

			// sets the rectangle of the Bitmap that will be accessed by the locker
			Rectangle recRoi = new Rectangle(0, 0, Width, Height);

			// Code is: lockerName = bitMapname.LockBits(rectOfBitmapThatWillBeLocked, correctLockingFlag, bitmapFormat)
			BitmapData lockedBitmap = b.LockBits(recRoi, ImageLockMode.WriteOnly, pixFormat);
			GCHandle? handle = null;
			PBuffer sharedPtr = null;

			try
			{
				IntPtr rawDataPtr;
				// A managed array is pinned so that its address stays fixed during the copy. The
				// handle is freed in the finally block.
				if (ImageBuffer.IsManaged)
				{
					handle = GCHandle.Alloc(ImageBuffer.GetByteArray(), GCHandleType.Pinned);
					rawDataPtr = handle.Value.AddrOfPinnedObject();
				}
				else if (ImageBuffer.Shareable)
				{
					rawDataPtr = ImageBuffer.Address;
				}
				else
				{
					// real shared memory we must copy its contents into a true shared buffer (with ptr)
					sharedPtr = MemoryManager.AllocMem(ImageBuffer.FullLength, true);
					MemoryManager.CopyPBuffer(ImageBuffer, 0, sharedPtr, 0, ImageBuffer.FullLength);
					rawDataPtr = sharedPtr.Address;
				}

				unsafe
				{
					// Copies image to the locked bitmap
					if (this.BitsPerSample == 8)
					{
						// Before DnG was introduced (and loaded internally using PhotomatxLib we used IOMac/Win to read files: Tifs and DNGs
						// both supported flat buffers (row stride set to width). Nowadays only the flat tiffs support flat buffers
						// cleaner to have isFlat as a parameter than PhotoImage::IsBufferFlat
						if (isFlat)
						{
							int srcId = 0;
							int lineLength = Width * spp;
							// A flat buffer has no row padding, so each row is copied separately
							// into the bitmap's padded stride. For example, width 5 at 3 samples
							// gives 15 bytes per row into a stride of 16.
							int paddingInBytes = lockedBitmap.Stride - lineLength;
							long dstId = 0;
							for (int i = 0; i < Height; i++)
							{
								MiscUtils.memcpy(new IntPtr(lockedBitmap.Scan0.ToInt64() + dstId), new IntPtr(rawDataPtr.ToInt64() + srcId), new UIntPtr((uint)lineLength));
								srcId += lineLength;
								dstId += lockedBitmap.Stride;
							}
						}
						else
							MiscUtils.memcpy(lockedBitmap.Scan0, rawDataPtr, new UIntPtr((uint)Math.Min(ImageBuffer.Length, (long)(lockedBitmap.Stride * b.Height))));

					}
					else if (this.BitsPerSample == 16)
					{
						// something like a direct 16to8 (bps != 8!!)
						byte* scan0 = (byte*)lockedBitmap.Scan0.ToPointer();
						for (long i = 0; i < Math.Min(bufImage.Length / 2, (long)lockedBitmap.Stride * b.Height); i++)
						{
							// The odd byte of each little-endian 16-bit sample is its high byte.
							// Keeping it reduces each sample to 8 bits.
							scan0[i] = (byte)bufImage[(long)((i * 2) + 1)];
						}
					}
				}
			}
			finally
			{
				if (handle != null)
					handle.Value.Free();

				if (sharedPtr != null)
					sharedPtr.Dispose();

				// The bitmap is unlocked on every path, including a failed copy.
				b.UnlockBits(lockedBitmap);
			}
			return b;
		}

	
		/// <summary>
		/// Retrieves the size of the preview with a maximum size specified
		/// </summary>
		/// <param name="maxWidth"></param>
		/// <param name="maxHeight"></param>
		/// <returns></returns>
		public Size GetPreviewSize(int maxWidth, int maxHeight)
		{
			int tnwidth = maxWidth;
			int tnheight = maxHeight;

			// The longer side gets the maximum, and the other side keeps the aspect ratio. For
			// example, 4000x3000 with a 160x160 maximum gives 160x120.
			float ratio = (float)Height / (float)Width;
			if (Width > Height)
				tnheight = (int)(ratio * tnwidth);
			else
			{
				ratio = 1 / ratio;
				tnwidth = (int)(ratio * tnheight);
			}
			return new Size(tnwidth, tnheight);
		}

		/// <summary>
		/// gets a preview of LDR Preview at the desired WB temperature and with the desired flip
		/// </summary>
		/// <param name="qvWidth"></param>
		/// <param name="qvHeight"></param>
		/// <param name="temperature"></param>
		/// <param name="doFlip"></param>
		/// <returns></returns>
		public PBuffer GetRawPreviewBuffer(int qvWidth, int qvHeight, int temperature, bool doFlip)
		{
			if (RealFormat != EImageFormatType.FileFormatRaw)
				return null;
			Size previewSize = new Size(qvWidth, qvHeight);

			// This stride must match the one used by the preview consumer, since the buffer is
			// filled row by row at it.
			int rowstride = QuarevelLib.CalcRowStride(previewSize.Width, SamplesPerPixel); // must align with rownimager preview stride
			PBuffer buf = InteropWrapper.AllocateImageBuffer(false, previewSize.Width, previewSize.Height, rowstride, SamplesPerPixel, 1, true);
			try
			{
				int[] infoBuffer = new int[72]; // all zeroed
				// Size in Pixel
				infoBuffer[0] = Width;
				infoBuffer[1] = Height;
				// With a 90/270 flip the converter produces the swapped dimensions. The caller
				// rotates the result back.
				infoBuffer[2] = doFlip ? previewSize.Height : previewSize.Width;
				infoBuffer[3] = doFlip ? previewSize.Width : previewSize.Height;
				// preview dimensions
				if (info.InfoBuffer != null)
				{
					infoBuffer[4] = info.InfoBuffer[4];
					infoBuffer[5] = info.InfoBuffer[5];
				}
				else
				{
					infoBuffer[4] = infoBuffer[0];
					infoBuffer[5] = infoBuffer[1];
				}

				// Entries 6 to 8 are zeroed so that the converter does not apply the file's
				// orientation a second time.
				infoBuffer[6] = infoBuffer[7] = infoBuffer[8] = 0; // careful with these: ignores preceeding orientations/flips

				// The conversion is told to use the preview dimensions through the info array.
				InteropWrapper.RawConvert(FileName, 
					                      2, /* Can rely on LOW preview for RT preview*/  
					                      RAWHighlightRecovery, 
					                      0 /*NONE*/, 
					                      temperature, 
					                      infoBuffer, 
					                      rowstride, 
					                      true, 
					                      true, 
					                      buf, 
					                      0);
				return buf;
			}
			catch (Exception)
			{
				// bad buf? well we free it
				buf.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Creates a preview as a PhotoImage but in raw "LQ" (low quality, JPDC) and in Rgb prior to color/mmlt + tonemapping setting process
		/// </summary>
		/// <param name="maxWidth"></param>
		/// <param name="maxHeight"></param>
		/// <returns></returns>
		public PhotoImage GetRawpreviewImage(int maxWidth, int maxHeight, int temperature)
		{
			int flip = Flip;
			// The preview image is created with swapped dimensions because the raw buffer arrives
			// unrotated. It is then rotated and swapped back.
			bool flipped45Or270 = (flip == 5) || (flip == 6);
			// get buffer (pixel in memory), rowStride & buffer size
			Size tmpSize = GetPreviewSize(maxWidth, maxHeight);
			// Size depends on whether We want to fip or not (depending in Landscape/Portrait format)
			PhotoImage tn = new PhotoImage(flipped45Or270 ? tmpSize.Height : tmpSize.Width, flipped45Or270 ? tmpSize.Width : tmpSize.Height, SamplesPerPixel, 8);
			// Load as 8 bit preview
			tn.ImageBuffer = GetRawPreviewBuffer(tmpSize.Width, tmpSize.Height, temperature, flipped45Or270);

			// Re-flip image just like ImageCtrl.GetQVImage does
			if (flipped45Or270)
			{
				tn.ImageBuffer = InteropWrapper.GetRotatedLdr(tn, (flip == 5) ? 270 : 90);
				tn.Size = new Size(tn.Height, tn.Width);
			}

			// The preview gets its own copy of the info, as disposing it disposes its info.
			tn.Info = Info == null ? null : Info.Copy();
			tn.IccProfile = IccProfile;
			tn.ProfileLen = ProfileLen;

			return tn;
		}
		/// <summary>
		/// Creates a preview with quick via color profile transform (for WB dialog) with a specific temperature (RAWs only)
		/// </summary>
		/// <param name="maxWidth"></param>
		/// <param name="maxHeight"></param>
		/// <param name="temperature"></param>
		/// <returns></returns>
		public Bitmap GetPreview(int maxWidth, int maxHeight, int temperature)
		{
			Bitmap preview = null;
			// get buffer (pixel in memory), rowStride & buffer size
			Size tmpSize = GetPreviewSize(maxWidth, maxHeight);
			// The zoom factor is source width over preview width. For example, 4000 / 160 gives
			// 25.
			float aspect = (float)Width / (float)tmpSize.Width;

			preview = new Bitmap(tmpSize.Width, tmpSize.Height, PixelFormat.Format24bppRgb);

			// sets the rectangle of the Bitmap that will be accessed by the locker
			Rectangle recRoi = new Rectangle(new Point(0, 0), preview.Size);

			// Code is: lockerName = bitMapname.LockBits(rectOfBitmapThatWillBeLocked, correctLockingFlag, bitmapFormat)
			BitmapData lockedBitmap = preview.LockBits(recRoi, ImageLockMode.WriteOnly, preview.PixelFormat);
			PBuffer srcBuf = null;
			
			try
			{
				srcBuf = MemoryManager.AllocMem(typeof(byte), (long)(lockedBitmap.Stride * lockedBitmap.Height), true);
				bool isLdr = IsLdr;
				if (isLdr)
				{
					bool flagWithoutBuffer = (HasBuffer == false);
					// GlobalIndex is cleared so that LoadBuffer allocates a private buffer instead
					// of writing into the shared one. It is restored once that buffer is freed.
					int savedGlobalIndex = -1;
					// TIFF/PSD
					if (flagWithoutBuffer)
					{
						savedGlobalIndex = GlobalIndex;
						// Release index sensitive sizing
						GlobalIndex = -1;
						
						// now load image into memory
						LoadBuffer();
					}

					InteropPM.ZoomImage(aspect, Width, Height, RowStride, tmpSize.Width, tmpSize.Height, lockedBitmap.Stride, SamplesPerPixel, BitsPerSample, ImageBuffer, srcBuf);

					if (flagWithoutBuffer)
					{
						RemoveBuffer();
						GlobalIndex = savedGlobalIndex;
					}
				}
				else if (IsRaw)
				{
					int[] miscInfo = new int[72];
					miscInfo[0] = Width;
					miscInfo[1] = Height;
					miscInfo[2] = tmpSize.Width;
					miscInfo[3] = tmpSize.Height;
					if (info.InfoBuffer != null)
					{
						// Preview dimensions from original RAW
						miscInfo[4] = info.InfoBuffer[4];
						miscInfo[5] = info.InfoBuffer[5];
					}
					else
					{
						miscInfo[4] = miscInfo[0];
						miscInfo[5] = miscInfo[1];
					}
					miscInfo[6] = miscInfo[7] = miscInfo[8] = 0;

					// Quick view image that is at the correct WB (temp) 
					int demosaicingType = 2; // LQ
					bool highlightRecovery = RAWHighlightRecovery;
					int[] lParams = new int[4] { demosaicingType, 0, temperature, highlightRecovery ? 1 : 0 };
					
					// The conversion writes into srcBuf laid out at the bitmap stride. The entire
					// buffer is then copied to the bitmap below.
					InteropPM.raw_convert(RegistryAccess.NumberOfProcessorsToUse, this.FileName, lParams, miscInfo, 0, ((GlobalIndex == 0) ? 1 : 0), 1, srcBuf, 0L);
					// LQ preview
					ImageInfo fileInfo = new ImageInfo(miscInfo, 0, EImageFormatType.FileFormatRaw, null);
					if (fileInfo.RawColorScalingNoHL > 0 && fileInfo.RawColorScalingNoHL != 1 && !fileInfo.IsNonRawDNG)
						InteropWrapper.EnhanceRawConvertedImage(RegistryAccess.NumberOfProcessorsToUse, w, h, w * spp, BitsPerSample, fileInfo.RawColorScalingNoHL, 2f , srcBuf, 0L);
				}
				else if (IsHdr)
				{
					bool flagWithoutBuffer = false;
					if (HasBuffer == false)
					{
						this.LoadBuffer();
						flagWithoutBuffer = true;
					}
					// The HDR data is first reduced to 8 bits per sample in a temporary buffer,
					// because the zoom is called with 8 bits.
					PBuffer tmp = MemoryManager.AllocMem((long)Height * RowStride * SamplesPerPixel, false);
					try
					{
						InteropPM.ReproduceRgbe(Width, Height, RowStride, PixelAverage, ImageBuffer, tmp);
						InteropPM.ZoomImage(aspect, Width, Height, RowStride, tmpSize.Width, tmpSize.Height, lockedBitmap.Stride, SamplesPerPixel, 8, tmp, srcBuf);
					}
					finally
					{
						tmp.Dispose();
					}
					if (flagWithoutBuffer)
						RemoveBuffer();
				}
				// srcBuf was sized as bitmap stride times height, so the full-length copy fills
				// exactly the locked area.
				MiscUtils.memcpy(lockedBitmap.Scan0, srcBuf.Address, new UIntPtr((ulong)srcBuf.FullLength));
				return preview;
			}
			finally
			{
				preview.UnlockBits(lockedBitmap);
				if (srcBuf != null)
					srcBuf.Dispose();
			}
		}

		/// <summary>
		/// Retrieves a preview from raw (no variation on color correction will be performed, and calls the lower quality/faster decoder for preview)
		/// </summary>
		/// <param name="maxWidth"></param>
		/// <param name="maxHeight"></param>
		/// <returns></returns>
		public Bitmap GetPreview(int maxWidth, int maxHeight)
		{
			return GetPreview(maxWidth, maxHeight, RegistryAccess.DefaultWhiteBalance);
		}

		/// <summary>
		/// Some jpegs files have embedded thumbnails. "GetThumbnailImage" grabs a thumbnail image that is already in jpeg format
		/// but not exactly at the proper (square) size that we would like
		/// If the image has no such embedded thumbnail, this function retrieves null, then we revert to getting a smaller version of the actual image
		/// </summary>
		/// <returns></returns>
		public PhotoImage GetThumbnailImage()
		{
			// reads the embedded exif thumbnail if possible
			// this read is extremely fast since it basically grabas a preeexisting thumbnail at its offset in the file
			PhotoImage tn = null;
			PBuffer thumbnailBuf = null;
            // Only consider exif buffers holding the thumbnail offset and length
			if (info != null && info.ExifBuffer != null && info.ExifBuffer.Length > 16 && info.ExifBuffer.Length > 17)
			{
                int thumbOffset = (info.ExifBuffer[16]);
                int thumbLength = info.ExifBuffer[17];

                // Thumbnails of 32 bytes or fewer are ignored.
                if (thumbOffset > 0 && thumbLength > 32)
				{
					PBuffer buf = MemoryManager.AllocManaged(typeof(byte), thumbLength);
					FileStream fileStream = null;
					try
					{
						fileStream = new FileStream(FileName, FileMode.Open, FileAccess.Read);
						fileStream.Seek(thumbOffset, SeekOrigin.Begin);

						int[] tnWidths = new int[1], tnHeights = new int[1], counts = new int[1], tnRowStrides = new int[1];

						if (fileStream.Read(buf.GetByteArray(), 0, thumbLength) == thumbLength)
						{
							// verify it begins with FF D8 and ends with FF D9 (jpeg markers)
							// some of our reading functions can deal with junk at the end, but not at the start, so test at the start!
							bool flagBadThumbnail = ((buf[0] != 0xFF) || (buf[1] != 0xD8));
							if (!flagBadThumbnail)
							{
								// Test if it's en EOI within thumb section
								if (((buf[(thumbLength - 2)] != 0xFF) || (buf[thumbLength - 1] != 0xD9)))
								{
									bool foundEOI = false;
									int cnt = 0;
									// When the data does not end with FF D9, the EOI marker is
									// searched for from byte 100 onward. If none is found, the
									// thumbnail is rejected.
									for (cnt = 100; cnt < thumbLength; ++cnt)
									{
										if (buf[cnt] == 0xD9 && buf[cnt - 1] == 0xFF)
										{
											foundEOI = true;
											break;
										}
									}
									MiscUtils.TraceMsg("-- Found EOI at: {0}  instead of  {1}", cnt, thumbLength - 2);
									if (!foundEOI)
										flagBadThumbnail = true;
								}
								if (!flagBadThumbnail)
								{
									// The first call, in mode 1, only reports the thumbnail
									// dimensions. The second call, in mode 2, decodes into a
									// buffer sized from them.
									int getInfoResult = InteropPM.ReadJpgThumbnail(buf, thumbLength, 1, tnWidths, tnHeights, counts, tnRowStrides, null);
									if (getInfoResult > 0)
									{
										int tnRowStride = QuarevelLib.CalcRowStride(tnWidths[0], 3);
										thumbnailBuf = InteropWrapper.AllocateImageBuffer(false, tnWidths[0], tnHeights[0], tnRowStride, 3, 1, true);
										int thumbWidth = tnWidths[0];
										int thumbHeight = tnHeights[0];
										// The decoder is given the aligned 3-sample stride, so the
										// rows match what PhotoImage expects.
										tnRowStrides[0] = tnRowStride;
										getInfoResult = InteropPM.ReadJpgThumbnail(buf, thumbLength, 2, tnWidths, tnHeights, counts, tnRowStrides, thumbnailBuf);
										// Can correct stride
										if (tnHeights[0] > 0)
											thumbHeight = tnHeights[0];
										if (getInfoResult > 0)
										{
											tn = new PhotoImage(thumbWidth, thumbHeight, 3, 8, EImageFormatType.FileFormatJpg, EPhotoImageType.PhotoImageTypeNone);
											tn.ImageBuffer = thumbnailBuf;
										}
										else
										{
											thumbnailBuf.Dispose();
										}
									}
								}
							}
						}
					}
					catch (Exception)
					{
						if (thumbnailBuf != null)
							thumbnailBuf.Dispose();
						throw;
					}
					finally
					{
						if (fileStream != null)
							fileStream.Close();
					}
				}
			}
			// for RAW files without usable embedded jpeg thumbnail, the thumbnail is extracted through exiftool
			if ((tn == null) && (FileName != null) && (ImageFormat == EImageFormatType.FileFormatRaw))
			{
				tn = GetThumbnailFromExiftool();
			}

			return tn;
			
		}

		/// <summary>
		/// Loads a version of the photoImage transformed by the current ColorProfile object
		/// </summary>
		/// <param name="profileName">the name of the profile to transform to</param>
		/// <returns></returns>
		public PBuffer GetProfileTransformedBuffer(string profileName)
		{
			// The transform writes into the image's own buffer, so the returned buffer is the same
			// object as ImageBuffer.
			PBuffer buf = ImageBuffer; // modified in-place  - no need  for a alloc
			InteropPM.transformThruColorProfile(Width, Height, SamplesPerPixel, RowStride, buf, ImageBuffer, IccProfile, ProfileLen, profileName);
			return buf;
		}
		#endregion

		#region Dispose, Equals, ToString accessor methods

		/// <summary>
		/// Dispose the image by freeing buffer
		/// </summary>
		public void RemoveBuffer()
		{
			if (bufImage != null)
			{
				var nb = GC.GetGeneration(bufImage);
				bufImage.Dispose();
				bufImage = null;
			}
		}

		/// <summary>
		/// Dispose: frees the image buffer and other memory allocated to the photoImage
		/// </summary>
		public void Dispose()
		{
			// The count is decremented under the lock, but the freeing runs outside it. This is
			// sound because only the caller that brings the count to zero gets here.
			bool shouldDispose = false;
			lock (refLock)
			{
				--refCount;
				if (refCount == 0)
					shouldDispose = true;
			}
			// Releasing a reference that is not the last one leaves the buffer, info and metadata
			// arrays untouched for the other holders.
			if (!shouldDispose)
				return;
			if (HasBuffer)
				RemoveBuffer();

			if (info != null)
				info.Dispose();

			exifBuffer = null;
			rgbwCoords = null;
			iptcBuffer = null;
			gpsBuffer = null;
			iccProfile = null;
			histogram = null;
		}

		/// <summary>
		/// retrieves a color at a particular Pixel in the image
		/// </summary>
		/// <param name="x">Horizontal position of Pixel</param>
		/// <param name="y">Vertical position of Pixel</param>
		/// <returns></returns>
		public Color GetPixel(int x, int y)
		{
			if (x >= 0 && x < Width && y >= 0 && y < Height)
			{
				// Samples are stored as B, G, R, so the red value is at offset + 2. Outside the
				// image, black is returned.
				long offset = y * (long)RowStride + x * SamplesPerPixel;
				return Color.FromArgb(bufImage.GetByte(offset + 2), bufImage.GetByte(offset + 1), bufImage.GetByte(offset));
			}

			return Color.Black;
		}

		/// <summary>
		/// Short description of the image
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return ShortFileName;
		}
		#endregion

		#region resizing / rescalling
		/// <summary>
		/// Resizes the image pixel data to the new size
		/// </summary>
		/// <param name="newSize"></param>
		public void ResizeQuickly(Size newSize)
		{
			// After experimentation: if newSize is too small it might overflow some math in the module so we abort
			if (newSize.Width < 1)
				return;
			PBuffer newImageBuffer = InteropWrapper.GetZoomedImage((float)Width / newSize.Width, Width, Height, RowStride, newSize.Width, newSize.Height, QuarevelLib.CalcRowStride(newSize.Width, SamplesPerPixel), SamplesPerPixel, BitsPerSample, ImageBuffer);
			// The old buffer is freed only after the zoomed copy has been made from it.
			RemoveBuffer();
			// buffer will be disposed when image is disposed
			ImageBuffer = newImageBuffer;
			Size = newSize;
		}

		/// <summary>
		/// Resizes the image object so that its properties size height & width are set correctly. CAREFUL: This method changes the existing behavior where image height and width properties
		/// are set in the constructor only
		/// </summary>
		/// <param name="newSize"></param>
		public void Resize(Size newSize, bool directlyFromFile)
		{
			PBuffer tmpBuf = ImageBuffer;
			PBuffer tmpPhotoImage = null;
			MiscUtils.TraceMsg("rr.1 {0} {1}", newSize, directlyFromFile);
			// Only HDR images that still have a file on disk may skip loading their buffer first.
			bool resizeFromFileOnly = directlyFromFile && (photoFileName != null) && (File.Exists(photoFileName)) && IsHdr;
			MiscUtils.TraceMsg("rr.2 {0} {1}", HasBuffer, resizeFromFileOnly);
			if (!HasBuffer && !resizeFromFileOnly)
				LoadBuffer();
			MiscUtils.TraceMsg("rr.3");
			try
			{
				// create new image buffer with reduced size in pixels (aspect ratio conserved)
				if (IsLdr)
				{
					MiscUtils.TraceMsg("rr.31");
					int initBps = BitsPerSample;
					// The bitmap path handles only 8 bits per sample. 16-bit data is reduced first
					// and widened back after the resize.
					if (BitsPerSample == 16)
					{
						ReduceBitDepth();
					}
					Bitmap bmp = GetAsBitmap();
					Bitmap resizedBmp = new Bitmap(newSize.Width, newSize.Height, PixelFormat.Format24bppRgb);
					using (Graphics gr = Graphics.FromImage(resizedBmp))
					{
						// set hi-res image resizing
						gr.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
						gr.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
						gr.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
						// The drawing is flipped vertically. BMP rows are stored bottom-up, so the
						// bytes taken from the stream come out top-down.
						gr.TranslateTransform(0, newSize.Height);
						gr.ScaleTransform(1, -1);
						gr.DrawImage(bmp, new Rectangle(0, 0, newSize.Width, newSize.Height));
					}

					byte[] resizedArray = new byte[0];
					using (System.IO.MemoryStream ms = new MemoryStream())
					{
						resizedBmp.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
						ms.Close();
						resizedArray = ms.ToArray();
					}
					Size = newSize;
					// We need to make it work for 24bit images && force to stay at 16 bits

					if (initBps == 16)
					{
						BitsPerSample = 16;

						PBuffer intermediate = MemoryManager.AllocManaged(typeof(byte), GetImageBufferSize(false));
						int k = 0;
						// 54 is the BMP file and info header size. Each 8-bit value becomes a
						// 16-bit sample with a zero low byte.
						for (int j = 54; j < resizedArray.Length; j++)
						{
							intermediate[k++] = 0;
							intermediate[k++] = (byte)resizedArray[j];
						}
						tmpPhotoImage = intermediate;
					}
					else
					{
						tmpPhotoImage = MemoryManager.AllocManaged(typeof(byte), resizedArray.Length - 54);
						Array.Copy(resizedArray, 54, tmpPhotoImage.GetByteArray(), 0, resizedArray.Length - 54);
					}
				}
				else if (IsHdr)
				{
					MiscUtils.TraceMsg("rr.4");
					tmpPhotoImage = MemoryManager.AllocOptimal((long)(newSize.Width * newSize.Height * 4));
					MiscUtils.TraceMsg("rr.5");
					MiscUtils.TraceMsg("rr.6 {0}", photoFileName);
					MiscUtils.TraceMsg(GetDebugDump());

					// Using preview to retrieve really fast
					if ((photoFileName != null) && (File.Exists(photoFileName)) && (imageFormat == EImageFormatType.FileFormatHdr))
						InteropPM.Read_Preview_RGBE(Width, Height, newSize.Width, newSize.Height, photoFileName, tmpPhotoImage);
					else
					{
						MiscUtils.TraceMsg("rr.7");
						InteropPM.Extract_Preview(0, Width, Height, SamplesPerPixel, RowStride, QuarevelLib.CalcRowStride(newSize.Width, SamplesPerPixel), newSize.Width, newSize.Height, ImageBuffer, tmpPhotoImage);
					}

					MiscUtils.TraceMsg(GetDebugDump());
				}

				MiscUtils.TraceMsg("rr.8");
				Size = newSize;
				MiscUtils.TraceMsg("rr.9");
				// buffer will be disposed when image is disposed
				ImageBuffer = tmpPhotoImage;
			}
			catch (Exception)
			{
				// The new buffer is freed on failure. The image keeps its old buffer and size only
				// if the failure came before they were replaced.
				if (tmpPhotoImage != null)
					tmpPhotoImage.Dispose();
				throw;
			}
			MiscUtils.TraceMsg("rr.10");
		}

		public void Resize(Size newSize)
		{
			Resize(newSize, true);
		}

		/// <summary>
		/// Scales the image prior to saving
		/// </summary>
		/// <param name="newSize"></param>
		/// <returns></returns>
		public PhotoImage GetResizedImage(Size newSize)
		{
			PhotoImage resizedImage = new PhotoImage(this);
			// The resized copy shares the source buffer through a new reference, so resizing it
			// leaves the source pixels intact.
			resizedImage.ImageBuffer = ImageBuffer.GetNewRef();
			// forces hdr buffer load from file

			resizedImage.Resize(newSize);
			return resizedImage;
		}

		/// <summary>
		/// converts a 16 bit image into an 8 bit image. This is a fast conversion (first two bytes out out of 16)
		/// </summary>
		/// <param name="isBatch">true if the global buffer holds flat images</param>
		/// <param name="newBps">the new bits per sample (must be 8)</param>
		public void ReduceBitDepth(bool isBatch, int newBps)
		{
			// Only a reduction from 16 to 8 bits is supported. Any other pair throws.
			if (bps != 16 || newBps != 8)
				throw new Exception("Invalid usage for ReduceBitDepth");
			// Batch images are stored flat at width * spp, and single images at the padded stride.
			int lineLength = isBatch ? (w * spp) : RowStride;
			// In the 8-bit global buffer each slot is half the 16-bit size. For example, index 3
			// with 8000000 bytes gives offset 12000000.
			long offset = GlobalIndex * GetBoundedImageBufferSize(isBatch) / 2;
			if (GlobalIndex >= 0)
				InteropPM.from16to8(w, h, spp, lineLength * 2, GlobalImageBuffer, offset);
			else
				InteropPM.from16to8(w, h, spp, lineLength * 2, ImageBuffer, 0L);

			bps = newBps;
		}

		/// <summary>
		/// converts a 16 bit image into an 8 bit image. This is a fast conversion (first two bytes out out of 16)
		/// </summary>
		public void ReduceBitDepth()
		{
			// 16 bits gives 2 bytes per pixel, shifted to 1. The check rejects every other depth.
			int bytesInTarget = BytesPerPixel >> 1; // hard 16 to 8 value
			if (BitsPerSample != 16 || bytesInTarget != 1)
				throw new Exception("Invalid usage for ReduceBitDepth");
			int lineLength = Width * spp;
			// The 8-bit copy is half the size of the current buffer.
			PBuffer tmp = MemoryManager.AllocOptimal(ImageBuffer.Length >> 1);
			// Byte to byte copy, so we use width (fixed PM4.2, in 4.3) not rowstride
			InteropPM.from16to8copy(Width, Height, spp, Width * spp * 2, ImageBuffer, 0, tmp, 0);

			ImageBuffer = tmp;
			bps = 8;
		}

		/// <summary>
		/// Resizes the image but keeps aspect ratio
		/// </summary>
		/// <param name="maxSize"></param>
		public void Rescale(Size maxSize)
		{
			int w1, h1;
			// The longer side takes the matching limit. For example, 4000x3000 with a 1000x1000
			// limit gives 1000x750.
			float r = (float)this.Width / (float)this.Height;
			// calcule new ratio
			if (r >= 1)
			{
				w1 = maxSize.Width;
				h1 = (int)(w1 / r);
			}
			else
			{
				h1 = maxSize.Height;
				w1 = (int)(h1 * r);
			}

			// This is a clean rescale
			Resize(new Size(w1,h1));
		}


		/// <summary>
		/// Applies the sR GB color curve on the RAW converted image (used on both preview and full size image)
		/// </summary>
		public void GammaCorrectRAW()
		{
			// only CreateAndPrepareRawPreview sets the actual LQRaw flag (from PreviewDialog display/condition only)
			EDemosaicingQuality conversionType = IsLowQualityRaw ? EDemosaicingQuality.LinearDemosaicing : RegistryAccess.DemosaicingQuality;
			int threads = RegistryAccess.NumberOfProcessorsToUse;
			// The thread count is capped at the number of processors.
			if (threads > RegistryAccess.NumberOfProcessors) // MT in GammaCorrection is not supported by Utilities
				threads = RegistryAccess.NumberOfProcessors;
			if (GlobalIndex >= 0)
			{
				long offset = GlobalIndex * GetBoundedImageBufferSize(true);
				// With 8-bit loading, the global slot offset is halved, as in the loaders.
				if (Load16As8) offset /= 2;
				InteropPM.apply_srgb_curve(threads, (int)conversionType, w, h, spp, bps, RowStride, GlobalImageBuffer, offset);
			}
			else
			{
				InteropPM.apply_srgb_curve(threads, (int)conversionType, w, h, spp, bps, RowStride, ImageBuffer);
			}
		}

		/// <summary>
		/// Marks the image when running an unregistered version
		/// </summary>
		public void ApplyUnregisteredWatermark()
		{
			if (UnregisteredVersion(this.CreatedFromPSPlugin ? EProductType.Plugin : EProductType.Standalone))
			{
				var res= InteropPM.pmgj(Width, Height, RowStride, SamplesPerPixel, BitsPerSample, String.Format(@"{0}\pm.dat", RegistryAccess.MainApplicationPath), ImageBuffer);
			}
		}
		#endregion

		#region Misc functions
		/// <summary>
		/// return a debug string of an image object
		/// </summary>
		/// <returns></returns>
		public string GetDebugDump()
		{
			StringBuilder sb = new StringBuilder("");
			if (MiscUtils.TracingEnabled)
			{
				sb.AppendFormat("***Begin Dump of image {0}\r\n", this.ToString());
				sb.AppendFormat("Width={0}({1})\r\n", Width, w);
				sb.AppendFormat("Height={0}({1})\r\n", Height, h);
				sb.AppendFormat("BPS={0}({1})\r\n", BitsPerSample, bps);
				sb.AppendFormat("SPP={0}({1})\r\n", SamplesPerPixel, spp);
				sb.AppendFormat("Stride={0}\r\n", RowStride, w);
				if (HasBuffer && ImageBuffer.Shareable)
				{
					sb.AppendFormat("Buff({0})={1}\r\n", ImageBuffer.Length, MiscUtils.DumpArrayRange(ImageBuffer, 0, 10));
				}
				else
					sb.Append("---No buffer\r\n");
				if (ExifBuffer != null)
				{
					sb.AppendFormat("Exif({0})={1}\r\n", ExifBuffer.Length, MiscUtils.DumpArrayRange(ExifBuffer, 0, 10));
				}
				else
					sb.Append("---No Exif buffer\r\n");
				if (IccProfile != null)
				{
					sb.AppendFormat("IccProfile({0}({2}))={1}\r\n", IccProfile.Length, MiscUtils.DumpArrayRange(IccProfile, 0, 10), profileLen);
				}
				else
					sb.Append("---No IccProfile\r\n");
				if (Histogram != null)
				{
					sb.AppendFormat("Histogram({0})={1}\r\n", Histogram.Length, MiscUtils.DumpArrayRange(Histogram, 0, 10));
				}
				else
					sb.Append("---No Histogram\r\n");
				if (info != null)
				{

				}
				else
					sb.Append("!!!Info is null\r\n");
				sb.AppendFormat("***End Dump of image {0}\r\n", this.ToString());
			}
			return sb.ToString();
		}

		/// <summary>
		/// Reduces chromatic aberrations in the image
		/// </summary>
		public void ReduceCA(int realBps)
		{
			// row stride in bytes
			int rowStride = RowStride * BytesPerPixel;
			// 32-bit data uses an unpadded stride of 4 bytes per pixel.
			if (realBps == 32) rowStride = w * 4;

			int res = InteropWrapper.CorrectCA(w, h, rowStride, realBps, bufImage);
			caReduced = true;
		}
		/// <summary>
		/// Reduces chromatic aberrations in the image
		/// </summary>
		public void ReduceCA()
		{
			ReduceCA(bps);
		}

		/// <summary>
		/// Reduce noise. Does denoise on 8 and 16 bits pixel values
		/// </summary>
		public void ReduceNoise1(int denoisingStrength)
		{
			int result = InteropWrapper.Denoise1(denoisingStrength, w, h, 0, 3, 32, bufImage);
			denoised = true;
		}

		/// <summary>
		/// Reduce noise with 100% nr strength. Does denoise on 8 and 16 bits pixel values
		/// </summary>
		public void ReduceNoise1()
		{
			ReduceNoise1(100);
		}

		/// <summary>
		/// Reduce noise. Does denoise on 8 and 16 bits pixel values. This method should be used when
		/// choice between two algorithms is needed
		/// </summary>
		public void ReduceNoise()
		{
			// for 32 bit images ReduceNoise1 is used while for 8 bit and 16 bit images ReduceNoise2 is used
			if (BitsPerSample > 16)
				ReduceNoise1();
			else
				ReduceNoise2();
		}

		/// <summary>
		/// Reduce noise. Does denoise on 8 and 16 bits pixel values. This method should be used when
		/// choice between two algorithms is needed. 
		/// </summary>
		public void ReduceNoise(int denoisingStrength)
		{
			// for 32 bit images ReduceNoise1 is used while for 8 bit and 16 bit images ReduceNoise2 is used
			if (BitsPerSample > 16)
				ReduceNoise1(denoisingStrength);
			else
				ReduceNoise2(denoisingStrength);
		}

		/// <summary>
		/// Reduce noise. Does denoise on 8 and 16 bits pixel values.
		/// The integer passed is a stength factor between 0% and 100%. The typical value that works is 100 in percents
		/// </summary>
		public void ReduceNoise2(float strengthFactor)
		{
			if (bps > 16)
				throw new NotImplementedException("This noise reduction is only available for 8 and 16 bits images.");
			int result = int.MinValue;
			// The result is written to a separate buffer of the same size, which replaces the
			// image buffer only on success.
			PBuffer intermediateBuffer = MemoryManager.AllocOptimal(ImageBuffer.Length);
			var defaultSettings = new float[21];
			InteropPM.NR_def(defaultSettings);
			// default value in UI for % slider
			defaultSettings[0] = strengthFactor;
			// Retrieve memory requirements for denoise function
			int limLen = (RegistryAccess.NumberOfProcessorsToUse > 1) ? 512 : 2048;
			int workMemSize = InteropPM.mem4denoise(Width, Height, limLen, RegistryAccess.NumberOfProcessorsToUse);
			PBuffer buffer = MemoryManager.AllocMem(workMemSize, /*aligned*/ false);
			try
			{
				result = InteropPM.Denoise2(Width, Height, SamplesPerPixel, RowStride, BitsPerSample, limLen, RegistryAccess.NumberOfProcessorsToUse, defaultSettings, buffer, ImageBuffer, intermediateBuffer);
			}
			finally
			{
				// The work memory is freed even when Denoise2 fails. The output buffer is kept
				// until the result is checked.
				MemoryManager.FreeMem(buffer);
			}
			// A negative result throws. The image then keeps its original buffer.
			if (result < 0)
				throw new QuarevelException("An error occurred during noise reduction(2): {0}", result);

			RemoveBuffer();
			// buffer will be disposed when image is disposed
			bufImage = intermediateBuffer;

			denoised = true;
		}

		/// <summary>
		/// Reduce noise. Does denoise on 8 and 16 bits pixel values.
		/// The integer passed is a stength factor between 0% and 100%
		/// </summary>
		public void ReduceNoise2(int strengthPercentage)
		{
			ReduceNoise2(strengthPercentage / 100f);
		}

		/// <summary>
		/// Reduce noise. Does denoise on 8 and 16 bits pixel values. This function has a default strength of 100%. Use the one with params for %
		/// </summary>
		public void ReduceNoise2()
		{
			ReduceNoise2(1f);
		}

		/// <summary>
		/// Reduce noise with the given strength percentage
		/// </summary>
		public void DeNoise2(int strength)
		{
			ReduceNoise2(strength);
		}

		/// <summary>
		/// Gets a list of matching lenses for this image. A matching lens is one that can fix GeomErr/Distor/TraCA/etc... Rpoerties of this image
		/// </summary>
		/// <returns></returns>
		public InteropWrapper.LensMatchResult GetMatchingLenses()
		{
			return InteropWrapper.GetMatchingLenses(FileName, Info.ExifInfo.Model, "", (float)Info.ExifInfo.Aperture, (float)info.ExifInfo.FocalLength);
		}

		public void LensCorrection(bool isBatch, int lensCorrectionIndex)
		{
			LensCorrection(isBatch, this, lensCorrectionIndex);
		}
		/// <summary>
		/// Applies the corrections described in the templatePhoto: the appropriate lens is found from templatePhoto lens info if available
		/// </summary>
		/// <param name="templatePhoto"></param>
		/// <param name="lensCorrectionIndex"></param>
		public void LensCorrection(bool isBatch, PhotoImage templatePhoto, int lensCorrectionIndex)
		{
			// In the global buffer images are stored flat, so the stride is width * spp. The
			// correction may change w, h and rowStride through ref.
			int w = Width, h = Height, rowStride = (GlobalIndex >= 0) ? (Width * SamplesPerPixel) : RowStride;
			// perform on a local buffer
			// Makes sure there is a selected lens model for geometry correction - otherwise the raw buffer will fail to be lens corrected and
			// will remain "as is" regardless of settings in this dialog

			if (lensCorrectionIndex != -1)
			{
				// Global buffer?
				long offset;
				PBuffer imageBuffer;
				if (GlobalIndex < 0)
				{
					offset = 0;
					imageBuffer = ImageBuffer;
				}
				else
				{
					offset = GlobalIndex * GetImageBufferSize(isBatch);
					imageBuffer = GlobalImageBuffer;
				}
				InteropWrapper.LensCorrection(templatePhoto.FileName, templatePhoto.Info.ExifInfo.Model, "", (float)templatePhoto.Info.ExifInfo.Aperture, (float)templatePhoto.info.ExifInfo.FocalLength, lensCorrectionIndex, ref w, ref h, ref rowStride, (GlobalIndex < 0), SamplesPerPixel, BitsPerSample, imageBuffer, offset);
			}

			// Only account for crops (not bigger image)
			Width = w;
			Height = h;
			// Also reset boundsize so that we use this new result stride/new image dim
			if (BoundedSize != Size.Empty)
				BoundedSize = new Size(Width, Height);

		}

		/// <summary>
		/// Compares two images - useful for shareMemory
		/// </summary>
		/// <param name="img"></param>
		/// <returns></returns>
		public bool CompareImages(PhotoImage img)
		{
			// The bytes are compared only when the length, depth, sample count and size all match.
			if ((img != null) && (img.HasBuffer && HasBuffer &&
							(ImageBuffer.Length == img.ImageBuffer.Length) &&
							(bps == img.bps) && (spp == img.spp) && (Width == img.Width) && (Height == img.Height)))
			{
				return (InteropPM.memBlocksEqual(ImageBuffer, img.ImageBuffer, ImageBuffer.Length) == 1);
			}
			else
				return false;
		}
		#endregion

		#region Histogram PreConversion functions

		/// <summary>
		/// Determines the intensity value of a pixel at a certain position (Used for Histogram mods, done prior to conversion
		/// </summary>
		public void CalculateHistogramPercentile()
		{
			// Ported from image ctrl to have same result in Daemon as in UI
			PhotoImage img = this;
			int bpp = img.SamplesPerPixel;
			// Count is expressed in number of pixels
			long count = (long)(img.Width) * (long)(img.Height);
			// channel offsets within a pixel
			long im_spp = (long)img.SamplesPerPixel, first = 0, middle = (bpp - 1) / 2, last = (bpp - 1);
			long pixelVal = 0, i, j;

			int[] histogramData = new int[256];

			byte[] imageBuffer = (byte[])img.ImageBuffer.ManagedArray;
			for (i = 0, j = 0; i < (count); i++)
			{
				// weighted sum of the channels
				pixelVal = ((54 * imageBuffer[j + first] + 183 * imageBuffer[j + middle] + 19 * imageBuffer[j + last]) >> 8);
				// You never know...
				if (pixelVal > 255)
					pixelVal = 255;
				else if (pixelVal < 0)
					pixelVal = 0;
				histogramData[pixelVal]++;
				j += im_spp;
				if (((i + 1) % img.Width) == 0)
					j += img.RowStride - img.Width * im_spp;
			}

			// Ported lines from imageViewerCtrl (to ensure SS is identical to UI
			float[] percentiles = new float[6] { 0.1f, 1f, 50f, 99f, 99.7f, 99.9f };
			int totalPixels = this.Width * this.Height;
			this.pixelIntensityAtPerc = new int[6];
			for (i = 0; i < 6; ++i)
			{
				// Each percentile is the first intensity whose running count reaches the share of
				// pixels. For example, 99% of 1000000 pixels needs 990000.
				var requiredPixels = (int)(totalPixels * percentiles[i] / 100d);
				int currPixels = 0; int current = 0;
				for (; current < 256; ++current)
				{
					currPixels += histogramData[current];
					if (currPixels >= requiredPixels)
						break;
				}
				// If the count is never reached, 256 is stored.
				this.pixelIntensityAtPerc[i] = current;
			}
		}

		#endregion
	}
}
