namespace Belrera.DMSIntegration.Data
{
	/// <summary>
	/// Selects the request or the response part of an MMP message definition.
	/// </summary>
	public enum MessageType
	{
		Request = 0,
		Response
	}
}
