/*
 * Serves a per-user department tree as JSON and saves which departments a user may see. The report
 * type, set by subclasses through the constructor, decides which stored selection is read and
 * which storage is written. The department list is loaded once per controller instance, and the
 * tree is built from that snapshot. Tree node ids carry a "DEP:" prefix, which is stripped again
 * before saving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Axxon.Reporting.Plugin.Templating;
using DRAREREX.Intellect.AccessManager;
using DRAREREX.Intellect.DataTypes;
using DRAREREX.Intellect.DataTypes.TableModels;
using DRAREREX.Intellect.PeopleCounter;
using DRAREREX.Intellect.CommonPluginDataSource;
using DRAREREX.Intellect.WorkTimeManagement;
using DRAREREX.Localization;
using DRAREREX.Reporting.SharedFunctionality;

namespace DRAREREX.Reporting.URV
{
    public class BaseSettingsController : Controller
    {
        /// <summary>
        /// Snapshot taken in the constructor; getDepartmentsTree and getChildren read only this
        /// array, not the storage.
        /// </summary>
        public Department[] Departments;

        protected PluginType sectionReport = PluginType.AccessManager;//тип отчета, задавается в конструкторе в дочерних классах.

        public BaseSettingsController(PluginType type)
        {
            sectionReport = type;
            Departments = AccessManagerStorage.GetInstance().GetDepartments().ToArray();
        }

        [HttpGet]
        public ActionResult GetDepartmentsForUser(string username)
        {
            // AccessManager, PeopleCounter and SectionReport each read their own entry; any other
            // type falls through to the WorkTimeManager entry.
            var departmentsFull = sectionReport == PluginType.AccessManager? 
                PersonsAndDepartments.GetInstance().Operators[username]
                [PluginType.AccessManager].DepartmentsIds:
                sectionReport == PluginType.PeopleCounter?
                PersonsAndDepartments.GetInstance().Operators[username]
                [PluginType.PeopleCounter].DepartmentsIds:
                sectionReport == PluginType.SectionReport ?
                PersonsAndDepartments.GetInstance().Operators[username]
                [PluginType.SectionReport].DepartmentsIds:
                PersonsAndDepartments.GetInstance().Operators[username]
                [PluginType.WorkTimeManager].DepartmentsIds;

            // A null selection becomes an empty list so the Contains calls in the tree builders
            // have a list to search.
            if (departmentsFull == null)
                departmentsFull = new List<string>();

            var departments = getDepartmentsTree(departmentsFull);
            return Json(departments, JsonRequestBehavior.AllowGet);

        }

        public ActionResult SaveDepartmentsForUser(string username, string[] departments)
        {
            // These two user names are refused with a localized error, and nothing is saved for
            // them.
            if (username == "rs" || username == "anonymous")
                return Json(new {error = SharpShooterMultiLanguage.GetInstance(null).GetString("Shared", "Error:1") });
            // A null array becomes empty, so clearing every checkbox still saves an empty
            // selection.
            departments = departments ?? new string[0];
            // Each branch drops duplicates and removes "DEP:" from the ids before saving, e.g.
            // {"DEP:5","DEP:5"} becomes {"5"}.
            if (sectionReport == PluginType.AccessManager)
                AccessManagerStorage.GetInstance().SaveAMDepartmentsForUser(username, departments.Distinct().Select(s => s.Replace("DEP:", "")).ToArray());
            else
                if (sectionReport == PluginType.PeopleCounter)
                    PeopleCounterStorage.GetInstance().SavePCDepartmentsForUser(username, departments.Distinct().Select(s => s.Replace("DEP:", "")).ToArray());
                else
                    if (sectionReport == PluginType.SectionReport)
                    {
                        var commonReportsStorage =
                            new CommonReportsStorage(DBSettings.PSIMDB);
                        commonReportsStorage.SaveCommonDepartmentsForUser(username, departments.Distinct().Select(s => s.Replace("DEP:", "")).ToArray());
                    }                            
                    else
                        WorkTimeStorageNew.GetInstance().SaveWTDepartmentsForUser(username, departments.Distinct().Select(s => s.Replace("DEP:", "")).ToArray());

            // Called after every save, whichever storage was written.
            PersonsAndDepartments.GetInstance().Update();
            return Json(true);
        }

        public IEnumerable<SelectTreeItem2> getDepartmentsTree(List<string> selected)
        {
            // A value of 1 switches to the rule in which a node gets a selection state only when
            // all its direct children are selected.
            int displayType = new GeneralConfigurationManager().DepartmentTreeNumber;

            // Roots are departments whose Owner_id is null, empty or "0".
            IEnumerable<Department> rootDepartments = Departments.Where(d => (String.IsNullOrEmpty(d.Owner_id) || d.Owner_id == "0"));
           
            // The Select is lazy, so it runs when the result is enumerated during JSON
            // serialization.
            return  rootDepartments
                .Select(d =>
                {
                    Dictionary<string, bool> state = null;
                    // With children A and B and only A selected, state stays null. A node with no
                    // children always gets a state, because All is true on an empty set.
                    if (displayType == 1)
                        state = Departments.Where(ch => ch.Owner_id == d.Id).All(dep => selected.Contains(dep.Id)) ? new Dictionary<string, bool> { { "selected", selected.Contains(d.Id) } } : null;
                    else
                        state = new Dictionary<string, bool> { { "selected", selected.Contains(d.Id) } };
                    // The "DEP:" prefix here is what SaveDepartmentsForUser strips.
                    return new SelectTreeItem2
                    {
                        id = "DEP:" + d.Id,
                        text = d.Name,
                        type = "folder",
                        state = state,
                        children = getChildren(d.Id, selected, displayType)
                    };

                });


        }

        /// <summary>
        /// Recursive: each call scans the whole Departments array for direct children and applies
        /// the same state rule as the root level, then materializes the result with ToList.
        /// </summary>
        protected List<SelectTreeItem2> getChildren(string depId, List<string> selected, int displayType)
        {
            return Departments.Where(d => d.Owner_id == depId).Select(d =>
            {
                Dictionary<string, bool> state = null;
                if (displayType == 1)
                    state = Departments.Where(ch => ch.Owner_id == d.Id).All(dep => selected.Contains(dep.Id)) ? new Dictionary<string, bool> { { "selected", selected.Contains(d.Id) } } : null;
                else
                    state = new Dictionary<string, bool> { { "selected", selected.Contains(d.Id) } };
                return new SelectTreeItem2
                {
                    id = "DEP:" + d.Id,
                    text = d.Name,
                    type = "folder",
                    state = state,
                    children = getChildren(d.Id, selected, displayType)
                };
            })
            .ToList();

        }
    }
}
