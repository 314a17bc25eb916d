using System;
using System.Drawing;
using System.IO;
using Quarevel.Misc;

namespace AldeFen
{
    /// <summary>
    /// Sizes, strides and file information shared by the image code.
    /// </summary>
    public static class QuarevelLib
    {
        /// <summary>Row length in samples, padded to a multiple of 4.</summary>
        public static int CalcRowStride(int w, int spp)
        {
            return (w * spp + 3) & ~3;
        }

        /// <summary>
        /// Bytes of one image: a batch image is stored flat (width * spp per row), a single image
        /// with its padded row stride.
        /// </summary>
        public static long GetImageBufferSize(bool isBatch, int w, int h, int rowStride, int spp, int bytesPerSample)
        {
            long rowLength = isBatch ? (long)w * spp : rowStride;
            return rowLength * h * bytesPerSample;
        }

        public static long GetImageBufferSize(bool isBatch, int w, int h, int spp, int bytesPerSample)
        {
            return GetImageBufferSize(isBatch, w, h, CalcRowStride(w, spp), spp, bytesPerSample);
        }

        /// <summary>The size whose longer side is maxSide, with the aspect ratio kept.</summary>
        public static Size GetProportionalSize(Size originalSize, int maxSide)
        {
            if (originalSize.Width <= 0 || originalSize.Height <= 0)
                return Size.Empty;
            if (originalSize.Width >= originalSize.Height)
                return new Size(maxSide, Math.Max(1, (int)Math.Round((double)maxSide * originalSize.Height / originalSize.Width)));
            return new Size(Math.Max(1, (int)Math.Round((double)maxSide * originalSize.Width / originalSize.Height)), maxSide);
        }

        /// <summary>The largest size of the original's aspect ratio that fits in fitSize.</summary>
        public static Size GetProportionalSize(this Size originalSize, Size fitSize)
        {
            if (originalSize.Width <= 0 || originalSize.Height <= 0)
                return Size.Empty;
            double scale = Math.Min((double)fitSize.Width / originalSize.Width, (double)fitSize.Height / originalSize.Height);
            return new Size(Math.Max(1, (int)(originalSize.Width * scale)), Math.Max(1, (int)(originalSize.Height * scale)));
        }

        /// <summary>
        /// The original reduced by ratio, rounding up as the pyramid halvings do; a ratio of 1 or
        /// less keeps the original size.
        /// </summary>
        public static Size GetBasePreviewSize(Size originalSize, int ratio)
        {
            if (ratio <= 1)
                return originalSize;
            return new Size((originalSize.Width + ratio - 1) / ratio, (originalSize.Height + ratio - 1) / ratio);
        }

        /// <summary>
        /// The fit size with its height recomputed from the model's aspect ratio, so that the
        /// preview pixels stay square.
        /// </summary>
        public static Size GetBasePreviewSizeForContrastOptimizer(Size fitSize, Size modelSize)
        {
            if (modelSize.Width <= 0)
                return fitSize;
            int h = (int)Math.Round((double)fitSize.Width * modelSize.Height / modelSize.Width);
            return new Size(fitSize.Width, Math.Max(1, h));
        }

        /// <summary>The number of halvings (rounding up) that bring the longer side to targetDim or below.</summary>
        public static int LevelForTargetDim(int targetDim, int w, int h)
        {
            int levelW = w, levelH = h;
            return LevelForTargetDim(targetDim, w, h, ref levelW, ref levelH);
        }

        public static int LevelForTargetDim(int targetDim, int w, int h, ref int levelW, ref int levelH)
        {
            int level = 0;
            levelW = w;
            levelH = h;
            while (Math.Max(levelW, levelH) > targetDim && Math.Min(levelW, levelH) > 1)
            {
                levelW = (levelW + 1) >> 1;
                levelH = (levelH + 1) >> 1;
                level++;
            }
            return level;
        }

        /// <summary>Spreads flat rows (w * spp samples) out to the padded row stride, in place.</summary>
        public static int FillRowStride(int w, int h, int spp, int bps, PBuffer buffer)
        {
            return FillRowStride(w, h, spp, bps, w * spp, CalcRowStride(w, spp), buffer);
        }

        public static int FillRowStride(int w, int h, int spp, int bps, int inRowStride, int outRowStride, PBuffer buffer)
        {
            return InteropPM.fillRowStride(w, h, spp, bps, inRowStride, outRowStride, buffer, buffer);
        }

        /// <summary>Mean and median bin of a histogram of an image of w x h pixels.</summary>
        public static void CalcMeanAndMedian(int[] histogram, int w, int h, int bps, ref int mean, ref int median)
        {
            long count = (long)w * h;
            if (histogram == null || count <= 0)
                return;
            double sum = 0;
            long seen = 0;
            median = -1;
            for (int i = 0; i < histogram.Length; i++)
            {
                sum += (double)i * histogram[i];
                seen += histogram[i];
                if (median < 0 && seen * 2 >= count)
                    median = i;
            }
            if (median < 0)
                median = histogram.Length - 1;
            mean = (int)Math.Round(sum / count);
        }

        /// <summary>
        /// Records the processing method and its settings on the photo; the writers embed them in
        /// the saved file.
        /// </summary>
        public static void InsertXmpData(int method, float[] settings, PhotoImage photo)
        {
            if (photo == null)
                return;
            photo.ProcessingMethod = method;
            photo.ToneMappingSettings = settings;
        }

        /// <summary>
        /// Reads everything but the pixels of an image file: the info array of its format, its
        /// EXIF and GPS blocks and its ICC profile. Null when the file is not of that format.
        /// </summary>
        public static ImageInfo GetImageFileInfo(string fileName, EImageFormatType format)
        {
            int[] info = new int[ImageInfo.InfoLength];
            float[] rgbwCoords = new float[21];
            int res;
            switch (format)
            {
                case EImageFormatType.FileFormatJpg:
                    res = InteropPM.GetJpegInfo(fileName, info);
                    break;
                case EImageFormatType.FileFormatTiff:
                case EImageFormatType.FileFormatTif32:
                    res = InteropPM.GetTiffInfo(fileName, 0, info);
                    break;
                case EImageFormatType.FileFormatPsd16:
                case EImageFormatType.FileFormatPsd32:
                    res = InteropPM.GetPsdInfo(fileName, info);
                    break;
                case EImageFormatType.FileFormatHdr:
                    res = InteropPM.GetRgbeInfo(fileName, rgbwCoords, info);
                    break;
                case EImageFormatType.FileFormatExr:
                    res = InteropPM.GetExrInfo(fileName, info);
                    break;
                case EImageFormatType.FileFormatRaw:
                case EImageFormatType.FileFormatDNG16:
                case EImageFormatType.FileFormatDNG32:
                    res = InteropPM.GetRawInfo(fileName, rgbwCoords, info);
                    break;
                case EImageFormatType.FileFormatBmp:
                    res = InteropPM.GetBmpInfo(fileName, info);
                    break;
                default:
                    return null;
            }
            if (res <= 0)
                return null;

            ImageInfo imageInfo = new ImageInfo(info, 0, format, rgbwCoords);
            int[] exifBuffer = new int[(int)InteropPMStructs.IDim.LEN_EXIFBUF];
            int[] gpsBuffer = new int[(int)InteropPMStructs.IDim.LEN_EXIFBUF];
            if (InteropPM.GetExifData(fileName, (int)format, exifBuffer, gpsBuffer) > 0)
            {
                imageInfo.ExifBuffer = exifBuffer;
                imageInfo.GpsBuffer = gpsBuffer;
            }
            if (info[ImageInfo.IndexIccLength] > 0)
            {
                byte[] profile = new byte[info[ImageInfo.IndexIccLength]];
                if (InteropPM.ExtractColorProfile(fileName, profile) > 0)
                    imageInfo.IccProfile = profile;
            }
            return imageInfo;
        }

        /// <summary>
        /// The ICC profile of a standard colour space, read from the application's Profiles
        /// folder; null when it is not there.
        /// </summary>
        public static byte[] GetColorProfileBuffer(EColorProfile colorProfile)
        {
            string name;
            switch (colorProfile)
            {
                case EColorProfile.profileSRGB:
                    name = "sRGB.icc";
                    break;
                case EColorProfile.profileProPhotoRGB:
                    name = "ProPhoto.icc";
                    break;
                default:
                    return null;
            }
            string path = Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Profiles"), name);
            return File.Exists(path) ? File.ReadAllBytes(path) : null;
        }

        /// <summary>
        /// The EXIF block (with GPS and orientation) as written into a file; get_exif_count gives
        /// the number of bytes it takes.
        /// </summary>
        public static byte[] GetBinaryMetadata(int[] exifBuffer, int[] gpsBuffer, int orientation)
        {
            if (exifBuffer == null)
                return null;
            int[] gps = gpsBuffer ?? new int[(int)InteropPMStructs.IDim.LEN_EXIFBUF];
            int[] exifCount = new int[1], exifDataLen = new int[1], gpsCount = new int[1], gpsDataLen = new int[1];
            int[] modelLen = new int[1], makeLen = new int[1], dateTimeLen = new int[1], gpsDateLen = new int[1], lensInfoLen = new int[1];
            byte[] makeInfo = new byte[64];
            int size = InteropPM.get_exif_count(exifBuffer, exifCount, exifDataLen, gps, gpsCount, gpsDataLen,
                modelLen, makeLen, dateTimeLen, gpsDateLen, lensInfoLen, makeInfo);
            if (size <= 0)
                return null;
            byte[] metadata = new byte[size];
            int written = InteropPM.write_exif_buf(exifCount[0], exifDataLen[0], gpsCount[0], gpsDataLen[0], modelLen[0], makeLen[0],
                dateTimeLen[0], gpsDateLen[0], orientation, exifBuffer, gps, makeInfo, metadata);
            if (written <= 0)
                return null;
            if (written < size)
                Array.Resize(ref metadata, written);
            return metadata;
        }
    }
}
