// Stand-in for the TIFF writer of the native image libraries: writes an uncompressed,
// little-endian, single-strip RGB or grey TIFF of 8 or 16 bit integer or 32 bit float samples,
// with its resolution and, when given, its ICC profile, XMP and IPTC blocks.
using System;
using System.Collections.Generic;
using System.IO;

namespace Quarevel.Engine
{
    internal sealed class TiffWriter
    {
        public int Width, Height, Spp, Bps, SampleFormat = 1, Dpi = 300;
        public byte[] IccProfile, Xmp, Iptc;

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
                uint[] valueOffsets = new uint[fields.Count];
                for (int i = 0; i < fields.Count; i++)
                {
                    if (fields[i].Value.Length > 4)
                    {
                        valueOffsets[i] = (uint)stream.Position;
                        writer.Write(fields[i].Value);
                        Align(writer);
                    }
                }
                uint ifdOffset = (uint)stream.Position;
                writer.Write((ushort)fields.Count);
                for (int i = 0; i < fields.Count; i++)
                {
                    writer.Write((ushort)fields[i].Tag);
                    writer.Write((ushort)fields[i].Type);
                    writer.Write((uint)fields[i].Count);
                    if (fields[i].Value.Length > 4)
                        writer.Write(valueOffsets[i]);
                    else
                    {
                        byte[] inline = new byte[4];
                        Array.Copy(fields[i].Value, inline, fields[i].Value.Length);
                        writer.Write(inline);
                    }
                }
                writer.Write((uint)0);
                stream.Position = 4;
                writer.Write(ifdOffset);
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
            byte[] bytes = new byte[8];
            BitConverter.GetBytes(value).CopyTo(bytes, 0);
            BitConverter.GetBytes(1u).CopyTo(bytes, 4);
            return new Field { Tag = tag, Type = 5, Count = 1, Value = bytes };
        }
    }
}
