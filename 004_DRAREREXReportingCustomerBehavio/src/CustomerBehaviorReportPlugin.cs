using Axxon.Reporting.Plugin;
using Axxon.Reporting.Plugin.Licensing;

namespace DRAREREX.Reporting.CustomerBehaviorPlugin
{
    /// <summary>
    /// The CustomerBehavior plug-in as the web application knows it: its name, licence feature and configuration.
    /// </summary>
    [License(IntellectName = "CUSTOMER_BEHAVIOR_REPORT")]
    public class CustomerBehaviorReportPlugin : PluginBase
    {
        public CustomerBehaviorReportPlugin()
            : base("CustomerBehavior")
        {
        }
    }
}
