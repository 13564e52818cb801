using System;
using Belrera.Common.Languages;
using Belrera.DMSIntegration.Core.AddField;
using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.Core
{
	/// <summary>
	/// Texts shown for a field row in the transfer sequence editor and the Add Field dialog: its
	/// name, and an example of what it sends, formatted as the transfer would format it.
	/// </summary>
	public static class FieldDisplay
	{
		/// <summary>
		/// The translated name of the field type, followed by the value the row itself holds
		/// where the type has one, e.g. Text "ABC", Special Key ^{F5}, Delay 500. A stored type
		/// that is not a FieldType member is shown as stored.
		/// </summary>
		public static string GetName(DmsConnection.FieldRow field)
		{
			FieldType fieldType;
			if (!tryGetFieldType(field, out fieldType))
			{
				return field.FieldType;
			}

			string name = LexiconDescriptionAttribute.GetLexiconizedDescription(fieldType);
			switch (fieldType)
			{
				case FieldType.Text:
				case FieldType.PausePrompt:
					return string.Format("{0} \"{1}\"", name, field.CustomText);
				case FieldType.CharacterCode:
					return string.Format("{0} {1}", name, field.CharacterCode);
				case FieldType.SpecialKey:
					return string.Format("{0} {1}", name, getSpecialKey(field));
				case FieldType.Delay:
					return string.Format("{0} {1}", name, field.Delay);
				default:
					return name;
			}
		}

		/// <summary>
		/// What the field sends, with the row's format and layout applied. Keys that print nothing
		/// (Return, Tab, special keys, ...) and pauses are shown by name in square brackets.
		/// </summary>
		public static string GetExample(DmsConnection.FieldRow field, string franchiseCode)
		{
			FieldType fieldType;
			if (!tryGetFieldType(field, out fieldType))
			{
				return string.Empty;
			}

			string example;
			switch (fieldType)
			{
				case FieldType.Text:
					example = field.CustomText;
					break;
				case FieldType.CharacterCode:
					example = Convert.ToChar(field.CharacterCode).ToString();
					break;
				case FieldType.CurrentDateTime:
					try
					{
						example = DateTime.Now.ToString(field.CustomText);
					}
					catch (FormatException)
					{
						example = DateTime.Now.ToShortDateString();
					}
					break;
				case FieldType.Space:
					example = " ";
					break;
				case FieldType.Comma:
					example = ",";
					break;
				case FieldType.Return:
				case FieldType.Linefeed:
				case FieldType.Tab:
				case FieldType.SpecialKey:
				case FieldType.Delay:
				case FieldType.PausePrompt:
					return "[" + GetName(field) + "]";
				default:
					example = GetFieldExample(fieldType, franchiseCode);
					break;
			}

			return FieldFormatter.FormatField(field, example);
		}

		/// <summary>
		/// The example text of the field type for the franchise, or the one for all franchises;
		/// empty when the type has none.
		/// </summary>
		public static string GetFieldExample(FieldType fieldType, string franchiseCode)
		{
			return ExampleTextAttribute.GetExampleText(fieldType, franchiseCode) ?? string.Empty;
		}

		private static bool tryGetFieldType(DmsConnection.FieldRow field, out FieldType fieldType)
		{
			fieldType = FieldType.ItemNumber;
			if (string.IsNullOrEmpty(field.FieldType) || !Enum.IsDefined(typeof(FieldType), field.FieldType))
			{
				return false;
			}
			fieldType = (FieldType)Enum.Parse(typeof(FieldType), field.FieldType);
			return true;
		}

		/// <summary>
		/// The key in the SendKeys form FieldBuilder sends, e.g. "^+{F5}".
		/// </summary>
		private static string getSpecialKey(DmsConnection.FieldRow field)
		{
			return (field.IsSpecialKeyCtrl ? "^" : string.Empty)
				+ (field.IsSpecialKeyAlt ? "%" : string.Empty)
				+ (field.IsSpecialKeyShift ? "+" : string.Empty)
				+ "{" + field.SpecialKeyOption + "}";
		}
	}
}
