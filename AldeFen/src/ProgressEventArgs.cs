using System;

namespace AldeFen
{
    /// <summary>
    /// Progress of a long operation, with the text to show.
    /// </summary>
    public class ProgressEventArgs : EventArgs
    {
        public string Message { get; private set; }
        public int Progress { get; private set; }

        public ProgressEventArgs(string message, int progress)
        {
            Message = message;
            Progress = progress;
        }
    }
}
