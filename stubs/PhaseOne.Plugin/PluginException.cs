// Stands in for the catalogue host's plug-in API (PhaseOne.Plugin), only what the export plug-in uses.
using System;

namespace PhaseOne.Plugin
{
    public class PluginException : Exception
    {
        public PluginException(string message) : base(message)
        {
        }
    }
}
