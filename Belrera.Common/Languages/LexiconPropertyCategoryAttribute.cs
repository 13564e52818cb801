/*
 * Attribute for properties and fields that only passes a lexicon id and a default description on
 * to LexiconDescriptionAttribute.
 */
namespace Belrera.Common.Languages {
    [System.AttributeUsage(System.AttributeTargets.Property | System.AttributeTargets.Field)]
	public class LexiconPropertyCategoryAttribute : LexiconDescriptionAttribute {
		public LexiconPropertyCategoryAttribute(int lexiconId, string defaultDescription) : base(lexiconId, defaultDescription) {
		}
	}
}
