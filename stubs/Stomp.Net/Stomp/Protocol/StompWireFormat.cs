// Stand-in for the third-party Stomp.Net library (not served by NuGet), written for this project from its
// callers in Belrera.DMSIntegration/DMSiStompMessaging (WSTransportFactory sets the properties, WSTransport calls
// Marshal/Unmarshal). STOMP 1.2 framing: command line, headers (escaped except on CONNECT/CONNECTED), blank
// line, body, NUL; a lone EOL is a heart-beat.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Stomp.Net.Stomp.Commands;
using Stomp.Net.Stomp.Transport;

namespace Stomp.Net.Stomp.Transport
{
    public interface IWireFormat
    {
        void Marshal(object o, BinaryWriter writer);

        ICommand Unmarshal(BinaryReader reader);
    }
}

namespace Stomp.Net.Stomp.Protocol
{
    public class StompWireFormat : IWireFormat
    {
        private static readonly Encoding Utf8 = new UTF8Encoding(false);

        // Read side; only the transport's read thread calls Unmarshal.
        private readonly byte[] _readBuffer = new byte[8192];
        private int _readPosition;
        private int _readLength;

        private volatile int _connectCommandId = -1;
        private volatile bool _awaitingConnected;
        // STOMP 1.0 has no header escaping; CONNECTED tells the version agreed.
        private volatile bool _escapeHeaders = true;

        public bool SkipDestinationNameFormatting { get; set; }

        public bool SetHostHeader { get; set; } = true;

        public string HostHeaderOverride { get; set; }

        /// <summary>
        /// True: a heart-beat goes out exactly one write interval after the last frame written.
        /// False: writes are checked every half write interval, and a heart-beat goes out when
        /// nothing was written since the previous check.
        /// </summary>
        public bool ExactWriteCheckTime { get; set; }

        /// <summary>
        /// Milliseconds; offered in both directions of the CONNECT heart-beat header when an
        /// InactivityMonitor watches the transport.
        /// </summary>
        public int MaxInactivityDuration { get; set; } = 30000;

        /// <summary>
        /// The transport this format writes to; its RemoteAddress gives the host header.
        /// </summary>
        public ITransport Transport { get; set; }

        /// <summary>
        /// Set by the InactivityMonitor: only then are heart-beats offered on CONNECT.
        /// </summary>
        internal bool HeartBeatsMonitored { get; set; }

        #region Marshal

        public void Marshal(object o, BinaryWriter writer)
        {
            if (o is KeepAliveInfo)
            {
                writer.Write(new[] { (byte)'\n' });
                writer.Flush();
                return;
            }

            var headers = new List<KeyValuePair<string, string>>();
            string command;
            byte[] body = null;
            var escape = this._escapeHeaders;

            void Add(string name, string value)
            {
                if (value != null)
                {
                    headers.Add(new KeyValuePair<string, string>(name, value));
                }
            }

            switch (o)
            {
                case ConnectionInfo info:
                    command = "CONNECT";
                    escape = false;
                    Add("accept-version", "1.0,1.1,1.2");
                    if (this.SetHostHeader)
                    {
                        Add("host", this.HostHeaderOverride ?? this.Transport?.RemoteAddress?.Host);
                    }
                    var heartBeat = this.HeartBeatsMonitored ? this.MaxInactivityDuration : 0;
                    Add("heart-beat", heartBeat + "," + heartBeat);
                    foreach (var header in info.Headers)
                    {
                        Add(header.Key, header.Value);
                    }
                    this._connectCommandId = info.CommandId;
                    this._awaitingConnected = true;
                    break;

                case ConsumerInfo consumer:
                    command = "SUBSCRIBE";
                    Add("id", consumer.SubscriptionId);
                    Add("destination", this.DestinationName(consumer.Destination));
                    // This stub always sends ack:auto and ignores ConsumerInfo.AckMode, unlike
                    // Stomp.Net, which sends client or client-individual for the client and
                    // individual acknowledgement modes.
                    Add("ack", "auto");
                    break;

                case RemoveInfo remove:
                    command = "UNSUBSCRIBE";
                    Add("id", remove.SubscriptionId);
                    break;

                case BytesMessage message:
                    command = "SEND";
                    body = message.Content ?? new byte[0];
                    Add("destination", this.DestinationName(message.Destination));
                    Add("content-length", body.Length.ToString(CultureInfo.InvariantCulture));
                    if (message.DeliveryMode == MessageDeliveryMode.Persistent)
                    {
                        Add("persistent", "true");
                    }
                    foreach (var header in message.Headers)
                    {
                        Add(header.Key, header.Value);
                    }
                    break;

                case ShutdownInfo _:
                    command = "DISCONNECT";
                    break;

                default:
                    throw new ArgumentException("Cannot write " + o + " as a STOMP frame.", nameof(o));
            }

            if (o is ICommand request && request.ResponseRequired && !(o is ConnectionInfo))
            {
                Add("receipt", request.CommandId.ToString(CultureInfo.InvariantCulture));
            }

            var frame = new StringBuilder();
            frame.Append(command).Append('\n');
            foreach (var header in headers)
            {
                frame.Append(escape ? Escape(header.Key) : header.Key)
                     .Append(':')
                     .Append(escape ? Escape(header.Value) : header.Value)
                     .Append('\n');
            }
            frame.Append('\n');

            using (var buffer = new MemoryStream())
            {
                var head = Utf8.GetBytes(frame.ToString());
                buffer.Write(head, 0, head.Length);
                if (body != null)
                {
                    buffer.Write(body, 0, body.Length);
                }
                buffer.WriteByte(0);

                // One Write per frame: WSStream sends each Write as one web-socket message.
                writer.Write(buffer.ToArray());
                writer.Flush();
            }
        }

        private string DestinationName(IDestination destination)
        {
            var name = destination?.ToString();
            if (name == null || this.SkipDestinationNameFormatting)
            {
                return name;
            }

            return (destination is ITopic ? "/topic/" : "/queue/") + name;
        }

        private static string Escape(string value)
        {
            return value.Replace("\\", "\\\\").Replace("\r", "\\r").Replace("\n", "\\n").Replace(":", "\\c");
        }

        #endregion

        #region Unmarshal

        /// <summary>
        /// Reads one frame, or one heart-beat (returned as KeepAliveInfo). Returns null for a frame
        /// this client does not handle.
        /// </summary>
        public ICommand Unmarshal(BinaryReader reader)
        {
            var first = this.ReadByte(reader);
            if (first == '\n')
            {
                return new KeepAliveInfo();
            }

            if (first == '\r')
            {
                if (this.ReadByte(reader) == '\n')
                {
                    return new KeepAliveInfo();
                }

                throw new IOException("Malformed STOMP frame: CR without LF.");
            }

            var command = this.ReadLine(reader, (byte)first);
            var isConnected = command == "CONNECTED";
            var headers = new Dictionary<string, string>();

            for (var line = this.ReadLine(reader, null); line.Length > 0; line = this.ReadLine(reader, null))
            {
                var colon = line.IndexOf(':');
                if (colon < 0)
                {
                    throw new IOException("Malformed STOMP header line: " + line);
                }

                var name = line.Substring(0, colon);
                var value = line.Substring(colon + 1);
                if (this._escapeHeaders && !isConnected)
                {
                    name = Unescape(name);
                    value = Unescape(value);
                }

                // STOMP 1.2: when a header repeats, the first one counts.
                if (!headers.ContainsKey(name))
                {
                    headers.Add(name, value);
                }
            }

            var body = this.ReadBody(reader, headers);

            switch (command)
            {
                case "CONNECTED":
                    this._awaitingConnected = false;
                    this._escapeHeaders = headers.TryGetValue("version", out var version) && version != "1.0";
                    return Fill(new ConnectedResponse { CorrelationId = this._connectCommandId }, headers);

                case "MESSAGE":
                    var message = new BytesMessage { Content = body };
                    foreach (var header in headers)
                    {
                        message.Headers[header.Key] = header.Value;
                    }
                    message.StompMessageId = headers.TryGetValue("message-id", out var messageId) ? messageId : null;
                    message.SubscriptionId = headers.TryGetValue("subscription", out var subscription) ? subscription : null;
                    return message;

                case "RECEIPT":
                    return Fill(new Response { CorrelationId = ReceiptId(headers) }, headers);

                case "ERROR":
                    var text = headers.TryGetValue("message", out var errorMessage) ? errorMessage : "STOMP error";
                    if (body.Length > 0)
                    {
                        text += "\r\n" + Utf8.GetString(body);
                    }

                    var receiptId = ReceiptId(headers);
                    if (receiptId < 0 && this._awaitingConnected)
                    {
                        // An ERROR before CONNECTED answers the CONNECT.
                        receiptId = this._connectCommandId;
                    }

                    if (receiptId >= 0)
                    {
                        return Fill(new ExceptionResponse { CorrelationId = receiptId, Message = text }, headers);
                    }

                    return new ConnectionError { Message = text };

                default:
                    Tracer.Warn("Ignoring unknown STOMP frame " + command);
                    return null;
            }
        }

        private static Response Fill(Response response, Dictionary<string, string> headers)
        {
            foreach (var header in headers)
            {
                response.Headers[header.Key] = header.Value;
            }

            return response;
        }

        private static int ReceiptId(Dictionary<string, string> headers)
        {
            return headers.TryGetValue("receipt-id", out var value) && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var id) ? id : -1;
        }

        private byte[] ReadBody(BinaryReader reader, Dictionary<string, string> headers)
        {
            var body = new MemoryStream();

            if (headers.TryGetValue("content-length", out var lengthText) && int.TryParse(lengthText, NumberStyles.Integer, CultureInfo.InvariantCulture, out var length))
            {
                for (var i = 0; i < length; i++)
                {
                    body.WriteByte((byte)this.ReadByte(reader));
                }

                if (this.ReadByte(reader) != 0)
                {
                    throw new IOException("STOMP frame body is not followed by NUL.");
                }
            }
            else
            {
                for (var b = this.ReadByte(reader); b != 0; b = this.ReadByte(reader))
                {
                    body.WriteByte((byte)b);
                }
            }

            return body.ToArray();
        }

        /// <summary>
        /// Reads up to the next LF and drops a CR before it.
        /// </summary>
        private string ReadLine(BinaryReader reader, byte? first)
        {
            var line = new MemoryStream();
            if (first.HasValue)
            {
                line.WriteByte(first.Value);
            }

            for (var b = this.ReadByte(reader); b != '\n'; b = this.ReadByte(reader))
            {
                line.WriteByte((byte)b);
            }

            var bytes = line.ToArray();
            var count = bytes.Length > 0 && bytes[bytes.Length - 1] == '\r' ? bytes.Length - 1 : bytes.Length;
            return Utf8.GetString(bytes, 0, count);
        }

        private int ReadByte(BinaryReader reader)
        {
            if (this._readPosition == this._readLength)
            {
                this._readPosition = 0;
                this._readLength = reader.Read(this._readBuffer, 0, this._readBuffer.Length);
                if (this._readLength <= 0)
                {
                    this._readLength = 0;
                    throw new EndOfStreamException("The STOMP connection was closed by the broker.");
                }
            }

            return this._readBuffer[this._readPosition++];
        }

        private static string Unescape(string value)
        {
            if (value.IndexOf('\\') < 0)
            {
                return value;
            }

            var text = new StringBuilder(value.Length);
            for (var i = 0; i < value.Length; i++)
            {
                var c = value[i];
                if (c == '\\' && i + 1 < value.Length)
                {
                    switch (value[i + 1])
                    {
                        case 'r': text.Append('\r'); i++; continue;
                        case 'n': text.Append('\n'); i++; continue;
                        case 'c': text.Append(':'); i++; continue;
                        case '\\': text.Append('\\'); i++; continue;
                    }
                }

                text.Append(c);
            }

            return text.ToString();
        }

        #endregion
    }
}
