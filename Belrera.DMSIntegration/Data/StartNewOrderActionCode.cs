using System;

namespace Belrera.DMSIntegration.Data
{
	/// <summary>
	/// Action code sent by the DMS in the MMP HEADER_REC (start new order) message.
	/// </summary>
	[Serializable()]
	public enum StartNewOrderActionCode : int
	{
		None = 0
	}
}
