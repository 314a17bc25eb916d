// Stand-in for the file information calls of the native image libraries: what a JPEG, TIFF,
// PNG, PSD, Radiance, EXR or raw file holds before its pixels are read, its EXIF values and its
// ICC profile.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;

namespace Quarevel.Engine
{
    public static class FileInfoOperations
    {
        // Info array: width, height, spp, bps, x and y resolution, EXIF orientation, flip,
        // (reserved), sample format, format index (45 = raw sensor data), ICC length, IPTC length,
        // page count, raw colour scaling in thousandths, non-raw DNG flag.
        private const int InfoOrientation = 6, InfoFlip = 7, InfoSampleFormat = 9, InfoFormat = 10, InfoIccLength = 11,
            InfoPages = 13, InfoNonRawDng = 15;
        private const int FormatIndexRaw = 45;

        // EXIF array: exposure time and f-number as numerator/denominator in 0..3, exposure bias
        // in thousandths of EV in 4, ISO in 5, orientation in 7, focal length in 10..11, the
        // embedded JPEG thumbnail's file offset and length in 16..17, the settings' XMP packet's
        // offset and length in 21..22, camera model (64 bytes)
        // from 23, capture time (20 bytes) from 39, lens model (64 bytes) from 44.
        private const int ExifExposure = 0, ExifAperture = 2, ExifBias = 4, ExifIso = 5, ExifOrientation = 7, ExifFocalLength = 10,
            ExifThumbOffset = 16, ExifThumbLength = 17, ExifXmpOffset = 21, ExifXmpLength = 22, ExifModel = 23, ExifTime = 39, ExifLens = 44;

        /// <summary>infojpg(fileName, info): the info array of a JPEG; 1, or -1 when it is no JPEG.</summary>
        public static object infojpg(object[] args)
        {
            string fileName = (string)args[0];
            int[] info = (int[])args[1];
            JpegHeader jpeg = JpegHeader.Read(fileName);
            if (jpeg == null)
                return -1;
            int orientation = 1, dpiX = jpeg.DpiX, dpiY = jpeg.DpiY;
            if (jpeg.Exif != null)
            {
                int next;
                Dictionary<int, TiffStructure.Entry> ifd0 = jpeg.Exif.ReadIfd(jpeg.Exif.FirstIfd, out next);
                orientation = (int)jpeg.Exif.Value(ifd0, TiffStructure.TagOrientation, 1);
                if (dpiX == 0)
                    dpiX = dpiY = (int)Math.Round(jpeg.Exif.Rational(ifd0, TiffStructure.TagXResolution));
            }
            byte[] icc = jpeg.IccProfile;
            Fill(info, jpeg.Width, jpeg.Height, jpeg.Components, jpeg.Precision, dpiX, dpiY, orientation);
            Set(info, InfoIccLength, icc == null ? 0 : icc.Length);
            Set(info, InfoPages, 1);
            return 1;
        }

        /// <summary>infotif(fileName, page, info): the info array of a TIFF page; 1, or -1.</summary>
        public static object infotif(object[] args)
        {
            return TiffInfo((string)args[0], (int)args[1], (int[])args[2]);
        }

        /// <summary>getTiffInfo(fileName, info): the info array of the first page of a TIFF.</summary>
        public static object getTiffInfo(object[] args)
        {
            return TiffInfo((string)args[0], 0, (int[])args[1]);
        }

        private static int TiffInfo(string fileName, int page, int[] info)
        {
            byte[] data = File.ReadAllBytes(fileName);
            if (FileReadOperations.IsPng(data))
            {
                using (Bitmap png = new Bitmap(new MemoryStream(data)))
                    Fill(info, png.Width, png.Height, 3, 8, (int)png.HorizontalResolution, (int)png.VerticalResolution, 1);
                Set(info, InfoPages, 1);
                return 1;
            }
            TiffPage tiff = TiffPage.Read(data, page);
            if (tiff == null || tiff.Width <= 0 || tiff.Height <= 0)
                return -1;
            FillTiff(info, tiff);
            return 1;
        }

        private static void FillTiff(int[] info, TiffPage tiff)
        {
            Fill(info, tiff.Width, tiff.Height, tiff.Spp, tiff.Bps, tiff.DpiX, tiff.DpiY, tiff.Orientation);
            TiffStructure.Entry icc;
            Set(info, InfoIccLength, tiff.Ifd.TryGetValue(TiffStructure.TagIcc, out icc) ? icc.Count : 0);
            Set(info, InfoSampleFormat, tiff.SampleFormat);
            Set(info, InfoPages, tiff.PageCount);
        }

        /// <summary>
        /// getPsdInfo(fileName, info): the info array of a PSD. Grey files report one sample,
        /// RGB files three, or four when they carry more channels.
        /// </summary>
        public static object getPsdInfo(object[] args)
        {
            int[] info = (int[])args[1];
            PsdFile psd = PsdFile.Read((string)args[0]);
            if (psd == null || (psd.Mode != PsdFile.ModeGrey && psd.Mode != PsdFile.ModeRgb) || (psd.Depth != 8 && psd.Depth != 16 && psd.Depth != 32))
                return -1;
            int spp = psd.Mode == PsdFile.ModeGrey ? 1 : Math.Min(psd.Channels, 4);
            Fill(info, psd.Width, psd.Height, spp, psd.Depth, psd.Dpi, psd.Dpi, 1);
            Set(info, InfoIccLength, psd.IccProfile == null ? 0 : psd.IccProfile.Length);
            Set(info, InfoSampleFormat, psd.Depth == 32 ? 3 : 1);
            return 1;
        }

        /// <summary>
        /// rgbe_dim(fileName, rgbwCoords, info): the info array of a Radiance file. rgbwCoords[0]
        /// is 1 when the file gives its primaries, which follow in 1..8.
        /// </summary>
        public static object rgbe_dim(object[] args)
        {
            float[] rgbw = (float[])args[1];
            int[] info = (int[])args[2];
            RadianceFile hdr = RadianceFile.Read((string)args[0]);
            if (hdr == null)
                return -1;
            Fill(info, hdr.Width, hdr.Height, 3, 32, 0, 0, 1);
            Set(info, InfoSampleFormat, 3);
            if (rgbw != null && rgbw.Length >= 9 && hdr.Primaries != null)
            {
                rgbw[0] = 1;
                Array.Copy(hdr.Primaries, 0, rgbw, 1, 8);
            }
            return 1;
        }

        /// <summary>pmexr_dim(fileName, info): the size of an OpenEXR image from its data window.</summary>
        public static object pmexr_dim(object[] args)
        {
            int[] info = (int[])args[1];
            byte[] data = File.ReadAllBytes((string)args[0]);
            if (data.Length < 8 || BitConverter.ToInt32(data, 0) != 20000630)
                return -1;
            int pos = 8;
            while (pos < data.Length && data[pos] != 0)
            {
                string name = ExrFile.Text(data, ref pos);
                string type = ExrFile.Text(data, ref pos);
                if (pos + 4 > data.Length)
                    return -1;
                int size = BitConverter.ToInt32(data, pos);
                pos += 4;
                if (name == "dataWindow" && type == "box2i" && size == 16 && pos + 16 <= data.Length)
                {
                    int w = BitConverter.ToInt32(data, pos + 8) - BitConverter.ToInt32(data, pos) + 1;
                    int h = BitConverter.ToInt32(data, pos + 12) - BitConverter.ToInt32(data, pos + 4) + 1;
                    Fill(info, w, h, 3, 32, 0, 0, 1);
                    Set(info, InfoSampleFormat, 3);
                    return 1;
                }
                pos += size;
            }
            return -1;
        }

        /// <summary>
        /// get_raw_info(fileName, rgbwCoords, info): for a TIFF-based raw file, the sensor data's
        /// size with format index 45; for a DNG without sensor data, its image with the non-raw
        /// DNG flag; for another TIFF, its first page. -1 for anything else.
        /// </summary>
        public static object get_raw_info(object[] args)
        {
            int[] info = (int[])args[2];
            byte[] data = File.ReadAllBytes((string)args[0]);
            TiffPage main = TiffPage.Read(data, 0);
            if (main == null)
                return -1;
            TiffPage raw = TiffPage.ReadRaw(data);
            if (raw != null)
            {
                Fill(info, raw.Width, raw.Height, 3, 16, raw.Width, raw.Height, main.Orientation);
                Set(info, InfoFormat, FormatIndexRaw);
                return 1;
            }
            FillTiff(info, main);
            Set(info, InfoNonRawDng, main.IsDng ? 1 : 0);
            return 1;
        }

        /// <summary>
        /// get_exif_data(fileName, imageType, exifBuf, gpsBuf): the EXIF values of a JPEG or TIFF
        /// file; 1 when the file has EXIF, 0 when not.
        /// </summary>
        public static object get_exif_data(object[] args)
        {
            int[] exif = (int[])args[2];
            byte[] data = File.ReadAllBytes((string)args[0]);
            TiffStructure tiff;
            if (data.Length > 2 && data[0] == 0xFF && data[1] == 0xD8)
            {
                JpegHeader jpeg = JpegHeader.Read(data);
                tiff = jpeg == null ? null : jpeg.Exif;
            }
            else
                tiff = TiffStructure.Parse(data, 0);
            if (exif != null && exif.Length > ExifXmpLength)
                XmpOperations.Find(data, out exif[ExifXmpOffset], out exif[ExifXmpLength]);
            if (tiff == null || exif == null || exif.Length < ExifLens + 16)
                return exif != null && exif.Length > ExifXmpLength && exif[ExifXmpLength] > 0 ? 1 : 0;

            int next, unused;
            Dictionary<int, TiffStructure.Entry> ifd0 = tiff.ReadIfd(tiff.FirstIfd, out next);
            Dictionary<int, TiffStructure.Entry> sub = new Dictionary<int, TiffStructure.Entry>();
            TiffStructure.Entry e;
            if (ifd0.TryGetValue(TiffStructure.TagExifIfd, out e))
                sub = tiff.ReadIfd((int)tiff.Value(e, 0), out unused);

            SetRational(tiff, sub, TiffStructure.TagExposureTime, exif, ExifExposure);
            SetRational(tiff, sub, TiffStructure.TagFNumber, exif, ExifAperture);
            SetRational(tiff, sub, TiffStructure.TagFocalLength, exif, ExifFocalLength);
            exif[ExifBias] = (int)Math.Round(tiff.Rational(sub, TiffStructure.TagExposureBias) * 1000);
            exif[ExifIso] = (int)tiff.Value(sub, TiffStructure.TagIso, 0);
            exif[ExifOrientation] = (int)tiff.Value(ifd0, TiffStructure.TagOrientation, 1);
            if (next > 0 && data[0] == 0xFF)
            {
                Dictionary<int, TiffStructure.Entry> ifd1 = tiff.ReadIfd(next, out unused);
                long thumbOffset = tiff.Value(ifd1, TiffStructure.TagJpegOffset, 0);
                if (thumbOffset > 0)
                {
                    exif[ExifThumbOffset] = tiff.Start + (int)thumbOffset;
                    exif[ExifThumbLength] = (int)tiff.Value(ifd1, TiffStructure.TagJpegLength, 0);
                }
            }
            SetText(exif, ExifModel, 64, tiff.Text(ifd0, TiffStructure.TagModel));
            SetText(exif, ExifTime, 20, tiff.Text(sub, TiffStructure.TagDateTimeOriginal) ?? tiff.Text(ifd0, TiffStructure.TagDateTime));
            SetText(exif, ExifLens, 64, tiff.Text(sub, TiffStructure.TagLensModel));
            return 1;
        }

        private static void SetRational(TiffStructure tiff, Dictionary<int, TiffStructure.Entry> ifd, int tag, int[] exif, int index)
        {
            TiffStructure.Entry e;
            long numerator, denominator;
            if (!ifd.TryGetValue(tag, out e))
                return;
            tiff.Rational(e, out numerator, out denominator);
            while (numerator > int.MaxValue || denominator > int.MaxValue)
            {
                numerator /= 2;
                denominator /= 2;
            }
            exif[index] = (int)numerator;
            exif[index + 1] = (int)denominator;
        }

        private static void SetText(int[] exif, int index, int maxBytes, string text)
        {
            if (string.IsNullOrEmpty(text))
                return;
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            Buffer.BlockCopy(bytes, 0, exif, index * 4, Math.Min(bytes.Length, maxBytes - 1));
        }

        /// <summary>extract_profile(fileName, profileBuf): copies the embedded ICC profile; its length, or 0.</summary>
        public static object extract_profile(object[] args)
        {
            string fileName = (string)args[0];
            byte[] profileBuf = (byte[])args[1];
            byte[] data = File.ReadAllBytes(fileName);
            byte[] profile = null;
            if (data.Length > 2 && data[0] == 0xFF && data[1] == 0xD8)
            {
                JpegHeader jpeg = JpegHeader.Read(data);
                profile = jpeg == null ? null : jpeg.IccProfile;
            }
            else if (data.Length > 4 && data[0] == '8' && data[1] == 'B')
            {
                PsdFile psd = PsdFile.Read(fileName);
                profile = psd == null ? null : psd.IccProfile;
            }
            else
            {
                TiffPage tiff = TiffPage.Read(data, 0);
                TiffStructure.Entry e;
                if (tiff != null && tiff.Ifd.TryGetValue(TiffStructure.TagIcc, out e))
                {
                    profile = new byte[e.Count];
                    Array.Copy(data, e.ValueOffset, profile, 0, e.Count);
                }
            }
            if (profile == null || profileBuf == null)
                return 0;
            int length = Math.Min(profile.Length, profileBuf.Length);
            Array.Copy(profile, profileBuf, length);
            return length;
        }

        /// <summary>The flip for an EXIF orientation: 3 turns 180, 6 turns 90 and 5 turns 270 degrees clockwise.</summary>
        internal static int FlipFromOrientation(int orientation)
        {
            switch (orientation)
            {
                case 3: return 3;
                case 6: return 6;
                case 8: return 5;
                default: return 0;
            }
        }

        private static void Fill(int[] info, int w, int h, int spp, int bps, int dpiX, int dpiY, int orientation)
        {
            Set(info, 0, w);
            Set(info, 1, h);
            Set(info, 2, spp);
            Set(info, 3, bps);
            Set(info, 4, dpiX);
            Set(info, 5, dpiY);
            Set(info, InfoOrientation, orientation);
            Set(info, InfoFlip, FlipFromOrientation(orientation));
            Set(info, InfoSampleFormat, 1);
        }

        private static void Set(int[] info, int index, int value)
        {
            if (info != null && index < info.Length)
                info[index] = value;
        }
    }
}
