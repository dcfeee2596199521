/*
 * Sends one mail message to all given addresses with report files attached. The server settings
 * are read fresh from MailConfigurationManager on each call.
 */
using System.Net;
using System.Net.Mail;
using Reporting.WebUI.ReportViewer.Code;

namespace Reporting.WebUI.ReportViewer.Scheduling
{
    /// <summary>
    /// Sends the reports over SMTP with the mail settings of MailConfigurationManager.
    /// </summary>
    public class EmailSender : IEmailSender
    {
        public void Send(string[] emailAddresses, string subject, string body, string attachFilePath)
        {
            // Wraps the single path in an array for the overload below.
            Send(emailAddresses, subject, body, new[] { attachFilePath });
        }

        public void Send(string[] emailAddresses, string subject, string body, string[] attachFilePaths)
        {
            var settings = new MailConfigurationManager();
            // MailAddress throws when the stored sender is empty or malformed; a null body becomes
            // empty.
            using (var message = new MailMessage { From = new MailAddress(settings.Email), Subject = subject, Body = body ?? string.Empty })
            using (var client = new SmtpClient(settings.Host, settings.Port) { EnableSsl = settings.EnableSSL })
            {
                foreach (var address in emailAddresses)
                {
                    message.To.Add(address);
                }
                foreach (var file in attachFilePaths)
                {
                    message.Attachments.Add(new Attachment(file));
                }
                // Without a user name no credentials are set.
                if (!string.IsNullOrEmpty(settings.UserName))
                {
                    client.Credentials = new NetworkCredential(settings.UserName, settings.UserPassword);
                }
                // Sends synchronously; disposing the message afterwards releases the attached
                // files.
                client.Send(message);
            }
        }
    }
}
