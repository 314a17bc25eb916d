namespace Quarevel.Misc
{
    /// <summary>
    /// Kind of a line in the batch log.
    /// </summary>
    public enum ELoggingType
    {
        Info = 0,
        Debug = 1,
        Link = 2,
    }
}
