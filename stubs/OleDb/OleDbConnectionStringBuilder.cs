// Stand-in for System.Data.OleDb.OleDbConnectionStringBuilder, which Mono's System.Data leaves unimplemented
// (its constructor throws). Compiled into 003 RemoteProtocolConnector; only what 003 calls: parse a
// connection string, read and edit its keys, read Data Source.
namespace System.Data.OleDb
{
    public sealed class OleDbConnectionStringBuilder : System.Data.Common.DbConnectionStringBuilder
    {
        public OleDbConnectionStringBuilder(string connectionString)
        {
            ConnectionString = connectionString;
        }

        /// <summary>
        /// The Data Source key, or an empty string when the string has none.
        /// </summary>
        public string DataSource
        {
            get { return ContainsKey("Data Source") ? this["Data Source"].ToString() : ""; }
        }
    }
}
