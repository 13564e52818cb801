using Belrera.Common.Languages;

namespace Belrera.DMSIntegration.Data
{
	/// <summary>
	/// Error status of the USR_LOGON and USR_LOGOFF responses.
	/// </summary>
	public enum MMPLogOnOffReturnCodes
	{
		[LexiconDescription(-1, "Successful.")]
		Successful = 0,
		[LexiconDescription(-1, "The DMS does not know this user.")]
		UnknownUser,
		[LexiconDescription(-1, "The DMS log on password is not correct.")]
		IncorrectLogonPassword
	}
}
