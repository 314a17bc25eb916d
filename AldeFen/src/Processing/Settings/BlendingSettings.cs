/*
 * Holds the values of one fusion method and maps them to and from a flat float parameter array.
 * The method's number, counted from Adjust, picks one layout string, and LayoutNames and
 * LayoutValues turn that string into the names and defaults of the first slots. Every later slot
 * is left to SharedProcessingSettings. GetParams and SetParams pass the base array through
 * WriteParams or ReadParams with those names, so the method must be set before defaults, sticky
 * values or presets are loaded. Each constructor sets the method and then loads defaults or sticky
 * values; a preset constructor then overwrites only the values its preset names.
 */
using System;
using System.Linq;

using Quarevel.Misc;

namespace AldeFen.Processing.Settings
{
    /// <summary>
    /// The settings of one fusion method. Each slider is a named value at its slot of the
    /// parameter array (slots 0 to 19); the colour and blending values from slot 20 on are laid
    /// out by SharedProcessingSettings. The Global* names are SharedProcessingSettings' values,
    /// which sit at a slot that depends on the method.
    /// </summary>
    public class BlendingSettings : SharedProcessingSettings
    {
        //-------------------------------------------------------------------//
        #region "Constants"

        public enum EFusionRealisticBuiltinPreset
        {
            /// <summary>
            /// Each preset's value is its index in RealisticPresets, so this enum and that array
            /// must keep the same order.
            /// </summary>
            Exposure_Fusion_Default,
        }

        // Slot layout and default value of each method, by EBlendingType from Adjust (10) on. The sliders
        // run -10..10 around 0, the strengths 0..10; IntensiveRadius is in pixels, Is360 is 1 for
        // a 360° panorama and the TwoImages values are indexes of the photos to fuse.
        private static readonly string[] Layouts =
        {
            "AdjustBlendingPoint:0 AdjustAccentuation:0 AdjustShadows:0 AdjustColorSaturation:0 AdjustWhiteClip:0 " +
            "AdjustBlackClip:0 GlobalBrightness:0 Is360:0 AdjustMidtone:0 - - - GlobalTemperature:0 GlobalSaturation:0",

            "IntensiveStrength:5 GlobalSaturation:0 IntensiveRadius:10 - - " +
            "- GlobalBrightness:0 - - - - - GlobalTemperature:0",

            "- - - - - - GlobalBrightness:0 - - - - - GlobalTemperature:0 GlobalSaturation:0",

            "TwoImagesIndexImage1:0 TwoImagesIndexImage2:1 - - - - GlobalBrightness:0 - - - - - GlobalTemperature:0 GlobalSaturation:0",

            "- - - - - - GlobalBrightness:0 - - - - - GlobalTemperature:0 GlobalSaturation:0",

            "RealisticHighlights:0 RealisticStrength:5 RealisticSharpness:0 GlobalSaturation:0 - " +
            "- GlobalBrightness:0 Is360:0 RealisticShadows:0 - - - GlobalTemperature:0",
        };

        /// <summary>
        /// Holds one name array per layout, built once from Layouts by LayoutNames; its index is
        /// the same layout index that MethodParamNames and SetDefault compute.
        /// </summary>
        private static readonly string[][] ParamNames = Layouts.Select(LayoutNames).ToArray();

        /// <summary>
        /// A preset lists only the values it changes; ApplyValues leaves every other value at what
        /// the constructor loaded.
        /// </summary>
        private static readonly string[] RealisticPresets =
        {
            "RealisticStrength:5 RealisticSharpness:2 RealisticShadows:1",
        };

        #endregion
        //-------------------------------------------------------------------//
        #region "Constructor(s)"

        public BlendingSettings(EBlendingType blendingType, params string[] labels)
            : this(blendingType, ESettingsType.projectBuiltinDefault, labels)
        {
        }

        /// <summary>
        /// BlendingType is stored before SetSticky or SetDefault runs, because both rely on
        /// MethodNumber to pick the slot layout; any settings type other than projectSticky loads
        /// the built-in defaults.
        /// </summary>
        public BlendingSettings(EBlendingType blendingType, ESettingsType settingsType, params string[] labels)
        {
            BlendingType = blendingType;
            Labels = labels;
            if (settingsType == ESettingsType.projectSticky)
                SetSticky();
            else
                SetDefault();
        }

        /// <summary>
        /// The chained constructor has already loaded the defaults, so values the preset does not
        /// name keep their method default; Exposure_Fusion_Default sets RealisticStrength to 5,
        /// RealisticSharpness to 2 and RealisticShadows to 1, and leaves RealisticHighlights at 0.
        /// </summary>
        public BlendingSettings(EBlendingType blendingType, EFusionRealisticBuiltinPreset preset, params string[] labels)
            : this(blendingType, labels)
        {
            ApplyValues(RealisticPresets[(int)preset]);
        }

        /// <summary>
        /// GetCopy uses this constructor; the base constructor takes over every value.
        /// </summary>
        public BlendingSettings(XmpSettings baseSettings)
            : base(baseSettings)
        {
        }

        #endregion
        //-------------------------------------------------------------------//
        #region "Public Properties"

        public EBlendingType BlendingType
        {
            // The method is a named property outside the parameter array, so changing it later
            // switches the layout used by GetParamName, GetParams and SetParams without resetting
            // any values.
            get { return (EBlendingType)GetPropertyInt("BlendingType"); }
            set { this["BlendingType"] = (int)value; }
        }

        public override int MethodNumber
        {
            get { return (int)BlendingType; }
        }

        public float IntensiveStrength
        {
            get { return GetPropertyFloat("IntensiveStrength"); }
            set { SetValue("IntensiveStrength", value); }
        }

        // The Intensive fusion's colour saturation is the global saturation.
        public float IntensiveColorSaturation
        {
            get { return GlobalSaturation; }
            set { GlobalSaturation = value; }
        }

        public int IntensiveRadius
        {
            // The value is stored as a float, and the cast truncates toward zero, so 10.7 reads
            // back as 10.
            get { return (int)GetPropertyFloat("IntensiveRadius"); }
            set { SetValue("IntensiveRadius", value); }
        }

        public float AdjustBlendingPoint
        {
            get { return GetPropertyFloat("AdjustBlendingPoint"); }
            set { SetValue("AdjustBlendingPoint", value); }
        }

        public float AdjustColorSaturation
        {
            get { return GetPropertyFloat("AdjustColorSaturation"); }
            set { SetValue("AdjustColorSaturation", value); }
        }

        public float AdjustAccentuation
        {
            get { return GetPropertyFloat("AdjustAccentuation"); }
            set { SetValue("AdjustAccentuation", value); }
        }

        public float AdjustShadows
        {
            get { return GetPropertyFloat("AdjustShadows"); }
            set { SetValue("AdjustShadows", value); }
        }

        public float AdjustWhiteClip
        {
            get { return GetPropertyFloat("AdjustWhiteClip"); }
            set { SetValue("AdjustWhiteClip", value); }
        }

        public float AdjustBlackClip
        {
            get { return GetPropertyFloat("AdjustBlackClip"); }
            set { SetValue("AdjustBlackClip", value); }
        }

        public float AdjustMidtone
        {
            get { return GetPropertyFloat("AdjustMidtone"); }
            set { SetValue("AdjustMidtone", value); }
        }

        public bool Is360
        {
            // Any non-zero stored value reads as true; the setter only ever writes 1 or 0.
            get { return GetPropertyFloat("Is360") != 0f; }
            set { SetValue("Is360", value ? 1f : 0f); }
        }

        public int TwoImagesIndexImage1
        {
            // The index is stored as a float and truncated on reading; the defaults select photos
            // 0 and 1.
            get { return (int)GetPropertyFloat("TwoImagesIndexImage1"); }
            set { SetValue("TwoImagesIndexImage1", value); }
        }

        public int TwoImagesIndexImage2
        {
            get { return (int)GetPropertyFloat("TwoImagesIndexImage2"); }
            set { SetValue("TwoImagesIndexImage2", value); }
        }

        private string[] MethodParamNames
        {
            get
            {
                // Layouts start at Adjust, so Adjust maps to 0 and Adjust+1 maps to the layout
                // whose slot 0 is IntensiveStrength; a method before Adjust or past the last
                // layout gets an empty name list.
                int layout = MethodNumber - (int)EBlendingType.Adjust;
                return layout >= 0 && layout < ParamNames.Length ? ParamNames[layout] : new string[0];
            }
        }

        #endregion
        //-------------------------------------------------------------------//
        #region "Parameter Array"

        protected override string GetParamName(int index)
        {
            string[] names = MethodParamNames;
            // Indexes past the method's names are looked up by SharedParamName; with an empty name
            // list, every slot is.
            return index < names.Length ? names[index] : SharedParamName(index);
        }

        public override float[] GetParams()
        {
            // The base fills the array first, and WriteParams then overwrites the method's own
            // slots with its named values, so the order cannot be swapped.
            float[] blendParams = base.GetParams();
            WriteParams(blendParams, MethodParamNames);
            return blendParams;
        }

        /// <summary>
        /// This method is declared new rather than override, so a call through a
        /// SharedProcessingSettings reference runs only the base SetParams and skips ReadParams.
        /// </summary>
        public new void SetParams(float[] blendParams)
        {
            // A shorter array is padded with zeros up to ParamCount, so the slots it lacks read as
            // 0; a longer array is kept whole.
            if (blendParams.Length < ParamCount)
                Array.Resize(ref blendParams, ParamCount);
            // The method's slots are read first; the base then reads the rest of the same array.
            ReadParams(blendParams, MethodParamNames);
            base.SetParams(blendParams);
        }

        public override void SetParams(object[] blendParams)
        {
            // Convert.ToSingle turns each element into a float, so a null element becomes 0, and
            // an element that cannot be converted throws before any value changes.
            SetParams(Array.ConvertAll(blendParams, Convert.ToSingle));
        }

        #endregion
        //-------------------------------------------------------------------//
        #region "Settings Methods"

        public override void SetDefault()
        {
            // Slots the layout does not reach, and all slots of a method without a layout, start
            // at 0.
            float[] blendParams = new float[ParamCount];
            int layout = MethodNumber - (int)EBlendingType.Adjust;
            if (layout >= 0 && layout < Layouts.Length)
                LayoutValues(Layouts[layout]).CopyTo(blendParams, 0);
            // The defaults go through SetParams, so they are stored the same way as any loaded
            // array.
            SetParams(blendParams);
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
            return new BlendingSettings(this);
        }

        public override bool Equals(object obj)
        {
            BlendingSettings other = obj as BlendingSettings;
            // Settings are equal only when they have the same method, equal base values and
            // parameter arrays that match element by element.
            return other != null && other.BlendingType == BlendingType && base.Equals(other) &&
                other.GetParams().SequenceEqual(GetParams());
        }

        /// <summary>Equal settings are of the same method.</summary>
        public override int GetHashCode()
        {
            return (int)BlendingType;
        }

        #endregion
    }
}
