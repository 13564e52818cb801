using System.Linq;
using Belrera.DMSIntegration.Core;
using Belrera.DMSIntegration.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Stomp.Net;

namespace Belrera.DMSIntegration.DMSiStompMessaging.Processor
{
    /// <summary>
    /// Answers DMSI_CONNECTIONS_QUERY with the connections reached through the web socket: a JSON array
    /// of { id, name, type }.
    /// </summary>
    public class QueryConnectionsProcessor : ProcessorBase
    {
        public QueryConnectionsProcessor(string responseMessageType, IBytesMessage stompMessage, JObject message)
            : base(responseMessageType, stompMessage, message)
        {
        }

        protected override bool CannotProceed(out ErrorMessage errorMessage)
        {
            // With no web socket connections the request fails with DMSiNoConnection instead of
            // returning an empty array.
            if (!GetWebSocketConnections().Any())
            {
                errorMessage = new ErrorMessage(ErrorReason.DMSiNoConnection);
                return true;
            }

            errorMessage = null;
            return false;
        }

        protected override string GetResponseMessageContent()
        {
            // Reads the first settings row of each connection, so every listed connection must
            // have at least one ConnectionSettings row.
            var connections = GetWebSocketConnections().Select(connection => new JObject
            {
                ["id"] = connection.UniqueId,
                ["name"] = connection.Name,
                ["type"] = connection.ConnectionSettings[0].ConnectionType,
            });

            return new JArray(connections).ToString(Formatting.None);
        }

        private static DmsConnection[] GetWebSocketConnections()
        {
            // Rebuilt on each call; nothing is kept between the check in CannotProceed and the
            // response content.
            return new PortsMapping().FilterByProtocol(ConnectionSettings.Instance.ToList(), SupportedProtocols.WebSocket).ToArray();
        }
    }
}
