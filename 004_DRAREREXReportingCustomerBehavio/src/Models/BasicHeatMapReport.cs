/*
 * Defines an abstract heat-map report whose user-editable settings are a date period, a weekday
 * filter and a set of selected detectors, all identified by source Uid strings. Each new or
 * deserialized instance loads the detector list from the CustomerBehaviorStorage singleton, and
 * the same list feeds both the detector tree shown in the settings form and the selection that
 * subclasses read back. The three settings round-trip through the serialization constructor and
 * GetObjectData under keys derived from the property names. The settings form is wired up by
 * InitializeAdditionalViewData, whose view-data keys must match the ones named in the property
 * attributes.
 */
namespace DRAREREX.Reporting.CustomerBehaviorPlugin.Models
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel.DataAnnotations;
	using System.Linq;
	using System.Runtime.Serialization;
	using System.IO;
	using System.Reflection;
	using System.Web.Mvc;
	using Axxon.Reporting.Plugin;
	using Axxon.Reporting.Plugin.Attributes;
	using Axxon.Reporting.Plugin.Templating;
	using DRAREREX.Intellect.DataTypes;
	using DRAREREX.Intellect.CustomerBehavior.Models;
	using Localization;
	using DRAREREX.Reporting.Utility;
	using DRAREREX.Utility;
	using DRAREREX.Intellect.CustomerBehavior;

	/// <summary>
	/// Only users in the CustomerBehaviorOperator role can reach reports derived from this class.
	/// </summary>
	[AllowRole(Name = "CustomerBehaviorOperator")]
	public abstract class BasicHeatMapReport : ReportBase
	{


		/// <summary>
		/// These view-data keys are the link between the property attributes below and the entries
		/// added in InitializeAdditionalViewData, so renaming one side alone breaks that editor.
		/// </summary>
		private const string AVAILABLEPERIODTYPES_VIEWDATA_KEY = "AvailablePeriodTypes";
		private const string SOURCEDESCRIPTORS_DICTIONARY_VIEWDATA_KEY = "SourceDescriptorsDictionary";
		private const string SOURCEDESCRIPTORS_PROPERTY_NAME = "SourceDescriptors";
		private const string WEEKDAYS_VIEWDATA_KEY = "WeekDays";
        protected const string STEP_VIEWDATA_KEY = "Steps";

		protected Random _rnd;
        /// <summary>
        /// Period kinds offered in the period editor; selectWeekDays treats Hour and Day specially.
        /// </summary>
        protected const DatePeriodType AVAILABLE_PERIOD_TYPES = DatePeriodType.Hour | DatePeriodType.Day | DatePeriodType.Month | DatePeriodType.TimeSpan;
        protected IEnumerable<DetectorConfig> _zoneDictionary;

        /// <summary>
        /// New reports default to a weekly period with no weekday restriction.
        /// </summary>
        protected BasicHeatMapReport()
		{
			Period = new DateTimePeriod { CurrentPeriodType = DatePeriodType.Week };
			WeekDaysFilter = WeekDaysFilter.All;

            _rnd = new Random();

            _zoneDictionary = CustomerBehaviorStorage.GetInstance().GetDetectors();
		}

		/// <summary>
		/// Restores the settings saved by GetObjectData; the detector list is reloaded from storage
		/// rather than deserialized.
		/// </summary>
		protected BasicHeatMapReport(SerializationInfo info, StreamingContext context)
		    : base(info, context)
		{
            _zoneDictionary = CustomerBehaviorStorage.GetInstance().GetDetectors();

            // Each key comes from a lambda naming the property, so writer and reader keys stay
            // equal as long as both use the same expression.
            Period = (DateTimePeriod)info.GetValue(ReflectionUtility.GetMemberName((BasicHeatMapReport x) => x.Period), typeof(DateTimePeriod));
			SourceDescriptors = (IEnumerable<string>)info.GetValue(ReflectionUtility.GetMemberName((BasicHeatMapReport r) => r.SourceDescriptors), typeof(IEnumerable<string>));
			WeekDaysFilter = (WeekDaysFilter)info.GetValue(ReflectionUtility.GetMemberName((BasicHeatMapReport r) => r.WeekDaysFilter), typeof(WeekDaysFilter));
		}

		/// <summary>
		/// Writes the three settings read back by the serialization constructor, after the base
		/// class data.
		/// </summary>
		public override void GetObjectData(SerializationInfo si, StreamingContext context)
		{
			base.GetObjectData(si, context);

			si.AddValue(ReflectionUtility.GetMemberName((BasicHeatMapReport x) => x.Period), Period);
			si.AddValue(ReflectionUtility.GetMemberName((BasicHeatMapReport r) => r.SourceDescriptors), SourceDescriptors);
			si.AddValue(ReflectionUtility.GetMemberName((BasicHeatMapReport r) => r.WeekDaysFilter), WeekDaysFilter);
		}

		[PropertyEditor(ViewDataKey = AVAILABLEPERIODTYPES_VIEWDATA_KEY)]
		[LocalizedDisplayName("Period")]
		public DateTimePeriod Period { get; set; }

		[DropDownListView(ViewDataKey = WEEKDAYS_VIEWDATA_KEY, IsRequired = true, IsEditable = false, DependOn = "Period")]
		[LocalizedDisplayName("WeekDaysFilter")]
		public WeekDaysFilter WeekDaysFilter { get; set; }


		[LocalizedDisplayName("Detectors")]
		[TreeView(SOURCEDESCRIPTORS_DICTIONARY_VIEWDATA_KEY, HowReturnData = HowReturnDataEnum.Uid)]
		public IEnumerable<string> SourceDescriptors { get; set; }


        /// <summary>
        /// Keeps the detectors whose source Uid string is among SourceDescriptors, the Uid strings
        /// returned by the tree view; ToList fixes the result so later enumerations don't repeat
        /// the filter.
        /// </summary>
        protected IEnumerable<DetectorConfig> getSelectedDetectors()
        {
            return _zoneDictionary.Where(zone => SourceDescriptors.Contains(zone.Source.Uid.ToString())).ToList();
        }

        /// <summary>
        /// Resource name is the plugin namespace plus templateKey, e.g. "Templates.Report.xml"
        /// becomes "DRAREREX.Reporting.CustomerBehaviorPlugin.Templates.Report.xml".
        /// </summary>
        public static string getTemplateContent(string templateKey)
        {
            var resource = "DRAREREX.Reporting.CustomerBehaviorPlugin." + templateKey;
            // If no resource has that name, the stream is null and the StreamReader constructor
            // throws ArgumentNullException.
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resource))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

		#region IReportPagePluginViewDataProvider Members


        /// <summary>
        /// Builds one tree node per detector, labelled "Area / Source", with that source's zones as
        /// child nodes, and pre-selects nodes whose Uid is already in SourceDescriptors; with no
        /// loaded detectors it returns an empty list.
        /// </summary>
        protected virtual IEnumerable<SelectTreeItem2> getAvailableDetectorsMap()
        {
            if (_zoneDictionary != null)
            {
                // Select is deferred, so nodes and their selected state are produced when the view
                // enumerates them.
                return _zoneDictionary.Select(d => new SelectTreeItem2
                {
                    id = d.Source.Uid.ToString(),
                    text = d.Area.Name + " / " + d.Source.Name,
                    children = d.Source.Zones != null ? d.Source.Zones.Select(z => new SelectTreeItem2
                    {
                        id = z.Uid.ToString(),
                        text = z.Name
                    }) : null,
                    state = new Dictionary<string, bool> 
                    { 
                        { "selected", SourceDescriptors != null && SourceDescriptors.Contains(d.Source.Uid.ToString()) } 
                    }
                });
            }
            return new List<SelectTreeItem2>();
        }

        protected override void InitializeAdditionalViewData(AdditionalViewData data)
		{
			base.InitializeAdditionalViewData(data);

			// The weekday list is passed as a function of the period string because the dropdown
			// depends on Period and must be rebuilt when the period changes.
			data.Add(WEEKDAYS_VIEWDATA_KEY, new Func<string, IEnumerable<SelectListItem>>(selectWeekDays));
            data.Add(SOURCEDESCRIPTORS_DICTIONARY_VIEWDATA_KEY, getAvailableDetectorsMap());
			data.Add(AVAILABLEPERIODTYPES_VIEWDATA_KEY, AVAILABLE_PERIOD_TYPES);
		}

        /// <summary>
        /// With an hourly or daily period, or a string that is not a DatePeriodType name, only the
        /// All filter is offered; for example "Month" yields All, WeekDays and Weekend, while "Day"
        /// yields All alone.
        /// </summary>
        protected IEnumerable<SelectListItem> selectWeekDays(string period)
        {
            DatePeriodType periodType;

            var weekDayFilters = new WeekDaysFilter[] { WeekDaysFilter.All, WeekDaysFilter.WeekDays, WeekDaysFilter.Weekend };
            // HasFlag is true when the parsed value's bits all lie within Hour or Day.
            if (!Enum.TryParse(period, out periodType) || (DatePeriodType.Hour | DatePeriodType.Day).HasFlag(periodType))
            {
                weekDayFilters = new WeekDaysFilter[] { WeekDaysFilter.All };
            }
            // The current WeekDaysFilter is passed along with the allowed options when building
            // the list.
            return weekDayFilters.ToSelectList(WeekDaysFilter);
        }
        	
        #endregion
	}
}
