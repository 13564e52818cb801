// Stand-in for the cloud server's STOMP-over-WebSocket broker (see CloudServer.cs): one WebSocket
// connection speaking STOMP 1.2.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace CloudStandIn
{
    /// <summary>
    /// CONNECT (with a valid authorization header) gets CONNECTED with the companies header and
    /// heart-beats; SUBSCRIBE and UNSUBSCRIBE keep the subscriptions; SEND is relayed as MESSAGE to the
    /// subscribers of its destination; DISCONNECT ends the session. The broker publishes
    /// {"type":"CLIENT_CONNECTED"} and {"type":"CLIENT_DISCONNECTED"} to
    /// /topic/connection-events-&lt;installation-id&gt; when a session with that CONNECT header starts and ends.
    /// </summary>
    internal class BrokerSession
    {
        private readonly CloudServer _server;
        private readonly NetworkStream _stream;
        private readonly object _writeLock = new object();
        private readonly ConcurrentDictionary<string, string> _subscriptions = new ConcurrentDictionary<string, string>();
        private Timer _heartBeatTimer;

        internal BrokerSession(CloudServer server, NetworkStream stream)
        {
            this._server = server;
            this._stream = stream;
        }

        internal string InstallationId { get; private set; }

        internal void Run()
        {
            var buffer = new List<byte>();
            while (this.ReadFrame(out var opcode, out var payload))
            {
                switch (opcode)
                {
                    case 8:
                        this.WriteFrame(8, new byte[0]);
                        return;

                    case 9:
                        this.WriteFrame(10, payload);
                        break;

                    case 0:
                    case 1:
                    case 2:
                        buffer.AddRange(payload);
                        if (!this.ProcessBuffer(buffer))
                        {
                            return;
                        }

                        break;
                }
            }
        }

        internal void Closed()
        {
            this._heartBeatTimer?.Dispose();
        }

        internal void Deliver(string subscribedDestination, string destination, IDictionary<string, string> headers, byte[] body, string messageId)
        {
            foreach (var subscription in this._subscriptions.Where(s => s.Value == subscribedDestination).ToList())
            {
                var frameHeaders = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("subscription", subscription.Key),
                    new KeyValuePair<string, string>("message-id", messageId),
                    new KeyValuePair<string, string>("destination", destination),
                };
                frameHeaders.AddRange(headers);
                frameHeaders.Add(new KeyValuePair<string, string>("content-length", body.Length.ToString()));
                this.SendFrame("MESSAGE", frameHeaders, body, true);
            }
        }

        /// <summary>
        /// Handles every complete frame in the buffer; false ends the session.
        /// </summary>
        private bool ProcessBuffer(List<byte> buffer)
        {
            while (true)
            {
                // Heart-beats.
                while (buffer.Count > 0 && (buffer[0] == '\n' || buffer[0] == '\r'))
                {
                    buffer.RemoveAt(0);
                }

                var headEnd = -1;
                var bodyStart = -1;
                for (var i = 0; i + 1 < buffer.Count; i++)
                {
                    if (buffer[i] == '\n' && buffer[i + 1] == '\n')
                    {
                        headEnd = i;
                        bodyStart = i + 2;
                        break;
                    }

                    if (buffer[i] == '\n' && i + 2 < buffer.Count && buffer[i + 1] == '\r' && buffer[i + 2] == '\n')
                    {
                        headEnd = i;
                        bodyStart = i + 3;
                        break;
                    }
                }

                if (headEnd < 0)
                {
                    return true;
                }

                var lines = Encoding.UTF8.GetString(buffer.GetRange(0, headEnd).ToArray()).Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
                var command = lines[0];
                var unescape = command != "CONNECT" && command != "STOMP";
                var headers = new Dictionary<string, string>();
                foreach (var line in lines.Skip(1))
                {
                    var colon = line.IndexOf(':');
                    if (colon > 0)
                    {
                        var name = unescape ? Unescape(line.Substring(0, colon)) : line.Substring(0, colon);
                        if (!headers.ContainsKey(name))
                        {
                            headers[name] = unescape ? Unescape(line.Substring(colon + 1)) : line.Substring(colon + 1);
                        }
                    }
                }

                int bodyEnd;
                if (headers.TryGetValue("content-length", out var lengthText) && int.TryParse(lengthText, out var length))
                {
                    if (buffer.Count < bodyStart + length + 1)
                    {
                        return true;
                    }

                    bodyEnd = bodyStart + length;
                }
                else
                {
                    bodyEnd = buffer.IndexOf(0, bodyStart);
                    if (bodyEnd < 0)
                    {
                        return true;
                    }
                }

                var body = buffer.GetRange(bodyStart, bodyEnd - bodyStart).ToArray();
                buffer.RemoveRange(0, bodyEnd + 1);

                if (!this.Handle(command, headers, body))
                {
                    return false;
                }
            }
        }

        private bool Handle(string command, Dictionary<string, string> headers, byte[] body)
        {
            headers.TryGetValue("destination", out var destination);
            this._server.Log($"STOMP {command} {destination}");

            switch (command)
            {
                case "CONNECT":
                case "STOMP":
                    return this.Connect(headers);

                case "SUBSCRIBE":
                    this._subscriptions[headers["id"]] = destination;
                    break;

                case "UNSUBSCRIBE":
                    this._subscriptions.TryRemove(headers["id"], out _);
                    break;

                case "SEND":
                    var relayed = headers.Where(h => h.Key != "destination" && h.Key != "content-length" && h.Key != "receipt").ToDictionary(h => h.Key, h => h.Value);
                    this._server.Publish(destination, relayed, body);
                    break;

                case "DISCONNECT":
                    this.SendReceipt(headers);
                    return false;
            }

            this.SendReceipt(headers);
            return true;
        }

        private bool Connect(Dictionary<string, string> headers)
        {
            headers.TryGetValue("authorization", out var token);
            var payload = this._server.ReadToken(token);
            if (payload == null)
            {
                this.SendFrame("ERROR", new[] { new KeyValuePair<string, string>("message", "Invalid authorization") }, Encoding.UTF8.GetBytes("The authorization header holds no valid token."), true);
                return false;
            }

            headers.TryGetValue("installation-id", out var installationId);
            this.InstallationId = installationId;

            // Client "cx,cy": it wants a heart-beat at least every cy ms.
            var wanted = 0;
            if (headers.TryGetValue("heart-beat", out var heartBeat) && heartBeat.Split(',').Length == 2)
            {
                int.TryParse(heartBeat.Split(',')[1].Trim(), out wanted);
            }

            this.SendFrame("CONNECTED", new[]
            {
                new KeyValuePair<string, string>("version", "1.2"),
                new KeyValuePair<string, string>("heart-beat", CloudServer.HeartBeat + "," + CloudServer.HeartBeat),
                new KeyValuePair<string, string>("server", "CloudServer-stand-in"),
                new KeyValuePair<string, string>("user-name", payload["sub"]?.ToString()),
                new KeyValuePair<string, string>("companies", this._server.CompaniesHeader()),
            }, new byte[0], false);

            if (CloudServer.HeartBeat > 0 && wanted > 0)
            {
                var interval = Math.Max(CloudServer.HeartBeat, wanted);
                this._heartBeatTimer = new Timer(_ => this.WriteFrame(1, new[] { (byte)'\n' }), null, interval, interval);
            }

            if (installationId != null)
            {
                this._server.Publish("/topic/connection-events-" + installationId, new Dictionary<string, string>(), Encoding.UTF8.GetBytes("{\"type\":\"CLIENT_CONNECTED\"}"));
            }

            return true;
        }

        private void SendReceipt(Dictionary<string, string> headers)
        {
            if (headers.TryGetValue("receipt", out var receipt))
            {
                this.SendFrame("RECEIPT", new[] { new KeyValuePair<string, string>("receipt-id", receipt) }, new byte[0], true);
            }
        }

        private void SendFrame(string command, IEnumerable<KeyValuePair<string, string>> headers, byte[] body, bool escape)
        {
            var head = new StringBuilder(command).Append('\n');
            foreach (var header in headers.Where(h => h.Value != null))
            {
                head.Append(escape ? Escape(header.Key) : header.Key).Append(':').Append(escape ? Escape(header.Value) : header.Value).Append('\n');
            }

            head.Append('\n');
            var frame = new MemoryStream();
            var headBytes = Encoding.UTF8.GetBytes(head.ToString());
            frame.Write(headBytes, 0, headBytes.Length);
            frame.Write(body, 0, body.Length);
            frame.WriteByte(0);
            this.WriteFrame(1, frame.ToArray());
        }

        private static string Escape(string value)
        {
            return value.Replace("\\", "\\\\").Replace("\r", "\\r").Replace("\n", "\\n").Replace(":", "\\c");
        }

        private static string Unescape(string value)
        {
            var result = new StringBuilder();
            for (var i = 0; i < value.Length; i++)
            {
                if (value[i] == '\\' && i + 1 < value.Length)
                {
                    i++;
                    result.Append(value[i] == 'n' ? '\n' : value[i] == 'r' ? '\r' : value[i] == 'c' ? ':' : value[i]);
                }
                else
                {
                    result.Append(value[i]);
                }
            }

            return result.ToString();
        }

        private bool ReadFrame(out int opcode, out byte[] payload)
        {
            opcode = 0;
            payload = null;
            var head = this.ReadExact(2);
            if (head == null)
            {
                return false;
            }

            opcode = head[0] & 0x0f;
            var masked = (head[1] & 0x80) != 0;
            long length = head[1] & 0x7f;
            if (length == 126 || length == 127)
            {
                var extended = this.ReadExact(length == 126 ? 2 : 8);
                if (extended == null)
                {
                    return false;
                }

                length = extended.Aggregate(0L, (value, b) => (value << 8) | b);
            }

            var mask = masked ? this.ReadExact(4) : null;
            payload = this.ReadExact((int)length);
            if (payload == null || (masked && mask == null))
            {
                return false;
            }

            for (var i = 0; masked && i < payload.Length; i++)
            {
                payload[i] ^= mask[i % 4];
            }

            return true;
        }

        private byte[] ReadExact(int count)
        {
            var data = new byte[count];
            var read = 0;
            try
            {
                while (read < count)
                {
                    var n = this._stream.Read(data, read, count - read);
                    if (n <= 0)
                    {
                        return null;
                    }

                    read += n;
                }
            }
            catch (IOException)
            {
                return null;
            }
            catch (ObjectDisposedException)
            {
                return null;
            }

            return data;
        }

        private void WriteFrame(int opcode, byte[] payload)
        {
            var frame = new MemoryStream();
            frame.WriteByte((byte)(0x80 | opcode));
            if (payload.Length < 126)
            {
                frame.WriteByte((byte)payload.Length);
            }
            else if (payload.Length < 65536)
            {
                frame.WriteByte(126);
                frame.WriteByte((byte)(payload.Length >> 8));
                frame.WriteByte((byte)payload.Length);
            }
            else
            {
                frame.WriteByte(127);
                for (var shift = 56; shift >= 0; shift -= 8)
                {
                    frame.WriteByte((byte)((long)payload.Length >> shift));
                }
            }

            frame.Write(payload, 0, payload.Length);
            var bytes = frame.ToArray();

            lock (this._writeLock)
            {
                try
                {
                    this._stream.Write(bytes, 0, bytes.Length);
                }
                catch (Exception)
                {
                    // The connection is gone; the read loop ends the session.
                }
            }
        }
    }
}
