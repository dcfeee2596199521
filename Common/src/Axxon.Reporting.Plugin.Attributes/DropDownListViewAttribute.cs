using System;

namespace Axxon.Reporting.Plugin.Attributes
{
    /// <summary>
    /// Edits the property as a drop-down list taken from the view data under ViewDataKey (a list, or
    /// a function of the value of the property it depends on).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class DropDownListViewAttribute : Attribute
    {
        public string ViewDataKey { get; set; }

        public bool IsRequired { get; set; }

        public bool IsEditable { get; set; }

        public bool IsSearchable { get; set; }

        public bool IsMultiSelect { get; set; }

        /// <summary>
        /// The property whose value the list is made from.
        /// </summary>
        public string DependOn { get; set; }

        /// <summary>
        /// The report's method that fills the list when a scheduled task is edited.
        /// </summary>
        public string MethodGetDataForSheduler { get; set; }
    }
}
