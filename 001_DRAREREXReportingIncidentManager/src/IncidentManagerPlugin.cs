using Axxon.Reporting.Plugin;
using Axxon.Reporting.Plugin.Licensing;

namespace DRAREREX.Reporting.IncidentManager
{
    /// <summary>
    /// The IncidentManager plug-in as the web application knows it: its name, licence feature and configuration.
    /// </summary>
    [License(IntellectName = "INCIDENT_MANAGER_REPORT")]
    public class IncidentManagerPlugin : PluginBase
    {
        public IncidentManagerPlugin()
            : base("IncidentManager")
        {
        }
    }
}
