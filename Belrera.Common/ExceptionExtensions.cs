using System;

namespace Belrera.Common
{
	/// <summary>
	/// Extends <see cref="Exception"/> to revert to the very first exception in the stack.
	/// </summary>
	public static class ExceptionExtensions
	{
		/// <summary>
		/// Reverts to the first exception in the stack, i.e. the innermost one.
		/// </summary>
		public static Exception GetOriginalException(this Exception ex)
		{
			// Returns ex itself when there is no inner exception; otherwise it follows the chain
			// to its end.
			if (ex.InnerException == null)
			{
				return ex;
			}
			return GetOriginalException(ex.InnerException);
		}
	}
}
