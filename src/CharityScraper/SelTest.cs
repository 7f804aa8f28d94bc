/*
 * Maps element aliases to Selenium locators that it reads from testSelMap.xml in the working
 * directory. Each map element's text is the locator value, keyed by its alias attribute, and its
 * by attribute gives the locator kind; reading the file fills two static collections. The indexer
 * on ConfigurationManager, reached through SelTest.M, which is created on first use, joins the two
 * into a By. SelTest also keeps a static first window handle.
 */
using System;
using System.IO;
using System.Xml;
using System.Windows.Forms;

using System.Data.SqlClient;


using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
namespace CharityScraper
{
    public class SelTest
    {
		public sealed class ConfigurationManager
		{
			/// <summary>
			/// Example: &lt;map alias="Save" by="Id"&gt;btnSave&lt;/map&gt; gives By.Id("btnSave").
			/// An alias with no text gives the body CSS selector. An alias with no by attribute has
			/// no kind, so the switch on null drops to default and the text is read as XPath.
			/// </summary>
			public OpenQA.Selenium.By this[string key]
			{
				get
				{
					if (AppSettings[key] == null)
					{
						return OpenQA.Selenium.By.CssSelector("body");
					}
					switch (_byTypes[key])
					{
						case "classname":
							return OpenQA.Selenium.By.ClassName(AppSettings[key]);
						case "cssselector":
							return OpenQA.Selenium.By.CssSelector(AppSettings[key]);
						case "id":
							return OpenQA.Selenium.By.Id(AppSettings[key]);
						case "linktext":
							return OpenQA.Selenium.By.LinkText(AppSettings[key]);
						case "name":
							return OpenQA.Selenium.By.Name(AppSettings[key]);
						case "partiallinktext":
							return OpenQA.Selenium.By.PartialLinkText(AppSettings[key]);
						case "tagname":
							return OpenQA.Selenium.By.TagName(AppSettings[key]);
						case "xpath":
							return OpenQA.Selenium.By.XPath(AppSettings[key]);
						default:
							return OpenQA.Selenium.By.XPath(AppSettings[key]);
					}
				}
			}

			private const string PATH_TO_CONFIG = "testSelMap.xml";
			/// <summary>
			/// Because this runs when the type initializes, the same read also fills _byTypes;
			/// AppSettings later reads the file again and replaces both collections.
			/// </summary>
			private static readonly System.Collections.Specialized.NameValueCollection _nvcConfig = GetAppSettingsConfig();
			private const string ATT_KEY = "alias";
			private const string ATT_BY = "by";
			private static System.Collections.Specialized.NameValueCollection _byTypes;
			private static System.Collections.Specialized.NameValueCollection _appSettings;
			public static System.Collections.Specialized.NameValueCollection AppSettings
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
					return File.Open(PATH_TO_CONFIG, FileMode.Open);
				}
				catch
				{
					// Any failure to open the file is rethrown as ArgumentException naming the
					// assembly directory. If that happens during static initialization, the type
					// becomes unusable.
					throw new ArgumentException("programmas vai dll direktorijā \"" + Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().CodeBase) + "\" obligāti jābūt failamtestSelMap.xml");
				}

			}

			private static System.Collections.Specialized.NameValueCollection GetAppSettingsConfig()
			{
				System.Collections.Specialized.NameValueCollection result = null;
				Stream fileStream = GetConfigFileStream();

				if (fileStream == null)
				{
					result = new System.Collections.Specialized.NameValueCollection();

				}
				else
				{
					result = GetConfigStreamData(fileStream);
				}

				return result;
			}

			private static System.Collections.Specialized.NameValueCollection GetConfigStreamData(Stream stream)
			{
				System.Collections.Specialized.NameValueCollection result = new System.Collections.Specialized.NameValueCollection();
				_byTypes = new System.Collections.Specialized.NameValueCollection();

				using (XmlReader reader = XmlReader.Create(stream))
				{
					// ReadElementContentAsString leaves the reader just past the element, often on
					// the next map start tag; testing IsStartElement first keeps Read from
					// skipping that sibling.
					while (reader.IsStartElement("map") || reader.Read())
					{
						if (reader.NodeType == XmlNodeType.Element)
						{
							if (reader.Name == "map")
							{
								string key = reader.GetAttribute(ATT_KEY);
								string by = reader.GetAttribute(ATT_BY);
								string value = reader.ReadElementContentAsString();

								// If an alias repeats, its last entry wins. Kinds are lowercased
								// so that by="XPath" matches the switch.
								if (key != null && value != null)
									result[key] = value;

								if (key != null && by != null)
									_byTypes[key] = by.ToLower();

							}

						}

					}
				}

				try
				{
					stream.Close();
				}
				catch { }

				return result;
			}
		}


		private static ConfigurationManager StaticIndexer;
		private static string _firstWindowHandle = null;
		public static string FirstWindowHandle
		{
			get { return _firstWindowHandle; }
			set { _firstWindowHandle = value; }
		}
		public static ConfigurationManager M
		{
			get { return (StaticIndexer ?? (StaticIndexer = new ConfigurationManager())); }
		}

	}
}
