using System;
using System.Net.Sockets;
using System.Threading;
using Belrera.Common;
using Belrera.Common.Communications;
using Belrera.DMSIntegration.Common;
using Belrera.DMSIntegration.Core;
using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.MMP
{
    /// <summary>
    /// The class that handles a clients connection
    /// </summary>
    public class MessagingServerClient : TCPMessagingServerClientHandler
    {
        /// <summary>
        /// The protocols message handler
        /// </summary>
        private IMMPMessageProcessor mmpMessageProcessor;
        private Specification specification;

        /// <summary>
        /// Instantiates a new instance of the MessagingServerClient class
        /// </summary>
        /// <param name="mmpMessageProcessor">MMP protocol object which handles the processing of messages and responses</param>
        /// <param name="processMessage">The delegate to call when a message has been received for processing</param>
        /// <param name="clientDisconnected">The delegate to call when the client disconnects</param>
        public MessagingServerClient(IMMPMessageProcessor mmpMessageProcessor, ProcessMessageHandler processMessage, ClientDisconnectedHandler clientDisconnected, 
			System.Text.Encoding encoding, Specification specification, int clientIndex)
			: base(processMessage, clientDisconnected, encoding, specification.Delimiters.StartDelimiter, 
			specification.Delimiters.FieldDelimiter, specification.Delimiters.EndDelimiter, clientIndex)
        {
			MMPLog.Log( MMPLogType.EnterMethod, string.Empty, mmpMessageProcessor, processMessage, clientDisconnected, encoding, startdelimiter, fielddelimiter, enddelimiter, clientIndex );
			try
			{
				this.mmpMessageProcessor = mmpMessageProcessor;
				this.specification = specification;
			}
			finally
			{
				MMPLog.Log( MMPLogType.ExitMethod, string.Empty );
			}
        }

		/// <summary>
		/// Attach this handler to the specified connection
		/// </summary>
		/// <param name="client">The client connecting</param>
		/// <param name="serverName">The servername of the connecting client</param>
		/// <param name="serverPort">The serverport of the connecting client</param>
		public override void Attach(TcpClient client, string serverName, int serverPort)
		{
			MMPLog.Log( MMPLogType.EnterMethod, string.Empty, client );
			try
			{
				mmpMessageProcessor.HostConnectionReceived(this);
				base.Attach(client, serverName, serverPort);
			}
			finally
			{
				MMPLog.Log( MMPLogType.ExitMethod, string.Empty );
			}
		}

		/// <summary>
		/// Called when the client disconnects
		/// </summary>
		public override void ClientDisconnected()
		{
			mmpMessageProcessor.HostConnectionDropped(this);
		}

		/// <summary>
		/// Processes a message received from the client
		/// </summary>
		/// <param name="message">The message to process</param>
		protected override void ProcessServerMessage(string message)
		{
			// Queue the message to be processed by a new thread
            var processThread = new Thread(processMessage) { Name = "DMS Message Processor" };
			processThread.Start(message);
		}

		/// <summary>
		/// Delegate called by the new thread to process the message received from the client
		/// </summary>
		/// <param name="messageObject">Message contents</param>
		private void processMessage(object messageObject)
		{
			string message = (string)messageObject;
			MMPLog.Log( MMPLogType.EnterMethod, string.Empty, message );
			string response = null;
			try
			{
				response = mmpMessageProcessor.ProcessMessage(message);
				if (response != null && response != String.Empty)
				{
					SendMessage(response);
				}
			}
			catch (Exception e)
			{
				// This thread is the message's own, so an exception left here would end the process.
				MMPLog.Log( MMPLogType.Error, e.ToString() );
			}
			finally
			{
				MMPLog.Log( MMPLogType.ExitMethod, string.Empty, response );
			}
		}

		/// <summary>
		/// Called to check if the received message is a response to the request message
		/// </summary>
		/// <param name="requestMessage">Request message sent</param>
		/// <param name="responseMessage">Received message</param>
		/// <returns>True if the received message is in response to the request sent otherwise false</returns>
		protected override bool MessageIsResponse(string requestMessage, string responseMessage)
		{
			MMPLog.Log( MMPLogType.EnterMethod, string.Empty, requestMessage, responseMessage );
			bool isResponse = false;
			try
			{
				isResponse = mmpMessageProcessor.MessageIsResponse(requestMessage, responseMessage);
				return isResponse;
			}
			finally
			{
				MMPLog.Log( MMPLogType.ExitMethod, string.Empty, isResponse );
			}
		}

		protected override bool BufferContainsMessage(ByteBuffer messageBuffer, ref int start, ref int length)
		{
			switch (specification.MmpVersionInfo.MmpFormat)
			{
				case MmpFormat.Delimited:
					return base.BufferContainsMessage(messageBuffer, ref start, ref length);
				case MmpFormat.Xml:
					return XmlUtils.BufferContainsMessage(Encoding, messageBuffer, ref start, ref length);
				default:
					throw new ArgumentException("message format", "specification");
			}
		}

		/// <summary>
		/// Returns a string representation of the MessagingServerClient class
		/// </summary>
		/// <returns>String representation of the MessagingServerClient class</returns>
		public override string ToString()
		{
			return String.Format("Connection: host={0}, port={1}", ServerName, ServerPort);
		}

		protected override void InstrumentationWrite(string message)
		{
			Log.Debug.Write(message);
		}
	}
}
