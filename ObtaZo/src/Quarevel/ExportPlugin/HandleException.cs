using System;

namespace Quarevel.ExportPlugin
{
    /// <summary>
    /// The pipe to Quarevel Pro could not be opened, or broke: the program did not answer.
    /// </summary>
    public class HandleException : Exception
    {
        public HandleException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
