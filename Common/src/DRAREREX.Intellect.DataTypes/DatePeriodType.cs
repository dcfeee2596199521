using System;

namespace DRAREREX.Intellect.DataTypes
{
    /// <summary>
    /// The kinds of report period; a report offers a set of them to its period editor.
    /// </summary>
    [Flags]
    public enum DatePeriodType
    {
        Hour = 1,
        Day = 2,
        Week = 4,
        Month = 8,
        Quarter = 16,
        Year = 32,
        TimeSpan = 64,
        DayHourMinute = 128,
        Custom = 256
    }
}
