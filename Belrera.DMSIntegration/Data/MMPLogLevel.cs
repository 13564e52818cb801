namespace Belrera.DMSIntegration.Data
{
	/// <summary>
	/// Amount of MMP logging, read from the MMPLogLevel configuration setting.
	/// </summary>
	public enum MMPLogLevel
	{
		None = 0,
		Normal,
		Detailed
	}
}
