// Stand-in for the native image libraries: the exposure fusion (blending) operations. The
// exposures lie back to back in one buffer (dim_param_struct: width, height, rowStrideIn samples,
// spp, bpsIn bits; the result rowStrideOut samples, bpsOut bits), colours R,G,B as the flat
// readers give them and kept in that order unless a call's rgb2bgr asks for B,G,R.
// Each pixel of the result is an average of the exposures weighted by how well exposed they are
// there, then brightness, saturation, temperature and contrast are applied.
// The parameter arrays are either the 60-entry settings array or a short one:
//   pm_fusion5, moyenne, pm_combi_2images: strength 0..100 at 0 (short 0), saturation -100..100
//     at 13 (short 1), brightness -10..10 at 6 (short 2), temperature -100..100 at 12;
//     pm_fusion5 also, each -10..10: blending point (the best exposed level) at 1, shadows at 2,
//     white point at 4, black point at 5 (in % of the range clipped), midtone at 8.
//   pm_combi_intensive: strength at 0, saturation at 1, radius 1..100 at 2 (short alike),
//     brightness at 6, temperature at 12.
//   pm_combi_realistic: highlight recovery 0..100 at 0, contrast -10..10 at 1, shadows -10..10 at 2
//     (lifts or lowers the dark tones), saturation at 3,
//     brightness at 6, temperature at 12.
//   pm_blend: opacity 0..100 at 51 (short 0), EV of the photo to blend at 52 (short 1).
using System;
using Quarevel.Misc;
using static Quarevel.Engine.ProcessingPixels;
using static Quarevel.Misc.InteropPMStructs;

namespace Quarevel.Engine
{
    public static unsafe class FusionOps
    {
        private enum Weighting { WellExposed, Equal, TwoImages }

        private struct Stack
        {
            public byte* Images;
            public int Count, Width, Height, Stride, Spp, Bps;
            public long ImageBytes;

            public Stack(PBuffer buffer, long offset, int count, int w, int h, int stride, int spp, int bps)
            {
                Count = count;
                Width = w;
                Height = h;
                Spp = Math.Max(1, spp);
                Stride = stride > 0 ? stride : w * Spp;
                Bps = bps == 16 ? 16 : 8;
                ImageBytes = (long)Stride * h * BytesPerSample(Bps);
                Images = At(buffer, offset, ImageBytes * count);
            }

            public void Pixel(int image, int x, int y, out float c0, out float c1, out float c2)
            {
                Read3(Images + image * ImageBytes + (long)y * Stride * BytesPerSample(Bps), (long)x * Spp, Spp, Bps, out c0, out c1, out c2);
            }
        }

        private struct Target
        {
            public byte* Data;
            public int Stride, Spp, Bps;
            public bool Swap;

            public Target(PBuffer buffer, long offset, int w, int h, int stride, int spp, int bps, bool swap)
            {
                Spp = Math.Max(1, spp);
                Stride = stride > 0 ? stride : w * Spp;
                Bps = bps == 16 ? 16 : 8;
                Swap = swap;
                Data = At(buffer, offset, (long)Stride * h * BytesPerSample(Bps));
            }

            public byte* Row(int y)
            {
                return Data + (long)y * Stride * BytesPerSample(Bps);
            }
        }

        private struct Finish
        {
            public float Gain, Saturation, Temperature, Contrast, Black, White, Shadows, Gamma;

            public Finish(float brightness, float saturation, float temperature, float contrast,
                float blackPoint = 0f, float whitePoint = 0f, float shadows = 0f, float midtone = 0f)
            {
                Gain = BrightnessGain(brightness);
                Saturation = saturation;
                Temperature = temperature;
                Contrast = contrast;
                Black = blackPoint / 100f;
                White = 1f - whitePoint / 100f;
                Shadows = shadows / 20f;
                Gamma = (float)Math.Pow(2.0, -midtone / 10f);
            }

            private float Levels(float value)
            {
                value = Math.Max(0f, Math.Min(1f, (value - Black) / Math.Max(0.01f, White - Black)));
                value += Shadows * value * (1f - value) * (1f - value);
                return (float)Math.Pow(Math.Max(0f, Math.Min(1f, value)), Gamma);
            }

            public void Write(Target target, int x, int y, float c0, float c1, float c2)
            {
                c0 = ToLinear(c0) * Gain;
                c1 = ToLinear(c1) * Gain;
                c2 = ToLinear(c2) * Gain;
                Look(ref c0, ref c1, ref c2, Saturation, Temperature, false);
                Write3(target.Row(y), (long)x * target.Spp, target.Spp, target.Bps,
                    Levels(ProcessingPixels.Contrast(ToGamma(Math.Min(1f, c0)), Contrast)),
                    Levels(ProcessingPixels.Contrast(ToGamma(Math.Min(1f, c1)), Contrast)),
                    Levels(ProcessingPixels.Contrast(ToGamma(Math.Min(1f, c2)), Contrast)), target.Swap);
            }
        }

        /// <summary>
        /// pm_fusion5(optimParam, callback, fusionParam, localAdjustmentMap, localMapOffset, kMax,
        /// dimParam, bitDepthPoids, bitDepthFusion, is360, evSpacing, exposureTimes, workBuf,
        /// workBufOffset, origImagesBuffer, indexFixedExpo, ghostMask, lenPreallocatedMemory,
        /// resImage, resImageOffset): where ghost mask m (one bit a pixel, at byte m*w*h/8) is set,
        /// only exposure indexFixedExpo[m] is taken.
        /// </summary>
        public static object pm_fusion5(object[] args)
        {
            float[] p = args[2] as float[];
            var dim = (dim_param_struct)args[6];
            int k = Int(args[5]);
            var stack = new Stack((PBuffer)args[14], 0L, k, dim.width, dim.height, dim.rowStrideIn, dim.spp, dim.bpsIn);
            var target = new Target((PBuffer)args[18], Long(args[19]), dim.width, dim.height, dim.rowStrideOut, dim.spp, dim.bpsOut, false);
            int[] fixedExpo = args[15] as int[];
            PBuffer ghost = args[16] as PBuffer;
            int masks = 0;
            while (fixedExpo != null && masks < fixedExpo.Length && fixedExpo[masks] >= 0 && fixedExpo[masks] < k)
                masks++;
            long pixels = (long)dim.width * dim.height;
            byte* mask = ghost == null || masks == 0 ? null : At(ghost, 0, ((masks - 1) * pixels >> 3) + (pixels + 7) / 8);
            float strength = Pick(p, 0, 0, 50f);
            var finish = new Finish(Pick(p, 6, 2, 0f), Pick(p, 13, 1, 0f), Pick(p, 12, -1, 0f), 0f,
                Pick(p, 5, -1, 0f), Pick(p, 4, -1, 0f), Pick(p, 2, -1, 0f), Pick(p, 8, -1, 0f));
            return Fuse(stack, target, Weighting.WellExposed, 0.5f - 0.35f * Math.Max(0f, Math.Min(100f, strength)) / 100f,
                0.5f + Math.Max(-10f, Math.Min(10f, Pick(p, 1, -1, 0f))) * 0.025f,
                finish, mask, fixedExpo, masks, args[1] as QuarevelCallbacks.ProgressCallback);
        }

        /// <summary>mem4fusion(fusionType, CntImages, dimParam, bitDepthWeight, bitDepthFusion, lenFusion): a float plane of the image.</summary>
        public static object mem4fusion(object[] args)
        {
            var dim = (dim_param_struct)args[2];
            IntPtr[] length = args[5] as IntPtr[];
            if (length != null && length.Length > 0)
                length[0] = new IntPtr((long)dim.width * dim.height * 4);
            return 0;
        }

        /// <summary>moyenne(nbProc, fusionParam, localAdjustmentMap, localMapOffset, kMax, dimParam, pImage, resImage, resImageOffset): the plain average of the exposures.</summary>
        public static object moyenne(object[] args)
        {
            return FuseDim(args, Weighting.Equal);
        }

        /// <summary>
        /// pm_combi_2images(nbProc, fusionParam, localAdjustmentMap, localMapOffset, kMax, dimParam,
        /// inImages, resImage, resImageOffset): the well-exposed average of the darkest and the
        /// brightest exposure.
        /// </summary>
        public static object pm_combi_2images(object[] args)
        {
            return FuseDim(args, Weighting.TwoImages);
        }

        private static object FuseDim(object[] args, Weighting weighting)
        {
            float[] p = args[1] as float[];
            var dim = (dim_param_struct)args[5];
            var stack = new Stack((PBuffer)args[6], 0L, Int(args[4]), dim.width, dim.height, dim.rowStrideIn, dim.spp, dim.bpsIn);
            var target = new Target((PBuffer)args[7], Long(args[8]), dim.width, dim.height, dim.rowStrideOut, dim.spp, dim.bpsOut, false);
            var finish = new Finish(Pick(p, 6, 2, 0f), Pick(p, 13, 1, 0f), Pick(p, 12, -1, 0f), 0f);
            float strength = Math.Max(0f, Math.Min(100f, Pick(p, 0, 0, 50f))) / 100f;
            return Fuse(stack, target, weighting, 0.5f - 0.35f * strength, 0.5f, finish, null, null, 0, null);
        }

        /// <summary>
        /// pm_combi_intensive(nbProc, fusionParam, localAdjustmentMap, localMapOffset, kMax, dimParam,
        /// memProcessingWork, workOffset, inImages, resImage, resImageOffset): the well-exposed
        /// average with its local contrast raised by the strength over the radius (thousandths of
        /// the longer side).
        /// </summary>
        public static object pm_combi_intensive(object[] args)
        {
            float[] p = args[1] as float[];
            var dim = (dim_param_struct)args[5];
            var stack = new Stack((PBuffer)args[8], 0L, Int(args[4]), dim.width, dim.height, dim.rowStrideIn, dim.spp, dim.bpsIn);
            var target = new Target((PBuffer)args[9], Long(args[10]), dim.width, dim.height, dim.rowStrideOut, dim.spp, dim.bpsOut, false);
            var finish = new Finish(Pick(p, 6, -1, 0f), Pick(p, 1, 1, 0f), Pick(p, 12, -1, 0f), 0f);
            int result = Fuse(stack, target, Weighting.WellExposed, 0.25f, 0.5f, finish, null, null, 0, null);
            if (result == 0)
                LocalContrast(target, dim.width, dim.height, Pick(p, 2, 2, 30f) * Math.Max(dim.width, dim.height) / 1000f,
                    Math.Max(0f, Pick(p, 0, 0, 50f)) / 50f);
            return result;
        }

        /// <summary>
        /// hsauto(kMax, iMax0, jMax0, rowOut, rgb2bgr, bpsIn, bpsOut, spp0, workBuf, workBufOffset,
        /// imagesBuf, resImage, resImageOffset): the well-exposed average of the packed exposures,
        /// weighted as the other fusions at their middle strength; rgb2bgr swaps the first and third colours.
        /// </summary>
        public static object hsauto(object[] args)
        {
            int k = Int(args[0]), w = Int(args[1]), h = Int(args[2]), spp = Int(args[7]);
            var stack = new Stack((PBuffer)args[10], 0L, k, w, h, w * spp, spp, Int(args[5]));
            var target = new Target((PBuffer)args[11], Long(args[12]), w, h, Int(args[3]), spp, Int(args[6]), Int(args[4]) != 0);
            return Fuse(stack, target, Weighting.WellExposed, 0.325f, 0.5f, new Finish(0f, 0f, 0f, 0f), null, null, 0, null);
        }

        /// <summary>
        /// pm_combi_realistic(optimParam, realisticParam, iMax, jMax, rowOut, rgb2bgr, spp, bpsIn,
        /// bpsOut, bitDepthPoids, fusedResult, darkImage, darkOffset, resImage, callback): the fused
        /// image (packed, bpsIn) with its highlights taken back towards the dark exposure.
        /// </summary>
        public static object pm_combi_realistic(object[] args)
        {
            return Realistic(args[1] as float[], Int(args[2]), Int(args[3]), Int(args[4]), Int(args[5]) != 0, Int(args[6]),
                Int(args[7]), Int(args[8]), (PBuffer)args[10], (PBuffer)args[11], Long(args[12]), (PBuffer)args[13],
                args[14] as QuarevelCallbacks.ProgressCallback);
        }

        /// <summary>
        /// pm_combi_realistic_loupe(optimParam, realisticParam, iMax, jMax, origImgSizeX,
        /// origImgSizeY, rowOut, rgb2bgr, spp, bpsIn, bpsOut, bitDepthPoids, fusedResult, darkImage,
        /// darkOffset, resImage, callback): as pm_combi_realistic on a crop.
        /// </summary>
        public static object pm_combi_realistic_loupe(object[] args)
        {
            return Realistic(args[1] as float[], Int(args[2]), Int(args[3]), Int(args[6]), Int(args[7]) != 0, Int(args[8]),
                Int(args[9]), Int(args[10]), (PBuffer)args[12], (PBuffer)args[13], Long(args[14]), (PBuffer)args[15],
                args[16] as QuarevelCallbacks.ProgressCallback);
        }

        /// <summary>init_realistic_param(realisticParam): the defaults of pm_combi_realistic.</summary>
        public static object init_realistic_param(object[] args)
        {
            float[] p = (float[])args[0];
            Array.Clear(p, 0, p.Length);
            if (p.Length > 0)
                p[0] = 50f;
            return 0;
        }

        private static object Realistic(float[] p, int w, int h, int rowOut, bool swap, int spp, int bpsIn, int bpsOut,
            PBuffer fused, PBuffer dark, long darkOffset, PBuffer result, QuarevelCallbacks.ProgressCallback callback)
        {
            var fusedImage = new Stack(fused, 0L, 1, w, h, w * spp, spp, bpsIn);
            var darkImage = new Stack(dark, darkOffset, 1, w, h, w * spp, spp, bpsIn);
            var target = new Target(result, 0L, w, h, rowOut, spp, bpsOut, swap);
            var finish = new Finish(Param(p, 6, 0f), Param(p, 3, 0f), Param(p, 12, 0f), Param(p, 1, 0f));
            float recovery = Math.Max(0f, Math.Min(100f, Param(p, 0, 50f))) / 100f;
            float lift = Math.Max(-10f, Math.Min(10f, Param(p, 2, 0f))) / 10f;
            for (int y = 0; y < h; y++)
            {
                if ((y & 63) == 0 && !Report(callback, (float)y / h))
                    return -1;
                for (int x = 0; x < w; x++)
                {
                    float f0, f1, f2, d0, d1, d2;
                    fusedImage.Pixel(0, x, y, out f0, out f1, out f2);
                    darkImage.Pixel(0, x, y, out d0, out d1, out d2);
                    float m = recovery * SmoothStep(0.6f, 1f, (f0 + f1 + f2) / 3f);
                    float s = 1f + lift * (1f - SmoothStep(0f, 0.5f, (f0 + f1 + f2) / 3f));
                    finish.Write(target, x, y, (f0 + (d0 - f0) * m) * s, (f1 + (d1 - f1) * m) * s, (f2 + (d2 - f2) * m) * s);
                }
            }
            Report(callback, 1f);
            return 0;
        }

        /// <summary>
        /// pm_blend(nbProc, dimParam, countImages, hdrParam, arrEvPerPhoto, localAdjustmentMap,
        /// sourcePhotos, destImage): destImage (rowStrideOut, bpsOut) is mixed, by the opacity, with
        /// the photo whose EV is closest to the asked EV, brought to that EV.
        /// </summary>
        public static object pm_blend(object[] args)
        {
            var dim = (dim_param_struct)args[1];
            int count = Int(args[2]);
            float[] p = args[3] as float[];
            float[] evs = args[4] as float[];
            float opacity = Math.Max(0f, Math.Min(100f, Pick(p, 51, 0, 0f))) / 100f;
            float ev = Pick(p, 52, 1, 0f);
            var target = new Target((PBuffer)args[7], 0L, dim.width, dim.height, dim.rowStrideOut, dim.spp, dim.bpsOut, false);
            if (opacity <= 0f || count <= 0)
                return 0;
            var photos = new Stack((PBuffer)args[6], 0L, count, dim.width, dim.height, dim.rowStrideIn, dim.spp, dim.bpsIn);
            int index = Closest(count, ev, evs);
            float gain = (float)Math.Pow(2.0, ev - Param(evs, index, 0f));
            for (int y = 0; y < dim.height; y++)
            {
                byte* row = target.Row(y);
                for (int x = 0; x < dim.width; x++)
                {
                    float s0, s1, s2, d0, d1, d2;
                    photos.Pixel(index, x, y, out s0, out s1, out s2);
                    Read3(row, (long)x * target.Spp, target.Spp, target.Bps, out d0, out d1, out d2);
                    Write3(row, (long)x * target.Spp, target.Spp, target.Bps,
                        d0 + (ToGamma(Math.Min(1f, ToLinear(s0) * gain)) - d0) * opacity,
                        d1 + (ToGamma(Math.Min(1f, ToLinear(s1) * gain)) - d1) * opacity,
                        d2 + (ToGamma(Math.Min(1f, ToLinear(s2) * gain)) - d2) * opacity, false);
                }
            }
            return 0;
        }

        /// <summary>getIndexClosestEv(countImages, inputEV, arrEvPerPhoto): the index of the EV closest to inputEV.</summary>
        public static object getIndexClosestEv(object[] args)
        {
            return Closest(Int(args[0]), Float(args[1]), args[2] as float[]);
        }

        private static int Closest(int count, float ev, float[] evs)
        {
            int best = 0;
            for (int i = 1; evs != null && i < count && i < evs.Length; i++)
                if (Math.Abs(evs[i] - ev) < Math.Abs(evs[best] - ev))
                    best = i;
            return best;
        }

        private static float SmoothStep(float from, float to, float value)
        {
            float t = Math.Max(0f, Math.Min(1f, (value - from) / (to - from)));
            return t * t * (3f - 2f * t);
        }

        private static int Fuse(Stack stack, Target target, Weighting weighting, float shape, float center, Finish finish,
            byte* mask, int[] fixedExpo, int masks, QuarevelCallbacks.ProgressCallback callback)
        {
            int w = stack.Width, h = stack.Height, k = stack.Count;
            if (k < 1)
                return -1;
            int dark = 0, bright = 0;
            if (weighting == Weighting.TwoImages)
            {
                float[] means = new float[k];
                for (int j = 0; j < k; j++)
                    for (int y = 0; y < h; y += 8)
                        for (int x = 0; x < w; x += 8)
                        {
                            float c0, c1, c2;
                            stack.Pixel(j, x, y, out c0, out c1, out c2);
                            means[j] += c0 + c1 + c2;
                        }
                for (int j = 1; j < k; j++)
                {
                    if (means[j] < means[dark]) dark = j;
                    if (means[j] > means[bright]) bright = j;
                }
            }
            float twoSigma2 = 2f * shape * shape;
            for (int y = 0; y < h; y++)
            {
                if ((y & 63) == 0 && !Report(callback, (float)y / h))
                    return -1;
                for (int x = 0; x < w; x++)
                {
                    long pixel = (long)y * w + x;
                    int only = -1;
                    for (int m = 0; mask != null && m < masks; m++)
                        if (MaskBit(mask + (m * (long)w * h >> 3), pixel))
                        {
                            only = fixedExpo[m];
                            break;
                        }
                    float sum = 0f, r0 = 0f, r1 = 0f, r2 = 0f;
                    for (int j = 0; j < k; j++)
                    {
                        if ((only >= 0 && j != only) || (weighting == Weighting.TwoImages && j != dark && j != bright))
                            continue;
                        float c0, c1, c2;
                        stack.Pixel(j, x, y, out c0, out c1, out c2);
                        float d = (c0 + c1 + c2) / 3f - center;
                        float weight = weighting == Weighting.Equal ? 1f : (float)Math.Exp(-d * d / twoSigma2) + 1e-6f;
                        r0 += weight * c0;
                        r1 += weight * c1;
                        r2 += weight * c2;
                        sum += weight;
                    }
                    r0 /= sum;
                    r1 /= sum;
                    r2 /= sum;
                    finish.Write(target, x, y, r0, r1, r2);
                }
            }
            Report(callback, 1f);
            return 0;
        }

        private static void LocalContrast(Target target, int w, int h, float radius, float amount)
        {
            if (amount <= 0f || radius < 1f)
                return;
            float[] lum = Plane(target, w, h);
            float[] smooth = Smooth(lum, w, h, radius);
            for (int y = 0; y < h; y++)
            {
                byte* row = target.Row(y);
                for (int x = 0; x < w; x++)
                {
                    long i = (long)y * w + x;
                    float add = (lum[i] - smooth[i]) * amount;
                    float c0, c1, c2;
                    Read3(row, (long)x * target.Spp, target.Spp, target.Bps, out c0, out c1, out c2);
                    Write3(row, (long)x * target.Spp, target.Spp, target.Bps, c0 + add, c1 + add, c2 + add, false);
                }
            }
        }

        private static float[] Plane(Target target, int w, int h)
        {
            float[] lum = new float[(long)w * h];
            for (int y = 0; y < h; y++)
            {
                byte* row = target.Row(y);
                for (int x = 0; x < w; x++)
                {
                    float c0, c1, c2;
                    Read3(row, (long)x * target.Spp, target.Spp, target.Bps, out c0, out c1, out c2);
                    lum[(long)y * w + x] = (c0 + c1 + c2) / 3f;
                }
            }
            return lum;
        }
    }
}
