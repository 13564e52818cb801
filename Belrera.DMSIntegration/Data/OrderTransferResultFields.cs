namespace Belrera.DMSIntegration.Data
{
	/// <summary>
	/// Positions of the fields of an ORDER_TRA "itemresults" record; ItemResults names the record collection.
	/// </summary>
	public enum OrderTransferResultFields
	{
		PartNumber = 0,
		CustomerPrice = 1,
		ConfirmedQuantity = 2,
		DiscountPercentage = 3,
		TaxCodePercentage = 4,
		ItemResults
	}
}
