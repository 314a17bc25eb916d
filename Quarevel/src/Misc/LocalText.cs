/*
 * Serves every user-interface string as a static property that looks up its key through one shared
 * ResourceManager. Each read returns the text in the calling thread's user interface culture, or
 * in the nearest culture the program ships. Besides the plain texts, the class builds the version
 * string from the assembly version and works out once which language the texts appear in, for code
 * that must branch on it. It also maps processing-method enum values to display names by splitting
 * two colon-separated resource texts by position. Nothing needs setting up first: the resource
 * manager is created with the type, and the language is probed on first use.
 */
using System;
using System.Globalization;
using System.IO;
using System.Resources;

namespace Quarevel.Misc
{
    /// <summary>
    /// The texts the user interface shows, read from the program's LocalText resources
    /// (LocalText.resx, embedded as Quarevel.Misc.LocalText.resources) in the user's language
    /// where the program has it, and the program's name and version.
    /// </summary>
    public static class LocalText
    {
        /// <summary>
        /// Created once with the type and shared by every getter. Its base name must equal the
        /// embedded resource name without the .resources extension, and satellite assemblies are
        /// searched for next to the same assembly. The ResourceManager keeps the resource sets it
        /// has loaded for each culture, so repeated reads do not reopen the resources.
        /// </summary>
        private static readonly ResourceManager resourceManager = new ResourceManager("Quarevel.Misc.LocalText", typeof(LocalText).Assembly);

        /// <summary>
        /// Every text property goes through here. GetString uses the calling thread's
        /// CurrentUICulture at each call and falls back through parent cultures to the neutral
        /// resources in the main assembly. It returns null when no resource in that chain has the
        /// key, and that null reaches the caller unchanged.
        /// </summary>
        private static string GetText(string name)
        {
            return resourceManager.GetString(name);
        }

        #region Program and language

        /// <summary>
        /// Read from the assembly on every access rather than stored. Each ApplicationVersion
        /// getter below reads it again; the version of a loaded assembly does not change while the
        /// program runs, so the value stays the same.
        /// </summary>
        private static Version ApplicationVersion { get { return typeof(LocalText).Assembly.GetName().Version; } }

        /// <summary>
        /// Formatted with InvariantCulture so the digits never follow the user's regional settings,
        /// which keeps the version text identical in every language.
        /// </summary>
        public static string ApplicationVersionMajor { get { return ApplicationVersion.Major.ToString(CultureInfo.InvariantCulture); } }

        public static string ApplicationVersionMinor { get { return ApplicationVersion.Minor.ToString(CultureInfo.InvariantCulture); } }

        /// <summary>The third part of the version; empty when it is 0.</summary>
        public static string ApplicationVersionRevision
        {
            // Build is the third component of System.Version. Any value of 0 or less, including
            // the -1 of a version given with only two parts, yields an empty string, which
            // ApplicationVersionFull then trims away.
            get { return ApplicationVersion.Build > 0 ? ApplicationVersion.Build.ToString(CultureInfo.InvariantCulture) : string.Empty; }
        }

        /// <summary>The version as shown to the user, e.g. "6.2" or "6.2.1".</summary>
        public static string ApplicationVersionFull
        {
            get { return (ApplicationVersionMajor + "." + ApplicationVersionMinor + "." + ApplicationVersionRevision).TrimEnd('.'); }
        }

        public static string GetApplicationNameWithFullVersion(bool withBuildNumber)
        {
            // ApplicationName comes from the resources. If its key had no entry, concatenation
            // would treat the null as empty and the result would start with a space.
            string text = ApplicationName + " " + ApplicationVersionFull;
            return withBuildNumber ? string.Format(CultureInfo.InvariantCulture, "{0} (build {1})", text, ApplicationVersion.Revision) : text;
        }

        /// <summary>
        /// Null until TextLanguage is first read. From then on it holds the two-letter code for the
        /// rest of the process, so later changes to CurrentUICulture do not alter it, while GetText
        /// keeps following the culture of each call.
        /// </summary>
        private static string textLanguage;

        /// <summary>
        /// Two-letter code of the language the texts are shown in: the user interface culture's,
        /// or a parent's, when the program has a satellite resource assembly for it, else English.
        /// </summary>
        private static string TextLanguage
        {
            get
            {
                if (textLanguage == null)
                {
                    // Set before probing so the field is never left null. If no culture in the
                    // chain has a satellite assembly, "en" remains, the language of the neutral
                    // resources.
                    textLanguage = "en";
                    // Walks from the user interface culture through Parent and stops before
                    // InvariantCulture. For fr-CA it tries fr-CA, then fr, then ends; the first
                    // culture that has a satellite assembly wins.
                    for (CultureInfo culture = CultureInfo.CurrentUICulture; !culture.Equals(CultureInfo.InvariantCulture); culture = culture.Parent)
                    {
                        try
                        {
                            // Only the success of this load matters; the returned assembly is
                            // discarded. A missing satellite raises FileNotFoundException, which
                            // derives from IOException, so the catch moves the loop on to the
                            // parent culture.
                            typeof(LocalText).Assembly.GetSatelliteAssembly(culture);
                            // Only the language part is kept. A satellite found for ja-JP gives
                            // "ja", the same as one found for ja, and that code is what the
                            // IsLanguage tests compare against.
                            textLanguage = culture.TwoLetterISOLanguageName;
                            break;
                        }
                        catch (IOException)
                        {
                        }
                    }
                }
                return textLanguage;
            }
        }

        /// <summary>
        /// True both for English cultures and for any culture without a satellite assembly, because
        /// both leave TextLanguage at "en". A user whose UI culture has no satellite therefore
        /// counts as default here.
        /// </summary>
        public static bool IsDefaultLanguage { get { return TextLanguage == "en"; } }

        /// <summary>
        /// The tests compare the two-letter code exactly, so regional variants collapse to their
        /// language. Both fr-CH and fr-FR count as French when that culture or fr has a satellite.
        /// </summary>
        public static bool IsLanguageFrench { get { return TextLanguage == "fr"; } }

        public static bool IsLanguageGerman { get { return TextLanguage == "de"; } }

        public static bool IsLanguageItalian { get { return TextLanguage == "it"; } }

        /// <summary>
        /// Only these five languages have a test. A satellite for any other language gives a
        /// TextLanguage for which all five are false.
        /// </summary>
        public static bool IsLanguageJapanese { get { return TextLanguage == "ja"; } }

        #endregion

        #region Method names

        /// <summary>
        /// Each method's position here is its index into the colon-separated TextMethodNamesTM
        /// text. This order must match the order of the names in LocalText.resx and in every
        /// satellite, and adding a method means appending a name to every translation too.
        /// </summary>
        private static readonly EToneMappingMethod[] toneMappingMethods =
        {
            EToneMappingMethod.DetailsEnhancer, EToneMappingMethod.ToneCompressor, EToneMappingMethod.ToneBalancer, EToneMappingMethod.ContrastOptimizer
        };

        /// <summary>
        /// Same positional pairing with TextMethodNamesFusion. There are five entries, so every
        /// translation of that text needs at least five colon-separated names, in this order.
        /// </summary>
        private static readonly EBlendingType[] fusionMethods =
        {
            EBlendingType.Adjust, EBlendingType.Realistic, EBlendingType.Intensive, EBlendingType.Average, EBlendingType.TwoImages
        };

        /// <summary>The name of a tone-mapping method, as TextMethodNamesTM lists it.</summary>
        public static string GetMethodName(EToneMappingMethod method)
        {
            // Array.IndexOf gives -1 for a method that is not in the table, which selects the
            // fallback on the next line.
            int index = Array.IndexOf(toneMappingMethods, method);
            // If TextMethodNamesTM were "A:B:C:D", ToneCompressor sits at index 1 and gets "B".
            // Split keeps any spaces around the colons, so a text written "A : B" would return "
            // B" with its space. A method outside the table shows its enum name with underscores
            // turned into spaces, untranslated. A key with no entry makes Split run on null and
            // throw.
            return index >= 0 ? TextMethodNamesTM.Split(':')[index] : method.ToString().Replace('_', ' ');
        }

        /// <summary>
        /// The name of a fusion method, as TextMethodNamesFusion lists it; method numbers below
        /// Adjust are tone-mapping methods.
        /// </summary>
        public static string GetMethodName(EBlendingType method)
        {
            // Values below Adjust go to the tone-mapping overload through a numeric cast. This
            // depends on both enums using the same numbers for those methods, because the cast
            // keeps the value, not the name.
            if (method < EBlendingType.Adjust)
                return GetMethodName((EToneMappingMethod)method);
            // Reached only for values at or above Adjust. Auto gets its own text because it is not
            // in fusionMethods.
            if (method == EBlendingType.Auto)
                return TextPresetThumbnailsFusionAuto;
            int index = Array.IndexOf(fusionMethods, method);
            // Intensive sits at index 2 of fusionMethods, so it takes the third colon-separated
            // name. A value that is neither a tone-mapping method, Auto, nor in the table falls
            // back to its enum name with underscores as spaces.
            return index >= 0 ? TextMethodNamesFusion.Split(':')[index] : method.ToString().Replace('_', ' ');
        }

        #endregion

        #region Texts

        /// <summary>
        /// Each getter passes its own name as the key, so the property name and the resx key are
        /// spelled alike, odd spellings included. Renaming a property does not affect the lookup,
        /// but changing the literal does, and a literal with no entry yields null. Every read is a
        /// fresh lookup in the current UI culture, so a caller that keeps a returned string keeps
        /// the language of the moment it read it. ApplicationName also feeds
        /// GetApplicationNameWithFullVersion.
        /// </summary>
        public static string ApplicationName { get { return GetText("ApplicationName"); } }
        /// <summary>
        /// BatchSelectFiles and BatchSelectFolder have no Text prefix. The prefix is part of the
        /// key and is not added by GetText, so these keys are looked up exactly as written.
        /// </summary>
        public static string BatchSelectFiles { get { return GetText("BatchSelectFiles"); } }
        public static string BatchSelectFolder { get { return GetText("BatchSelectFolder"); } }
        public static string TextAlignmentPresets { get { return GetText("TextAlignmentPresets"); } }
        public static string TextAllExtensionLabel { get { return GetText("TextAllExtensionLabel"); } }
        public static string TextBatchAdvSelHelpAuto { get { return GetText("TextBatchAdvSelHelpAuto"); } }
        public static string TextBatchAdvSelHelpPartial { get { return GetText("TextBatchAdvSelHelpPartial"); } }
        public static string TextBatchCustomSettingsColumnName { get { return GetText("TextBatchCustomSettingsColumnName"); } }
        public static string TextBatchCustomSettingsColumnType { get { return GetText("TextBatchCustomSettingsColumnType"); } }
        public static string TextBatchErrorNoProcess { get { return GetText("TextBatchErrorNoProcess"); } }
        public static string TextBatchGhostingMaskFileErrorLoad { get { return GetText("TextBatchGhostingMaskFileErrorLoad"); } }
        public static string TextBatchPluginButtonChooseExistingPreset { get { return GetText("TextBatchPluginButtonChooseExistingPreset"); } }
        public static string TextBatchPluginButtonChooseNewPreset { get { return GetText("TextBatchPluginButtonChooseNewPreset"); } }
        public static string TextBatchPluginTitlePreview { get { return GetText("TextBatchPluginTitlePreview"); } }
        public static string TextBatchPluginTooltipChooseExistingPreset { get { return GetText("TextBatchPluginTooltipChooseExistingPreset"); } }
        public static string TextBatchPluginTooltipChooseNewPreset { get { return GetText("TextBatchPluginTooltipChooseNewPreset"); } }
        public static string TextBatchPreviewApplyToAll { get { return GetText("TextBatchPreviewApplyToAll"); } }
        public static string TextBatchPreviewBracketsAutoLoaded { get { return GetText("TextBatchPreviewBracketsAutoLoaded"); } }
        public static string TextBatchPreviewDialogParagraph1 { get { return GetText("TextBatchPreviewDialogParagraph1"); } }
        public static string TextBatchPreviewDialogParagraph2 { get { return GetText("TextBatchPreviewDialogParagraph2"); } }
        /// <summary>
        /// Titles and texts come as separate keys, such as the ErrorAllSetsTitle and
        /// ErrorAllSetsText pair. Each is looked up on its own, so one can resolve in a satellite
        /// while the other falls back to the neutral resources when a translation lacks it.
        /// </summary>
        public static string TextBatchPreviewErrorAllSetsText { get { return GetText("TextBatchPreviewErrorAllSetsText"); } }
        public static string TextBatchPreviewErrorAllSetsTitle { get { return GetText("TextBatchPreviewErrorAllSetsTitle"); } }
        public static string TextBatchPreviewErrorProcessingSet { get { return GetText("TextBatchPreviewErrorProcessingSet"); } }
        public static string TextBatchPreviewErrorSomeSetsText { get { return GetText("TextBatchPreviewErrorSomeSetsText"); } }
        public static string TextBatchPreviewErrorSomeSetsTitle { get { return GetText("TextBatchPreviewErrorSomeSetsTitle"); } }
        /// <summary>
        /// These pieces come in singular and plural pairs. Nothing here chooses between them by
        /// count; the caller picks the key. Each piece is a separate lookup in whatever UI culture
        /// the calling thread has at that moment.
        /// </summary>
        public static string TextBatchPreviewKeepMergeOptionsAllNames { get { return GetText("TextBatchPreviewKeepMergeOptionsAllNames"); } }
        public static string TextBatchPreviewKeepMergeOptionsWordAnd { get { return GetText("TextBatchPreviewKeepMergeOptionsWordAnd"); } }
        public static string TextBatchPreviewKeepMergeOptionsWordBoxPlural { get { return GetText("TextBatchPreviewKeepMergeOptionsWordBoxPlural"); } }
        public static string TextBatchPreviewKeepMergeOptionsWordBoxSingular { get { return GetText("TextBatchPreviewKeepMergeOptionsWordBoxSingular"); } }
        public static string TextBatchPreviewKeepMergeOptionsWordOptionPlural { get { return GetText("TextBatchPreviewKeepMergeOptionsWordOptionPlural"); } }
        public static string TextBatchPreviewKeepMergeOptionsWordOptionSingular { get { return GetText("TextBatchPreviewKeepMergeOptionsWordOptionSingular"); } }
        public static string TextBatchPreviewKeepMergeOptionsWordThemPlural { get { return GetText("TextBatchPreviewKeepMergeOptionsWordThemPlural"); } }
        public static string TextBatchPreviewKeepMergeOptionsWordThemSingular { get { return GetText("TextBatchPreviewKeepMergeOptionsWordThemSingular"); } }
        public static string TextBatchPreviewNoPresetsSet { get { return GetText("TextBatchPreviewNoPresetsSet"); } }
        public static string TextBatchPreviewNotAllPresetsSet { get { return GetText("TextBatchPreviewNotAllPresetsSet"); } }
        public static string TextBatchPreviewNotifPreviewText { get { return GetText("TextBatchPreviewNotifPreviewText"); } }
        public static string TextBatchPreviewNotifPreviewTitle { get { return GetText("TextBatchPreviewNotifPreviewTitle"); } }
        public static string TextBatchPreviewQuitDialogCancelButton { get { return GetText("TextBatchPreviewQuitDialogCancelButton"); } }
        public static string TextBatchPreviewQuitDialogQuitButton { get { return GetText("TextBatchPreviewQuitDialogQuitButton"); } }
        public static string TextBatchPreviewQuitDialogText { get { return GetText("TextBatchPreviewQuitDialogText"); } }
        public static string TextBatchPreviewQuitDialogTitle { get { return GetText("TextBatchPreviewQuitDialogTitle"); } }
        public static string TextBatchPreviewTitle { get { return GetText("TextBatchPreviewTitle"); } }
        public static string TextBatchPreviewWarningAbandonSettings { get { return GetText("TextBatchPreviewWarningAbandonSettings"); } }
        public static string TextBatchPreviewWarningSettingsLost { get { return GetText("TextBatchPreviewWarningSettingsLost"); } }
        public static string TextBatchSelectOnePresetItem { get { return GetText("TextBatchSelectOnePresetItem"); } }
        public static string TextBatchSettingsTypeCustom { get { return GetText("TextBatchSettingsTypeCustom"); } }
        public static string TextBatchSettingsTypePreset { get { return GetText("TextBatchSettingsTypePreset"); } }
        public static string TextBatchSettingsTypeUserPreset { get { return GetText("TextBatchSettingsTypeUserPreset"); } }
        public static string TextBatchSubfolderTypeGrouped { get { return GetText("TextBatchSubfolderTypeGrouped"); } }
        public static string TextBatchSubfolderTypeSequential { get { return GetText("TextBatchSubfolderTypeSequential"); } }
        public static string TextBatchTooltipButtonClearList { get { return GetText("TextBatchTooltipButtonClearList"); } }
        public static string TextBatchTooltipButtonRemoveSetting { get { return GetText("TextBatchTooltipButtonRemoveSetting"); } }
        public static string TextBatchTooltipButtonUpdateSettings { get { return GetText("TextBatchTooltipButtonUpdateSettings"); } }
        public static string TextBatchTooltipResizeProportionally { get { return GetText("TextBatchTooltipResizeProportionally"); } }
        public static string TextBlendWithEvPhoto { get { return GetText("TextBlendWithEvPhoto"); } }
        public static string TextBlendWithOriginalPhoto { get { return GetText("TextBlendWithOriginalPhoto"); } }
        public static string TextBlendingProcessingAbort { get { return GetText("TextBlendingProcessingAbort"); } }
        public static string TextBlendingProcessingCancel { get { return GetText("TextBlendingProcessingCancel"); } }
        public static string TextBlendingProcessingStatus { get { return GetText("TextBlendingProcessingStatus"); } }
        public static string TextBlendingProcessingTitle { get { return GetText("TextBlendingProcessingTitle"); } }
        /// <summary>
        /// No member of this class enumerates these category texts; each is read by name where it
        /// is used. A new category therefore needs both a property here and an entry in the
        /// resources.
        /// </summary>
        public static string TextBuiltinPresetsArchitecture { get { return GetText("TextBuiltinPresetsArchitecture"); } }
        public static string TextBuiltinPresetsArtistic { get { return GetText("TextBuiltinPresetsArtistic"); } }
        public static string TextBuiltinPresetsBlackAndWhite { get { return GetText("TextBuiltinPresetsBlackAndWhite"); } }
        public static string TextBuiltinPresetsContrastOptimizer { get { return GetText("TextBuiltinPresetsContrastOptimizer"); } }
        public static string TextBuiltinPresetsDetailsEnhancer { get { return GetText("TextBuiltinPresetsDetailsEnhancer"); } }
        public static string TextBuiltinPresetsExposureFusion { get { return GetText("TextBuiltinPresetsExposureFusion"); } }
        public static string TextBuiltinPresetsRealistic { get { return GetText("TextBuiltinPresetsRealistic"); } }
        public static string TextBuiltinPresetsShortList { get { return GetText("TextBuiltinPresetsShortList"); } }
        public static string TextBuiltinPresetsToneBalancer { get { return GetText("TextBuiltinPresetsToneBalancer"); } }
        public static string TextBuiltinPresetsToneCompressor { get { return GetText("TextBuiltinPresetsToneCompressor"); } }
        public static string TextButtonProcessToLightroom { get { return GetText("TextButtonProcessToLightroom"); } }
        public static string TextCancelButtonText { get { return GetText("TextCancelButtonText"); } }
        public static string TextCmbSelectBlending { get { return GetText("TextCmbSelectBlending"); } }
        /// <summary>
        /// These levels are declared in alphabetical order, not by strength. Declaration order has
        /// no effect, since each property is looked up by its key alone. TextCmbTmMediuum is
        /// spelled the same way in the property and the key.
        /// </summary>
        public static string TextCmbTmHigh { get { return GetText("TextCmbTmHigh"); } }
        public static string TextCmbTmLow { get { return GetText("TextCmbTmLow"); } }
        public static string TextCmbTmMediuum { get { return GetText("TextCmbTmMediuum"); } }
        public static string TextCmbTmVeryHigh { get { return GetText("TextCmbTmVeryHigh"); } }
        public static string TextCmbTmVeryLow { get { return GetText("TextCmbTmVeryLow"); } }
        /// <summary>
        /// The white-balance texts are split across this list: TextCmbWbAsshot sits here, and
        /// TextCmbWbAuto to TextCmbWbTungsten come further down. Their position in the class does
        /// not matter.
        /// </summary>
        public static string TextCmbWbAsshot { get { return GetText("TextCmbWbAsshot"); } }
        public static string TextMsgSaveChanges { get { return GetText("TextMsgSaveChanges"); } }
        public static string TextMsgErrOpenFile { get { return GetText("TextMsgErrOpenFile"); } }
        /// <summary>
        /// Captions are returned exactly as stored. Any access-key marker or trailing ellipsis has
        /// to be part of the resource text itself, because nothing here adds one.
        /// </summary>
        public static string TextMainMenuFile { get { return GetText("TextMainMenuFile"); } }
        public static string TextMainMenuOpen { get { return GetText("TextMainMenuOpen"); } }
        public static string TextMainMenuSaveAs { get { return GetText("TextMainMenuSaveAs"); } }
        public static string TextMainMenuClose { get { return GetText("TextMainMenuClose"); } }
        public static string TextMainMenuExit { get { return GetText("TextMainMenuExit"); } }
        public static string TextMainMenuProcess { get { return GetText("TextMainMenuProcess"); } }
        public static string TextMainMenuGenerateHdr { get { return GetText("TextMainMenuGenerateHdr"); } }
        public static string TextMainMenuToneMap { get { return GetText("TextMainMenuToneMap"); } }
        public static string TextMainMenuBlend { get { return GetText("TextMainMenuBlend"); } }
        public static string TextMainMenuFinishingTouch { get { return GetText("TextMainMenuFinishingTouch"); } }
        public static string TextMainMenuBatch { get { return GetText("TextMainMenuBatch"); } }
        public static string TextMainMenuSingleFile { get { return GetText("TextMainMenuSingleFile"); } }
        public static string TextMainMenuView { get { return GetText("TextMainMenuView"); } }
        public static string TextMainMenuPresetThumbnails { get { return GetText("TextMainMenuPresetThumbnails"); } }
        public static string TextMainMenuTogglePresets { get { return GetText("TextMainMenuTogglePresets"); } }
        public static string TextMainMenuHdrHistogram { get { return GetText("TextMainMenuHdrHistogram"); } }
        public static string TextMainMenuHistogram { get { return GetText("TextMainMenuHistogram"); } }
        public static string TextMainMenuCompareHistograms { get { return GetText("TextMainMenuCompareHistograms"); } }
        public static string TextMainMenuImageInfo { get { return GetText("TextMainMenuImageInfo"); } }
        public static string TextMainMenuEmbeddedSettings { get { return GetText("TextMainMenuEmbeddedSettings"); } }
        public static string TextMainMenuOptions { get { return GetText("TextMainMenuOptions"); } }
        public static string TextMainMenuRawOptions { get { return GetText("TextMainMenuRawOptions"); } }
        public static string TextMainMenuHelp { get { return GetText("TextMainMenuHelp"); } }
        public static string TextMainMenuHelpContents { get { return GetText("TextMainMenuHelpContents"); } }
        public static string TextMainMenuRegister { get { return GetText("TextMainMenuRegister"); } }
        public static string TextEntryEVFormSameExposure { get { return GetText("TextEntryEVFormSameExposure"); } }
        public static string TextEntryEVFormSetSpacing { get { return GetText("TextEntryEVFormSetSpacing"); } }
        public static string TextEntryEVFormTitle { get { return GetText("TextEntryEVFormTitle"); } }
        public static string TextGhostingSelectionHelp { get { return GetText("TextGhostingSelectionHelp"); } }
        public static string TextGhostingSelectionHelpAutomatic { get { return GetText("TextGhostingSelectionHelpAutomatic"); } }
        public static string TextGhostingSelectionRemoveRegion { get { return GetText("TextGhostingSelectionRemoveRegion"); } }
        public static string TextGhostingSelectionSaveMask { get { return GetText("TextGhostingSelectionSaveMask"); } }
        public static string TextGhostingSelectionSaveMaskFailed { get { return GetText("TextGhostingSelectionSaveMaskFailed"); } }
        public static string TextGhostingSelectionTitle { get { return GetText("TextGhostingSelectionTitle"); } }
        /// <summary>
        /// These registration messages are plain lookups; nothing in this class checks or formats
        /// the text they describe.
        /// </summary>
        public static string TextMsgRegInvalidKey { get { return GetText("TextMsgRegInvalidKey"); } }
        public static string TextMsgRegKeyOfAnotherVersion { get { return GetText("TextMsgRegKeyOfAnotherVersion"); } }
        public static string TextBtnCancel { get { return GetText("TextBtnCancel"); } }
        public static string TextCmbWbAuto { get { return GetText("TextCmbWbAuto"); } }
        public static string TextCmbWbCloudy { get { return GetText("TextCmbWbCloudy"); } }
        public static string TextCmbWbCustom { get { return GetText("TextCmbWbCustom"); } }
        public static string TextCmbWbDaylight { get { return GetText("TextCmbWbDaylight"); } }
        public static string TextCmbWbFluo { get { return GetText("TextCmbWbFluo"); } }
        public static string TextCmbWbShade { get { return GetText("TextCmbWbShade"); } }
        public static string TextCmbWbTungsten { get { return GetText("TextCmbWbTungsten"); } }
        public static string TextContinueButtonText { get { return GetText("TextContinueButtonText"); } }
        public static string TextCropRatiosTexts { get { return GetText("TextCropRatiosTexts"); } }
        public static string TextDiscardSelectionsNewMethod { get { return GetText("TextDiscardSelectionsNewMethod"); } }
        public static string TextDiscardSelectionsNewPreset { get { return GetText("TextDiscardSelectionsNewPreset"); } }
        public static string TextDiscardSelectionsPreviousSession { get { return GetText("TextDiscardSelectionsPreviousSession"); } }
        public static string TextDiscardSelectionsUndoClicked { get { return GetText("TextDiscardSelectionsUndoClicked"); } }
        public static string TextDng16BitLabel { get { return GetText("TextDng16BitLabel"); } }
        public static string TextDng8BitLabel { get { return GetText("TextDng8BitLabel"); } }
        public static string TextEFR_BtnOK { get { return GetText("TextEFR_BtnOK"); } }
        public static string TextEFR_LabelPreset { get { return GetText("TextEFR_LabelPreset"); } }
        public static string TextEFR_Title { get { return GetText("TextEFR_Title"); } }
        public static string TextEFR_UseXMPFile { get { return GetText("TextEFR_UseXMPFile"); } }
        /// <summary>
        /// Method names and value texts come in pairs per method, such as
        /// TextEmbeddedSettingsMethodNameDE with TextEmbeddedSettingsValuesDE. Each is its own key,
        /// so a translation has to supply both.
        /// </summary>
        public static string TextEmbeddedSettingsMethodNameAdjust { get { return GetText("TextEmbeddedSettingsMethodNameAdjust"); } }
        public static string TextEmbeddedSettingsMethodNameContrastOptimizer { get { return GetText("TextEmbeddedSettingsMethodNameContrastOptimizer"); } }
        public static string TextEmbeddedSettingsMethodNameDE { get { return GetText("TextEmbeddedSettingsMethodNameDE"); } }
        public static string TextEmbeddedSettingsMethodNameIntensive { get { return GetText("TextEmbeddedSettingsMethodNameIntensive"); } }
        public static string TextEmbeddedSettingsMethodNameRealistic { get { return GetText("TextEmbeddedSettingsMethodNameRealistic"); } }
        public static string TextEmbeddedSettingsMethodNameTC { get { return GetText("TextEmbeddedSettingsMethodNameTC"); } }
        public static string TextEmbeddedSettingsMethodNameToneBalancer { get { return GetText("TextEmbeddedSettingsMethodNameToneBalancer"); } }
        public static string TextEmbeddedSettingsNoValue { get { return GetText("TextEmbeddedSettingsNoValue"); } }
        public static string TextEmbeddedSettingsValuesAdjust { get { return GetText("TextEmbeddedSettingsValuesAdjust"); } }
        public static string TextEmbeddedSettingsValuesContrastOptimizer { get { return GetText("TextEmbeddedSettingsValuesContrastOptimizer"); } }
        public static string TextEmbeddedSettingsValuesDE { get { return GetText("TextEmbeddedSettingsValuesDE"); } }
        public static string TextEmbeddedSettingsValuesIntensive { get { return GetText("TextEmbeddedSettingsValuesIntensive"); } }
        public static string TextEmbeddedSettingsValuesRealistic { get { return GetText("TextEmbeddedSettingsValuesRealistic"); } }
        /// <summary>
        /// The separator is text like any other and is returned as stored, spaces included; GetText
        /// trims nothing.
        /// </summary>
        public static string TextEmbeddedSettingsValuesSeparator { get { return GetText("TextEmbeddedSettingsValuesSeparator"); } }
        public static string TextEmbeddedSettingsValuesTB { get { return GetText("TextEmbeddedSettingsValuesTB"); } }
        public static string TextEmbeddedSettingsValuesTC { get { return GetText("TextEmbeddedSettingsValuesTC"); } }
        public static string TextEmbeddedSettingsYesValue { get { return GetText("TextEmbeddedSettingsYesValue"); } }
        public static string TextEntryEVFormMissingMetadata { get { return GetText("TextEntryEVFormMissingMetadata"); } }
        public static string TextEntryEVFormMissingMetadataAbreviationOfSecond { get { return GetText("TextEntryEVFormMissingMetadataAbreviationOfSecond"); } }
        public static string TextEntryEVFormMissingMetadataEstimationInfo { get { return GetText("TextEntryEVFormMissingMetadataEstimationInfo"); } }
        public static string TextFT_BtnDone { get { return GetText("TextFT_BtnDone"); } }
        public static string TextFT_BtnReset { get { return GetText("TextFT_BtnReset"); } }
        public static string TextFT_ChkShowAfterProcessing { get { return GetText("TextFT_ChkShowAfterProcessing"); } }
        public static string TextFT_LabelsContrastCurve { get { return GetText("TextFT_LabelsContrastCurve"); } }
        public static string TextFT_LabelsSharpeningAdjustments { get { return GetText("TextFT_LabelsSharpeningAdjustments"); } }
        public static string TextFT_PresetsContrast { get { return GetText("TextFT_PresetsContrast"); } }
        public static string TextFT_PresetsSharpening { get { return GetText("TextFT_PresetsSharpening"); } }
        public static string TextFT_TbpContrast { get { return GetText("TextFT_TbpContrast"); } }
        public static string TextFT_TbpCrop { get { return GetText("TextFT_TbpCrop"); } }
        public static string TextFT_TbpSharpening { get { return GetText("TextFT_TbpSharpening"); } }
        public static string TextFT_TbpStraightening { get { return GetText("TextFT_TbpStraightening"); } }
        public static string TextFT_Title { get { return GetText("TextFT_Title"); } }
        public static string TextFileBatchAve { get { return GetText("TextFileBatchAve"); } }
        public static string TextFileBatchResfolder { get { return GetText("TextFileBatchResfolder"); } }
        public static string TextFileConvResfolder { get { return GetText("TextFileConvResfolder"); } }
        public static string TextFileExistsTitle { get { return GetText("TextFileExistsTitle"); } }
        /// <summary>
        /// File-name suffixes are localised like the rest, so reads under two UI cultures can give
        /// two different suffixes. GetText returns them as stored, and nothing here filters the
        /// characters they contain.
        /// </summary>
        public static string TextFileSuffixContrastOptimizer { get { return GetText("TextFileSuffixContrastOptimizer"); } }
        public static string TextFileSuffixDetailsEnhancer { get { return GetText("TextFileSuffixDetailsEnhancer"); } }
        public static string TextFileSuffixFusion2Images { get { return GetText("TextFileSuffixFusion2Images"); } }
        public static string TextFileSuffixFusionAuto { get { return GetText("TextFileSuffixFusionAuto"); } }
        public static string TextFileSuffixFusionAverage { get { return GetText("TextFileSuffixFusionAverage"); } }
        public static string TextFileSuffixFusionIntensive { get { return GetText("TextFileSuffixFusionIntensive"); } }
        public static string TextFileSuffixFusionInterior { get { return GetText("TextFileSuffixFusionInterior"); } }
        public static string TextFileSuffixFusionNatural { get { return GetText("TextFileSuffixFusionNatural"); } }
        public static string TextFileSuffixToneBalancer { get { return GetText("TextFileSuffixToneBalancer"); } }
        public static string TextFileSuffixToneCompressor { get { return GetText("TextFileSuffixToneCompressor"); } }
        public static string TextGenHdrProgressTitle { get { return GetText("TextGenHdrProgressTitle"); } }
        public static string TextGenerateHdrAndAlign { get { return GetText("TextGenerateHdrAndAlign"); } }
        public static string TextGenerateHdrProcessButton { get { return GetText("TextGenerateHdrProcessButton"); } }
        public static string TextGenerateHdrWithAlignDeghosting { get { return GetText("TextGenerateHdrWithAlignDeghosting"); } }
        public static string TextGenerateHdrWithDeghosting { get { return GetText("TextGenerateHdrWithDeghosting"); } }
        public static string TextGhostingMaskFileDialogMask { get { return GetText("TextGhostingMaskFileDialogMask"); } }
        public static string TextHdrGenerationCancel { get { return GetText("TextHdrGenerationCancel"); } }
        public static string TextHdrProcessingDetectGhosts { get { return GetText("TextHdrProcessingDetectGhosts"); } }
        public static string TextImportReportAndXMore { get { return GetText("TextImportReportAndXMore"); } }
        public static string TextInitialNoMethodText { get { return GetText("TextInitialNoMethodText"); } }
        public static string TextJpeg8BitLabel { get { return GetText("TextJpeg8BitLabel"); } }
        public static string TextLabelReadFromExif { get { return GetText("TextLabelReadFromExif"); } }
        public static string TextLargeFileToneMappingDone { get { return GetText("TextLargeFileToneMappingDone"); } }
        public static string TextLensCorrectingImage { get { return GetText("TextLensCorrectingImage"); } }
        public static string TextLensCorrectionSelectCompatible { get { return GetText("TextLensCorrectionSelectCompatible"); } }
        public static string TextMenuToneMappingRedo { get { return GetText("TextMenuToneMappingRedo"); } }
        public static string TextMenuToneMappingUndo { get { return GetText("TextMenuToneMappingUndo"); } }
        public static string TextMessNotifDeghostingWithRE { get { return GetText("TextMessNotifDeghostingWithRE"); } }
        public static string TextMessNotifPanoWithAlign { get { return GetText("TextMessNotifPanoWithAlign"); } }
        /// <summary>
        /// None of these single-name keys feeds GetMethodName, which reads only TextMethodNamesTM,
        /// TextMethodNamesFusion and TextPresetThumbnailsFusionAuto. Changing one of these texts
        /// does not change what GetMethodName returns.
        /// </summary>
        public static string TextMethodNameBlendingAdjust { get { return GetText("TextMethodNameBlendingAdjust"); } }
        public static string TextMethodNameBlendingIntensive { get { return GetText("TextMethodNameBlendingIntensive"); } }
        public static string TextMethodNameBlendingRealistic { get { return GetText("TextMethodNameBlendingRealistic"); } }
        public static string TextMethodNameContrastOptimizer { get { return GetText("TextMethodNameContrastOptimizer"); } }
        public static string TextMethodNameDetailsEnhancer { get { return GetText("TextMethodNameDetailsEnhancer"); } }
        public static string TextMethodNameToneBalancer { get { return GetText("TextMethodNameToneBalancer"); } }
        public static string TextMethodNameToneCompressor { get { return GetText("TextMethodNameToneCompressor"); } }
        /// <summary>
        /// This is the colon-separated list read by GetMethodName(EBlendingType). Its names must
        /// follow the order of fusionMethods with Adjust first, and no name may itself contain a
        /// colon, since every colon starts a new part.
        /// </summary>
        public static string TextMethodNamesFusion { get { return GetText("TextMethodNamesFusion"); } }
        /// <summary>
        /// The same rule applies to the tone-mapping list, in the order DetailsEnhancer,
        /// ToneCompressor, ToneBalancer, ContrastOptimizer set by toneMappingMethods. Any parts
        /// after the fourth are never read.
        /// </summary>
        public static string TextMethodNamesTM { get { return GetText("TextMethodNamesTM"); } }
        public static string TextMsgBatchCombinationInfo { get { return GetText("TextMsgBatchCombinationInfo"); } }
        public static string TextMsgBatchCustomLocationDoesntExist { get { return GetText("TextMsgBatchCustomLocationDoesntExist"); } }
        public static string TextMsgBatchErrCreatingOutFolder { get { return GetText("TextMsgBatchErrCreatingOutFolder"); } }
        public static string TextMsgBatchErrNoFiles { get { return GetText("TextMsgBatchErrNoFiles"); } }
        public static string TextMsgBatchErrNoSetsFound { get { return GetText("TextMsgBatchErrNoSetsFound"); } }
        public static string TextMsgBatchErrNotEnoughFilesToProcessAtTime { get { return GetText("TextMsgBatchErrNotEnoughFilesToProcessAtTime"); } }
        public static string TextMsgBatchErrNotEnoughFilesToProcessInSubfolders { get { return GetText("TextMsgBatchErrNotEnoughFilesToProcessInSubfolders"); } }
        public static string TextMsgBatchErrPartSelNone { get { return GetText("TextMsgBatchErrPartSelNone"); } }
        public static string TextMsgBatchErrPartSelOne { get { return GetText("TextMsgBatchErrPartSelOne"); } }
        public static string TextMsgBatchNoPresetSelected { get { return GetText("TextMsgBatchNoPresetSelected"); } }
        public static string TextMsgBatchQueryPartialFolderSelect { get { return GetText("TextMsgBatchQueryPartialFolderSelect"); } }
        public static string TextMsgBatchSuffixContainsInvalidCharacters { get { return GetText("TextMsgBatchSuffixContainsInvalidCharacters"); } }
        public static string TextMsgBatchSuffixTooLong { get { return GetText("TextMsgBatchSuffixTooLong"); } }
        public static string TextMsgConvErrNoInput { get { return GetText("TextMsgConvErrNoInput"); } }
        /// <summary>
        /// The orientation message is split into many keys, one per phrase. GetText returns each as
        /// stored, so any spacing and punctuation between phrases has to come from the stored texts
        /// or from the caller that joins them.
        /// </summary>
        public static string TextMsgDifferentOrientationDifferentSize { get { return GetText("TextMsgDifferentOrientationDifferentSize"); } }
        public static string TextMsgDifferentOrientationDifferentSizeCrop { get { return GetText("TextMsgDifferentOrientationDifferentSizeCrop"); } }
        public static string TextMsgDifferentOrientationDontRotate { get { return GetText("TextMsgDifferentOrientationDontRotate"); } }
        public static string TextMsgDifferentOrientationOneOfThePhotosIs { get { return GetText("TextMsgDifferentOrientationOneOfThePhotosIs"); } }
        public static string TextMsgDifferentOrientationPhoto { get { return GetText("TextMsgDifferentOrientationPhoto"); } }
        public static string TextMsgDifferentOrientationPhotos { get { return GetText("TextMsgDifferentOrientationPhotos"); } }
        public static string TextMsgDifferentOrientationRotate { get { return GetText("TextMsgDifferentOrientationRotate"); } }
        public static string TextMsgDifferentOrientationSomeOfThePhotosAre { get { return GetText("TextMsgDifferentOrientationSomeOfThePhotosAre"); } }
        public static string TextMsgDifferentOrientationToTheLeft { get { return GetText("TextMsgDifferentOrientationToTheLeft"); } }
        public static string TextMsgDifferentOrientationToTheRight { get { return GetText("TextMsgDifferentOrientationToTheRight"); } }
        public static string TextMsgDifferentOrientationWhileAnotherPhotosIs { get { return GetText("TextMsgDifferentOrientationWhileAnotherPhotosIs"); } }
        public static string TextMsgDifferentOrientationWhileOtherPhotosAre { get { return GetText("TextMsgDifferentOrientationWhileOtherPhotosAre"); } }
        public static string TextMsgDifferentOrientationWhileTheOtherIs { get { return GetText("TextMsgDifferentOrientationWhileTheOtherIs"); } }
        public static string TextMsgDifferentOrientationWhileTheOthersAre { get { return GetText("TextMsgDifferentOrientationWhileTheOthersAre"); } }
        public static string TextMsgErrBadFileType { get { return GetText("TextMsgErrBadFileType"); } }
        public static string TextMsgErrBlendingProcess { get { return GetText("TextMsgErrBlendingProcess"); } }
        public static string TextMsgErrDim { get { return GetText("TextMsgErrDim"); } }
        public static string TextMsgErrLoadThumb { get { return GetText("TextMsgErrLoadThumb"); } }
        public static string TextMsgErrProcessNoImages { get { return GetText("TextMsgErrProcessNoImages"); } }
        public static string TextMsgErrProcessTM { get { return GetText("TextMsgErrProcessTM"); } }
        public static string TextMsgErrSaveFile { get { return GetText("TextMsgErrSaveFile"); } }
        public static string TextMsgErrSaveFileReason { get { return GetText("TextMsgErrSaveFileReason"); } }
        public static string TextMsgErrShowFinishingTouch { get { return GetText("TextMsgErrShowFinishingTouch"); } }
        public static string TextMsgLensCorrectionNoLenses { get { return GetText("TextMsgLensCorrectionNoLenses"); } }
        public static string TextMsgOutOfMemCombine { get { return GetText("TextMsgOutOfMemCombine"); } }
        public static string TextMsgOutOfMemCombineNoMoreMem { get { return GetText("TextMsgOutOfMemCombineNoMoreMem"); } }
        public static string TextMsgOutOfMemFusion { get { return GetText("TextMsgOutOfMemFusion"); } }
        public static string TextMsgOutOfMemTonemapping { get { return GetText("TextMsgOutOfMemTonemapping"); } }
        public static string TextMsgOutOfMemTonemappingPreview { get { return GetText("TextMsgOutOfMemTonemappingPreview"); } }
        public static string TextMsgOutOfMemTonemappingSingleImage { get { return GetText("TextMsgOutOfMemTonemappingSingleImage"); } }
        public static string TextMsgOutOfMemory { get { return GetText("TextMsgOutOfMemory"); } }
        public static string TextMsgOutOfMemory16bitDepth { get { return GetText("TextMsgOutOfMemory16bitDepth"); } }
        public static string TextMsgOutOfMemoryDeghosting { get { return GetText("TextMsgOutOfMemoryDeghosting"); } }
        public static string TextMsgOutOfMemoryRawPhotos { get { return GetText("TextMsgOutOfMemoryRawPhotos"); } }
        public static string TextMsgOutOfMemoryTooManyPhotos { get { return GetText("TextMsgOutOfMemoryTooManyPhotos"); } }
        public static string TextMsgOverwriteFilePrompt { get { return GetText("TextMsgOverwriteFilePrompt"); } }
        public static string TextMsgRegFutureVersionRegistered { get { return GetText("TextMsgRegFutureVersionRegistered"); } }
        public static string TextMsgRegOk { get { return GetText("TextMsgRegOk"); } }
        public static string TextMsgSourcePhotosRotated { get { return GetText("TextMsgSourcePhotosRotated"); } }
        /// <summary>
        /// There are seven description and title pairs numbered 1 to 7. The number is part of each
        /// key, and nothing here counts or loops over them, so an eighth pair would need its own
        /// properties and resx entries.
        /// </summary>
        public static string TextNewFeatureDescr1 { get { return GetText("TextNewFeatureDescr1"); } }
        public static string TextNewFeatureDescr2 { get { return GetText("TextNewFeatureDescr2"); } }
        public static string TextNewFeatureDescr3 { get { return GetText("TextNewFeatureDescr3"); } }
        public static string TextNewFeatureDescr4 { get { return GetText("TextNewFeatureDescr4"); } }
        public static string TextNewFeatureDescr5 { get { return GetText("TextNewFeatureDescr5"); } }
        public static string TextNewFeatureDescr6 { get { return GetText("TextNewFeatureDescr6"); } }
        public static string TextNewFeatureDescr7 { get { return GetText("TextNewFeatureDescr7"); } }
        public static string TextNewFeatureTitle1 { get { return GetText("TextNewFeatureTitle1"); } }
        public static string TextNewFeatureTitle2 { get { return GetText("TextNewFeatureTitle2"); } }
        public static string TextNewFeatureTitle3 { get { return GetText("TextNewFeatureTitle3"); } }
        public static string TextNewFeatureTitle4 { get { return GetText("TextNewFeatureTitle4"); } }
        public static string TextNewFeatureTitle5 { get { return GetText("TextNewFeatureTitle5"); } }
        public static string TextNewFeatureTitle6 { get { return GetText("TextNewFeatureTitle6"); } }
        public static string TextNewFeatureTitle7 { get { return GetText("TextNewFeatureTitle7"); } }
        public static string TextNoiseReductionAllImages { get { return GetText("TextNoiseReductionAllImages"); } }
        public static string TextNoiseReductionNormalUnderex { get { return GetText("TextNoiseReductionNormalUnderex"); } }
        public static string TextNoiseReductionUnderexOnly { get { return GetText("TextNoiseReductionUnderexOnly"); } }
        public static string TextNumberWords { get { return GetText("TextNumberWords"); } }
        public static string TextPresetThumbnailsBuiltin { get { return GetText("TextPresetThumbnailsBuiltin"); } }
        public static string TextOkButtonText { get { return GetText("TextOkButtonText"); } }
        /// <summary>
        /// GetMethodName returns this text for EBlendingType.Auto, so changing it also changes that
        /// method name wherever GetMethodName is shown.
        /// </summary>
        public static string TextPresetThumbnailsFusionAuto { get { return GetText("TextPresetThumbnailsFusionAuto"); } }
        public static string TextPresetThumbnailsPhotogrammetryAverage { get { return GetText("TextPresetThumbnailsPhotogrammetryAverage"); } }
        public static string TextPresetThumbnailsPhotogrammetryCompressorDefault { get { return GetText("TextPresetThumbnailsPhotogrammetryCompressorDefault"); } }
        public static string TextPresetThumbnailsPhotogrammetryContrastOptimizerDefault { get { return GetText("TextPresetThumbnailsPhotogrammetryContrastOptimizerDefault"); } }
        public static string TextPresetThumbnailsPhotogrammetryEnhancerBlackAndWhite { get { return GetText("TextPresetThumbnailsPhotogrammetryEnhancerBlackAndWhite"); } }
        public static string TextPresetThumbnailsPhotogrammetryEnhancerDefault { get { return GetText("TextPresetThumbnailsPhotogrammetryEnhancerDefault"); } }
        public static string TextPresetThumbnailsPhotogrammetryEnhancerEnhanced { get { return GetText("TextPresetThumbnailsPhotogrammetryEnhancerEnhanced"); } }
        public static string TextPresetThumbnailsPhotogrammetryEnhancerPainterly { get { return GetText("TextPresetThumbnailsPhotogrammetryEnhancerPainterly"); } }
        public static string TextPresetThumbnailsPhotogrammetryFusionDefault { get { return GetText("TextPresetThumbnailsPhotogrammetryFusionDefault"); } }
        public static string TextPresetThumbnailsPhotogrammetryFusionIntensive { get { return GetText("TextPresetThumbnailsPhotogrammetryFusionIntensive"); } }
        public static string TextPresetThumbnailsPhotogrammetryOptimizerEnhanced2 { get { return GetText("TextPresetThumbnailsPhotogrammetryOptimizerEnhanced2"); } }
        public static string TextPresetThumbnailsPhotogrammetryOptimizerVibrant { get { return GetText("TextPresetThumbnailsPhotogrammetryOptimizerVibrant"); } }
        public static string TextPresetThumbnailsPhotogrammetryRealisticInterior2 { get { return GetText("TextPresetThumbnailsPhotogrammetryRealisticInterior2"); } }
        public static string TextPresetThumbnailsPhotogrammetryToneBalancerDefault { get { return GetText("TextPresetThumbnailsPhotogrammetryToneBalancerDefault"); } }
        public static string TextPresetThumbnailsUser { get { return GetText("TextPresetThumbnailsUser"); } }
        public static string TextPreviewFit { get { return GetText("TextPreviewFit"); } }
        public static string TextPreviewRefresh { get { return GetText("TextPreviewRefresh"); } }
        public static string TextPreviewShowOriginal { get { return GetText("TextPreviewShowOriginal"); } }
        public static string TextPreviewSplitView { get { return GetText("TextPreviewSplitView"); } }
        public static string TextReducingNoiseOnImage { get { return GetText("TextReducingNoiseOnImage"); } }
        public static string TextResultFusionOnePresetWarning { get { return GetText("TextResultFusionOnePresetWarning"); } }
        public static string TextSF_LabelReset { get { return GetText("TextSF_LabelReset"); } }
        public static string TextSectionHideOptions { get { return GetText("TextSectionHideOptions"); } }
        public static string TextSectionShowOptions { get { return GetText("TextSectionShowOptions"); } }
        public static string TextSelectionToolBrush { get { return GetText("TextSelectionToolBrush"); } }
        public static string TextSelectionToolLasso { get { return GetText("TextSelectionToolLasso"); } }
        public static string TextSourceChooserAddPhotos { get { return GetText("TextSourceChooserAddPhotos"); } }
        public static string TextSourceChooserTitle { get { return GetText("TextSourceChooserTitle"); } }
        public static string TextTiff16BitLabel { get { return GetText("TextTiff16BitLabel"); } }
        public static string TextTiff8BitLabel { get { return GetText("TextTiff8BitLabel"); } }
        public static string TextTitleNotifDeghostingWithRE { get { return GetText("TextTitleNotifDeghostingWithRE"); } }
        public static string TextTitleNotifPanoWithAlign { get { return GetText("TextTitleNotifPanoWithAlign"); } }
        public static string TextToneMapCancel { get { return GetText("TextToneMapCancel"); } }
        public static string TextToneMappingProcessingTitle { get { return GetText("TextToneMappingProcessingTitle"); } }
        public static string TextToolTipBrushAddNewSelection { get { return GetText("TextToolTipBrushAddNewSelection"); } }
        public static string TextToolTipBrushUndoStroke { get { return GetText("TextToolTipBrushUndoStroke"); } }
        public static string TextToolTipGenHdrReduceCA { get { return GetText("TextToolTipGenHdrReduceCA"); } }
        public static string TextToolTipGenHdrReduceNoise { get { return GetText("TextToolTipGenHdrReduceNoise"); } }
        public static string TextToolTipMaxShift { get { return GetText("TextToolTipMaxShift"); } }
        public static string TextToolTipProcessButtonTM { get { return GetText("TextToolTipProcessButtonTM"); } }
        public static string TextToolTipUseXMPSettingsFile { get { return GetText("TextToolTipUseXMPSettingsFile"); } }
        public static string TextTooltipAlignmentPreset { get { return GetText("TextTooltipAlignmentPreset"); } }
        public static string TextTooltipBatchAutoLensCorrection { get { return GetText("TextTooltipBatchAutoLensCorrection"); } }
        public static string TextTooltipBatchCheckReduceNoise { get { return GetText("TextTooltipBatchCheckReduceNoise"); } }
        public static string TextTooltipBatchCheckRemoveGhosts { get { return GetText("TextTooltipBatchCheckRemoveGhosts"); } }
        public static string TextTooltipBatchIncludePerspectiveCorrection { get { return GetText("TextTooltipBatchIncludePerspectiveCorrection"); } }
        public static string TextTooltipBatchLensComboBox { get { return GetText("TextTooltipBatchLensComboBox"); } }
        public static string TextTooltipBatchLoadLensSample { get { return GetText("TextTooltipBatchLoadLensSample"); } }
        public static string TextTooltipBlendingOpacity { get { return GetText("TextTooltipBlendingOpacity"); } }
        public static string TextTooltipBrushClearAllSelections { get { return GetText("TextTooltipBrushClearAllSelections"); } }
        public static string TextTooltipBrushDetectEdges { get { return GetText("TextTooltipBrushDetectEdges"); } }
        public static string TextTooltipEnableExposureFusion { get { return GetText("TextTooltipEnableExposureFusion"); } }
        public static string TextTooltipHdrAdjust { get { return GetText("TextTooltipHdrAdjust"); } }
        public static string TextTooltipNoiseStrength { get { return GetText("TextTooltipNoiseStrength"); } }
        public static string TextTooltipPerspectiveCorrection { get { return GetText("TextTooltipPerspectiveCorrection"); } }
        public static string TextTooltipProcessButtonToLightroom { get { return GetText("TextTooltipProcessButtonToLightroom"); } }
        public static string TextTooltipResetMethodDefaults { get { return GetText("TextTooltipResetMethodDefaults"); } }
        public static string TextTooltipSaveInXmpHdr { get { return GetText("TextTooltipSaveInXmpHdr"); } }
        public static string TextTooltipSaveInXmpPreset { get { return GetText("TextTooltipSaveInXmpPreset"); } }
        public static string TextTooltipSkipHdrProcessing { get { return GetText("TextTooltipSkipHdrProcessing"); } }
        public static string TextTrialExpiredText { get { return GetText("TextTrialExpiredText"); } }
        public static string TextTrialRegisterButton { get { return GetText("TextTrialRegisterButton"); } }
        public static string TextTrialText { get { return GetText("TextTrialText"); } }
        public static string TextTrialTitle { get { return GetText("TextTrialTitle"); } }
        public static string TextTxtAlign { get { return GetText("TextTxtAlign"); } }
        public static string TextTxtAve { get { return GetText("TextTxtAve"); } }
        public static string TextTxtCombiHdr { get { return GetText("TextTxtCombiHdr"); } }
        public static string TextTxtCopiedToClipboard { get { return GetText("TextTxtCopiedToClipboard"); } }
        public static string TextTxtDurationSecond { get { return GetText("TextTxtDurationSecond"); } }
        public static string TextTxtDurationSeconds { get { return GetText("TextTxtDurationSeconds"); } }
        /// <summary>
        /// The ordinal words are declared alphabetically, not in numeric order, and TextTxtLast is
        /// a key of its own, separate from them.
        /// </summary>
        public static string TextTxtEighth { get { return GetText("TextTxtEighth"); } }
        public static string TextTxtFifth { get { return GetText("TextTxtFifth"); } }
        public static string TextTxtFirst { get { return GetText("TextTxtFirst"); } }
        public static string TextTxtFourth { get { return GetText("TextTxtFourth"); } }
        public static string TextTxtFrame { get { return GetText("TextTxtFrame"); } }
        public static string TextTxtGenerateExposures { get { return GetText("TextTxtGenerateExposures"); } }
        public static string TextTxtLast { get { return GetText("TextTxtLast"); } }
        public static string TextTxtLensCorrection { get { return GetText("TextTxtLensCorrection"); } }
        public static string TextTxtLoad2 { get { return GetText("TextTxtLoad2"); } }
        public static string TextTxtLoad3 { get { return GetText("TextTxtLoad3"); } }
        public static string TextTxtNinth { get { return GetText("TextTxtNinth"); } }
        public static string TextTxtOK { get { return GetText("TextTxtOK"); } }
        public static string TextTxtReduceCA { get { return GetText("TextTxtReduceCA"); } }
        public static string TextTxtReduceNoise { get { return GetText("TextTxtReduceNoise"); } }
        public static string TextTxtSecond { get { return GetText("TextTxtSecond"); } }
        public static string TextTxtSeventh { get { return GetText("TextTxtSeventh"); } }
        public static string TextTxtSixth { get { return GetText("TextTxtSixth"); } }
        public static string TextTxtThird { get { return GetText("TextTxtThird"); } }
        public static string TextUndoLasso { get { return GetText("TextUndoLasso"); } }
        public static string TextUndoStroke { get { return GetText("TextUndoStroke"); } }
        public static string TextUnknownFileFormat { get { return GetText("TextUnknownFileFormat"); } }
        public static string TextUpdateNotNeeded { get { return GetText("TextUpdateNotNeeded"); } }
        public static string TextUpdateUpToDate { get { return GetText("TextUpdateUpToDate"); } }
        public static string TextWhiteBalanceFormApplyTo { get { return GetText("TextWhiteBalanceFormApplyTo"); } }
        public static string TextWhiteBalanceFormNormal { get { return GetText("TextWhiteBalanceFormNormal"); } }
        public static string TextWhiteBalanceFormOverExposed { get { return GetText("TextWhiteBalanceFormOverExposed"); } }
        public static string TextWhiteBalanceFormTemperature { get { return GetText("TextWhiteBalanceFormTemperature"); } }
        public static string TextWhiteBalanceFormTitle { get { return GetText("TextWhiteBalanceFormTitle"); } }
        public static string TextWhiteBalanceFormUnderExposed { get { return GetText("TextWhiteBalanceFormUnderExposed"); } }
        public static string TextWhiteBalanceMultipleItem { get { return GetText("TextWhiteBalanceMultipleItem"); } }
        public static string TooltipAlignCrop { get { return GetText("TooltipAlignCrop"); } }
        public static string TooltipCheckAlign { get { return GetText("TooltipCheckAlign"); } }
        public static string TooltipCheckGhosting { get { return GetText("TooltipCheckGhosting"); } }
        public static string TooltipChkOutputAlign { get { return GetText("TooltipChkOutputAlign"); } }
        public static string TooltipChkProcessSubfolders { get { return GetText("TooltipChkProcessSubfolders"); } }
        public static string TooltipChkRemoveWatermark { get { return GetText("TooltipChkRemoveWatermark"); } }
        public static string TooltipCmbCC { get { return GetText("TooltipCmbCC"); } }
        public static string TooltipCmbKmax { get { return GetText("TooltipCmbKmax"); } }
        public static string TooltipCmdPreview { get { return GetText("TooltipCmdPreview"); } }
        public static string TooltipCmdRedo { get { return GetText("TooltipCmdRedo"); } }
        public static string TooltipCmdUndo { get { return GetText("TooltipCmdUndo"); } }
        public static string TooltipEVSpacingForceAlways { get { return GetText("TooltipEVSpacingForceAlways"); } }
        public static string TooltipEVSpacingForceMissing { get { return GetText("TooltipEVSpacingForceMissing"); } }
        public static string TooltipHDRColorSpace { get { return GetText("TooltipHDRColorSpace"); } }
        /// <summary>
        /// TooltipLabel2 and TooltipLabel5 are whole key names; their digits are not indexes into
        /// any list.
        /// </summary>
        public static string TooltipLabel2 { get { return GetText("TooltipLabel2"); } }
        public static string TooltipLabel5 { get { return GetText("TooltipLabel5"); } }
        public static string TooltipOptSame { get { return GetText("TooltipOptSame"); } }
        public static string TooltipPctVignette { get { return GetText("TooltipPctVignette"); } }
        public static string TooltipProcessSubfoldersOptions { get { return GetText("TooltipProcessSubfoldersOptions"); } }
        public static string TooltipShowIntermed32BitHDR { get { return GetText("TooltipShowIntermed32BitHDR"); } }
        public static string TooltipStripProcessing { get { return GetText("TooltipStripProcessing"); } }
        /// <summary>
        /// A new text needs a property here, an entry in LocalText.resx, and a translation in each
        /// satellite; otherwise it falls back to the neutral text.
        /// </summary>
        public static string TooltipTxtTemperature { get { return GetText("TooltipTxtTemperature"); } }

        #endregion
    }
}
