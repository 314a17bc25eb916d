/*
 * Builds three JPEG exposures of a left-to-right ramp and preloads them with PreLoader, without
 * alignment. It then blends them several times from that one load, reading the green of one
 * mid-row pixel each time. The test checks that Adjust blending comes out darker than Average at
 * that pixel, and that a higher AdjustBlendingPoint brightens it.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using AldeFen;
using AldeFen.Processing;
using AldeFen.Processing.Settings;
using Quarevel.Misc;
using Xunit;

namespace QuarevelPro.Tests
{
    public unsafe class BlendingTests
    {
        private const int W = 96, H = 64;

        [Fact]
        public void PreloadedExposuresBlendByTheMethodAndSlidersTheBlendingWindowGives()
        {
            string dir = Path.Combine(Path.GetTempPath(), "blending-test");
            Directory.CreateDirectory(dir);
            PhotoImage[] photos = new PhotoImage[3];
            for (int k = 0; k < 3; k++)
            {
                string file = Path.Combine(dir, "exposure" + k + ".jpg");
                using (Bitmap bitmap = new Bitmap(W, H))
                {
                    // A left-to-right ramp of light at -2, 0 and +2 EV.
                    for (int y = 0; y < H; y++)
                        for (int x = 0; x < W; x++)
                        {
                            // Each value is min(1, (x + 1) / W times 4 to the power k - 1) raised
                            // to 1/2.2, times 255. At x = 90 the middle exposure gives 91/96 ≈
                            // 0.948, about 248, the darkest gives 0.237, about 132, and the
                            // brightest clips to 255.
                            int v = (int)(255 * Math.Pow(Math.Min(1.0, (x + 1.0) / W * Math.Pow(4, k - 1)), 1 / 2.2));
                            bitmap.SetPixel(x, y, Color.FromArgb(v, v, v));
                        }
                    bitmap.Save(file, ImageFormat.Jpeg);
                }
                photos[k] = new PhotoImage(file, false);
            }
            PreLoader loader = new PreLoader();
            loader.InputPhotos = photos;
            // Loading on exit fills InputPhotosBuffer, which every blend below reuses with
            // LoadImagesRequired false; alignment is turned off.
            loader.loadImagesOnExit = true;
            loader.alignOnExit = false;
            loader.ExecuteProcess();

            BlendingSettings adjust = new BlendingSettings(EBlendingType.Adjust);
            adjust.SetDefault();
            float plain = Blend(loader, new BlendingSettings(EBlendingType.Average), 90);
            float fused = Blend(loader, adjust, 90);
            // Raising AdjustBlendingPoint from its default to 10 must lift the same pixel by more
            // than 10 levels.
            adjust.AdjustBlendingPoint = 10;
            float brighter = Blend(loader, adjust, 90);
            Assert.True(fused < plain - 10, fused + " " + plain);
            Assert.True(brighter > fused + 10, brighter + " " + fused);
        }

        /// <summary>Blends as BlendingController's full-size blender does; the green of pixel (x, H / 2).</summary>
        private static float Blend(PreLoader loader, BlendingSettings settings, int x)
        {
            Blender blender = new Blender();
            blender.InputPhotos = loader.OutputPhotos;
            blender.rawInfo = loader.InputPhoto.Info;
            blender.CheckIntegrity();
            blender.InputPhotosBuffer = loader.InputPhotosBuffer;
            blender.LoadImagesRequired = false;
            blender.ApplySettings(settings);
            blender.ExecuteProcess();
            PhotoImage result = blender.OutputPhoto;
            Assert.Equal(new Size(W, H), result.Size);
            Assert.Equal(settings.BlendingType, blender.BlendingType);
            // The index is row H / 2 times RowStride, plus 3 bytes per pixel, plus 1 for green;
            // for x = 90 on row 32 that is 32 * RowStride + 271.
            return ((byte*)result.ImageBuffer.Address)[(long)(H / 2) * result.RowStride + x * 3 + 1];
        }
    }
}
