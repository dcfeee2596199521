using System;
using System.Reflection;
using Intellect.Licensing;

namespace Axxon.Reporting.Plugin.Licensing
{
    /// <summary>
    /// Names the platform licence's feature a plug-in or controller needs.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class LicenseAttribute : Attribute
    {
        public string IntellectName { get; set; }
    }

    /// <summary>
    /// Asks the platform's licence whether it allows a plug-in's feature.
    /// </summary>
    public class LicenseValidator
    {
        public bool IsAllowed(Type pluginType)
        {
            var license = pluginType.GetCustomAttribute<LicenseAttribute>();
            return license != null && PlatformLicense.IsFeatureAllowed(license.IntellectName);
        }
    }
}
