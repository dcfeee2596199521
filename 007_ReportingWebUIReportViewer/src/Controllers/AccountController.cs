/*
 * Handles sign-in, sign-out, password changes and per-user profile settings for the report viewer.
 * The logon actions check credentials against the membership provider, or against a provider that
 * accepts password hashes. They then write a hand-built forms-authentication cookie whose lifetime
 * depends on the path taken, plus an isEmbeddedMode cookie. Profile actions read and write
 * ReportSystemProfile.Current and save after each changed field. Redirect targets pass through
 * isApplicationUrl, so only local or same-host addresses are followed.
 */
using DRAREREX.Logging;
using DRAREREX.Reporting.Utility;
using DRAREREX.TALDEVO.WebApplication;
using Reporting.Security.Psim;
using Reporting.WebUI.ReportViewer.Security;
using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;
using Reporting.WebUI.ReportViewer.ViewModels;
using Reporting.WebUI.ReportViewerResources;
using Newtonsoft.Json;
using System.Web.Caching;

namespace Reporting.WebUI.ReportViewer.Controllers
{
    public class AccountController : Controller
    {
        #region Static fields

        public static readonly string LanguageCookieName = "Language";

        #endregion

        #region Methods

        /// <summary>
        ///     Action for set new user's profile.
        /// </summary>
        [HttpGet]
        [AjaxAuthorize]
        public ViewResult Profile()
        {
            // The stored language wins; an empty one falls back to the thread's current UI culture
            // name, so the dropdown preselects the language the user currently sees.
            var model = new ProfileViewModel
            {
                Lang =
                    string.IsNullOrEmpty(ReportSystemProfile.Current.Lang)
                        ? Thread.CurrentThread.CurrentUICulture.Name
                        : ReportSystemProfile.Current.Lang,
                ShowTitlesOnVideo = ReportSystemProfile.Current.ShowTitlesOnVideo,
                Email = ReportSystemProfile.Current.Email
            };

            var cultures = Global.GetSupportedCultureInfos();
            // Each supported culture becomes a dropdown entry showing its native name in title
            // case. The entry whose name equals model.Lang is selected; if none matches, nothing
            // is preselected.
            ViewData["cultures"] = cultures.Select(
                c => new SelectListItem
                {
                    Text = c.TextInfo.ToTitleCase(c.NativeName),
                    Value = c.Name,
                    Selected = model.Lang == c.Name
                })
                .ToList();
            return View(model);
        }

        /// <summary>
        ///     Action for set new user's profile.
        /// </summary>
        [AjaxAuthorize]
        [HttpPost]
        public ActionResult Profile(ProfileViewModel model)
        {
	        var cultures = Global.GetSupportedCultureInfos();
            // A language is applied only when it exactly matches a supported culture name. Any
            // other value is ignored, while the remaining fields are still processed.
            if(cultures.Any(c => c.Name == model.Lang)) 
            {
	            Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(model.Lang);
	            ReportSystemProfile.Current.Lang = model.Lang;
                ReportSystemProfile.Current.Save();
                // Caches the language under "profileLanguage" plus the user name with a one-minute
                // sliding expiry, so readers of that key get the new value without loading the
                // profile.
                HttpContext.Cache.Insert("profileLanguage" + HttpContext.User.Identity.Name, model.Lang, null, Cache.NoAbsoluteExpiration, new TimeSpan(0, 1, 0));
            }
            // Each changed field triggers its own Save, so one post can save the profile up to
            // three times; unchanged fields cause no write.
            if (ReportSystemProfile.Current.ShowTitlesOnVideo != model.ShowTitlesOnVideo)
            {
                ReportSystemProfile.Current.ShowTitlesOnVideo = model.ShowTitlesOnVideo;
                ReportSystemProfile.Current.Save();
            }

            if (ReportSystemProfile.Current.Email != model.Email)
            {
                ReportSystemProfile.Current.Email = model.Email;
                ReportSystemProfile.Current.Save();
            }

            // Redirecting after the post means a browser refresh repeats the GET, not the update.
            return RedirectToAction("Profile");
        }

        /// <summary>
        ///     Action for show boolean Settings "ShowTitlesOnVideo" for the current user.
        /// </summary>
        [HttpGet]
        [AjaxAuthorize]
        public ActionResult ShowTitles()
        {
            return Json(new {newValue = ReportSystemProfile.Current.ShowTitlesOnVideo}, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        ///     Action for change the value of boolean Settings "ShowTitlesOnVideo"
        ///     for the current user.
        /// </summary>
        [HttpPost]
        [AjaxAuthorize]
        public ActionResult ShowTitles(bool newValue)
        {
            // Saves only when the value actually changes; the response echoes the requested value
            // either way.
            if (ReportSystemProfile.Current.ShowTitlesOnVideo != newValue)
            {
                ReportSystemProfile.Current.ShowTitlesOnVideo = newValue;
                ReportSystemProfile.Current.Save();
            }
            return Json(new {newValue}, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        ///     Initiate log on form.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        public ViewResult LogOn()
        {
            return View();
        }

        /// <summary>
        /// Builds a forms-authentication cookie by hand so the caller chooses the lifetime in
        /// minutes instead of the configured timeout. The ticket is version 1, starts now, expires
        /// timeout minutes later and carries empty user data.
        /// </summary>
        private HttpCookie getAuthCookieWithTimeout(string name, bool rememberTicket, double timeout)
        {
            var authTicket = new FormsAuthenticationTicket(
                1,
                name,
                DateTime.Now,
                DateTime.Now.AddMinutes(timeout),
                rememberTicket, string.Empty,
                FormsAuthentication.FormsCookiePath);

            {
                // Path, SSL requirement and domain are copied from the forms-authentication
                // configuration so that FormsAuthentication accepts the cookie as its own on later
                // requests.
                var authCookie = new HttpCookie(FormsAuthentication.FormsCookieName, FormsAuthentication.Encrypt(authTicket));

                authCookie.HttpOnly = true;
                //always set path so that cookie works under virtual directory.
                authCookie.Path = FormsAuthentication.FormsCookiePath;
                authCookie.Secure = FormsAuthentication.RequireSSL;

                if (FormsAuthentication.CookieDomain != null)
                {
                    authCookie.Domain = FormsAuthentication.CookieDomain;
                }

                // A persistent ticket gives the cookie a matching Expires date, so it survives a
                // browser restart. Otherwise it is a session cookie that ends with the browser
                // even if the ticket is still valid.
                if (authTicket.IsPersistent)
                {
                    authCookie.Expires = authTicket.Expiration;
                }
                return authCookie;
            }
        }


        /// <summary>
        ///     Proceed log on form.
        /// </summary>
        /// <returns>Redirect to the main report</returns>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult LogOn(string name, string password, bool rememberMe)
        {
            // The user is looked up first and then validated by the stored UserName. An unknown
            // name therefore fails without a password check.
            MembershipUser user = Membership.Provider.GetUser(name, false /* userIsOnline */);
            if( user != null && Membership.Provider.ValidateUser(user.UserName, password) )
            {
                if (rememberMe)
                {
                    // 525600 minutes is 365 × 24 × 60, one year, and the ticket is persistent
                    // because rememberMe is true here.
                    double timeout = 525600; // 365 days
                    Response.Cookies.Add(getAuthCookieWithTimeout(user.UserName, rememberMe, timeout));
                }
                else
                {
                    // Without rememberMe the ticket lasts 10 minutes and the cookie is
                    // session-only.
                    Response.Cookies.Add(getAuthCookieWithTimeout(user.UserName, false, 10));
                }
                // Marks a normal browser login as not embedded; LogOnFromIntellect sets the same
                // cookie to "true".
                Response.Cookies.Add(new HttpCookie("isEmbeddedMode", "false"));
                return RedirectToAction("Index", "MultiReport");
            }
            // If we got this far, something failed, redisplay form
            ViewData["lastLoginFailed"] = true;
            // Reached when the lookup or the password check fails; lastLoginFailed lets the view
            // show an error.
            return View();
        }

        /// <summary>
        ///     Logs in the user from Intellect's web resources.
        /// </summary>
        /// <returns>Redirect to the main report</returns>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult LogOnFromIntellect(string name, string passwordHash, string redirectUrl, string lang)
        {
            // Takes the first registered membership provider implementing IPsimMembershipProvider.
            // With none registered, every attempt ends in the failure view.
            IPsimMembershipProvider provider = Membership.Providers.Cast<MembershipProvider>().Where(
                    p => p is IPsimMembershipProvider).FirstOrDefault() as IPsimMembershipProvider;

            if (provider != null && provider.ValidateUserByPasswordHash(name, passwordHash))
            {
                // Hash logins always get the 10-minute, session-only ticket.
                Response.Cookies.Add(getAuthCookieWithTimeout(name, false, 10));

                if (!string.IsNullOrEmpty(lang))
                {
                    // The profile is loaded by the given name because the cookie just added only
                    // authenticates later requests, not this one.
                    var profile = ReportSystemProfile.ForUser(name);
                    profile.Lang = lang;
                    profile.Save();
                }

                Response.Cookies.Add(new HttpCookie("isEmbeddedMode", "true"));

                // A missing or foreign redirect target falls back to the report index.
                if (!isApplicationUrl(redirectUrl))
                {
                    return RedirectToAction("Index", "MultiReport");
                }
                return Redirect(redirectUrl);
            }
            else
            {
                return View("LogOnFromIntellectFailed");
            }
        }

        /// <summary>
        ///     Logs out the user.
        /// </summary>
        /// <returns>Redirect to LogOn page</returns>
        public ActionResult LogOff()
        {
            // SignOut removes the forms cookie; the isEmbeddedMode cookie is left unchanged.
            FormsAuthentication.SignOut();

            return RedirectToAction("LogOn");
        }

        /// <summary>
        ///     Changes user language, saves it in a profile and redirects back to calling page.
        /// </summary>
        /// <returns>Redirect to the page it was called from
        ///     </returns>
        public ActionResult ChangeCulture(string lang, string returnUrl)
        {
            // The language is stored exactly as passed, without the supported-culture comparison
            // that the Profile post performs.
            ReportSystemProfile.Current.Lang = lang;
            ReportSystemProfile.Current.Save();
            if (!isApplicationUrl(returnUrl))
            {
                return RedirectToAction("Index", "MultiReport");
            }
            return Redirect(returnUrl);
        }

        /// <summary>
        /// Accepts a URL only if MVC treats it as local, or if it is an absolute http or https URL
        /// whose host equals the current request's host, ignoring case. Null or empty input,
        /// another scheme, another host or a missing Request.Url all yield false. For example,
        /// "/MultiReport/Index" is accepted as local.
        /// </summary>
        private bool isApplicationUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return false;
            }
            if (Url.IsLocalUrl(url))
            {
                return true;
            }
            Uri uri;
            return Uri.TryCreate(url, UriKind.Absolute, out uri)
                   && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                   && Request.Url != null
                   && string.Equals(uri.Host, Request.Url.Host, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        ///     Action for change user's password.
        /// </summary>
        [Authorize]
        [HttpPost]
        public JsonResult ChangePassword(ChangePasswordModel model)
        {
            // Stays false unless the provider reports success. errorMessage stays empty when
            // validation passed, so a rejected or failed change returns success false with no
            // message.
            bool changePasswordSucceeded = false;
            string errorMessage = string.Empty;

            if (ModelState.IsValid)
            {
                // Attempt to change the password
                try
                {
                    changePasswordSucceeded = Membership.Provider.ChangePassword(
                        User.Identity.Name, model.OldPassword, model.NewPassword);
                }
                catch (Exception ex)
                {
                    // Provider exceptions are logged and reported as a plain failure instead of
                    // reaching OnException.
                    Log.Error(ex, "Change password failed.");
                    changePasswordSucceeded = false;
                }
            }
            else
            {
                // Joins every model-state error message with single spaces. For example, a missing
                // old password plus a too-short new one yield both resource messages in one
                // string.
                errorMessage = string.Join(" ", ModelState.Values.SelectMany(v => v.Errors).Select(e => e.ErrorMessage)
                                                   .ToArray());
            }

            // DenyGet means the JSON is only returned for POST requests, in line with the HttpPost
            // attribute.
            return Json(new {success = changePasswordSucceeded, errorMessage}, JsonRequestBehavior.DenyGet);
        }

        protected override void OnException(ExceptionContext filterContext)
        {
            // Logs any unhandled action exception before the base handling runs.
            Log.Error(filterContext.Exception, "AccountController unhandled exception.");
            base.OnException(filterContext);
        }


        #endregion

        #region Inner Classes

        /// <summary>
        ///     Model for change user's password.
        /// </summary>
        public class ChangePasswordModel
        {
            /// <summary>
            /// Validation and display texts come from Resources. These attributes feed
            /// ModelState.IsValid in ChangePassword.
            /// </summary>
            [Required(ErrorMessageResourceType = typeof (Resources),
                ErrorMessageResourceName = "OldPasswordRequiredErrorMessage")]
            [DataType(DataType.Password)]
            [Display(ResourceType = typeof (Resources), Name = "OldPassword")]
            public string OldPassword { get; set; }

            /// <summary>
            /// The new password must be 6 to 100 characters long, and ConfirmPassword must equal it
            /// through the MVC Compare attribute during model binding.
            /// </summary>
            [DataType(DataType.Password)]
            [Display(ResourceType = typeof (Resources), Name = "NewPassword")]
            [Required(ErrorMessageResourceType = typeof (Resources),
                ErrorMessageResourceName = "NewPasswordRequiredErrorMessage")]
            [StringLength(100, MinimumLength = 6, ErrorMessageResourceType = typeof (Resources),
                ErrorMessageResourceName = "NewPasswordErrorMessage")]
            public string NewPassword { get; set; }

            [DataType(DataType.Password)]
            [Display(ResourceType = typeof (Resources), Name = "ConfirmPassword")]
            [System.Web.Mvc.Compare("NewPassword", ErrorMessageResourceType = typeof (Resources),
                ErrorMessageResourceName = "ConfirmPasswordErrorMessage")]
            public string ConfirmPassword { get; set; }
        }

        #endregion
    }
}
