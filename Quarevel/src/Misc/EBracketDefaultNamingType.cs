namespace Quarevel.Misc
{
    /// <summary>
    /// Which name a merged bracketed set gets: its first file's, or all its files' names combined.
    /// </summary>
    public enum EBracketDefaultNamingType
    {
        FirstFilename = 0,
        CombinedFilename = 1,
    }
}
