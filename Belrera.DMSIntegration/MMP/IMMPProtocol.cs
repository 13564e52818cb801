/*
 * Declares what a protocol implementation must provide: setup and cleanup, attaching an
 * IMMPMessageHandler, sending IMMPMessage objects with or without waiting for a returned message,
 * connecting and disconnecting, and raising ProtocolEvent notifications.
 */
using Belrera.Common.Communications;
using Belrera.DMSIntegration.MMP;

namespace Belrera.DMSIntegration.MMP
{
    /// <summary>	
    /// This Interface is used to specify the parameters of an MMP protocol.
    /// </summary>
    public interface IMMPProtocol
    {
        event ProtocolEventDelegate ProtocolEvent;

        void Initialise();

        void CleanUp(IMMPMessageHandler messageHandler);

        void ForceCleanUp();

        void Attach(IMMPMessageHandler messageHandler);

        void SendMessage(IMMPMessage message);

        IMMPMessage SendMessageAndWait(IMMPMessage message);

        bool IsConnected
        {
            get;
        }

        bool IsInitialised
        {
            get;
        }

        void Disconnect();

        void Connect();
    }
}
