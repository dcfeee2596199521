namespace Axxon.Reporting.Plugin
{
    /// <summary>
    /// An output format of a report; its name is also the file extension.
    /// </summary>
    public interface IReportFormat
    {
        string Name { get; }
    }

    /// <summary>
    /// The output formats reports offer.
    /// </summary>
    public class ReportFormat : IReportFormat
    {
        public static readonly IReportFormat Pdf = new ReportFormat("pdf");

        public static readonly IReportFormat Xlsx = new ReportFormat("xlsx");

        private ReportFormat(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
