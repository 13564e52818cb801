using System;

namespace Belrera.DMSIntegration.Data
{
	#region OrderTransferResultTableColumns Enum
	/// <summary>
	/// Columns of the order transfer result table, named after the fields of the MMP
	/// ORDER_TRA "itemresults" record.
	/// </summary>
	[Serializable()]
	public enum OrderTransferResultTableColumns : int
	{
		[IntegrationResultTable(typeof(string))]
		PartNumber = 0,
		[IntegrationResultTable(typeof(string))]
		CustomerPrice,
		[IntegrationResultTable(typeof(string))]
		ConfirmedQuantity,
		[IntegrationResultTable(typeof(string))]
		DiscountPercentage,
		[IntegrationResultTable(typeof(string))]
		TaxCodePercentage,
		[IntegrationResultTable(typeof(string))]
		ErrorCode
	}
	#endregion
}
