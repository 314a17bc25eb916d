/*
 * Works out which product licenses are registered by normalizing keys and passing them to checker
 * functions in InteropPM. GetQuarevelProLicenseType is the core: it formats the key, branches on
 * its formatted length of 24 or 19 characters, and tries the checks in a fixed order, returning
 * the first type that passes or Unknown. The Is...License methods map that result to product
 * families, and the HasRegistered... properties supply keys read through RegistryAccess or from
 * HKCU registry paths. Every property rereads the registry and reruns the checks on each access,
 * and nothing is cached.
 */
using System;
using System.Text;
using Microsoft.Win32;
using Quarevel.Misc;
using Quarevel.Utils;

namespace AldeFen
{
    public class RegistrationController
    {
        /// <summary>
        /// The numeric values of several members are passed to InteropPM.clef20 as its first
        /// argument, so changing a number changes what that check receives; eUnknown shares the
        /// value of Unknown.
        /// </summary>
        public enum ELicenseType
        {
            Unknown = 0,
            PMPV5 = 50,
            PMPV6 = 60,
            PMPV7 = 70,
            PMPV20 = 20,
            PMPV24 = 24,
            PMPV32 = 40,
            BundleV4 = 140,
            BundleV5 = 150,
            BundleV6 = 160,
            BundleV7 = 170,
            LinuxPM = 210,
            PMERE = 310,
            PME = -10,
            TMP = -20,
            eUnknown = Unknown,
            eFreeLicense = -30,
            eTrialLicense = -40,
        }

        const string PathQuarevelLightRegistration = @"SOFTWARE\RallaNo\QuarevelLight\Registration";
        const string PathPluginRegistration = @"SOFTWARE\BravoMex\Quarevel\ToneMappingPlugin\Registration";
        const char DashSign = '-';
        public const string LastVersion6 = "6.3";
        public const string LastVersion5 = "5.1.3";
        public const string LastOlderVersion = "4.2.7";

        /// <summary>
        /// Example: "ABCD1234EFGH5678" becomes "ABCD-1234-EFGH-5678". After each group of four, a
        /// dash is appended if characters remain, and a dash already in the input at that spot is
        /// skipped. Keys shorter than 16 characters come back unchanged. When fewer than four
        /// characters are left over, they are dropped and the result ends with a dash.
        /// </summary>
        public static string AddDashIfMissing(string key)
        {
            if (key.Length < 16)
                return key;

            int nbDigitsPerSegment = 4;
            int index = 0;
            var result = new StringBuilder();
            while (index <= key.Length - nbDigitsPerSegment)
            {
                string segment = key.Substring(index, nbDigitsPerSegment);
                result.Append(segment);
                index += nbDigitsPerSegment;
                if (index < key.Length)
                {
                    if (key[index] == DashSign)
                        index++;
                    result.Append(DashSign);
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// The string is uppercased first, so "ab-12 cd" gives "AB12CD"; only ASCII digits and A–Z
        /// are kept.
        /// </summary>
        public static string StripNonAlphaNumeric(string s2Strip)
        {
            var result = new StringBuilder();
            string toStrip = s2Strip.ToUpper();
            int i = 0;
            while (i < toStrip.Length)
            {
                char c = toStrip[i];
                if (c >= '0' && c <= '9' || c >= 'A' && c <= 'Z')
                    result.Append(c);
                i++;
            }
            return result.ToString();
        }

        public static string GetFormattedLicense(string license2Format)
        {
            // Any existing dashes are stripped and then reinserted, so input with any spacing or
            // case ends in one canonical form: 20 characters become 24 with four dashes, and 16
            // become 19 with three. Passing null throws.
            return AddDashIfMissing(StripNonAlphaNumeric(license2Format.Trim()));
        }

        public static bool IsRegistrationSuspect
        {
            get
            {
                // True when the stored key, once formatted, matches one of four fixed keys.
                string trialKey = GetFormattedLicense(RegistryAccess.RegistrationKey);

                if (trialKey == "445X-6694-7R9Q-KK9C-57YG" ||
                    trialKey == "53T4-3ECW-R9A9-5L24-TT94" ||
                    trialKey == "4245-414E-579E-76G3" ||
                    trialKey == "CE70-73B0-GF46-CGGF")
                    return true;
                return false;
            }
        }

        public static ELicenseType GetQuarevelProLicenseType(string userId, string licKey)
        {
            int ret = 0;
            try
            {
                // The raw length is checked before formatting; the formatted key can still end up
                // shorter and is then rejected by the length test below.
                if (licKey == null || licKey.Length < 16)
                    return ELicenseType.Unknown;
                string validLicense = GetFormattedLicense(licKey);
                bool isV8Style = validLicense.Length == 19;
                bool isOlderStyle = validLicense.Length == 24;

                if (!isOlderStyle && !isV8Style)
                    return ELicenseType.Unknown;

                // Checks run in this order and the first success wins, so a key that passes
                // several checks gets the earliest type listed.
                if (isOlderStyle)
                {
                    ret = InteropPM.clef20((int)ELicenseType.PMPV7, validLicense);
                    if (ret == 1)
                        return ELicenseType.PMPV7;
                    ret = InteropPM.clef20((int)ELicenseType.BundleV7, validLicense);
                    if (ret == 1)
                        return ELicenseType.BundleV7;
                    ret = InteropPM.clef20((int)ELicenseType.PMPV6, validLicense);
                    if (ret == 1)
                        return ELicenseType.PMPV6;
                    ret = InteropPM.clef20((int)ELicenseType.BundleV6, validLicense);
                    if (ret == 1)
                        return ELicenseType.BundleV6;
                    ret = InteropPM.clef20((int)ELicenseType.PMPV5, validLicense);
                    if (ret == 1)
                        return ELicenseType.PMPV5;
                    ret = InteropPM.clef20((int)ELicenseType.BundleV5, validLicense);
                    if (ret == 1)
                        return ELicenseType.BundleV5;
                    ret = InteropPM.clef20((int)ELicenseType.BundleV4, validLicense);
                    if (ret == 1)
                        return ELicenseType.BundleV4;
                    ret = InteropPM.clef20((int)ELicenseType.LinuxPM, validLicense);
                    if (ret == 1)
                        return ELicenseType.LinuxPM;
					ret = InteropPM.clef20((int)ELicenseType.PMERE, validLicense);
					if (ret == 1)
						return ELicenseType.PMERE;
					// This check gets the raw licKey rather than the formatted one, with userId
					// replaced by an empty string and a length of 0 when it is null.
					ret = InteropPM.gjcheck_psplugin(licKey, userId ?? "", userId == null ? 0 : userId.Length);
                    if (ret == 1)
                        return ELicenseType.TMP;
                }
                else if (isV8Style)
                {
                    ret = InteropPM.ser_pmp32(validLicense);
                    if (ret == 1)
                        return ELicenseType.PMPV32;
                    // Unlike the checks that pass on 1, this one and pm_check_old count as a match
                    // only when they return 3.
                    ret = InteropPM.pm_check_v4(licKey);
                    if (ret == 3)
                        return ELicenseType.PMPV24;
                    // Without a user id, the PMPV20 and TMP checks for this key style are skipped.
                    if (!string.IsNullOrEmpty(userId))
                    {
                        ret = InteropPM.pm_check_old(userId, licKey);
                        if (ret == 3)
                            return ELicenseType.PMPV20;
                        ret = InteropPM.gjcheck_psplugin(licKey, userId, userId.Length);
                        if (ret == 1)
                            return ELicenseType.TMP;
                    }
                }
            }
            catch (SystemException e)
            {
                // Only SystemException is caught, traced and turned into Unknown; other exception
                // types propagate to the caller.
                MiscUtils.TraceMsg("16.5");
                MiscUtils.TraceMsg("Recovered terug from {0}", e);
            }
            return ELicenseType.Unknown;
        }

        public static ELicenseType GetQuarevelProLicenseType(string licKey)
        {
            return GetQuarevelProLicenseType(null, licKey);
        }

        /// <summary>
        /// No key type is known for Pro 8 (see HasRegisteredQuarevelPro8), so no key is one.
        /// </summary>
        public static bool IsQuarevelPro8License(string licKey)
        {
            return false;
        }

        public static bool IsQuarevelPro7License(string licKey)
        {
            ELicenseType type = GetQuarevelProLicenseType(licKey);
            return type == ELicenseType.BundleV7 || type == ELicenseType.PMPV7;
        }

        public static bool IsQuarevelPro6License(string licKey)
        {
            ELicenseType type = GetQuarevelProLicenseType(licKey);
            return type == ELicenseType.BundleV6 || type == ELicenseType.PMPV6;
        }

        public static bool IsQuarevelPro5License(string licKey)
        {
            ELicenseType type = GetQuarevelProLicenseType(licKey);
            return type == ELicenseType.BundleV5 || type == ELicenseType.PMPV5;
        }

        public static bool IsQuarevelPro4License(string licKey)
        {
            ELicenseType type = GetQuarevelProLicenseType(licKey);
            // The Pro 4 family is BundleV4 together with PMPV32.
            return type == ELicenseType.BundleV4 || type == ELicenseType.PMPV32;
        }

        public static bool IsQuarevelBundle6License(string licKey)
        {
            ELicenseType type = GetQuarevelProLicenseType(licKey);
            return type == ELicenseType.BundleV6;
        }

        public static bool IsQuarevelBundle5License(string licKey)
        {
            ELicenseType type = GetQuarevelProLicenseType(licKey);
            return type == ELicenseType.BundleV5;
        }

        public static bool isValidForQuarevelBundleLicenseInfo(string userId, string licKey)
        {
            ELicenseType type = GetQuarevelProLicenseType(userId, licKey);
            // Accepts bundle versions 4 to 7 and PMPV20.
            return type == ELicenseType.BundleV7
                   || type == ELicenseType.BundleV6
                   || type == ELicenseType.BundleV5
                   || type == ELicenseType.BundleV4
                   || type == ELicenseType.PMPV20
                ;
        }

        public static bool IsQuarevelEssentialsLicense(string licKey)
        {
            if (string.IsNullOrEmpty(licKey))
                return false;
            try
            {
                // Uses the formatted key; a result of 3 or more counts as valid, and any exception
                // gives false.
                int ret = InteropPM.ser_pml(GetFormattedLicense(licKey));
                if (ret >= 3)
                    return true;
            }
            catch (Exception)
            {
            }
            return false;
        }

        public static bool IsQuarevelEssentialsRealEstateLicense(string licKey)
        {
            ELicenseType type = GetQuarevelProLicenseType(licKey);
            return type == ELicenseType.PMERE;
        }

        public static bool IsToneMappingPluginLicense(string userId, string licKey)
        {
            ELicenseType type = GetQuarevelProLicenseType(userId, licKey);
            return type == ELicenseType.TMP || type == ELicenseType.PMPV20;
        }

        public static bool IsQuarevelLinuxLicense(string licKey)
        {
            ELicenseType type = GetQuarevelProLicenseType(licKey);
            return type == ELicenseType.LinuxPM;
        }

        public static bool IsValidForToneMappingPluginLicenseInfo(string userId, string licKey)
        {
            // Accepts TMP, PMPV20 and bundle versions 4 to 7; each call runs the full key check
            // again.
            if (IsToneMappingPluginLicense(userId, licKey))
                return true;
            ELicenseType type = GetQuarevelProLicenseType(userId, licKey);
            return type == ELicenseType.TMP
                   || type == ELicenseType.PMPV20
                   || type == ELicenseType.BundleV4
                   || type == ELicenseType.BundleV5
                   || type == ELicenseType.BundleV6
                   || type == ELicenseType.BundleV7
                ;
        }

        public static bool HasRegisteredQuarevelPro8
        {
            get
            {
                return false;
            }
        }

        public static bool HasRegisteredQuarevelPro7
        {
            get
            {
                return IsQuarevelPro7License(RegistryAccess.RegistrationKey);
            }
        }

        public static bool HasRegisteredQuarevelPro6
        {
            get
            {
                return IsQuarevelPro6License(RegistryAccess.RegistrationKey);
            }
        }

        public static bool HasRegisteredQuarevelPro5
        {
            get
            {
                return IsQuarevelPro5License(RegistryAccess.RegistrationKey);
            }
        }

        public static bool HasRegisteredCurrentVersion
        {
            get
            {
                // Each operand runs its own license check on the same registry key.
                return HasRegisteredQuarevelPro6 || HasRegisteredQuarevelPro7;
            }
        }


        public static bool HasRegisteredBundleAnyVersion
        {
            get
            {
                // Reads the PMP-specific user id and key from RegistryAccess rather than the
                // general RegistrationKey used by the other properties.
                string userId = RegistryAccess.RegistrationUserIDPMP;
                string key = RegistryAccess.RegistrationKeyPMP;
                var type = GetQuarevelProLicenseType(userId, key);
                return type == ELicenseType.PMPV20 || type == ELicenseType.BundleV4 || type == ELicenseType.BundleV5
                       || type == ELicenseType.BundleV6 || type == ELicenseType.BundleV7;
            }
        }

        public static bool IsRegisteredForToneMappingPlugin
        {
            get
            {
                return HasRegisteredBundleAnyVersion || HasRegisteredToneMappingPlugin;
            }
        }

        public static bool HasRegisteredNextVersion
        {
            get
            {
                return HasRegisteredQuarevelPro8;
            }
        }

        public static bool HasRegisteredQuarevelPro4
        {
            get
            {
                return IsQuarevelPro4License(RegistryAccess.RegistrationKey);
            }
        }

        public static bool HasRegisteredEssentialsVersion
        {
            get
            {
                // When the subkey is missing or its "Key" value is empty or not a string, the
                // result is false; exceptions while reading are swallowed.
                RegistryKey regKeyUser = Registry.CurrentUser.OpenSubKey(PathQuarevelLightRegistration);
                if (regKeyUser == null)
                    return false;
                try
                {
                    var regKey = regKeyUser.GetValue("Key") as string;
                    if (!string.IsNullOrEmpty(regKey))
                        return IsQuarevelEssentialsLicense(regKey);
                }
                catch (Exception)
                {
                }
                return false;
            }
        }

        public static bool HasRegisteredToneMappingPlugin
        {
            get
            {
                bool registered = false;
                // The plugin's own HKCU entry is tried first, with UserID defaulting to empty; if
                // it gives no registration, the general RegistryAccess user id and key are checked
                // instead.
                RegistryKey regKeyUser = Registry.CurrentUser.OpenSubKey(PathPluginRegistration);
                if (regKeyUser != null)
                {
                    try
                    {
                        string key = regKeyUser.GetValue("Key") as string;
                        string userId = regKeyUser.GetValue("UserID", string.Empty) as string;
                        if (!string.IsNullOrEmpty(key))
                            registered = IsToneMappingPluginLicense(userId, key);
                    }
                    catch (Exception)
                    {
                    }
                }
                if (!registered)
                {
                    registered = IsToneMappingPluginLicense(RegistryAccess.RegistrationUserID,
                                                            RegistryAccess.RegistrationKey);
                }
                return registered;
            }
        }

        public static bool HasValidLicensePMP
        {
            get
            {
                // Any recognized type counts, including older versions, TMP and PMERE.
                return GetQuarevelProLicenseType(RegistryAccess.RegistrationUserID, RegistryAccess.RegistrationKey) != ELicenseType.Unknown;
            }
        }

        public static bool HasToUpgrade
        {
            get
            {
                var type = GetQuarevelProLicenseType(RegistryAccess.RegistrationUserID, RegistryAccess.RegistrationKey);
                // True for the versions 4 and 5 types and the PMPV20, PMPV24 and PMPV32 types.
                return type == ELicenseType.PMPV24 || type == ELicenseType.PMPV20 || type == ELicenseType.PMPV32 || type == ELicenseType.BundleV4
                       || type == ELicenseType.PMPV5 || type == ELicenseType.BundleV5;
            }
        }

        public static bool CanRemoveWatermarks
        {
            get
            {
                // Each operand reads the registry and runs its checks separately; evaluation stops
                // at the first one that is true.
                return (HasValidLicensePMP || HasRegisteredEssentialsVersion || HasRegisteredToneMappingPlugin);
            }
        }

        public static bool HasPreviousVersionLicense
        {
            get
            {
                var type = GetQuarevelProLicenseType(RegistryAccess.RegistrationUserID, RegistryAccess.RegistrationKey);
                return type == ELicenseType.PMPV5 || type == ELicenseType.BundleV5
                       || type == ELicenseType.BundleV4 || type == ELicenseType.PMPV32 || type == ELicenseType.PMPV24
                       || type == ELicenseType.PMPV20;
            }
        }

        public static bool UnregisteredVersion()
        {
            // Registered here means a Pro 6 or Pro 7 key is stored.
            return !HasRegisteredCurrentVersion;
        }

        public static bool UnregisteredVersion(EProductType productType)
        {
            // The tone-mapping plugin counts as registered with either a bundle or a plugin
            // license; every other product uses the current-version check.
            if (productType == EProductType.ToneMappingPlugin)
                return !IsRegisteredForToneMappingPlugin;
            else
                return UnregisteredVersion();
        }
    }
}
