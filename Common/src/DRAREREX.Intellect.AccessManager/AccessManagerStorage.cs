using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using DRAREREX.Intellect.CommonPluginDataSource;
using DRAREREX.Intellect.DataTypes;
using DRAREREX.Intellect.DataTypes.TableModels;

namespace DRAREREX.Intellect.AccessManager
{
    /// <summary>
    /// The access manager reports' data: the platform's departments and the departments each user has chosen for them.
    /// </summary>
    public class AccessManagerStorage
    {
        private static readonly AccessManagerStorage _instance = new AccessManagerStorage();

        public static AccessManagerStorage GetInstance()
        {
            return _instance;
        }

        /// <summary>
        /// The platform's departments (OBJ_DEPARTMENT).
        /// </summary>
        public List<Department> GetDepartments()
        {
            var departments = new List<Department>();
            using (var connection = new SqlConnection(DBSettings.PSIMDB))
            using (var command = new SqlCommand("SELECT [id], [name], [owner_id] FROM [dbo].[OBJ_DEPARTMENT]", connection))
            {
                connection.Open();
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        departments.Add(new Department
                        {
                            Id = Convert.ToString(reader[0]),
                            Name = Convert.ToString(reader[1]),
                            Owner_id = Convert.ToString(reader[2])
                        });
                    }
                }
            }
            return departments;
        }

        /// <summary>
        /// Replaces the user's departments for the access manager reports with the given department ids.
        /// </summary>
        public void SaveAMDepartmentsForUser(string username, string[] departments)
        {
            new CommonReportsStorage(DBSettings.PSIMDB).SaveDepartmentsForUser(PluginType.AccessManager, username, departments);
        }
    }
}
