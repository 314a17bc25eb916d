// Stand-in for the native image libraries: histograms. An 8 or 16-bit image is read as BGR
// interleaved samples (row stride in samples), its values spread over the histogram's bins; an HDR
// image (RGBE) is binned by log2 luminance between its lowest and highest pixel values.
// hist32info reads and fills an 11-entry array:
//   in:  0 lower percentile, 1 upper percentile (fractions; 0 takes 0.0002 and 0.995), 2 x shift step;
//   out: 0..3 the luminances at a quarter, half, three quarters and the end of the histogram's
//        axis, 4 mean, 5 median, 6 value at the lower percentile, 7 value at the upper
//        percentile, 8 dynamic range in EV, 9 dynamic range (7 over 6), 10 pixel count.
using System;
using Quarevel.Misc;
using static Quarevel.Engine.ProcessingPixels;

namespace Quarevel.Engine
{
    public static unsafe class HistogramOps
    {
        /// <summary>histlum(w, h, rowStride, spp, bps, pImage, histoLinear): a brightness histogram.</summary>
        public static object histlum(object[] args)
        {
            int[] histogram = (int[])args[6];
            Array.Clear(histogram, 0, histogram.Length);
            Scan(args, 0, 1, 2, 3, 4, 5, (c0, c1, c2) => Count(histogram, Luminance(c0, c1, c2, true)));
            return 0;
        }

        /// <summary>histcolors(w, h, rowStride, spp, bps, pImage, histoR, histoG, histoB): one histogram a colour.</summary>
        public static object histcolors(object[] args)
        {
            int[] red = (int[])args[6], green = (int[])args[7], blue = (int[])args[8];
            Array.Clear(red, 0, red.Length);
            Array.Clear(green, 0, green.Length);
            Array.Clear(blue, 0, blue.Length);
            Scan(args, 0, 1, 2, 3, 4, 5, (c0, c1, c2) =>
            {
                Count(blue, c0);
                Count(green, c1);
                Count(red, c2);
            });
            return 0;
        }

        /// <summary>
        /// histo4preview(w, h, spp, isBgr, rowStride, inImage8, pHisto): 256 bins each of
        /// brightness, red, green and blue, back to back, as many as pHisto holds.
        /// </summary>
        public static object histo4preview(object[] args)
        {
            int[] histogram = (int[])args[6];
            bool bgr = Int(args[3]) != 0;
            Array.Clear(histogram, 0, histogram.Length);
            int parts = histogram.Length / 256;
            Scan(args, 0, 1, 4, 2, -1, 5, (c0, c1, c2) =>
            {
                for (int i = 0; i < parts && i < 4; i++)
                {
                    float v = i == 0 ? Luminance(c0, c1, c2, bgr) : i == 2 ? c1 : (i == 1) == bgr ? c2 : c0;
                    histogram[i * 256 + Math.Min(255, (int)(v * 256f))]++;
                }
            });
            return 0;
        }

        /// <summary>
        /// hist16(w, h, rowStride, spp, pImage, pixDim, histoLinear): a brightness histogram of a
        /// 16-bit image; pixDim receives its lowest (above 0), highest and average brightness (0..1).
        /// </summary>
        public static object hist16(object[] args)
        {
            int[] histogram = (int[])args[6];
            float[] pixDim = args[5] as float[];
            Array.Clear(histogram, 0, histogram.Length);
            double min = double.MaxValue, max = 0, sum = 0;
            long count = 0;
            Scan(new object[] { args[0], args[1], args[2], args[3], 16, args[4] }, 0, 1, 2, 3, 4, 5, (c0, c1, c2) =>
            {
                float lum = Luminance(c0, c1, c2, true);
                Count(histogram, lum);
                if (lum > 0 && lum < min) min = lum;
                if (lum > max) max = lum;
                sum += lum;
                count++;
            });
            WriteStats(pixDim, min, max, sum, count);
            return 0;
        }

        /// <summary>
        /// getHisto32(w, h, image, pixDim, histogram): the pixels of an RGBE image counted by log2
        /// luminance from pixDim[0] (the lowest, a millionth of the highest when 0) to pixDim[1], over
        /// histogram.Length bins. Returns 1.
        /// </summary>
        public static object getHisto32(object[] args)
        {
            int w = Int(args[0]), h = Int(args[1]);
            float[] pixDim = (float[])args[3];
            int[] histogram = (int[])args[4];
            long pixels = (long)w * h;
            byte* p = At((PBuffer)args[2], 0, pixels * 4);
            double low, high;
            LogRange(pixDim, out low, out high);
            Array.Clear(histogram, 0, histogram.Length);
            int bins = histogram.Length;
            for (long i = 0; i < pixels; i++)
            {
                float r, g, b;
                DecodeRgbe(p + i * 4, out r, out g, out b);
                float lum = Luminance(r, g, b, false);
                int bin = lum <= 0 ? 0 : (int)((Math.Log(lum, 2.0) - low) / (high - low) * bins);
                histogram[Math.Max(0, Math.Min(bins - 1, bin))]++;
            }
            return 1;
        }

        /// <summary>hist32info(pixDim, bps, histo32, info32): figures of a getHisto32 histogram, laid out as at the top of this file.</summary>
        public static object hist32info(object[] args)
        {
            float[] pixDim = (float[])args[0];
            int[] histogram = (int[])args[2];
            float[] info = (float[])args[3];
            if (histogram == null || histogram.Length == 0 || info == null || info.Length < 11)
                return -1;
            float lowPercent = info[0] > 0 && info[0] < 1 ? info[0] : 0.0002f;
            float highPercent = info[1] > 0 && info[1] < 1 ? info[1] : 0.995f;
            double low, high;
            LogRange(pixDim, out low, out high);
            int bins = histogram.Length;
            Func<double, float> value = bin => (float)Math.Pow(2.0, low + (high - low) * bin / bins);
            long total = 0;
            double sum = 0;
            for (int i = 0; i < bins; i++)
            {
                total += histogram[i];
                sum += histogram[i] * (double)value(i + 0.5);
            }
            if (total == 0)
                return -1;
            Func<double, float> percentile = fraction =>
            {
                long target = (long)(total * fraction), seen = 0;
                for (int i = 0; i < bins; i++)
                {
                    seen += histogram[i];
                    if (seen > target)
                        return value(i + 0.5);
                }
                return value(bins);
            };
            for (int q = 0; q < 4; q++)
                info[q] = value(bins * (q + 1) / 4.0);
            info[4] = (float)(sum / total);
            info[5] = percentile(0.5);
            info[6] = percentile(lowPercent);
            info[7] = percentile(highPercent);
            info[9] = info[6] > 0 ? info[7] / info[6] : 0f;
            info[8] = info[9] > 0 ? (float)Math.Log(info[9], 2.0) : 0f;
            info[10] = total;
            return 0;
        }

        private static void LogRange(float[] pixDim, out double low, out double high)
        {
            float max = Param(pixDim, 1, 1f);
            if (!(max > 0))
                max = 1f;
            float min = Param(pixDim, 0, 0f);
            if (!(min > 0) || min >= max)
                min = max * 1e-6f;
            low = Math.Log(min, 2.0);
            high = Math.Log(max, 2.0);
        }

        private static void Count(int[] histogram, float value)
        {
            if (histogram.Length > 0)
                histogram[Math.Max(0, Math.Min(histogram.Length - 1, (int)(value * histogram.Length)))]++;
        }

        /// <summary>Calls visit with the first three samples (0..1) of every pixel; the indices say where w, h, rowStride, spp, bps (-1 for 8) and the buffer are in args.</summary>
        private static void Scan(object[] args, int wAt, int hAt, int strideAt, int sppAt, int bpsAt, int bufferAt,
            Action<float, float, float> visit)
        {
            int w = Int(args[wAt]), h = Int(args[hAt]), stride = Int(args[strideAt]), spp = Math.Max(1, Int(args[sppAt]));
            int bps = bpsAt < 0 ? 8 : Int(args[bpsAt]) == 16 ? 16 : 8;
            if (stride <= 0)
                stride = w * spp;
            PBuffer buffer = (PBuffer)args[bufferAt];
            int sampleBytes = BytesPerSample(bps);
            long rows = Math.Min(h, buffer.Length / Math.Max(1, (long)stride * sampleBytes));
            byte* p = At(buffer, 0, rows * stride * sampleBytes);
            for (long y = 0; y < rows; y++)
                for (int x = 0; x < w && x * spp + Math.Min(spp, 3) <= stride; x++)
                {
                    float c0, c1, c2;
                    Read3(p + y * stride * sampleBytes, (long)x * spp, spp, bps, out c0, out c1, out c2);
                    visit(c0, c1, c2);
                }
        }
    }
}
