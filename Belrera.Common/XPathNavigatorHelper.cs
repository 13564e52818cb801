using System.IO;
using System.Xml.XPath;

namespace Belrera.Common
{
	/// <summary>
	/// Turns XML messages into text for sending and back.
	/// </summary>
	public static class XPathNavigatorHelper
	{
		/// <summary>
		/// The XML at the navigator's position, followed by endDelimiter when one is given; null for
		/// no navigator (no reply).
		/// </summary>
		public static string NavigatorToString(this XPathNavigator navigator, string endDelimiter = null)
		{
			return navigator == null ? null : navigator.OuterXml + endDelimiter;
		}

		/// <summary>
		/// Parses a message into a navigator on its document root. A trailing null terminator, as
		/// NavigatorToString appends for socket messages, is left out.
		/// </summary>
		public static XPathNavigator StringToNavigator(this string message)
		{
			return new XPathDocument(new StringReader(message.TrimEnd('\0'))).CreateNavigator();
		}
	}
}
