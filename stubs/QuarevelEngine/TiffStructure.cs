// Stand-in for the TIFF and EXIF parsing of the native image libraries: reads the directories
// (IFDs) of a TIFF structure, whether a TIFF file or the EXIF block of a JPEG.
using System;
using System.Collections.Generic;
using System.Text;

namespace Quarevel.Engine
{
    /// <summary>
    /// Reads a TIFF byte layout held in memory. Parse accepts the data only when it finds the II or
    /// MM byte-order mark followed by the value 42. ReadIfd turns one directory into a map from tag
    /// to entry and records where each value sits: inline when it fits in four bytes, otherwise at
    /// an offset counted from the header. It drops any entry whose value runs past the data.
    /// ReadPages follows the next-directory links and stops at zero or after 1000 directories. The
    /// Value, Rational and Text readers then read entries in the byte order found.
    /// </summary>
    internal sealed class TiffStructure
    {
        public struct Entry
        {
            public int Type;
            public int Count;
            public int ValueOffset;
        }

        public const int TagWidth = 256, TagHeight = 257, TagBitsPerSample = 258, TagCompression = 259, TagPhotometric = 262,
            TagMake = 271, TagModel = 272, TagStripOffsets = 273, TagOrientation = 274, TagSamplesPerPixel = 277, TagRowsPerStrip = 278,
            TagStripByteCounts = 279, TagXResolution = 282, TagYResolution = 283, TagPlanarConfig = 284, TagResolutionUnit = 296,
            TagDateTime = 306, TagXmp = 700, TagSubIfds = 330, TagJpegOffset = 513, TagJpegLength = 514, TagSampleFormat = 339,
            TagIptc = 33723, TagExifIfd = 34665, TagIcc = 34675, TagExposureTime = 33434, TagFNumber = 33437, TagIso = 34855,
            TagDateTimeOriginal = 36867, TagExposureBias = 37380, TagFocalLength = 37386, TagLensModel = 42036, TagDngVersion = 50706;

        private readonly byte[] data;
        private readonly int start;
        private readonly bool little;

        private TiffStructure(byte[] data, int start, bool little)
        {
            this.data = data;
            this.start = start;
            this.little = little;
        }

        public byte[] Data { get { return data; } }

        /// <summary>Position of the header in the data; the offsets in the structure count from it.</summary>
        public int Start { get { return start; } }

        /// <summary>The structure whose header starts at start; null when there is no TIFF header.</summary>
        public static TiffStructure Parse(byte[] data, int start)
        {
            if (data == null || start < 0 || start + 8 > data.Length)
                return null;
            bool little;
            if (data[start] == 'I' && data[start + 1] == 'I')
                little = true;
            else if (data[start] == 'M' && data[start + 1] == 'M')
                little = false;
            else
                return null;
            TiffStructure tiff = new TiffStructure(data, start, little);
            return tiff.UInt16(start + 2) == 42 ? tiff : null;
        }

        public int FirstIfd { get { return (int)UInt32(start + 4); } }

        /// <summary>The entries of the directory at offset (relative to the header), by tag.</summary>
        public Dictionary<int, Entry> ReadIfd(int offset, out int nextIfd)
        {
            Dictionary<int, Entry> entries = new Dictionary<int, Entry>();
            nextIfd = 0;
            int pos = start + offset;
            if (offset <= 0 || pos + 2 > data.Length)
                return entries;
            int count = UInt16(pos);
            pos += 2;
            for (int i = 0; i < count && pos + 12 <= data.Length; i++, pos += 12)
            {
                Entry e = new Entry { Type = UInt16(pos + 2), Count = (int)UInt32(pos + 4) };
                long size = (long)TypeSize(e.Type) * e.Count;
                e.ValueOffset = size <= 4 ? pos + 8 : start + (int)UInt32(pos + 8);
                if (e.ValueOffset + size <= data.Length)
                    entries[UInt16(pos)] = e;
            }
            if (pos + 4 <= data.Length)
                nextIfd = (int)UInt32(pos);
            return entries;
        }

        /// <summary>The directories of the file, following the chain from the first one.</summary>
        public List<Dictionary<int, Entry>> ReadPages()
        {
            List<Dictionary<int, Entry>> pages = new List<Dictionary<int, Entry>>();
            int offset = FirstIfd;
            while (offset > 0 && pages.Count < 1000)
            {
                pages.Add(ReadIfd(offset, out offset));
            }
            return pages;
        }

        public static int TypeSize(int type)
        {
            switch (type)
            {
                case 3: case 8: return 2;
                case 4: case 9: case 11: return 4;
                case 5: case 10: case 12: return 8;
                default: return 1;
            }
        }

        public long Value(Entry e, int index)
        {
            int pos = e.ValueOffset + index * TypeSize(e.Type);
            switch (e.Type)
            {
                case 3: return UInt16(pos);
                case 8: return (short)UInt16(pos);
                case 4: return UInt32(pos);
                case 9: return (int)UInt32(pos);
                case 5: case 10: return UInt32(pos);
                default: return data[pos];
            }
        }

        public long Value(Dictionary<int, Entry> ifd, int tag, long defaultValue)
        {
            Entry e;
            return ifd.TryGetValue(tag, out e) && e.Count > 0 ? Value(e, 0) : defaultValue;
        }

        public long[] Values(Entry e)
        {
            long[] values = new long[e.Count];
            for (int i = 0; i < values.Length; i++)
                values[i] = Value(e, i);
            return values;
        }

        /// <summary>Numerator and denominator of a rational entry.</summary>
        public void Rational(Entry e, out long numerator, out long denominator)
        {
            numerator = denominator = 0;
            if (e.Type != 5 && e.Type != 10)
                return;
            numerator = e.Type == 10 ? (int)UInt32(e.ValueOffset) : UInt32(e.ValueOffset);
            denominator = e.Type == 10 ? (int)UInt32(e.ValueOffset + 4) : UInt32(e.ValueOffset + 4);
        }

        public double Rational(Dictionary<int, Entry> ifd, int tag)
        {
            Entry e;
            long numerator, denominator;
            if (!ifd.TryGetValue(tag, out e))
                return 0;
            Rational(e, out numerator, out denominator);
            return denominator == 0 ? 0 : (double)numerator / denominator;
        }

        public string Text(Dictionary<int, Entry> ifd, int tag)
        {
            Entry e;
            if (!ifd.TryGetValue(tag, out e))
                return null;
            return Encoding.ASCII.GetString(data, e.ValueOffset, e.Count).TrimEnd('\0', ' ');
        }

        public int UInt16(int pos)
        {
            return little ? data[pos] | (data[pos + 1] << 8) : (data[pos] << 8) | data[pos + 1];
        }

        public uint UInt32(int pos)
        {
            return little ? (uint)(data[pos] | (data[pos + 1] << 8) | (data[pos + 2] << 16) | (data[pos + 3] << 24))
                          : (uint)((data[pos] << 24) | (data[pos + 1] << 16) | (data[pos + 2] << 8) | data[pos + 3]);
        }

        public bool LittleEndian { get { return little; } }
    }
}
