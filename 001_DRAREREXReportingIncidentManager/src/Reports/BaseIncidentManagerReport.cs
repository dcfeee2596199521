/*
 * Builds a PDF incident report for a chosen period and set of operators. The constructor, or the
 * deserialization constructor, takes the storage and loads the user list once. Generate calls
 * GetReportSource, which gets incidents from the overridable GetIncidentData. It then fills each
 * incident in place with local times, object and action names, a localized resolution, numbered
 * image entries and operator names. Finally it renders the embedded template named by
 * TEMPLATE_FILE_PATH with that data.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using Axxon.Reporting.Plugin;
using Axxon.Reporting.Plugin.Attributes;
using Axxon.Reporting.Plugin.Templating;
using DRAREREX.Intellect.CommonPluginDataSource.Contracts;
using DRAREREX.Intellect.DataTypes;
using DRAREREX.Localization;
using DRAREREX.Logging;
using DRAREREX.Reporting.IncidentManager.Models;
using DRAREREX.Reporting.SharedFunctionality;
using DRAREREX.Reporting.Utility;
using PerpetuumSoft.Reporting.Components;
using ITU = DRAREREX.Utility;
using System.Reflection;
using System.IO;
using PerpetuumSoft.Reporting.DOM;

namespace DRAREREX.Reporting.IncidentManager.Reports
{
    [Serializable]
    abstract class BaseIncidentManagerReport : ReportBase
    {
        protected const string AVAILABLEPERIODTYPES_VIEWDATA_KEY = "AvailablePeriodTypes";

        protected const string OPERATORS_VIEWDATA_KEY = "OperatorsList";

        private const string ADMIN_UNIQUE_NAME = "Admin";

        /// <summary>
        /// getTemplateContent appends this value to "DRAREREX.Reporting.IncidentManager." to form
        /// the manifest resource name, so it must match an embedded resource.
        /// </summary>
        protected virtual string TEMPLATE_FILE_PATH { get; set; }
        /// <summary>
        /// Holds person Guids as strings; getOperatorsList compares each user's Guid.ToString()
        /// against these entries to mark the user as selected.
        /// </summary>
        [TreeView("OperatorsList", IsRequired = true, HowReturnData = DRAREREX.Intellect.DataTypes.HowReturnDataEnum.IntellectPersonsTree, MethodGetDataForSheduler = "getOperatorsList")]
        [LocalizedDisplayName("Operators")]
        public IEnumerable<string> Operators { get; set; }

        [LocalizedDisplayName("Period")]
        [PropertyEditor(ViewDataKey = "AvailablePeriodTypes")]
        public DateTimePeriod Period { get; set; }

        protected IStorage _storage;
        protected SharedFunctions _functionality;
        /// <summary>
        /// Loaded once at construction, so GetReportSource resolves operator names against the user
        /// list as it was when the report object was created.
        /// </summary>
        protected IEnumerable<IPerson> _operators;

        public BaseIncidentManagerReport(IStorage storage)
        {
            _storage = storage;
            _functionality = new SharedFunctions();
            Period = new DateTimePeriod();
            _operators = _storage.GetIntellectUsers();
        }

        /// <summary>
        /// The cast needs the serializer's StreamingContext.Context to carry an IStorage; the users
        /// are then reloaded from it rather than read from the stream.
        /// </summary>
        protected BaseIncidentManagerReport(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
            _storage = (IStorage)context.Context;
            _operators = _storage.GetIntellectUsers();
            Period = (DateTimePeriod)info.GetValue(ITU.ReflectionUtility.GetMemberName(() => Period), typeof(DateTimePeriod));
            Operators = (IEnumerable<string>)info.GetValue(ITU.ReflectionUtility.GetMemberName(() => Operators), typeof(IEnumerable<string>));
            _functionality = new SharedFunctions();

            // Replaces a null Period after deserialization so that GetReportSource can always call
            // GetFrom and GetTo.
            if (Period == null)
            {
                Period = new DateTimePeriod();
            }
        }

        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo si, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(si, context);
            // The keys come from GetMemberName on the same properties, so they match the names the
            // deserialization constructor reads back.
            si.AddValue(ITU.ReflectionUtility.GetMemberName(() => Period), Period);
            si.AddValue(ITU.ReflectionUtility.GetMemberName(() => Operators), Operators);
        }

        /// <summary>
        /// Reads the id column of OBJ_INC_SERVER through the PSIMDB connection and returns the
        /// values as strings.
        /// </summary>
        protected List<string> getIncidentServerIds()
        {
            using (var db = new DRAREREX_DBContext(DBSettings.PSIMDB))
            {
                string script = "SELECT [id] from [dbo].[OBJ_INC_SERVER]";

                return db.Database.SqlQuery<string>(script).ToList();
            }
        }

        protected override void InitializeAdditionalViewData(AdditionalViewData data)
        {
            base.InitializeAdditionalViewData(data);
            data.Add(OPERATORS_VIEWDATA_KEY, getOperatorsList());
            // The period editor offers the DayHourMinute and Custom period types, combined as
            // flags.
            data.Add(AVAILABLEPERIODTYPES_VIEWDATA_KEY, DatePeriodType.DayHourMinute | DatePeriodType.Custom);
        }

        /// <summary>
        /// When Operators is null, every user comes back selected; otherwise only users whose Guid
        /// string is in Operators are selected. A user whose Id is "*" is shown under the localized
        /// "Admin" text.
        /// </summary>
        public IEnumerable<SelectTreeItem2> getOperatorsList()
        {
            return _storage.GetIntellectUsers().Select(s =>
                new SelectTreeItem2
                {
                    id = s.Guid.ToString(),
                    text = s.Id == "*" ? T("GridColumn", ADMIN_UNIQUE_NAME) : s.FullName,
                    state = new Dictionary<string, bool>() {
                        {"selected", Operators != null ? Operators.Contains(s.Guid.ToString()) : true }
                    }
                }).ToList();
        }

        /// <summary>
        /// The base version returns no incidents, so a subclass that does not override it renders
        /// the NoData section.
        /// </summary>
        protected virtual ManagerIncident[] GetIncidentData(DateTime dateFrom, DateTime dateTo)
        {
            return new ManagerIncident[0];
        }

        internal IReportSource GetReportSource(DateTime generateDate)
        {
            var dateFrom = Period.GetFrom(generateDate);
            var dateTo = Period.GetTo(generateDate);
            var incidentData = GetIncidentData(dateFrom, dateTo);

            // The counter is shared across all incidents, so picture names run on through the
            // report. For example, two images in incident A become Picture1 and Picture2, and the
            // first in incident B becomes Picture3.
            int imageNumber = 1;
            foreach (var item in incidentData)
            {
                // A new Guid for each run links the incident, its history lines and its images
                // through incident_id.
                var id = Guid.NewGuid();

                item.incident_id = id;
                // A stored time is treated as UTC and shown in local time; when it is null,
                // item.datetime keeps whatever value it already had.
                if (item.incident.datetime != null)
                    item.datetime = TimeZoneInfo.ConvertTimeFromUtc(item.incident.datetime.Value, TimeZoneInfo.Local);
                item.server_name = item.incident.slave_id;

                item.objid = item.incident.objid;
                // Looks up the object by both objid and objtype; an unmatched object gets an empty
                // name.
                var objectName = CommonObjects.GetInstance().ObjectNames.FirstOrDefault(f => f.Objid == item.incident.objid && f.Objtype == item.incident.objtype);
                item.object_name = objectName != null ? objectName.Name : "";


                var action = CommonObjects.GetInstance().Events.FirstOrDefault(f => f.ObjectType == item.incident.objtype && f.Action == item.incident.action);
                // An unknown action keeps its raw code as the display name.
                item.action_name = action != null ? action.Name : item.incident.action;

                // Only CANCELLED and PROCESSED get localized text; every other resolution is shown
                // blank.
                switch (item.incident.resolution)
                {
                    case Resolution.CANCELLED:
                        item.resolution = SharpShooterMultiLanguage.GetInstance().GetString("IncidentManagerReports", "ResolutionCancelled");
                        break;
                    case Resolution.PROCESSED:
                        item.resolution = SharpShooterMultiLanguage.GetInstance().GetString("IncidentManagerReports", "ResolutionProcessed");
                        break;
                    default:
                        item.resolution = string.Empty;
                        break;
                }


                // This counts history lines of the incident, not separate incidents.
                item.CountIncidents = item.incident_hl.Length;

                // Only lines with a non-null images array get image_list, and empty ids are
                // skipped. Each download path is the ManagerIncidentUrl app setting plus
                // "/Download/", the server_id and the image id.
                foreach (var i_h in item.incident_hl.Where(h => h.images != null).ToList())
                {
                    i_h.image_list = i_h.images.Where(i => i != "").Select(i => new ImageIncident
                    {
                        Id = i,
                        name = SharpShooterMultiLanguage.GetInstance().GetString("Instrumentation.ElemntsNameAndCategories", "Picture") + (imageNumber++),
                        incident_id = id,
                        image_path = ConfigurationManager.AppSettings["ManagerIncidentUrl"] + "/Download/" + item.server_id + '/' + i
                    }).ToArray();
                }

                // Lines without image_list contribute nothing, so CountImages equals the number of
                // entries in item.images.
                var images = item.incident_hl.Where(hl => hl.image_list != null).
                    SelectMany(h => h.image_list).ToList();
                item.CountImages = images.Count();
                item.images = images.ToArray();

                var incidents = item.incident_hl.ToList();
                incidents.ForEach(i =>
                {
                    i.incident_id = id;
                    // Matches the line's operator_guid against the user Guids. An unmatched
                    // operator gives empty name and id, and a "*" user is shown as "Admin".
                    var o = _operators.Where(p => p.Guid.ToString() == i.operator_guid).FirstOrDefault();
                    i.operator_name = o == null ? "" : o.FullName;
                    i.operator_id = o == null ? "" : o.Id == "*" ? ADMIN_UNIQUE_NAME : o.Id;
                    // Lists the line's picture names, comma-separated, for example "Picture1,
                    // Picture2".
                    i.extras = i.images == null ? "" : string.Join(", ", i.image_list.Select(img => img.name));
                    // History lines without a time of their own take the incident's time.
                    i.line_datetime = i.line_datetime.HasValue ? TimeZoneInfo.ConvertTimeFromUtc(i.line_datetime.Value, TimeZoneInfo.Local) : item.datetime;
                });
                item.incident_hl = incidents.ToArray();
            }

            Log.Info("GetReportSource ended cycle of filling data");

            // The template binds these three keys. SymbTables_1500 and ImageTable flatten the
            // history lines and images of all incidents, and NoData is true only when no incidents
            // were returned.
            var reportData = new Dictionary<string, object>
            {
                {"MainData", new { 
                    SourceData = incidentData,
                    SymbTables_1500 = incidentData.SelectMany(s => s.incident_hl).ToArray(),
                    ImageTable = incidentData.SelectMany(s => s.images).ToArray()
                } },
                {"NoData", new {
                    NoData = incidentData.Length==0,
                    NodataMessage = SharpShooterMultiLanguage.GetInstance().GetString("Shared", "Time")
                } },
                {"Parameters", new TemplateParameters(){
                    StartDate = Period.GetFrom(generateDate),
                    EndDate = Period.GetTo(generateDate)
                } }
            };

            using (var documentRenderer = new ReportDocumentRenderer())
            {
                string templateContent = getTemplateContent(TEMPLATE_FILE_PATH);
                var report = documentRenderer.RenderDocument(templateContent, reportData);
                // Slashes in the display name become hyphens; Generate then overwrites this name
                // with getDocumentTitle.
                report.Document.Name = DisplayName.Replace('/', '-');
                return report;
            }
        }

        protected string getTemplateContent(string templateKey)
        {
            var resourceName = "DRAREREX.Reporting.IncidentManager." + templateKey;
            // Reads the whole embedded template as text, using the resource name built from the
            // fixed prefix and the template key.
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        protected override IEnumerable<IReportFormat> GetAvailableFormats()
        {
            // PDF is the only format offered to the user.
            return new[] { ReportFormat.Pdf };
        }

        public override void Generate(Stream stream, IReportFormat reportFormat, DateTime generateDate)
        {
            using (var documentRenderer = new ReportDocumentRenderer())
            {
                // For Xlsx nothing is written to the stream; every other format goes through
                // rendering and export.
                if (reportFormat != ReportFormat.Xlsx)
                {
                    var reportSource = GetReportSource(generateDate);
                    var reportExporter = new ReportExporter();
                    // Replaces the name set in GetReportSource before the export passes the
                    // document and the format name to the exporter.
                    reportSource.Document.Name = getDocumentTitle();
                    reportExporter.Export(reportSource.Document, stream, reportFormat.Name);
                }
            }
        }
    }
}
