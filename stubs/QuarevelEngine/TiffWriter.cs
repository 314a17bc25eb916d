// Stand-in for the TIFF writer of the native image libraries: writes an uncompressed,
// little-endian, single-strip RGB or grey TIFF of 8 or 16 bit integer or 32 bit float samples,
// with its resolution and, when given, its ICC profile, XMP and IPTC blocks and the program's
// EXIF array (camera model, EXIF IFD).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Quarevel.Engine
{
    internal sealed class TiffWriter
    {
        public int Width, Height, Spp, Bps, SampleFormat = 1, Dpi = 300;
        public byte[] IccProfile, Xmp, Iptc;
        public int[] Exif;

        private struct Field
        {
            public int Tag, Type, Count;
            public byte[] Value;
        }

        /// <summary>Writes the file; fillRow(y, row) fills one packed row of samples, little-endian.</summary>
        public void Write(string fileName, Action<int, byte[]> fillRow)
        {
            int rowBytes = Width * Spp * (Bps / 8);
            long pixelBytes = (long)rowBytes * Height;
            List<Field> fields = new List<Field>();
            ushort[] bits = new ushort[Spp];
            ushort[] formats = new ushort[Spp];
            for (int i = 0; i < Spp; i++)
            {
                bits[i] = (ushort)Bps;
                formats[i] = (ushort)SampleFormat;
            }
            fields.Add(Longs(256, (uint)Width));
            fields.Add(Longs(257, (uint)Height));
            fields.Add(Shorts(258, bits));
            fields.Add(Shorts(259, 1));
            fields.Add(Shorts(262, (ushort)(Spp >= 3 ? 2 : 1)));
            fields.Add(Longs(273, 8));
            fields.Add(Shorts(277, (ushort)Spp));
            fields.Add(Longs(278, (uint)Height));
            fields.Add(Longs(279, (uint)pixelBytes));
            fields.Add(Rational(282, (uint)Dpi));
            fields.Add(Rational(283, (uint)Dpi));
            fields.Add(Shorts(284, 1));
            fields.Add(Shorts(296, 2));
            fields.Add(Shorts(339, formats));
            if (Xmp != null && Xmp.Length > 0)
                fields.Add(new Field { Tag = 700, Type = 1, Count = Xmp.Length, Value = Xmp });
            if (Iptc != null && Iptc.Length > 0)
                fields.Add(new Field { Tag = 33723, Type = 7, Count = Iptc.Length, Value = Iptc });
            if (IccProfile != null && IccProfile.Length > 0)
                fields.Add(new Field { Tag = 34675, Type = 7, Count = IccProfile.Length, Value = IccProfile });
            uint exifOffset = (uint)(8 + pixelBytes + (pixelBytes & 1));
            byte[] exifIfd = ExifIfd(Exif, exifOffset, fields);

            using (FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write((byte)'I');
                writer.Write((byte)'I');
                writer.Write((ushort)42);
                writer.Write((uint)0);
                byte[] row = new byte[rowBytes];
                for (int y = 0; y < Height; y++)
                {
                    fillRow(y, row);
                    writer.Write(row);
                }
                Align(writer);
                if (exifIfd != null)
                    writer.Write(exifIfd);
                uint ifdOffset = (uint)stream.Position;
                writer.Write(Ifd(fields, ifdOffset));
                stream.Position = 4;
                writer.Write(ifdOffset);
            }
        }

        /// <summary>
        /// The EXIF array as the APP1 block of a JPEG: a little-endian TIFF structure whose first
        /// IFD holds the camera model and points to the EXIF IFD; null without an array.
        /// </summary>
        public static byte[] ExifBlock(int[] exif)
        {
            List<Field> ifd0 = new List<Field>();
            byte[] exifIfd = ExifIfd(exif, 8, ifd0);
            if (exifIfd == null)
                return null;
            using (MemoryStream stream = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write(new byte[] { (byte)'I', (byte)'I', 42, 0 });
                writer.Write((uint)(8 + exifIfd.Length));
                writer.Write(exifIfd);
                writer.Write(Ifd(ifd0, (uint)(8 + exifIfd.Length)));
                return stream.ToArray();
            }
        }

        /// <summary>
        /// The EXIF IFD of the program's EXIF array (exposure time and f-number in 0..3, bias in
        /// thousandths of EV in 4, ISO in 5, focal length in 10..11, model from 23, capture time
        /// from 39, lens from 44), to be written at offset; adds the camera model and the EXIF
        /// IFD's offset to the first IFD's fields. Null without an array.
        /// </summary>
        private static byte[] ExifIfd(int[] exif, uint offset, List<Field> ifd0)
        {
            if (exif == null || exif.Length < 60)
                return null;
            List<Field> fields = new List<Field>();
            if (exif[0] > 0 && exif[1] > 0)
                fields.Add(Rational(33434, (uint)exif[0], (uint)exif[1], 5));
            if (exif[2] > 0 && exif[3] > 0)
                fields.Add(Rational(33437, (uint)exif[2], (uint)exif[3], 5));
            if (exif[5] > 0)
                fields.Add(Shorts(34855, (ushort)exif[5]));
            AddText(fields, 36867, exif, 39, 20);
            fields.Add(Rational(37380, (uint)exif[4], 1000, 10));
            if (exif[10] > 0 && exif[11] > 0)
                fields.Add(Rational(37386, (uint)exif[10], (uint)exif[11], 5));
            AddText(fields, 42036, exif, 44, 64);
            AddText(ifd0, 272, exif, 23, 64);
            ifd0.Add(Longs(34665, offset));
            return Ifd(fields, offset);
        }

        private static void AddText(List<Field> fields, int tag, int[] exif, int index, int maxBytes)
        {
            byte[] bytes = new byte[maxBytes];
            Buffer.BlockCopy(exif, index * 4, bytes, 0, maxBytes);
            string text = Encoding.ASCII.GetString(bytes).Split('\0')[0];
            if (text.Length > 0)
                fields.Add(new Field { Tag = tag, Type = 2, Count = text.Length + 1, Value = Encoding.ASCII.GetBytes(text + "\0") });
        }

        /// <summary>An IFD written at offset, its fields in tag order and their longer values after it.</summary>
        private static byte[] Ifd(List<Field> fields, uint offset)
        {
            fields.Sort((a, b) => a.Tag.CompareTo(b.Tag));
            using (MemoryStream stream = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                uint valueOffset = offset + 6 + 12 * (uint)fields.Count;
                writer.Write((ushort)fields.Count);
                foreach (Field field in fields)
                {
                    writer.Write((ushort)field.Tag);
                    writer.Write((ushort)field.Type);
                    writer.Write((uint)field.Count);
                    byte[] inline = new byte[4];
                    Array.Copy(field.Value, inline, Math.Min(4, field.Value.Length));
                    writer.Write(field.Value.Length > 4 ? BitConverter.GetBytes(valueOffset) : inline);
                    if (field.Value.Length > 4)
                        valueOffset += (uint)(field.Value.Length + (field.Value.Length & 1));
                }
                writer.Write((uint)0);
                foreach (Field field in fields)
                {
                    if (field.Value.Length > 4)
                    {
                        writer.Write(field.Value);
                        Align(writer);
                    }
                }
                return stream.ToArray();
            }
        }

        private static void Align(BinaryWriter writer)
        {
            if ((writer.BaseStream.Position & 1) != 0)
                writer.Write((byte)0);
        }

        private static Field Shorts(int tag, params ushort[] values)
        {
            byte[] bytes = new byte[values.Length * 2];
            for (int i = 0; i < values.Length; i++)
                BitConverter.GetBytes(values[i]).CopyTo(bytes, i * 2);
            return new Field { Tag = tag, Type = 3, Count = values.Length, Value = bytes };
        }

        private static Field Longs(int tag, uint value)
        {
            return new Field { Tag = tag, Type = 4, Count = 1, Value = BitConverter.GetBytes(value) };
        }

        private static Field Rational(int tag, uint value)
        {
            return Rational(tag, value, 1, 5);
        }

        /// <summary>A rational (type 5) or, with type 10, a signed rational.</summary>
        private static Field Rational(int tag, uint numerator, uint denominator, int type)
        {
            byte[] bytes = new byte[8];
            BitConverter.GetBytes(numerator).CopyTo(bytes, 0);
            BitConverter.GetBytes(denominator).CopyTo(bytes, 4);
            return new Field { Tag = tag, Type = type, Count = 1, Value = bytes };
        }
    }
}
