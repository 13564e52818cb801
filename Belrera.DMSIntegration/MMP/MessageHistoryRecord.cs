/*
 * Pairs a request message with its response and derives how long the reply took from the two
 * messages' creation timestamps. ToString reports both messages together with that duration.
 */
using System;

namespace Belrera.DMSIntegration.MMP
{
    public class MessageHistoryRecord
    {
        private IMMPMessage request;
        private IMMPMessage response;

        public MessageHistoryRecord(IMMPMessage request, IMMPMessage response)
        {
            this.request = request;
            this.response = response;
        }

        public IMMPMessage Request { get { return this.request; } }
        public IMMPMessage Response { get { return this.response; } }

        /// <summary>
        /// Gets the milliseconds from the request's creation to the response's creation. For
        /// example, a response created 1.25 seconds after its request gives 1250. Returns 0 when
        /// either message is null.
        /// </summary>
        public Double ProcessingTime
        {
            get
            {
                return (response != null && request != null) ?
                    response.CreationDate.Subtract(request.CreationDate).TotalMilliseconds : 0;
            }
        }

        public override string ToString()
        {
            return string.Format("MMP Message History Record (Request: {0}, Response: {1}, ProcessingTime: {2})", request, response, ProcessingTime);
        }
    }
}
