/*
 * Keeps the merge options of each place that merges photos in its own subkey under Combination, so
 * that raw conversion, HDR generation and batch each remember their own choices. Each getter takes
 * a case name and reads one value with a default, and each setter writes it at once through the
 * shared helpers. The batch's named custom settings are kept as name-to-path values in the case's
 * CustomSettings subkey, and the files themselves go to a folder under the user's data path.
 */
using System.IO;

namespace Quarevel.Misc
{
    public static partial class RegistryAccess
    {
        /// <summary>
        /// The merge options (alignment, deghosting, noise, chromatic aberration, lens) kept for
        /// each place that merges photos, named by its case: "General" (raw conversion),
        /// "GenerateHDR" and "Batch"; and the batch's custom settings files.
        /// </summary>
        public static class CombinationSettings
        {
            private const string Section = "Combination";

            /// <summary>
            /// With "Batch", for example, this gives "Combination\Batch", stored at
            /// Software\Quarevel\QuarevelPro\Combination\Batch.
            /// </summary>
            private static string CaseSection(string caseName)
            {
                return Section + "\\" + caseName;
            }

            /// <summary>
            /// The stored names are spelled "Disclosure", so any renaming must keep those key
            /// strings unchanged.
            /// </summary>
            public static bool AlignmentSettingsDiclosure { get { return GetBool(Section, "AlignmentSettingsDisclosure", false); } set { SetBool(Section, "AlignmentSettingsDisclosure", value); } }
            public static bool RawConversionSettingsDiclosure { get { return GetBool(Section, "RawConversionSettingsDisclosure", false); } set { SetBool(Section, "RawConversionSettingsDisclosure", value); } }
            /// <summary>
            /// This alignment is one value shared by every case, unlike the per-case alignment
            /// values below.
            /// </summary>
            public static EAlignmentType BlendingAlignment { get { return GetEnum(Section, "BlendingAlignment", EAlignmentType.MatchFeatures); } set { SetEnum(Section, "BlendingAlignment", value); } }

            /// <summary>1 when the photos are aligned.</summary>
            public static int GetNeedAlignment(string caseName) { return GetInt(CaseSection(caseName), "NeedAlignment", 1); }
            public static void SetNeedAlignment(string caseName, int value) { SetInt(CaseSection(caseName), "NeedAlignment", value); }
            /// <summary>
            /// The base type is read back by GetAlignmentType only while perspective correction is
            /// off; while it is on, WarpImage is returned whatever base type is stored.
            /// </summary>
            public static void SetAlignmentBaseType(string caseName, EAlignmentType value) { SetEnum(CaseSection(caseName), "AlignmentBaseType", value); }

            /// <summary>The stored alignment, warping the images when perspective correction is on.</summary>
            public static EAlignmentType GetAlignmentType(string caseName) { return GetAlignmentPerspective(caseName) ? EAlignmentType.WarpImage : GetEnum(CaseSection(caseName), "AlignmentBaseType", EAlignmentType.MatchFeatures); }
            public static bool GetAlignmentPerspective(string caseName) { return GetBool(CaseSection(caseName), "AlignmentPerspective", false); }
            public static void SetAlignmentPerspective(string caseName, bool value) { SetBool(CaseSection(caseName), "AlignmentPerspective", value); }
            /// <summary>
            /// While nothing is stored, a maximum shift of 5 percent and preset 0 are used.
            /// </summary>
            public static int GetAlignmentMaxShiftPercent(string caseName) { return GetInt(CaseSection(caseName), "AlignmentMaxShiftPercent", 5); }
            public static void SetAlignmentMaxShiftPercent(string caseName, int value) { SetInt(CaseSection(caseName), "AlignmentMaxShiftPercent", value); }
            public static int GetAlignmentPreset(string caseName) { return GetInt(CaseSection(caseName), "AlignmentPreset", 0); }
            public static void SetAlignmentPreset(string caseName, int value) { SetInt(CaseSection(caseName), "AlignmentPreset", value); }

            /// <summary>0 when the aligned images are cropped to their common area.</summary>
            public static int GetNoCrop(string caseName) { return GetInt(CaseSection(caseName), "NoCrop", 0); }
            public static void SetNoCrop(string caseName, int value) { SetInt(CaseSection(caseName), "NoCrop", value); }
            public static bool GetCorrectCA(string caseName) { return GetBool(CaseSection(caseName), "CorrectCA", false); }
            public static void SetCorrectCA(string caseName, bool value) { SetBool(CaseSection(caseName), "CorrectCA", value); }
            public static bool GetDoLensCorrection(string caseName) { return GetBool(CaseSection(caseName), "DoLensCorrection", false); }
            public static void SetDoLensCorrection(string caseName, bool value) { SetBool(CaseSection(caseName), "DoLensCorrection", value); }
            public static bool GetReduceNoiseChecked(string caseName) { return GetBool(CaseSection(caseName), "ReduceNoiseChecked", false); }
            public static void SetReduceNoiseChecked(string caseName, bool value) { SetBool(CaseSection(caseName), "ReduceNoiseChecked", value); }

            /// <summary>The images noise reduction works on; -1 while none is stored.</summary>
            public static ENoiseReductionType GetReduceNoise(string caseName) { return GetEnum(CaseSection(caseName), "ReduceNoise", (ENoiseReductionType)(-1)); }
            public static void SetReduceNoise(string caseName, ENoiseReductionType value) { SetEnum(CaseSection(caseName), "ReduceNoise", value); }

            /// <summary>The noise reduction stored for one image format, else the case's.</summary>
            public static ENoiseReductionType GetReduceNoise(string caseName, EImageFormatType format) { return GetEnum(CaseSection(caseName), "ReduceNoise." + (int)format, GetReduceNoise(caseName)); }
            /// <summary>
            /// The key carries the format's number, so a format whose value is 2 is stored as
            /// "ReduceNoise.2". Reading it falls back first to the case's own value and then to -1.
            /// </summary>
            public static void SetReduceNoise(string caseName, EImageFormatType format, ENoiseReductionType value) { SetEnum(CaseSection(caseName), "ReduceNoise." + (int)format, value); }
            /// <summary>
            /// While nothing is stored, the strength is 100.
            /// </summary>
            public static int GetNoiseReductionStrength(string caseName) { return GetInt(CaseSection(caseName), "NoiseReductionStrength", 100); }
            public static void SetNoiseReductionStrength(string caseName, int value) { SetInt(CaseSection(caseName), "NoiseReductionStrength", value); }

            /// <summary>1 when ghosts are removed.</summary>
            public static int GetNeedGhostingReduction(string caseName) { return GetInt(CaseSection(caseName), "NeedGhostingReduction", 0); }
            public static void SetNeedGhostingReduction(string caseName, int value) { SetInt(CaseSection(caseName), "NeedGhostingReduction", value); }

            /// <summary>An EGhostingType number.</summary>
            public static int GetGhostingType(string caseName) { return GetInt(CaseSection(caseName), "GhostingType", (int)EGhostingType.Automatic); }
            public static void SetGhostingType(string caseName, int value) { SetInt(CaseSection(caseName), "GhostingType", value); }
            /// <summary>
            /// While nothing is stored, the base exposure is 0.
            /// </summary>
            public static int GetGhostingBaseExposure(string caseName) { return GetInt(CaseSection(caseName), "GhostingBaseExposure", 0); }
            public static void SetGhostingBaseExposure(string caseName, int value) { SetInt(CaseSection(caseName), "GhostingBaseExposure", value); }

            /// <summary>Strength of the ghost detection, 1 to 100.</summary>
            public static int GetGhostingDetection(string caseName) { return GetInt(CaseSection(caseName), "GhostingDetection", 50); }

            /// <summary>0: natural response curve; 1: G curve; 2: manual.</summary>
            public static int GetCurveType(string caseName) { return GetInt(CaseSection(caseName), "CurveType", 0); }
            public static void SetCurveType(string caseName, int value) { SetInt(CaseSection(caseName), "CurveType", value); }
            /// <summary>
            /// There is no setter here, so this value only changes when something else writes it;
            /// it is 0 while nothing is stored.
            /// </summary>
            public static int GetSelectionHdrTM(string caseName) { return GetInt(CaseSection(caseName), "SelectionHdrTM", 0); }

            /// <summary>The folder the batch's custom settings files are written to; it exists once read.</summary>
            public static string BatchStickySettingsDirectory
            {
                get
                {
                    // The folder lies under the user's application data path, not under any stored
                    // setting.
                    string path = Path.Combine(UserDataPath, "BatchSettings");
                    // Directory.CreateDirectory does nothing when the folder already exists, so
                    // every read makes sure it is there.
                    Directory.CreateDirectory(path);
                    return path;
                }
            }

            /// <summary>Names of the custom settings stored for the case, in the order they were added.</summary>
            public static string[] BatchStickySettingsNames(string caseName) { return GetValueNames(CaseSection(caseName) + "\\CustomSettings"); }
            /// <summary>
            /// A name that is not stored gives null; each value in the CustomSettings subkey maps a
            /// settings name to its file path.
            /// </summary>
            public static string GetSettingsPath(string caseName, string settingsName) { return GetString(CaseSection(caseName) + "\\CustomSettings", settingsName, null); }
            public static void SetSettingsPath(string caseName, string settingsName, string path) { SetString(CaseSection(caseName) + "\\CustomSettings", settingsName, path); }
            /// <summary>
            /// A name or subkey that is missing is not an error, and nothing is thrown.
            /// </summary>
            public static void RemoveCustomSettings(string caseName, string settingsName) { DeleteValue(CaseSection(caseName) + "\\CustomSettings", settingsName); }
        }
    }
}
