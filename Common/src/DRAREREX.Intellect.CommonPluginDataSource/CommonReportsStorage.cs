using System.Data.SqlClient;
using DRAREREX.Intellect.DataTypes;

namespace DRAREREX.Intellect.CommonPluginDataSource
{
    /// <summary>
    /// The reporting system's own data in the given database: the departments each user has chosen per plug-in type
    /// (table UserDepartments, see Common/Database).
    /// </summary>
    public class CommonReportsStorage
    {
        private readonly string _connectionString;

        public CommonReportsStorage(string connectionString)
        {
            _connectionString = connectionString;
        }

        /// <summary>
        /// Replaces the user's departments for the section reports with the given department ids.
        /// </summary>
        public void SaveCommonDepartmentsForUser(string username, string[] departments)
        {
            SaveDepartmentsForUser(PluginType.SectionReport, username, departments);
        }

        /// <summary>
        /// Replaces the user's departments for the plug-in type with the given department ids.
        /// </summary>
        internal void SaveDepartmentsForUser(PluginType type, string username, string[] departments)
        {
            using (var connection = new SqlConnection(_connectionString))
            using (var command = new SqlCommand("DELETE FROM [dbo].[UserDepartments] WHERE [UserName] = @user AND [PluginType] = @type", connection))
            {
                connection.Open();
                command.Parameters.AddWithValue("@user", username);
                command.Parameters.AddWithValue("@type", (int)type);
                command.ExecuteNonQuery();

                command.CommandText = "INSERT INTO [dbo].[UserDepartments] ([UserName], [PluginType], [DepartmentId]) VALUES (@user, @type, @department)";
                var department = command.Parameters.AddWithValue("@department", "");
                foreach (var id in departments)
                {
                    department.Value = id;
                    command.ExecuteNonQuery();
                }
            }
        }
    }
}
