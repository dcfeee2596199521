/*
 * Checks logins against the users table through PsimUsers: a password is hashed the same way the
 * stored hashes are and compared as text. A password change first proves the old password and then
 * overwrites the stored hash. Nothing is cached, so each call reads the database again. Every
 * member that creates, deletes, lists, resets or finds users by email throws
 * NotSupportedException.
 */
using System;
using System.Web.Security;

namespace Reporting.Security.Psim
{
    /// <summary>
    /// The membership provider of the web application: the platform's users and their password hashes.
    /// </summary>
    public class PsimMembershipProvider : MembershipProvider, IPsimMembershipProvider
    {
        public override bool ValidateUser(string username, string password)
        {
            // PsimUsers.Hash hashes a null password as the empty string, so a null password
            // matches only a user whose stored hash is that of an empty password.
            return ValidateUserByPasswordHash(username, PsimUsers.Hash(password));
        }

        public bool ValidateUserByPasswordHash(string name, string passwordHash)
        {
            var user = PsimUsers.Find(name);
            // An unknown name gives false; ignoring case lets a hash stored in upper-case hex
            // match the lower-case hex that Hash produces.
            return user != null && string.Equals(user[0], passwordHash, StringComparison.OrdinalIgnoreCase);
        }

        public override MembershipUser GetUser(string username, bool userIsOnline)
        {
            // The provider key is the user name itself. The user is always approved and never
            // locked, has no email, question or comment, and every date is DateTime.MinValue.
            return PsimUsers.Find(username) == null ? null
                : new MembershipUser(Name, username, username, null, null, null, true, false, DateTime.MinValue, DateTime.MinValue, DateTime.MinValue, DateTime.MinValue, DateTime.MinValue);
        }

        public override bool ChangePassword(string username, string oldPassword, string newPassword)
        {
            if (!ValidateUser(username, oldPassword))
            {
                return false;
            }
            // This line is reached only after ValidateUser found the user with the old password,
            // so the update targets an existing name.
            PsimUsers.SetHash(username, PsimUsers.Hash(newPassword));
            return true;
        }

        public override string ApplicationName { get; set; }
        public override bool EnablePasswordReset => false;
        public override bool EnablePasswordRetrieval => false;
        public override int MaxInvalidPasswordAttempts => 0;
        public override int MinRequiredNonAlphanumericCharacters => 0;
        public override int MinRequiredPasswordLength => 6;
        public override int PasswordAttemptWindow => 0;
        public override MembershipPasswordFormat PasswordFormat => MembershipPasswordFormat.Hashed;
        public override string PasswordStrengthRegularExpression => string.Empty;
        public override bool RequiresQuestionAndAnswer => false;
        public override bool RequiresUniqueEmail => false;
        public override bool ChangePasswordQuestionAndAnswer(string username, string password, string newPasswordQuestion, string newPasswordAnswer) => throw new NotSupportedException();
        public override MembershipUser CreateUser(string username, string password, string email, string passwordQuestion, string passwordAnswer, bool isApproved, object providerUserKey, out MembershipCreateStatus status) => throw new NotSupportedException();
        public override bool DeleteUser(string username, bool deleteAllRelatedData) => throw new NotSupportedException();
        public override MembershipUserCollection FindUsersByEmail(string emailToMatch, int pageIndex, int pageSize, out int totalRecords) => throw new NotSupportedException();
        public override MembershipUserCollection FindUsersByName(string usernameToMatch, int pageIndex, int pageSize, out int totalRecords) => throw new NotSupportedException();
        public override MembershipUserCollection GetAllUsers(int pageIndex, int pageSize, out int totalRecords) => throw new NotSupportedException();
        public override int GetNumberOfUsersOnline() => throw new NotSupportedException();
        public override string GetPassword(string username, string answer) => throw new NotSupportedException();
        /// <summary>
        /// A key that is not a string becomes null, which PsimUsers.Find looks up as the empty
        /// name.
        /// </summary>
        public override MembershipUser GetUser(object providerUserKey, bool userIsOnline) => GetUser(providerUserKey as string, userIsOnline);
        public override string GetUserNameByEmail(string email) => throw new NotSupportedException();
        public override string ResetPassword(string username, string answer) => throw new NotSupportedException();
        public override bool UnlockUser(string userName) => throw new NotSupportedException();
        public override void UpdateUser(MembershipUser user) => throw new NotSupportedException();
    }
}
