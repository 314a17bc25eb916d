/*
 * Holds a blending check and two helpers that the other tests share. The check feeds an Average
 * Blender a prepared stack of three RGB frames straight from memory, with loading and alignment
 * skipped, and expects the output in BGR order. GradientHdr builds a synthetic RGBE image. Run
 * starts any IProcess, blocks until its completion callback reports a state, and returns that
 * state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using AldeFen;
using AldeFen.Processing;
using AldeFen.Processing.Batch;
using AldeFen.Processing.Settings;
using Quarevel.Misc;
using Xunit;

namespace QuarevelPro.Tests
{
    public unsafe class ProcessingTests
    {
        private const int W = 64, H = 48;

        [Fact]
        public void FusedExposuresOfTheRgbStackComeOutInThePhotosBgrOrder()
        {
            // Three frames of W×H pixels at three bytes each, stored one frame after another.
            PBuffer stack = MemoryManager.AllocMem(3L * W * H * 3);
            for (int k = 0; k < 3; k++)
                for (int i = 0; i < W * H; i++)
                {
                    long at = ((long)k * W * H + i) * 3;
                    stack.SetByte(at, (byte)(60 + 60 * k));
                    stack.SetByte(at + 1, (byte)(30 + 30 * k));
                    // Across the frames, byte 0 is 60, 120 and 180, byte 1 is 30, 60 and 90, and
                    // byte 2 is always 10, so the average is 120, 60, 10 in RGB order.
                    stack.SetByte(at + 2, 10);
                }
            Blender blender = new Blender(EBlendingType.Average);
            blender.InputPhotos = new[] { new PhotoImage(W, H, 3, 8), new PhotoImage(W, H, 3, 8), new PhotoImage(W, H, 3, 8) };
            blender.LoadImagesRequired = false;
            blender.AlignImages = false;
            blender.CheckIntegrity();
            blender.InputPhotosBuffer = stack;
            blender.IsPreview = true;
            blender.ExecuteProcess();
            byte* q = (byte*)blender.OutputPhoto.ImageBuffer.Address;
            // In BGR the average becomes 10, 60, 120, so the bytes must rise from first to third;
            // output left in RGB order would make them fall.
            Assert.True(q[2] > q[1] && q[1] > q[0]);
        }

        /// <summary>An HDR image of twelve stops from the left edge to the right one, in RGBE.</summary>
        internal static PhotoImage GradientHdr(int w, int h)
        {
            PhotoImage hdr = new PhotoImage(w, h, 3, 32, EImageFormatType.EHDR, EPhotoImageType.EHDRImage);
            hdr.ImageBuffer = MemoryManager.AllocMem(w * h * 4);
            byte* p = (byte*)hdr.ImageBuffer.Address;
            for (int i = 0; i < w * h; i++)
            {
                // Radiance depends only on the column, from 2^-6 at the left edge to just under
                // 2^6 at the right.
                double v = Math.Pow(2, 12.0 * (i % w) / w - 6);
                // Smallest e with v below 2^e. The tiny offset sends exact powers of two to the
                // next exponent (v=1 gives e=1), which keeps v/2^e below 1.
                int e = (int)Math.Ceiling(Math.Log(v, 2) + 1e-9);
                // The mantissa v/2^e lies in [0.5, 1) and is scaled to a byte for all three
                // channels, so the image is grey.
                p[i * 4] = p[i * 4 + 1] = p[i * 4 + 2] = (byte)(v / Math.Pow(2, e) * 255);
                // The exponent is stored with the RGBE bias of 128.
                p[i * 4 + 3] = (byte)(e + 128);
            }
            return hdr;
        }

        internal static EProcessDoneState Run(IProcess process)
        {
            // This default is returned only if the callback never assigns a state, and a missing
            // callback already fails the wait below.
            EProcessDoneState result = EProcessDoneState.Error;
            using (ManualResetEvent finished = new ManualResetEvent(false))
            {
                // The callback stores the state before signalling, so the value read after the
                // wait is the one reported, even if the callback runs on another thread.
                process.StartProcess((done, state) => { result = state; finished.Set(); });
                // Fails the test if the process has not finished within two minutes.
                Assert.True(finished.WaitOne(120000));
            }
            return result;
        }
    }
}
