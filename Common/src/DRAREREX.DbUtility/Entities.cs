using System;
using System.Collections.Generic;

namespace DRAREREX.DbUtility.Entities
{
    /// <summary>
    /// A report task: the rules it runs on its schedule, and where their reports go.
    /// </summary>
    public class Task
    {
        public int TaskId { get; set; }

        public string Owner { get; set; }

        public bool Active { get; set; }

        public int ScheduleItemId { get; set; }

        /// <summary>
        /// The task's schedule, as read with the task.
        /// </summary>
        public ScheduleItem ScheduleItem { get; set; }

        public string Folders { get; set; }

        public string EmailAddresses { get; set; }

        public DateTime? LastRunTime { get; set; }

        public DateTime? LastActivationTime { get; set; }

        public List<int> RuleIds { get; set; }

        public static class Helper
        {
            /// <summary>
            /// The task's next start: the first time of its schedule after its last run, or after
            /// its activation when it has not run since.
            /// </summary>
            public static DateTime StartDateTime(Task task)
            {
                return ScheduleItem.Helper.Create(task.ScheduleItem).NextAfter(task.LastRunTime ?? task.LastActivationTime);
            }
        }
    }

    /// <summary>
    /// A saved report: the report type by its ReportMetadata Guid and its parameters.
    /// </summary>
    public class Rule
    {
        public int RuleId { get; set; }

        public string Owner { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public Guid ReportGuid { get; set; }

        /// <summary>
        /// The report object serialized with BinaryFormatter.
        /// </summary>
        public byte[] Parameters { get; set; }
    }

    /// <summary>
    /// A schedule: a start time, repeated every RepeatMinutes (0: once).
    /// </summary>
    public class ScheduleItem
    {
        public int ScheduleItemId { get; set; }

        public string Owner { get; set; }

        public DateTime StartTime { get; set; }

        public int RepeatMinutes { get; set; }

        public static class Helper
        {
            public static Schedule Create(ScheduleItem item)
            {
                return new Schedule(item.StartTime, item.RepeatMinutes);
            }
        }
    }

    public class Schedule
    {
        private readonly DateTime _startTime;
        private readonly int _repeatMinutes;

        public Schedule(DateTime startTime, int repeatMinutes)
        {
            _startTime = startTime;
            _repeatMinutes = repeatMinutes;
        }

        /// <summary>
        /// The first time of the schedule after the given one (its start when none is given);
        /// DateTime.MaxValue when there is none.
        /// </summary>
        public DateTime NextAfter(DateTime? time)
        {
            if (time == null || time < _startTime)
            {
                return _startTime;
            }
            if (_repeatMinutes <= 0)
            {
                return DateTime.MaxValue;
            }
            var periods = (long)((time.Value - _startTime).TotalMinutes / _repeatMinutes) + 1;
            return _startTime.AddMinutes(periods * _repeatMinutes);
        }

        public override string ToString()
        {
            return _repeatMinutes > 0
                ? string.Format("{0:yyyy-MM-dd HH:mm}, every {1} min", _startTime, _repeatMinutes)
                : string.Format("{0:yyyy-MM-dd HH:mm}", _startTime);
        }
    }
}
