/*
 * Writes a JPEG whose embedded XMP holds Details Enhancer settings, then opens it in the main
 * window and checks two windows from the main menu. The image info window must show the width,
 * plus the exposure, aperture and ISO carried over from the source photo. The embedded settings
 * window must name the method and list the changed values, each with its own number of decimals.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AldeFen;
using AldeFen.Processing.Settings;
using Quarevel;
using Quarevel.Forms;
using Quarevel.Forms.Utils;
using Quarevel.Misc;
using Xunit;

namespace QuarevelPro.Tests
{
    [Collection("MainWindow")]
    public class ImageInfoWindowTests
    {
        [Fact]
        public void InfoWindowShowsTheExposureAndEmbeddedSettingsWindowTheMethodAndValuesOfAToneMappedPhoto()
        {
            // A photo shot at 1/100 s, f/8, ISO 100, tone mapped with Details Enhancer and saved
            // with its settings, as the tone-mapping screen does.
            string file = Path.Combine(Path.GetTempPath(), "info-window-test.jpg");
            var settings = new ToneMappingSettings(EToneMappingMethod.DetailsEnhancer);
            // Defaults come first, so every parameter other than the three set below keeps its
            // default value.
            settings.SetDefault();
            settings["Strength"] = 55f;
            settings["GlobalSaturation"] = 80f;
            settings["WhitePoint"] = 0.5f;
            using (var photo = new PhotoImage(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "exposure.jpg")))
            {
                // The method and the full parameter array go into the photo's XMP, so they travel
                // with the saved JPEG.
                QuarevelLib.InsertXmpData((int)settings.Method, settings.GetParams(), photo);
                photo.FileName = file;
                Assert.True(photo.SaveAsJpeg(90));
            }

            MainForm main = Program.CreateMainForm(new string[0]);
            main.Show();
            main.OpenImages(new[] { file });
            UserActions.ClickMenu(main, LocalText.TextMainMenuImageInfo);
            ImageInfoForm info = UserActions.Window<ImageInfoForm>();
            Assert.Equal("32", UserActions.Find(info, "lblWidth").Text);
            Assert.Equal("1/100 sec.", UserActions.Find(info, "lblExposure").Text);
            Assert.Equal("f/8", UserActions.Find(info, "lblAperture").Text);
            Assert.Equal("100", UserActions.Find(info, "lblIso").Text);

            UserActions.ClickMenu(main, LocalText.TextMainMenuEmbeddedSettings);
            EmbeddedSettingsForm embedded = UserActions.Window<EmbeddedSettingsForm>();
            Assert.Equal(LocalText.TextEmbeddedSettingsMethodNameDE, UserActions.Find(embedded, "lblMethodName").Text);
            // Each setting is shown as a name label and a value label on one row. Grouping by Top
            // and joining left to right with a space rebuilds rows such as "Strength: 55.0". The
            // method labels are left out.
            string[] rows = embedded.Controls.OfType<Label>().Where(l => l.Name != "lblMethod" && l.Name != "lblMethodName")
                .GroupBy(l => l.Top).Select(row => string.Join(" ", row.OrderBy(l => l.Left).Select(l => l.Text))).ToArray();
            Assert.Contains("Strength: 55.0", rows);
            // White point is shown with three decimals; strength and saturation with one.
            Assert.Contains("White point: 0.500", rows);
            Assert.Contains("Color saturation: 80.0", rows);
            main.Close();
            File.Delete(file);
        }
    }
}
