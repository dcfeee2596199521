/*
 * Reads and writes the mail server settings as appSettings entries of a separate configuration
 * file under App_Data. The file is opened once per instance, so a new instance sees settings saved
 * since. The property setters only change the in-memory configuration until Save writes it.
 */
using System;
using System.Configuration;
using System.IO;

namespace Reporting.WebUI.ReportViewer.Code
{
    /// <summary>
    /// The mail server settings: the application's configuration file App_Data/Mail.config, which
    /// the application may write without restarting.
    /// </summary>
    public class MailConfigurationManager
    {
        private readonly Configuration _configuration = ConfigurationManager.OpenMappedExeConfiguration(
            new ExeConfigurationFileMap { ExeConfigFilename = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data", "Mail.config") },
            ConfigurationUserLevel.None);

        public string Email { get { return get("Email"); } set { set("Email", value); } }

        public string Host { get { return get("Host"); } set { set("Host", value); } }

        /// <summary>
        /// A missing or non-numeric value, such as an empty string, gives the SMTP default 25.
        /// </summary>
        public int Port { get { return int.TryParse(get("Port"), out var port) ? port : 25; } set { set("Port", value.ToString()); } }

        public string UserName { get { return get("UserName"); } set { set("UserName", value); } }

        public string UserPassword { get { return get("UserPassword"); } set { set("UserPassword", value); } }

        /// <summary>
        /// Compared exactly with "True", the text the setter writes; any other text, including a
        /// missing key, reads as false.
        /// </summary>
        public bool EnableSSL { get { return get("EnableSSL") == bool.TrueString; } set { set("EnableSSL", value.ToString()); } }

        public bool AddMailBody { get { return get("AddMailBody") == bool.TrueString; } set { set("AddMailBody", value.ToString()); } }

        /// <summary>
        /// Writes the settings; a ConfigurationErrorsException when the file can't be written.
        /// </summary>
        public void Save()
        {
            try
            {
                // App_Data may not exist yet; the file is created on the first save.
                Directory.CreateDirectory(Path.GetDirectoryName(_configuration.FilePath));
                _configuration.Save(ConfigurationSaveMode.Modified);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                throw new ConfigurationErrorsException(e.Message, e);
            }
        }

        private string get(string key)
        {
            var setting = _configuration.AppSettings.Settings[key];
            return setting == null ? null : setting.Value;
        }

        private void set(string key, string value)
        {
            // Removing first leaves the key with only the new value. Null is stored as an empty
            // string, so get then returns an empty string rather than null.
            _configuration.AppSettings.Settings.Remove(key);
            _configuration.AppSettings.Settings.Add(key, value ?? string.Empty);
        }
    }
}
