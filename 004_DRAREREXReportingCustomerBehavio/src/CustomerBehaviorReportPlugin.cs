using Axxon.Reporting.Plugin;
using Axxon.Reporting.Plugin.Licensing;
using Axxon.Reporting.Plugin.Settings;

namespace DRAREREX.Reporting.CustomerBehaviorPlugin
{
    /// <summary>
    /// The CustomerBehavior plug-in as the web application knows it: its name, licence feature and configuration.
    /// </summary>
    [License(IntellectName = "CUSTOMER_BEHAVIOR_REPORT")]
    public class CustomerBehaviorReportPlugin : IPlugin
    {
        public string Name
        {
            get { return "CustomerBehavior"; }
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
