using Belrera.DMSIntegration.Common;
using System.Collections;

namespace Belrera.DMSIntegration.MMP
{
    /// <summary>
    /// The MMP message handler Interface allows various methods to be called to process certain MMP
    /// messages received. This interface also contains a UserRequest event - used to call function on
    /// the integration client.
    /// </summary>
    public interface IMMPMessageHandler
    {
        /// <summary>
        /// Subscribers receive the incoming message and return an IMMPMessage, as
        /// HostInitiatedMessageDelegate requires.
        /// </summary>
        event HostInitiatedMessageDelegate HostInitiatedMessage;

        IMMPMessage ProcessMessage(IMMPMessage message, MessageHandledEventArgs handledEventArgs);
        Queue MessageHistory
        {
            get;
        }
        /// <summary>
        /// Takes the request and its response together, so both are recorded as one exchange.
        /// </summary>
        void AddMessageToHistory(IMMPMessage request, IMMPMessage response);
        bool AllowMultipleConnections { get; }
        bool IsActivated { get; set; }
    }
}
