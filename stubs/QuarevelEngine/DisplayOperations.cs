// Stand-in for the display and preview calls of the native image libraries: resizing, cropping,
// turning, copying and converting image rows. Row strides count samples; 16-bit samples are
// little-endian; an HDR image (document type 0, or 32 bits) is RGBE, four bytes a pixel, rows
// not padded. Ghost masks (1 bit a sample) hold one bit a pixel, row after row, highest bit first.
using System;
using Quarevel.Misc;

namespace Quarevel.Engine
{
    public static class DisplayOperations
    {
        /// <summary>extract_qv(docType, inW, inH, spp, inRowStride, outRowStride, outW, outH, in, out): a reduced copy.</summary>
        public static object extract_qv(object[] a)
        {
            int docType = (int)a[0], inW = (int)a[1], inH = (int)a[2], spp = (int)a[3], outW = (int)a[6], outH = (int)a[7];
            if (docType == 0)
                return ResampleRgbe((PBuffer)a[8], 0, inW, inH, (PBuffer)a[9], 0, outW, outH);
            int bytes = docType == 1 ? 2 : 1;
            return Resample((PBuffer)a[8], 0, inW, inH, (int)a[4], spp, bytes, (PBuffer)a[9], 0, outW, outH, (int)a[5], bytes);
        }

        /// <summary>
        /// extract_basepreview(bps, w, h, spp, rowStride, wPreview, hPreview, is16to8, in,
        /// inOffset, medianVal, out, outOffset): a reduced copy with flat rows, 8-bit when
        /// is16to8 is set; medianVal, when given, receives the median of each channel.
        /// </summary>
        public static object extract_basepreview(object[] a)
        {
            int bps = (int)a[0], w = (int)a[1], h = (int)a[2], spp = (int)a[3], rowStride = (int)a[4], wPreview = (int)a[5], hPreview = (int)a[6];
            PBuffer source = (PBuffer)a[8], preview = (PBuffer)a[11];
            long inOffset = (long)a[9], outOffset = (long)a[12];
            int[] medianVal = (int[])a[10];
            if (bps == 32)
                return ResampleRgbe(source, inOffset, w, h, preview, outOffset, wPreview, hPreview);
            int inBytes = bps / 8, outBytes = ((int)a[7] != 0 && bps == 16) ? 1 : inBytes;
            int res = Resample(source, inOffset, w, h, rowStride, spp, inBytes, preview, outOffset, wPreview, hPreview, wPreview * spp, outBytes);
            if (res > 0 && medianVal != null)
                ChannelMedians(preview, outOffset, (long)wPreview * hPreview, spp, outBytes, medianVal);
            return res;
        }

        private static unsafe void ChannelMedians(PBuffer image, long offset, long pixels, int spp, int bytes, int[] medians)
        {
            byte* p = EngineMemory.At(image, offset);
            for (int c = 0; c < Math.Min(spp, medians.Length); c++)
            {
                long[] histogram = new long[bytes == 1 ? 256 : 65536];
                for (long i = 0; i < pixels; i++)
                    histogram[Read(p + (i * spp + c) * bytes, bytes)]++;
                long seen = 0;
                int value = 0;
                while (value < histogram.Length - 1 && (seen += histogram[value]) * 2 < pixels)
                    value++;
                medians[c] = value;
            }
        }

        /// <summary>
        /// extract_zoom(docType, inW, inH, spp, inRowStride, outRowStride, outW, outH, x, y, in,
        /// out): the outW x outH part of the image at (x, y), at full size.
        /// </summary>
        public static object extract_zoom(object[] a)
        {
            int docType = (int)a[0], inW = (int)a[1], inH = (int)a[2], spp = (int)a[3], outW = (int)a[6], outH = (int)a[7];
            int pixelBytes = docType == 0 ? 4 : spp * (docType == 1 ? 2 : 1);
            long inStride = docType == 0 ? (long)inW * 4 : (long)(int)a[4] * (pixelBytes / spp);
            long outStride = docType == 0 ? (long)outW * 4 : (long)(int)a[5] * (pixelBytes / spp);
            return CopyRegion((PBuffer)a[10], 0, inW, inH, inStride, pixelBytes, (int)a[8], (int)a[9], (PBuffer)a[11], 0, outW, outH, outStride);
        }

        /// <summary>
        /// extract_crop(count, w, h, spp, rowStride, bps, cropW, cropH, x, y, in, out): the
        /// cropW x cropH part at (x, y) of each of count images lying one after another; the crops
        /// come one after another with flat rows.
        /// </summary>
        public static object extract_crop(object[] a)
        {
            int count = (int)a[0], w = (int)a[1], h = (int)a[2], spp = (int)a[3], rowStride = (int)a[4], bps = (int)a[5];
            int cropW = (int)a[6], cropH = (int)a[7], x = (int)a[8], y = (int)a[9];
            PBuffer source = (PBuffer)a[10], crop = (PBuffer)a[11];
            for (int k = 0; k < count; k++)
            {
                int res;
                if (bps == 1)
                    res = DecimateBits(source, (long)k * w * h, w, h, x, y, 1, 1, crop, (long)k * cropW * cropH, cropW, cropH);
                else
                {
                    int bytes = bps / 8;
                    res = CopyRegion(source, (long)k * rowStride * h * bytes, w, h, (long)rowStride * bytes, spp * bytes, x, y,
                        crop, (long)k * cropW * cropH * spp * bytes, cropW, cropH, (long)cropW * spp * bytes);
                }
                if (res <= 0)
                    return res;
            }
            return 1;
        }

        /// <summary>pm_downsample(w, h, rowStride, outW, outH, outRowStride, spp, bps, in, inOffset, out, outOffset)</summary>
        public static object pm_downsample(object[] a)
        {
            int w = (int)a[0], h = (int)a[1], outW = (int)a[3], outH = (int)a[4], spp = (int)a[6], bps = (int)a[7];
            if (bps == 32)
                return ResampleRgbe((PBuffer)a[8], (long)a[9], w, h, (PBuffer)a[10], (long)a[11], outW, outH);
            return Resample((PBuffer)a[8], (long)a[9], w, h, (int)a[2], spp, bps / 8, (PBuffer)a[10], (long)a[11], outW, outH, (int)a[5], bps / 8);
        }

        /// <summary>
        /// downsample_decimate(wIn, hIn, wOut, hOut, sppIn, sppOut, bpsIn, bpsOut, rowIn, rowOut,
        /// in, inOffset, out, outOffset): nearest-pixel resize; 1-bit masks when bpsIn is 1.
        /// </summary>
        public static object downsample_decimate(object[] a)
        {
            int wIn = (int)a[0], hIn = (int)a[1], wOut = (int)a[2], hOut = (int)a[3], sppIn = (int)a[4], sppOut = (int)a[5];
            int bpsIn = (int)a[6], bpsOut = (int)a[7], rowIn = (int)a[8], rowOut = (int)a[9];
            PBuffer source = (PBuffer)a[10], result = (PBuffer)a[12];
            long inOffset = (long)a[11], outOffset = (long)a[13];
            if (bpsIn == 1)
                return DecimateBits(source, inOffset * 8, wIn, hIn, 0, 0, (float)wIn / wOut, (float)hIn / hOut, result, outOffset * 8, wOut, hOut);
            int inBytes = bpsIn / 8, outBytes = bpsOut / 8;
            long inStride = (rowIn > 0 ? rowIn : (long)wIn * sppIn) * inBytes, outStride = (rowOut > 0 ? rowOut : (long)wOut * sppOut) * outBytes;
            if (wOut <= 0 || hOut <= 0 || !EngineMemory.Fits(source, inOffset, inStride, hIn, (long)wIn * sppIn * inBytes)
                || !EngineMemory.Fits(result, outOffset, outStride, hOut, (long)wOut * sppOut * outBytes))
                return -3;
            unsafe
            {
                byte* s0 = EngineMemory.At(source, inOffset), d0 = EngineMemory.At(result, outOffset);
                for (int y = 0; y < hOut; y++)
                {
                    byte* s = s0 + (long)y * hIn / hOut * inStride;
                    byte* d = d0 + y * outStride;
                    for (int x = 0; x < wOut; x++)
                    {
                        long sx = (long)x * wIn / wOut;
                        for (int c = 0; c < sppOut; c++)
                            Write(d + ((long)x * sppOut + c) * outBytes, Read(s + (sx * sppIn + Math.Min(c, sppIn - 1)) * inBytes, inBytes), inBytes, outBytes);
                    }
                }
            }
            return 1;
        }

        /// <summary>zoom2(factor, inW, inH, inRowStride, outW, outH, outRowStride, spp, bps, in, out): a resized 8-bit copy.</summary>
        public static object zoom2(object[] a)
        {
            int bps = (int)a[8];
            if (bps != 8 && bps != 16)
                return -1;
            return Resample((PBuffer)a[9], 0, (int)a[1], (int)a[2], (int)a[3], (int)a[7], bps / 8, (PBuffer)a[10], 0, (int)a[4], (int)a[5], (int)a[6], 1);
        }

        /// <summary>copyAndConvertImageRows(w, h, srcRowStride, destRowStride, spp, bps, rgbTobgr, src, dest)</summary>
        public static object copyAndConvertImageRows(object[] a)
        {
            return CopyRows((int)a[0], (int)a[1], (int)a[2], (int)a[3], (int)a[4], (int)a[5], (int)a[6] != 0, (PBuffer)a[7], 0, (PBuffer)a[8], 0);
        }

        /// <summary>copyAndConvertImageRows__2(w, h, srcRowStride, destRowStride, spp, bps, rgbTobgr, src, srcOffset, dest, destOffset)</summary>
        public static object copyAndConvertImageRows__2(object[] a)
        {
            return CopyRows((int)a[0], (int)a[1], (int)a[2], (int)a[3], (int)a[4], (int)a[5], (int)a[6] != 0, (PBuffer)a[7], (long)a[8], (PBuffer)a[9], (long)a[10]);
        }

        private static unsafe int CopyRows(int w, int h, long srcStride, long destStride, int spp, int bps, bool swap, PBuffer source, long srcOffset, PBuffer dest, long destOffset)
        {
            int bytes = bps / 8;
            long rowBytes = (long)w * spp * bytes;
            if (!EngineMemory.Fits(source, srcOffset, srcStride * bytes, h, rowBytes) || !EngineMemory.Fits(dest, destOffset, destStride * bytes, h, rowBytes))
                return -3;
            for (int y = 0; y < h; y++)
            {
                byte* d = EngineMemory.At(dest, destOffset + y * destStride * bytes);
                EngineMemory.Move(EngineMemory.At(source, srcOffset + y * srcStride * bytes), d, rowBytes);
                if (swap && spp >= 3)
                    SwapRow(d, w, spp, bytes);
            }
            return 1;
        }

        private static unsafe void SwapRow(byte* row, int w, int spp, int bytes)
        {
            for (int x = 0; x < w; x++, row += spp * bytes)
                for (int i = 0; i < bytes; i++)
                {
                    byte t = row[i];
                    row[i] = row[2 * bytes + i];
                    row[2 * bytes + i] = t;
                }
        }

        /// <summary>bgr2rgb(w, h, rowStride, spp, bps, image): swaps the first and third sample of each pixel in place.</summary>
        public static object bgr2rgb(object[] a)
        {
            int w = (int)a[0], h = (int)a[1], rowStride = (int)a[2], spp = (int)a[3], bytes = (int)a[4] / 8;
            PBuffer image = (PBuffer)a[5];
            if (spp < 3 || (bytes != 1 && bytes != 2))
                return 1;
            if (!EngineMemory.Fits(image, 0, (long)rowStride * bytes, h, (long)w * spp * bytes))
                return -3;
            unsafe
            {
                for (int y = 0; y < h; y++)
                    SwapRow(EngineMemory.At(image, (long)y * rowStride * bytes), w, spp, bytes);
            }
            return 1;
        }

        /// <summary>
        /// cropAndMoveImage(src, dest, w, h, wIn, hIn, srcOffset, imageIndex, bps, bpsOut, spp,
        /// sppOut): the top-left w x h part of the flat image at srcOffset, into slot imageIndex
        /// of dest, converting depth and channels (a single channel is repeated).
        /// </summary>
        public static object cropAndMoveImage(object[] a)
        {
            PBuffer source = (PBuffer)a[0], dest = (PBuffer)a[1];
            int w = (int)a[2], h = (int)a[3], wIn = (int)a[4], hIn = (int)a[5];
            long srcOffset = (long)a[6];
            int imageIndex = (int)a[7], inBytes = (int)a[8] / 8, outBytes = (int)a[9] / 8, spp = (int)a[10], sppOut = (int)a[11];
            long inStride = (long)wIn * spp * inBytes, outStride = (long)w * sppOut * outBytes;
            long destOffset = imageIndex * outStride * h;
            if (!EngineMemory.Fits(source, srcOffset, inStride, hIn, inStride) || !EngineMemory.Fits(dest, destOffset, outStride, h, outStride))
                return -3;
            unsafe
            {
                for (int y = 0; y < h; y++)
                {
                    byte* d = EngineMemory.At(dest, destOffset + y * outStride);
                    byte* s = EngineMemory.At(source, srcOffset + Math.Min(y, hIn - 1) * inStride);
                    for (int x = 0; x < w; x++)
                    {
                        long sx = Math.Min(x, wIn - 1);
                        for (int c = 0; c < sppOut; c++)
                            Write(d + ((long)x * sppOut + c) * outBytes, Read(s + (sx * spp + Math.Min(c, spp - 1)) * inBytes, inBytes), inBytes, outBytes);
                    }
                }
            }
            return 1;
        }

        /// <summary>from16to8(w, h, spp, bytesPerRow, image, offset): 16-bit rows to 8-bit in place (high bytes).</summary>
        public static object from16to8(object[] a)
        {
            PBuffer image = (PBuffer)a[4];
            long offset = (long)a[5];
            return To8Bits((long)(int)a[1] * (int)a[3] / 2, image, offset, image, offset);
        }

        /// <summary>from16to8copy(w, h, spp, bytesPerRow, src, srcOffset, dest, destOffset)</summary>
        public static object from16to8copy(object[] a)
        {
            return To8Bits((long)(int)a[1] * (int)a[3] / 2, (PBuffer)a[4], (long)a[5], (PBuffer)a[6], (long)a[7]);
        }

        private static unsafe int To8Bits(long samples, PBuffer source, long srcOffset, PBuffer dest, long destOffset)
        {
            if (!EngineMemory.Fits(source, srcOffset, 0, 1, samples * 2) || !EngineMemory.Fits(dest, destOffset, 0, 1, samples))
                return -3;
            byte* s = EngineMemory.At(source, srcOffset), d = EngineMemory.At(dest, destOffset);
            for (long i = 0; i < samples; i++)
                d[i] = s[2 * i + 1];
            return 1;
        }

        /// <summary>memmove(dest, destOffset, src, srcOffset, size)</summary>
        public static object memmove(object[] a)
        {
            PBuffer dest = (PBuffer)a[0], source = (PBuffer)a[2];
            long destOffset = (long)a[1], srcOffset = (long)a[3], size = (long)a[4];
            if (!EngineMemory.Fits(dest, destOffset, 0, 1, size) || !EngineMemory.Fits(source, srcOffset, 0, 1, size))
                return -3;
            unsafe
            {
                EngineMemory.Move(EngineMemory.At(source, srcOffset), EngineMemory.At(dest, destOffset), size);
            }
            return 1;
        }

        /// <summary>loadrows(index, w, h, rowStride, spp, bps, image, images): the image's rows, unpadded, into slot index.</summary>
        public static object loadrows(object[] a)
        {
            int index = (int)a[0], w = (int)a[1], h = (int)a[2], spp = (int)a[4], bytes = (int)a[5] / 8;
            long rowBytes = (long)w * spp * bytes;
            return CopyRows(w, h, (int)a[3], (long)w * spp, spp, bytes * 8, false, (PBuffer)a[6], 0, (PBuffer)a[7], index * rowBytes * h);
        }

        /// <summary>loadbuf(index, size, image, images): size bytes of the image into slot index.</summary>
        public static object loadbuf(object[] a)
        {
            int index = (int)a[0];
            long size = (long)a[1];
            return memmove(new object[] { a[3], index * size, a[2], 0L, size });
        }

        /// <summary>
        /// fillRowStride(w, h, spp, bps, inRowStride, outRowStride, in, out): rows moved to the
        /// out row stride, zero padding after them; in and out may be the same buffer.
        /// </summary>
        public static object fillRowStride(object[] a)
        {
            int w = (int)a[0], h = (int)a[1], spp = (int)a[2], bytes = (int)a[3] / 8;
            long inStride = (long)(int)a[4] * bytes, outStride = (long)(int)a[5] * bytes, rowBytes = (long)w * spp * bytes;
            PBuffer source = (PBuffer)a[6], dest = (PBuffer)a[7];
            if (!EngineMemory.Fits(source, 0, inStride, h, rowBytes) || !EngineMemory.Fits(dest, 0, outStride, h, outStride) || outStride < rowBytes)
                return -3;
            unsafe
            {
                bool backwards = outStride > inStride;
                for (int i = 0; i < h; i++)
                {
                    int y = backwards ? h - 1 - i : i;
                    byte* d = EngineMemory.At(dest, y * outStride);
                    EngineMemory.Move(EngineMemory.At(source, y * inStride), d, rowBytes);
                    for (long p = rowBytes; p < outStride; p++)
                        d[p] = 0;
                }
            }
            return 1;
        }

        /// <summary>rot_ldr(angle, bps, w, h, inRowStride, spp, outRowStride, in, out): turns the image clockwise by 90, 180 or 270 degrees.</summary>
        public static object rot_ldr(object[] a)
        {
            int angle = (int)a[0], bytes = (int)a[1] / 8, w = (int)a[2], h = (int)a[3], spp = (int)a[5];
            return Rotate(angle, (PBuffer)a[7], 0, w, h, (long)(int)a[4] * bytes, spp * bytes, (PBuffer)a[8], 0, (long)(int)a[6] * bytes);
        }

        /// <summary>rot_hdr(angle, w, h, in, out): turns an RGBE image clockwise.</summary>
        public static object rot_hdr(object[] a)
        {
            int angle = (int)a[0], w = (int)a[1], h = (int)a[2];
            bool swap = angle == 90 || angle == 270;
            return Rotate(angle, (PBuffer)a[3], 0, w, h, (long)w * 4, 4, (PBuffer)a[4], 0, (long)(swap ? h : w) * 4);
        }

        /// <summary>pm_rotate(angle, w, h, spp, bps, in, inOffset, out, outOffset): turns a flat image clockwise.</summary>
        public static object pm_rotate(object[] a)
        {
            int angle = (int)a[0], w = (int)a[1], h = (int)a[2], pixelBytes = (int)a[3] * ((int)a[4] / 8);
            bool swap = angle == 90 || angle == 270;
            return Rotate(angle, (PBuffer)a[5], (long)a[6], w, h, (long)w * pixelBytes, pixelBytes, (PBuffer)a[7], (long)a[8], (long)(swap ? h : w) * pixelBytes);
        }

        private static unsafe int Rotate(int angle, PBuffer source, long inOffset, int w, int h, long inStride, int pixelBytes, PBuffer dest, long outOffset, long outStride)
        {
            angle = ((angle % 360) + 360) % 360;
            if (angle % 90 != 0)
                return -1;
            bool swap = angle == 90 || angle == 270;
            int outW = swap ? h : w, outH = swap ? w : h;
            if (!EngineMemory.Fits(source, inOffset, inStride, h, (long)w * pixelBytes) || !EngineMemory.Fits(dest, outOffset, outStride, outH, (long)outW * pixelBytes))
                return -3;
            byte* s0 = EngineMemory.At(source, inOffset), d0 = EngineMemory.At(dest, outOffset);
            for (int y = 0; y < h; y++)
            {
                byte* s = s0 + y * inStride;
                for (int x = 0; x < w; x++, s += pixelBytes)
                {
                    int dx, dy;
                    switch (angle)
                    {
                        case 90: dx = h - 1 - y; dy = x; break;
                        case 180: dx = w - 1 - x; dy = h - 1 - y; break;
                        case 270: dx = y; dy = w - 1 - x; break;
                        default: dx = x; dy = y; break;
                    }
                    byte* d = d0 + dy * outStride + (long)dx * pixelBytes;
                    for (int i = 0; i < pixelBytes; i++)
                        d[i] = s[i];
                }
            }
            return 1;
        }

        /// <summary>copyImageRows(rows, copyBytes, srcRowBytes, destRowBytes, src, dest): copies the first copyBytes of each row.</summary>
        public static object copyImageRows(object[] a)
        {
            int rows = (int)a[0];
            long copyBytes = (int)a[1], srcStride = (int)a[2], destStride = (int)a[3];
            PBuffer source = (PBuffer)a[4], dest = (PBuffer)a[5];
            if (!EngineMemory.Fits(source, 0, srcStride, rows, copyBytes) || !EngineMemory.Fits(dest, 0, destStride, rows, copyBytes))
                return -3;
            unsafe
            {
                for (int y = 0; y < rows; y++)
                    EngineMemory.Move(EngineMemory.At(source, y * srcStride), EngineMemory.At(dest, y * destStride), copyBytes);
            }
            return 1;
        }

        /// <summary>memBlocksEqual(b1, b2, bytes): 1 when the first bytes of both buffers are equal, else 0.</summary>
        public static object memBlocksEqual(object[] a)
        {
            PBuffer first = (PBuffer)a[0], second = (PBuffer)a[1];
            long bytes = (long)a[2];
            if (!EngineMemory.Fits(first, 0, 0, 1, bytes) || !EngineMemory.Fits(second, 0, 0, 1, bytes))
                return 0;
            unsafe
            {
                byte* p = EngineMemory.At(first, 0), q = EngineMemory.At(second, 0);
                for (long i = 0; i < bytes; i++)
                    if (p[i] != q[i])
                        return 0;
            }
            return 1;
        }

        /// <summary>hdrMinMax(w, h, image, offset, pixDim): smallest, largest and average luminance of an RGBE image.</summary>
        public static object hdrMinMax(object[] a)
        {
            int w = (int)a[0], h = (int)a[1];
            PBuffer image = (PBuffer)a[2];
            long offset = (long)a[3], pixels = (long)w * h;
            float[] pixDim = (float[])a[4];
            if (pixels <= 0 || pixDim == null || pixDim.Length < 3 || !EngineMemory.Fits(image, offset, 0, 1, pixels * 4))
                return -1;
            float min = float.MaxValue, max = 0, r, g, b;
            double sum = 0;
            unsafe
            {
                byte* p = EngineMemory.At(image, offset);
                for (long i = 0; i < pixels; i++)
                {
                    RgbeCodec.Decode(p + i * 4, out r, out g, out b);
                    float luminance = ProcessingPixels.Luminance(r, g, b, false);
                    min = Math.Min(min, luminance);
                    max = Math.Max(max, luminance);
                    sum += luminance;
                }
            }
            pixDim[0] = min;
            pixDim[1] = max;
            pixDim[2] = (float)(sum / pixels);
            return 1;
        }

        /// <summary>
        /// rgbe_rep(w, h, rowStride, pixelAverage, rgbe, out): an 8-bit B,G,R view of an RGBE
        /// image, the average brought to middle grey, gamma 2.2, rows rowStride samples apart.
        /// </summary>
        public static object rgbe_rep(object[] a)
        {
            int w = (int)a[0], h = (int)a[1], rowStride = (int)a[2];
            float average = (float)a[3];
            PBuffer source = (PBuffer)a[4], dest = (PBuffer)a[5];
            if (!EngineMemory.Fits(source, 0, (long)w * 4, h, (long)w * 4) || !EngineMemory.Fits(dest, 0, rowStride, h, (long)w * 3))
                return -3;
            float scale = average > 0 ? 0.18f / average : 1f, r, g, b;
            unsafe
            {
                byte* s = EngineMemory.At(source, 0);
                for (int y = 0; y < h; y++)
                {
                    byte* d = EngineMemory.At(dest, (long)y * rowStride);
                    for (int x = 0; x < w; x++, s += 4, d += 3)
                    {
                        RgbeCodec.Decode(s, out r, out g, out b);
                        d[0] = Display(b * scale);
                        d[1] = Display(g * scale);
                        d[2] = Display(r * scale);
                    }
                }
            }
            return 1;
        }

        private static byte Display(float value)
        {
            return value <= 0 ? (byte)0 : value >= 1 ? (byte)255 : (byte)(ProcessingPixels.ToGamma(value) * 255 + 0.5);
        }

        private static unsafe int Resample(PBuffer source, long inOffset, int inW, int inH, long inRowStride, int spp, int inBytes,
            PBuffer dest, long outOffset, int outW, int outH, long outRowStride, int outBytes)
        {
            long inStride = inRowStride * inBytes, outStride = outRowStride * outBytes;
            if (inW <= 0 || inH <= 0 || outW <= 0 || outH <= 0 || (inBytes != 1 && inBytes != 2) || (outBytes != 1 && outBytes != 2))
                return -1;
            if (!EngineMemory.Fits(source, inOffset, inStride, inH, (long)inW * spp * inBytes) || !EngineMemory.Fits(dest, outOffset, outStride, outH, (long)outW * spp * outBytes))
                return -3;
            byte* s0 = EngineMemory.At(source, inOffset), d0 = EngineMemory.At(dest, outOffset);
            long[] sums = new long[spp];
            for (int oy = 0; oy < outH; oy++)
            {
                int y0 = (int)((long)oy * inH / outH), y1 = Math.Max(y0 + 1, (int)((long)(oy + 1) * inH / outH));
                for (int ox = 0; ox < outW; ox++)
                {
                    int x0 = (int)((long)ox * inW / outW), x1 = Math.Max(x0 + 1, (int)((long)(ox + 1) * inW / outW));
                    Array.Clear(sums, 0, spp);
                    for (int y = y0; y < y1; y++)
                    {
                        byte* s = s0 + y * inStride + (long)x0 * spp * inBytes;
                        for (int x = x0; x < x1; x++)
                            for (int c = 0; c < spp; c++, s += inBytes)
                                sums[c] += Read(s, inBytes);
                    }
                    long n = (long)(x1 - x0) * (y1 - y0);
                    byte* d = d0 + oy * outStride + (long)ox * spp * outBytes;
                    for (int c = 0; c < spp; c++)
                        Write(d + c * outBytes, (int)(sums[c] / n), inBytes, outBytes);
                }
            }
            return 1;
        }

        internal static unsafe int ResampleRgbe(PBuffer source, long inOffset, int inW, int inH, PBuffer dest, long outOffset, int outW, int outH)
        {
            if (inW <= 0 || inH <= 0 || outW <= 0 || outH <= 0)
                return -1;
            if (!EngineMemory.Fits(source, inOffset, (long)inW * 4, inH, (long)inW * 4) || !EngineMemory.Fits(dest, outOffset, (long)outW * 4, outH, (long)outW * 4))
                return -3;
            byte* s = EngineMemory.At(source, inOffset), d = EngineMemory.At(dest, outOffset);
            for (int oy = 0; oy < outH; oy++)
            {
                int y0 = (int)((long)oy * inH / outH), y1 = Math.Max(y0 + 1, (int)((long)(oy + 1) * inH / outH));
                for (int ox = 0; ox < outW; ox++)
                {
                    int x0 = (int)((long)ox * inW / outW), x1 = Math.Max(x0 + 1, (int)((long)(ox + 1) * inW / outW));
                    RgbeCodec.AverageBox(s, inW, x0, y0, x1, y1, d + ((long)oy * outW + ox) * 4);
                }
            }
            return 1;
        }

        private static unsafe int CopyRegion(PBuffer source, long inOffset, int inW, int inH, long inStride, int pixelBytes, int x, int y,
            PBuffer dest, long outOffset, int outW, int outH, long outStride)
        {
            if (!EngineMemory.Fits(source, inOffset, inStride, inH, (long)inW * pixelBytes) || !EngineMemory.Fits(dest, outOffset, outStride, outH, (long)outW * pixelBytes))
                return -3;
            int x0 = Math.Max(0, x), x1 = Math.Min(inW, x + outW);
            for (int oy = 0; oy < outH; oy++)
            {
                byte* d = EngineMemory.At(dest, outOffset + oy * outStride);
                for (long i = 0; i < (long)outW * pixelBytes; i++)
                    d[i] = 0;
                int sy = y + oy;
                if (sy < 0 || sy >= inH || x1 <= x0)
                    continue;
                long length = (long)(x1 - x0) * pixelBytes;
                EngineMemory.Move(EngineMemory.At(source, inOffset + sy * inStride + (long)x0 * pixelBytes), d + (long)(x0 - x) * pixelBytes, length);
            }
            return 1;
        }

        /// <summary>Nearest-pixel copy of a bit mask: output pixel (x, y) takes input pixel (x0 + x * stepX, y0 + y * stepY).</summary>
        private static unsafe int DecimateBits(PBuffer source, long inBit, int inW, int inH, int x0, int y0, float stepX, float stepY,
            PBuffer dest, long outBit, int outW, int outH)
        {
            if (!EngineMemory.Fits(source, inBit >> 3, 0, 1, ((long)inW * inH + 7) >> 3) || !EngineMemory.Fits(dest, outBit >> 3, 0, 1, ((long)outW * outH + 7) >> 3))
                return -3;
            byte* s = EngineMemory.At(source, 0), d = EngineMemory.At(dest, 0);
            for (int y = 0; y < outH; y++)
            {
                int sy = y0 + (int)(y * stepY);
                for (int x = 0; x < outW; x++)
                {
                    int sx = x0 + (int)(x * stepX);
                    long ib = inBit + (long)sy * inW + sx, ob = outBit + (long)y * outW + x;
                    bool set = sx >= 0 && sx < inW && sy >= 0 && sy < inH && (s[ib >> 3] & (0x80 >> (int)(ib & 7))) != 0;
                    if (set)
                        d[ob >> 3] |= (byte)(0x80 >> (int)(ob & 7));
                    else
                        d[ob >> 3] &= (byte)~(0x80 >> (int)(ob & 7));
                }
            }
            return 1;
        }

        private static unsafe int Read(byte* p, int bytes)
        {
            return bytes == 1 ? *p : *(ushort*)p;
        }

        private static unsafe void Write(byte* p, int value, int inBytes, int outBytes)
        {
            if (inBytes == 2 && outBytes == 1)
                value >>= 8;
            else if (inBytes == 1 && outBytes == 2)
                value *= 257;
            if (outBytes == 1)
                *p = (byte)value;
            else
                *(ushort*)p = (ushort)value;
        }
    }
}
