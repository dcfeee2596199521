/*
 * Three fixed-value outcomes for an incident: none, cancelled or processed.
 */
using System.Web;

namespace DRAREREX.Reporting.IncidentManager.Models
{
    public enum Resolution
    {
        NONE = 0,
        CANCELLED = 1,
        PROCESSED = 2
    }
}
