using System;
using System.Collections.Generic;
using System.Web.Mvc;
using System.Web.Script.Serialization;
using DRAREREX.DbUtility.Entities;

namespace Reporting.WebUI.ReportViewer.ViewModels
{
    /// <summary>
    /// Представляет модель редактирования правила.
    /// </summary>
    public class EditableRule
    {
        /// <summary>
        /// Получает или задает список отчетов.
        /// </summary>
        /// <value>
        /// Список отчетов.
        /// </value>
        public SelectList Reports { get; set; }

        /// <summary>
        /// Получает или задает правило, для которого производится редактирование.
        /// </summary>
        /// <value>
        /// Редактируемое правило.
        /// </value>
        public Rule Rule { get; set; }

        /// <summary>
        /// Получает или задает словарь, содержащий информацию о названиях правил для каждого из шаблонов.
        /// </summary>
        /// <value>
        /// Словарь названий правил, где ключ - имя шаблона, значение - название правила.
        /// </value>
        public IDictionary<string, string> DefaultRuleNameForTemplate { get; set; }

        /// <summary>
        /// Получает значение, которое определяет, что редактируется существующее правило.
        /// </summary>
        public bool IsRuleEditing
        {
            // A null Rule means a new rule is being created, so the other Rule-based getters fall
            // back to empty strings instead of dereferencing it.
            get { return Rule != null; }
        }

        /// <summary>
        /// Получает имя редактируемого правила.
        /// </summary>
        /// <value>
        /// Имя редактируемого правила.
        /// </value>
        public string RuleName
        {
            // Empty while creating a rule, so the view can bind the name field without a null
            // check.
            get { return !IsRuleEditing ? String.Empty : Rule.Name; }
        }

        /// <summary>
        /// Получает описание редактируемого правила.
        /// </summary>
        /// <value>
        /// Описание редактируемого правила.
        /// </value>
        public string EditableRuleDescription
        {
            get { return !IsRuleEditing ? String.Empty : Rule.Description; }
        }

        /// <summary>
        /// Возвращает словарь шаблонов и их название в формате JSON.
        /// </summary>
        public string DefaultRuleNames
        {
            get
            {
                // A new serializer per read keeps the property free of shared state; the output
                // follows JavaScriptSerializer's default format.
                var serializer = new JavaScriptSerializer();
                // With DefaultRuleNameForTemplate unset this yields the JSON literal null, so
                // client script must handle a null map as well as an object keyed by template
                // name.
                return serializer.Serialize(DefaultRuleNameForTemplate);
            }
        }
    }
}
