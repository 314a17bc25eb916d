namespace Quarevel.Misc
{
    /// <summary>
    /// White balance of a raw conversion. A preset's value is its colour temperature in kelvin;
    /// zero (as shot) and the negative values are the modes without a fixed temperature.
    /// </summary>
    public enum EWhiteBalance
    {
        Undefined = -3,
        Custom = -2,
        Auto = -1, AutoWhiteBalance = Auto,
        AsCamera = 0, AsShot = AsCamera, As_Shot = AsCamera, Cameras = AsCamera,
        Tungsten = 2850,
        Fluorescent = 3800,
        Daylight = 5500, Sunny = Daylight,
        Cloudy = 6500,
        Shade = 7500,
    }
}
