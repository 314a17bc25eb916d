using System.ComponentModel;

namespace Quarevel.Misc
{
    /// <summary>
    /// Lets a listener veto a change of settings before it is made (Cancel).
    /// </summary>
    public class BeforeSettingsChangedEventArgs : CancelEventArgs
    {
        public SettingsChangedType EventType { get; set; }
    }
}
