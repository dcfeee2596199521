/*
 * Creates MVC controllers through the Unity container, but first checks the license of the plugin
 * whose assembly holds the controller type. A passed check is cached per plugin name in the
 * ASP.NET cache with a one-minute sliding expiry, so later requests skip the validator. A failed
 * check throws a LicenseException and the controller is never built.
 */
using Axxon.Reporting.Plugin;
using Axxon.Reporting.Plugin.Licensing;
using DRAREREX.Intellect.DataTypes;
using Unity;
using Reporting.WebUI.ReportViewerResources;
using System;
using System.ComponentModel;
using System.Linq;
using System.Web;
using System.Web.Caching;
using System.Web.Mvc;
using System.Web.Routing;

namespace Reporting.WebUI.ReportViewer
{
    public class ControllerFactory : DefaultControllerFactory
    {
        private readonly IUnityContainer _unityContainer;

        public ControllerFactory(IUnityContainer unityContainer)
        {
            _unityContainer = Guard.ArgumentNotNull(unityContainer, "unityContainer");
        }

        protected override IController GetControllerInstance(RequestContext requestContext, System.Type controllerType)
        {
            if (controllerType == null)
            {
                return base.GetControllerInstance(requestContext, controllerType);
            }

            var pluginProvider = _unityContainer.Resolve<IPluginProvider>();

            // SingleOrDefault throws if two plugins share the controller's assembly. Controllers
            // from an assembly with no plugin skip licensing entirely.
            IPlugin plugin = pluginProvider.Plugins.Where(p => p.GetType().Assembly == controllerType.Assembly).SingleOrDefault();

            if (plugin != null)
            {
                //cache the license check result
                if ((string)HttpContext.Current.Cache[plugin.Name + "_valid"] != true.ToString())
                {
                    LicenseValidator licenseValidator = _unityContainer.Resolve<LicenseValidator>();
                    bool isAllowed = licenseValidator.IsAllowed(plugin.GetType());
                    HttpContext.Current.Cache.Insert(plugin.Name + "_valid", isAllowed.ToString(), null, Cache.NoAbsoluteExpiration, new TimeSpan(0, 1, 0));

                    if (!isAllowed)
                    {
                        throw new LicenseException(plugin.GetType(), this, Resources.InvalidLicense);
                    }
                }
            }

            // A type that does not implement IController is passed to the base factory instead of
            // being resolved from the container.
            if (typeof(IController).IsAssignableFrom(controllerType))
            {
                return (IController)_unityContainer.Resolve(controllerType);
            }

            return base.GetControllerInstance(requestContext, controllerType);
        }
    }
}
