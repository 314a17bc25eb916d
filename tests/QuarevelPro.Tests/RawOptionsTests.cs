/*
 * Checks that ticking noise reduction in the raw processing options changes how the next raw file
 * is developed. A noisy grey image is written as TIFF, copied under a .dng name and opened with
 * noise reduction off to measure its noise. The options window is then answered by a timer while
 * the menu opens it, and the file is opened again. SettingsKeeper puts the stored settings back
 * when the test ends.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AldeFen;
using Quarevel;
using Quarevel.Forms;
using Quarevel.Forms.HdrGeneration;
using Quarevel.Misc;
using Xunit;

namespace QuarevelPro.Tests
{
    [Collection("MainWindow")]
    public unsafe class RawOptionsTests
    {
        private const int W = 48, H = 32;

        [Fact]
        public void NoiseReductionTickedInTheRawOptionsSmoothsTheNextRawFileOpened()
        {
            // A DNG of grey speckled with noise, pixel by pixel.
            string file = Path.Combine(Path.GetTempPath(), "raw-options-test.dng");
            var photo = new PhotoImage(W, H, 3, 8);
            photo.ImageBuffer = MemoryManager.AllocMem((long)photo.RowStride * H);
            // A fixed seed gives the same noise on every run, with values from 113 to 143.
            var random = new Random(5);
            for (int y = 0; y < H; y++)
                for (int x = 0; x < W * 3; x++)
                    photo.ImageBuffer.SetByte((long)y * photo.RowStride + x, (byte)(128 + random.Next(-15, 16)));
            photo.FileName = Path.ChangeExtension(file, ".tif");
            Assert.True(photo.Save(EImageFormatType.FileFormatTiff));
            // The TIFF bytes are copied under a .dng name so the file is opened as a raw file.
            File.Copy(photo.FileName, file, true);

            using (new SettingsKeeper(@"Software\Quarevel"))
            {
                // Starts with no noise reduction, so the first opening gives the noisy baseline.
                RegistryAccess.RawReduceNoise = ENoiseReductionType.None;
                MainForm main = Program.CreateMainForm(new string[0]);
                main.Show();
                main.OpenImages(new[] { file });
                float before = Noise(main.CurrentDisplayedImage.Photo);
                // Random neighbours differ by about 10 on average, so a mean step above 5 confirms
                // the baseline is noisy.
                Assert.True(before > 5, before.ToString());

                // The timer plays the user on the UI thread, because the menu click may not return
                // until the options window closes.
                using (var user = new Timer { Interval = 50 })
                {
                    user.Tick += (s, e) =>
                    {
                        RawProcessingOptions options = Application.OpenForms.OfType<RawProcessingOptions>().FirstOrDefault(f => f.Visible);
                        if (options == null)
                            return;
                        // Stopped first so that later ticks do not act on the same window again.
                        user.Stop();
                        ((CheckBox)UserActions.Find(options, "chkReduceNoise")).Checked = true;
                        // The OK click is posted with BeginInvoke, so it runs after this tick
                        // handler returns.
                        options.BeginInvoke((MethodInvoker)(() => ((IButtonControl)UserActions.Find(options, "btnOK")).PerformClick()));
                    };
                    user.Start();
                    UserActions.ClickMenu(main, LocalText.TextMainMenuRawOptions);
                }
                main.OpenImages(new[] { file });
                float after = Noise(main.CurrentDisplayedImage.Photo);
                // Noise reduction must at least halve the mean step.
                Assert.True(after < before / 2, before + " " + after);
                main.Close();
            }
        }

        /// <summary>The mean step between neighbouring greens of the middle row.</summary>
        private static float Noise(PhotoImage photo)
        {
            // Also makes sure the photo was not resized, which would put the row offsets in the
            // wrong place.
            Assert.Equal(W, photo.Width);
            byte* row = (byte*)photo.ImageBuffer.Address + (long)(H / 2) * photo.RowStride;
            int steps = 0;
            for (int x = 1; x < W; x++)
                steps += Math.Abs(row[x * 3 + 1] - row[x * 3 - 2]);
            return steps / (float)(W - 1);
        }
    }
}
