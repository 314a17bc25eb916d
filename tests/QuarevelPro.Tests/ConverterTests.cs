/*
 * Runs the batch converter and the conversion window from start to finish. The first test makes a
 * 64 x 48 gradient JPEG in a fresh temporary folder. It tone-maps the photo with the Details
 * Enhancer to JPEG, then to 16-bit PNG, and checks the suffixed output name and the unchanged
 * size. It then asks for watermark removal on that output and expects nothing back. The second
 * test starts a pseudo-HDR run on a folder whose only raw file cannot convert, stops it at once,
 * and checks that the Run button returns and the output folder is left as it was. Run blocks each
 * batch until BatchFinished fires.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using AldeFen.Processing.Batch;
using AldeFen.Processing.Settings;
using Quarevel.Forms.Batch.SingleFile;
using Quarevel.Misc;
using Xunit;

namespace QuarevelPro.Tests
{
    public class ConverterTests
    {
        [Fact]
        public void PhotoIsToneMappedUnderItsNameWithTheSuffixAsJpegOr16BitPngAndWatermarkRemovalIsRefused()
        {
            string dir = Path.Combine(Path.GetTempPath(), "converter-test");
            // Clears any earlier run's folder, so that old outputs cannot satisfy the assertions
            // below.
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
            Directory.CreateDirectory(dir);
            string photo = Path.Combine(dir, "IMG_2.jpg");
            using (Bitmap bitmap = new Bitmap(64, 48))
            {
                // Channel values stay in range: x * 4 reaches 252 at x = 63, and y * 5 reaches 235
                // at y = 47.
                for (int y = 0; y < 48; y++)
                    for (int x = 0; x < 64; x++)
                        bitmap.SetPixel(x, y, Color.FromArgb(x * 4, y * 5, 128));
                bitmap.Save(photo, ImageFormat.Jpeg);
            }

            Converter converter = new Converter();
            converter.ConversionType = EConvertType.Raw2Ldr;
            converter.InputImages = new[] { photo };
            converter.OutputPath = Path.Combine(dir, "out");
            converter.OutputImageFormat = EImageFormatType.Jpeg;
            converter.OutputImageBitDepth = 8;
            converter.DetailsEnhance = true;
            converter.DetailsEnhancerSettings = new ToneMappingSettings(EToneMappingMethod.DetailsEnhancer);
            converter.DetailsEnhancerSettings.SetDefault();
            converter.Suffix = "_done";
            // The expected name below still ends in _done with this flag false, so the test holds
            // that the suffix is kept in the output name.
            converter.IncludeSuffix = false;
            Run(converter);
            string output = Path.Combine(dir, "out", "IMG_2_done.jpg");
            Assert.Equal(new[] { output }, converter.OutputImages);
            using (Bitmap result = new Bitmap(output))
                Assert.Equal(new Size(64, 48), result.Size);

            // "PNG, 16 bits" writes 16 bits a sample, from an 8-bit photo too.
            converter.OutputImageFormat = EImageFormatType.Png;
            converter.OutputImageBitDepth = 16;
            Run(converter);
            byte[] png = File.ReadAllBytes(Path.Combine(dir, "out", "IMG_2_done.png"));
            // In a PNG, byte 24 is the IHDR bit depth: 8 signature bytes, plus 4 for the chunk
            // length, 4 for its type, and 4 each for width and height.
            Assert.Equal(16, png[24]);
            using (Bitmap result = new Bitmap(new MemoryStream(png)))
                Assert.Equal(new Size(64, 48), result.Size);

            // The stand-in refuses every key, so no registration allows taking the mark off.
            converter.ConversionType = EConvertType.Phm2Watermark;
            // The input is the JPEG written by the first run.
            converter.InputImages = new[] { output };
            Run(converter);
            Assert.Empty(converter.OutputImages);
        }

        [Fact]
        public void PseudoHdrConversionStoppedInItsFirstPhaseGivesTheRunButtonBackAndKeepsTheFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "converter-stop-test");
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
            string output = Path.Combine(dir, "out");
            Directory.CreateDirectory(output);
            // A file already in the destination; the assertion at the end requires that stopping
            // leaves it as the folder's only file.
            File.WriteAllText(Path.Combine(output, "notes.txt"), "kept");
            // A raw file of the list that does not convert: the first phase writes nothing.
            File.WriteAllText(Path.Combine(dir, "IMG_3.dng"), "no sensor data");

            using (new SettingsKeeper(@"Software\Quarevel"))
            {
                ConversionForm form = new ConversionForm();
                form.Show();
                form.SourcePath = dir;
                ((CheckBox)UserActions.Find(form, "chkPseudoHdr")).Checked = true;
                ((RadioButton)UserActions.Find(form, "rbnCustomLocation")).Checked = true;
                form.DestinationPath = output;
                ((Button)UserActions.Find(form, "btnRun")).PerformClick();
                ((Button)UserActions.Find(form, "btnStop")).PerformClick();
                // Stop is clicked straight after Run, so this waits for the form to finish
                // stopping and show Run again.
                UserActions.Until(() => UserActions.Find(form, "btnRun").Visible);
                Assert.Equal(new[] { Path.Combine(output, "notes.txt") }, Directory.GetFiles(output));
                form.Close();
            }
        }

        private static void Run(Converter converter)
        {
            using (ManualResetEvent finished = new ManualResetEvent(false))
            {
                // Each call subscribes its own handler and removes it before the event is
                // disposed, so a later batch never signals a disposed event.
                QuarevelEvents.BatchFinishedHandler done = cancelled => finished.Set();
                converter.BatchFinished += done;
                converter.StartBatch();
                // A batch that has not finished within 60 seconds fails the test instead of
                // hanging it.
                Assert.True(finished.WaitOne(60000));
                converter.BatchFinished -= done;
            }
        }
    }
}
