/*
 * Passes progress text and counts, plus start and stop signals, on to whatever handlers subscribe
 * to its events, through a lazily created shared instance. It remembers the last text and total it
 * sent, so the shorter SetProgress overloads can change only the count. Instance has no locking,
 * and the public constructor still allows separate instances.
 */
using Quarevel.Misc;

namespace AldeFen
{
    public class ProgressNotifier
    {
        private static ProgressNotifier instance;
        
        public static ProgressNotifier Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ProgressNotifier();
                }
                return instance;
            }
        }

        public delegate void SetProgressHandler(string text, int progress, int total);
        public event SetProgressHandler NotifyProgress;

        public delegate void StartStopHandler();
        public event StartStopHandler NotifyStartProgress;
        public event StartStopHandler NotifyStopProgress;

        /// <summary>
        /// Until a first message reaches a subscriber, the one-argument overload sends an empty
        /// text with a total of -1.
        /// </summary>
        string lastText = string.Empty;
        int lastProg = -1;
        int lastTot = -1;
        public ProgressNotifier()
        {
        }

        public void SetProgress(string text, int progress, int total)
        {
            if (NotifyProgress != null)
            {
                NotifyProgress(text, progress, total);
                // The last values are saved only when a handler is attached, so with no subscriber
                // the later overloads keep reusing older text and totals.
                lastText = text;
                lastProg = progress;
                lastTot = total;
            }
        }

        public void SetProgress(string text)
        {
            // Text only is reported as 0 of 1.
            SetProgress(text, 0, 1);
        }

        public void SetProgress(int progress, int total)
        {
            SetProgress(lastText, progress, total);
        }

        public void SetProgress(int progress)
        {
            SetProgress(lastText, progress, lastTot);
        }

        public void StartProgress()
        {
            if (NotifyStartProgress != null)
            {
                NotifyStartProgress();
            }
        }

        public void StopProgress()
        {
            if(NotifyStopProgress != null)
            {
                NotifyStopProgress();
            }
        }

    }
}
