// Stand-in for the JPEG header parsing of the native image libraries: the frame size, the JFIF
// density, the EXIF block and the ICC profile chunks of a JPEG file, read from its markers.
using System;
using System.Collections.Generic;
using System.IO;

namespace Quarevel.Engine
{
    internal sealed class JpegHeader
    {
        public int Width, Height, Components, Precision;
        public int DpiX, DpiY;
        public TiffStructure Exif;
        private readonly SortedDictionary<int, byte[]> iccChunks = new SortedDictionary<int, byte[]>();

        /// <summary>The header of a JPEG file; null when the file is no JPEG or has no frame.</summary>
        public static JpegHeader Read(string fileName)
        {
            return Read(File.ReadAllBytes(fileName));
        }

        public static JpegHeader Read(byte[] data)
        {
            if (data.Length < 4 || data[0] != 0xFF || data[1] != 0xD8)
                return null;
            JpegHeader header = new JpegHeader();
            int pos = 2;
            while (pos + 4 <= data.Length)
            {
                if (data[pos] != 0xFF)
                    break;
                int marker = data[pos + 1];
                if (marker == 0xFF || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD8))
                {
                    pos += (marker == 0xFF) ? 1 : 2;
                    continue;
                }
                if (marker == 0xDA || marker == 0xD9)
                    break;
                int length = (data[pos + 2] << 8) | data[pos + 3];
                int segment = pos + 4;
                if (length < 2 || segment + length - 2 > data.Length)
                    break;
                header.ReadSegment(data, marker, segment, length - 2);
                pos += 2 + length;
            }
            return header.Components > 0 ? header : null;
        }

        private void ReadSegment(byte[] data, int marker, int p, int length)
        {
            if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC && length >= 6)
            {
                Precision = data[p];
                Height = (data[p + 1] << 8) | data[p + 2];
                Width = (data[p + 3] << 8) | data[p + 4];
                Components = data[p + 5];
            }
            else if (marker == 0xE0 && length >= 12 && Starts(data, p, "JFIF\0") && data[p + 7] != 0)
            {
                double factor = (data[p + 7] == 2) ? 2.54 : 1.0;
                DpiX = (int)Math.Round(((data[p + 8] << 8) | data[p + 9]) * factor);
                DpiY = (int)Math.Round(((data[p + 10] << 8) | data[p + 11]) * factor);
            }
            else if (marker == 0xE1 && Exif == null && length > 14 && Starts(data, p, "Exif\0\0"))
            {
                Exif = TiffStructure.Parse(data, p + 6);
            }
            else if (marker == 0xE2 && length > 14 && Starts(data, p, "ICC_PROFILE\0"))
            {
                byte[] chunk = new byte[length - 14];
                Array.Copy(data, p + 14, chunk, 0, chunk.Length);
                iccChunks[data[p + 12]] = chunk;
            }
        }

        private static bool Starts(byte[] data, int p, string text)
        {
            if (p + text.Length > data.Length)
                return false;
            for (int i = 0; i < text.Length; i++)
                if (data[p + i] != text[i])
                    return false;
            return true;
        }

        /// <summary>The ICC profile, its chunks joined in sequence order; null when there is none.</summary>
        public byte[] IccProfile
        {
            get
            {
                if (iccChunks.Count == 0)
                    return null;
                List<byte> profile = new List<byte>();
                foreach (byte[] chunk in iccChunks.Values)
                    profile.AddRange(chunk);
                return profile.ToArray();
            }
        }
    }
}
