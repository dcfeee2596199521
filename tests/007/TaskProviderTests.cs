/*
 * Tests TaskProvider's choice of due tasks and ConfigurationService's lookup of a plugin by name,
 * against the shared test database. activeTask inserts a non-repeating schedule item for owner
 * "provider" and an active task on it. It takes the owner's highest schedule item id as the row
 * just inserted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Axxon.Reporting.Plugin.PluginFactory;
using Axxon.Reporting.Plugin.Settings;
using DRAREREX.DbUtility;
using DRAREREX.DbUtility.Entities;
using DRAREREX.Reporting.WorkTime;
using Reporting.WebUI.ReportViewer.Models;
using Reporting.WebUI.ReportViewer.Settings;
using Tests.Support;
using Xunit;

namespace Tests.WebApplication
{
    [Collection("SqlServer")]
    public class TaskProviderTests
    {
        private readonly SqlServerFixture _db;
        private readonly ReportRepository _tasks = new ReportRepository();

        public TaskProviderTests(SqlServerFixture db)
        {
            _db = db;
        }

        private Task activeTask(DateTime start)
        {
            _db.Execute("INSERT INTO ScheduleItem (Owner, StartTime, RepeatMinutes) VALUES ('provider', @p0, 0)", start);
            // The highest id counts as the new row, which holds only while nothing else adds
            // schedules for "provider" at the same time.
            var task = new Task { Owner = "provider", Active = true, ScheduleItemId = _tasks.GetScheduleItems("provider", false).Max(s => s.ScheduleItemId) };
            _tasks.AddTask(task);
            return task;
        }

        [Fact]
        public void OnlyTheDueTasksOfTheEarliestStartAreGiven()
        {
            // Every task is deactivated first, so active tasks left by other tests cannot count as
            // due.
            _db.Execute("UPDATE ReportTask SET Active = 0");
            var provider = new TaskProvider(_tasks);
            Assert.Empty(provider.GetNextTasks());

            var hourAgo = DateTime.UtcNow.AddHours(-1);
            var first = activeTask(hourAgo);
            var second = activeTask(hourAgo);
            // Two tasks started an hour ago and one starts in an hour, so exactly the two past
            // ones are due.
            activeTask(DateTime.UtcNow.AddHours(1));
            Assert.Equal(2, provider.GetNextTasks().Count());

            // Once both have a last run at the current time, neither non-repeating schedule is due
            // again, and nothing is given.
            _db.Execute("UPDATE ReportTask SET LastRunTime = @p0 WHERE TaskId IN (@p1, @p2)", DateTime.UtcNow, first.TaskId, second.TaskId);
            Assert.Empty(provider.GetNextTasks());
            _db.Execute("DELETE FROM ReportTask WHERE Owner = 'provider'");
        }

        [Fact]
        public void TheConfigurationServiceAppliesAConfigurationToThePluginByName()
        {
            var configuration = new PluginConfiguration { Values = new Dictionary<string, string> { { "Shift", "8" } } };
            // "worktime" resolves to the single WorkTimePlugin among AvailablePlugins, which must
            // hold the very same configuration object. An unknown name throws
            // KeyNotFoundException.
            new ConfigurationService().Apply("worktime", configuration);
            Assert.Same(configuration, PluginProvider.AvailablePlugins.OfType<WorkTimePlugin>().Single().Configuration);
            Assert.Throws<KeyNotFoundException>(() => new ConfigurationService().Apply("unknown", configuration));
        }
    }
}
