using Belrera.Common;
using System;
using System.Net.Sockets;
using System.Text;

namespace MicrocatLiveIntegrationService
{
    /// <summary>
    /// Per-connection state. Buffer is reused for each receive, and Sb holds decoded text until
    /// MESSAGE_STOP arrives.
    /// </summary>
    public class StateObject
    {

        // Size of receive buffer.
        public const int BufferSize = 1024;
        // Receive buffer.
        public byte[] Buffer = new byte[BufferSize];
        // Received data string.
        public StringBuilder Sb = new StringBuilder();
        // Client socket.
        public Socket WorkSocket = null;
        public int ClientId;
        public Guid ClientGuid;
        /// <summary>
        /// Once this reaches the listener's threshold, the connection is treated as dead.
        /// </summary>
        public int Fails;
        public bool Recognised;

    }

}
