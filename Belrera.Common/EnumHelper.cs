/*
 * Extension methods that parse a string into an enum value ignoring case, returning the given
 * default (or the type's default) when the string is null, empty or cannot be parsed.
 */
namespace Belrera.Common
{
	using System;

	/// <summary>
	/// Summary description for EnumHelper.
	/// </summary>
	public static class EnumHelper
	{
		public static TEnum StringToEnum<TEnum>(this string value)
		{
			return StringToEnum<TEnum>(value, default(TEnum));
		}
		public static TEnum StringToEnum<TEnum>(this string value, TEnum defaultValue)
		{
			TEnum result = defaultValue;
			try
			{
				if (value != null
					&& value.Length > 0)
				{
					result = (TEnum)Enum.Parse(typeof(TEnum), value, true);
				}
			}
			catch
			{
				result = defaultValue;
			}
			return result;
		}
	}
}
