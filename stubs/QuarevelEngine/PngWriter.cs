// Stand-in for the 16-bit PNG writer of the native image libraries (System.Drawing writes only
// 8-bit PNG): grey, grey and alpha, RGB or RGBA rows of 16-bit samples, unfiltered, in one zlib
// stream (DeflateStream and its Adler-32) in one IDAT chunk.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Quarevel.Engine
{
    internal static class PngWriter
    {
        private static readonly uint[] CrcTable = new uint[256];

        static PngWriter()
        {
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                CrcTable[n] = c;
            }
        }

        /// <summary>Writes the file; fillRow(y, row) fills one packed row of 16-bit samples, little-endian, as for TiffWriter.</summary>
        public static void Write16(string fileName, int width, int height, int spp, Action<int, byte[]> fillRow)
        {
            byte[] row = new byte[width * spp * 2];
            uint a = 1, b = 0;
            byte[] compressed;
            using (MemoryStream zlib = new MemoryStream())
            {
                zlib.WriteByte(0x78);
                zlib.WriteByte(0x9C);
                using (DeflateStream deflate = new DeflateStream(zlib, CompressionLevel.Optimal, true))
                {
                    for (int y = 0; y < height; y++)
                    {
                        fillRow(y, row);
                        for (int i = 0; i < row.Length; i += 2)
                        {
                            byte low = row[i];
                            row[i] = row[i + 1];
                            row[i + 1] = low;
                        }
                        deflate.WriteByte(0);
                        deflate.Write(row, 0, row.Length);
                        b = (b + a) % 65521;
                        foreach (byte sample in row)
                        {
                            a = (a + sample) % 65521;
                            b = (b + a) % 65521;
                        }
                    }
                }
                zlib.Write(BigEndian(b << 16 | a), 0, 4);
                compressed = zlib.ToArray();
            }
            byte[] header = new byte[13];
            Array.Copy(BigEndian((uint)width), 0, header, 0, 4);
            Array.Copy(BigEndian((uint)height), 0, header, 4, 4);
            header[8] = 16;
            header[9] = new byte[] { 0, 0, 4, 2, 6 }[spp];
            using (FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                stream.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 }, 0, 8);
                Chunk(stream, "IHDR", header);
                Chunk(stream, "IDAT", compressed);
                Chunk(stream, "IEND", new byte[0]);
            }
        }

        private static void Chunk(Stream stream, string type, byte[] data)
        {
            byte[] typeBytes = Encoding.ASCII.GetBytes(type);
            uint crc = 0xFFFFFFFF;
            foreach (byte value in typeBytes)
                crc = CrcTable[(crc ^ value) & 0xFF] ^ (crc >> 8);
            foreach (byte value in data)
                crc = CrcTable[(crc ^ value) & 0xFF] ^ (crc >> 8);
            stream.Write(BigEndian((uint)data.Length), 0, 4);
            stream.Write(typeBytes, 0, 4);
            stream.Write(data, 0, data.Length);
            stream.Write(BigEndian(crc ^ 0xFFFFFFFF), 0, 4);
        }

        private static byte[] BigEndian(uint value)
        {
            return new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
        }
    }
}
