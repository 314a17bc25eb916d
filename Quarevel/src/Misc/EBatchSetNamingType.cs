namespace Quarevel.Misc
{
    /// <summary>
    /// What the output name of a batch set starts with.
    /// </summary>
    public enum EBatchSetNamingType
    {
        FirstFileName = 0,
        SetNumber = 1,
        FolderName = 2,
    }
}
