namespace Quarevel.Forms.Notifications
{
    /// <summary>
    /// Result of the check for a newer version.
    /// </summary>
    public enum EUpdateState
    {
        UpToDate = 0,
        UpdateNeeded = 1,
        NoUpdateNeeded = 2,
    }
}
