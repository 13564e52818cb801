namespace Belrera.Common.Communications
{
	/// <summary>
	///	Provides an interface to messaging clients that are implemented
	/// in these namespaces.  They support sending and waiting for
	/// messages.
	/// </summary>
	public interface IMessagingClient
	{
		/// <summary>
		/// <para>Sends a message (fire and forget).</para>
		/// </summary>
		/// <param name="message">message to send to server.</param>
		void SendMessage(string message);

		/// <summary>
		/// <para>Sends a message and waits for the response.</para>
		/// </summary>
		/// <param name="message">message to send to server.</param>
		/// <returns>a string containing the response returned by the server.</returns>
		string SendMessageAndWait(string message);

		/// <summary>
		/// <para>Gets the connection state of the messaging client.</para>
		/// </summary>
		bool IsConnected { get; }

		/// <summary>
		/// <para>Disconnects from the messaging server.</para>
		/// </summary>
		void Disconnect();

		/// <summary>
		/// <para>Gets the server name or IP to which the client is
		/// connected.</para>
		/// </summary>
		string ServerName { get; }

		/// <summary>
		/// <para>Gets the port number to which the client is
		/// connected.</para>
		/// </summary>
		int ServerPort { get; }
	}
}
