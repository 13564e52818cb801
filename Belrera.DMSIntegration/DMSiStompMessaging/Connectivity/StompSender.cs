/*
 * Sends STOMP byte messages to a reply queue named after the client id, and keeps a concurrent
 * backlog of messages that could not be sent. Each send gets a new producer from the shared
 * StompClient session, sends the messages and then disposes the producer. A message fails when
 * there is no producer or when Send throws; it is then logged, marked as failed and added to the
 * backlog. Subclasses call TrySendingOutQueuedMessages to drain the backlog in order, and draining
 * stops at the first message that fails again.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using Belrera.Common;
using Belrera.DMSIntegration.DMSiStompMessaging.Messages;
using Stomp.Net;
using Stomp.Net.Stomp;

namespace Belrera.DMSIntegration.DMSiStompMessaging.Connectivity
{
    public class StompSender
    {
        private IMessageProducer                       _producer;                                                    // Reused message producer with queue specified
        private ConcurrentQueue<QueuedMessage>         _queuedMessages = new ConcurrentQueue<QueuedMessage>();       // Queued messages

        public string                                  ChannelName { get; }

        public StompSender(string fromClientId)
        {
            // The channel is the reply prefix plus the client id, so "abc" gives "/app/send/abc";
            // CreateProducer opens the queue with this name.
            ChannelName = StompMessageDefinitions.ReplyChannelHeader + fromClientId;
        }

        public virtual void                             SendMessage(params IBytesMessage[] messages)
        {
            SendMessageCore(messages);
        }

        public virtual bool SendDmsInitiatedMessageAndWait(string messageNumber, IBytesMessage message, out XPathNavigator response)
        {
            // The base sender has no connection of its own, so it refuses this call; because the
            // method is virtual, a subclass can override it.
            throw new NotSupportedException("This is not supported when there is no connection specified.");
        }


        /// <summary>
        /// One producer serves the whole batch and null entries are skipped; an exception from
        /// creating the producer is logged rather than thrown, and any producer that was created is
        /// disposed.
        /// </summary>
        protected void                                 SendMessageCore(params IBytesMessage[] messages)
        {
            IMessageProducer   producer = null;

            try
            {
                producer = CreateProducer();

                foreach (var m in messages)
                {
                    if (m != null)
                    {
                        SendMessageCore(producer, new QueuedMessage { Message = m });
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error.Exception("Unable to send message.", e);
            }
            finally
            {
                producer?.Dispose();
            }
        }

        /// <summary>
        /// Returns true only when Send succeeds; a null producer or a throwing Send puts the
        /// message into the backlog and returns false, so the caller decides whether to go on.
        /// </summary>
        protected bool                                 SendMessageCore(IMessageProducer producer, QueuedMessage message)
        {
            if (producer == null)
            {
                QueuedMessage(message);
                return false;
            }

            try
            {
                producer.Send(message.Message);
                return true;
            }
            catch (Exception e)
            {
                QueuedMessage(message, e);
                return false;
            }
        }

        protected bool                                  CanStartSendingQueuedMessages()
        {
            // Reports whether the backlog holds anything at the moment of the check; the queue is
            // concurrent, so this can change right afterwards.
            return _queuedMessages.Any();
        }

        protected void                                  TrySendingOutQueuedMessages()
        {
            if (!CanStartSendingQueuedMessages())
                return;

            Log.Info.Write("Start sending queued messages.");

            var sentList = new List<string>();

            var producer = CreateProducer();

            try
            {
                // A failed message has already been re-enqueued at the tail by SendMessageCore, so
                // the loop breaks and leaves it for a later drain; the ids of sent messages are
                // collected for the closing log line.
                while (_queuedMessages.TryDequeue(out var m))
                {
                    if (!SendMessageCore(producer, m))
                        break;

                    sentList.Add(m.Message.StompMessageId);
                }
            }
            catch (Exception e)
            {
                Log.Warn.Write($"Error occured:\r\n{e}");
            }
            finally
            {
                producer?.Dispose();

                Log.Info.Write("Stop sending queued messages. Sent = " + string.Join(", ", sentList));
            }
        }

        private  IMessageProducer  CreateProducer()
        {
            // Create message producer
            var session     = StompClient.Instance.Session;
            var queue       = session.GetQueue(ChannelName);
            var producer    = session.CreateProducer(queue);
            // Messages go out as non-persistent, on a queue from the shared StompClient session.
            producer.DeliveryMode = MessageDeliveryMode.NonPersistent;
            return producer;
        }

        private void QueuedMessage(QueuedMessage message, Exception ex = null)
        {
            // FailedCount is logged before Failed() is called on the message; a null exception
            // means there was no producer.
            Log.Warn.Write($"Failed to send message {message.Message.StompMessageId} (count={message.FailedCount}):{ (ex == null ? "no connection" : "\r\n"+ ex.ToString())}");
            message.Failed();
            _queuedMessages.Enqueue(message);
        }
    }
}
