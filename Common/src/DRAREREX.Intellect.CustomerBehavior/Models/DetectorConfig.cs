using System;

namespace DRAREREX.Intellect.CustomerBehavior.Models
{
    /// <summary>
    /// A customer-behaviour detector: its camera source with the zones drawn on it, and the area
    /// the source belongs to.
    /// </summary>
    public class DetectorConfig
    {
        public DetectorSource Source { get; set; }

        public DetectorArea Area { get; set; }
    }

    public class DetectorSource
    {
        public Guid Uid { get; set; }

        public string Name { get; set; }

        public DetectorZone[] Zones { get; set; }
    }

    public class DetectorZone
    {
        public Guid Uid { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// The polygon of the zone, in fractions of the image size.
        /// </summary>
        public Point2[] Points { get; set; }
    }

    public class DetectorArea
    {
        public string Name { get; set; }
    }
}
