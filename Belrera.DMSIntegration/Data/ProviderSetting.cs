/*
 * Models a provider settings XML document: a providersettings root holding providersetting
 * elements, each with key, value, label and type attributes, plus repeated franchise elements.
 * FromString turns XML text into a ProviderSettings object, the static ToString writes one back
 * without an XML declaration or namespace declarations, and GetSettingValue reads a value by key.
 */
using System.Resources;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Text;

namespace Belrera.DMSIntegration.Data
{
	/// <summary>
	/// Summary description for ProviderSetting.
	/// </summary>
	public class ProviderSetting
	{
		public ProviderSetting()
		{}

		[XmlAttribute( "lexiconid" )]
		public string LexiconID { get; set; }

		[XmlAttribute( "label" )]
		public string Label { get; set; }

		[XmlAttribute ( "key" )]
		public string Key { get; set; }

		[XmlAttribute ( "value" )]
		public string Value { get; set; }

		[XmlAttribute( "settingtype" )]
		public string SettingType{ get; set; }

		[XmlAttribute( "validvalues" )]
		public string ValidValues{ get; set; }

	}


	[XmlRoot("providersettings")]
   	public class ProviderSettings
   	{
   		/// <summary>
   		/// XmlElement on a list writes each entry directly under the root, with no wrapping
   		/// element.
   		/// </summary>
   		[XmlElement("providersetting")]
		public List<ProviderSetting> Items { get; set; }

		[XmlElement("franchise")]
		public List<string> Franchises { get; set; }

		public ProviderSettings()
		{
			// Both lists start empty, so a newly constructed object has no null lists.
			Items = new List<ProviderSetting>();
			Franchises = new List<string>();
		}

		public string GetSettingValue( string key, string defaultValue )
		{
			string retValue = defaultValue;
			if ( Items != null )
			{
				// Returns the first setting whose key matches case-sensitively; defaultValue comes
				// back only when nothing matches, so a matching setting with a null Value returns
				// null.
				foreach( ProviderSetting setting in Items )
				{
					if ( setting.Key == key )
					{
						retValue = setting.Value;
						break;
					}
				}
			}

			return retValue;
		}

		public static ProviderSettings FromString(string data)
		{
			ProviderSettings ret;
			XmlSerializer ser = new XmlSerializer(typeof(ProviderSettings));
			using (StringReader reader = new StringReader(data))
			using (XmlTextReader xmlReader = new XmlTextReader(reader))
			{
				// A null resolver stops the reader from fetching external resources such as a DTD
				// or external entities.
				xmlReader.XmlResolver = null;
				ret = (ProviderSettings)ser.Deserialize(xmlReader);
			}
			return ret;
		}

		// serialize to a string
		public static string ToString( ProviderSettings data )
		{
			StringBuilder xmlData = new StringBuilder();
			XmlSerializer ser = new XmlSerializer(typeof(ProviderSettings));
			using (StringWriter writer = new StringWriter(xmlData))
			using (XmlTextWriter xmlWriter = new XmlTextWriter(writer)) 
			{
				XmlWriterSettings ws = new XmlWriterSettings();
				ws.OmitXmlDeclaration = true;
				using( XmlWriter xmlWriterObj = XmlWriter.Create( writer, ws ))
				{
					XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
					// Mapping the empty prefix to the empty namespace stops the serializer adding
					// xsi and xsd declarations to the root.
					ns.Add( "", "" );
					ser.Serialize( xmlWriterObj, data, ns );
				}
			}
			return xmlData.ToString();
		}
	}
}
