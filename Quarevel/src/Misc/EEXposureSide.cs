namespace Quarevel.Misc
{
    /// <summary>
    /// Where an exposure sits in its bracketed set.
    /// </summary>
    public enum EEXposureSide
    {
        Normal = 0,
        UnderExposed = 1,
        OverExposed = 2,
    }
}
