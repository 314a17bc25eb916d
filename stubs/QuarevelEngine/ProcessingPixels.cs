// Stand-in for the native image libraries: the pixel access that the processing operations
// (merge, tone mapping, fusion, finishing, histograms) share. Images are interleaved samples of
// 8 or 16 bits with row strides counted in samples; an HDR image is RGBE, four bytes a pixel
// (red, green, blue mantissas and a shared exponent), rows packed without padding.
using System;
using Quarevel.Misc;

namespace Quarevel.Engine
{
    internal static unsafe class ProcessingPixels
    {
        public static int Int(object value)
        {
            return Convert.ToInt32(value);
        }

        public static long Long(object value)
        {
            return Convert.ToInt64(value);
        }

        public static float Float(object value)
        {
            return Convert.ToSingle(value);
        }

        /// <summary>The address of offset in buffer, once length bytes from there are known to lie inside it.</summary>
        public static byte* At(PBuffer buffer, long offset, long length)
        {
            if (buffer == null || buffer.Address == IntPtr.Zero)
                throw new ArgumentNullException("buffer");
            if (offset < 0 || length < 0 || offset + length > buffer.Length)
                throw new ArgumentException(string.Format("The buffer holds {0} bytes; {1} bytes from offset {2} were asked for.",
                    buffer.Length, length, offset));
            return (byte*)buffer.Address + offset;
        }

        public static int BytesPerSample(int bps)
        {
            return bps == 16 ? 2 : 1;
        }

        /// <summary>Sample index of a 8/16-bit buffer, as 0..1.</summary>
        public static float Get(byte* p, long index, int bps)
        {
            return bps == 16 ? ((ushort*)p)[index] / 65535f : p[index] / 255f;
        }

        public static void Put(byte* p, long index, int bps, float value)
        {
            if (value < 0f) value = 0f;
            else if (value > 1f) value = 1f;
            if (bps == 16)
                ((ushort*)p)[index] = (ushort)(value * 65535f + 0.5f);
            else
                p[index] = (byte)(value * 255f + 0.5f);
        }

        /// <summary>The first three samples of the pixel that starts at sample index; a grey pixel gives its one sample thrice.</summary>
        public static void Read3(byte* p, long index, int spp, int bps, out float c0, out float c1, out float c2)
        {
            c0 = Get(p, index, bps);
            if (spp >= 3)
            {
                c1 = Get(p, index + 1, bps);
                c2 = Get(p, index + 2, bps);
            }
            else
                c1 = c2 = c0;
        }

        /// <summary>Writes a pixel, swapping the first and third colour when swap is set; a fourth sample is set opaque.</summary>
        public static void Write3(byte* p, long index, int spp, int bps, float c0, float c1, float c2, bool swap)
        {
            if (spp < 3)
            {
                Put(p, index, bps, (c0 + c1 + c2) / 3f);
                return;
            }
            Put(p, index, bps, swap ? c2 : c0);
            Put(p, index + 1, bps, c1);
            Put(p, index + 2, bps, swap ? c0 : c2);
            for (int s = 3; s < spp; s++)
                Put(p, index + s, bps, 1f);
        }

        public static void DecodeRgbe(byte* p, out float r, out float g, out float b)
        {
            RgbeCodec.Decode(p, out r, out g, out b);
        }

        public static void EncodeRgbe(float r, float g, float b, byte* p)
        {
            RgbeCodec.Encode(r, g, b, p);
        }

        /// <summary>Luminance of an RGB pixel, or of a BGR one when bgr is set.</summary>
        public static float Luminance(float c0, float c1, float c2, bool bgr)
        {
            return bgr ? 0.0722f * c0 + 0.7152f * c1 + 0.2126f * c2
                       : 0.2126f * c0 + 0.7152f * c1 + 0.0722f * c2;
        }

        /// <summary>The sRGB transfer function: an encoded value in 0..1 to linear light.</summary>
        public static float ToLinear(float value)
        {
            return value <= 0.04045f ? Math.Max(0f, value) / 12.92f : (float)Math.Pow((value + 0.055) / 1.055, 2.4);
        }

        /// <summary>Linear light to the sRGB-encoded value, the inverse of ToLinear.</summary>
        public static float ToGamma(float value)
        {
            return value <= 0.0031308f ? Math.Max(0f, value) * 12.92f : (float)(1.055 * Math.Pow(value, 1 / 2.4) - 0.055);
        }

        /// <summary>Entry index of a parameter array, or def when the array is too short.</summary>
        public static float Param(float[] parameters, int index, float def)
        {
            return parameters != null && index >= 0 && index < parameters.Length ? parameters[index] : def;
        }

        /// <summary>
        /// A parameter of a call that takes either the full 60-entry settings array (read at fullIndex)
        /// or a short array of a few values (read at shortIndex).
        /// </summary>
        public static float Pick(float[] parameters, int fullIndex, int shortIndex, float def)
        {
            if (parameters == null)
                return def;
            return Param(parameters, parameters.Length > 13 ? fullIndex : shortIndex, def);
        }

        /// <summary>Reports progress (0..1); false when the caller asked to stop.</summary>
        public static bool Report(QuarevelCallbacks.ProgressCallback callback, float progress)
        {
            if (callback == null)
                return true;
            int cancel = 0;
            callback(progress, ref cancel);
            return cancel == 0;
        }

        /// <summary>Exposure gain of a brightness slider: ±10 is ±2 EV.</summary>
        public static float BrightnessGain(float brightness)
        {
            return (float)Math.Pow(2.0, Math.Max(-6f, Math.Min(6f, brightness / 5f)));
        }

        /// <summary>
        /// Saturation (slider -100..100, 0 keeps the colours) and temperature (-100..100, warmer above 0)
        /// applied to linear colours.
        /// </summary>
        public static void Look(ref float c0, ref float c1, ref float c2, float saturation, float temperature, bool bgr)
        {
            float lum = Luminance(c0, c1, c2, bgr);
            float s = Math.Max(0f, 1f + saturation / 100f);
            c0 = Math.Max(0f, lum + (c0 - lum) * s);
            c1 = Math.Max(0f, lum + (c1 - lum) * s);
            c2 = Math.Max(0f, lum + (c2 - lum) * s);
            if (temperature != 0f)
            {
                float t = Math.Max(-0.9f, Math.Min(0.9f, temperature / 200f));
                if (bgr)
                {
                    c2 *= 1f + t;
                    c0 *= 1f - t;
                }
                else
                {
                    c0 *= 1f + t;
                    c2 *= 1f - t;
                }
            }
        }

        /// <summary>An S-curve on 0..1: contrast -10..10, 0 leaves the value.</summary>
        public static float Contrast(float value, float contrast)
        {
            if (value < 0f) value = 0f;
            else if (value > 1f) value = 1f;
            float k = Math.Max(-1f, Math.Min(1f, contrast / 10f));
            return value + k * value * (1f - value) * (2f * value - 1f);
        }

        /// <summary>Value at percent (0..100) of a histogram of values in 0..1.</summary>
        public static float Percentile(int[] histogram, long count, float percent)
        {
            long target = (long)(count * Math.Max(0f, Math.Min(100f, percent)) / 100.0);
            long sum = 0;
            for (int i = 0; i < histogram.Length; i++)
            {
                sum += histogram[i];
                if (sum > target)
                    return (i + 0.5f) / histogram.Length;
            }
            return 1f;
        }

        /// <summary>Three passes of a box blur of the given radius over a w x h plane.</summary>
        public static void Blur(float[] plane, int w, int h, int radius)
        {
            if (radius < 1)
                return;
            float[] line = new float[Math.Max(w, h)];
            for (int pass = 0; pass < 3; pass++)
            {
                for (int y = 0; y < h; y++)
                    BlurLine(plane, (long)y * w, 1, w, radius, line);
                for (int x = 0; x < w; x++)
                    BlurLine(plane, x, w, h, radius, line);
            }
        }

        private static void BlurLine(float[] plane, long start, int step, int n, int radius, float[] line)
        {
            for (int i = 0; i < n; i++)
                line[i] = plane[start + (long)i * step];
            double sum = 0;
            int count = 0;
            for (int i = 0; i < Math.Min(radius, n); i++)
            {
                sum += line[i];
                count++;
            }
            for (int i = 0; i < n; i++)
            {
                int add = i + radius;
                if (add < n)
                {
                    sum += line[add];
                    count++;
                }
                int remove = i - radius - 1;
                if (remove >= 0)
                {
                    sum -= line[remove];
                    count--;
                }
                plane[start + (long)i * step] = (float)(sum / count);
            }
        }

        /// <summary>
        /// A blurred copy of a w x h plane, worked out on a grid at most 256 cells wide and read back
        /// bilinearly: the smooth base that local contrast operations take their details from.
        /// </summary>
        public static float[] Smooth(float[] plane, int w, int h, float radius)
        {
            int f = Math.Max(1, (Math.Max(w, h) + 255) / 256);
            int gw = (w + f - 1) / f, gh = (h + f - 1) / f;
            float[] grid = new float[gw * gh];
            int[] counts = new int[gw * gh];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int g = (y / f) * gw + x / f;
                    grid[g] += plane[(long)y * w + x];
                    counts[g]++;
                }
            for (int g = 0; g < grid.Length; g++)
                grid[g] /= Math.Max(1, counts[g]);
            Blur(grid, gw, gh, Math.Max(1, (int)Math.Round(radius / f / 1.7f)));
            float[] result = new float[(long)w * h];
            for (int y = 0; y < h; y++)
            {
                float gy = Math.Max(0f, Math.Min(gh - 1f, (y + 0.5f) / f - 0.5f));
                int y0 = (int)gy, y1 = Math.Min(gh - 1, y0 + 1);
                float fy = gy - y0;
                for (int x = 0; x < w; x++)
                {
                    float gx = Math.Max(0f, Math.Min(gw - 1f, (x + 0.5f) / f - 0.5f));
                    int x0 = (int)gx, x1 = Math.Min(gw - 1, x0 + 1);
                    float fx = gx - x0;
                    float top = grid[y0 * gw + x0] * (1 - fx) + grid[y0 * gw + x1] * fx;
                    float bottom = grid[y1 * gw + x0] * (1 - fx) + grid[y1 * gw + x1] * fx;
                    result[(long)y * w + x] = top * (1 - fy) + bottom * fy;
                }
            }
            return result;
        }

        /// <summary>Writes the minimum (above 0), maximum and average into as many of the three entries as stats holds.</summary>
        public static void WriteStats(float[] stats, double min, double max, double sum, long count)
        {
            if (stats == null)
                return;
            float[] values = { (float)(min == double.MaxValue ? 0 : min), (float)max, (float)(count > 0 ? sum / count : 0) };
            for (int i = 0; i < values.Length && i < stats.Length; i++)
                stats[i] = values[i];
        }

        /// <summary>Whether bit index of a one-bit-a-pixel mask is set, the first pixel being the high bit of the first byte.</summary>
        public static bool MaskBit(byte* mask, long index)
        {
            return (mask[index >> 3] & (0x80 >> (int)(index & 7))) != 0;
        }
    }
}
