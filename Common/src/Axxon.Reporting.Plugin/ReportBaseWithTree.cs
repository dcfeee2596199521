using System;
using System.Runtime.Serialization;
using DRAREREX.Intellect.DataTypes;

namespace Axxon.Reporting.Plugin
{
    /// <summary>
    /// A report of one of the platform's sections (access, people counting, work time) that picks
    /// its data from the departments tree; it remembers its section and the browser it renders for.
    /// </summary>
    [Serializable]
    public abstract class ReportBaseWithTree : ReportBase
    {
        protected PluginType sectionReport;

        protected string browserName;

        protected ReportBaseWithTree(PluginType type, string browser)
        {
            sectionReport = type;
            browserName = browser;
        }

        protected ReportBaseWithTree(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            sectionReport = (PluginType)info.GetValue("sectionReport", typeof(PluginType));
            browserName = info.GetString("browserName");
        }

        public override void GetObjectData(SerializationInfo si, StreamingContext context)
        {
            base.GetObjectData(si, context);
            si.AddValue("sectionReport", sectionReport);
            si.AddValue("browserName", browserName);
        }
    }
}
