/*
 * Remembers the batch window's choices as named values under the Batch section of the settings
 * key, one property per value. Each getter reads the stored value through the shared helpers, or
 * returns its default while nothing is stored. Each setter writes to the registry at once, so
 * there is no separate save step. Numbers, flags and enums are stored as integers, floats as
 * invariant text, and strings as they are.
 */
using System;

namespace Quarevel.Misc
{
    public static partial class RegistryAccess
    {
        /// <summary>
        /// The choices of the batch window and its dialogs, kept from one batch run to the next.
        /// </summary>
        public static class BatchSettings
        {
            /// <summary>
            /// The section resolves to Software\Quarevel\QuarevelPro\Batch under the current user's
            /// hive.
            /// </summary>
            private const string Section = "Batch";

            /// <summary>
            /// Both folders default to the user's Pictures folder, and neither is created or
            /// checked for existence here.
            /// </summary>
            public static string SourcePath { get { return GetString(Section, "SourcePath", Environment.GetFolderPath(Environment.SpecialFolder.MyPictures)); } set { SetString(Section, "SourcePath", value); } }
            public static string DestinationPath { get { return GetString(Section, "DestinationPath", Environment.GetFolderPath(Environment.SpecialFolder.MyPictures)); } set { SetString(Section, "DestinationPath", value); } }
            public static bool UseDefaultOutputPath { get { return GetBool(Section, "UseDefaultOutputPath", true); } set { SetBool(Section, "UseDefaultOutputPath", value); } }
            public static bool SeparateOutputFolders { get { return GetBool(Section, "SeparateOutputFolders", false); } set { SetBool(Section, "SeparateOutputFolders", value); } }

            /// <summary>Images per set plus one; 1 stands for all images in one set.</summary>
            public static int FrameCount { get { return GetInt(Section, "FrameCount", 3); } set { SetInt(Section, "FrameCount", value); } }

            /// <summary>Bit 0: process subfolders; bit 1: subfolders grouped.</summary>
            public static int ProcessSubfolders { get { return GetInt(Section, "ProcessSubfolders", 0); } set { SetInt(Section, "ProcessSubfolders", value); } }
            /// <summary>
            /// The output formats are stored as plain numbers, 0 while nothing is stored; these
            /// properties give the numbers no meaning of their own.
            /// </summary>
            public static int OutputFormatLdr { get { return GetInt(Section, "OutputFormatLdr", 0); } set { SetInt(Section, "OutputFormatLdr", value); } }
            public static int OutputFormatHdr { get { return GetInt(Section, "OutputFormatHdr", 0); } set { SetInt(Section, "OutputFormatHdr", value); } }
            public static bool DoRemoveHdr { get { return GetBool(Section, "DoRemoveHdr", true); } set { SetBool(Section, "DoRemoveHdr", value); } }
            /// <summary>
            /// This is an integer rather than a flag, so it can hold any value that was stored; it
            /// is 0 by default.
            /// </summary>
            public static int DoSkipHdrProcessing { get { return GetInt(Section, "DoSkipHdrProcessing", 0); } set { SetInt(Section, "DoSkipHdrProcessing", value); } }
            /// <summary>
            /// This value is kept apart from the JPEG quality of single saves, which lives at the
            /// root key, so the two can differ.
            /// </summary>
            public static int JpegQuality { get { return GetInt(Section, "JpegQuality", 95); } set { SetInt(Section, "JpegQuality", value); } }
            public static string LastUsedPreset { get { return GetString(Section, "LastUsedPreset", string.Empty); } set { SetString(Section, "LastUsedPreset", value); } }
            public static bool CustomPresetUsedLastTime { get { return GetBool(Section, "CustomPresetUsedLastTime", false); } set { SetBool(Section, "CustomPresetUsedLastTime", value); } }
            /// <summary>
            /// The stored name is "LastUsedBatchPreview", so a change to the property name must
            /// leave that key string as it is to keep old values readable.
            /// </summary>
            public static bool LastUsedBacthPreview { get { return GetBool(Section, "LastUsedBatchPreview", false); } set { SetBool(Section, "LastUsedBatchPreview", value); } }
            public static bool ReduceCA { get { return GetBool(Section, "ReduceCA", false); } set { SetBool(Section, "ReduceCA", value); } }
            /// <summary>
            /// The value is stored under the key "ColorProfile" as the enum's integer; any number
            /// read back is cast to EColorProfile without a range check.
            /// </summary>
            public static EColorProfile DefaultBatchColorProfile { get { return GetEnum(Section, "ColorProfile", EColorProfile.profileSRGB); } set { SetEnum(Section, "ColorProfile", value); } }
            public static bool AutoLensCorrection { get { return GetBool(Section, "AutoLensCorrection", false); } set { SetBool(Section, "AutoLensCorrection", value); } }
            public static string GhostingMaskFile { get { return GetString(Section, "GhostingMaskFile", string.Empty); } set { SetString(Section, "GhostingMaskFile", value); } }

            /// <summary>1: sets found automatically; 2: a partial selection of each set.</summary>
            public static int AdvancedSelChoice { get { return GetInt(Section, "AdvancedSelChoice", 1); } set { SetInt(Section, "AdvancedSelChoice", value); } }
            /// <summary>
            /// These two values are the smallest and largest set sizes allowed, 3 and 9 while
            /// nothing is stored.
            /// </summary>
            public static int AutoBracketMin { get { return GetInt(Section, "AutoBracketMin", 3); } set { SetInt(Section, "AutoBracketMin", value); } }
            public static int AutoBracketMax { get { return GetInt(Section, "AutoBracketMax", 9); } set { SetInt(Section, "AutoBracketMax", value); } }
            public static bool AutoBracketAllowEven { get { return GetBool(Section, "AutoBracketAllowEven", false); } set { SetBool(Section, "AutoBracketAllowEven", value); } }

            /// <summary>Seconds allowed between two images of one set.</summary>
            public static float AutoBracketMaxTimeDiff { get { return GetFloat(Section, "AutoBracketMaxTimeDiff", 2f); } set { SetFloat(Section, "AutoBracketMaxTimeDiff", value); } }
            /// <summary>
            /// The default set size for a partial selection is 5, and the choice itself is kept as
            /// free text, empty while nothing is stored.
            /// </summary>
            public static int PartialSelFrameSize { get { return GetInt(Section, "PartialSelFrameSize", 5); } set { SetInt(Section, "PartialSelFrameSize", value); } }
            public static string PartialSelChoice { get { return GetString(Section, "PartialSelChoice", string.Empty); } set { SetString(Section, "PartialSelChoice", value); } }
            /// <summary>
            /// The naming type is stored as the enum's integer and defaults to naming a set after
            /// its first file.
            /// </summary>
            public static EBatchSetNamingType SetNamingType { get { return GetEnum(Section, "SetNamingType", EBatchSetNamingType.FirstFileName); } set { SetEnum(Section, "SetNamingType", value); } }
            public static bool StartWithSetNumber { get { return GetBool(Section, "StartWithSetNumber", false); } set { SetBool(Section, "StartWithSetNumber", value); } }
            public static bool UseShortenedVersion { get { return GetBool(Section, "UseShortenedVersion", false); } set { SetBool(Section, "UseShortenedVersion", value); } }
            public static bool ConcatenateDifferentiatingPart { get { return GetBool(Section, "ConcatenateDifferentiatingPart", true); } set { SetBool(Section, "ConcatenateDifferentiatingPart", value); } }
            public static bool ResizeOutput { get { return GetBool(Section, "ResizeOutput", false); } set { SetBool(Section, "ResizeOutput", value); } }
            /// <summary>
            /// While nothing is stored, the target size is 1920 by 1080 and is kept proportional.
            /// </summary>
            public static int ResizeOutputWidth { get { return GetInt(Section, "ResizeOutputWidth", 1920); } set { SetInt(Section, "ResizeOutputWidth", value); } }
            public static int ResizeOutputHeight { get { return GetInt(Section, "ResizeOutputHeight", 1080); } set { SetInt(Section, "ResizeOutputHeight", value); } }
            public static bool ResizeOutputProportionally { get { return GetBool(Section, "ResizeOutputProportionally", true); } set { SetBool(Section, "ResizeOutputProportionally", value); } }
        }
    }
}
