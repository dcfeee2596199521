namespace Reporting.WebUI.ReportViewer.ViewModels
{
    /// <summary>
    /// Представляет модель данных для отображения таблицы ролей.
    /// </summary>
    public class RoleGrid
    {
        /// <summary>
        /// Получает или задает JSON-представление данных для DataTable.
        /// </summary>
        /// <remarks>
        /// Структура JSON-представления:
        /// {"aaData":[[cell1, ..., celln], [row1], ... [rown]]}
        /// </remarks>
        public string Data { get; set; }
    }
}
