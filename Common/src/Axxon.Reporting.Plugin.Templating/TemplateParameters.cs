using System;

namespace Axxon.Reporting.Plugin.Templating
{
    /// <summary>
    /// The report period a template shows in its header.
    /// </summary>
    public class TemplateParameters
    {
        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }
    }
}
