// Stand-in for the third-party Stomp.Net library (not served by NuGet), written for this project from its
// callers in Belrera.DMSIntegration/DMSiStompMessaging (StompClient, StompSender, DMSiClient).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Stomp.Net.Stomp.Commands;

namespace Stomp.Net.Stomp
{
    /// <summary>
    /// One STOMP connection over a transport. Start sends CONNECT and waits for CONNECTED; MESSAGE
    /// frames go to the consumer named by their subscription header.
    /// </summary>
    public class Connection : Disposable, IConnection
    {
        private readonly object _startStopLock = new object();
        private readonly ConcurrentDictionary<string, MessageConsumer> _consumers = new ConcurrentDictionary<string, MessageConsumer>();
        private int _nextSubscriptionId;
        private volatile bool _started;

        public Connection(Uri brokerUri, ITransport transport, StompConnectionSettings settings)
        {
            this.BrokerUri = brokerUri;
            this.Transport = transport;
            this.Settings = settings;
        }

        public Uri BrokerUri { get; }

        public ITransport Transport { get; }

        public StompConnectionSettings Settings { get; }

        public IDictionary<string, string> CurrentConnectionResponseHeader { get; private set; } = new Dictionary<string, string>();

        public bool IsStarted => this._started;

        public event Action<Exception> ExceptionListener;

        public ISession CreateSession(AcknowledgementMode acknowledgementMode)
        {
            return new Session(this, acknowledgementMode);
        }

        /// <summary>
        /// Sends CONNECT (with Settings.ConnectionMessageHeaders) and waits Settings.RequestTimeout for
        /// CONNECTED, up to Settings.RequestRetry times. Throws when the broker answers ERROR or never
        /// answers.
        /// </summary>
        public void Start()
        {
            lock (this._startStopLock)
            {
                if (this._started)
                {
                    return;
                }

                this.Transport.Command = this.OnCommand;
                this.Transport.Exception = this.OnException;
                if (!this.Transport.IsStarted)
                {
                    this.Transport.Start();
                }

                Response response = null;
                var attempts = Math.Max(1, this.Settings.RequestRetry);
                for (var attempt = 1; attempt <= attempts && response == null; attempt++)
                {
                    var connect = new ConnectionInfo();
                    foreach (var header in this.Settings.ConnectionMessageHeaders ?? new Dictionary<string, string>())
                    {
                        connect.Headers[header.Key] = header.Value;
                    }

                    response = this.Transport.Request(connect, this.Settings.RequestTimeout);
                    if (response == null)
                    {
                        Tracer.Warn($"No CONNECTED from {this.BrokerUri} within {this.Settings.RequestTimeout} (attempt {attempt} of {attempts}).");
                    }
                }

                if (response is ExceptionResponse error)
                {
                    throw new StompException("The broker refused the connection: " + error.Message);
                }

                if (!(response is ConnectedResponse))
                {
                    throw new TimeoutException($"No CONNECTED from {this.BrokerUri} after {attempts} attempt(s).");
                }

                this.CurrentConnectionResponseHeader = new Dictionary<string, string>(response.Headers);
                this._started = true;
            }
        }

        /// <summary>
        /// Sends DISCONNECT and stops the transport.
        /// </summary>
        public void Stop()
        {
            lock (this._startStopLock)
            {
                if (!this._started)
                {
                    return;
                }

                this._started = false;

                try
                {
                    this.Transport.Oneway(new ShutdownInfo());
                }
                catch (Exception exc)
                {
                    Tracer.Warn("Could not send DISCONNECT: " + exc.Message);
                }

                this._consumers.Clear();
                this.Transport.Stop();
            }
        }

        protected override void Disposed()
        {
            try
            {
                this.Stop();
            }
            finally
            {
                this.Transport.Stop();
                this.Transport.Dispose();
            }
        }

        internal string NextSubscriptionId()
        {
            return "sub-" + Interlocked.Increment(ref this._nextSubscriptionId);
        }

        internal void AddConsumer(MessageConsumer consumer)
        {
            this._consumers[consumer.SubscriptionId] = consumer;
        }

        internal void RemoveConsumer(MessageConsumer consumer)
        {
            this._consumers.TryRemove(consumer.SubscriptionId, out _);
        }

        private void OnCommand(ITransport transport, ICommand command)
        {
            switch (command)
            {
                case BytesMessage message:
                    if (message.SubscriptionId != null && this._consumers.TryGetValue(message.SubscriptionId, out var consumer))
                    {
                        consumer.Session.Dispatch(consumer, message);
                    }
                    else
                    {
                        Tracer.Warn("MESSAGE for unknown subscription " + message.SubscriptionId + " dropped.");
                    }
                    break;

                case ConnectionError error:
                    this.RaiseException(new StompException(error.Message));
                    break;

                default:
                    Tracer.Trace("Ignored " + command);
                    break;
            }
        }

        private void OnException(ITransport transport, Exception exception)
        {
            // Before CONNECTED the failure surfaces through Start instead.
            if (this._started)
            {
                this.RaiseException(exception);
            }
            else
            {
                Tracer.Warn("Transport failed before the connection started: " + exception.Message);
            }
        }

        private void RaiseException(Exception exception)
        {
            try
            {
                this.ExceptionListener?.Invoke(exception);
            }
            catch (Exception exc)
            {
                Tracer.Warn("ExceptionListener failed: " + exc);
            }
        }
    }

    /// <summary>
    /// Creates destinations, consumers (SUBSCRIBE) and producers (SEND) on its connection. Received
    /// messages are handed to the listeners one after another, away from the transport's read thread.
    /// </summary>
    public class Session : ISession
    {
        private readonly object _dispatchLock = new object();
        private readonly List<MessageConsumer> _consumers = new List<MessageConsumer>();
        private Task _dispatchTail = Task.CompletedTask;

        public Session(Connection connection, AcknowledgementMode acknowledgementMode)
        {
            this.Connection = connection;
            this.AcknowledgementMode = acknowledgementMode;
        }

        public Connection Connection { get; }

        public AcknowledgementMode AcknowledgementMode { get; }

        public IQueue GetQueue(string name)
        {
            return new StompQueue(name);
        }

        public ITopic GetTopic(string name)
        {
            return new StompTopic(name);
        }

        public IMessageConsumer CreateConsumer(IDestination destination)
        {
            var consumer = new MessageConsumer(this, this.Connection.NextSubscriptionId(), destination);
            this.Connection.AddConsumer(consumer);

            try
            {
                this.Connection.Transport.Oneway(new ConsumerInfo { SubscriptionId = consumer.SubscriptionId, Destination = destination, AckMode = this.AcknowledgementMode });
            }
            catch
            {
                this.Connection.RemoveConsumer(consumer);
                throw;
            }

            lock (this._consumers)
            {
                this._consumers.Add(consumer);
            }

            return consumer;
        }

        public IMessageProducer CreateProducer(IDestination destination)
        {
            return new MessageProducer(this, destination);
        }

        public IBytesMessage CreateBytesMessage(byte[] body)
        {
            return new BytesMessage { Content = body ?? new byte[0] };
        }

        /// <summary>
        /// Unsubscribes every consumer of this session.
        /// </summary>
        public void Dispose()
        {
            MessageConsumer[] consumers;
            lock (this._consumers)
            {
                consumers = this._consumers.ToArray();
            }

            foreach (var consumer in consumers)
            {
                consumer.Dispose();
            }
        }

        internal void Dispatch(MessageConsumer consumer, BytesMessage message)
        {
            lock (this._dispatchLock)
            {
                this._dispatchTail = this._dispatchTail.ContinueWith(_ => consumer.Deliver(message), TaskScheduler.Default);
            }
        }

        internal void Remove(MessageConsumer consumer)
        {
            lock (this._consumers)
            {
                this._consumers.Remove(consumer);
            }
        }
    }

    /// <summary>
    /// One subscription. Dispose sends UNSUBSCRIBE while the connection is up.
    /// </summary>
    public class MessageConsumer : IMessageConsumer
    {
        private int _disposed;

        internal MessageConsumer(Session session, string subscriptionId, IDestination destination)
        {
            this.Session = session;
            this.SubscriptionId = subscriptionId;
            this.Destination = destination;
        }

        public Session Session { get; }

        public string SubscriptionId { get; }

        public IDestination Destination { get; }

        public event Action<IBytesMessage> Listener;

        public void Dispose()
        {
            if (Interlocked.Exchange(ref this._disposed, 1) != 0)
            {
                return;
            }

            this.Session.Remove(this);
            var connection = this.Session.Connection;
            connection.RemoveConsumer(this);

            if (connection.IsStarted && connection.Transport.IsConnected)
            {
                try
                {
                    connection.Transport.Oneway(new RemoveInfo { SubscriptionId = this.SubscriptionId });
                }
                catch (Exception exc)
                {
                    Tracer.Warn("Could not unsubscribe " + this.Destination + ": " + exc.Message);
                }
            }
        }

        internal void Deliver(BytesMessage message)
        {
            if (this._disposed != 0)
            {
                return;
            }

            try
            {
                this.Listener?.Invoke(message);
            }
            catch (Exception exc)
            {
                Tracer.Warn("Message listener of " + this.Destination + " failed: " + exc);
            }
        }
    }

    /// <summary>
    /// Sends messages to one destination.
    /// </summary>
    public class MessageProducer : IMessageProducer
    {
        private readonly Session _session;
        private readonly IDestination _destination;

        internal MessageProducer(Session session, IDestination destination)
        {
            this._session = session;
            this._destination = destination;
        }

        public MessageDeliveryMode DeliveryMode { get; set; } = MessageDeliveryMode.Persistent;

        public void Send(IBytesMessage message)
        {
            var frame = message as BytesMessage;
            if (frame == null)
            {
                frame = new BytesMessage { Content = message.Content };
                foreach (var header in message.Headers)
                {
                    frame.Headers[header.Key] = header.Value;
                }
            }

            frame.Destination = this._destination;
            frame.DeliveryMode = this.DeliveryMode;
            this._session.Connection.Transport.Oneway(frame);
        }

        public void Dispose()
        {
            // Nothing to release: a STOMP producer holds no broker state.
        }
    }

    public abstract class Destination : IDestination
    {
        protected Destination(string physicalName)
        {
            this.PhysicalName = physicalName;
        }

        public string PhysicalName { get; }

        public override string ToString() => this.PhysicalName;
    }

    public class StompQueue : Destination, IQueue
    {
        public StompQueue(string name) : base(name)
        {
        }
    }

    public class StompTopic : Destination, ITopic
    {
        public StompTopic(string name) : base(name)
        {
        }
    }
}
