using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace DRAREREX.Localization
{
    /// <summary>
    /// The application's translations: section/key pairs in each offered language, read from the
    /// Localization.xml shipped inside this assembly.
    /// </summary>
    public class SharpShooterMultiLanguage
    {
        private const string ResourceName = "DRAREREX.Localization.Localization.xml";

        private static readonly Lazy<XElement> _data = new Lazy<XElement>(Load);

        private readonly CultureInfo _culture;

        private SharpShooterMultiLanguage(CultureInfo culture)
        {
            _culture = culture;
        }

        /// <summary>
        /// The translations for the current UI culture of the calling thread.
        /// </summary>
        public static SharpShooterMultiLanguage GetInstance()
        {
            return GetInstance(null);
        }

        /// <summary>
        /// The translations for the given culture; null means the current UI culture of the calling thread.
        /// </summary>
        public static SharpShooterMultiLanguage GetInstance(CultureInfo culture)
        {
            return new SharpShooterMultiLanguage(culture);
        }

        /// <summary>
        /// The languages the localization data offers, as culture names.
        /// </summary>
        public static IEnumerable<string> Languages
        {
            get { return ((string)_data.Value.Attribute("languages")).Split(','); }
        }

        /// <summary>
        /// The translation of the key in the section, in the culture's language or its parent
        /// language, else in the default language (the first offered); null when the key isn't there.
        /// </summary>
        public string GetString(string section, string key)
        {
            var culture = _culture ?? CultureInfo.CurrentUICulture;
            var entry = _data.Value.Elements("Section")
                .Where(s => (string)s.Attribute("name") == section)
                .Elements("String")
                .FirstOrDefault(s => (string)s.Attribute("key") == key);
            if (entry == null)
            {
                return null;
            }
            var text = entry.Attributes().FirstOrDefault(a => a.Name.LocalName == culture.Name)
                ?? entry.Attributes().FirstOrDefault(a => a.Name.LocalName == culture.TwoLetterISOLanguageName)
                ?? entry.Attribute(Languages.First());
            return (string)text;
        }

        private static XElement Load()
        {
            using (var stream = typeof(SharpShooterMultiLanguage).Assembly.GetManifestResourceStream(ResourceName))
            {
                return XElement.Load(stream);
            }
        }
    }
}
