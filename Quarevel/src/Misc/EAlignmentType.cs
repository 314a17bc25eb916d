namespace Quarevel.Misc
{
    /// <summary>
    /// How the exposures are aligned before the merge.
    /// </summary>
    public enum EAlignmentType
    {
        NoAlignment = 0,
        Translation = 1,
        TranslationFast = 2,
        TranslationRotation = 3, MatchFeatures = TranslationRotation,
        MotionCorrection = 4, WarpImage = MotionCorrection,
    }
}
