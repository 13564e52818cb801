/*
 * Presents a ClientWebSocket as a blocking, non-seekable Stream so a stream-based STOMP transport
 * can read and write over a web socket. Read and Write wait synchronously on the socket's async
 * receive and send calls. Both calls share one cancellation token source, which Stop or Close
 * cancels. A close message from the peer reaches the reader as an IOException rather than as a
 * zero-length read.
 */
using System;
using System.IO;
using System.Net.WebSockets;
using System.Threading;

namespace Belrera.DMSIntegration.DMSiStompMessaging.Stomp
{
    // This class must be extended from System.IO.Stream class due to it'll be used in Stomp.Net/StompConnection class, set _transport.
    public class WSStream : System.IO.Stream
    {
        private readonly ClientWebSocket _webSocket;
        private readonly CancellationTokenSource _cancellationTokenSource;

        public WSStream(ClientWebSocket webSocket)
        {
            this._webSocket = webSocket;
            this._cancellationTokenSource = new CancellationTokenSource();
        }

        public override bool CanRead => true;

        public override bool CanSeek => false;

        public override bool CanWrite => true;

        public override long Length => throw new NotSupportedException();

        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        public override void Flush()
        {
            // no action, since stomp writes straight through
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            // Blocks until one receive completes. The count returned can be smaller than
            // requested, because a receive returns whatever part of a message has arrived.
            var result = this._webSocket.ReceiveAsync(new ArraySegment<byte>(buffer, offset, count), this._cancellationTokenSource.Token).ConfigureAwait(false).GetAwaiter().GetResult();

            if (result.MessageType == System.Net.WebSockets.WebSocketMessageType.Close)
            {
                throw new System.IO.IOException("Web scoket disconnected");
            }

            return result.Count;
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            // Each Write call goes out as one complete text message with endOfMessage set to true,
            // so data written in several chunks becomes several web socket messages.
            this._webSocket.SendAsync(new ArraySegment<byte>(buffer, offset, count), System.Net.WebSockets.WebSocketMessageType.Text, true, this._cancellationTokenSource.Token)
                .ConfigureAwait(false).GetAwaiter()
                .GetResult();
        }

        public void Stop()
        {
            // The check means repeated calls, such as Stop followed by Close, cancel only once.
            if (this._cancellationTokenSource.IsCancellationRequested == false)
                this._cancellationTokenSource.Cancel();
        }

        public override void Close()
        {
            // Cancels outstanding socket calls before the base Stream close runs; the web socket
            // itself is not closed or disposed here.
            Stop();

            base.Close();
        }
    }
}
