/*
 * Tests the department tree and per-user department choices of the settings controllers, calling
 * them directly against the SqlServer collection's fixture. The constructor replaces every
 * department whose id starts with t with a small tree under the seeded root '0'. The controllers
 * prefix department ids with "DEP:" both in the tree and in saved input. Saved choices are read
 * back from PersonsAndDepartments by user name and plugin type. Each test uses its own user name
 * so its saved choice is not affected by the others.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Web.Mvc;
using Axxon.Reporting.Plugin.Templating;
using DRAREREX.Intellect.CommonPluginDataSource;
using DRAREREX.Intellect.DataTypes;
using DRAREREX.Reporting.URV;
using DRAREREX.Reporting.WorkTime.Controllers;
using Tests.Support;
using Xunit;

namespace Tests.Departments
{
    [Collection("SqlServer")]
    public class DepartmentSettingsTests
    {
        public DepartmentSettingsTests(SqlServerFixture server)
        {
            // Beside the seed: t1 holds t2 (holding t3) and t4.
            server.Execute("DELETE FROM OBJ_DEPARTMENT WHERE id LIKE 't%'");
            // owner_id '0' hangs t1 under the seeded root. The preceding DELETE lets the insert
            // run again for every test without clashing with rows left by an earlier one.
            server.Execute("INSERT INTO OBJ_DEPARTMENT (id, name, owner_id) VALUES ('t1', 'Plant', '0'), ('t2', 'Shop', 't1'), ('t3', 'Line', 't2'), ('t4', 'Store', 't1')");
        }

        private static SelectTreeItem2 Tree(string username)
        {
            // Calls the action with no HTTP involved. The result is a list of root nodes, from
            // which only the test department t1 is taken; Single fails if it is missing or
            // repeated.
            var result = (JsonResult)new WorkTimeSettingsController().GetDepartmentsForUser(username);
            return ((IEnumerable<SelectTreeItem2>)result.Data).Single(d => d.id == "DEP:t1");
        }

        /// <summary>Sets the app setting DepartmentTreeNumber of this process (Mono's configuration), null removes it.</summary>
        private static void SetTreeNumber(string value)
        {
            // Reaches the private static configSystem field and its non-public Configuration
            // property, so it depends on those members existing under those names.
            var system = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            var settings = ((Configuration)system.GetType().GetProperty("Configuration", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(system)).AppSettings.Settings;
            // Removing first makes a second call replace the key instead of adding it twice; a
            // null value just leaves it removed.
            settings.Remove("DepartmentTreeNumber");
            if (value != null)
                settings.Add("DepartmentTreeNumber", value);
        }

        /// <summary>
        /// A node whose state is null reads as null, which the tests keep apart from an explicit
        /// false.
        /// </summary>
        private static bool? Selected(SelectTreeItem2 node) => node.state?["selected"];

        [Fact]
        public void TreeMarksChosenDepartmentsAndAParentOnlyWhenAllItsChildrenAreChosen()
        {
            // The chosen departments are t3 (the only child of t2), t4, and t1 itself. With
            // DepartmentTreeNumber set to 1, the expectations below are: t1 has no selected value,
            // t2 is false, and t3 and t4 are true.
            new WorkTimeSettingsController().SaveDepartmentsForUser("tree", new[] { "DEP:t3", "DEP:t4", "DEP:t1" });

            SetTreeNumber("1");
            try
            {
                var root = Tree("tree");
                var shop = root.children.First();
                // The children of t1 are expected in this order: t2 first, then t4.
                Assert.Equal(new[] { "DEP:t2", "DEP:t4" }, root.children.Select(c => c.id));
                Assert.Equal("Shop", shop.text);
                Assert.Null(Selected(root));
                Assert.False(Selected(shop));
                Assert.True(Selected(shop.children.Single()));
                Assert.True(Selected(root.children.Last()));
            }
            finally
            {
                // The setting is reset in finally so it cannot leak into later tests in the same
                // process.
                SetTreeNumber(null);
            }
        }

        [Fact]
        public void UserWithoutChoiceGetsEachDepartmentUnselectedByDefault()
        {
            // "nobody" has no saved choice. Without DepartmentTreeNumber, every node checked
            // carries selected=false rather than no state.
            var root = Tree("nobody");

            Assert.False(Selected(root));
            Assert.False(Selected(root.children.Last()));
            Assert.False(Selected(root.children.First().children.Single()));
        }

        [Fact]
        public void SaveStoresTheChoiceForTheControllersTypeOnly()
        {
            // The duplicate "DEP:t2" is stored once, and the ids are stored without the prefix.
            // OrderBy is used because the stored order is not part of the expectation.
            var result = new WorkTimeSettingsController().SaveDepartmentsForUser("saver", new[] { "DEP:t2", "DEP:t2", "DEP:t4" });

            Assert.Equal(true, ((JsonResult)result).Data);
            var saved = PersonsAndDepartments.GetInstance().Operators["saver"];
            Assert.Equal(new[] { "t2", "t4" }, saved[PluginType.WorkTimeManager].DepartmentsIds.OrderBy(id => id));
        }

        [Fact]
        public void EachPluginTypeSavesToItsOwnStorage()
        {
            var types = new[] { PluginType.AccessManager, PluginType.PeopleCounter, PluginType.SectionReport, PluginType.WorkTimeManager };
            foreach (var type in types)
            {
                // The plugin type given to the constructor picks the storage slot. The id "DEP:"
                // plus the type name makes each slot's value unique, so a controller writing into
                // another type's slot would fail the check below.
                new BaseSettingsController(type).SaveDepartmentsForUser("types", new[] { "DEP:" + type });
            }

            var saved = PersonsAndDepartments.GetInstance().Operators["types"];
            Assert.All(types, type => Assert.Equal(new[] { type.ToString() }, saved[type].DepartmentsIds));
        }

        [Fact]
        public void AnEmptyOrMissingListClearsThePreviousChoice()
        {
            var controller = new WorkTimeSettingsController();
            // Both an empty array and null are tried. t3 is saved before each one, so each must
            // actively clear a stored choice.
            foreach (var none in new[] { new string[0], null })
            {
                controller.SaveDepartmentsForUser("clearer", new[] { "DEP:t3" });

                Assert.Equal(true, ((JsonResult)controller.SaveDepartmentsForUser("clearer", none)).Data);
                // Clearing leaves DepartmentsIds null, not an empty list.
                Assert.Null(PersonsAndDepartments.GetInstance().Operators["clearer"][PluginType.WorkTimeManager].DepartmentsIds);
            }
        }

        [Fact]
        public void ServiceUsersGetTheLocalizedError()
        {
            // The UI culture is fixed so the localized error is the English text compared below.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
            foreach (var username in new[] { "rs", "anonymous" })
            {
                // For "rs" and "anonymous" the save is refused with an object holding an error
                // property, read through reflection. The entry for that user exists afterwards but
                // keeps no departments.
                var data = ((JsonResult)new WorkTimeSettingsController().SaveDepartmentsForUser(username, new[] { "DEP:t3" })).Data;

                Assert.Equal("This user can't have settings.", data.GetType().GetProperty("error").GetValue(data));
                Assert.Null(PersonsAndDepartments.GetInstance().Operators[username][PluginType.WorkTimeManager].DepartmentsIds);
            }
        }
    }
}
