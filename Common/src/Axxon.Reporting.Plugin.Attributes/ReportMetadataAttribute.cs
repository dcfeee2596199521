using System;

namespace Axxon.Reporting.Plugin.Attributes
{
    /// <summary>
    /// Names a report ("Group/Report", translated for display) and gives it its lasting id.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class ReportMetadataAttribute : Attribute
    {
        public string Name { get; set; }

        public string Guid { get; set; }
    }
}
