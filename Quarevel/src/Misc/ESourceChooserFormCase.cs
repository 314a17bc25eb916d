namespace Quarevel.Misc
{
    /// <summary>
    /// What the photos chosen to merge turned out to be once loaded.
    /// </summary>
    public enum ESourceChooserFormCase
    {
        STATE_ALL_OK = 0,
        STATE_EXIF_MISSING = 1,
        STATE_INVALID_DATA = 2,
        STATE_SINGLE_FILE = 3,
        STATE_SINGLE_FILE_FLOAT = 4,
    }
}
