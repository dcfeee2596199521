/*
 * Provides a service operation, with one instance per client session, that applies a configuration
 * to a plugin chosen by name. Arguments are checked first. The configuration is then logged at
 * debug level as indented JSON, and the matching plugin receives it through its own Apply method.
 */
using Axxon.Reporting.Plugin.PluginFactory;
using Axxon.Reporting.Plugin.Settings;
using DRAREREX.Intellect.DataTypes;
using DRAREREX.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Linq;
using Reporting.WebUI.ReportViewerResources;
using System.ServiceModel;

namespace Reporting.WebUI.ReportViewer.Settings
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class ConfigurationService : IConfigurationService
    {
        #region Public Methods

        public void Apply(string pluginName, PluginConfiguration configuration)
        {
            Guard.ArgumentNotNullOrEmpty(pluginName, "pluginName");
            Guard.ArgumentNotNull(configuration, "configuration");

            #region Log

            Log.Debug("ConfigurationService.Apply");

            Log.Debug(pluginName);

            // Enums are written by name and dates in ISO format so the debug output is readable.
            var serializedConfiguration = JsonConvert.SerializeObject(
                configuration, Formatting.Indented, 
                new StringEnumConverter(), 
                new IsoDateTimeConverter());

            Log.Debug("{0}", serializedConfiguration);

            #endregion Log

            // Picks the first available plugin whose name matches, ignoring case.
            var plugin = (from p in PluginProvider.AvailablePlugins
                          where string.Equals(p.Name, pluginName, StringComparison.OrdinalIgnoreCase)
                          select p).FirstOrDefault();
            if (plugin == null)
            {
                // An unknown name raises a KeyNotFoundException, through Guard, that names the
                // missing plugin.
                Guard.ThrowException(new KeyNotFoundException(string.Format("The plugin {0} not found.", pluginName)));
            }
            plugin.Apply(configuration);
        }

        #endregion
    }
}
