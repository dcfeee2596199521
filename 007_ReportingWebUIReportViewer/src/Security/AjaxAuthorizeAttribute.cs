using System.Net;
using System.Web.Mvc;

namespace Reporting.WebUI.ReportViewer.Security
{
    /// <summary>
    /// Authorize that answers an Ajax request of a user not logged on with 401 instead of the
    /// redirect to the log-on page.
    /// </summary>
    public class AjaxAuthorizeAttribute : AuthorizeAttribute
    {
        protected override void HandleUnauthorizedRequest(AuthorizationContext filterContext)
        {
            if (!filterContext.HttpContext.Request.IsAjaxRequest())
            {
                base.HandleUnauthorizedRequest(filterContext);
                return;
            }
            filterContext.HttpContext.Response.SuppressFormsAuthenticationRedirect = true;
            filterContext.Result = new HttpStatusCodeResult(HttpStatusCode.Unauthorized);
        }
    }
}
