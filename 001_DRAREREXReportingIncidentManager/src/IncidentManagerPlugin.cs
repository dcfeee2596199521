using Axxon.Reporting.Plugin;
using Axxon.Reporting.Plugin.Licensing;
using Axxon.Reporting.Plugin.Settings;

namespace DRAREREX.Reporting.IncidentManager
{
    /// <summary>
    /// The IncidentManager plug-in as the web application knows it: its name, licence feature and configuration.
    /// </summary>
    [License(IntellectName = "INCIDENT_MANAGER_REPORT")]
    public class IncidentManagerPlugin : IPlugin
    {
        public string Name
        {
            get { return "IncidentManager"; }
        }

        /// <summary>
        /// The configuration last applied to the plug-in.
        /// </summary>
        public PluginConfiguration Configuration { get; private set; }

        public void Apply(PluginConfiguration configuration)
        {
            Configuration = configuration;
        }
    }
}
