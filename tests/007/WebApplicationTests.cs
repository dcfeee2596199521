/*
 * Tests the application's account, profile, licence and mail-settings pages over HTTP, against the
 * instance that WebApplicationHost starts once for the whole class as a class fixture. The
 * SqlServer collection's database is used for direct inserts. newUser inserts a user with no roles
 * and a fixed password hash, logOn opens a Browser that is already logged on, and json parses the
 * last response body. The seeded accounts admin and user are used with their own passwords.
 */
using System;
using System.IO;
using System.Net;
using Newtonsoft.Json.Linq;
using Reporting.WebUI.ReportViewer;
using Reporting.WebUI.ReportViewerResources;
using Tests.Support;
using Xunit;

namespace Tests.WebApplication
{
    /// <summary>
    /// The web application, through HTTP on the started application.
    /// </summary>
    [Collection("SqlServer")]
    public partial class WebApplicationTests : IClassFixture<WebApplicationHost>
    {
        private readonly SqlServerFixture _db;
        private readonly WebApplicationHost _host;

        public WebApplicationTests(SqlServerFixture db, WebApplicationHost host)
        {
            _db = db;
            _host = host;
        }

        /// <summary>
        /// A new platform user (no roles), password "secret1".
        /// </summary>
        private string newUser()
        {
            // 'u' plus 12 hex characters gives each test its own user, so rows from other tests do
            // not interfere.
            var name = "u" + Guid.NewGuid().ToString("N").Substring(0, 12);
            // @p0 fills both id and name. logOn's default password and the LogOnFromIntellect test
            // both rely on this fixed hash.
            _db.Execute("INSERT INTO OBJ_USER (id, name, password_hash, roles) VALUES (@p0, @p0, 'e5e86212b9af265ceaa0d65f329d0f32', '')", name);
            return name;
        }

        private Browser logOn(string user, string password = "secret1")
        {
            return new Browser(_host, user, password);
        }

        private static JObject json(Browser browser)
        {
            return JObject.Parse(browser.Body);
        }

        [Fact]
        public void LogOnChecksThePasswordRemembersTheUserOnRequestAndLogOffReturnsToTheForm()
        {
            // A wrong password returns the form with a message containing "wrong" instead of a
            // redirect.
            var browser = new Browser(_host).Post("/Account/LogOn", "name=admin&password=wrong&rememberMe=false");
            Assert.Contains("wrong", browser.Body);

            browser.Post("/Account/LogOn", "name=admin&password=admin123&rememberMe=false");
            Assert.Equal("/", browser.Location);
            // Without rememberMe the cookie carries no expiry. With it, the expiry is one year
            // ahead, compared on the day's text only.
            Assert.DoesNotContain("expires", browser.SetCookie);
            Assert.Contains("Tasks", browser.Get("/").Body);
            // Both "/" and "/Default.aspx" show the page that lists tasks.
            Assert.Contains("Tasks", browser.Get("/Default.aspx").Body);
            Assert.Equal("/Account/LogOn", browser.Get("/Account/LogOff").Location);

            browser.Post("/Account/LogOn", "name=admin&password=admin123&rememberMe=true");
            Assert.Contains("expires=" + DateTime.UtcNow.AddYears(1).ToString("ddd, dd MMM yyyy"), browser.SetCookie);

            // The ticket carries no password: a longer one makes no longer cookie.
            var name = newUser();
            // 90 characters against the 7 of the default password: a ticket holding the password
            // would make the later cookie longer.
            var password = new string('p', 90);
            browser = logOn(name);
            var length = browser.SetCookie.Length;
            browser.Post("/Account/ChangePassword", "OldPassword=secret1&NewPassword=" + password + "&ConfirmPassword=" + password);
            // The user logs on again in a new browser with the new password, and the cookie must
            // be exactly as long as before the change.
            Assert.Equal(length, logOn(name, password).SetCookie.Length);
        }

        [Fact]
        public void LogOnFromThePlatformTakesTheHashSavesTheLanguageAndRedirectsOnlyWithinTheApplication()
        {
            var name = newUser();
            var browser = new Browser(_host).Get("/Account/LogOnFromIntellect?name=" + name + "&passwordHash=00&lang=ru");
            // A wrong hash shows an error and does not save the requested language.
            Assert.Contains("hash is wrong", browser.Body);
            Assert.Null(ReportSystemProfile.ForUser(name).Lang);

            var query = "/Account/LogOnFromIntellect?name=" + name + "&passwordHash=e5e86212b9af265ceaa0d65f329d0f32";
            // An absolute redirect to another host is replaced by "/" while the language is still
            // saved; a local path is followed as given.
            Assert.Equal("/", browser.Get(query + "&lang=ru&redirectUrl=http://elsewhere.example/Task/Tasks").Location);
            Assert.Equal("ru", ReportSystemProfile.ForUser(name).Lang);
            Assert.Equal("/Task/Tasks", browser.Get(query + "&redirectUrl=/Task/Tasks").Location);
        }

        [Fact]
        public void ChangePasswordValidatesTheFieldsAndNeedsTheOldPassword()
        {
            var name = newUser();
            var browser = logOn(name);
            var message = (string)json(browser.Post("/Account/ChangePassword", "OldPassword=&NewPassword=abc&ConfirmPassword=abd"))["errorMessage"];
            Assert.Contains(Resources.OldPasswordRequiredErrorMessage, message);
            Assert.Contains(Resources.NewPasswordErrorMessage, message);
            Assert.Contains(Resources.ConfirmPasswordErrorMessage, message);

            Assert.False((bool)json(browser.Post("/Account/ChangePassword", "OldPassword=wrong1&NewPassword=better1&ConfirmPassword=better1"))["success"]);
            Assert.True((bool)json(browser.Post("/Account/ChangePassword", "OldPassword=secret1&NewPassword=better1&ConfirmPassword=better1"))["success"]);
            Assert.Equal("/", logOn(name, "better1").Location);
        }

        [Fact]
        public void TheProfileShowsAndSavesTheUsersSettings()
        {
            var name = newUser();
            var browser = logOn(name);
            browser.Post("/Account/Profile", "Lang=xx&ShowTitlesOnVideo=true&Email=p@example.com");
            var saved = ReportSystemProfile.ForUser(name);
            // The unknown language "xx" is stored as null, while the other fields are saved.
            Assert.Null(saved.Lang);
            Assert.True(saved.ShowTitlesOnVideo);
            Assert.Equal("p@example.com", saved.Email);

            browser.Post("/Account/Profile", "Lang=ru&ShowTitlesOnVideo=true&Email=p@example.com");
            Assert.Contains("<option selected=\"selected\" value=\"ru\">", browser.Get("/Account/Profile").Body);

            // A GET returns the stored flag; the POST stores the new one.
            Assert.True((bool)json(browser.Get("/Account/ShowTitles"))["newValue"]);
            browser.Post("/Account/ShowTitles", "newValue=false");
            Assert.False(ReportSystemProfile.ForUser(name).ShowTitlesOnVideo);

            // ChangeCulture saves the language and sends a foreign returnUrl back to "/".
            Assert.Equal("/", browser.Get("/Account/ChangeCulture?lang=en&returnUrl=http://elsewhere.example/").Location);
            Assert.Equal("en", ReportSystemProfile.ForUser(name).Lang);
        }

        [Fact]
        public void APlugInsControllerIsRefusedByTheLicenceAndTheApplicationsOwnAreNot()
        {
            var admin = logOn("admin", "admin123");
            var refused = admin.Get("/WorkTimeSettings/GetDepartmentsForUser?username=admin");
            // A plug-in controller answers 500 with the HTML-encoded licence message, while the
            // application's own Task controller still answers 200.
            Assert.Equal(500, refused.Status);
            Assert.Contains(WebUtility.HtmlEncode(Resources.InvalidLicense), refused.Body);
            Assert.Equal(200, admin.Get("/Task/Tasks").Status);
        }

        [Fact]
        public void AnAdministratorSeesAndSavesTheMailSettingsAndAnEmptyPasswordKeepsTheOldOne()
        {
            // A user without the administrator role gets 403 on the mail settings.
            Assert.Equal(403, logOn("user", "user123").Get("/Mail/EmailSettings").Status);

            var admin = logOn("admin", "admin123");
            var form = "Email=r@example.com&Host=127.0.0.1&UserName=u&EnableSSL=false&AddMailBody=true";
            Assert.Contains(Resources.SaveEmailSettingsSuccess, admin.Post("/Mail/EmailSettings", form + "&Port=2525&UserPassword=secret").Body);
            // An empty UserPassword keeps "secret" in App_Data/Mail.config while the port changes.
            // The page shows the new port but never the password.
            admin.Post("/Mail/EmailSettings", form + "&Port=2526&UserPassword=");
            Assert.Contains("value=\"secret\"", File.ReadAllText(Path.Combine(_host.Folder, "App_Data", "Mail.config")));
            var page = admin.Get("/Mail/EmailSettings").Body;
            Assert.Contains("value=\"2526\"", page);
            Assert.DoesNotContain("secret", page);

            // An invalid address, an empty host and port 0 bring back the page with a validation
            // summary.
            Assert.Contains("validation-summary-errors", admin.Post("/Mail/EmailSettings", "Email=bad&Host=&Port=0").Body);
        }
    }
}
