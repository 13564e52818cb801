/*
 * Connects the Stomp.Net library's tracer interface to the application's Log facility. Each
 * IsXEnabled flag reads the matching Log level flag, and each method writes its message to the
 * matching Log level writer, so Stomp.Net's own tracing goes to the application log.
 */
using Belrera.Common;

namespace Belrera.DMSIntegration.DMSiStompMessaging.Stomp
{
    class StompTracer : global::Stomp.Net.ITracer
    {
        public bool IsErrorEnabled => Log.IsErrorEnabled;

        public bool IsWarnEnabled => Log.IsWarnEnabled;

        public bool IsInfoEnabled => Log.IsInfoEnabled;

        public bool IsFatalEnabled => Log.IsFatalEnabled;

        public bool IsDebugEnabled => Log.IsDebugEnabled;

        public bool IsTraceEnabled => Log.IsTraceEnabled;

        public void Trace(string message) { Log.Trace.Write(message); }
        public void Debug(string message) { Log.Debug.Write(message); }
        public void Error(string message) { ((ILogger)Log.Error).Write(message); }
        public void Fatal(string message) { ((ILogger)Log.Fatal).Write(message); }
        public void Info(string message) { Log.Info.Write(message); }
        public void Warn(string message) { Log.Warn.Write(message); }
    }
}
