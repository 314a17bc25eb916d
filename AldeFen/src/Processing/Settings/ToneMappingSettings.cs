/*
 * Holds the values of one tone-mapping method and maps them to and from a flat float parameter
 * array. The method number, counted from 1, picks a layout string whose names and defaults fill
 * the first slots, and SharedProcessingSettings handles the rest. GetParams and SetParams pass the
 * array through WriteParams and ReadParams with those names. The document type is kept outside the
 * array and changes only the defaults. Each constructor sets the method and document type before
 * loading defaults or sticky values, and some then overlay a built-in preset or the values of a
 * preset file.
 */
using System;
using System.Linq;

using Quarevel.Misc;

namespace AldeFen.Processing.Settings
{
    /// <summary>
    /// The settings of one tone-mapping method. Each slider is a named value at its slot of the
    /// parameter array (slots 0 to 19); the colour and blending values from slot 20 on are laid
    /// out by SharedProcessingSettings. The Global* names are SharedProcessingSettings' values,
    /// which sit at a slot that depends on the method.
    /// </summary>
    public class ToneMappingSettings : SharedProcessingSettings
    {
        //-------------------------------------------------------------------//
        #region "Constants"

        public enum EDetailsEnhancerBuiltinPreset
        {
            /// <summary>
            /// Each value is an index into DetailsEnhancerPresets, so this enum and that array must
            /// keep the same order.
            /// </summary>
            Realistic_Night_Landscape,
            Morning_Evening_Landscape,
            Black_White2,
        }

        /// <summary>
        /// Each value indexes ContrastOptimizerPresets, in the same order.
        /// </summary>
        public enum EContrastOptimizerBuiltinPreset
        {
            Realistic_Contrast_Optimizer,
            Morning_Evening_Landscape,
        }

        // Slot layout and default value of each method, by EToneMappingMethod from 1 on. Strength runs
        // 0..100, as do the Details Enhancer's GlobalSaturation (0 is grey), SmoothHighlights,
        // MicroSmoothing, ShadowsSmoothness and ShadowsClipping; the other sliders run -10..10
        // around 0. WhitePoint and BlackPoint are the percent of pixels clipped, Gamma a power
        // around 1, LightingAdjustment one of five smoothing steps (0 strongest) unless
        // LightingSliderMode is 1, which takes LightingSmoothing instead.
        private static readonly string[] Layouts =
        {
            "Strength:70 Luminosity:0 GlobalSaturation:46 WhitePoint:0.25 BlackPoint:0 " +
            "LightingAdjustment:2 DetailContrast:0 SmoothHighlights:0 GlobalBrightness:0 SaturationHighlights:0 " +
            "SaturationShadows:0 Gamma:1 GlobalTemperature:0 MicroSmoothing:0 MicroContrast:0 " +
            "IsPano360:0 LightingSliderMode:0 LightingSmoothing:0 ShadowsSmoothness:0 ShadowsClipping:0",

            "GlobalBrightness:0 TonalRangeCompression:0 ContrastAdaptation:0 WhitePoint:0 BlackPoint:0 " +
            "- - - - - - - GlobalTemperature:0 GlobalSaturation:0",

            "Strength:50 ToneCompression:0 LightingEffect:0 SaturationHighlights:0 SaturationShadows:0 " +
            "- - - GlobalBrightness:0 MicroContrast:0 - - GlobalTemperature:0 GlobalSaturation:0 - IsPano360:0",

            "Strength:30 ToneCompression:0 LightingEffect:0 SaturationHighlights:0 SaturationShadows:0 " +
            "MicroContrast:0 - - GlobalBrightness:0 - - - GlobalTemperature:0 GlobalSaturation:0 - IsPano360:0",
        };

        /// <summary>
        /// Built once from Layouts by LayoutNames; entry 0 belongs to method 1.
        /// </summary>
        private static readonly string[][] ParamNames = Layouts.Select(LayoutNames).ToArray();

        /// <summary>
        /// Each entry lists only the values it changes; everything else keeps the method default
        /// loaded before it.
        /// </summary>
        private static readonly string[] DetailsEnhancerPresets =
        {
            "Strength:60 GlobalSaturation:40 Luminosity:2 LightingAdjustment:3 SmoothHighlights:20 MicroSmoothing:10 WhitePoint:0.5 Gamma:1.1",
            "Strength:80 GlobalSaturation:60 GlobalTemperature:2 Luminosity:3 LightingAdjustment:1 DetailContrast:2 MicroContrast:2",
            "Strength:80 GlobalSaturation:0 Luminosity:1 DetailContrast:5 MicroContrast:4 Gamma:0.9",
        };

        /// <summary>
        /// These presets are applied the same way, over the defaults of the method and document
        /// type.
        /// </summary>
        private static readonly string[] ContrastOptimizerPresets =
        {
            "Strength:40 ToneCompression:2 MicroContrast:2",
            "Strength:70 ToneCompression:4 LightingEffect:3 MicroContrast:3 GlobalSaturation:2 GlobalTemperature:1",
        };

        #endregion
        //-------------------------------------------------------------------//
        #region "Constructor(s)"

        private EHdrDocumentType documentType = EHdrDocumentType.EHdrTypeFloat;

        public ToneMappingSettings(EToneMappingMethod method)
        {
            // Method is set before SetDefault, which picks its layout from it; documentType keeps
            // its Float initializer, so the white and black points keep their layout defaults.
            Method = method;
            SetDefault();
        }

        /// <summary>
        /// The defaults of the method, with the values of the given preset file when it holds
        /// settings of the same method.
        /// </summary>
        public ToneMappingSettings(EToneMappingMethod method, string xmpFileName)
            : this(method)
        {
            // A file that gives no settings, or settings of another method, leaves the defaults
            // untouched.
            XmpSettings preset = GetSettingsForFile(xmpFileName);
            if (preset != null && preset.MethodNumber == MethodNumber)
                ApplySettings(preset);
            // The file name is recorded even when none of the file's values were applied.
            LastFileNameLoaded = xmpFileName;
        }

        public ToneMappingSettings(XmpSettings baseSettings)
            : base(baseSettings)
        {
            // Only another ToneMappingSettings carries a document type; with any other source,
            // documentType stays Float.
            ToneMappingSettings toneMappingSettings = baseSettings as ToneMappingSettings;
            if (toneMappingSettings != null)
                documentType = toneMappingSettings.documentType;
        }

        public ToneMappingSettings(EToneMappingMethod method, ESettingsType settingsType,
            EHdrDocumentType docType, params string[] labels)
        {
            // Method and documentType must both be set before SetDefault, which reads them;
            // projectSticky loads the stored values instead.
            Method = method;
            documentType = docType;
            Labels = labels;
            if (settingsType == ESettingsType.projectSticky)
                SetSticky();
            else
                SetDefault();
        }

        public ToneMappingSettings(EToneMappingMethod method, EDetailsEnhancerBuiltinPreset preset,
            EHdrDocumentType docType, params string[] labels)
            : this(method, ESettingsType.projectBuiltinDefault, docType, labels)
        {
            // ApplyValues runs after the defaults, so with the first layout
            // Realistic_Night_Landscape moves Strength from 70 to 60 and WhitePoint from 0.25 to
            // 0.5, while DetailContrast stays 0; a preset that names WhitePoint sets it even for a
            // non-float document.
            ApplyValues(DetailsEnhancerPresets[(int)preset]);
        }

        public ToneMappingSettings(EToneMappingMethod method, EContrastOptimizerBuiltinPreset preset,
            EHdrDocumentType docType, params string[] labels)
            : this(method, ESettingsType.projectBuiltinDefault, docType, labels)
        {
            // The defaults for the method and document type come first, and the preset's named
            // values are then written over them.
            ApplyValues(ContrastOptimizerPresets[(int)preset]);
        }

        #endregion
        //-------------------------------------------------------------------//
        #region "Public Properties"

        public EToneMappingMethod Method
        {
            // The method is a named property outside the parameter array, so changing it later
            // switches the layout without resetting any values.
            get { return (EToneMappingMethod)GetPropertyInt("Method"); }
            set { this["Method"] = (int)value; }
        }

        public override int MethodNumber
        {
            get { return (int)Method; }
        }

        public float WhitePoint
        {
            get { return GetPropertyFloat("WhitePoint"); }
            set { SetValue("WhitePoint", value); }
        }

        public bool IsPano360
        {
            // Any non-zero stored value reads as true; the setter only ever writes 1 or 0.
            get { return GetPropertyFloat("IsPano360") != 0f; }
            set { SetValue("IsPano360", value ? 1f : 0f); }
        }

        private string[] MethodParamNames
        {
            // Method 1 uses ParamNames[0]; method 0, a negative number or a number past the last
            // layout gives an empty list, which leaves every slot to the shared names.
            get { return MethodNumber >= 1 && MethodNumber <= ParamNames.Length ? ParamNames[MethodNumber - 1] : new string[0]; }
        }

        #endregion
        //-------------------------------------------------------------------//
        #region "Parameter Array"

        protected override string GetParamName(int index)
        {
            string[] names = MethodParamNames;
            // Indexes past the method's names are looked up by SharedParamName.
            return index < names.Length ? names[index] : SharedParamName(index);
        }

        public override float[] GetParams()
        {
            // The base values come first, and WriteParams then overwrites the method's own slots,
            // so the order matters.
            float[] tmParams = base.GetParams();
            WriteParams(tmParams, MethodParamNames);
            return tmParams;
        }

        /// <summary>
        /// This method is declared new rather than override, so a call through a
        /// SharedProcessingSettings reference runs only the base SetParams and skips ReadParams.
        /// </summary>
        public new void SetParams(float[] tmParams)
        {
            // A shorter array is padded with zeros up to ParamCount, so the slots it lacks read as
            // 0; a longer array is kept whole.
            if (tmParams.Length < ParamCount)
                Array.Resize(ref tmParams, ParamCount);
            ReadParams(tmParams, MethodParamNames);
            base.SetParams(tmParams);
        }

        public override void SetParams(object[] tmParams)
        {
            // Convert.ToSingle turns each element into a float, so a null element becomes 0, and
            // an element that cannot be converted throws before any value changes.
            SetParams(Array.ConvertAll(tmParams, Convert.ToSingle));
        }

        #endregion
        //-------------------------------------------------------------------//
        #region "Settings Methods"

        /// <summary>
        /// An 8- or 16-bit document is already clipped, so its white and black points default to 0.
        /// </summary>
        public override void SetDefault()
        {
            float[] tmParams = new float[ParamCount];
            string[] names = MethodParamNames;
            // Method 1 gets the first layout; a method without a layout starts with every slot at
            // 0.
            if (MethodNumber >= 1 && MethodNumber <= Layouts.Length)
                LayoutValues(Layouts[MethodNumber - 1]).CopyTo(tmParams, 0);
            // The loop runs only for a non-float document and zeroes whichever slots the layout
            // names WhitePoint or BlackPoint; with the first layout, slot 3 goes from 0.25 to 0
            // and slot 4 stays 0.
            for (int i = 0; i < names.Length && documentType != EHdrDocumentType.EHdrTypeFloat; i++)
            {
                if (names[i] == "WhitePoint" || names[i] == "BlackPoint")
                    tmParams[i] = 0f;
            }
            // The adjusted defaults go through SetParams, like any loaded array.
            SetParams(tmParams);
        }

        public override void SetSticky()
        {
            LoadSticky();
        }

        public override void SaveXmpParams(string xmpFileName)
        {
            WriteXmpFile(xmpFileName);
        }

        public override XmpSettings GetCopy()
        {
            return new ToneMappingSettings(this);
        }

        public override bool Equals(object obj)
        {
            ToneMappingSettings other = obj as ToneMappingSettings;
            // documentType is not compared, so settings that differ only in it are equal; the
            // parameter arrays are compared element by element.
            return other != null && other.Method == Method && base.Equals(other) &&
                other.GetParams().SequenceEqual(GetParams());
        }

        /// <summary>Equal settings are of the same method.</summary>
        public override int GetHashCode()
        {
            return (int)Method;
        }

        #endregion
    }
}
