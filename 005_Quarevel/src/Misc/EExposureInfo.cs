namespace Quarevel.Misc
{
    /// <summary>
    /// What is known of a photo's exposure: read from EXIF, guessed, or nothing.
    /// </summary>
    public enum EExposureInfo
    {
        None = 0, NoExposureData = None, EI_NOT_OK_EXIF_MISSING = None,
        OK = 1, EI_OK = OK, EWithEv = OK,
        BestGuess = 2, EI_OK_BUT_EXIF_MISSING = BestGuess,
    }
}
