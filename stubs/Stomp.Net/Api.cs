// Stand-in for the third-party Stomp.Net library (not served by NuGet), written for this project from its
// callers in Belrera.DMSIntegration/DMSiStompMessaging. Only what those callers use is here.
using System;
using System.Collections.Generic;

namespace Stomp.Net
{
    public interface IStartStoppable
    {
        bool IsStarted { get; }

        void Start();

        void Stop();
    }

    /// <summary>
    /// A STOMP connection. CurrentConnectionResponseHeader holds the headers of the CONNECTED frame
    /// (e.g. "companies").
    /// </summary>
    public interface IConnection : IDisposable, IStartStoppable
    {
        IDictionary<string, string> CurrentConnectionResponseHeader { get; }

        event Action<Exception> ExceptionListener;

        ISession CreateSession(AcknowledgementMode acknowledgementMode);
    }

    public interface IDestination
    {
    }

    public interface IQueue : IDestination
    {
    }

    public interface ITopic : IDestination
    {
    }

    public interface ISession : IDisposable
    {
        IQueue GetQueue(string name);

        ITopic GetTopic(string name);

        IMessageConsumer CreateConsumer(IDestination destination);

        IMessageProducer CreateProducer(IDestination destination);

        IBytesMessage CreateBytesMessage(byte[] body);
    }

    public interface IMessageConsumer : IDisposable
    {
        event Action<IBytesMessage> Listener;
    }

    public interface IMessageProducer : IDisposable
    {
        MessageDeliveryMode DeliveryMode { get; set; }

        void Send(IBytesMessage message);
    }

    /// <summary>
    /// A MESSAGE received or a SEND to go out. Headers: on a received MESSAGE every header of the
    /// frame; on a SEND the headers to write besides destination and content-length.
    /// </summary>
    public interface IBytesMessage
    {
        byte[] Content { get; }

        string StompMessageId { get; }

        IDictionary<string, string> Headers { get; }
    }

    public enum AcknowledgementMode
    {
        AutoAcknowledge
    }

    public enum MessageDeliveryMode
    {
        Persistent,
        NonPersistent
    }

    public class StompConnectionSettings
    {
        /// <summary>
        /// True: destination names go on the wire as given. False: queue and topic names get the
        /// "/queue/" and "/topic/" prefixes.
        /// </summary>
        public bool SkipDestinationNameFormatting { get; set; }

        public bool SetHostHeader { get; set; } = true;

        public string HostHeaderOverride { get; set; }

        /// <summary>
        /// How long one CONNECT waits for CONNECTED.
        /// </summary>
        public TimeSpan RequestTimeout { get; set; } = TimeSpan.FromSeconds(30);

        /// <summary>
        /// How many times CONNECT is sent before the connection gives up.
        /// </summary>
        public int RequestRetry { get; set; } = 1;

        /// <summary>
        /// Extra headers of the CONNECT frame. Entries with a null value are left out.
        /// </summary>
        public Dictionary<string, string> ConnectionMessageHeaders { get; set; } = new Dictionary<string, string>();

        public StompTransportSettings TransportSettings { get; } = new StompTransportSettings();
    }

    public class StompTransportSettings
    {
        public bool UseLogging { get; set; }

        public bool UseInactivityMonitor { get; set; } = true;
    }

    /// <summary>
    /// A link to the broker. Command and Exception receive what the transport reads and the errors
    /// it meets; both must be set before Start.
    /// </summary>
    public interface ITransport : IStartStoppable, IDisposable
    {
        Action<ITransport, Stomp.Commands.ICommand> Command { get; set; }

        Action<ITransport, Exception> Exception { get; set; }

        TimeSpan Timeout { get; set; }

        TimeSpan AsyncTimeout { get; set; }

        bool IsFaultTolerant { get; }

        bool IsConnected { get; }

        Uri RemoteAddress { get; }

        Stomp.Transport.FutureResponse AsyncRequest(Stomp.Commands.ICommand command);

        object Narrow(Type type);

        void Oneway(Stomp.Commands.ICommand command);

        Stomp.Commands.Response Request(Stomp.Commands.ICommand command, TimeSpan timeout);
    }

    public interface ITransportFactory
    {
        ITransport CreateTransport(Uri location);
    }

    /// <summary>
    /// Runs Disposed once, on the first Dispose.
    /// </summary>
    public abstract class Disposable : IDisposable
    {
        private int _disposed;

        protected bool IsDisposed => this._disposed != 0;

        public void Dispose()
        {
            if (System.Threading.Interlocked.Exchange(ref this._disposed, 1) != 0)
            {
                return;
            }

            this.Disposed();
            GC.SuppressFinalize(this);
        }

        protected abstract void Disposed();
    }

    public interface ITracer
    {
        bool IsErrorEnabled { get; }

        bool IsWarnEnabled { get; }

        bool IsInfoEnabled { get; }

        bool IsFatalEnabled { get; }

        bool IsDebugEnabled { get; }

        bool IsTraceEnabled { get; }

        void Trace(string message);

        void Debug(string message);

        void Error(string message);

        void Fatal(string message);

        void Info(string message);

        void Warn(string message);
    }

    /// <summary>
    /// The library's log output; silent until Instance is set.
    /// </summary>
    public static class Tracer
    {
        public static ITracer Instance { get; set; }

        public static bool IsTraceEnabled => Instance?.IsTraceEnabled == true;

        public static bool IsDebugEnabled => Instance?.IsDebugEnabled == true;

        public static void Trace(string message)
        {
            if (IsTraceEnabled)
            {
                Instance.Trace(message);
            }
        }

        public static void Debug(string message)
        {
            if (IsDebugEnabled)
            {
                Instance.Debug(message);
            }
        }

        public static void Warn(string message)
        {
            if (Instance?.IsWarnEnabled == true)
            {
                Instance.Warn(message);
            }
        }
    }
}

namespace Stomp.Net.Utilities
{
    /// <summary>
    /// A value read and swapped under a lock.
    /// </summary>
    public class Atomic<T> where T : IComparable
    {
        private readonly object _lock = new object();
        private T _value;

        public Atomic(T value)
        {
            this._value = value;
        }

        public T Value
        {
            get
            {
                lock (this._lock)
                {
                    return this._value;
                }
            }
        }

        /// <summary>
        /// Sets newValue only when the current value equals expected; returns whether it did.
        /// </summary>
        public bool CompareAndSet(T expected, T newValue)
        {
            lock (this._lock)
            {
                if (!Equals(this._value, expected))
                {
                    return false;
                }

                this._value = newValue;
                return true;
            }
        }
    }
}
