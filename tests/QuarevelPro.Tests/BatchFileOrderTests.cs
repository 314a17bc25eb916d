/*
 * Checks that NaturalComparer orders file names by the value of their numbers, across upper and
 * lower case, so that 9 and 009b come before 10 and 100.
 */
using System.Collections;
using Quarevel.Utils;
using Xunit;

namespace QuarevelPro.Tests
{
    public class BatchFileOrderTests
    {
        [Fact]
        public void BracketFilesAreListedInTheOrderTheCameraNumberedThem()
        {
            ArrayList files = new ArrayList { "/p/img_10.jpg", "/p/IMG_9.jpg", "/p/IMG_100.jpg", "/p/img_009b.jpg" };
            files.Sort(new NaturalComparer());
            Assert.Equal(new object[] { "/p/IMG_9.jpg", "/p/img_009b.jpg", "/p/img_10.jpg", "/p/IMG_100.jpg" }, files.ToArray());
        }
    }
}
