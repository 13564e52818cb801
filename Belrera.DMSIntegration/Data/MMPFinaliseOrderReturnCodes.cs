using Belrera.Common.Languages;

namespace Belrera.DMSIntegration.Data
{
	/// <summary>
	/// Error status of the ORDER_FIN response.
	/// </summary>
	public enum MMPFinaliseOrderReturnCodes
	{
		/// <summary>
		/// Sent by name through ToString as the error status, so renaming a member changes the text
		/// that goes out.
		/// </summary>
		[LexiconDescription(-1, "Successful.")]
		Successful = 0,
		[LexiconDescription(-1, "The order was finalised with an exception.")]
		FinalisedWithException,
		[LexiconDescription(-1, "The order has been cancelled.")]
		OrderCancelled,
		[LexiconDescription(-1, "The order has to be cancelled in the DMS.")]
		FinaliseCancelRequired
	}
}
