// Stands in for the catalogue host's plug-in API (PhaseOne.Plugin), only what the export plug-in uses.
using System;
using System.Collections.Generic;

namespace PhaseOne.Plugin
{
    public class FileHandlingPluginTask
    {
        public FileHandlingPluginTask(Guid id, PluginAction action, IEnumerable<string> files)
        {
            Id = id;
            Action = action;
            Files = files;
        }

        public Guid Id { get; }
        public PluginAction Action { get; }
        public IEnumerable<string> Files { get; }
        public IDictionary<PluginTaskEnvironmentKey, string> Environment { get; } = new Dictionary<PluginTaskEnvironmentKey, string>();
        public IDictionary<string, object> Settings { get; } = new Dictionary<string, object>();
    }
}
