// Stands in for the catalogue host's plug-in API (PhaseOne.Plugin), only what the export plug-in uses.
using System.Collections.Generic;

namespace PhaseOne.Plugin
{
    public class ElementsGroup
    {
        public ElementsGroup(string key, string title, Element[] elements)
        {
            Key = key;
            Title = title;
            Elements = elements;
        }

        public string Key { get; }
        public string Title { get; }
        public IEnumerable<Element> Elements { get; }
    }
}
