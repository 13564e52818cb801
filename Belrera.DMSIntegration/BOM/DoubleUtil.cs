using System;

namespace Belrera.DMSIntegration.BOM
{
	/// <summary>
	/// Utility methods helpful for double numbers
	/// </summary>
	public static class DoubleUtil
	{
		/// <summary>
		/// If the value of self is NaN, then add zero to target instead, otherwise add self to target.
		/// </summary>
		/// <param name="self">The value that may be NaN</param>
		/// <param name="target">The number self will be added to</param>
		public static void AddNaNAsZeroTo(this double self, ref double target)
		{
			// Target is also treated as zero when NaN. Example: 2.5.AddNaNAsZeroTo(ref t) with t =
			// NaN sets t to 2.5.
			target = NanAsZero (self) + NanAsZero (target);
		}

		/// <summary>
		/// Returns NaN as zero
		/// </summary>
		/// <param name="self">The value that may be NaN</param>
		/// <returns>zero iff self is NaN, self otherwise</returns>
		public static double NanAsZero(this double self)
		{
			return double.IsNaN (self) ? 0.0 : self;
		}

		/// <summary>
		/// Convert NaN value into null
		/// </summary>
		/// <param name="self">This double value</param>
		/// <param name="formatProvider">format provider</param>
		/// <returns>returns null if the value is a double.nan, and the double formatted as a string otherwise returns it as a string</returns>
		public static string NanAsNull(this double self, IFormatProvider formatProvider = null)
		{
			// NaN maps to null instead of the text "NaN".
			if (double.IsNaN (self))
			{
				return null;
			}

			// Without a provider the current culture formats the value, so 1.5 may come out as
			// "1,5".
			return formatProvider == null ? self.ToString() : self.ToString(formatProvider);
		}
	}
}
