/*
 * Pairs a STOMP bytes message with a count of failed attempts, incremented by Failed.
 */
using Stomp.Net;

namespace Belrera.DMSIntegration.DMSiStompMessaging.Connectivity
{
    public class QueuedMessage
    {
        public IBytesMessage Message { get; init; }

        public int FailedCount { get; private set; } = 0;

        /// <summary>
        /// Count message failure.
        /// </summary>
        public void Failed()
        {
            this.FailedCount++;
        }
    }
}
