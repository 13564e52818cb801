using System;

namespace Belrera.DMSIntegration.Data
{
	#region PartSearchFields Enum
	/// <summary>
	/// Keys of the part inquiry parameter Hashtable (see MmpHelpers.BuildParameterList).
	/// </summary>
	[Serializable()]
	public enum PartSearchFields
	{
		AccountNumber = 0,
		ConsolidatedUserBuffer,
		DealerCode,
		Manufacturer,
		ManufacturerCode,
		Number,
		PartItems,
		PartNumberOrKeyword,
		ReturnLevel,
		SessionID
	}
	#endregion
}
