namespace Quarevel.Misc
{
    /// <summary>
    /// The suffix added to a processed photo's file name.
    /// </summary>
    public enum EDefaultNameSuffixType
    {
        Default = 0,
        Custom = 1,
        Mode = 2,
        Preset = 3,
        PresetAndMode = 4,
    }
}
