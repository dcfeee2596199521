/*
 * Runs one stored report task. Each of the task's rules names a report plug-in by Guid and holds
 * that report's serialized parameters. Start turns each rule into a report object and generates a
 * PDF into a new temporary folder. It then copies the files to the task's folders, mails them in
 * one message and stores the run time through the repository.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Axxon.Reporting.Plugin;
using Axxon.Reporting.Plugin.Attributes;
using Axxon.Reporting.Plugin.PluginFactory;
using DRAREREX.DbUtility;
using DRAREREX.Intellect.CommonPluginDataSource;
using Reporting.WebUI.ReportViewer.Code;

namespace Reporting.WebUI.ReportViewer.Scheduling
{
    /// <summary>
    /// A stored task to run: generates each of its rules' reports as PDF, puts them into the task's
    /// folders, mails them to its addresses and records the run.
    /// </summary>
    public class ScheduleTask : ITask
    {
        /// <summary>
        /// The characters that separate the task's folders and addresses.
        /// </summary>
        public static readonly char[] SPLITTERS = { ';', ',', '\n', '\r' };

        private readonly int _taskId;
        /// <summary>
        /// Passed as the generation date, so each report's period is computed from the scheduled
        /// start rather than from when the task actually runs.
        /// </summary>
        private readonly DateTime _startTime;
        private readonly IReportRepository _repository;

        public ScheduleTask(int taskId, DateTime startTime, IReportRepository repository)
        {
            _taskId = taskId;
            _startTime = startTime;
            _repository = repository;
        }

        public void Start()
        {
            var task = _repository.GetTask(_taskId);
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "report-task-" + Guid.NewGuid())).FullName;
            var files = new List<string>();
            var titles = new List<string>();
            foreach (var rule in _repository.GetTaskRules(_taskId))
            {
                var report = readReport(rule.ReportGuid.ToString(), rule.Parameters);
                // Characters not allowed in file names are dropped: a rule named "Sales: May/June"
                // gives "Sales MayJune.pdf".
                var file = Path.Combine(folder, string.Concat(rule.Name.Split(Path.GetInvalidFileNameChars())) + ".pdf");
                using (var stream = File.Create(file))
                {
                    report.GenerateReport(stream, "Pdf", _startTime);
                }
                files.Add(file);
                // The report's display name goes into the mail subject.
                titles.Add(report.DisplayName);
            }

            // An empty folder or address list skips that step.
            var folders = split(task.Folders);
            if (folders.Length > 0)
            {
                new ReportToFolderPublisher().Publish(files.ToArray(), folders);
            }
            var addresses = split(task.EmailAddresses);
            if (addresses.Length > 0)
            {
                // All titles are joined with commas; the body repeats the subject only when
                // AddMailBody is set.
                var subject = string.Join(", ", titles);
                new EmailSender().Send(addresses, subject, new MailConfigurationManager().AddMailBody ? subject : null, files.ToArray());
            }

            // Reached only after every report, copy and mail succeeded, so a failed run keeps the
            // previous LastRunTime. UpdateTask replaces the rules only when RuleIds is not null,
            // and readTask fills no RuleIds.
            task.LastRunTime = Clock.Now;
            _repository.UpdateTask(task);
        }

        /// <summary>
        /// The report of the plug-ins whose ReportMetadata has the Guid, read from its serialized
        /// parameters with the platform's storage as the streaming context.
        /// </summary>
        private static ReportBase readReport(string guid, byte[] parameters)
        {
            // The rule's Guid string comes out in lowercase while the attribute holds it as
            // written, e.g. AB22FAD4-..., so the comparison ignores case. First throws
            // InvalidOperationException when no plug-in type has the Guid.
            var reportType = PluginProvider.AvailablePlugins
                .SelectMany(p => p.GetType().Assembly.GetTypes())
                .First(t => string.Equals(t.GetCustomAttribute<ReportMetadataAttribute>()?.Guid, guid, StringComparison.OrdinalIgnoreCase));
            // The storage in the context is available to the reports' deserialization
            // constructors.
            var formatter = new BinaryFormatter { Context = new StreamingContext(StreamingContextStates.All, new CommonPluginStorage()) };
            using (var stream = new MemoryStream(parameters))
            {
                var report = (ReportBase)formatter.Deserialize(stream);
                // Rejects parameters stored for a report type other than the one the rule's Guid
                // names.
                if (!reportType.IsInstanceOfType(report))
                {
                    throw new SerializationException(string.Format("The rule's parameters are not a {0}.", reportType.Name));
                }
                return report;
            }
        }

        private static string[] split(string value)
        {
            // Splits on any separator, trims and drops empty parts: "A;; B\r\n" gives A and B, and
            // null gives an empty array.
            return (value ?? string.Empty).Split(SPLITTERS).Select(s => s.Trim()).Where(s => s.Length > 0).ToArray();
        }
    }
}
