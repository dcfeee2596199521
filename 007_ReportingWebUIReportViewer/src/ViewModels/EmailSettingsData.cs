/*
 * Holds the mail server form's values, checked by data annotations; the fields are the ones
 * MailConfigurationManager stores.
 */
using System.ComponentModel.DataAnnotations;

namespace Reporting.WebUI.ReportViewer.ViewModels
{
    /// <summary>
    /// Представляет настройки почтового сервера.
    /// </summary>
    public class EmailSettingsData
    {
        [Required]
        [EmailAddress]
        public string Email { get; set; }

        [Required]
        public string Host { get; set; }

        /// <summary>
        /// Limited to valid TCP port numbers.
        /// </summary>
        [Range(1, 65535)]
        public int Port { get; set; }

        /// <summary>
        /// When left empty, EmailSender sends without credentials.
        /// </summary>
        public string UserName { get; set; }

        [DataType(DataType.Password)]
        public string UserPassword { get; set; }

        public bool EnableSSL { get; set; }

        public bool AddMailBody { get; set; }
    }
}
