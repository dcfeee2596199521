using DRAREREX.Intellect.CommonPluginDataSource;
using DRAREREX.Intellect.DataTypes;

namespace DRAREREX.Intellect.PeopleCounter
{
    /// <summary>
    /// The people counter reports' data: the departments each user has chosen for them.
    /// </summary>
    public class PeopleCounterStorage
    {
        private static readonly PeopleCounterStorage _instance = new PeopleCounterStorage();

        public static PeopleCounterStorage GetInstance()
        {
            return _instance;
        }

        /// <summary>
        /// Replaces the user's departments for the people counter reports with the given department ids.
        /// </summary>
        public void SavePCDepartmentsForUser(string username, string[] departments)
        {
            new CommonReportsStorage(DBSettings.PSIMDB).SaveDepartmentsForUser(PluginType.PeopleCounter, username, departments);
        }
    }
}
