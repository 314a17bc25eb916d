using System;

using Quarevel.Misc;

namespace AldeFen.Processing.Settings
{
    /// <summary>
    /// The options of the HDR merge of bracketed photos. The keys shared with HdrGenerator
    /// ("Ghosting", "GhostingMaskFile", "CurveType", "ColorTemperature", "OutputColorSpace") are
    /// the ones the generator reads.
    /// </summary>
    public class HdrSettings : XmpSettings
    {
        public HdrSettings()
        {
            SetDefault();
        }

        /// <summary>
        /// 0: the EV spacing is taken from the photos, 1: DefaultEV is used when they carry no
        /// exposure data, 2: DefaultEV is always used.
        /// </summary>
        public int ForceEvSpacing
        {
            get { return GetPropertyInt("ForceEvSpacing"); }
            set { this["ForceEvSpacing"] = value; }
        }

        public float DefaultEV
        {
            get { return GetPropertyFloat("DefaultEV"); }
            set { this["DefaultEV"] = value; }
        }

        public bool ReduceChromaticAberrations
        {
            get { return GetPropertyBool("ReduceChromaticAberrations"); }
            set { this["ReduceChromaticAberrations"] = value; }
        }

        public ENoiseReductionType ReduceNoise
        {
            get { return (ENoiseReductionType)GetPropertyInt("ReduceNoise"); }
            set { this["ReduceNoise"] = (int)value; }
        }

        /// <summary>
        /// [1-100] 100 being maximum noise reduction
        /// </summary>
        public int NoiseReductionStrength
        {
            get { return GetPropertyInt("NoiseReductionStrength"); }
            set { this["NoiseReductionStrength"] = value; }
        }

        public bool SaveAlignedOutput
        {
            get { return GetPropertyBool("SaveAlignedOutput"); }
            set { this["SaveAlignedOutput"] = value; }
        }

        public bool DeghostingEnabled
        {
            get { return GetPropertyBool("DeghostingEnabled"); }
            set { this["DeghostingEnabled"] = value; }
        }

        /// <summary>
        /// [0-100] 100 being the strongest ghost detection
        /// </summary>
        public int DeghostingStrength
        {
            get { return GetPropertyInt("DeghostingStrength"); }
            set { this["DeghostingStrength"] = value; }
        }

        /// <summary>
        /// The exposure, in EV, of the photo the ghosts are taken from.
        /// </summary>
        public float DeghostingBaseExposure
        {
            get { return GetPropertyFloat("DeghostingBaseExposure"); }
            set { this["DeghostingBaseExposure"] = value; }
        }

        public EGhostingType GhostingType
        {
            get { return (EGhostingType)GetPropertyInt("Ghosting"); }
            set { this["Ghosting"] = (int)value; }
        }

        public string GhostingMaskFile
        {
            get { return GetPropertyString("GhostingMaskFile"); }
            set { this["GhostingMaskFile"] = value; }
        }

        public ECurveType CurveType
        {
            get { return (ECurveType)GetPropertyInt("CurveType"); }
            set { this["CurveType"] = (int)value; }
        }

        /// <summary>
        /// An EColorProfile value.
        /// </summary>
        public int OutputColorSpace
        {
            get { return GetPropertyInt("OutputColorSpace"); }
            set { this["OutputColorSpace"] = value; }
        }

        /// <summary>
        /// Temperature used for all raws; 0 keeps each raw's own.
        /// </summary>
        public int ColorTemperature
        {
            get { return GetPropertyInt("ColorTemperature"); }
            set { this["ColorTemperature"] = value; }
        }

        public bool AutoLensCorrection
        {
            get { return GetPropertyBool("AutoLensCorrection"); }
            set { this["AutoLensCorrection"] = value; }
        }

        /// <summary>
        /// The lens whose profile corrects the photos, empty to take it from their metadata.
        /// </summary>
        public string CompatibleLens
        {
            get { return GetPropertyString("CompatibleLens"); }
            set { this["CompatibleLens"] = value; }
        }

        /// <summary>
        /// Merges the photos one strip at a time, which uses less memory but can't align them.
        /// </summary>
        public bool StripByStrip
        {
            get { return GetPropertyBool("StripByStrip"); }
            set { this["StripByStrip"] = value; }
        }

        public override void SetDefault()
        {
            base.SetDefault();
            NoiseReductionStrength = 100;
            DeghostingStrength = 50;
            ReduceNoise = ENoiseReductionType.None;
        }
    }
}
