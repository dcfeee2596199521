using System;
using System.ComponentModel;

namespace Axxon.Reporting.Plugin.Attributes
{
    /// <summary>
    /// A description read by its key from a resource class; the key itself when there is no
    /// resource class or no such entry.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        public LocalizedDescriptionAttribute(string key)
            : base(key)
        {
        }

        public Type ResourceType { get; set; }

        public override string Description
        {
            get { return ResourceText.Get(ResourceType, DescriptionValue); }
        }
    }
}
