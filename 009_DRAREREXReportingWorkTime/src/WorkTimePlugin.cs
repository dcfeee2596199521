using Axxon.Reporting.Plugin;
using Axxon.Reporting.Plugin.Licensing;

namespace DRAREREX.Reporting.WorkTime
{
    /// <summary>
    /// The WorkTime plug-in as the web application knows it: its name, licence feature and configuration.
    /// </summary>
    [License(IntellectName = "WORK_TIME_REPORT")]
    public class WorkTimePlugin : PluginBase
    {
        public WorkTimePlugin()
            : base("WorkTime")
        {
        }
    }
}
