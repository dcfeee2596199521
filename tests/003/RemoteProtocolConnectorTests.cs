/*
 * Drives the connector's Form1 and its UpdateDB class through reflection against SQL Server. Start
 * fills the form's text boxes, ticks chosen check boxes, runs the start handler and returns the
 * log box text; the UpdateDB tests call single steps directly. The constructor copies the trigger
 * and post-update files into a temp folder and makes its Bin the current directory, since the tool
 * finds them by relative paths; Dispose undoes both. Query turns result rows into short strings so
 * database state fits one assert.
 */
using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using RemoteProtocolConnector;
using Tests.Support;
using Xunit;

namespace Tests.RemoteProtocol
{
    [Collection("SqlServer")]
    public class RemoteProtocolConnectorTests : IDisposable
    {
        /// <summary>
        /// Reaches private handlers and designer fields as well as public members.
        /// </summary>
        private const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private readonly SqlServerFixture _sql;
        private readonly string _home = Environment.CurrentDirectory;
        /// <summary>
        /// A per-instance temp folder, so each test starts with fresh copies of the files.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "rpc-" + Guid.NewGuid());

        static RemoteProtocolConnectorTests()
        {
            // The form needs an X display: else an Xvfb that ends 10 s after this process lets go of it.
            if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
                return;
            // The first display number from 90 up without a lock file, that is, one not in use.
            var n = Enumerable.Range(90, 100).First(i => !File.Exists($"/tmp/.X{i}-lock"));
            Process.Start(new ProcessStartInfo("Xvfb", $":{n} -terminate 10 -nolisten tcp") { UseShellExecute = false });
            // Waits up to 10 s for the display's socket file before DISPLAY is set.
            SpinWait.SpinUntil(() => File.Exists($"/tmp/.X11-unix/X{n}"), 10000);
            Environment.SetEnvironmentVariable("DISPLAY", ":" + n);
        }

        public RemoteProtocolConnectorTests(SqlServerFixture sql)
        {
            _sql = sql;
            var platform = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(platform, "stubs/Platform")))
                platform = Path.GetDirectoryName(platform.TrimEnd('/'));
            foreach (var file in new[] { "Bin/psimtriggers.wta", "Modules/PSIMPostUpdate.sql" })
            {
                // Bin and Modules are recreated as sibling folders so that ../Modules resolves
                // from Bin.
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(_dir, file)));
                File.Copy(Path.Combine(platform, "stubs/Platform", file), Path.Combine(_dir, file));
            }
            Environment.CurrentDirectory = Path.Combine(_dir, "Bin");
            // Without MONO_IOMAP the tool's backslash path is one file name in the current folder.
            if (!File.Exists(@"..\Modules\PSIMPostUpdate.sql"))
                File.Copy("../Modules/PSIMPostUpdate.sql", @"..\Modules\PSIMPostUpdate.sql");
        }

        [Fact]
        public void StartWithEveryOptionMovesTheProtocolIntoItsOwnDatabase()
        {
            var common = _sql.ConnectionString;
            var server = new SqlConnectionStringBuilder(common).DataSource;
            // The protocol connection names the same server as localhost and drops the catalog;
            // the log then reports the server connected to localhost. All five options are ticked.
            var log = Start(common, common.Replace("127.0.0.1", "localhost").Replace("Initial Catalog=intellect;", ""),
                "chkCreateProtocolDB", "chkReversConn", "chkWTSynonyms", "chkMoveEvents", "chkDropOldProtocol");

            foreach (var line in new[] { "Create a Protocol table - ok", server + " conected to localhost", "Create new synonyms in database - ok",
                "Create Synonyms in Protocol DB - ok", "Create triggers in Protocol - ok", "Triggers enabled - ok", "Default Protocol table has been deleted" })
                Assert.Contains(line, log);
            // Protocol now leads into the new database: the old events came without the trigger, a new one fires it.
            _sql.Execute("INSERT INTO Protocol (objid, time, pk) VALUES ('3', @p0, @p1)", new DateTime(2024, 1, 3, 11, 0, 0), Guid.NewGuid());
            // Old rows 1 and 2 have no time2, so nothing follows their colon; row 3 got 11:00 from
            // the trigger.
            Assert.Equal("1: 2: 3:11:00", Query(common, "SELECT objid, time2 FROM Protocol ORDER BY objid"));
            using (var form = new Form1())
            {
                // A new form shows the connection strings of the last run, the protocol one now
                // naming the PSIM_Protocol database.
                Assert.Equal(common, ((TextBox)Field(form, "tbxConnectionString")).Text);
                Assert.Contains("PSIM_Protocol", ((TextBox)Field(form, "tbxProtocolCS")).Text);
                // An assembly it doesn't embed is left to the runtime.
                Assert.Throws<FileNotFoundException>(() => Assembly.Load("NoSuchAssembly"));
            }
        }

        [Fact]
        public void AFailingStepPutsItsMessageInTheLogAndTheNextStepsStillRun()
        {
            // The rpc_empty catalog has no Protocol table, so the moving and dropping steps fail.
            var common = _sql.ConnectionString.Replace("intellect", "rpc_empty");

            var log = Start(common, common.Replace("rpc_empty", "rpc_empty_protocol"), "chkMoveEvents", "chkDropOldProtocol");

            Assert.Contains("Create links - No connection required", log);
            Assert.Contains("Cannot find the object \"Protocol\"", log);
            Assert.Contains("no such table: Protocol_old", log);
            // Despite those failures the run reaches its closing message.
            Assert.EndsWith("All operations successfully completed", log);
        }

        [Fact]
        public void NoCatalogMakesNoSynonymAndAnEmptyConnectionStringOrNoTriggerFileIsReported()
        {
            // UpdateDB is looked up by name in the form's assembly and created with nonPublic set,
            // which also allows a non-public constructor.
            var updater = Activator.CreateInstance(typeof(Form1).Assembly.GetType("RemoteProtocolConnector.UpdateDB"), true);
            // Calls a public step by name with the common and protocol connection strings; each
            // step returns its log text.
            Func<string, string, string, string> call = (step, common, protocol) =>
                (string)updater.GetType().GetMethod(step).Invoke(updater, new object[] { common, protocol });
            var catalog = _sql.ConnectionString.Replace("intellect", "rpc_branches");
            var noCatalog = catalog.Replace("Initial Catalog=rpc_branches;", "");

            // With no catalog in the protocol string, the step returns an empty log and creates no
            // synonym (xtype 'SN' in sysobjects).
            Assert.Equal("", call("CreateSynonymsIntToProt", catalog, noCatalog));
            Assert.Equal("", Query(catalog, "SELECT name FROM sysobjects WHERE xtype = 'SN'"));
            // Each log entry ends in CRLF.
            Assert.Equal("Server Connection - fail: Connection strings can not be empty or null\r\n", call("CreateSynonymsIntToProt", "", catalog));
            // The current folder is the temp Bin, so only this instance's copy is removed.
            File.Delete("psimtriggers.wta");
            Assert.Equal("triggers.wta not found\r\n", call("CreateSynonymsProtocolToCommon", catalog, catalog));
        }

        [Fact]
        public void AFailedCopyOfTheOldEventsEnablesTheTriggersAgain()
        {
            var updater = Activator.CreateInstance(typeof(Form1).Assembly.GetType("RemoteProtocolConnector.UpdateDB"), true);
            var protocol = _sql.ConnectionString.Replace("intellect", "rpc_copy");
            // Query also runs DDL and inserts; it simply returns no rows.
            Query(protocol, "CREATE TABLE Protocol (objid varchar(10), time datetime, time2 datetime, pk varchar(36))");
            // Prepares the protocol database from the copied trigger file; the common string is a
            // bare Data Source.
            updater.GetType().GetMethod("CreateSynonymsProtocolToCommon").Invoke(updater, new object[] { "Data Source=x", protocol });

            // Moving the events of the database into itself does not succeed.
            var log = (string)updater.GetType().GetMethod("MoveOldEvents").Invoke(updater, new object[] { protocol, protocol, 5 });

            Assert.DoesNotContain("Events have been moved", log);
            Query(protocol, "INSERT INTO Protocol (objid, time, pk) VALUES ('1', '2024-01-01 10:00:00', 'a')");
            // The new row gets time2 from the trigger, so the triggers are enabled again after the
            // failed copy.
            Assert.Equal("1:10:00", Query(protocol, "SELECT objid, time2 FROM Protocol"));
        }

        private static string Start(string common, string protocol, params string[] ticked)
        {
            using (var form = new Form1())
            {
                ((TextBox)Field(form, "tbxConnectionString")).Text = common;
                ((TextBox)Field(form, "tbxProtocolCS")).Text = protocol;
                foreach (var box in ticked)
                    ((CheckBox)Field(form, box)).Checked = true;
                // Called directly with a null sender and empty args instead of through a click.
                typeof(Form1).GetMethod("btnStart_Click", Any).Invoke(form, new object[] { null, EventArgs.Empty });
                // Read before the using block disposes the form.
                return ((TextBox)Field(form, "tbxLog")).Text;
            }
        }

        private static object Field(Form1 form, string name)
        {
            return typeof(Form1).GetField(name, Any).GetValue(form);
        }

        /// <summary>Rows as "a:b" joined by spaces, times as HH:mm.</summary>
        private static string Query(string connectionString, string sql)
        {
            // Each row adds " a:b". A NULL or non-DateTime second column leaves nothing after the
            // colon, and one-column rows end in a colon.
            var rows = "";
            using (var connection = new SqlConnection(connectionString))
            {
                connection.Open();
                using (var reader = new SqlCommand(sql, connection).ExecuteReader())
                    while (reader.Read())
                        rows += " " + reader[0] + ":" + (reader.FieldCount > 1 ? (reader[1] as DateTime?)?.ToString("HH:mm") : "");
            }
            return rows.Trim();
        }

        public void Dispose()
        {
            // Restored before the temp folder, which contains the current directory, is deleted.
            Environment.CurrentDirectory = _home;
            Directory.Delete(_dir, true);
        }
    }
}
