using System;
using System.Linq;
using System.Text;
using Belrera.Common;
using Belrera.Common.Communications;
using Belrera.DMSIntegration.Common;
using Belrera.DMSIntegration.Core;
using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.MMP
{
	/// <summary>
	/// Class used to represent the client connection to the server
	/// </summary>
	public class MessagingClient : TCPMessagingClient
	{
		/// <summary>
		/// The protocol message handler
		/// </summary>
		private IMMPMessageProcessor mmpMessageProcessor;
		/// <summary>
		/// Kept because message framing depends on the format named in the specification, and that
		/// format is read on every buffer check.
		/// </summary>
		private Specification specification;

		/// <summary>
		/// Instantiates a new instance of the MessagingClient class
		/// </summary>
		/// <param name="mmpMessageProcessor">MMP protocol object which handles the processing of messages and responses</param>
		/// <param name="serverAddress">The server IP address to connect to</param>
		/// <param name="serverPort">The server port to connect to</param>
		public MessagingClient(IMMPMessageProcessor mmpMessageProcessor, string serverAddress, int serverPort, Encoding encoding,
			Specification specification)
			: base(serverAddress, serverPort, encoding, specification.Delimiters.StartDelimiter, specification.Delimiters.FieldDelimiter,
			specification.Delimiters.EndDelimiter)
		{
			this.mmpMessageProcessor = mmpMessageProcessor;
			this.specification = specification;
		}

		/// <summary>
		/// Called to check if the received message is a response to the request message
		/// </summary>
		/// <param name="requestMessage">Request message sent</param>
		/// <param name="responseMessage">Received message</param>
		/// <returns>True if the received message is in response to the request sent otherwise false</returns>
		protected override bool MessageIsResponse(string requestMessage, string responseMessage)
		{
			// Reply matching is left to the processor, so this client and the server-side handler
			// follow the same rule.
			bool isResponse = mmpMessageProcessor.MessageIsResponse(requestMessage, responseMessage);
			return isResponse;
		}

		/// <summary>
		/// Processes a message received from the server
		/// </summary>
		/// <param name="message">The message to be processed</param>
		protected override void ProcessServerMessage(string message)
		{
			string response = mmpMessageProcessor.ProcessMessage(message);
			// A null or empty result from the processor means nothing is sent back to the server.
			if (response != null && response != String.Empty)
			{
				SendMessage(response);
			}
		}

		/// <summary>
		/// Finds the next complete message in the receive buffer. Delimited messages use the base
		/// class's delimiters and XML messages use XmlUtils. Any other format throws
		/// ArgumentException, so an unsupported format shows up when framing is first attempted
		/// rather than at construction.
		/// </summary>
		protected override bool BufferContainsMessage(ByteBuffer buffer, ref int start, ref int length)
		{
			switch (specification.MmpVersionInfo.MmpFormat)
			{
				case MmpFormat.Delimited:
					return base.BufferContainsMessage(buffer, ref start, ref length);
				case MmpFormat.Xml:
					return XmlUtils.BufferContainsMessage(MessageEncoding, buffer, ref start, ref length);
				default:
					throw new ArgumentException("message format", "specification");
			}
		}

		/// <summary>
		/// Gets a string representation of the object
		/// </summary>
		/// <returns>String representation of the object</returns>
		public override string ToString()
		{
			return String.Format("Connection: host={0}, port={1}", ServerName, ServerPort);
		}
	}
}
