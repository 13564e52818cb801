namespace Belrera.DMSIntegration.BOM
{
	using System;

	/// <summary>
	/// Thrown when order data cannot be shaped as required (e.g. mixed item types in a section).
	/// </summary>
	public class BadDataException : Exception
	{
		public BadDataException(string message)
			: base(message)
		{
		}
	}
}
