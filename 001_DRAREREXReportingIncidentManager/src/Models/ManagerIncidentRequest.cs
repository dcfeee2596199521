namespace DRAREREX.Reporting.IncidentManager.Models
{
    /// <summary>
    /// The body of an IncidentReportFullData request: one incident server's incidents in a UTC
    /// period, of the given operators (all when null), passing the filters, sorted and paged.
    /// </summary>
    public class ManagerIncidentRequest
    {
        public string incServerId { get; set; }

        public string dateFrom { get; set; }

        public string dateTo { get; set; }

        public int FirstIndex { get; set; }

        public int pageSize { get; set; }

        public string sortColumn { get; set; }

        public string sortOrder { get; set; }

        public string[] users { get; set; }

        public FilterData[] filterData { get; set; }
    }

    /// <summary>
    /// Keeps the incidents whose column holds one of the values.
    /// </summary>
    public class FilterData
    {
        public string filterColumn { get; set; }

        public string[] filterQuery { get; set; }
    }

    /// <summary>
    /// The answer to an IncidentReportFullData request: the page of incidents.
    /// </summary>
    public class ManagerIncidentResult
    {
        public ManagerIncident[] rows { get; set; }
    }
}
