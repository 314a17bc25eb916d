using System.IO;
using AldeFen;
using Xunit;

namespace QuarevelPro.Tests
{
    public class GhostMaskTests
    {
        [Fact]
        public void RegionDrawnOnThePreviewIsReadBackAtFullSizeInTheMergesBitOrder()
        {
            string file = Path.Combine(Path.GetTempPath(), "ghost-region-test.pmdat");
            // A square from (2, 2) to (6, 6) on a 10 x 10 preview, taken from photo 1.
            Assert.True(InteropPM.write_ghost_mask(file, 10, 10, 1, new[] { 1 }, new[] { 4 }, new[] { 2, 2, 6, 2, 6, 6, 2, 6 }) > 0);

            int count;
            int[] photos;
            byte[][] masks;
            Assert.True(InteropWrapper.GetGhostMaskBitmaps(file, 20, 20, out count, out photos, out masks));
            File.Delete(file);

            Assert.Equal(new[] { 1 }, photos);
            // One bit a pixel, high bit first, as the merge's de-ghosting reads its masks.
            System.Func<int, int, bool> isSet = (x, y) => (masks[0][(y * 20 + x) >> 3] & (0x80 >> ((y * 20 + x) & 7))) != 0;
            Assert.True(isSet(5, 5));
            Assert.True(isSet(10, 8));
            Assert.False(isSet(2, 2));
            Assert.False(isSet(14, 8));
        }
    }
}
