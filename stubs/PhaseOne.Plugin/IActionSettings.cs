// Stands in for the catalogue host's plug-in API (PhaseOne.Plugin), only what the export plug-in uses.
using System.Collections.Generic;

namespace PhaseOne.Plugin
{
    public interface IActionSettings
    {
        IEnumerable<ElementsGroup> GetSettings(PluginAction argAction, IDictionary<string, object> argCurrentValues);
        bool UpdateSettings(PluginAction argAction, IDictionary<string, object> argCurrentValues, string argUpdatedKey, object argUpdatedValue);
        ValidationResult ValidateSettings(PluginAction argAction, IDictionary<string, object> argSettings);
    }
}
