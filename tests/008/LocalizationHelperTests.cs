/*
 * Checks that LocalizationHelper1.GetLocalizedName picks the translation for the current UI
 * culture, falls back to the default-language text under the invariant culture, and returns the
 * key itself when no entry exists.
 */
using System.Globalization;
using System.Threading;
using Reporting.WebUI.ReportViewerResources;
using Xunit;

namespace Tests.ReportViewerResources
{
    public class LocalizationHelperTests
    {
        [Fact]
        public void GivesTheTranslationForTheUICultureOrTheDefaultLanguageOrTheKey()
        {
            // Saves the thread's UI culture so the finally block can restore it and later tests on
            // this thread are unaffected.
            var before = Thread.CurrentThread.CurrentUICulture;
            try
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("ru-RU");
                Assert.Equal("Отменено", LocalizationHelper1.GetLocalizedName("IncidentManagerReports", "ResolutionCancelled"));
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
                Assert.Equal("Cancelled", LocalizationHelper1.GetLocalizedName("IncidentManagerReports", "ResolutionCancelled"));
                // An unknown key comes back unchanged, not as null or an exception.
                Assert.Equal("NoSuchKey", LocalizationHelper1.GetLocalizedName("IncidentManagerReports", "NoSuchKey"));
                Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
                Assert.Equal("Cancelled", LocalizationHelper1.GetLocalizedName("IncidentManagerReports", "ResolutionCancelled"));
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = before;
            }
        }
    }
}
