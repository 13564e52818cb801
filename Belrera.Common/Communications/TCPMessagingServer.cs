using System;
using System.Collections;
using System.Text;
using System.Threading;
using System.Net;
using System.Net.Sockets;

namespace Belrera.Common.Communications
{
	/// <summary>
	/// A single listener thread accepts connections and hands each one to a pooled client handler.
	/// The pool is only touched under lock(this).
	/// </summary>
	public abstract class TCPMessagingServer
	{
		private const string defaultStartDelimiter = "<start>";
		private const string defaultFieldDelimiter = "<f>";
		private const string defaultEndDelimiter = "<end>";
		protected string startdelimiter;
		protected string fielddelimiter;
		protected string enddelimiter;

		protected TcpListener serverListener;
		protected ArrayList clientConnections;
		protected int port;  //port to use
		protected Encoding encoding;	//message encoding

		//add an extra signal so that other threads know when the listening thread for the server has actually started
		public ManualResetEvent Listening;
		public ManualResetEvent StoppedListening;

		//constructors
		public TCPMessagingServer(int port) : this(port, Encoding.Default, defaultStartDelimiter, defaultFieldDelimiter, defaultEndDelimiter)
		{
			InstrumentationWrite("TCPMessagingServer port only constructor entered");
			InstrumentationWrite("TCPMessagingServer port only constructor left");
		}
		public TCPMessagingServer(int port, string startdelimiter, string fielddelimiter, string enddelimiter) : this(port, Encoding.Default, startdelimiter, fielddelimiter, enddelimiter)
		{
			InstrumentationWrite("TCPMessagingServer default encoding constructor entered");
			InstrumentationWrite("TCPMessagingServer default encoding constructor left");
		}

		public TCPMessagingServer(int port, Encoding encoding, string startdelimiter, string fielddelimiter, string enddelimiter)
		{
			InstrumentationWrite("TCPMessagingServer constructor entered");

			//check port validity
			if ((port < IPEndPoint.MinPort) || (port > IPEndPoint.MaxPort))
			{
				throw new ArgumentOutOfRangeException("port", port, "Port number invalid (either greater than MaxPort or less than MinPort)");
			}

			if (encoding == null)
			{
				throw new ArgumentNullException("encoding", "encoding cannot be null");
			}

			// Null or empty delimiters fall back to the defaults, so a stored delimiter is never
			// empty.
			if ((startdelimiter == null) || (startdelimiter == string.Empty))
			{
				this.startdelimiter = defaultStartDelimiter;
			}
			else
			{
				this.startdelimiter = startdelimiter;
			}

			if ((fielddelimiter == null) || (fielddelimiter == string.Empty))
			{
				this.fielddelimiter = defaultFieldDelimiter;
			}
			else
			{
				this.fielddelimiter = fielddelimiter;
			}

			if ((enddelimiter == null) || (enddelimiter == string.Empty))
			{
				this.enddelimiter = defaultEndDelimiter;
			}
			else
			{
				this.enddelimiter = enddelimiter;
			}

			this.port = port;
			this.encoding = encoding;

			// Both events must exist before Start, because Start resets them.
			StoppedListening = new ManualResetEvent(false);
			Listening = new ManualResetEvent(false);

			// A constructed server is already listening. InstrumentationWrite is virtual, so a
			// derived override runs here before the derived constructor's body.
			Start();

			InstrumentationWrite("TCPMessagingServer constructor left");
		}

		//start listening for connections
		public void Start()
		{
			InstrumentationWrite("Start method entered");

			lock (this)
			{
				// A null pool means no listener thread is running. Start does nothing while one
				// runs and can restart once cleanupServer has reset the pool to null.
				if (this.clientConnections == null)
				{
					this.clientConnections = new ArrayList();
					serverListener = new TcpListener(IPAddress.Any, port);
					serverListener.Start();
					// The events are reset before the thread starts, so waiters never see signals
					// left from an earlier run.
					Listening.Reset();
					StoppedListening.Reset();
					//create a thread and the delegate for the thread
					Thread listener = new Thread(new ThreadStart(startServer));
					listener.Name = "Listener";
					//start the server
					listener.Start();
					InstrumentationWrite("Started listening for new connections on port " + port);
				}
			}
			InstrumentationWrite("Start method left");
		}

		/// <summary>
		/// Stop the server accepting connection and allow existing threads to die
		/// </summary>
		public void Stop()
		{
			InstrumentationWrite("Stop method entered");

			lock (this)
			{

				//stop listening
				serverListener.Stop();

				//fire stop signal for client connections
				if (clientConnections != null)
				{
					foreach (TCPMessagingServerClientHandler client in clientConnections)
					{
						if (client != null)
						{
							client.Shutdown();
						}
					}
					clientConnections.Clear();
				}
				InstrumentationWrite("Stopped listening for new connections");
			}

			InstrumentationWrite("Stop method left");
		}

		/// <summary>
		/// How many clients are currently connected
		/// </summary>
		public int ConnectionCount
		{
			// Counts only handlers in the Connected state. Idle pooled handlers are excluded.
			get
			{
				lock (this)
				{
					if (this.clientConnections != null)
					{
						int activeConnections = 0;
						foreach (TCPMessagingServerClientHandler client in this.clientConnections)
						{
							if (client.ClientState == TCPMessagingServerClientHandler.State.Connected)
							{
								activeConnections++;
							}
						}
						return activeConnections;
					}
					else
					{
						return 0;
					}
				}
			}
		}


		/// <summary>
		/// How many client handlers are in the connection pool
		/// </summary>
		public int ConnectionPoolCount
		{
			// Includes idle handlers, so this is never less than ConnectionCount.
			get
			{
				lock (this)
				{
					return clientConnections.Count;
				}
			}
		}

		/// <summary>
		/// Return start delimiter string value (must be in caller's scope)
		/// </summary>
		public string StartDelimiter
		{
			get { return this.startdelimiter; }
		}

		/// <summary>
		/// Return field delimiter string value (must be in caller's scope)
		/// </summary>
		public string FieldDelimiter
		{
			get { return this.fielddelimiter; }
		}

		/// <summary>
		/// Return end delimiter string value (must be in caller's scope)
		/// </summary>
		public string EndDelimiter
		{
			get { return this.enddelimiter; }
		}

		/// <summary>
		/// Sends a message asynchronously to all connected clients
		/// </summary>
		/// <param name="message">message being sent to all clients</param>
		public void SendMessageToAllClients(string message)
		{
			InstrumentationWrite("SendMessageToAllClients method entered");

			lock (this)
			if (clientConnections != null)
			{
				// Each send has its own try, so one failing client does not stop delivery to the
				// rest.
				foreach (TCPMessagingServerClientHandler client in clientConnections)
				{
					try
					{
						if (client.ClientState == TCPMessagingServerClientHandler.State.Connected)
						{
							client.SendMessage(message);
						}
					}
					catch
					{
					}
				}
			}

			InstrumentationWrite("SendMessageToAllClients method left");
		}

		/// <summary>
		/// Sends a message asynchronously to a client with the id clientId
		/// </summary>
		/// <param name="clientId">the string value of the client id - should be the same as the socket's Hashcode</param>
		/// <param name="message">the message to send to the client</param>
		public void SendMessageToClient(string clientId, string message)
		{
			InstrumentationWrite("SendMessageToClient method entered");
			lock (this)
			{
				// The first handler with a matching ClientId gets the message. An unknown id is
				// ignored without error.
				foreach (TCPMessagingServerClientHandler clientHandler in clientConnections)
				{
					if (clientHandler.ClientId == clientId)
					{
						clientHandler.SendMessage(message);
						InstrumentationWrite("Signalled write thread to write message to client " + clientId + "\r\n" + message);
						InstrumentationWrite("SendMessageToClient method left");
						return;
					}
				}
			}

			//cannot find client id in list, return
			InstrumentationWrite("SendMessageToClient method left");
		}

		/// <summary>
		/// Sends a message asynchronously to the client at the given position in the connection pool
		/// </summary>
		/// <param name="clientIndex">the index of the client in the connection pool</param>
		/// <param name="message">the message to send to the client</param>
		public void SendMessageToClient(int clientIndex, string message)
		{
			InstrumentationWrite("SendMessageToClient method entered");
			lock (this)
			{
				// The index is a pool position and may refer to an idle handler. Out-of-range
				// indexes are ignored.
				if ((clientConnections != null) && (clientIndex < clientConnections.Count) && (clientIndex >= 0))
				{
					TCPMessagingServerClientHandler clientHandler = clientConnections[clientIndex] as TCPMessagingServerClientHandler;
					if (clientHandler != null)
					{
						clientHandler.SendMessage(message);
						InstrumentationWrite("Signalled write thread to write message to client " + clientHandler.ClientId + "\r\n" + message);
					}
				}
			}
			InstrumentationWrite("SendMessageToClient method left");
		}


		/// <summary>
		/// Fills the pool with idle handlers ahead of demand so getClientHandler can reuse them.
		/// Zero or a negative count adds none.
		/// </summary>
		public void PreloadConnections(int numberOfConnections)
		{
			for (int newHandlerCount = 0; newHandlerCount < numberOfConnections; newHandlerCount++)
			{
				createClientHandlerInPool();
			}
		}


		//thread start method
		private void startServer()
		{
			InstrumentationWrite("startServer method entered");

			InstrumentationWrite(Thread.CurrentThread.Name + " thread started");

			//loop forever
			while (true)
			{
				// The loop only ends through this catch. A stopped listener or a failing handler
				// both end it.
				try
				{
					//signal that we're listening for connections
					Listening.Set();

					//accept any incoming connection requests - allowing the thread to block indefinitely until a request is received or the socket is shut down
					TcpClient client = serverListener.AcceptTcpClient();

					lock (this)
					{

						//only accept connection if allowed
						bool connectionAccepted = CanAcceptConnection(client);

						if (connectionAccepted)
						{
							//assign the connection info to a listener client socket tcpclientconnection
							TCPMessagingServerClientHandler clientHandler = getClientHandler();
							clientHandler.Attach(client, ((IPEndPoint)serverListener.LocalEndpoint).Address.ToString(), this.port);
							InstrumentationWrite(Thread.CurrentThread.Name + " accepted new connection");
						}
						else
						{
							try
							{
								// A rejected connection is closed at once, and close failures are
								// ignored.
								client.GetStream().Close();
								client.Close();
							}
							catch
							{
							}
							InstrumentationWrite(Thread.CurrentThread.Name + " rejected new connection");
						}
					}
				}
				catch (Exception excp)
				{
					//exception occurred in main loop - usually caused by the listener stopping - clean up server and exit loop
					try
					{
						InstrumentationWrite(excp.ToString());
						cleanupServer();
						serverListener.Stop();
					}
					finally
					{
						// StoppedListening is set in finally so waiters are released even if
						// cleanup or Stop throws.
						StoppedListening.Set();
					}

					//kill the thread - stopping the server
					break;
				}
			}
			InstrumentationWrite(Thread.CurrentThread.Name + " thread stopped");
			InstrumentationWrite("startServer method left");
		}

		//called when the main server loop has exited
		private void cleanupServer()
		{
			InstrumentationWrite("cleanupServer method entered");

			lock (this)
			{

				//if any clients are still connected, try to send shut down signal
				if (clientConnections != null)
				{
					foreach (TCPMessagingServerClientHandler client in clientConnections)
					{
						try
						{
							client.Shutdown();
						}
						catch
						{
						}
					}
				}

				//reset connection pool
				this.clientConnections = null;
			}

			InstrumentationWrite("cleanupServer method left");
		}


		private TCPMessagingServerClientHandler getClientHandler()
		{
			InstrumentationWrite("getClientHandler method entered");

			lock (this)
			{
				//is there a spare ClientHandler?
				TCPMessagingServerClientHandler clientHandler = null;
				// Reuses the first handler not in the Connected state. The pool only grows, until
				// Stop or cleanupServer empties it.
				foreach (TCPMessagingServerClientHandler client in clientConnections)
				{
					if (client.ClientState != TCPMessagingServerClientHandler.State.Connected)
					{
						clientHandler = client;
						break;
					}
				}

				if (clientHandler == null)
				{
					//need to create one
					clientHandler = createClientHandlerInPool();
				}

				InstrumentationWrite("getClientHandler method left");

				return clientHandler;
			}
		}

		private TCPMessagingServerClientHandler createClientHandlerInPool()
		{
			TCPMessagingServerClientHandler.ProcessMessageHandler processMessage = new TCPMessagingServerClientHandler.ProcessMessageHandler(processClientMessage);
			TCPMessagingServerClientHandler.ClientDisconnectedHandler disconnectedHandler = new TCPMessagingServerClientHandler.ClientDisconnectedHandler(clientDisconnected);
			// The index passed is the count before the add, so it equals the handler's position.
			// For example, a pool of 3 gives index 3.
			TCPMessagingServerClientHandler clientHandler = CreateClientHandler(processMessage, disconnectedHandler, encoding, this.startdelimiter, this.fielddelimiter, this.enddelimiter, this.clientConnections.Count);
			this.clientConnections.Add(clientHandler);
			return clientHandler;
		}


		private void processClientMessage(string clientId, string message)
		{
			InstrumentationWrite("processClientMessage method entered");
			ProcessMessage(clientId, message);
			InstrumentationWrite("processClientMessage method left");
		}


		/// <summary>
		/// The handler stays in the pool and is reused once it leaves the Connected state.
		/// </summary>
		private void clientDisconnected(string clientId)
		{
			InstrumentationWrite("clientDisconnected method entered");

			InstrumentationWrite("clientDisconnected method left");
		}

		/// <summary>
		/// Logic for processing message - clientId should be identical to socket.Handle.ToInt32().ToString()
		/// </summary>
		/// <param name="clientId">the client id associated with the messages received from the client</param>
		/// <param name="message">the received mesage</param>
		protected virtual void ProcessMessage(string clientId, string message)
		{
			InstrumentationWrite("ProcessMessage method entered");

			//echo back - can override by making a descendant class
			SendMessageToClient(clientId, message);

			InstrumentationWrite("ProcessMessage method left");
		}

		protected virtual void InstrumentationWrite(string message)
		{
			
		}

		/// <summary>
		/// Creates a new client handler object
		/// </summary>
		/// <param name="processMessage">A delegate to the server's process message method</param>
		/// <param name="clientDisconnected">A delegate to the server's client disconnected method</param>
		/// <param name="startdelimiter">start delimiter</param>
		/// <param name="fielddelimiter">field delimiter</param>
		/// <param name="enddelimiter">end delimiter</param>
		/// <returns>a new TCPMessagingServerClientHandler or one that has been defined in a descendant class</returns>
		protected virtual TCPMessagingServerClientHandler CreateClientHandler(TCPMessagingServerClientHandler.ProcessMessageHandler processMessage, TCPMessagingServerClientHandler.ClientDisconnectedHandler clientDisconnected, Encoding encoding, string startdelimiter, string fielddelimiter, string enddelimiter, int clientIndex)
		{
			InstrumentationWrite("CreateClientHandler method entered");

			InstrumentationWrite("CreateClientHandler method left");
			return new TCPMessagingServerClientHandler(processMessage, clientDisconnected, encoding, startdelimiter, fielddelimiter, enddelimiter, clientIndex);
		}

		/// <summary>
		/// Determines whether to accept a specified incoming connection
		/// </summary>
		/// <param name="client">TcpClient conncetion object</param>
		/// <returns>True to accept connection</returns>
		/// 
		/// <remarks>Allows other logic to set 'busy' state so that connections are dropped until the system is ready to process more</remarks>
		protected virtual bool CanAcceptConnection(System.Net.Sockets.TcpClient client)
		{
			InstrumentationWrite("CanAcceptConnection method entered");
			InstrumentationWrite("CanAcceptConnection method left");

			// Returning false makes startServer close the connection immediately.
			return true;
		}
	}
}
