namespace Quarevel.Misc
{
    /// <summary>
    /// Colour space of an image.
    /// </summary>
    public enum EColorProfile
    {
        profileSRGB = 0,
        profileProPhotoRGB = 1,
        profileEmbedded = 2,
    }
}
