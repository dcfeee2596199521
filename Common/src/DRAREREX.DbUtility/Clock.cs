using System;

namespace DRAREREX.DbUtility
{
    /// <summary>
    /// The time the tasks are scheduled in (UTC).
    /// </summary>
    public static class Clock
    {
        public static DateTime Now
        {
            get { return DateTime.UtcNow; }
        }
    }
}
