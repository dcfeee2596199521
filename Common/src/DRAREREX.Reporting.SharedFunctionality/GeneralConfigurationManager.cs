using System.Configuration;

namespace DRAREREX.Reporting.SharedFunctionality
{
    /// <summary>
    /// The reporting system's general settings, read from the application's configuration.
    /// </summary>
    public class GeneralConfigurationManager
    {
        /// <summary>
        /// How the department tree marks the choice (app setting DepartmentTreeNumber): with 1 a department carries
        /// its mark only when all its children are chosen; otherwise (0, the default) each department carries it.
        /// </summary>
        public int DepartmentTreeNumber
        {
            get
            {
                int number;
                int.TryParse(ConfigurationManager.AppSettings["DepartmentTreeNumber"], out number);
                return number;
            }
        }
    }
}
