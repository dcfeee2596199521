namespace DRAREREX.Intellect.DataTypes
{
    /// <summary>
    /// Which days of the week a report takes into account.
    /// </summary>
    public enum WeekDaysFilter
    {
        All,
        /// <summary>
        /// Monday to Friday.
        /// </summary>
        WeekDays,
        /// <summary>
        /// Saturday and Sunday.
        /// </summary>
        Weekend
    }
}
