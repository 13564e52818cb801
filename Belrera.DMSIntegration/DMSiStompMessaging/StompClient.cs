/*
 * Keeps one process-wide STOMP connection to the regional web socket server and sends every
 * incoming message to a processing pool. Connect verifies the ZENNETRA token and opens the
 * connection with installation and role headers. It then stores the companies returned in the
 * connect response, creates a session, and subscribes the reply queue and one topic per configured
 * company. A reader-writer lock serialises connecting, disconnecting and server flipping, while
 * three interlocked flags track the connected, user-disconnecting and reconnecting states.
 * Failures and connection errors hand off to a retry scheduler, and a one-shot timer periodically
 * drops the connection and reconnects at once.
 */
using Belrera.Common;
using Belrera.DMSIntegration.Core;
using Belrera.DMSIntegration.Data;
using Belrera.DMSIntegration.DMSiStompMessaging.Connectivity;
using Belrera.DMSIntegration.DMSiStompMessaging.Processor;
using Belrera.DMSIntegration.DMSiStompMessaging.Stomp;
using Newtonsoft.Json;
using Stomp.Net;
using Stomp.Net.Stomp;
using Stomp.Net.Stomp.Protocol;
using Stomp.Net.Stomp.Transport;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace Belrera.DMSIntegration.DMSiStompMessaging
{
    public class StompClient
    {
        /// <summary>
        /// ExecutionAndPublication runs the private constructor once, even when several threads
        /// read Instance for the first time together, so config handlers and the timer are
        /// registered only once.
        /// </summary>
        private static Lazy<StompClient> _instance = new Lazy<StompClient>(() => new StompClient(), LazyThreadSafetyMode.ExecutionAndPublication);
        private static readonly TimeSpan _requestTimeout = TimeSpan.FromSeconds(5);

        /// <summary>
        /// To capture the context, you can set the parent form. Must set before invoke the first method of this class.
        /// </summary>
        public static Form ParentForm { get; set; } = new Form();
        public static StompClient Instance => _instance.Value;

        private WSConnectionFactory _connectionFactory;
        private IConnection _connection;
        private Session _session;

        private IMessageConsumer _replyChannelSubscription;
        /// <summary>
        /// Keyed by the same string as StompConfig.Companies and StompCompanyInfo.Topic; entries
        /// are removed on company removal, on resync, or all at once by Disconnected.
        /// </summary>
        private ConcurrentDictionary<string /* company id/ topic */, IMessageConsumer> _companyRelatedSubscriptions = new ConcurrentDictionary<string, IMessageConsumer>();


        private System.Threading.Timer _flipServerTimer;

        private RetryScheduler _retryConnectionScheduler;


        private IWireFormat _debugWireFormat = new StompWireFormat();


        #region Constructor and stomp config

        private StompClient()
        {
            // The scheduler calls ReconnectIfDisconnected. It starts with NeverRetry and follows
            // another schedule only after a caller assigns one through the RetrySchedule property.
            this._retryConnectionScheduler = new RetryScheduler(ReconnectIfDisconnected, RetrySchedule.NeverRetry);
            // Created with infinite due time and period, so it does not fire until
            // InitiateFlippingTimer sets a delay; the client itself is passed as the state.
            this._flipServerTimer = new System.Threading.Timer(FlipServer, this, Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
            StompConfig.NameChanged += this.StompConfig_NameChanged; 
            StompConfig.CompanyRemoved += this.StompConfig_CompanyRemoved;
        }


        private void StompConfig_CompanyRemoved(object sender, StompCompanyInfo removedCompany)
        {
            this.TryUnsubscribeCompanyTopic(removedCompany);
        }

        private void TryUnsubscribeCompanyTopic(StompCompanyInfo removedCompany)
        {
            // A null company, or one without a topic, has no subscription key, so there is nothing
            // to remove.
            if (string.IsNullOrEmpty(removedCompany?.Topic))
            {
                return;
            }

            // TryRemove takes the entry out before disposal, so removing the same topic a second
            // time finds nothing and does nothing.
            if (this._companyRelatedSubscriptions.TryRemove(removedCompany.Topic, out var subscription) && subscription != null)
            {
                try
                {
                    // The listener is detached before disposal. Any error from either step is only
                    // logged, so handling a company removal never fails because of its
                    // subscription.
                    subscription.Listener -= this.MessageReceived;
                    subscription.Dispose();
                }
                catch (Exception exc)
                {
                    Belrera.Common.Log.Warn.Write(exc);
                }
            }
        }

        public void TrySubscribeUnsubscribeCompanies()
        {
            // ToList takes a snapshot of the keys so entries can be removed inside the loop;
            // topics no longer in StompConfig.Companies are unsubscribed before new ones are
            // added.
            foreach (var topic in this._companyRelatedSubscriptions.Keys.ToList())
            {
                if (StompConfig.Companies.ContainsKey(topic) == false 
                    && this._companyRelatedSubscriptions.TryRemove(topic, out var subscription) 
                    && subscription != null)
                {
                    subscription.Listener -= this.MessageReceived;
                    subscription.Dispose();
                }
            }

            // TrySubscribe uses GetOrAdd, so a topic that already has a consumer keeps it and only
            // new topics get one; this pass uses the current session.
            foreach (var topic in StompConfig.Companies.Keys)
            {
                this.TrySubscribe(topic);
            }
        }

        private void StompConfig_NameChanged(object sender, EventArgs e)
        {
            this.SendInstanceName();
        }

        public void Reconnect()
        {
            // Logs the caller's stack trace, then runs the same drop-and-reconnect path the flip
            // timer uses, including its skip when another connect or flip is running.
            Belrera.Common.Log.Info.Write($"Reconnecting server...\r\n" + new StackTrace(true).ToString());
            this.FlipServer(null);
        }

        private void SendInstanceName()
        {
        }

        #endregion

        #region Status and related public properties

        public event EventHandler<CancelEventArgs> OnZENNETRATokenRequired;


        public RetrySchedule RetrySchedule
        {
            get => this._retryConnectionScheduler.Schedule;
            set => this._retryConnectionScheduler.Schedule = value;
        }


        public bool IsConnected
        {
            get
            {
                // This CompareExchange with 0 and 0 never changes the value, and its result is
                // discarded; it only acts as a full memory barrier before the field is read.
                Interlocked.CompareExchange(ref this._isConnected, 0, 0);
                return this._isConnected != 0;
            }

            // Swaps only from the opposite value. Since the field only ever holds 0 or 1, the net
            // effect is to assign the requested value, and assigning the current value changes
            // nothing.
            private set => Interlocked.CompareExchange(ref this._isConnected, value ? 1 : 0, value ? 0 : 1);
        }

        public Session Session => this._session;

        /// <summary>
        /// Bounds for the random delay before each server flip, read from application settings when
        /// the singleton is created.
        /// </summary>
        public (TimeSpan Min, TimeSpan Max) ServerFlippingTime { get; set; } = (Belrera.Common.ApplicationConfigSettings.ServerFlipMin, Belrera.Common.ApplicationConfigSettings.ServerFlipMax);

        #endregion

        protected bool IsUserDisconnecting
        {
            get
            {
                Interlocked.CompareExchange(ref this._isUserDisconnecting, 0, 0);
                return this._isUserDisconnecting != 0;
            }

            // Uses the same 0/1 swap as IsConnected; the flag is set and cleared only while
            // DisconnectAndDropReverseHandler holds the write lock.
            private set => Interlocked.CompareExchange(ref this._isUserDisconnecting, value ? 1 : 0, value ? 0 : 1);
        }

        #region Events

        public event EventHandler OnServerDisconnected;
        public event EventHandler OnServerConnected;
        #endregion

        #region Connection

        /// <summary>
        /// Recursion is needed because FlipServer holds the upgradeable lock, and ConnectCore the
        /// write lock, when they call DisconnectAndDropReverseHandler, which enters both locks
        /// again on the same thread.
        /// </summary>
        private ReaderWriterLockSlim _connectionLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

        public void Connect(bool onlyTemporaryConnect = false)
        {
            var hasActionError = false;
            // Only one thread at a time can hold the upgradeable lock, so concurrent Connect, flip
            // and disconnect calls run one after another.
            this._connectionLock.EnterUpgradeableReadLock();
            try
            {
                if (this.IsConnected)
                {
                    return; // Already connected at this moment.
                }

                hasActionError = this.ConnectCore(onlyTemporaryConnect);
            }
            finally
            {
                // Clearing the reconnecting flag on every exit, including the already-connected
                // return, lets the next failure or flip start a new retry.
                Interlocked.Exchange(ref this._isReconnecting, 0);

                // A true result from ConnectCore clears the stored token and schedules no retry.
                // Any other outcome that leaves the client unconnected starts a retry, unless only
                // a temporary connect was asked for.
                if (hasActionError)
                {
                    Belrera.Common.ApplicationConfigSettings.ZENNETRAToken = null;
                }
                else if (!this.IsConnected && !onlyTemporaryConnect)
                {
                    this.InitiateRetryConnectingIfNotYet();
                }

                this._connectionLock.ExitUpgradeableReadLock();
            }
        }

        /// <summary>
        /// Returns true when the token check stops with its second value set. Otherwise it returns
        /// false, including after a temporary connect and after an exception, which is logged and
        /// turned into Disconnected.
        /// </summary>
        private bool ConnectCore(bool onlyTemporaryConnect)
        {
            string Hash(object obj)
            {
                return obj == null ? "null" : obj.GetHashCode().ToString("X8");
            }

            this._connectionLock.EnterWriteLock();
            if (this.IsConnected) // Double confirmation the latest status, due to entering write lock, the status might be changed by other thread.
            {
                return false; // Already connected at this moment.
            }

            try
            {
                // Some action could be async and need to wait the result before continuing.
                var (canContinue, needChangingCredential) = this.EnsureZENNETRAToken();

                // Worked cases: a rejected token with no handler gives (false, true), so this
                // returns true and Connect clears the stored token. A handler that cancels gives
                // the same result. A handler that does not cancel while the token is still expired
                // gives (false, false), so Connect schedules a retry instead.
                if (canContinue == false)
                {
                    return needChangingCredential;
                }

                // Builds a fresh factory and connection on every attempt and starts it; an
                // exception here goes to the catch below, which drops the connection.
                this.TryConnect();

                if (this._connection.IsStarted) // For connection object, the IsStarted only means the connection is established, not means session or any other object.
                {
                    // subscription cannot happen before connection started due to the connection settings.
                    this.SetupCompanies();

                    // Normally no need to create session to test connection.
                    if (onlyTemporaryConnect)
                    {
                        // A temporary connect only confirms that the connection starts and
                        // refreshes the company list from the response header, then tears the
                        // connection down. Connect then starts no retry, because
                        // onlyTemporaryConnect is set.
                        this.DisconnectAndDropReverseHandler();
                        return false;
                    }

                    this._session = this._connection.CreateSession(AcknowledgementMode.AutoAcknowledge) as Session;

                    Log.Debug.Write("Stomp session created: " + Hash(this._session) + ", connection = " + Hash(this._connection) + ", session.connection=" + Hash(this._session?.Connection));

                    // The session must exist before the topics and reply queue are subscribed.
                    // Connected runs last, so IsConnected becomes true only after the
                    // subscriptions are in place.
                    this.SubscribeCompanyChannels();
                    this.SubscribeReplyChannel();
                    this.Connected();
                }
                else
                {
                    // Most case this situation won't happen, in case.
                    this.Disconnected();
                }

                return false;
            }
            catch (Exception exc)
            {
                try
                {
                    // On any failure the half-built connection is disposed and cleared, and
                    // Disconnected raises OnServerDisconnected. A second failure during this
                    // cleanup is logged and swallowed, so the write lock is still released.
                    Belrera.Common.Log.Warn.Write(exc.ToString());

                    this._connection?.Dispose();
                    this._connection = null;

                    this.Disconnected();
                }
                catch (Exception exc1)
                {
                    Log.Error.Exception(exc1);
                }

                return false;
            }
            finally
            {
                this._connectionLock.ExitWriteLock();
            }
        }

        private bool SetupCompanies()
        {
            // Reads the companies JSON that the server returns in the connect response header; if
            // the header is absent, the company list is not touched and is only saved.
            if (this._connection.CurrentConnectionResponseHeader.TryGetValue(ConnectionResponseCompaniesHeader, out var companiesValue))
            {
                try
                {
                    var companies = JsonConvert.DeserializeObject<StompCompanyInfo[]>(companiesValue);

                    // Names arrive base64-encoded and are decoded in place before the merge into
                    // StompConfig. Any exception from parsing or merging is logged together with
                    // the raw header value.
                    TryDecodeBase64(companies);
                    StompConfig.TryAddOrUpdateCompanies(companies);
                }
                catch (System.Exception)
                {
                    Belrera.Common.Log.Warn.Write("Does not recongize the data struction from the companies header: " + companiesValue);
                }
            }

            // Runs whether or not the header was present or parsed, and the method returns true on
            // every path.
            StompConfig.Save();
            return true;
        }

        private static void TryDecodeBase64(StompCompanyInfo[] companies)
        {
            foreach (var item in companies)
            {
                item.Name = TryDecodeBase64(item.Name);
            }
        }

        private static string TryDecodeBase64(string companyName)
        {
            try
            {
                // Example: "QUJD" becomes "ABC". A value that is not valid base64, including null,
                // throws inside this try and is returned unchanged after a warning.
                return Encoding.UTF8.GetString(System.Convert.FromBase64String(companyName));
            }
            catch (Exception exc)
            {
                Log.Warn.Write("Cannot convert the following company name from base64. Take the original name as JSON string.\r\n" + companyName + "\r\n" + exc.ToString());
                return companyName;
            }
        }

        /// <summary>
        /// Per-user reply queue, subscribed after each successful connect; company topics are
        /// subscribed as "/topic/" plus the company key.
        /// </summary>
        private const string ReceivingChannel = "/user/queue/reply";

        private const string InstallationIdHeader = "installation-id";
        private const string AuthorizationHeader = "authorization";
        private const string ConnectionTypeHeader = "connection-type";
        private const string ConnectionTypeLocalValue = "dmsi";
        private const string ConnectionTypeServiceValue = "dmsi-server";
        private const string ConnectionTypeAdminValue = "dmsi-admin";

        private const string ConnectionResponseCompaniesHeader = "companies";

        private void TryConnect()
        {
            // The connection-type header is "dmsi-server" for a service, "dmsi-admin" for a client
            // that connects to a service, and "dmsi" otherwise. The authorization value is null
            // when no token is stored.
            var headers = new StompConnectionSettings
            {
                SkipDestinationNameFormatting = true,
                RequestTimeout = _requestTimeout,
                RequestRetry = 3,
                ConnectionMessageHeaders = new Dictionary<string, string>
                {
                    [StompClient.InstallationIdHeader] = ClientConfig.key.ToString(),
                    [StompClient.ConnectionTypeHeader] = ClientConfig.IsService ? ConnectionTypeServiceValue : ( ClientConfig.ConnectsToService ? ConnectionTypeAdminValue : ConnectionTypeLocalValue),
                    [StompClient.AuthorizationHeader] = Belrera.Common.ApplicationConfigSettings.ZENNETRAToken?.Value,
                }
            };

            Log.Info.Write($"Try to connect to web socket server: {ZENNETRAAuth.RegionalWebSocketURL}.");

            this._connectionFactory = new WSConnectionFactory(ZENNETRAAuth.RegionalWebSocketURL, headers);
            // The same stored token is given both as the authorization connect header and as the
            // factory's AuthCookie.
            this._connectionFactory.AuthCookie = Belrera.Common.ApplicationConfigSettings.ZENNETRAToken;

            this._connection = _connectionFactory.CreateConnection();
            // Registered before Start so that errors the connection reports from then on reach
            // _connection_ExceptionListener.
            this._connection.ExceptionListener += this._connection_ExceptionListener;

            this._connection.Start();
        }

        private void SubscribeReplyChannel()
        {
            var replyChannel = this._session.GetQueue(ReceivingChannel);

            // The consumer is kept in a field so Disconnected can drop it; replies are handled by
            // MessageReceived like topic messages.
            this._replyChannelSubscription = this._session.CreateConsumer(replyChannel);
            this._replyChannelSubscription.Listener += this.MessageReceived;
        }

        private void SubscribeCompanyChannels()
        {
            foreach (var topicName in StompConfig.Companies.Keys)
            {
                this.TrySubscribe(topicName);
            }
        }

        private void TrySubscribe(string topicName)
        {
            Log.Trace.Write("Subscribing company topic " + topicName);

            // A topic that already has a stored consumer is not subscribed again.
            this._companyRelatedSubscriptions.GetOrAdd(topicName, topic => this.CreateTopicChannel(topic));
        }

        private IMessageConsumer CreateTopicChannel(string topicName)
        {
            // The destination is "/topic/" plus the key; for example, a key of "42" subscribes
            // "/topic/42".
            var companyChannel = this._session.GetTopic("/topic/" + topicName);

            var subscription = this._session.CreateConsumer(companyChannel);
            subscription.Listener += this.MessageReceived;

            return subscription;
        }

        /// <summary>
        /// If there is a problem, ask the user to change the ZENNETRA token
        /// </summary>
        private (bool canContinue, bool anyError) EnsureZENNETRAToken()
        {
            // Reading Result blocks on the asynchronous verification, so it runs synchronously
            // while ConnectCore holds the write lock.
            if (ZENNETRAAuth.Verify().Result)
            {
                return (true, false);
            }

            // With no handler there is no way to get a new token, so the attempt stops and reports
            // an error.
            if (this.OnZENNETRATokenRequired == null)
            {
                return (false, true);
            }

            var e = new CancelEventArgs();
            // Handlers run synchronously here, still under the write lock, and may set Cancel to
            // abandon the attempt; otherwise the token's expiry is checked afterwards.
            this.OnZENNETRATokenRequired(this, e);

            return (e.Cancel == false && ZENNETRAAuth.IsExpired() == false, e.Cancel);
        }

        private void _connection_ExceptionListener(Exception obj)
        {
            // Read before disconnecting, because DisconnectAndDropReverseHandler clears
            // IsConnected. A retry starts only if the client was connected and not inside its own
            // disconnect, so errors during a user or flip disconnect do not trigger one.
            var isInitiatedConnected = this.IsConnected && this.IsUserDisconnecting == false;

            try
            {
                if (obj != null)
                {
                    this.ExceptionMessageReceived(obj.ToString());
                }

                // Any error the connection reports tears it down; failures during teardown are
                // only logged, so the retry decision below still runs.
                this.DisconnectAndDropReverseHandler();
            }
            catch (Exception exc)
            {
                Log.Warn.Write("Error when trying to disconnect on stomp error or network issue: " + exc.ToString());
            }

            if (isInitiatedConnected)
            {
                this.InitiateRetryConnectingIfNotYet();
            }
        }



        private int _isConnected;
        private int _isUserDisconnecting;
        private int _isReconnecting;

        private void InitiateRetryConnectingIfNotYet(bool immediately = false)
        {
            if (Interlocked.CompareExchange(ref this._isReconnecting, 1, 0) == 0)   // Only allow one running re-connection at a time. Ignore the initiation if another re-connection is running.
            {
                // The flag is cleared only in Connect's finally block, so further initiations are
                // ignored until a Connect has run. Flips ask for an immediate restart; failures
                // move to the next step of the schedule.
                if (immediately)
                {
                    this._retryConnectionScheduler.ImmediateRestart();
                }
                else
                {
                    this._retryConnectionScheduler.MoveNext();
                }
            }
        }

        #endregion

        #region Message handling

        private MessageExecutionPool _requestMessagePool = new MessageExecutionPool("RequestPool"); // This thread pool is for handling of the requests from the server
        private MessageExecutionPool _responseMessagePool = new MessageExecutionPool("ResponsePool"); // This thread pool is for handling of the responses from the server

        private void MessageReceived(IBytesMessage stompMessage)
        {
            try
            {
                // Requests from the server and responses to this client go to separate pools.
                // Failing to create or queue a processor is logged, and the message is dropped.
                var processor = ProcessorFactory.Create(stompMessage);

                var pool = processor.IsRequestMessage ? this._requestMessagePool : this._responseMessagePool;

                pool.Queue(processor);
            }
            catch (Exception exc)
            {
                Log.Error.Exception(exc);
            }
        }

        private void ExceptionMessageReceived(string message)
        {
            Log.Debug.Write(message);
        }

        #endregion

        #region Connected and disconnected

        private void Connected()
        {
            Log.Debug.Write("Connected");

            // Set first so that OnServerConnected handlers and the pool reconnect below already
            // see the client as connected.
            this.IsConnected = true;

            this._retryConnectionScheduler.Reset();
            this.InitiateFlippingTimer();

            this.SendConnectingMessages();

            this.OnServerConnected?.Invoke(this, EventArgs.Empty);

            DMSiClientPool.Instance.ReconnectAll();
        }

        private void InitiateFlippingTimer()
        {
            var random = new Random();
            // Picks a whole number of milliseconds in [Min, Max); for example, Min 30 min and Max
            // 60 min give 1,800,000 to 3,599,999 ms. Both bounds are cast to int, so they must
            // stay below about 24.8 days, and Min must not exceed Max or Random.Next throws.
            var duration = random.Next((int)this.ServerFlippingTime.Min.TotalMilliseconds, (int)this.ServerFlippingTime.Max.TotalMilliseconds);

            Log.Info.Write("Server flipping will occur after {0:d\\ hh\\:mm\\:ss}.", TimeSpan.FromMilliseconds(duration));

            // A period of -1 makes this a one-shot timer; the next flip is armed again by
            // Connected after reconnecting.
            this._flipServerTimer.Change(duration, -1);
        }

        public void DebugFlipServer()
        {
            Log.Info.Write("Forced server flip!");

            // Fires FlipServer once after 10 ms, going through the same lock and reconnecting
            // checks as a timed flip.
            this._flipServerTimer.Change(10, -1);
        }

        private void SendConnectingMessages()
        {
            this.SendInstanceName();
        }

        private void Disconnected()
        {
            // Disables the flip timer so that no flip runs while disconnected; it is armed again
            // only by Connected.
            this._flipServerTimer.Change(-1, -1);

            this._connection = null;

            this.IsConnected = false;

            this._replyChannelSubscription = null;
            // Only references are dropped here, and consumers are not disposed one by one; because
            // the map is empty, TrySubscribe creates new consumers on the next session.
            this._companyRelatedSubscriptions.Clear();

            this.OnServerDisconnected?.Invoke(this, EventArgs.Empty);
        }

        private void DisconnectAndDropReverseHandler(bool userInitiated = false)
        {
            // While a disconnect is in progress, re-entrant calls, such as one from the exception
            // listener, return at once.
            if (this.IsUserDisconnecting)
            {
                return;
            }

            // Lock issue: Leaving one thread is trying to close connection and again enter the write lock while the other thread is trying to enter write lock to create connection.
            // The first thread will wait inside method this._connection.Stop() until method WSConnectionFactory.CreateConnection() exited.
            // Inside the method WSConnectionFactory.CreateConnection(), it'll wait until entering the write lock - causing deadlock issue.
            this._connectionLock.EnterUpgradeableReadLock();
            try
            {
                if (this.IsUserDisconnecting) // double check the flag.
                {
                    return;
                }

                this._connectionLock.EnterWriteLock();
                try
                {
                    // Set under the write lock. The finally block always runs Disconnected, so
                    // even when no connection exists, OnServerDisconnected is raised and the flag
                    // is cleared again.
                    this.IsUserDisconnecting = true;


                    if (this._connection == null)
                    {
                        return; // Already disconnected, do nothing more
                    }

                    // A connection that never started is not stopped or disposed; it is only
                    // dropped by Disconnected. For a started connection, the session is disposed
                    // before the connection is stopped.
                    if (this._connection.IsStarted)
                    {
                        Log.Info.Write(new StackTrace(true).ToString());

                        this.SendDisconnectingMessages();

                        this._session?.Dispose();
                        this._session = null;

                        this._connection.Stop();

                        this._connection.Dispose();
                    }
                }
                finally
                {
                    this.Disconnected();

                    this.IsUserDisconnecting = false;
                    this._connectionLock.ExitWriteLock();
                }
            }
            finally
            {
                this._connectionLock.ExitUpgradeableReadLock();
            }
        }

        private void SendDisconnectingMessages()
        {
        }

        #endregion

        private void ReconnectIfDisconnected(object state) // state could be null
        {
            this._connectionLock.EnterReadLock(); // Hold the lock before this function return, hold during the connection action being invoked.
            try
            {
                if (this.IsConnected)
                {
                    return;
                }

                Log.Info.Write("Retry connecting from scheduler=" + state?.GetHashCode());
            }
            finally
            {
                this._connectionLock.ExitReadLock();
            }

            // Called only after the read lock is released, because ReaderWriterLockSlim does not
            // let a thread holding a read lock enter the upgradeable lock that Connect takes, even
            // with recursion support.
            this.Connect();
        }

        private void FlipServer(object state) // state could be null
        {
            if (!this._connectionLock.TryEnterUpgradeableReadLock(10)) // To avoid dead lock issue, return if another reconnection action is running.
            {
                Log.Info.Write("Ignore server flip: Another thread is connecting or flipping server.");
                return;
            }

            try
            {
                if (Interlocked.CompareExchange(ref this._isReconnecting, 0, 0) != 0) // To avoid dead lock issue, return if another reconnection action is running.
                {
                    Log.Info.Write("Ignore server flip: Another thread is re-connecting or flipping server.");
                    return;
                }

                Log.Info.Write("Flipping server...");

                this.StoreAllConnectionStates();

                // Disconnects while this thread still holds the upgradeable lock, so no Connect
                // can start in between. It then asks the scheduler for an immediate restart
                // instead of connecting here.
                this.DisconnectAndDropReverseHandler();
                this.InitiateRetryConnectingIfNotYet(true);
            }
            finally
            {
                this._connectionLock.ExitUpgradeableReadLock();
            }
        }

        private void StoreAllConnectionStates()
        {
        }

        #region Public methods

        public void Disconnect()
        {
            // Tears down the connection and raises OnServerDisconnected; this path starts no retry
            // itself.
            this.DisconnectAndDropReverseHandler(userInitiated: true);
        }

        #endregion
    }
}
