namespace DRAREREX.Intellect.DataTypes
{
    /// <summary>
    /// The platform's sections that have reports of their own.
    /// </summary>
    public enum PluginType
    {
        AccessManager,
        PeopleCounter,
        SectionReport,
        WorkTimeManager
    }
}
