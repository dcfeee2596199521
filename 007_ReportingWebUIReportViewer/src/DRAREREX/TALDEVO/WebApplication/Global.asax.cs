/*
 * Sets up the web application: at start it registers the service implementations in a Unity
 * container, hands the container to the controller factory and maps the routes. Every request to
 * the root tries to run the report tasks that are due, behind a static lock so only one request
 * does so at a time. For authenticated requests the UI culture is set from the user's stored
 * language, cached per user.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Web;
using System.Web.Caching;
using System.Web.Mvc;
using System.Web.Routing;
using Axxon.Reporting.Plugin;
using Axxon.Reporting.Plugin.PluginFactory;
using DRAREREX.DbUtility;
using DRAREREX.Localization;
using DRAREREX.Logging;
using Reporting.WebUI.ReportViewer;
using Reporting.WebUI.ReportViewer.Models;
using Reporting.WebUI.ReportViewer.Scheduling;
using Unity;

namespace DRAREREX.TALDEVO.WebApplication
{
    /// <summary>
    /// The application's start: the container, the controller factory and the routes; each request
    /// in the user's language; a request of the application's root runs the due report tasks.
    /// </summary>
    public class Global : HttpApplication
    {
        /// <summary>
        /// Taken with TryEnter: a request that finds it held skips the tasks instead of waiting.
        /// </summary>
        private static readonly object _tasksLock = new object();
        /// <summary>
        /// Set once in Application_Start and read by every request afterwards.
        /// </summary>
        private static IUnityContainer _container;

        /// <summary>
        /// The cultures the localization data offers.
        /// </summary>
        public static IEnumerable<CultureInfo> GetSupportedCultureInfos()
        {
            // Builds a new list on each call; it is called for every authenticated request.
            return SharpShooterMultiLanguage.Languages.Select(CultureInfo.GetCultureInfo).ToList();
        }

        protected void Application_Start()
        {
            _container = new UnityContainer()
                .RegisterType<IReportRepository, ReportRepository>()
                .RegisterType<ITaskProvider, TaskProvider>()
                .RegisterType<IEmailSender, EmailSender>()
                .RegisterType<IReportToFolderPublisher, ReportToFolderPublisher>()
                .RegisterType<IPluginProvider, PluginProvider>();
            ControllerBuilder.Current.SetControllerFactory(new ControllerFactory(_container));
            // Requests for .svc services bypass MVC routing.
            RouteTable.Routes.IgnoreRoute("{resource}.svc/{*pathInfo}");
            // An empty path goes to MultiReport/Index.
            RouteTable.Routes.MapRoute("Default", "{controller}/{action}/{id}",
                new { controller = "MultiReport", action = "Index", id = UrlParameter.Optional });
        }

        protected void Application_BeginRequest()
        {
            // The root is served by Default.aspx.
            var path = Request.AppRelativeCurrentExecutionFilePath;
            // "~/" is compared exactly, Default.aspx without regard to case.
            if ((path == "~/" || string.Equals(path, "~/Default.aspx", StringComparison.OrdinalIgnoreCase)) && Monitor.TryEnter(_tasksLock))
            {
                try
                {
                    // An exception from one task ends the loop, so the remaining tasks wait for a
                    // later request; the error is logged and the request goes on.
                    foreach (var task in _container.Resolve<ITaskProvider>().GetNextTasks())
                    {
                        task.Start();
                    }
                }
                catch (Exception e)
                {
                    Log.Error(e, "Running the scheduled tasks failed.");
                }
                finally
                {
                    Monitor.Exit(_tasksLock);
                }
            }
        }

        protected void Application_AcquireRequestState()
        {
            if (!Request.IsAuthenticated)
            {
                return;
            }
            // Per-user key. The entry has a one-minute sliding expiration, so a changed language
            // applies once a minute passes without requests from that user.
            var key = "profileLanguage" + User.Identity.Name;
            var lang = (string)Context.Cache[key];
            if (lang == null)
            {
                // A missing language is cached as an empty string, which the null check tells
                // apart from an absent entry, so the database is not asked again.
                lang = ReportSystemProfile.ForUser(User.Identity.Name).Lang ?? string.Empty;
                Context.Cache.Insert(key, lang, null, Cache.NoAbsoluteExpiration, new TimeSpan(0, 1, 0));
            }
            // Names must match exactly, so "en-US" matches only "en-US". Otherwise the thread
            // keeps its default UI culture.
            if (GetSupportedCultureInfos().Any(c => c.Name == lang))
            {
                Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(lang);
            }
        }
    }
}
