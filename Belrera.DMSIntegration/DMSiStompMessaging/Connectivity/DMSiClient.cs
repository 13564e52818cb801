/*
 * Represents one client's link to the STOMP broker and tracks whether the client has dropped by
 * listening on its connection-events topic. A disconnect event starts a two-stage timer. After two
 * minutes, all the client's apps are cleaned up and the event subscription stops. One minute
 * later, the client is removed from DMSiClientPool, which also removes its apps from AppManager. A
 * connect event before the first stage cancels the timer and clears the dropped flag, and Cleanup
 * runs both stages at once without waiting.
 */
using Belrera.DMSIntegration.Core;
using Newtonsoft.Json.Linq;
using Stomp.Net;
using System;
using System.Text;
using System.Threading;

namespace Belrera.DMSIntegration.DMSiStompMessaging.Connectivity
{
    /// <summary>
    /// Each client has one particular conection to Stomp broker.
    /// </summary>
    public class DMSiClient : StompSender
    {
        private IMessageConsumer _connectionEventConsumer;
        /// <summary>
        /// A single timer serves both stages; each Change call replaces the previous schedule.
        /// </summary>
        private readonly Timer _disconnectTimer;
        /// <summary>
        /// Set when stage one runs; from then on TryReconnect does nothing and the next timer tick
        /// removes the client.
        /// </summary>
        private bool _isRemovingStage = false;
        /// <summary>
        /// Holds 0 or 1 and is switched with Interlocked, so only the first disconnect event starts
        /// the timer.
        /// </summary>
        private int _dropped = 0;

        internal DMSiClient(string clientId) : base(clientId)
        {
            Id = clientId;
            _disconnectTimer = new Timer(DisableAndDisconnect);

            Capabilities = ClientCapabilities.Unknown;
        }

        public ClientCapabilities Capabilities { get; set; }

        public string Id { get; private set; }

        public bool IsDropped => Volatile.Read(ref _dropped) != 0;

        public void StartMonitoring()
        {
            var session = StompClient.Instance.Session;

            var destinationName = "/topic/connection-events-" + Id;
            var destination = session.GetTopic(destinationName);
            var newConsumer = session.CreateConsumer(destination);
            newConsumer.Listener += ConnectionEventConsumer_Listener;

            // Swaps in the new consumer before disposing the old one, so calling this again
            // replaces the listener instead of adding a second.
            var oldConsumer = Interlocked.Exchange(ref _connectionEventConsumer, newConsumer);
            StopMonitoring(oldConsumer);
        }

        public void StopMonitoring()
        {
            var oldConsumer = _connectionEventConsumer;
            if (oldConsumer != null)
            {
                // Only the caller that clears the field disposes the consumer, so two concurrent
                // stops never dispose it twice.
                var volatileConsumer = Interlocked.CompareExchange(ref _connectionEventConsumer, null, oldConsumer);
                if (volatileConsumer == oldConsumer)
                {
                    StopMonitoring(volatileConsumer);
                }
            }
        }

        internal void RemoveAllApps()
        {
            AppManager.Instance.TryRemoveClient(Id, out var _);
        }

        internal void TryReconnect()
        {
            if (Volatile.Read(ref _isRemovingStage))
            {// Skip reconnecting for client which associated with a scheduled disconnecting task.
                return;
            }

            // Resubscribes, flushes queued messages and then reconnects each app of this client.
            StartMonitoring();
            TrySendingOutQueuedMessages();

            var apps = AppManager.Instance.GetAppsByClientId(Id);
            if (apps == null)
            {
                return;
            }

            foreach (var app in apps)
            {
                app.TryReconnect();
            }
        }

        private void ConnectionEventConsumer_Listener(IBytesMessage stompMessage)
        {
            var message = Encoding.UTF8.GetString(stompMessage.Content);
            var content = JObject.Parse(message);

            var type = content["type"]?.Value<string>();
            switch (type)
            {
                case "CLIENT_DISCONNECTED":
                    // A repeated disconnect event while already dropped does not restart the
                    // two-minute wait.
                    if (Interlocked.CompareExchange(ref _dropped, 1, 0) == 0)
                    { // Wait 2 minutes to check if the client reconnect.
                        _disconnectTimer.Change(TimeSpan.FromMinutes(2), Timeout.InfiniteTimeSpan);
                    }
                    break;

                case "CLIENT_CONNECTED":
                    Interlocked.Exchange(ref _dropped, 0);
                    // Cancels a pending stage; after stage one has stopped monitoring, these
                    // events are no longer received.
                    _disconnectTimer.Change(Timeout.Infinite, Timeout.Infinite);
                    break;
            }
        }

        private void DisableAndDisconnect(object state)
        {
            // Second tick, one minute after stage one.
            if (_isRemovingStage)
            {
                DMSiClientPool.Instance.Disconnect(Id);
            }
            else
            {
                // Stage 1:
                StopMonitoring();

                // Disable all apps, no DMS messaging through the app.
                _isRemovingStage = true;
                DisableAll();
            }
        }

        public void Cleanup()
        {
            StopMonitoring();
            DisableAllCore();
            DMSiClientPool.Instance.Disconnect(Id);
        }

        /// <summary>
        /// Disable and deactivate all apps belongs to the client.
        /// </summary>
        private void DisableAll()
        {
            DisableAllCore();
            // Stage 2: Disconnect and remove the client from pool after 1 minute
            _disconnectTimer.Change(TimeSpan.FromMinutes(1), Timeout.InfiniteTimeSpan);
        }

        /// <summary>
        /// Clean up all apps belonging to the client.
        /// </summary>
        private void DisableAllCore()
        {
            var apps = AppManager.Instance.GetAppsByClientId(Id);
            if (apps != null)
            {
                foreach (var app in apps)
                {
                    // Apps without a connection id are skipped, and a failure cleaning one app is
                    // logged while the loop goes on with the rest.
                    if (app != null && !string.IsNullOrEmpty(app.ConnectionId))
                    {
                        try
                        {
                            app.CleanUp();
                        }
                        catch (Exception ex)
                        {
                            Belrera.Common.Log.Warn.Write("Error when disconnect and drop the app(" + app.ClientId + ", " + app.ConnectionId + "):\r\n" + ex.ToString());
                        }
                    }
                }
            }
        }

        private void StopMonitoring(IMessageConsumer connectionEventConsumer)
        {
            if (connectionEventConsumer != null)
            {
                connectionEventConsumer.Listener -= ConnectionEventConsumer_Listener;
                connectionEventConsumer.Dispose();
            }
        }
    }
}
