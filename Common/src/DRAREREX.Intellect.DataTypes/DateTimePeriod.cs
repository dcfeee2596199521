using System;

namespace DRAREREX.Intellect.DataTypes
{
    /// <summary>
    /// A report period. Hour, Day, Week, Month, Quarter and Year are the last whole such period
    /// before the generation date; TimeSpan and DayHourMinute are the Span up to the generation
    /// date; Custom is From to To.
    /// </summary>
    [Serializable]
    public class DateTimePeriod
    {
        public DateTimePeriod()
        {
            CurrentPeriodType = DatePeriodType.Day;
            Span = TimeSpan.FromDays(1);
        }

        public DatePeriodType CurrentPeriodType { get; set; }

        /// <summary>
        /// The start of a Custom period.
        /// </summary>
        public DateTime From { get; set; }

        /// <summary>
        /// The end of a Custom period.
        /// </summary>
        public DateTime To { get; set; }

        /// <summary>
        /// The length of a TimeSpan or DayHourMinute period.
        /// </summary>
        public TimeSpan Span { get; set; }

        public DateTime GetFrom(DateTime generateDate)
        {
            var to = GetTo(generateDate);
            switch (CurrentPeriodType)
            {
                case DatePeriodType.Hour:
                    return to.AddHours(-1);
                case DatePeriodType.Day:
                    return to.AddDays(-1);
                case DatePeriodType.Week:
                    return to.AddDays(-7);
                case DatePeriodType.Month:
                    return to.AddMonths(-1);
                case DatePeriodType.Quarter:
                    return to.AddMonths(-3);
                case DatePeriodType.Year:
                    return to.AddYears(-1);
                case DatePeriodType.Custom:
                    return From;
                default:
                    return to - Span;
            }
        }

        public DateTime GetTo(DateTime generateDate)
        {
            var day = generateDate.Date;
            switch (CurrentPeriodType)
            {
                case DatePeriodType.Hour:
                    return day.AddHours(generateDate.Hour);
                case DatePeriodType.Day:
                    return day;
                case DatePeriodType.Week:
                    return day.AddDays(-(((int)day.DayOfWeek + 6) % 7));
                case DatePeriodType.Month:
                    return day.AddDays(1 - day.Day);
                case DatePeriodType.Quarter:
                    return new DateTime(day.Year, (day.Month - 1) / 3 * 3 + 1, 1, 0, 0, 0, day.Kind);
                case DatePeriodType.Year:
                    return new DateTime(day.Year, 1, 1, 0, 0, 0, day.Kind);
                case DatePeriodType.Custom:
                    return To;
                default:
                    return generateDate;
            }
        }
    }
}
