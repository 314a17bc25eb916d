/*
 * Reads and writes the program's settings as named registry values under the current user's hive.
 * Every value goes through GetValue and SetValue, which open the key for one access and close it
 * again, so nothing is cached and each read sees the latest write. Typed helpers turn stored
 * integers or text into ints, flags, floats, strings and enums, and fall back to the caller's
 * default when a value is missing or does not parse. The file also gathers machine facts, program
 * folders, a list of leftover temporary files, and window placement and dialog visibility, the
 * latter two kept as text pairs and bit masks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using Microsoft.Win32;

namespace Quarevel.Misc
{
    /// <summary>
    /// The program's settings, kept in the current user's registry under
    /// Software\Quarevel\QuarevelPro (Mono keeps that registry in a file), and facts about the
    /// machine it runs on. Each setting reads its stored value, or its default while none is
    /// stored.
    /// </summary>
    public static partial class RegistryAccess
    {
        /// <summary>
        /// All sections are subkeys of this one root, and a null section means the root itself.
        /// </summary>
        private const string RootKey = @"Software\Quarevel\QuarevelPro";
        /// <summary>
        /// The lock covers the read-modify-write of the temporary file list, but only across
        /// threads of this process.
        /// </summary>
        private static readonly object temporaryFilesLock = new object();

        /// <summary>
        /// The dialogs a user can switch off ("don't show again"), one bit each.
        /// </summary>
        [Flags]
        public enum EDialogTypeFlags
        {
            /// <summary>
            /// Each dialog owns one distinct bit, so that several can share the HiddenDialogs and
            /// UsedDialogs integers; a new member needs the next unused power of two.
            /// </summary>
            bDisplayGenerateHDRWindow = 1,
            DisplayHdr = 2,
            BlendingPreferences = 4,
            BatchPreview = 8,
            BATCH_PREVIEW_QUIT = 16,
            DeghostingRealEstateWarning = 32,
            DiscardLocalizedAdjustment = 64,
            NotificationToneMapSingleLdr = 128,
            PanoramaWarning = 256,
            SettingsAndSelectionsWillBeCleared = 512,
        }

        /// <summary>The sticky location of a window that has none stored.</summary>
        public static readonly Point UndefinedPoint = new Point(int.MinValue, int.MinValue);

        #region Stored values

        /// <summary>
        /// The key is opened read-only and closed after the one read; null comes back when either
        /// the key or the value is missing.
        /// </summary>
        private static object GetValue(string section, string name)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyPath(section)))
            {
                return key == null ? null : key.GetValue(name);
            }
        }

        /// <summary>
        /// CreateSubKey opens the key, or creates the whole path, ready for writing. The registry
        /// kind follows the .NET type: an int becomes a DWORD, a string a string value, and a
        /// string array a multi-string value.
        /// </summary>
        private static void SetValue(string section, string name, object value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyPath(section)))
            {
                key.SetValue(name, value);
            }
        }

        /// <summary>
        /// The key is opened writable, and passing false to DeleteValue makes a missing value a
        /// no-op; a missing key is skipped as well.
        /// </summary>
        private static void DeleteValue(string section, string name)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyPath(section), true))
            {
                if (key != null)
                    key.DeleteValue(name, false);
            }
        }

        /// <summary>
        /// A missing key gives an empty array rather than null, so callers can loop over the result
        /// without a check.
        /// </summary>
        private static string[] GetValueNames(string section)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyPath(section)))
            {
                return key == null ? new string[0] : key.GetValueNames();
            }
        }

        /// <summary>
        /// A stored DWORD comes back as an int and is returned directly. Anything else is parsed as
        /// invariant text, so "7" gives 7, while "2.5" or "abc" gives the default.
        /// </summary>
        private static int GetInt(string section, string name, int defaultValue)
        {
            object value = GetValue(section, name);
            int result;
            if (value is int)
                return (int)value;
            return value != null && int.TryParse(value.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
        }

        private static void SetInt(string section, string name, int value)
        {
            SetValue(section, name, value);
        }

        /// <summary>
        /// The default is first turned into 1 or 0, so a missing value keeps it, and any stored
        /// non-zero number, such as 2, reads as true.
        /// </summary>
        internal static bool GetBool(string section, string name, bool defaultValue)
        {
            return GetInt(section, name, defaultValue ? 1 : 0) != 0;
        }

        private static void SetBool(string section, string name, bool value)
        {
            SetInt(section, name, value ? 1 : 0);
        }

        /// <summary>
        /// The value is parsed from its text, so an integer that was stored, such as 3, reads back
        /// as 3.0; text that is not a number gives the default.
        /// </summary>
        private static float GetFloat(string section, string name, float defaultValue)
        {
            object value = GetValue(section, name);
            float result;
            return value != null && float.TryParse(value.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
        }

        /// <summary>
        /// The "R" round-trip format with the invariant culture writes 0.5 as "0.5", never "0,5",
        /// so GetFloat reads back the exact value.
        /// </summary>
        private static void SetFloat(string section, string name, float value)
        {
            SetValue(section, name, value.ToString("R", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// A stored value that is not a string, such as a DWORD, gives the default rather than its
        /// text.
        /// </summary>
        private static string GetString(string section, string name, string defaultValue)
        {
            return GetValue(section, name) as string ?? defaultValue;
        }

        /// <summary>
        /// A null value is written as an empty string, so a later read returns an empty string, not
        /// the getter's default.
        /// </summary>
        private static void SetString(string section, string name, string value)
        {
            SetValue(section, name, value ?? string.Empty);
        }

        /// <summary>
        /// The enum goes through its integer form, and any stored number is cast back without
        /// checking that it names a member.
        /// </summary>
        private static T GetEnum<T>(string section, string name, T defaultValue) where T : struct, Enum
        {
            return (T)Enum.ToObject(typeof(T), GetInt(section, name, Convert.ToInt32(defaultValue)));
        }

        private static void SetEnum<T>(string section, string name, T value) where T : struct, Enum
        {
            SetInt(section, name, Convert.ToInt32(value));
        }

        /// <summary>
        /// For example, "Sticky" gives Software\Quarevel\QuarevelPro\Sticky.
        /// </summary>
        private static string KeyPath(string section)
        {
            return section == null ? RootKey : RootKey + "\\" + section;
        }

        /// <summary>
        /// The folder is read from the root key and created on every call; if the stored path
        /// cannot be created, the exception from Directory.CreateDirectory reaches the caller.
        /// </summary>
        private static string GetDirectory(string name, string defaultPath)
        {
            string path = GetString(null, name, defaultPath);
            Directory.CreateDirectory(path);
            return path;
        }

        #endregion

        #region Machine and program

        public static bool IsPlatform64Bits { get { return Environment.Is64BitProcess; } }
        /// <summary>
        /// IntPtr.Size is 8 in a 64-bit process, giving 64, and 4 in a 32-bit one, giving 32.
        /// </summary>
        public static int RunningPlatformBits { get { return IntPtr.Size * 8; } }

        private static bool IsWindowsNT { get { return Environment.OSVersion.Platform == PlatformID.Win32NT; } }

        /// <summary>
        /// Major version 5 and below on the NT platform counts as XP or lower.
        /// </summary>
        public static bool IsXpOrLower { get { return IsWindowsNT && Environment.OSVersion.Version.Major < 6; } }
        public static bool IsVista { get { return IsWindowsNT && Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor == 0; } }
        /// <summary>
        /// Because IsXpOrLower is false whenever the platform is not NT, this is also true on other
        /// platforms, such as Linux.
        /// </summary>
        public static bool IsVistaOrGreater { get { return !IsXpOrLower; } }
        public static int NumberOfProcessors { get { return Environment.ProcessorCount; } }

        /// <summary>Threads the processing may use: the stored count, within 1 and the processor count.</summary>
        public static int NumberOfProcessorsToUse { get { return Math.Max(1, Math.Min(NumberOfProcessors, GetInt(null, "NumberOfProcessorsToUse", NumberOfProcessors))); } set { SetInt(null, "NumberOfProcessorsToUse", value); } }

        /// <summary>Bytes of physical memory free now.</summary>
        public static ulong PhysicalMemoryAvailable
        {
            get
            {
                // When this file exists, the MemAvailable line is read; it is given in kB, so
                // "MemAvailable:  8000 kB" gives 8000 × 1024 bytes.
                if (File.Exists("/proc/meminfo"))
                {
                    foreach (string line in File.ReadAllLines("/proc/meminfo"))
                    {
                        // Substring(13) skips the 13 characters of "MemAvailable:"; the first
                        // space-separated token after trimming is the number.
                        if (line.StartsWith("MemAvailable:"))
                            return ulong.Parse(line.Substring(13).Trim().Split(' ')[0], CultureInfo.InvariantCulture) * 1024;
                    }
                }
                // The fallback is used when the file is missing or has no MemAvailable line.
                return new Microsoft.VisualBasic.Devices.ComputerInfo().AvailablePhysicalMemory;
            }
        }

        /// <summary>
        /// A trailing separator is removed, so a base folder ending in a separator is returned
        /// without it.
        /// </summary>
        public static string MainApplicationPath { get { return AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar); } }

        /// <summary>The program's folder for temporary files, under the system's temporary folder.</summary>
        public static string TemporaryDirectory
        {
            get
            {
                string path = Path.Combine(Path.GetTempPath(), "Quarevel");
                // The folder is created on every read, so a returned path can always be written
                // into.
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// Only a random name is made; no file is created or added to the temporary file list here.
        /// </summary>
        public static string GetTemporaryFileName()
        {
            return Path.Combine(TemporaryDirectory, Path.GetRandomFileName());
        }

        /// <summary>
        /// Temporary files and folders still on disk are listed here, so that they can be found
        /// again when the run that made them does not remove them.
        /// </summary>
        private static string[] TemporaryFiles
        {
            // The list is stored as a multi-string value, and any other kind of stored value, or
            // none at all, gives an empty list.
            get { return GetValue("TemporaryFiles", "Files") as string[] ?? new string[0]; }
        }

        public static void AddTemporaryFile(string fileName)
        {
            AddTemporaryFiles(new string[] { fileName });
        }

        /// <summary>
        /// The whole list is read, merged and written back inside the lock. Null or empty names and
        /// names already present are skipped, so adding a, b and "" to a stored list of a gives a,
        /// b.
        /// </summary>
        public static void AddTemporaryFiles(string[] fileNames)
        {
            lock (temporaryFilesLock)
            {
                List<string> files = new List<string>(TemporaryFiles);
                foreach (string fileName in fileNames)
                {
                    if (!string.IsNullOrEmpty(fileName) && !files.Contains(fileName))
                        files.Add(fileName);
                }
                SetValue("TemporaryFiles", "Files", files.ToArray());
            }
        }

        public static void RemoveTemporaryFile(string fileName)
        {
            lock (temporaryFilesLock)
            {
                List<string> files = new List<string>(TemporaryFiles);
                // Remove takes out only the first exact, case-sensitive match, and the registry is
                // written only when something was removed.
                if (files.Remove(fileName))
                    SetValue("TemporaryFiles", "Files", files.ToArray());
            }
        }

        #endregion

        #region Windows and dialogs

        public static Point GetStickyLocation(string formName)
        {
            // The location is stored in the Sticky section under the form name plus ".Location",
            // as the text "x,y".
            int[] values = GetPair(formName + ".Location");
            return values == null ? UndefinedPoint : new Point(values[0], values[1]);
        }

        public static void SetStickyLocation(string formName, Point location)
        {
            // Storing UndefinedPoint deletes the value, so a later read again gives
            // UndefinedPoint.
            if (location == UndefinedPoint)
                DeleteValue("Sticky", formName + ".Location");
            else
                SetString("Sticky", formName + ".Location", string.Format(CultureInfo.InvariantCulture, "{0},{1}", location.X, location.Y));
        }

        public static Size GetStickySize(string formName)
        {
            int[] values = GetPair(formName + ".Size");
            // A missing or unreadable size gives Size.Empty.
            return values == null ? Size.Empty : new Size(values[0], values[1]);
        }

        public static void SetStickySize(string formName, Size size)
        {
            SetString("Sticky", formName + ".Size", string.Format(CultureInfo.InvariantCulture, "{0},{1}", size.Width, size.Height));
        }

        private static int[] GetPair(string name)
        {
            // Only text with exactly two comma-separated integers counts: "10,20" gives 10 and 20,
            // while "", "10" or "10,20,30" gives null.
            string[] parts = GetString("Sticky", name, string.Empty).Split(',');
            int first, second;
            if (parts.Length == 2 && int.TryParse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out first)
                && int.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out second))
                return new int[] { first, second };
            return null;
        }

        /// <summary>False once the user has asked not to see the dialog again.</summary>
        public static bool ShowDialog(EDialogTypeFlags dialog)
        {
            // A set bit means the dialog is hidden. For example, a stored value of 36 (32 + 4)
            // hides DeghostingRealEstateWarning and BlendingPreferences.
            return (GetInt(null, "HiddenDialogs", 0) & (int)dialog) == 0;
        }

        public static void SetShowDialog(EDialogTypeFlags dialog, bool show)
        {
            int hidden = GetInt(null, "HiddenDialogs", 0);
            // Only this dialog's bit is cleared when it is shown, or set when it is hidden, and
            // the other bits stay as they were.
            SetInt(null, "HiddenDialogs", show ? hidden & ~(int)dialog : hidden | (int)dialog);
        }

        public static void SetDialogUsed(EDialogTypeFlags dialog, bool used)
        {
            int usedDialogs = GetInt(null, "UsedDialogs", 0);
            // UsedDialogs is a mask separate from HiddenDialogs, with a bit set once a dialog has
            // been used.
            SetInt(null, "UsedDialogs", used ? usedDialogs | (int)dialog : usedDialogs & ~(int)dialog);
        }

        #endregion

        #region Folders

        public static string UserDataPath
        {
            // The path lies under the user's application data folder and is not created here; the
            // properties built on it create their own folders.
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Quarevel", "QuarevelPro"); }
        }

        /// <summary>The folder of the user's XMP settings files (the user's presets); it exists once read.</summary>
        public static string XmpSettingsPath { get { return GetDirectory("XmpSettingsPath", Path.Combine(UserDataPath, "Presets")); } set { SetString(null, "XmpSettingsPath", value); } }

        /// <summary>A settings file whose path contains this folder is a user preset.</summary>
        public static string CustomPresetsPath { get { return XmpSettingsPath; } }
        /// <summary>
        /// Both folders default to Pictures and are neither created nor checked here.
        /// </summary>
        public static string LastOpenDirectory { get { return GetString(null, "LastOpenDirectory", Environment.GetFolderPath(Environment.SpecialFolder.MyPictures)); } set { SetString(null, "LastOpenDirectory", value); } }
        public static string LastUsedDirectory { get { return GetString(null, "LastUsedDirectory", Environment.GetFolderPath(Environment.SpecialFolder.MyPictures)); } set { SetString(null, "LastUsedDirectory", value); } }

        #endregion

        #region Modes and look

        /// <summary>
        /// Each of these flags is stored as a DWORD holding 1 or 0 in the root key.
        /// </summary>
        public static bool IsUnifiedMode { get { return GetBool(null, "IsUnifiedMode", true); } set { SetBool(null, "IsUnifiedMode", value); } }
        public static bool IsPhotogrammetryMode { get { return GetBool(null, "IsPhotogrammetryMode", false); } set { SetBool(null, "IsPhotogrammetryMode", value); } }
        public static bool IsRealEstateMode { get { return GetBool(null, "IsRealEstateMode", false); } set { SetBool(null, "IsRealEstateMode", value); } }
        public static bool UseLightUISkin { get { return GetBool(null, "UseLightUISkin", false); } set { SetBool(null, "UseLightUISkin", value); } }
        public static bool UsesVirtualMonitor { get { return GetBool(null, "UsesVirtualMonitor", false); } set { SetBool(null, "UsesVirtualMonitor", value); } }
        public static bool UseMemoryManager { get { return GetBool(null, "UseMemoryManager", false); } set { SetBool(null, "UseMemoryManager", value); } }
        public static bool ShowNewFeaturesDialog { get { return GetBool(null, "ShowNewFeaturesDialog", true); } set { SetBool(null, "ShowNewFeaturesDialog", value); } }
        public static bool ShowUpgradeOfferDialog { get { return GetBool(null, "ShowUpgradeOfferDialog", true); } set { SetBool(null, "ShowUpgradeOfferDialog", value); } }
        /// <summary>
        /// The drag option is stored as the enum's integer and defaults to Open.
        /// </summary>
        public static EDragOption DragOption { get { return GetEnum(null, "DragOption", EDragOption.Open); } set { SetEnum(null, "DragOption", value); } }
        public static bool DragShowDialog { get { return GetBool(null, "DragShowDialog", true); } set { SetBool(null, "DragShowDialog", value); } }

        #endregion

        #region Registration

        /// <summary>
        /// These four values are kept as plain strings in the Registration section, and each is
        /// empty while nothing is stored.
        /// </summary>
        public static string RegistrationKey { get { return GetString("Registration", "Key", string.Empty); } set { SetString("Registration", "Key", value); } }
        public static string RegistrationUserID { get { return GetString("Registration", "UserID", string.Empty); } set { SetString("Registration", "UserID", value); } }
        public static string RegistrationKeyPMP { get { return GetString("Registration", "KeyPMP", string.Empty); } set { SetString("Registration", "KeyPMP", value); } }
        public static string RegistrationUserIDPMP { get { return GetString("Registration", "UserIDPMP", string.Empty); } set { SetString("Registration", "UserIDPMP", value); } }

        #endregion

        #region Raw conversion and HDR generation

        public static bool AllowRAWFusion { get { return GetBool(null, "AllowRAWFusion", true); } set { SetBool(null, "AllowRAWFusion", value); } }
        /// <summary>
        /// While nothing is stored, TIFF files are not treated as raw.
        /// </summary>
        public static bool ConsiderTiffAsRaw { get { return GetBool(null, "ConsiderTiffAsRaw", false); } set { SetBool(null, "ConsiderTiffAsRaw", value); } }
        /// <summary>
        /// The demosaicing quality defaults to AHD and the colour profile to sRGB.
        /// </summary>
        public static EDemosaicingQuality DemosaicingQuality { get { return GetEnum(null, "DemosaicingQuality", EDemosaicingQuality.AHD); } set { SetEnum(null, "DemosaicingQuality", value); } }
        public static EColorProfile DefaultColorProfile { get { return GetEnum(null, "DefaultColorProfile", EColorProfile.profileSRGB); } set { SetEnum(null, "DefaultColorProfile", value); } }

        /// <summary>The stored white balance, an EWhiteBalance number.</summary>
        public static int DefaultWhiteBalance { get { return GetInt(null, "DefaultWhiteBalance", (int)EWhiteBalance.AsShot); } set { SetInt(null, "DefaultWhiteBalance", value); } }
        /// <summary>
        /// The stored number is cast without a range check.
        /// </summary>
        public static EWhiteBalance DefaultWhiteBalanceEnum { get { return (EWhiteBalance)DefaultWhiteBalance; } }

        /// <summary>Kelvin of the custom white balance.</summary>
        public static int DefaultWhiteBalanceCustomTemperature { get { return GetInt(null, "DefaultWhiteBalanceCustomTemperature", 5500); } set { SetInt(null, "DefaultWhiteBalanceCustomTemperature", value); } }
        /// <summary>
        /// These three values belong to the GenerateHDR section at the root, which is a different
        /// key from the Combination\GenerateHDR case.
        /// </summary>
        public static EColorProfile HdrGenerationDefaultColorProfile { get { return GetEnum("GenerateHDR", "ColorProfile", EColorProfile.profileSRGB); } set { SetEnum("GenerateHDR", "ColorProfile", value); } }
        public static EWhiteBalance HdrGenerationWhiteBalanceEnum { get { return GetEnum("GenerateHDR", "WhiteBalance", EWhiteBalance.AsShot); } set { SetEnum("GenerateHDR", "WhiteBalance", value); } }
        public static int HdrGenerationWhiteBalanceCustomTemperature { get { return GetInt("GenerateHDR", "WhiteBalanceCustomTemperature", 5500); } set { SetInt("GenerateHDR", "WhiteBalanceCustomTemperature", value); } }
        public static bool RawCorrectCA { get { return GetBool(null, "RawCorrectCA", false); } set { SetBool(null, "RawCorrectCA", value); } }
        /// <summary>
        /// This property reads and writes the same value as CombinationSettings for the "General"
        /// case, so it is -1 while nothing is stored.
        /// </summary>
        public static ENoiseReductionType RawReduceNoise { get { return CombinationSettings.GetReduceNoise("General"); } set { CombinationSettings.SetReduceNoise("General", value); } }
        /// <summary>
        /// The stored name is "RawReduceNoiseStrength", and the property name must not be copied
        /// into the key.
        /// </summary>
        public static int RawReduceNoiseStrenth { get { return GetInt(null, "RawReduceNoiseStrength", 100); } set { SetInt(null, "RawReduceNoiseStrength", value); } }
        public static bool ShowIntermed32BitHDRImage { get { return GetBool(null, "ShowIntermed32BitHDRImage", true); } set { SetBool(null, "ShowIntermed32BitHDRImage", value); } }

        #endregion

        #region Tone mapping and fusion

        public static bool UsePreviousSettings { get { return GetBool(null, "UsePreviousSettings", false); } set { SetBool(null, "UsePreviousSettings", value); } }

        /// <summary>Number of the last tone-mapping (EToneMappingMethod) or fusion (EBlendingType) method.</summary>
        public static int LastMethodUsed { get { return GetInt(null, "LastMethodUsed", (int)EToneMappingMethod.DetailsEnhancer); } set { SetInt(null, "LastMethodUsed", value); } }
        /// <summary>
        /// The last settings are stored as text and are empty while nothing is stored.
        /// </summary>
        public static string LastSettingsUsed { get { return GetString(null, "LastSettingsUsed", string.Empty); } set { SetString(null, "LastSettingsUsed", value); } }
        /// <summary>
        /// The blending type is stored as the enum's integer and defaults to Average.
        /// </summary>
        public static EBlendingType BlendingType { get { return GetEnum(null, "BlendingType", EBlendingType.Average); } set { SetEnum(null, "BlendingType", value); } }
        public static bool SlidersAreRealtime { get { return GetBool(null, "SlidersAreRealtime", true); } set { SetBool(null, "SlidersAreRealtime", value); } }
        public static bool ShouldRenderThumbnails { get { return GetBool(null, "ShouldRenderThumbnails", true); } set { SetBool(null, "ShouldRenderThumbnails", value); } }
        public static EPresetThumbOrientation PresetThumbOrientation { get { return GetEnum(null, "PresetThumbOrientation", EPresetThumbOrientation.Auto); } set { SetEnum(null, "PresetThumbOrientation", value); } }
        public static bool PreviewSizeFitToWindow { get { return GetBool(null, "PreviewSizeFitToWindow", true); } set { SetBool(null, "PreviewSizeFitToWindow", value); } }
        public static int ToneMappingPreviewZoomLevel { get { return GetInt(null, "ToneMappingPreviewZoomLevel", 0); } set { SetInt(null, "ToneMappingPreviewZoomLevel", value); } }
        public static EToneMappingPreviewSizeType ToneMappingLandscapePreviewSizeType { get { return GetEnum(null, "ToneMappingLandscapePreviewSizeType", EToneMappingPreviewSizeType.Regular); } set { SetEnum(null, "ToneMappingLandscapePreviewSizeType", value); } }
        public static EToneMappingPreviewSizeType ToneMappingPortraitPreviewSizeType { get { return GetEnum(null, "ToneMappingPortraitPreviewSizeType", EToneMappingPreviewSizeType.Regular); } set { SetEnum(null, "ToneMappingPortraitPreviewSizeType", value); } }
        /// <summary>
        /// Both zoom percentages are 100 while nothing is stored.
        /// </summary>
        public static int ToneMappingLandscapePreviewZoomPercent { get { return GetInt(null, "ToneMappingLandscapePreviewZoomPercent", 100); } set { SetInt(null, "ToneMappingLandscapePreviewZoomPercent", value); } }
        public static int ToneMappingPortraitPreviewZoomPercent { get { return GetInt(null, "ToneMappingPortraitPreviewZoomPercent", 100); } set { SetInt(null, "ToneMappingPortraitPreviewZoomPercent", value); } }
        public static bool ShowHistogram { get { return GetBool(null, "ShowHistogram", false); } set { SetBool(null, "ShowHistogram", value); } }
        public static bool ShowBlendingHistogram { get { return GetBool(null, "ShowBlendingHistogram", true); } set { SetBool(null, "ShowBlendingHistogram", value); } }
        public static bool ShowSettingsBlending { get { return GetBool(null, "ShowSettingsBlending", true); } set { SetBool(null, "ShowSettingsBlending", value); } }

        /// <summary>True once the user has opened or closed the blending section.</summary>
        public static bool HasShowSettingsBlending { get { return GetValue(null, "ShowSettingsBlending") != null; } }
        public static bool ShowSettingsHelp { get { return GetBool(null, "ShowSettingsHelp", true); } set { SetBool(null, "ShowSettingsHelp", value); } }
        /// <summary>
        /// These two checks tell only whether any value is stored, whatever it is, so a stored
        /// default can be told apart from none.
        /// </summary>
        public static bool HasShowSettingsHelp { get { return GetValue(null, "ShowSettingsHelp") != null; } }
        public static bool BrushToolDetectEdges { get { return GetBool("BrushTool", "DetectEdges", true); } set { SetBool("BrushTool", "DetectEdges", value); } }
        public static bool BrushToolHelpExpanded { get { return GetBool("BrushTool", "HelpExpanded", true); } set { SetBool("BrushTool", "HelpExpanded", value); } }
        public static int BrushToolSize { get { return GetInt("BrushTool", "Size", 50); } set { SetInt("BrushTool", "Size", value); } }
        /// <summary>
        /// The brush's float values are stored as invariant text; while nothing is stored, opacity
        /// is 100, softness 0 and sensitivity 50.
        /// </summary>
        public static float BrushToolOpacity { get { return GetFloat("BrushTool", "Opacity", 100f); } set { SetFloat("BrushTool", "Opacity", value); } }
        public static float BrushToolSoftness { get { return GetFloat("BrushTool", "Softness", 0f); } set { SetFloat("BrushTool", "Softness", value); } }
        public static float BrushToolSensitivity { get { return GetFloat("BrushTool", "Sensitivity", 50f); } set { SetFloat("BrushTool", "Sensitivity", value); } }
        /// <summary>
        /// The selected tool is an index, 0 while nothing is stored.
        /// </summary>
        public static int BrushToolSelectedToolIndex { get { return GetInt("BrushTool", "SelectedToolIndex", 0); } set { SetInt("BrushTool", "SelectedToolIndex", value); } }

        #endregion

        #region Finishing touch

        public static bool ShowPostProcessAdjustments { get { return GetBool(null, "ShowPostProcessAdjustments", true); } set { SetBool(null, "ShowPostProcessAdjustments", value); } }
        public static bool SkipPostProcessAdjustmentsForPSPlugin { get { return GetBool(null, "SkipPostProcessAdjustmentsForPSPlugin", false); } set { SetBool(null, "SkipPostProcessAdjustmentsForPSPlugin", value); } }
        /// <summary>
        /// The finishing-touch tab and its disclosure states live in the PostProcess section.
        /// </summary>
        public static int PostProcessSelectedTab { get { return GetInt("PostProcess", "SelectedTab", 0); } set { SetInt("PostProcess", "SelectedTab", value); } }
        public static bool PostProcessContrastSettingsDisclosed { get { return GetBool("PostProcess", "ContrastSettingsDisclosed", false); } set { SetBool("PostProcess", "ContrastSettingsDisclosed", value); } }
        public static bool PostProcessSharpeningSettingsDisclosed { get { return GetBool("PostProcess", "SharpeningSettingsDisclosed", false); } set { SetBool("PostProcess", "SharpeningSettingsDisclosed", value); } }
        public static int CropRatioSelectedIndex { get { return GetInt("PostProcess", "CropRatioSelectedIndex", 0); } set { SetInt("PostProcess", "CropRatioSelectedIndex", value); } }
        public static bool PreprocessMoreOptionsExpanded { get { return GetBool(null, "PreprocessMoreOptionsExpanded", false); } set { SetBool(null, "PreprocessMoreOptionsExpanded", value); } }

        #endregion

        #region Saving

        /// <summary>
        /// This quality applies to single saves and is separate from the batch quality, though both
        /// default to 95.
        /// </summary>
        public static int JpegQuality { get { return GetInt(null, "JpegQuality", 95); } set { SetInt(null, "JpegQuality", value); } }
        /// <summary>
        /// The filter index is 1 while nothing is stored.
        /// </summary>
        public static int FilterIndex16bitFormat { get { return GetInt(null, "FilterIndex16bitFormat", 1); } set { SetInt(null, "FilterIndex16bitFormat", value); } }

        /// <summary>An IPTC keyword written into saved photos; empty for none.</summary>
        public static string TagKeyword { get { return GetString(null, "TagKeyword", string.Empty); } set { SetString(null, "TagKeyword", value); } }
        public static EBracketDefaultNamingType BracketDefaultNameType { get { return GetEnum(null, "BracketDefaultNameType", EBracketDefaultNamingType.CombinedFilename); } set { SetEnum(null, "BracketDefaultNameType", value); } }
        /// <summary>
        /// Naming values live in the PhotoNaming section; the custom suffix is "_processed" while
        /// nothing is stored.
        /// </summary>
        public static bool PhotoNamingAppendSuffix { get { return GetBool("PhotoNaming", "AppendSuffix", true); } set { SetBool("PhotoNaming", "AppendSuffix", value); } }
        public static EDefaultNameSuffixType PhotoNamingSuffixType { get { return GetEnum("PhotoNaming", "SuffixType", EDefaultNameSuffixType.Default); } set { SetEnum("PhotoNaming", "SuffixType", value); } }
        public static string PhotoNamingCustomSuffix { get { return GetString("PhotoNaming", "CustomSuffix", "_processed"); } set { SetString("PhotoNaming", "CustomSuffix", value); } }
        /// <summary>
        /// While nothing is stored, this flag is true.
        /// </summary>
        public static bool EnableBatchSingleFileConvStickySettings { get { return GetBool(null, "EnableBatchSingleFileConvStickySettings", true); } set { SetBool(null, "EnableBatchSingleFileConvStickySettings", value); } }

        #endregion
    }
}
