using Belrera.Common.Languages;

namespace Belrera.DMSIntegration.Data
{
	/// <summary>
	/// Error status of the ORDER_TRA response.
	/// </summary>
	public enum MMPOrderTransferReturnCodes
	{
		/// <summary>
		/// Members go out by name through ToString as the error status, so renaming one changes
		/// what is sent. Specified-response mode also compares the configured value with the name
		/// of Successful.
		/// </summary>
		[LexiconDescription(-1, "Successful.")]
		Successful = 0,
		[LexiconDescription(-1, "The DMS could not find the customer.")]
		CustomerNotFound,
		[LexiconDescription(-1, "The customer has an open invoice.")]
		CustomerOnOpenInvoice,
		[LexiconDescription(-1, "The order is closed.")]
		OrderClosed,
		[LexiconDescription(-1, "The order has been cancelled.")]
		OrderCancelled,
		[LexiconDescription(-1, "The DMS could not find the order.")]
		OrderNotFound,
		[LexiconDescription(-1, "The salesman is not valid.")]
		ERROR_INVALID_SALESMAN,
		[LexiconDescription(-1, "The customer account number is blank.")]
		ERROR_CUSTOMERACCOUNT_BLANK,
		[LexiconDescription(-1, "The customer is on credit control.")]
		ERROR_CUSTOMER_ON_CREDIT_CONTROL,
		[LexiconDescription(-1, "The order exceeds the credit limit of the customer.")]
		ERROR_SUM_CUSTOMER_PRICE_EXEEDED
	}
}
