using System;
using System.Collections.Generic;

namespace Belrera.Common
{
	/// <summary>
	/// Checks a value before work goes on: value.Expect(...).Return(whenTrue, whenFalse). A failed
	/// check is logged with the caller's name and gives the whenFalse result.
	/// </summary>
	public static class AssertionExtension
	{
		public static Assertion Expect<T>(this T actual, string name, T expected)
		{
			return new Assertion(EqualityComparer<T>.Default.Equals(actual, expected)
				? null
				: string.Format("{0} is '{1}' but '{2}' was expected", name, actual, expected));
		}

		public static Assertion NotExpect<T>(this T actual, string name, T unexpected)
		{
			return new Assertion(EqualityComparer<T>.Default.Equals(actual, unexpected)
				? string.Format("{0} is '{1}', which was not expected", name, actual)
				: null);
		}

		/// <summary>
		/// Fails on the first check whose actual value equals its unexpected value.
		/// </summary>
		public static Assertion NotExpectAny<T>(this IEnumerable<(string Name, T Actual, T Unexpected)> checks)
		{
			foreach ((string Name, T Actual, T Unexpected) check in checks)
			{
				Assertion assertion = check.Actual.NotExpect(check.Name, check.Unexpected);
				if (!assertion.Passed)
				{
					return assertion;
				}
			}
			return new Assertion(null);
		}
	}

	/// <summary>
	/// The outcome of a check made through AssertionExtension.
	/// </summary>
	public class Assertion
	{
		private readonly string failure;

		public Assertion(string failure)
		{
			this.failure = failure;
		}

		public bool Passed
		{
			get { return failure == null; }
		}

		/// <summary>
		/// whenTrue's result when the check passed; otherwise the failure is logged and whenFalse's
		/// result is returned.
		/// </summary>
		public TResult Return<TResult>(Func<TResult> whenTrue, Func<TResult> whenFalse, string callerName = null)
		{
			if (Passed)
			{
				return whenTrue();
			}
			Log.Warn.Write(callerName + ": " + failure);
			return whenFalse();
		}
	}
}
