// Stands in for the catalogue host's plug-in API (PhaseOne.Plugin), only what the export plug-in uses.
using System.Collections.Generic;

namespace PhaseOne.Plugin
{
    public interface IFileHandlingPlugin
    {
        IEnumerable<FileHandlingPluginTask> GetTasks(PluginAction argPluginAction, IEnumerable<string> argFiles);
    }
}
