using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Axxon.Reporting.Plugin;
using Axxon.Reporting.Plugin.Attributes;
using Axxon.Reporting.Plugin.Templating;
using DRAREREX.Intellect.CommonPluginDataSource.Contracts;
using DRAREREX.Reporting.IncidentManager.Models;
using DRAREREX.Logging;
using RestSharp;
using System.Runtime.Serialization;
using DRAREREX.Reporting.SharedFunctionality;
using Newtonsoft.Json;
using System.Configuration;
using DRAREREX.Utility;

namespace DRAREREX.Reporting.IncidentManager.Reports
{
    /// <summary>
    /// The report by action parameters of this report.
    /// </summary>
    [Serializable]
    [ReportMetadata(Name = REPORT_NAME, Guid = "5F3E2784-C0C0-41B5-85DB-C303037449AA")]
    [AllowRole(Name = "IncidentManagerOperator")]
    class IncidentManagerReportByAction : BaseIncidentManagerReport
    {
        /// <summary>
        /// The name of report.
        /// </summary>
        private const string REPORT_NAME = "IncidentManager/IncidentManagerReportByAction";

        /// <summary>
        /// The key in the ViewData dictionary to make a list with the name of intellect objects.
        /// </summary>
        private const string OBJECT_VIEWDATA_KEY = "ObjectList";

        /// <summary>
        /// The key in the ViewData dictionary to make a list with the name of objects event.
        /// </summary>
        private const string ACTION_VIEWDATA_KEY = "ActionList";

        /// <summary>
        /// Gets the template file path.
        /// </summary>
        /// <value>
        /// The template file path.
        /// </value>
        protected override string TEMPLATE_FILE_PATH
        {
            get { return "Templates.managerIncidentReport2_2.rst"; }
        }

        /// <summary>
        /// Gets or sets the name of intellect object.
        /// </summary>
        /// <value>
        /// The name of intellect objects.
        /// </value>
        [LocalizedDisplayName("Objects")]
        [DropDownListView(ViewDataKey = OBJECT_VIEWDATA_KEY, IsRequired = true, MethodGetDataForSheduler = "getObjectsList", IsSearchable = true)]
        public IEnumerable<string> Objects { get; set; }

        /// <summary>
        /// Gets or sets the name of objects eventes.
        /// </summary>
        /// <value>
        /// The name of objects eventes.
        /// </value>
        [LocalizedDisplayName("Action")]
        [DropDownListView(ViewDataKey = ACTION_VIEWDATA_KEY, IsRequired = true, DependOn = "Objects", IsMultiSelect = true, MethodGetDataForSheduler = "getActionssList", IsSearchable = true)]
        public IEnumerable<string> Actions { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="IncidentManagerReportByAction"/> class.
        /// </summary>
        /// <param name="storage">The storage.</param>
        public IncidentManagerReportByAction(IStorage storage) : base(storage)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IncidentManagerReportByAction"/> class.
        /// </summary>
        /// <param name="info">The information.</param>
        /// <param name="context">The context.</param>
        protected IncidentManagerReportByAction(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Read back under the same member names GetObjectData writes, so renaming either
            // property changes both keys together.
            Objects = (IEnumerable<string>)info.GetValue(ReflectionUtility.GetMemberName(() => Objects), typeof(IEnumerable<string>));
            Actions = (IEnumerable<string>)info.GetValue(ReflectionUtility.GetMemberName(() => Actions), typeof(IEnumerable<string>));
        }

        /// <summary>
        /// Populate a <see cref="T:System.Runtime.Serialization.SerializationInfo"/> with the data needed to serialize the target object.
        /// </summary>
        /// <param name="si">The <see cref="T:System.Runtime.Serialization.SerializationInfo"/> to populate with data.</param>
        /// <param name="context"><paramref name="context"/></param>
        public override void GetObjectData(SerializationInfo si, StreamingContext context)
        {
            base.GetObjectData(si, context);
            // Objects and Actions are stored by the property's name; the deserializing constructor
            // depends on these exact keys.
            si.AddValue(ReflectionUtility.GetMemberName(() => Objects), Objects);
            si.AddValue(ReflectionUtility.GetMemberName(() => Actions), Actions);
        }

        /// <summary>
        /// Методы заполнения для локальных списков параметров,для планнера.
        /// </summary>
        public IEnumerable<SelectListItem> getObjectsList()
        {
            // Pick list for the object type drop-down; an entry is marked selected only when its
            // Objtype is already in Objects, and a null Objects leaves every entry unselected.
            return
                CommonObjects.GetInstance()
                    .ObjectTypes
                    .Select(
                        s =>
                            new SelectListItem
                                {
                                    Value = s.Objtype,
                                    Text = s.Name,
                                    Selected = Objects != null && Objects.Contains(s.Objtype)
                                })
                    .ToList();
        }

        /// <summary>
        /// Filled by the Actions drop-down, which depends on Objects; only events whose ObjectType
        /// equals objtype are listed, so an unknown type yields an empty list.
        /// </summary>
        public IEnumerable<SelectListItem> getActionssList(string objtype)
        {
            return CommonObjects.GetInstance().Events.Where(s => s.ObjectType == objtype)
                .Select(
                        s =>
                            new SelectListItem
                                {
                                    Value = s.Action,
                                    Text = s.Name,
                                    Selected = Actions != null && Actions.Contains(s.Action)
                                }).ToList();
        }

        protected override void InitializeAdditionalViewData(AdditionalViewData data)
        {
            base.InitializeAdditionalViewData(data);
            // The object list is built right away, but the action list is handed over as a
            // delegate because it can only be filled once an object type is chosen.
            data.Add(OBJECT_VIEWDATA_KEY, getObjectsList());
            data.Add(ACTION_VIEWDATA_KEY, new Func<string, IEnumerable<SelectListItem>>(getActionssList));
        }

        protected override ManagerIncident[] GetIncidentData(DateTime dateFrom, DateTime dateTo)
        {
            // One client serves every incident server; the base address comes from the
            // ManagerIncidentUrl app setting.
            var client      = new RestClient(ConfigurationManager.AppSettings["ManagerIncidentUrl"]);
            var fltrData    = new List<FilterData>();
            // Actions is read without a null check, so this report needs at least an empty action
            // selection before it runs.
            fltrData.Add(new FilterData() { filterColumn    = "action",
                                            filterQuery     = Actions.ToArray() });
            // A null Operators is passed through as null rather than as an empty array.
            var users       = Operators != null ? Operators.ToArray() : null;
            var usageSrv    = getIncidentServerIds();

            List<ManagerIncident> incidents = new List<ManagerIncident>();
            // One request goes out per incident server, and the results are joined in server
            // order.
            foreach (var item in usageSrv)
            {
                // Both period bounds are sent in UTC with a literal fractional part and Z suffix;
                // for example, a local time of 10:30 at UTC+3 becomes "…T07:30:00.0Z". Only the
                // first page is asked for, so a server returns at most 10000 rows.
                var obj = new ManagerIncidentRequest()
                {
                    incServerId = item,
                    dateFrom    = dateFrom.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.0Z"),
                    dateTo      = dateTo.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.0Z"),
                    FirstIndex  = 0,
                    pageSize    = 10000,
                    sortColumn  = "time",
                    sortOrder   = "ASC",
                    users       = users,
                    filterData  = fltrData.ToArray()
                };
                var request     = new RestRequest("IncidentReportFullData", Method.POST);
                request.AddHeader("Accept", "application/json");
                request.AddHeader("Content-type", "application/json");
                request.RequestFormat = DataFormat.Json;
                request.AddJsonBody(obj);

                ManagerIncidentResult result = null;
                try
                {
                    Log.Info("GetIncidentData request json: {0}", JsonConvert.SerializeObject(obj));
                    // Network and parse failures are caught below, so one failing server doesn't
                    // stop the others.
                    var response = client.Execute(request);

                    Log.Info("Incident Manager Report by Action get responce!\n Response status {0}!\n response status description {1}!\n Response content {2}",
                     response.StatusCode, response.StatusDescription, response.Content);
                    // If the call fails or the content doesn't parse, result stays null and that
                    // server adds no rows.
                    result = JsonConvert.DeserializeObject<ManagerIncidentResult>(response.Content);
                    Log.Info("Deserialize success");
                }
                catch (Exception e)
                {
                    Log.Error(e, "Incident manager report by action error!");
                }

                if (result != null)
                {
                    // The server id comes from the loop, not the response, so every row can be
                    // traced to the server it was requested from.
                    foreach (var res in result.rows)
                    {
                        res.server_id = item;
                    }
                    incidents.AddRange(result.rows);
                }
            }
            return incidents.ToArray();
        }
    }
}
