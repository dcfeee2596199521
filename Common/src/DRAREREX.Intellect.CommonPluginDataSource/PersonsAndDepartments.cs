using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using DRAREREX.Intellect.DataTypes;

namespace DRAREREX.Intellect.CommonPluginDataSource
{
    /// <summary>
    /// The users' chosen departments per plug-in type (table UserDepartments), read again on <see cref="Update"/>.
    /// </summary>
    public class PersonsAndDepartments
    {
        private static readonly Lazy<PersonsAndDepartments> _instance = new Lazy<PersonsAndDepartments>(() => new PersonsAndDepartments());

        private PersonsAndDepartments()
        {
            Update();
        }

        public static PersonsAndDepartments GetInstance()
        {
            return _instance.Value;
        }

        /// <summary>
        /// The choice of each user by user name, then by plug-in type.
        /// </summary>
        public OperatorsDepartments Operators { get; private set; }

        public void Update()
        {
            var operators = new OperatorsDepartments();
            using (var connection = new SqlConnection(DBSettings.PSIMDB))
            using (var command = new SqlCommand("SELECT [UserName], [PluginType], [DepartmentId] FROM [dbo].[UserDepartments]", connection))
            {
                connection.Open();
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        operators.Add(reader.GetString(0), (PluginType)reader.GetInt32(1), reader.GetString(2));
                    }
                }
            }
            Operators = operators;
        }
    }

    /// <summary>
    /// The users' chosen departments by user name; a user or plug-in type without a choice has no department ids (null).
    /// </summary>
    public class OperatorsDepartments
    {
        private readonly Dictionary<string, Dictionary<PluginType, OperatorDepartments>> _operators = new Dictionary<string, Dictionary<PluginType, OperatorDepartments>>();

        public Dictionary<PluginType, OperatorDepartments> this[string username]
        {
            get
            {
                Dictionary<PluginType, OperatorDepartments> types;
                return _operators.TryGetValue(username, out types)
                    ? types
                    : Enum.GetValues(typeof(PluginType)).Cast<PluginType>().ToDictionary(t => t, t => new OperatorDepartments());
            }
        }

        internal void Add(string username, PluginType type, string departmentId)
        {
            var types = this[username];
            _operators[username] = types;
            types[type].DepartmentsIds = types[type].DepartmentsIds ?? new List<string>();
            types[type].DepartmentsIds.Add(departmentId);
        }
    }

    /// <summary>
    /// One user's chosen departments for one plug-in type.
    /// </summary>
    public class OperatorDepartments
    {
        public List<string> DepartmentsIds { get; set; }
    }
}
