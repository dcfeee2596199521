using System;
using DRAREREX.Intellect.DataTypes;

namespace Axxon.Reporting.Plugin.Attributes
{
    /// <summary>
    /// Edits the property as a tree of check boxes taken from the view data under ViewDataKey.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class TreeViewAttribute : Attribute
    {
        public TreeViewAttribute(string viewDataKey)
        {
            ViewDataKey = viewDataKey;
        }

        public string ViewDataKey { get; private set; }

        public bool IsRequired { get; set; }

        /// <summary>
        /// What the checked nodes give back.
        /// </summary>
        public HowReturnDataEnum HowReturnData { get; set; }

        /// <summary>
        /// The report's method that fills the tree when a scheduled task is edited.
        /// </summary>
        public string MethodGetDataForSheduler { get; set; }
    }
}
