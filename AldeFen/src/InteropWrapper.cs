/*
 * Exposes the native InteropPM image operations in managed form: it sizes and allocates the output
 * buffers, turns bools into 1 or 0, and turns native return codes into arrays, nulls or
 * exceptions. Most methods allocate first, then call native code, and free their own buffer if the
 * call fails, so the caller owns a buffer only when one is returned. Readers share this through
 * ReadInto. Ghost masks are drawn in managed code: GetGhostMaskBitmaps fetches the paths and
 * FillPolygon rasterises each one. GetMatchingLenses unpacks lens names that the native side
 * writes back to back in one buffer.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using Quarevel.Misc;
using Quarevel.Misc.Exceptions;
using Quarevel.Utils;

namespace AldeFen
{
    /// <summary>
    /// The image operations in the form the program uses them: buffers are allocated here, flags
    /// are bools, results come back as arrays, and each call goes to the matching InteropPM
    /// operation with the argument layout InteropPM documents.
    /// </summary>
    public class InteropWrapper
    {
        /// <summary>A lens the lens correction knows for a photo.</summary>
        public class LensInfo
        {
            /// <summary>
            /// Set to the lens's position in the list getMatchingLenses returned, counting from 0.
            /// </summary>
            public int CorrectionIndex { get; set; }
            /// <summary>
            /// True only when the lens's length entry was positive; a negative or zero entry gives
            /// false.
            /// </summary>
            public bool IsMatching { get; set; }
            public string LensName { get; set; }

            /// <summary>
            /// Lets a LensInfo show its name wherever it is turned into text.
            /// </summary>
            public override string ToString()
            {
                return LensName;
            }
        }

        /// <summary>The lenses found for a photo, or the reason none were.</summary>
        public class LensMatchResult
        {
            /// <summary>
            /// An empty array, not null, when the native call found nothing.
            /// </summary>
            public LensInfo[] Lenses { get; set; }
            /// <summary>
            /// The raw result of getMatchingLenses; a positive value is the lens count, zero or
            /// below means none were decoded.
            /// </summary>
            public int StatusCode { get; set; }
            /// <summary>
            /// GetMatchingLenses always leaves this empty.
            /// </summary>
            public string StatusMessage { get; set; }
        }

        /// <summary>
        /// The bytes set aside for each lens name; the names buffer is MAX_NB_LENS_MATCHES times
        /// this size.
        /// </summary>
        private const int MaxLensNameLength = 256;

        #region Channels, rotation, resizing

        /// <summary>
        /// Passes straight through and returns the native result code unchanged.
        /// </summary>
        public static int BgrToRgb(int w, int h, int rowStride, int spp, int bps, PBuffer imageBuffer)
        {
            return InteropPM.BgrToRgb(w, h, rowStride, spp, bps, imageBuffer);
        }

        /// <summary>The image's pixels turned clockwise by angle (90, 180 or 270); null if the turn failed.</summary>
        public static PBuffer GetRotatedLdr(PhotoImage image, int angle)
        {
            // A quarter turn swaps the sides, so 4000 x 3000 becomes 3000 x 4000; any other angle
            // keeps the width and height.
            bool swap = (angle == 90) || (angle == 270);
            int outWidth = swap ? image.Height : image.Width;
            int outHeight = swap ? image.Width : image.Height;
            // The output row stride is worked out again for the new width, because the padded
            // stride of the old width does not fit the turned rows.
            int outRowStride = QuarevelLib.CalcRowStride(outWidth, image.SamplesPerPixel);
            PBuffer rotated = MemoryManager.AllocOptimal((long)outRowStride * outHeight * image.BytesPerPixel);
            // A native result of zero or below counts as failure; the new buffer is freed so the
            // caller gets null and owns nothing.
            if (InteropPM.RotateLdr(angle, image.BitsPerSample, image.Width, image.Height, image.RowStride, image.SamplesPerPixel, outRowStride, image.ImageBuffer, rotated) <= 0)
            {
                rotated.Dispose();
                return null;
            }
            return rotated;
        }

        /// <summary>The RGBE pixels of an HDR image turned clockwise by angle; null if the turn failed.</summary>
        public static PBuffer GetRotatedHdr(PhotoImage image, int angle)
        {
            // An RGBE buffer holds 4 bytes a pixel with no row padding, and width times height is
            // the same at any angle, so one size serves every turn.
            PBuffer rotated = MemoryManager.AllocOptimal((long)image.Width * image.Height * 4);
            if (InteropPM.RotateHdr(angle, image.Width, image.Height, image.ImageBuffer, rotated) <= 0)
            {
                rotated.Dispose();
                return null;
            }
            return rotated;
        }

        /// <summary>Resized copy, 8 bits per sample, rows outRowStride samples apart.</summary>
        public static PBuffer GetZoomedImage(float factor, int inWidth, int inHeight, int inRowStride, int outWidth, int outHeight, int outRowStride, int spp, int bps, PBuffer inImage)
        {
            // The size has no bytes-per-sample factor because the output is 8 bits a sample; the
            // return code of ZoomImage is not checked, so the buffer is returned whatever it
            // holds.
            PBuffer zoomed = MemoryManager.AllocOptimal((long)outRowStride * outHeight);
            InteropPM.ZoomImage(factor, inWidth, inHeight, inRowStride, outWidth, outHeight, outRowStride, spp, bps, inImage, zoomed);
            return zoomed;
        }

        /// <summary>The part of an LDR image inside rect, with padded rows.</summary>
        public static PBuffer GetCroppedImage(PhotoImage image, Rectangle rect)
        {
            int spp = image.SamplesPerPixel, bps = image.BitsPerSample;
            // Size in bytes: padded row stride of the crop width, times the crop height, times
            // bytes per sample (bps >> 3, so 8 gives 1 and 16 gives 2).
            PBuffer cropped = MemoryManager.AllocOptimal((long)QuarevelLib.CalcRowStride(rect.Width, spp) * rect.Height * (bps >> 3));
            InteropPM.extract_crop(1, image.Width, image.Height, spp, image.RowStride, bps, rect.Width, rect.Height, rect.X, rect.Y, image.ImageBuffer, cropped);
            // Run after extraction, on the cropped buffer, to lay its rows out at the padded
            // stride the size above allows for.
            QuarevelLib.FillRowStride(rect.Width, rect.Height, spp, bps, cropped);
            return cropped;
        }

        /// <summary>
        /// Fills the caller's array, so its length is set by the caller.
        /// </summary>
        public static void GetExpLut(float[] expLut)
        {
            InteropPM.exp_lut(expLut, 0);
        }

        #endregion

        #region Buffers

        /// <summary>
        /// A managed array sized the same way as the PBuffer overload below.
        /// </summary>
        public static byte[] AllocateImageBuffer(bool isBatch, int w, int h, int rowStride, int spp, int bytesPerSample)
        {
            return new byte[QuarevelLib.GetImageBufferSize(isBatch, w, h, rowStride, spp, bytesPerSample)];
        }

        /// <summary>
        /// An unmanaged buffer; aligned is passed on to MemoryManager.AllocMem.
        /// </summary>
        public static PBuffer AllocateImageBuffer(bool isBatch, int w, int h, int rowStride, int spp, int bytesPerSample, bool aligned)
        {
            return MemoryManager.AllocMem(QuarevelLib.GetImageBufferSize(isBatch, w, h, rowStride, spp, bytesPerSample), aligned);
        }

        /// <summary>
        /// Copies one source image into its slot of the shared multi-image buffer; the native
        /// result code is returned as is.
        /// </summary>
        public static int LoadImagesBuffer(int imageIndex, int w, int h, int rowStride, int spp, int bps, PBuffer sourceImage, PBuffer imagesBuffer)
        {
            return InteropPM.LoadImagesBuffer(imageIndex, w, h, rowStride, spp, bps, sourceImage, imagesBuffer);
        }

        /// <summary>
        /// Like LoadImagesBuffer, but the slot is located by the flat image size in bytes.
        /// </summary>
        public static int LoadImagesBufferFlat(int imageIndex, long imageSize, PBuffer sourceImage, PBuffer imagesBuffer)
        {
            return InteropPM.LoadImagesBufferFlat(imageIndex, imageSize, sourceImage, imagesBuffer);
        }

        /// <summary>Writes the first size bytes of the buffer to a new temporary file and returns its name.</summary>
        public static string WriteTemporaryBytes(PBuffer buffer, long size)
        {
            // The file goes into the system temporary folder. Nothing in this class deletes it.
            return WriteTemporaryBytes(buffer, size, Path.GetTempPath());
        }

        public static string WriteTemporaryBytes(PBuffer buffer, long size, string folder)
        {
            // The GUID in "N" form (32 hex digits, no hyphens) gives each file a new name. A
            // native result of zero or below throws an IOException that names the file.
            string fileName = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".tmp");
            if (InteropPM.save_buffer(fileName, buffer, size) <= 0)
                throw new IOException("Could not write the temporary file " + fileName);
            return fileName;
        }

        /// <summary>A buffer holding the whole content of a file written by WriteTemporaryBytes.</summary>
        public static PBuffer ReadTemporaryBytes(string fileName)
        {
            // The buffer is sized from the file's length on disk, and the read must deliver
            // exactly that many bytes. Otherwise the buffer is freed before the IOException is
            // thrown.
            long size = new FileInfo(fileName).Length;
            PBuffer buffer = MemoryManager.AllocMem(size);
            IntPtr[] amountRead = new IntPtr[1];
            if (InteropPM.load_buffer(fileName, buffer, size, amountRead) <= 0 || amountRead[0].ToInt64() != size)
            {
                buffer.Dispose();
                throw new IOException("Could not read the temporary file " + fileName);
            }
            return buffer;
        }

        #endregion

        #region Readers

        /// <summary>
        /// Reads a JPEG into buffer at offset: a batch image flat in R,G,B order, a single image
        /// in B,G,R order with rows rowStride samples apart.
        /// </summary>
        public static void ReadJpegFile(bool isBatch, string fileName, int w, int h, int rowStride, int spp, PBuffer buffer, long offset)
        {
            // A batch read goes to the flat reader. A single image goes to the DIB reader, which
            // alone takes rowStride. Zero or below means the file could not be read.
            int res = isBatch ? InteropPM.ReadJpegFile(fileName, buffer, offset) : InteropPM.ReadJpegFileAsDib(fileName, rowStride, buffer, offset);
            if (res <= 0)
                throw new CantOpenImageException(CantOpenImageException.ELoadingImageError.ELoadingError, fileName);
        }

        public static PBuffer ReadJpegFile(bool isBatch, string fileName, int w, int h, int rowStride, int spp)
        {
            // JPEG samples are one byte each, so the size is computed with 1 byte a sample.
            PBuffer buffer = MemoryManager.AllocOptimal(QuarevelLib.GetImageBufferSize(isBatch, w, h, rowStride, spp, 1));
            return ReadInto(buffer, () => ReadJpegFile(isBatch, fileName, w, h, rowStride, spp, buffer, 0));
        }

        /// <summary>Reads the first page of a TIFF, laid out as ReadJpegFile does.</summary>
        public static void ReadTiffFile(bool isBatch, string fileName, int w, int h, int rowStride, int spp, int bytesPerSample, PBuffer buffer, long offset)
        {
            // The native reader takes bits, so 2 bytes a sample becomes 16. The 0 passed next is
            // the page, which is why only the first page is read.
            int bps = bytesPerSample * 8;
            int res = isBatch ? InteropPM.ReadTiffFile(fileName, 0, w, h, spp, bps, buffer, offset)
                              : InteropPM.ReadTiffFileAsDib(fileName, 0, w, h, rowStride, spp, bps, buffer, offset);
            if (res <= 0)
                throw new CantOpenImageException(CantOpenImageException.ELoadingImageError.ELoadingError, fileName);
        }

        public static PBuffer ReadTiffFile(bool isBatch, string fileName, int w, int h, int rowStride, int spp, int bytesPerSample)
        {
            PBuffer buffer = MemoryManager.AllocOptimal(QuarevelLib.GetImageBufferSize(isBatch, w, h, rowStride, spp, bytesPerSample));
            return ReadInto(buffer, () => ReadTiffFile(isBatch, fileName, w, h, rowStride, spp, bytesPerSample, buffer, 0));
        }

        /// <summary>
        /// Reads the composite image of a PSD: grey becomes three channels and alpha is dropped;
        /// a 32-bit PSD comes as RGBE.
        /// </summary>
        public static void ReadPsdFile(bool isBatch, bool isBgr, string fileName, ImageInfo info, int rowStride, PBuffer buffer, long offset)
        {
            // Row length handed to the reader: flat in a batch (width times output samples, so a
            // 1000-pixel grey PSD gives 3000), else the padded rowStride.
            long row = isBatch ? (long)info.Width * PsdSamplesPerPixel(info) : rowStride;
            if (InteropPM.ReadPsdFile(isBgr ? 1 : 0, fileName, info.InfoBuffer, row, buffer, offset) <= 0)
                throw new CantOpenImageException(CantOpenImageException.ELoadingImageError.ELoadingError, fileName);
        }

        public static PBuffer ReadPsdFile(bool isBatch, bool isBgr, string fileName, ImageInfo info, int rowStride)
        {
            // A 32-bit PSD comes out as RGBE at 4 bytes a pixel; other depths use the output
            // sample count and the bytes per sample.
            long size = (info.BitsPerSample == 32) ? (long)info.Width * info.Height * 4
                : QuarevelLib.GetImageBufferSize(isBatch, info.Width, info.Height, rowStride, PsdSamplesPerPixel(info), info.BitsPerSample >> 3);
            PBuffer buffer = MemoryManager.AllocOptimal(size);
            return ReadInto(buffer, () => ReadPsdFile(isBatch, isBgr, fileName, info, rowStride, buffer, 0));
        }

        private static int PsdSamplesPerPixel(ImageInfo info)
        {
            int spp = info.SamplesPerPixel;
            // Samples a pixel after reading: 1 becomes 3, 2 and 4 lose one (the alpha, so 4 gives
            // 3), and any other count is kept, as 3 stays 3.
            return (spp == 1) ? 3 : ((spp == 2) || (spp == 4)) ? spp - 1 : spp;
        }

        /// <summary>
        /// Runs the read; if it throws, the buffer is freed and the same exception rethrown with
        /// its stack, so only a successful read hands the buffer over.
        /// </summary>
        private static PBuffer ReadInto(PBuffer buffer, Action read)
        {
            try
            {
                read();
                return buffer;
            }
            catch (Exception)
            {
                buffer.Dispose();
                throw;
            }
        }

        /// <summary>The RGBE pixels of a Radiance file.</summary>
        public static PBuffer GetHdrImage(string fileName, int w, int h)
        {
            // Only width and height are set in the info array; the rest stays zero. The native
            // result code goes into the exception.
            int[] imageInfo = new int[ImageInfo.InfoLength];
            imageInfo[ImageInfo.IndexWidth] = w;
            imageInfo[ImageInfo.IndexHeight] = h;
            PBuffer buffer = MemoryManager.AllocOptimal((long)w * h * 4);
            int res = InteropPM.ReadRadianceFileFromDisk(fileName, imageInfo, buffer);
            if (res <= 0)
            {
                buffer.Dispose();
                throw new CantOpenHdrException(res, CantOpenHdrException.ExceptionLocation.ExceptionLocationInvalidFormat);
            }
            return buffer;
        }

        /// <summary>Reads an EXR into the RGBE buffer and returns its pixel minimum, maximum and average.</summary>
        public static float[] GetExrPixelDimensionsAndBuffer(string fileName, PBuffer buffer)
        {
            // The buffer belongs to the caller and is not freed here when the read fails.
            float[] pixDim = new float[(int)InteropPMStructs.PreviewData.CntValues];
            int res = InteropPM.ReadExrFile(fileName, pixDim, buffer);
            if (res <= 0)
                throw new CantOpenHdrException(res, CantOpenHdrException.ExceptionLocation.ExceptionLocationInvalidFormat);
            return pixDim;
        }

        /// <summary>
        /// Converts a raw file. The parameters go to the converter as demosaicing type, output
        /// colour space, temperature and highlight recovery.
        /// </summary>
        public static int RawConvert(string fileName, int conversionType, bool highlightRecovery, int outColorSpace, int colorTemperature,
            int[] info, int rowStride, bool isBgr, bool applySrgb, PBuffer buffer, long offset)
        {
            // The converter takes 26 parameters; only the first four are set here and the rest
            // stay zero.
            int[] rawConvParam = new int[26];
            rawConvParam[0] = conversionType;
            rawConvParam[1] = outColorSpace;
            rawConvParam[2] = colorTemperature;
            rawConvParam[3] = highlightRecovery ? 1 : 0;
            // The thread count comes from RegistryAccess.NumberOfProcessorsToUse.
            int res = InteropPM.raw_convert(RegistryAccess.NumberOfProcessorsToUse, fileName, rawConvParam, info, rowStride, isBgr ? 1 : 0, applySrgb ? 1 : 0, buffer, offset);
            // Only a negative result throws; zero is returned to the caller, unlike the other
            // readers, where zero fails.
            if (res < 0)
                throw new CantOpenImageException(CantOpenImageException.ELoadingImageError.ELoadingError, fileName);
            return res;
        }

        public static int EnhanceRawConvertedImage(int nbProc, int w, int h, int rowStride, int bps, float rawColorScalingNoHL, float gamma, PBuffer image, long offset)
        {
            return InteropPM.enhanceRawConvertedImage(nbProc, w, h, rowStride, bps, rawColorScalingNoHL, gamma, image, offset);
        }

        #endregion

        #region Writers

        /// <summary>
        /// Passes straight through to the native writer; the result code is returned unchecked.
        /// </summary>
        public static int WriteJpeg(string fileName, int quality, int[] infos, int rowStride, byte[] profileBuf, int[] exifBuf, int[] gpsBuf,
            int iptcLen, byte[] iptcData, int tmMethod, float[] tmParam, PBuffer imageBuffer)
        {
            return InteropPM.WriteJpeg(fileName, quality, infos, rowStride, profileBuf, exifBuf, gpsBuf, iptcLen, iptcData, tmMethod, tmParam, imageBuffer);
        }

        public static int Buf2Tif(PBuffer imageBuffer, int[] dimInfos, int rowStride, byte[] profileBuf, int[] exifBuf, int[] gpsBuf,
            int iptcLen, byte[] iptcBuf, int tmMethod, float[] tmParam, int xmpLen, byte[] xmpBuf, string fileName)
        {
            return InteropPM.Buf2Tif(imageBuffer, dimInfos, rowStride, profileBuf, exifBuf, gpsBuf, iptcLen, iptcBuf, tmMethod, tmParam, xmpLen, xmpBuf, fileName);
        }

        public static int WriteRgbe(string fileName, int w, int h, int[] exifBuffer, float[] rgbwCoords, byte[] profileName32, PBuffer imageBuffer)
        {
            return InteropPM.WriteRgbe(fileName, w, h, exifBuffer, rgbwCoords, profileName32, imageBuffer);
        }

        public static int WriteExr(string fileName, int w, int h, int compressionType, PBuffer imageBuffer)
        {
            return InteropPM.WriteExr(fileName, w, h, compressionType, imageBuffer);
        }

        public static int WriteFloatingPointTiff(string fileName, int w, int h, int needNormalise, PBuffer imageBuffer)
        {
            return InteropPM.WriteFloatingPointTiff(fileName, w, h, needNormalise, imageBuffer);
        }

        public static int WriteDng(string fileName, int w, int h, int spp, int bps, int rowStride, EColorProfile colorSpace, PBuffer imageBuffer)
        {
            // Exactly 8 bits goes to the 8-bit writer; every other depth, 32 included, goes to the
            // 16-bit one.
            if (bps == 8)
                return InteropPM.pm_write_int8_dng(fileName, w, h, spp, rowStride, (int)colorSpace, imageBuffer);
            return InteropPM.pm_write_int16_dng(fileName, w, h, spp, rowStride, (int)colorSpace, imageBuffer);
        }

        /// <summary>
        /// Unlike WriteDng, bps is passed on to the native writer.
        /// </summary>
        public static int WriteNormalizedFloatDNG(string fileName, int w, int h, int spp, int bps, int rowStride, EColorProfile colorSpace, PBuffer imageBuffer)
        {
            return InteropPM.pm_write_float_dng(fileName, w, h, spp, bps, rowStride, (int)colorSpace, imageBuffer);
        }

        public static int WriteBmp(string fileName, int w, int h, int rowStride, int spp, int bps, PBuffer imageBuffer)
        {
            return InteropPM.WriteBmp(fileName, w, h, rowStride, spp, bps, imageBuffer);
        }

        #endregion

        #region Metadata

        /// <summary>
        /// Writes the profile's name into profileName32 and returns the native result.
        /// </summary>
        public static int GetProfileName(int profileLen, byte[] profileBuf, byte[] profileName32)
        {
            return InteropPM.GetProfileName(profileLen, profileBuf, profileName32);
        }

        /// <summary>
        /// Fills the caller's gamma array from the profile.
        /// </summary>
        public static int TrcFromProfile(byte[] profileBuffer, int profileLen, float[] gamma)
        {
            return InteropPM.trc_from_profile(profileBuffer, profileLen, gamma);
        }

        /// <summary>The IPTC block with the keyword added, newLen bytes long; null if it could not be added.</summary>
        public static byte[] AddIptcKeyword(byte[] iptcBuffer, int iptcLen, int newLen, string keyword)
        {
            // The caller chooses newLen; a null IPTC block goes to native code as an empty array,
            // and a null keyword throws at keyword.Length.
            byte[] newIptc = new byte[newLen];
            if (InteropPM.AddIptcKeyword(iptcLen, iptcBuffer ?? new byte[0], keyword.Length, keyword, newIptc) <= 0)
                return null;
            return newIptc;
        }

        #endregion

        #region HDR statistics

        /// <summary>Minimum, maximum and average pixel value of an RGBE image; null if they could not be measured.</summary>
        public static float[] GetHdrPixelDimensions(int w, int h, PBuffer image)
        {
            // Same as the overload below with the pixels starting at offset 0.
            return GetHdrPixelDimensions(w, h, image, 0L);
        }

        public static float[] GetHdrPixelDimensions(int w, int h, PBuffer image, long offset)
        {
            // The array holds CntValues floats; a native result of zero or below gives null.
            float[] pixDim = new float[(int)InteropPMStructs.PreviewData.CntValues];
            return InteropPM.GetHdrMinMax(w, h, image, offset, pixDim) > 0 ? pixDim : null;
        }

        /// <summary>The 256-bin histogram of an RGBE image whose pixels start at offset.</summary>
        public static int[] GetHdrHistogram(int w, int h, PBuffer image, long offset, float[] pixDim)
        {
            int[] histogram = new int[256];
            PBuffer source = image;
            // GetHdrHistogram takes no offset, so pixels that start later are first copied (w x h
            // x 4 bytes) into a buffer of their own.
            if (offset != 0)
            {
                source = MemoryManager.AllocMem((long)w * h * 4);
                MemoryManager.CopyPBuffer(image, offset, source, 0, (long)w * h * 4);
            }
            try
            {
                return InteropPM.GetHdrHistogram(w, h, source, pixDim, histogram) > 0 ? histogram : null;
            }
            finally
            {
                // Only that copy is freed, whatever the result; the caller's buffer is never
                // disposed here.
                if (source != image)
                    source.Dispose();
            }
        }

        public static float[] GetInfoHdrHisto(float[] pixDim, int bps, int[] histogram)
        {
            // The native call fills 11 values; its return code is not checked.
            float[] info32 = new float[11];
            InteropPM.GetInfoHdrHisto(pixDim, bps, histogram, info32);
            return info32;
        }

        #endregion

        #region Exposures, alignment, ghosts

        public static int GetEV(int nbImages, float[] exifArray)
        {
            return InteropPM.GetEV(nbImages, exifArray);
        }

        public static int GuessEV(bool isThumbnail, int nbImages, float evSpacing, int[] averageBuffer, float[] exifArray)
        {
            // isThumbnail goes to native code as 1 or 0.
            return InteropPM.GuessEV(isThumbnail ? 1 : 0, nbImages, evSpacing, averageBuffer, exifArray);
        }

        /// <summary>One median value per image of the buffer.</summary>
        public static int[] GetImageMedian(int nbImages, int w, int h, int rowStride, int spp, int bps, PBuffer imageBuffer)
        {
            // The native return code is not checked, so a failed call leaves the medians at zero.
            int[] medians = new int[nbImages];
            InteropPM.ImageMedian(nbImages, w, h, rowStride, spp, bps, imageBuffer, medians);
            return medians;
        }

        public static int CalculateCurve(int nbImages, int w, int h, int bps, int spp, float[] deltaT, PBuffer imagesBuffer, float[] curve)
        {
            return InteropPM.CalculateCurve(nbImages, w, h, bps, spp, deltaT, imagesBuffer, curve);
        }

        /// <summary>
        /// Aligns the images by translation. With pinToEdge 1 (no cropping) the images keep their
        /// size, pinned to the edges. Returns the resulting dimensions (width, height first), or
        /// null on failure.
        /// </summary>
        public static int[] AlignImagesTranslation(float maxShift, int pinToEdge, int nbImages, int w, int h, int spp, int bps, PBuffer imagesBuffer, QuarevelCallbacks.ProgressCallback callback)
        {
            int[] dimRes = new int[8];
            // The pin setting is passed to native code before each alignment, so the value in
            // force is the one given to this call.
            InteropPM.setPinToEdge(pinToEdge);
            return InteropPM.tr_align(maxShift, nbImages, w, h, spp, bps, dimRes, imagesBuffer, callback) > 0 ? dimRes : null;
        }

        /// <summary>Aligns the images by translation and rotation; the fast way leaves out the perspective correction.</summary>
        public static int[] AlignImagesRotation(int nbProc, int pinToEdge, int shiftMaxX, int shiftMaxY, bool fast, int nbImages, int w, int h, int spp, int bps, PBuffer imagesBuffer, QuarevelCallbacks.ProgressCallback callback)
        {
            int[] dimRes = new int[8];
            InteropPM.setPinToEdge(pinToEdge);
            // fast goes to native code as 0 and slow as 1. The result array has 8 entries, the
            // same as for translation.
            return InteropPM.rt_align(nbProc, shiftMaxX, shiftMaxY, fast ? 0 : 1, nbImages, w, h, spp, bps, dimRes, imagesBuffer, callback) > 0 ? dimRes : null;
        }

        /// <summary>
        /// Reads a ghost mask file and draws each of its paths, scaled from the view to w x h, as
        /// a bit mask (one bit a pixel, row after row, highest bit first).
        /// </summary>
        public static bool GetGhostMaskBitmaps(string fileName, int w, int h, out int maskCount, out int[] photoList, out byte[][] maskList)
        {
            // The out values are set first, so every early false leaves them at 0 and null.
            maskCount = 0;
            photoList = null;
            maskList = null;
            int[] viewWidth = new int[1], viewHeight = new int[1], nbPaths = new int[1];
            // The returned value is the total point count over all paths. Any non-positive count
            // or view size means there is no usable mask.
            int nbPoints = InteropPM.get_mask_info(fileName, viewWidth, viewHeight, nbPaths);
            if (nbPoints <= 0 || nbPaths[0] <= 0 || viewWidth[0] <= 0 || viewHeight[0] <= 0)
                return false;
            // coords holds an x,y pair for every point of every path in turn, and pointsPerPath
            // says how many belong to each path.
            int[] photos = new int[nbPaths[0]], pointsPerPath = new int[nbPaths[0]], coords = new int[nbPoints * 2];
            if (InteropPM.get_mask_data(fileName, photos, pointsPerPath, coords) <= 0)
                return false;

            // Maps view coordinates to image pixels, so a view of 800 x 600 drawn on a 4000 x 3000
            // image scales both axes by 5.
            float scaleX = (float)w / viewWidth[0], scaleY = (float)h / viewHeight[0];
            byte[][] masks = new byte[photos.Length][];
            // Index in coords of the first point of the current path; it moves on by the point
            // count of each path.
            int first = 0;
            for (int p = 0; p < photos.Length; p++)
            {
                PointF[] polygon = new PointF[pointsPerPath[p]];
                for (int i = 0; i < polygon.Length; i++)
                    polygon[i] = new PointF(coords[(first + i) * 2] * scaleX, coords[(first + i) * 2 + 1] * scaleY);
                first += polygon.Length;
                masks[p] = FillPolygon(polygon, w, h);
            }
            maskCount = masks.Length;
            photoList = photos;
            maskList = masks;
            return true;
        }

        private static byte[] FillPolygon(PointF[] polygon, int w, int h)
        {
            // One bit a pixel, rounded up to whole bytes: 10 x 3 pixels is 30 bits, so 4 bytes.
            byte[] mask = new byte[((long)w * h + 7) / 8];
            List<float> crossings = new List<float>();
            for (int y = 0; y < h; y++)
            {
                // Each row is tested at the vertical centre of its pixels.
                float yc = y + 0.5f;
                crossings.Clear();
                // j trails i by one and starts at the last point, so the closing edge from the
                // last point back to the first is included.
                for (int i = 0, j = polygon.Length - 1; i < polygon.Length; j = i++)
                {
                    PointF a = polygon[i], b = polygon[j];
                    // An edge counts when its two ends lie on opposite sides of the line. The
                    // half-open test counts a vertex on the line once. A horizontal edge is never
                    // counted, so the division below cannot be by zero.
                    if ((a.Y <= yc) != (b.Y <= yc))
                        crossings.Add(a.X + (yc - a.Y) * (b.X - a.X) / (b.Y - a.Y));
                }
                // After sorting, crossings 1 and 2 bound the first inside span, 3 and 4 the next,
                // and so on; an odd last crossing is left unpaired.
                crossings.Sort();
                for (int k = 0; k + 1 < crossings.Count; k += 2)
                {
                    // A pixel is filled when its centre x + 0.5 lies between the two crossings.
                    // For crossings 2.3 and 5.6, ceil(1.8) = 2 and floor(5.1) = 5, so pixels 2 to
                    // 5 are filled. The span is clamped to the image.
                    int x0 = Math.Max(0, (int)Math.Ceiling(crossings[k] - 0.5f));
                    int x1 = Math.Min(w - 1, (int)Math.Floor(crossings[k + 1] - 0.5f));
                    for (int x = x0; x <= x1; x++)
                    {
                        // For bit 10, the byte is 10 >> 3 = 1 and the mask is 0x80 >> 2 = 0x20, so
                        // the highest bit comes first.
                        long bit = (long)y * w + x;
                        mask[bit >> 3] |= (byte)(0x80 >> (int)(bit & 7));
                    }
                }
            }
            return mask;
        }

        #endregion

        #region Corrections

        /// <summary>Corrects chromatic aberrations in place; rowStride is in bytes.</summary>
        public static int CorrectCA(int w, int h, int rowStride, int bps, PBuffer image)
        {
            // The work buffer is rowStride x h bytes and is freed when the call returns. The image
            // is passed as both input and output, at offset 0.
            using (PBuffer work = MemoryManager.AllocMem((long)rowStride * h))
                return InteropPM.ca_correct(w, h, rowStride, bps, work, image, 0, image);
        }

        /// <summary>Reduces noise in place.</summary>
        public static int Denoise1(int denoisingStrength, int w, int h, int rowStride, int spp, int bps, PBuffer image)
        {
            // The same buffer is passed as input and output, so the result replaces the pixels.
            return InteropPM.Denoise1(denoisingStrength, w, h, rowStride, spp, bps, image, image);
        }

        /// <summary>
        /// The lenses the lens correction knows for the photo. The names come back to back, each
        /// as long as its length entry says; a negative length marks a lens that fits the camera
        /// but not the photo's lens data.
        /// </summary>
        public static LensMatchResult GetMatchingLenses(string fileName, string model, string lensInfo, float aperture, float focalLength)
        {
            int maxLenses = (int)InteropPMStructs.IDim.MAX_NB_LENS_MATCHES;
            // One length entry for each lens the native side can report.
            int[] lengths = new int[maxLenses];
            using (PBuffer names = MemoryManager.AllocMem((long)maxLenses * MaxLensNameLength))
            {
                int res = InteropPM.getMatchingLenses(fileName, model, lensInfo, aperture, focalLength, names, lengths);
                // The default result goes back unchanged when the call found nothing, keeping its
                // status code.
                LensMatchResult result = new LensMatchResult { StatusCode = res, StatusMessage = "", Lenses = new LensInfo[0] };
                if (res <= 0)
                    return result;
                byte[] bytes = names.GetByteArray();
                List<LensInfo> lenses = new List<LensInfo>();
                int position = 0;
                // Names are read in order, each starting where the last ended. Lengths {12, -8}
                // give bytes 0 to 11 as a matching lens and bytes 12 to 19 as a non-matching one,
                // decoded as ASCII.
                for (int i = 0; i < Math.Min(res, maxLenses); i++)
                {
                    int length = Math.Abs(lengths[i]);
                    lenses.Add(new LensInfo { CorrectionIndex = i, IsMatching = lengths[i] > 0, LensName = Encoding.ASCII.GetString(bytes, position, length) });
                    position += length;
                }
                result.Lenses = lenses.ToArray();
                return result;
            }
        }

        /// <summary>
        /// Corrects the lens distortion in place; the dimensions and row stride come back as the
        /// correction crops them.
        /// </summary>
        public static int LensCorrection(string fileName, string model, string lensInfo, float aperture, float focalLength, int lensIndex,
            ref int w, ref int h, ref int rowStride, bool alignRowStride, int spp, int bps, PBuffer image, long offset)
        {
            // The first three entries carry width, height and row stride both ways.
            int[] dimensions = new int[(int)InteropPMStructs.LpdmDim.CNT_IMAGE_DIMENSIONS];
            dimensions[0] = w;
            dimensions[1] = h;
            dimensions[2] = rowStride;
            int res = InteropPM.lensCorrectionWithLens(fileName, model, lensInfo, aperture, focalLength, lensIndex, dimensions, alignRowStride ? 1 : 0, spp, bps, image, offset, image);
            // The ref values change only on success; on failure the caller's dimensions stay as
            // they were.
            if (res > 0)
            {
                w = dimensions[0];
                h = dimensions[1];
                rowStride = dimensions[2];
            }
            return res;
        }

        public static long GetPyramLen(int w, int h)
        {
            // Passes the size straight through and returns the native result.
            return InteropPM.pyram_len(w, h);
        }

        #endregion
    }
}
