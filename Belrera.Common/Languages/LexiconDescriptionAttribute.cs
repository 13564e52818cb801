using System;
using System.Reflection;

namespace Belrera.Common.Languages
{
	/// <summary>
	/// Gives an enum member (or property) a lexicon id and the default text shown for it. The text is
	/// looked up through TranslationManager.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
	public class LexiconDescriptionAttribute : Attribute
	{
		private int lexiconId;
		private string defaultText;
		private string context;

		public LexiconDescriptionAttribute() : this(-1, null)
		{
		}

		public LexiconDescriptionAttribute(int _id) : this(_id, null)
		{
		}

		public LexiconDescriptionAttribute(int _id, string _defaultText)
		{
			lexiconId = _id;
			defaultText = _defaultText;
		}

		/// <summary>
		/// Where the text is shown; a note for translators.
		/// </summary>
		public string Context
		{
			get { return context; }
			set { context = value; }
		}

		/// <summary>
		/// The translated text of this entry.
		/// </summary>
		public string Description
		{
			get { return TranslationManager.Instance.Translate(lexiconId, defaultText); }
		}

		/// <summary>
		/// Returns the translated text of an enum value, formatted with args when any are given: the
		/// texts mark them as {0}, {1} or as [x], [y], [z]. A value without an attribute or without
		/// text gives its name.
		/// </summary>
		private static readonly string[] markers = { "[x]", "[y]", "[z]" };

		public static string GetLexiconizedDescription(object enumValue, params object[] args)
		{
			Enum value = enumValue as Enum;
			LexiconDescriptionAttribute attribute = (value == null) ? null : GetLexiconDescriptionAttribute(value);
			string text = (attribute == null) ? null : attribute.Description;
			if (string.IsNullOrEmpty(text))
			{
				text = enumValue.ToString();
			}
			if (args != null && args.Length > 0)
			{
				text = string.Format(text, args);
				for (int i = 0; i < args.Length && i < markers.Length; i++)
				{
					text = text.Replace(markers[i], Convert.ToString(args[i]));
				}
			}
			return text;
		}

		/// <summary>
		/// Returns the attribute (or a derived one) of an enum value; null when it has none.
		/// </summary>
		public static LexiconDescriptionAttribute GetLexiconDescriptionAttribute(Enum value)
		{
			return GetLexiconDescriptionAttribute(value.ToString(), value.GetType());
		}

		/// <summary>
		/// Returns the attribute (or a derived one) of the enum member enumName; null when the member
		/// does not exist or has none.
		/// </summary>
		public static LexiconDescriptionAttribute GetLexiconDescriptionAttribute(string enumName, Type enumType)
		{
			FieldInfo field = (enumName == null) ? null : enumType.GetField(enumName, BindingFlags.Public | BindingFlags.Static);
			if (field == null)
			{
				return null;
			}
			return (LexiconDescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(LexiconDescriptionAttribute));
		}
	}

	/// <summary>
	/// Lets callers write value.GetLexiconizedDescription() on any enum value.
	/// </summary>
	public static class LexiconDescriptionExtensions
	{
		public static string GetLexiconizedDescription(this Enum value, params object[] args)
		{
			return LexiconDescriptionAttribute.GetLexiconizedDescription(value, args);
		}
	}
}
