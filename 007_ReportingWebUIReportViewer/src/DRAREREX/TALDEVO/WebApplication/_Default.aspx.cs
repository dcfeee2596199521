/*
 * Hands a page request to ASP.NET MVC: the path is rewritten to the application root for
 * MvcHttpHandler to process, then restored to the original path.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DRAREREX.TALDEVO.WebApplication
{
    public class _Default : Page
    {
        public void Page_Load(object sender, EventArgs e)
        {
            var realPath = Request.Path;
            HttpContext.Current.RewritePath(Request.ApplicationPath, false);
            IHttpHandler mvcHandler = new MvcHttpHandler();
            mvcHandler.ProcessRequest(HttpContext.Current);
            HttpContext.Current.RewritePath(realPath, false);
        }
    }
}
