namespace Belrera.DMSIntegration.Core
{
	/// <summary>
	/// Capabilities of a DMS connection. A record, so that presets can be derived with <c>with</c>
	/// and compared by value.
	/// </summary>
	public record DmsCapabilities : IDmsCapabilities
	{
		public bool SupportConnect { get; init; }
		public bool SupportDisconnect { get; init; }
		public bool RequireLogon { get; init; }
		public bool SupportMultiSessions { get; init; }
		public bool SupportDMSInitiatedMessage { get; init; }
		public bool SupportTransfer { get; init; }
		public bool SupportInquiryOnParts { get; init; }
		public bool SupportInquiryOnCustomers { get; init; }
		public bool SupportInquiryOnVehicles { get; init; }
		public bool SupportExportOrders { get; init; }
		public bool RequireActivation { get; init; }
		public bool IsListeningMode { get; init; }
	}
}
