namespace Quarevel.Misc
{
    /// <summary>
    /// What is about to replace the settings: another preset, another method, the previous
    /// session's settings, or an undo.
    /// </summary>
    public enum SettingsChangedType
    {
        Preset = 0,
        Method = 1,
        PreviousSession = 2,
        UndoClicked = 3,
    }
}
