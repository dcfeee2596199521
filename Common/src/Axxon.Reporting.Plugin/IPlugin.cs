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
    /// What every plug-in class does alike: it keeps its name and the configuration last applied to it.
    /// </summary>
    public abstract class PluginBase : IPlugin
    {
        protected PluginBase(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        /// <summary>
        /// The configuration last applied to the plug-in.
        /// </summary>
        public PluginConfiguration Configuration { get; private set; }

        public void Apply(PluginConfiguration configuration)
        {
            Configuration = configuration;
        }
    }

    /// <summary>
    /// Gives the plug-ins the application has.
    /// </summary>
    public interface IPluginProvider
    {
        IEnumerable<IPlugin> Plugins { get; }
    }
}
