/*
 * Checks the customer behaviour heat map on SQL Server rows written for each test: how GetHeatMap
 * averages frames under a weekday filter, PDF generation, the view data for the settings form, and
 * binary serialisation of the settings. The report helper builds a HeatMapReport from a weekday
 * filter and detector ids turned into strings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Web.Mvc;
using Axxon.Reporting.Plugin.Templating;
using DRAREREX.Intellect.CustomerBehavior;
using DRAREREX.Intellect.DataTypes;
using DRAREREX.Reporting.CustomerBehaviorPlugin.Models;
using Tests.Support;
using Xunit;

namespace Tests.CustomerBehavior
{
    [Collection("SqlServer")]
    public class HeatMapReportTests
    {
        /// <summary>
        /// A Monday, so day offsets 0, 1 and 5 fall on Monday, Tuesday and Saturday.
        /// </summary>
        private static readonly DateTime Monday = new DateTime(2026, 12, 7);

        /// <summary>
        /// New ids per test instance, so rows written by other tests do not match.
        /// </summary>
        private readonly Guid _door = Guid.NewGuid(), _till = Guid.NewGuid();

        /// <summary>
        /// Two detectors of a 2x1 grid, the first with a zone; frames of the door on
        /// Monday, Tuesday and Saturday.
        /// </summary>
        public HeatMapReportTests(SqlServerFixture sql)
        {
            // The last two values give the 2x1 grid; an empty heat map below still reports Width
            // 2.
            sql.Execute("INSERT INTO [CB_DETECTOR] VALUES (@p0, 'Door', 'Hall', 2, 1), (@p1, 'Till', 'Hall', 2, 1)", _door, _till);
            sql.Execute("INSERT INTO [CB_ZONE] VALUES (@p0, @p1, 'Entry', '0.1,0.1;0.9,0.1;0.5,0.9')", Guid.NewGuid(), _door);
            // Each frame is {day offset, cell 0 value, cell 1 value}, stored at 10:00 of that day.
            var frames = new[] { new[] { 0, 100, 0 }, new[] { 1, 50, 0 }, new[] { 5, 0, 100 } };
            foreach (var f in frames)
            {
                sql.Execute("INSERT INTO [CB_HEATMAP] VALUES (@p0, @p1, 0, 0, @p2), (@p0, @p1, 1, 0, @p3)", _door, Monday.AddDays(f[0]).AddHours(10), f[1], f[2]);
            }
        }

        private HeatMapReport report(WeekDaysFilter filter, params Guid[] detectors)
        {
            return new HeatMapReport
            {
                WeekDaysFilter = filter,
                SourceDescriptors = detectors.Select(d => d.ToString()).ToList()
            };
        }

        [Fact]
        public void GeneratesHeatMapPerDetectorAndLegendForLastWeek()
        {
            var stream = new MemoryStream();
            // Generated on the next week's Wednesday, so the previous week holds all three frames.
            report(WeekDaysFilter.All, _door, _till).Generate(stream, Axxon.Reporting.Plugin.ReportFormat.Pdf, Monday.AddDays(9));

            var pdf = Encoding.GetEncoding("ISO-8859-1").GetString(stream.ToArray());
            Assert.StartsWith("%PDF", pdf);
            Assert.Contains("(Hall / Door)", pdf);
            Assert.Contains("(Hall / Till)", pdf);
            // Three images: one heat map per detector plus the legend.
            Assert.Equal(3, pdf.Split(new[] { "/Subtype /Image" }, StringSplitOptions.None).Length - 1);
        }

        [Fact]
        public void HeatMapAveragesTheFramesOfTheChosenDays()
        {
            var storage = CustomerBehaviorStorage.GetInstance();
            // All days: cell 0 is (100+50+0)/3 = 50, and cell 1 is (0+0+100)/3 = 33 with the
            // fraction dropped.
            Assert.Equal(new byte[] { 50, 33 }, storage.GetHeatMap(_door, Monday, Monday.AddDays(7), WeekDaysFilter.All).Values);
            // Weekdays keep Monday and Tuesday: (100+50)/2 = 75 and 0.
            Assert.Equal(new byte[] { 75, 0 }, storage.GetHeatMap(_door, Monday, Monday.AddDays(7), WeekDaysFilter.WeekDays).Values);
            Assert.Equal(new byte[] { 0, 100 }, storage.GetHeatMap(_door, Monday, Monday.AddDays(7), WeekDaysFilter.Weekend).Values);
            // No frames fall in range, so there are no values, but the detector's width still
            // comes back.
            var empty = storage.GetHeatMap(_door, Monday, Monday.AddDays(1), WeekDaysFilter.Weekend);
            Assert.Empty(empty.Values);
            Assert.Equal(2, empty.Width);
        }

        [Fact]
        public void ViewDataHoldsDetectorTreeWeekdayChoicesAndPeriodTypes()
        {
            var data = report(WeekDaysFilter.Weekend, _door).GetAdditionalViewData();

            var tree = ((IEnumerable<SelectTreeItem2>)data["SourceDescriptorsDictionary"]).ToList();
            // Nodes take the detector id as id and "group / name" as text, with the detector's
            // zones as children.
            var door = tree.Single(n => n.id == _door.ToString());
            Assert.Equal("Hall / Door", door.text);
            // Selected because the door is in SourceDescriptors; the till is not.
            Assert.True(door.state["selected"]);
            Assert.Equal("Entry", door.children.Single().text);
            Assert.False(tree.Single(n => n.id == _till.ToString()).state["selected"]);

            var weekDays = (Func<string, IEnumerable<SelectListItem>>)data["WeekDays"];
            // Day and unknown period names offer only All. Month offers all three, with the
            // report's current filter selected.
            Assert.Equal(new[] { "All" }, weekDays("Day").Select(i => i.Value));
            Assert.Equal(new[] { "All" }, weekDays("no period").Select(i => i.Value));
            var month = weekDays("Month").ToList();
            Assert.Equal(new[] { "All", "WeekDays", "Weekend" }, month.Select(i => i.Value));
            Assert.Equal(new[] { "Weekend" }, month.Where(i => i.Selected).Select(i => i.Value));

            Assert.Equal(DatePeriodType.Hour | DatePeriodType.Day | DatePeriodType.Month | DatePeriodType.TimeSpan, (DatePeriodType?)data["AvailablePeriodTypes"]);
        }

        [Fact]
        public void SerializedReportKeepsItsSettings()
        {
            var stream = new MemoryStream();
            var original = report(WeekDaysFilter.WeekDays, _door);
            original.Period.CurrentPeriodType = DatePeriodType.Month;
            // A plain BinaryFormatter without a streaming context round-trips this report.
            new BinaryFormatter().Serialize(stream, original);
            stream.Position = 0;

            var copy = (HeatMapReport)new BinaryFormatter().Deserialize(stream);
            Assert.Equal(DatePeriodType.Month, copy.Period.CurrentPeriodType);
            Assert.Equal(new[] { _door.ToString() }, copy.SourceDescriptors);
            Assert.Equal(WeekDaysFilter.WeekDays, copy.WeekDaysFilter);
        }
    }
}
