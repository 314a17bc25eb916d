// Stand-in for the native image libraries: the HDR generation operations (exposure values,
// ordering, merge to RGBE, ghost detection and removal, alignment). The bracketed photos lie back
// to back in one buffer, each width x height pixels of spp samples of bps bits, rows packed.
// Exposure times are linear factors (2 is one stop brighter); the merge divides by them. The
// photos' samples are sRGB-encoded and are linearised with the sRGB curve.
using System;
using Quarevel.Misc;
using static Quarevel.Engine.ProcessingPixels;

namespace Quarevel.Engine
{
    public static unsafe class HdrOps
    {
        private const int ExifValuesPerPhoto = 7;

        /// <summary>
        /// get_ev(nbImages, exifArray): exifArray holds 7 EXIF values a photo (exposure time numerator
        /// and denominator, f-number numerator and denominator, EV in thousandths, ISO, spare); its
        /// first nbImages entries are overwritten with each photo's exposure relative to the middle
        /// one. A photo without exposure time is taken at its EV.
        /// </summary>
        public static object get_ev(object[] args)
        {
            int n = Int(args[0]);
            float[] exif = (float[])args[1];
            if (n <= 0 || exif == null || exif.Length < n * ExifValuesPerPhoto)
                return -1;
            double[] exposures = new double[n];
            for (int k = 0; k < n; k++)
            {
                int i = k * ExifValuesPerPhoto;
                double exposure;
                if (exif[i] > 0 && exif[i + 1] > 0)
                {
                    exposure = exif[i] / (double)exif[i + 1];
                    if (exif[i + 2] > 0 && exif[i + 3] > 0)
                    {
                        double fNumber = exif[i + 2] / (double)exif[i + 3];
                        exposure /= fNumber * fNumber;
                    }
                    if (exif[i + 5] > 0)
                        exposure *= exif[i + 5] / 100.0;
                }
                else
                    exposure = Math.Pow(2.0, exif[i + 4] / 1000.0);
                exposures[k] = exposure;
            }
            double[] sorted = (double[])exposures.Clone();
            Array.Sort(sorted);
            double reference = sorted[n / 2];
            for (int k = 0; k < n; k++)
                exif[k] = (float)(exposures[k] / reference);
            return 0;
        }

        /// <summary>
        /// mediane_images(nbImages, width, height, rowStride, spp, bps, imageBuf, averageBuffer): the
        /// median brightness (0..255) of each of the stacked images.
        /// </summary>
        public static object mediane_images(object[] args)
        {
            int n = Int(args[0]), w = Int(args[1]), h = Int(args[2]), stride = Int(args[3]), spp = Int(args[4]), bps = Int(args[5]);
            PBuffer images = (PBuffer)args[6];
            int[] medians = (int[])args[7];
            if (stride <= 0)
                stride = w * spp;
            long imageBytes = (long)stride * h * BytesPerSample(bps);
            byte* p = At(images, 0, imageBytes * n);
            for (int k = 0; k < n && k < medians.Length; k++)
            {
                int[] histogram = new int[256];
                byte* image = p + k * imageBytes;
                for (int y = 0; y < h; y++)
                    for (int x = 0; x < w; x++)
                    {
                        float c0, c1, c2;
                        Read3(image, (long)y * stride + (long)x * spp, spp, bps, out c0, out c1, out c2);
                        histogram[(int)((c0 + c1 + c2) / 3f * 255f + 0.5f)]++;
                    }
                medians[k] = (int)(Percentile(histogram, (long)w * h, 50f) * 256f);
            }
            return 0;
        }

        /// <summary>
        /// guess_ev(isThumbnail, nbImages, evSpacing, averageBuffer, exifArray): exposures guessed
        /// from the median brightness of each photo (averageBuffer, 0..255), or evSpacing EV apart in
        /// that order when evSpacing is above 0. With isThumbnail set, exifArray receives the EVs
        /// (relative to the middle photo) from the brightest photo down, as the photo chooser's
        /// spacing reads them, and averageBuffer the photo index of each; otherwise exifArray
        /// receives each photo's linear exposure factor in photo order.
        /// </summary>
        public static object guess_ev(object[] args)
        {
            bool ordered = Int(args[0]) != 0;
            int n = Int(args[1]);
            float spacing = Float(args[2]);
            int[] medians = (int[])args[3];
            float[] result = (float[])args[4];
            if (n <= 0 || medians == null || medians.Length < n || result == null || result.Length < n)
                return -1;
            float[] brightness = new float[n];
            for (int k = 0; k < n; k++)
                brightness[k] = Math.Max(1, Math.Min(254, medians[k]));
            int[] order = Order(brightness, n);
            float[] ev = new float[n];
            float reference = ToLinear(brightness[order[n / 2]] / 255f);
            for (int i = 0; i < n; i++)
            {
                int k = order[i];
                ev[k] = spacing > 0 ? (i - n / 2) * spacing
                                    : (float)Math.Round(Math.Log(ToLinear(brightness[k] / 255f) / reference, 2.0) * 3.0) / 3f;
            }
            for (int i = 0; i < n; i++)
            {
                if (ordered)
                {
                    result[i] = ev[order[n - 1 - i]];
                    medians[i] = order[n - 1 - i];
                }
                else
                    result[i] = (float)Math.Pow(2.0, ev[i]);
            }
            return 0;
        }

        /// <summary>fClassementCroissant(kMax, fmoy, outOrdre): the indices of fmoy's first kMax values in increasing order of value; fmoy is left as it is.</summary>
        public static object fClassementCroissant(object[] args)
        {
            int n = Int(args[0]);
            float[] values = (float[])args[1];
            int[] order = (int[])args[2];
            n = Math.Min(n, Math.Min(values.Length, order.Length));
            Array.Copy(Order(values, n), order, n);
            return 0;
        }

        private static int[] Order(float[] values, int n)
        {
            int[] order = new int[n];
            for (int i = 0; i < n; i++)
                order[i] = i;
            for (int i = 1; i < n; i++)
                for (int j = i; j > 0 && values[order[j]] < values[order[j - 1]]; j--)
                {
                    int t = order[j];
                    order[j] = order[j - 1];
                    order[j - 1] = t;
                }
            return order;
        }

        /// <summary>pyram_len(width, height): pixels of the image and of its halved levels down to half the shorter side's levels.</summary>
        public static object pyram_len(object[] args)
        {
            return PyramidLength(Int(args[0]), Int(args[1]), false);
        }

        /// <summary>pyram_len2(width, height): pixels of the image and of all its halved levels down to one pixel.</summary>
        public static object pyram_len2(object[] args)
        {
            return PyramidLength(Int(args[0]), Int(args[1]), true);
        }

        private static long PyramidLength(int w, int h, bool allLevels)
        {
            long count = (long)w * h;
            int levels = allLevels ? int.MaxValue : (int)(Math.Log(Math.Max(1, Math.Min(w, h))) / Math.Log(2)) - 1;
            for (int level = 0; level < levels && (w > 1 || h > 1); level++)
            {
                w = (w >> 1) + w % 2;
                h = (h >> 1) + h % 2;
                count += (long)w * h;
            }
            return count;
        }

        /// <summary>
        /// pm_hdr_merge(callback, isBatch, kMax, iMax, jMax, spp, bps, curveType, linearisationCurve,
        /// evSpacing, exposureTimes, sourcePhotos, minMaxMoy, resImage, resOffset): each sample's
        /// radiance is the hat-weighted average of the linearised samples over their exposure time
        /// (clipped in every photo: the shortest exposure's, black in every photo: the longest's),
        /// written as RGBE at resOffset. The samples are linearised with the sRGB curve, or with the gamma
        /// in linearisationCurve[0] when curveType is set and it lies in 0.99..2.9. With evSpacing
        /// above 0 the photos are evSpacing EV apart instead of taking exposureTimes. minMaxMoy
        /// receives the lowest (above 0), highest and average luminance.
        /// </summary>
        public static object pm_hdr_merge(object[] args)
        {
            var callback = args[0] as QuarevelCallbacks.ProgressCallback;
            int k = Int(args[2]), w = Int(args[3]), h = Int(args[4]), spp = Int(args[5]), bps = Int(args[6]);
            int curveType = Int(args[7]);
            float[] curve = args[8] as float[];
            float spacing = Float(args[9]);
            float[] times = args[10] as float[];
            float[] stats = args[12] as float[];
            if (k < 1)
                return -1;
            long pixels = (long)w * h;
            long imageBytes = pixels * spp * BytesPerSample(bps);
            byte* source = At((PBuffer)args[11], 0, imageBytes * k);
            byte* result = At((PBuffer)args[13], Long(args[14]), pixels * 4);

            float gamma = curveType != 0 && curve != null && curve.Length > 0 && curve[0] > 0.99f && curve[0] < 2.9f ? curve[0] : 0f;
            int levels = bps == 16 ? 65536 : 256;
            float[] linear = new float[levels], weight = new float[levels];
            for (int v = 0; v < levels; v++)
            {
                float x = v / (levels - 1f);
                linear[v] = gamma > 0f ? (float)Math.Pow(x, gamma) : ToLinear(x);
                weight[v] = 1f - Math.Abs(2f * x - 1f);
            }
            float[] inverse = InverseExposures(k, times, spacing);
            int shortest = 0, longest = 0;
            for (int j = 1; j < k; j++)
            {
                if (inverse[j] > inverse[shortest]) shortest = j;
                if (inverse[j] < inverse[longest]) longest = j;
            }

            double min = double.MaxValue, max = 0, sum = 0;
            float[] radiance = new float[3];
            for (int y = 0; y < h; y++)
            {
                if ((y & 63) == 0 && !Report(callback, (float)y / h))
                    return -1;
                for (int x = 0; x < w; x++)
                {
                    long pixel = (long)y * w + x;
                    for (int c = 0; c < 3; c++)
                    {
                        long sample = pixel * spp + (spp >= 3 ? c : 0);
                        float num = 0f, den = 0f;
                        for (int j = 0; j < k; j++)
                        {
                            int v = Level(source + j * imageBytes, sample, bps);
                            num += weight[v] * linear[v] * inverse[j];
                            den += weight[v];
                        }
                        if (den > 0f)
                            radiance[c] = num / den;
                        else
                        {
                            int j = Level(source + shortest * imageBytes, sample, bps) > levels / 2 ? shortest : longest;
                            radiance[c] = linear[Level(source + j * imageBytes, sample, bps)] * inverse[j];
                        }
                    }
                    EncodeRgbe(radiance[0], radiance[1], radiance[2], result + pixel * 4);
                    float lum = Luminance(radiance[0], radiance[1], radiance[2], false);
                    if (lum > 0 && lum < min) min = lum;
                    if (lum > max) max = lum;
                    sum += lum;
                }
            }
            WriteStats(stats, min, max, sum, pixels);
            Report(callback, 1f);
            return 0;
        }

        private static int Level(byte* image, long sample, int bps)
        {
            return bps == 16 ? ((ushort*)image)[sample] : image[sample];
        }

        private static float[] InverseExposures(int k, float[] times, float spacing)
        {
            float[] inverse = new float[k];
            for (int j = 0; j < k; j++)
            {
                float t;
                if (spacing > 0 || times == null || times.Length <= j)
                    t = (float)Math.Pow(2.0, Math.Max(0f, spacing) * (j - (k - 1) / 2f));
                else
                    t = times[j] > 0 ? times[j] : 1f;
                inverse[j] = 1f / t;
            }
            return inverse;
        }

        /// <summary>
        /// pm_ghost_detect(deghostingParam, kMax, iMax, jMax, spp, bps, isBGR, evSpacing,
        /// exposureTimes, sourceImages, ghost): sets the bit (one a pixel, high bit first) of every
        /// pixel whose well-exposed photos disagree about the radiance of one of its colours by more
        /// than a ratio that shrinks as deghostingParam[0] (strength 1..100, 0 for 50) grows.
        /// </summary>
        public static object pm_ghost_detect(object[] args)
        {
            float[] parameters = args[0] as float[];
            int k = Int(args[1]), w = Int(args[2]), h = Int(args[3]), spp = Int(args[4]), bps = Int(args[5]);
            float[] inverse = InverseExposures(k, args[8] as float[], Float(args[7]));
            long pixels = (long)w * h;
            long imageBytes = pixels * spp * BytesPerSample(bps);
            byte* source = At((PBuffer)args[9], 0, imageBytes * k);
            long maskBytes = (pixels + 7) / 8;
            byte* mask = At((PBuffer)args[10], 0, maskBytes);

            float strength = Param(parameters, 0, 0f);
            if (strength <= 0f)
                strength = 50f;
            double ratio = Math.Pow(2.0, 2.5 - 2.0 * Math.Min(100f, strength) / 100.0);
            for (long i = 0; i < maskBytes; i++)
                mask[i] = 0;
            float[] low = new float[3], high = new float[3], sample = new float[3];
            int[] count = new int[3];
            for (long pixel = 0; pixel < pixels; pixel++)
            {
                for (int c = 0; c < 3; c++)
                {
                    low[c] = float.MaxValue;
                    high[c] = 0f;
                    count[c] = 0;
                }
                for (int j = 0; j < k; j++)
                {
                    Read3(source + j * imageBytes, pixel * spp, spp, bps, out sample[0], out sample[1], out sample[2]);
                    for (int c = 0; c < 3; c++)
                    {
                        if (sample[c] < 0.08f || sample[c] > 0.92f)
                            continue;
                        float radiance = ToLinear(sample[c]) * inverse[j];
                        low[c] = Math.Min(low[c], radiance);
                        high[c] = Math.Max(high[c], radiance);
                        count[c]++;
                    }
                }
                for (int c = 0; c < 3; c++)
                {
                    if (count[c] > 1 && high[c] > low[c] * ratio)
                        mask[pixel >> 3] |= (byte)(0x80 >> (int)(pixel & 7));
                }
            }
            return 0;
        }

        /// <summary>
        /// pm_deghost(optimParam, callback, deghostParam, nExpo, wImage, hImage, rowOut, rgb2bgr, spp,
        /// bps, val2, val3, val4, val5, bidon, evSpacing, exposureTimes, imagesBuffer, indexFixedExpo,
        /// ghost, minMaxMoy, resImage): imagesBuffer holds nExpo-1 reference exposures (8 bits, spp
        /// samples, exposure times in exposureTimes) followed by the merged RGBE image. resImage
        /// receives the merged image, except that a pixel marked in reference m's ghost mask (one bit
        /// a pixel, mask m at byte m*w*h/8) takes reference m's radiance.
        /// </summary>
        public static object pm_deghost(object[] args)
        {
            var callback = args[1] as QuarevelCallbacks.ProgressCallback;
            int references = Int(args[3]) - 1, w = Int(args[4]), h = Int(args[5]), spp = Int(args[8]);
            float[] times = args[16] as float[];
            PBuffer ghost = args[19] as PBuffer;
            float[] stats = args[20] as float[];
            long pixels = (long)w * h;
            long referenceBytes = pixels * spp;
            byte* images = At((PBuffer)args[17], 0, referenceBytes * references + pixels * 4);
            byte* merged = images + referenceBytes * references;
            byte* result = At((PBuffer)args[21], 0, pixels * 4);
            byte* mask = ghost == null || references < 1 ? null : At(ghost, 0, ((references - 1) * pixels >> 3) + (pixels + 7) / 8);

            double min = double.MaxValue, max = 0, sum = 0;
            for (long pixel = 0; pixel < pixels; pixel++)
            {
                if ((pixel & 0xFFFF) == 0 && !Report(callback, (float)pixel / pixels))
                    return -1;
                float r, g, b;
                DecodeRgbe(merged + pixel * 4, out r, out g, out b);
                for (int m = 0; mask != null && m < references; m++)
                {
                    if (!MaskBit(mask + (m * pixels >> 3), pixel))
                        continue;
                    float t = times != null && m < times.Length && times[m] > 0 ? times[m] : 1f;
                    float c0, c1, c2;
                    Read3(images + m * referenceBytes, pixel * spp, spp, 8, out c0, out c1, out c2);
                    r = ToLinear(c0) / t;
                    g = ToLinear(c1) / t;
                    b = ToLinear(c2) / t;
                    break;
                }
                EncodeRgbe(r, g, b, result + pixel * 4);
                float lum = Luminance(r, g, b, false);
                if (lum > 0 && lum < min) min = lum;
                if (lum > max) max = lum;
                sum += lum;
            }
            WriteStats(stats, min, max, sum, pixels);
            Report(callback, 1f);
            return 0;
        }

        /// <summary>
        /// tr_align(maxShift, nbImages, width, height, spp, bps, dimRes, imagesBuffer, callback): the
        /// images stay in place; dimRes receives the unchanged width and height and zero shifts.
        /// Returns 1.
        /// </summary>
        public static object tr_align(object[] args)
        {
            return KeepAligned((int[])args[6], Int(args[2]), Int(args[3]), args[8] as QuarevelCallbacks.ProgressCallback);
        }

        /// <summary>
        /// rt_align(nbProc, shiftMaxX, shiftMaxY, perspectiveCorrection, nbImages, width, height, spp,
        /// bps, dimRes, imagesBuffer, callback): as tr_align.
        /// </summary>
        public static object rt_align(object[] args)
        {
            return KeepAligned((int[])args[9], Int(args[5]), Int(args[6]), args[11] as QuarevelCallbacks.ProgressCallback);
        }

        private static object KeepAligned(int[] dimRes, int w, int h, QuarevelCallbacks.ProgressCallback callback)
        {
            if (dimRes != null)
            {
                Array.Clear(dimRes, 0, dimRes.Length);
                if (dimRes.Length > 1)
                {
                    dimRes[0] = w;
                    dimRes[1] = h;
                }
            }
            Report(callback, 1f);
            return 1;
        }
    }
}
