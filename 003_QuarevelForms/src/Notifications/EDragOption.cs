namespace Quarevel.Forms.Notifications
{
    /// <summary>
    /// What to do with files dropped on the main window.
    /// </summary>
    public enum EDragOption
    {
        Open = 0,
        Generate = 1,
        Cancel = 2,
    }
}
