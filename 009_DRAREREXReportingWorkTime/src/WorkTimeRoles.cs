/*
 * Holds one role name as a string constant, tagged with resource keys for a localized display name
 * and description.
 */
using Axxon.Reporting.Plugin.Attributes;

namespace DRAREREX.Reporting.WorkTime
{
    public class WorkTimeRoles
    {
        [LocalizedDisplayName("WorkTimeRoles_WorktimeOperator_DisplayName", ResourceType = typeof(Resources))]
        [LocalizedDescription("WorkTimeRoles_WorktimeOperator_Description", ResourceType = typeof(Resources))]
        public const string WorktimeOperator = "WorktimeOperator"; 
    }
}
