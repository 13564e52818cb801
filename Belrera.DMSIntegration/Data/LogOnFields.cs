/*
 * Enumerates logon input fields and the columns of a logon result table.
 */
namespace Belrera.DMSIntegration.Data
{
	[System.Serializable()]
	public enum LogOnFields
	{
		UserName = 0,
		Password,
		SalesId,
		HostName,
		DMSSessionId,
		ActualDMSOperator,
		ActualUserLanguage,
		ConsolidatedUserBuffer
	}

	public enum LogInResultTableColumns
	{
		/// <summary>
		/// SessionId is capped at 256; XMLContent has no length argument.
		/// </summary>
		[IntegrationResultTable( typeof(string), 256 )]
		SessionId = 0,
		[IntegrationResultTable( typeof(string) )]
		XMLContent
	}
}
