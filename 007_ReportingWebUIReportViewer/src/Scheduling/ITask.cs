namespace Reporting.WebUI.ReportViewer.Scheduling
{
    /// <summary>
    /// Определяет интерфейс задачи, которую запускает планировщик.
    /// </summary>
    public interface ITask
    {
        /// <summary>
        /// Выполняет задачу.
        /// </summary>
        void Start();
    }
}
