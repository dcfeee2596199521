/*
 * Two report template choices with explicit values; zero matches neither of them.
 */
namespace DRAREREX.Reporting.WorkTime.Code
{
	public enum ReportPerpetuumTemplate
	{
		Standart = 1,
		WithHeader = 2
	}
}
