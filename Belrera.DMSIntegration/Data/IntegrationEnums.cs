using System;
using System.Resources;

using Belrera.Common;
using Belrera.Common.Languages;

namespace Belrera.DMSIntegration.Data
{
	/// <summary>
	/// IntegrationReturnCodes
	/// </summary>
	[Serializable()]
	public enum IntegrationReturnCodes
	{
		/// <summary>
		/// The lexicon attribute supplies the text that IntegrationResult(IntegrationReturnCodes)
		/// stores as Description. OK is 0, the code that the DataTable constructors set.
		/// </summary>
		[LexiconDescription(168, "OK")]	// OK
		OK = 0,
		[LexiconDescription(4521, "Cancelled")]	// Cancelled
		Cancelled,
		[LexiconDescription(760, "Error")]	// Error
		Error,
		[LexiconDescription(4541, "Connection Failed")]	// Connection Failed
		ConnectionFailed,
		[LexiconDescription(4642, "Received Message was Malformed. Please check your MMP settings.")] // Received Message was Malformed. Please check your MMP settings.
		MalformedReceivedMessage,
		[LexiconDescription(4515, "Attempt to communicate when not connected.")] // Attempt to communicate when not connected.
		NotConnected,
		[LexiconDescription(1834, "The DMS is currently busy. Your enquiry/response was not sent.")] // The DMS is currently busy. Your enquiry/response was not sent.
		NoResponse,
		/// <summary>
		/// Must include version in brackets
		/// </summary>
		[LexiconDescription(13285, "This message is not supported by the DMSi. The minimum version supported is: {0}.")] //This message is not supported by the DMSi. The minimum version supported is: {0}.
		MessageTypeNotSupported,
		/// <summary>
		/// From here on, every code uses lexicon id -1 with the English text given.
		/// </summary>
		[LexiconDescription(-1, "Success")]
		Success,
		[LexiconDescription(-1, "Successful")]
		Successful,
		[LexiconDescription(-1, "Failed")]
		Failed,
		[LexiconDescription(-1, "General error")]
		Generalerror,
		[LexiconDescription(-1, "Unknown error")]
		UnknownError,
		[LexiconDescription(-1, "Unexpected error")]
		UnexpectedError,
		[LexiconDescription(-1, "Exception")]
		Exception,
		[LexiconDescription(-1, "No response received")]
		NoResponseReceived,
		[LexiconDescription(-1, "Cancelled by the user")]
		UserCanceled,
		[LexiconDescription(-1, "Rejected")]
		Rejected,
		[LexiconDescription(-1, "Bad format")]
		BadFormat,
		[LexiconDescription(-1, "Validation errors")]
		ValidationErrors,
		[LexiconDescription(-1, "No rows found")]
		NoRowsFound,
		[LexiconDescription(-1, "The transfer timed out")]
		TransferTimeOut,
		[LexiconDescription(-1, "The transaction failed and a message was returned")]
		TransactionFailedMessageReturned,
		[LexiconDescription(-1, "The DMS application could not be activated")]
		AppActivationFailed,
		[LexiconDescription(-1, "The DMS executable was not found")]
		DMSExecutableNotFound,
		[LexiconDescription(-1, "The DMS failed to launch")]
		DMSFailedToLaunch,
		[LexiconDescription(-1, "The DMS is not running")]
		DMSNotRunning,
	}

	/// <summary>
	/// DMSOrderTypeValue
	/// </summary>
	public enum DMSOrderTypeValue
	{
		/// <summary>
		/// Explicit values fix each member's integer, so reordering the members does not change
		/// them.
		/// </summary>
		[LexiconDescription(215, "Quotation")] // &Quotation	
		Quotation = 0,
		[LexiconDescription(192, "Picking Slip")] // Pickin&g Slip
		Pickingslip = 1,
		[LexiconDescription(128, "Invoice")] // &Invoice
		Invoice = 2,
		[LexiconDescription(10359, "RO Number")] // &RO Number
		RONumber = 3,
		[LexiconDescription(208, "Profile")] // P&rofile
		Profile = 4,
		[LexiconDescription(-1, "I")] // ignore this - we need these to select the right notice - its hacky
		I = 5,
		[LexiconDescription(-1, "S")] // ignore this - we need these to select the right notice - its hacky
		S = 6

	}

	/// <summary>
	/// CurrentConnectionStatus
	/// </summary>
	[Serializable()]
	public enum CurrentConnectionStatus
	{
		/// <summary>
		/// Used for Listening Based connections to ensure DMS Integration is setup to listen to the DMS. (Connect to MMP/WS options)
		/// </summary>
		Connected = 0,
		/// <summary>
		/// Used for Listening Based connections tp ensure DMS Integration is setup not to listen to the DMS.
		/// </summary>
		Disconnected,
		/// <summary>
		/// Values are implicit from Connected = 0, so Activated is 2 and Deactivated is 3.
		/// Inserting a member renumbers everything after it.
		/// </summary>
		Activated,
		Deactivated,
		/// <summary>
		/// Used for sending DMS Integration from a LoggedIn state to the RequestActivation state.
		/// </summary>
		StartRequest,
		/// <summary>
		/// Used for sending DMS Integration from a RequestActivation state to the LoggedIn State.
		/// </summary>
		EndRequest,
		/// <summary>
		/// LoggedIn is 6 and LoggedOut is 7.
		/// </summary>
		LoggedIn,
		LoggedOut,
	}

	/// <summary>
	/// DmsConnectionTypes
	/// </summary>
	public enum DmsConnectionTypes
	{
		/// <summary>
		/// ConnectionTypeDisplayValue is shared. Six members map to "keystroke" and three to "mmp",
		/// so a display value does not identify a single member.
		/// </summary>
		[LexiconDescription( 6318, "Keystroke line by line", Context="Name given to DMS connection")] // Keystroke line by line
		[ConnectionTypeDisplayValue( "keystroke" )]
		KeystrokeLineByLine = 0,
		[LexiconDescription( 6316, "Keystroke batch", Context="Name given to DMS connection")]	// Keystroke batch
		[ConnectionTypeDisplayValue( "keystroke" )]
		KeystrokeBatch,
		[LexiconDescription( 6203, "Batch File Fixed", Context="Name given to DMS connection")] // Batch file fixed
		[ConnectionTypeDisplayValue( "keystroke" )]
		BatchFileFixed,
		[LexiconDescription( 6202, "Batch File Delimited", Context="Name given to DMS connection")] // Batch file delimited
		[ConnectionTypeDisplayValue( "keystroke" )]
		BatchFileDelimited,
		[LexiconDescription( 6341, "MMP connect to server", Context="Name given to DMS connection")]	// MMP connect to server
		[ConnectionTypeDisplayValue( "mmp" )]
		MmpConnectToServer,
		[LexiconDescription( 6347, "MMP listen for connections", Context="Name given to DMS connection")]	// MMP listen for connections
		[ConnectionTypeDisplayValue( "mmp" )]
		MmpListenForConnection,
		[LexiconDescription( 6349, "MMP write files", Context="Name given to DMS connection")]	// MMP write files
		[ConnectionTypeDisplayValue( "mmp" )]
		MmpFileTransfer,
		[LexiconDescription( -1, "Web Services", Context="Name given to DMS connection" )] // Name not lexiconised since this connection does not yet exist in ES.
		[ConnectionTypeDisplayValue( "ws" )]
		WebServices,
		[LexiconDescription( -1, "SSM File Transfer", Context="Name given to DMS conneciton" )]
		[ConnectionTypeDisplayValue( "ssm" )]
		SsmFileTransfer,
		[LexiconDescription( -1, "SSM Keystroke LineByLine", Context="Name given to DMS conneciton" )]
		[ConnectionTypeDisplayValue( "keystroke" )]
		SsmKeystrokeLineByLine,
		/// <summary>
		/// This reuses lexicon id 6316 from KeystrokeBatch, so its localised name may match that
		/// one.
		/// </summary>
		[LexiconDescription( 6316, "SSM Keystroke batch", Context="Name given to DMS connection")]	// Keystroke batch
		[ConnectionTypeDisplayValue( "keystroke" )]
		SsmKeystrokeBatch,
		/// <summary>
		/// This is the only member without a LexiconDescription attribute. Code that reads the
		/// attribute must allow for it being absent.
		/// </summary>
		[ConnectionTypeDisplayValue( "none" )]
		None
	}

	/// <summary>
	/// Used to determine whether to log on using microcat or fixed settings.
	/// </summary>
	public enum LogonDetails
	{
		/// <summary>
		/// Load the logon details from the settings file every time a logon is done.
		/// </summary>
		UseFixedDetails = 0,
        /// <summary>
        /// Load the logon detail from microcat every time a logon is attempted.
        /// </summary>
        UseMicrocatDetails,
		/// <summary>
		/// Always ask for log on details.
		/// </summary>
		AskEveryTime
	}

	/// <summary>
	/// Customer Inquiry types
	/// </summary>
	public enum CustomerInquiryTypes
	{
		/// <summary>
		/// Implicit values are 0, 1 and 2, in declaration order.
		/// </summary>
		AccountNumber,
		Name,
		VIN
	}
}
