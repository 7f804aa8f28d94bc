/*
 * Loads alias-to-value pairs from testMap.xml in the current working directory and serves them
 * through one lazily created ConfigurationManager, reached via Test.M. Each <map> element stores
 * its text under its alias attribute. Its lowercased by attribute goes into a separate static
 * collection. FirstWindowHandle is process-wide state that the WebDriver window extensions fill in
 * on first use and switch back to later.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Reflection;
using System.Xml;

namespace CharityScraper
{
    public class Test
    {
        private static ConfigurationManager StaticIndexer;
        private static string _firstWindowHandle = null;

        public static string FirstWindowHandle
        {
            get { return _firstWindowHandle; }
            set { _firstWindowHandle = value; }
        }

        public static ConfigurationManager M
        {
            // Created on first access and reused afterwards, so every caller shares one instance
            // and one set of loaded values.
            get { return StaticIndexer ?? (StaticIndexer = new ConfigurationManager()); }
        }

        public sealed class ConfigurationManager
        {
            private const string PATH_TO_CONFIG = "testMap.xml";
            private const string ATT_KEY = "alias";
            private const string ATT_BY = "by";

            private static NameValueCollection _byTypes;
            private static NameValueCollection _appSettings;

            public string this[string key]
            {
                get
                {
                    // A missing key yields an empty string rather than null, and lookups ignore
                    // case because the default NameValueCollection comparer is used.
                    if (AppSettings[key] == null)
                        return "";
                    return AppSettings[key];
                }
            }

            public static NameValueCollection AppSettings
            {
                get
                {
                    if (_appSettings == null)
                    {
                        _appSettings = GetAppSettingsConfig();
                    }
                    return _appSettings;
                }
            }

            private static Stream GetConfigFileStream()
            {
                try
                {
                    // The relative path resolves against the process working directory, which need
                    // not be the assembly directory quoted in the error message.
                    return File.Open(PATH_TO_CONFIG, FileMode.Open);
                }
                catch
                {
                    throw new ArgumentException("programmas vai dll direktorijā \"" + Path.GetDirectoryName(Assembly.GetExecutingAssembly().CodeBase) + "\" obligāti jābūt failam " + PATH_TO_CONFIG);
                }
            }

            private static NameValueCollection GetAppSettingsConfig()
            {
                NameValueCollection settings;
                Stream stream = GetConfigFileStream();
                if (stream == null)
                {
                    settings = new NameValueCollection();
                }
                else
                {
                    settings = GetConfigStreamData(stream);
                }
                return settings;
            }

            private static NameValueCollection GetConfigStreamData(Stream stream)
            {
                NameValueCollection settings = new NameValueCollection();
                _byTypes = new NameValueCollection();
                using (XmlReader reader = XmlReader.Create(stream))
                {
                    // IsStartElement is tested before Read because ReadElementContentAsString
                    // already moves the reader past the end tag, possibly onto the next <map>, and
                    // an unconditional Read would then skip that entry.
                    while (reader.IsStartElement("map") || reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element && reader.Name == "map")
                        {
                            string alias = reader.GetAttribute(ATT_KEY);
                            string by = reader.GetAttribute(ATT_BY);
                            // Throws if the element has child elements; an empty element gives an
                            // empty string, and a repeated alias overwrites the earlier value.
                            string value = reader.ReadElementContentAsString();
                            if (alias != null && value != null)
                                settings[alias] = value;
                            if (alias != null && by != null)
                                _byTypes[alias] = by.ToLower();
                        }
                    }
                }
                try
                {
                    // Needed because XmlReader.Create under default settings leaves the input
                    // stream open when the reader is disposed.
                    stream.Close();
                }
                catch
                {
                }
                return settings;
            }

            /// <summary>
            /// Runs GetAppSettingsConfig during type initialization, so the file is read and
            /// _byTypes rebuilt apart from the lazy AppSettings load; a missing file then surfaces
            /// as a TypeInitializationException.
            /// </summary>
            private static readonly NameValueCollection _nvcConfig = GetAppSettingsConfig();
        }
    }
}
