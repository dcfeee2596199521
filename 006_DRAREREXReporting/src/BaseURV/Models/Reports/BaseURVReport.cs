/*
 * Defines the abstract base for reports that carry a single date period, which is chosen in the
 * report editor. The constructor starts Period as a new DateTimePeriod. The serialization pair
 * stores and restores Period under its own member name. The view-data override passes the allowed
 * period kinds to the Period editor, and only Excel and PDF output are offered.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using Axxon.Reporting.Plugin;
using Axxon.Reporting.Plugin.Attributes;
using Axxon.Reporting.Plugin.Templating;
using DRAREREX.Intellect.DataTypes;
using DRAREREX.Localization;
using DRAREREX.Utility;
using System.Web;

namespace DRAREREX.Reporting.BaseURV.Models.Reports
{
    [Serializable]
    public abstract class BaseURVReport : ReportBaseWithTree
    {

        protected const string AVAILABLEPERIODTYPES_VIEWDATA_KEY = "AvailablePeriodTypes";

        #region Public properties


        [LocalizedDisplayNameAttribute("Period")]
        [PropertyEditorAttribute(ViewDataKey = AVAILABLEPERIODTYPES_VIEWDATA_KEY)]
        public virtual DateTimePeriod Period { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Инициализация типов отчетов и "нулевые" значения
        /// </summary>
        protected BaseURVReport(PluginType type, String browser = "IE")
            : base(type, browser)
        {

            // Keeps the report type and browser name passed in, and starts Period as a new
            // DateTimePeriod instance.
            sectionReport = type;
            browserName = browser;
            Period = new DateTimePeriod();
        }

        #endregion

        #region Serialization/Deserialization

        protected BaseURVReport(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // The key comes from the same member-name lambda that GetObjectData uses, so written
            // and read names always match.
            Period = (DateTimePeriod)info.GetValue(ReflectionUtility.GetMemberName(() => Period), typeof(DateTimePeriod));
        }

        public override void GetObjectData(SerializationInfo si, StreamingContext context)
        {
            base.GetObjectData(si, context);

            si.AddValue(ReflectionUtility.GetMemberName(() => Period), Period);
        }

        #endregion

        #region Overrides

        protected override void InitializeAdditionalViewData(AdditionalViewData data)
        {
            base.InitializeAdditionalViewData(data);

            // Stored under the key named in Period's PropertyEditorAttribute, so the Period editor
            // receives these allowed kinds.
            data.Add(AVAILABLEPERIODTYPES_VIEWDATA_KEY, getAvailablePeriodTypes());
        }

        /// <summary>
        /// Flags combined with bitwise OR; subclasses may override to offer a narrower set, for
        /// example only Day | Month.
        /// </summary>
        protected virtual DatePeriodType? getAvailablePeriodTypes()
        {
            return DatePeriodType.Day | DatePeriodType.Week | DatePeriodType.Month | DatePeriodType.Quarter | DatePeriodType.Year | DatePeriodType.Custom;
        }


        protected override IEnumerable<IReportFormat> GetAvailableFormats()
        {            
            // Only these two formats are returned, so no other output type is offered for these
            // reports.
            return new IReportFormat[] { ReportFormat.Xlsx, ReportFormat.Pdf };
        }
        #endregion

    }
}
