/*
 * Builds bracketed JPEG test photos and drives them through the HDR merge and the source chooser.
 * The merge test writes three shots of one synthetic scene at EV -2, 0 and +2 and merges them. It
 * then checks that each sampled merged value lies between the shots' own linearised, EV-scaled
 * values, that the result survives an OpenEXR round trip, and that selective deghosting fails. The
 * chooser test unchecks one photo and checks which photos come back and in what order.
 */
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AldeFen;
using AldeFen.Processing;
using Quarevel.Forms;
using Quarevel.Misc;
using ZaltaNix;
using Xunit;

namespace QuarevelPro.Tests
{
    public unsafe class HdrGenerationTests
    {
        private const int W = 64, H = 32;
        private static readonly float[] Evs = { -2f, 0f, 2f };

        [Fact]
        public void MergedRadianceLiesBetweenTheExposuresScaledByTheirEvAndSurvivesOpenExr()
        {
            string dir = Path.Combine(Path.GetTempPath(), "hdr-generation-test");
            Directory.CreateDirectory(dir);
            string[] files = new string[Evs.Length];
            Bitmap[] shots = new Bitmap[Evs.Length];
            for (int k = 0; k < files.Length; k++)
            {
                // One scene in linear light, from 1/64 to 1, shot one stop apart per EV.
                files[k] = Path.Combine(dir, "IMG_" + k + ".jpg");
                using (Bitmap bitmap = new Bitmap(W, H))
                {
                    for (int y = 0; y < H; y++)
                        for (int x = 0; x < W; x++)
                        {
                            // Brightness doubles every W/6 columns: at x=0 and EV -2 the scene is
                            // 2^-6·2^-2 = 1/256. At x=63 and EV 0 it is about 2^-0.09.
                            double scene = Math.Pow(2, 6.0 * x / W - 6) * Math.Pow(2, Evs[k]);
                            // Values past full white clip to 255, so the bright shot saturates on
                            // the right.
                            int v = (int)Math.Round(255 * Math.Min(1, Srgb(scene)));
                            bitmap.SetPixel(x, y, Color.FromArgb(v, v, (int)(v * 0.8)));
                        }
                    bitmap.Save(files[k], ImageFormat.Jpeg);
                }
                // The shots are reread from the JPEGs, so the comparison sees the same compressed
                // pixels as the merge does.
                shots[k] = new Bitmap(files[k]);
            }

            // As the program does for photos without exposure data: they are loaded for
            // EntryEVForm, which writes the EVs in thousandths in place of exposure times.
            HdrGenerator generator = new HdrGenerator();
            generator.LoadInputPhotos(files);
            ImageLoader loader = new ImageLoader();
            loader.InputPhotos = generator.InputPhotos;
            Assert.Equal(EProcessDoneState.Success, ProcessingTests.Run(loader));
            for (int k = 0; k < files.Length; k++)
            {
                generator.InputPhotos[k].RemoveBuffer();
                generator.InputPhotos[k].ExifBuffer = new int[60];
                generator.InputPhotos[k].ExifBuffer[4] = (int)(Evs[k] * 1000);
            }
            generator.CheckIntegrity();
            // With alignment and deghosting off, the merge combines the identical frames pixel for
            // pixel.
            generator.AlignImages = false;
            generator.GhostingType = EGhostingType.None;
            Assert.Equal(EProcessDoneState.Success, ProcessingTests.Run(generator));
            PhotoImage hdr = generator.OutputPhoto;
            Assert.Equal(32, hdr.BitsPerSample);

            // Eleven columns, x = 2, 8, …, 62, spread across the whole ramp.
            for (int x = 2; x < W; x += 6)
            {
                float merged = Radiance(hdr, x, H / 2);
                float low = float.MaxValue, high = 0f;
                for (int k = 0; k < shots.Length; k++)
                {
                    int v = shots[k].GetPixel(x, H / 2).G;
                    // Near-black and near-white values have lost the scene, so they give no bound.
                    if (v < 3 || v > 250)
                        continue;
                    // This undoes sRGB and divides by 2^EV. A linear 0.5 in the EV +2 shot stands
                    // for a radiance of 0.125.
                    float scaled = (float)(Linear(v / 255.0) / Math.Pow(2, Evs[k]));
                    low = Math.Min(low, scaled);
                    high = Math.Max(high, scaled);
                }
                // The 1% margin leaves room for the 8-bit shared-exponent rounding that Radiance
                // reads back.
                Assert.InRange(merged, low * 0.99f, high * 1.01f);
            }

            hdr.FileName = Path.Combine(dir, "merged.exr");
            Assert.True(hdr.Save(EImageFormatType.FileFormatExr));
            PhotoImage reopened = new PhotoImage(hdr.FileName);
            Assert.Equal(new Size(W, H), reopened.Size);
            // The pixel must come back exactly, so the EXR save and load must not alter stored
            // values.
            Assert.Equal(Radiance(hdr, 40, 5), Radiance(reopened, 40, 5));

            // Selective deghosting with no region drawn fails, and the run says so.
            generator.GhostingType = EGhostingType.Selective;
            Assert.Equal(EProcessDoneState.Error, ProcessingTests.Run(generator));
            foreach (Bitmap shot in shots)
                shot.Dispose();
        }

        [Fact]
        public void PhotosUncheckedInTheChooserStayOutAndTheOthersComeInExposureOrderWithTheirOwnEv()
        {
            string dir = Path.Combine(Path.GetTempPath(), "hdr-chooser-test");
            Directory.CreateDirectory(dir);
            // Listed as mid, dark, bright: the guessed order, brightest first, is 2, 0, 1.
            string[] names = { "mid", "dark", "bright" };
            int[] levels = { 110, 40, 220 };
            string[] files = new string[names.Length];
            for (int k = 0; k < files.Length; k++)
            {
                files[k] = Path.Combine(dir, names[k] + ".jpg");
                using (Bitmap bitmap = new Bitmap(W, H))
                {
                    using (Graphics graphics = Graphics.FromImage(bitmap))
                        graphics.Clear(Color.FromArgb(levels[k], levels[k], levels[k]));
                    bitmap.Save(files[k], ImageFormat.Jpeg);
                }
            }

            using (SourceChooserForm chooser = new SourceChooserForm(null, files, true))
            {
                chooser.Show();
                PhotosListView list = UserActions.All(chooser).OfType<PhotosListView>().Single();
                DataView rows = (DataView)UserActions.All(list).OfType<DataGrid>().Single().DataSource;
                // Row 2 is the dark photo, because the expected result below lists only bright
                // then mid.
                rows[2].Row["Checkbox"] = false;
                Assert.Equal(2, list.SelectedPhotos.Count);
                UserActions.All(chooser).OfType<Button>().Single(b => b.Text == LocalText.TextContinueButtonText).PerformClick();
                PhotoImage[] chosen = chooser.FinalSourcePhotos;
                Assert.Equal(new[] { files[2], files[0] }, chosen.Select(photo => photo.FileName));
                // The value at index 4 is larger for the brighter photo, so the photos come back
                // ordered from high to low.
                Assert.True(chosen[0].ExifBuffer[4] > chosen[1].ExifBuffer[4]);
            }
        }

        private static double Srgb(double linear)
        {
            // This is the sRGB encoding curve. The threshold 0.0031308·12.92 ≈ 0.04045 meets the
            // decoding threshold used in Linear.
            return linear <= 0.0031308 ? linear * 12.92 : 1.055 * Math.Pow(linear, 1 / 2.4) - 0.055;
        }

        private static double Linear(double encoded)
        {
            return encoded <= 0.04045 ? encoded / 12.92 : Math.Pow((encoded + 0.055) / 1.055, 2.4);
        }

        private static float Radiance(PhotoImage hdr, int x, int y)
        {
            // Each pixel is four bytes, and the offset is computed in long. Byte 1 is the green
            // mantissa and byte 3 is the shared exponent.
            byte* p = (byte*)hdr.ImageBuffer.Address + ((long)y * hdr.Width + x) * 4;
            // A zero exponent means black. Otherwise the value is (m+0.5)·2^(e-136), so m=128 and
            // e=129 give 128.5/128 ≈ 1.004.
            return p[3] == 0 ? 0f : (p[1] + 0.5f) * (float)Math.Pow(2, p[3] - 136);
        }
    }
}
