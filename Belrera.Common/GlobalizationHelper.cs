using System.Globalization;

namespace Belrera.Common
{
	/// <summary>
	/// Reads numbers that may have been written with either '.' or ',' as the decimal separator.
	/// </summary>
	public static class GlobalizationHelper
	{
		/// <summary>
		/// The number in value; 0 when it is not a number.
		/// </summary>
		public static double ConvertToDouble(string value)
		{
			return ConvertToDouble(value, 0);
		}

		/// <summary>
		/// The number in value; defaultValue when it is not a number.
		/// </summary>
		public static double ConvertToDouble(string value, double defaultValue)
		{
			double result;
			if (value == null)
			{
				return defaultValue;
			}
			value = value.Trim();
			if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result)
				|| double.TryParse(value, NumberStyles.Float, CultureInfo.CurrentCulture, out result)
				|| double.TryParse(value.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out result))
			{
				return result;
			}
			return defaultValue;
		}
	}
}
