using System;

namespace Belrera.Common
{
	/// <summary>
	/// Provides an interface to log messages to the appropriate place(s).  Patches over some of the differences between
	/// Log4Net and Enterprise Library.
	/// </summary>
	public interface ILogger
	{
		/// <summary>
		/// Logs a message.
		/// </summary>
		/// <param name="message">Message to log.</param>
		void Write(string message);

		/// <summary>
		/// Logs an object message.  If the object is an exception, uses appropriate method.
		/// </summary>
		/// <param name="message">Message to log (perhaps an exception).</param>
		void Write(object message);
	}

	/// <summary>
	/// Provides a defined interface to exception logging.  Will only work in ways that are supported by both Log4Net and
	/// Enterprise Library.
	/// </summary>
	public interface IExceptionLogger : ILogger
	{
		/// <summary>
		/// <para>Logs an exception with message.</para>
		/// </summary>
		/// <param name="message">context-specific message that is passed with the exception.</param>
		/// <param name="e">the exception to log.</param>
		void Exception(object message, Exception e);

		/// <summary>
		/// <para>Logs an exception.</para>
		/// </summary>
		/// <param name="e">the exception to log.</param>
		void Exception(Exception e);
	}

	/// <summary>
	/// Provides an generic interface to informational logging, as informational logging is encapsulated in different
	/// ways in Log4Net and Enterprise Library.
	/// </summary>
	public interface IInfoLogger : ILogger
	{
		/// <summary>
		/// <para>Generic logging method that takes a format string and arguments.  Typically writes a debugging message.</para>
		/// </summary>
		/// <param name="message">Message to log (may contain placeholders to be filled in by values).</param>
		/// <param name="values">a <see langword="params" /> list of values that will be filled in
		/// for placeholders.</param>
		void Write(string message, params object[] values);

		/// <summary>
		/// <para>Standard method for tracing entry into a method.</para>
		/// </summary>
		/// <param name="values">a <see langword="params" /> list of parameters passed into the caller method.</param>
		void In(params object[] values);

		/// <summary>
		/// <para>Standard method for tracing exit from a method.</para>
		/// </summary>
		void Out();

		/// <summary>
		/// <para>Standard method for tracing exit from a method with a return value.</para>
		/// </summary>
		/// <param name="o">Value to be returned from method.</param>
		void Out(object o);

		/// <summary>
		/// <para>Standard method for tracing method exit with several output parameters in addition to
		/// a return value.</para>
		/// </summary>
		/// <param name="values">Values to be output from method, including return value.</param>
		void Out(params object [] values);

		/// <summary>
		/// Takes a plain message with no format values, unlike Write(string, params object[]).
		/// </summary>
		void Before(string message);
		/// <summary>
		/// Like the rest of this interface, it must be implementable over both Log4Net and
		/// Enterprise Library.
		/// </summary>
		void After(string message);
	}
}
