// Stands in for the catalogue host's plug-in API (PhaseOne.Plugin), only what the export plug-in uses.

namespace PhaseOne.Plugin
{
    public enum PluginTaskEnvironmentKey
    {
        OutputDirectory,
    }
}
