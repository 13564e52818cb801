/*
 * Uses the base pipeline unchanged: requests go through the app's handler, and because nothing is
 * overridden, a message that has a status attribute throws NotSupportedException.
 */
using System;
using Belrera.DMSIntegration.Core;
using Newtonsoft.Json.Linq;
using Stomp.Net;

namespace Belrera.DMSIntegration.DMSiStompMessaging.Processor
{
    public class InformationQueryProcessor : DMSiMessageHandlingProcessorBase
    {
        public InformationQueryProcessor(string responseMessageType, IBytesMessage stompMessage, JObject message, Func<string> getDefaultContent = null)
            : base(responseMessageType, stompMessage, message, getDefaultContent)
        {
        }
    }
}
