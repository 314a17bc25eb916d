/*
 * Tone maps a synthetic HDR gradient through SettingsAdjustmentController on an image window, then
 * checks the result and the undo history. The chosen method must become the mapper's method. Tone
 * mapping completes later, so the loop pumps messages until the window's photo is replaced or a
 * minute passes. The 16-bit result must brighten from left to right, and undo and redo must swap
 * between the same two PhotoImage objects.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using AldeFen;
using Quarevel;
using Quarevel.Forms;
using Quarevel.Forms.ToneMapping;
using Quarevel.Misc;
using Xunit;

namespace QuarevelPro.Tests
{
    [Collection("MainWindow")]
    public unsafe class ToneMappingScreenTests
    {
        private const int W = 96, H = 64;

        [Fact]
        public void ChosenMethodIsTheOneAppliedAndTheToneMappedStepUndoesToTheHdr()
        {
            MainForm main = Program.CreateMainForm(new string[0]);
            main.Show();
            PhotoImage hdr = ProcessingTests.GradientHdr(W, H);
            var window = new DisplayableImageForm(hdr, Path.Combine(Path.GetTempPath(), "scene.hdr"), main, false);
            window.Show();

            var controller = new SettingsAdjustmentController(window);
            controller.CurrentSettingsAdjustmentForm.SetMethod((int)EToneMappingMethod.ToneCompressor);
            Assert.Equal(EToneMappingMethod.ToneCompressor, controller.CurrentMapper.Method);
            controller.ApplyToneMapping();
            Stopwatch clock = Stopwatch.StartNew();
            // A reference comparison: while the window still holds the original object, the result
            // has not arrived.
            while (window.Photo == hdr && clock.Elapsed < TimeSpan.FromSeconds(60))
                Application.DoEvents();

            PhotoImage result = window.Photo;
            Assert.Equal(16, result.BitsPerSample);
            // Green samples at columns 10, 48 and 86 of row 40 must rise along with the gradient's
            // radiance.
            Assert.True(Pixel(result, 10, 40) < Pixel(result, 48, 40) && Pixel(result, 48, 40) < Pixel(result, 86, 40));
            window.Undo();
            Assert.Same(hdr, window.Photo);
            window.Redo();
            Assert.Same(result, window.Photo);
            window.IsModified = false;
            main.Close();
        }

        private static int Pixel(PhotoImage photo, int x, int y)
        {
            // Reads the 16-bit green sample of pixel x in row y.
            return ((ushort*)photo.ImageBuffer.Address)[(long)y * photo.RowStride + x * 3 + 1];
        }
    }
}
