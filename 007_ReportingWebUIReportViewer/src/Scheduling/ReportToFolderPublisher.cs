/*
 * Copies every report file into every target folder under its own file name.
 */
using System.IO;

namespace Reporting.WebUI.ReportViewer.Scheduling
{
    /// <summary>
    /// Copies the reports into the folders.
    /// </summary>
    public class ReportToFolderPublisher : IReportToFolderPublisher
    {
        public void Publish(string[] reportFiles, string[] targetFolders)
        {
            foreach (var folder in targetFolders)
            {
                foreach (var file in reportFiles)
                {
                    // Overwrites an existing file of that name; a missing folder throws and stops
                    // the remaining copies.
                    File.Copy(file, Path.Combine(folder, Path.GetFileName(file)), true);
                }
            }
        }
    }
}
