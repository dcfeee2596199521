namespace DRAREREX.Reporting.SharedFunctionality
{
    /// <summary>
    /// The functions the reports share; the incident reports keep an instance.
    /// </summary>
    public class SharedFunctions
    {
    }
}
