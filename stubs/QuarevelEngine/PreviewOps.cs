// Stand-in for the native image libraries: the operations that turn an HDR image (RGBE, four
// bytes a pixel, rows packed) or a 16-bit image into an 8-bit one for previews and thumbnails,
// the alignment setting and the merge of ghost masks.
using System;
using static Quarevel.Engine.ProcessingPixels;

namespace Quarevel.Engine
{
    public static unsafe class PreviewOps
    {
        /// <summary>Whether alignment keeps the images pinned to the edges, and straightening crops; set before either.</summary>
        internal static int PinToEdge;

        /// <summary>setPinToEdge(pinToEdge)</summary>
        public static object setPinToEdge(object[] args)
        {
            PinToEdge = Int(args[0]);
            return 0;
        }

        /// <summary>exp_lut(expLut, adj): expLut[e] is the factor of an RGBE exponent byte e.</summary>
        public static object exp_lut(object[] args)
        {
            float[] lut = (float[])args[0];
            for (int e = 0; e < lut.Length; e++)
                lut[e] = e == 0 ? 0f : (float)Math.Pow(2.0, e - 136);
            return 0;
        }

        /// <summary>
        /// applyGammaToHDR(w, h, expLut, padding, hdrIn, ldrOut): the HDR at gamma 2.2, clipped at 1,
        /// as 8-bit BGR rows of w * 3 samples plus padding.
        /// </summary>
        public static object applyGammaToHDR(object[] args)
        {
            int w = Int(args[0]), h = Int(args[1]), padding = Int(args[3]);
            float[] lut = (float[])args[2];
            int outStride = w * 3 + padding;
            byte* src = At(args[4] as Quarevel.Misc.PBuffer, 0, (long)w * h * 4);
            byte* dst = At(args[5] as Quarevel.Misc.PBuffer, 0, (long)outStride * h);
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    byte* p = src + ((long)y * w + x) * 4;
                    byte* q = dst + (long)y * outStride + x * 3;
                    float f = lut[p[3]];
                    q[2] = ToByte(ToGamma(Math.Min(1f, (p[0] + 0.5f) * f)));
                    q[1] = ToByte(ToGamma(Math.Min(1f, (p[1] + 0.5f) * f)));
                    q[0] = ToByte(ToGamma(Math.Min(1f, (p[2] + 0.5f) * f)));
                }
            return 0;
        }

        /// <summary>
        /// generateOriginalFromHDR(w, h, destRowStride, spp, expLut, gamma, whiteClip, gain, src, dest):
        /// the HDR scaled by gain, raised to gamma and stretched so whiteClip is white, as 8-bit BGR.
        /// </summary>
        public static object generateOriginalFromHDR(object[] args)
        {
            int w = Int(args[0]), h = Int(args[1]), destStride = Int(args[2]), spp = Int(args[3]);
            float[] lut = (float[])args[4];
            float gamma = Float(args[5]), clip = Float(args[6]), gain = Float(args[7]);
            if (clip <= 0f)
                clip = 1f;
            byte* src = At(args[8] as Quarevel.Misc.PBuffer, 0, (long)w * h * 4);
            byte* dst = At(args[9] as Quarevel.Misc.PBuffer, 0, (long)destStride * (h - 1) + (long)w * spp);
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    byte* p = src + ((long)y * w + x) * 4;
                    byte* q = dst + (long)y * destStride + (long)x * spp;
                    float f = lut[p[3]] * gain;
                    for (int c = 0; c < 3; c++)
                        q[2 - c] = ToByte(Math.Min(1f, (float)Math.Pow(Math.Max(0f, (p[c] + 0.5f) * f), gamma) / clip));
                }
            return 0;
        }

        /// <summary>generateOriginalFrom16Bit(w, h, srcRowStride, destRowStride, spp, src, dest): the high bytes.</summary>
        public static object generateOriginalFrom16Bit(object[] args)
        {
            int w = Int(args[0]), h = Int(args[1]), srcStride = Int(args[2]), destStride = Int(args[3]), spp = Int(args[4]);
            ushort* src = (ushort*)At(args[5] as Quarevel.Misc.PBuffer, 0, (long)srcStride * 2 * h);
            byte* dst = At(args[6] as Quarevel.Misc.PBuffer, 0, (long)destStride * (h - 1) + (long)w * spp);
            for (int y = 0; y < h; y++)
                for (int i = 0; i < w * spp; i++)
                    dst[(long)y * destStride + i] = (byte)(src[(long)y * srcStride + i] >> 8);
            return 0;
        }

        /// <summary>mergeBlocksWithOr(bytes, srcMask, srcOffset, destMask, destOffset): dest |= src.</summary>
        public static object mergeBlocksWithOr(object[] args)
        {
            long count = Long(args[0]), srcOffset = Long(args[2]), destOffset = Long(args[4]);
            byte[] src = (byte[])args[1];
            byte* dst = At(args[3] as Quarevel.Misc.PBuffer, destOffset, count);
            for (long i = 0; i < count; i++)
                dst[i] |= src[srcOffset + i];
            return 0;
        }

        private static byte ToByte(float value)
        {
            return (byte)Math.Max(0, Math.Min(255, (int)(value * 255f + 0.5f)));
        }
    }
}
