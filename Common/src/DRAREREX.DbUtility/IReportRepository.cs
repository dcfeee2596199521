using System.Collections.Generic;
using DRAREREX.DbUtility.Entities;

namespace DRAREREX.DbUtility
{
    /// <summary>
    /// The report tasks, rules and schedules; an administrator sees all, a user his own.
    /// </summary>
    public interface IReportRepository
    {
        IEnumerable<Task> GetTasks(string user, bool isAdmin);

        IEnumerable<Rule> GetRules(string user, bool isAdmin);

        IEnumerable<ScheduleItem> GetScheduleItems(string user, bool isAdmin);

        List<int> GetTaskRulesIds(int taskId);

        IEnumerable<Rule> GetTaskRules(int taskId);

        /// <summary>
        /// The task, or null when there is none with that id.
        /// </summary>
        Task GetTask(int id);

        void AddTask(Task task);

        void UpdateTask(Task task);

        void DeleteTask(int id);

        IEnumerable<Task> GetActiveTasks();
    }
}
