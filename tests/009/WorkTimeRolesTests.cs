/*
 * Checks that the WorktimeOperator field of WorkTimeRoles takes its DisplayName and Description
 * attribute texts from the Resources class, and that the display-name resource reads "Work time
 * operator".
 */
using System.ComponentModel;
using System.Reflection;
using DRAREREX.Reporting.WorkTime;
using Xunit;

namespace Tests.WorkTime
{
    public class WorkTimeRolesTests
    {
        [Fact]
        public void WorktimeOperatorTextsComeFromResources()
        {
            var field = typeof(WorkTimeRoles).GetField(nameof(WorkTimeRoles.WorktimeOperator));

            Assert.Equal(Resources.WorkTimeRoles_WorktimeOperator_DisplayName, field.GetCustomAttribute<DisplayNameAttribute>().DisplayName);
            Assert.Equal(Resources.WorkTimeRoles_WorktimeOperator_Description, field.GetCustomAttribute<DescriptionAttribute>().Description);
            Assert.Equal("Work time operator", Resources.WorkTimeRoles_WorktimeOperator_DisplayName);
        }
    }
}
