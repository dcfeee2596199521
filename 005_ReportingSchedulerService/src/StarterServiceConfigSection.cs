/*
 * Reads and writes the "StarterServiceConfig" section of the application's configuration file,
 * which supplies the service's timer interval and request URL. Instance fetches the section
 * through ConfigurationManager on every read, and Save writes the exe configuration, adding an
 * empty section first if none exists.
 */
using System;
using System.Configuration;
using System.Security;


namespace Reporting.SchedulerService {
  internal class StarterServiceConfigSection : ConfigurationSection {
    private const String SectionName = "StarterServiceConfig";

    #region Public Static Properties
    public static StarterServiceConfigSection Instance {
      get {
        try {
          // Yields null when the section is not declared in the configuration file, and a
          // SecurityException also becomes null.
          return (StarterServiceConfigSection)ConfigurationManager.GetSection(SectionName);
        } catch (SecurityException) {
          return null;
        }
      }
    }
    #endregion

    #region Public Methods
    internal void Save() {
      Configuration configFile = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
      if (configFile.Sections[SectionName] == null) {
        StarterServiceConfigSection cfgSection = new StarterServiceConfigSection();
        configFile.Sections.Add(SectionName, cfgSection);
        cfgSection.SectionInformation.ForceSave = true;
      }
      configFile.Save(System.Configuration.ConfigurationSaveMode.Full);
    }
    #endregion

    #region Public Exposed Configuration Properties
    /// <summary>
    /// Assigned to the timer interval in milliseconds, so the default of 5000 means one request
    /// every five seconds.
    /// </summary>
    [ConfigurationProperty("RepeatInterval", IsRequired = true, DefaultValue = 5000)]
    public Int32 RepeatInterval {
      get { return (Int32)this["RepeatInterval"]; }
      set { this["RepeatInterval"] = value; }
    }

    [ConfigurationProperty("url", IsRequired = true, DefaultValue = "http://127.0.0.1:8080/Reports")]
    public String Url {
      get { return (String)this["url"]; }
      set { this["url"] = value; }
    }
    #endregion
  }
}
