namespace Belrera.DMSIntegration.Data
{
	/// <summary>
	/// Keys of one ORDER_TRA order item Hashtable; each name is a field of the "orderitemlist"
	/// record of the MMP specification.
	/// </summary>
	public enum OrderTransferItemFields
	{
		PartNumber = 0,
		Quantity,
		Type,
		Description,
		Price,
		BackorderNumber,
		AdjustmentPercentage,
		TaxPercentage
	}
}
