// Stand-in for the Radiance (.hdr) reader and writer of the native image libraries: plain RGBE
// files with the standard "-Y height +X width" orientation, read flat or run-length encoded,
// written flat.
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Quarevel.Engine
{
    internal sealed class RadianceFile
    {
        public int Width, Height;
        /// <summary>The eight chromaticities (red, green, blue and white x, y); null when the file gives none.</summary>
        public float[] Primaries;
        private byte[] data;
        private int pixelStart;

        /// <summary>The header of a Radiance file; null when the file is not one.</summary>
        public static RadianceFile Read(string fileName)
        {
            byte[] data = File.ReadAllBytes(fileName);
            if (data.Length < 11 || Encoding.ASCII.GetString(data, 0, 2) != "#?")
                return null;
            RadianceFile file = new RadianceFile { data = data };
            int pos = 0;
            while (pos < data.Length)
            {
                int end = Array.IndexOf(data, (byte)'\n', pos);
                if (end < 0)
                    return null;
                string line = Encoding.ASCII.GetString(data, pos, end - pos).Trim();
                pos = end + 1;
                if (line.StartsWith("FORMAT=") && line != "FORMAT=32-bit_rle_rgbe")
                    return null;
                if (line.StartsWith("PRIMARIES="))
                    file.Primaries = ParsePrimaries(line.Substring(10));
                string[] parts = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 4 && (parts[0] == "-Y" || parts[0] == "+Y"))
                {
                    if (parts[0] != "-Y" || parts[2] != "+X")
                        return null;
                    file.Height = int.Parse(parts[1], CultureInfo.InvariantCulture);
                    file.Width = int.Parse(parts[3], CultureInfo.InvariantCulture);
                    file.pixelStart = pos;
                    return file.Width > 0 && file.Height > 0 ? file : null;
                }
            }
            return null;
        }

        private static float[] ParsePrimaries(string text)
        {
            string[] parts = text.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 8)
                return null;
            float[] values = new float[8];
            bool any = false;
            for (int i = 0; i < 8; i++)
            {
                if (!float.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out values[i]))
                    return null;
                any |= values[i] != 0;
            }
            return any ? values : null;
        }

        /// <summary>Decodes the pixels into RGBE, four bytes a pixel, row after row.</summary>
        public unsafe bool ReadPixels(byte* image)
        {
            int pos = pixelStart;
            byte[] line = new byte[Width * 4];
            for (int y = 0; y < Height; y++)
            {
                if (!ReadScanline(ref pos, line))
                    return false;
                fixed (byte* src = line)
                    Buffer.MemoryCopy(src, image + (long)y * Width * 4, line.Length, line.Length);
            }
            return true;
        }

        private bool ReadScanline(ref int pos, byte[] line)
        {
            if (pos + 4 > data.Length)
                return false;
            bool runLength = Width >= 8 && Width < 32768 && data[pos] == 2 && data[pos + 1] == 2 && (data[pos + 2] & 0x80) == 0;
            if (!runLength)
                return ReadFlat(ref pos, line);
            if (((data[pos + 2] << 8) | data[pos + 3]) != Width)
                return false;
            pos += 4;
            for (int c = 0; c < 4; c++)
            {
                int x = 0;
                while (x < Width)
                {
                    if (pos >= data.Length)
                        return false;
                    int count = data[pos++];
                    if (count > 128)
                    {
                        count -= 128;
                        if (x + count > Width || pos >= data.Length)
                            return false;
                        byte value = data[pos++];
                        for (int i = 0; i < count; i++)
                            line[(x++) * 4 + c] = value;
                    }
                    else
                    {
                        if (count == 0 || x + count > Width || pos + count > data.Length)
                            return false;
                        for (int i = 0; i < count; i++)
                            line[(x++) * 4 + c] = data[pos++];
                    }
                }
            }
            return true;
        }

        private bool ReadFlat(ref int pos, byte[] line)
        {
            int x = 0, shift = 0;
            while (x < Width)
            {
                if (pos + 4 > data.Length)
                    return false;
                if (data[pos] == 1 && data[pos + 1] == 1 && data[pos + 2] == 1)
                {
                    int count = data[pos + 3] << shift;
                    if (x == 0 || x + count > Width)
                        return false;
                    for (int i = 0; i < count; i++, x++)
                        Array.Copy(line, (x - 1) * 4, line, x * 4, 4);
                    shift += 8;
                }
                else
                {
                    Array.Copy(data, pos, line, x * 4, 4);
                    x++;
                    shift = 0;
                }
                pos += 4;
            }
            return true;
        }

        /// <summary>Writes RGBE pixels (four bytes a pixel) as a flat Radiance file.</summary>
        public static unsafe void Write(string fileName, int w, int h, float[] primaries, byte* image)
        {
            StringBuilder header = new StringBuilder("#?RADIANCE\nFORMAT=32-bit_rle_rgbe\n");
            if (primaries != null)
            {
                header.Append("PRIMARIES=");
                for (int i = 0; i < 8; i++)
                    header.Append(primaries[i].ToString("0.0000", CultureInfo.InvariantCulture)).Append(i < 7 ? " " : "\n");
            }
            header.AppendFormat(CultureInfo.InvariantCulture, "\n-Y {0} +X {1}\n", h, w);
            using (FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                byte[] bytes = Encoding.ASCII.GetBytes(header.ToString());
                stream.Write(bytes, 0, bytes.Length);
                using (UnmanagedMemoryStream pixels = new UnmanagedMemoryStream(image, (long)w * h * 4))
                    pixels.CopyTo(stream);
            }
        }
    }
}
