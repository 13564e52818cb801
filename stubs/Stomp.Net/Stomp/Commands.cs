// Stand-in for the third-party Stomp.Net library (not served by NuGet), written for this project from its
// callers in Belrera.DMSIntegration/DMSiStompMessaging. The commands are what StompWireFormat turns into STOMP
// frames and back.
using System;
using System.Collections.Generic;

namespace Stomp.Net.Stomp.Commands
{
    /// <summary>
    /// Something sent to or received from the broker. CommandId is given by the ResponseCorrelator; a
    /// command with ResponseRequired asks the broker for a RECEIPT (CONNECT: for CONNECTED).
    /// </summary>
    public interface ICommand
    {
        int CommandId { get; set; }

        bool ResponseRequired { get; set; }
    }

    public abstract class BaseCommand : ICommand
    {
        public int CommandId { get; set; }

        public bool ResponseRequired { get; set; }

        public override string ToString() => this.GetType().Name + "[" + this.CommandId + "]";
    }

    /// <summary>
    /// CONNECT. Headers are the extra CONNECT headers; host, accept-version and heart-beat are added
    /// by the wire format.
    /// </summary>
    public class ConnectionInfo : BaseCommand
    {
        public Dictionary<string, string> Headers { get; } = new Dictionary<string, string>();
    }

    /// <summary>
    /// SUBSCRIBE.
    /// </summary>
    public class ConsumerInfo : BaseCommand
    {
        public string SubscriptionId { get; set; }

        public IDestination Destination { get; set; }

        public AcknowledgementMode AckMode { get; set; }
    }

    /// <summary>
    /// UNSUBSCRIBE.
    /// </summary>
    public class RemoveInfo : BaseCommand
    {
        public string SubscriptionId { get; set; }
    }

    /// <summary>
    /// DISCONNECT.
    /// </summary>
    public class ShutdownInfo : BaseCommand
    {
    }

    /// <summary>
    /// A heart-beat (a lone EOL) in either direction.
    /// </summary>
    public class KeepAliveInfo : BaseCommand
    {
    }

    /// <summary>
    /// An ERROR frame that answers no request: the broker reports a fault of the connection.
    /// </summary>
    public class ConnectionError : BaseCommand
    {
        public string Message { get; set; }

        public override string ToString() => "ERROR: " + this.Message;
    }

    /// <summary>
    /// SEND when going out, MESSAGE when received.
    /// </summary>
    public class BytesMessage : BaseCommand, IBytesMessage
    {
        public byte[] Content { get; set; } = new byte[0];

        /// <summary>
        /// Where a SEND goes. A received MESSAGE has its destination in Headers.
        /// </summary>
        public IDestination Destination { get; set; }

        public MessageDeliveryMode DeliveryMode { get; set; }

        public string StompMessageId { get; set; }

        public string SubscriptionId { get; set; }

        public IDictionary<string, string> Headers { get; } = new Dictionary<string, string>();

        public override string ToString() => "MESSAGE[" + (this.Destination?.ToString() ?? (this.Headers.TryGetValue("destination", out var d) ? d : null)) + ", id=" + this.StompMessageId + ", " + this.Content.Length + " bytes]";
    }

    /// <summary>
    /// The answer to the command whose CommandId is CorrelationId: a RECEIPT, or CONNECTED (see
    /// ConnectedResponse).
    /// </summary>
    public class Response : BaseCommand
    {
        public int CorrelationId { get; set; }

        public IDictionary<string, string> Headers { get; } = new Dictionary<string, string>();
    }

    /// <summary>
    /// CONNECTED. Headers hold everything the broker sent with it.
    /// </summary>
    public class ConnectedResponse : Response
    {
    }

    /// <summary>
    /// An ERROR frame answering a request, or a request that could not be answered because the
    /// transport failed.
    /// </summary>
    public class ExceptionResponse : Response
    {
        public string Message { get; set; }

        public Exception Exception => new StompException(this.Message);
    }
}

namespace Stomp.Net
{
    public class StompException : Exception
    {
        public StompException(string message) : base(message)
        {
        }

        public StompException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
