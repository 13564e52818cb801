/*
 * Delegate signatures shared by the MMP layer: protocol events, starting an order from a customer
 * DataTable, message history records, connection status changes, host-initiated messages and user
 * requests.
 */
using System.Data;

using Belrera.DMSIntegration.Data;
using Belrera.DMSIntegration.Common;

namespace Belrera.DMSIntegration.MMP
{
    public delegate void ProtocolEventDelegate(ProtocolEvents protocolEvent, string message);

    public delegate IntegrationResult StartNewOrderDelegate(DataTable customer
                                                    , OrderActionData actionData
                                                    , MessageHandledEventArgs handledEventArgs);

    public delegate void MessageHandledDelegate(MessageHistoryRecord messageHistoryRecord);

    public delegate void ConnectionStatusDelegate(CurrentConnectionStatus status, MmpMessages message, string searchText);

    /// <summary>
    /// Type of IMMPMessageHandler.HostInitiatedMessage; it takes the same arguments as the
    /// handler's ProcessMessage and also returns a message.
    /// </summary>
    public delegate IMMPMessage HostInitiatedMessageDelegate(IMMPMessage message, MessageHandledEventArgs handledEventArgs);


    public delegate IntegrationResult UserRequestDelegate(UserRequestEventArgs userRequest);
}
