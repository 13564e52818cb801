/*
 * Hosts a REST-style WCF service on a set of http and https base addresses. For https, it prepares
 * a self-signed certificate chain in the local machine stores and binds it to each https port with
 * netsh. The constructor does all the setup: it creates the certificates if needed, deletes and
 * then re-adds the port bindings, and builds one WebServiceHost per http address plus one shared
 * host for every https address. createService opens those hosts and Stop closes them and removes
 * the bindings again, so both calls must follow construction. The nested Service answers requests;
 * WCF creates it per call, so it reaches the parent form and subject name through static fields
 * set by the constructor.
 */
using System;
using Belrera.DMSIntegration.Core;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel.Web;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Windows.Forms;
using System.Text;
using System.IO;
using Belrera.Common;
using System.Net;
using System.Diagnostics;
using System.Linq;
using System.Collections.Generic;
using Org.BouncyCastle.Asn1.X509;

namespace Belrera.DMSIntegration.DMSiHTTPMessaging {

    public class HttpWCFServer {

        /// <summary>
        /// Static so that per-call Service instances can pass it to the message handler; each new
        /// HttpWCFServer overwrites it.
        /// </summary>
        private static Form ParentForm;        
        private DmsManager dmsManager = null;
        // One host per http address: under Mono a host with endpoints on several ports listens on the first only.
        private static List<WebServiceHost> httpHosts = new List<WebServiceHost>();
        /// <summary>
        /// One host holds every https endpoint; it is created even when no https address is given,
        /// and then it is never opened.
        /// </summary>
        private static WebServiceHost httpsHost;
        private Uri[] _baseAddresses;
        /// <summary>
        /// Set by the constructor only when an https address exists; GetCertificate builds the
        /// download file name from it, and while it is null that path ends in "/.cer".
        /// </summary>
        private static string _subjectName;
        /// <summary>
        /// A single NUL character, passed to NavigatorToString as the end delimiter of each
        /// response.
        /// </summary>
        private const string endDelimiter = "\0";

        public HttpWCFServer(Form parentForm, string subjectName, string issuer, params Uri[] baseAddresses) {

            CertificateGenerator.PortIsAvailable(baseAddresses);

            _baseAddresses = baseAddresses;
            
            // Certificate work happens only when at least one address uses https, and the order
            // matters: certificates must be in the store before bindPortToCertificate looks them
            // up, and any existing binding on those ports is deleted before the new one is added.
            if (_baseAddresses.Any(e => e.AbsoluteUri.ToLower().StartsWith("https:"))) {
                setupCertificate(subjectName, issuer);
                unbindPortToCertificate(_baseAddresses);
                bindPortToCertificate(subjectName, issuer, _baseAddresses);
                _subjectName = subjectName;
            }

            ParentForm = parentForm;

            // Replaces the static list, so hosts built by an earlier instance are no longer
            // reachable through it.
            httpHosts = new List<WebServiceHost>();
            httpsHost = new WebServiceHost(typeof(Service));

            WebHttpBinding httpsBinding = new WebHttpBinding();
            httpsBinding.Security.Mode = WebHttpSecurityMode.Transport;

            foreach (var addr in _baseAddresses.ToList()) {
                if (addr.AbsoluteUri.ToLower().StartsWith("https:")) {
                    httpsHost.AddServiceEndpoint(typeof(IService), httpsBinding, addr.AbsoluteUri);
                }
                else {
                    var httpHost = new WebServiceHost(typeof(Service));
                    httpHost.AddServiceEndpoint(typeof(IService), new WebHttpBinding(), addr.AbsoluteUri);
                    httpHosts.Add(httpHost);
                }
                
                Log.Info.Write($"Added WCF Service End Point {addr.AbsoluteUri}");
            }

        }

        /// <summary>
        /// Creates a CA certificate and a server certificate signed by it, unless a certificate
        /// with this subject and issuer is already in the machine's personal store. Before
        /// generating, it removes certificates from the same issuer in the personal store and the
        /// CA itself from the root store. Example: issuer "Test CA" and subject "localhost" give CA
        /// "CN=Test CA" and server "CN=localhost". The CA certificate, not the server one, is saved
        /// as localhost.cer in the application data folder, which GetCertificate later serves.
        /// </summary>
        private void setupCertificate(string subjectName, string issuer) {
       
            try {

                string authKeyId = "CN=" + issuer;
                string subjectKeyId = "CN=" + subjectName;

                if (!CertificateGenerator.CertExists(subjectName, issuer, StoreName.My, StoreLocation.LocalMachine)) {
                    CertificateGenerator.RemoveCertificate(issuer, StoreName.My, StoreLocation.LocalMachine, X509FindType.FindByIssuerName);
                    CertificateGenerator.RemoveCertificate(issuer, StoreName.Root, StoreLocation.LocalMachine, X509FindType.FindBySubjectName);
                    
                    Org.BouncyCastle.Crypto.AsymmetricKeyParameter CaPrivateKey = null;
                    AuthorityKeyIdentifier MasterAuthKeyIdentifier = null;

                    // The CA's private key and authority key identifier come back through the ref
                    // parameters; both are needed to sign the server certificate below.
                    X509Certificate2 caCert = CertificateGenerator.GenerateCaCertificate(authKeyId, ref CaPrivateKey, ref MasterAuthKeyIdentifier);

                    if (CertificateGenerator.AddCertToStore(caCert, StoreName.Root, StoreLocation.LocalMachine)) {
                        Log.Info.Write($"Added issuer {authKeyId} certificate to store {StoreName.Root}");
                    }

                    var ssl = CertificateGenerator.GenerateCertificate(authKeyId, CaPrivateKey, subjectKeyId, MasterAuthKeyIdentifier);

                    bool success = CertificateGenerator.AddCertToStore(ssl, StoreName.My, StoreLocation.LocalMachine);
                    if (success) {
                        Log.Info.Write($"Added certificate {subjectKeyId} to store {StoreName.My}");
                    }
                    
                    var fileName = Paths.BelreraApplicationData + "/" + subjectName + ".cer";

                    // The file is written only if the server certificate reached the store.
                    if (success)
                        CertificateGenerator.SaveToFile(caCert, fileName);

                }

            }
            catch (Exception e) {
                Log.Error.Exception("DMSi error in setting up SSL certificate", e);
                // Any failure is logged and rethrown as HTTPSBindingException, which stops the
                // constructor.
                throw new HTTPSBindingException(e.Message);
            }

        }
        /// <summary>
        /// Registers the server certificate for each https host and port with the HTTP.sys
        /// configuration through "netsh http add sslcert".
        /// </summary>
        private void bindPortToCertificate(string subjectName, string issuer, params Uri[] baseAddresses) {

            try {

                X509Store store = new X509Store(StoreName.My, StoreLocation.LocalMachine);

                store.Open(OpenFlags.ReadOnly);

                X509Certificate2Collection collection = store.Certificates;

                // Filters by issuer and then by subject with validOnly set to true; if nothing
                // matches, indexing [0] throws and the catch turns that into an
                // HTTPSBindingException.
                X509Certificate2 certificate = collection.Find(X509FindType.FindByIssuerName, issuer, true)
                                                         .Find(X509FindType.FindBySubjectName, subjectName, true)[0];
                store.Close();

                string appId = Assembly.GetExecutingAssembly().GetType().GUID.ToString();

                var exePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "netsh.exe");

                var netsh = new Process();

                netsh.StartInfo.FileName = exePath;
                netsh.StartInfo.RedirectStandardOutput = true;
                netsh.StartInfo.RedirectStandardError = true;
                netsh.StartInfo.UseShellExecute = false;
                netsh.StartInfo.CreateNoWindow = true;

                foreach (var addr in baseAddresses.ToList().Where(e => e.AbsoluteUri.ToLower().StartsWith("https"))) {

                    netsh.StartInfo.Arguments = $"http add sslcert ipport={addr.Host}:{addr.Port} certhash={certificate.Thumbprint} appid={{{appId}}}";

                    // The same Process object is restarted for each address and waited on, so the
                    // commands run one at a time.
                    netsh.Start();
                    netsh.WaitForExit();
                }

                // Checks the exit code of the most recent netsh run, after the loop has finished.
                if (netsh.ExitCode != 0) { // 0 is ok (without errors)
                    throw new HTTPSBindingException($"Binding Certificate to port command: {(netsh.StartInfo.FileName + " " + netsh.StartInfo.Arguments)}");
                }

            }
            catch (Exception e) {
                // Errors from the certificate lookup, the process start or a nonzero exit are all
                // wrapped in HTTPSBindingException with the original message.
                throw new HTTPSBindingException(e.Message);
            }
        }

        /// <summary>
        /// Deletes the netsh SSL binding of every https host and port; failures are only logged, so
        /// the constructor continues to the add step and Stop still finishes.
        /// </summary>
        private void unbindPortToCertificate(params Uri[] baseAddresses) {

            try {
          
                var exePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "netsh.exe");
                
                var netsh = new Process();

                netsh.StartInfo.FileName = exePath;
                netsh.StartInfo.RedirectStandardOutput = true;
                netsh.StartInfo.RedirectStandardError = true;
                netsh.StartInfo.UseShellExecute = false;
                netsh.StartInfo.CreateNoWindow = true;
                netsh.StartInfo.UseShellExecute = false;

                foreach (var addr in baseAddresses.ToList().Where(e => e.AbsoluteUri.ToLower().StartsWith("https"))) {

                    netsh.StartInfo.Arguments = $"http delete sslcert ipport={addr.Host}:{addr.Port}";

                    netsh.Start();
                    netsh.WaitForExit();
                }
                
                if (netsh.ExitCode != 0) { // 0 is ok (without errors)
                    Log.Error.Write($"UnBinding Certificate to port command: {(netsh.StartInfo.FileName + " " + netsh.StartInfo.Arguments)}");
                }

            }
            catch (Exception e) {
                Log.Error.Exception(e);
            }

        }


        /// <summary>
        /// Opens the service hosts based on webHttpBinding
        /// </summary>
        public void createService() {

            try {

                Log.Info.Write($"DMSi starting WCF Service");

                // Hosts are opened only for schemes present in the address list, and the https
                // host is opened before any http host.
                if (_baseAddresses.Any(e => e.AbsoluteUri.ToLower().StartsWith("https:"))) {
                    httpsHost.Open();
                }

                if (_baseAddresses.Any(e => e.AbsoluteUri.ToLower().StartsWith("http:"))) {
                    httpHosts.ForEach(h => h.Open());
                }

            }
            catch (Exception e) {
                // On any failure all hosts are aborted and the exception is not rethrown, so the
                // caller gets no signal beyond the log.
                Log.Error.Exception(e);
                httpsHost.Abort();
                httpHosts.ForEach(h => h.Abort());

            }
        }

        /// <summary>
        /// Closes every host, then deletes the port bindings when https was configured, undoing the
        /// constructor's netsh step.
        /// </summary>
        public void Stop() {

            Log.Info.Write($"DMSi Stopping WCF Service ");
            httpsHost.Close();
            httpHosts.ForEach(h => h.Close());
            
            if (_baseAddresses.Any(e => e.AbsoluteUri.ToLower().StartsWith("https:"))) {
                unbindPortToCertificate(_baseAddresses);
            }

        }

        /// <summary>
        /// Routes are relative to each base address; GetCertificate has no template, so WCF serves
        /// it at its method name.
        /// </summary>
        [ServiceContract]
        public interface IService {

            [OperationContract]
            [WebGet(UriTemplate = "TestDMSi")]
            Stream TestDMSi();

            /// <summary>
            /// The OPTIONS handlers answer browser preflight requests with CORS headers and no
            /// body.
            /// </summary>
            [OperationContract]
            [WebInvoke(Method = "OPTIONS", UriTemplate = "TestDMSi")]
            void TestDMSiOptions();

            [OperationContract]
            [WebInvoke(Method = "POST", UriTemplate = "DmsiMsgProcessorPost")]
            string DmsiMsgProcessorPost(Stream data);

            [OperationContract]
            [WebInvoke(Method = "OPTIONS", UriTemplate = "DmsiMsgProcessorPost")]
            void DmsiMsgProcessorOptions();

            [OperationContract]
            [WebGet]
            Stream GetCertificate();


        }

        /// <summary>
        /// PerCall creates a fresh instance for every request and Multiple allows concurrent calls,
        /// so the class keeps no instance state and reads the static fields of the outer class
        /// instead.
        /// </summary>
        [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall, ConcurrencyMode = ConcurrencyMode.Multiple)]
        public class Service : IService {
            
            public Stream GetCertificate() {
                
                try {
                    var fileName = Paths.BelreraApplicationData + "/" + _subjectName + ".cer";

                    if (WebOperationContext.Current == null) {
                        throw new Exception("WebOperationContext not set");
                    }

                    string file = Path.GetFileName(fileName);

                    WebOperationContext.Current.OutgoingResponse.ContentType = "application/octet-stream";
                    WebOperationContext.Current.OutgoingResponse.Headers.Add("content-disposition", "inline; filename=" + file);
                    // The caller receives the open file stream, and WCF sends its contents as the
                    // response body.
                    return File.OpenRead(fileName);
                }
                catch (Exception e) {
                    Log.Error.Exception("DMSi error in retrieving Certificate File ", e);
                    WebOperationContext.Current.OutgoingResponse.Headers.Clear();
                    WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.InternalServerError;
                    WebOperationContext.Current.OutgoingResponse.ContentType = "text/html;charset=utf-8";

                    // On failure the body is empty and the status is 500.
                    return null;
                }
            }

            public Stream TestDMSi() {

                WebOperationContext.Current.OutgoingResponse.Headers.Clear();
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.OK;
                WebOperationContext.Current.OutgoingResponse.ContentType = "text/html;charset=utf-8";
                WebOperationContext.Current.OutgoingResponse.Headers.Add("Access-Control-Allow-Headers", "*");
                WebOperationContext.Current.OutgoingResponse.Headers.Add("Access-Control-Allow-Origin", "*");
                // The page closes its browser window after 6000 ms.
                var html = "<html>" +
                                "<head></head>" +
                                "<body>" +
                                "<div>DMSi is configured correctly. This window will be closed automatically.</div>" +
                                "<script>setTimeout (function(){ window.close(); }, 6000);</script>" +
                                "</body>" +
                            "</html>" +
                            "<script>setTimeout (function(){ window.close(); }, 6000);</script>";

                return new MemoryStream(Encoding.UTF8.GetBytes(html));
            }
            public void TestDMSiOptions() {

                WebOperationContext.Current.OutgoingResponse.Headers.Clear();
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.OK;
                WebOperationContext.Current.OutgoingResponse.ContentType = "text/plain; charset=utf-8";
                WebOperationContext.Current.OutgoingResponse.Headers.Add("Access-Control-Allow-Headers", "*");
                WebOperationContext.Current.OutgoingResponse.Headers.Add("Access-Control-Allow-Origin", "*");

            }
            public void DmsiMsgProcessorOptions() {
            
                WebOperationContext.Current.OutgoingResponse.Headers.Clear();
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.OK;
                WebOperationContext.Current.OutgoingResponse.ContentType = "text/plain; charset=utf-8";
                // Unlike TestDMSi, only the two named request headers are allowed here.
                WebOperationContext.Current.OutgoingResponse.Headers.Add("Access-Control-Allow-Headers", "X-ZENNETRA-SS, X-ZENNETRA-SID"); 
                WebOperationContext.Current.OutgoingResponse.Headers.Add("Access-Control-Allow-Origin", "*");
                
            }

            /// <summary>
            /// Reads the UTF-8 body, passes it to a DMSiHTTPClientHandler and returns the handler's
            /// result as plain text.
            /// </summary>
            public string DmsiMsgProcessorPost(Stream inputData) {

                try {  
                    
                    string text;
                    
                    using (var sr = new StreamReader(inputData, Encoding.UTF8)) {
                        text = sr.ReadToEnd();
                    }

                    var wcfInstance = OperationContext.Current;

                    if (text != null) {  
                        string responseData = XPathNavigatorHelper.NavigatorToString(new DMSiHTTPClientHandler(wcfInstance.EndpointDispatcher.EndpointAddress.Uri.Port, ParentForm).ProcessMessage(text), endDelimiter);
                        
                        WebOperationContext.Current.OutgoingResponse.Headers.Clear();
                       
                        // Example: a non-empty body that yields an empty result gets a 400
                        // response, while an empty body with an empty result gets 200.
                        if (string.IsNullOrEmpty (responseData) && text!="") {
                            WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.BadRequest;
                        }
                        else {
                            WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.OK;
                        }

                        WebOperationContext.Current.OutgoingResponse.ContentType = "text/plain; charset=utf-8";
                        WebOperationContext.Current.OutgoingResponse.Headers.Add("Access-Control-Allow-Headers", "X-ZENNETRA-SS, X-ZENNETRA-SID");
                        WebOperationContext.Current.OutgoingResponse.Headers.Add("Access-Control-Allow-Origin", "*");

                        
                        return responseData;
                    }
                }
                catch (Exception e) {
                    Log.Error.Exception("DMSi error in processing WCF HTTP request ", e);
                }

                // Reached after an exception, which has already been logged; the caller gets an
                // empty string.
                return "";
                
            }
           
        }
        
    }
}
