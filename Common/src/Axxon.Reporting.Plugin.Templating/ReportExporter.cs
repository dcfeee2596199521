/*
 * Exports a rendered document to a stream, supporting only the PDF format.
 */
using System;
using System.IO;
using PerpetuumSoft.Reporting.Components;
using PerpetuumSoft.Reporting.DOM;

namespace Axxon.Reporting.Plugin.Templating
{
    /// <summary>
    /// Writes a rendered document in a report format.
    /// </summary>
    public class ReportExporter
    {
        public void Export(Document document, Stream stream, string formatName)
        {
            // The name is compared without regard to case, so "pdf" and "Pdf" both pass; any other
            // format throws NotSupportedException.
            if (!string.Equals(formatName, ReportFormat.Pdf.Name, StringComparison.OrdinalIgnoreCase))
            {
                throw new NotSupportedException("Export format " + formatName);
            }
            new PdfExportFilter().Export(document, stream);
        }
    }
}
