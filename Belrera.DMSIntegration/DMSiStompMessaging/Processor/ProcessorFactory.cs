using System;
using System.Text;
using Belrera.DMSIntegration.DMSiStompMessaging.Messages;
using Belrera.DMSIntegration.DMSiStompMessaging.Processor.MessageTypes;
using Newtonsoft.Json.Linq;
using Stomp.Net;

namespace Belrera.DMSIntegration.DMSiStompMessaging.Processor
{
    /// <summary>
    /// Picks the processor for a message from the broker by the "type" field of its JSON body.
    /// </summary>
    public static class ProcessorFactory
    {
        public static ProcessorBase Create(IBytesMessage stompMessage)
        {
            // The body is read as UTF-8 JSON, and a body that is not valid JSON makes
            // JObject.Parse throw before any type is checked.
            var message = JObject.Parse(Encoding.UTF8.GetString(stompMessage.Content));
            // A missing type field gives null, which falls to the default case and throws
            // NotSupportedException.
            var type = message[StompMessageDefinitions.CommandTypeField]?.Value<string>();

            switch (type)
            {
                case DMSiMessage.Request:
                    // A DMSi message for one DMS connection, or one about DMSi itself.
                    if (!string.IsNullOrEmpty(message[StompMessageDefinitions.ConnectionIdField]?.Value<string>()))
                    {
                        return new ConnectionRequiredProcessor(DMSiMessage.Response, stompMessage, message);
                    }

                    // An empty connection id counts as absent, so such a message goes to the
                    // information processor.
                    return new InformationQueryProcessor(DMSiMessage.Response, stompMessage, message);

                case QueryConnections.Request:
                    return new QueryConnectionsProcessor(QueryConnections.Response, stompMessage, message);

                case QueryInstance.Request:
                    // Both search queries share one processor and differ only in the response type
                    // they reply with.
                    return new SearchQueryProcessor(QueryInstance.Response, stompMessage, message);

                case SearchLocalDMSi.Request:
                    return new SearchQueryProcessor(SearchLocalDMSi.Response, stompMessage, message);

                default:
                    throw new NotSupportedException("Unknown message type: " + type);
            }
        }
    }
}
