using Belrera.Common.Languages;

namespace Belrera.DMSIntegration.Data
{
	/// <summary>
	/// Error status of the VEHICLE_ENQ response.
	/// </summary>
	public enum MMPVehicleInquiryReturnCodes
	{
		[LexiconDescription(-1, "Successful.")]
		Successful = 0,
		[LexiconDescription(-1, "The DMS could not find the vehicle.")]
		VehicleNotFound
	}
}
