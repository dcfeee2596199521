/*
 * Checks what the report base class gives a derived report: the period types it offers, the output
 * format picked for a requested format name, and that its period survives a binary serialization
 * round trip. UrvReport is a minimal subclass with an empty Generate. Its private constructor
 * hands the serialized state to the base constructor that reads it.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Axxon.Reporting.Plugin;
using DRAREREX.Intellect.DataTypes;
using DRAREREX.Reporting.BaseURV.Models.Reports;
using Xunit;

namespace Tests.Departments
{
    public class BaseURVReportTests
    {
        [Serializable]
        private class UrvReport : BaseURVReport
        {
            public UrvReport()
                : base(PluginType.WorkTimeManager)
            {
            }

            /// <summary>
            /// BinaryFormatter calls this constructor when deserializing; it passes the stored
            /// values to the base class.
            /// </summary>
            private UrvReport(SerializationInfo info, StreamingContext context)
                : base(info, context)
            {
            }

            public override void Generate(Stream stream, IReportFormat reportFormat, DateTime generateDate)
            {
            }
        }

        [Fact]
        public void OffersItsPeriodTypesAndFormatsAndKeepsThePeriod()
        {
            var report = new UrvReport { Period = new DateTimePeriod { CurrentPeriodType = DatePeriodType.Custom, From = new DateTime(2024, 3, 1), To = new DateTime(2024, 3, 8) } };

            Assert.Equal(DatePeriodType.Day | DatePeriodType.Week | DatePeriodType.Month | DatePeriodType.Quarter | DatePeriodType.Year | DatePeriodType.Custom,
                report.GetAdditionalViewData()["AvailablePeriodTypes"]);
            // A format name that is not offered, such as "docx", yields Xlsx instead of failing.
            Assert.Same(ReportFormat.Pdf, report.GenerateReport(Stream.Null, "pdf", DateTime.Now));
            Assert.Same(ReportFormat.Xlsx, report.GenerateReport(Stream.Null, "docx", DateTime.Now));

            var stream = new MemoryStream();
            new BinaryFormatter().Serialize(stream, report);
            stream.Position = 0;
            // A fresh formatter reads the bytes back, so the period is rebuilt from the stream and
            // not from the original object.
            var period = ((UrvReport)new BinaryFormatter().Deserialize(stream)).Period;

            Assert.Equal(DatePeriodType.Custom, period.CurrentPeriodType);
            // For a Custom period, both bounds come back as stored, whatever reference date is
            // passed in.
            Assert.Equal(new DateTime(2024, 3, 8), period.GetTo(DateTime.Now));
            Assert.Equal(new DateTime(2024, 3, 1), period.GetFrom(DateTime.Now));
        }
    }
}
