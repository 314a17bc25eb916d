// Stands in for the catalogue host's plug-in API (PhaseOne.Plugin), only what the export plug-in uses.

namespace PhaseOne.Plugin
{
    public class PluginAction
    {
        public PluginAction(string name, string id)
        {
            Name = name;
            Id = id;
        }

        public string Name { get; }
        public string Id { get; }
        public object Image { get; set; }
    }
}
