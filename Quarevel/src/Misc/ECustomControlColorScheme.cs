namespace Quarevel.Misc
{
    /// <summary>
    /// Colour scheme of a custom control. Dark picks the "_Dark" artwork; Auto follows the brightness of the form. Spellings of one scheme share its value.
    /// </summary>
    public enum ECustomControlColorScheme
    {
        Default = 0, DEFAULT = Default, Normal = Default, Regular = Default,
        Light = 1, LightColoured = Light,
        Dark = 2,
        Gray = 3, Grey = Gray,
        QuarevelYellow = 4,
        Flat = 5,
        Auto = 6,
        None = 7,
        DefaultWhiteBackground = 8,
        ColorSchemeAddButton = 9,
    }
}
