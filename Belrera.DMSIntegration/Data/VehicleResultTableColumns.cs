using System;

namespace Belrera.DMSIntegration.Data
{
	#region VehicleResultTableColumns Enum
	/// <summary>
	/// Columns of the vehicle inquiry result table, named after the fields of the MMP
	/// VEHICLE_ENQ "vehiclerecords" record.
	/// </summary>
	[Serializable()]
	public enum VehicleResultTableColumns : int
	{
		[IntegrationResultTable(typeof(string))]
		VIN = 0,
		[IntegrationResultTable(typeof(string))]
		RegistrationNumber,
		[IntegrationResultTable(typeof(string))]
		ChassisNumber,
		[IntegrationResultTable(typeof(string))]
		Sido,
		[IntegrationResultTable(typeof(string))]
		VehicleLineOrPublication,
		[IntegrationResultTable(typeof(string))]
		ModelCode,
		[IntegrationResultTable(typeof(string))]
		ModelSpecification,
		[IntegrationResultTable(typeof(string))]
		BuildDate
	}
	#endregion
}
