using System.Collections.Generic;
using Axxon.Reporting.Plugin.Settings;

namespace Axxon.Reporting.Plugin
{
    /// <summary>
    /// A report plug-in: one such class in each plug-in assembly names the plug-in and takes its configuration.
    /// </summary>
    public interface IPlugin
    {
        string Name { get; }

        void Apply(PluginConfiguration configuration);
    }

    /// <summary>
    /// Gives the plug-ins the application has.
    /// </summary>
    public interface IPluginProvider
    {
        IEnumerable<IPlugin> Plugins { get; }
    }
}
