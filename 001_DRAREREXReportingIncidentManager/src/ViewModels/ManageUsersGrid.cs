/*
 * Holds one string payload for a users grid view model.
 */
namespace DRAREREX.Reporting.IncidentManager.ViewModels
{
    public class ManageUsersGrid
    {
        public string Data { get; set; }
    }
}
