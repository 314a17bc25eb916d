namespace Quarevel.Misc
{
    /// <summary>
    /// White balance of a raw conversion.
    /// </summary>
    public enum EWhiteBalance
    {
        Undefined = -1,
        AsCamera = 0, AsShot = AsCamera, As_Shot = AsCamera, Cameras = AsCamera,
        Auto = 1, AutoWhiteBalance = Auto,
        Daylight = 2, Sunny = Daylight,
        Cloudy = 3,
        Shade = 4,
        Tungsten = 5,
        Fluorescent = 6,
        Custom = 7,
    }
}
