/*
 * Loads and saves one user's profile row through ADO.NET on the PSIMDB connection string. ForUser
 * returns defaults when no row exists and remembers whether one did, so Save inserts the first
 * time and updates afterwards. Current caches the request user's profile in HttpContext.Items for
 * the rest of the request.
 */
using System.Configuration;
using System.Data.SqlClient;
using System.Web;

namespace Reporting.WebUI.ReportViewer
{
    /// <summary>
    /// A user's settings in this application (table ReportSystemProfile).
    /// </summary>
    public class ReportSystemProfile
    {
        private readonly string _userName;
        /// <summary>
        /// True once the row is known to exist; Save uses it to choose UPDATE or INSERT.
        /// </summary>
        private bool _stored;

        private ReportSystemProfile(string userName)
        {
            _userName = userName;
        }

        public string Lang { get; set; }

        public bool ShowTitlesOnVideo { get; set; }

        public string Email { get; set; }

        /// <summary>
        /// The profile of the request's user, read once per request.
        /// </summary>
        public static ReportSystemProfile Current
        {
            get
            {
                var items = HttpContext.Current.Items;
                // Keyed by the type, so every read of Current within a request returns the same
                // instance and changes made to it stay visible.
                var profile = items[typeof(ReportSystemProfile)] as ReportSystemProfile;
                if (profile == null)
                {
                    profile = ForUser(HttpContext.Current.User.Identity.Name);
                    items[typeof(ReportSystemProfile)] = profile;
                }
                return profile;
            }
        }

        public static ReportSystemProfile ForUser(string name)
        {
            var profile = new ReportSystemProfile(name);
            using (var command = createCommand("SELECT Lang, ShowTitlesOnVideo, Email FROM ReportSystemProfile WHERE UserName = @user", profile))
            using (var reader = command.ExecuteReader())
            {
                // Without a row, Lang and Email stay null and ShowTitlesOnVideo stays false.
                if (reader.Read())
                {
                    profile._stored = true;
                    profile.Lang = reader.IsDBNull(0) ? null : reader.GetString(0);
                    // A NULL column reads as false.
                    profile.ShowTitlesOnVideo = !reader.IsDBNull(1) && reader.GetBoolean(1);
                    profile.Email = reader.IsDBNull(2) ? null : reader.GetString(2);
                }
            }
            return profile;
        }

        public void Save()
        {
            var sql = _stored
                ? "UPDATE ReportSystemProfile SET Lang = @lang, ShowTitlesOnVideo = @titles, Email = @email WHERE UserName = @user"
                : "INSERT INTO ReportSystemProfile (UserName, Lang, ShowTitlesOnVideo, Email) VALUES (@user, @lang, @titles, @email)";
            using (var command = createCommand(sql, this))
            {
                command.ExecuteNonQuery();
            }
            // After the first insert, later saves update the same row.
            _stored = true;
        }

        private static SqlCommand createCommand(string sql, ReportSystemProfile profile)
        {
            // Each command owns its connection: it is opened here and disposed when the command is
            // disposed.
            var connection = new SqlConnection(ConfigurationManager.ConnectionStrings["PSIMDB"].ConnectionString);
            connection.Open();
            var command = new SqlCommand(sql, connection);
            command.Disposed += (s, e) => connection.Dispose();
            // Every command gets all four values, whether or not its SQL uses them; a null user
            // name is sent as an empty string.
            command.Parameters.AddWithValue("@user", profile._userName ?? string.Empty);
            command.Parameters.AddWithValue("@lang", (object)profile.Lang ?? System.DBNull.Value);
            command.Parameters.AddWithValue("@titles", profile.ShowTitlesOnVideo);
            command.Parameters.AddWithValue("@email", (object)profile.Email ?? System.DBNull.Value);
            return command;
        }
    }
}
