using Belrera.Common.Languages;

namespace Belrera.DMSIntegration.Data
{
	/// <summary>
	/// Text for an error status that the return code enum of the message does not declare.
	/// </summary>
	public enum UnknownReturnCode
	{
		[LexiconDescription(-1, "The DMS returned an unknown error status: ")]
		DieToUnknownErrorOccuringAtUnknownReturnCode = 0
	}
}
