/*
 * Answers role questions from the roles column of the user's row, read again on every call through
 * PsimUsers.Roles. An unknown user has no roles, and every member that would change or list roles
 * throws NotSupportedException.
 */
using System;
using System.Linq;
using System.Web.Security;

namespace Reporting.Security.Psim
{
    /// <summary>
    /// The role provider of the web application: the roles of the platform's users.
    /// </summary>
    public class PsimRoleProvider : RoleProvider
    {
        public override bool IsUserInRole(string username, string roleName)
        {
            // Role names match ignoring case: with stored roles "Admin, Viewer",
            // IsUserInRole(name, "viewer") is true.
            return PsimUsers.Roles(username).Contains(roleName, StringComparer.OrdinalIgnoreCase);
        }

        public override string[] GetRolesForUser(string username)
        {
            // The names come back trimmed, with their stored case, in their stored order.
            return PsimUsers.Roles(username).ToArray();
        }

        public override string ApplicationName { get; set; }
        public override void AddUsersToRoles(string[] usernames, string[] roleNames) => throw new NotSupportedException();
        public override void CreateRole(string roleName) => throw new NotSupportedException();
        public override bool DeleteRole(string roleName, bool throwOnPopulatedRole) => throw new NotSupportedException();
        public override string[] FindUsersInRole(string roleName, string usernameToMatch) => throw new NotSupportedException();
        public override string[] GetAllRoles() => throw new NotSupportedException();
        public override string[] GetUsersInRole(string roleName) => throw new NotSupportedException();
        public override void RemoveUsersFromRoles(string[] usernames, string[] roleNames) => throw new NotSupportedException();
        public override bool RoleExists(string roleName) => throw new NotSupportedException();
    }
}
