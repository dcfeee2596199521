using System;

namespace DRAREREX.Reporting.IncidentManager.Models
{
    /// <summary>
    /// A picture of an incident: its id on the server, its name in the report and where to download it.
    /// </summary>
    public class ImageIncident
    {
        public string Id { get; set; }

        public string name { get; set; }

        public Guid incident_id { get; set; }

        public string image_path { get; set; }
    }
}
