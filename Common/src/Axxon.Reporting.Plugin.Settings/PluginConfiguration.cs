using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Axxon.Reporting.Plugin.PluginFactory;

namespace Axxon.Reporting.Plugin.Settings
{
    /// <summary>
    /// A plug-in's configuration: named values; a plug-in may send a derived type.
    /// </summary>
    [DataContract]
    public class PluginConfiguration
    {
        [DataMember]
        public Dictionary<string, string> Values { get; set; }
    }

    /// <summary>
    /// The configuration types the plug-ins derive, known to the configuration service.
    /// </summary>
    public static class PluginKnownTypeProvider
    {
        public static IEnumerable<Type> GetKnownTypes(ICustomAttributeProvider provider)
        {
            return PluginProvider.AvailablePlugins
                .SelectMany(p => p.GetType().Assembly.GetTypes())
                .Where(t => t.IsSubclassOf(typeof(PluginConfiguration)))
                .ToList();
        }
    }
}
