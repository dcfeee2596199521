using System;
using System.Collections.Generic;
using PerpetuumSoft.Reporting.Components;
using PerpetuumSoft.Reporting.DOM;

namespace Axxon.Reporting.Plugin.Templating
{
    /// <summary>
    /// Renders a report template with its data sources into a document.
    /// </summary>
    public class ReportDocumentRenderer : IDisposable
    {
        private readonly InlineReportSlot _slot = new InlineReportSlot();

        /// <summary>
        /// The document the template makes of the data, each data source under its key.
        /// </summary>
        public IReportSource RenderDocument(string template, IDictionary<string, object> data)
        {
            return new RenderedReport(_slot.RenderDocument(template, data));
        }

        public void Dispose()
        {
            _slot.Dispose();
        }

        private class RenderedReport : IReportSource
        {
            public RenderedReport(Document document)
            {
                Document = document;
            }

            public Document Document { get; private set; }
        }
    }
}
