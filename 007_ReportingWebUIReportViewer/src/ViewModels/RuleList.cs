using System;
using System.Collections.Generic;
using DRAREREX.DbUtility.Entities;

namespace Reporting.WebUI.ReportViewer.ViewModels
{
    /// <summary>
    /// Представляет модель данных для отображения списка правил для аккаунта.
    /// </summary>
    public class RuleList
    {
        /// <summary>
        /// Получает или задает правила для аккаунта.
        /// </summary>
        /// <value>
        /// Правила для аккаунта.
        /// </value>
        public IEnumerable<Rule> Rules { get; set; }

        /// <summary>
        /// Получает или задает словарь локализованных имен шаблонов для правил.
        /// </summary>
        /// <value>
        /// Словарь имен шаблонов для правил.
        /// </value>
        public Dictionary<String, String> TemplateLocalizedNames { get; set; }
    }
}
