/*
 * Base for a transport that receives XML strings, passes them to a ReverseProcessor and sends
 * replies through abstract send methods that it exposes as ISender. The constructor asks the
 * subclass for the IDmsMessages handler, then creates the reverse processor, which by default uses
 * DummyDmsCallbacks with this object as sender. It then attaches the two. These virtual calls run
 * from the base constructor, so subclass overrides execute before the subclass constructor body.
 */
using System;
using System.Windows.Forms;
using System.Xml.XPath;
using Belrera.Common;
using Belrera.DMSIntegration.Core;
using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.DMSiMessaging
{
    public abstract class SimpleMessageHandler<T> : ISender
    {
        /// <summary>
        /// An incoming document whose root element has this name gets no reply.
        /// </summary>
        protected const string policyMessageElement = "policy-file-request";

        protected IProcessMessages messageProcessor;

        protected Form parentForm;

        protected ReverseProcessor ReverseProcessor;

        protected readonly IDmsMessages dmsMessageProcessor;
        
        protected SimpleMessageHandler(T dmsMessageHandlerCreationContext, Form parentForm, bool enableReverseMessageHandling = false)
        {
            this.parentForm = parentForm;
            this.dmsMessageProcessor = this.CreateDmsMessageHandler(dmsMessageHandlerCreationContext);
            this.ReverseProcessor = this.CreateReverseProcessor(dmsMessageHandlerCreationContext);
            this.Reattach(enableReverseMessageHandling);
        }

        protected abstract IDmsMessages CreateDmsMessageHandler(T dmsMessageHandlerCreationContext);

        protected virtual ReverseProcessor CreateReverseProcessor(T dmsMessageHandlerCreationContext)
        {
            return new ReverseProcessor(this, new DummyDmsCallbacks());
        }

        /// <summary>
        /// Throws when either the handler or the reverse processor is null, for example when
        /// CreateDmsMessageHandler returned null. Calling it again with the same handler keeps the
        /// cache, and passing false never disables reverse handling already enabled.
        /// </summary>
        public void Reattach(bool enableReverseMessageHandling = false)
        {
            if (this.ReverseProcessor == null || this.dmsMessageProcessor == null)
            {
                throw new Exception("Invalid state");
            }

            this.ReverseProcessor.Attach(this.dmsMessageProcessor, enableReverseMessageHandling);
        }

        protected abstract bool SendMessage(XPathNavigator message);

        protected abstract XPathNavigator SendDmsInitiatedMessageAndWait(XPathNavigator message);

        protected virtual string EndDelimiter { get; }

        /// <summary>
        /// Parses the string and moves from the document node to its first child, normally the root
        /// element. A policy request yields null; anything else goes to the reverse processor.
        /// Parse or processing errors are logged with the raw message and yield null.
        /// </summary>
        public virtual XPathNavigator ProcessMessage(string message)
        {
            try
            {
                XPathDocument messageDocument = new XPathDocument(new System.IO.StringReader(message));
                XPathNavigator messageNavigator = messageDocument.CreateNavigator();
                
                messageNavigator.MoveToFirstChild();
                if (messageNavigator.Name == policyMessageElement)
                {
                    return null;
                }

                return ProcessServerMessage(messageNavigator, messageNavigator.Name);
            }
            catch (Exception ex)
            {
                Log.Error.Exception("Message: " + message, ex);
            }

            return null;
        }

        /// <summary>
        /// The explicit interface members forward to the protected send methods, so callers outside
        /// the class hierarchy can send only through ISender.
        /// </summary>
        bool ISender.SendMessage(XPathNavigator message)
        {
            return this.SendMessage(message);
        }

        bool ISender.SendDmsInitiatedMessage(XPathNavigator message)
        {
            return this.SendDmsInitiatedMessage(message);
        }

        XPathNavigator ISender.SendDmsInitiatedMessageAndWait(XPathNavigator message)
        {
            return this.SendDmsInitiatedMessageAndWait(message);
        }

        /// <summary>
        /// By default a DMS-initiated message is sent exactly like a reply.
        /// </summary>
        protected virtual bool SendDmsInitiatedMessage(XPathNavigator message)
        {
            return this.SendMessage(message);
        }
        
        private XPathNavigator ProcessServerMessage(XPathNavigator message, string messageRootNodeName)
        {
            return this.ReverseProcessor.ProcessServerMessage(message);
        }
    }
}
