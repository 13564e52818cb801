using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.Threading;

namespace Belrera.Common.Communications
{
	/// <summary>
	/// reads and writes to a TCP client
	/// breaks up a stream of bytes that arrive over TCP into complete messages
	/// uses the start and end delimiters specified in the constructor to delineate messages
	/// must be constructed with delegates that are invoked when a message is
	/// processed and when the client disconnects
	/// handles and raises the delegates:
	/// ClientDisconnectedHandler
	/// ProcessMessageHandler
	/// supports wait notify for responses in SendMessageAndWait
	/// </summary>
	public class TCPMessagingServerClientHandler : IMessagingClient
	{
		/// <summary>
		/// SendMessageAndWait turns elapsed ticks into milliseconds by dividing by 10000, so this
		/// value is in milliseconds: 30000 is 30 seconds.
		/// </summary>
		private const double defaultTimeout = 30000;	// 30 seconds
		/// <summary>
		/// Used only until Attach replaces it with the socket's ReceiveBufferSize.
		/// </summary>
		private const int defaultReadBufferSize = 4096; // 4Kb

		private string clientId;
		private int clientIndex;
		private State clientState;
        private ReadState readState;
		private Encoding encoding;
		private ClientDisconnectedHandler clientDisconnected;
		private ProcessMessageHandler processMessage;
		private TcpClient client;
		private ByteBuffer writeBuffer;
		private ByteBuffer readBuffer;
		private int readBufferSize;
		private ManualResetEvent writeSignal;
		private ManualResetEvent readSignal;
		private ManualResetEvent messageReadySignal;
		private NetworkStream clientStream;
		private double timeout;
		private string serverName;
		private int serverPort;
        private bool shuttingDown;
		protected byte[] startdelimiter;
		protected byte[] fielddelimiter;
		protected byte[] enddelimiter;

		public delegate void ClientDisconnectedHandler(string clientid);
        public delegate void ProcessMessageHandler(string clientid, string message);

        public enum State { Connected, Disconnected }

		/// <summary>
		/// used when a client connects to a listiner
		/// also used when a message is received from the server
		/// 
		/// the fields are separated by the delimiter
		/// </summary>
		/// <param name="processMessage">invoked when the client receives a message</param>
		/// <param name="clientDisconnected">invoked when the client disconnects</param>
		/// <param name="startdelimiter">characters that start a message</param>
		/// <param name="fielddelimiter">characters that separate fields</param>
		/// <param name="enddelimiter">characters that end a message</param>
		/// <param name="clientIndex">index of the client represented by this instance</param>
		public TCPMessagingServerClientHandler
				(ProcessMessageHandler processMessage,
				 ClientDisconnectedHandler clientDisconnected,
				 String startdelimiter,
				 String fielddelimiter,
				 String enddelimiter,
				 int clientIndex) : this (processMessage, clientDisconnected, Encoding.Default, startdelimiter, fielddelimiter, enddelimiter, clientIndex)
        {
        }

		/// <summary>
		/// used when a client connects to a listiner
		/// also used when a message is received from the server
		/// 
		/// the fields are separated by the delimiter
		/// </summary>
		/// <param name="processMessage">invoked when the client receives a message</param>
		/// <param name="clientDisconnected">invoked when the client disconnects</param>
		/// <param name="encoding">used to encode and decode byte arrays to and from strings</param>
		/// <param name="startdelimiter">characters that start a message</param>
		/// <param name="fielddelimiter">characters that separate fields</param>
		/// <param name="enddelimiter">characters that end a message</param>
		/// <param name="clientIndex">index of the client represented by this instance</param>
		public TCPMessagingServerClientHandler
		        (ProcessMessageHandler processMessage,
		         ClientDisconnectedHandler clientDisconnected,
		         Encoding encoding,
		         String startdelimiter,
		         String fielddelimiter,
		         String enddelimiter,
		         int clientIndex)
        {
			InstrumentationWrite("Constructor entered TCPMessagingServerClientHandler");
			if (processMessage == null)
			{
				throw new ArgumentNullException("processMessage", "processMessage parameter cannot be null");
			}

			if (clientDisconnected == null)
			{
				throw new ArgumentNullException("clientDisconnected", "clientDisconnected parameter cannot be null");
			}

			if (encoding == null)
			{
				throw new ArgumentNullException("encoding", "encoding parameter cannot be null");
			}

            shuttingDown = false;
			// A new GUID for each instance, so the id passed to both delegates differs between
			// instances whatever clientIndex is.
			clientId = Guid.NewGuid().ToString();
			this.clientIndex = clientIndex;
			clientState = State.Disconnected;
            this.processMessage = processMessage;
            this.clientDisconnected = clientDisconnected;
			// The delimiters are encoded once with the constructor's encoding. Setting Encoding
			// later changes how messages are decoded but not these byte patterns.
			this.startdelimiter = encoding.GetBytes(startdelimiter);
			this.fielddelimiter = encoding.GetBytes(fielddelimiter);
			this.enddelimiter = encoding.GetBytes(enddelimiter);
            timeout = defaultTimeout;
            readState = ReadState.Ready;
			readBufferSize = defaultReadBufferSize;
			serverName = string.Empty;
			serverPort = 0;
			this.encoding = encoding;
            writeSignal = new ManualResetEvent(false);
            readSignal = new ManualResetEvent(false);
            messageReadySignal = new ManualResetEvent(false);

            readBuffer =  new ByteBuffer(1024, 65536000);
			writeBuffer = new ByteBuffer(1024, 65536000);

			// Both threads start before Attach. The read thread blocks on readSignal until Attach
			// sets it, and the write thread blocks on writeSignal until SendMessage or Shutdown
			// sets it.
			Thread readThread = new Thread(new ThreadStart(this.read));
			readThread.Name = "ClientRead " + clientIndex;
			readThread.Start();

            Thread writeThread = new Thread(new ThreadStart(this.write));
			writeThread.Name = "ClientWrite " + clientIndex;
            writeThread.Start();
			InstrumentationWrite("Constructor leave TCPMessagingServerClientHandler");
        }

		/// <summary>
		/// set when the instance is constructed
		/// </summary>
		public string ClientId
		{
			get { return clientId; }
		}

		/// <summary>
		/// index of the  client
		/// </summary>
		public int ClientIndex
		{
			get { return clientIndex; }
		}

		/// <summary>
		/// connected or disconnected
		/// </summary>
		public State ClientState
		{
			get { return clientState; }
		}
		
		/// <summary>
		/// used to translate byte arrays to and from string format
		/// </summary>
		public Encoding Encoding
		{
			get { return encoding; }
			set 
			{
				lock (this)
				{
					encoding = value;
				}
			}
		}
				
		/// <summary>
		/// name of the server the client is connected to
		/// </summary>
		public string ServerName
		{
			get { return serverName; }
		}
        
		/// <summary>
		/// port for the server the client is connected to
		/// </summary>
		public int ServerPort
		{
			get { return serverPort; }
		}

		/// <summary>
		/// start this instance running on the tcp connection
		/// </summary>
		public virtual void Attach(TcpClient client, string serverName, int serverPort)
		{
			InstrumentationWrite("Attach method entered");
			this.client = client;
			this.serverName = serverName;
			this.serverPort = serverPort;
			clientStream = client.GetStream();
			// The read thread sizes its buffer from this value each time it wakes, so this must be
			// set before readSignal is set below.
			readBufferSize = client.ReceiveBufferSize;
            // The state must be Connected before the read thread wakes. Otherwise it reads zero
            // bytes, sees Disconnected and goes back to waiting.
            clientState = State.Connected;
			// Clears leftovers from an earlier connection, so a partial message is not joined to
			// new data.
			readBuffer.Reset();
			writeBuffer.Reset();
			readSignal.Set();
			InstrumentationWrite("Attach method left");
		}

		/// <summary>
		/// method provided for inherited classes to override
		/// rather than hooking up an eventhandler
		/// </summary>
		public virtual void ClientDisconnected()
		{
			// Runs on the read thread when the peer closes the connection or a read fails.
			clientDisconnected(clientId);
		}

		/// <summary>
		/// force threads to stop on this instance
		/// </summary>
		public void Shutdown()
		{
			InstrumentationWrite("Shutdown method entered");
			lock (this)
			{
				// The flag is set before the signals, so threads woken by them see it and leave
				// their loops instead of reading or writing.
				shuttingDown = true;
				disconnect();
				readSignal.Set();
				writeSignal.Set();
				client = null;
			}
			InstrumentationWrite("Shutdown method left");
		}

		/// <summary>
		/// read messages from this client and process them
		/// </summary>
		private void read()
		{
			InstrumentationWrite("read method entered");
            while (!shuttingDown)
            {
				// The outer loop returns here after a disconnect, so a later Attach reuses this
				// thread.
				readSignal.WaitOne();
				if (shuttingDown)
				{ 
					break;
				}
				InstrumentationWrite("read thread signalled");

                // Reset after waking, so the next pass blocks until Attach sets the signal again.
                readSignal.Reset();
				byte[] buffer = new byte[readBufferSize];
                
				while (!shuttingDown)
				{
					int read = 0;
					try
					{
						InstrumentationWrite("read method about to read") ;
						if (clientState == State.Connected)
						{
							// Read blocks until data arrives and returns 0 when the peer closes.
							// If it throws, for instance after Disconnect or Shutdown closed the
							// stream, read stays 0.
							read = clientStream.Read(buffer, 0, buffer.Length);
						}
						else
						{
							read = 0;
						}
					}
					catch (Exception e)
					{
						Log.Error.Exception("can not read: \r\n", e); 
					}
                
					InstrumentationWrite("read method read " + read + " bytes") ;

					// if zero bytes are read then the reader has been terminated
					if (read <= 0)
					{
						InstrumentationWrite("read method 0 bytes read in state " + clientState);
                    	// the client did not disconnect because we are not locked
						if (clientState == State.Connected)
						{
							// The state is set to Disconnected before the callback, so IsConnected
							// is already false inside the handler.
							disconnect();
							clientState = State.Disconnected;
							ClientDisconnected();
							break;
						}
						else if (clientState == State.Disconnected)
						{
							break;
						}
						// if the thread is about to be abandoned then leave the method
						else if (shuttingDown)
						{
							InstrumentationWrite("read method left");
							return;
						}
					}
					else
					{
						// Copied into an array of exactly the bytes read, so stale bytes from an
						// earlier read are not appended.
						byte[] data = new byte[read];
						Array.Copy(buffer, 0, data, 0, read);

						try
						{
							// Any exception from Append disconnects the client and stops reading
							// until the next Attach.
							readBuffer.Append(data);
						}
						catch (Exception e)
						{
							if (clientState == State.Connected)
                            {
                                disconnect();
								clientState = State.Disconnected;
								ClientDisconnected();
                            }

							Log.Error.Exception("Invalid message received: \r\n{0}", e);
							break;
						}

						int start = 0;
						int length = 0;

						// parse the read buffer and process messages
						bool foundReadWait = false;
						// The buffer is rescanned on each pass because removing a message shifts
						// the bytes after it.
						while (LockedBufferContainsMessage(readBuffer, ref start, ref length))
						{
							// While SendMessageAndWait is waiting, complete messages stay in
							// readBuffer for it to remove under the lock. This loop spins in 1 ms
							// sleeps until they are gone or readState is Ready again.
							if (readState == ReadState.Ready)
							{
								byte[] messageBytes = readBuffer.GetBytes(start, length);
								string messageString = encoding.GetString(messageBytes);

								// Removed before processing, so a handler that throws does not get
								// the same message again.
								readBuffer.Remove(start, length);

								try
								{
									ProcessServerMessage(messageString);
								}
								catch (Exception e)
								{
									Log.Error.Exception(String.Format("Invalid message received: \r\n{0}",
																	messageString),
														e);
								}
							}
							// if we are waiting for a response then
							// signal that one has arrived and wait for
							// the recepient of the message to consume it
							else
							{
								if (!foundReadWait)
								{
									// Set once per pass, so the waiting thread is woken once
									// rather than on every 1 ms spin.
									messageReadySignal.Set();
									foundReadWait = true;
								}
								Thread.Sleep(1);
							}
						}

                        
					}
				}
			}
			InstrumentationWrite("read method left");
		}

		private bool LockedBufferContainsMessage(ByteBuffer readBuffer, ref int start, ref int length)
		{
			bool ret;
            // The same lock that SendMessageAndWait holds while it removes messages, so the scan
            // does not see a half-removed buffer.
            lock (this)
            {
				ret = BufferContainsMessage(readBuffer, ref start, ref length);
			}
			return ret;
		}

		/// <summary>
		/// call this thread in its own thread
		/// </summary>
		private void write()
		{
			InstrumentationWrite("write method entered");
            while (!shuttingDown)
			{
				InstrumentationWrite("waiting to write");
                writeSignal.WaitOne();
                if (shuttingDown)
				{ 
					break;
				}
				InstrumentationWrite("write thread signalled to write buffer");
                writeSignal.Reset();
				int start = 0;
				int length = 0;
				while (BufferContainsMessage(writeBuffer, ref start, ref length))
				{
					try
					{
						byte[] data = writeBuffer.GetBytes(start, length);
						writeBuffer.Remove(start, length);
						// When the stream cannot write, the message has already been removed and
						// is not sent.
						if (clientStream.CanWrite)
						{
							clientStream.Write(data, 0, data.Length);
							InstrumentationWrite("wrote " + data.Length + " bytes.");
						}
					}
					catch (Exception e)
					{
						Log.Error.Exception(e);
						// After an error, messages still queued wait until writeSignal is set
						// again.
						break;
					}
				}				
			}
			InstrumentationWrite("write method left");
		}

		/// <summary>
		/// called by the write and read threads when a disconnect is caused by an error
		/// </summary>
		private void disconnect()
		{
			InstrumentationWrite("disconnect method entered");
			// Both can be null when disconnect runs before Attach, for example Shutdown on an
			// instance that was never attached.
			if (clientStream != null)
			{
				clientStream.Close();
			}
			if (client != null)
			{
				client.Close();
			}
			InstrumentationWrite("disconnect method left");
		}

        /// <summary>
		/// determines whether the buffer contains a message and returns
        /// the offset and length of the message therein
        /// </summary>
        /// <param name="buffer">one or messages residing in the read buffer</param>
        /// <param name="start">returned for a byte array request and
        /// passed to Remove()</param>
        /// <param name="length">returned for a byte array request and
        /// passed to Remove()</param>
        /// <returns></returns>
        protected virtual bool BufferContainsMessage(ByteBuffer buffer, ref int start, ref int length)
        {
			InstrumentationWrite("BufferContainsMessage method entered");
            bool result = false;
            Log.Info.In(buffer); 
            try
            {
                Int32 startIndex = buffer.IndexOf(startdelimiter);
                // The search for the end starts after the start delimiter, so identical start and
                // end delimiters are not matched at the same position.
                Int32 end = (startIndex == -1) ? -1 : buffer.IndexOf(enddelimiter, startIndex + startdelimiter.Length);

				if (startIndex != -1 && end != -1)
				{
					start = startIndex;
					// Example: start "<", end ">", buffer "xx<abc>yy". startIndex 2, end 6, length
					// 6 - 2 + 1 = 5, which covers "<abc>".
					length = end - startIndex + enddelimiter.Length;
					result = true;
				}
				return result;
            }
            finally
            {
                InstrumentationWrite(string.Format("result={0}, start={1},  length={2}", result, start, length));
                Log.Info.Out();
            }
        }

		/// <summary>
        /// queues a message to be sent to the other end of the connection
        /// </summary>
        /// <param name="message">the message to send</param>
        public void SendMessage(string message)
        {
            InstrumentationWrite("SendMessage method entered");
			lock (this)
			{
				// The message must already carry the start and end delimiters. The write thread
				// only sends segments that BufferContainsMessage finds, and any other bytes stay
				// in writeBuffer.
				writeBuffer.Append(encoding.GetBytes(message));
				writeSignal.Set();
			}
            InstrumentationWrite("SendMessage method left");
        }

		/// <summary>
		/// read in this thread until the timeout expires or a message is read that is a response
		/// to the outbound message
		/// </summary>
		/// <param name="message">message to send</param>
		/// <returns>the accept response</returns>
		public string SendMessageAndWait(string message)
        {
			InstrumentationWrite("SendMessageAndWait method entered");
			if (message == null)
			{
				throw new System.ArgumentNullException("message", "The message should not be null.");
			}
            
            // Reset before the state changes, so a signal that the read thread gives for a message
            // already buffered is not erased.
            messageReadySignal.Reset();
			// Set before sending, so a reply that arrives at once is held for this thread instead
			// of going to ProcessServerMessage.
			readState = ReadState.WaitingResponse;

            SendMessage(message);

			string result = null;
			long loopStart = DateTime.UtcNow.Ticks;
			// The loop ends on a matching response, after timeout milliseconds in total, or when
			// WaitOne times out with no signal. In the last two cases result stays null.
			while (result == null && (DateTime.UtcNow.Ticks - loopStart) / 10000 < timeout 
											&& messageReadySignal.WaitOne((int) timeout, false))
			{ 
				messageReadySignal.Reset();
				lock(this)
				{
					int start = 0;
					int length = 0;
					while (BufferContainsMessage(readBuffer, ref start, ref length))
					{
						byte[] messageBytes = readBuffer.GetBytes(start, length);
						string messageString = encoding.GetString(messageBytes);
				
						readBuffer.Remove(start, length);
						// Only the first match becomes the result. Every other message, including
						// later matches, goes to ProcessServerMessage on this thread.
						if (result == null && MessageIsResponse(message, messageString))
						{
							InstrumentationWrite("SendMessageAndWait found response");
							result = messageString;
						}
						else
						{
							ProcessServerMessage(messageString);
						}
					}
				}
			}
            // Back to Ready, so the read thread processes incoming messages again.
            readState = ReadState.Ready;

			InstrumentationWrite("SendMessageAndWait method left");
			return result;
        }

        /// <summary>
        /// determines whether the client is connected to its server
        /// </summary>
        public bool IsConnected
        {
            get { return clientState == State.Connected; }
        }

        /// <summary>
        /// destroys this instances connection to the server and updates its
        /// state to be disconnected
        /// </summary>
        public void Disconnect()
        {
			InstrumentationWrite("Disconnect method entered");
			lock(this)
			{
				disconnect();
				clientState = State.Disconnected;
			}
			InstrumentationWrite("Disconnect method left");
        }

		/// <summary>
		/// allows derrived classes handleing of messages
		/// without using events
		/// 
		/// clients are expected to override this method
		/// </summary>
		/// <param name="message"></param>
		protected virtual void ProcessServerMessage(string message)
		{
			InstrumentationWrite("ProcessServerMessage method entered");
			processMessage(clientId, message);
			InstrumentationWrite("ProcessServerMessage method left");
		}

		protected virtual bool MessageIsResponse(string requestMessage, string responseMessage)
		{
			InstrumentationWrite("MessageIsResponse method entered");
			InstrumentationWrite("MessageIsResponse method left");
			// By default the first complete message received while waiting counts as the response.
			// Override this to pair replies with their requests.
			return true;
		}

		/// <summary>
		/// Empty by default. Derived classes override it to trace.
		/// </summary>
		protected virtual void InstrumentationWrite(string message)
		{
		}

		public override string ToString()
		{
			string idStr = "Client Index: " + ClientIndex;
			if (ClientId != null)
			{
				idStr += ", Id: " + ClientId;
			}
			return idStr;
		}
    }
}
