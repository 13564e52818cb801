namespace Belrera.DMSIntegration.Data
{
	/// <summary>
	/// Kinds of MMP log entries.
	/// </summary>
	public enum MMPLogType
	{
		EnterMethod = 0,
		ExitMethod,
		Information,
		Error,
		/// <summary>
		/// A message came in (combined with the direction into ReceiveFromDMS or ReceiveFromMicroCAT).
		/// </summary>
		Receive,
		/// <summary>
		/// A message went out (combined with the direction into TransmitToDMS or TransmitToMicroCAT).
		/// </summary>
		Transmit,
		ReceiveFromDMS,
		TransmitToDMS,
		ReceiveFromMicroCAT,
		TransmitToMicroCAT
	}
}
