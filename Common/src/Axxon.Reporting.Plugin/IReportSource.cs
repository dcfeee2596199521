using PerpetuumSoft.Reporting.DOM;

namespace Axxon.Reporting.Plugin
{
    /// <summary>
    /// A rendered report: the document ready to export.
    /// </summary>
    public interface IReportSource
    {
        Document Document { get; }
    }
}
