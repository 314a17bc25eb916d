// Stand-in for the OpenEXR reader and writer of the native image libraries: single-part scanline
// files without compression, one line a block. Written with 32-bit float B, G, R channels; read
// with half, float or 32-bit unsigned R, G, B channels (Y alone as grey).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Quarevel.Engine
{
    internal sealed class ExrFile
    {
        private const int Magic = 20000630;
        private const int TypeUint = 0, TypeHalf = 1, TypeFloat = 2;

        public int Width, Height;
        private int top;
        private readonly List<string> channelNames = new List<string>();
        private readonly List<int> channelTypes = new List<int>();
        private byte[] data;
        private int offsetTable;

        /// <summary>Writes the rows that row(y, rgb) fills, R, G, B a pixel.</summary>
        public static void Write(string fileName, int w, int h, Action<int, float[]> row)
        {
            using (BinaryWriter writer = new BinaryWriter(File.Create(fileName)))
            {
                writer.Write(Magic);
                writer.Write(2);
                MemoryStream channels = new MemoryStream();
                using (BinaryWriter list = new BinaryWriter(channels))
                {
                    foreach (string name in new[] { "B", "G", "R" })
                    {
                        list.Write(Encoding.ASCII.GetBytes(name + "\0"));
                        list.Write(TypeFloat);
                        list.Write(0);
                        list.Write(1);
                        list.Write(1);
                    }
                    list.Write((byte)0);
                }
                Attribute(writer, "channels", "chlist", channels.ToArray());
                Attribute(writer, "compression", "compression", new byte[1]);
                byte[] window = Ints(0, 0, w - 1, h - 1);
                Attribute(writer, "dataWindow", "box2i", window);
                Attribute(writer, "displayWindow", "box2i", window);
                Attribute(writer, "lineOrder", "lineOrder", new byte[1]);
                Attribute(writer, "pixelAspectRatio", "float", BitConverter.GetBytes(1f));
                Attribute(writer, "screenWindowCenter", "v2f", new byte[8]);
                Attribute(writer, "screenWindowWidth", "float", BitConverter.GetBytes(1f));
                writer.Write((byte)0);

                int lineBytes = w * 12;
                long start = writer.BaseStream.Position + 8L * h;
                for (int y = 0; y < h; y++)
                    writer.Write(start + (long)y * (8 + lineBytes));
                float[] rgb = new float[w * 3];
                byte[] line = new byte[lineBytes];
                for (int y = 0; y < h; y++)
                {
                    row(y, rgb);
                    for (int c = 0; c < 3; c++)
                        for (int x = 0; x < w; x++)
                            Buffer.BlockCopy(BitConverter.GetBytes(rgb[x * 3 + 2 - c]), 0, line, (c * w + x) * 4, 4);
                    writer.Write(y);
                    writer.Write(lineBytes);
                    writer.Write(line);
                }
            }
        }

        private static void Attribute(BinaryWriter writer, string name, string type, byte[] value)
        {
            writer.Write(Encoding.ASCII.GetBytes(name + "\0" + type + "\0"));
            writer.Write(value.Length);
            writer.Write(value);
        }

        private static byte[] Ints(params int[] values)
        {
            byte[] bytes = new byte[values.Length * 4];
            Buffer.BlockCopy(values, 0, bytes, 0, bytes.Length);
            return bytes;
        }

        /// <summary>The header of an OpenEXR file this reader takes; null for any other file.</summary>
        public static ExrFile Read(string fileName)
        {
            byte[] data = File.ReadAllBytes(fileName);
            if (data.Length < 8 || BitConverter.ToInt32(data, 0) != Magic || (data[5] & 0x1A) != 0)
                return null;
            ExrFile file = new ExrFile { data = data };
            bool uncompressed = false;
            int pos = 8;
            while (pos < data.Length && data[pos] != 0)
            {
                string name = Text(data, ref pos), type = Text(data, ref pos);
                if (pos + 4 > data.Length)
                    return null;
                int size = BitConverter.ToInt32(data, pos);
                pos += 4;
                if (size < 0 || pos + size > data.Length)
                    return null;
                if (name == "compression")
                    uncompressed = data[pos] == 0;
                else if (name == "dataWindow" && size == 16)
                {
                    file.top = BitConverter.ToInt32(data, pos + 4);
                    file.Width = BitConverter.ToInt32(data, pos + 8) - BitConverter.ToInt32(data, pos) + 1;
                    file.Height = BitConverter.ToInt32(data, pos + 12) - file.top + 1;
                }
                else if (name == "channels")
                {
                    int p = pos;
                    while (p < pos + size && data[p] != 0)
                    {
                        file.channelNames.Add(Text(data, ref p));
                        file.channelTypes.Add(BitConverter.ToInt32(data, p));
                        // Channels whose x or y sampling is not 1 make the file unreadable here,
                        // though the OpenEXR format allows subsampled channels.
                        if (BitConverter.ToInt32(data, p + 8) != 1 || BitConverter.ToInt32(data, p + 12) != 1)
                            return null;
                        p += 16;
                    }
                }
                pos += size;
            }
            file.offsetTable = pos + 1;
            bool hasColour = file.channelNames.Contains("R") || file.channelNames.Contains("Y");
            return uncompressed && hasColour && file.Width > 0 && file.Height > 0 ? file : null;
        }

        /// <summary>The zero-terminated ASCII text at pos; pos moves past its zero.</summary>
        internal static string Text(byte[] data, ref int pos)
        {
            int end = Array.IndexOf(data, (byte)0, pos);
            if (end < 0)
                end = data.Length;
            string text = Encoding.ASCII.GetString(data, pos, end - pos);
            pos = end + 1;
            return text;
        }

        /// <summary>Hands each row to row(y, rgb), R, G, B a pixel; false when the file is cut short.</summary>
        public bool ReadRows(Action<int, float[]> row)
        {
            int lineBytes = 0;
            foreach (int type in channelTypes)
                lineBytes += Width * (type == TypeHalf ? 2 : 4);
            float[] rgb = new float[Width * 3];
            for (int block = 0; block < Height; block++)
            {
                long table = offsetTable + 8L * block;
                if (table + 8 > data.Length)
                    return false;
                long offset = BitConverter.ToInt64(data, (int)table);
                if (offset < 0 || offset + 8 + lineBytes > data.Length)
                    return false;
                int y = BitConverter.ToInt32(data, (int)offset) - top;
                if (y < 0 || y >= Height || BitConverter.ToInt32(data, (int)offset + 4) != lineBytes)
                    return false;
                int p = (int)offset + 8;
                Array.Clear(rgb, 0, rgb.Length);
                for (int c = 0; c < channelNames.Count; c++)
                {
                    int type = channelTypes[c];
                    // Only the one-letter channel names R, G, B and Y are used, so OpenEXR layer
                    // channels with a dotted prefix before the letter are skipped.
                    int target = "RGB".IndexOf(channelNames[c], StringComparison.Ordinal);
                    for (int x = 0; x < Width; x++, p += type == TypeHalf ? 2 : 4)
                    {
                        float value = type == TypeHalf ? Half(BitConverter.ToUInt16(data, p))
                                    : type == TypeFloat ? BitConverter.ToSingle(data, p) : BitConverter.ToUInt32(data, p);
                        if (channelNames[c] == "Y")
                            rgb[x * 3] = rgb[x * 3 + 1] = rgb[x * 3 + 2] = value;
                        else if (target >= 0 && channelNames[c].Length == 1)
                            rgb[x * 3 + target] = value;
                    }
                }
                row(y, rgb);
            }
            return true;
        }

        private static float Half(ushort bits)
        {
            int exponent = (bits >> 10) & 0x1F, mantissa = bits & 0x3FF;
            float value = exponent == 0 ? mantissa / 1024f * (float)Math.Pow(2, -14)
                        : exponent == 31 ? (mantissa == 0 ? float.PositiveInfinity : float.NaN)
                        : (1 + mantissa / 1024f) * (float)Math.Pow(2, exponent - 15);
            return (bits & 0x8000) != 0 ? -value : value;
        }
    }
}
