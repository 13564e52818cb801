using Belrera.Common.Languages;

namespace Belrera.DMSIntegration.Data
{
	/// <summary>
	/// Error status of the MSG_AVAIL and MSG_PROMPT responses.
	/// </summary>
	public enum MMPSystemInquiryReturnCodes
	{
		[LexiconDescription(-1, "Successful.")]
		Successful = 0
	}
}
