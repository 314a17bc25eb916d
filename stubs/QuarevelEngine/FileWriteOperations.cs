// Stand-in for the file writers of the native image libraries: JPEG through System.Drawing
// (with its EXIF, ICC profile and IPTC block) and 8-bit PNG, 16-bit PNG (PngWriter), 8/16-bit
// TIFF (with its EXIF) and 32-bit float TIFF, plain Radiance RGBE, OpenEXR and raw buffers. The
// LDR writers take R,G,B pixels; the save info array holds width, height, spp, bps, x and y dpi,
// ICC length and, in 7, the flag that forces 8-bit output.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using Quarevel.Misc;

namespace Quarevel.Engine
{
    public static class FileWriteOperations
    {
        /// <summary>
        /// PMwritejpg(fileName, quality, infos, rowStride, profile, exif, gps, iptcLen, iptc,
        /// tmMethod, tmParam, image): rowStride counts samples.
        /// </summary>
        public static object PMwritejpg(object[] args)
        {
            string fileName = (string)args[0];
            int quality = (int)args[1];
            int[] info = (int[])args[2];
            int rowStride = (int)args[3];
            PBuffer image = (PBuffer)args[11];
            int w = info[0], h = info[1], spp = info[2];
            int sourceBytes = SourceBytesPerSample(info, image, (long)rowStride * h);
            if (!EngineMemory.Fits(image, 0, (long)rowStride * sourceBytes, h, (long)w * spp * sourceBytes))
                return -3;
            using (Bitmap bitmap = ToBitmap(image, w, h, spp, rowStride, sourceBytes))
            {
                if (info[4] > 0 && info[5] > 0)
                    bitmap.SetResolution(info[4], info[5]);
                ImageCodecInfo codec = Array.Find(ImageCodecInfo.GetImageEncoders(), c => c.FormatID == ImageFormat.Jpeg.Guid);
                using (EncoderParameters parameters = new EncoderParameters(1))
                using (MemoryStream encoded = new MemoryStream())
                {
                    parameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)Math.Max(0, Math.Min(100, quality)));
                    bitmap.Save(encoded, codec, parameters);
                    WriteJpegWithSegments(fileName, encoded.ToArray(), TiffWriter.ExifBlock((int[])args[5]), Part((byte[])args[4], info[6]), Part((byte[])args[8], (int)args[7]), XmpOperations.Packet((int)args[9], (float[])args[10]));
                }
            }
            return 1;
        }

        /// <summary>An 8-bit RGB bitmap of R,G,B (or grey) samples of sourceBytes bytes, rows strideSamples samples apart.</summary>
        private static Bitmap ToBitmap(PBuffer image, int w, int h, int spp, long strideSamples, int sourceBytes)
        {
            Bitmap bitmap = new Bitmap(w, h, PixelFormat.Format24bppRgb);
            BitmapData locked = bitmap.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
            try
            {
                unsafe
                {
                    for (int y = 0; y < h; y++)
                    {
                        byte* s = EngineMemory.At(image, y * strideSamples * sourceBytes) + (sourceBytes - 1);
                        byte* d = (byte*)locked.Scan0 + (long)y * locked.Stride;
                        for (int x = 0; x < w; x++, d += 3, s += spp * sourceBytes)
                        {
                            d[2] = s[0];
                            d[1] = spp >= 3 ? s[sourceBytes] : s[0];
                            d[0] = spp >= 3 ? s[2 * sourceBytes] : s[0];
                        }
                    }
                }
            }
            finally
            {
                bitmap.UnlockBits(locked);
            }
            return bitmap;
        }

        /// <summary>Writes the JPEG with its EXIF and settings (XMP) (APP1), ICC profile (APP2 chunks) and IPTC block (APP13) after its start marker.</summary>
        private static void WriteJpegWithSegments(string fileName, byte[] jpeg, byte[] exif, byte[] profile, byte[] iptc, byte[] xmp)
        {
            using (FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                stream.Write(jpeg, 0, 2);
                if (exif != null)
                    WriteSegment(stream, 0xE1, Encoding.ASCII.GetBytes("Exif\0\0"), exif, 0, exif.Length);
                if (xmp != null)
                    WriteSegment(stream, 0xE1, Encoding.ASCII.GetBytes("http://ns.adobe.com/xap/1.0/\0"), xmp, 0, xmp.Length);
                if (profile != null)
                {
                    const int chunkSize = 65519;
                    int chunks = (profile.Length + chunkSize - 1) / chunkSize;
                    for (int i = 0; i < chunks; i++)
                    {
                        int length = Math.Min(chunkSize, profile.Length - i * chunkSize);
                        byte[] head = new byte[14];
                        Encoding.ASCII.GetBytes("ICC_PROFILE").CopyTo(head, 0);
                        head[12] = (byte)(i + 1);
                        head[13] = (byte)chunks;
                        WriteSegment(stream, 0xE2, head, profile, i * chunkSize, length);
                    }
                }
                if (iptc != null)
                {
                    byte[] head = new byte[26];
                    Encoding.ASCII.GetBytes("Photoshop 3.0\08BIM").CopyTo(head, 0);
                    head[18] = 0x04;
                    head[19] = 0x04;
                    head[22] = (byte)(iptc.Length >> 24);
                    head[23] = (byte)(iptc.Length >> 16);
                    head[24] = (byte)(iptc.Length >> 8);
                    head[25] = (byte)iptc.Length;
                    byte[] data = new byte[(iptc.Length + 1) & ~1];
                    iptc.CopyTo(data, 0);
                    WriteSegment(stream, 0xED, head, data, 0, data.Length);
                }
                stream.Write(jpeg, 2, jpeg.Length - 2);
            }
        }

        private static void WriteSegment(Stream stream, int marker, byte[] head, byte[] data, int offset, int length)
        {
            int size = 2 + head.Length + length;
            stream.WriteByte(0xFF);
            stream.WriteByte((byte)marker);
            stream.WriteByte((byte)(size >> 8));
            stream.WriteByte((byte)size);
            stream.Write(head, 0, head.Length);
            stream.Write(data, offset, length);
        }

        /// <summary>
        /// buf2tif(image, infos, rowStride, profile, exif, gps, iptcLen, iptc, tmMethod, tmParam,
        /// xmpLen, xmp, fileName): rowStride counts bytes at the output depth. A name ending in
        /// .png is written as an 8-bit PNG through System.Drawing, or a 16-bit one by PngWriter.
        /// </summary>
        public static object buf2tif(object[] args)
        {
            PBuffer image = (PBuffer)args[0];
            int[] info = (int[])args[1];
            int rowStride = (int)args[2];
            byte[] profile = (byte[])args[3];
            int iptcLen = (int)args[6];
            byte[] iptc = (byte[])args[7];
            int xmpLen = (int)args[10];
            byte[] xmp = (byte[])args[11];
            string fileName = (string)args[12];
            int w = info[0], h = info[1], spp = info[2], outBytes = info[3] / 8;
            if (outBytes != 1 && outBytes != 2)
                return -1;
            long strideSamples = rowStride / outBytes;
            int sourceBytes = SourceBytesPerSample(info, image, strideSamples * h);
            if (!EngineMemory.Fits(image, 0, strideSamples * sourceBytes, h, (long)w * spp * sourceBytes))
                return -3;
            bool png = fileName.EndsWith(".png", StringComparison.OrdinalIgnoreCase);
            if (png && outBytes == 1)
            {
                using (Bitmap bitmap = ToBitmap(image, w, h, spp, strideSamples, sourceBytes))
                using (FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                    bitmap.Save(stream, ImageFormat.Png);
                return 1;
            }
            Action<int, byte[]> fillRow = (y, row) =>
            {
                unsafe
                {
                    byte* s = EngineMemory.At(image, y * strideSamples * sourceBytes);
                    for (int i = 0; i < w * spp; i++, s += sourceBytes)
                    {
                        if (outBytes == 1)
                            row[i] = s[sourceBytes - 1];
                        else
                        {
                            row[2 * i] = s[0];
                            row[2 * i + 1] = s[sourceBytes - 1];
                        }
                    }
                }
            };
            if (png)
            {
                PngWriter.Write16(fileName, w, h, spp, fillRow);
                return 1;
            }
            TiffWriter writer = new TiffWriter
            {
                Width = w, Height = h, Spp = spp, Bps = outBytes * 8, Dpi = info[4] > 0 ? info[4] : 300,
                IccProfile = Part(profile, info[6]), Iptc = Part(iptc, iptcLen), Xmp = Part(xmp, xmpLen) ?? XmpOperations.Packet((int)args[8], (float[])args[9]), Exif = (int[])args[4]
            };
            writer.Write(fileName, fillRow);
            return 1;
        }

        /// <summary>
        /// 2 when the image holds 16-bit samples: a 16-bit save, or an 8-bit save forced from a
        /// buffer twice the 8-bit size.
        /// </summary>
        private static int SourceBytesPerSample(int[] info, PBuffer image, long samples)
        {
            if (info[3] == 16)
                return 2;
            return (info[7] == 1 && image.Length >= 2 * samples) ? 2 : 1;
        }

        private static byte[] Part(byte[] data, int length)
        {
            if (data == null || length <= 0)
                return null;
            byte[] part = new byte[Math.Min(length, data.Length)];
            Array.Copy(data, part, part.Length);
            return part;
        }

        /// <summary>
        /// pm_io_rgbe_write(fileName, w, h, exif, rgbwCoords, profileName32, image): a Radiance
        /// file of the RGBE pixels, with the primaries when rgbwCoords[0] is positive.
        /// </summary>
        public static object pm_io_rgbe_write(object[] args)
        {
            string fileName = (string)args[0];
            int w = (int)args[1], h = (int)args[2];
            float[] rgbw = (float[])args[4];
            PBuffer image = (PBuffer)args[6];
            if (!EngineMemory.Fits(image, 0, (long)w * 4, h, (long)w * 4))
                return -3;
            float[] primaries = null;
            if (rgbw != null && rgbw.Length >= 9 && rgbw[0] > 0)
            {
                primaries = new float[8];
                Array.Copy(rgbw, 1, primaries, 0, 8);
            }
            unsafe
            {
                RadianceFile.Write(fileName, w, h, primaries, EngineMemory.At(image, 0));
            }
            return 1;
        }

        /// <summary>
        /// fp_save(fileName, w, h, needNormalise, image): the RGBE pixels as a 32-bit float RGB
        /// TIFF, divided by the largest value when needNormalise is 1.
        /// </summary>
        public static object fp_save(object[] args)
        {
            string fileName = (string)args[0];
            int w = (int)args[1], h = (int)args[2];
            bool normalise = (int)args[3] == 1;
            PBuffer image = (PBuffer)args[4];
            if (!EngineMemory.Fits(image, 0, (long)w * 4, h, (long)w * 4))
                return -3;
            float scale = 1;
            unsafe
            {
                byte* pixels = EngineMemory.At(image, 0);
                if (normalise)
                {
                    float max = 0, r, g, b;
                    for (long i = 0; i < (long)w * h; i++)
                    {
                        RgbeCodec.Decode(pixels + i * 4, out r, out g, out b);
                        max = Math.Max(max, Math.Max(r, Math.Max(g, b)));
                    }
                    if (max > 0)
                        scale = 1 / max;
                }
                TiffWriter writer = new TiffWriter { Width = w, Height = h, Spp = 3, Bps = 32, SampleFormat = 3 };
                writer.Write(fileName, (y, row) =>
                {
                    float r, g, b;
                    byte* p = EngineMemory.At(image, (long)y * w * 4);
                    for (int x = 0; x < w; x++, p += 4)
                    {
                        RgbeCodec.Decode(p, out r, out g, out b);
                        Buffer.BlockCopy(BitConverter.GetBytes(r * scale), 0, row, x * 12, 4);
                        Buffer.BlockCopy(BitConverter.GetBytes(g * scale), 0, row, x * 12 + 4, 4);
                        Buffer.BlockCopy(BitConverter.GetBytes(b * scale), 0, row, x * 12 + 8, 4);
                    }
                });
            }
            return 1;
        }

        /// <summary>
        /// pmexr_save(fileName, w, h, compressionType, image): the RGBE pixels as an OpenEXR file of
        /// float channels, written without compression whatever compressionType asks.
        /// </summary>
        public static object pmexr_save(object[] args)
        {
            int w = (int)args[1], h = (int)args[2];
            PBuffer image = (PBuffer)args[4];
            if (!EngineMemory.Fits(image, 0, (long)w * 4, h, (long)w * 4))
                return -3;
            ExrFile.Write((string)args[0], w, h, (y, rgb) =>
            {
                unsafe
                {
                    byte* p = EngineMemory.At(image, (long)y * w * 4);
                    for (int x = 0; x < w; x++, p += 4)
                        RgbeCodec.Decode(p, out rgb[x * 3], out rgb[x * 3 + 1], out rgb[x * 3 + 2]);
                }
            });
            return 1;
        }

        /// <summary>save_buffer(fileName, buffer, size): writes the first size bytes of the buffer.</summary>
        public static object save_buffer(object[] args)
        {
            PBuffer buffer = (PBuffer)args[1];
            long size = (long)args[2];
            if (buffer == null || size < 0 || size > buffer.Length)
                return -3;
            using (FileStream stream = new FileStream((string)args[0], FileMode.Create, FileAccess.Write))
            {
                unsafe
                {
                    using (UnmanagedMemoryStream source = new UnmanagedMemoryStream(EngineMemory.At(buffer, 0), size))
                        source.CopyTo(stream);
                }
            }
            return 1;
        }
    }
}
