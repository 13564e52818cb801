using System;

namespace Belrera.DMSIntegration.Data
{
	#region OrderTransferStartFields Enum
	/// <summary>
	/// Order transfer header fields. The MMP code uses the lower-case name as the message field name.
	/// </summary>
	[Serializable()]
	public enum OrderTransferStartFields
	{
		AccountNumber = 0,
		ConsolidatedUserBuffer,
		OrderNumber,
		OrderType,
		OrderXml,
		PickingSlipNumber,
		SalesmanID
	}
	#endregion
}
