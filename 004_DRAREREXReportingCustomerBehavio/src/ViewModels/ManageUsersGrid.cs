/*
 * Grid view model carrying its data as one string.
 */
using System;
using System.Web;

namespace DRAREREX.Reporting.CustomerBehaviorPlugin.ViewModels
{
    public class ManageUsersGrid
    {
        public String Data { get; set; }
    }
}
