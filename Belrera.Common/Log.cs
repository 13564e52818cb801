using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace Belrera.Common
{
	/// <summary>
	/// The loggers every part writes to: Log.Error.Exception(...), Log.Info.Write(...) and so on.
	/// Each line carries a timestamp, the level and the thread, and goes to System.Diagnostics.Trace
	/// and to Logs/&lt;program&gt;.log under Paths.BelreraApplicationData. The lowest level written comes
	/// from the optional appSettings key "LogLevel" (Trace, Debug, Info, Warn, Error, Fatal or Off);
	/// without it Info and above are written.
	/// </summary>
	public static class Log
	{
		private enum Level { Trace, Debug, Info, Warn, Error, Fatal, Off }

		private static readonly Level minimumLevel = readMinimumLevel();
		private static readonly object fileLock = new object();
		private static string logFile;

		public static readonly IExceptionLogger Fatal = new Logger(Level.Fatal);
		public static readonly IExceptionLogger Error = new Logger(Level.Error);
		public static readonly IExceptionLogger Warn = new Logger(Level.Warn);
		public static readonly IInfoLogger Info = new Logger(Level.Info);
		public static readonly IInfoLogger Debug = new Logger(Level.Debug);
		public static readonly IInfoLogger Trace = new Logger(Level.Trace);

		public static bool IsFatalEnabled { get { return isEnabled(Level.Fatal); } }
		public static bool IsErrorEnabled { get { return isEnabled(Level.Error); } }
		public static bool IsWarnEnabled { get { return isEnabled(Level.Warn); } }
		public static bool IsInfoEnabled { get { return isEnabled(Level.Info); } }
		public static bool IsDebugEnabled { get { return isEnabled(Level.Debug); } }
		public static bool IsTraceEnabled { get { return isEnabled(Level.Trace); } }

		private static bool isEnabled(Level level)
		{
			return level >= minimumLevel;
		}

		private static Level readMinimumLevel()
		{
			Level level;
			try
			{
				if (Enum.TryParse(ApplicationConfigSettings.Instance["LogLevel"], true, out level))
				{
					return level;
				}
			}
			catch
			{
				// An unreadable configuration leaves the default level.
			}
			return Level.Info;
		}

		private static void write(Level level, string message)
		{
			if (!isEnabled(level))
			{
				return;
			}
			string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1,-5} [{2}] {3}", DateTime.Now,
				level.ToString().ToUpperInvariant(), Thread.CurrentThread.ManagedThreadId, message);
			System.Diagnostics.Trace.WriteLine(line);
			lock (fileLock)
			{
				try
				{
					if (logFile == null)
					{
						string folder = Path.Combine(Paths.BelreraApplicationData, "Logs");
						Directory.CreateDirectory(folder);
						logFile = Path.Combine(folder, Process.GetCurrentProcess().ProcessName + ".log");
					}
					File.AppendAllText(logFile, line + Environment.NewLine);
				}
				catch
				{
					// Logging never fails its caller; the line has still gone to Trace.
				}
			}
		}

		private sealed class Logger : IExceptionLogger, IInfoLogger
		{
			private readonly Level level;

			public Logger(Level level)
			{
				this.level = level;
			}

			public void Write(string message)
			{
				write(level, message);
			}

			public void Write(object message)
			{
				write(level, Convert.ToString(message));
			}

			public void Write(string message, params object[] values)
			{
				if (!isEnabled(level))
				{
					return;
				}
				string text;
				try
				{
					text = (values == null || values.Length == 0) ? message : string.Format(message, values);
				}
				catch (FormatException)
				{
					text = message + " " + join(values);
				}
				write(level, text);
			}

			public void Exception(object message, Exception e)
			{
				write(level, message + (e == null ? string.Empty : Environment.NewLine + e));
			}

			public void Exception(Exception e)
			{
				write(level, Convert.ToString(e));
			}

			// Entry and exit are method tracing, so they are written at the Trace level whichever
			// logger they are called on.
			public void In(params object[] values)
			{
				if (IsTraceEnabled)
				{
					write(Level.Trace, "Entering " + callerName() + "(" + join(values) + ")");
				}
			}

			public void Out()
			{
				if (IsTraceEnabled)
				{
					write(Level.Trace, "Leaving " + callerName());
				}
			}

			public void Out(object o)
			{
				if (IsTraceEnabled)
				{
					write(Level.Trace, "Leaving " + callerName() + " returning " + o);
				}
			}

			public void Out(params object[] values)
			{
				if (IsTraceEnabled)
				{
					write(Level.Trace, "Leaving " + callerName() + " with (" + join(values) + ")");
				}
			}

			public void Before(string message)
			{
				write(level, "Before " + message);
			}

			public void After(string message)
			{
				write(level, "After " + message);
			}

			private static string join(object[] values)
			{
				return (values == null) ? string.Empty : string.Join(", ", values.Select(v => Convert.ToString(v)));
			}

			/// <summary>
			/// The method that called In or Out: two frames up from here.
			/// </summary>
			private static string callerName()
			{
				System.Reflection.MethodBase method = new StackFrame(2).GetMethod();
				return (method == null) ? "?" : method.DeclaringType?.Name + "." + method.Name;
			}
		}
	}
}
