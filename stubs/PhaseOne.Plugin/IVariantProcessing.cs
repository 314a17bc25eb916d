// Stands in for the catalogue host's plug-in API (PhaseOne.Plugin), only what the export plug-in uses.
using System.Collections.Generic;

namespace PhaseOne.Plugin
{
    public interface IVariantProcessing
    {
        IDictionary<string, object> GetProcessingSettingsForAction(PluginAction argAction);
        ProcessingSettingsVisibility GetProcessingSettingsVisibilityForAction(PluginAction argAction);
    }
}
