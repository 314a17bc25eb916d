/*
 * Checks reading and writing image files through PhotoImage. A stored JPEG must open with its
 * size, its colours on either side and its EXIF exposure, aperture and ISO. A hand-filled RGBE
 * image saved as Radiance .hdr must reopen byte for byte. Test data comes from the Data folder
 * beside the test assembly. The temporary HDR file gets a unique name and is deleted even when an
 * assertion fails.
 */
using System;
using System.Drawing;
using System.IO;
using AldeFen;
using Quarevel.Misc;
using Xunit;

namespace QuarevelPro.Tests
{
    /// <summary>Opening, saving and marking images as the main window and its screens do.</summary>
    public unsafe class ImageFileTests
    {
        private static string DataFile(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", name);
        }

        [Fact]
        public void OpenedJpegKeepsItsSizePixelsAndExposure()
        {
            using (var photo = new PhotoImage(DataFile("exposure.jpg")))
            {
                Assert.Equal(32, photo.Width);
                Assert.Equal(24, photo.Height);
                Color left = photo.GetPixel(4, 12), right = photo.GetPixel(28, 12);
                // Loose thresholds leave room for JPEG artefacts: the left side must be strongly
                // red and the right side strongly blue.
                Assert.True(left.R > 200 && left.B < 60, left.ToString());
                Assert.True(right.B > 200 && right.R < 60, right.ToString());
                ExifInfo exif = photo.Info.ExifInfo;
                // An exposure of 0.01 s, compared to six decimal places.
                Assert.Equal(0.01, exif.Exposure, 6);
                Assert.Equal(8.0, exif.Aperture, 3);
                Assert.Equal(100, exif.ISO);
            }
        }

        [Fact]
        public void HdrSavedAsRadianceOpensAgainWithItsPixels()
        {
            const int w = 8, h = 4;
            // A GUID in the name keeps repeated or parallel runs from sharing one file.
            string file = Path.Combine(Path.GetTempPath(), "quarevel-test-" + Guid.NewGuid().ToString("N") + ".hdr");
            var hdr = new PhotoImage(w, h, 3, 32, EImageFormatType.EHDR, EPhotoImageType.EHDRImage);
            hdr.ImageBuffer = MemoryManager.AllocMem(w * h * 4);
            byte* p = (byte*)hdr.ImageBuffer.Address;
            for (int i = 0; i < w * h; i++)
            {
                p[i * 4] = (byte)(100 + i);
                p[i * 4 + 1] = 150;
                p[i * 4 + 2] = (byte)(200 - i);
                // Red and blue change with every pixel and the exponent cycles through 126..130,
                // so any misplaced byte or pixel shows up in the comparison.
                p[i * 4 + 3] = (byte)(126 + i % 5);
            }
            try
            {
                hdr.FileName = file;
                Assert.True(hdr.Save(EImageFormatType.FileFormatHdr));
                using (var reopened = new PhotoImage(file))
                {
                    Assert.Equal(32, reopened.BitsPerSample);
                    byte* q = (byte*)reopened.ImageBuffer.Address;
                    for (int i = 0; i < w * h * 4; i++)
                        Assert.Equal(p[i], q[i]);
                }
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
