using System;
using System.Net.Sockets;
using Belrera.Common.Communications;
using Belrera.DMSIntegration.Core;
using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.MMP
{
	/// <summary>
	/// The listening server for connections from clients
	/// </summary>
	public class MessagingServer : TCPMessagingServer
	{
		/// <summary>
		/// The protocols message handler
		/// </summary>
		private IMMPMessageProcessor mmpMessageProcessor;
		/// <summary>
		/// Kept only to be passed to each client handler this server creates.
		/// </summary>
		private Specification specification;

		/// <summary>
		/// Instantiates a new instance of the MessagingServer class
		/// </summary>
		/// <param name="mmpMessageProcessor">MMP protocol object which handles the processing of messages and responses</param>
		/// <param name="port">The port to listen for connections on</param>
		public MessagingServer(IMMPMessageProcessor mmpMessageProcessor, int port, System.Text.Encoding encoding,
			Specification specification)
			: base(port, encoding, specification.Delimiters.StartDelimiter, specification.Delimiters.FieldDelimiter,
			specification.Delimiters.EndDelimiter)
		{
			this.mmpMessageProcessor = mmpMessageProcessor;
			this.specification = specification;
		}

		/// <summary>
		/// Method used to create new instances of the client handler
		/// </summary>
		/// <param name="processMessage"></param>
		/// <param name="clientDisconnected"></param>
		/// <returns></returns>
		protected override TCPMessagingServerClientHandler CreateClientHandler(TCPMessagingServerClientHandler.ProcessMessageHandler processMessage, 
			TCPMessagingServerClientHandler.ClientDisconnectedHandler clientDisconnected, System.Text.Encoding encoding, string startdelimiter, 
			string fielddelimiter, string enddelimiter, int clientIndex)
		{
			// The delimiter arguments supplied by the base class are not used here. Each handler
			// reads its delimiters and message format from the same specification, and the client
			// index is passed through unchanged.
			return new MessagingServerClient(mmpMessageProcessor, processMessage, clientDisconnected, encoding, specification, clientIndex);
		}

		// Called to check if connection can be accepted from a client
		protected override bool CanAcceptConnection(TcpClient client)
		{
			// The processor alone decides whether a connection is admitted; the client itself is
			// never inspected.
			return mmpMessageProcessor.CanReceiveConnection;
		}

		/// <summary>
		/// Returns a string representation of the MessagingServer class
		/// </summary>
		/// <returns>String representation of the MessagingServer class</returns>
		public override string ToString()
		{
			return String.Format("TCP/IP Messaging Server (port={0})", port);
		}

		/// <summary>
		/// Instrumentation from the base server goes to the debug log.
		/// </summary>
		protected override void InstrumentationWrite(string message)
		{
			Belrera.Common.Log.Debug.Write(message);
		}
	}
}
