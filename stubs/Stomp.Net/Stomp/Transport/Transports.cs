// Stand-in for the third-party Stomp.Net library (not served by NuGet), written for this project from its
// callers in Belrera.DMSIntegration/DMSiStompMessaging. WSTransportFactory stacks these decorators on the
// project's WSTransport: ResponseCorrelator(MutexTransport(InactivityMonitor(LoggingTransport(WSTransport)))).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Stomp.Net.Stomp.Commands;
using Stomp.Net.Stomp.Protocol;

namespace Stomp.Net.Stomp.Transport
{
    /// <summary>
    /// The answer to an AsyncRequest, once it arrives.
    /// </summary>
    public class FutureResponse
    {
        private readonly ManualResetEventSlim _arrived = new ManualResetEventSlim(false);
        private Response _response;

        public TimeSpan ResponseTimeout { get; set; } = Timeout.InfiniteTimeSpan;

        /// <summary>
        /// Waits up to ResponseTimeout; null when nothing arrived in time.
        /// </summary>
        public Response Response => this.Wait(this.ResponseTimeout);

        public Response Wait(TimeSpan timeout)
        {
            return this._arrived.Wait(timeout) ? this._response : null;
        }

        public void Set(Response response)
        {
            this._response = response;
            this._arrived.Set();
        }
    }

    /// <summary>
    /// Passes everything through to the next transport; decorators override what they change.
    /// </summary>
    public abstract class TransportFilter : Disposable, ITransport
    {
        protected readonly ITransport Next;

        protected TransportFilter(ITransport next)
        {
            this.Next = next;
            this.Next.Command = this.OnCommand;
            this.Next.Exception = this.OnException;
        }

        public Action<ITransport, ICommand> Command { get; set; }

        public Action<ITransport, Exception> Exception { get; set; }

        public TimeSpan Timeout
        {
            get => this.Next.Timeout;
            set => this.Next.Timeout = value;
        }

        public TimeSpan AsyncTimeout
        {
            get => this.Next.AsyncTimeout;
            set => this.Next.AsyncTimeout = value;
        }

        public bool IsFaultTolerant => this.Next.IsFaultTolerant;

        public bool IsConnected => this.Next.IsConnected;

        public Uri RemoteAddress => this.Next.RemoteAddress;

        public virtual bool IsStarted => this.Next.IsStarted;

        public virtual void Start()
        {
            if (this.Command == null || this.Exception == null)
            {
                throw new InvalidOperationException("Command and Exception must be set before Start is called.");
            }

            this.Next.Start();
        }

        public virtual void Stop()
        {
            this.Next.Stop();
        }

        public virtual void Oneway(ICommand command)
        {
            this.Next.Oneway(command);
        }

        public virtual FutureResponse AsyncRequest(ICommand command)
        {
            return this.Next.AsyncRequest(command);
        }

        public virtual Response Request(ICommand command, TimeSpan timeout)
        {
            return this.Next.Request(command, timeout);
        }

        public object Narrow(Type type)
        {
            return this.GetType() == type ? this : this.Next.Narrow(type);
        }

        protected virtual void OnCommand(ITransport sender, ICommand command)
        {
            this.Command?.Invoke(sender, command);
        }

        protected virtual void OnException(ITransport sender, Exception exception)
        {
            this.Exception?.Invoke(sender, exception);
        }

        protected override void Disposed()
        {
            this.Next.Dispose();
        }
    }

    /// <summary>
    /// Writes every frame sent and received to the Tracer.
    /// </summary>
    public class LoggingTransport : TransportFilter
    {
        public LoggingTransport(ITransport next) : base(next)
        {
        }

        public override void Oneway(ICommand command)
        {
            Tracer.Debug("SENT: " + command);
            base.Oneway(command);
        }

        protected override void OnCommand(ITransport sender, ICommand command)
        {
            Tracer.Debug("RECEIVED: " + command);
            base.OnCommand(sender, command);
        }

        protected override void OnException(ITransport sender, Exception exception)
        {
            Tracer.Debug("RECEIVED Exception: " + exception);
            base.OnException(sender, exception);
        }
    }

    /// <summary>
    /// Lets one caller at a time write to the transport.
    /// </summary>
    public class MutexTransport : TransportFilter
    {
        private readonly object _writeLock = new object();

        public MutexTransport(ITransport next) : base(next)
        {
        }

        public override void Oneway(ICommand command)
        {
            lock (this._writeLock)
            {
                base.Oneway(command);
            }
        }

        public override FutureResponse AsyncRequest(ICommand command)
        {
            lock (this._writeLock)
            {
                return base.AsyncRequest(command);
            }
        }

        public override Response Request(ICommand command, TimeSpan timeout)
        {
            lock (this._writeLock)
            {
                return base.Request(command, timeout);
            }
        }
    }

    /// <summary>
    /// Numbers the commands going out and pairs each Response with the request it answers. When the
    /// transport fails, every waiting request gets an ExceptionResponse at once.
    /// </summary>
    public class ResponseCorrelator : TransportFilter
    {
        private readonly Dictionary<int, FutureResponse> _requests = new Dictionary<int, FutureResponse>();
        private int _nextCommandId;

        public ResponseCorrelator(ITransport next) : base(next)
        {
        }

        public override void Oneway(ICommand command)
        {
            command.CommandId = Interlocked.Increment(ref this._nextCommandId);
            command.ResponseRequired = false;
            base.Oneway(command);
        }

        public override FutureResponse AsyncRequest(ICommand command)
        {
            command.CommandId = Interlocked.Increment(ref this._nextCommandId);
            command.ResponseRequired = true;

            var future = new FutureResponse { ResponseTimeout = this.AsyncTimeout > TimeSpan.Zero ? this.AsyncTimeout : System.Threading.Timeout.InfiniteTimeSpan };
            lock (this._requests)
            {
                this._requests[command.CommandId] = future;
            }

            try
            {
                base.Oneway(command);
            }
            catch
            {
                this.Forget(command.CommandId);
                throw;
            }

            return future;
        }

        public override Response Request(ICommand command, TimeSpan timeout)
        {
            var future = this.AsyncRequest(command);
            var response = future.Wait(timeout);
            this.Forget(command.CommandId);
            return response;
        }

        protected override void OnCommand(ITransport sender, ICommand command)
        {
            if (command is Response response)
            {
                FutureResponse future;
                lock (this._requests)
                {
                    if (this._requests.TryGetValue(response.CorrelationId, out future))
                    {
                        this._requests.Remove(response.CorrelationId);
                    }
                }

                if (future != null)
                {
                    future.Set(response);
                    return;
                }

                if (response is ExceptionResponse error)
                {
                    base.OnCommand(sender, new ConnectionError { Message = error.Message });
                    return;
                }
            }

            base.OnCommand(sender, command);
        }

        protected override void OnException(ITransport sender, Exception exception)
        {
            List<KeyValuePair<int, FutureResponse>> waiting;
            lock (this._requests)
            {
                waiting = this._requests.ToList();
                this._requests.Clear();
            }

            foreach (var request in waiting)
            {
                request.Value.Set(new ExceptionResponse { CorrelationId = request.Key, Message = exception.Message });
            }

            base.OnException(sender, exception);
        }

        private void Forget(int commandId)
        {
            lock (this._requests)
            {
                this._requests.Remove(commandId);
            }
        }
    }

    /// <summary>
    /// STOMP heart-beats. On CONNECTED it works out the intervals from both heart-beat headers, then
    /// sends a heart-beat when nothing was written for the write interval (see
    /// StompWireFormat.ExactWriteCheckTime) and reports the transport as failed when nothing was read
    /// for twice the read interval. Incoming heart-beats stop here.
    /// </summary>
    public class InactivityMonitor : TransportFilter
    {
        private readonly StompWireFormat _wireFormat;
        private readonly object _timerLock = new object();
        private Timer _writeTimer;
        private Timer _readTimer;
        private int _writeInterval;
        private int _readInterval;
        private long _lastWriteTicks = DateTime.UtcNow.Ticks;
        private long _lastReadTicks = DateTime.UtcNow.Ticks;
        private int _wroteSinceCheck;
        private int _failed;

        public InactivityMonitor(ITransport next, StompWireFormat wireFormat) : base(next)
        {
            this._wireFormat = wireFormat;
            this._wireFormat.HeartBeatsMonitored = true;
        }

        public override void Oneway(ICommand command)
        {
            base.Oneway(command);
            this.Wrote();
        }

        public override void Stop()
        {
            this.StopMonitoring();
            base.Stop();
        }

        protected override void Disposed()
        {
            this.StopMonitoring();
            base.Disposed();
        }

        protected override void OnCommand(ITransport sender, ICommand command)
        {
            Interlocked.Exchange(ref this._lastReadTicks, DateTime.UtcNow.Ticks);

            if (command is KeepAliveInfo)
            {
                return;
            }

            if (command is ConnectedResponse connected)
            {
                this.StartMonitoring(connected);
            }

            base.OnCommand(sender, command);
        }

        protected override void OnException(ITransport sender, Exception exception)
        {
            this.StopMonitoring();
            if (Interlocked.Exchange(ref this._failed, 1) == 0)
            {
                base.OnException(sender, exception);
            }
        }

        private void Wrote()
        {
            Interlocked.Exchange(ref this._lastWriteTicks, DateTime.UtcNow.Ticks);
            Interlocked.Exchange(ref this._wroteSinceCheck, 1);
        }

        private void StartMonitoring(ConnectedResponse connected)
        {
            // heart-beat "cx,cy" sent, "sx,sy" received: we write every max(cx, sy) and expect to
            // read every max(cy, sx); 0 on either side switches that direction off.
            var offered = this._wireFormat.MaxInactivityDuration;
            int serverWrites = 0, serverReads = 0;
            if (connected.Headers.TryGetValue("heart-beat", out var heartBeat))
            {
                var parts = heartBeat.Split(',');
                if (parts.Length == 2)
                {
                    int.TryParse(parts[0].Trim(), out serverWrites);
                    int.TryParse(parts[1].Trim(), out serverReads);
                }
            }

            lock (this._timerLock)
            {
                this._writeInterval = offered > 0 && serverReads > 0 ? Math.Max(offered, serverReads) : 0;
                this._readInterval = offered > 0 && serverWrites > 0 ? Math.Max(offered, serverWrites) : 0;
                Interlocked.Exchange(ref this._lastReadTicks, DateTime.UtcNow.Ticks);

                if (this._writeInterval > 0)
                {
                    var firstCheck = this._wireFormat.ExactWriteCheckTime ? this._writeInterval : this._writeInterval / 2;
                    this._writeTimer = new Timer(this.WriteCheck, null, Math.Max(1, firstCheck), System.Threading.Timeout.Infinite);
                }

                if (this._readInterval > 0)
                {
                    this._readTimer = new Timer(this.ReadCheck, null, this._readInterval, this._readInterval);
                }
            }

            Tracer.Debug($"Heart-beats: write every {this._writeInterval} ms, read every {this._readInterval} ms.");
        }

        private void StopMonitoring()
        {
            lock (this._timerLock)
            {
                this._writeTimer?.Dispose();
                this._writeTimer = null;
                this._readTimer?.Dispose();
                this._readTimer = null;
            }
        }

        private void WriteCheck(object state)
        {
            int nextDue;
            var send = false;

            if (this._wireFormat.ExactWriteCheckTime)
            {
                var idle = (int)TimeSpan.FromTicks(DateTime.UtcNow.Ticks - Interlocked.Read(ref this._lastWriteTicks)).TotalMilliseconds;
                send = idle >= this._writeInterval;
                nextDue = send ? this._writeInterval : this._writeInterval - idle;
            }
            else
            {
                // Checked every half interval, so no gap between writes reaches the interval.
                send = Interlocked.Exchange(ref this._wroteSinceCheck, 0) == 0;
                nextDue = this._writeInterval / 2;
            }

            if (send)
            {
                try
                {
                    this.Next.Oneway(new KeepAliveInfo());
                    this.Wrote();
                }
                catch (Exception exc)
                {
                    this.OnException(this, exc);
                    return;
                }
            }

            lock (this._timerLock)
            {
                this._writeTimer?.Change(Math.Max(1, nextDue), System.Threading.Timeout.Infinite);
            }
        }

        private void ReadCheck(object state)
        {
            var idle = TimeSpan.FromTicks(DateTime.UtcNow.Ticks - Interlocked.Read(ref this._lastReadTicks));
            if (idle.TotalMilliseconds > 2.0 * this._readInterval)
            {
                this.OnException(this, new IOException($"Channel was inactive for too long ({idle.TotalSeconds:0} s without data from {this.RemoteAddress})."));
            }
        }
    }
}
