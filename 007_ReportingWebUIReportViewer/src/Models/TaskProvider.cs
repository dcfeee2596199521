/*
 * Turns the repository's active tasks into schedule task objects. It picks the tasks whose start
 * time is the earliest and already due, or wraps one task looked up by id. The repository is held
 * for the object's lifetime and handed to each ScheduleTask it creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRAREREX.DbUtility;
using DRAREREX.DbUtility.Entities;
using DRAREREX.Intellect.DataTypes;
using Reporting.WebUI.ReportViewer.Scheduling;

namespace Reporting.WebUI.ReportViewer.Models
{
    public class TaskProvider : ITaskProvider, IDisposable
    {
        private readonly IReportRepository _reportProvider;
        private bool _disposed;

        public TaskProvider(IReportRepository reportProvider)
        {
            _reportProvider = Guard.ArgumentNotNull(reportProvider, "reportProvider");
        }

        public IEnumerable<ITask> GetNextTasks()
        {
            IEnumerable<Task> source = _reportProvider.GetActiveTasks();
            // The early return is required, since Min over an empty sequence would throw.
            if (!source.Any())
                return new ITask[0];
            DateTime utcNow = Clock.Now;
            DateTime minDate = source.Min(c => Task.Helper.StartDateTime(c));
            // Only the earliest group can be returned: with starts 09:00, 09:00 and 10:00 and now
            // 09:30, both 09:00 tasks come back; at 08:45 the list is empty.
            return source.Where(c => Task.Helper.StartDateTime(c) == minDate && minDate <= utcNow).Select(c => new ScheduleTask(c.TaskId, Task.Helper.StartDateTime(c), _reportProvider)).Cast<ITask>().ToList();
        }

        public ITask GetTask(int id)
        {
            ScheduleTask result = null;
            Task task = _reportProvider.GetTask(id);
            if (task != null)
            {
                // The task is stamped with the current time, not its stored start time.
                result = new ScheduleTask(task.TaskId, Clock.Now, _reportProvider);
            }

            return result;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // Disposal only sets the flag; no resources are released here.
            if (!_disposed)
            {
                _disposed = true;
            }
        }
    }
}
