using Belrera.Common.Communications;

namespace Belrera.DMSIntegration.MMP
{
    /// <summary>
    /// Provides methods needed by the protocol for determining incoming message processing.
    /// </summary>
    public interface IMMPMessageProcessor
    {
        /// <summary>
        /// This method is used by the protocol to process a request message for transmission to
        /// the host
        /// </summary>
        string ProcessMessage(string message);

        /// <summary>
        /// This method is used by the protocol to determine if the receiving data is a valid
        /// response to a request sent.
        /// </summary>
        bool MessageIsResponse(string requestMessage, string receivedData);

        /// <summary>
        /// On the host, this method must be called when the protocol detects a client has
        /// connected
        /// </summary>
        void HostConnectionReceived(IMessagingClient client);

        /// <summary>
        /// Indicates whether a connection can be received.
        /// </summary>
        bool CanReceiveConnection { get; }

        /// <summary>
        /// On the host, this method must be called when the protocol detects a client has
        /// disconnected
        /// </summary>
        void HostConnectionDropped(IMessagingClient client);
    }
}
