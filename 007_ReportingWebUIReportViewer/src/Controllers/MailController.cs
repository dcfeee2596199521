/*
 * Lets administrators view and change the outgoing-mail settings held by MailConfigurationManager.
 * The class-level AjaxAuthorize requires a signed-in user, and each action also rejects
 * non-administrators with 403. The GET action loads the stored values but leaves the password
 * blank. The POST action copies the form into a new manager, keeps the old password when none was
 * posted, saves, and re-renders the same form with a success or error result in ViewData.
 */
using DRAREREX.Logging;
using Reporting.WebUI.ReportViewer.Code;
using Reporting.WebUI.ReportViewer.ViewModels;
using System;
using System.Configuration;
using System.Web.Mvc;
using System.Web.Security;
using System.Web.SessionState;
using Reporting.WebUI.ReportViewerResources;
using Reporting.WebUI.ReportViewer.Security;
using DRAREREX.Reporting.Utility;

namespace Reporting.WebUI.ReportViewer.Controllers
{
    [AjaxAuthorize]
    public class MailController : Controller
    {
        private bool isAdmin()
        {
            // Checks membership of the fixed role name "Administrator".
            return Roles.IsUserInRole("Administrator");
        }

        /// <summary>
        ///     Action for show settings for sending emails
        /// </summary>
        [HttpGet]        
        public ActionResult EmailSettings()
        {
            if (!isAdmin())
            {
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.Forbidden);
            }
            var configManager = new MailConfigurationManager();
            // The stored password is never sent to the page; the form always starts with an empty
            // password field.
            var settingsData = new EmailSettingsData
            {
                Email = configManager.Email,
                Host = configManager.Host,
                UserName = configManager.UserName,
                UserPassword = string.Empty,
                EnableSSL = configManager.EnableSSL,
                Port = configManager.Port,
                AddMailBody = configManager.AddMailBody
            };
            return View(settingsData);
        }

        /// <summary>
        ///     Action for settings for sending emails
        /// </summary>
        [HttpPost]        
        public ActionResult EmailSettings(EmailSettingsData emailSettings)
        {
            if (!isAdmin())
            {
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.Forbidden);
            }
            // Invalid input is shown again without touching the configuration.
            if (!ModelState.IsValid)
            {
                return View(emailSettings);
            }
            var configManager = new MailConfigurationManager();
            configManager.Email = emailSettings.Email;
            configManager.Host = emailSettings.Host;
            configManager.Port = emailSettings.Port;
            configManager.UserName = emailSettings.UserName;
            // MVC binds an empty form field to null by default, so leaving the password blank
            // keeps the stored one.
            configManager.UserPassword = emailSettings.UserPassword != null ? emailSettings.UserPassword : configManager.UserPassword;
            configManager.EnableSSL = emailSettings.EnableSSL;
            configManager.AddMailBody = emailSettings.AddMailBody;

            var result = new SaveEmailSettingsResult();
            try
            {
                // save the new settings to config file
                configManager.Save();
                result.Success = true;
                result.Message = Resources.SaveEmailSettingsSuccess;
                
            }
            catch (ConfigurationErrorsException e)
            {
                // Only configuration errors are caught and turned into a failure result; any other
                // exception propagates.
                Log.Error("Save new email settings error: {0}", e.Message);
                result.Success = false;
                result.Message = Resources.SaveEmailSettingsError;
            }

            // The view reads SaveResult to show the message. The form is re-rendered with the
            // posted values instead of redirecting.
            ViewData["SaveResult"] = result;

            return View(emailSettings);
        }
    }
}
