/*
 * Reads and writes report tasks, rules, schedule items and their task-rule links with plain SQL.
 * Every public method goes through Query or Execute, which open a new connection per call and bind
 * parameters from alternating name and value arguments. The reader functions map columns by
 * position, so they must follow the column order of the SELECT strings. Per-user lists are
 * filtered by owner unless the caller is an administrator.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.Linq;
using DRAREREX.DbUtility.Entities;

namespace DRAREREX.DbUtility
{
    /// <summary>
    /// The report tasks, rules and schedules in the project's own tables (Common/Database) of the
    /// PSIMDB database.
    /// </summary>
    public class ReportRepository : IReportRepository
    {
        /// <summary>
        /// Ends with a space so a WHERE clause can be appended. The LEFT JOIN keeps tasks without a
        /// matching schedule item; their schedule columns are then NULL.
        /// </summary>
        private const string TaskSelect = "SELECT t.TaskId, t.Owner, t.Active, t.ScheduleItemId, t.Folders, t.EmailAddresses, t.LastRunTime, t.LastActivationTime, s.StartTime, s.RepeatMinutes FROM ReportTask t LEFT JOIN ScheduleItem s ON s.ScheduleItemId = t.ScheduleItemId ";
        private const string RuleSelect = "SELECT r.RuleId, r.Owner, r.Name, r.Description, r.ReportGuid, r.Parameters FROM ReportRule r ";

        private readonly string _connectionString = ConfigurationManager.ConnectionStrings["PSIMDB"].ConnectionString;

        public IEnumerable<Task> GetTasks(string user, bool isAdmin)
        {
            // With isAdmin true the first condition holds for every row, so all owners' tasks are
            // returned.
            return Query(TaskSelect + "WHERE @admin = 1 OR t.Owner = @user", readTask, "@admin", isAdmin, "@user", user);
        }

        public IEnumerable<Rule> GetRules(string user, bool isAdmin)
        {
            return Query(RuleSelect + "WHERE @admin = 1 OR r.Owner = @user", readRule, "@admin", isAdmin, "@user", user);
        }

        public IEnumerable<ScheduleItem> GetScheduleItems(string user, bool isAdmin)
        {
            return Query("SELECT ScheduleItemId, Owner, StartTime, RepeatMinutes FROM ScheduleItem WHERE @admin = 1 OR Owner = @user",
                r => new ScheduleItem { ScheduleItemId = r.GetInt32(0), Owner = text(r, 1), StartTime = r.GetDateTime(2), RepeatMinutes = r.GetInt32(3) },
                "@admin", isAdmin, "@user", user);
        }

        public List<int> GetTaskRulesIds(int taskId)
        {
            // Only the link table is read; the rule rows are not checked.
            return Query("SELECT RuleId FROM ReportTaskRule WHERE TaskId = @id", r => r.GetInt32(0), "@id", taskId);
        }

        public IEnumerable<Rule> GetTaskRules(int taskId)
        {
            return Query(RuleSelect + "JOIN ReportTaskRule l ON l.RuleId = r.RuleId WHERE l.TaskId = @id", readRule, "@id", taskId);
        }

        public Task GetTask(int id)
        {
            // Null when no task has the id.
            return Query(TaskSelect + "WHERE t.TaskId = @id", readTask, "@id", id).SingleOrDefault();
        }

        public IEnumerable<Task> GetActiveTasks()
        {
            return Query(TaskSelect + "WHERE t.Active = 1", readTask);
        }

        public void AddTask(Task task)
        {
            // SCOPE_IDENTITY in the same batch returns the id generated by this insert, as a
            // decimal, hence Convert.ToInt32.
            task.TaskId = Convert.ToInt32(Query("INSERT INTO ReportTask (Owner, Active, ScheduleItemId, Folders, EmailAddresses, LastRunTime, LastActivationTime) "
                + "VALUES (@owner, @active, @schedule, @folders, @emails, @lastRun, @activation); SELECT SCOPE_IDENTITY()",
                r => r.GetValue(0), taskValues(task, "@owner", task.Owner)).Single());
            // The rules are linked only after the new id is known.
            saveRules(task);
        }

        public void UpdateTask(Task task)
        {
            // Owner is not in the SET list, so an update never changes it.
            Execute("UPDATE ReportTask SET Active = @active, ScheduleItemId = @schedule, Folders = @folders, EmailAddresses = @emails, "
                + "LastRunTime = @lastRun, LastActivationTime = @activation WHERE TaskId = @id", taskValues(task, "@id", task.TaskId));
            saveRules(task);
        }

        public void DeleteTask(int id)
        {
            // Links are deleted first, so no ReportTaskRule row is left for a removed task.
            Execute("DELETE FROM ReportTaskRule WHERE TaskId = @id", "@id", id);
            Execute("DELETE FROM ReportTask WHERE TaskId = @id", "@id", id);
        }

        /// <summary>
        /// Replaces the task's rules with its RuleIds when it has them.
        /// </summary>
        private void saveRules(Task task)
        {
            // Null leaves the stored links untouched; an empty list removes them all.
            if (task.RuleIds == null)
            {
                return;
            }
            Execute("DELETE FROM ReportTaskRule WHERE TaskId = @id", "@id", task.TaskId);
            foreach (var ruleId in task.RuleIds)
            {
                Execute("INSERT INTO ReportTaskRule (TaskId, RuleId) VALUES (@id, @rule)", "@id", task.TaskId, "@rule", ruleId);
            }
        }

        private static object[] taskValues(Task task, string keyName, object key)
        {
            // The key pair comes first: AddTask passes @owner and UpdateTask passes @id. Null
            // folder and address lists are stored as empty strings.
            return new object[]
            {
                keyName, key, "@active", task.Active, "@schedule", task.ScheduleItemId, "@folders", task.Folders ?? string.Empty,
                "@emails", task.EmailAddresses ?? string.Empty, "@lastRun", task.LastRunTime, "@activation", task.LastActivationTime
            };
        }

        private Task readTask(SqlDataReader r)
        {
            var task = new Task
            {
                TaskId = r.GetInt32(0), Owner = text(r, 1), Active = r.GetBoolean(2), ScheduleItemId = r.GetInt32(3),
                Folders = text(r, 4), EmailAddresses = text(r, 5),
                LastRunTime = r.IsDBNull(6) ? (DateTime?)null : r.GetDateTime(6),
                LastActivationTime = r.IsDBNull(7) ? (DateTime?)null : r.GetDateTime(7)
            };
            // Column 8 is NULL only when the LEFT JOIN found no schedule item; then ScheduleItem
            // is left unset.
            if (!r.IsDBNull(8))
            {
                task.ScheduleItem = new ScheduleItem { ScheduleItemId = task.ScheduleItemId, StartTime = r.GetDateTime(8), RepeatMinutes = r.GetInt32(9) };
            }
            return task;
        }

        private static Rule readRule(SqlDataReader r)
        {
            // Parameters stay null for a NULL column.
            return new Rule
            {
                RuleId = r.GetInt32(0), Owner = text(r, 1), Name = text(r, 2), Description = text(r, 3),
                ReportGuid = r.GetGuid(4), Parameters = r.IsDBNull(5) ? null : (byte[])r.GetValue(5)
            };
        }

        private static string text(SqlDataReader r, int i)
        {
            // NULL text becomes an empty string, so the readers never return null text.
            return r.IsDBNull(i) ? string.Empty : r.GetString(i);
        }

        private List<T> Query<T>(string sql, Func<SqlDataReader, T> read, params object[] values)
        {
            using (var connection = new SqlConnection(_connectionString))
            using (var command = createCommand(connection, sql, values))
            using (var reader = command.ExecuteReader())
            {
                // The rows are copied into a list before the reader and connection close, so
                // callers can enumerate the result afterwards.
                var result = new List<T>();
                while (reader.Read())
                {
                    result.Add(read(reader));
                }
                return result;
            }
        }

        private void Execute(string sql, params object[] values)
        {
            using (var connection = new SqlConnection(_connectionString))
            using (var command = createCommand(connection, sql, values))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// A command on the opened connection with the values given as name, value pairs.
        /// </summary>
        private static SqlCommand createCommand(SqlConnection connection, string sql, object[] values)
        {
            // The connection is opened here; the caller's using block closes it.
            connection.Open();
            var command = new SqlCommand(sql, connection);
            for (var i = 0; i < values.Length; i += 2)
            {
                // Values are read two at a time: ("@id", 5, "@rule", 7) binds @id = 5 and @rule =
                // 7. A null value is sent as DBNull.
                command.Parameters.AddWithValue((string)values[i], values[i + 1] ?? DBNull.Value);
            }
            return command;
        }
    }
}
