/*
 * Adds a string layer over the byte-based client: outgoing text is encoded with MessageEncoding
 * before the base send methods run, and incoming bytes are decoded before they reach the string
 * hooks. The byte overrides of MessageIsResponse and ProcessServerMessage decode and forward to
 * their string versions, so subclasses override the string forms.
 */
using System;
using System.Text;

namespace Belrera.Common.Communications
{
	public abstract class TCPMessagingClient : TCPByteMessagingClient, IMessagingClient
	{
		private Encoding messageEncoding;

		public TCPMessagingClient(string serveraddress, int serverport) : this(serveraddress, serverport, null, null, null) { }

		public TCPMessagingClient(string serveraddress, int serverport, string startdelimiter, string fielddelimiter, string enddelimiter)
			: this(serveraddress, serverport, Encoding.Default, startdelimiter, fielddelimiter, enddelimiter) { }

		/// <summary>
		/// The base constructor runs before the setter, so a null encoding first reaches the base
		/// as null delimiters and only then throws ArgumentNullException here.
		/// </summary>
		public TCPMessagingClient(string serveraddress, int serverport, Encoding encoding, string startdelimiter, string fielddelimiter, string enddelimiter) :
			base(serveraddress, serverport, constructorArgumentToByteArray(startdelimiter, encoding), constructorArgumentToByteArray(fielddelimiter, encoding), constructorArgumentToByteArray(enddelimiter, encoding))
		{
			MessageEncoding = encoding;
		}

		/// <summary>
		/// Returns null when either argument is null, which is how the two-argument constructor
		/// passes null delimiters down.
		/// </summary>
		private static byte[] constructorArgumentToByteArray(string argument, Encoding encoding)
		{
			if ((argument == null) || (encoding == null))
			{
				return null;
			}
			else
			{
				return encoding.GetBytes(argument);
			}
		}

		public Encoding MessageEncoding
		{
			get { return messageEncoding; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("MessageEncoding", "Encoding for messages must be specified");
				}
				else
				{
					messageEncoding = value;
				}
			}
		}

		public string ServerName
		{
			get { return serveraddress; }
		}

		public int ServerPort
		{
			get { return serverport; }
		}

		public void SendMessage(string message)
		{
			// The encoding chosen here must match the one used to decode replies, or text
			// round-trips incorrectly.
			byte[] byteMessage = messageEncoding.GetBytes(message);
			base.SendMessage(byteMessage);
		}

		public string SendMessageAndWait(string message)
		{
			byte[] byteMessage = messageEncoding.GetBytes(message);
			byte[] response = base.SendMessageAndWait(byteMessage);
			// A null reply from the base is passed through as null rather than decoded.
			if (response != null)
			{
				return messageEncoding.GetString(response);
			}
			else
			{
				return null;
			}
		}

		protected virtual bool MessageIsResponse(string requestMessage, string responseMessage) { return true; } //assumes anything that gets in is the response to the request message

		protected virtual void ProcessServerMessage(string message)
		{
			// Echoes the decoded message back to the server unless overridden.
			SendMessage(message); //default behaviour is to attempt to send message, assuming logic in other places prevents error conditions
		}

		protected override bool MessageIsResponse(byte[] requestMessage, byte[] responseMessage)
		{
			string requestString = messageEncoding.GetString(requestMessage);
			string responseString = messageEncoding.GetString(responseMessage);
			return MessageIsResponse(requestString, responseString);
		}

		protected override void ProcessServerMessage(byte[] message)
		{
			string stringMessage = messageEncoding.GetString(message);
			ProcessServerMessage(stringMessage);
		}
	}
}
