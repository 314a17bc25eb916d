/*
 * Fixed colours for the program's panels and text, and the lists of file extensions by which each
 * image kind is recognised, so that a file's extension can be matched against one list. All are
 * static and read-only references, shared by the whole program.
 */
using System.Drawing;

namespace Quarevel.Misc
{
    /// <summary>
    /// Colours of the program's skin and the file extensions (lower case, without the dot) it reads by kind.
    /// </summary>
    public static class QuarevelConstants
    {
        /// <summary>
        /// The background greys run from near white (247) down to 45, and the foreground greys run
        /// from 33 up to pure white.
        /// </summary>
        public static readonly Color ColorBackLight = Color.FromArgb(247, 247, 247);
        public static readonly Color ColorBackPanelLight = Color.FromArgb(236, 236, 236);
        public static readonly Color ColorBackDark = Color.FromArgb(64, 64, 64);
        public static readonly Color ColorBackDarkList = Color.FromArgb(56, 56, 56);
        public static readonly Color ColorBackDarker = Color.FromArgb(45, 45, 45);

        public static readonly Color ColorForeDark = Color.FromArgb(33, 33, 33);
        public static readonly Color ColorForeDarkDisabled = Color.FromArgb(128, 128, 128);
        public static readonly Color ColorForeLight = Color.FromArgb(255, 255, 255);
        public static readonly Color ColorForeLight2 = Color.FromArgb(220, 220, 220);
        public static readonly Color ColorForeLight3 = Color.FromArgb(200, 200, 200);
        public static readonly Color ColorForeLightActionButtons = Color.FromArgb(240, 240, 240);

        public const string JpegDefaultExtension = "jpg";

        /// <summary>
        /// Each list is compared with a file's extension, so a name must be lower case and written
        /// without its dot to match.
        /// </summary>
        public static readonly string[] JpegExtensions = { "jpg", "jpeg", "jpe" };
        /// <summary>The generic LDR format (FIF_LDR), which the engine also reads and writes as PNG.</summary>
        public static readonly string[] TiffExtensions = { "tif", "tiff", "png" };
        public static readonly string[] PsdExtensions = { "psd" };
        public static readonly string[] HdrExtensions = { "hdr" };
        public static readonly string[] ExrExtensions = { "exr" };
        /// <summary>
        /// The raw camera extensions are kept in alphabetical order.
        /// </summary>
        public static readonly string[] RawExtensions =
        {
            "3fr", "arw", "cr2", "cr3", "crw", "dcr", "dng", "erf", "kdc", "mef", "mos", "mrw",
            "nef", "nrw", "orf", "pef", "raf", "raw", "rw2", "sr2", "srf", "srw", "x3f"
        };
    }
}
