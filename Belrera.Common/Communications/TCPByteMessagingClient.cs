using System;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Belrera.Common.Communications
{
	/// <summary>
	/// connects to a TCP server and exchanges byte messages with it
	/// breaks up the stream of bytes from the server into complete messages
	/// using the start and end delimiters given in the constructor
	/// supports wait notify for responses in SendMessageAndWait
	/// the client side twin of TCPMessagingServerClientHandler
	/// </summary>
	public abstract class TCPByteMessagingClient
	{
		private const int defaultTimeout = 30000;	// 30 seconds
		private const string defaultStartDelimiter = "<start>";
		private const string defaultFieldDelimiter = "<f>";
		private const string defaultEndDelimiter = "<end>";

		protected string serveraddress;
		protected int serverport;
		protected byte[] startdelimiter;
		protected byte[] fielddelimiter;
		protected byte[] enddelimiter;

		private TcpClient client;
		private NetworkStream clientStream;
		private bool connected;
		private ReadState readState;
		private ByteBuffer readBuffer;
		private ManualResetEvent messageReadySignal;
		private int timeout;

		/// <summary>
		/// raised on the read thread when the server closes the connection or it fails;
		/// not raised by Disconnect
		/// </summary>
		public event EventHandler ServerDisconnected;

		/// <param name="serveraddress">name or address of the server</param>
		/// <param name="serverport">port of the server</param>
		/// <param name="startdelimiter">bytes that start a message; null for the default</param>
		/// <param name="fielddelimiter">bytes that separate fields; null for the default</param>
		/// <param name="enddelimiter">bytes that end a message; null for the default</param>
		public TCPByteMessagingClient(string serveraddress, int serverport, byte[] startdelimiter, byte[] fielddelimiter, byte[] enddelimiter)
		{
			this.serveraddress = serveraddress;
			this.serverport = serverport;
			// Without delimiters the defaults of TCPMessagingServer are used, so the two match.
			this.startdelimiter = startdelimiter ?? Encoding.Default.GetBytes(defaultStartDelimiter);
			this.fielddelimiter = fielddelimiter ?? Encoding.Default.GetBytes(defaultFieldDelimiter);
			this.enddelimiter = enddelimiter ?? Encoding.Default.GetBytes(defaultEndDelimiter);
			timeout = defaultTimeout;
			readState = ReadState.Ready;
			readBuffer = new ByteBuffer(1024, 65536000);
			messageReadySignal = new ManualResetEvent(false);
		}

		/// <summary>
		/// milliseconds SendMessageAndWait waits for the response
		/// </summary>
		public int Timeout
		{
			get { return timeout; }
			set { timeout = value; }
		}

		/// <summary>
		/// determines whether the client is connected to its server
		/// </summary>
		public bool IsConnected
		{
			get { return connected; }
		}

		/// <summary>
		/// connects to the server and starts reading its messages
		/// </summary>
		public void Connect()
		{
			lock (this)
			{
				client = new TcpClient(serveraddress, serverport);
				clientStream = client.GetStream();
				readBuffer.Reset();
				connected = true;

				Thread readThread = new Thread(new ParameterizedThreadStart(read));
				readThread.Name = "ServerRead " + serveraddress + ":" + serverport;
				readThread.IsBackground = true;
				readThread.Start(clientStream);
			}
		}

		/// <summary>
		/// closes the connection to the server
		/// </summary>
		public void Disconnect()
		{
			lock (this)
			{
				connected = false;
				close();
			}
		}

		private void close()
		{
			if (clientStream != null)
			{
				clientStream.Close();
			}
			if (client != null)
			{
				client.Close();
			}
		}

		/// <summary>
		/// read messages from the server and process them, until the connection ends
		/// </summary>
		private void read(object streamObject)
		{
			NetworkStream stream = (NetworkStream)streamObject;
			byte[] buffer = new byte[client.ReceiveBufferSize];
			while (true)
			{
				int read = 0;
				try
				{
					// Read returns 0 when the server closes; it throws once Disconnect has closed
					// the stream.
					read = stream.Read(buffer, 0, buffer.Length);
				}
				catch (Exception e)
				{
					if (connected)
					{
						Log.Error.Exception("can not read: \r\n", e);
					}
				}

				if (read <= 0)
				{
					bool serverDropped;
					lock (this)
					{
						// A later Connect has its own stream and read thread, which stay untouched.
						serverDropped = connected && stream == clientStream;
						if (serverDropped)
						{
							connected = false;
							close();
						}
					}
					if (serverDropped && ServerDisconnected != null)
					{
						ServerDisconnected(this, EventArgs.Empty);
					}
					break;
				}

				byte[] data = new byte[read];
				Array.Copy(buffer, 0, data, 0, read);
				lock (this)
				{
					readBuffer.Append(data);
				}

				int start = 0;
				int length = 0;
				bool foundReadWait = false;
				while (LockedBufferContainsMessage(ref start, ref length))
				{
					// While SendMessageAndWait is waiting, complete messages stay in readBuffer for
					// it to take.
					if (readState == ReadState.Ready)
					{
						byte[] message;
						lock (this)
						{
							message = readBuffer.GetBytes(start, length);
							readBuffer.Remove(start, length);
						}

						try
						{
							ProcessServerMessage(message);
						}
						catch (Exception e)
						{
							Log.Error.Exception("Invalid message received from " + serveraddress + ":" + serverport, e);
						}
					}
					else
					{
						if (!foundReadWait)
						{
							messageReadySignal.Set();
							foundReadWait = true;
						}
						Thread.Sleep(1);
					}
				}
			}
		}

		private bool LockedBufferContainsMessage(ref int start, ref int length)
		{
			lock (this)
			{
				return BufferContainsMessage(readBuffer, ref start, ref length);
			}
		}

		/// <summary>
		/// determines whether the buffer contains a message and returns
		/// the offset and length of the message therein
		/// </summary>
		protected virtual bool BufferContainsMessage(ByteBuffer buffer, ref int start, ref int length)
		{
			int startIndex = buffer.IndexOf(startdelimiter);
			// The end is searched after the start delimiter, so identical start and end delimiters
			// are not matched at the same position.
			int end = (startIndex == -1) ? -1 : buffer.IndexOf(enddelimiter, startIndex + startdelimiter.Length);

			if (startIndex != -1 && end != -1)
			{
				start = startIndex;
				length = end - startIndex + enddelimiter.Length;
				return true;
			}
			return false;
		}

		/// <summary>
		/// sends a message to the server; the message carries its own delimiters
		/// </summary>
		public void SendMessage(byte[] message)
		{
			lock (this)
			{
				if (!connected)
				{
					throw new InvalidOperationException("Not connected to " + serveraddress + ":" + serverport);
				}
				clientStream.Write(message, 0, message.Length);
			}
		}

		/// <summary>
		/// sends a message and waits until the timeout expires or a message arrives that
		/// MessageIsResponse accepts; other messages go to ProcessServerMessage
		/// </summary>
		/// <returns>the response, or null when none arrived in time</returns>
		public byte[] SendMessageAndWait(byte[] message)
		{
			if (message == null)
			{
				throw new ArgumentNullException("message", "The message should not be null.");
			}

			// Set before sending, so a reply that arrives at once is held for this thread.
			readState = ReadState.WaitingResponse;
			messageReadySignal.Reset();

			byte[] result = null;
			try
			{
				SendMessage(message);

				long loopStart = DateTime.UtcNow.Ticks;
				while (result == null && (DateTime.UtcNow.Ticks - loopStart) / 10000 < timeout
											&& messageReadySignal.WaitOne(timeout, false))
				{
					messageReadySignal.Reset();
					lock (this)
					{
						int start = 0;
						int length = 0;
						while (BufferContainsMessage(readBuffer, ref start, ref length))
						{
							byte[] messageBytes = readBuffer.GetBytes(start, length);
							readBuffer.Remove(start, length);
							if (result == null && MessageIsResponse(message, messageBytes))
							{
								result = messageBytes;
							}
							else
							{
								ProcessServerMessage(messageBytes);
							}
						}
					}
				}
			}
			finally
			{
				// Back to Ready, so the read thread processes incoming messages again.
				readState = ReadState.Ready;
			}
			return result;
		}

		/// <summary>
		/// whether responseMessage answers requestMessage; by default the first
		/// message received while waiting is the response
		/// </summary>
		protected virtual bool MessageIsResponse(byte[] requestMessage, byte[] responseMessage)
		{
			return true;
		}

		/// <summary>
		/// handles a message from the server that is not a response being waited for
		/// </summary>
		protected abstract void ProcessServerMessage(byte[] message);
	}
}
