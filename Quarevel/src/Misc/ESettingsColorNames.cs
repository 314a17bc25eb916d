namespace Quarevel.Misc
{
    /// <summary>
    /// The colours that carry their own saturation, temperature and brightness settings; All stands for the global ones.
    /// </summary>
    public enum ESettingsColorNames
    {
        Unknown = -1,
        All = 0,
        Red = 1,
        Orange = 2,
        Yellow = 3,
        Green = 4,
        Aqua = 5,
        Blue = 6,
        Magenta = 7,
    }
}
