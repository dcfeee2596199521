using System;
using System.Reflection;

namespace Axxon.Reporting.Plugin.Attributes
{
    /// <summary>
    /// Reads a text by its key from a strongly typed resource class (its static string property).
    /// </summary>
    internal static class ResourceText
    {
        public static string Get(Type resourceType, string key)
        {
            var property = resourceType == null
                ? null
                : resourceType.GetProperty(key, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
            var text = property == null ? null : property.GetValue(null, null) as string;
            return text ?? key;
        }
    }
}
