// Stand-in for the RGBE pixel code of the native image libraries: an HDR pixel is four bytes,
// R, G, B mantissas and a shared exponent, as in Radiance files.
using System;

namespace Quarevel.Engine
{
    /// <summary>
    /// Converts between four-byte RGBE pixels and float colours through a table of powers of two
    /// indexed by the exponent byte, and averages a rectangle of pixels by decoding, summing and
    /// re-encoding the mean.
    /// </summary>
    internal static class RgbeCodec
    {
        private static readonly float[] scale = BuildScale();

        private static float[] BuildScale()
        {
            float[] table = new float[256];
            for (int e = 1; e < 256; e++)
                table[e] = (float)Math.Pow(2, e - 136);
            return table;
        }

        public static unsafe void Decode(byte* p, out float r, out float g, out float b)
        {
            float f = scale[p[3]];
            if (f == 0)
            {
                r = g = b = 0;
                return;
            }
            r = (p[0] + 0.5f) * f;
            g = (p[1] + 0.5f) * f;
            b = (p[2] + 0.5f) * f;
        }

        public static unsafe void Encode(float r, float g, float b, byte* p)
        {
            if (!(r > 0)) r = 0;
            if (!(g > 0)) g = 0;
            if (!(b > 0)) b = 0;
            float v = Math.Max(r, Math.Max(g, b));
            if (v < 1e-32f || float.IsInfinity(v))
            {
                p[0] = p[1] = p[2] = p[3] = 0;
                return;
            }
            int e = (int)Math.Floor(Math.Log(v, 2)) + 1;
            float m = (float)(256.0 / Math.Pow(2, e));
            if (v * m >= 256f)
            {
                e++;
                m *= 0.5f;
            }
            p[0] = (byte)Math.Min(255, (int)(r * m));
            p[1] = (byte)Math.Min(255, (int)(g * m));
            p[2] = (byte)Math.Min(255, (int)(b * m));
            p[3] = (byte)Math.Max(0, Math.Min(255, e + 128));
        }

        /// <summary>Averages a box of RGBE pixels of an image w pixels wide.</summary>
        public static unsafe void AverageBox(byte* image, int w, int x0, int y0, int x1, int y1, byte* result)
        {
            float sr = 0, sg = 0, sb = 0, r, g, b;
            for (int y = y0; y < y1; y++)
            {
                byte* p = image + ((long)y * w + x0) * 4;
                for (int x = x0; x < x1; x++, p += 4)
                {
                    Decode(p, out r, out g, out b);
                    sr += r;
                    sg += g;
                    sb += b;
                }
            }
            float n = (float)(x1 - x0) * (y1 - y0);
            Encode(sr / n, sg / n, sb / n, result);
        }
    }
}
