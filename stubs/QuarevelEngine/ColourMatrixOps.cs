// Stand-in for the colour matrices of the native image libraries: from the primaries a Radiance
// file gives (red, green, blue and white x, y in 1..8 of rgbwCoords), the matrix to CIE XYZ and
// the matrix from those primaries to sRGB. A matrix array holds in 0 a flag, 1 for the identity,
// and the 3x3 matrix row by row in 1..9.
using System;

namespace Quarevel.Engine
{
    public static class ColourMatrixOps
    {
        private static readonly float[] SrgbPrimaries = { 1, 0.64f, 0.33f, 0.30f, 0.60f, 0.15f, 0.06f, 0.3127f, 0.3290f };

        /// <summary>rgbw2matrix(rgbwCoords, rgbMatrix): the RGB to XYZ matrix of the primaries; 1, or -1 when they make none.</summary>
        public static object rgbw2matrix(object[] args)
        {
            double[] m = ToXyz((float[])args[0]);
            return m == null ? -1 : Store(m, (float[])args[1]);
        }

        /// <summary>rgb_in2out(rgbMatrix, inToOutMatrix): the matrix from the primaries of rgbw2matrix's matrix to sRGB.</summary>
        public static object rgb_in2out(object[] args)
        {
            float[] input = (float[])args[0];
            double[] toSrgb = Invert(ToXyz(SrgbPrimaries)), result = new double[9];
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                    for (int k = 0; k < 3; k++)
                        result[i * 3 + j] += toSrgb[i * 3 + k] * input[1 + k * 3 + j];
            return Store(result, (float[])args[1]);
        }

        /// <summary>Each primary's XYZ as a column, scaled so that red, green and blue add up to the white.</summary>
        private static double[] ToXyz(float[] c)
        {
            if (c == null || c.Length < 9 || c[2] <= 0 || c[4] <= 0 || c[6] <= 0 || c[8] <= 0)
                return null;
            double[] p = new double[9];
            for (int i = 0; i < 3; i++)
            {
                double x = c[1 + i * 2], y = c[2 + i * 2];
                p[i] = x / y;
                p[3 + i] = 1;
                p[6 + i] = (1 - x - y) / y;
            }
            double[] inverse = Invert(p);
            if (inverse == null)
                return null;
            double[] white = { c[7] / c[8], 1, (1 - c[7] - c[8]) / c[8] };
            for (int i = 0; i < 3; i++)
            {
                double s = inverse[i * 3] * white[0] + inverse[i * 3 + 1] * white[1] + inverse[i * 3 + 2] * white[2];
                for (int row = 0; row < 3; row++)
                    p[row * 3 + i] *= s;
            }
            return p;
        }

        private static double[] Invert(double[] m)
        {
            double det = m[0] * (m[4] * m[8] - m[5] * m[7]) - m[1] * (m[3] * m[8] - m[5] * m[6]) + m[2] * (m[3] * m[7] - m[4] * m[6]);
            if (Math.Abs(det) < 1e-12)
                return null;
            return new[]
            {
                (m[4] * m[8] - m[5] * m[7]) / det, (m[2] * m[7] - m[1] * m[8]) / det, (m[1] * m[5] - m[2] * m[4]) / det,
                (m[5] * m[6] - m[3] * m[8]) / det, (m[0] * m[8] - m[2] * m[6]) / det, (m[2] * m[3] - m[0] * m[5]) / det,
                (m[3] * m[7] - m[4] * m[6]) / det, (m[1] * m[6] - m[0] * m[7]) / det, (m[0] * m[4] - m[1] * m[3]) / det,
            };
        }

        private static int Store(double[] m, float[] output)
        {
            bool identity = true;
            for (int i = 0; i < 9; i++)
            {
                output[1 + i] = (float)m[i];
                identity &= Math.Abs(m[i] - (i % 4 == 0 ? 1 : 0)) < 1e-3;
            }
            output[0] = identity ? 1 : 0;
            return 1;
        }
    }
}
