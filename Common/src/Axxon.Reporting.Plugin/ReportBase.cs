using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Axxon.Reporting.Plugin.Attributes;
using DRAREREX.Localization;

namespace Axxon.Reporting.Plugin
{
    /// <summary>
    /// The base of every report plug-in: its settings are the public properties of the derived
    /// class (kept through ISerializable), its editor data comes from InitializeAdditionalViewData
    /// and its output from Generate.
    /// </summary>
    [Serializable]
    public abstract class ReportBase : ISerializable
    {
        /// <summary>
        /// The localization section of the report names.
        /// </summary>
        private const string REPORT_NAMES_SECTION = "ReportNames";

        protected ReportBase()
        {
        }

        protected ReportBase(SerializationInfo info, StreamingContext context)
        {
        }

        /// <summary>
        /// The localized name of the report: each part of its ReportMetadata name ("Group/Report")
        /// translated, joined by slashes; the type name when the report has no metadata.
        /// </summary>
        public string DisplayName
        {
            get
            {
                var metadata = GetType().GetCustomAttribute<ReportMetadataAttribute>(true);
                if (metadata == null)
                {
                    return GetType().Name;
                }
                return string.Join("/", metadata.Name.Split('/').Select(part => T(REPORT_NAMES_SECTION, part)));
            }
        }

        public virtual void GetObjectData(SerializationInfo si, StreamingContext context)
        {
        }

        /// <summary>
        /// The host's entry for the report editor: the view data the report fills.
        /// </summary>
        public AdditionalViewData GetAdditionalViewData()
        {
            var data = new AdditionalViewData();
            InitializeAdditionalViewData(data);
            return data;
        }

        /// <summary>
        /// The host's entry for generation: writes the report in the named format, or in the first
        /// available one when the report doesn't offer that name, and returns the format used.
        /// </summary>
        public IReportFormat GenerateReport(Stream stream, string formatName, DateTime generateDate)
        {
            var formats = GetAvailableFormats().ToList();
            var format = formats.FirstOrDefault(f => string.Equals(f.Name, formatName, StringComparison.OrdinalIgnoreCase)) ?? formats.First();
            Generate(stream, format, generateDate);
            return format;
        }

        /// <summary>
        /// Writes the report for the period relative to the generation date into the stream.
        /// </summary>
        public abstract void Generate(Stream stream, IReportFormat reportFormat, DateTime generateDate);

        protected virtual void InitializeAdditionalViewData(AdditionalViewData data)
        {
        }

        protected abstract IEnumerable<IReportFormat> GetAvailableFormats();

        /// <summary>
        /// The translation of the key in the section; the key itself when there is none.
        /// </summary>
        protected string T(string section, string key)
        {
            return SharpShooterMultiLanguage.GetInstance().GetString(section, key) ?? key;
        }

        /// <summary>
        /// The title of a generated document: the report's own name, without its group.
        /// </summary>
        protected virtual string getDocumentTitle()
        {
            return DisplayName.Split('/').Last();
        }
    }
}
