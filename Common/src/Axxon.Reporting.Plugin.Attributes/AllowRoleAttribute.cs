using System;

namespace Axxon.Reporting.Plugin.Attributes
{
    /// <summary>
    /// The role a user needs to see and run the report.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class AllowRoleAttribute : Attribute
    {
        public string Name { get; set; }
    }
}
