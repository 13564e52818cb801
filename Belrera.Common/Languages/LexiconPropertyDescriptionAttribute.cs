/*
 * Attribute for properties and fields that adds nothing of its own, forwarding a lexicon id and a
 * default description to LexiconDescriptionAttribute.
 */
namespace Belrera.Common.Languages {
    [System.AttributeUsage(System.AttributeTargets.Property | System.AttributeTargets.Field)]
	public class LexiconPropertyDescriptionAttribute : LexiconDescriptionAttribute {
		public LexiconPropertyDescriptionAttribute(int lexiconId, string defaultDescription) : base(lexiconId, defaultDescription) {
		}
	}
}
