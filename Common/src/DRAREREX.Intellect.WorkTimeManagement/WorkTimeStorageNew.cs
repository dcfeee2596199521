using DRAREREX.Intellect.CommonPluginDataSource;
using DRAREREX.Intellect.DataTypes;

namespace DRAREREX.Intellect.WorkTimeManagement
{
    /// <summary>
    /// The work time reports' data: the departments each user has chosen for them.
    /// </summary>
    public class WorkTimeStorageNew
    {
        private static readonly WorkTimeStorageNew _instance = new WorkTimeStorageNew();

        public static WorkTimeStorageNew GetInstance()
        {
            return _instance;
        }

        /// <summary>
        /// Replaces the user's departments for the work time reports with the given department ids.
        /// </summary>
        public void SaveWTDepartmentsForUser(string username, string[] departments)
        {
            new CommonReportsStorage(DBSettings.PSIMDB).SaveDepartmentsForUser(PluginType.WorkTimeManager, username, departments);
        }
    }
}
