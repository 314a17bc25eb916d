// Stand-in for the noise reduction and chromatic aberration correction of the native image
// libraries. Images are R, G, B pixels of 8 or 16 bits (rows rowStride samples apart, 0 for
// packed rows) or RGBE (32 bits, rows packed). Noise is reduced with an edge-keeping 3x3 filter;
// lateral chromatic aberration is corrected by scaling the red and blue planes about the centre
// by the factor that best lays their edges onto the green plane's.
using System;
using Quarevel.Misc;
using static Quarevel.Engine.ProcessingPixels;

namespace Quarevel.Engine
{
    public static unsafe class CorrectionOps
    {
        private const int NrParamCount = 21;
        private const float MaxCAShift = 0.004f;

        /// <summary>nr_def(nrParams): the default noise reduction parameters; nrParams[0] is the strength, 0..1.</summary>
        public static object nr_def(object[] args)
        {
            float[] parameters = (float[])args[0];
            for (int i = 0; parameters != null && i < parameters.Length && i < NrParamCount; i++)
                parameters[i] = 0f;
            if (parameters != null && parameters.Length > 0)
                parameters[0] = 1f;
            return 0;
        }

        /// <summary>mem4denoise(w, h, baseUnitTile, nbProc): the work memory denoise2 needs, in bytes (it keeps its own).</summary>
        public static object mem4denoise(object[] args)
        {
            return 1;
        }

        /// <summary>
        /// denoise2(w, h, spp, rowStride, bps, baseUnitTile, nbProc, nrParams, work, in, inOffset,
        /// out): the 8/16-bit image at inOffset of in, filtered with strength nrParams[0] (0..1),
        /// into out with packed rows.
        /// </summary>
        public static object denoise2(object[] args)
        {
            int w = Int(args[0]), h = Int(args[1]), spp = Int(args[2]), rowStride = Int(args[3]), bps = Int(args[4]);
            float strength = Param(args[7] as float[], 0, 1f);
            float[][] planes = ReadPlanes((PBuffer)args[9], Long(args[10]), w, h, spp, rowStride, bps);
            if (planes == null)
                return -3;
            for (int c = 0; c < 3; c++)
                planes[c] = Denoise(planes[c], w, h, 0.08f * strength, false);
            return WritePlanes(planes, (PBuffer)args[11], w, h, spp, w * spp, bps) ? 0 : -3;
        }

        /// <summary>
        /// denoise1(strength, w, h, rowStride, spp, bps, in, out): the image filtered with strength
        /// 1..100 into out; an RGBE image is filtered relative to its pixels' brightness.
        /// </summary>
        public static object denoise1(object[] args)
        {
            float strength = Math.Max(0f, Math.Min(100f, Float(args[0]))) / 100f;
            int w = Int(args[1]), h = Int(args[2]), rowStride = Int(args[3]), spp = Int(args[4]), bps = Int(args[5]);
            float[][] planes = ReadPlanes((PBuffer)args[6], 0, w, h, spp, rowStride, bps);
            if (planes == null)
                return -3;
            for (int c = 0; c < 3; c++)
                planes[c] = Denoise(planes[c], w, h, (bps == 32 ? 0.15f : 0.08f) * strength, bps == 32);
            return WritePlanes(planes, (PBuffer)args[7], w, h, spp, rowStride, bps) ? 0 : -3;
        }

        /// <summary>
        /// ca_correct(w, h, bytesPerRow, bps, work, in, debugMode, out): the image with its red and
        /// blue planes scaled about the centre onto the green one, into out.
        /// </summary>
        public static object ca_correct(object[] args)
        {
            int w = Int(args[0]), h = Int(args[1]), bps = Int(args[3]);
            int spp = 3, rowStride = bps == 32 ? w : Int(args[2]) / (spp * BytesPerSample(bps)) * spp;
            float[][] planes = ReadPlanes((PBuffer)args[5], 0, w, h, spp, rowStride, bps);
            if (planes == null)
                return -3;
            float[] green = Comparable(planes[1], bps == 32);
            foreach (int c in new[] { 0, 2 })
            {
                float[] plane = Comparable(planes[c], bps == 32);
                float best = 1f;
                double bestError = double.MaxValue;
                for (int step = -8; step <= 8; step++)
                {
                    float scale = 1f + step * MaxCAShift / 8f;
                    double error = EdgeError(plane, green, w, h, scale);
                    if (error < bestError)
                    {
                        bestError = error;
                        best = scale;
                    }
                }
                if (best != 1f)
                    planes[c] = Scaled(planes[c], w, h, best);
            }
            return WritePlanes(planes, (PBuffer)args[7], w, h, spp, rowStride, bps) ? 0 : -3;
        }

        private static float[] Comparable(float[] plane, bool hdr)
        {
            float[] values = new float[plane.Length];
            for (long i = 0; i < plane.Length; i++)
                values[i] = hdr ? (float)Math.Sqrt(Math.Max(0f, plane[i])) : plane[i];
            return values;
        }

        /// <summary>How far the scaled plane lies from the green one where the green one has edges.</summary>
        private static double EdgeError(float[] plane, float[] green, int w, int h, float scale)
        {
            double error = 0;
            for (int y = 2; y < h - 2; y += 2)
                for (int x = 2; x < w - 2; x += 2)
                {
                    long i = (long)y * w + x;
                    float edge = Math.Abs(green[i + 1] - green[i - 1]) + Math.Abs(green[i + w] - green[i - w]);
                    if (edge < 0.02f)
                        continue;
                    float d = Sample(plane, w, h, (x - w / 2f) * scale + w / 2f, (y - h / 2f) * scale + h / 2f) - green[i];
                    error += edge * d * d;
                }
            return error;
        }

        private static float[] Scaled(float[] plane, int w, int h, float scale)
        {
            float[] result = new float[plane.Length];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    result[(long)y * w + x] = Sample(plane, w, h, (x - w / 2f) * scale + w / 2f, (y - h / 2f) * scale + h / 2f);
            return result;
        }

        private static float Sample(float[] plane, int w, int h, float x, float y)
        {
            x = Math.Max(0f, Math.Min(w - 1f, x));
            y = Math.Max(0f, Math.Min(h - 1f, y));
            int x0 = (int)x, y0 = (int)y, x1 = Math.Min(w - 1, x0 + 1), y1 = Math.Min(h - 1, y0 + 1);
            float fx = x - x0, fy = y - y0;
            float top = plane[(long)y0 * w + x0] * (1 - fx) + plane[(long)y0 * w + x1] * fx;
            float bottom = plane[(long)y1 * w + x0] * (1 - fx) + plane[(long)y1 * w + x1] * fx;
            return top * (1 - fy) + bottom * fy;
        }

        /// <summary>
        /// Each value becomes the average of its 3x3 neighbours weighted by how close they are to
        /// it: within sigma (of the value itself when relative) they count fully, far beyond it not.
        /// </summary>
        private static float[] Denoise(float[] plane, int w, int h, float sigma, bool relative)
        {
            if (sigma <= 0f)
                return plane;
            float[] result = new float[plane.Length];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    float v = plane[(long)y * w + x];
                    float s = relative ? sigma * Math.Max(v, 1e-4f) : sigma;
                    float sum = 0f, weights = 0f;
                    for (int dy = Math.Max(0, y - 1); dy <= Math.Min(h - 1, y + 1); dy++)
                        for (int dx = Math.Max(0, x - 1); dx <= Math.Min(w - 1, x + 1); dx++)
                        {
                            float n = plane[(long)dy * w + dx];
                            float d = (n - v) / s;
                            float weight = (float)Math.Exp(-d * d);
                            sum += weight * n;
                            weights += weight;
                        }
                    result[(long)y * w + x] = sum / weights;
                }
            return result;
        }

        private static float[][] ReadPlanes(PBuffer buffer, long offset, int w, int h, int spp, int rowStride, int bps)
        {
            if (rowStride <= 0)
                rowStride = bps == 32 ? w : w * spp;
            long rowBytes = bps == 32 ? (long)rowStride * 4 : (long)rowStride * BytesPerSample(bps);
            long pixelBytes = bps == 32 ? 4 : (long)spp * BytesPerSample(bps);
            if (!EngineMemory.Fits(buffer, offset, rowBytes, h, w * pixelBytes))
                return null;
            float[][] planes = { new float[(long)w * h], new float[(long)w * h], new float[(long)w * h] };
            for (int y = 0; y < h; y++)
            {
                byte* row = EngineMemory.At(buffer, offset + y * rowBytes);
                for (int x = 0; x < w; x++)
                {
                    long i = (long)y * w + x;
                    if (bps == 32)
                        DecodeRgbe(row + x * 4, out planes[0][i], out planes[1][i], out planes[2][i]);
                    else
                        Read3(row, (long)x * spp, spp, bps, out planes[0][i], out planes[1][i], out planes[2][i]);
                }
            }
            return planes;
        }

        private static bool WritePlanes(float[][] planes, PBuffer buffer, int w, int h, int spp, int rowStride, int bps)
        {
            if (rowStride <= 0)
                rowStride = bps == 32 ? w : w * spp;
            long rowBytes = bps == 32 ? (long)rowStride * 4 : (long)rowStride * BytesPerSample(bps);
            long pixelBytes = bps == 32 ? 4 : (long)spp * BytesPerSample(bps);
            if (!EngineMemory.Fits(buffer, 0, rowBytes, h, w * pixelBytes))
                return false;
            for (int y = 0; y < h; y++)
            {
                byte* row = EngineMemory.At(buffer, y * rowBytes);
                for (int x = 0; x < w; x++)
                {
                    long i = (long)y * w + x;
                    if (bps == 32)
                        EncodeRgbe(planes[0][i], planes[1][i], planes[2][i], row + x * 4);
                    else
                        Write3(row, (long)x * spp, spp, bps, planes[0][i], planes[1][i], planes[2][i], false);
                }
            }
            return true;
        }
    }
}
