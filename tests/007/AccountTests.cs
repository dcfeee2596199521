using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.Security;
using Reporting.WebUI.ReportViewer;
using Reporting.WebUI.ReportViewer.Controllers;
using Reporting.WebUI.ReportViewer.ViewModels;
using Reporting.WebUI.ReportViewerResources;
using Xunit;

namespace Tests.WebApplication
{
    [Collection("SqlServer")]
    public class AccountTests
    {
        private const string Hash = "e52d98c459819a11775936d8dfbb7929";

        /// <summary>
        /// A new platform user with the password "secret1" (Hash is its MD5).
        /// </summary>
        private static string newUser()
        {
            var name = "u" + Guid.NewGuid().ToString("N");
            Web.Sql("INSERT INTO OBJ_USER (id, name, password_hash, roles) VALUES (@id, @id, @hash, '')", "@id", name, "@hash", Hash);
            return name;
        }

        private static object json(JsonResult result, string name)
        {
            return new RouteValueDictionary(result.Data)[name];
        }

        [Fact]
        public void LogOnChecksThePasswordAndRemembersTheUserOnRequest()
        {
            var account = Web.Controller<AccountController>("");
            var failed = (ViewResult)account.LogOn("admin", "wrong", false);
            Assert.Equal(true, failed.ViewData["lastLoginFailed"]);
            Assert.DoesNotContain(FormsAuthentication.FormsCookieName, account.Response.Cookies.AllKeys);

            var landed = (RedirectToRouteResult)account.LogOn("admin", "admin123", false);
            Assert.Equal("MultiReport", landed.RouteValues["controller"]);
            Assert.Equal("Index", landed.RouteValues["action"]);
            Assert.Equal(DateTime.MinValue, account.Response.Cookies[FormsAuthentication.FormsCookieName].Expires);

            account = Web.Controller<AccountController>("");
            account.LogOn("admin", "admin123", true);
            Assert.True(account.Response.Cookies[FormsAuthentication.FormsCookieName].Expires > DateTime.Now.AddDays(300));
            Assert.Equal("LogOn", ((RedirectToRouteResult)account.LogOff()).RouteValues["action"]);
        }

        [Fact]
        public void LogOnFromThePlatformTakesTheHashSavesTheLanguageAndRedirectsOnlyWithinTheApplication()
        {
            var name = newUser();
            var hash = Hash;
            var account = Web.Controller<AccountController>("");
            Assert.Equal("LogOnFromIntellectFailed", ((ViewResult)account.LogOnFromIntellect(name, "0" + hash.Substring(1), "/Task/Tasks", "ru")).ViewName);
            Assert.Null(ReportSystemProfile.ForUser(name).Lang);

            var home = (RedirectToRouteResult)account.LogOnFromIntellect(name, hash, "http://elsewhere.example/Task/Tasks", "ru");
            Assert.Equal("MultiReport", home.RouteValues["controller"]);
            Assert.Equal("ru", ReportSystemProfile.ForUser(name).Lang);
            Assert.Equal("/Task/Tasks", ((RedirectResult)account.LogOnFromIntellect(name, hash, "/Task/Tasks", null)).Url);
            Assert.Equal("http://127.0.0.1/Task/Tasks", ((RedirectResult)account.LogOnFromIntellect(name, hash, "http://127.0.0.1/Task/Tasks", null)).Url);
        }

        [Fact]
        public void ChangePasswordValidatesTheFieldsAndNeedsTheOldPassword()
        {
            var name = newUser();
            var account = Web.Controller<AccountController>(name);
            var invalid = Web.Bind<AccountController.ChangePasswordModel>(account, new { OldPassword = "", NewPassword = "abc", ConfirmPassword = "abd" });
            var message = (string)json(account.ChangePassword(invalid), "errorMessage");
            Assert.Contains(Resources.OldPasswordRequiredErrorMessage, message);
            Assert.Contains(Resources.NewPasswordErrorMessage, message);
            Assert.Contains(Resources.ConfirmPasswordErrorMessage, message);

            account = Web.Controller<AccountController>(name);
            var wrongOld = Web.Bind<AccountController.ChangePasswordModel>(account, new { OldPassword = "wrong1", NewPassword = "better1", ConfirmPassword = "better1" });
            Assert.Equal(false, json(account.ChangePassword(wrongOld), "success"));

            account = Web.Controller<AccountController>(name);
            var right = Web.Bind<AccountController.ChangePasswordModel>(account, new { OldPassword = "secret1", NewPassword = "better1", ConfirmPassword = "better1" });
            Assert.Equal(true, json(account.ChangePassword(right), "success"));
            Assert.True(Membership.ValidateUser(name, "better1"));
        }

        [Fact]
        public void TheProfileShowsAndSavesTheUsersSettings()
        {
            var name = "p" + Guid.NewGuid().ToString("N");
            var culture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                Web.Controller<AccountController>(name).Profile(new ProfileViewModel { Lang = "xx", ShowTitlesOnVideo = true, Email = "p@example.com" });
                var saved = ReportSystemProfile.ForUser(name);
                Assert.Null(saved.Lang);
                Assert.True(saved.ShowTitlesOnVideo);
                Assert.Equal("p@example.com", saved.Email);

                Web.Controller<AccountController>(name).Profile(new ProfileViewModel { Lang = "ru", ShowTitlesOnVideo = true, Email = "p@example.com" });
                var cultures = (List<SelectListItem>)Web.Controller<AccountController>(name).Profile().ViewData["cultures"];
                Assert.Equal(new[] { "en", "ru" }, cultures.Select(c => c.Value));
                Assert.Equal("ru", cultures.Single(c => c.Selected).Value);

                Assert.Equal(true, json((JsonResult)Web.Controller<AccountController>(name).ShowTitles(), "newValue"));
                Web.Controller<AccountController>(name).ShowTitles(false);
                Assert.False(ReportSystemProfile.ForUser(name).ShowTitlesOnVideo);

                var back = (RedirectToRouteResult)Web.Controller<AccountController>(name).ChangeCulture("en", "http://elsewhere.example/");
                Assert.Equal("MultiReport", back.RouteValues["controller"]);
                Assert.Equal("en", ReportSystemProfile.ForUser(name).Lang);
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = culture;
            }
        }
    }
}
