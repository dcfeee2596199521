/*
 * Builds a PDF report with one heat map picture per selected detector plus a colour legend.
 * Generate computes the period from the generation date and renders each detector's stored heat
 * map grid into a bitmap. The bitmap is scaled to a fixed width and the detector's zones are drawn
 * on top. Each picture is written to a temporary PNG, and its file URL goes into the template
 * data. The template is then rendered and exported, and the temporary files are deleted afterwards
 * whether or not rendering succeeded.
 */
namespace DRAREREX.Reporting.CustomerBehaviorPlugin.Models
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization;
    using Axxon.Reporting.Plugin;
    using Axxon.Reporting.Plugin.Attributes;
    using Axxon.Reporting.Plugin.Templating;
    using DRAREREX.Intellect.CustomerBehavior;
    using DRAREREX.Intellect.CustomerBehavior.Models;
    using DRAREREX.Reporting.CustomerBehaviorPlugin.Models.Helpers;

    /// <summary>
    /// The heat map of each selected detector over the period and weekdays, with its zones, and
    /// the legend.
    /// </summary>
    [Serializable]
    [ReportMetadata(Name = REPORT_NAME, Guid = "AB22FAD4-1076-43F0-B7D7-77354127EC4C")]
    public class HeatMapReport : BasicHeatMapReport
    {
        private const string REPORT_NAME = "CustomerBehavior/HeatMapReport";

        private const string TEMPLATE_KEY = "Templates.HeatMapReport.xml";

        /// <summary>
        /// The same transformation drives the heat maps and the legend, so the legend's colours
        /// match the maps.
        /// </summary>
        private const DataTransformationFunction TRANSFORMATION = DataTransformationFunction.Linear;

        /// <summary>
        /// The width of the heat maps (scaled up from their grid) and of the legend, in pixels.
        /// </summary>
        private const int IMAGE_WIDTH = 480;

        /// <summary>
        /// Parameterless constructor; the protected one below restores a report from its serialized
        /// parameters.
        /// </summary>
        public HeatMapReport()
        {
        }

        /// <summary>
        /// Deserialization constructor: the base class restores the report's settings from info.
        /// </summary>
        protected HeatMapReport(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        protected override IEnumerable<IReportFormat> GetAvailableFormats()
        {
            // Only PDF is offered, matching ReportExporter, which rejects every other format name.
            return new[] { ReportFormat.Pdf };
        }

        /// <summary>
        /// The renderer reads pictures by url, so each image is a temporary PNG file while the
        /// document is rendered.
        /// </summary>
        public override void Generate(Stream stream, IReportFormat reportFormat, DateTime generateDate)
        {
            // Both bounds come from the same generateDate, so a scheduled run gets the period
            // relative to its given start time.
            var dateFrom = Period.GetFrom(generateDate);
            var dateTo = Period.GetTo(generateDate);
            // Collects every temporary PNG path so the finally block can delete them all.
            var files = new List<string>();
            try
            {
                // ToList forces every image to be saved inside the try before rendering starts;
                // without it the saving would happen whenever the renderer enumerates the
                // sequence.
                var heatMaps = getSelectedDetectors().Select(d => new
                {
                    Title = d.Area.Name + " / " + d.Source.Name,
                    Url = save(files, getHeatMapImage(d, dateFrom, dateTo))
                }).ToList();
                var reportData = new Dictionary<string, object>
                {
                    { "MainData", new { Title = getDocumentTitle(), HeatMaps = heatMaps, Legend = save(files, HeatMapImageHelper.Legend(TRANSFORMATION, IMAGE_WIDTH)) } },
                    { "Parameters", new TemplateParameters { StartDate = dateFrom, EndDate = dateTo } }
                };
                using (var documentRenderer = new ReportDocumentRenderer())
                {
                    var report = documentRenderer.RenderDocument(getTemplateContent(TEMPLATE_KEY), reportData);
                    report.Document.Name = getDocumentTitle();
                    new ReportExporter().Export(report.Document, stream, reportFormat.Name);
                }
            }
            finally
            {
                // Runs even when rendering or export throws; it deletes only the files that save
                // wrote and registered.
                files.ForEach(File.Delete);
            }
        }

        private Image getHeatMapImage(DetectorConfig detector, DateTime dateFrom, DateTime dateTo)
        {
            var heatMap = CustomerBehaviorStorage.GetInstance().GetHeatMap(detector.Source.Uid, dateFrom, dateTo, WeekDaysFilter);
            using (var image = heatMap.Values.ToHeatMapImage(TRANSFORMATION, heatMap.Width, heatMap.Height))
            {
                // The grid-sized image is scaled to IMAGE_WIDTH with the aspect ratio kept by
                // integer division, so a 64 by 48 grid becomes 480 by 360 pixels. Zone colours are
                // picked by the zone's index, so they follow the zone order. The grid image is
                // disposed here; the returned bitmap belongs to the caller, which disposes it in
                // save.
                return new Bitmap(image, IMAGE_WIDTH, IMAGE_WIDTH * heatMap.Height / heatMap.Width).DrawZones(detector.Source.Zones.Select((z, i) => new HeatMapImageHelper.DrawableZone
                {
                    Title = z.Name,
                    Color = HeatMapImageHelper.GetColor(i),
                    Points = z.Points
                }));
            }
        }

        private static string save(List<string> files, Image image)
        {
            // A fresh Guid name keeps concurrent reports from writing the same file.
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            // save takes ownership of the image and disposes it once written.
            using (image)
            {
                image.Save(file, ImageFormat.Png);
            }
            files.Add(file);
            return new Uri(file).AbsoluteUri;
        }
    }
}
