using Belrera.DMSIntegration.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Stomp.Net;

namespace Belrera.DMSIntegration.DMSiStompMessaging.Processor
{
    /// <summary>
    /// Answers DMSI_SEARCH_QUERY and DMSI_LOCAL_SEARCH_QUERY with what identifies this DMSi instance:
    /// its name, installation id and the message versions it accepts.
    /// </summary>
    public class SearchQueryProcessor : ProcessorBase
    {
        public SearchQueryProcessor(string responseMessageType, IBytesMessage stompMessage, JObject message)
            : base(responseMessageType, stompMessage, message)
        {
        }

        /// <summary>
        /// The request content is not read; every search query gets the same answer from this
        /// instance.
        /// </summary>
        protected override string GetResponseMessageContent()
        {
            // Read once into a local so the three version fields come from one object.
            var capabilities = DMSiCapabilities.Current;
            return new JObject
            {
                ["name"] = StompConfig.Name,
                ["installationId"] = ClientConfig.key.ToString(),
                ["latestMessageVersion"] = capabilities.LatestMessageVersion,
                ["minimumMessageVersionAccepted"] = capabilities.MinimumMessageVersionAccepted,
                ["minimumDMSiVersionBackwardCompatible"] = capabilities.MinimumDMSiVersionBackwardCompatibleString,
            }.ToString(Formatting.None);
        }
    }
}
