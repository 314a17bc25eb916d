namespace Quarevel.Misc
{
    /// <summary>
    /// Which source images get noise reduction before the merge, and how.
    /// </summary>
    public enum ENoiseReductionType
    {
        None = 0, Off = None, DoNoNoiseReduction = None, NotSpecified = None, Unassigned = None,
        UnderExposedOnly = 1, UnderexposedOnly = UnderExposedOnly, UnderExposedAndEnabled = UnderExposedOnly,
        NearlyAll = 2, Normal = NearlyAll, AlternateImages = NearlyAll,
        ConsecutiveImages = 3,
        Chroma = 4, EWavelets = Chroma,
        NewPostProcessing = 5,
        Count = 6,
    }
}
