namespace Quarevel.Misc
{
    /// <summary>
    /// Layout of the preset thumbnails: following the photo's orientation, or fixed.
    /// </summary>
    public enum EPresetThumbOrientation
    {
        Auto = 0,
        Landscape = 1,
        Portrait = 2,
    }
}
