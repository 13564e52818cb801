using System.Text;

using Belrera.Common;

namespace Belrera.DMSIntegration.XmlSockets
{
	/// <summary>
	/// Manages the TCP server for the Flash XmlSocket protocol.  Upon client connected, a <see cref="XmlSocketClientHandler"/> 
	/// is created to manage the connection.  It is up to the known client of the server to handle the processing of the client data.
	/// </summary>
	public class XmlSocketServer : Belrera.Common.Communications.TCPMessagingServer
	{
		/// <summary>
		/// UTF-8 with empty delimiters; the client handler frames messages by the null byte
		/// instead.
		/// </summary>
		public XmlSocketServer(int port)
			: base(port, new UTF8Encoding(), string.Empty, string.Empty, string.Empty)
		{
		}

		protected override Belrera.Common.Communications.TCPMessagingServerClientHandler CreateClientHandler(Belrera.Common.Communications.TCPMessagingServerClientHandler.ProcessMessageHandler processMessage,
			Belrera.Common.Communications.TCPMessagingServerClientHandler.ClientDisconnectedHandler clientDisconnected,
			System.Text.Encoding encoding, string startdelimiter, string fielddelimiter,
			string enddelimiter, int clientIndex)
		{
			// One handler is created per connection, with the server's settings passed through
			// unchanged.
			return new XmlSocketClientHandler(processMessage, clientDisconnected, encoding, startdelimiter, fielddelimiter, enddelimiter, clientIndex);
		}

		protected override void InstrumentationWrite(string message)
		{
			Belrera.Common.Log.Debug.Write(message);
		}
	}
}
