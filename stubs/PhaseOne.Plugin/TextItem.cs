// Stands in for the catalogue host's plug-in API (PhaseOne.Plugin), only what the export plug-in uses.

namespace PhaseOne.Plugin
{
    public class TextItem : Element
    {
        public TextItem(string key, string title) : base(key, title)
        {
        }

        public string Value { get; set; }
    }
}
