using Belrera.Common.Languages;
using static Belrera.DMSIntegration.Data.DmsConnection;


namespace Belrera.DMSIntegration.Core.AddField
{
	/// <summary>
	/// Lowercase has value 0, so an unset ChangeCaseTo means lowercase.
	/// </summary>
	public enum ChangeCaseTo { [LexiconDescription(6335, "lowercase", Context = "Add Field Change Case To: lowercase combo option")] Lowercase, [LexiconDescription(6483, "UPPERCASE", Context = "Add Field Change Case To: uppercase combo option")] Uppercase };
	public delegate void FieldLayoutDelegate(Configuration config, FieldRow row);
}
