using Belrera.Common.Languages;

namespace Belrera.DMSIntegration.Data
{
	/// <summary>
	/// Error status of the HEADER_REC response.
	/// </summary>
	public enum ReceiveHeaderReturnCodes
	{
		[LexiconDescription(-1, "No errors.")]
		NoErrors = 0,
		[LexiconDescription(-1, "The deal could not be started.")]
		DealCaption
	}
}
