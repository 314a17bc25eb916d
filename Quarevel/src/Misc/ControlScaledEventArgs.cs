using System;

namespace Quarevel.Misc
{
    /// <summary>
    /// A control was scaled (for the screen's DPI).
    /// </summary>
    public class ControlScaledEventArgs : EventArgs
    {
    }
}
