/*
 * Checks the incident reports end to end. The constructor writes a data folder holding one picture
 * and a JSON list of three incidents for server 1, starts the incident server process on a free
 * loopback port, and points the ManagerIncidentUrl app setting at it. Each test then builds a
 * report by reflection, renders it to PDF and searches the PDF text. xUnit makes a new instance
 * per test, so every test gets its own folder, server and URL, and Dispose kills that server. The
 * report, set and get helpers name the concrete report classes and their properties only as
 * strings.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading;
using System.Web.Mvc;
using Axxon.Reporting.Plugin;
using Axxon.Reporting.Plugin.Templating;
using DRAREREX.Intellect.CommonPluginDataSource;
using DRAREREX.Intellect.DataTypes;
using Xunit;

namespace Tests.IncidentManager
{
    /// <summary>
    /// The incident reports on the platform's seed data (stubs/SqlServer/seed/intellect/3x_*.sql: incident
    /// servers 1 and 2, persons, objects) and the incident server stand-in, which knows server 1 only.
    /// </summary>
    [Collection("SqlServer")]
    public class IncidentManagerReportTests : IDisposable
    {
        /// <summary>
        /// Ids of three operators among the seeded persons. The main report test chooses the first
        /// two, and the third owns the incident that must then be left out.
        /// </summary>
        private const string Admin = "0f2b7f4e-1c1d-4a51-9d8e-5a0c2b3d4e01", Petrov = "6c1a9b2e-7d3f-4e58-8a90-1b2c3d4e5f02", Smirnova = "a4e8c6d2-3b5f-4a71-9c0e-2d3e4f5a6b03";

        /// <summary>
        /// The server process started for this test instance; Dispose kills it.
        /// </summary>
        private readonly Process _server;

        /// <summary>
        /// Passed as the streaming context when a report is serialised and read back.
        /// </summary>
        private readonly CommonPluginStorage _storage = new CommonPluginStorage();

        public IncidentManagerReportTests()
        {
            // The asserted phrases are English, so the UI culture is fixed before any report text
            // is produced.
            Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("en-US");
            // A fresh folder under the temp path, named by a new GUID, so test instances do not
            // share data.
            var data = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            using (var picture = new Bitmap(8, 8))
            {
                // The blank 8x8 picture is stored as images/1/p1.png: the folder is named after
                // server 1, and the file after the name the first incident's history line lists.
                picture.Save(Path.Combine(Directory.CreateDirectory(Path.Combine(data, "images", "1")).FullName, "p1.png"));
            }
            // Object 1 has MD_START, resolution 2 and a history line by the second id with
            // pictures. Object 99, which the report shows with an empty name, has a raw action
            // code, resolution 1 and a line by Admin. Object 2 is disarmed with resolution 0 by
            // the third id.
            File.WriteAllText(Path.Combine(data, "incidents.json"), @"{""servers"": {""1"": [
 {""incident"": {""datetime"": ""2026-01-10T08:00:00Z"", ""slave_id"": ""SLAVE-A"", ""objid"": ""1"", ""objtype"": ""CAM"", ""action"": ""MD_START"", ""resolution"": 2},
  ""incident_hl"": [{""line_datetime"": ""2026-01-10T08:01:00Z"", ""operator_guid"": """ + Petrov + @""", ""images"": [""p1.png"", """"]}]},
 {""incident"": {""datetime"": ""2026-01-10T09:00:00Z"", ""slave_id"": ""SLAVE-A"", ""objid"": ""99"", ""objtype"": ""CAM"", ""action"": ""RAW_CODE"", ""resolution"": 1},
  ""incident_hl"": [{""operator_guid"": """ + Admin + @"""}]},
 {""incident"": {""datetime"": ""2026-01-10T10:00:00Z"", ""slave_id"": ""SLAVE-A"", ""objid"": ""2"", ""objtype"": ""CAM"", ""action"": ""DISARM"", ""resolution"": 0},
  ""incident_hl"": [{""operator_guid"": """ + Smirnova + @"""}]}]}}");
            // The port is picked before the server starts, and the URL is set only after
            // startServer returns, that is, once the server accepts connections.
            var port = freePort();
            _server = startServer(data, port);
            setUrl(port);
        }

        /// <summary>
        /// Starts the incident server stand-in on 127.0.0.1:port with the data folder; returns once it listens.
        /// </summary>
        internal static Process startServer(string data, int port)
        {
            var root = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test binaries' folder to the one holding Back-end.sln; the server
            // DLL path below is resolved against that folder.
            while (!File.Exists(Path.Combine(root, "Back-end.sln")))
            {
                root = Path.GetDirectoryName(root);
            }
            // Runs the built server DLL under dotnet with the port and data folder as arguments.
            // The quotes keep paths with spaces whole.
            var server = Process.Start(new ProcessStartInfo("dotnet", string.Format("\"{0}\" --port {1} --data \"{2}\"",
                Path.Combine(root, "stubs/IncidentServer/bin/Debug/net10.0/IncidentServerStandIn.dll"), port, data)) { UseShellExecute = false });
            // Polls every 100 ms until a connect succeeds and ignores the SocketException thrown
            // while nothing listens yet, so this blocks for as long as the server takes to bind.
            for (var client = new TcpClient(); !client.Connected; Thread.Sleep(100))
            {
                try { client.Connect("127.0.0.1", port); } catch (SocketException) { }
            }
            return server;
        }

        public void Dispose()
        {
            _server.Kill();
        }

        [Fact]
        public void ReportListsTheChosenOperatorsIncidentsOfThePeriodWithHistoryAndPictures()
        {
            // The period runs from the day before to the day after the incidents, with only the
            // first two operator ids chosen.
            var pdf = generate(report("IncidentManagerReport", new[] { Petrov, Admin }, new DateTime(2026, 1, 9), new DateTime(2026, 1, 11)));

            // %PDF is the file header of a PDF.
            Assert.StartsWith("%PDF", pdf);
            // The incident of object 1: slave id, object name, action text, and resolution 2
            // rendered as Processed, joined by " | ".
            Assert.Contains("SLAVE-A | Entrance camera | Motion detected | Processed", pdf);
            // The parentheses are escaped with backslashes because PDF string literals require it;
            // the first picture's caption follows.
            Assert.Contains("Petrov Ivan Sergeevich \\(1\\) | Picture1", pdf);
            // An image XObject proves the picture from the data folder was embedded.
            Assert.Contains("/Subtype /Image", pdf);
            // Object 99 gets an empty name, its action code is printed as it stands, and
            // resolution 1 reads Cancelled.
            Assert.Contains("SLAVE-A |  | RAW_CODE | Cancelled", pdf);
            Assert.Contains("Administrator \\(Admin\\)", pdf);
            // The DISARM incident belongs to the unchosen third operator, so it is absent.
            Assert.DoesNotContain("Camera disarmed", pdf);
        }

        [Fact]
        public void ReportOfAnEmptyPeriodOrUnreachableServersHasNoData()
        {
            Assert.Contains("No data for the period.", generate(report("IncidentManagerReport", null, new DateTime(2025, 1, 1), new DateTime(2025, 1, 2))));
            // Nothing listens on a fresh free port, so the server is unreachable; the report still
            // renders as PDF with the no-data text. The next test's constructor calls setUrl
            // again.
            setUrl(freePort());
            Assert.Contains("No data for the period.", generate(report("IncidentManagerReport", null, new DateTime(2026, 1, 9), new DateTime(2026, 1, 11))));
        }

        [Fact]
        public void ReportByActionSendsTheChosenActions()
        {
            // Operators is null here, yet the third operator's DISARM incident appears, so null
            // applies no operator filter.
            var byAction = report("IncidentManagerReportByAction", null, new DateTime(2026, 1, 9), new DateTime(2026, 1, 11));
            set(byAction, "Actions", new[] { "DISARM" });

            var pdf = generate(byAction);

            Assert.Contains("Camera disarmed | 2026-01-10", pdf);
            Assert.DoesNotContain("Motion detected", pdf);
        }

        [Fact]
        public void ViewDataListsOperatorsObjectsAndActions()
        {
            // The period plays no part in view data, so DateTime.MinValue is passed.
            var byAction = report("IncidentManagerReportByAction", null, DateTime.MinValue, DateTime.MinValue);
            var data = byAction.GetAdditionalViewData();
            var operators = ((IEnumerable<SelectTreeItem2>)data["OperatorsList"]).ToList();

            Assert.Equal("Administrator", operators.Single(o => o.id == Admin).text);
            // Operators is still null, so every operator comes out selected.
            Assert.True(operators.All(o => o.state["selected"]));
            Assert.Contains(((IEnumerable<SelectListItem>)data["ObjectList"]), o => o.Value == "CAM" && o.Text == "Camera");
            // ActionList maps an object type code to that type's actions. CAM yields its actions
            // in the order below, and an unknown code yields none.
            var actions = (Func<string, IEnumerable<SelectListItem>>)data["ActionList"];
            Assert.Equal(new[] { "MD_START", "DISARM" }, actions("CAM").Select(a => a.Value));
            Assert.Empty(actions("NONE"));
            Assert.Equal(DatePeriodType.DayHourMinute | DatePeriodType.Custom, data["AvailablePeriodTypes"]);

            set(byAction, "Operators", new[] { Petrov });
            // View data is rebuilt on each call, so it reflects the Operators just set.
            operators = ((IEnumerable<SelectTreeItem2>)byAction.GetAdditionalViewData()["OperatorsList"]).ToList();
            Assert.Equal(new[] { Petrov }, operators.Where(o => o.state["selected"]).Select(o => o.id));
        }

        [Fact]
        public void ReportReadBackWithTheStorageKeepsItsSettings()
        {
            var byAction = report("IncidentManagerReportByAction", new[] { Petrov }, new DateTime(2026, 1, 9), new DateTime(2026, 1, 11));
            set(byAction, "Objects", new[] { "CAM" });
            set(byAction, "Actions", new[] { "DISARM" });
            // The storage travels as the StreamingContext's additional object, where the report's
            // deserialisation code can reach it.
            var formatter = new BinaryFormatter(null, new StreamingContext(StreamingContextStates.All, _storage));
            var stream = new MemoryStream();
            formatter.Serialize(stream, byAction);
            // Rewinds so Deserialize reads from the start.
            stream.Position = 0;

            var copy = formatter.Deserialize(stream);

            Assert.Equal(new DateTime(2026, 1, 11), ((DateTimePeriod)get(copy, "Period")).To);
            foreach (var name in new[] { "Operators", "Objects", "Actions" })
            {
                // xUnit compares the string arrays element by element.
                Assert.Equal(get(byAction, name), get(copy, name));
            }
        }

        [Theory]
        [InlineData(DatePeriodType.Day, "2026-01-14 00:00", "2026-01-15 00:00")]
        [InlineData(DatePeriodType.Week, "2026-01-05 00:00", "2026-01-12 00:00")]
        [InlineData(DatePeriodType.DayHourMinute, "2026-01-13 13:30", "2026-01-15 13:30")]
        public void PeriodIsTakenBackFromTheGenerationDate(DatePeriodType type, string from, string to)
        {
            var period = new DateTimePeriod { CurrentPeriodType = type, Span = TimeSpan.FromDays(2) };
            var generated = new DateTime(2026, 1, 15, 13, 30, 0);

            // The generation time is a Thursday at 13:30. Day gives the previous calendar day,
            // Week the previous Monday-to-Monday week, and DayHourMinute the two-day Span ending
            // at that exact minute.
            Assert.Equal(from + " " + to, period.GetFrom(generated).ToString("yyyy-MM-dd HH:mm") + " " + period.GetTo(generated).ToString("yyyy-MM-dd HH:mm"));
        }

        internal static ReportBase report(string name, string[] operators, DateTime from, DateTime to)
        {
            // The assembly-qualified name lets Type.GetType load the report assembly. A wrong name
            // gives null, and CreateInstance then throws.
            var type = Type.GetType("DRAREREX.Reporting.IncidentManager.Reports." + name + ", DRAREREX.Reporting.IncidentManager");
            var report = (ReportBase)Activator.CreateInstance(type, new CommonPluginStorage());
            set(report, "Operators", operators);
            set(report, "Period", new DateTimePeriod { CurrentPeriodType = DatePeriodType.Custom, From = from, To = to });
            return report;
        }

        private static string generate(ReportBase report)
        {
            var stream = new MemoryStream();
            Assert.Equal("pdf", report.GenerateReport(stream, "pdf", DateTime.Now).Name);
            // ISO-8859-1 maps every byte to one character, so the binary PDF decodes without loss
            // and can be searched as text.
            return Encoding.GetEncoding("iso-8859-1").GetString(stream.ToArray());
        }

        private static void set(object target, string name, object value)
        {
            // A missing property name makes GetProperty return null, and the call then throws.
            target.GetType().GetProperty(name).SetValue(target, value);
        }

        private static object get(object target, string name)
        {
            return target.GetType().GetProperty(name).GetValue(target);
        }

        /// <summary>
        /// Points ManagerIncidentUrl at 127.0.0.1:port in Mono's loaded configuration.
        /// </summary>
        private static void setUrl(int port)
        {
            // configSystem is a non-public static field of ConfigurationManager; its non-public
            // Configuration property holds the loaded configuration.
            var system = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            var settings = ((Configuration)system.GetType().GetProperty("Configuration", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(system)).AppSettings.Settings;
            // Removing first leaves the key with only the new address.
            settings.Remove("ManagerIncidentUrl");
            settings.Add("ManagerIncidentUrl", "http://127.0.0.1:" + port);
        }

        private static int freePort()
        {
            // Port 0 lets the OS choose a free loopback port. It is read from the bound endpoint
            // and released at once so the server can take it.
            var listener = new TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            var port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
