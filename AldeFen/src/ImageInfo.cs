using System;
using Quarevel.Misc;

namespace AldeFen
{
    /// <summary>
    /// What the image libraries report about an image file before its pixels are read: the info
    /// array of the format's info call, the chromaticities of a Radiance file and the metadata
    /// blocks (EXIF, GPS, ICC profile, IPTC).
    /// </summary>
    public class ImageInfo : IDisposable
    {
        /// <summary>
        /// Layout of the info array (72 ints): width, height, samples per pixel, bits per sample,
        /// x and y resolution (dpi; sensor size for raws), EXIF orientation, flip (3 = 180, 5 =
        /// turn 270, 6 = turn 90), a reserved slot, sample format (1 integer, 3 float), format
        /// index (45 = raw sensor data), ICC profile length, IPTC length, page count, raw colour
        /// scaling without highlights in thousandths and the non-raw DNG flag.
        /// </summary>
        public const int IndexWidth = 0, IndexHeight = 1, IndexSpp = 2, IndexBps = 3, IndexXResolution = 4, IndexYResolution = 5,
            IndexOrientation = 6, IndexFlip = 7, IndexSampleFormat = 9, IndexFormat = 10, IndexIccLength = 11, IndexIptcLength = 12,
            IndexPages = 13, IndexRawColorScaling = 14, IndexNonRawDng = 15;
        public const int InfoLength = 72;
        public const int FormatIndexRaw = 45;
        public const int SampleFormatFloat = 3;

        private int[] infoBuffer;
        private int[] exifBuffer;

        public ImageInfo(int[] info, int page, EImageFormatType format, float[] rgbwCoords)
        {
            infoBuffer = info;
            Page = page;
            ImageFormat = format;
            RgbwCoords = rgbwCoords;
        }

        public int[] InfoBuffer { get { return infoBuffer; } }

        public int Page { get; private set; }

        public EImageFormatType ImageFormat { get; private set; }

        public float[] RgbwCoords { get; private set; }

        public int Width { get { return infoBuffer[IndexWidth]; } set { infoBuffer[IndexWidth] = value; } }

        public int Height { get { return infoBuffer[IndexHeight]; } set { infoBuffer[IndexHeight] = value; } }

        public int SamplesPerPixel { get { return infoBuffer[IndexSpp]; } }

        public int BitsPerSample { get { return infoBuffer[IndexBps]; } set { infoBuffer[IndexBps] = value; } }

        public int XResolution { get { return infoBuffer[IndexXResolution]; } }

        public int YResolution { get { return infoBuffer[IndexYResolution]; } }

        public int Orientation { get { return infoBuffer[IndexOrientation]; } }

        public int Flip { get { return infoBuffer[IndexFlip]; } }

        public float RawColorScalingNoHL
        {
            get { return infoBuffer[IndexRawColorScaling] / 1000f; }
            set { infoBuffer[IndexRawColorScaling] = (int)Math.Round(value * 1000f); }
        }

        public bool IsNonRawDNG { get { return infoBuffer[IndexNonRawDng] != 0; } }

        /// <summary>16-bit half floats, which the merge cannot read.</summary>
        public bool IsTiff16FloatingPointFormat
        {
            get { return BitsPerSample == 16 && infoBuffer[IndexSampleFormat] == SampleFormatFloat; }
        }

        /// <summary>The EXIF values in the layout ExifInfo reads; zeroed when the file has none.</summary>
        public int[] ExifBuffer
        {
            get { return exifBuffer ?? (exifBuffer = new int[(int)InteropPMStructs.IDim.LEN_EXIFBUF]); }
            set { exifBuffer = value; }
        }

        public ExifInfo ExifInfo { get { return new ExifInfo(ExifBuffer); } }

        public int[] GpsBuffer { get; set; }

        public byte[] IccProfile { get; set; }

        public int IccProfileLength { get { return IccProfile == null ? 0 : IccProfile.Length; } }

        public byte[] IptcBuffer { get; set; }

        public int IptcLen { get { return IptcBuffer == null ? 0 : IptcBuffer.Length; } }

        /// <summary>A copy holding the same arrays; disposing it leaves this info as it is.</summary>
        public ImageInfo Copy()
        {
            return (ImageInfo)MemberwiseClone();
        }

        public void Dispose()
        {
            exifBuffer = null;
            GpsBuffer = null;
            IccProfile = null;
            IptcBuffer = null;
        }
    }
}
