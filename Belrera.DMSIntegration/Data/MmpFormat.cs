namespace Belrera.DMSIntegration.Data
{
	/// <summary>
	/// Format of the MMP messages of a specification (the "format" attribute of its root).
	/// </summary>
	public enum MmpFormat
	{
		/// <summary>
		/// Text messages made of the delimiters of the specification.
		/// </summary>
		Delimited = 0,
		Xml,
		/// <summary>
		/// Delimited messages sent as Unicode text.
		/// </summary>
		UnicodeDelphi
	}
}
