/*
 * Chooses a version-specific processor for a DMSi XML message. GetMessageVersionNumber reads the
 * root's version attribute and returns null when the root is not dmsimessage. It raises missing,
 * unparsable or too-low versions to the 1.0 minimum. CreateMessageProcessor then maps that number
 * to a processor built around the shared DMS message handler, and only the 1.4 processor also
 * receives the callbacks.
 */
using System.Globalization;
using System.Xml.XPath;
using Belrera.DMSIntegration.Core;

namespace Belrera.DMSIntegration.DMSiMessaging
{
    public class MessageProcessorFactory
    {
        public const decimal LatestMessageVersion = 1.4m;
        public const decimal MinimumMessageVersionAccepted = 1.0m;

        /// <summary>
        /// Fixed English culture data keeps '.' as the decimal separator on any machine, so "1.3"
        /// parses as 1.3, while "1,3" fails under NumberStyles.Float and ends up as 1.0.
        /// </summary>
        private static readonly CultureInfo _VersionNumberParsingInfo = CultureInfo.GetCultureInfo("en-us", "en");
        private IDmsMessages dmsMessageHandler;

        public MessageProcessorFactory(IDmsMessages dmsMessageHandler)
        {
            this.dmsMessageHandler = dmsMessageHandler;
        }

        public static decimal? GetMessageVersionNumber(XPathNavigator message)
        {
            // The message is is a DmsIMessage if the root node is named "dmsimessage".
            if (message?.Name != "dmsimessage") return null;

            // The schema version is an attribute of the message root.
            if (!TryParseVersion(message.GetAttribute("version", ""), out var messageVersion)
                || (messageVersion < MinimumMessageVersionAccepted))
                messageVersion = MinimumMessageVersionAccepted;

            return messageVersion;
        }

        public IProcessMessages CreateMessageProcessor(XPathNavigator message, IDmsMessageCallBacks dmsMessageCallbacks)
        {
            return CreateMessageProcessor(GetMessageVersionNumber(message), dmsMessageCallbacks);
        }

        public IProcessMessages CreateMessageProcessor(decimal? version, IDmsMessageCallBacks dmsMessageCallbacks)
        {
            // A null version matches none of the patterns and yields null, as do versions above
            // 1.4 or between listed ones such as 1.25. Anything from 1.0 up to but not including
            // 1.2 gets the 1.1 processor, and decimal equality lets a parsed 1.40 match 1.4m.
            return version switch
            {
                < 1.2m => new ProcessDmsIMessageV1_1(dmsMessageHandler),
                1.2m => new ProcessDmsIMessageV1_2(dmsMessageHandler),
                1.3m => new ProcessDmsIMessageV1_3(dmsMessageHandler),
                1.4m => new ProcessDmsIMessageV1_4(dmsMessageHandler, dmsMessageCallbacks),
                _ => null,
            };
        }

        static bool TryParseVersion(string versionAttribute, out decimal requestVersion)
        {
            return decimal.TryParse(versionAttribute, NumberStyles.Float, _VersionNumberParsingInfo, out requestVersion);
        }
    }
}
