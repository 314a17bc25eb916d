/*
 * Tests the finishing-touch window on a fused photo and cropping on an HDR image. The first test
 * fills a 120 x 80 RGB photo with a vertical grey ramp and stamps the unregistered watermark. It
 * opens the photo for post-processing, lowers the shadows, then straightens it with cropping. It
 * checks that the result is smaller and darker, carries the watermark again, and can be undone
 * back to the full-width photo. The second test checks that a crop request leaves a 32-bit HDR
 * image's size and buffer unchanged.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using AldeFen;
using AldeFen.Processing;
using Quarevel;
using Quarevel.Forms;
using Quarevel.Forms.Utils.PostProcess;
using Quarevel.Misc;
using Xunit;

namespace QuarevelPro.Tests
{
    [Collection("MainWindow")]
    public unsafe class FinishingTouchTests
    {
        private const int W = 120, H = 80;

        [Fact]
        public void FinishingTouchCurvesAndStraightensAFusedPhotoWithoutItsWatermarkThenMarksItAgainAsAnUndoableStep()
        {
            PhotoImage photo = new PhotoImage(W, H, 3, 8);
            photo.ImageBuffer = MemoryManager.AllocMem((long)photo.RowStride * H);
            // Each row is one grey level: row 0 gives 40, and row 79 gives 40 + 12640 / 80 = 198.
            // Before the watermark, pixels (0, 0) and (60, 0) are therefore equal.
            for (int y = 0; y < H; y++)
                for (int x = 0; x < W * 3; x++)
                    photo.ImageBuffer.SetByte((long)y * photo.RowStride + x, (byte)(40 + 160 * y / H));
            photo.ApplyUnregisteredWatermark();
            Assert.NotEqual(Pixel(photo, 0, 0), Pixel(photo, 60, 0));

            // Sets the tab to open on before the window is created.
            RegistryAccess.PostProcessSelectedTab = (int)PostProcessAdjustments.EProcessType.Contrast;
            Form main = Program.CreateMainForm(new string[0]);
            main.Show();
            DisplayableImageForm form = new DisplayableImageForm(photo, "fused.jpg", main, false);
            form.OutputProcessor = new ToneMapper(EToneMappingMethod.Fusion);
            form.Show();
            form.NeedPostProcess = true;
            PostProcessAdjustments adjustments = Application.OpenForms.OfType<PostProcessAdjustments>().Single();
            // Once the post-process window opens, the shown photo is unmarked, so the top row is
            // uniform again.
            Assert.Equal(Pixel(form.Photo, 0, 0), Pixel(form.Photo, 60, 0));

            byte dark = Pixel(form.Photo, 60, 10);
            ((ContrastCurveControl)adjustments.Controls.Find("contrastCurve", true)[0]).Shadows = -100;
            // Waits for the darker value and for the Close button to be enabled again.
            UserActions.Until(() => Pixel(form.Photo, 60, 10) < dark && adjustments.CloseButtonEnabled, 20);

            adjustments.CurrentProcessType = PostProcessAdjustments.EProcessType.Straightening;
            ((CheckBox)adjustments.Controls.Find("cbxCropping", true)[0]).Checked = true;
            ((ZaltaNix.KSlider)adjustments.Controls.Find("sldRotation", true)[0]).SetValue(3f);
            UserActions.Until(() => form.Photo.Width < W && adjustments.CloseButtonEnabled, 20);
            adjustments.Close();

            PhotoImage finished = form.Photo;
            Assert.True(finished.Width < W && finished.Height < H);
            Assert.True(Pixel(finished, finished.Width / 2, 10) < dark);
            // A difference above 100 along the top row shows that the watermark is back on the
            // finished photo.
            Assert.True(Math.Abs(Pixel(finished, 0, 0) - Pixel(finished, finished.Width / 2, 0)) > 100);
            Assert.True(form.CanUndo);
            Assert.Equal(W, form.PreviousPhoto.Width);
            form.IsModified = false;
            main.Close();
        }

        [Fact]
        public void CropLeavesAnHdrImageWholeWithItsPixels()
        {
            var hdr = new PhotoImage(W, H, 3, 32, EImageFormatType.EHDR, EPhotoImageType.EHDRImage);
            hdr.ImageBuffer = MemoryManager.AllocMem(W * H * 4);
            new ZaltaNix.CropController(null).CropImage(hdr, new System.Drawing.Rectangle(10, 10, 40, 30));
            Assert.Equal(new System.Drawing.Size(W, H), hdr.Size);
            // Buffer length stays at 120 * 80 * 4 = 38400.
            Assert.Equal(W * H * 4, hdr.ImageBuffer.Length);
        }

        private static byte Pixel(PhotoImage image, int x, int y)
        {
            // Reads the middle of a pixel's three bytes; for example, (60, 10) is at 10 *
            // RowStride + 181.
            return ((byte*)image.ImageBuffer.Address)[(long)y * image.RowStride + x * 3 + 1];
        }
    }
}
