/*
 * Drives the task pages of the running web application over HTTP; this is the part of
 * WebApplicationTests that uses its host, database and log-on helpers. Helpers insert rows
 * directly and return the owner's highest id as the new row's. scheduleOf adds a schedule item.
 * ruleOf adds a report rule whose parameters are the binary-serialized report. taskOf adds a task
 * on a fresh schedule starting five minutes ago, with one rule. The tests cover per-owner
 * visibility, creation preconditions, edits, switching on, deletion, folder checks, immediate
 * execution with files and mail, and the running of due tasks on an ordinary request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using Axxon.Reporting.Plugin;
using Axxon.Reporting.Plugin.Attributes;
using DRAREREX.DbUtility;
using DRAREREX.DbUtility.Entities;
using DRAREREX.Reporting.CustomerBehaviorPlugin.Models;
using Reporting.WebUI.ReportViewerResources;
using Tests.IncidentManager;
using Tests.Support;
using Xunit;

namespace Tests.WebApplication
{
    public partial class WebApplicationTests
    {
        private readonly ReportRepository _tasks = new ReportRepository();

        /// <summary>
        /// The owner's highest schedule id is taken as the row just inserted.
        /// </summary>
        private int scheduleOf(string owner, DateTime start, int repeatMinutes = 0)
        {
            _db.Execute("INSERT INTO ScheduleItem (Owner, StartTime, RepeatMinutes) VALUES (@p0, @p1, @p2)", owner, start, repeatMinutes);
            return _tasks.GetScheduleItems(owner, false).Max(s => s.ScheduleItemId);
        }

        /// <summary>
        /// A rule of the owner that runs the report, by default the heat-map report (004) for no detectors.
        /// </summary>
        private int ruleOf(string owner, string name = "Heat map", ReportBase report = null)
        {
            report = report ?? new HeatMapReport { SourceDescriptors = new List<string>() };
            var parameters = new MemoryStream();
            new BinaryFormatter().Serialize(parameters, report);
            // ReportGuid is parsed from the Guid string of the ReportMetadataAttribute on the
            // report's type. A type without that attribute makes GetCustomAttribute return null,
            // and this line throws.
            _db.Execute("INSERT INTO ReportRule (Owner, Name, Description, ReportGuid, Parameters) VALUES (@p0, @p1, 'Weekly', @p2, @p3)",
                owner, name, new Guid(report.GetType().GetCustomAttribute<ReportMetadataAttribute>().Guid), parameters.ToArray());
            return _tasks.GetRules(owner, false).Max(r => r.RuleId);
        }

        private Task taskOf(string owner, string folders = "", string emails = "", bool active = false)
        {
            // A start five minutes in the past makes the task due as soon as it is active. Tasks
            // are inactive by default, so they are not run by the application's requests in other
            // tests.
            var task = new Task { Owner = owner, Active = active, ScheduleItemId = scheduleOf(owner, DateTime.UtcNow.AddMinutes(-5)), Folders = folders, EmailAddresses = emails, RuleIds = new List<int> { ruleOf(owner) } };
            _tasks.AddTask(task);
            return task;
        }

        [Fact]
        public void TheTaskListShowsAnAdministratorEveryTaskAndAUserHisOwn()
        {
            var other = newUser();
            taskOf("user");
            taskOf(other);
            // "user" sees his own row but not the other user's name, while the administrator's
            // list has both.
            var mine = logOn("user", "user123").Get("/Task/Tasks").Body;
            Assert.True(mine.Contains("<td>user</td>") && !mine.Contains(other));
            var all = logOn("admin", "admin123").Get("/Task/Tasks").Body;
            Assert.True(all.Contains("<td>user</td>") && all.Contains(other));
        }

        [Fact]
        public void ATaskCanBeCreatedOnlyWithRulesAndSchedules()
        {
            var name = newUser();
            var browser = logOn(name);
            // CanCreate reports missing rules before missing schedules; Success is true only once
            // both exist.
            Assert.Equal(Resources.CannotCreateTaskNoRules, (string)json(browser.Get("/Task/CanCreate"))["Message"]);
            ruleOf(name);
            Assert.Equal(Resources.CannotCreateTaskNoSchedules, (string)json(browser.Get("/Task/CanCreate"))["Message"]);
            scheduleOf(name, DateTime.UtcNow);
            Assert.True((bool)json(browser.Get("/Task/CanCreate"))["Success"]);
        }

        [Fact]
        public void ATaskIsCreatedEditedSwitchedOnAndDeleted()
        {
            var name = newUser();
            var rule = ruleOf(name);
            var schedule = scheduleOf(name, new DateTime(2026, 1, 1, 8, 0, 0), 60);
            var browser = logOn(name);
            // The Create page lists the schedule as its start time followed by its repeat interval
            // in minutes.
            Assert.Contains("2026-01-01 08:00, every 60 min", browser.Get("/Task/Create").Body);
            var form = "Owner=" + name + "&ScheduleItemId=" + schedule + "&RuleIds=" + rule + "&Active=false&EmailAddresses=a@example.com";
            // TaskId=0 stands for a new task. The fresh user then owns exactly one task, so Single
            // finds it.
            Assert.True((bool)json(browser.Post("/Task/Create", "TaskId=0&" + form + "&Folders=/tmp/a"))["Success"]);
            var task = _tasks.GetTasks(name, false).Single();

            Assert.Contains("value=\"/tmp/a\"", browser.Get("/Task/Edit/" + task.TaskId).Body);
            // An id that does not exist redirects to the task list instead of showing a form.
            Assert.Equal("/Task/Tasks", browser.Get("/Task/Edit/" + (task.TaskId + 1000)).Location);
            browser.Post("/Task/Edit/" + task.TaskId, "TaskId=" + task.TaskId + "&" + form + "&Folders=/tmp/b");
            Assert.Equal("/tmp/b", _tasks.GetTask(task.TaskId).Folders);

            // A past LastRunTime is set first so that the reset to null on switching on can be
            // seen. Switching on also stamps LastActivationTime with the current UTC time, checked
            // within a minute either way.
            _db.Execute("UPDATE ReportTask SET LastRunTime = @p0 WHERE TaskId = @p1", DateTime.UtcNow.AddDays(-1), task.TaskId);
            Assert.True((bool)json(browser.Get("/Task/ToggleActive/" + task.TaskId))["Active"]);
            task = _tasks.GetTask(task.TaskId);
            Assert.Null(task.LastRunTime);
            Assert.InRange(task.LastActivationTime.Value, DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow.AddMinutes(1));

            // A GET leaves the task in place; only the POST removes it.
            browser.Get("/Task/Delete/" + task.TaskId);
            Assert.NotNull(_tasks.GetTask(task.TaskId));
            browser.Post("/Task/Delete/" + task.TaskId, "");
            Assert.Null(_tasks.GetTask(task.TaskId));
        }

        [Fact]
        public void AnotherUsersTaskIsNeitherRunEditedSwitchedNorDeleted()
        {
            var name = newUser();
            var mine = taskOf(name);
            var task = taskOf("user");
            var other = logOn(name);
            // The form names owner "user" and folder /tmp/b. After every attempt by the other
            // user, the task must still have empty Folders and Active false.
            var form = "&Owner=user&ScheduleItemId=" + task.ScheduleItemId + "&Active=false&Folders=/tmp/b";

            Assert.Equal("Task not found", (string)json(other.Get("/Task/Execute/" + task.TaskId))["Error"]);
            Assert.False((bool)json(other.Post("/Task/Edit/" + task.TaskId, "TaskId=" + task.TaskId + form))["Success"]);
            // Posting to the user's own task URL but with the other task's TaskId in the form must
            // not change the other task either.
            other.Post("/Task/Edit/" + mine.TaskId, "TaskId=" + task.TaskId + form);
            Assert.False((bool)json(other.Get("/Task/ToggleActive/" + task.TaskId))["Success"]);
            Assert.False((bool)json(other.Post("/Task/Delete/" + task.TaskId, ""))["Success"]);
            task = _tasks.GetTask(task.TaskId);
            Assert.True(task.Folders == "" && !task.Active);
            _tasks.DeleteTask(task.TaskId);
            _tasks.DeleteTask(mine.TaskId);
        }

        [Fact]
        public void FoldersAreCheckedAndATaskNeedsFoldersOrEmails()
        {
            var admin = logOn("admin", "admin123");
            var missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            // The two folders are separated by ';': the temp folder exists, the random one does
            // not. The message must name the missing folder and ask whether to continue.
            var answer = (string)json(admin.Get("/Task/ValidateFolders?folders=" + Path.GetTempPath() + ";" + missing))["Message"];
            Assert.True(answer.Contains(missing) && answer.Contains(Resources.DoYouWantToContinue));
            var bare = taskOf("admin");
            // A task with neither folders nor addresses gets the message that one of them is
            // required.
            Assert.Equal(Resources.EmailsOrFoldersRequired, (string)json(admin.Get("/Task/ValidateFoldersAndEmails/" + bare.TaskId))["Message"]);
            _tasks.DeleteTask(bare.TaskId);
        }

        [Fact]
        public void ExecuteNowPutsEachRulesReportIntoTheFoldersAndMailsIt()
        {
            var incidents = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            // This file feeds the incident server started below. Its single motion incident must
            // show up as one line of the incident report.
            File.WriteAllText(Path.Combine(incidents, "incidents.json"), @"{""servers"": {""1"": [{""incident"": {""datetime"": ""2026-01-10T08:00:00Z"",
 ""slave_id"": ""SLAVE-A"", ""objid"": ""1"", ""objtype"": ""CAM"", ""action"": ""MD_START"", ""resolution"": 2}, ""incident_hl"": []}]}}");
            using (var smtp = new SmtpReceiver())
            {
                var admin = logOn("admin", "admin123");
                // The application's mail settings are pointed at the SmtpReceiver's port.
                admin.Post("/Mail/EmailSettings", "Email=reports@example.com&Host=127.0.0.1&Port=" + smtp.Port + "&EnableSSL=false&AddMailBody=true");
                var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
                var task = taskOf("admin", folder, "a@example.com");
                // The second rule is added after the task exists and saved with UpdateTask. The
                // execution must produce one PDF per rule, named after the rule.
                task.RuleIds.Add(ruleOf("admin", "Incidents", IncidentManagerReportTests.report("IncidentManagerReport", null, new DateTime(2026, 1, 9), new DateTime(2026, 1, 11))));
                _tasks.UpdateTask(task);

                // The incident server runs only around the Execute request and is killed as soon
                // as it returns, before any assertion.
                var server = IncidentManagerReportTests.startServer(incidents, _host.IncidentPort);
                var answer = json(admin.Get("/Task/Execute/" + task.TaskId));
                server.Kill();
                Assert.True((bool)answer["Success"]);
                // The heat map file must start with the PDF header. The incident line is searched
                // for in the raw text of the other file.
                Assert.StartsWith("%PDF", File.ReadAllText(Path.Combine(folder, "Heat map.pdf")));
                Assert.Contains("SLAVE-A | Entrance camera | Motion detected | Processed", File.ReadAllText(Path.Combine(folder, "Incidents.pdf")));
                // Both files must arrive as one mail, not one mail per report.
                Assert.True(smtp.Messages.Single().Contains("Heat map.pdf") && smtp.Messages.Single().Contains("Incidents.pdf"));
                Assert.NotNull(_tasks.GetTask(task.TaskId).LastRunTime);
                // An id that does not exist gives "Task not found" in the JSON error.
                Assert.Equal("Task not found", (string)json(admin.Get("/Task/Execute/" + (task.TaskId + 1000)))["Error"]);
                _tasks.DeleteTask(task.TaskId);
            }
        }

        [Fact]
        public void ARequestOfTheApplicationRunsADueTaskOnceUntilItsNextTime()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            // An active task that started five minutes ago is run by a plain request to "/" from a
            // browser that is not logged on. After the file is deleted, a second request must not
            // write it again, because the task has already run for this time.
            var task = taskOf("admin", folder, "", true);
            new Browser(_host).Get("/");
            var report = Path.Combine(folder, "Heat map.pdf");
            Assert.True(File.Exists(report));
            File.Delete(report);
            new Browser(_host).Get("/");
            Assert.False(File.Exists(report));
            _tasks.DeleteTask(task.TaskId);
        }
    }
}
