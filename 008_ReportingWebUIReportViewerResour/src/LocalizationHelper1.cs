/*
 * Looks up a localized string by section and name, returning the name itself when no translation
 * comes back.
 */
using DRAREREX.Localization;
using System.Web;

namespace Reporting.WebUI.ReportViewerResources
{
    public class LocalizationHelper1
    {
        public static string GetLocalizedName(string section, string name)
        {
            var result = SharpShooterMultiLanguage.GetInstance(null).GetString(section, name);
            // A null or empty lookup result both fall back to the raw name.
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }
            else
            {
                return name;
            }

        }
    }
}
