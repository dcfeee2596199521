using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;

namespace DRAREREX.Reporting.Utility
{
    public static class SelectListExtensions
    {
        /// <summary>
        /// One item per value, its name as text and value; the item equal to selected is marked.
        /// </summary>
        public static IEnumerable<SelectListItem> ToSelectList<T>(this IEnumerable<T> values, T selected)
        {
            return values.Select(v => new SelectListItem
            {
                Text = v.ToString(),
                Value = v.ToString(),
                Selected = Equals(v, selected)
            }).ToList();
        }
    }
}
