/*
 * Static event hub between the rest of the service and the socket listener: SendMessageToClient
 * raises NewMessage with a message and a client id string, which the listener turns into a
 * Broadcast, and RaiseConnectionsChanged raises ConnectionsChanged when a client asks for a
 * refresh. Both raisers do nothing when no handler is attached.
 */
using System;

namespace MicrocatLiveIntegrationService
{
    public static class DataEvents
    {
        public class MessageEventArgs : EventArgs
        {
            public string Message { get; internal set; }
            public string ClientId { get; internal set; }
            public MessageEventArgs(string message, string clientId)
            {
                this.Message = message;
                this.ClientId = clientId;
            }
        }
        public delegate void NewMessageHandler(object myObject, MessageEventArgs myArgs);
        public static event NewMessageHandler NewMessage;

        public static event EventHandler ConnectionsChanged;
        internal static void RaiseConnectionsChanged()
        {
            if (ConnectionsChanged != null)
            {
                // Invokes the delegates.
                ConnectionsChanged(new object(), new EventArgs());
            }
        }

        internal static void SendMessageToClient(string message, string clientId)
        {
            if (NewMessage != null)
            {

                // Invokes the delegates.
                NewMessage(new object(), new MessageEventArgs(message, clientId));
            }
        }
    }

}
