using System;
using System.Globalization;
using System.Threading;
using Belrera.Common;
using Belrera.DMSIntegration.Core.AddField;
using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.Core
{
	/// <summary>
	/// Applies the format options of a field row to the value FieldBuilder made for it: first the
	/// part number delimiter or the price format, then the case change, then the fixed-width
	/// layout. Never returns null.
	/// </summary>
	public static class FieldFormatter
	{
		/// <summary>
		/// The characters that split the parts of a part number. Each one is replaced by the
		/// delimiter chosen in FormatWith.
		/// </summary>
		private static readonly char[] partNumberDelimiters = { ' ', '\t', '-', '.', '*', '^', '/', '_', '\\' };

		public static string FormatField(DmsConnection.FieldRow field, string value)
		{
			string formattedField = value ?? string.Empty;

			// The format panels are offered for the item number (FormatWith) and the retail price
			// (FormatPrice) only.
			if (field.IsFormatWith)
			{
				if (field.FieldType == FieldType.ItemNumber.ToString())
				{
					formattedField = formatPartNumber(formattedField, field.FormatWithOption.StringToEnum(FormatWith.NoDelimiter));
				}
				else if (field.FieldType == FieldType.RetailPrice.ToString())
				{
					formattedField = formatPrice(formattedField, field.FormatWithOption.StringToEnum(FormatPrice.NoDelimiter));
				}
			}

			if (field.IsChangeCase)
			{
				formattedField = field.IsChangeCaseToLower ? formattedField.ToLower() : formattedField.ToUpper();
			}

			// A width of 0, the default of a delimited layout, leaves the value as it is.
			if ((field.IsFixedWidth || field.IsFixedWidthLayout) && field.FixedWidthSize > 0)
			{
				formattedField = layout(formattedField, field.FixedWidthSize,
					field.LayoutAlignTo.StringToEnum(AlignTo.Left), field.LayoutPadWith.StringToEnum(PadWith.Space));
			}

			return formattedField;
		}

		/// <summary>
		/// For example "F2WY 1007-A" gives "F2WY1007A" with NoDelimiter and "F2WY/1007/A" with Slash.
		/// </summary>
		private static string formatPartNumber(string partNumber, FormatWith formatWith)
		{
			string delimiter;
			switch (formatWith)
			{
				case FormatWith.Space: delimiter = " "; break;
				case FormatWith.Tab: delimiter = "\t"; break;
				case FormatWith.Dash: delimiter = "-"; break;
				case FormatWith.Dot: delimiter = "."; break;
				case FormatWith.Asterisk: delimiter = "*"; break;
				case FormatWith.Caret: delimiter = "^"; break;
				case FormatWith.Slash: delimiter = "/"; break;
				case FormatWith.Underscore: delimiter = "_"; break;
				case FormatWith.Backslash: delimiter = "\\"; break;
				default: delimiter = string.Empty; break;
			}

			return string.Join(delimiter, partNumber.Split(partNumberDelimiters, StringSplitOptions.RemoveEmptyEntries));
		}

		/// <summary>
		/// The price arrives in the currency format of the thread culture (see FieldBuilder), e.g.
		/// "$1,234.50" under en-US. NoDelimiter drops the group separator ("$1234.50"),
		/// NoCurrencySymbol the symbol ("1,234.50"), and the last option both ("1234.50").
		/// </summary>
		private static string formatPrice(string price, FormatPrice formatPrice)
		{
			NumberFormatInfo numberFormat = Thread.CurrentThread.CurrentCulture.NumberFormat;

			if (formatPrice == FormatPrice.NoDelimiter || formatPrice == FormatPrice.NoDelimiterNoCurrencySymbol)
			{
				price = price.Replace(numberFormat.CurrencyGroupSeparator, string.Empty);
			}

			if (formatPrice == FormatPrice.NoCurrencySymbol || formatPrice == FormatPrice.NoDelimiterNoCurrencySymbol)
			{
				price = price.Replace(numberFormat.CurrencySymbol, string.Empty).Trim();
			}

			return price;
		}

		/// <summary>
		/// Longer values are cut to the width from the left; shorter ones are padded on the side
		/// away from the alignment, e.g. "12" right-aligned in 5 with Zero gives "00012".
		/// </summary>
		private static string layout(string value, int width, AlignTo alignTo, PadWith padWith)
		{
			if (value.Length > width)
			{
				return value.Substring(0, width);
			}

			char padCharacter = padWith == PadWith.Zero ? '0' : ' ';
			return alignTo == AlignTo.Right ? value.PadLeft(width, padCharacter) : value.PadRight(width, padCharacter);
		}
	}
}
