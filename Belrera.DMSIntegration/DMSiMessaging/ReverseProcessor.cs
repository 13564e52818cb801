/*
 * Bridges an IDmsMessages handler and an ISender in both directions. Incoming server messages go
 * to a processor for the message's version, and its reply is sent back. Events raised by the
 * handler (state changes, start-new-order prompts, user requests, vehicle transfers) become
 * DMS-initiated messages. Processors are cached per version, and the version seen on logon is
 * reused for DMS-initiated messages, falling back to DefaultMessageVersion. Attach must come
 * first, because creating a processor waits for a handler. Changing or detaching the handler
 * clears the cache and the logon version.
 */
using Belrera.Common;
using Belrera.DMSIntegration.Core;
using Belrera.DMSIntegration.Data;
using Belrera.DMSIntegration.Common;
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Xml.XPath;

namespace Belrera.DMSIntegration.DMSiMessaging
{
    public class ReverseProcessor
    {
        private readonly ISender sender;
        private readonly IDmsMessageCallBacks callbacks;
        /// <summary>
        /// When true, ProcessServerMessage still builds and returns the reply but does not send it.
        /// </summary>
        private readonly bool surpressSend;
        /// <summary>
        /// Each cached processor is built around the handler attached at creation time, which is
        /// why Attach and Detach clear this cache.
        /// </summary>
        ConcurrentDictionary<decimal, IProcessMessages> messageProcessorCache = new ConcurrentDictionary<decimal, IProcessMessages>();
        /// <summary>
        /// Null until a logon message is processed; while null, DMS-initiated messages use
        /// DefaultMessageVersion.
        /// </summary>
        private decimal? _logonMessageVersion;
        private IDmsMessages dmsMessageHandler;
        /// <summary>
        /// Guards Enable/DisableReverseMessageHandling so the four reverse events are never
        /// subscribed twice or unsubscribed when absent.
        /// </summary>
        private bool handleReverseMessages;

        public ReverseProcessor(ISender sender, IDmsMessageCallBacks callbacks, bool surpressSend = false)
        {
            // Only sender is checked; callbacks is read in every reverse event handler through
            // IsLatestActivated.
            if (sender == null)
            {
                throw new ArgumentNullException(nameof(sender));
            }

            this.sender = sender;
            this.callbacks = callbacks;
            this.surpressSend = surpressSend;
        }

        public decimal DefaultMessageVersion { get; set; } = 1.4m;

        /// <summary>
        /// A new handler replaces the old one: Detach logs the old one off if its state allows, the
        /// cache is reset, and StateChanged is subscribed. The new handler must be non-null because
        /// it is subscribed straight away. Re-attaching the same handler keeps subscriptions and
        /// cache, and passing false never turns off reverse handling that is already on.
        /// </summary>
        public void Attach(IDmsMessages handler, bool handleReverseMessages)
        {
            Log.Debug.Write("Attach: " + this.GetHashCode().ToString("X8") + "," + handler?.GetHashCode().ToString("X8"));
            if (handler != this.dmsMessageHandler)
            {
                this.Detach();
                this.ResetMessageProcessor();
                this.dmsMessageHandler = handler;
                this.dmsMessageHandler.StateChanged += this.DmsManager_StateChanged;
            }

            if (handleReverseMessages)
            {
                this.EnableReverseMessageHandling();
            }
        }

        /// <summary>
        /// Reverse events are unsubscribed before the connection is cleared and the handler logged
        /// off, so no prompt is forwarded during teardown. The cache is reset even when nothing was
        /// attached.
        /// </summary>
        public void Detach()
        {
            Log.Debug.Write("Detach: " + this.GetHashCode().ToString("X8") + "," + this.dmsMessageHandler?.GetHashCode().ToString("X8"));
            if (this.dmsMessageHandler != null)
            {
                this.DisableReverseMessageHandling();
                this.DeactivateDmsMessageHandler(this.dmsMessageHandler);
                this.dmsMessageHandler.StateChanged -= this.DmsManager_StateChanged;
                if (this.dmsMessageHandler.DmsState.CanLogOff)
                {
                    this.dmsMessageHandler.LogOff(null, null, null);
                }

                this.dmsMessageHandler = null;
            }

            this.ResetMessageProcessor();
        }

        /// <summary>
        /// Relies on the flag to ensure a handler is attached whenever unsubscription happens.
        /// </summary>
        public virtual void DisableReverseMessageHandling()
        {
            if (this.handleReverseMessages)
            {
                Log.Debug.Write("DisableReverseMessageHandling: " + this.GetHashCode().ToString("X8") + "," + this.dmsMessageHandler?.GetHashCode().ToString("X8"));
                this.handleReverseMessages = false;
                this.dmsMessageHandler.AskUserToStartNewOrder -= this.DmsManager_AskUserToStartNewOrder;
                this.dmsMessageHandler.StartNewOrderRequest -= this.DmsManager_StartNewOrderRequest;
                this.dmsMessageHandler.UserRequest -= this.DmsManager_UserRequest;
                this.dmsMessageHandler.SsmVehicleTransfer -= this.DmsManager_SsmVehicleTransfer;
            }
        }

        /// <summary>
        /// Assumes a handler is attached; Attach calls this only after assigning one.
        /// </summary>
        public virtual void EnableReverseMessageHandling()
        {
            if (!this.handleReverseMessages)
            {
                Log.Debug.Write("EnableReverseMessageHandling: " + this.GetHashCode().ToString("X8") + "," + this.dmsMessageHandler?.GetHashCode().ToString("X8"));
                this.handleReverseMessages = true;
                this.dmsMessageHandler.AskUserToStartNewOrder += this.DmsManager_AskUserToStartNewOrder;
                this.dmsMessageHandler.StartNewOrderRequest += this.DmsManager_StartNewOrderRequest;
                this.dmsMessageHandler.UserRequest += this.DmsManager_UserRequest;
                this.dmsMessageHandler.SsmVehicleTransfer += this.DmsManager_SsmVehicleTransfer;
            }
        }

        public bool MessageIsResponse(string requestMessage, string responseMessage)
        {
            return ProcessDmsIMessage.MessageIsResponse(requestMessage.StringToNavigator(), responseMessage.StringToNavigator());
        }

        /// <summary>
        /// Returns null for a null message, when no processor can be made, or when the processor
        /// produces no reply. Otherwise the reply is sent (unless suppressed) and returned.
        /// </summary>
        public XPathNavigator ProcessServerMessage(XPathNavigator message)
        {
            if (message == null)
            {
                return null;
            }

            var dmsiVersionNumber = MessageProcessorFactory.GetMessageVersionNumber(message);
            var processMessage = this.GetOrCreateDMSProcessor(dmsiVersionNumber);
            if (processMessage == null)
            {
                return null;
            }

            // Only a root element named dmsimessage with type "logon" updates the stored version;
            // any other message leaves it unchanged.
            var logon = message.SelectSingleNode("/dmsimessage/@type");
            if(logon != null && logon.Value==DMSiMessageTypes.LogOnMessageType)
            {
                // Stores the processor's own MessageVersion rather than the number parsed from the
                // message, so whatever version the factory picked is what later DMS-initiated
                // messages use.
                this._logonMessageVersion = processMessage.MessageVersion;
            }

            var reply = processMessage.ProcessMessage(message);
            if (reply != null)
            {
                if (!this.surpressSend)
                {
                    this.sender.SendMessage(reply);
                }

                return reply;
            }

            return null;
        }

        private void DeactivateDmsMessageHandler(IDmsMessages dmsMessageHandler)
        {
            dmsMessageHandler?.SetActiveConnection(null);
        }

        /// <summary>
        /// Blocks until the peer replies. Returns the user's decision and sets Handled to true only
        /// when a reply arrives. If not activated, it returns false with Handled set to false. If
        /// no processor or reply is available, it returns false and leaves Handled unchanged.
        /// </summary>
        private bool DmsManager_AskUserToStartNewOrder(object obj, MessageHandledEventArgs handledEventArgs)
        {
            if (!this.callbacks.IsLatestActivated)
            {
                handledEventArgs.Handled = false;
                return false;
            }
            IProcessMessages processMessage = this.GetOrCreateDMSProcessor(this._logonMessageVersion);
            if (processMessage == null)
            {
                return false;
            }

            XPathNavigator askUseToStartNewOrderRquest = processMessage.CreateStartNewOrderRequest();
            XPathNavigator reply = this.sender.SendDmsInitiatedMessageAndWait(askUseToStartNewOrderRquest);
            if (reply != null)
            {
                bool startNewOrder = processMessage.InterpretStartNewOrderRequestReply(reply);
                handledEventArgs.Handled = true;
                return startNewOrder;
            }

            return false;
        }

        /// <summary>
        /// Handled reports whether the send succeeded; it is left unchanged when no processor is
        /// available.
        /// </summary>
        private void DmsManager_SsmVehicleTransfer(DMSIntegration.Core.SsmVehicleTransferEventArgs vehicleTransfer)
        {
            if (!this.callbacks.IsLatestActivated)
            {
                vehicleTransfer.Handled = false;
                return;
            }
            IProcessMessages processMessage = this.GetOrCreateDMSProcessor(this._logonMessageVersion);
            if(processMessage == null)
            {
                return;
            }
            var ssmVehicleTransferRequest = processMessage.CreateSsmVehicleTransfer(vehicleTransfer.TransferData);
            Log.Debug.Write(string.Format("Reverse processor SsmVehicleTransfer : {0:X8}", this.GetHashCode()));
            vehicleTransfer.Handled = this.sender.SendDmsInitiatedMessage(ssmVehicleTransferRequest);
        }

        /// <summary>
        /// Handled is set only when a start-order message was built, and then reflects whether
        /// sending it succeeded.
        /// </summary>
        private void DmsManager_StartNewOrderRequest(object obj, StartNewOrderEventArgs eventManagerBaseArgs)
        {
            if (!this.callbacks.IsLatestActivated)
            {
                eventManagerBaseArgs.Handled = false;
                return;
            }
            IProcessMessages processMessage = this.GetOrCreateDMSProcessor(this._logonMessageVersion);
            if (processMessage == null)
            {
                return;
            }

            var orderStartRequest = processMessage.CreateStartNewOrder(eventManagerBaseArgs.Customer, eventManagerBaseArgs.OrderActionData);
            if (orderStartRequest != null)
            {
                eventManagerBaseArgs.Handled = this.sender.SendDmsInitiatedMessage(orderStartRequest);
            }
        }

        /// <summary>
        /// Uses version 1.4 regardless of the logon version, and is not gated on IsLatestActivated,
        /// so state updates go out whenever a handler is attached.
        /// </summary>
        private void DmsManager_StateChanged(object obj, EventArgs e)
        {
            IProcessMessages processMessage = this.GetOrCreateDMSProcessor(1.4m);
            if (processMessage == null)
            {
                return;
            }

            if (this.dmsMessageHandler != null)
            {
                XPathNavigator stateUpdate = processMessage.CreateStateUpdate(this.dmsMessageHandler.DmsState);
                if (stateUpdate != null)
                {
                    this.sender.SendMessage(stateUpdate);
                }
            }
        }

        /// <summary>
        /// Returns the peer's answer, or an empty string when not activated, when no processor
        /// exists or when no reply arrives; Handled becomes true only with a reply.
        /// </summary>
        private string DmsManager_UserRequest(UserRequestEventArgs userRequest)
        {
            if (!this.callbacks.IsLatestActivated)
            {
                userRequest.Handled = false;
                return string.Empty;
            }


            Log.Trace.Write("DmsManager_UserRequest: " + this.GetHashCode().ToString("X8") + "," + this.dmsMessageHandler?.GetHashCode().ToString("X8"));

            IProcessMessages processMessage = this.GetOrCreateDMSProcessor(this._logonMessageVersion);
            if (processMessage == null)
            {
                return string.Empty;
            }

            XPathNavigator userRequestMessage = processMessage.CreateUserRequest(userRequest.RequestType, userRequest.Title, userRequest.Options);
            XPathNavigator reply = this.sender.SendDmsInitiatedMessageAndWait(userRequestMessage);
            if (reply != null)
            {
                string answer = processMessage.InterpretUserRequestReply(reply);
                userRequest.Handled = true;
                return answer;
            }

            return string.Empty;
        }

        /// <summary>
        /// The key is the given version or, when null, DefaultMessageVersion (1.4 unless changed),
        /// so a missing logon version resolves to 1.4.
        /// </summary>
        private IProcessMessages GetOrCreateDMSProcessor(decimal? version)
        {

            return this.messageProcessorCache.GetOrAdd(version ?? this.DefaultMessageVersion,
                key => 
                {
                    // Polls every 3 ms for up to 30 seconds for an attached handler. If none
                    // appears, the error is logged and a processor is still created with a null
                    // handler and cached under this key. GetOrAdd may run this factory more than
                    // once under concurrent calls, but only one result is stored.
                    DateTime timeOut = DateTime.Now + TimeSpan.FromSeconds(30);
                    while (this.dmsMessageHandler == null && DateTime.Now < timeOut)
                    {
                        Thread.Sleep(3);
                    }

                    if (this.dmsMessageHandler == null)
                    {
                        Log.Error.Write("Cannot properly create the DMSProcessor as dmsMessageHandler is not (re)attached in time.");
                    }

                    Log.Debug.Write(string.Format("Create message processor (version:{0}): {1:X8},{2:X8}", key, this.GetHashCode(), this.dmsMessageHandler?.GetHashCode()));
                    return new MessageProcessorFactory(this.dmsMessageHandler).CreateMessageProcessor(key, callbacks);
                });
        }

        /// <summary>
        /// Both are cleared together so the next logon records its version afresh against newly
        /// created processors.
        /// </summary>
        private void ResetMessageProcessor()
        {
            this.messageProcessorCache.Clear();
            this._logonMessageVersion = null;
        }
    }
}
