namespace Belrera.DMSIntegration.Data
{
	/// <summary>
	/// Field types of an MMP specification (the "type" attribute of a field, case-insensitive).
	/// </summary>
	public enum MessageFieldTypes
	{
		String = 0,
		Int,
		Short,
		Decimal,
		Float,
		/// <summary>
		/// A fixed set of sub fields in one field, split by the structured field delimiter.
		/// </summary>
		Structured,
		/// <summary>
		/// Records written in line, each one ended by the record delimiter.
		/// </summary>
		RecordCollection,
		/// <summary>
		/// Records held in one field, split by the repeating record and repeating field delimiters.
		/// </summary>
		StaticRecordCollection
	}
}
