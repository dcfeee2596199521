using System.Web.Mvc;
using Reporting.WebUI.ReportViewer.Code;
using Reporting.WebUI.ReportViewer.Controllers;
using Reporting.WebUI.ReportViewer.ViewModels;
using Reporting.WebUI.ReportViewerResources;
using Xunit;

namespace Tests.WebApplication
{
    [Collection("SqlServer")]
    public class MailTests
    {
        [Fact]
        public void AnAdministratorSeesAndSavesTheMailSettingsAndAnEmptyPasswordKeepsTheOldOne()
        {
            Assert.Equal(403, ((HttpStatusCodeResult)Web.Controller<MailController>("user").EmailSettings()).StatusCode);

            var mail = Web.Controller<MailController>("admin");
            var saved = (ViewResult)mail.EmailSettings(Web.Bind<EmailSettingsData>(mail,
                new { Email = "r@example.com", Host = "127.0.0.1", Port = "2525", UserName = "u", UserPassword = "secret", EnableSSL = "false", AddMailBody = "true" }));
            Assert.Equal(Resources.SaveEmailSettingsSuccess, ((SaveEmailSettingsResult)saved.ViewData["SaveResult"]).Message);
            mail = Web.Controller<MailController>("admin");
            mail.EmailSettings(Web.Bind<EmailSettingsData>(mail,
                new { Email = "r@example.com", Host = "127.0.0.1", Port = "2526", UserName = "u", UserPassword = "", EnableSSL = "false", AddMailBody = "true" }));
            Assert.Equal("secret", new MailConfigurationManager().UserPassword);

            var shown = (EmailSettingsData)((ViewResult)Web.Controller<MailController>("admin").EmailSettings()).Model;
            Assert.Equal(2526, shown.Port);
            Assert.Equal(string.Empty, shown.UserPassword);

            mail = Web.Controller<MailController>("admin");
            var invalid = (ViewResult)mail.EmailSettings(Web.Bind<EmailSettingsData>(mail, new { Email = "bad", Host = "", Port = "0" }));
            Assert.Null(invalid.ViewData["SaveResult"]);
            Assert.False(invalid.ViewData.ModelState.IsValid);
        }
    }
}
