using System;
	using System.Collections;
	using System.Collections.Concurrent;
	using System.Collections.Generic;
	using System.Data;
	using System.Linq;
	using System.Text;
	using System.Threading;
	using Belrera.Common;
	using Belrera.Common.Communications;
	using Belrera.DMSIntegration.Common;
	using Belrera.DMSIntegration.Core;
	using Belrera.DMSIntegration.Data;
    using LogEntry = Belrera.DMSIntegration.Data.MMPLogType;

	namespace Belrera.DMSIntegration.MMP
	{
		/// <summary>
		/// TCP/IP version of the MMP protocol.
		/// </summary>
		public class TCPIP : IMMPProtocol, IMMPMessageProcessor
		{
			///<summary>
			/// Current message handler.
			///</summary>
			private IMMPMessageHandler messageHandler;

			/// <summary>
			/// List of client connections
			/// </summary>
			private List<IMessagingClient> currentConnections;

			/// <summary>
			/// MMP messaging server
			/// </summary>
			private MessagingServer messagingServer;

			/// <summary>
			/// Specification noite details for data and messge formats.
			/// </summary>
			private Specification specification;

			/// <summary>
			/// Flag indicating whether the protocol has been initialised
			/// </summary>
			private bool initialised;

			/// <summary>
			/// Text encoding type
			/// </summary>
			private Encoding encoding;

            /// <summary>
            /// Automatically listen for connections flag
            /// </summary>
            private bool automaticallyStartListening;

			/// <summary>
			/// Initialized counter.
			/// </summary>
			private int initializedCount;
			
			/// <summary>
			/// IP port name.
			/// </summary>
			private string hostport = "";

			/// <summary>
			/// IP ahost name.
			/// </summary>
			private string hostname = "";

			/// <summary>
			/// TCP listen port.
			/// </summary>
			private string listenport = "";

			/// <summary>
			/// TCPIP owners. Owners (dictionary.key) are responsible for calling initialize/cleanup pairs.
			/// </summary>
			private ConcurrentDictionary< IMMPMessageHandler, IMMPMessageHandler > owners = new ConcurrentDictionary< IMMPMessageHandler, IMMPMessageHandler >();

			/// <summary>
			/// Instantiates a new obejct
			/// </summary>
			/// <param name="specification">Contains details about contents of messages</param>
			/// <param name="user">user</param>
			public TCPIP(Specification specification, string user)
			{
				MMPLog.Log( LogEntry.EnterMethod, string.Empty );
				try
				{
                    initialised = false;
					messageHandler = null;
					currentConnections = new List<IMessagingClient>();
					messagingServer = null;
					this.specification = specification;
					hostport = specification.Settings.MmpSettings[0].ServerPort;
					hostname = specification.Settings.MmpSettings[0].Server;
					encoding = Encoding.GetEncoding(specification.Settings.MmpSettings[0].TextEncoding);

					// JIRA 63878 - we need to support different listening ports per user.
					string listenPortForUser = getPortNumber(specification, user);
					listenport = listenPortForUser;


					if ( EnumHelper.StringToEnum<DmsConnectionTypes>( specification.Settings.ConnectionSettings[0].ConnectionType, DmsConnectionTypes.None ) == DmsConnectionTypes.MmpListenForConnection )
					{
						automaticallyStartListening = true;
					}
					else
					{
						automaticallyStartListening = false;
					}
				}
				finally
				{
					MMPLog.Log( LogEntry.ExitMethod, string.Empty );
				}
			}

			private static string getPortNumber(Specification specification, string user)
			{
				string defaultPortNumber = specification.Settings.MmpSettings[0].ListeningPort;

				if ( specification.Settings.MmpSettings[0].UniquePortPerUser != true )
				{
					return defaultPortNumber;
				}

				string portNumberForUser = getUserPortNumber(specification.Settings.MmpUserSettings, user);

				return portNumberForUser ?? defaultPortNumber;
			}

			public static IEnumerable< (string User, string PortNumber) > GetAlllPortNumbers(Specification specification, string defaultUser)
			{
				// The default listen port is returned under a null user so that it gets its own instance
				_ = specification.Settings.MmpSettings[0].ListeningPort;
				var listeningPort = (User: (string)null, PortNumber: specification.Settings.MmpSettings[0].ListeningPort);

				IEnumerable< (string User, string PortNumber) > mmpUserSettings = getUserAndPortNumbers(specification.Settings.MmpUserSettings);

				// The default port is added unless the default user already has a port of its own; duplicates are removed
				return ( mmpUserSettings.Any( item => item.User == defaultUser ) ? mmpUserSettings : mmpUserSettings.Concat( new[]{ listeningPort } ) ).Distinct();
			}

			private static IEnumerable< (string User, string PortNumber) > getUserAndPortNumbers(DmsConnection.MmpUserSettingsDataTable mmpUserSettings)
			{
				return ((DataTable)mmpUserSettings).Select().OfType< DmsConnection.MmpUserSettingsRow >()
					.Where(item => item.PortNumber > 0)
					.Select(item => (item.User, item.PortNumber.ToString()));
			}

			private static string getUserPortNumber(DmsConnection.MmpUserSettingsDataTable mmpUserSettings, string user)
			{
				if ( ( user == null ) || !( user != string.Empty ) )
					return null;

				return getUserAndPortNumbers(mmpUserSettings)
					.Where(portNumberAndUser => portNumberAndUser.User == user)
					.Select(portNumberAndUser => portNumberAndUser.PortNumber)
					.FirstOrDefault();
			}

			/// <summary>
			/// Initialises the MMP protocol and starts listening for connections when configured as a server.
			/// </summary>
			public void Initialise()
			{
				MMPLog.Log( LogEntry.EnterMethod, string.Empty );
				try
				{
					// JIRA 85355 - need a count of how many initialise / cleanup pairs we return so that we only shut
					// down the connection when there are no users using it
					Interlocked.Increment( ref initializedCount );

					if ( automaticallyStartListening )
					{
						if ( !initialised )
						{
							// listenport is now an instance varialble that has been previously set
							int port = int.Parse( listenport );

							// Instantiate messaging server and start listening
							messagingServer = new MessagingServer(this, port, encoding, specification);
							messagingServer.Start();
							if ( !messagingServer.Listening.WaitOne(10000, false) )
							{
								throw new Exception("Unable to start listening for connections");
							}
							MMPLog.Log( LogEntry.Information, $"Started listening for connections on port {port}." );
						}
					}

					// Indicate that the protocol has been initialised
					initialised = true;
				}
				catch (Exception e)
				{
					// A failed start is no user of the connection, so it does not hold it open at Cleanup.
					Interlocked.Decrement( ref initializedCount );
					MMPLog.Log(LogEntry.ExitMethod, e.Message);
				}
				finally
				{
					MMPLog.Log( LogEntry.ExitMethod, string.Empty );
				}
			}

			/// <summary>
			/// Gets value indicating whether the protocol has been initialised
			/// </summary>
			public bool IsInitialised
			{
				get
				{
					return initialised;
				}
			}

			public void CleanUp(IMMPMessageHandler handler)
			{
				MMPLog.Log(LogEntry.EnterMethod, string.Empty);
				try
				{
					bool successfulendintlogging = false;
					lock ( owners )
					{
						// remove the owner
						if ( handler != null )
						{
							successfulendintlogging = owners.TryRemove( handler, out IMMPMessageHandler _ );
						}
						if ( ReferenceEquals( handler, messageHandler ) )
						{
							// The current message handler was removed, so use another one that has been activated
							messageHandler = owners.Keys.Reverse().Where( owner => owner.IsActivated ).FirstOrDefault();
						}
					}

					if ( successfulendintlogging )
					{
						// JIRA 85355 - need a count of how many initialise / cleanup pairs we return so that we only shut
						// down the connection when there are no users using it
						int prevInitializedCount = Interlocked.Decrement( ref initializedCount );
						if ( prevInitializedCount > 0 )
						{
							// Some user still using the connection
							// Keep the state as initialized to avoid a new connection
							return;
						}
						// Now, the number of users reaches to zero and this is the last execution of CleanUp.

						// Dispose connection related resources.
						CleanUpCore();

						// If no initialize calls are invoked in between
						// change the state to uninitialized.
						// This avoids to overwrite by a previous CleanUp call otehrwise.
						if ( prevInitializedCount == Interlocked.CompareExchange( ref initializedCount, 0, prevInitializedCount ) )
						{
							initialised = false;
						}
					}
				}
				finally
				{
					MMPLog.Log(LogEntry.ExitMethod, string.Empty);
				}
			}

			/// <summary>
			/// Shut down the protocol
			/// </summary>
			public void ForceCleanUp()
			{
				MMPLog.Log( LogEntry.EnterMethod, string.Empty );
				try
				{
					owners.Clear();
					messageHandler = null;
					CleanUpCore();
					// 再利用される可能性はゼロなので、state は uninitilized に戻しても問題ない
					initialised = false;
					initializedCount = 0;
				}
				finally
				{
					MMPLog.Log( LogEntry.ExitMethod, string.Empty );
				}
			}

			private void CleanUpCore()
			{
				// Close the server listenning connection
				if ( messagingServer != null )
				{
					messagingServer.Stop();
					messagingServer = null;
				}

				// Close off all connections
				if ( currentConnections != null )
				{
					lock ( currentConnections )
					{
						foreach ( IMessagingClient messagingClient in currentConnections )
						{
							messagingClient.Disconnect();
						}
						currentConnections.Clear();
					}
				}
			}

			/// <summary>
			/// Attachs a message handler to the MMP protocol class
			/// </summary>
			/// <param name="messageHandler">Message handler to attach to the protocol to unhydrate messages</param>
			public void Attach(IMMPMessageHandler messageHandler)
			{
                MMPLog.Log(LogEntry.EnterMethod, string.Empty, messageHandler);
                try
				{
					// JIRA 85355 - we need to keep a list of all our message handlers so that we know when we can close the connection
					if ( messageHandler != null )
					{
						owners.TryAdd( messageHandler, messageHandler );
					}
					this.messageHandler = messageHandler;
				}
				finally
				{
					MMPLog.Log(LogEntry.ExitMethod, string.Empty);
				}
			}

			/// <summary>
			/// Sends a message to the host
			/// </summary>
			/// <param name="message">The message object to send</param>
			public void SendMessage(IMMPMessage message)
			{
				MMPLog.Log( LogEntry.EnterMethod, string.Empty, message );
				try
				{
					if ( currentConnections == null
                        || currentConnections.Count == 0
						|| !currentConnections[0].IsConnected )
					{
						throw new Exception("Unable to send message. No connection to host present.");
					}

					string messageString = MessageUtils.Dehydrate(message, specification);
					MMPLog.Log(specification, specification.Direction, LogEntry.Transmit, message, currentConnections[0].ServerName, currentConnections[0].ServerPort);

					// before sending the message, put it on the history queue
					if ( messageHandler != null )
					{
						// add to history queue - no response as we are not waiting for one.
						messageHandler.AddMessageToHistory(message, null);
					}
					currentConnections[0].SendMessage(messageString);
				}
				finally
				{
					MMPLog.Log( LogEntry.ExitMethod, string.Empty );
				}
			}

			/// <summary>
			/// Sends a message to the host and waits for a response.
			/// </summary>
			/// <param name="message">The message object to send</param>
			/// <returns>The response message from the host</returns>
			public IMMPMessage SendMessageAndWait(IMMPMessage message)
			{
				MMPLog.Log( LogEntry.EnterMethod, string.Empty, message );
				IMMPMessage responseMessage = null;
				try
				{
					if ( currentConnections == null
						|| currentConnections.Count == 0
						|| !currentConnections[0].IsConnected)
					{
						throw new Exception("Unable to send message. No connection to host present.");
					}

					string messageString = MessageUtils.Dehydrate(message, specification);
					MMPLog.Log(specification, specification.Direction, LogEntry.Transmit, message, currentConnections[0].ServerName, currentConnections[0].ServerPort);

					string messageResponse = currentConnections[0].SendMessageAndWait(messageString);

					if ( messageResponse != null && messageResponse != string.Empty )
					{
						responseMessage = MessageUtils.Hydrate(specification, new Hashtable(), MessageType.Response, messageResponse);
					    MMPLog.Log(specification, specification.Direction, LogEntry.Receive, responseMessage, currentConnections[0].ServerName, currentConnections[0].ServerPort);
					}

					// after the response is received, put the message on the history queue
					if ( messageHandler != null )
					{
						// add to history queue - with it's response message.
						messageHandler.AddMessageToHistory(message, responseMessage);
					}
					return responseMessage;
				}
				finally
				{
					MMPLog.Log( LogEntry.ExitMethod, string.Empty, responseMessage );
				}
			}

			/// <summary>
			/// Gets a value indicating whether the protocol is currently connected to the host.
			/// </summary>
			public bool IsConnected
			{
				get
				{
					if ( currentConnections != null && currentConnections.Count > 0 && currentConnections[ 0 ].IsConnected )
					{
						return true;
					}
					else
					{
						return false;
					}
				}
			}

			/// <summary>
			/// Terminates connection to the host
			/// </summary>
			public void Disconnect()
			{
				MMPLog.Log( LogEntry.EnterMethod, string.Empty );
				try
				{
					Log.Info.Write( "Disconnect: "+new System.Diagnostics.StackTrace().ToString() );

					// A listening server that exchanges messages in both directions keeps its connection
					// so that it stays in sync with the POS
					if ( IsServer && specification.Direction == MMPDirections.Microcat )
					{
						return;
					}

					lock (currentConnections)
					{
						if ( currentConnections.Count > 0 )
						{
							foreach ( IMessagingClient messagingClient in currentConnections )
							{
								if ( messagingClient.IsConnected )
								{
									messagingClient.Disconnect();
								}
							}
							currentConnections.Clear();
						}
					}
				}
				finally
				{
					MMPLog.Log( LogEntry.ExitMethod, string.Empty );
				}
			}

			/// <summary>
			/// Connects to the host specified in the protocol specification
			/// </summary>
			public void Connect()
			{
				MMPLog.Log(LogEntry.EnterMethod, string.Empty);
				try
				{
					if (hostport != "" && hostname != "")
					{
						// convert hostPort attribute from string into an integer
						int port = int.Parse(hostport);
						string name = hostname;

						// Disconnect from any current servers
						Disconnect();

						// Instantiate a client and connect to the host
						MessagingClient messagingClient = new MessagingClient(this, name, port, encoding, specification);
						messagingClient.Timeout = specification.Settings.MmpSettings[0].InquiryTimeout * 1000; // Convert timeout from seconds to milliseconds
						messagingClient.Connect();

						// Listen to the server disconnecting event
						messagingClient.ServerDisconnected += TCPIP_ServerDisconnected;

						// Add client to list of client connection
						lock (currentConnections)
						{
							currentConnections.Add(messagingClient);
						}
					}
					else
					{
						throw new Exception("Unable to connect to host. No ip address (or host name) or port specified.");
					}
				}
				finally
				{
					MMPLog.Log(LogEntry.ExitMethod, string.Empty);
				}
			}

			/// <summary>
			/// Method called to process a message received from the server
			/// </summary>
			/// <param name="message">The message received from the server</param>
			/// <returns>The response message</returns>
			public string ProcessMessage(string message)
			{
				MMPLog.Log( LogEntry.EnterMethod, string.Empty, message );
				string toReturn = string.Empty;
				try
				{
					if ( messageHandler != null )
					{
						// Create a message objet from the data received
						IMMPMessage messageFromString = MessageUtils.Hydrate(specification, new Hashtable(), MessageType.Request, message);

						MMPLog.Log(specification, specification.Direction, LogEntry.Receive, messageFromString, currentConnections[0].ServerName, currentConnections[0].ServerPort);

						// Pass message to message handler for processing
						MessageHandledEventArgs e = new MessageHandledEventArgs();
						foreach ( IMMPMessageHandler owner in owners.Keys )
						{
							IMMPMessage responseMessage = owner.ProcessMessage( messageFromString, e );

							if ( e.Handled )
							{
								if ( responseMessage != null && e.Handled )
								{
									// put the response on the return stream
									toReturn = MessageUtils.Dehydrate(responseMessage, specification);
									MMPLog.Log(specification, specification.Direction, LogEntry.Transmit, responseMessage, currentConnections[0].ServerName, currentConnections[0].ServerPort);
								}
								// add original received msg to history queue
								owner.AddMessageToHistory(messageFromString, responseMessage);
								break;
							}
						}
					}
				}
				catch (Exception e)
				{
					toReturn = null;
					MMPLog.Log(LogEntry.ExitMethod, e.ToString(), currentConnections[ 0 ].ServerName, currentConnections[ 0 ].ServerPort);
				}
				finally
				{
					MMPLog.Log( LogEntry.ExitMethod, string.Empty, toReturn );
				}
				// Return the response
				return toReturn;
			}

			/// <summary>
			/// Method called to check if the received data is a response to a given request message
			/// </summary>
			/// <param name="requestMessage">The request data sent</param>
			/// <param name="receivedData">The data received</param>
			/// <returns>True if the message received is a response to the request sent; otherwise false</returns>
			public bool MessageIsResponse(string requestMessage, string receivedData)
			{
				MMPLog.Log( LogEntry.EnterMethod, string.Empty, requestMessage, receivedData );
				bool isResponse = false;
				try
				{
					isResponse = MessageUtils.IsMessageResponse(requestMessage, receivedData, specification);
					return isResponse;
				}
				catch ( Exception e )
				{
					MMPLog.Log(LogEntry.Information, e.ToString(), isResponse);
					return isResponse;
				}
				finally
				{
					MMPLog.Log( LogEntry.ExitMethod, string.Empty, isResponse );
				}
			}

			/// <summary>
			/// Called when the server receives a connection from a client
			/// </summary>
			/// <param name="client">The connected client</param>
			public void HostConnectionReceived(IMessagingClient client)
			{
				MMPLog.Log( LogEntry.EnterMethod, string.Empty );
				try
				{
					// Alert any listeners to the server connecting event
					if (ProtocolEvent != null)
					{
						ProtocolEvent(ProtocolEvents.Connected, string.Empty);
					}

					// Disconnect from the client as we just accepted a new connection
					foreach ( var mmpProtocol in currentConnections?.ToArray() ?? new IMessagingClient[0] )
					{
						if (mmpProtocol.IsConnected)
							mmpProtocol.Disconnect();
						HostConnectionDropped(mmpProtocol);
					}

					// Set the current connection to the connected client
					lock (currentConnections)
					{
						currentConnections.Add(client);
					}
				}
				finally
				{
					MMPLog.Log( LogEntry.ExitMethod, string.Empty );
				}
			}

			/// <summary>
			/// Gets the listening connection of the TCPIP protocol
			/// </summary>
			public bool IsServer
			{
				get
				{
					return automaticallyStartListening;
				}
			}

			/// <summary>
			/// Gets the listen port of the TCPIP protocol (only valid is <see cref="IsServer"/> is <c>true</c>)
			/// </summary>
			public string ListeningPort => listenport;

			/// <summary>
			/// Gets a value indicating if the listeing connection can accept a connection from a client
			/// </summary>
			public bool CanReceiveConnection
			{
				get
				{
					MMPLog.Log(LogEntry.EnterMethod, string.Empty);
					bool ret = false;
					try
					{
						IMMPMessageHandler mh = messageHandler;
						if ( mh != null && mh.AllowMultipleConnections )
						{
							// Accept any connection
							ret = true;
						}
						else
						{
							// Accept a connection if there isn't already one connected
							ret = !IsConnected;
						}
						return ret;
					}
					finally
					{
						MMPLog.Log(LogEntry.ExitMethod, string.Empty, ret);
					}
				}
			}

			/// <summary>
			/// Called when the server loses the connection with a client
			/// </summary>
			/// <param name="client">The disconnected client</param>
			public void HostConnectionDropped(IMessagingClient client)
			{
				MMPLog.Log( LogEntry.EnterMethod, string.Empty );
				try
				{
					// Alert any listeners to the server disconnecting event
					if (ProtocolEvent != null)
					{
						ProtocolEvent(ProtocolEvents.Disconnected, string.Empty);
					}

					// Remove client from current connection list
					lock (currentConnections)
					{
						currentConnections.Remove(client);
					}
				}
				finally
				{
					MMPLog.Log( LogEntry.ExitMethod, string.Empty );
				}
			}

			/// <summary>
			/// Returns a string representation of this protocol class
			/// </summary>
			/// <returns>The string representation of this class</returns>
			public override string ToString()
			{
				if (currentConnections != null && currentConnections.Count > 0)
				{
					return string.Format("TCP/IP MMP Protocol ({0})", currentConnections[ 0 ]);
				}
				else
				{
					return "TCP/IP MMP Protocol";
				}
			}


			/// <summary>
			/// Listen to client connection server disconnect events
			/// </summary>
			/// <param name="sender">The client that has disconnected</param>
			/// <param name="e">Event arguments</param>
			private void TCPIP_ServerDisconnected(object sender, EventArgs e)
			{
				HostConnectionDropped((IMessagingClient) sender);
			}

            public event ProtocolEventDelegate ProtocolEvent;
		}
    }
