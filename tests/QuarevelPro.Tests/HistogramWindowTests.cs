/*
 * Opens images in the main window and reads the figures shown by three histogram windows reached
 * from the main menu. Two uniform grey JPEGs and a hand-built RGBE image with two brightness
 * levels give known answers. The HDR histogram must report seven stops of dynamic range, and the
 * 8-bit histogram a mean and median of 60 for the dark image. The comparison window must report
 * 200 for the bright image once it is chosen in its list. Each window is found through UserActions
 * after its menu click.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using AldeFen;
using Quarevel;
using Quarevel.Forms;
using Quarevel.Forms.Utils.Histograms;
using Quarevel.Misc;
using Xunit;

namespace QuarevelPro.Tests
{
    [Collection("MainWindow")]
    public unsafe class HistogramWindowTests
    {
        [Fact]
        public void HistogramWindowsOfTheViewMenuShowTheLevelsAndDynamicRangeOfTheImages()
        {
            string dir = Path.Combine(Path.GetTempPath(), "histogram-window-test");
            Directory.CreateDirectory(dir);
            // A uniform fill puts mean and median at the fill level, and the assertions below
            // expect that level exactly.
            string dark = Grey(dir, "dark.jpg", 60), bright = Grey(dir, "bright.jpg", 200);
            // Half the pixels at 1/128, half at 1: seven stops apart, in RGBE.
            var hdr = new PhotoImage(16, 16, 3, 32, EImageFormatType.EHDR, EPhotoImageType.EHDRImage);
            // RGBE takes four bytes per pixel with no padding.
            hdr.ImageBuffer = MemoryManager.AllocMem(16 * 16 * 4);
            byte* p = (byte*)hdr.ImageBuffer.Address;
            for (int i = 0; i < 16 * 16; i++)
            {
                p[i * 4] = p[i * 4 + 1] = p[i * 4 + 2] = 128;
                // Exponent 122 gives 128/256 × 2^-6 = 1/128, and 129 gives 128/256 × 2 = 1. The
                // first 128 of the 256 pixels take the dark value, so the ratio is 128:1.
                p[i * 4 + 3] = (byte)(i < 128 ? 122 : 129);
            }
            hdr.FileName = Path.Combine(dir, "scene.hdr");
            Assert.True(hdr.Save(EImageFormatType.FileFormatHdr));

            MainForm main = Program.CreateMainForm(new string[0]);
            main.Show();
            // The bright image is opened now so that the comparison window can later list it among
            // the other images.
            main.OpenImages(new[] { bright, hdr.FileName });
            UserActions.ClickMenu(main, LocalText.TextMainMenuHdrHistogram);
            HdrHistogramForm hdrHistogram = UserActions.Window<HdrHistogramForm>();
            // The ':1' suffix is stripped, and any ratio from 100 to 160 around the exact 128 is
            // accepted.
            Assert.InRange(int.Parse(UserActions.Find(hdrHistogram, "lblValDR").Text.Replace(":1", "")), 100, 160);
            // log2(128) = 7 stops, shown with one decimal.
            Assert.Equal("7.0", UserActions.Find(hdrHistogram, "lblDREV").Text);

            // Opened last, the dark image is the current one that the next two windows measure.
            main.OpenImages(new[] { dark });
            UserActions.ClickMenu(main, LocalText.TextMainMenuHistogram);
            Histogram8BitsForm levels = UserActions.Window<Histogram8BitsForm>();
            Assert.Equal("60", UserActions.Find(levels, "lblMeanVal").Text);
            Assert.Equal("60", UserActions.Find(levels, "lblMedVal").Text);

            UserActions.ClickMenu(main, LocalText.TextMainMenuCompareHistograms);
            CompareHistogramsForm compare = UserActions.Window<CompareHistogramsForm>();
            Assert.Equal("60", UserActions.Find(compare, "lblMeanVal").Text);
            var others = (ZaltaNix.KComboBox)UserActions.Find(compare, "cbxCompareFileName");
            // Picks the list entry whose text contains "bright"; Single fails if no entry or
            // several entries match.
            others.SelectedIndex = Enumerable.Range(0, others.Items.Count).Single(i => others.Items[i].ToString().Contains("bright"));
            ((ZaltaNix.KButton)UserActions.Find(compare, "btnShow")).PerformClick();
            Assert.Equal("200", UserActions.Find(compare, "lblMeanCompVal").Text);
            Assert.Equal("200", UserActions.Find(compare, "lblMedCompVal").Text);
            main.Close();
        }

        private static string Grey(string dir, string name, int level)
        {
            string file = Path.Combine(dir, name);
            using (var bitmap = new Bitmap(24, 16))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                    g.Clear(Color.FromArgb(level, level, level));
                bitmap.Save(file, ImageFormat.Jpeg);
            }
            return file;
        }
    }
}
