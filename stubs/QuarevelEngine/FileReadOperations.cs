// Stand-in for the file readers of the native image libraries. JPEG and PNG (through the TIFF
// readers) are decoded through System.Drawing; TIFF, PSD, Radiance and OpenEXR files are read
// here. The "4dib" readers write B,G,R rows at the given row stride (in samples), the "flat" readers R,G,B rows without padding;
// HDR pixels come as RGBE, four bytes a pixel. 16-bit samples are little-endian.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Quarevel.Misc;

namespace Quarevel.Engine
{
    public static class FileReadOperations
    {
        /// <summary>PMreadjpg4dib(fileName, rowStride, image, offset)</summary>
        public static object PMreadjpg4dib(object[] args)
        {
            return ReadJpeg((string)args[0], (int)args[1], (PBuffer)args[2], (long)args[3], true);
        }

        /// <summary>PMreadjpgflat(fileName, image, offset)</summary>
        public static object PMreadjpgflat(object[] args)
        {
            return ReadJpeg((string)args[0], 0, (PBuffer)args[1], (long)args[2], false);
        }

        private static int ReadJpeg(string fileName, int rowStride, PBuffer image, long offset, bool bgr)
        {
            JpegHeader header = JpegHeader.Read(fileName);
            // JPEG files with four components, which the JPEG format allows, are refused here with
            // -1.
            if (header == null || (header.Components != 1 && header.Components != 3))
                return -1;
            int spp = header.Components;
            long stride = rowStride > 0 ? rowStride : (long)header.Width * spp;
            if (!EngineMemory.Fits(image, offset, stride, header.Height, (long)header.Width * spp))
                return -3;
            using (Bitmap bitmap = new Bitmap(fileName))
                return CopyFromBitmap(bitmap, spp, image, offset, stride, bgr);
        }

        private static unsafe int CopyFromBitmap(Bitmap bitmap, int spp, PBuffer image, long offset, long stride, bool bgr)
        {
            Rectangle rect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            BitmapData locked = bitmap.LockBits(rect, ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            try
            {
                byte* dst = EngineMemory.At(image, offset);
                for (int y = 0; y < rect.Height; y++)
                {
                    byte* s = (byte*)locked.Scan0 + (long)y * locked.Stride;
                    byte* d = dst + y * stride;
                    for (int x = 0; x < rect.Width; x++, s += 3)
                    {
                        if (spp == 1)
                            *d++ = s[1];
                        else
                        {
                            d[0] = bgr ? s[0] : s[2];
                            d[1] = s[1];
                            d[2] = bgr ? s[2] : s[0];
                            d += spp;
                        }
                    }
                }
                return 1;
            }
            finally
            {
                bitmap.UnlockBits(locked);
            }
        }

        /// <summary>
        /// pmread_jpg_thumbnail(data, length, queryType, width, height, spp, rowStride, image):
        /// the size of a JPEG held in memory (queryType 1), or its B,G,R pixels at the given row
        /// stride (queryType 2).
        /// </summary>
        public static object pmread_jpg_thumbnail(object[] args)
        {
            PBuffer data = (PBuffer)args[0];
            int length = (int)args[1], queryType = (int)args[2];
            int[] width = (int[])args[3], height = (int[])args[4], spp = (int[])args[5], rowStride = (int[])args[6];
            byte[] bytes = new byte[length];
            System.Runtime.InteropServices.Marshal.Copy(data.Address, bytes, 0, length);
            using (Bitmap bitmap = new Bitmap(new MemoryStream(bytes)))
            {
                width[0] = bitmap.Width;
                height[0] = bitmap.Height;
                spp[0] = 3;
                if (queryType != 2)
                    return 1;
                PBuffer image = (PBuffer)args[7];
                if (!EngineMemory.Fits(image, 0, rowStride[0], bitmap.Height, (long)bitmap.Width * 3))
                    return -3;
                return CopyFromBitmap(bitmap, 3, image, 0, rowStride[0], true);
            }
        }

        /// <summary>PMreadtif4dib(fileName, page, width, height, rowStride, spp, bps, image, offset)</summary>
        public static object PMreadtif4dib(object[] args)
        {
            return ReadTiff((string)args[0], (int)args[1], (int)args[2], (int)args[3], (int)args[4], (int)args[5], (int)args[6], (PBuffer)args[7], (long)args[8], true);
        }

        /// <summary>PMreadtifflat(fileName, page, width, height, spp, bps, image, offset)</summary>
        public static object PMreadtifflat(object[] args)
        {
            return ReadTiff((string)args[0], (int)args[1], (int)args[2], (int)args[3], 0, (int)args[4], (int)args[5], (PBuffer)args[6], (long)args[7], false);
        }

        /// <summary>
        /// Reads an integer TIFF page into spp samples a pixel of bps bits: grey is repeated in
        /// every sample, extra channels are dropped. Compressed 8-bit pages go through
        /// System.Drawing; other compressed pages are refused (-2).
        /// </summary>
        private static unsafe int ReadTiff(string fileName, int pageIndex, int w, int h, int rowStride, int spp, int bps, PBuffer image, long offset, bool bgr)
        {
            byte[] data = File.ReadAllBytes(fileName);
            TiffPage page = TiffPage.Read(data, pageIndex);
            bool png = IsPng(data);
            if ((!png && (page == null || page.Width != w || page.Height != h || page.SampleFormat == 3)) || (bps != 8 && bps != 16))
                return -1;
            int outBytes = bps / 8;
            long stride = (rowStride > 0 ? rowStride : (long)w * spp) * outBytes;
            if (!EngineMemory.Fits(image, offset, stride, h, (long)w * spp * outBytes))
                return -3;
            if (png || !page.IsUncompressedChunky || (page.Bps != 8 && page.Bps != 16))
            {
                if ((!png && page.Bps != 8) || bps != 8)
                    return -2;
                using (Bitmap bitmap = new Bitmap(new MemoryStream(data)))
                    return bitmap.Width != w || bitmap.Height != h ? -1 : CopyFromBitmap(bitmap, spp, image, offset, stride, bgr);
            }
            long rowBytes = (long)w * page.Spp * page.BytesPerSample;
            byte* dst = EngineMemory.At(image, offset);
            for (int y = 0; y < h; y++)
            {
                long row = page.RowPosition(y);
                if (row + rowBytes > data.Length)
                    return -1;
                byte* d = dst + y * stride;
                for (int x = 0; x < w; x++)
                {
                    long pixel = row + (long)x * page.Spp * page.BytesPerSample;
                    for (int c = 0; c < spp; c++)
                    {
                        int source = page.IsGrey ? 0 : Math.Min(page.Spp - 1, (bgr && c < 3) ? 2 - c : c);
                        int value = page.Sample16(pixel + source * page.BytesPerSample);
                        if (outBytes == 1)
                            d[x * spp + c] = (byte)(value >> 8);
                        else
                            ((ushort*)d)[x * spp + c] = (ushort)value;
                    }
                }
            }
            return 1;
        }

        /// <summary>True for a PNG file, which the TIFF readers decode through System.Drawing.</summary>
        internal static bool IsPng(byte[] data)
        {
            return data.Length > 8 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G';
        }

        /// <summary>
        /// fp2rgbe(fileName, tiffInfo, pixMin, pixMax, pixAverage, image): a 32-bit float TIFF as
        /// RGBE, with the smallest, largest and average luminance.
        /// </summary>
        public static object fp2rgbe(object[] args)
        {
            float[] pixMin = (float[])args[2], pixMax = (float[])args[3], pixAverage = (float[])args[4];
            PBuffer image = (PBuffer)args[5];
            byte[] data = File.ReadAllBytes((string)args[0]);
            TiffPage page = TiffPage.Read(data, 0);
            if (page == null || page.SampleFormat != 3 || page.Bps != 32 || !page.IsUncompressedChunky)
                return -1;
            int w = page.Width, h = page.Height;
            if (!EngineMemory.Fits(image, 0, (long)w * 4, h, (long)w * 4))
                return -3;
            float min = float.MaxValue, max = 0;
            double sum = 0;
            unsafe
            {
                byte* dst = EngineMemory.At(image, 0);
                for (int y = 0; y < h; y++)
                {
                    long row = page.RowPosition(y);
                    if (row + (long)w * page.Spp * 4 > data.Length)
                        return -1;
                    for (int x = 0; x < w; x++)
                    {
                        long pixel = row + (long)x * page.Spp * 4;
                        float r = Positive(page.SampleFloat(pixel));
                        float g = page.Spp >= 3 ? Positive(page.SampleFloat(pixel + 4)) : r;
                        float b = page.Spp >= 3 ? Positive(page.SampleFloat(pixel + 8)) : r;
                        RgbeCodec.Encode(r, g, b, dst + ((long)y * w + x) * 4);
                        float luminance = ProcessingPixels.Luminance(r, g, b, false);
                        min = Math.Min(min, luminance);
                        max = Math.Max(max, luminance);
                        sum += luminance;
                    }
                }
            }
            pixMin[0] = min;
            pixMax[0] = max;
            pixAverage[0] = (float)(sum / ((long)w * h));
            return 1;
        }

        /// <summary>
        /// pmexr_read(fileName, pixDim, image): an OpenEXR file as RGBE, with the smallest, largest
        /// and average luminance in pixDim.
        /// </summary>
        public static object pmexr_read(object[] args)
        {
            float[] pixDim = (float[])args[1];
            PBuffer image = (PBuffer)args[2];
            ExrFile exr = ExrFile.Read((string)args[0]);
            if (exr == null)
                return -1;
            int w = exr.Width;
            if (!EngineMemory.Fits(image, 0, (long)w * 4, exr.Height, (long)w * 4))
                return -3;
            float min = float.MaxValue, max = 0;
            double sum = 0;
            bool read = exr.ReadRows((y, rgb) =>
            {
                unsafe
                {
                    byte* dst = EngineMemory.At(image, (long)y * w * 4);
                    for (int x = 0; x < w; x++)
                    {
                        float r = Positive(rgb[x * 3]), g = Positive(rgb[x * 3 + 1]), b = Positive(rgb[x * 3 + 2]);
                        RgbeCodec.Encode(r, g, b, dst + x * 4);
                        float luminance = ProcessingPixels.Luminance(r, g, b, false);
                        min = Math.Min(min, luminance);
                        max = Math.Max(max, luminance);
                        sum += luminance;
                    }
                }
            });
            if (!read)
                return -1;
            pixDim[0] = min;
            pixDim[1] = max;
            pixDim[2] = (float)(sum / ((long)w * exr.Height));
            return 1;
        }

        private static float Positive(float value)
        {
            return (value > 0 && !float.IsInfinity(value)) ? value : 0;
        }

        /// <summary>decomp2(fileName, imageInfo, image): the RGBE pixels of a Radiance file.</summary>
        public static object decomp2(object[] args)
        {
            int[] info = (int[])args[1];
            PBuffer image = (PBuffer)args[2];
            RadianceFile hdr = RadianceFile.Read((string)args[0]);
            if (hdr == null || hdr.Width != info[0] || hdr.Height != info[1])
                return -1;
            if (!EngineMemory.Fits(image, 0, (long)hdr.Width * 4, hdr.Height, (long)hdr.Width * 4))
                return -3;
            unsafe
            {
                return hdr.ReadPixels(EngineMemory.At(image, 0)) ? 1 : -1;
            }
        }

        /// <summary>
        /// pm_io_read_preview_rgbe(w, h, outW, outH, fileName, image): a Radiance file reduced to
        /// outW x outH RGBE pixels.
        /// </summary>
        public static object pm_io_read_preview_rgbe(object[] args)
        {
            int w = (int)args[0], h = (int)args[1];
            RadianceFile hdr = RadianceFile.Read((string)args[4]);
            if (hdr == null || hdr.Width != w || hdr.Height != h)
                return -1;
            using (PBuffer full = MemoryManager.AllocMem((long)w * h * 4))
            {
                unsafe
                {
                    if (!hdr.ReadPixels(EngineMemory.At(full, 0)))
                        return -1;
                }
                return DisplayOperations.ResampleRgbe(full, 0, w, h, (PBuffer)args[5], 0, (int)args[2], (int)args[3]);
            }
        }

        /// <summary>
        /// load_psd(isBgr, fileName, psdInfo, row, image, offset): the composite image of a PSD
        /// with three samples a pixel, rows row samples apart (B,G,R when isBgr is 1); a 32-bit
        /// PSD as RGBE.
        /// </summary>
        public static object load_psd(object[] args)
        {
            bool bgr = (int)args[0] != 0;
            int[] info = (int[])args[2];
            long row = (long)args[3];
            PBuffer image = (PBuffer)args[4];
            long offset = (long)args[5];
            PsdFile psd = PsdFile.Read((string)args[1]);
            if (psd == null || psd.Width != info[0] || psd.Height != info[1])
                return -1;
            int w = psd.Width, h = psd.Height, bytes = psd.BytesPerSample;
            byte[][] planes = new byte[3][];
            for (int c = 0; c < 3; c++)
            {
                planes[c] = (psd.Mode == PsdFile.ModeGrey && c > 0) ? planes[0] : psd.ReadChannel(c);
                if (planes[c] == null)
                    return -2;
            }
            unsafe
            {
                byte* dst = EngineMemory.At(image, offset);
                if (psd.Depth == 32)
                {
                    if (!EngineMemory.Fits(image, offset, (long)w * 4, h, (long)w * 4))
                        return -3;
                    for (long i = 0; i < (long)w * h; i++)
                        RgbeCodec.Encode(BigFloat(planes[0], i * 4), BigFloat(planes[1], i * 4), BigFloat(planes[2], i * 4), dst + i * 4);
                    return 1;
                }
                long stride = row * bytes;
                if (!EngineMemory.Fits(image, offset, stride, h, (long)w * 3 * bytes))
                    return -3;
                for (int y = 0; y < h; y++)
                {
                    byte* d = dst + y * stride;
                    for (int x = 0; x < w; x++)
                    {
                        long i = ((long)y * w + x) * bytes;
                        for (int c = 0; c < 3; c++)
                        {
                            byte[] plane = planes[bgr ? 2 - c : c];
                            if (bytes == 1)
                                d[x * 3 + c] = plane[i];
                            else
                                ((ushort*)d)[x * 3 + c] = (ushort)((plane[i] << 8) | plane[i + 1]);
                        }
                    }
                }
            }
            return 1;
        }

        private static float BigFloat(byte[] plane, long i)
        {
            byte[] bytes = { plane[i + 3], plane[i + 2], plane[i + 1], plane[i] };
            return Positive(BitConverter.ToSingle(bytes, 0));
        }

        /// <summary>load_buffer(fileName, buffer, size, amountRead): reads up to size bytes of a file.</summary>
        public static object load_buffer(object[] args)
        {
            PBuffer buffer = (PBuffer)args[1];
            long size = Math.Min((long)args[2], buffer.Length);
            IntPtr[] amountRead = (IntPtr[])args[3];
            long total = 0;
            using (FileStream stream = new FileStream((string)args[0], FileMode.Open, FileAccess.Read))
            {
                byte[] chunk = new byte[1 << 20];
                int n;
                while (total < size && (n = stream.Read(chunk, 0, (int)Math.Min(chunk.Length, size - total))) > 0)
                {
                    System.Runtime.InteropServices.Marshal.Copy(chunk, 0, new IntPtr(buffer.Address.ToInt64() + total), n);
                    total += n;
                }
            }
            if (amountRead != null && amountRead.Length > 0)
                amountRead[0] = new IntPtr(total);
            return 1;
        }
    }
}
