namespace Belrera.DMSIntegration.Data
{
	/// <summary>
	/// The side of the MMP link a specification or protocol works for.
	/// </summary>
	public enum MMPDirections
	{
		/// <summary>
		/// Microcat side: sends the inquiries and transactions and answers the messages the DMS starts.
		/// </summary>
		Microcat = 0,
		/// <summary>
		/// DMS side (dummy DMS and emulator): answers the Microcat messages.
		/// </summary>
		DMS2MicroCAT
	}
}
