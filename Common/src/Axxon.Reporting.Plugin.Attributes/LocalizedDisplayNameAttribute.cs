using System;
using System.ComponentModel;

namespace Axxon.Reporting.Plugin.Attributes
{
    /// <summary>
    /// A display name read by its key from a resource class; the key itself when there is no
    /// resource class or no such entry.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class LocalizedDisplayNameAttribute : DisplayNameAttribute
    {
        public LocalizedDisplayNameAttribute(string key)
            : base(key)
        {
        }

        public Type ResourceType { get; set; }

        public override string DisplayName
        {
            get { return ResourceText.Get(ResourceType, DisplayNameValue); }
        }
    }
}
