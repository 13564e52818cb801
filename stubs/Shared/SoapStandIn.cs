// Shared by the stand-ins for the DMS vendors' SOAP web services (stubs/FcsdEServer, stubs/DealerTrackServer; both
// csproj compile this file, each naming its service StandInService with a <Using Alias>): the console start
// (mono <stand-in>.exe [port]; without a port, the Port appSetting of its .exe.config; stops on Ctrl+C or SIGTERM)
// and the HttpListener on http://127.0.0.1:<port>/ (any path) that hands each POSTed call to the service's Process
// and sends back its reply, or a SOAP fault with HTTP 500 (Client for an InvalidDataException, else Server).
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace StandIns
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string portText = args.Length > 0 ? args[0] : ConfigurationManager.AppSettings["Port"];
            int port;
            if (!int.TryParse(portText, out port) || port <= 0 || port > 65535)
            {
                Console.Error.WriteLine("usage: " + AppDomain.CurrentDomain.FriendlyName + " [port]   (or set the Port appSetting)");
                return 2;
            }

            var stopped = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stopped.Set();
            };
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => stopped.Set();

            using (var service = new StandInService(port))
            {
                service.Log = Console.Out;
                service.Start();
                Console.WriteLine(service.Started);
                stopped.WaitOne();
            }
            return 0;
        }
    }

    public abstract class SoapStandIn : IDisposable
    {
        protected static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";

        private readonly HttpListener listener = new HttpListener();
        private readonly string soapPrefix;

        protected SoapStandIn(int port, string soapPrefix)
        {
            Port = port;
            this.soapPrefix = soapPrefix;
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        protected int Port { get; }

        /// <summary>Where each call and its answer are written (the console when run as a program; none by default).</summary>
        public TextWriter Log { get; set; }

        /// <summary>The address to point the product at.</summary>
        public abstract string Url { get; }

        /// <summary>What the program prints once it listens.</summary>
        internal abstract string Started { get; }

        /// <summary>Answers one SOAP call; the reply envelope as text.</summary>
        protected abstract string Process(string soapAction, string body);

        public void Start()
        {
            listener.Start();
            Accept();
        }

        public void Stop()
        {
            if (listener.IsListening)
            {
                listener.Stop();
            }
            listener.Close();
        }

        public void Dispose()
        {
            Stop();
        }

        private void Accept()
        {
            try
            {
                listener.BeginGetContext(OnContext, null);
            }
            catch (Exception ex) when (ex is ObjectDisposedException || ex is HttpListenerException || ex is InvalidOperationException)
            {
                // stopped
            }
        }

        private void OnContext(IAsyncResult ar)
        {
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(ar);
            }
            catch (Exception ex) when (ex is ObjectDisposedException || ex is HttpListenerException || ex is InvalidOperationException)
            {
                return;
            }
            Accept();
            Handle(context);
        }

        private void Handle(HttpListenerContext context)
        {
            int status = 200;
            string reply;
            try
            {
                if (context.Request.HttpMethod != "POST")
                {
                    throw new InvalidDataException("Only POST is served.");
                }
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, context.Request.ContentEncoding ?? Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
                reply = Process(context.Request.Headers["SOAPAction"], body);
            }
            catch (Exception ex)
            {
                status = 500;
                reply = Envelope(new XElement(Soap + "Fault",
                    new XElement("faultcode", soapPrefix + (ex is InvalidDataException ? ":Client" : ":Server")),
                    new XElement("faultstring", ex.Message)));
            }

            try
            {
                byte[] bytes = new UTF8Encoding(false).GetBytes(reply);
                context.Response.StatusCode = status;
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.OutputStream.Close();
            }
            catch (Exception ex)
            {
                Log?.WriteLine(GetType().Name + ": reply not sent: " + ex.Message);
            }
        }

        protected string Envelope(XElement bodyContent)
        {
            var envelope = new XElement(Soap + "Envelope",
                new XAttribute(XNamespace.Xmlns + soapPrefix, Soap.NamespaceName),
                new XElement(Soap + "Body", bodyContent));
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + envelope.ToString(SaveOptions.DisableFormatting);
        }
    }
}
