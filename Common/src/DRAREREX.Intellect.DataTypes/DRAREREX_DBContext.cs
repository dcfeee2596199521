using System.Data.Entity;

namespace DRAREREX.Intellect.DataTypes
{
    /// <summary>
    /// The database context the storages run their SQL through. It maps no entities and never creates
    /// or checks the database, which belongs to the platform.
    /// </summary>
    public class DRAREREX_DBContext : DbContext
    {
        static DRAREREX_DBContext()
        {
            Database.SetInitializer<DRAREREX_DBContext>(null);
        }

        /// <summary>
        /// Opens on a connection string or on the name of one in the program's config.
        /// </summary>
        public DRAREREX_DBContext(string nameOrConnectionString)
            : base(nameOrConnectionString)
        {
        }
    }
}
