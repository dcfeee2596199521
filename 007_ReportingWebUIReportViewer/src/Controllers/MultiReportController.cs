/*
 * Serves the start page, which the default route maps to Index; Index returns the action's default
 * view.
 */
using System.Web.Mvc;
using Reporting.WebUI.ReportViewer.Security;

namespace Reporting.WebUI.ReportViewer.Controllers
{
    /// <summary>
    /// The user's start page.
    /// </summary>
    [AjaxAuthorize]
    public class MultiReportController : Controller
    {
        public ActionResult Index()
        {
            return View();
        }
    }
}
