namespace Belrera.DMSIntegration.Data
{
	/// <summary>
	/// Vehicle search kinds of the MMP DMS emulators (names are the vehicle columns of the emulator data).
	/// </summary>
	public enum VehicleSearchFields
	{
		VIN = 0,
		RegistrationNumber,
		ChassisNumber,
		SidoNumber
	}
}
