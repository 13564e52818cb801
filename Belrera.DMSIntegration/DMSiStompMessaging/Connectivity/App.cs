using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Xml.XPath;
using Belrera.Common;
using Belrera.DMSIntegration.Core;
using Belrera.DMSIntegration.DMSiMessaging;
using Belrera.DMSIntegration.DMSiStompMessaging.Messages;
using Stomp.Net;

namespace Belrera.DMSIntegration.DMSiStompMessaging.Connectivity
{
    /// <summary>
    /// One remote client app working with one DMS connection (or with none, for messages about DMSi
    /// itself). It owns the DMSi message handler of the pair, sends to the client's reply channel and
    /// waits for the client's answers to DMS initiated messages.
    /// </summary>
    public class App : StompSender, IDmsMessageCallBacks
    {
        private const int _ZENNETRAResponseMessageTimeout = 30000;

        private readonly ISender _sender;
        private readonly Lazy<StompMessageHandler> _stompMessageHandler;
        private readonly ConcurrentDictionary<string, PendingResponse> _pendingResponses = new ConcurrentDictionary<string, PendingResponse>();
        private volatile bool _isDmsMessageHandlingEnabled;

        private App(string clientId, string connectionId, ISender sender) : base(clientId)
        {
            ClientId = clientId;
            ConnectionId = connectionId;
            _sender = sender;
            _stompMessageHandler = new Lazy<StompMessageHandler>(() => new StompMessageHandler(this, _sender));

            ConnectionSettings.Instance.TryGet(connectionId, out var connection);
            DmsCapabilities = CapabilitiesFactory.Instance.Create(connection);
        }

        /// <summary>
        /// The sender is where the app's own messages (replies, state updates) are handed to.
        /// </summary>
        public static App Create(string clientId, string connectionId, ISender sender)
        {
            return new App(clientId, connectionId, sender);
        }

        public string ClientId { get; }

        public string ConnectionId { get; }

        public IDmsCapabilities DmsCapabilities { get; }

        public ClientCapabilities ClientCapabilities => DMSiClientPool.Instance[ClientId]?.Capabilities ?? ClientCapabilities.Unknown;

        public DMSInstance DMS
        {
            get
            {
                GetOrCreateDMS(out var dms);
                return dms;
            }
        }

        public StompMessageHandler StompMessageHandler => _stompMessageHandler.Value;

        /// <summary>
        /// Set by the ActiveAppSet of the connection: the app that gets the DMS initiated messages.
        /// </summary>
        public bool IsActive { get; internal set; }

        public bool IsClientDropped => DMSiClientPool.Instance[ClientId]?.IsDropped != false;

        public bool IsLatestActivated => IsActive;

        public bool GetOrCreateDMS(out DMSInstance dms)
        {
            return DMSInstanceManager.Instance.GetOrCreateDMS(ClientId, ConnectionId, out dms);
        }

        public void Disconnect()
        {
            AppManager.Instance.Disconnect(this);
        }

        public void TryEnableDmsMessageHandling()
        {
            try
            {
                StompMessageHandler.EnableReverseMessageHandling();
                _isDmsMessageHandlingEnabled = true;
            }
            catch (Exception ex)
            {
                Log.Warn.Write($"Cannot enable DMS message handling of app ({ClientId}, {ConnectionId}):\r\n{ex}");
            }
        }

        public void TryDisableDmsMessageHandling()
        {
            try
            {
                _isDmsMessageHandlingEnabled = false;
                if (_stompMessageHandler.IsValueCreated)
                {
                    StompMessageHandler.DisableReverseMessageHandling();
                }
            }
            catch (Exception ex)
            {
                Log.Warn.Write($"Cannot disable DMS message handling of app ({ClientId}, {ConnectionId}):\r\n{ex}");
            }
        }

        /// <summary>
        /// Takes the app out of activation and deactivates its DMS connection.
        /// </summary>
        public void TryDeactivate()
        {
            IsActive = false;
            try
            {
                GetOrCreateDMS(out var dms);
                dms.Deactivate();
            }
            catch (Exception ex)
            {
                Log.Warn.Write($"Cannot deactivate app ({ClientId}, {ConnectionId}):\r\n{ex}");
            }
        }

        /// <summary>
        /// Logs the app's DMS session off; with notifyClient the client gets the logoff reply.
        /// </summary>
        public void ForceLogout(bool notifyClient)
        {
            var reply = StompMessageHandler.ProcessMessage(StompMessageDefinitions.LogOffDMSiMessage);
            if (notifyClient && reply != null)
            {
                _sender.SendMessage(reply);
            }
        }

        /// <summary>
        /// For a client that has dropped: disabled, deactivated and logged off the DMS.
        /// </summary>
        public void CleanUp()
        {
            Disconnect();

            if (_stompMessageHandler.IsValueCreated && StompMessageHandler.DmsManager?.DmsState?.CanLogOff == true)
            {
                ForceLogout(false);
            }
        }

        /// <summary>
        /// After the link to the broker is back: attaches the DMS again, with the DMS message handling
        /// as it was, and sends the messages that failed while it was down.
        /// </summary>
        public void TryReconnect()
        {
            try
            {
                if (_stompMessageHandler.IsValueCreated)
                {
                    StompMessageHandler.Reattach(_isDmsMessageHandlingEnabled);
                }

                TrySendingOutQueuedMessages();
            }
            catch (Exception ex)
            {
                Log.Warn.Write($"Cannot reconnect app ({ClientId}, {ConnectionId}):\r\n{ex}");
            }
        }

        public bool SendDmsInitiatedMessage(string messageNumber, IBytesMessage message)
        {
            SendMessage(message);
            return true;
        }

        /// <summary>
        /// Sends the message and waits up to 30 seconds for the client's response of the same number
        /// (handed in by ReceivedResponse).
        /// </summary>
        public override bool SendDmsInitiatedMessageAndWait(string messageNumber, IBytesMessage message, out XPathNavigator response)
        {
            var pending = new PendingResponse();
            _pendingResponses[messageNumber] = pending;
            try
            {
                SendMessage(message);

                response = pending.Received.Wait(_ZENNETRAResponseMessageTimeout) ? pending.Response : null;
                return response != null;
            }
            finally
            {
                _pendingResponses.TryRemove(messageNumber, out _);
            }
        }

        /// <summary>
        /// Returns false when no message of that number is waiting for a response.
        /// </summary>
        public bool ReceivedResponse(string messageNumber, XPathNavigator response)
        {
            if (!_pendingResponses.TryGetValue(messageNumber, out var pending))
            {
                return false;
            }

            pending.Response = response;
            pending.Received.Set();
            return true;
        }

        public bool Activate()
        {
            AppManager.Instance.Activate(this);

            GetOrCreateDMS(out var dms);
            dms.Activate();

            return IsActive;
        }

        public void UpdateClientCapabilities(ClientCapabilities clientCapabilities)
        {
            var client = DMSiClientPool.Instance[ClientId];
            if (client != null)
            {
                client.Capabilities = clientCapabilities;
            }

            StompMessageHandler.UpdateClientCapabilities(clientCapabilities);
        }

        private class PendingResponse
        {
            public readonly ManualResetEventSlim Received = new ManualResetEventSlim();

            public XPathNavigator Response;
        }
    }
}
