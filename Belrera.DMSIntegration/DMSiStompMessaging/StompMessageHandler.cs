/*
 * Adapts SimpleMessageHandler<App> for STOMP by sending each outgoing message through an injected
 * ISender and by exposing its ReverseProcessor through wrapper methods. The DMS message handler
 * comes from the app's DMS, obtained or created through GetOrCreateDMS. UpdateClientCapabilities
 * sets the reverse processor's default message version from the version the client supports.
 */
using System.Xml.XPath;
using Belrera.DMSIntegration.DMSiStompMessaging.Connectivity;
using Belrera.DMSIntegration.DMSiMessaging;
using Belrera.DMSIntegration.Core;
using System;

namespace Belrera.DMSIntegration.DMSiStompMessaging
{
    public class StompMessageHandler : SimpleMessageHandler<App>
    {
        public StompMessageHandler(App app, ISender sender) :
            base(app, StompClient.ParentForm, false)
        {
            // A null sender throws NullReferenceException, with the parameter name as its message.
            this.sender = sender ?? throw new NullReferenceException(nameof(sender));
        }

        /// <summary>
        /// Returns the base class's dmsMessageProcessor, typed as IDmsMessages.
        /// </summary>
        public IDmsMessages DmsManager // It's a compatibility wrapper
        {
            get
            {
                return dmsMessageProcessor;
            }
        }

        #region Overrides
        protected override IDmsMessages CreateDmsMessageHandler(App app)
        {
            app.GetOrCreateDMS(out var dms);
            return dms.DmsManager;
        }

        protected override ReverseProcessor CreateReverseProcessor(App dmsMessageHandlerCreationContext)
        { 
            // Builds the reverse processor from this handler and the same App instance that was
            // passed in.
            return new ReverseProcessor(this, dmsMessageHandlerCreationContext, true);
        }
        #endregion

        #region Wrap ReverseProcessor properties/methods
        public void EnableReverseMessageHandling()
        { ReverseProcessor.EnableReverseMessageHandling(); }

        public void DisableReverseMessageHandling()
        { ReverseProcessor.DisableReverseMessageHandling(); }

        public void Detach()
        { ReverseProcessor.Detach(); }
        #endregion

        public void UpdateClientCapabilities(ClientCapabilities clientCapabilities)
        {
            ReverseProcessor.DefaultMessageVersion = clientCapabilities.SupportedMessageVersion;
        }

        #region ISender
        private readonly ISender sender;

        /// <summary>
        /// Each send override returns the sender's result unchanged, so both success and any reply
        /// come from the ISender implementation.
        /// </summary>
        protected override bool SendDmsInitiatedMessage(XPathNavigator message)
        {
            return sender.SendDmsInitiatedMessage(message);
        }

        protected override bool SendMessage(XPathNavigator message)
        {
            return sender.SendMessage(message);
        }

        protected override XPathNavigator SendDmsInitiatedMessageAndWait(XPathNavigator message)
        {
            return sender.SendDmsInitiatedMessageAndWait(message);
        }
        #endregion
    }
}
