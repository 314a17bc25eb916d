/*
 * Runs the batch path end to end on the Brackets test data. BracketedSetFinder groups the photos
 * into sets, and BatchProcessor writes one output per set and preset, named from the set's numbers
 * and the preset name. A second run writes adjusted exposures when BlendHSAdjust is set. The other
 * tests check that MultiBracketController keeps every photo when the last set is short, and that
 * NamingOptionsForm keeps the previous width when the width box holds no number.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AldeFen;
using AldeFen.Processing;
using AldeFen.Processing.Batch;
using AldeFen.Processing.Settings;
using Quarevel.Forms.Batch;
using Quarevel.Misc;
using Xunit;

namespace QuarevelPro.Tests
{
    public class BatchRunTests
    {
        [Fact]
        public void FolderOfTwoBracketedSetsAndASinglePhotoGivesOneFilePerSetAndSetting()
        {
            // Two scenes shot at -2/0/+2 EV five minutes apart, then a photo without a capture time.
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Brackets");
            string output = Path.Combine(Path.GetTempPath(), "batch-run-test");
            if (Directory.Exists(output))
                Directory.Delete(output, true);

            // As the batch window finds the sets of a folder and hands them to the processor.
            FileInfo[] files = new DirectoryInfo(dir).GetFiles().OrderBy(f => f.Name).ToArray();
            // Only the two timed sets of three are expected; the photo without a capture time
            // belongs to neither.
            PhotoImage[][] sets = new BracketedSetFinder(2, 2, 3, 9, false).GetSets(files);
            Assert.Equal(new[] { 3, 3 }, sets.Select(s => s.Length));

            BatchProcessor batch = new BatchProcessor();
            // InputImages is the flat list of every set's files, and NumberOfImagesInSet says how
            // many of them each set takes, in order, here 3 and 3.
            batch.InputImages = sets.SelectMany(s => s).Select(p => p.FileName).ToArray();
            batch.NumberOfImagesInSet = sets.Select(s => s.Length).ToArray();
            batch.HdrGenerationSettings = new HdrSettings();
            // The slash in Fusion/Realistic comes out as an underscore in the file name, while the
            // spaces of the custom name are kept.
            batch.InputPresets = new List<CustomSettings>
            {
                new CustomSettings { Name = "Fusion/Realistic", Type = CustomSettings.SettingsType.Preset, Settings = new BlendingSettings(EBlendingType.Realistic) },
                new CustomSettings { Name = "Details Enhancer Custom 01", Type = CustomSettings.SettingsType.Custom, Settings = new ToneMappingSettings(EToneMappingMethod.DetailsEnhancer) },
            };
            // With DeleteHdr set, the output folder is expected to hold only the four images
            // listed below.
            batch.DeleteHdr = true;
            batch.OutputPath = output;
            Assert.Equal(EProcessDoneState.Success, ProcessingTests.Run(batch));
            // Two sets times two presets give four files. The ordinal sort puts the Details name
            // before the Fusion name within each set.
            Assert.Equal(new[]
            {
                "IMG_1_2_3_Details Enhancer Custom 01.jpg", "IMG_1_2_3_Fusion_Realistic.jpg",
                "IMG_4_5_6_Details Enhancer Custom 01.jpg", "IMG_4_5_6_Fusion_Realistic.jpg",
            }, Directory.GetFiles(output).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
            foreach (string file in Directory.GetFiles(output))
                using (Bitmap image = new Bitmap(file))
                    Assert.Equal(new Size(32, 24), image.Size);

            // The exposures of each set, adjusted for the blending window, written beside the sets.
            batch.BlendHSAdjust = true;
            // This second run reuses the same processor. With no naming and TIFF output, the
            // adjusted exposures are expected under per-set names, Set02Adjust.tif being the one
            // for the second set.
            batch.NamingType = BatchProcessor.ENamingType.None;
            batch.LdrSaveType = EImageFormatType.Tiff;
            // The trailing separator is needed because the check below joins OutputPath and the
            // file name by plain concatenation.
            batch.OutputPath = output + Path.DirectorySeparatorChar;
            Assert.Equal(EProcessDoneState.Success, ProcessingTests.Run(batch));
            using (Bitmap adjusted = new Bitmap(batch.OutputPath + "Set02Adjust.tif"))
                Assert.Equal(new Size(32, 24), adjusted.Size);
        }

        [Fact]
        public void UnevenLastSetOfTheBatchPreviewKeepsEveryPhoto()
        {
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Brackets");
            string[] names = Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal).ToArray();
            // Seven photos grouped by three as the batch preview does: the last set is one photo.
            MultiBracketController sets3 = new MultiBracketController(names, new MultiBracketController.BatchProcessingOptions { NumberOfImagesPerSet = 3 });
            // AllPhotoFileNames must return all seven names in order, including the lone photo of
            // the short last set.
            Assert.Equal(names, sets3.AllPhotoFileNames);
        }

        [Fact]
        public void NamingOptionsClosedWithAWidthThatIsNoNumberKeepTheLastWidthAndSaveTheHeight()
        {
            using (new SettingsKeeper(@"Software\Quarevel"))
            {
                RegistryAccess.BatchSettings.ResizeOutputWidth = 1600;
                RegistryAccess.BatchSettings.ResizeOutputHeight = 1000;
                NamingOptionsForm form = new NamingOptionsForm();
                form.Show();
                ((TextBox)UserActions.Find(form, "txtWidth")).Text = "16OO";
                ((TextBox)UserActions.Find(form, "txtHeight")).Text = "900";
                // Closing saves the boxes. 16OO is written with letter O's and is no number, so
                // the width must stay at 1600, while the valid height 900 is stored.
                form.Close();
                Assert.Equal(1600, RegistryAccess.BatchSettings.ResizeOutputWidth);
                Assert.Equal(900, RegistryAccess.BatchSettings.ResizeOutputHeight);
            }
        }
    }
}
