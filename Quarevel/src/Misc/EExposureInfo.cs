namespace Quarevel.Misc
{
    /// <summary>
    /// What is missing of the photos' exposures: nothing (read from EXIF), all of it, or their
    /// differences (identical EXIF, so the EVs must be guessed).
    /// </summary>
    public enum EExposureInfo
    {
        OK = 0, None = OK, EI_OK = OK, EWithEv = OK,
        NoExposureData = 1, EI_NOT_OK_EXIF_MISSING = NoExposureData,
        BestGuess = 2, EI_OK_BUT_EXIF_MISSING = BestGuess,
    }
}
