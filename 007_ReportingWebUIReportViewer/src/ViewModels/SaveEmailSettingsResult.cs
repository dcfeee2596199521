namespace Reporting.WebUI.ReportViewer.ViewModels
{
    /// <summary>
    /// Представляет результат сохранения настроек почтового сервера.
    /// </summary>
    public class SaveEmailSettingsResult
    {
        /// <summary>
        /// Получает или задает флаг успеха при сохранении.
        /// </summary>
        /// <value>
        /// Признак успеха при сохранении.
        /// </value>
        public bool Success { get; set; }

        /// <summary>
        /// Получает или задает сообщение с информацией об ошибках при сохранении.
        /// </summary>
        /// <value>
        /// Сообщение с информацией об ошибках при сохранении.
        /// </value>
        public string Message { get; set; }
    }
}
