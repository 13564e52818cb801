using System;

namespace Belrera.DMSIntegration.Data
{
	#region PartResultWarehouseTableColumns Enum
	/// <summary>
	/// Columns of the stock-per-location child table of a part inquiry result.
	/// </summary>
	[Serializable()]
	public enum PartResultWarehouseTableColumns : int
	{
		[IntegrationResultTable(typeof(string))]
		LocationName = 0,
		[IntegrationResultTable(typeof(string))]
		BinLocation,
		[IntegrationResultTable(typeof(string))]
		LocationStock
	}
	#endregion
}
