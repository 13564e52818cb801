namespace Belrera.DMSIntegration.Data
{
	/// <summary>
	/// Events raised by an MMP protocol.
	/// </summary>
	public enum ProtocolEvents
	{
		Connected = 0,
		Disconnected,
		ReadyToOpen
	}
}
