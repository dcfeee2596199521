namespace DRAREREX.Reporting.CustomerBehaviorPlugin.Models
{
	using Axxon.Reporting.Plugin;

	/// <summary>
	/// Completelly generic constants. Shared between all reports and customers.
	/// </summary>
	public static class Constants
	{
		public class PeopleCounter
		{
			/// <summary>
			/// Null means no action filter for people-counter sources.
			/// </summary>
			public const string SourceProtocolAction = null;
			public const string SourceProtocolSourceType = "PEOPLE_COUNTER";
		}

		public class QueueLength
		{
			public const string SourceProtocolAction = "OCCUPANCY";
			public const string SourceProtocolSourceType = "OCCUPANCY_COUNTER";
		}
	}
}
