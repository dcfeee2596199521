using System;

namespace Axxon.Reporting.Plugin.Attributes
{
    /// <summary>
    /// Edits the property with its type's own editor, fed from the view data under ViewDataKey.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PropertyEditorAttribute : Attribute
    {
        public string ViewDataKey { get; set; }
    }
}
