using System;

namespace Quarevel.Misc.Exceptions
{
    /// <summary>
    /// A failure of the program's own processing, with a message for the user.
    /// </summary>
    public class QuarevelException : Exception
    {
        public QuarevelException(string message) : base(message) { }

        public QuarevelException(string format, params object[] args) : base(string.Format(format, args)) { }

        public QuarevelException(string message, Exception innerException) : base(message, innerException) { }
    }
}
