// Stand-in for the cloud server of DMSi: the ZENNETRA sign-in service (DMSiStompMessaging ZENNETRAAuth: login, verify)
// and the STOMP-over-WebSocket broker (DMSiStompMessaging StompClient). The real ones can't be reached here. One
// TcpListener on 127.0.0.1 serves plain HTTP for the sign-in and the WebSocket upgrade for the broker.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CloudStandIn
{
    /// <summary>
    /// Sign-in endpoints under AuthBasePath ("/v1/auth/"):
    /// POST login (form: username + password, zennetraAccessToken, or refreshToken; createRefreshToken)
    /// sets the cookie Authorization=&lt;JWT with the X-ZENNETRA-COUNTRY claim&gt; and answers
    /// {"refreshToken": …} when one was asked for; refused sign-ins get 417. GET verify answers 200 for a
    /// valid Authorization cookie, else 401. Any other GET with "Upgrade: websocket" and a valid
    /// Authorization header opens a broker session (see BrokerSession).
    /// </summary>
    public class CloudServer : IDisposable
    {
        private readonly ConcurrentDictionary<string, string> _refreshTokens = new ConcurrentDictionary<string, string>();
        private readonly ConcurrentDictionary<BrokerSession, BrokerSession> _sessions = new ConcurrentDictionary<BrokerSession, BrokerSession>();
        private readonly ConcurrentDictionary<TcpClient, TcpClient> _clients = new ConcurrentDictionary<TcpClient, TcpClient>();
        private TcpListener _listener;
        private Thread _acceptThread;
        private volatile bool _stopping;
        private int _messageId;

        /// <param name="port">0 picks a free port.</param>
        public CloudServer(int port)
        {
            this.Port = port;
        }

        /// <summary>
        /// Set before Start; after Start the port listened on.
        /// </summary>
        public int Port { get; set; }

        internal const string AuthBasePath = "/v1/auth/";

        /// <summary>
        /// Key of the HMAC-SHA256 signature of the tokens; tokens stay valid across restarts.
        /// </summary>
        private const string TokenKey = "cloud stand-in token key";

        private static readonly TimeSpan TokenLifetime = TimeSpan.FromHours(8);

        /// <summary>
        /// Value of the X-ZENNETRA-COUNTRY claim.
        /// </summary>
        public string Country { get; set; } = "AU";

        /// <summary>
        /// User name → password.
        /// </summary>
        public IDictionary<string, string> Users { get; } = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// Access code → user name.
        /// </summary>
        public IDictionary<string, string> AccessCodes { get; } = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// Topic → name of the companies in the CONNECTED frame's companies header; the first is preferred.
        /// </summary>
        public IList<KeyValuePair<string, string>> Companies { get; } = new List<KeyValuePair<string, string>>();

        /// <summary>
        /// Milliseconds between the broker's heart-beats (at least what the client asks for); 0 sends none.
        /// </summary>
        internal const int HeartBeat = 10000;

        /// <summary>
        /// One line per request and broker frame.
        /// </summary>
        public event Action<string> Logged;

        public void Start()
        {
            this._listener = new TcpListener(IPAddress.Loopback, this.Port);
            this._listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            this._listener.Start();
            this.Port = ((IPEndPoint)this._listener.LocalEndpoint).Port;
            this._acceptThread = new Thread(this.AcceptLoop) { IsBackground = true, Name = "CloudServer" };
            this._acceptThread.Start();
            this.Log($"Listening on 127.0.0.1:{this.Port}");
        }

        /// <summary>
        /// Stops listening and drops every open connection, as a server that went away.
        /// </summary>
        public void Stop()
        {
            this._stopping = true;
            this._listener?.Stop();
            foreach (var client in this._clients.Keys)
            {
                client.Close();
            }

            this._acceptThread?.Join(5000);
        }

        public void Dispose()
        {
            this.Stop();
        }

        internal void Log(string line)
        {
            this.Logged?.Invoke(line);
        }

        private void AcceptLoop()
        {
            while (!this._stopping)
            {
                TcpClient client;
                try
                {
                    client = this._listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }

                this._clients[client] = client;
                new Thread(() => this.Serve(client)) { IsBackground = true }.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            try
            {
                var stream = client.GetStream();
                HttpRequest request;
                while ((request = HttpRequest.Read(stream)) != null)
                {
                    if (string.Equals(request.Header("Upgrade"), "websocket", StringComparison.OrdinalIgnoreCase))
                    {
                        this.ServeWebSocket(client, stream, request);
                        return;
                    }

                    var response = this.Handle(request);
                    this.Log($"{request.Method} {request.Path} {(int)response.Status}");
                    response.Write(stream);
                }
            }
            catch (Exception exc)
            {
                if (!this._stopping)
                {
                    this.Log("Connection failed: " + exc.Message);
                }
            }
            finally
            {
                this._clients.TryRemove(client, out _);
                client.Close();
            }
        }

        private HttpResponse Handle(HttpRequest request)
        {
            if (request.Method == "POST" && request.Path == AuthBasePath + "login")
            {
                return this.Login(request.Form());
            }

            if (request.Method == "GET" && request.Path == AuthBasePath + "verify")
            {
                return this.ReadToken(request.Cookie("Authorization")) != null ? new HttpResponse(HttpStatusCode.OK, "{}") : new HttpResponse(HttpStatusCode.Unauthorized, "{}");
            }

            return new HttpResponse(HttpStatusCode.NotFound, "{}");
        }

        private HttpResponse Login(IDictionary<string, string> form)
        {
            string user = null;
            var refreshTokenLogin = false;
            if (form.TryGetValue("username", out var userName) && form.TryGetValue("password", out var password))
            {
                user = this.Users.TryGetValue(userName, out var expected) && expected == password ? userName : null;
            }
            else if (form.TryGetValue("zennetraAccessToken", out var accessCode))
            {
                this.AccessCodes.TryGetValue(accessCode, out user);
            }
            else if (form.TryGetValue("refreshToken", out var refreshToken))
            {
                refreshTokenLogin = true;
                this._refreshTokens.TryRemove(refreshToken, out user);
            }

            if (user == null)
            {
                // The sign-in service answers 417 to wrong credentials.
                return new HttpResponse(HttpStatusCode.ExpectationFailed, "{}");
            }

            var body = new JObject();
            if (refreshTokenLogin || (form.TryGetValue("createRefreshToken", out var create) && create == "true"))
            {
                var newRefreshToken = Guid.NewGuid().ToString("N");
                this._refreshTokens[newRefreshToken] = user;
                body["refreshToken"] = newRefreshToken;
            }

            var response = new HttpResponse(HttpStatusCode.OK, body.ToString(Formatting.None));
            response.Headers.Add("Set-Cookie: Authorization=" + this.CreateToken(user) + "; Path=/");
            return response;
        }

        /// <summary>
        /// A JWT (HS256) with sub, iat, exp and X-ZENNETRA-COUNTRY.
        /// </summary>
        private string CreateToken(string user)
        {
            var now = DateTimeOffset.UtcNow;
            var header = new JObject { ["alg"] = "HS256", ["typ"] = "JWT" };
            var payload = new JObject
            {
                ["sub"] = user,
                ["iat"] = now.ToUnixTimeSeconds(),
                ["exp"] = now.Add(TokenLifetime).ToUnixTimeSeconds(),
                ["X-ZENNETRA-COUNTRY"] = this.Country,
            };

            var signedPart = Base64Url(Encoding.UTF8.GetBytes(header.ToString(Formatting.None))) + "." + Base64Url(Encoding.UTF8.GetBytes(payload.ToString(Formatting.None)));
            return signedPart + "." + this.Sign(signedPart);
        }

        /// <summary>
        /// The payload of a token this server signed and that has not expired, else null.
        /// </summary>
        internal JObject ReadToken(string token)
        {
            if (string.IsNullOrEmpty(token))
            {
                return null;
            }

            if (token.StartsWith("Bearer "))
            {
                token = token.Substring("Bearer ".Length);
            }

            var parts = token.Split('.');
            if (parts.Length != 3 || parts[2] != this.Sign(parts[0] + "." + parts[1]))
            {
                return null;
            }

            try
            {
                var padded = parts[1].Replace('-', '+').Replace('_', '/');
                padded += new string('=', (4 - padded.Length % 4) % 4);
                var payload = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(padded)));
                return payload["exp"]?.Value<long>() > DateTimeOffset.UtcNow.ToUnixTimeSeconds() ? payload : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private string Sign(string signedPart)
        {
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(TokenKey)))
            {
                return Base64Url(hmac.ComputeHash(Encoding.UTF8.GetBytes(signedPart)));
            }
        }

        private static string Base64Url(byte[] data)
        {
            return Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        private void ServeWebSocket(TcpClient client, NetworkStream stream, HttpRequest request)
        {
            if (this.ReadToken(request.Header("Authorization")) == null)
            {
                this.Log($"WebSocket {request.Path} refused: no valid Authorization header");
                new HttpResponse(HttpStatusCode.Unauthorized, "{}").Write(stream);
                return;
            }

            var accept = Convert.ToBase64String(SHA1.Create().ComputeHash(Encoding.ASCII.GetBytes(request.Header("Sec-WebSocket-Key") + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
            var offered = (request.Header("Sec-WebSocket-Protocol") ?? string.Empty).Split(',').Select(p => p.Trim()).ToList();
            var protocol = new[] { "v12.stomp", "v11.stomp", "v10.stomp" }.FirstOrDefault(offered.Contains);

            var handshake = "HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: " + accept + "\r\n"
                + (protocol != null ? "Sec-WebSocket-Protocol: " + protocol + "\r\n" : string.Empty) + "\r\n";
            var bytes = Encoding.ASCII.GetBytes(handshake);
            stream.Write(bytes, 0, bytes.Length);
            this.Log($"WebSocket {request.Path} opened ({protocol})");

            var session = new BrokerSession(this, stream);
            this._sessions[session] = session;
            try
            {
                session.Run();
            }
            finally
            {
                this._sessions.TryRemove(session, out _);
                session.Closed();
                if (session.InstallationId != null && !this._stopping)
                {
                    this.Publish("/topic/connection-events-" + session.InstallationId, new Dictionary<string, string>(), Encoding.UTF8.GetBytes("{\"type\":\"CLIENT_DISCONNECTED\"}"));
                }
            }
        }

        internal string CompaniesHeader()
        {
            return new JArray(this.Companies.Select((company, index) => new JObject
            {
                ["companyTopic"] = company.Key,
                ["companyName"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(company.Value)),
                ["preferred"] = index == 0,
            })).ToString(Formatting.None);
        }

        /// <summary>
        /// Hands a message to every subscriber of the destination. "/user/&lt;installation id&gt;/…" goes to
        /// that installation's subscriptions of "/user/…".
        /// </summary>
        internal void Publish(string destination, IDictionary<string, string> headers, byte[] body)
        {
            string installationId = null;
            var subscribed = destination;
            if (destination.StartsWith("/user/"))
            {
                var rest = destination.Substring("/user/".Length);
                var slash = rest.IndexOf('/');
                if (slash > 0)
                {
                    installationId = rest.Substring(0, slash);
                    subscribed = "/user" + rest.Substring(slash);
                }
            }

            foreach (var session in this._sessions.Keys)
            {
                if (installationId == null || session.InstallationId == installationId)
                {
                    session.Deliver(subscribed, destination, headers, body, "m-" + Interlocked.Increment(ref this._messageId));
                }
            }
        }
    }

    internal class HttpRequest
    {
        public string Method;
        public string Path;
        public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public byte[] Body = new byte[0];

        public string Header(string name)
        {
            return this.Headers.TryGetValue(name, out var value) ? value : null;
        }

        public string Cookie(string name)
        {
            return (this.Header("Cookie") ?? string.Empty).Split(';').Select(c => c.Trim().Split(new[] { '=' }, 2))
                .Where(c => c.Length == 2 && c[0] == name).Select(c => c[1]).FirstOrDefault();
        }

        public IDictionary<string, string> Form()
        {
            var form = new Dictionary<string, string>();
            foreach (var pair in Encoding.UTF8.GetString(this.Body).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = pair.Split(new[] { '=' }, 2);
                form[Decode(parts[0])] = parts.Length > 1 ? Decode(parts[1]) : string.Empty;
            }

            return form;
        }

        private static string Decode(string value)
        {
            return Uri.UnescapeDataString(value.Replace('+', ' '));
        }

        /// <summary>
        /// Reads the request line, headers and a Content-Length body; null when the client closed.
        /// </summary>
        public static HttpRequest Read(NetworkStream stream)
        {
            var head = new List<byte>();
            while (head.Count < 4 || head[head.Count - 4] != '\r' || head[head.Count - 3] != '\n' || head[head.Count - 2] != '\r' || head[head.Count - 1] != '\n')
            {
                int b;
                try
                {
                    b = stream.ReadByte();
                }
                catch (IOException)
                {
                    return null;
                }

                if (b < 0)
                {
                    return null;
                }

                head.Add((byte)b);
            }

            var lines = Encoding.ASCII.GetString(head.ToArray()).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            var requestLine = lines[0].Split(' ');
            var request = new HttpRequest { Method = requestLine[0], Path = requestLine[1].Split('?')[0] };
            foreach (var line in lines.Skip(1))
            {
                var colon = line.IndexOf(':');
                if (colon > 0)
                {
                    var name = line.Substring(0, colon).Trim();
                    var value = line.Substring(colon + 1).Trim();
                    request.Headers[name] = request.Headers.TryGetValue(name, out var earlier) ? earlier + ", " + value : value;
                }
            }

            if (string.Equals(request.Header("Expect"), "100-continue", StringComparison.OrdinalIgnoreCase))
            {
                var proceed = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
                stream.Write(proceed, 0, proceed.Length);
            }

            if (int.TryParse(request.Header("Content-Length"), out var length) && length > 0)
            {
                request.Body = new byte[length];
                var read = 0;
                while (read < length)
                {
                    var count = stream.Read(request.Body, read, length - read);
                    if (count <= 0)
                    {
                        throw new EndOfStreamException();
                    }

                    read += count;
                }
            }

            return request;
        }
    }

    internal class HttpResponse
    {
        public HttpStatusCode Status;
        public string Body;
        public List<string> Headers = new List<string>();

        public HttpResponse(HttpStatusCode status, string body)
        {
            this.Status = status;
            this.Body = body;
        }

        public void Write(Stream stream)
        {
            var body = Encoding.UTF8.GetBytes(this.Body);
            var head = new StringBuilder();
            head.Append("HTTP/1.1 ").Append((int)this.Status).Append(' ').Append(this.Status).Append("\r\n");
            head.Append("Content-Type: application/json; charset=utf-8\r\n");
            head.Append("Content-Length: ").Append(body.Length).Append("\r\n");
            foreach (var header in this.Headers)
            {
                head.Append(header).Append("\r\n");
            }

            head.Append("\r\n");
            var bytes = Encoding.ASCII.GetBytes(head.ToString());
            stream.Write(bytes, 0, bytes.Length);
            stream.Write(body, 0, body.Length);
            stream.Flush();
        }
    }
}
