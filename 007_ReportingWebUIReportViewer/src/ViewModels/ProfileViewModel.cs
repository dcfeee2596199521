using System;
using System.ComponentModel.DataAnnotations;
using Reporting.WebUI.ReportViewerResources;

namespace Reporting.WebUI.ReportViewer.ViewModels
{
    /// <summary>
    /// Представляет модель профиля для аккаунта.
    /// </summary>
    public class ProfileViewModel
    {
        /// <summary>
        /// Получает или задает язык аккаунта.
        /// </summary>
        /// <value>
        /// Язык аккаунта.
        /// </value>
        [Display(Name = "Lang", ResourceType = typeof(Resources))]
        public String Lang { get; set; }

        /// <summary>
        /// Получает или задает значение, определяющее, будут ли отображаться заголовки на видео.
        /// </summary>
        [Display(Name = "ShowTitlesOnVideo", ResourceType = typeof(Resources))]
        public bool ShowTitlesOnVideo { get; set; }

        /// <summary>
        /// Получает или задает адрес электронной почты для аккаунта.
        /// </summary>
        /// <value>
        /// Адрес электронной почты для аккаунта.
        /// </value>
        [Display(Name = "Email", ResourceType = typeof(Resources))]
        public String Email { get; set; }
    }
}
