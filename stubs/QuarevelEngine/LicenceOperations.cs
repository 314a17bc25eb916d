// Stand-in for the licence checks and the watermark of the native image libraries. The stand-in
// knows no key: every check refuses, so the program stays unregistered and marks its output.
using System;
using Quarevel.Misc;

namespace Quarevel.Engine
{
    public static class LicenceOperations
    {
        private const int Refused = 0;

        /// <summary>clef20(validationType, key)</summary>
        public static object clef20(object[] args)
        {
            return Refused;
        }

        /// <summary>ser(user, key)</summary>
        public static object ser(object[] args)
        {
            return Refused;
        }

        /// <summary>ser_pmp32(key)</summary>
        public static object ser_pmp32(object[] args)
        {
            return Refused;
        }

        /// <summary>ser_pml(key)</summary>
        public static object ser_pml(object[] args)
        {
            return Refused;
        }

        /// <summary>pm_check_v4(key)</summary>
        public static object pm_check_v4(object[] args)
        {
            return Refused;
        }

        /// <summary>gjcheck_psplugin(key, userId, userIdLength)</summary>
        public static object gjcheck_psplugin(object[] args)
        {
            return Refused;
        }

        /// <summary>
        /// pmgj(w, h, rowStride, spp, bps, markFile, image): marks an 8 or 16-bit image with a
        /// visible cross along its diagonals, made by inverting the pixels there.
        /// </summary>
        public static object pmgj(object[] args)
        {
            return InvertMark((int)args[0], (int)args[1], (int)args[2], (int)args[3], (int)args[4], (PBuffer)args[6]);
        }

        /// <summary>pmrev(w, h, rowStride, spp, bps, markFile, image): removes the mark pmgj made by inverting it back.</summary>
        public static object pmrev(object[] args)
        {
            return InvertMark((int)args[0], (int)args[1], (int)args[2], (int)args[3], (int)args[4], (PBuffer)args[6]);
        }

        private static unsafe int InvertMark(int w, int h, int rowStride, int spp, int bps, PBuffer image)
        {
            int bytes = bps / 8;
            if ((bytes != 1 && bytes != 2) || w <= 0 || h <= 0)
                return 0;
            if (!EngineMemory.Fits(image, 0, (long)rowStride * bytes, h, (long)w * spp * bytes))
                return -3;
            int half = Math.Max(1, Math.Min(w, h) / 200);
            for (int y = 0; y < h; y++)
            {
                byte* row = EngineMemory.At(image, (long)y * rowStride * bytes);
                int center = (int)((long)y * w / h), mirrored = w - 1 - center;
                int a0 = Math.Max(0, center - half), a1 = Math.Min(w - 1, center + half);
                int b0 = Math.Max(0, mirrored - half), b1 = Math.Min(w - 1, mirrored + half);
                if (b0 <= a1 && b1 >= a0)
                    InvertSpan(row, Math.Min(a0, b0), Math.Max(a1, b1), spp, bytes);
                else
                {
                    InvertSpan(row, a0, a1, spp, bytes);
                    InvertSpan(row, b0, b1, spp, bytes);
                }
            }
            return 1;
        }

        private static unsafe void InvertSpan(byte* row, int from, int to, int spp, int bytes)
        {
            for (long i = (long)from * spp * bytes; i < (long)(to + 1) * spp * bytes; i++)
                row[i] = (byte)~row[i];
        }
    }
}
