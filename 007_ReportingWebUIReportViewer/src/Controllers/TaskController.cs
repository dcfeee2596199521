/*
 * Serves the pages and AJAX endpoints for report-scheduling tasks: listing, creating, editing,
 * running, deleting and toggling them, and checking their output folders and email addresses. Task
 * reads go through _reportProvider.GetTasks(userName, isAdmin()). isOwnTask reuses that same list
 * to gate Execute, Edit, Delete and EditPost. The GET Create and Edit actions build an
 * EditableTask with schedule and rule dictionaries for the shared "Item" partial view. The
 * matching POST actions save a Task and answer with a JSON Success flag. CanCreate reports whether
 * at least one rule and one schedule are visible to the user, with a separate message for each
 * that is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using System.Web.Security;
using DRAREREX.DbUtility;
using Reporting.WebUI.ReportViewer.Scheduling;
using Reporting.WebUI.ReportViewer.ViewModels;
using Reporting.WebUI.ReportViewerResources;
using DRAREREX.DbUtility.Entities;
using DRAREREX.Intellect.DataTypes;
using DRAREREX.Logging;
using Reporting.WebUI.ReportViewer.Security;
using DRAREREX.Reporting.Utility;
using Reporting.WebUI.ReportViewer.Models;
using Axxon.Reporting.Plugin.Licensing;
using System.IO;

namespace Reporting.WebUI.ReportViewer.Controllers
{
    [AjaxAuthorize]
    [License(IntellectName = "WEB_REPORT")]
    public class TaskController : Controller
    {
        private IEmailSender _emailSender;
        private ITaskProvider _taskProvider;
        private IReportRepository _reportProvider;

        public TaskController(
            IEmailSender emailSender, 
            ITaskProvider taskProvider, 
            IReportRepository reportProvider)
        {
            _emailSender = Guard.ArgumentNotNull(emailSender, "emailSender");
            _taskProvider = Guard.ArgumentNotNull(taskProvider, "taskProvider");
            _reportProvider = Guard.ArgumentNotNull(reportProvider, "reportProvider");
        }

        private string userName
        {
            get
            {
                // Name of the signed-in identity; together with isAdmin() it is the filter for
                // every provider query in this controller.
                return HttpContext.User.Identity.Name;
            }
        }

        #region [Helpers]
        //Return true if user has Administrator role
        public bool isAdmin()
        {
              // Checks the current request's user through the ASP.NET role provider; the result is
              // passed to GetTasks, GetRules and GetScheduleItems.
              return Roles.IsUserInRole("Administrator");
        }

        //Return true if the task is the user's own or the user has Administrator role
        private bool isOwnTask(int id)
        {
            // Ownership is proved by the id's presence in the list this user would see, so any id
            // outside that list gives false; the whole list is loaded on every call.
            return _reportProvider.GetTasks(userName, isAdmin()).Any(i => i.TaskId == id);
        }

        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult Tasks()
        {
            var tasks = _reportProvider.GetTasks(userName, isAdmin());
            ViewData.Model = new TaskList() { Tasks = tasks.ToList() };
            return View();
        }

        [AcceptVerbs(HttpVerbs.Get)]
        public JsonResult CanCreate()
        {
            // Rules are checked before schedules, so when both are missing only the no-rules
            // message is returned.
            if (!_reportProvider.GetRules(userName, isAdmin()).Any())
            {
                return Json(new
                {
                    Success = false,
                    Message = Resources.CannotCreateTaskNoRules
                }, JsonRequestBehavior.AllowGet);
            }

            if (!_reportProvider.GetScheduleItems(userName, isAdmin()).Any())
            {
                return Json(new
                {
                    Success = false,
                    Message = Resources.CannotCreateTaskNoSchedules
                }, JsonRequestBehavior.AllowGet);
            }
            return Json(new { Success = true }, JsonRequestBehavior.AllowGet);
        }

        private EditableTask prepareTaskForCreate()
        {
            // Blank form: SelectedSchedule is -1 and no rules are selected; email addresses are
            // prefilled from the current profile's Email, and a null or whitespace value becomes
            // an empty string.
            return new EditableTask()
            {
                Schedules = getScheduleList(),
                Rules = getRuleList(),
                SelectedActive = false,
                Create = true,
                SelectedSchedule = -1,
                SelectedRules = new List<int>(),
                Folders = string.Empty,
                EmailAddresses = string.IsNullOrWhiteSpace(ReportSystemProfile.Current.Email) ? string.Empty 
                    : ReportSystemProfile.Current.Email
            };
        }

        private EditableTask prepareTaskForEdit(int id)
        {
            // SingleOrDefault gives null when the id is not in the user's list, but it throws if
            // two listed tasks share the id.
            var curTask = _reportProvider.GetTasks(userName, isAdmin()).SingleOrDefault(i => i.TaskId == id);
            if (curTask == null)
            {
                Log.Error("Can't find item in collection. It may be deleted or the id parameter is hacked.");
                // A null result makes Edit redirect to the task list.
                return null;
            }

            return new EditableTask()
            {
                Schedules = getScheduleList(),
                Rules = getRuleList(),
                SelectedActive = curTask.Active,
                Create = false,
                SelectedSchedule = curTask.ScheduleItemId,
                SelectedRules = _reportProvider.GetTaskRulesIds(curTask.TaskId),
                Folders = curTask.Folders,
                EmailAddresses = curTask.EmailAddresses
            };
        }
        #endregion [Helpers]

        #region [View a list]

        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult Create()
        {
            ViewData.Model = prepareTaskForCreate();
            return PartialView("Item");
        }

        private Dictionary<int, string> getScheduleList()
        {
            var schedules = _reportProvider.GetScheduleItems(userName, isAdmin());
            // ToDictionary throws on a duplicate ScheduleItemId; each display text is whatever
            // ScheduleItem.Helper.Create(s).ToString() renders.
            return schedules.ToDictionary(s => s.ScheduleItemId, s => ScheduleItem.Helper.Create(s).ToString());
        }

        private Dictionary<int, string> getRuleList()
        {
            var rules = _reportProvider.GetRules(userName, isAdmin());
            // Maps RuleId to rule name for the form; a duplicate RuleId throws.
            return rules.ToDictionary(r => r.RuleId, r => r.Name);
        }

        //
        // AJAX: /Task/Create
        
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult Create(Task task)
        {
            try
            {
                // Any exception from AddTask is logged at debug level and reported only as Success
                // false, with no message for the client.
                _reportProvider.AddTask(task);
                Log.Debug(string.Format("Created task {0}", task.TaskId));
                return Json(new {Success = true});
            }
            catch (Exception ex)
            {
                Log.Debug(ex, "Create task failed");
                return Json(new {Success = false});
            }
        }

        
        // AJAX: /Task/Execute
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult Execute(int id)
        {
            var task = _taskProvider.GetTask(id);
            // The task comes from _taskProvider, but ownership is checked against
            // _reportProvider's list; a missing task and one outside the list both get the same
            // not-found reply.
            if (task == null || !isOwnTask(id))
            {
                Log.Error("Requested task not found. taskId = {0}", id);
                return Json(new {Success = false, TaskId = id, Error = "Task not found"}, JsonRequestBehavior.AllowGet);
            }

            try
            {
                // Success true means only that Start returned without throwing.
                task.Start();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "The task {0} threw exception.", id);
                return Json(new {Success = false, TaskId = id, Error = "The task threw exception."}, JsonRequestBehavior.AllowGet);
            }

            return Json(new {Success = true, TaskId = id}, JsonRequestBehavior.AllowGet);
        }
        
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult Edit(int id)
        {
            ViewData.Model = prepareTaskForEdit(id);
            if (ViewData.Model == null)
            {
                return RedirectToAction("Tasks");
            }
            return PartialView("Item");
        }

        //
        // AJAX: /Task/Edit/5

        [AcceptVerbs(HttpVerbs.Post), ActionName("Edit")]
        public ActionResult EditPost(int id, Task newTask)
        {
            try
            {
                // The ownership check is inside the try block, so a provider failure during the
                // check also yields Success false.
                if (!isOwnTask(id))
                {
                    return Json(new {Success = false, TaskId = id});
                }
                // The route id replaces any TaskId posted in the body, so the update targets the
                // task whose ownership was just checked.
                newTask.TaskId = id;
                _reportProvider.UpdateTask(newTask);
                return Json(new {Success = true, TaskId = id});
            }
            catch (Exception ex)
            {
                Log.Debug(ex, string.Format("Edit failed for task {0}", id));
                return Json(new {Success = false, TaskId = id});
            }
        }

        private bool tryDelete(int id)
        {
            try
            {
                _reportProvider.DeleteTask(id);
                return true;
            }
            catch (Exception ex)
            {
                Log.Debug(ex, "Task.tryDelete exception");
                return false;
            }
        }

        //
        // AJAX: /Task/Delete/5

        [AcceptVerbs(HttpVerbs.Post)]
        public JsonResult Delete(int id)
        {
            // The && short-circuits, so tryDelete runs only for an owned task; an id the user does
            // not own and a failed delete both get the same Success false reply.
            if (isOwnTask(id) && tryDelete(id))
            {
                Log.Debug(string.Format("Deleted task {0}", id));
                return Json(new { Success = true, TaskId = id }, JsonRequestBehavior.AllowGet);
            }
            Log.Debug(string.Format("Delete task {0} failed", id));
            return Json(new { Success = false, TaskId = id }, JsonRequestBehavior.AllowGet);
        }

        //
        // AJAX: /Task/ToggleActive/5

        [AcceptVerbs(HttpVerbs.Get)]
        public JsonResult ToggleActive(int id)
        {
            try
            {
                // Single throws when the id is not in the user's list, and the catch turns that
                // into Success false.
                var curTask = _reportProvider.GetTasks(userName, isAdmin()).Single(i => i.TaskId == id);
                curTask.Active = !curTask.Active;
                if (curTask.Active)
                {
                    // Activating clears LastRunTime and sets LastActivationTime to Clock.Now;
                    // deactivating leaves both values unchanged.
                    curTask.LastRunTime = null;
                    curTask.LastActivationTime = Clock.Now;
                }
                _reportProvider.UpdateTask(curTask);
                Log.Debug(string.Format("Toggled task {0} to {1}", curTask.TaskId, curTask.Active));
                return Json(new {Success = true, TaskId = id, Active = curTask.Active}, JsonRequestBehavior.AllowGet);
            }
            catch (Exception)
            {
                Log.Debug(string.Format("Toggle task {0} failed", id));
                return Json(new {Success = false, TaskId = id}, JsonRequestBehavior.AllowGet);
            }
        }

        /// <summary>
        /// Validate that at least one folder or email exists, and folders check
        /// </summary>
        /// <param name="id">Task id</param>
        /// <returns>
        ///   - If no emails, and no folders - return false with message "One of folders or emails is required"
        ///   - If folders does not exists - return false with message "Following folders does not exists ... Do you want to continue?"
        ///   - If everything is check return true
        /// </returns>
        public JsonResult ValidateFoldersAndEmails(int id)
        {
            var curTask = _reportProvider.GetTask(id);

            if (curTask != null)
            {
                // Folders take precedence: when the folder list is non-empty after trimming, the
                // reply is ValidateFolders' answer and emails are not checked. A list made only of
                // SPLITTERS characters counts as empty.
                if (!string.IsNullOrEmpty(curTask.Folders.Trim(ScheduleTask.SPLITTERS)))
                {
                    return ValidateFolders(curTask.Folders);
                }

                if (string.IsNullOrEmpty(curTask.EmailAddresses.Trim(ScheduleTask.SPLITTERS)))
                {
                    return Json(new
                    {
                        Success = false,
                        Message = Resources.EmailsOrFoldersRequired
                    }, JsonRequestBehavior.AllowGet);
                }

                return Json(new { Success = true }, JsonRequestBehavior.AllowGet);
            }

            // An unknown id gives Success false with no Message, unlike the missing-address case.
            Log.Debug(string.Format("Validate folders for task {0} failed", id));
            return Json(new { Success = false }, JsonRequestBehavior.AllowGet);
        }

        public JsonResult ValidateFolders(string folders)
        {
            var result = true;
            var notExistsFolders = new List<string>();

            // Entries that are blank after trimming are skipped; the others are passed to
            // Directory.Exists untrimmed, on the server's file system.
            var folderArray = folders.Split(ScheduleTask.SPLITTERS);
            foreach (var folder in folderArray)
            {
                if (!string.IsNullOrEmpty(folder.Trim()) && !Directory.Exists(folder))
                {
                    notExistsFolders.Add(folder);
                    result = false;
                }
            }

            // Example: missing folders A and B give FoldersDoesNotExists, a colon, a newline, A, a
            // newline and tab, B, a newline, then DoYouWantToContinue. When every folder exists,
            // Message is empty.
            return Json(new
            {
                Success = result,
                Message = result ? "" : string.Format("{0}:\n{1}\n{2}", Resources.FoldersDoesNotExists, 
                            string.Join("\n\t", notExistsFolders.ToArray()), Resources.DoYouWantToContinue)
            }, JsonRequestBehavior.AllowGet);
        }
        #endregion
    }
}
