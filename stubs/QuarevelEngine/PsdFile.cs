// Stand-in for the Photoshop (.psd) reader of the native image libraries: the header, the
// resolution and ICC profile resources, and the channels of the composite image (raw or
// run-length encoded).
using System;
using System.IO;

namespace Quarevel.Engine
{
    internal sealed class PsdFile
    {
        public const int ModeGrey = 1, ModeRgb = 3;
        public int Width, Height, Channels, Depth, Mode, Dpi;
        public byte[] IccProfile;
        private byte[] data;
        private bool large;
        private int imageData;

        /// <summary>The header of a PSD (or PSB) file; null when the file is not one.</summary>
        public static PsdFile Read(string fileName)
        {
            byte[] data = File.ReadAllBytes(fileName);
            if (data.Length < 26 || data[0] != '8' || data[1] != 'B' || data[2] != 'P' || data[3] != 'S')
                return null;
            PsdFile psd = new PsdFile { data = data };
            int version = psd.U16(4);
            if (version != 1 && version != 2)
                return null;
            psd.large = version == 2;
            psd.Channels = psd.U16(12);
            psd.Height = (int)psd.U32(14);
            psd.Width = (int)psd.U32(18);
            psd.Depth = psd.U16(22);
            psd.Mode = psd.U16(24);
            int pos = 26;
            pos += 4 + (int)psd.U32(pos);
            int resourcesEnd = pos + 4 + (int)psd.U32(pos);
            psd.ReadResources(pos + 4, Math.Min(resourcesEnd, data.Length));
            pos = resourcesEnd;
            if (pos + 8 > data.Length)
                return null;
            pos += psd.large ? 8 + (int)(((long)psd.U32(pos) << 32) | psd.U32(pos + 4)) : 4 + (int)psd.U32(pos);
            psd.imageData = pos;
            return pos + 2 <= data.Length ? psd : null;
        }

        private void ReadResources(int pos, int end)
        {
            while (pos + 12 <= end && data[pos] == '8' && data[pos + 1] == 'B' && data[pos + 2] == 'I' && data[pos + 3] == 'M')
            {
                int id = U16(pos + 4);
                int nameLength = data[pos + 6];
                pos += 6 + ((nameLength + 2) & ~1);
                int size = (int)U32(pos);
                pos += 4;
                if (pos + size > end)
                    return;
                if (id == 1005 && size >= 4)
                    Dpi = (int)Math.Round(U32(pos) / 65536.0);
                else if (id == 1039)
                {
                    IccProfile = new byte[size];
                    Array.Copy(data, pos, IccProfile, 0, size);
                }
                pos += (size + 1) & ~1;
            }
        }

        public int BytesPerSample { get { return Depth / 8; } }

        /// <summary>The plane of channel c, big-endian samples row after row; null when it cannot be read.</summary>
        public byte[] ReadChannel(int c)
        {
            int rowBytes = Width * BytesPerSample;
            byte[] plane = new byte[(long)rowBytes * Height];
            int compression = U16(imageData);
            int pos = imageData + 2;
            if (compression == 0)
            {
                long start = pos + (long)c * plane.Length;
                if (start + plane.Length > data.Length)
                    return null;
                Array.Copy(data, start, plane, 0, plane.Length);
                return plane;
            }
            if (compression != 1)
                return null;
            int countSize = large ? 4 : 2;
            int counts = pos;
            long rowData = pos + (long)Channels * Height * countSize;
            for (int row = 0; row < c * Height; row++)
                rowData += countSize == 4 ? U32(counts + row * 4) : U16(counts + row * 2);
            for (int y = 0; y < Height; y++)
            {
                int row = c * Height + y;
                long length = countSize == 4 ? U32(counts + row * 4) : U16(counts + row * 2);
                if (rowData + length > data.Length || !UnpackBits((int)rowData, (int)length, plane, (long)y * rowBytes, rowBytes))
                    return null;
                rowData += length;
            }
            return plane;
        }

        private bool UnpackBits(int pos, int length, byte[] plane, long target, int rowBytes)
        {
            int end = pos + length, x = 0;
            while (pos < end && x < rowBytes)
            {
                int n = (sbyte)data[pos++];
                if (n >= 0)
                {
                    if (x + n + 1 > rowBytes || pos + n + 1 > end)
                        return false;
                    Array.Copy(data, pos, plane, target + x, n + 1);
                    pos += n + 1;
                    x += n + 1;
                }
                else if (n != -128)
                {
                    if (x - n + 1 > rowBytes || pos >= end)
                        return false;
                    for (int i = 0; i < 1 - n; i++)
                        plane[target + x++] = data[pos];
                    pos++;
                }
            }
            return x == rowBytes;
        }

        private int U16(int pos)
        {
            return (data[pos] << 8) | data[pos + 1];
        }

        private uint U32(int pos)
        {
            return (uint)((data[pos] << 24) | (data[pos + 1] << 16) | (data[pos + 2] << 8) | data[pos + 3]);
        }
    }
}
