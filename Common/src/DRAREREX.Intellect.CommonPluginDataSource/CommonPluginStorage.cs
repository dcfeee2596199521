using System;
using System.Collections.Generic;
using System.Linq;
using DRAREREX.Intellect.CommonPluginDataSource.Contracts;
using DRAREREX.Intellect.DataTypes;

namespace DRAREREX.Intellect.CommonPluginDataSource
{
    /// <summary>
    /// The platform's data the report plug-ins share, read from the platform's database
    /// (DBSettings.PSIMDB); the host creates one and hands it to the reports.
    /// </summary>
    public class CommonPluginStorage : IStorage
    {
        public IEnumerable<IPerson> GetIntellectUsers()
        {
            using (var db = new DRAREREX_DBContext(DBSettings.PSIMDB))
            {
                return db.Database.SqlQuery<Person>("SELECT id AS Id, guid AS GuidText, surname AS Surname, name AS Name, patronymic AS Patronymic FROM OBJ_PERSON")
                    .ToList();
            }
        }

        /// <summary>
        /// A row of the platform's persons.
        /// </summary>
        private class Person : IPerson
        {
            public string Id { get; set; }

            public string GuidText { get; set; }

            public string Surname { get; set; }

            public string Name { get; set; }

            public string Patronymic { get; set; }

            public Guid Guid
            {
                get { return Guid.Parse(GuidText); }
            }

            public string FullName
            {
                get { return string.Join(" ", new[] { Surname, Name, Patronymic }.Where(s => !string.IsNullOrEmpty(s))); }
            }
        }
    }
}
