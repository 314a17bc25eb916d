// Stand-in for the TIFF reader of the native image libraries: the description of one page of a
// TIFF file and the position of its uncompressed rows.
using System;
using System.Collections.Generic;

namespace Quarevel.Engine
{
    internal sealed class TiffPage
    {
        public int Width, Height, Spp, Bps, SampleFormat, Compression, Photometric, Planar, Orientation, DpiX, DpiY, PageCount;
        public bool HasRawData, IsDng;
        public readonly TiffStructure Tiff;
        public readonly Dictionary<int, TiffStructure.Entry> Ifd;
        private long[] stripOffsets;
        private int rowsPerStrip;

        private TiffPage(TiffStructure tiff, Dictionary<int, TiffStructure.Entry> ifd)
        {
            Tiff = tiff;
            Ifd = ifd;
            Width = (int)tiff.Value(ifd, TiffStructure.TagWidth, 0);
            Height = (int)tiff.Value(ifd, TiffStructure.TagHeight, 0);
            Spp = (int)tiff.Value(ifd, TiffStructure.TagSamplesPerPixel, 1);
            Bps = (int)tiff.Value(ifd, TiffStructure.TagBitsPerSample, 1);
            SampleFormat = (int)tiff.Value(ifd, TiffStructure.TagSampleFormat, 1);
            Compression = (int)tiff.Value(ifd, TiffStructure.TagCompression, 1);
            Photometric = (int)tiff.Value(ifd, TiffStructure.TagPhotometric, 2);
            Planar = (int)tiff.Value(ifd, TiffStructure.TagPlanarConfig, 1);
            Orientation = (int)tiff.Value(ifd, TiffStructure.TagOrientation, 1);
            double factor = tiff.Value(ifd, TiffStructure.TagResolutionUnit, 2) == 3 ? 2.54 : 1.0;
            DpiX = (int)Math.Round(tiff.Rational(ifd, TiffStructure.TagXResolution) * factor);
            DpiY = (int)Math.Round(tiff.Rational(ifd, TiffStructure.TagYResolution) * factor);
            TiffStructure.Entry e;
            if (ifd.TryGetValue(TiffStructure.TagStripOffsets, out e))
                stripOffsets = tiff.Values(e);
            rowsPerStrip = (int)Math.Min(tiff.Value(ifd, TiffStructure.TagRowsPerStrip, Height), Math.Max(1, Height));
        }

        /// <summary>Page number page of a TIFF file's data; null when it is no TIFF or has no such page.</summary>
        public static TiffPage Read(byte[] data, int page)
        {
            TiffStructure tiff = TiffStructure.Parse(data, 0);
            if (tiff == null)
                return null;
            List<Dictionary<int, TiffStructure.Entry>> pages = tiff.ReadPages();
            if (page < 0 || page >= pages.Count)
                return null;
            TiffPage result = new TiffPage(tiff, pages[page]);
            result.PageCount = pages.Count;
            result.IsDng = pages[0].ContainsKey(TiffStructure.TagDngVersion);
            return result;
        }

        /// <summary>
        /// The page holding the sensor data of a raw file (colour filter array or linear raw),
        /// searched among the pages and their sub-pages; null when there is none.
        /// </summary>
        public static TiffPage ReadRaw(byte[] data)
        {
            TiffStructure tiff = TiffStructure.Parse(data, 0);
            if (tiff == null)
                return null;
            List<Dictionary<int, TiffStructure.Entry>> candidates = tiff.ReadPages();
            for (int i = 0; i < candidates.Count && i < 64; i++)
            {
                TiffStructure.Entry e;
                if (candidates[i].TryGetValue(TiffStructure.TagSubIfds, out e))
                {
                    int next;
                    foreach (long offset in tiff.Values(e))
                        candidates.Add(tiff.ReadIfd((int)offset, out next));
                }
                long photometric = tiff.Value(candidates[i], TiffStructure.TagPhotometric, 0);
                if (photometric == 32803 || photometric == 34892)
                {
                    TiffPage page = new TiffPage(tiff, candidates[i]);
                    page.HasRawData = true;
                    return page;
                }
            }
            return null;
        }

        public int BytesPerSample { get { return Bps / 8; } }

        public bool IsGrey { get { return Photometric == 0 || Photometric == 1; } }

        /// <summary>True when the rows can be read straight from the file.</summary>
        public bool IsUncompressedChunky
        {
            get { return Compression == 1 && (Planar == 1 || Spp == 1) && stripOffsets != null && Bps % 8 == 0; }
        }

        /// <summary>Position in the file of row y of an uncompressed page.</summary>
        public long RowPosition(int y)
        {
            int strip = y / rowsPerStrip;
            return stripOffsets[Math.Min(strip, stripOffsets.Length - 1)] + (long)(y - strip * rowsPerStrip) * Width * Spp * BytesPerSample;
        }

        /// <summary>The integer sample at pos, scaled to 16 bits.</summary>
        public int Sample16(long pos)
        {
            byte[] d = Tiff.Data;
            int value;
            if (Bps == 8)
                value = d[pos] * 257;
            else
                value = Tiff.LittleEndian ? d[pos] | (d[pos + 1] << 8) : (d[pos] << 8) | d[pos + 1];
            return Photometric == 0 ? 65535 - value : value;
        }

        public float SampleFloat(long pos)
        {
            byte[] d = Tiff.Data;
            if (Tiff.LittleEndian == BitConverter.IsLittleEndian)
                return BitConverter.ToSingle(d, (int)pos);
            return BitConverter.ToSingle(new byte[] { d[pos + 3], d[pos + 2], d[pos + 1], d[pos] }, 0);
        }
    }
}
