// Stand-in for the raw converter of the native image libraries: the sensor data of a TIFF-based
// raw file (linear or colour-filter samples, uncompressed), or the image of a DNG without sensor
// data, as RGB rows. No demosaicing, white balance or colour profile: a colour-filter page is
// read as grey.
using System;
using System.IO;
using Quarevel.Misc;

namespace Quarevel.Engine
{
    public static class RawOperations
    {
        /// <summary>
        /// raw_convert(nbProc, fileName, params, info, rowStride, isBgr, applySrgb, image, offset).
        /// info[2], info[3] hold the samples a pixel and bits a sample of the full image (as
        /// get_raw_info gives them), or else the size of an 8-bit preview to scale the image to.
        /// Linear samples get the sRGB curve when applySrgb is set. rowStride counts samples; 0
        /// packs the rows.
        /// </summary>
        public static unsafe object raw_convert(object[] args)
        {
            int[] info = (int[])args[3];
            int rowStride = (int)args[4];
            bool bgr = (int)args[5] != 0, srgb = (int)args[6] != 0;
            PBuffer image = (PBuffer)args[7];
            long offset = (long)args[8];
            byte[] data = File.ReadAllBytes((string)args[1]);
            TiffPage page = TiffPage.ReadRaw(data) ?? TiffPage.Read(data, 0);
            if (page == null || info == null || info.Length < 4)
                return -1;
            if (!page.IsUncompressedChunky || (page.Bps != 8 && page.Bps != 16))
                return -2;

            bool full = info[2] >= 1 && info[2] <= 4 && (info[3] == 8 || info[3] == 16);
            int w = full ? page.Width : info[2], h = full ? page.Height : info[3];
            int spp = full ? info[2] : 3, outBytes = full ? info[3] / 8 : 1;
            long stride = (rowStride > 0 ? rowStride : (long)w * spp) * outBytes;
            if (w <= 0 || !EngineMemory.Fits(image, offset, stride, h, (long)w * spp * outBytes))
                return -3;

            bool linear = page.HasRawData && srgb;
            byte* dst = EngineMemory.At(image, offset);
            for (int y = 0; y < h; y++)
            {
                long row = page.RowPosition((int)((long)y * page.Height / h));
                if (row + (long)page.Width * page.Spp * page.BytesPerSample > data.Length)
                    return -1;
                byte* d = dst + y * stride;
                for (int x = 0; x < w; x++)
                {
                    long pixel = row + (long)x * page.Width / w * page.Spp * page.BytesPerSample;
                    for (int c = 0; c < spp; c++)
                    {
                        int source = page.Spp < 3 ? 0 : Math.Min(page.Spp - 1, (bgr && c < 3) ? 2 - c : c);
                        int value = page.Sample16(pixel + source * page.BytesPerSample);
                        if (linear)
                            value = (int)(65535 * ProcessingPixels.ToGamma(value / 65535f) + 0.5);
                        if (outBytes == 1)
                            d[x * spp + c] = (byte)(value >> 8);
                        else
                            ((ushort*)d)[x * spp + c] = (ushort)value;
                    }
                }
            }
            return 1;
        }

        /// <summary>
        /// enhanceRawConvertedImage(nbProc, w, h, rowStride, bps, colorScaling, gamma, image, offset):
        /// brightens gamma-encoded RGB rows in place by the converter's colour scaling (none when it
        /// is 0 or 1), clipping at white. rowStride counts samples.
        /// </summary>
        public static unsafe object enhanceRawConvertedImage(object[] args)
        {
            int w = (int)args[1], h = (int)args[2], rowStride = (int)args[3], bps = (int)args[4];
            float scaling = (float)args[5], gamma = (float)args[6];
            PBuffer image = (PBuffer)args[7];
            long offset = (long)args[8];
            if (scaling <= 0 || scaling == 1)
                return 0;
            int bytes = bps / 8;
            if ((bytes != 1 && bytes != 2) || !EngineMemory.Fits(image, offset, (long)rowStride * bytes, h, (long)w * 3 * bytes))
                return -3;
            double factor = Math.Pow(scaling, 1 / gamma);
            byte* dst = EngineMemory.At(image, offset);
            for (int y = 0; y < h; y++)
            {
                byte* row = dst + (long)y * rowStride * bytes;
                for (int i = 0; i < w * 3; i++)
                {
                    if (bytes == 1)
                        row[i] = (byte)Math.Min(255, row[i] * factor + 0.5);
                    else
                        ((ushort*)row)[i] = (ushort)Math.Min(65535, ((ushort*)row)[i] * factor + 0.5);
                }
            }
            return 1;
        }
    }
}
