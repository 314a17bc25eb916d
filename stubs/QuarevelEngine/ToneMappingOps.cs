// Stand-in for the native image libraries: the tone-mapping operations. Each maps an HDR image
// (RGBE, written out in BGR order) or a 16/8-bit image (BGR, kept in its order) to 8 or 16 bits:
// the log luminance is keyed to middle grey, its smooth base (blurred over a radius) is compressed
// by the strength and its details scaled, Reinhard's L/(1+L) maps it to 0..1, the black and white
// percentages are clipped, and saturation, temperature, contrast and gamma follow.
// tmParam is the 60-entry settings array, read at the slots of ToneMappingSettings' layouts:
//   Details Enhancer (pm_tm_enhancer): 0 strength 0..100, 2 saturation, 3 white clip %,
//     4 black clip %, 5 lighting (radius) 0..4, 6 detail contrast -10..10, 8 brightness -10..10
//     (±2 EV), 11 gamma (1 = sRGB), 12 temperature -100..100, 14 micro-contrast -10..10.
//   Tone Compressor (tm_simple): 0 brightness, 1 tonal range compression 0..100, 2 contrast
//     adaptation, 3 white clip %, 4 black clip %, 12 temperature, 13 saturation; no local base.
//   Contrast Optimizer (pm_tm_optimizer) and Tone Balancer (pm_tm_balancer): 0 strength,
//     1 tone compression (contrast), 2 lighting effect (radius), 8 brightness, 12 temperature,
//     13 saturation, micro-contrast at 9 (optimizer) or 5 (balancer).
using System;
using Quarevel.Misc;
using static Quarevel.Engine.ProcessingPixels;
using static Quarevel.Misc.InteropPMStructs;

namespace Quarevel.Engine
{
    public static unsafe class ToneMappingOps
    {
        // The method numbers of EToneMappingMethod.
        private const int Enhancer = 1, Compressor = 2, Optimizer = 3, Balancer = 4;

        // brightness, saturation, temperature, strength, detail, radius, white, black, gamma, contrast
        private static readonly int[][] Slots =
        {
            new[] { 8, 2, 12, 0, 14, 5, 3, 4, 11, 6 },
            new[] { 0, 13, 12, 1, -1, -1, 3, 4, -1, 2 },
            new[] { 8, 13, 12, 0, 9, 2, -1, -1, -1, 1 },
            new[] { 8, 13, 12, 0, 5, 2, -1, -1, -1, 1 },
        };
        private static readonly float[] DefaultStrength = { 70f, 0f, 50f, 30f };
        private static readonly float[] RadiusShare = { 0.02f, 0f, 0.04f, 0.08f };

        /// <summary>
        /// pm_tm_enhancer(docType, dimParam, optimParam, tmParam, localAdjustmentMap,
        /// adjustmentMapOffset, lumParam, expLUT, camCurve, callback, pSource, srcOffset, tmWork,
        /// workOffset): the result goes into tmWork at workOffset (rowStrideOut samples a row,
        /// bpsOut bits).
        /// </summary>
        public static object pm_tm_enhancer(object[] args)
        {
            var dim = (dim_param_struct)args[1];
            return Map(Enhancer, dim, SourceBps(dim, Int(args[0])), args[3] as float[], 0f,
                (PBuffer)args[10], Long(args[11]), (PBuffer)args[12], Long(args[13]), args[9] as QuarevelCallbacks.ProgressCallback);
        }

        /// <summary>
        /// pm_tm_optimizer(dimParam, optimParam, callback, tmParam, localAdjustmentMap,
        /// adjustmentMapOffset, isAlreadyMapped, tmWork, workBufferOffset, inImage,
        /// sourceBufferOffset, lenPreallocatedMemory, outImage, resultOffset).
        /// </summary>
        public static object pm_tm_optimizer(object[] args)
        {
            var dim = (dim_param_struct)args[0];
            return Map(Optimizer, dim, SourceBps(dim, 0), args[3] as float[], 0f,
                (PBuffer)args[9], Long(args[10]), (PBuffer)args[12], Long(args[13]), args[2] as QuarevelCallbacks.ProgressCallback);
        }

        /// <summary>
        /// pm_tm_balancer(dimParam, optimParam, colorSpace, tmParam, localAdjustmentMap,
        /// memProcessingWork, inImage, outImage).
        /// </summary>
        public static object pm_tm_balancer(object[] args)
        {
            var dim = (dim_param_struct)args[0];
            return Map(Balancer, dim, SourceBps(dim, 0), args[3] as float[], 0f,
                (PBuffer)args[6], 0L, (PBuffer)args[7], 0L, null);
        }

        /// <summary>
        /// tm_simple(dimParam, tmParam, localAdjustmentMap, adjustmentMapOffset, pixDim, expLUT,
        /// optimParam, inImage, sourceBufferOffset, outImage, resultOffset): the Tone Compressor;
        /// pixDim[2], the average luminance, keys the exposure when given.
        /// </summary>
        public static object tm_simple(object[] args)
        {
            var dim = (dim_param_struct)args[0];
            return Map(Compressor, dim, SourceBps(dim, 0), args[1] as float[], Param(args[4] as float[], 2, 0f),
                (PBuffer)args[7], Long(args[8]), (PBuffer)args[9], Long(args[10]), null);
        }

        /// <summary>
        /// logMinMaxMoy(width, height, expLut, rgbe, pixDim): pixDim receives the lowest (above 0),
        /// highest and average luminance and the log2 of its geometric mean.
        /// </summary>
        public static object logMinMaxMoy(object[] args)
        {
            int w = Int(args[0]), h = Int(args[1]);
            float[] pixDim = (float[])args[4];
            long pixels = (long)w * h;
            byte* p = At((PBuffer)args[3], 0, pixels * 4);
            double min = double.MaxValue, max = 0, sum = 0, logSum = 0;
            long positive = 0;
            for (long i = 0; i < pixels; i++)
            {
                float r, g, b;
                DecodeRgbe(p + i * 4, out r, out g, out b);
                float lum = Luminance(r, g, b, false);
                sum += lum;
                if (lum > max) max = lum;
                if (lum > 0)
                {
                    if (lum < min) min = lum;
                    logSum += Math.Log(lum, 2.0);
                    positive++;
                }
            }
            WriteStats(pixDim, min, max, sum, pixels);
            if (pixDim.Length > 3)
                pixDim[3] = positive > 0 ? (float)(logSum / positive) : 0f;
            return 0;
        }

        /// <summary>
        /// mem4enhancer(docType, dimParam, tmParam, lenInternal, totalMemNeeded): both receive the
        /// bytes of the result that pm_tm_enhancer writes into its work buffer.
        /// </summary>
        public static object mem4enhancer(object[] args)
        {
            long bytes = OutputBytes((dim_param_struct)args[1]);
            SetLength(args[3] as IntPtr[], bytes);
            SetLength(args[4] as IntPtr[], bytes);
            return 0;
        }

        /// <summary>mem4contrast_optimizer(nbProc, dimParam, lenMemToPreallocate): a float plane of the image.</summary>
        public static object mem4contrast_optimizer(object[] args)
        {
            var dim = (dim_param_struct)args[1];
            SetLength(args[2] as IntPtr[], (long)dim.width * dim.height * 4);
            return 0;
        }

        /// <summary>slider2param(valClip, valPower): a slider value of -100..100 raised to valPower, on the same scale.</summary>
        public static object slider2param(object[] args)
        {
            return PowerScale(Float(args[0]), Convert.ToDouble(args[1]));
        }

        /// <summary>param2slider(valClip, valPower): the inverse of slider2param.</summary>
        public static object param2slider(object[] args)
        {
            double power = Convert.ToDouble(args[1]);
            return PowerScale(Float(args[0]), power != 0 ? 1.0 / power : 1.0);
        }

        private static int PowerScale(float value, double power)
        {
            return (int)Math.Round(Math.Sign(value) * 100.0 * Math.Pow(Math.Abs(value) / 100.0, power));
        }

        /// <summary>def_param(tmMethod, tmParam): the default settings of a method into tmParam.</summary>
        public static object def_param(object[] args)
        {
            return Defaults(Int(args[0]), (float[])args[1]);
        }

        /// <summary>tmparam_default(tmMethod, docType, tmParam): as def_param.</summary>
        public static object tmparam_default(object[] args)
        {
            return Defaults(Int(args[0]), (float[])args[2]);
        }

        private static object Defaults(int method, float[] parameters)
        {
            Array.Clear(parameters, 0, parameters.Length);
            if (method < 1 || method > Slots.Length)
            {
                if (parameters.Length > 0)
                    parameters[0] = 50f;
                return 0;
            }
            int[] slots = Slots[method - 1];
            if (slots[3] < parameters.Length)
                parameters[slots[3]] = DefaultStrength[method - 1];
            if (slots[6] >= 0 && slots[6] < parameters.Length)
                parameters[slots[6]] = 0.25f;
            if (slots[8] >= 0 && slots[8] < parameters.Length)
                parameters[slots[8]] = 1f;
            return 0;
        }

        /// <summary>
        /// has_same_hdr_settings(tmMethod, currentParam, newParam): 1 when the two settings differ in
        /// nothing but the blending with the photos (entries 51 to 55), else 0.
        /// </summary>
        public static object has_same_hdr_settings(object[] args)
        {
            float[] a = args[1] as float[], b = args[2] as float[];
            if (a == null || b == null || a.Length != b.Length)
                return 0;
            for (int i = 0; i < a.Length; i++)
                if ((i < 51 || i > 55) && a[i] != b[i])
                    return 0;
            return 1;
        }

        private static void SetLength(IntPtr[] target, long bytes)
        {
            if (target != null && target.Length > 0)
                target[0] = new IntPtr(bytes);
        }

        private static int SourceBps(dim_param_struct dim, int docType)
        {
            if (dim.bpsIn == 8 || dim.bpsIn == 16 || dim.bpsIn == 32)
                return dim.bpsIn;
            return docType == 1 ? 16 : docType == 2 ? 8 : 32;
        }

        private static int OutputBps(dim_param_struct dim)
        {
            return dim.bpsOut == 16 ? 16 : 8;
        }

        private static int OutputStride(dim_param_struct dim)
        {
            return dim.rowStrideOut > 0 ? dim.rowStrideOut : dim.width * Math.Max(1, dim.spp);
        }

        private static long OutputBytes(dim_param_struct dim)
        {
            return (long)OutputStride(dim) * dim.height * BytesPerSample(OutputBps(dim));
        }

        private static object Map(int method, dim_param_struct dim, int srcBps, float[] tmParam, float knownAverage,
            PBuffer source, long sourceOffset, PBuffer target, long targetOffset, QuarevelCallbacks.ProgressCallback callback)
        {
            int w = dim.width, h = dim.height, spp = Math.Max(1, dim.spp);
            if (w < 1 || h < 1)
                return -1;
            int srcStride = srcBps == 32 ? w * 4 : (dim.rowStrideIn > 0 ? dim.rowStrideIn : w * spp);
            int outStride = OutputStride(dim), outBps = OutputBps(dim);
            byte* src = At(source, sourceOffset, srcBps == 32 ? (long)w * h * 4 : (long)srcStride * h * BytesPerSample(srcBps));
            byte* dst = At(target, targetOffset, OutputBytes(dim));
            bool hdr = srcBps == 32;

            int[] slots = Slots[method - 1];
            float brightness = Param(tmParam, slots[0], 0f), saturation = Param(tmParam, slots[1], 0f);
            float temperature = Param(tmParam, slots[2], 0f);
            float strength = Math.Max(0f, Math.Min(100f, Param(tmParam, slots[3], 0f))) / 100f;
            float detail = 1f + Math.Max(-10f, Math.Min(10f, Param(tmParam, slots[4], 0f))) / 10f;
            float radius = RadiusShare[method - 1] * Math.Max(w, h) * (float)Math.Pow(2.0, Param(tmParam, slots[5], 0f) / 5f);
            float white = Param(tmParam, slots[6], 0f), black = Param(tmParam, slots[7], 0f);
            float gamma = Param(tmParam, slots[8], 1f);
            float contrast = Param(tmParam, slots[9], 0f);
            if (gamma <= 0f)
                gamma = 1f;

            long pixels = (long)w * h;
            float[] lum = new float[pixels];
            float maxLum = 0f;
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    float c0, c1, c2;
                    ReadLinear(src, x, y, srcStride, spp, srcBps, out c0, out c1, out c2);
                    float l = Luminance(c0, c1, c2, !hdr);
                    lum[(long)y * w + x] = l;
                    if (l > maxLum) maxLum = l;
                }
            if (!Report(callback, 0.3f))
                return -1;

            double floor = maxLum > 0 ? maxLum * 1e-6 : 1e-12, logSum = 0;
            for (long i = 0; i < pixels; i++)
            {
                lum[i] = (float)Math.Log(Math.Max(lum[i], floor), 2.0);
                logSum += lum[i];
            }
            double key = knownAverage > 0 ? Math.Log(knownAverage, 2.0) : logSum / pixels;
            float shift = (float)(Math.Log(0.18 * BrightnessGain(brightness), 2.0) - key);
            double mean = 0;
            for (long i = 0; i < pixels; i++)
            {
                lum[i] += shift;
                mean += lum[i];
            }
            mean /= pixels;
            float[] baseLayer = radius > 0f ? Smooth(lum, w, h, radius) : null;
            float compression = 1f - 0.8f * strength;
            int[] histogram = new int[4096];
            float maxMapped = 0f;
            for (long i = 0; i < pixels; i++)
            {
                float b = baseLayer != null ? baseLayer[i] : lum[i];
                double log = mean + (b - mean) * compression + (lum[i] - b) * detail;
                double scaled = Math.Pow(2.0, Math.Min(60.0, log));
                float mapped = (float)(scaled / (1.0 + scaled));
                lum[i] = mapped;
                if (mapped > maxMapped) maxMapped = mapped;
                histogram[Math.Min(4095, (int)(mapped * 4096f))]++;
            }
            baseLayer = null;
            float low = black > 0 ? Percentile(histogram, pixels, black) : 0f;
            float high = Math.Max(0.3f, white > 0 ? Percentile(histogram, pixels, 100f - white) : maxMapped);
            if (high <= low)
                high = low + 1e-6f;
            if (!Report(callback, 0.7f))
                return -1;

            float encode = 1f / gamma;
            for (int y = 0; y < h; y++)
            {
                byte* row = dst + (long)y * outStride * BytesPerSample(outBps);
                for (int x = 0; x < w; x++)
                {
                    float c0, c1, c2;
                    ReadLinear(src, x, y, srcStride, spp, srcBps, out c0, out c1, out c2);
                    float l = Luminance(c0, c1, c2, !hdr);
                    float mapped = Math.Max(0f, Math.Min(1f, (lum[(long)y * w + x] - low) / (high - low)));
                    if (l > 0f)
                    {
                        float ratio = mapped / l;
                        c0 *= ratio;
                        c1 *= ratio;
                        c2 *= ratio;
                    }
                    else
                        c0 = c1 = c2 = 0f;
                    Look(ref c0, ref c1, ref c2, saturation, temperature, !hdr);
                    Write3(row, (long)x * spp, spp, outBps,
                        Contrast(ToGamma((float)Math.Pow(Math.Min(1f, c0), encode)), contrast),
                        Contrast(ToGamma((float)Math.Pow(Math.Min(1f, c1), encode)), contrast),
                        Contrast(ToGamma((float)Math.Pow(Math.Min(1f, c2), encode)), contrast), hdr);
                }
            }
            Report(callback, 1f);
            return 0;
        }

        private static void ReadLinear(byte* src, int x, int y, int stride, int spp, int bps, out float c0, out float c1, out float c2)
        {
            if (bps == 32)
            {
                DecodeRgbe(src + ((long)y * stride) + x * 4L, out c0, out c1, out c2);
                return;
            }
            Read3(src + (long)y * stride * BytesPerSample(bps), (long)x * spp, spp, bps, out c0, out c1, out c2);
            c0 = ToLinear(c0);
            c1 = ToLinear(c1);
            c2 = ToLinear(c2);
        }
    }
}
