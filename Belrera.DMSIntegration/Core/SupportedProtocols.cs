using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;


using Belrera.Common;
using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.Core
{
	/// <summary>
	/// Protocol choices for the DMS link; WebSocket is the default when none is set or the stored
	/// name is not recognised.
	/// </summary>
	public static class SupportedProtocols
	{
		public static readonly DMSiProtocol WebSocket = new DMSiProtocol("WS", () => "Web Socket (Cloud Service)");
		public static readonly DMSiProtocol TCP = new DMSiProtocol("TCP", () => "TCP (Legacy)");
		public static readonly DMSiProtocol HTTP = new DMSiProtocol("HTTP", () => "HTTP (Legacy)");
		public static readonly DMSiProtocol HTTPS = new DMSiProtocol("HTTPS", () => "HTTPS (Legacy)");

		public static readonly DMSiProtocol Default = WebSocket;

		public static readonly IReadOnlyList<DMSiProtocol> List = new ReadOnlyCollection<DMSiProtocol>(new List<DMSiProtocol> {
			WebSocket,
			TCP,
			HTTP,
			HTTPS
		});

		/// <summary>
		/// Keys are the protocol names, matched ignoring case, so "ws" and "WS" find the same
		/// entry.
		/// </summary>
		private static readonly IDictionary<string, DMSiProtocol> _map = List.ToDictionary(item => (string) item, StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Comparison ignores case. With no expected names the result is false.
		/// </summary>
		public static bool Is(this string testingProtocol, params string[] expectedProtocols) => expectedProtocols
			.Select(expectedProtocol => _map.ContainsKey(expectedProtocol)
				                            ? string.Equals(testingProtocol, expectedProtocol, StringComparison.OrdinalIgnoreCase)
				                            : throw new NotSupportedException("Not supported protocol: " + expectedProtocol))
			.Any(match => match);

		/// <summary>
		/// A missing view or a missing current protocol both give false, never an exception.
		/// </summary>
		public static bool IsCurrentProtocol(this IDmsPreferencesView dmsPreferencesView, params string[] expectedProtocols)
		{
			if (dmsPreferencesView == null)
			{
				return false;
			}

			return dmsPreferencesView.CurrentMicrocatProtocol?.ToString()
				?.
				 			Is(expectedProtocols) == true;
		}

		public static string IfCurrentProtocolNullDefault(this IDmsPreferencesView dmsPreferencesView) =>
			dmsPreferencesView.CurrentMicrocatProtocol?.ToString() ?? (string) SupportedProtocols.Default;

		/// <summary>
		/// Only a missing node falls back to the default; a node with empty text yields an empty
		/// string.
		/// </summary>
		public static string IfProtocolNullDefault(this XmlNode node) => node?.InnerText ?? (string)Default;

		/// <summary>
		/// Null or unknown names give Default instead of throwing.
		/// </summary>
		public static DMSiProtocol From(string protocol) => (protocol == null)
			? Default
			: _map.TryGetValue(protocol, out var result)
				? result
				: (DMSiProtocol)Default;

		public static string IfProtocolNullDefault(this XPathNavigator node) => node?.Value ?? (string)Default;
	}
}
