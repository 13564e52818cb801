/*
 * Passes only USER_REQUEST and HEADER_REC messages to the subscriber of HostInitiatedMessage and
 * returns that subscriber's reply. Any other verb, or a missing subscriber, gives a null response.
 * The handler also keeps a rolling history of the last 20 request/response pairs as
 * MessageHistoryRecord entries. It reports that it does not allow multiple connections.
 */
using Belrera.DMSIntegration.Common;
using Belrera.DMSIntegration.Data;
using System;
using System.Collections;

namespace Belrera.DMSIntegration.MMP
{
    public class MicrocatMessageHandler : IMMPMessageHandler
    {
        private Specification specification;
        private Queue messageHistoryQueue;
        private IMMPProtocol protocol;

        public event HostInitiatedMessageDelegate HostInitiatedMessage;

        public MicrocatMessageHandler(Specification specification, IMMPProtocol protocol)
        {
            this.specification = specification;
            this.protocol = protocol;
            this.messageHistoryQueue = new Queue();
        }

        /// <summary>
        /// Any exception raised while building the response is rethrown wrapped, with the message's
        /// verb in its text. The exit log still runs and records the response, which stays null if
        /// the subscriber threw.
        /// </summary>
        public IMMPMessage ProcessMessage(IMMPMessage message, MessageHandledEventArgs handledEventArgs)
        {
            MMPLog.Log(MMPLogType.EnterMethod, "", message);
            IMMPMessage response = null;

            try
            {
                string verb = message.Verb;
                // Verbs are matched by exact, case-sensitive string equality.
                if (verb == "USER_REQUEST" || verb == "HEADER_REC")
                {
                    if (HostInitiatedMessage != null)
                    {
                        response = HostInitiatedMessage(message, handledEventArgs);
                    }
                }

                return response;
            }
            catch (Exception e)
            {
                throw new Exception("Failed to build the response for " + message.Verb + " ", e);
            }
            finally
            {
                MMPLog.Log(MMPLogType.ExitMethod, "", response);
            }
        }

        public void AddMessageToHistory(IMMPMessage request, IMMPMessage response)
        {
            // When the queue already holds 20 pairs, the oldest one is removed before the new pair
            // is added. So the 21st call drops the first pair.
            if (messageHistoryQueue.Count >= 20)
            {
                messageHistoryQueue.Dequeue();
            }

            messageHistoryQueue.Enqueue(new MessageHistoryRecord(request, response));
        }

        /// <summary>
        /// Returns the live queue itself, so callers see later additions and can change its
        /// contents.
        /// </summary>
        public Queue MessageHistory
        {
            get { return messageHistoryQueue; }
        }

        public bool AllowMultipleConnections
        {
            get { return false; }
        }

        public bool IsActivated { get; set; }

        public override string ToString()
        {
            return "Microcat Message Handler";
        }
    }
}
