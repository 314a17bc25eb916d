/*
 * Keeps the global saturation, brightness and temperature and four blending values in the base
 * settings store under string keys. Per-color saturation, temperature and brightness live in a
 * private dictionary of three-element arrays. GetGivenColorSettingAtIndex and
 * SetGivenColorSettingAtIndex send the All color to the global properties and every other color to
 * the dictionary. Copying, comparison and difference detection are built on these two calls.
 * SetParams and GetParams convert between these values and a flat float array; which global slots
 * they use depends on the concrete subclass and its method or blending type. A static factory
 * builds the photogrammetry builtin presets.
 */
using System;
using System.Collections.Generic;

using Quarevel.Misc;
using Quarevel.Utils;

namespace AldeFen.Processing.Settings
{
    /// <summary>
    /// SharedProcessingSettings encapsulates the settings shared by
    /// ToneMappingSettings and BlendingSettings, namely:
    ///     - the global tone mapping and color settings
    ///       (global color settings for fusion-Realistic), and
    ///     - the simplified blending settings (fusion-Realistic only).
    /// </summary>
    public class SharedProcessingSettings : XmpSettings
    {
        //-------------------------------------------------------------------//
        #region "Constants"

        // The following values give the position of the custom color settings
        // in the parameter array: [0] being for "All colors", [1] for Red, etc.
        // and the step between the blocks of two successive settings.
        private const int CustomColorParamStartIndex = 20;
        /// <summary>
        /// Distance between the three per-setting blocks in the flat parameter array. SetParams and
        /// GetParams put saturation for color value c at 20 + c, temperature at 30 + c and
        /// brightness at 40 + c. A block runs into the next one only when a color value exceeds 10.
        /// </summary>
        private const int CustomColorParamStepBetweenColors = 10;

        // The following value represents the number of single "setting"
        // associated with each color (that is: Saturation, Temperature
        // and Brightness).
        private const int NumberOfParamsPerCustomColor = 3;

        // The following values represent the number of different colors
        // and the number of different settings per colors.
        private static int TotalNumberOfColors =
            Enum.GetValues(typeof(ESettingsColorNames)).Length;

        /// <summary>
        /// Both counts are read from the enum definitions when the type initializes, so adding an
        /// enum member widens every color or setting loop. The loops cast each integer back to the
        /// enum, which reaches every member only if the values run contiguously from 0.
        /// </summary>
        private static int NumberOfSettingsPerColor =
            Enum.GetValues(typeof(ESettingColorIndex)).Length;

        // Labels of the photogrammetry builtin presets.
        public static readonly string[] LabelsTextPhotogrammetry =
        { 
            LocalText.TextPresetThumbnailsPhotogrammetryEnhancerDefault,
            LocalText.TextPresetThumbnailsPhotogrammetryFusionDefault,
            LocalText.TextPresetThumbnailsPhotogrammetryContrastOptimizerDefault,
            LocalText.TextPresetThumbnailsPhotogrammetryToneBalancerDefault,
            LocalText.TextPresetThumbnailsPhotogrammetryCompressorDefault,
            LocalText.TextPresetThumbnailsPhotogrammetryEnhancerEnhanced,
            LocalText.TextPresetThumbnailsPhotogrammetryFusionIntensive,
            LocalText.TextPresetThumbnailsPhotogrammetryOptimizerEnhanced2,
            LocalText.TextPresetThumbnailsPhotogrammetryEnhancerPainterly,
            LocalText.TextPresetThumbnailsPhotogrammetryRealisticInterior2,
            LocalText.TextPresetThumbnailsPhotogrammetryOptimizerVibrant,
            LocalText.TextPresetThumbnailsPhotogrammetryAverage,
            LocalText.TextPresetThumbnailsPhotogrammetryEnhancerBlackAndWhite
        };

        // Index of each single setting associated with a color.
        public enum ESettingColorIndex : int
        {
            /// <summary>
            /// These values serve as indices into each per-color array and set the order of the
            /// blocks in the flat parameter array: saturation from slot 21, temperature from 31,
            /// brightness from 41.
            /// </summary>
            Saturation = 0,
            Temperature = 1,
            Brightness = 2,
        }

        #endregion
        //-------------------------------------------------------------------//
        #region "Public Properties"

        public float GlobalSaturation
        {
            // Reads the value stored under this key in the base settings and converts it with
            // Convert.ToSingle, so any convertible numeric type stored there reads back as a
            // float.
            get { return Convert.ToSingle(this["GlobalSaturation"]); }
            set
            {
                this["GlobalSaturation"] = value;
                // Each setter stores the value and then raises the settings-changed event. Bulk
                // updates such as SetDefault, SetParams or ApplyBlendingSettings therefore raise
                // one event per property assigned.
                FireSettingsChangedEvent();
            }
        }
        public float GlobalBrightness
        {
            get { return Convert.ToSingle(this["GlobalBrightness"]); }
            set
            {
                this["GlobalBrightness"] = value;
                FireSettingsChangedEvent();
            }
        }
        public float GlobalTemperature
        {
            get { return Convert.ToSingle(this["GlobalTemperature"]); }
            set
            {
                this["GlobalTemperature"] = value;
                FireSettingsChangedEvent();
            }
        }

        public float BlendOpacity
        {
            get { return Convert.ToSingle(this["BlendOpacity"]); }
            set
            {
                this["BlendOpacity"] = value;
                FireSettingsChangedEvent();
            }
        }

        public float BlendRelativeEV
        {
            get { return Convert.ToSingle(this["BlendRelativeEV"]); }
            set
            {
                this["BlendRelativeEV"] = value;
                FireSettingsChangedEvent();
            }
        }

        /// <summary>
        /// Held as a float like the other values because it travels in the same float parameter
        /// array, at slot 55.
        /// </summary>
        public float BlendSelectionsCount
        {
            get { return Convert.ToSingle(this["BlendSelectionsCount"]); }
            set
            {
                this["BlendSelectionsCount"] = value;
                FireSettingsChangedEvent();
            }
        }

        public float BlendWithCustomPhoto
        {
            // Stored under the key BlendCustomPhoto, which differs from the property name; code
            // that reads the store directly must use that key.
            get { return Convert.ToSingle(this["BlendCustomPhoto"]); }
            set
            {
                this["BlendCustomPhoto"] = value;
                FireSettingsChangedEvent();
            }
        }

        #endregion
        //-------------------------------------------------------------------//
        #region "Constructor(s)"

        // Custom per-color settings.
        private Dictionary<ESettingsColorNames, float[]> singleColors = new Dictionary<ESettingsColorNames, float[]>(30);

        // --------------------------------------------------------
        public SharedProcessingSettings(XmpSettings baseSettings)
            : base(baseSettings)
        { }

        // --------------------------------------------------------
        public SharedProcessingSettings()
        {
        }

        #endregion
        //-------------------------------------------------------------------//
        #region "(Color) Settings Constructor and Accessors"

        // Get/Set accessors for the settings of a given color.
        public float GetGivenColorSettingAtIndex(ESettingsColorNames givenColor,
            ESettingColorIndex settingColorIndex)
        {
            // All has no dictionary entry. Its three values are the global properties, so reads
            // for All go through the stored keys.
            if (givenColor == ESettingsColorNames.All)
            {
                switch (settingColorIndex)
                {
                    case ESettingColorIndex.Saturation:
                        { return GlobalSaturation; }
                    case ESettingColorIndex.Brightness:
                        { return GlobalBrightness; }
                    // Temperature lands here, and so would any index value outside the enum; both
                    // read GlobalTemperature.
                    default:       
                        { return GlobalTemperature; }
                }
            }
            else if ((singleColors.ContainsKey(givenColor)) && (singleColors[givenColor] != null) &&
                    ((int)settingColorIndex < (singleColors[givenColor].Length)))
            {
                return singleColors[givenColor][(int)settingColorIndex];
            }

            // Reads as 0 when the color has no entry, has a null array, or the index is past the
            // array end. An untouched color therefore behaves like one explicitly set to zeros.
            return 0f;
        }

        // --------------------------------------------------------
        public float GetGivenColorSaturation(ESettingsColorNames givenColor)
        {
            // The wrappers only fix the setting index. For example, GetGivenColorSaturation(All)
            // returns GlobalSaturation, and a color never set returns 0.
            return GetGivenColorSettingAtIndex(givenColor,
                SharedProcessingSettings.ESettingColorIndex.Saturation);
        }

        // --------------------------------------------------------
        public float GetGivenColorBrightness(ESettingsColorNames givenColor)
        {
            return GetGivenColorSettingAtIndex(givenColor,
                SharedProcessingSettings.ESettingColorIndex.Brightness);
        }

        // --------------------------------------------------------
        public float GetGivenColorTemperature(ESettingsColorNames givenColor)
        {
            return GetGivenColorSettingAtIndex(givenColor,
                SharedProcessingSettings.ESettingColorIndex.Temperature);
        }

        // --------------------------------------------------------
        public void SetGivenColorSettingAtIndex(ESettingsColorNames givenColor,
            ESettingColorIndex settingColorIndex,float colorValue)
        {
            // Writes to All go through the global property setters and raise the changed event.
            // Writes to other colors only touch the dictionary and raise none.
            if (givenColor == ESettingsColorNames.All)
            {
                if (settingColorIndex == ESettingColorIndex.Saturation)
                    GlobalSaturation = colorValue;
                else if (settingColorIndex == ESettingColorIndex.Brightness)
                    GlobalBrightness = colorValue;
                else
                    GlobalTemperature = colorValue;
            }
            else 
            {
                // A fresh three-element array is created when the color has no entry or a null
                // one. Its other two settings start at 0, which matches what the getter returns
                // for a missing color.
                if ((!singleColors.ContainsKey(givenColor)) ||
                    (singleColors[givenColor] == null) ||
                    ((int)settingColorIndex > (singleColors[givenColor].Length)))
                {
                    singleColors[givenColor] = new float[NumberOfParamsPerCustomColor];
                }

                // Stores into the slot named by the setting index; for example, Brightness writes
                // element 2.
                singleColors[givenColor][(int)settingColorIndex] = colorValue;
            }
        }

        // --------------------------------------------------------
        public void SetGivenColorSaturation(ESettingsColorNames givenColor,float colorValue)
        {
            SetGivenColorSettingAtIndex(givenColor,
                SharedProcessingSettings.ESettingColorIndex.Saturation, colorValue);
        }

        // --------------------------------------------------------
        public void SetGivenColorBrightness(ESettingsColorNames givenColor, float colorValue)
        {
            SetGivenColorSettingAtIndex(givenColor,
                SharedProcessingSettings.ESettingColorIndex.Brightness, colorValue);
        }

        // --------------------------------------------------------
        public void SetGivenColorTemperature(ESettingsColorNames givenColor, float colorValue)
        {
            SetGivenColorSettingAtIndex(givenColor,
                SharedProcessingSettings.ESettingColorIndex.Temperature, colorValue);
        }

        #endregion
        //-------------------------------------------------------------------//
        #region "Public (GUI) Utility Methods"

        public override XmpSettings GetCopy()
        {
            // The copy is a plain SharedProcessingSettings even when this is a ToneMappingSettings
            // or BlendingSettings. The type-dependent global slot mapping in GetParams and
            // SetParams therefore does not apply to the copy.
            SharedProcessingSettings newSharedSettings = new SharedProcessingSettings();
            // Through this class's override, ApplySettings copies the base settings and also the
            // color and blending values.
            newSharedSettings.ApplySettings(this);

            // Apply color settings.
            newSharedSettings.ApplyColorSettings(this);
            return newSharedSettings;
        }

        /// <summary>
        /// Two instances are equal when their four blending values and every color value read
        /// through GetGivenColorSettingAtIndex match exactly under float comparison. Global values
        /// are compared through the All color. The blending type and values held only by the base
        /// settings are not compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            // Ensure we have correct type.
            SharedProcessingSettings settings2Compare = obj as SharedProcessingSettings;

            // Null or any unrelated type is unequal. A subclass instance passes the cast and is
            // compared on these values alone.
            if (settings2Compare == null)
            {
                return false;
            }
                
            // Compare blending settings, but NOT the blending type.
            if ((BlendOpacity != settings2Compare.BlendOpacity) ||
                (BlendRelativeEV != settings2Compare.BlendRelativeEV) ||
                (BlendWithCustomPhoto !=settings2Compare.BlendWithCustomPhoto) ||
                (BlendSelectionsCount != settings2Compare.BlendSelectionsCount))
            {
                return false;
            } 

            // Compare (custom) color settings.
            int settingParamIndex = CustomColorParamStartIndex;
            // Settings form the outer loop and colors the inner one. Because a missing color reads
            // as 0, a color absent in one instance equals a color holding all zeros in the other.
            for (int settingIndex = 0;
                 settingIndex < NumberOfSettingsPerColor;
                 settingIndex++)
            {
                ESettingColorIndex indexValue = (ESettingColorIndex)(settingIndex);
                for (int colorIndex = 0;
                    colorIndex < TotalNumberOfColors;
                    colorIndex++)
                {
                    ESettingsColorNames colorValue = (ESettingsColorNames)(colorIndex);
                    if (settings2Compare.GetGivenColorSettingAtIndex(colorValue, indexValue) !=
                        this.GetGivenColorSettingAtIndex(colorValue, indexValue))
                    {
                        return false;
                    }
                }

                settingParamIndex += CustomColorParamStepBetweenColors;
            }
            
            return true;
        }

        /// <summary>
        /// This function detects the first different color value when comparing
        /// oldSetting and newSetting.
        /// The result is either:
        ///     - one of the predifined custom colors, or
        ///     - ESettingsColorNames.All which means that
        ///         - either no custom color has been modified, or
        ///         - one of the three global values has been modified,
        ///            i.e. global brightness, saturation or temperature.
        /// </summary>
        public static ESettingsColorNames GetFirstDifferentColor(SharedProcessingSettings oldSetting,
            SharedProcessingSettings newSetting)
        {
            // Colors form the outer loop here, so the result is the differing color with the
            // lowest enum value. If two colors both changed, the one whose value comes first is
            // returned.
            for (int colorIndex = 0;
                colorIndex < TotalNumberOfColors;
                colorIndex++)
            {
                ESettingsColorNames colorValue = (ESettingsColorNames)(colorIndex);
                for (int settingIndex = 0;
                    settingIndex < NumberOfSettingsPerColor;
                    settingIndex++)
                {
                    ESettingColorIndex indexValue = (ESettingColorIndex)(settingIndex);

                    // A change to a global value yields All only when All's turn in this loop
                    // comes before any other differing color.
                    if (oldSetting.GetGivenColorSettingAtIndex(colorValue, indexValue) !=
                       newSetting.GetGivenColorSettingAtIndex(colorValue, indexValue))
                    {
                        return colorValue;
                    }
                }
            }

            // If we stil don't have a final value,we favor "All" so that we know
            // at least that all colors have been reset to the default.
            return ESettingsColorNames.All;
        }

        // --------------------------------------------------------
        public SharedProcessingSettings GetColorSettings()
        {
            // Only color values, including the global ones through All, are copied into the new
            // instance. Its blending values are whatever a fresh instance holds.
            SharedProcessingSettings colorSettings = new SharedProcessingSettings();
            colorSettings.ApplyColorSettings(this);

            return colorSettings;
        }

        // --------------------------------------------------------
        public SharedProcessingSettings GetBlendingSettings()
        {
            // Counterpart of GetColorSettings: only the four blend values are copied.
            SharedProcessingSettings blendingSettings = new SharedProcessingSettings();
            blendingSettings.ApplyBlendingSettings(this);

            return blendingSettings;
        }

        // --------------------------------------------------------
        public void ApplyColorSettings(SharedProcessingSettings settings2Apply)
        {
            // A null source is ignored. This lets ApplySettings pass an as-cast result straight
            // through when the source is some other XmpSettings type.
            if (settings2Apply == null)
                return;

            #region Copy color settings
            int settingParamIndex = CustomColorParamStartIndex;
            for (int settingIndex = 0;
                 settingIndex < NumberOfSettingsPerColor;
                 settingIndex++)
            {
                ESettingColorIndex indexValue = (ESettingColorIndex)(settingIndex);
                for (int colorIndex = 0;
                    colorIndex < TotalNumberOfColors;
                    colorIndex++)
                {
                    ESettingsColorNames colorValue = (ESettingsColorNames)(colorIndex);
                    // Every color here is overwritten, not merged. A color missing from the source
                    // reads as 0 and gets a zero-filled array here. Each write for All goes
                    // through a global setter and raises the changed event.
                    SetGivenColorSettingAtIndex(colorValue, indexValue,
                        settings2Apply.GetGivenColorSettingAtIndex(colorValue, indexValue));
                }

                settingParamIndex += CustomColorParamStepBetweenColors;
            }
            #endregion
        }

        // --------------------------------------------------------
        private void ApplyBlendingSettings(SharedProcessingSettings settings2Apply)
        {
            // Null is ignored here too, for the same as-cast call from ApplySettings.
            if (settings2Apply == null)
                return;

            #region Copy Blending settings except for blending type
            // The blending type is left untouched, as Equals also ignores it. Each assignment
            // raises the changed event.
            this.BlendOpacity = settings2Apply.BlendOpacity;
            this.BlendRelativeEV = settings2Apply.BlendRelativeEV;
            this.BlendWithCustomPhoto = settings2Apply.BlendWithCustomPhoto;
            this.BlendSelectionsCount = settings2Apply.BlendSelectionsCount;
            #endregion
        }

        // --------------------------------------------------------
        public override void ApplySettings(XmpSettings settings2Apply)
        {
            // Apply base settings.
            base.ApplySettings(settings2Apply);

            // Apply color settings (if relevant).
            this.ApplyColorSettings(settings2Apply as SharedProcessingSettings);

            // Apply blending settings (if relevant).
            this.ApplyBlendingSettings(settings2Apply as SharedProcessingSettings);
        }

        // --------------------------------------------------------
        public override void SaveXmpParams(string xmpFileName)
        {
        }

        #endregion
        //-------------------------------------------------------------------//
        #region "Processing (SDK) Methods"

        // --------------------------------------------------------
        public override void SetSticky()
        {
        }

        #endregion
        //-------------------------------------------------------------------//
        #region "Processing (SDK) Methods"

        // -------------------------------------------------------
        public override void SetDefault()
        {
            // Globals default to 0. When MethodNumber equals the integer value of
            // EToneMappingMethod.Standard, they are instead taken from a freshly defaulted
            // Standard ToneMappingSettings.
            float globalBrightness = 0f;
            float globalSaturation = 0f;
            float globalTemperature = 0f;

            if (MethodNumber == (int)EToneMappingMethod.Standard)
            {
                // This temporary object is used only to read its three defaulted global values and
                // is then discarded.
                ToneMappingSettings fuseSettings = new ToneMappingSettings(EToneMappingMethod.Standard);
                fuseSettings.SetDefault();

                globalBrightness = fuseSettings.GlobalBrightness;
                globalSaturation = fuseSettings.GlobalSaturation;
                globalTemperature = fuseSettings.GlobalTemperature;
            }

            // Set common global(non-color) settings for both tone-mapping and fusion.
            GlobalBrightness = globalBrightness;
            GlobalSaturation = globalSaturation;
            GlobalTemperature = globalTemperature;

            // Set blending settings.
            BlendOpacity = 0f;
            // Blend values are zeroed whatever the method; per-color custom values are not reset
            // by this method.
            BlendRelativeEV = 0f;
            BlendSelectionsCount = 0f;
            BlendWithCustomPhoto = 0f;
        }

        // -------------------------------------------------------
        public void SetParams(float[] tmParams)
        {
            // Set global (non-color) settings.
            ToneMappingSettings tmSettings = this as ToneMappingSettings;
            // Where each global value sits in the flat array depends on the concrete type. For a
            // ToneMappingSettings, temperature is always slot 12, while saturation and brightness
            // depend on Method; a Tone_Compressor, for example, reads saturation from 13 and
            // brightness from 0. GetParams writes the same slots, so the two stay symmetric.
            if (tmSettings != null)
            {
                GlobalTemperature = tmParams[12];
                // A tone-mapping method not listed below keeps its current saturation and
                // brightness; only temperature is read for it.
                if (tmSettings.Method == EToneMappingMethod.Standard)
                {
                    GlobalSaturation = tmParams[2];
                    GlobalBrightness = tmParams[8];
                }
                else if ((tmSettings.Method == EToneMappingMethod.Contrast_Optimizer) ||
                         (tmSettings.Method == EToneMappingMethod.Tone_Balancer))
                {
                    GlobalSaturation = tmParams[13];
                    GlobalBrightness = tmParams[8];
                }
                else if (tmSettings.Method == EToneMappingMethod.Tone_Compressor)
                {
                    GlobalSaturation = tmParams[13];
                    GlobalBrightness = tmParams[0];
                }
            }
            else
            {
                // An instance that is neither a ToneMappingSettings nor a BlendingSettings reads
                // no global value at all.
                BlendingSettings blendSettings = this as BlendingSettings;
                if (blendSettings != null)
                {
                    // Every blending type reads brightness from 6 and temperature from 12.
                    // Saturation comes from 3 for FusionRealistic and Realistic, from 1 for Exp,
                    // and from 13 otherwise.
                    if ((blendSettings.BlendingType == EBlendingType.FusionRealistic) ||
                        (blendSettings.BlendingType == EBlendingType.Realistic))
                    {
                        GlobalBrightness = tmParams[6];
                        GlobalSaturation = tmParams[3];
                        GlobalTemperature = tmParams[12];
                    }
                    else if (blendSettings.BlendingType == EBlendingType.Exp)
                    {
                        GlobalSaturation = tmParams[1];
                        GlobalBrightness = tmParams[6];
                        GlobalTemperature = tmParams[12];
                    }
                    else
                    {
                        GlobalSaturation = tmParams[13];
                        GlobalBrightness = tmParams[6];
                        GlobalTemperature = tmParams[12];
                    }
                }
            }

            // Set blending settings.
            BlendOpacity = tmParams[51];
            // Blend values come from slots 51, 52, 53 and 55, with 54 unread. The input array
            // needs at least 56 elements, or an IndexOutOfRangeException is thrown.
            BlendRelativeEV = tmParams[52];
            BlendWithCustomPhoto = tmParams[53];
            BlendSelectionsCount = tmParams[55];

            // Set custom colors(starts from param index 21 for Red).
            int settingParamIndex = CustomColorParamStartIndex;
            // Each per-color value comes from settingParamIndex + colorIndex, where
            // settingParamIndex starts at 20 and grows by 10 per setting. For example, Temperature
            // (setting 1) for color value 3 reads slot 20 + 10 + 3 = 33.
            for (int settingIndex = 0;
                 settingIndex < NumberOfSettingsPerColor;
                 settingIndex++)
            {
                ESettingColorIndex indexValue = (ESettingColorIndex)(settingIndex);
                // Color values start at 1, so value 0 gets no slot in this block. Each value is
                // stored through SetGivenColorSettingAtIndex, which raises no changed event for
                // non-All colors.
                for (int colorIndex = 1;
                    colorIndex < TotalNumberOfColors;
                    colorIndex++)
                {
                    ESettingsColorNames colorValue = (ESettingsColorNames)(colorIndex);
                    SetGivenColorSettingAtIndex(
                        colorValue,indexValue,tmParams[settingParamIndex + colorIndex]);
                }

                settingParamIndex += CustomColorParamStepBetweenColors;
            }
        }

        // -------------------------------------------------------
        public override void SetParams(object[] tmParamsO)
        {
            // Each element is unboxed with a direct float cast, so it must be a boxed float. A
            // boxed double or int throws InvalidCastException, and a null element throws
            // NullReferenceException.
            float[] tmParamsF = new float[tmParamsO.Length];
            for (int i = 0; i < tmParamsO.Length; i++)
                tmParamsF[i] = (float)tmParamsO[i];

            // All slot mapping happens in the float overload; this overload only converts the
            // element type.
            SetParams(tmParamsF);
        }

        // -------------------------------------------------------
        public override float[] GetParams()
        {
            // Initialize array.
            float[] tmParams = new float[60];

            // Transfer global (non-color) settings.
            ToneMappingSettings tmSettings = this as ToneMappingSettings;
            // Mirrors SetParams slot for slot. The 60-element array starts zeroed, so unwritten
            // slots come back as 0: slot 54, and global slots when the type or method matches no
            // branch.
            if (tmSettings != null)
            {
                tmParams[12] = GlobalTemperature;
                if (tmSettings.Method == EToneMappingMethod.Standard)
                {
                    tmParams[2] = GlobalSaturation;
                    tmParams[8] = GlobalBrightness;
                }
                else if ((tmSettings.Method == EToneMappingMethod.Contrast_Optimizer) ||
                         (tmSettings.Method == EToneMappingMethod.Tone_Balancer))
                {
                    tmParams[13] = GlobalSaturation;
                    tmParams[8] = GlobalBrightness;
                }
                else if (tmSettings.Method == EToneMappingMethod.Tone_Compressor)
                {
                    tmParams[13] = GlobalSaturation;
                    tmParams[0] = GlobalBrightness;
                }
            }
            else
            {
                // Uses the same blending-type slot choices as SetParams.
                BlendingSettings blendSettings = this as BlendingSettings;
                if (blendSettings != null)
                {
                    if ((blendSettings.BlendingType == EBlendingType.FusionRealistic) ||
                        (blendSettings.BlendingType == EBlendingType.Realistic))
                    {
                        tmParams[6] = GlobalBrightness;
                        tmParams[3] = GlobalSaturation;
                        tmParams[12] = GlobalTemperature;
                    }
                    else if (blendSettings.BlendingType == EBlendingType.Exp)
                    {
                        tmParams[1] = GlobalSaturation;
                        tmParams[6] = GlobalBrightness;
                        tmParams[12] = GlobalTemperature;
                    }
                    else
                    {
                        tmParams[13] = GlobalSaturation;
                        tmParams[6] = GlobalBrightness;
                        tmParams[12] = GlobalTemperature;
                    }
                }
            }

            // Set blending settings.
            tmParams[51] = BlendOpacity;
            tmParams[52] = BlendRelativeEV;
            tmParams[53] = BlendWithCustomPhoto;
            tmParams[55] = BlendSelectionsCount;

            // Set custom colors(starts from param index 21 for Red).
            int settingParamIndex = CustomColorParamStartIndex;
            // Uses the same layout as SetParams: saturation from slot 21, temperature from 31 and
            // brightness from 41, one slot per color value starting at 1.
            for (int settingIndex = 0;
                 settingIndex < NumberOfSettingsPerColor;
                 settingIndex++)
            {
                ESettingColorIndex indexValue = (ESettingColorIndex)(settingIndex);
                for (int colorIndex = 1;
                    colorIndex < TotalNumberOfColors;
                    colorIndex++)
                {
                    ESettingsColorNames colorValue = (ESettingsColorNames)(colorIndex);
                    tmParams[settingParamIndex + colorIndex] =
                        GetGivenColorSettingAtIndex(colorValue, indexValue);
                }

                settingParamIndex += CustomColorParamStepBetweenColors;
            }

            // Passing this array to SetParams on an object of the same type and method restores
            // the same values.
            return tmParams;
        }

        // -------------------------------------------------------
        public static XmpSettings[] GetPhotogrammetryBuiltinSettings(EHdrDocumentType docType)
        {
            // Builds new instances on every call, thirteen in all, the same count as
            // LabelsTextPhotogrammetry. docType is passed only to the ToneMappingSettings
            // constructors, not to the BlendingSettings ones.
            XmpSettings[] builtinSettings =
            {
                new ToneMappingSettings(EToneMappingMethod.Standard,
                    XmpSettings.ESettingsType.projectBuiltinDefault,docType,
                    LocalText.TextBuiltinPresetsShortList,
                    LocalText.TextBuiltinPresetsDetailsEnhancer),

                new BlendingSettings(
                    EBlendingType.FusionRealistic,
                    XmpSettings.ESettingsType.projectBuiltinDefault,
                    LocalText.TextBuiltinPresetsShortList,
                    LocalText.TextBuiltinPresetsRealistic,
                    LocalText.TextBuiltinPresetsArchitecture,
                    LocalText.TextBuiltinPresetsExposureFusion),

                new ToneMappingSettings(EToneMappingMethod.Contrast_Optimizer,
                    XmpSettings.ESettingsType.projectBuiltinDefault,docType,
                    LocalText.TextBuiltinPresetsShortList,
                    LocalText.TextBuiltinPresetsRealistic,
                    LocalText.TextBuiltinPresetsContrastOptimizer),

                new ToneMappingSettings(EToneMappingMethod.Tone_Balancer,
                    XmpSettings.ESettingsType.projectBuiltinDefault,docType,
                    LocalText.TextBuiltinPresetsShortList,
                    LocalText.TextBuiltinPresetsRealistic,
                    LocalText.TextBuiltinPresetsArchitecture,
                    LocalText.TextBuiltinPresetsToneBalancer),

                new ToneMappingSettings(EToneMappingMethod.Tone_Compressor,
                    XmpSettings.ESettingsType.projectBuiltinDefault,docType,
                    LocalText.TextBuiltinPresetsShortList,
                    LocalText.TextBuiltinPresetsRealistic,
                    LocalText.TextBuiltinPresetsToneCompressor),

                new ToneMappingSettings(EToneMappingMethod.Standard,
                    ToneMappingSettings.EDetailsEnhancerBuiltinPreset.Realistic_Night_Landscape,
                    docType,LocalText.TextBuiltinPresetsShortList,
                    LocalText.TextBuiltinPresetsRealistic,
                    LocalText.TextBuiltinPresetsDetailsEnhancer),

                new BlendingSettings(
                    EBlendingType.Exp,
                    XmpSettings.ESettingsType.projectBuiltinDefault,
                    LocalText.TextBuiltinPresetsRealistic,
                    LocalText.TextBuiltinPresetsExposureFusion),

                new ToneMappingSettings(EToneMappingMethod.Contrast_Optimizer,
                    ToneMappingSettings.EContrastOptimizerBuiltinPreset.Realistic_Contrast_Optimizer,
                    docType,LocalText.TextBuiltinPresetsRealistic,
                    LocalText.TextBuiltinPresetsContrastOptimizer),

                new ToneMappingSettings(EToneMappingMethod.Standard,
                    ToneMappingSettings.EDetailsEnhancerBuiltinPreset.Morning_Evening_Landscape,
                    docType,LocalText.TextBuiltinPresetsShortList,
                    LocalText.TextBuiltinPresetsArtistic,
                    LocalText.TextBuiltinPresetsDetailsEnhancer),

                new BlendingSettings(EBlendingType.Realistic,
                    BlendingSettings.EFusionRealisticBuiltinPreset.Exposure_Fusion_Default,
                    LocalText.TextBuiltinPresetsRealistic,
                    LocalText.TextBuiltinPresetsArchitecture,
                    LocalText.TextBuiltinPresetsExposureFusion),

                new ToneMappingSettings(EToneMappingMethod.Contrast_Optimizer,
                    ToneMappingSettings.EContrastOptimizerBuiltinPreset.Morning_Evening_Landscape,
                    docType,LocalText.TextBuiltinPresetsShortList,
                    LocalText.TextBuiltinPresetsArtistic,
                    LocalText.TextBuiltinPresetsContrastOptimizer),

                new BlendingSettings(EBlendingType.Average,
                    LocalText.TextBuiltinPresetsRealistic,
                    LocalText.TextBuiltinPresetsExposureFusion),

                new ToneMappingSettings(EToneMappingMethod.Standard,
                    ToneMappingSettings.EDetailsEnhancerBuiltinPreset.Black_White2,
                    docType,LocalText.TextBuiltinPresetsShortList,
                    LocalText.TextBuiltinPresetsRealistic,
                    LocalText.TextBuiltinPresetsBlackAndWhite,
                    LocalText.TextBuiltinPresetsDetailsEnhancer),
            };

            return builtinSettings;
        }

        #endregion
    }
}
