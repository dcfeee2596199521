/*
 * Loads customer-behaviour detector settings and per-detector heat maps from the PSIMDB database
 * with raw SQL and no caching. Every call runs fresh queries through query, which returns rows as
 * object arrays indexed by the column order of each SELECT. The class keeps no state, so no call
 * depends on an earlier one.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using DRAREREX.Intellect.CustomerBehavior.Models;
using DRAREREX.Intellect.DataTypes;

namespace DRAREREX.Intellect.CustomerBehavior
{
    /// <summary>
    /// Reads the customer-behaviour detectors and their heat maps from the platform's database.
    /// </summary>
    public class CustomerBehaviorStorage
    {
        private static readonly CustomerBehaviorStorage _instance = new CustomerBehaviorStorage();

        public static CustomerBehaviorStorage GetInstance()
        {
            return _instance;
        }

        /// <summary>
        /// The detectors with their source, area and zones; a zone's points are stored as
        /// "x,y;x,y;..." in fractions of the image size.
        /// </summary>
        public IEnumerable<DetectorConfig> GetDetectors()
        {
            // All zones are read in one query and matched to their detector in memory. A zone
            // whose detector_uid matches no detector is dropped, and each detector's zones keep
            // this query's name order.
            var zones = query("SELECT [uid], [detector_uid], [name], [points] FROM [dbo].[CB_ZONE] ORDER BY [name]");
            return query("SELECT [uid], [name], [area] FROM [dbo].[CB_DETECTOR] ORDER BY [area], [name]")
                .Select(d => new DetectorConfig
                {
                    Source = new DetectorSource
                    {
                        Uid = (Guid)d[0],
                        Name = (string)d[1],
                        Zones = zones.Where(z => (Guid)z[1] == (Guid)d[0]).Select(z => new DetectorZone
                        {
                            Uid = (Guid)z[0],
                            Name = (string)z[2],
                            Points = ((string)z[3]).Split(';').Select(p => p.Split(',')).Select(p => new Point2
                            {
                                X = float.Parse(p[0], CultureInfo.InvariantCulture),
                                Y = float.Parse(p[1], CultureInfo.InvariantCulture)
                            }).ToArray()
                        }).ToArray()
                    },
                    Area = new DetectorArea { Name = (string)d[2] }
                }).ToList();
        }

        /// <summary>
        /// The detector's heat map from dateFrom to dateTo (exclusive): each cell is the average of
        /// the stored frames whose day passes the filter; Values is empty when no frame does, Width
        /// and Height are the detector's grid either way.
        /// </summary>
        public HeatMap GetHeatMap(Guid detectorUid, DateTime dateFrom, DateTime dateTo, WeekDaysFilter filter)
        {
            var size = query("SELECT [width], [height] FROM [dbo].[CB_DETECTOR] WHERE [uid] = @uid", new SqlParameter("uid", detectorUid)).Single();
            // The day filter runs in memory on the stored time: All keeps every row, Weekend keeps
            // Saturday and Sunday, and any other value keeps Monday to Friday.
            var cells = query("SELECT [time], [x], [y], [value] FROM [dbo].[CB_HEATMAP] WHERE [detector_uid] = @uid AND [time] >= @dateFrom AND [time] < @dateTo",
                    new SqlParameter("uid", detectorUid), new SqlParameter("dateFrom", dateFrom), new SqlParameter("dateTo", dateTo))
                .Where(c => filter == WeekDaysFilter.All || (filter == WeekDaysFilter.Weekend) == new[] { DayOfWeek.Saturday, DayOfWeek.Sunday }.Contains(((DateTime)c[0]).DayOfWeek))
                .ToList();
            // A frame is one distinct time value; Distinct compares the boxed DateTime values by
            // value, so the rows of one frame count once.
            var frames = cells.Select(c => c[0]).Distinct().Count();
            var sums = new int[frames == 0 ? 0 : (int)size[0] * (int)size[1]];
            // Cells are stored row by row: on a grid 4 wide, the cell x = 2, y = 1 adds into index
            // 2 + 1 * 4 = 6.
            cells.ForEach(c => sums[(int)c[1] + (int)c[2] * (int)size[0]] += (int)c[3]);
            // Dividing by the frame count makes a cell missing from a frame count as zero: values
            // 10 and 30 in two of three frames average to 40 / 3 = 13.
            return new HeatMap { Values = sums.Select(s => (byte)(s / frames)).ToArray(), Width = (int)size[0], Height = (int)size[1] };
        }

        /// <summary>
        /// Each call opens its own context and connection and copies every row into a list before
        /// disposing them, so the result stays usable after the connection closes.
        /// </summary>
        private static List<object[]> query(string sql, params SqlParameter[] parameters)
        {
            using (var context = new DRAREREX_DBContext(DBSettings.PSIMDB))
            {
                var connection = context.Database.Connection;
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    command.Parameters.AddRange(parameters);
                    using (var reader = command.ExecuteReader())
                    {
                        var rows = new List<object[]>();
                        while (reader.Read())
                        {
                            var row = new object[reader.FieldCount];
                            reader.GetValues(row);
                            rows.Add(row);
                        }
                        return rows;
                    }
                }
            }
        }
    }
}
