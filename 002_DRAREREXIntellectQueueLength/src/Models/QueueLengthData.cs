/*
 * Holds one queue-length report row mapped from the report procedure. Read-only string properties
 * format its start and end times for display. The storage layer rewrites DateEnd after loading, so
 * the formatted end reflects that change.
 */
using System;

namespace DRAREREX.Intellect.QueueLength.Models
{
    public class QueueLengthData
    {
        public string Date
        {
            get
            {
                // Shows a single short date when both ends fall on the same calendar day,
                // otherwise a "start - end" date range.
                return DateStart.Date.CompareTo(DateEnd.Date) == 0
                    ? String.Format("{0}", DateStart.Date.ToShortDateString())
                    : String.Format("{0} - {1}", DateStart.Date.ToShortDateString(), DateEnd.Date.ToShortDateString());
            }
        }

        public string DateTime
        {
            get
            {
                return DateStart.ToString();
            }
        }

        public DateTime DateStart { get; set; }

        public DateTime DateEnd { get; set; }

        public int LengthQueue { get; set; }

        public string ObjId { get; set; }
        public string DetectorName { get; set; }
        
        public int Minutes { get; set; }

        public string PeriodTime
        {
            get
            {
                // Each part is zero-padded, so a start of 9:05:00 and an end of 9:10:00 give
                // "09:05:00 - 09:10:00".
                var start = String.Format("{0:D2}:{1:D2}:{2:D2}", DateStart.Hour, DateStart.Minute, DateStart.Second);
                var end = String.Format("{0:D2}:{1:D2}:{2:D2}", DateEnd.Hour, DateEnd.Minute, DateEnd.Second);

                return String.Format("{0} - {1}", start, end);
            }
        }
    }
}
