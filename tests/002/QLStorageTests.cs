/*
 * Exercises the QLStorage singleton against the shared SQL Server fixture. Each test writes its
 * own rows through SqlServerFixture.Execute, whose extra arguments bind to @p0, @p1 and so on in
 * order, then reads them back through the storage.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using DRAREREX.Intellect.QueueLength;
using DRAREREX.Intellect.QueueLength.Models;
using Tests.Support;
using Xunit;

namespace Tests.QueueLength
{
    [Collection("SqlServer")]
    public class QLStorageTests
    {
        private readonly SqlServerFixture _sql;

        public QLStorageTests(SqlServerFixture sql)
        {
            _sql = sql;
        }

        [Fact]
        public void GetLinkedCamerasGivesEachLinkedCameraOnceWithItsIp()
        {
            _sql.Execute("CREATE TABLE OBJ_QLLINK (id nvarchar(50), name nvarchar(50), parent_id nvarchar(50))");
            // Under s1, camera c71 is linked twice and c72 once; the s2 row must not show up.
            _sql.Execute("INSERT INTO OBJ_QLLINK VALUES (@p0, 'a', @p1), (@p0, 'b', @p1), (@p0, 'c', @p2), ('s2', 'd', '9')", "s1", "c71", "c72");
            // Only c71 gets an OBJ_CAM row, so c72 comes back with an empty ip.
            _sql.Execute("INSERT INTO OBJ_CAM (id, name, parent_id, ip) VALUES (@p0, 'x', '', @p1)", "c71", "10.1.0.71");

            // Sorted by id so the assert does not depend on the storage's order; c71 still appears
            // once despite its two links.
            var cameras = QLStorage.GetInstance().GetLinkedCameras("s1", "QLLINK").OrderBy(c => c.Id);

            Assert.Equal(new[] { "c71|10.1.0.71", "c72|" }, cameras.Select(c => c.Id + "|" + c.Ip));
        }

        [Fact]
        public void GetLinkedCamerasIsEmptyForAnInvalidTypeOrASqlFailureWhichIsLogged()
        {
            var log = new StringWriter();
            var listener = new TextWriterTraceListener(log);
            Trace.Listeners.Add(listener);
            try
            {
                // A null type and a type carrying extra SQL both give an empty list, and the
                // second is not written to the log as a failed query.
                Assert.Empty(QLStorage.GetInstance().GetLinkedCameras("s1", null));
                Assert.Empty(QLStorage.GetInstance().GetLinkedCameras("s1", "QLLINK WHERE 1=1 --"));
                Assert.DoesNotContain("QLLINK WHERE", log.ToString());
                // A well-formed type whose table is missing fails in SQL. The failure is logged
                // with the type in parentheses, and an empty list is returned.
                Assert.Empty(QLStorage.GetInstance().GetLinkedCameras("s1", "QLMISSING"));
                Assert.Contains("(QLMISSING) - failed", log.ToString());
            }
            finally
            {
                // Trace listeners are process-wide, so this one is removed even when an assert
                // fails.
                Trace.Listeners.Remove(listener);
            }
        }

        [Fact]
        public void TimeZonesAndSourceDescriptorsAreRead()
        {
            var id = Guid.NewGuid();
            // time1 and time2 are bound as TimeSpans and read back in hh:mm:ss form.
            _sql.Execute("INSERT INTO OBJ_TIMEZONE (id, name, parent_id, time1, time2) VALUES (@p0, 'Night', '', @p1, @p2)", id, TimeSpan.FromHours(22), TimeSpan.FromHours(6));
            _sql.Execute("INSERT INTO OBJ_CAM (id, name) VALUES ('c9', 'Entrance')");

            var zone = QLStorage.GetInstance().GetSimpleTimeZones().Single(z => z.Id == id);
            var sources = QLStorage.GetInstance().GetSourceDescriptors("CAM").Select(c => c.Id + " " + c.Name);

            Assert.Equal("Night 22:00:00 06:00:00", zone.Name + " " + zone.Time1 + " " + zone.Time2);
            Assert.Contains("c9 Entrance", sources);
        }

        [Fact]
        public void ReportDataChainsEachDetectorsPeriodsAndHonoursStepAndThreshold()
        {
            // Measurements are minutes after t at 09:00. The one at +120 lies outside the hour
            // asked for and must not appear.
            var t = new DateTime(2030, 5, 1, 9, 0, 0);
            _sql.Execute("INSERT INTO OBJ_QUEUE_DETECTOR (id, name, parent_id) VALUES ('q1', 'Till 1', '1'), ('q2', 'Till 2', '1')");
            foreach (var m in new[] { ("q1", 0, 2), ("q1", 3, 6), ("q1", 10, 1), ("q1", 120, 8), ("q2", 1, 5), ("q2", 40, 9) })
                _sql.Execute("INSERT INTO QUEUE_LENGTH (obj_id, date, length) VALUES (@p0, @p1, @p2)", m.Item1, t.AddMinutes(m.Item2), m.Item3);
            var storage = QLStorage.GetInstance();

            // Each detector's points are chained: a row runs from one point to the next with the
            // earlier length, and the last point in range gives a zero-length row. For q1 that is
            // 09:00-09:03 2, 09:03-09:10 6, 09:10-09:10 1.
            var all = storage.GetQueueLengthReportData(t, t.AddHours(1), new[] { "q1", "q2" }, StepType.Minute);
            // For q1, lengths 2 and 6 come out as one row 09:00-09:10 with 4, their mean; the last
            // point stays as 1.
            var average = storage.GetAverageQueueLengthReportData(t, t.AddHours(1), new[] { "q1" }, StepType.Minute, 5);
            // With hourly steps and limit 5, only Till 2 is reported: 7 (the mean of its 5 and 9)
            // over 60 minutes.
            var overflow = storage.GetQueueLengthLimitOverflowReportData(t, t.AddHours(1), new[] { "q1", "q2" }, StepType.Hour, 1, 5);

            Assert.Equal("q1 09:00:00 - 09:03:00 2,q1 09:03:00 - 09:10:00 6,q1 09:10:00 - 09:10:00 1,q2 09:01:00 - 09:40:00 5,q2 09:40:00 - 09:40:00 9",
                string.Join(",", all.Select(r => r.ObjId + " " + r.PeriodTime + " " + r.LengthQueue)));
            Assert.Equal("09:00:00 - 09:10:00 4,09:10:00 - 09:10:00 1", string.Join(",", average.Select(r => r.PeriodTime + " " + r.LengthQueue)));
            Assert.Equal(new[] { "Till 2 09:00:00 7 60" }, overflow.Select(r => r.DetectorName + " " + r.DateStart.TimeOfDay + " " + r.LengthQueue + " " + r.Minutes));
        }
    }
}
