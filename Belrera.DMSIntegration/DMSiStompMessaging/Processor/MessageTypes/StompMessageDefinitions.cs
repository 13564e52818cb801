/*
 * Groups the STOMP message type strings for each operation into a Request and Response pair.
 */
namespace Belrera.DMSIntegration.DMSiStompMessaging.Processor.MessageTypes
{
    public static class DMSiMessage
    {
        public const string Request                        = "DMSI_MESSAGE";
        /// <summary>
        /// Request and Response have the same value, so the type string alone cannot tell a DMSi
        /// message request from its response.
        /// </summary>
        public const string Response                       = "DMSI_MESSAGE";
    }

    public static class QueryConnections
    {
        public const string Request                        = "DMSI_CONNECTIONS_QUERY";
        public const string Response                       = "DMSI_CONNECTIONS_RESPONSE";
    }

    public static class QueryInstance
    {
        public const string Request                        = "DMSI_SEARCH_QUERY";
        public const string Response                       = "DMSI_SEARCH_RESPONSE";
    }

    public static class SearchLocalDMSi
    {
        public const string Request                        = "DMSI_LOCAL_SEARCH_QUERY";
        public const string Response                       = "DMSI_LOCAL_SEARCH_RESPONSE";
    }
}
