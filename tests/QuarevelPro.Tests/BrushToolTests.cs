/*
 * Drives the real main window through UserActions. The test opens a gradient HDR, starts tone
 * mapping, and in BrushToolForm paints a brush stroke set to brightness +3 and a lasso selection
 * set to brightness -3. It then confirms and compares pixels of the result inside and outside the
 * two regions. Mouse input reaches the preview by invoking Control's protected mouse handlers
 * through reflection, at points given as fractions of the photo's size.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AldeFen;
using Quarevel;
using Quarevel.Forms;
using Quarevel.Forms.ToneMapping;
using Quarevel.Misc;
using Xunit;
using ZaltaNix;
using ZaltaNix.ToneMapping;

namespace QuarevelPro.Tests
{
    /// <summary>
    /// xUnit does not run tests of one collection in parallel, which keeps this window-driving test
    /// apart from others in the same collection.
    /// </summary>
    [Collection("MainWindow")]
    public unsafe class BrushToolTests
    {
        private const int W = 96, H = 64;

        [Fact]
        public void BrushStrokeBrightensAndLassoDarkensOnlyTheirRegionsOfTheToneMappedImage()
        {
            using (new SettingsKeeper(@"Software\Quarevel"))
            {
                MainForm main = Program.CreateMainForm(new string[0]);
                main.Show();
                PhotoImage hdr = ProcessingTests.GradientHdr(W, H);
                var window = new DisplayableImageForm(hdr, Path.Combine(Path.GetTempPath(), "scene.hdr"), main, false);
                window.Show();
                UserActions.ClickMenu(main, LocalText.TextMainMenuToneMap);
                PreviewForm preview = UserActions.Window<PreviewForm>();
                IButtonControl ok = UserActions.All(preview).OfType<KButton>().Single(b => b.Text == LocalText.TextTxtOK);
                UserActions.Until(() => ((Control)ok).Enabled);

                // The colour brush: a stroke across the top left, brightness +3 for it.
                Control[] screen = Application.OpenForms.Cast<Form>().SelectMany(UserActions.All).ToArray();
                ColorSettingsControl colour = screen.OfType<ColorSettingsControl>().Single();
                UserActions.All(colour).OfType<KButton>().Single(b => b.Text == "Brush").PerformClick();
                BrushToolForm brush = UserActions.Window<BrushToolForm>();
                ((PanelSwitcher)UserActions.Find(brush, "tbcTabSelectionTool")).SelectedIndex = 0;
                ((KSlider)UserActions.Find(brush, "sldBrushSize")).SetValue(8);
                // The stroke runs from 10% to 40% of the width at 25% of the height, that is from
                // x 9 to x 38 on row 16 of the 96 by 64 photo, with a brush size of 8.
                Control display = preview.DisplayImage;
                Mouse(display, "OnMouseDown", 0.1, 0.25);
                Mouse(display, "OnMouseMove", 0.25, 0.25);
                Mouse(display, "OnMouseMove", 0.4, 0.25);
                Mouse(display, "OnMouseUp", 0.4, 0.25);
                KSlider brightness = UserActions.All(colour).OfType<KSlider>().Single(s => s.Text == "Brightness");
                brightness.SetValue(3);

                // A new selection drawn with the freehand lasso around the bottom right, brightness -3.
                ((IButtonControl)UserActions.Find(brush, "btnNewSelection")).PerformClick();
                ((PanelSwitcher)UserActions.Find(brush, "tbcTabSelectionTool")).SelectedIndex = 1;
                ((ComboBox)UserActions.Find(brush, "cbxLassoMode")).SelectedIndex = LassoArgs.ModeFreehand;
                // The lasso spans x 57 to 86 and y 35 to 57; 0.6 times 96 gives 57.6, truncated to
                // 57.
                Mouse(display, "OnMouseDown", 0.6, 0.55);
                Mouse(display, "OnMouseMove", 0.9, 0.55);
                Mouse(display, "OnMouseMove", 0.9, 0.9);
                Mouse(display, "OnMouseMove", 0.6, 0.9);
                Mouse(display, "OnMouseUp", 0.6, 0.9);
                brightness.SetValue(-3);
                brush.Close();

                ok.PerformClick();
                // The loop waits until the window holds a photo other than the source HDR, which
                // is taken as the tone-mapped result.
                UserActions.Until(() => window.Photo != hdr, 60);
                PhotoImage result = window.Photo;
                Assert.Equal(new Size(W, H), result.Size);
                // Each column of the scene is even: a pixel of a selection against one of its
                // column outside both (away from the unregistered copy's mark).
                Assert.True(Pixel(result, 30, 16) > Pixel(result, 30, 28) + 5, Pixel(result, 30, 16) + " " + Pixel(result, 30, 28));
                // The point (66, 50) lies inside the lasso box and must be darker than (66, 24),
                // which is above it and outside both regions.
                Assert.True(Pixel(result, 66, 50) < Pixel(result, 66, 24) - 5, Pixel(result, 66, 50) + " " + Pixel(result, 66, 24));
                // Points away from both regions must match exactly. Column 48 lies between the
                // stroke's end near x 38 and the lasso's start at x 57.
                Assert.Equal(Pixel(result, 48, 5), Pixel(result, 48, 26));
                // Column 12 is checked below the stroke's row and to the left of the lasso.
                Assert.Equal(Pixel(result, 12, 30), Pixel(result, 12, 60));
                // Column 88 lies just right of the lasso's x 86, and its rows 12 and 26 are above
                // the lasso's top at y 35.
                Assert.Equal(Pixel(result, 88, 12), Pixel(result, 88, 26));
                window.IsModified = false;
                main.Close();
            }
        }

        /// <summary>The user's mouse on the preview, at a fraction of the shown photo's width and height.</summary>
        private static void Mouse(Control display, string what, double x, double y)
        {
            var control = (DisplayableImageControl)display;
            // The fractions scale the photo's pixel size, and PixelRectToScreen maps that point,
            // passed as an empty rectangle, to the position given to the event.
            Point at = control.PixelRectToScreen(new Rectangle((int)(x * control.Photo.Width), (int)(y * control.Photo.Height), 0, 0)).Location;
            // OnMouseDown and the related handlers are protected members of Control, so they are
            // found with NonPublic binding and invoked as a left-button event with one click.
            typeof(Control).GetMethod(what, BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(display, new object[] { new MouseEventArgs(MouseButtons.Left, 1, at.X, at.Y, 0) });
        }

        private static int Pixel(PhotoImage photo, int x, int y)
        {
            // Reads green, the middle of three samples. 16-bit samples are shifted right by 8 so
            // both depths compare on a 0-255 scale. RowStride counts samples here, since it
            // indexes a typed pointer.
            return photo.BitsPerSample == 16
                ? ((ushort*)photo.ImageBuffer.Address)[(long)y * photo.RowStride + x * 3 + 1] >> 8
                : ((byte*)photo.ImageBuffer.Address)[(long)y * photo.RowStride + x * 3 + 1];
        }
    }
}
