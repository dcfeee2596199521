using System.Configuration;

namespace DRAREREX.Intellect.DataTypes
{
    public static class DBSettings
    {
        /// <summary>
        /// The platform's database connection string, named PSIMDB in the running program's config.
        /// </summary>
        public static string PSIMDB
        {
            get { return ConfigurationManager.ConnectionStrings["PSIMDB"].ConnectionString; }
        }
    }
}
