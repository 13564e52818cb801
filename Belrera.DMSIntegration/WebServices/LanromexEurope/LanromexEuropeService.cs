/*
 * Talks to a DMS web service through SOAP-style XML over HTTP POST. It connects, disconnects, logs
 * on and off, looks up customers, session data and parts, and transfers orders. Each public
 * operation checks the shared WebServiceState, fills a resource template with parameters and hands
 * it to Post. Post sends it with a 45-second limit and passes the parsed reply to a callback.
 * Callbacks built by GetPostCallback parse the embedded reply document and branch on its
 * ErrorCode. On SUCCESS, mapper methods fill the caller's DataTable plus linked vehicle, warehouse
 * and flat info tables. LogOn runs Connect first whenever the state still allows connecting.
 */
using Belrera.DMSIntegration.BOM;
using Belrera.DMSIntegration.Core;
using Belrera.DMSIntegration.Data;
using Belrera.Common;
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using System.Threading;
using System.Linq;
using Belrera.DMSIntegration.MMP;
using Wmhelp.XPath2;

namespace Belrera.DMSIntegration.WebServices.LanromexEurope
{
    /// <summary>
    /// Implements IWebService for one configured endpoint; each instance keeps its own connection
    /// and logon state in _state, so one instance corresponds to one DMS session.
    /// </summary>
    public class LanromexEuropeService : IWebService
    {
        private string _url;
        /// <summary>
        /// Used twice: as the namespace URI for the ns1 prefix in request bodies, and as the prefix
        /// of the SOAPAction header value.
        /// </summary>
        private string _urn;
        /// <summary>
        /// Passed to ApplyXMLEncoding for customer, part and order requests; connect, disconnect,
        /// login, logout and session requests are sent without it.
        /// </summary>
        private string _xmlEncoding;
        /// <summary>
        /// Filled into the ${NSPREFIX} and ${NSDEF} placeholders of every request template by Post.
        /// </summary>
        private string _nsPrefix;
        private string _nsDef;

        private string _proxyServerURI;
        private string _proxyServerPort;
        private string _proxyUser;
        private string _proxyPassword;

        /// <summary>
        /// Holds IsConnected and IsLoggedOn plus the Can* checks every public operation consults
        /// first; callbacks mutate it, so results of earlier calls decide which calls are allowed
        /// next.
        /// </summary>
        private WebServiceState _state;
        private HttpClient _customHttpClient;

        public IDmsState State => _state;

        public bool SupportTransfer => true;

        public bool SupportRestoreState => true;

        /// <summary>
        /// Reads the endpoint settings from provider settings: Url and Encoding default to null,
        /// and Urn defaults to DMSServer, which yields the ns1 prefix unless a setting explicitly
        /// supplies an empty value.
        /// </summary>
        public LanromexEuropeService(string connectionName, ProviderSettings providerSettings,
            string proxyServerURI, string proxyServerPort, string proxyUser, string proxyPassword) : this(
                connectionName,
                providerSettings.GetSettingValue("Url", null),
                providerSettings.GetSettingValue("Urn", "DMSServer"),
                providerSettings.GetSettingValue("Encoding", null),
                proxyServerURI, proxyServerPort, proxyUser, proxyPassword)
        {
        }

        protected LanromexEuropeService(string connectionName,
            string url, string urn, string xmlEncoding, string proxyServerURI, string proxyServerPort, string proxyUser, string proxyPassword)
        {
            _url = url;
            _urn = urn;
            _xmlEncoding = xmlEncoding;

            // With an empty urn both placeholders become empty, so template elements stay
            // unprefixed and no namespace declaration is added.
            if (String.IsNullOrEmpty(urn))
            {
                _nsPrefix = "";
                _nsDef = "";
            }
            else
            {
                // With the default urn DMSServer, ${NSPREFIX} becomes ns1: and ${NSDEF} becomes
                // xmlns:ns1="DMSServer" with a leading space, so it can sit right after an element
                // name in the template.
                _nsPrefix = "ns1:";
                _nsDef = " xmlns:ns1=\"" + urn + "\"";
            }

            _proxyServerURI = proxyServerURI;
            _proxyServerPort = proxyServerPort;
            _proxyUser = proxyUser;
            _proxyPassword = proxyPassword;

            _state = new WebServiceState("FCSD-E", connectionName, StaticCapabilitiesFactory.ConnectLogonButNoDmsMessageCapabilities);
        }

        /// <summary>
        /// Sends one request and converts every outcome to an IntegrationResult: a timeout result,
        /// the callback's result, or a result wrapping the exception. Exceptions thrown by the
        /// callback also end up in the catch block, because they surface through
        /// postCoreTask.Result.
        /// </summary>
        private IntegrationResult Post(string body, string soapAction, Func<XElement, IntegrationResult> callback)
        {
            try
            {
                using (HttpClient client = CreateHttpClient())
                {
                    // Placeholder substitution happens here, once per request, so templates must
                    // contain the literal ${NSPREFIX} and ${NSDEF} tokens rather than a fixed
                    // prefix.
                    var fullBody = body.Replace("${NSPREFIX}", _nsPrefix).Replace("${NSDEF}", _nsDef);

                    var content = new StringContent(fullBody, Encoding.UTF8, "text/xml");

                    // The uid only ties the request log line to its response log line written by
                    // PostCore.
                    var uid = Guid.NewGuid();

                    var requestMessage = new HttpRequestMessage(HttpMethod.Post, _url)
                    {
                        Content = content
                    };
                    // The header value is quoted and built from the urn and the operation name,
                    // for example "DMSServer/connect" for Connect with the default urn.
                    requestMessage.Headers.Add("SOAPAction", "\"" + _urn + "/" + soapAction + "\"");

                    string headerString = GetHeaderStrings(requestMessage.Headers, content.Headers);
                    string message = fullBody;
                    // Only the logged copy is redacted: any element whose name string, lowercased
                    // and trimmed, equals a_sdmsuserpassword is removed from a reparsed copy,
                    // while fullBody is sent unchanged.
                    if (!string.IsNullOrEmpty(message) && message.ToLower().Contains("a_sdmsuserpassword"))
                    {
                        var doc = XDocument.Parse(message);

                        doc.Descendants().Where(e => e.Name.ToString().ToLower().Trim() == "a_sdmsuserpassword").Remove();
                        message = doc.ToString();
                    }
                    Log.Debug.Write($"[{uid}] POST to {_url}:\r\n{headerString}{message}\r\n");

                    // The token reaches SendAsync, so cancelling after the race stops an HTTP call
                    // still in flight.
                    CancellationTokenSource cts = new CancellationTokenSource();
                    // The 45-second delay races the request task; the HttpClient's own Timeout is
                    // 45 seconds only on the proxy path, so this race is the limit applied in
                    // every case.
                    Task completedTask = Task.Delay(TimeSpan.FromSeconds(45));
                    Task<IntegrationResult> postCoreTask = PostCore(callback, client, uid, requestMessage, cts.Token);

                    // WaitAny returns the index of the first finished task, so 0 means the delay
                    // won and the request is treated as timed out.
                    if (Task.WaitAny(completedTask, postCoreTask) == 0)
                    {
                        // we've timeouted the post call as the hangs the process, so we need to cancel any async task
                        // that might have startet in order to get it out of memory ..
                        cts.Cancel();
                        return new IntegrationResult(IntegrationReturnCodes.TransferTimeOut);
                    }
                    // Reading Result blocks until PostCore finishes and rethrows any failure from
                    // it wrapped in an AggregateException, which the catch below handles.
                    return postCoreTask.Result;
                }

            }
            catch (Exception ex)
            {
                Log.Debug.Write("Error during post to FEU: " + ex.ToString());
                // The message check below runs on the exception returned by GetOriginalException,
                // not on the outer wrapper; a cancelled HTTP task is reported as TransferTimeOut
                // instead of as an error.
                var org = ex.GetOriginalException();

                if (org.Message == "A task was canceled.")
                { // Timeout do not show outside ..
                    return new IntegrationResult(IntegrationReturnCodes.TransferTimeOut);
                }

                // Any other failure, including an HttpResponseStatusException for a non-2xx
                // status, becomes an exception-carrying result.
                return new IntegrationResult(org);
            }
        }

        /// <summary>
        /// Sends the request, logs the response, and either calls the callback with the parsed root
        /// element (null for an empty 2xx body) or throws for a non-2xx status.
        /// </summary>
        private async Task<IntegrationResult> PostCore(Func<XElement, IntegrationResult> callback, HttpClient client, Guid uid, HttpRequestMessage requestMessage, CancellationToken token)
        {
            var response = await client.SendAsync(requestMessage, token);

            if (response.Content?.Headers?.ContentType?.CharSet != null)
            { // Hotfix for bad header declaration
                // Surrounding quotes are trimmed from the charset, so a value like "utf-8" with
                // quotes becomes utf-8, and ReadAsStringAsync can pick the matching decoder.
                response.Content.Headers.ContentType.CharSet = response.Content.Headers.ContentType.CharSet.Trim('\'', '"');
            }
            string responseHeaderString = GetHeaderStrings(response.Headers, response.Content.Headers);
            var responseString = await response.Content.ReadAsStringAsync();
            Log.Debug.Write($"[{uid}] Response code {response.StatusCode}, charset: {response.Content?.Headers?.ContentType?.CharSet}, content:\r\n{responseHeaderString}{responseString}\r\n");
            // Only 200 to 299 counts as success; for example 204 with no body still reaches the
            // callback, which then receives null.
            if ((int)response.StatusCode >= 200 && (int)response.StatusCode < 300)
            { // status code inside 200's ...
                if (string.IsNullOrWhiteSpace(responseString))
                { // DMS did not return any content, but status is OK anyway ..
                    return callback(null);
                }

                // The relaxed reader lets the reply load even when it uses prefixes it never
                // declares.
                using (XmlReader reader = CreateNamespaceRelaxedReader(responseString))
                {
                    XElement element = XElement.Load(reader);
                    return callback(element);
                }
            }
            else
            { // bad http connection, handled in running languages ..
                throw new HttpResponseStatusException(response.StatusCode, response.ReasonPhrase, responseString);
            }
        }

        /// <summary>
        /// Builds a reader whose namespace manager invents URIs for undeclared prefixes, and
        /// CheckCharacters is off, so characters outside the XML character range are not rejected.
        /// </summary>
        private static XmlReader CreateNamespaceRelaxedReader(string xmlString)
        {
            StringReader sr = new StringReader(xmlString);
            NameTable nt = new NameTable();
            RelaxedNamespaceManager ns = new RelaxedNamespaceManager(nt);
            XmlParserContext context = new XmlParserContext(nt, ns, null, XmlSpace.Default);
            return XmlReader.Create(sr, new XmlReaderSettings()
            {
                CheckCharacters = false,
            }, context);
        }

        private void ReaderSettings_ValidationEventHandler(object sender, System.Xml.Schema.ValidationEventArgs e)
        {
            Log.Warn.Write(e.Exception?.ToString() ?? e.Message);
        }

        /// <summary>
        /// Formats headers for the debug log: typed content headers first, then every entry of the
        /// general header collection as Key: v1; v2 lines. A blank line is added only when
        /// something was written, so the body starts on its own line.
        /// </summary>
        private string GetHeaderStrings(HttpHeaders headers, HttpContentHeaders messageHeaders)
        {
            StringBuilder result = new StringBuilder();

            TryAppend(result, messageHeaders.Allow, "Allow");
            TryAppend(result, messageHeaders.ContentDisposition, "Content-Disposition");
            TryAppend(result, messageHeaders.ContentEncoding, "Content-Encoding");
            TryAppend(result, messageHeaders.ContentLanguage, "Content-Language");
            TryAppend(result, messageHeaders.ContentLength, "Content-Length");
            TryAppend(result, messageHeaders.ContentLocation, "Content-Location");
            TryAppend(result, messageHeaders.ContentMD5, "Content-MD5");
            TryAppend(result, messageHeaders.ContentRange, "Content-Range");
            TryAppend(result, messageHeaders.ContentType, "Content-Type");
            TryAppend(result, messageHeaders.Expires, "Expires");
            TryAppend(result, messageHeaders.LastModified, "Last-Modified");

            foreach (var head in headers)
            {
                string content = string.Join("; ", head.Value);
                result.Append($"{head.Key}: {content}\r\n");
            }

            if (result.Length > 0)
            {
                result.AppendLine();
            }

            return result.ToString();
        }

        /// <summary>
        /// Writes a header line only for non-null values, so absent typed content headers such as
        /// Content-MD5 are skipped instead of logged as empty.
        /// </summary>
        private void TryAppend(StringBuilder result, object value, string headerName)
        {
            object val = value;
            if (val != null)
            {
                result.Append($"{headerName}: {val}\r\n");
            }
        }

        internal virtual HttpClient CreateHttpClient()
        {

            if (string.IsNullOrEmpty(_proxyServerURI))
            {
                return new HttpClient();
            }

            // Any non-empty proxy user switches from default credentials to an explicit user and
            // password credential.
            var proxyNeedLogon = !string.IsNullOrEmpty(_proxyUser);

            var proxy = new WebProxy
            {
                Address = new Uri("http://" + _proxyServerURI + ":" + (_proxyServerPort ?? "8080")),
                BypassProxyOnLocal = false,
                UseDefaultCredentials = !proxyNeedLogon,
            };

            Log.Debug.Write($"Create client using proxy {proxy.Address} with user '{_proxyUser}'. (Password is not shown)");

            if (proxyNeedLogon)
            {
                proxy.Credentials = new NetworkCredential(_proxyUser, _proxyPassword);
            }

            return new HttpClient(new HttpClientHandler
            {
                Proxy = proxy
            })
            {
                Timeout = TimeSpan.FromSeconds(45),
            };
        }

        /// <summary>
        /// Posts the connect template and sets IsConnected only when the reply is empty or carries
        /// a non-negative connectReturn code.
        /// </summary>
        public IntegrationResult Connect()
        {
            if (!State.CanConnect)
            {
                return new IntegrationResult(IntegrationReturnCodes.TransactionFailedMessageReturned, "Cannot connect.");
            }

            return Post(Properties.Resources.Lanromex_Connect, "connect", xml =>
            {
                if (xml == null)
                {
                    Log.Info.Write("DMS returned empty response which is in an OK status. returnedValue default to 0.");
                    _state.IsConnected = true;
                    return new IntegrationResult(IntegrationReturnCodes.Success, "0");
                }

                // The connectReturn value is read as text; an empty or missing value is reported
                // as malformed, before any parsing is attempted.
                string responseString = xml.ValueOf(ResponseType.connectReturn);

                if (String.IsNullOrEmpty(responseString))
                {
                    return new IntegrationResult(IntegrationReturnCodes.TransactionFailedMessageReturned, "Malformed response received.");
                }

                int responseCodeVal;
                // The TryParse result is ignored, so a non-numeric value such as abc leaves
                // responseCodeVal at 0 and is treated as success with "0"; a value of -3 gives
                // "DMS returned error: -3".
                Int32.TryParse(responseString, out responseCodeVal);

                if (responseCodeVal < 0)
                {
                    return new IntegrationResult(IntegrationReturnCodes.TransactionFailedMessageReturned, $"DMS returned error: {responseCodeVal}");
                }

                _state.IsConnected = true;
                return new IntegrationResult(IntegrationReturnCodes.Success, responseCodeVal.ToString());
            });
        }

        /// <summary>
        /// Mirrors Connect for the disconnect call, with IsConnected cleared on success.
        /// </summary>
        public IntegrationResult Disconnect()
        {
            if (!State.CanDisconnect)
            {
                return new IntegrationResult(IntegrationReturnCodes.TransactionFailedMessageReturned, "Cannot disconnect.");
            }
            // Logon state is cleared before the request, so it is already false even when the
            // disconnect call later fails or times out.
            if (_state.IsLoggedOn)
            {
                _state.IsLoggedOn = false;
            }
            return Post(Properties.Resources.Lanromex_Disconnect, "disconnect", xml =>
            {
                if (xml == null)
                {
                    Log.Info.Write("DMS returned empty response which is in an OK status. returnedValue default to 0.");
                    _state.IsConnected = false;
                    return new IntegrationResult(IntegrationReturnCodes.Success, "0");
                }

                // Parsed the same way as in Connect: a missing value is malformed, an unparseable
                // one counts as 0, and a negative one is an error.
                var responseString = xml.ValueOf(ResponseType.disconnectReturn);

                if (String.IsNullOrEmpty(responseString))
                {
                    return new IntegrationResult(IntegrationReturnCodes.TransactionFailedMessageReturned, "Malformed response received.");
                }

                int responseCodeVal;
                Int32.TryParse(responseString, out responseCodeVal);

                if (responseCodeVal < 0)
                {
                    return new IntegrationResult(IntegrationReturnCodes.TransactionFailedMessageReturned, $"DMS returned error: {responseCodeVal}");
                }

                _state.IsConnected = false;
                return new IntegrationResult(IntegrationReturnCodes.Success, responseCodeVal.ToString());
            });
        }

        /// <summary>
        /// Builds the callback used by the data operations. The text of the given return element is
        /// itself an XML document, so it is parsed again into an XmlDocument. The first ErrorCode
        /// element decides the branch: exactly SUCCESS calls onSuccess, and anything else,
        /// including no ErrorCode element (null), calls onFailed with that code.
        /// </summary>
        private Func<XElement, IntegrationResult> GetPostCallback(ResponseType responseType,
            DataTable result,
            Func<XmlDocument, DataTable, IntegrationResult> onSuccess,
            Func<string, XmlDocument, DataTable, IntegrationResult> onFailed)
        {
            return xml =>
            {
                var returnStr = xml.ValueOf(responseType);

                var doc = new XmlDocument();
                // The embedded document is loaded through the same relaxed reader, so undeclared
                // prefixes inside it do not stop parsing.
                using (var xmlReader = CreateNamespaceRelaxedReader(returnStr))
                {
                    doc.Load(xmlReader);
                }

                var nodeCollection = doc.GetElementsByTagName(CommonElementNames.ErrorCode);

                if (nodeCollection == null)
                {
                    return new IntegrationResult(IntegrationReturnCodes.TransactionFailedMessageReturned,
                        "DMS returned malformed message.");
                }

                var errorCode = nodeCollection
                    .Item(0)
                    ?.InnerText;

                if (errorCode == "SUCCESS")
                {
                    return onSuccess(doc, result);
                }

                return onFailed(errorCode, doc, result);
            };
        }

        /// <summary>
        /// Uses CreateDMSErrorResult as the failure branch, so a non-SUCCESS code yields a failed
        /// result carrying the DMS system message in a flat info table.
        /// </summary>
        private Func<XElement, IntegrationResult> GetPostCallback(ResponseType responseType, DataTable result, Func<XmlDocument, DataTable, IntegrationResult> onSuccess)
        {
            return GetPostCallback(responseType, result, onSuccess, CreateDMSErrorResult);
        }

        /// <summary>
        /// Adapts mapper methods that fill the table and return an object into callbacks; the
        /// returned object goes into the IntegrationResult next to the filled result table.
        /// </summary>
        private Func<XElement, IntegrationResult> GetPostCallback(ResponseType responseType, DataTable result,
            Func<DataTable, XmlDocument, object> onSuccess)
        {
            return GetPostCallback(responseType, result, (doc, buffer) =>
            {
                var inquiryResult = onSuccess(buffer, doc);

                return new IntegrationResult(result, inquiryResult);
            });
        }

        /// <summary>
        /// Fills the customer template and posts getCustomerData; matching customers and their
        /// vehicles are mapped by GetCustomerInquiryResult.
        /// </summary>
        public IntegrationResult CustomerInquiry(DataTable result, Hashtable parameters)
        {
            if (!_state.CanInquireOnCustomers)
            {
                return new IntegrationResult(IntegrationReturnCodes.TransactionFailedMessageReturned,
                    "Cannot do customer inquery.");
            }


            // Account number, VIN, user buffer and registration number come straight from
            // parameters; first and last name are handled separately below because they may have
            // to be derived from the full name.
            string xml = Properties.Resources.Lanromex_Get_Customer_Data
                                    .ReplaceWithParameters(
                                        parameters, 
                                        CustomerSearchFields.AccountNumber,
                                        CustomerSearchFields.VIN, 
                                        CustomerSearchFields.ConsolidatedUserBuffer, 
                                        CustomerSearchFields.RegistrationNum);


            // The full name is read with a direct cast, unlike the two name parts, which use as
            // and become null for non-string values.
            string cn = (string)parameters[CustomerSearchFields.Name];
            string firstName = parameters[CustomerSearchFields.CustomerFirstName] as string;
            string lastName = parameters[CustomerSearchFields.CustomerLastName] as string;
            if(string.IsNullOrEmpty(firstName) && string.IsNullOrEmpty(lastName))
            {
                // Only when both name parts are empty is the full name split at the first space
                // into at most two parts: A B C gives first name A and last name B C, A alone
                // gives last name null, and a null name gives both null.
                var names = (cn ?? string.Empty).Split(_NameSplitter, 2, StringSplitOptions.RemoveEmptyEntries);
                firstName = names.Length > 0 ? names[0] : null;
                lastName = names.Length > 1 ? names[1] : null;
            }

            xml = xml.ReplaceWithKeyValue(CustomerSearchFields.CustomerFirstName.ToString(), firstName);
            xml = xml.ReplaceWithKeyValue(CustomerSearchFields.CustomerLastName.ToString(), lastName);

            xml = xml.ApplyXMLEncoding(this._xmlEncoding);
            return Post(xml, "getCustomerData",
                GetPostCallback(
                    ResponseType.getCustomerDataReturn,
                    result,
                    GetCustomerInquiryResult));
        }

        /// <summary>
        /// Uses the customer inquiry capability and the same customer mapper, so its reply is
        /// expected to have the same Customer and Vehicle layout.
        /// </summary>
        public IntegrationResult GetCurrentDMSSessionData(DataTable result, Hashtable parameters)
        {
            if (!State.CanInquireOnCustomers)
            {
                return new IntegrationResult(IntegrationReturnCodes.TransactionFailedMessageReturned,
                    "Cannot do customer session inquery.");
            }
            string xml = Properties.Resources.Lanromex_Get_Current_DMSSession_Data.ReplaceWithParameters(parameters, CustomerSearchFields.ConsolidatedUserBuffer);

            return Post(xml, "getCurrentDMSSessionData",
                GetPostCallback(
                    ResponseType.getCurrentDMSSessionDataReturn,
                    result,
                    GetCustomerInquiryResult));
        }

        /// <summary>
        /// Posts the logout template with a throwaway DataTable; IsLoggedOn is cleared only when
        /// the reply's ErrorCode is SUCCESS.
        /// </summary>
        public IntegrationResult LogOff(Hashtable parameters)
        {
            if (!State.CanLogOff)
            {
                return new IntegrationResult(IntegrationReturnCodes.TransactionFailedMessageReturned,
                    "Cannot log off.");
            }

            string xmlString = Properties.Resources.Lanromex_LogOut.ReplaceWithParameters(parameters,LogOnFields.ActualDMSOperator, LogOnFields.ActualUserLanguage, LogOnFields.ConsolidatedUserBuffer);

            return Post(xmlString, "logout",
                GetPostCallback(
                    ResponseType.logoutReturn,
                    new DataTable(),
                    (XmlDocument doc, DataTable data) =>
                    {
                        _state.IsLoggedOn = false;
                        return new IntegrationResult(
                            IntegrationReturnCodes.Success);
                    }));
        }

        /// <summary>
        /// Logs on, connecting first while the state still allows a connect; a failed connect
        /// result is returned as is, and no login request is sent.
        /// </summary>
        public IntegrationResult LogOn(DataTable result, Hashtable parameters)
        {
            if (!State.CanLogon)
            {
                return new IntegrationResult(IntegrationReturnCodes.TransactionFailedMessageReturned, "Cannot log on.");
            }
            if (_state.CanConnect)
            {
                var connectResult = Connect();
                if (connectResult.Code != IntegrationReturnCodes.Success)
                {
                    return connectResult;
                }
            }

            // Only the operator and language placeholders are filled here; the consolidated user
            // buffer comes back in the login reply instead.
            string xmlString = Properties.Resources.Lanromex_Login.ReplaceWithParameters(parameters,
                LogOnFields.ActualDMSOperator, LogOnFields.ActualUserLanguage);

            return Post(xmlString, "login",
                GetPostCallback(ResponseType.loginReturn, result, (XmlDocument data, DataTable doc) =>
                {
                    _state.IsLoggedOn = true;

                    result = GetLogInResult(doc, data);
                    return new IntegrationResult(result);
                }));
        }

        /// <summary>
        /// Builds the items query from the user buffer, the return level and the PartItems under
        /// PartNumberOrKeyword. A value that is not PartItems is passed on as null.
        /// </summary>
        public IntegrationResult PartInquiry(DataTable result, Hashtable parameters)
        {
            if (!State.CanInquireOnParts)
            {
                return new IntegrationResult(IntegrationReturnCodes.TransactionFailedMessageReturned,
                    "Cannot do parts inquery.");
            }
            string xmlString = Properties.Resources.Lanromex_Get_Items_Data
                .ReplaceWithParameters(parameters, PartSearchFields.ConsolidatedUserBuffer)
                .ReplaceWithParameters(parameters, PartSearchFields.ReturnLevel)
                .ReplacePartQueryWithKeyValue(parameters[PartSearchFields.PartNumberOrKeyword] as PartItems, PartSearchFields.PartNumberOrKeyword)
                .ApplyXMLEncoding(this._xmlEncoding);

            return Post(xmlString, "getItemsData",
                GetPostCallback(
                    ResponseType.getItemsDataReturn,
                    result,
                    GetPartInquiryResult));
        }

        /// <summary>
        /// Failure branch for data operations: adds a flat info table next to result holding the
        /// DMSSystemMsg text under key DMSMessage. It returns a failed result whose message
        /// includes the code, for example "DMS Error: NOT_FOUND", or "DMS Error: " when no code was
        /// found.
        /// </summary>
        private IntegrationResult CreateDMSErrorResult(string errorCode, XmlDocument doc, DataTable result)
        {
            var infos = result.BuildTableAndAddToDataSet(
                typeof(FlatInfoTableColumns), addKeyColumn: false, addRelationColumn: false);

            infos.Rows.Add(CreateFlatRow(infos, doc, "DMSMessage", "*:DMSSystemMsg"));

            return new IntegrationResult(
                IntegrationReturnCodes.TransactionFailedMessageReturned,
                $"DMS Error: {errorCode}",
                result);
        }

        /// <summary>
        /// Transfers an order and reports failures as results; the null check throws inside the try
        /// block, so a null order also comes back as an exception result, not as a thrown
        /// exception.
        /// </summary>
        public IntegrationResult Transfer(Order order)
        {
            Log.Info.In(order);
            try
            {

                if ((object)order == null)
                    throw new ArgumentNullException(nameof(order));

                if (!_state.CanTransfer)
                {
                    return new IntegrationResult(IntegrationReturnCodes.TransactionFailedMessageReturned,
                        "Cannot do transfer.");
                }
                // The return table has the OrderTransferResultTableColumns layout;
                // GetOrderTransferResult adds a flat info table next to it on success.
                DataTable result = MmpHelpers.BuildReturnTable(typeof(OrderTransferResultTableColumns));
                string xmlString = CreateOrderXml(order);

                // The order's session id fills the consolidated user buffer and the serialized
                // order XML is inserted as one value; encoding is applied after all placeholders
                // are filled.
                string body = Properties.Resources.Lanromex_Get_Order_Transfer_Data
                                    .ReplaceWithKeyValue(OrderTransferStartFields.ConsolidatedUserBuffer, order.SessionId)
                                    .ReplaceWithKeyValue(OrderTransferStartFields.AccountNumber, order.Customer.AccountNumber)
                                    .ReplaceWithKeyValue(nameof(OrderTransferStartFields.OrderXml), xmlString)
                                    .ApplyXMLEncoding(_xmlEncoding);

                return Post(body, "transferOrder",
                    GetPostCallback(
                        ResponseType.transferOrderReturn,
                        result,
                        GetOrderTransferResult));
            }
            catch (Exception ex)
            {
                return new IntegrationResult(ex);
            }
        }

        /// <summary>
        /// Serializes the built order document to a single-line UTF-8 string without indentation or
        /// line breaks.
        /// </summary>
        private string CreateOrderXml(Order order)
        {

            var builder = new LanromexOrderTransferMessageBuilder();
            var xml = builder.Build(order);

            var stream = new MemoryStream();
            var settings = new XmlWriterSettings
            {
                // note that offical encoding is utf-8, but that would fail the recognition in the
                // FEU call .. so we left out the BOM as utf-8 itself does not says we should use BOM ..
                Encoding = new UTF8Encoding(false),
                Indent = false,
                NewLineChars = "",
            };
            using (var writer = XmlWriter.Create(stream, settings))
            {
                xml.Save(writer);
                writer.Flush();
                // The writer is flushed before reading the stream, so the returned string contains
                // the whole document; decoding with Encoding.UTF8 matches the BOM-less bytes
                // written.
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        /// <summary>
        /// Adds one row whose XMLContent is the text of the first ConsolidatedUserBuffer element,
        /// or an empty string when the login reply has none.
        /// </summary>
        private DataTable GetLogInResult(DataTable result, XmlDocument doc)
        {
            var dr = result.NewRow();

            dr[LogInResultTableColumns.XMLContent.ToString()] =
                (doc.GetElementsByTagName(LogOnFields.ConsolidatedUserBuffer.ToString()).Count > 0) ? 
                  doc.GetElementsByTagName(LogOnFields.ConsolidatedUserBuffer.ToString()).Item(0).InnerText
                  : "";

            result.Rows.Add(dr);
            return result;
        }


        /// <summary>
        /// Maps every Item element at any depth to a result row. Each row gets a running _Int_RelId
        /// (0, 1, 2, ...) that its warehouse location rows also carry, which links parent and child
        /// rows. Returns null, so the result carries only the filled tables.
        /// </summary>
        private Object GetPartInquiryResult(DataTable result, XmlDocument doc)
        {
            var resultErrorNode = doc.GetElementsByTagName(CommonElementNames.ErrorCode).Item(0); 
            var warehouseTable = result.BuildTableAndAddToDataSet(type:typeof(PartResultWarehouseTableColumns), addKeyColumn: true,addRelationColumn: true);

            var lanromexXmlMapper = LanromexXmlMapperFactory.Instance.Create<PartResultTableColumns>();

            // XPath2 allows the *: wildcard prefix, so items match whatever namespace the reply
            // uses.
            var nodes = doc.DocumentElement.XPath2SelectNodes("//*:Item");

            int relatedIntId = 0; //intermediate id \ id to move to Transfer id for rpoxy tabel for stock table and result table
            foreach (XmlElement node in nodes)
            {
                // Moving the error node to the Item node, as NOT moving it does not include the ErrorCode value in the File Connect Response
                node.AppendChild(resultErrorNode);

                var resultDr = result.NewRow();
                lanromexXmlMapper.FromLanromexToDMSi(node, resultDr);

                resultDr["_Int_RelId"] = relatedIntId;
                
                result.Rows.Add(resultDr);
                GetPartInquiryWarehouses(node, warehouseTable,relatedIntId);

                relatedIntId = relatedIntId + 1;
            }

            // add sysmsg
            var infos = result.BuildTableAndAddToDataSet(type: typeof(FlatInfoTableColumns), addKeyColumn: false, addRelationColumn: false);
            infos.Rows.Add(CreateFlatRow(infos, doc, "DMSMessage", "*:DMSSystemMsg"));

            return null;
        }

        /// <summary>
        /// Adds one warehouse table row per Location under each Warehouse of an item. _Int_Id
        /// counts from 1 across all warehouses of that item: a warehouse with two locations and
        /// another with one give ids 1, 2, 3, all with the same _Int_RelId. The loop stops at the
        /// first warehouse whose location selection is null.
        /// </summary>
        private void GetPartInquiryWarehouses(XmlElement lanromexXml, DataTable warehouseTable, int relatedIntId)
        {
            var warehouseNodes = lanromexXml.XPath2SelectNodes(".//*:Warehouse");

            if (warehouseNodes == null) return;

            int loctionIntId = 0;
            for(int i = 0; i<warehouseNodes.Count;i++)
            {
                var locationNodes = warehouseNodes[i].XPath2SelectNodes("*:Location");

                if (locationNodes == null) break;

                var warehouseName = warehouseNodes[i].XPath2SelectSingleNode("*:WarehouseName")?.InnerText;

                for (int j = 0; j < locationNodes.Count; j++)
                {
                    var vehicleDr = warehouseTable.NewRow();
                    loctionIntId++;
                    vehicleDr["_Int_RelId"] = relatedIntId;
                    vehicleDr["_Int_Id"] = loctionIntId;

                    vehicleDr["LocationName"] = warehouseName;
                    vehicleDr["BinLocation"] = locationNodes[j].XPath2SelectSingleNode("*:Bin")?.InnerText;
                    vehicleDr["LocationStock"] = locationNodes[j].XPath2SelectSingleNode("*:Stock")?.InnerText;

                    warehouseTable.Rows.Add(vehicleDr);
                }
            }
        }

        /// <summary>
        /// Creates a flat info table and puts it and result into a new DataSet named ReturnTables;
        /// result must not already belong to a DataSet, since a table can be in only one.
        /// </summary>
        private static DataTable CreateFlatInfos(DataTable result)
        {
            var infos = MmpHelpers.BuildReturnTable(typeof(FlatInfoTableColumns));

            var ds = new DataSet("ReturnTables");
            ds.Tables.Add(result);
            ds.Tables.Add(infos);

            return infos;
        }


        /// <summary>
        /// Maps Customer elements that are direct children of the reply's root to result rows. Each
        /// row gets a running _Int_RelId (0, 1, 2, ...) shared with that customer's vehicle rows.
        /// The DMS system message is added as a flat row, and null is returned.
        /// </summary>
        private Object GetCustomerInquiryResult(DataTable result, XmlDocument doc)
        {
            var vehicleTable = result.BuildTableAndAddToDataSet(type: typeof(CustomerResultVehicleTableColumns), addKeyColumn: true, addRelationColumn: true);

            var lanromexXmlMapper = LanromexXmlMapperFactory.Instance.Create<CustomerResultTableColumns>();

            var customerNodes = doc.DocumentElement.XPath2SelectNodes("*:Customer");

            int relatedIntId = 0;//intermediate id \ id 
            foreach (XmlElement customerNode in customerNodes)
            {


                var resultDr = result.NewRow();
                lanromexXmlMapper.FromLanromexToDMSi(customerNode, resultDr);

                resultDr["_Int_RelId"] = relatedIntId;

                result.Rows.Add(resultDr);

                GetCustomerInquiryVehicle(customerNode, vehicleTable, relatedIntId);

                relatedIntId = relatedIntId + 1;
            }

            // add sysmsg
            var infos = result.BuildTableAndAddToDataSet(type: typeof(FlatInfoTableColumns), addKeyColumn: false, addRelationColumn: false);
            infos.Rows.Add(CreateFlatRow(infos, doc, "DMSMessage", "*:DMSSystemMsg"));

            return null;
        }

        /// <summary>
        /// Adds one vehicle row per direct Vehicle child of a customer. _Int_Id restarts at 1 for
        /// each customer, so rows are identified by the pair of _Int_RelId and _Int_Id.
        /// </summary>
        private void GetCustomerInquiryVehicle(XmlElement lanromexXmlCustomerNode, DataTable vehicleTable,int relatedIntId)
        {
            var vehicleNodes = lanromexXmlCustomerNode.XPath2SelectNodes("*:Vehicle");

            if (vehicleNodes == null) return;

            int vehicleIntId = 0;
            for (int i = 0; i < vehicleNodes.Count; i++)
            {
                var vehicleDr = vehicleTable.NewRow();
                vehicleIntId++;
                vehicleDr["_Int_RelId"] = relatedIntId;
                vehicleDr["_Int_Id"] = vehicleIntId;


                // Each field uses ?., so a missing child element leaves that column as null
                // instead of failing the row.
                vehicleDr["VIN"] = vehicleNodes[i].XPath2SelectSingleNode("*:VIN")?.InnerText;
                vehicleDr["RegistrationNumber"] = vehicleNodes[i].XPath2SelectSingleNode("*:Registration")?.InnerText;
                vehicleDr["ChassisNumber"] = vehicleNodes[i].XPath2SelectSingleNode("*:ChassisNumber")?.InnerText;
                vehicleDr["SIDONumber"] = vehicleNodes[i].XPath2SelectSingleNode("*:SIDONumber")?.InnerText;
                vehicleDr["VehicleLine"] = vehicleNodes[i].XPath2SelectSingleNode("*:VehicleLine")?.InnerText;

                vehicleTable.Rows.Add(vehicleDr);
            }
        }

        /// <summary>
        /// Reports the transfer outcome as three key/value rows, OrderId, OrderStatus and
        /// DMSMessage, each taken from the first matching element anywhere below the reply root's
        /// children, or null when absent.
        /// </summary>
        private Object GetOrderTransferResult(DataTable result, XmlDocument doc)
        {
            var orderTransferMapper = LanromexXmlMapperFactory.Instance.Create<OrderTransferResultTableColumns>();
            var flat = result.BuildTableAndAddToDataSet(type: typeof(FlatInfoTableColumns), addKeyColumn: false, addRelationColumn: false);
            flat.Rows.Add(CreateFlatRow(flat, doc, "OrderId", "*:OrderId"));
            flat.Rows.Add(CreateFlatRow(flat, doc, "OrderStatus", "*:OrderStatus"));
            flat.Rows.Add(CreateFlatRow(flat, doc, "DMSMessage", "*:DMSSystemMsg"));

            return 0;
        }

        /// <summary>
        /// Uses the XPath text itself as the row key.
        /// </summary>
        private DataRow CreateFlatRow(DataTable table, XmlDocument doc, string xpath)
        {
            return CreateFlatRow(table, doc, xpath, xpath);
        }

        /// <summary>
        /// Selects the first node matching xpath relative to the document root. An element yields
        /// its inner text, an attribute its value, and anything else, including no match, yields
        /// null.
        /// </summary>
        private DataRow CreateFlatRow(DataTable table, XmlDocument doc, string key, string xpath)
        {
            var xd = doc.DocumentElement.XPath2SelectSingleNode(xpath);
            var value = (xd as XmlElement)?.InnerText
                ?? (xd as XmlAttribute)?.Value
                ?? null;

            var dr = table.NewRow();
            dr[FlatInfoTableColumns.Key.ToString()] = key;
            dr[FlatInfoTableColumns.Value.ToString()] = value;

            return dr;
        }


        /// <summary>
        /// Copies state only from another WebServiceState; any other IDmsState implementation is
        /// ignored without error.
        /// </summary>
        public void RestoreState(IDmsState state)
        {
            if (!(state is WebServiceState source)) return;

            _state.RestoreFrom(source);
        }



        /// <summary>
        /// A single space, so tabs or other whitespace in a full name are not treated as
        /// separators.
        /// </summary>
        private static readonly char[] _NameSplitter = new char[] { ' ' };

        /// <summary>
        /// Namespace manager that never fails a lookup: unknown prefixes and URIs get made-up
        /// counterparts, registered on first use, so later lookups return the same values.
        /// </summary>
        private class RelaxedNamespaceManager : XmlNamespaceManager
        {
            private int _undefinedPrefixId = 0;

            public RelaxedNamespaceManager(XmlNameTable nameTable) : base(nameTable)
            {
            }

            public override string LookupNamespace(string prefix)
            {
                var found = base.LookupNamespace(prefix);

                if (found == null)
                {
                    // An undeclared prefix such as soap resolves to urn:UNDEFINED-soap, so
                    // elements with that prefix still parse and match *: wildcard queries.
                    found = CreateUndefinedUri(prefix);
                    AddNamespace(prefix, found);
                }

                Log.Trace.Write("lookup namespace: " + prefix + " = " + found);

                return found;
            }

            public override string LookupPrefix(string uri)
            {
                var found = base.LookupPrefix(uri);
                if (found == null)
                {
                    found = CreateUndefinedPrefix(uri);
                    AddNamespace(found, uri);
                }

                return found;
            }

            /// <summary>
            /// Always true, so every prefix counts as declared even before a lookup has registered
            /// it.
            /// </summary>
            public override bool HasNamespace(string prefix)
            {
                return true;
            }

            private string CreateUndefinedPrefix(string uri)
            {
                // Interlocked keeps generated prefixes unique per manager (uxnpx1, uxnpx2, ...)
                // even if lookups run on several threads.
                return "uxnpx" + Interlocked.Increment(ref _undefinedPrefixId);
            }

            private string CreateUndefinedUri(string prefix)
            {
                return "urn:UNDEFINED-" + prefix;
            }
        }
    }
}
