/*
 * Scans the application's assembly folder once, on first access, and keeps one instance of every
 * concrete plug-in class for the life of the process. The static and instance properties return
 * the same list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Axxon.Reporting.Plugin.PluginFactory
{
    /// <summary>
    /// Finds the plug-ins: an instance of each IPlugin class in the assemblies of the application's folder.
    /// </summary>
    public class PluginProvider : IPluginProvider
    {
        /// <summary>
        /// Lazy runs find only once, even with concurrent first readers; an exception thrown by
        /// find is cached and rethrown on later reads.
        /// </summary>
        private static readonly Lazy<List<IPlugin>> _plugins = new Lazy<List<IPlugin>>(find);

        public static IEnumerable<IPlugin> AvailablePlugins
        {
            get { return _plugins.Value; }
        }

        public IEnumerable<IPlugin> Plugins
        {
            get { return AvailablePlugins; }
        }

        private static List<IPlugin> find()
        {
            var domain = AppDomain.CurrentDomain;
            // RelativeSearchPath, when set, names the private assembly folder below the base
            // directory.
            var folder = Path.Combine(domain.BaseDirectory, domain.RelativeSearchPath ?? string.Empty);
            var plugins = new List<IPlugin>();
            foreach (var file in Directory.GetFiles(folder, "*.dll"))
            {
                Assembly assembly;
                try
                {
                    assembly = Assembly.Load(AssemblyName.GetAssemblyName(file));
                }
                catch (BadImageFormatException)
                {
                    // Files that are not managed assemblies are skipped.
                    continue;
                }
                // Only an assembly built on this framework can hold a plug-in.
                if (!assembly.GetReferencedAssemblies().Any(n => n.Name == typeof(IPlugin).Assembly.GetName().Name))
                {
                    // The assembly that defines IPlugin never references itself, so it is skipped
                    // as well.
                    continue;
                }
                // Each plug-in class needs a public parameterless constructor; one that throws
                // stops the whole scan.
                plugins.AddRange(assembly.GetTypes().Where(t => typeof(IPlugin).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract)
                    .Select(t => (IPlugin)Activator.CreateInstance(t)));
            }
            return plugins;
        }
    }
}
