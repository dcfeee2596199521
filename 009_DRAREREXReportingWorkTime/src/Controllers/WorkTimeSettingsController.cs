using DRAREREX.Intellect.DataTypes;
using DRAREREX.Reporting.URV;

namespace DRAREREX.Reporting.WorkTime.Controllers
{
    /// <summary>
    /// The department settings of the work time reports for each user.
    /// </summary>
    public class WorkTimeSettingsController : BaseSettingsController
    {
        public WorkTimeSettingsController()
            : base(PluginType.WorkTimeManager)
        {
        }
    }
}
