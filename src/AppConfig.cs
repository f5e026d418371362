/*
 * Holds application settings behind static read-only properties that load lazily from an encrypted
 * XML file in the machine-level isolated storage for the assembly. Every getter calls CheckToLoad
 * first. CheckToLoad reads the file named by _configFileName, decrypts it through AppSecurity and
 * parses the root element's attributes. Save goes the other way: BuildConfigXml writes the
 * assembly version and the purchase flag, and the result is encrypted and written to the same
 * file. Only the purchase flag is read back from the file, so the other three settings always keep
 * their initial values.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Security.Cryptography;

using System.Xml;

using DatabaseAssessmentTool.Extensions;

namespace DatabaseAssessmentTool
{
	internal class AppConfig
	{
		#region Private Definitions
		private const string _configFileName = "cfg";
		private const string tagRoot = "config";
		private const string attrVersion = "ver";
		private const string attrPurchased = "pur";
		#endregion

		#region Private Data Members
		private static bool _isPurchased = false;
		private static string _fixedColumnSuffix = "_Old";
		private static float _customEnumThreshold = 0.1f;
		private static string _booleanValues = "1|Y|yes|true|t";

		/// <summary>
		/// This flag is cleared only after a file has been read and parsed. While no file exists,
		/// each property read checks isolated storage again and returns the defaults.
		/// </summary>
		private static bool _needToLoad = true;
		#endregion

		#region Public Properties
		public static bool IsPurchased
		{
			get { CheckToLoad(); return _isPurchased; }
		}

		public static string FixedColumnSuffix
		{
			get { CheckToLoad(); return _fixedColumnSuffix; }
		}

		public static float CustomEnumThreshold
		{
			get { CheckToLoad(); return _customEnumThreshold; }
		}

		public static string BooleanValues
		{
			get { CheckToLoad(); return _booleanValues; }
		}
		#endregion

		#region Private Properties
		private static IsolatedStorageFile IsolatedStorage
		{
			get { return IsolatedStorageFile.GetMachineStoreForAssembly(); }
		}
		#endregion

		private static void CheckToLoad()
		{
			if (_needToLoad)
			{
				string configXml = string.Empty;

				// Try to load the config from isolated storage.
				if (IsolatedStorage.GetFileNames(_configFileName).Length > 0)
				{
					using (IsolatedStorageFileStream file
						= new IsolatedStorageFileStream(_configFileName, FileMode.Open, FileAccess.Read, IsolatedStorage))
					{
						using (StreamReader reader = new StreamReader(file))
						{
							configXml = reader.ReadToEnd();
							reader.Close();
						}
						file.Close();
					}

					// Decryption has to come first because the stored text is the output of
					// DataEncrypt in Save, not XML.
					ParseConfigXMl(AppSecurity.DataDecrypt(configXml));
					_needToLoad = false;
				}
			}
		}

		private static void Save()
		{
			string configXml = AppSecurity.DataEncrypt(BuildConfigXml());

			using (IsolatedStorageFileStream file
				= new IsolatedStorageFileStream(_configFileName, FileMode.OpenOrCreate, FileAccess.Write, IsolatedStorage))
			{
				using (StreamWriter writer = new StreamWriter(file))
				{
					writer.Write(configXml);
					writer.Close();
				}
				file.Close();
			}
		}

		private static string BuildConfigXml()
		{
			XmlDocument doc = new XmlDocument();

			doc.AppendChild(doc.CreateXmlDeclaration("1.0", null, null));

			XmlElement root = doc.AppendElement(tagRoot);

			// This writes a four-part version string such as 1.2.0.0.
			root.AppendAttribute(attrVersion, typeof(AppConfig).Assembly.GetName().Version.ToString(4));
			// bool.ToString gives "True" or "False", which bool.Parse in ParseConfigXMl reads
			// back.
			root.AppendAttribute(attrPurchased, _isPurchased.ToString());

			return doc.OuterXml;
		}

		private static void ParseConfigXMl(string config)
		{
			XmlDocument doc = new XmlDocument();
			// With no resolver, loading does not fetch external resources that the text refers to.
			doc.XmlResolver = null;
			doc.LoadXml(config);

			// Only the top-level node named config is read. Other nodes, such as the XML
			// declaration, are passed over.
			foreach (XmlNode node in doc.ChildNodes)
			{
				if (node.Name == tagRoot)
				{
					XmlElement rootNode = (XmlElement)node;
					// The Version constructor throws on a malformed string, so a bad ver attribute
					// stops the load before the purchase flag is read.
					Version configVer = new Version(rootNode.GetAttributeString(attrVersion));
					_isPurchased = bool.Parse(rootNode.GetAttributeString(attrPurchased));
					break;
				}
			}
		}
	}
}
