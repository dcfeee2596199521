/*
 * Every method opens its own connection from the PSIMDB connection string and disposes it before
 * returning. Find is the one read and Roles builds on it, so each role question costs one query.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Reporting.Security.Psim
{
    /// <summary>
    /// The platform's users (table OBJ_USER of the PSIMDB database): name, password hash (MD5 of
    /// the UTF-8 password, lower-case hex) and roles (comma-separated).
    /// </summary>
    internal static class PsimUsers
    {
        public static string Hash(string password)
        {
            using (var md5 = MD5.Create())
            {
                // Each of the 16 hash bytes becomes two digits, 32 characters in all; a null
                // password hashes the same as an empty one.
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(password ?? string.Empty)).Select(b => b.ToString("x2")));
            }
        }

        /// <summary>
        /// The user's password hash and roles; null when there is no such user.
        /// </summary>
        public static string[] Find(string name)
        {
            using (var connection = open())
            using (var command = new SqlCommand("SELECT password_hash, roles FROM OBJ_USER WHERE name = @name", connection))
            {
                // A null name is searched as the empty string.
                command.Parameters.AddWithValue("@name", name ?? string.Empty);
                using (var reader = command.ExecuteReader())
                {
                    // Only the first matching row is read. A NULL hash or roles column becomes the
                    // empty string, so callers can index [0] and [1] without null checks.
                    return reader.Read() ? new[] { reader.IsDBNull(0) ? string.Empty : reader.GetString(0), reader.IsDBNull(1) ? string.Empty : reader.GetString(1) } : null;
                }
            }
        }

        public static IEnumerable<string> Roles(string name)
        {
            var user = Find(name);
            // Stored roles "Admin, ,Viewer" give Admin and Viewer; an empty or blank roles column
            // gives none.
            return user == null ? new string[0] : user[1].Split(',').Select(r => r.Trim()).Where(r => r.Length > 0);
        }

        public static void SetHash(string name, string hash)
        {
            using (var connection = open())
            using (var command = new SqlCommand("UPDATE OBJ_USER SET password_hash = @hash WHERE name = @name", connection))
            {
                command.Parameters.AddWithValue("@hash", hash);
                command.Parameters.AddWithValue("@name", name);
                command.ExecuteNonQuery();
            }
        }

        private static SqlConnection open()
        {
            var connection = new SqlConnection(ConfigurationManager.ConnectionStrings["PSIMDB"].ConnectionString);
            connection.Open();
            return connection;
        }
    }
}
