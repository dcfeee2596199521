namespace Reporting.WebUI.ReportViewer.Scheduling
{
    /// <summary>
    /// Определяет интерфейс для классов, которые обеспечивают сохранение отчетов в рабочую папку.
    /// </summary>
    public interface IReportToFolderPublisher
    {
        /// <summary>
        /// Сохраняет отчет в рабочую папку.
        /// </summary>
        /// <param name="reportFiles">Пути к отчетам, которые необходимо сохранить в рабочую папку.</param>
        /// <param name="targetFolders">Пути к папкам, в которые необходимо сохранить отчеты.</param>
        void Publish(string[] reportFiles, string[] targetFolders);
    }
}
