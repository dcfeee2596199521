/*
 * Reads queue-length report rows, linked cameras, source lists and time zones from the PSIM
 * database through one shared instance. Each method opens its own database context for a single
 * call and disposes it afterwards. Object-type names are spliced into table names, so they are
 * checked against a pattern first, and an empty list is returned on mismatch. The lookup methods
 * log SQL errors and return empty results, while GetData lets them propagate. The three report
 * methods all delegate to GetData with different step and threshold values.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Text.RegularExpressions;
using DRAREREX.Intellect.DataTypes;
using DRAREREX.Intellect.QueueLength.Models;

namespace DRAREREX.Intellect.QueueLength
{
    public class QLStorage
    {
        private static QLStorage _instance;

        /// <summary>
        /// Anchored at both ends, so a value like "ABC_1" passes, while any space, dot or bracket
        /// anywhere in the value rejects it.
        /// </summary>
        private static readonly Regex ObjectTypePattern = new Regex("^[A-Za-z0-9_]+$");

        private QLStorage()
        {
            
        }

        public static QLStorage GetInstance()
        {
            // Creates the instance on the first call, and every later call returns that same
            // object.
            return _instance ?? (_instance = new QLStorage());
        }

        private static bool IsValidObjectType(string sourceType)
        {
            // Null fails outright, and an empty string fails because the pattern needs at least
            // one character.
            return sourceType != null && ObjectTypePattern.IsMatch(sourceType);
        }

        public List<IntellectCamera> GetLinkedCameras(string sourceId, string sourceType)
        {
            if (!IsValidObjectType(sourceType))
                return new List<IntellectCamera>();

            using (var context = new DRAREREX_DBContext(DBSettings.PSIMDB))
            {
                try
                {
                    // The table name comes from the validated type, and the id goes in as a
                    // parameter, with null sent as DBNull. GROUP BY parent_id returns each parent
                    // once, and Ip starts empty.
                    var sourceList =
                        context.Database.SqlQuery<IntellectCamera>(
                            string.Format(@"
                    SELECT dbo.OBJ_{0}.parent_id as Id, '' as Ip
                    FROM dbo.OBJ_{0}
                    WHERE dbo.OBJ_{0}.id = @sourceId
                    GROUP BY dbo.OBJ_{0}.parent_id", sourceType),
                            new SqlParameter("sourceId", (object)sourceId ?? DBNull.Value)).ToList();
                    // Each row's Ip is filled by a separate lookup keyed on the parent id.
                    foreach (var cam in sourceList)
                        cam.Ip = Axxon.Reporting.Plugin.Helpers.IntellectCamera.GetIntellectCameraIpAddress(cam.Id, "");

                    return sourceList;
                }
                catch (System.Data.SqlClient.SqlException ex)
                {
                    DRAREREX.Logging.Log.Error(ex, "GetSourceDescriptors({0}) - failed.", sourceType);
                    return new List<IntellectCamera>();
                }
            }
        }

        public IEnumerable<SimpleTimeZone> GetSimpleTimeZones()
        {
            using (var context = new DRAREREX_DBContext(DBSettings.PSIMDB))
            {
                try
                {
                    var r = context.Database.SqlQuery<SimpleTimeZone>("select * from V_SimpleIntellectTimezones");
                    // Rows are materialized with ToArray before the context is disposed, because a
                    // lazy query would be enumerated only after disposal.
                    return r.ToArray();
                }
                catch (System.Data.SqlClient.SqlException ex)
                {
                    DRAREREX.Logging.Log.Error(ex, "GetSimpleTimeZones() - failed.");
                    return new SimpleTimeZone[0];
                }
            }
        }

        public List<Source> GetSourceDescriptors(string sourceType)
        {
            if (!IsValidObjectType(sourceType))
                return new List<Source>();

            using (var context = new DRAREREX_DBContext(DBSettings.PSIMDB))
            {
                try
                {
                    // Only the id and name columns are read from the type's table and mapped onto
                    // Source.
                    return context.Database.SqlQuery<Source>(String.Format("select id, name from OBJ_{0}", sourceType)).ToList();
                }
                catch (System.Data.SqlClient.SqlException ex)
                {
                    DRAREREX.Logging.Log.Error(ex, "GetSourceDescriptors({0}) - failed.", sourceType);
                    return new List<Source>();
                }
            }
        }

        /// <summary>
        /// Runs the report procedure, then rewrites DateEnd so that within each detector a row ends
        /// where the next one begins. SQL exceptions are not caught here.
        /// </summary>
        public List<QueueLengthData> GetData(DateTime start, DateTime end, IEnumerable<string> sources, StepType stepType, int step = 1, int threshold = 0)
        {
            using (var context = new DRAREREX_DBContext(DBSettings.PSIMDB))
            {
                const string sql = "exec wt2_get_queue_length_report @datestart, @dateEnd, @sources_list, @step, @step_type, @threshold";
                SqlParameter[] pars = 
                {
                    new SqlParameter { Value=start, DbType=System.Data.DbType.DateTime, ParameterName="datestart"},
                    new SqlParameter { Value=end, DbType=System.Data.DbType.DateTime, ParameterName="dateEnd"},
                    new SqlParameter { Value=String.Join(",", sources), DbType=System.Data.DbType.String, ParameterName="sources_list"},
                    new SqlParameter { Value=step, DbType=System.Data.DbType.Int32, ParameterName="step"},
                    new SqlParameter { Value=(int)stepType, DbType=System.Data.DbType.Int16, ParameterName="step_type"},
                    new SqlParameter { Value=threshold, DbType=System.Data.DbType.Int32, ParameterName="threshold"}
                };
                var result = context.Database.SqlQuery<QueueLengthData>(sql, pars).ToList();

                // LINQ grouping keeps the procedure's row order inside each detector, and the
                // chaining below relies on that order.
                var groupByDetector = from r in result
                                      group r by r.DetectorName;

                // ToList copies only the references, so edits to these rows show up in result.
                foreach (var group in groupByDetector.Select(gr => gr.ToList()))
                {
                    var count = group.Count;
                    // For example, rows starting at 10:00, 10:05 and 10:10 get ends of 10:05,
                    // 10:10 and 10:10.
                    for (var i = 0; i < count - 1; ++i)
                        group[i].DateEnd = group[i + 1].DateStart;
                    // The last row has no successor, so its end is set equal to its own start.
                    if (count > 0) group[count - 1].DateEnd = group[count - 1].DateStart;
                }
                
                return result;
            }
        }

        public List<QueueLengthData> GetQueueLengthReportData(DateTime dateStart, DateTime dateEnd, IEnumerable<string> sources, StepType stepType)
        {
            // The plain report uses a step of 1 and no threshold.
            return GetData(dateStart, dateEnd, sources, stepType, 1, 0);
        }

        public List<QueueLengthData> GetAverageQueueLengthReportData(DateTime dateStart, DateTime dateEnd, IEnumerable<string> sources, StepType stepType, int step)
        {
            // Uses the caller's step with the threshold fixed at 0.
            return GetData(dateStart, dateEnd, sources, stepType, step, 0);
        }

        public List<QueueLengthData> GetQueueLengthLimitOverflowReportData(DateTime dateStart, DateTime dateEnd, IEnumerable<string> sources, StepType stepType, int step, int threshold)
        {
            // Passes both the step and the threshold through unchanged.
            return GetData(dateStart, dateEnd, sources, stepType, step, threshold);
        }
    }
}
