namespace Belrera.Common.Languages
{
	/// <summary>
	/// Looks up the text of a lexicon entry. There is no lexicon store to read translations from,
	/// so every entry reads as its default (English) text.
	/// </summary>
	public class TranslationManager
	{
		private static readonly TranslationManager instance = new TranslationManager();

		private TranslationManager()
		{
		}

		public static TranslationManager Instance
		{
			get { return instance; }
		}

		/// <summary>
		/// Returns the text of the lexicon entry lexiconId; defaultText when no translation is known.
		/// </summary>
		public string Translate(int lexiconId, string defaultText)
		{
			return defaultText;
		}
	}
}
