namespace Quarevel.Misc
{
    /// <summary>
    /// Which source images get noise reduction before the merge, and how. The merge dialog stores
    /// its list's index (underexposed only, normal and underexposed, all images) as the value.
    /// </summary>
    public enum ENoiseReductionType
    {
        None = -1, Off = None, DoNoNoiseReduction = None, NotSpecified = None, Unassigned = None,
        UnderExposedOnly = 0, UnderexposedOnly = UnderExposedOnly, ConsecutiveImages = UnderExposedOnly,
        AlternateImages = 1, NearlyAll = AlternateImages,
        Count = 3,
        Chroma = 4, EWavelets = Chroma, Normal = Chroma,
        NewPostProcessing = 5,
        UnderExposedAndEnabled = 6,
    }
}
