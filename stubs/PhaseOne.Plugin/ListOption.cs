// Stands in for the catalogue host's plug-in API (PhaseOne.Plugin), only what the export plug-in uses.

namespace PhaseOne.Plugin
{
    /// <summary>
    /// A chosen option reaches the plug-in's settings as itself; its text is its key.
    /// </summary>
    public class ListOption : ListEntry
    {
        public ListOption(string key, string title) : base(key, title)
        {
        }

        public override string ToString()
        {
            return Key;
        }
    }
}
