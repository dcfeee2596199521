/*
 * Gives tests in the SqlServer collection one database server process for the whole run. The
 * constructor finds the repository root, starts the process, waits for its first output line, runs
 * the schema scripts and swaps in the PSIMDB connection string. Dispose kills the process and
 * deletes its data folder. Execute opens a new connection on each call.
 */
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Xunit;

namespace Tests.Support
{
    /// <summary>
    /// Starts the SQL Server stand-in on a free port with a fresh data folder, applies Common/Database/*.sql
    /// to its intellect database and points the PSIMDB connection string at it; stops it at the end.
    /// </summary>
    public class SqlServerFixture : IDisposable
    {
        private readonly Process _process;
        private readonly string _data;

        public string ConnectionString { get; }

        public SqlServerFixture()
        {
            var root = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test output folder until Back-end.sln is found, so the tests must
            // run from inside the repository tree.
            while (!File.Exists(Path.Combine(root, "Back-end.sln")))
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            // Binding port 0 lets the OS choose a free port, which is read and then released so
            // the server process can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var dll = Path.Combine(root, "stubs/SqlServer/bin/Debug/net10.0/SqlServerStandIn.dll");
            _data = Path.Combine(Path.GetTempPath(), "sqlserver-" + Guid.NewGuid());
            _process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --port {port} --data \"{_data}\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // Blocks until the process writes its first line, which is taken as the sign that it
            // is ready.
            _process.StandardOutput.ReadLine();
            ConnectionString = $"Data Source=127.0.0.1,{port};Initial Catalog=intellect;User ID=sa;Password=sa";

            // Scripts run sorted by full path, so their file names decide the order of the schema
            // steps.
            foreach (var file in Directory.GetFiles(Path.Combine(root, "Common/Database"), "*.sql").OrderBy(f => f))
                Execute(File.ReadAllText(file));

            var strings = ConfigurationManager.ConnectionStrings;
            // The connection string collection is read-only at run time, so the private bool field
            // whose name contains "readonly" is cleared to let PSIMDB be replaced.
            typeof(ConfigurationElement).GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                .First(f => f.FieldType == typeof(bool) && f.Name.IndexOf("readonly", StringComparison.OrdinalIgnoreCase) >= 0)
                .SetValue(strings, false);
            strings.Remove("PSIMDB");
            strings.Add(new ConnectionStringSettings("PSIMDB", ConnectionString, "System.Data.SqlClient"));
        }

        /// <summary>Runs T-SQL with @p0, @p1, … taken from values.</summary>
        public void Execute(string sql, params object[] values)
        {
            using (var connection = new SqlConnection(ConnectionString))
            using (var command = new SqlCommand(sql, connection))
            {
                for (var i = 0; i < values.Length; i++)
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        public void Dispose()
        {
            _process.Kill();
            _process.WaitForExit();
            Directory.Delete(_data, true);
        }
    }

    /// <summary>
    /// Tests marked [Collection("SqlServer")] share one fixture instance.
    /// </summary>
    [CollectionDefinition("SqlServer")]
    public class SqlServerCollection : ICollectionFixture<SqlServerFixture>
    {
    }
}
