namespace Quarevel.Misc
{
    /// <summary>
    /// What a file dropped on the main window does.
    /// </summary>
    public enum EDragOption
    {
        Open = 0,
        Generate = 1,
        Cancel = 2,
    }
}
