using System.Collections.Generic;
using DRAREREX.DbUtility.Entities;

namespace Reporting.WebUI.ReportViewer.ViewModels
{
    /// <summary>
    /// Представляет модель данных для отображения списка задач для аккаунта.
    /// </summary>
    public class TaskList
    {
        /// <summary>
        /// Получает или задает задачи для аккаунта.
        /// </summary>
        /// <value>
        /// Задачи для аккаунта.
        /// </value>
        public IEnumerable<Task> Tasks { get; set; }
    }
}
