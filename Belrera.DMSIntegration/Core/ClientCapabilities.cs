using System;
using System.Xml.Serialization;

namespace Belrera.DMSIntegration.Core
{
	/// <summary>
	/// Capabilities a DMSi client sends in the ExchangeCapabilities message.
	/// </summary>
	public class ClientCapabilities
	{
		/// <summary>
		/// Used until the client has sent its capabilities.
		/// </summary>
		public static readonly ClientCapabilities Unknown = new ClientCapabilities();

		public ClientCapabilities()
		{
		}

		/// <summary>
		/// The DMSi version the client expects. XmlSerializer cannot build a <see cref="Version"/>,
		/// so it is read and written through <see cref="DMSiVersionExpectingString"/>.
		/// </summary>
		[XmlIgnore]
		public Version DMSiVersionExpecting { get; set; }

		[XmlElement(nameof(DMSiVersionExpecting))]
		public string DMSiVersionExpectingString
		{
			get { return DMSiVersionExpecting?.ToString(); }
			set { DMSiVersionExpecting = string.IsNullOrEmpty(value) ? null : new Version(value); }
		}

		public decimal SupportedMessageVersion { get; set; }

		public bool SupportUnisession { get; set; }
	}
}
