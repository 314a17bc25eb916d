// Stands in for the catalogue host's plug-in API (PhaseOne.Plugin), only what the export plug-in uses.
using System.Collections.Generic;

namespace PhaseOne.Plugin
{
    public class ListItem : Element
    {
        public ListItem(string key, string title, ListEntry[] entries) : base(key, title)
        {
            Entries = entries;
        }

        public IEnumerable<ListEntry> Entries { get; }
        public ListOption Value { get; set; }
    }
}
