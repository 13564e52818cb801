/*
 * Implements a Stomp.Net transport over an already connected ClientWebSocket. Start wraps the
 * socket in a stream with a binary reader and writer, then starts a background thread that
 * unmarshals STOMP frames and passes each to the Command callback. Oneway marshals outgoing frames
 * under the same lock that guards start and stop. Close runs at most once, whether from Stop,
 * Dispose or a read failure: it stops the stream, waits for the read thread, then disposes the
 * reader, writer, stream and socket. Request/response correlation is left to wrapping transports.
 */
using System;
using System.IO;
using System.Net.WebSockets;
using System.Threading;
using Stomp.Net;
using Stomp.Net.Stomp.Commands;
using Stomp.Net.Stomp.Transport;
using Stomp.Net.Utilities;
using WebSocket = System.Net.WebSockets.WebSocket;
using WebSocketState = System.Net.WebSockets.WebSocketState;


namespace Belrera.DMSIntegration.DMSiStompMessaging.Stomp
{
    public class WSTransport : Disposable, ITransport
    {

        #region Private Fields

        protected readonly ClientWebSocket WebSocket;
        /// <summary>
        /// Set once by Close; the read loop and Oneway both check it.
        /// </summary>
        private readonly Atomic<bool> _closed = new Atomic<bool>(false);

        /// <summary>
        /// Upper bound of 30 000 ms that Close waits for the read thread to finish.
        /// </summary>
        private readonly TimeSpan _maxThreadWait = TimeSpan.FromMilliseconds(30 * 1000);
        private readonly object _startStopLock = new object();
        private Thread _readThread;
        /// <summary>
        /// Volatile because Oneway sets it on a caller's thread while the read thread reads it to
        /// decide whether a read failure is reported.
        /// </summary>
        private volatile bool _seenShutdown;
        private BinaryReader _socketReader;
        private BinaryWriter _socketWriter;
        private bool _started;
        private WSStream _stream;

        #endregion

        /// <summary>
        /// Installs the Stomp.Net tracer once, before the first WSTransport is used.
        /// </summary>
        static WSTransport()
        {
            Tracer.Instance = new StompTracer();
        }

        public WSTransport(Uri uri, ClientWebSocket webSocket, IWireFormat wireformat)
        {
            this.RemoteAddress = uri;
            this.WebSocket = webSocket;
            this.Wireformat = wireformat;
        }

        #region Properties

        private IWireFormat Wireformat { get; }

        #endregion

        protected override void Disposed()
        {
            this.Close();
        }

        #region ITransport Members

        public Action<ITransport, ICommand> Command { get; set; }

        public Action<ITransport, Exception> Exception { get; set; }

        public TimeSpan Timeout { get; set; } = TimeSpan.Zero;

        public TimeSpan AsyncTimeout { get; set; } = TimeSpan.Zero;

        public Uri RemoteAddress { get; }

        public bool IsConnected => this.WebSocket.State == WebSocketState.Open;

        public bool IsFaultTolerant => false;

        /// <summary>
        /// Only the exact runtime type matches; a base class or interface type gives null.
        /// </summary>
        public object Narrow(Type type)
        {
            return this.GetType() == type ? this : null;
        }

        /// <summary>
        /// Marshals under the start/stop lock so a frame cannot be written while Close disposes the
        /// writer.
        /// </summary>
        public void Oneway(ICommand command)
        {
            lock (this._startStopLock)
            {
                if (this._closed.Value)
                {
                    throw new InvalidOperationException("Error writing to broker. Transport connection is closed.");
                }
                // Keep track if the client deliberately shut down (as opposed to an error).
                if (command is ShutdownInfo)
                {
                    this._seenShutdown = true;
                }
                this.Wireformat.Marshal(command, this._socketWriter);
            }
        }


        public FutureResponse AsyncRequest(ICommand command)
        {
            throw new NotImplementedException("Use a ResponseCorrelator if you want to issue AsyncRequest calls");
        }

        public Response Request(ICommand command, TimeSpan timeout)
        {
            throw new NotImplementedException("Use a ResponseCorrelator if you want to issue Request calls");
        }


        #endregion

        #region IStartable Members

        public bool IsStarted
        {
            get
            {
                lock (this._startStopLock)
                {
                    return this._started;
                }
            }
        }


        /// <summary>
        /// Both callbacks must be set first because the read thread calls them. A second Start
        /// while started does nothing.
        /// </summary>
        public void Start()
        {
            lock (this._startStopLock)
            {
                if (!this._started)
                {
                    if (this.Command == null)
                    {
                        throw new InvalidOperationException("Command cannot be null when Start is called.");
                    }
                    if (this.Exception == null)
                    {
                        throw new InvalidOperationException("Exception cannot be null when Start is called.");
                    }

                    this._stream = new WSStream(this.WebSocket);
                    this._socketWriter = new BinaryWriter(this._stream);
                    this._socketReader = new BinaryReader(this._stream);
                    // A background thread does not keep the process alive if Close is never
                    // called.
                    this._readThread = new Thread(this.ReadLoop)
                    {
                        IsBackground = true
                    };
                    this._readThread.Start();
                    this._started = true;
                }
            }
        }

        public void Stop()
        {
            this.Close();
        }

        #endregion

        #region Helper Functions

        /// <summary>
        /// CompareAndSet makes only the first caller proceed; later calls, including the one from
        /// Disposed after Stop, return at once.
        /// </summary>
        private void Close()
        {
            if (!this._closed.CompareAndSet(false, true))
            {
                return;
            }

            // Stopping the stream ends the read thread's blocked read, so the join below can
            // finish.
            this._stream?.Stop();

            this.WaitForReadLoopEnded();

            lock (this._startStopLock)
            {
                SafeDispose(ref this._socketReader);
                SafeDispose(ref this._socketWriter);
                SafeDispose(ref this._stream);
                // WebSocket is readonly and cannot be passed by ref, so a local copy is disposed;
                // the field still refers to the disposed socket.
                var webSocket = this.WebSocket;
                SafeDispose(ref webSocket);
                this._started = false;
            }
        }

        private void SafeDispose<T>(ref T disposable)
        where T : class, IDisposable
        {
            disposable?.Dispose();
            disposable = null;
        }

        private void WaitForReadLoopEnded()
        {
            if (this._readThread == null)
            {
                return;
            }

            try
            {
                // Close can run on the read thread itself after a read error, and joining the
                // current thread would wait forever, so that case returns early.
                if (Thread.CurrentThread == this._readThread || !this._readThread.IsAlive)
                {
                    return;
                }

                if (!this._readThread.Join((int)this._maxThreadWait.TotalMilliseconds))
                {
                    Tracer.Warn("Joining thread timed out.");
                }
            }
            catch
            {
                // Exceptions here are not important.  
            }
        }

        private void ReadLoop()
        {
            while (!this._closed.Value)
            {
                ICommand command;

                try
                {
                    command = this.Wireformat.Unmarshal(this._socketReader);
                    if (command != null && Tracer.IsTraceEnabled)
                    {
                        Tracer.Trace("Received STOMP Message: " + command);
                    }
                }
                catch (Exception e)
                {
                    // A read failure after Close is the normal end of the loop. Before it, the
                    // transport closes itself and reports the error unless a ShutdownInfo was sent
                    // first.
                    if (!this._closed.Value)
                    {
                        this.Close();
                        if (!this._seenShutdown)
                        {
                            this.Exception(this, e);
                        }
                    }

                    break;
                }

                try
                {
                    if (command != null)
                    {
                        this.Command(this, command);
                    }
                }
                catch (Exception ex)
                {
                    // A failing Command callback is reported but does not stop reading further
                    // frames.
                    this.Exception(this, ex);
                }
            }
        }

        #endregion
    }

}
