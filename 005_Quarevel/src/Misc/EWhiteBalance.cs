namespace Quarevel.Misc
{
    /// <summary>
    /// White balance of a raw conversion. A preset's value is its colour temperature in kelvin;
    /// the negative values and zero are the modes without a fixed temperature.
    /// </summary>
    public enum EWhiteBalance
    {
        Undefined = -3,
        Custom = -2,
        AsCamera = -1, AsShot = AsCamera, As_Shot = AsCamera, Cameras = AsCamera,
        Auto = 0, AutoWhiteBalance = Auto,
        Tungsten = 3200,
        Fluorescent = 4000,
        Daylight = 5500, Sunny = Daylight,
        Cloudy = 6500,
        Shade = 7500,
    }
}
