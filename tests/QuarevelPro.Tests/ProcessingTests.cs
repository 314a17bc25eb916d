using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using AldeFen;
using AldeFen.Processing;
using AldeFen.Processing.Batch;
using AldeFen.Processing.Settings;
using Quarevel.Misc;
using Xunit;

namespace QuarevelPro.Tests
{
    public unsafe class ProcessingTests
    {
        private const int W = 64, H = 48;

        [Fact]
        public void HdrIsToneMappedBrighterWhereTheSceneIsAndASelectionChangesOnlyItsPixels()
        {
            PhotoImage hdr = GradientHdr(W, H);
            ToneMapper mapper = new ToneMapper(EToneMappingMethod.ToneCompressor, EHdrDocumentType.Hdr);
            mapper.InputPhoto = hdr;
            mapper.IsPreview = true;
            mapper.ExecuteProcess();
            PhotoImage result = mapper.OutputPhoto;
            Assert.Equal(8, result.BitsPerSample);
            Assert.True(Pixel(result, 5, 30) < Pixel(result, 32, 30) && Pixel(result, 32, 30) < Pixel(result, 58, 30));

            byte before = Pixel(result, 20, 10), outside = Pixel(result, 20, 40);
            PBuffer map = MemoryManager.AllocMem(W * H);
            for (int i = 0; i < W * H / 2; i++)
                map.SetByte(i, 1);
            SharedProcessingSettings selection = new SharedProcessingSettings();
            selection.GlobalBrightness = 5;
            mapper.HasSelectiveAdjustment = true;
            mapper.LocalAdjustmentMap = map;
            mapper.SelectionParametersList = new List<SharedProcessingSettings> { selection };
            mapper.HasSameParams = true;
            mapper.ExecuteProcess();
            Assert.True(Pixel(mapper.OutputPhoto, 20, 10) > before);
            Assert.Equal(outside, Pixel(mapper.OutputPhoto, 20, 40));
        }

        [Fact]
        public void FusedExposuresOfTheRgbStackComeOutInThePhotosBgrOrder()
        {
            PBuffer stack = MemoryManager.AllocMem(3L * W * H * 3);
            for (int k = 0; k < 3; k++)
                for (int i = 0; i < W * H; i++)
                {
                    long at = ((long)k * W * H + i) * 3;
                    stack.SetByte(at, (byte)(60 + 60 * k));
                    stack.SetByte(at + 1, (byte)(30 + 30 * k));
                    stack.SetByte(at + 2, 10);
                }
            Blender blender = new Blender(EBlendingType.Average);
            blender.InputPhotos = new[] { new PhotoImage(W, H, 3, 8), new PhotoImage(W, H, 3, 8), new PhotoImage(W, H, 3, 8) };
            blender.LoadImagesRequired = false;
            blender.AlignImages = false;
            blender.CheckIntegrity();
            blender.InputPhotosBuffer = stack;
            blender.IsPreview = true;
            blender.ExecuteProcess();
            byte* q = (byte*)blender.OutputPhoto.ImageBuffer.Address;
            Assert.True(q[2] > q[1] && q[1] > q[0]);
        }

        [Fact]
        public void BatchWritesEachPresetOfTheSetAndTheAdjustFileTheBlendingReadsBack()
        {
            string dir = Path.Combine(Path.GetTempPath(), "batch-processor-test");
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
            Directory.CreateDirectory(dir);
            string[] files = new string[3];
            for (int k = 0; k < 3; k++)
            {
                files[k] = Path.Combine(dir, "IMG_" + k + ".jpg");
                using (Bitmap bitmap = new Bitmap(W, H))
                {
                    for (int y = 0; y < H; y++)
                        for (int x = 0; x < W; x++)
                            bitmap.SetPixel(x, y, Color.FromArgb(Math.Min(255, x * (k + 1) * 2), 80 * k, 40));
                    bitmap.Save(files[k], ImageFormat.Jpeg);
                }
            }
            BatchProcessor batch = new BatchProcessor();
            batch.InputImages = files;
            batch.NumberOfImagesInSet = new[] { 3 };
            batch.HdrGenerationSettings = new HdrSettings();
            batch.HdrGenerationSettings.ForceEvSpacing = 2;
            batch.HdrGenerationSettings.DefaultEV = 2;
            batch.InputPresets = new List<CustomSettings>
            {
                new CustomSettings { Name = "Enhanced", Settings = new ToneMappingSettings(EToneMappingMethod.DetailsEnhancer) },
                new CustomSettings { Name = "Fused", Settings = new BlendingSettings(EBlendingType.Realistic) },
            };
            batch.OutputPath = Path.Combine(dir, "out");
            Assert.Equal(EProcessDoneState.Success, Run(batch));
            Assert.True(File.Exists(Path.Combine(dir, "out", "IMG_0_1_2.hdr")));
            Assert.True(File.Exists(Path.Combine(dir, "out", "IMG_0_1_2_Enhanced.jpg")));
            Assert.True(File.Exists(Path.Combine(dir, "out", "IMG_0_1_2_Fused.jpg")));

            batch.BlendHSAdjust = true;
            batch.NamingType = BatchProcessor.ENamingType.None;
            batch.LdrSaveType = EImageFormatType.Tiff;
            batch.OutputPath = dir + Path.DirectorySeparatorChar;
            Assert.Equal(EProcessDoneState.Success, Run(batch));
            using (Bitmap adjusted = new Bitmap(batch.OutputPath + "Set01Adjust.tif"))
                Assert.Equal(new Size(W, H), adjusted.Size);
        }

        private static byte Pixel(PhotoImage image, int x, int y)
        {
            return ((byte*)image.ImageBuffer.Address)[(long)y * image.RowStride + x * 3 + 1];
        }

        /// <summary>An HDR image of twelve stops from the left edge to the right one, in RGBE.</summary>
        internal static PhotoImage GradientHdr(int w, int h)
        {
            PhotoImage hdr = new PhotoImage(w, h, 3, 32, EImageFormatType.EHDR, EPhotoImageType.EHDRImage);
            hdr.ImageBuffer = MemoryManager.AllocMem(w * h * 4);
            byte* p = (byte*)hdr.ImageBuffer.Address;
            for (int i = 0; i < w * h; i++)
            {
                double v = Math.Pow(2, 12.0 * (i % w) / w - 6);
                int e = (int)Math.Ceiling(Math.Log(v, 2) + 1e-9);
                p[i * 4] = p[i * 4 + 1] = p[i * 4 + 2] = (byte)(v / Math.Pow(2, e) * 255);
                p[i * 4 + 3] = (byte)(e + 128);
            }
            return hdr;
        }

        internal static EProcessDoneState Run(IProcess process)
        {
            EProcessDoneState result = EProcessDoneState.Error;
            using (ManualResetEvent finished = new ManualResetEvent(false))
            {
                process.StartProcess((done, state) => { result = state; finished.Set(); });
                Assert.True(finished.WaitOne(120000));
            }
            return result;
        }
    }
}
