using Axxon.Reporting.Plugin;
using Axxon.Reporting.Plugin.Licensing;
using Axxon.Reporting.Plugin.Settings;

namespace DRAREREX.Reporting.WorkTime
{
    /// <summary>
    /// The WorkTime plug-in as the web application knows it: its name, licence feature and configuration.
    /// </summary>
    [License(IntellectName = "WORK_TIME_REPORT")]
    public class WorkTimePlugin : IPlugin
    {
        public string Name
        {
            get { return "WorkTime"; }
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
