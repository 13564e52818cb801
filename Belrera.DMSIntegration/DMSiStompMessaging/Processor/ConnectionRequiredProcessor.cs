/*
 * Handles DMSi messages that arrive for one port connection and ties them to the app that
 * AppManager keeps for the sending client and connection. Before any work, CannotProceed requires
 * a WebSocket port mapping for the connection id, except for a capabilities exchange on an
 * unconfigured port. An incoming logon first asks AppManager to log out all others, then goes
 * through the base handler. The outgoing response is then checked by type and status to enable
 * message handling, activate, disconnect or stop connectivity monitoring. Messages with a status
 * from the client go to the app as responses, and DMS-initiated requests are sent to the app's
 * connection, optionally waiting for a reply.
 */
using System;
using System.Windows.Forms;
using System.Xml.XPath;
using static Belrera.Common.Log;
using System.Threading;
using Belrera.Common;
using Belrera.DMSIntegration.Core;
using Belrera.DMSIntegration.Data;
using Belrera.DMSIntegration.DMSiMessaging;
using Belrera.DMSIntegration.DMSiStompMessaging.Connectivity;
using Stomp.Net;
using Stomp.Net.Stomp.Protocol;
using Newtonsoft.Json.Linq;

namespace Belrera.DMSIntegration.DMSiStompMessaging.Processor
{
    public class ConnectionRequiredProcessor : DMSiMessageHandlingProcessorBase
    {
        #region Fields

        const int _ZENNETRAResponseMessageTimeout = 30000;

        private (string messageNumber, XPathNavigator messageContent) _lastLogonRequest;
        private (string messageNumber, XPathNavigator messageContent) _lastSuccessfulLogonRequest;

        private IDmsState _lastState;
        private Form _parentForm;

        private IConnection _connection;
        private IReverseMessageProcessorRegistrationPoint _cleanUpPoint;

        #endregion

        #region Constructors

        /// <summary>
        /// Makes sure an app exists for this client and connection as soon as the processor is
        /// built. The base constructor has already run by then, so the message content is loaded
        /// and parsed.
        /// </summary>
        public ConnectionRequiredProcessor(string responseMessageType, IBytesMessage stompMessage, JObject message,  Func<string> getDefaultContent = null, bool isReconnecting=false)
            : base(responseMessageType, stompMessage, message, getDefaultContent)
        {
            AppManager.Instance.GetOrCreateApp(_fromClientId, _connectionId, this, false, out var _);
        }

        #endregion

        /// <summary>
        /// Replaces the base check: a connection id with no port mapping is rejected with
        /// DMSiConnectionNotFound unless the message is a capabilities exchange. A mapping whose
        /// protocol is not WebSocket is rejected with DMSiConnectionIsNotWebSocket.
        /// </summary>
        protected override bool CannotProceed(out ErrorMessage errorMessage)
        {
            var mapping = new PortsMapping().FindByUID(_connectionId);
            // The base constructor left the navigator on the root element, so "@type" is the
            // root's type attribute. When it is "exchangecapabilities" (exact case), the result is
            // false with no error, so the exchange can run on an unconfigured port.
            if (mapping == null)
            {
                // when the client does capabilities exchange and the port config is empty (which happens every time we create a new port with default settings)
                var rtn = _requestMessageContentXPath?.SelectSingleNode("@type")?.Value == "exchangecapabilities" ? false : true;
                errorMessage = rtn ? new ErrorMessage(ErrorReason.DMSiConnectionNotFound, _connectionId) : null;
                return rtn;
            }

            if (!SupportedProtocols.Is(mapping.protocol, SupportedProtocols.WebSocket))
            {
                errorMessage = new ErrorMessage(ErrorReason.DMSiConnectionIsNotWebSocket, _connectionId);
                return true;
            }

            errorMessage = null;
            return false;
        }

        protected override XPathNavigator ProcessDmsMessage(string content, XPathNavigator contentXPath)
        {
            // The navigator may have been moved since construction, so it is reset to the root
            // element before the type attribute is read.
            contentXPath.MoveToRoot();
            contentXPath.MoveToFirstChild();
            // The comparison ignores case, so "Logon" or "LOGON" also logs out the other apps
            // before the base handler processes this logon.
            if (contentXPath.SelectSingleNode("@type")?.Value?.ToLower() == "logon")
                AppManager.Instance.TryLogoutAllOthers(_fromClientId, _connectionId);

            return base.ProcessDmsMessage(content, contentXPath);
        }

        /// <summary>
        /// Runs for messages that carry a status, which are responses from the client rather than
        /// requests, so nothing is sent back.
        /// </summary>
        protected override void ProcessResponseFromZENNETRAClient(string content, XPathNavigator contentXPath, string messageStatus)
        {
            contentXPath.MoveToRoot();
            contentXPath.MoveToFirstChild();
            // The root's number attribute is passed to the app with the content, so the app can
            // tell which of its sent messages this response answers.
            var number = contentXPath.SelectSingleNode("@number").Value ?? string.Empty;
            AppManager.Instance.GetOrCreateApp(_fromClientId, _connectionId, this, false, out var app);
            app?.ReceivedResponse(number, contentXPath);
        }

        /// <summary>
        /// Runs on every outgoing response before it is serialized, both from
        /// GetResponseMessageContent and from SendMessage. It reacts to the status as a side effect
        /// and returns the message unchanged.
        /// </summary>
        protected override XPathNavigator TransformDMSiMessage(XPathNavigator dmsiMessage)
        {
            var msgType = dmsiMessage.SelectSingleNode("@type")?.Value;
            Console.WriteLine(_fromClientId);
            var messageStatus = dmsiMessage.SelectSingleNode("@status")?.Value;
            Debug.Write($"message - {msgType} - {messageStatus}");
            // A missing type attribute makes msgType null, which matches no case and triggers no
            // status handling.
            switch (msgType?.ToLower())
            {
                case "logon":
                case "logoff":
                case "connect":
                case "client_disconnected":
                    TryHandleStatusChangeWhenLogonOrConnect(messageStatus);
                    break;
                case "stateupdate":
                    TryHandleStatusChange(dmsiMessage, messageStatus);
                    break;
            }

            return base.TransformDMSiMessage(dmsiMessage);
        }

        /// <summary>
        /// For a state update with status OK, message handling is enabled only when the app's DMS
        /// does not require logon. If app is null, the null-conditional gives null, null == false
        /// is false, and nothing is enabled.
        /// </summary>
        private void TryHandleStatusChange(XPathNavigator dmsiMessage, string messageStatus)
        {
            if (IsStatusOK(messageStatus))
            {
                AppManager.Instance.GetOrCreateApp(_fromClientId, _connectionId, this, true, out var app);
                if (app?.DmsCapabilities.RequireLogon == false)
                {
                    HandleRegistrationWhenNotExists();
                }
            }
            else
            {
                // Any status other than OK, including a missing one, stops connectivity monitoring
                // on the pooled client for this sender id, if there is one.
                TryStopMonitoringConnectivity();
            }

            Debug.Write(dmsiMessage.NavigatorToString());
        }

        /// <summary>
        /// A failed logon, logoff, connect or disconnect leaves the registration untouched; only
        /// status OK goes on.
        /// </summary>
        private void TryHandleStatusChangeWhenLogonOrConnect(string messageStatus)
        {
            if (IsStatusOK(messageStatus))
            {
                HandleRegistrationByDisconnectOrLogOffStatus();
            }
        }

        private void HandleRegistrationWhenNotExists()
        {
            AppManager.Instance.GetOrCreateApp(_fromClientId, _connectionId, this, true, out var app);
            app?.TryEnableDmsMessageHandling();
        }

        /// <summary>
        /// Decides from the DMS connection state after a successful logon, logoff, connect or
        /// disconnect whether the app stays registered.
        /// </summary>
        private void HandleRegistrationByDisconnectOrLogOffStatus()
        {
            AppManager.Instance.GetOrCreateApp(_fromClientId, _connectionId, this, true, out var app);
            if (app == null)
                return;
            app.GetOrCreateDMS(out var dms);
            var state = dms.DmsManager.ActiveConnection.State;
            // A DMS that supports connect is checked for CanDisconnect, otherwise for CanLogOff.
            // Either one being true means the DMS is now connected or logged on. For example,
            // after an OK logoff CanLogOff is false, so the app is disconnected below.
            if (state.SupportConnect ? state.CanDisconnect : state.CanLogOff)
            {
                app.TryEnableDmsMessageHandling();

                if (state.RequireActivation)
                {
                    AppManager.Instance.Activate(app);
                }
            }
            else
            {
                // The DMS is neither connected nor logged on, so the app is disconnected.
                app.Disconnect();
            }
        }

        private void TryStopMonitoringConnectivity()
        {
            // The indexer is taken to yield null for an unknown client, which the null-conditional
            // call then skips.
            var sender = DMSiClientPool.Instance[_fromClientId];
            sender?.StopMonitoring();
        }

        private static bool IsStatusOK(string messageStatus)
        {
            return "OK".Equals(messageStatus, StringComparison.OrdinalIgnoreCase);
        }


        /// <summary>
        /// The app that AppManager holds for this client and connection is the sender itself; it is
        /// null if the call yields no app.
        /// </summary>
        protected override StompSender GetSender()
        {
            AppManager.Instance.GetOrCreateApp(_fromClientId, _connectionId, this, false,  out var sender);
            return sender;
        }

        /// <summary>
        /// Fire-and-forget send: gives true once the app accepts the message, otherwise logs a
        /// warning and gives false. If no app is found, the core returns default, which is false.
        /// </summary>
        public override bool SendDmsInitiatedMessage(XPathNavigator request)
        {
            return SendDmsInitiatedMessageCore(request, (app, message, messageNumber, messageContent) =>
            {
                if (app.SendDmsInitiatedMessage(messageNumber, message))
                {
                    return true;
                }
                Warn.Write($"Failed to send out the response for this message: {messageContent} ");
                return false;
            });
        }


        /// <summary>
        /// Blocks until the app gets the matching response or gives up. On failure it logs a
        /// warning and returns null, as it does when no app is found.
        /// </summary>
        public override XPathNavigator SendDmsInitiatedMessageAndWait(XPathNavigator request)
        {
            return SendDmsInitiatedMessageCore(request, (app, message, messageNumber, messageContent) =>
            {
                if (app.SendDmsInitiatedMessageAndWait(messageNumber, message, out var response))
                {
                    return response;
                }
                Warn.Write($"Timeout when waiting the response for this message: {messageContent} ");
                return null;
            });
        }

        /// <summary>
        /// Shared path for both DMS-initiated sends. trySend gets the target app, the STOMP
        /// message, the request number and the serialized content, and its result is returned
        /// unchanged.
        /// </summary>
        private T SendDmsInitiatedMessageCore<T>(XPathNavigator request, Func<App, IBytesMessage, string, string, T> trySend)
        {
            var messageContent = TransformDMSRequestMessage(request);

            // A subclass transform that returns null marks a request type this processor cannot
            // forward.
            if (messageContent == null)
            {
                throw new NotSupportedException();
            }

            request.MoveToRoot();
            request.MoveToFirstChild();
            // The number is read from the original request after repositioning, not from the
            // transformed content, so the app can match the response to it later.
            var messageNumber = request.SelectSingleNode("@number").Value ?? string.Empty;

            var messageContentStr = messageContent.NavigatorToString();
            var receiverApp = AppManager.Instance.GetSendBackApp(_fromClientId, _connectionId);
            // With no app to send back to, default is returned: false for the plain send and null
            // for the wait variant.
            if (receiverApp == null)
            {
                return default;
            }

            // Addressed to the receiving app's connection id, with no correlation id, because this
            // message starts a new exchange rather than answering one.
            var stompMessage = CreateStompMessage(OutGoingMessageType, receiverApp.ConnectionId, null, messageContentStr);

            return trySend(receiverApp, stompMessage, messageNumber, messageContentStr);
        }

        /// <summary>
        /// Hook that lets subclasses reshape a DMS request before sending. The default only moves
        /// the navigator to the root element and returns the same instance.
        /// </summary>
        protected virtual XPathNavigator TransformDMSRequestMessage(XPathNavigator request)
        {
            request.MoveToRoot();
            request.MoveToFirstChild();
            return request;
        }
    }
}
