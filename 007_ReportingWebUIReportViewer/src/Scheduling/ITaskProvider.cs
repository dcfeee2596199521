using System.Collections.Generic;
using DRAREREX.DbUtility.Entities;

namespace Reporting.WebUI.ReportViewer.Scheduling
{
    /// <summary>
    /// Предоставляет методы для получения запланированных задач.
    /// </summary>
    public interface ITaskProvider
    {
        /// <summary>
        /// Предоставляет инстанции всех запланированных задач.
        /// </summary>
        /// <returns>
        /// Коллекция запланированных задач.
        /// </returns>
        IEnumerable<ITask> GetNextTasks();

        /// <summary>
        /// Предоставляет инстанцию заданной задачи.
        /// </summary>
        /// <param name="id">Идентификатор задачи.</param>
        /// <returns>
        /// Инстанция задачи.
        /// </returns>
        ITask GetTask(int id);
    }
}
