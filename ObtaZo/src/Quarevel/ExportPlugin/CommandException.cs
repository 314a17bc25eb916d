using System;

namespace Quarevel.ExportPlugin
{
    /// <summary>
    /// Quarevel Pro refused a command or reported a failure; the message is "CANCEL" when the user
    /// cancelled, otherwise the reason the program gave.
    /// </summary>
    public class CommandException : Exception
    {
        public CommandException(string message) : base(message)
        {
        }
    }
}
