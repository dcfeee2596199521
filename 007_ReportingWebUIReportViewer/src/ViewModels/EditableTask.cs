using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;

namespace Reporting.WebUI.ReportViewer.ViewModels
{
    /// <summary>
    /// Представляет модель редактирования задачи.
    /// </summary>
    public class EditableTask
    {
        /// <summary>
        /// Список доступных расписаний
        /// </summary>
        /// <value>
        /// Список доступных расписаний.
        /// </value>
        public Dictionary<int, string> Schedules { get; set; }

        /// <summary>
        /// Список доступных правил
        /// </summary>
        /// <value>
        /// Список доступных правил.
        /// </value>
        public Dictionary<int, string> Rules { get; set; }

        /// <summary>
        /// Получает или задает положение выключателя, символизирующего работу задачи.
        /// </summary>
        /// <value>
        /// Положение выключателя.
        /// </value>
        public bool SelectedActive { get; set; }

        /// <summary>
        /// Флаг, показывающий, нужно создавать или редактировать задачу
        /// </summary>
        /// <value>
        /// Признак создания задачи.
        /// </value>
        public bool Create { get; set; }

        /// <summary>
        /// Получает или задает выбранное расписаний.
        /// </summary>
        /// <value>
        /// Выбранное расписание.
        /// </value>
        public int SelectedSchedule { get; set; }

        /// <summary>
        /// Получает выбранные правила.
        /// </summary>
        /// <value>
        /// Выбранные правила.
        /// </value>
        public IEnumerable<Int32> SelectedRules { get; set; }

        /// <summary>
        /// Получает ассоциированные с задачей папки.
        /// </summary>
        /// <value>
        /// Ассоциированные с задачей папки.
        /// </value>
        public string Folders { get; set; }

        /// <summary>
        /// Получает адреса электронной почты, по которым рассылается результат выполнения задачи.
        /// </summary>
        /// <value>
        /// Адреса, по которым рассылается результат.
        /// </value>
        public string EmailAddresses { get; set; }
    }
}
