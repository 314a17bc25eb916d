/*
 * Starts the main form with a photo path as its argument. It checks that the photo opens as the
 * single MDI child and is the current image, keeping its file name, its size and its red left
 * side. It also checks that the menus offer every main flow. Menu entries are gathered from one
 * level below each top menu and compared as sets.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Quarevel;
using Quarevel.Forms;
using Quarevel.Misc;
using Xunit;

namespace QuarevelPro.Tests
{
    [Collection("MainWindow")]
    public class StartTests
    {
        [Fact]
        public void PhotoGivenOnTheCommandLineOpensInAnImageWindowOfTheMainWindowWhoseMenuStartsEachFlow()
        {
            string photo = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "exposure.jpg");
            MainForm main = Program.CreateMainForm(new[] { photo });
            main.Show();
            // Pumps messages until a child window exists, since the photo given as an argument may
            // appear only after the form is shown.
            UserActions.Until(() => main.MdiChildren.Length > 0);

            Assert.True(main.IsMdiContainer);
            var window = Assert.IsType<DisplayableImageForm>(main.MdiChildren.Single());
            Assert.Same(window, main.CurrentDisplayedImage);
            Assert.Equal(photo, window.Photo.FileName);
            Assert.Equal(new System.Drawing.Size(32, 24), window.Photo.Size);
            Assert.True(window.Photo.GetPixel(4, 12).R > 200);

            // Only one level below each top menu is read; entries nested deeper are not collected.
            string[] entries = main.MainMenuStrip.Items.OfType<ToolStripMenuItem>()
                .SelectMany(m => m.DropDownItems.OfType<ToolStripMenuItem>()).Select(item => item.Text).ToArray();
            // A subset check: every listed entry must be present, and other entries are allowed.
            Assert.Subset(entries.ToHashSet(), new[]
            {
                LocalText.TextMainMenuOpen, LocalText.TextMainMenuGenerateHdr, LocalText.TextMainMenuToneMap, LocalText.TextMainMenuBlend,
                LocalText.TextMainMenuFinishingTouch, LocalText.TextMainMenuBatch, LocalText.TextMainMenuSingleFile,
                LocalText.TextMainMenuHdrHistogram, LocalText.TextMainMenuImageInfo, LocalText.TextMainMenuEmbeddedSettings,
                LocalText.TextMainMenuRawOptions, LocalText.TextMainMenuHelpContents, LocalText.TextMainMenuRegister,
            }.ToHashSet());
            main.Close();
        }
    }
}
