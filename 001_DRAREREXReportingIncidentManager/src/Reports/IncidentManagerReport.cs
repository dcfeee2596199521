/*
 * Builds the rows for a serializable incident report by querying a REST service whose base URL
 * comes from application settings. GetIncidentData sends one POST per incident server id from the
 * base class. Each request covers the given time range converted to UTC and the selected
 * operators, sorted by time ascending, with no column filters. Each response is logged,
 * deserialized, stamped with the server id it came from and appended to one combined list.
 * Serialization and view data go to the base class unchanged, because this report adds no
 * parameters of its own.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Axxon.Reporting.Plugin;
using Axxon.Reporting.Plugin.Attributes;
using Axxon.Reporting.Plugin.Templating;
using DRAREREX.Intellect.CommonPluginDataSource.Contracts;
using DRAREREX.Reporting.IncidentManager.Models;
using DRAREREX.Logging;
using RestSharp;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using DRAREREX.Utility;

using Event = DRAREREX.Intellect.CommonPluginDataSource.Contracts.Event;

namespace DRAREREX.Reporting.IncidentManager.Reports
{
    /// <summary>
    /// The report parameters of this report.
    /// </summary>
    [Serializable]
    [ReportMetadata(Name = REPORT_NAME, Guid = "F05772DB-A5AD-4936-BF97-16F3B447D889")]
    [AllowRole(Name = "IncidentManagerOperator")]
    class IncidentManagerReport : BaseIncidentManagerReport
    {
        /// <summary>
        /// The name of report.
        /// </summary>
        private const string REPORT_NAME = "IncidentManager/IncidentManagerReport";

        /// <summary>
        /// Gets the template file path.
        /// </summary>
        /// <value>
        /// The template file path.
        /// </value>
        protected override string TEMPLATE_FILE_PATH
        {
            get { return "Templates.managerIncidentReport.rst"; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IncidentManagerReport"/> class.
        /// </summary>
        /// <param name="storage">The storage.</param>
        public IncidentManagerReport(IStorage storage)
            : base(storage)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IncidentManagerReport"/> class.
        /// </summary>
        /// <param name="info">The information.</param>
        /// <param name="context">The context.</param>
        protected IncidentManagerReport(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
         
        }

        /// <summary>
        /// Populate a <see cref="T:System.Runtime.Serialization.SerializationInfo"/> with the data needed to serialize the target object.
        /// </summary>
        /// <param name="si">The <see cref="T:System.Runtime.Serialization.SerializationInfo"/> to populate with data.</param>
        /// <param name="context"><paramref name="context"/></param>
        public override void GetObjectData(SerializationInfo si, StreamingContext context)
        {
            // Only the base state is written, matching the serialization constructor, which reads
            // nothing extra.
            base.GetObjectData(si, context);
        }

        protected override void InitializeAdditionalViewData(AdditionalViewData data)
        {
            // No extra drop-down lists are added, since this report defines no parameters beyond
            // the base ones.
            base.InitializeAdditionalViewData(data);
        }

        protected override ManagerIncident[] GetIncidentData(DateTime dateFrom, DateTime dateTo)
        {
            // Base URL from the ManagerIncidentUrl app setting; the resource path of each request
            // is appended to it.
            var client = new RestClient(ConfigurationManager.AppSettings["ManagerIncidentUrl"]);
            // When no operators are chosen, users is sent as null rather than as an empty array.
            var users = Operators != null ? Operators.ToArray() : null;
            // The loop below makes one request for each id returned here.
            var usageSrv = getIncidentServerIds();

            List<ManagerIncident> incidents = new List<ManagerIncident>();
            foreach (var item in usageSrv)
            {
                // Both bounds are converted to UTC and written to whole seconds with a literal
                // ".0Z" suffix. Only the first page is asked for (index 0, 1000 rows), so rows
                // past the first 1000 for a server are not fetched.
                var obj = new ManagerIncidentRequest()
                {
                    incServerId = item,
                    dateFrom = dateFrom.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.0Z"),
                    dateTo = dateTo.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.0Z"),
                    FirstIndex = 0,
                    pageSize = 1000,
                    sortColumn = "time",
                    sortOrder = "ASC",
                    users = users,
                    filterData = new FilterData[0]
                };

                var request = new RestRequest("IncidentReportFullData", Method.POST);
                request.AddHeader("Accept", "application/json");
                request.AddHeader("Content-type", "application/json");
                request.RequestFormat = DataFormat.Json;
                request.AddJsonBody(obj);

                ManagerIncidentResult result = null;
                try
                {
                    // The request body is logged before sending, so a failed call can be matched
                    // to its parameters.
                    Log.Info("GetIncidentData request json: {0}", JsonConvert.SerializeObject(obj));
                    var response = client.Execute(request);

                    Log.Info("Incident Manager Report get responce!\n Response status {0}!\n response status description {1}!\n Response content {2}",
                     response.StatusCode, response.StatusDescription, response.Content);
                    // An empty body deserializes to null and malformed JSON throws into the catch;
                    // either way result stays null and this server adds no rows.
                    result = JsonConvert.DeserializeObject<ManagerIncidentResult>(response.Content);
                    Log.Info("Deserialize success");
                }
                catch (Exception e)
                {
                    // The error is logged and not rethrown, so the loop goes on to the next
                    // server.
                    Log.Error(e, "Incident manager report error!");
                }

                if (result != null)
                {
                    foreach (var res in result.rows)
                    { 
                        // Each row is tagged with its source server, because rows from all servers
                        // are merged into one list.
                        res.server_id = item;
                    }
                    incidents.AddRange(result.rows);
                }
            }
            // Rows are grouped by server in the order the ids were returned, each group sorted by
            // time, so the whole array is not sorted by time.
            return incidents.ToArray();
        }
    }
}
