using System;

namespace DRAREREX.Reporting.IncidentManager.Models
{
    /// <summary>
    /// An incident as the incident manager server sends it (incident, incident_hl), with the
    /// columns the report fills in for the template.
    /// </summary>
    public class ManagerIncident
    {
        public Incident incident { get; set; }

        public IncidentHistoryLine[] incident_hl { get; set; }

        public Guid incident_id { get; set; }

        public string server_id { get; set; }

        public DateTime? datetime { get; set; }

        public string server_name { get; set; }

        public string objid { get; set; }

        public string object_name { get; set; }

        public string action_name { get; set; }

        public string resolution { get; set; }

        public int CountIncidents { get; set; }

        public int CountImages { get; set; }

        public ImageIncident[] images { get; set; }
    }

    /// <summary>
    /// The incident itself: when (UTC), on which slave, which object raised which action, and how
    /// it was resolved.
    /// </summary>
    public class Incident
    {
        public DateTime? datetime { get; set; }

        public string slave_id { get; set; }

        public string objid { get; set; }

        public string objtype { get; set; }

        public string action { get; set; }

        public Resolution resolution { get; set; }
    }

    /// <summary>
    /// A line of an incident's history: when (UTC), which operator, the ids of the pictures taken;
    /// the other columns are filled in by the report.
    /// </summary>
    public class IncidentHistoryLine
    {
        public DateTime? line_datetime { get; set; }

        public string operator_guid { get; set; }

        public string[] images { get; set; }

        public Guid incident_id { get; set; }

        public string operator_name { get; set; }

        public string operator_id { get; set; }

        public string extras { get; set; }

        public ImageIncident[] image_list { get; set; }
    }
}
