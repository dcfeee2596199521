namespace Reporting.WebUI.ReportViewer.Scheduling
{
    /// <summary>
    /// Определяет интерфейс для класса, обеспечивающего отправку результатов выполнения задач по электронной почте.
    /// </summary>
    public interface IEmailSender
    {
        /// <summary>
        /// Отправляет результат выполнения задачи по электронной почте.
        /// </summary>
        /// <param name="emailAddresses">Список адресатов, которым необходимо отправить отчет.</param>
        /// <param name="subject">Тема письма.</param>
        /// <param name="body">Тело письма.</param>
        /// <param name="attachFilePath">Путь к файлу с отчетом.</param>
        void Send(string[] emailAddresses, string subject, string body, string attachFilePath);

        /// <summary>
        /// Отправляет результат выполнения задачи по электронной почте.
        /// </summary>
        /// <param name="emailAddresses">Список адресатов, которым необходимо отправить отчет.</param>
        /// <param name="subject">Тема письма.</param>
        /// <param name="body">Тело письма.</param>
        /// <param name="attachFilePaths">Пути к файлам с отчетами.</param>
        void Send(string[] emailAddresses, string subject, string body, string[] attachFilePaths);
    }
}
