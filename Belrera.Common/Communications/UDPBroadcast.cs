using System;
using System.Threading;
using System.Net;
using System.Net.Sockets; 

namespace Belrera.Common.Communications
{
	/// <summary>
	/// sends broadcasts over udp
	/// can optionally wait for response for a given period
	/// </summary>
	public class UDPBroadcast
	{
		public delegate void UDPBroadcastMessageReceived(byte[] message);
		public event UDPBroadcastMessageReceived MessageReceived;

		public UDPBroadcast()
		{
		}

		/// <summary>
		/// sends out a message to all subnet members
		/// will exit when timeout hasa been exceeded or
		/// when the expected bytes have been received
		/// </summary>
		/// <param name="port">port to use on the network</param>
		/// <param name="message">bytes to send in the data gram</param>
		/// <param name="timeout">the timeout in milliseconds, i.e 2000</param>
		/// <param name="exitIfFound">if the received bytes contain this set then exit; if empty, exit on the first response</param>
		/// <param name="maxResponseLength">the largest number of bytes read in a single response</param>
		/// <returns>the bytes received before exiting</returns>
		public ByteBuffer BroadcastMessageAndWait(int port, byte[] message, int timeout, byte[] exitIfFound, int maxResponseLength)
		{
			Log.Info.In(port, message, timeout, exitIfFound, maxResponseLength);

			ByteBuffer result = new ByteBuffer();
			Socket socketUDP = null;
 
			try
			{
				//client broadcast socket
				socketUDP = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);

				// Without the Broadcast option, SendTo to the broadcast address fails.
				socketUDP.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);

				// broadcast the message to all IP addresses

				IPEndPoint ipep = new IPEndPoint(IPAddress.Broadcast, port);

				socketUDP.SendTo(message, message.Length, SocketFlags.None, ipep);

				// Accepts any sender. ReceiveFrom overwrites ep with the sender's address.
				EndPoint ep = new IPEndPoint(IPAddress.Any, 0);

				DateTime t_end=DateTime.Now.AddMilliseconds(timeout);

				do
				{  
					// Available is polled instead of blocking in ReceiveFrom, so the deadline is
					// checked every 10 ms.
					if (socketUDP.Available > 0)
					{
						// A datagram longer than maxResponseLength makes ReceiveFrom throw, which
						// is logged and rethrown.
						byte[]responseBytes = new byte[maxResponseLength];
				
						int bytesRead = socketUDP.ReceiveFrom(responseBytes, ref ep);
					
						try
						{
							Log.Info.Write("Received " + bytesRead + " bytes from " + ((IPEndPoint)ep).Address);
						}
						catch
						{
						}
					
						byte[] receivedBytes = new byte[bytesRead];
						Array.Copy(responseBytes, 0, receivedBytes, 0, bytesRead);
						result.Append(receivedBytes);

						// exitIfFound is searched across all bytes collected so far, so it can
						// match across two responses.
						if (exitIfFound != null && exitIfFound.Length > 0)
						{
							if (result.IndexOf(exitIfFound) != -1)
							{
								Log.Info.Write("Exiting having found expected bytes");
								break;
							}
						}
						else if (exitIfFound != null && (exitIfFound.Length == 0) && receivedBytes.Length > 0)
						{
							Log.Info.Write("Exiting early having read " + result.BufferLength + " bytes");
							break;
						}
						//Test whether anyone has subscribed to the MessageReceived event and raise it
						else if (receivedBytes.Length>0)
						{
							Log.Info.Write("Raising message received event " + receivedBytes.Length + " bytes");
							//only invoke if a subscriber exists
							if (MessageReceived != null)
							{
								MessageReceived(receivedBytes);												
							}
						}
					}
				
					Thread.Sleep(10);
                          
				} while (DateTime.Compare(DateTime.Now, t_end) < 0);
			}
			catch(Exception e)
			{
				Log.Error.Exception(e);
				throw;
			}
			finally
			{
				if (socketUDP != null)
				{
					socketUDP.Close();
				}
				Log.Info.Out(result);
			}

			return result;
		}
	}
}
