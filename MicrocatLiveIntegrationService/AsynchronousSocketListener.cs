/*
 * Runs a TCP server that accepts client connections, reads ASCII messages framed by a terminator
 * token, answers a few control commands, and pushes outgoing messages to one or all clients. The
 * constructor resolves and binds the endpoint and must run before StartListening, which starts
 * listening, subscribes to DataEvents.NewMessage and loops posting one asynchronous accept at a
 * time. AcceptCallback registers each client's StateObject in the shared socketStateList and
 * starts a receive chain in ReadCallback, which re-arms itself after each chunk. Outgoing data
 * from DataEvents goes through SendMessageToClient to Broadcast and Send. A per-client Fails
 * counter, compared with listenerState.socketFailsThreshhold, decides whether a client still gets
 * reads and broadcasts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Belrera.Common;
using System.Configuration;
using System.Reflection;
using System.Diagnostics;

namespace MicrocatLiveIntegrationService
{
    /// <summary>
    /// The fields and callbacks are static, so client state is shared by the whole process and the
    /// asynchronous callbacks reach it without an instance.
    /// </summary>
    public class AsynchronousSocketListener
    {

        #region Fields

        // Thread signal.
        public static ManualResetEvent allDone = new ManualResetEvent(false);

        /// <summary>
        /// Every accepted client's state, in accept order; adds, removes and Broadcast's copy
        /// happen under a lock on the list itself.
        /// </summary>
        public static LinkedList<StateObject> socketStateList = new LinkedList<StateObject>();
        /// <summary>
        /// Sent by a client to ask the server to close its connection; ReadCallback echoes the
        /// message back and then closes the socket.
        /// </summary>
        public const string SOCKET_SHUTDOWN = "SocketShutdown";
        /// <summary>
        /// Message terminator: incoming text is buffered until it ends with this, and the welcome
        /// reply appends it.
        /// </summary>
        public const string MESSAGE_STOP = "<EOF>";
        /// <summary>
        /// Prefix of the client's identify message; the text left after removing it and the
        /// terminator must parse as a Guid.
        /// </summary>
        public const string IDENTIFY = "Identify:";
        public const string KEEP_ALIVE = "KeepAlive";
        /// <summary>
        /// Client request to refresh connections; the server replies with this token alone, without
        /// the terminator, and raises DataEvents.ConnectionsChanged.
        /// </summary>
        public const string REFRESH_CNN = "RefreshCNN:";

        /// <summary>
        /// Holds the client id counter, the fail threshold and the fail and connect totals; created
        /// by the constructor and read by every static callback, so the constructor must run before
        /// any connection is accepted.
        /// </summary>
        private static ListenerState listenerState;
        /// <summary>
        /// Bound in the constructor but only put into listening mode by StartListening; closed by
        /// ShutDownSocketServer.
        /// </summary>
        private static Socket _listener = null;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Logs process details, creates listenerState, then resolves ServerDomainName and binds a
        /// TCP socket to it on ServerPort. The socket is stored in _listener only after Bind
        /// succeeds, so a failed bind leaves the previous _listener in place; any error is logged
        /// and rethrown to the caller.
        /// </summary>
        public AsynchronousSocketListener()
        {
            try
            {
                string assemblyVersion = Assembly.GetEntryAssembly().GetName().Version.ToString();
                Log.Info.Write($"Assembly version: {assemblyVersion}");

                Process p = Process.GetCurrentProcess();
                Log.Info.Write($"Start cmd: {p.StartInfo.FileName} {p.StartInfo.Arguments}");
                Log.Info.Write($"Working dir: {p.StartInfo.WorkingDirectory}");
                Log.Info.Write($"Process ID: {p.Id}");

                Log.Info.Write("Creating AsynchronousSocketListener.");
                // Data buffer for incoming data.
                byte[] bytes = new Byte[StateObject.BufferSize];
                listenerState = new ListenerState();

                IPHostEntry ipHostInfo = Dns.Resolve(ConfigurationManager.AppSettings["ServerDomainName"]);
                // Only the first resolved address is used; a host name with several addresses
                // binds to whichever the resolver lists first.
                IPAddress ipAddress = ipHostInfo.AddressList[0];
                // Convert.ToInt32 returns 0 for a missing ServerPort setting, and port 0 asks the
                // system for any free port.
                IPEndPoint localEndPoint = new IPEndPoint(ipAddress, Convert.ToInt32(ConfigurationManager.AppSettings["ServerPort"]));

                // Create a TCP/IP socket.
                Socket tempListener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                Log.Info.Write("Start binding {0}:{1}", localEndPoint.Address, localEndPoint.Port);
                // Bind the socket to the local endpoint and listen for incoming connections.
                tempListener.Bind(localEndPoint);
                _listener = tempListener;
                
            }
            catch (Exception ex)
            {
                Log.Error.Exception("Error accured when creating AsynchronousSocketListener:", ex);
                throw;
            }
            finally
            {
                Log.Info.Write("End creating AsynchronousSocketListener");
            }
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Blocks the calling thread for the life of the server: logs socket settings, subscribes
        /// to outgoing messages, starts listening, then loops forever posting one BeginAccept and
        /// waiting on allDone until AcceptCallback signals it. The loop ends only if an exception
        /// escapes, which is logged, after which no further connections are accepted.
        /// </summary>
        public void StartListening()
        {
            try
            {
                //
                //server section
                //
                Socket tempListener = _listener;
                string _svrinfo = "DMSi Socket Server starts listening";
                _svrinfo += "\r\n Version: " + Assembly.GetExecutingAssembly().GetName().Version.ToString();
                _svrinfo += "\r\n Server Address Family: " + tempListener.AddressFamily.ToString();
                _svrinfo += "\r\n LocalEndPoint: " + tempListener.LocalEndPoint.ToString();
                _svrinfo += "\r\n ProtocolType: " + tempListener.ProtocolType.ToString();
                _svrinfo += "\r\n ReceiveBufferSize: " + tempListener.ReceiveBufferSize.ToString();
                _svrinfo += "\r\n ReceiveTimeout: " + tempListener.ReceiveTimeout.ToString();
                _svrinfo += "\r\n SendBufferSize: " + tempListener.SendBufferSize.ToString();
                _svrinfo += "\r\n SendTimeout: " + tempListener.SendTimeout.ToString();
                _svrinfo += "\r\n SocketType: " + tempListener.SocketType.ToString();
                _svrinfo += "\r\n ttl: " + tempListener.Ttl.ToString();
                Log.Info.Write(_svrinfo);
                Log.Info.Write("Server Started");

                // Adds a subscription on each call; messages raised through
                // DataEvents.SendMessageToClient reach Broadcast from here.
                DataEvents.NewMessage += new DataEvents.NewMessageHandler(this.SendMessageToClient);

                // Bind was done in the constructor; connections are accepted only from here on.
                tempListener.Listen(0);

                while (true)
                {
                    Log.Debug.Write("Waiting for a connection...");
                    // Reset before BeginAccept so the Set from the previous accept cannot let
                    // WaitOne return at once, while a Set from this accept is still seen even if
                    // it completes before WaitOne.
                    allDone.Reset();

                    tempListener.BeginAccept(new AsyncCallback(AcceptCallback), tempListener);

                    // Released by AcceptCallback as its first step, so the next accept is posted
                    // while the previous client is still being set up.
                    allDone.WaitOne();

                }

            }
            catch (Exception ex)
            {
                Log.Error.Exception("Error", ex);
            }
            finally
            {
                Log.Info.Write("Server Stopped");
            }
        }

        /// <summary>
        /// Handler for DataEvents.NewMessage: the client id arrives as a string and is parsed as an
        /// int, so a non-numeric id throws back to the code that raised the event; "-1" reaches
        /// every client in Broadcast.
        /// </summary>
        private void SendMessageToClient(object sender, DataEvents.MessageEventArgs e)
        {
            Broadcast(e.Message, int.Parse(e.ClientId));
        }

        /// <summary>
        /// Completes one accept, gives the client the next number from clientCounter, adds its
        /// state to socketStateList and starts its receive chain.
        /// </summary>
        public static void AcceptCallback(IAsyncResult ar)
        {
            // Signal the main thread to continue.
            allDone.Set();

            Log.Debug.Write("AcceptCallback");

            StateObject state = new StateObject();
            try
            {
                Socket workSocket = ((Socket)ar.AsyncState).EndAccept(ar);
                // The pre-increment both logs and assigns the new id, so the first client gets id
                // 1.
                Log.Info.Write("Client {0} connected from {1}", ++listenerState.clientCounter, workSocket.RemoteEndPoint);

                state.WorkSocket = workSocket;
                state.ClientId = listenerState.clientCounter;
                state.Fails = 0;
                state.Recognised = false;
                lock (socketStateList)
                {
                    socketStateList.AddLast(state);
                }

                System.Threading.Interlocked.Increment(ref listenerState.connectsSinceCleanup); //Interlocked.Increment is thread safe  
                //Receive is non blocking and will return immediately
                workSocket.BeginReceive(state.Buffer, 0, StateObject.BufferSize, SocketFlags.None, new AsyncCallback(ReadCallback), state);
            }
            catch (ObjectDisposedException ex)
            {
                // EndAccept on a closed listener throws ObjectDisposedException, as happens once
                // ShutDownSocketServer has closed it.
                Log.Warn.Write("Listener closed during AcceptCallback: " + ex.Message);
            }
            catch (SocketException ex)
            {
                Log.Warn.Write(String.Format("Error during AcceptCallback", ex));
                // If the exception came from BeginReceive the state is already in the list; a
                // disconnected socket is pushed straight to the threshold so Broadcast skips it,
                // while a still-connected one gets a single fail.
                if (state.WorkSocket == null || !state.WorkSocket.Connected)
                {
                    System.Threading.Interlocked.Add(ref state.Fails, listenerState.socketFailsThreshhold);
                }
                else
                {
                    System.Threading.Interlocked.Increment(ref state.Fails);

                }
                System.Threading.Interlocked.Increment(ref listenerState.failsSinceCleanup); // thread save to inc this
                
            }
        }

        /// <summary>
        /// Processes one received chunk for a client and, unless the client is closing or has
        /// reached the fail threshold, posts the next receive with itself as callback, forming a
        /// per-client read loop. Chunks are ASCII-decoded and appended to state.Sb; only when the
        /// accumulated text ends with MESSAGE_STOP is it treated as a whole message, checked for
        /// commands and cleared.
        /// </summary>
        public static void ReadCallback(IAsyncResult ar)
        {
            Log.Debug.Write("ReadCallback");

            StateObject state = null;
            try
            {
                // Retrieve the state object and the listening socket
                // from the asynchronous state object.
                string content = string.Empty;
                string remoteAddress = "";

                state = (StateObject)ar.AsyncState;
                Socket handler = state.WorkSocket;

                // A socket found disconnected is marked failed at once and no further receive is
                // posted, ending this client's read loop.
                if (handler == null || !handler.Connected)
                {
                    System.Threading.Interlocked.Add(ref state.Fails, listenerState.socketFailsThreshhold);
                    System.Threading.Interlocked.Increment(ref listenerState.failsSinceCleanup);
                }
                else
                {
                    // Read data from the client socket.   
                    int bytesRead = handler.EndReceive(ar);

                    bool receiveMore = true;
                    if (bytesRead > 0)
                    {
                        // There  might be more data, so store the data received so far.
                        state.Sb.Append(Encoding.ASCII.GetString(state.Buffer, 0, bytesRead));
                        // Example: if "ServerPi" arrives first it is only buffered; when "ng<EOF>"
                        // follows, the joined "ServerPing<EOF>" ends with the terminator and is
                        // acted on.
                        content = state.Sb.ToString();
                        IPEndPoint ep = (IPEndPoint)handler.RemoteEndPoint;
                        remoteAddress = ep.Address.ToString();
                        // The length logged is that of the whole buffered text, not of this chunk
                        // alone.
                        Log.Debug.Write(String.Format("Received {0} bytes from client {1}(ip={2})", content.Length, state.ClientId, remoteAddress));
                        Log.Debug.Write(content);

                        // Only a buffer ending with the terminator counts as a full message.
                        // Commands are then matched by Contains anywhere in it, in the order
                        // below, so a message holding several tokens runs only the first matching
                        // branch, and one matching none is simply discarded by the Clear further
                        // down.
                        if (content.EndsWith(MESSAGE_STOP))
                        {
                            //
                            // client initiated requests
                            //

                            if (content.Contains(IDENTIFY))
                            {
                                // Identify is honoured once per connection; later identify
                                // messages are ignored.
                                if (!state.Recognised)
                                {
                                    // Replace strips every occurrence of both tokens, leaving just
                                    // the guid text; if it does not parse, Guid.Parse throws and
                                    // the catch below counts a fail. An empty remainder is
                                    // ignored.
                                    var content2 = content.Replace(IDENTIFY, "").Replace(MESSAGE_STOP, "");
                                    if (content2.Length > 0)
                                    {
                                        state.ClientGuid = Guid.Parse(content2);
                                        state.Recognised = true;
                                        Log.Info.Write(String.Format("Welcome client Guid={0} clientID={1} ip={2}", content2, state.ClientId, remoteAddress));
                                        Send(state.WorkSocket, String.Format("Welcome client Guid={0} client={1} ip={2}{3}", content2, state.ClientId, remoteAddress, MESSAGE_STOP));
                                    }
                                }
                            }
                            else if (content.Contains("ServerPing"))
                            {
                                Log.Debug.Write("Server Ping");
                                // The whole ping message, terminator included, is echoed back.
                                Send(state.WorkSocket, content);
                            }
                            else if (content.Contains(REFRESH_CNN))
                            {
                                Log.Debug.Write("Request to Refresh Connections");
                                Send(state.WorkSocket, REFRESH_CNN);

                                // Raised after the reply is queued; the send completes separately
                                // in SendCallback.
                                DataEvents.RaiseConnectionsChanged();
                            }
                            else if (content.Contains(SOCKET_SHUTDOWN))
                            {
                                // Fails is raised to the threshold before the close so both the
                                // continue check below and Broadcast treat this client as
                                // finished.
                                System.Threading.Interlocked.Add(ref state.Fails, listenerState.socketFailsThreshhold); // thread save to set this
                                SendAndClose(state.WorkSocket, content);
                                Log.Info.Write("Socket shut down request received from Client {0} .", state.ClientId);
                                receiveMore = false;
                            }

                            // Cleared only after a complete message, so partial text keeps
                            // accumulating across reads.
                            state.Sb.Clear();
                        }


                        //
                        // continue to receive transmission
                        //
                        if (receiveMore && state.Fails < listenerState.socketFailsThreshhold)
                        {
                            // The next receive reuses the same buffer, whose bytes this callback
                            // has already copied into Sb.
                            handler.BeginReceive(state.Buffer, 0, StateObject.BufferSize, SocketFlags.None, new AsyncCallback(ReadCallback), state);
                        }

                    }
                    else
                    {
                        // EndReceive returned 0, meaning the peer closed its side; no new receive
                        // is posted, though the state stays in socketStateList.
                        Log.Debug.Write("No Bytes Read");
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Warn.Write(String.Format("Error during ReadCallBack", ex));
                // A disconnected socket is pushed to the threshold so it gets no more reads or
                // broadcasts, a connected one gets one fail; either way no new receive is posted
                // from here, so this read loop ends.
                if (state.WorkSocket == null || !state.WorkSocket.Connected)
                {
                    System.Threading.Interlocked.Add(ref state.Fails, listenerState.socketFailsThreshhold);
                }
                else
                {
                    System.Threading.Interlocked.Increment(ref state.Fails);
                    
                }
                System.Threading.Interlocked.Increment(ref listenerState.failsSinceCleanup); // thread save to inc this

            }
        }

  

        /// <summary>
        /// Sends data to the client whose ClientId equals toClientId, or to every client when it is
        /// -1, skipping any whose Fails has reached the threshold. The list is copied under the
        /// lock and the sends run on the copy, so accepts and closes are not blocked while sending.
        /// </summary>
        public static void Broadcast(string data, int toClientId)
        {

            Log.Debug.Write($"<<Broadcast to client: {toClientId}  data:{data}");
            int senderCount = 0;
            try
            {

                int successCounter = 0;

                StateObject[] states;
                lock (socketStateList)
                {
                    //check server side socket state
                    states = new StateObject[socketStateList.Count];
                    socketStateList.CopyTo(states, 0);
                }

                foreach (StateObject state in states)
                {
                    // With a threshold of 3, a client with two failed live sends still gets this
                    // message; a third failure makes Fails 3 and it is skipped from then on.
                    if (state.Fails < listenerState.socketFailsThreshhold)
                    {
                        if (state.ClientId == toClientId || toClientId == -1)
                        {
                            senderCount++;
                            Log.Debug.Write(String.Format("Broadcast to Client {0}(ip={1})", state.ClientId, state.WorkSocket.RemoteEndPoint));
                            // Send returns true once the send is queued, so successCounter counts
                            // queued sends rather than delivered ones.
                            if (Send(state.WorkSocket, data))
                            {
                                successCounter++;
                            }
                            else
                            {
                                //
                                //fail count add threshhold
                                //
                                if (state.WorkSocket == null || !state.WorkSocket.Connected)
                                {
                                    System.Threading.Interlocked.Add(ref state.Fails, listenerState.socketFailsThreshhold); // thread save to set this
                                }
                                else
                                {
                                    System.Threading.Interlocked.Increment(ref state.Fails);
                                }
                                System.Threading.Interlocked.Increment(ref listenerState.failsSinceCleanup); // thread save to inc this
                                Log.Debug.Write(String.Format("No Broadcast to Client {0} - disconnected", state.ClientId));
                            }

                            Log.Debug.Write(String.Format("Before broadcasting...  client {0} socket status {1}", state.WorkSocket.RemoteEndPoint, state.WorkSocket.Connected ? "connected" : "disconnected"));
                        }
                    }
                }

                Log.Info.Write("Broadcast completed. Successfully sent to {0} of {1} clients.>>", successCounter, senderCount);
            }
            catch (Exception e)
            {
                Log.Error.Exception("Broadcast failed. exception during Broadcast.>>", e);
            }

        }

        /// <summary>
        /// Encodes data as ASCII, where characters outside ASCII become '?', and starts an
        /// asynchronous send with the socket as state for SendCallback; returns false for a
        /// disconnected socket or an exception from BeginSend, and never waits for delivery.
        /// </summary>
        private static bool Send(Socket handler, string data)
        {
            Log.Debug.Write("Attempt Send");
            try
            {
                if (handler.Connected)
                {
                    byte[] byteData = Encoding.ASCII.GetBytes(data);

                    // Begin sending the data to the remote device.
                    handler.BeginSend(byteData, 0, byteData.Length, 0,
                        new AsyncCallback(SendCallback), handler);

                    Log.Debug.Write("Send Success");
                    Console.WriteLine("Send Success");
                    return true;
                }
                else
                {
                    Log.Warn.Write("Send socket not connected!");
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log.Warn.Write($"Send socket failed! { ex.Message} ");
                return false;
            }
        }

        /// <summary>
        /// Same as Send except its completion, SendCallbackAndClose, shuts down and closes the
        /// socket once the bytes are handed off, so the reply goes out before the connection ends.
        /// </summary>
        private static bool SendAndClose(Socket handler, string data)
        {
            Log.Debug.Write("Attempt SendAndClose");
            try
            {
                if (handler.Connected)
                {
                    byte[] byteData = Encoding.ASCII.GetBytes(data);

                    // Begin sending the data to the remote device.
                    handler.BeginSend(byteData, 0, byteData.Length, 0,
                        new AsyncCallback(SendCallbackAndClose), handler);
                    Log.Debug.Write("SendAndClose Success");
                    return true;
                }
                else
                {
                    Log.Warn.Write("Socket not connected!");
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log.Warn.Write($"SendAndClose failed! { ex.Message} ");
                return false;
            }
        }

        /// <summary>
        /// Completes a send started by Send; errors are only logged, so a failed delivery does not
        /// change the client's Fails.
        /// </summary>
        private static void SendCallback(IAsyncResult ar)
        {
            Log.Debug.Write("Attempt SendCallback");
            try
            {
                // Retrieve the socket from the state object.
                Socket client = (Socket)ar.AsyncState;

                if (client.Connected)
                {
                    // Complete sending the data to the remote device.
                    int bytesSent = client.EndSend(ar);
                    Log.Debug.Write($"Sent {bytesSent} bytes to client.");
                }
                else
                {
                    Log.Debug.Write("Send socket not connected!" );
                }
            }
            catch (Exception exception)
            {
                Log.Error.Exception("Error", exception);
            }
        }

        /// <summary>
        /// Completes the send and then shuts down both directions and closes; a socket already
        /// disconnected is left as is. The client's state is not removed from socketStateList here.
        /// </summary>
        private static void SendCallbackAndClose(IAsyncResult ar)
        {
            Log.Debug.Write("Attempt SendCallbackAndClose");
            try
            {
                // Retrieve the socket from the state object.
                Socket client = (Socket)ar.AsyncState;

                if (client.Connected)
                {
                    // Complete sending the data to the remote device.
                    int bytesSent = client.EndSend(ar);
                    Log.Debug.Write($"Sent {bytesSent} bytes to client.");


                    client.Shutdown(SocketShutdown.Both);
                    client.Close();
                }
                else
                {
                    Log.Debug.Write("Send socket not connected!");
                }

            }
            catch (Exception exception)
            {
                Log.Error.Exception("Error", exception);
            }
        }

        /// <summary>
        /// Shuts down and closes a socket, logging any exception instead of throwing it.
        /// </summary>
        private static void SocketCloser(Socket s)
        {
            try
            {
                s.Shutdown(SocketShutdown.Both);
                s.Close();
            }
            catch (Exception e)
            {
                Log.Error.Exception("Socket close error", e);
            }
        }

        /// <summary>
        /// Closes every connected client socket, empties socketStateList and then closes the
        /// listener. The next node is taken before Remove because removing a node clears its Next
        /// link; a failure closing one client is logged and that node is still removed before
        /// moving on.
        /// </summary>
        public void ShutDownSocketServer()
        {
            LinkedListNode<StateObject> node = socketStateList.First;
            lock (socketStateList)
            {
                while (node != null)
                {
                    var nextNode = node.Next;
                    StateObject State = node.Value;
                    try
                    {
                        if (State.WorkSocket.Connected)
                        {
                            State.WorkSocket.Shutdown(SocketShutdown.Both);
                            State.WorkSocket.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Error.Exception("Exception during Cleanup", ex);
                    }
                    socketStateList.Remove(node);
                    node = nextNode;
                }

            }

            // Closing the listener makes a pending BeginAccept complete, and AcceptCallback then
            // takes its ObjectDisposedException path.
            SocketCloser(_listener);

            Log.Info.Write("Socket server is shutdown");
        }


        /// <summary>
        /// Closes one client's socket and removes its state from socketStateList, logging when the
        /// state was already gone; a null state is ignored. The socket is shut down before the lock
        /// is taken, and the remaining count is read after releasing it.
        /// </summary>
        public static void CloseConnection(StateObject state)
        {
            Log.Debug.Write("CloseConnection");
            if (state != null)
            {
                int tmpClientId = state.ClientId;
                if (state.WorkSocket != null)
                {
                    state.WorkSocket.Shutdown(SocketShutdown.Both);
                    state.WorkSocket.Close();
                }
                lock (socketStateList)
                {
                    if (!socketStateList.Remove(state))
                    {
                        Log.Warn.Write($"Closing client {tmpClientId}, but state not found in list");
                    }
                }
                var remainingClients = socketStateList.Count;
                Log.Info.Write("Client {0} closed. {1} connections.", tmpClientId, remainingClients);
            }
        }
        #endregion Methods
    }
}
