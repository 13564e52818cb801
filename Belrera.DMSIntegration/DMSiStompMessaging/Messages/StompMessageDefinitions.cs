/*
 * Holds the string constants used to read and build standard DMSi STOMP messages: field names, the
 * client connected and disconnected message types, error header names, the reply channel prefix
 * and a fixed logoff DMSi message.
 */
namespace Belrera.DMSIntegration.DMSiStompMessaging.Messages
{
    // This class contains definitions that can only be applied for standard DMSi response and request
    public static class StompMessageDefinitions
    {
        internal const string    CommandTypeField              = "type";
        internal const string    DisconnectedMessageType       = "CLIENT_DISCONNECTED";
        internal const string    ConnectedMessageType          = "CLIENT_CONNECTED";

        internal const string    ContentField                  = "content";
        internal const string    ContentUrlField               = "contentURL";
        internal const string    ContentEncodingField          = "conentEncoding";

        internal const string    ConnectionIdField             = "dmsiConnection";
        /// <summary>
        /// Prefixed to a client id to form the StompSender channel name, so "abc" gives
        /// "/app/send/abc".
        /// </summary>
        internal const string    ReplyChannelHeader            = "/app/send/";

        internal const string    ErrorCodeHeader               = "error-code";
        internal const string    ErrorMessageHeader            = "error";

        internal const string    FromClientField               = "from";
        internal const string    LogOffDMSiMessage             = "<dmsimessage type='logoff' version='1.0' number='0' />";
    }
}
