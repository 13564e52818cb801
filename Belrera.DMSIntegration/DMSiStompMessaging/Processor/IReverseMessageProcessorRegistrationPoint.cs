/*
 * Declares a registration point for a reverse DMSi connection. It covers the connection's
 * identity, enabling and disabling its handler, reconnecting on a new connection and session, and
 * dropping it. It also declares a message exchange through SendMessageAndWait and
 * ReceivedResponse, which both take a message number string.
 */
using System;
using System.Xml.XPath;
using Stomp.Net;

namespace Belrera.DMSIntegration.DMSiStompMessaging.Processor
{
    public interface IReverseMessageProcessorRegistrationPoint
    {
        string                              ConnectionUID { get; }
        string                              ReplyChannel { get; }
        string                              FromClientId { get; }
        bool                                NeedEnableReverseHandlerWhenReconnect { get; set; }
        (string, string, string)            Key { get; }
        StompMessageHandler                 DMSiHandler { get; }

        void                                Enable();
        void                                Disable();

        /// <summary>
        /// Takes the new connection and session and returns a registration point, not void.
        /// </summary>
        IReverseMessageProcessorRegistrationPoint Reconnect(IConnection newConnection, ISession newSession);
        void                                Drop();

        bool                                IsEnabled { get; }
        void                                TryStoreConnectionState();
        /// <summary>
        /// The timeout is an int, and the response comes back through the out parameter next to the
        /// bool result.
        /// </summary>
        bool                                SendMessageAndWait(string messageNumber, IBytesMessage message, int timeout, out XPathNavigator response);
        bool                                ReceivedResponse(string messageNumber, XPathNavigator contentXPath);

        DateTime                            LastDropTime { get; }
        bool                                IsReconnectTimeFrameExpired { get; }
    }
}
