// Stand-in for the native image libraries: the finishing operations on an 8 or 16-bit image
// (interleaved samples, row stride in samples): the contrast curve, hue-dependent saturation and
// unsharp-mask sharpening of post_adj, the HSL map it reads hues from, and straightening
// (rotation and perspective, cropped to the largest centred rectangle inside the image).
using System;
using static Quarevel.Engine.ProcessingPixels;
using Quarevel.Misc;

namespace Quarevel.Engine
{
    public static unsafe class FinishingOps
    {
        /// <summary>
        /// get_hsl(nbProc, iMax, jMax, spp0, isBGR, rowStride0, bps, pImage, hslImage): hslImage
        /// receives three bytes a pixel, packed: hue (0..255 for 0..360 degrees), saturation and
        /// lightness. Returns 1.
        /// </summary>
        public static object get_hsl(object[] args)
        {
            int w = Int(args[1]), h = Int(args[2]), spp = Int(args[3]), stride = Int(args[5]), bps = Int(args[6]);
            bool bgr = Int(args[4]) != 0;
            if (stride <= 0)
                stride = w * spp;
            byte* src = At((PBuffer)args[7], 0, (long)stride * h * BytesPerSample(bps));
            byte* hsl = At((PBuffer)args[8], 0, (long)w * h * 3);
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    float c0, c1, c2;
                    Read3(src + (long)y * stride * BytesPerSample(bps), (long)x * spp, spp, bps, out c0, out c1, out c2);
                    float hue, saturation, lightness;
                    ToHsl(bgr ? c2 : c0, c1, bgr ? c0 : c2, out hue, out saturation, out lightness);
                    byte* o = hsl + ((long)y * w + x) * 3;
                    o[0] = (byte)(hue / 360f * 256f);
                    o[1] = (byte)(saturation * 255f + 0.5f);
                    o[2] = (byte)(lightness * 255f + 0.5f);
                }
            return 1;
        }

        /// <summary>
        /// post_adj(nbProc, iMax, jMax, spp0, isBGR, rowStride0, bps, contrastLUT, satAdjLUT,
        /// sharpenParam, hslImage, pImage), in place on pImage: each sample through contrastLUT
        /// (65536 entries, 0..65535), saturation scaled by 1 + satAdjLUT[hue in degrees] (hue from
        /// hslImage when given), then an unsharp mask when sharpenParam[0] (1 + amount/100) is set,
        /// of radius sharpenParam[1] pixels, leaving differences up to sharpenParam[2] levels (of
        /// 255) alone.
        /// </summary>
        public static object post_adj(object[] args)
        {
            int w = Int(args[1]), h = Int(args[2]), spp = Int(args[3]), stride = Int(args[5]), bps = Int(args[6]);
            bool bgr = Int(args[4]) != 0;
            ushort[] curve = args[7] as ushort[];
            float[] saturationByHue = args[8] as float[];
            float[] sharpen = args[9] as float[];
            PBuffer hslMap = args[10] as PBuffer;
            if (stride <= 0)
                stride = w * spp;
            int sampleBytes = BytesPerSample(bps);
            byte* image = At((PBuffer)args[11], 0, (long)stride * h * sampleBytes);
            byte* hsl = hslMap == null ? null : At(hslMap, 0, (long)w * h * 3);
            bool anySaturation = false;
            for (int i = 0; saturationByHue != null && i < saturationByHue.Length; i++)
                anySaturation |= saturationByHue[i] != 0f;
            bool useCurve = curve != null && curve.Length > 0;

            if (useCurve || anySaturation)
                for (int y = 0; y < h; y++)
                {
                    byte* row = image + (long)y * stride * sampleBytes;
                    for (int x = 0; x < w; x++)
                    {
                        long index = (long)x * spp;
                        float c0, c1, c2;
                        Read3(row, index, spp, bps, out c0, out c1, out c2);
                        if (anySaturation)
                        {
                            float hue, saturation, lightness;
                            ToHsl(bgr ? c2 : c0, c1, bgr ? c0 : c2, out hue, out saturation, out lightness);
                            if (hsl != null)
                                hue = hsl[((long)y * w + x) * 3] * 360f / 256f;
                            float s = Math.Max(0f, 1f + saturationByHue[(int)hue % saturationByHue.Length]);
                            float mid = ((Math.Max(c0, Math.Max(c1, c2)) + Math.Min(c0, Math.Min(c1, c2))) / 2f);
                            c0 = mid + (c0 - mid) * s;
                            c1 = mid + (c1 - mid) * s;
                            c2 = mid + (c2 - mid) * s;
                        }
                        if (useCurve)
                        {
                            c0 = Curve(curve, c0);
                            c1 = Curve(curve, c1);
                            c2 = Curve(curve, c2);
                        }
                        if (spp >= 3)
                            Write3(row, index, spp, bps, c0, c1, c2, false);
                        else
                            Put(row, index, bps, c0);
                    }
                }

            float amount = Param(sharpen, 0, 0f) - 1f;
            if (amount > 0f)
            {
                float radius = Math.Max(0.5f, Param(sharpen, 1, 1f));
                float threshold = Math.Max(0f, Param(sharpen, 2, 0f)) / 255f;
                float[] plane = new float[(long)w * h];
                for (int s = 0; s < Math.Min(spp, 3); s++)
                {
                    for (int y = 0; y < h; y++)
                        for (int x = 0; x < w; x++)
                            plane[(long)y * w + x] = Get(image + (long)y * stride * sampleBytes, (long)x * spp + s, bps);
                    float[] blurred = (float[])plane.Clone();
                    Blur(blurred, w, h, Math.Max(1, (int)Math.Round(radius)));
                    for (int y = 0; y < h; y++)
                        for (int x = 0; x < w; x++)
                        {
                            long i = (long)y * w + x;
                            float difference = plane[i] - blurred[i];
                            if (Math.Abs(difference) > threshold)
                                Put(image + (long)y * stride * sampleBytes, (long)x * spp + s, bps, plane[i] + amount * difference);
                        }
                }
            }
            return 0;
        }

        private static float Curve(ushort[] curve, float value)
        {
            int index = (int)(Math.Max(0f, Math.Min(1f, value)) * (curve.Length - 1) + 0.5f);
            return curve[index] / 65535f;
        }

        /// <summary>
        /// get_contrast_lut(contrastParam, contrastLut): a tone curve over contrastLut.Length entries
        /// (values 0..65535), raised in the highlights and lights by contrastParam[0] and [1] and
        /// lowered in the shadows and darks by [2] and [3] (each 0..1; all 0 is the identity).
        /// </summary>
        public static object get_contrast_lut(object[] args)
        {
            float[] p = args[0] as float[];
            int[] lut = (int[])args[1];
            float[] amounts = { Param(p, 0, 0f), Param(p, 1, 0f), -Param(p, 2, 0f), -Param(p, 3, 0f) };
            float[] centres = { 0.875f, 0.625f, 0.375f, 0.125f };
            for (int i = 0; i < lut.Length; i++)
            {
                float x = lut.Length > 1 ? i / (lut.Length - 1f) : 0f;
                float y = x;
                for (int b = 0; b < amounts.Length; b++)
                {
                    float d = Math.Abs(x - centres[b]);
                    if (d < 0.25f)
                    {
                        float bump = (float)Math.Cos(Math.PI * d / 0.5);
                        y += 0.25f * amounts[b] * bump * bump * 4f * x * (1f - x);
                    }
                }
                lut[i] = (int)(Math.Max(0f, Math.Min(1f, y)) * 65535f + 0.5f);
            }
            return 0;
        }

        /// <summary>
        /// straightenImage(nbProc, straightenFactorV, straightenFactorH, rotateDeg, iMax, jMax,
        /// rowStride, spp, bps, dimRes, inImage, outBuf): inImage rotated by rotateDeg degrees
        /// (counter-clockwise) and corrected for vertical and horizontal perspective (factors of
        /// the width and height the far edge narrows by), then, when setPinToEdge was given 1, cropped
        /// to the largest centred rectangle of the same proportions that lies inside it (else it keeps
        /// its size). outBuf receives it packed (no row padding) and dimRes its width and height.
        /// </summary>
        public static object straightenImage(object[] args)
        {
            float vertical = Float(args[1]), horizontal = Float(args[2]);
            double angle = Float(args[3]) * Math.PI / 180.0;
            int w = Int(args[4]), h = Int(args[5]), stride = Int(args[6]), spp = Int(args[7]), bps = Int(args[8]);
            int[] dimRes = (int[])args[9];
            if (stride <= 0)
                stride = w * spp;
            int sampleBytes = BytesPerSample(bps);
            byte* src = At((PBuffer)args[10], 0, (long)stride * h * sampleBytes);
            double cos = Math.Cos(angle), sin = Math.Sin(angle);

            Func<double, double, double[]> map = (u, v) =>
            {
                double xr = u * cos - v * sin, yr = u * sin + v * cos;
                double xs = xr * (1.0 - vertical * (0.5 - yr / h)), ys = yr * (1.0 - horizontal * (0.5 - xr / w));
                return new[] { xs + (w - 1) / 2.0, ys + (h - 1) / 2.0 };
            };
            Func<double, bool> fits = scale =>
            {
                double hw = Math.Max(0.0, (w * scale - 1) / 2.0), hh = Math.Max(0.0, (h * scale - 1) / 2.0);
                for (int i = 0; i <= 64; i++)
                {
                    double t = i / 64.0;
                    double[][] points = { map(-hw + 2 * hw * t, -hh), map(-hw + 2 * hw * t, hh), map(-hw, -hh + 2 * hh * t), map(hw, -hh + 2 * hh * t) };
                    foreach (double[] q in points)
                        if (q[0] < 0 || q[1] < 0 || q[0] > w - 1 || q[1] > h - 1)
                            return false;
                }
                return true;
            };
            double low = 0.0, high = 1.0;
            if (PreviewOps.PinToEdge != 0 && !fits(high))
                for (int i = 0; i < 30; i++)
                {
                    double middle = (low + high) / 2;
                    if (fits(middle)) low = middle; else high = middle;
                }
            else
                low = 1.0;
            int outW = Math.Max(1, Math.Min(w, (int)(w * low))), outH = Math.Max(1, Math.Min(h, (int)(h * low)));
            byte* dst = At((PBuffer)args[11], 0, (long)outW * outH * spp * sampleBytes);

            for (int y = 0; y < outH; y++)
                for (int x = 0; x < outW; x++)
                {
                    double[] q = map(x - (outW - 1) / 2.0, y - (outH - 1) / 2.0);
                    double sx = Math.Max(0, Math.Min(w - 1, q[0])), sy = Math.Max(0, Math.Min(h - 1, q[1]));
                    int x0 = (int)sx, y0 = (int)sy, x1 = Math.Min(w - 1, x0 + 1), y1 = Math.Min(h - 1, y0 + 1);
                    float fx = (float)(sx - x0), fy = (float)(sy - y0);
                    byte* r0 = src + (long)y0 * stride * sampleBytes, r1 = src + (long)y1 * stride * sampleBytes;
                    for (int s = 0; s < spp; s++)
                    {
                        float top = Get(r0, (long)x0 * spp + s, bps) * (1 - fx) + Get(r0, (long)x1 * spp + s, bps) * fx;
                        float bottom = Get(r1, (long)x0 * spp + s, bps) * (1 - fx) + Get(r1, (long)x1 * spp + s, bps) * fx;
                        Put(dst, ((long)y * outW + x) * spp + s, bps, top * (1 - fy) + bottom * fy);
                    }
                }
            if (dimRes != null && dimRes.Length > 1)
            {
                dimRes[0] = outW;
                dimRes[1] = outH;
            }
            return 0;
        }

        private static void ToHsl(float r, float g, float b, out float hue, out float saturation, out float lightness)
        {
            float max = Math.Max(r, Math.Max(g, b)), min = Math.Min(r, Math.Min(g, b));
            lightness = (max + min) / 2f;
            float delta = max - min;
            if (delta <= 1e-6f)
            {
                hue = saturation = 0f;
                return;
            }
            saturation = lightness > 0.5f ? delta / (2f - max - min) : delta / (max + min);
            if (max == r)
                hue = (g - b) / delta + (g < b ? 6f : 0f);
            else if (max == g)
                hue = (b - r) / delta + 2f;
            else
                hue = (r - g) / delta + 4f;
            hue *= 60f;
        }
    }
}
