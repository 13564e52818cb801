using Belrera.Common.Languages;

namespace Belrera.DMSIntegration.Data
{
	/// <summary>
	/// Error status of the CUSTOMER_ENQ, CUSTENQ_ACC and CUSTENQ_PAR responses.
	/// </summary>
	public enum MMPCustomerInquiryReturnCodes
	{
		[LexiconDescription(-1, "Successful.")]
		Successful = 0,
		[LexiconDescription(-1, "The DMS could not find the customer.")]
		CustomerNotFound
	}
}
