/*
 * Emulates a dealer management system on the MMP messaging protocol. It answers host requests from
 * an in-memory DmsData set, and it can also start its own HEADER_REC and USER_REQUEST exchanges.
 * ProcessMessage is the entry point for inbound requests: it dispatches on the message verb to
 * private handlers, which build a response from the specification, look rows up through escaped
 * DataTable filters and write error codes into that response. Outbound requests go through the
 * protocol chosen in the constructor and share one transaction counter. Responses can be held back
 * by a fixed delay, or, while AutoRespond is false, until another thread calls Respond.
 */
namespace MMPTest
{
    /// <summary>
    /// DMSMessageHandler.
    /// </summary>
    public class DMSMessageHandler : Belrera.DMSIntegration.MMP.IMMPMessageHandler
    {
        #region Public Constants

        /// <summary>
        /// Password attribute name.
        /// </summary>
        public const string PasswordAttribute = "password";
        /// <summary>
        /// Name attribute.
        /// </summary>
        public const string NameAttribute = "username";
        /// <summary>
        /// ClOSED_ATT.
        /// </summary>
        public const string ClosedAttribute = "closed";
        /// <summary>
        /// "cancelled".
        /// </summary>
        public const string CancelledAttribute = "cancelled";
        /// <summary>
        /// FinaliseCancelled.
        /// </summary>
        public const string FinaliseCancelledAttribute = "finalisecancel";

        /// <summary>
        /// CREDIT_LIMIT.
        /// </summary>
        public const string CreditLimitAttribute = "creditlimit";

        /// <summary>
        /// OPEN_INVOICE.
        /// </summary>
        public const string OpenInvoiceAttribute = "openinvoice";

        /// <summary>
        /// _ACTION.
        /// </summary>
        public const string ActionAttribute = "action";

        /// <summary>
        /// "retailpriceexc".
        /// </summary>
        public const string RetailPriceAttribute = "retailpriceexc";

        /// <summary>
        /// "vin".
        /// </summary>
        public const string VINAttribute = "vin";

        /// <summary>
        /// "registrationnumber".
        /// </summary>
        public const string RegistrationNumberAttribute = "registrationnumber";

        /// <summary>
        /// "chassisnumber".
        /// </summary>
        public const string ChassisNumberAttribute = "chassisnumber";

        /// <summary>
        /// "sidonumber".
        /// </summary>
        public const string SidoNumberAttribute = "sidonumber";

        /// <summary>
        /// "vehicleline".
        /// </summary>
        public const string VehicleLineAttribute = "vehicleline";

        /// <summary>
        /// "katashikicode".
        /// </summary>
        public const string ModelCodeAttribute = "katashikicode";

        /// <summary>
        /// "colourcode".
        /// </summary>
        public const string ColourCodeAttribute = "colourcode";

        /// <summary>
        /// "trimcode".
        /// </summary>
        public const string TrimCodeAttribute = "trimcode";

        /// <summary>
        /// "builddate".
        /// </summary>
        public const string BuildDateAttribute = "builddate";

        /// <summary>
        /// "modelspecification".
        /// </summary>
        public const string ModelSpecificationAttribute = "modelspecification";

        /// <summary>
        /// "option".
        /// </summary>
        public const string OptionAttribute = "option";

        /// <summary>
        /// "stateregistered".
        /// </summary>
        public const string StateRegisteredAttribute = "stateregistered";

        /// <summary>
        /// "countryregistered".
        /// </summary>
        public const string CountryRegisteredAttribute = "countryregistered";

        /// <summary>
        /// "adjustmentpercentage".
        /// </summary>
        public const string AdjustmentPercentageAttribute = "adjustmentpercentage";

        /// <summary>
        /// "taxpercentage".
        /// </summary>
        public const string TaxPercentageAttribute = "taxpercentage";
        /// <summary>
        /// Field key written in the same lower-case form as the other attribute constants above.
        /// </summary>
        public const string SupersessionNumberAttribute = "supersessionnumber";

        /// <summary>
        /// The finalise order cancel.
        /// </summary>
        public const int FinaliseOrderCancel = 0;

        /// <summary>
        /// The finalise order confirm.
        /// </summary>
        public const int FinaliseOrderConfirm = 1;

        #endregion

        #region Variables
        /// <summary>
        /// The specification.
        /// </summary>
        private Belrera.DMSIntegration.MMP.Specification specification;
        /// <summary>
        /// The protocol.
        /// </summary>
        private Belrera.DMSIntegration.MMP.IMMPProtocol protocol;

        /// <summary>
        /// The message history queue.
        /// </summary>
        private System.Collections.Queue messageHistoryQueue;
        /// <summary>
        /// The message delay.
        /// </summary>
        private int messageDelay;
        /// <summary>
        /// The dms data.
        /// </summary>
        private MMPTest.Data.DmsData dmsData;
        #endregion

        /// <summary>
        /// Handles Host Initiated Communications
        /// </summary>
        public event Belrera.DMSIntegration.MMP.HostInitiatedMessageDelegate HostInitiatedMessage;

        /// <summary>
        /// Handles the MessageHand led event.
        /// </summary>
        public event Belrera.DMSIntegration.MMP.MessageHandledDelegate MessageHandled;

        /// <summary>
        /// Raised when a request message arrives at this message handler.
        /// </summary>
        public event System.EventHandler<Belrera.DMSIntegration.MMP.IMMPMessage> RequestMessageArrived;

        /// <summary>
        /// Raised when a response to the request is sent.
        /// </summary>
        public event System.EventHandler<Belrera.DMSIntegration.MMP.IMMPMessage> ResponseMessageSent;

        /// <summary>
        /// Initializes a new instance of the <see cref="DMSMessageHandler"/> class.
        /// </summary>
        /// <param name="franchise">The franchise.</param>
        /// <param name="settings">The settings.</param>
        public DMSMessageHandler(string franchise, Belrera.DMSIntegration.Data.DmsConnection settings)
            : this(franchise, settings, 0)
        {

        }

        /// <summary>
        /// The transaction number.
        /// </summary>
        private double transactionNumber = 1234;

        /// <summary>
        /// Gets or sets a value indicating whether [auto respond].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [auto respond]; otherwise, <c>false</c>.
        /// </value>
        public bool AutoRespond
        {
            // When true (the default), ProcessMessage returns each response as soon as it is
            // built, after the optional delay. When false, ProcessMessage blocks after building
            // the response until Respond is called, so a caller can hold every reply by hand.
            get;
            set;
        } = true;

        /// <summary>
        /// The respond event.
        /// </summary>
        private System.Threading.AutoResetEvent respondEvent = new System.Threading.AutoResetEvent(false);

        /// <summary>
        /// Initializes a new instance of the <see cref="DMSMessageHandler"/> class.
        /// </summary>
        /// <param name="franchise">The franchise.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="delayMessagesBy">The delay messages by.</param>
        public DMSMessageHandler(string franchise, Belrera.DMSIntegration.Data.DmsConnection settings, int delayMessagesBy)
        {
            // Only the first MmpSettings entry is read, so settings must hold at least one entry.
            // Its Version string chooses which protocol definition builds the specification below.
            string mmpVer = settings.MmpSettings[0].Version;

            // Every known version is compared and the loop never stops early, so if several
            // entries share the same version string, the last one builds the specification.
            foreach (Belrera.DMSIntegration.MMP.MmpVersionInfo info in Belrera.DMSIntegration.MMP.MicrocatMessagingProtocol.GetMmpVersions())
            {
                if (info.Version == mmpVer)
                {
                    // Every later CreateMessage call, for requests and responses alike, goes
                    // through this specification, so it has to exist before any message is handled
                    // or sent.
                    specification = new Belrera.DMSIntegration.MMP.Specification(settings, info, Belrera.DMSIntegration.Data.MMPDirections.DMS2MicroCAT);
                }
            }

            // The connection type text of the first ConnectionSettings entry is parsed to the
            // enum, with MmpConnectToServer passed as the fallback value. Only MmpFileTransfer
            // selects the file-based transport.
            if (Belrera.Common.EnumHelper.StringToEnum<Belrera.DMSIntegration.Data.DmsConnectionTypes>(
                settings.ConnectionSettings[0].ConnectionType, Belrera.DMSIntegration.Data.DmsConnectionTypes.MmpConnectToServer) == Belrera.DMSIntegration.Data.DmsConnectionTypes.MmpFileTransfer)
            {
                protocol = new Belrera.DMSIntegration.MMP.FileTransferProtocol(specification);
            }
            else
            {
                // Every other connection type, including the fallback MmpConnectToServer, uses the
                // TCP/IP transport built on the same specification.
                protocol = new Belrera.DMSIntegration.MMP.TCPIP(specification, null);
            }

            // The 20 here is only the starting capacity of the queue. The bound of twenty records
            // is kept by addMessageToHistory, which drops the oldest record before adding a new
            // one.
            messageHistoryQueue = new System.Collections.Queue(20);
            // Number of milliseconds that ProcessMessage sleeps before returning each response
            // while AutoRespond is true; zero or a negative value means no pause. The two-argument
            // constructor passes 0.
            messageDelay = delayMessagesBy;
            // All lookups in the handlers read this DmsData instance. Assigning DmsDataSource
            // later swaps it for every message handled after that.
            dmsData = new Data.DmsData();
        }
        #region Methods

        /// <summary>
        /// Gets the customer the with account.
        /// </summary>
        /// <param name="customerAccount">The customer account.</param>
        /// <returns>The customers</returns>
        public System.Collections.Generic.Dictionary<Belrera.DMSIntegration.Data.CustomerResultTableColumns, string> GetCustomer(string customerAccount)
        {
            // The dictionary stays empty when no customer matches, so callers must test for keys
            // rather than expect all eight of them.
            var result = new System.Collections.Generic.Dictionary<Belrera.DMSIntegration.Data.CustomerResultTableColumns, string>();

            // getCustomers falls back to a substring match, so an account of 12 with no exact hit
            // can return the customer whose account is 123. Only the first returned row is used.
            Data.DmsData.CustomersRow[] customerRows = getCustomers(Belrera.DMSIntegration.Data.CustomerInquiryTypes.AccountNumber, customerAccount);

            if (customerRows != null && customerRows.Length >= 1)
            {
                result.Add(Belrera.DMSIntegration.Data.CustomerResultTableColumns.CustomerName, customerRows[0].Name);
                result.Add(Belrera.DMSIntegration.Data.CustomerResultTableColumns.TaxCode, customerRows[0].TaxCode);
                result.Add(Belrera.DMSIntegration.Data.CustomerResultTableColumns.TaxNumber, customerRows[0].TaxNumber);
                result.Add(Belrera.DMSIntegration.Data.CustomerResultTableColumns.VIN, customerRows[0].VIN);

                // The vehicle is looked up by the customer's VIN with an exact match. The four
                // vehicle keys are added only when a vehicle row is found, so a customer without a
                // vehicle yields just the four customer entries.
                Data.DmsData.VehiclesRow[] vehicles = getVehicles(Belrera.DMSIntegration.Data.VehicleSearchFields.VIN, customerRows[0].VIN);

                if (vehicles != null && vehicles.Length > 0)
                {
                    // Null vehicle columns are mapped to empty strings, so each vehicle key is
                    // present whenever a vehicle row exists. The same pattern repeats for the
                    // chassis, SIDO and vehicle line columns below.
                    if (vehicles[0].IsRegistrationNumberNull())
                    {
                        result.Add(Belrera.DMSIntegration.Data.CustomerResultTableColumns.RegistrationNumber, string.Empty);
                    }
                    else
                    {
                        result.Add(Belrera.DMSIntegration.Data.CustomerResultTableColumns.RegistrationNumber, vehicles[0].RegistrationNumber);
                    }

                    if (vehicles[0].IsChassisNumberNull())
                    {
                        result.Add(Belrera.DMSIntegration.Data.CustomerResultTableColumns.ChassisNumber, string.Empty);
                    }
                    else
                    {
                        result.Add(Belrera.DMSIntegration.Data.CustomerResultTableColumns.ChassisNumber, vehicles[0].ChassisNumber);
                    }

                    if (vehicles[0].IsSidoNumberNull())
                    {
                        result.Add(Belrera.DMSIntegration.Data.CustomerResultTableColumns.SIDONumber, string.Empty);
                    }
                    else
                    {
                        result.Add(Belrera.DMSIntegration.Data.CustomerResultTableColumns.SIDONumber, vehicles[0].SidoNumber);
                    }

                    if (vehicles[0].IsVehicleLineNull())
                    {
                        result.Add(Belrera.DMSIntegration.Data.CustomerResultTableColumns.VehicleLine, string.Empty);
                    }
                    else
                    {
                        result.Add(Belrera.DMSIntegration.Data.CustomerResultTableColumns.VehicleLine, vehicles[0].VehicleLine);
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Collects the account number of every customer row in the current data source, in the
        /// order that Select returns them. An empty Customers table gives an empty array.
        /// </summary>
        public string[] GetCustomerAccountsList()
        {
            System.Collections.Generic.List<string> customerAccountNumbers = new System.Collections.Generic.List<string>();
            // Reads through the DmsDataSource property, which returns the same data set that the
            // message handlers use.
            foreach (Data.DmsData.CustomersRow customer in DmsDataSource.Customers.Select())
            {
                customerAccountNumbers.Add(customer.AccountNumber);
            }
            return customerAccountNumbers.ToArray();
        }

        /// <summary>
        /// Sends the header.
        /// </summary>
        /// <param name="customerAccountNumber">The customer account number.</param>
        /// <param name="vin">The vin.</param>
        /// <param name="rego">The rego.</param>
        /// <param name="salesmanId">The salesman id.</param>
        /// <param name="orderType">Type of the order.</param>
        /// <param name="orderNumber">The order number.</param>
        /// <param name="pickingSlipNumber">The picking slip number.</param>
        /// <param name="action">The action.</param>
        /// <param name="actionText">The action text.</param>
        /// <returns></returns>
        public string SendHeader(
            string customerAccountNumber,
            string vin,
            string rego,
            string salesmanId,
            double orderType,
            string orderNumber,
            string pickingSlipNumber,
            double action,
            string actionText)
        {
            // get customer
            var customer = getCustomers(Belrera.DMSIntegration.Data.CustomerInquiryTypes.AccountNumber, customerAccountNumber);

            // get onlysales vehicle if available
            var vehicle = getVehicles(Belrera.DMSIntegration.Data.VehicleSearchFields.VIN, vin);

            // parameter
            var param = new System.Collections.Hashtable()
            {
                { "transactionnumber", transactionNumber++ },
                { "errorstatus", "OK" },
                { "salesmanidnumber", salesmanId },
                { Belrera.DMSIntegration.Data.OrderTransferStartFields.OrderNumber.ToString().ToLower(), orderNumber },
                { Belrera.DMSIntegration.Data.OrderTransferStartFields.PickingSlipNumber.ToString().ToLower(), pickingSlipNumber },
                { Belrera.DMSIntegration.Data.OrderTransferStartFields.OrderType.ToString().ToLower(), orderType },
                { ActionAttribute, action },
                { "actiontext", actionText }
            };

            // The hashtable seeds the HEADER_REC request. The shared counter is post-incremented,
            // so the first outgoing request of an instance carries 1234 and the next one 1235,
            // whether it is a header or a user request. The order fields are keyed by the
            // lower-cased enum names.
            var message = specification.CreateMessage(Belrera.DMSIntegration.Data.MessageType.Request, "HEADER_REC", param);

            // Only the first matching customer is used, and getCustomers may have found it through
            // a substring match on the account rather than an exact one.
            if (customer != null && customer.Length > 0)
            {
                var row = customer[0];

                // Name, account and VIN come from the customer row rather than from the arguments,
                // so after a partial match the stored account number is the one sent.
                Belrera.DMSIntegration.MMP.MessageUtils.GetField(message, "customername").Value = row.Name;
                Belrera.DMSIntegration.MMP.MessageUtils.GetField(message, "customeraccountnumber").Value = row.AccountNumber;
                Belrera.DMSIntegration.MMP.MessageUtils.GetField(message, VINAttribute).Value = row.VIN;

                // Postal and shipping addresses fill the fields prefixed address and shipping.
                // Either group keeps its created values when the customer has no address of that
                // type.
                addAddress(row, "postal", message.Fields, "address");
                Belrera.DMSIntegration.MMP.MessageUtils.GetField(message, "addressemail").Value = row.Email;
                addAddress(row, "shipping", message.Fields, "shipping");
            }
            else
            {
                // With no matching customer, only the account field is filled, with the value that
                // was passed in.
                Belrera.DMSIntegration.MMP.MessageUtils.GetField(message.Fields, "customeraccountnumber").Value = customerAccountNumber;
            }

            // A vehicle found by exact VIN overrides the VIN already taken from the customer row
            // and adds its registration number.
            if (vehicle != null && vehicle.Length > 0)
            {
                var messageFields = message.Fields;
                Belrera.DMSIntegration.MMP.MessageUtils.GetField(messageFields, RegistrationNumberAttribute).Value = vehicle[0].RegistrationNumber;
                Belrera.DMSIntegration.MMP.MessageUtils.GetField(messageFields, VINAttribute).Value = vehicle[0].VIN;
            }
            else if (vin != null && vin.Length > 0)
            {
                // When no vehicle row exists, a non-empty vin argument still overrides the
                // customer's VIN; a null or empty vin leaves the earlier value in place.
                Belrera.DMSIntegration.MMP.MessageUtils.GetField(message.Fields, VINAttribute).Value = vin;
            }

            // Blocks until the host replies or the protocol gives up waiting. A null reply is
            // treated as a timeout below.
            var responseMessage = protocol.SendMessageAndWait(message);

            if (responseMessage != null)
            {
                // The errorstatus field of the reply is returned converted to a string.
                return (string)Belrera.DMSIntegration.MMP.MessageUtils.GetField(responseMessage, "errorstatus");
            }
            else
            {
                // Returned in place of a status when no reply arrives; sendUserRequest returns the
                // same text in the same case.
                return "Error. Timed out.";
            }
        }

        /// <summary>
        /// Sends the user information.
        /// </summary>
        /// <param name="requestType">Type of the request.</param>
        /// <param name="requestTitle">The request title.</param>
        /// <param name="option1">The option1.</param>
        /// <param name="option2">The option2.</param>
        /// <param name="option3">The option3.</param>
        /// <param name="option4">The option4.</param>
        /// <param name="maximumLength">Maximum length of the myValue.</param>
        /// <returns>User response.</returns>
        public string SendUserRequest(double requestType, string requestTitle, string option1, string option2, string option3, string option4, double maximumLength)
        {
            // Passes null as the follow-up message, so only the question itself is sent.
            return sendUserRequest(requestType, requestTitle, option1, option2, option3, option4, maximumLength, null);
        }

        /// <summary>
        /// Has exactly the signature of sendUserRequest, so that method can be bound to it.
        /// </summary>
        private delegate string UserRequestDelegate(double requestType, string requestTitle, string option1, string option2, string option3, string option4, double maximumLength, Belrera.DMSIntegration.MMP.IMMPMessage messageToSendAfter);

        /// <summary>
        /// Sends a USER_REQUEST to the host and blocks for the answer, returning the userresponse
        /// field or the timeout text. When messageToSendAfter is given, it is sent with SendMessage
        /// once the wait ends, whether or not a reply came. Each call consumes one number from the
        /// shared transaction counter.
        /// </summary>
        private string sendUserRequest(double requestType, string requestTitle, string option1, string option2, string option3, string option4, double maximumLength, Belrera.DMSIntegration.MMP.IMMPMessage messageToSendAfter)
        {
            var param = new System.Collections.Hashtable();
            param.Add("transactionnumber", transactionNumber++);
            param.Add("question", requestType);
            param.Add("questiontitle", requestTitle);
            param.Add("errorstatus", "OK");

            var msg = specification.CreateMessage(Belrera.DMSIntegration.Data.MessageType.Request, "USER_REQUEST", param);
            // The questionresponse field holds an array of option fields with at least four slots,
            // since indexes 0 to 3 are written. The four options fill them in order, and an empty
            // string leaves a slot blank.
            var msgType = (Belrera.DMSIntegration.MMP.MessageField[])Belrera.DMSIntegration.MMP.MessageUtils.GetField(msg, "questionresponse").Value;
            msgType[0].Value = option1;
            msgType[1].Value = option2;
            msgType[2].Value = option3;
            msgType[3].Value = option4;

            // The length limit is written as a double. The callers in this class pass 300 or 150.
            Belrera.DMSIntegration.MMP.MessageUtils.GetField(msg, "informationlength").Value = (double)maximumLength;
            var respMessage = protocol.SendMessageAndWait(msg);
            if (messageToSendAfter != null)
            {
                // Sent only after the wait, so it reaches the host after the question has been
                // answered or has timed out.
                protocol.SendMessage(messageToSendAfter);
            }
            if (respMessage != null)
            {
                return (string)Belrera.DMSIntegration.MMP.MessageUtils.GetField(respMessage, "userresponse");
            }
            else
            {
                return "Error. Timed out.";
            }


        }
        #endregion
        #region IMMPMessageHandler Members

        /// <summary>
        /// Gets a value indicating whether [allow multiple connections].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [allow multiple connections]; otherwise, <c>false</c>.
        /// </value>
        public bool AllowMultipleConnections
        {
            // Constant true, whatever the settings say.
            get { return true; }
        }

        /// <summary>
        /// Gets the message history.
        /// </summary>
        /// <value>The message history.</value>
        public System.Collections.Queue MessageHistory
        {
            // Returns the live queue object itself, not a copy. Records added by
            // addMessageToHistory are visible to the holder, and changes made by the holder affect
            // what isLastOrderCancelled sees.
            get { return messageHistoryQueue; }
        }

        /// <summary>
        /// Adds the message to history.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <param name="response">The response.</param>
        public void AddMessageToHistory(Belrera.DMSIntegration.MMP.IMMPMessage request, Belrera.DMSIntegration.MMP.IMMPMessage response)
        {
            // History is filled only through this public call. ProcessMessage does not add to it,
            // so isLastOrderCancelled sees only the pairs that the caller records here.
            addMessageToHistory(request, response);
        }

        /// <summary>
        /// Responds this instance.
        /// </summary>
        public void Respond()
        {
            // Matters only while AutoRespond is false; then it releases one ProcessMessage waiting
            // in WaitOne. An AutoResetEvent lets one waiter through per Set, and a Set with no
            // waiter stays signalled until the next Reset or wait.
            if (!AutoRespond)
            {
                respondEvent.Set();
            }
        }

        /// <summary>
        /// Processes the message.
        /// Inbound data has already been verified.
        /// </summary>
        /// <param name="message">The inbound message.</param>
        /// <param name="handledEventArgs">The handled event args.</param>
        /// <returns>The outbound message.</returns>
        public Belrera.DMSIntegration.MMP.IMMPMessage ProcessMessage(Belrera.DMSIntegration.MMP.IMMPMessage message, Belrera.DMSIntegration.Common.MessageHandledEventArgs handledEventArgs)
        {
            // Names an unnamed calling thread. A thread that already has a name keeps it, because
            // a Thread name can only be assigned once.
            if (System.Threading.Thread.CurrentThread.Name == null || System.Threading.Thread.CurrentThread.Name.Length == 0)
            {
                System.Threading.Thread.CurrentThread.Name = "DMS Message Processor";
            }
            // The args are marked handled before any work is done, so the flag stays true even
            // when building the response throws.
            handledEventArgs.Handled = true;
            // The inbound request is logged before any handler runs, so it appears in the log even
            // if handling fails.
            Belrera.DMSIntegration.MMP.MMPLog.Log(Belrera.DMSIntegration.Data.MMPLogType.Receive, string.Empty, message);


            // Cleared before RequestMessageArrived is raised. A Respond call made by a subscriber
            // during that event is kept for the WaitOne below, while a leftover signal from an
            // earlier message is discarded.
            respondEvent.Reset();

            // Subscribers see the request before any response is built for it.
            RequestMessageArrived?.Invoke(this, message);

            Belrera.DMSIntegration.MMP.IMMPMessage result = null;
            try
            {
                // Requests other than HEADER_REC and USER_REQUEST are passed to
                // HostInitiatedMessage with the same event args. Those two verbs are the ones this
                // class sends itself.
                if (message.Verb != "HEADER_REC" && message.Verb != "USER_REQUEST")
                {

                    HostInitiatedMessage?.Invoke(message, handledEventArgs);
                }

                // Every response starts from the request's transaction number, a Successful
                // errorstatus and action 0. The handlers overwrite these values in the hashtable
                // or in the built message.
                var param = new System.Collections.Hashtable();
                param.Add("transactionnumber", message.TransactionNumber);
                param.Add("errorstatus", Belrera.DMSIntegration.Data.MMPLogOnOffReturnCodes.Successful.ToString());
                param.Add(
                          ActionAttribute,
                          0);

                switch (message.Verb)
                {
                    case "USR_LOGON":
                        result = logOnMessage(message, param);
                        break;
                    case "ORDER_TRA":
                        // A customer name of returnuserrequest, in any letter case, makes the
                        // handler ask the host a sample question before it builds the order
                        // response.
                        if ((Belrera.DMSIntegration.MMP.MessageUtils.GetField(message, "customername").Value).ToString().ToLower() == "returnuserrequest")
                        {
                            // The answer is discarded. The call blocks this request until the host
                            // replies or the wait ends, and it uses up one transaction number.
                            SendUserRequest(1, "Sample User Request from MMP DMS Emulator", "OK", "8", "", "", 300);
                        }
                        // orderTransfer may itself ask the host a question first, depending on
                        // SendUserRequestWhenOrderTransfer.
                        result = orderTransfer(message, param);
                        break;
                    case "USR_LOGOFF":
                        result = logOffMessage(message, param);
                        break;
                    case "MSG_AVAIL":
                    case "MSG_PROMPT":
                        // Both verbs are answered with the base values only.
                        result = systemInquiryMessage(message, param);
                        break;
                    case "CUSTENQ_ACC":
                    case "CUSTENQ_PAR":
                    case "CUSTOMER_ENQ":
                        // All three customer verbs share one handler, which reads its search key
                        // according to the verb.
                        result = customerInquiry(message, param);
                        break;
                    case "PART_ENQ":
                    case "PARTENQ_GEN":
                    case "PARTENQ_ACC":
                        // All three part verbs share one handler; only PARTENQ_GEN skips the
                        // customer account and therefore the pricing.
                        result = partEnquiry(message, param);
                        break;
                    case "VEHICLE_ENQ":
                        result = vehicleEnquiry(message, param);
                        break;
                    case "ORDER_FIN":
                        result = finaliseOrder(message, param);
                        break;
                    default:
                        // Verbs not listed above still get a response of the same verb carrying
                        // the base values.
                        result = specification.CreateMessage(Belrera.DMSIntegration.Data.MessageType.Response, message.Verb, param);
                        break;
                }

                if (AutoRespond)
                {
                    // For example, a messageDelay of 500 holds each response for half a second
                    // before it is returned.
                    if (messageDelay > 0)
                    {
                        System.Threading.Thread.Sleep(messageDelay);
                    }
                }
                else
                {
                    // With AutoRespond off, the thread blocks here with no timeout until Respond
                    // sets the event.
                    respondEvent.WaitOne();
                }


                // Raised only after the delay or the release, just before the response is handed
                // back. It is not raised when building the response throws.
                ResponseMessageSent?.Invoke(this, result);


                return result;
            }
            catch (System.Exception ex)
            {
                // Any failure is rethrown with the verb in its message and the original exception
                // as the inner exception.
                throw new System.Exception(string.Format("Failed to build the response for {0} ", message.Verb), ex);
            }
            finally
            {
                // Runs on success and on failure alike. After a failure, result may be null or a
                // response that was already built, and that value is logged as transmitted.
                Belrera.DMSIntegration.MMP.MMPLog.Log(Belrera.DMSIntegration.Data.MMPLogType.Transmit, string.Empty, result);
            }
        }

        #endregion

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// 	<para>A <see cref="System.String"/> that represents this instance.</para>
        /// </returns>
        public override string ToString()
        {
            // Fixed display text, independent of the settings or the data.
            return "Dummy DMS Message Handler";
        }

        /// <summary>
        /// Adds a message and its receipt to the history queue.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="response"></param>
        private void addMessageToHistory(Belrera.DMSIntegration.MMP.IMMPMessage request, Belrera.DMSIntegration.MMP.IMMPMessage response)
        {
            // if full, dump the oldest message to make way for the new one
            if (messageHistoryQueue.Count >= 20)
            {
                // For example, with 20 records queued, the oldest is dequeued before the 21st is
                // added, so at most 20 remain.
                messageHistoryQueue.Dequeue();
            }

            // Request and response are stored together; isLastOrderCancelled relies on this when
            // it reads record.Request.
            var history = new Belrera.DMSIntegration.MMP.MessageHistoryRecord(request, response);

            // add the message at the end
            messageHistoryQueue.Enqueue(history);

            if (MessageHandled != null)
            {
                // Subscribers are notified after the record is queued, so the record is already in
                // MessageHistory when they run.
                MessageHandled(history);
            }
        }

        /// <summary>
        /// Escapes a value for use inside a quoted data table filter.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The escaped value.</returns>
        private static string escapeFilterValue(string value)
        {
            // Doubling single quotes keeps a value from ending the quoted literal in a DataTable
            // filter; for example, it's becomes it''s. A null value is passed through as null.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Escapes a value for use inside a quoted LIKE pattern of a data table filter.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The escaped value.</returns>
        private static string escapeLikeValue(string value)
        {
            // A null value is passed through unchanged, as in escapeFilterValue.
            if (value == null)
            {
                return null;
            }

            // The output is at least as long as the input, so its length is a fair starting
            // capacity.
            var builder = new System.Text.StringBuilder(value.Length);
            foreach (char character in value)
            {
                // In LIKE patterns the wildcards star and percent, and both brackets, are wrapped
                // in brackets so they match literally; for example a*b becomes a[*]b, and [x]
                // becomes [[]x[]].
                if (character == '*' || character == '%' || character == '[' || character == ']')
                {
                    builder.Append('[').Append(character).Append(']');
                }
                else if (character == '\'')
                {
                    // The quote is doubled, as in escapeFilterValue, because the pattern also sits
                    // inside a quoted literal.
                    builder.Append("''");
                }
                else
                {
                    builder.Append(character);
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Logons the message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        private Belrera.DMSIntegration.MMP.IMMPMessage logOnMessage(Belrera.DMSIntegration.MMP.IMMPMessage message, System.Collections.Hashtable parameters)
        {
            Belrera.DMSIntegration.MMP.IMMPMessage response = null;
            // Both fields are read by name from the request and cast to string.
            string userName = (string)message[NameAttribute].Value;
            string password = (string)message[PasswordAttribute].Value;

            // Exact, escaped match on the Name column of Users; only the first match is checked.
            var users = dmsData.Users.Select(string.Format("Name='{0}'", escapeFilterValue(userName)));
            if (users == null || users.Length == 0)
            {
                // Writing into the shared hashtable before CreateMessage puts this code into the
                // built response.
                parameters["errorstatus"] = Belrera.DMSIntegration.Data.MMPLogOnOffReturnCodes.UnknownUser.ToString();
                response = specification.CreateMessage(Belrera.DMSIntegration.Data.MessageType.Response, message.Verb, parameters);
            }
            else
            {
                // If the first row is not a UsersRow, neither branch runs and null is returned as
                // the response.
                if (users[0] is Data.DmsData.UsersRow)
                {
                    var user = users[0] as Data.DmsData.UsersRow;
                    // An empty password is refused even when the stored password is empty too.
                    // Otherwise the comparison is an exact, case-sensitive string comparison.
                    if (password == string.Empty || password != user.Password)
                    {
                        parameters["errorstatus"] = Belrera.DMSIntegration.Data.MMPLogOnOffReturnCodes.IncorrectLogonPassword.ToString();
                        response = specification.CreateMessage(Belrera.DMSIntegration.Data.MessageType.Response, message.Verb, parameters);
                    }
                    else
                    {
                        // A correct password returns the base values with a Successful status.
                        response = specification.CreateMessage(Belrera.DMSIntegration.Data.MessageType.Response, message.Verb, parameters);
                    }
                }
            }
            return response;
        }

        /// <summary>
        /// Logs the off message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        private Belrera.DMSIntegration.MMP.IMMPMessage logOffMessage(Belrera.DMSIntegration.MMP.IMMPMessage message, System.Collections.Hashtable parameters)
        {
            // Applies the same user and password checks as logOnMessage, with the same error
            // codes. No session state is kept, so a log-off is only a successful check.
            Belrera.DMSIntegration.MMP.IMMPMessage response = null;
            string userName = (string)message[NameAttribute].Value;
            string password = (string)message[PasswordAttribute].Value;

            var users = dmsData.Users.Select(string.Format("Name='{0}'", escapeFilterValue(userName)));
            if (users == null || users.Length == 0)
            {
                // An unknown user name gives UnknownUser before any password is compared.
                parameters["errorstatus"] = Belrera.DMSIntegration.Data.MMPLogOnOffReturnCodes.UnknownUser.ToString();
                response = specification.CreateMessage(Belrera.DMSIntegration.Data.MessageType.Response, message.Verb, parameters);
            }
            else
            {
                var user = users[0] as Data.DmsData.UsersRow;
                if (password == string.Empty || password != user.Password)
                {
                    parameters["errorstatus"] = Belrera.DMSIntegration.Data.MMPLogOnOffReturnCodes.IncorrectLogonPassword.ToString();
                    response = specification.CreateMessage(Belrera.DMSIntegration.Data.MessageType.Response, message.Verb, parameters);
                }
                else
                {
                    response = specification.CreateMessage(Belrera.DMSIntegration.Data.MessageType.Response, message.Verb, parameters);
                }
            }
            return response;
        }

        /// <summary>
        /// Systems the inquiry message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        private Belrera.DMSIntegration.MMP.IMMPMessage systemInquiryMessage(Belrera.DMSIntegration.MMP.IMMPMessage message, System.Collections.Hashtable parameters)
        {
            // Returns the base response unchanged; the hashtable already carries the transaction
            // number, the Successful status and action 0.
            return specification.CreateMessage(Belrera.DMSIntegration.Data.MessageType.Response, message.Verb, parameters);
        }

        /// <summary>
        /// Customers the specified message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        private Belrera.DMSIntegration.MMP.IMMPMessage customerInquiry(Belrera.DMSIntegration.MMP.IMMPMessage message, System.Collections.Hashtable parameters)
        {
            Belrera.DMSIntegration.MMP.IMMPMessage result = null;

            // The response is built first so that its customerrecords collection can be filled in
            // place.
            result = specification.CreateMessage(Belrera.DMSIntegration.Data.MessageType.Response, message.Verb, parameters);

            Belrera.DMSIntegration.Data.CustomerInquiryTypes type = Belrera.DMSIntegration.Data.CustomerInquiryTypes.Name;
            string inquryText = string.Empty;

            // Each verb supplies the search key differently: CUSTOMER_ENQ sends the type as a
            // number, CUSTENQ_PAR searches by name and CUSTENQ_ACC by account.
            if (message.Verb == "CUSTOMER_ENQ")
            {
                // The numeric field arrives as a double and is narrowed to int before the enum
                // cast; for example, 1.0 becomes enum value 1.
                type = (Belrera.DMSIntegration.Data.CustomerInquiryTypes)(int)(double)Belrera.DMSIntegration.MMP.MessageUtils.GetField(message, "inquirytype").Value;
                inquryText = (string)Belrera.DMSIntegration.MMP.MessageUtils.GetField(message, "inquirytext");
            }
            else if (message.Verb == "CUSTENQ_PAR")
            {
                type = Belrera.DMSIntegration.Data.CustomerInquiryTypes.Name;

                // we'll assume that there is a search name that is sent for EXT_CUSTER_INQUIRY
                inquryText = (string)Belrera.DMSIntegration.MMP.MessageUtils.GetField(message, "customername");
            }
            else if (message.Verb == "CUSTENQ_ACC")
            {
                type = Belrera.DMSIntegration.Data.CustomerInquiryTypes.AccountNumber;
                inquryText = (string)Belrera.DMSIntegration.MMP.MessageUtils.GetField(message, "customeraccountnumber");
            }

            int maxRecordsToReturn = 100;
            int.TryParse(Belrera.DMSIntegration.MMP.MessageUtils.GetField(message, "maximumrecordstoreturn").Value.ToString(), out maxRecordsToReturn);

            // getCustomers widens to a substring search, and for names also to the account column,
            // so one inquiry can match many rows.
            var customers = getCustomers(type, inquryText);

            if (customers != null)
            {
                var records = (Belrera.DMSIntegration.MMP.MessageRecordCollection)Belrera.DMSIntegration.MMP.MessageUtils.GetField(result, "customerrecords").Value;

                foreach (var customer in customers)
                {
                    Data.DmsData.VehiclesRow vehicle = null;
                    // The record is added before its fields are set, so a customer whose fields
                    // fail to write still counts toward the limit and toward the record count.
                    var record = records.AddRecord();
                    try
                    {

                        // A failure while writing these three fields is logged, and the loop
                        // carries on with the vehicle and the addresses.
                        Belrera.DMSIntegration.MMP.MessageUtils.GetField(record, "customername").Value = customer.Name;
                        Belrera.DMSIntegration.MMP.MessageUtils.GetField(record, "customeraccountnumber").Value = customer.AccountNumber;
                        Belrera.DMSIntegration.MMP.MessageUtils.GetField(record, VINAttribute).Value = customer.VIN;
                    }
                    catch (System.Exception ex)
                    {
                        Belrera.Common.Log.Error.Exception("Unable to Read the customer data to the fields.", ex);
                    }

                    // Only customers with a VIN get a vehicle lookup, and the first exact VIN
                    // match supplies the registration number.
                    if (customer.VIN != null && customer.VIN.Length > 0)
                    {
                        Data.DmsData.VehiclesRow[] vehicles = getVehicles(Belrera.DMSIntegration.Data.VehicleSearchFields.VIN, customer.VIN);
                        if (vehicles != null && vehicles.Length > 0)
                        {
                            vehicle = vehicles[0];
                            try
                            {
                                Belrera.DMSIntegration.MMP.MessageUtils.GetField(record, RegistrationNumberAttribute).Value = vehicle.RegistrationNumber;
                            }
                            catch (System.Exception ex)
                            {
                                Belrera.Common.Log.Error.Exception("Unable to get customer vehicle registration number.", ex);
                            }
                        }
                    }



                    // Uses the same address and shipping prefixes as SendHeader, here writing into
                    // the record rather than into the message.
                    addAddress(customer, "postal", record, "address");
                    Belrera.DMSIntegration.MMP.MessageUtils.GetField(record, "addressemail").Value = customer.Email;
                    addAddress(customer, "shipping", record, "shipping");


                    // Checked after each add, so with a limit of 2 the loop stops right after the
                    // second record.
                    if (records.Count >= maxRecordsToReturn)
                    {
                        break;
                    }
                }

                // recordcount may be absent from the response layout; it is written only when the
                // specification defines it.
                Belrera.DMSIntegration.MMP.MessageField recordCount = Belrera.DMSIntegration.MMP.MessageUtils.GetField(result, "recordcount");
                if (recordCount != null)
                {
                    recordCount.Value = records.Count;
                }
            }
            else
            {
                Belrera.DMSIntegration.MMP.MessageField recordCount = Belrera.DMSIntegration.MMP.MessageUtils.GetField(result, "recordcount");
                if (recordCount != null)
                {
                    recordCount.Value = 0;
                }
            }

            // An empty collection, from no match or from a null array, sets the status to
            // CustomerNotFound while the rest of the response keeps its base values.
            if (((Belrera.DMSIntegration.MMP.MessageRecordCollection)Belrera.DMSIntegration.MMP.MessageUtils.GetField(result, "customerrecords").Value).Count == 0)
            {
                Belrera.DMSIntegration.MMP.MessageUtils.GetField(result, "errorstatus").Value = Belrera.DMSIntegration.Data.MMPCustomerInquiryReturnCodes.CustomerNotFound.ToString();
            }

            return result;
        }

        /// <summary>
        /// Adds the address.
        /// </summary>
        /// <param name="customer">The customer.</param>
        /// <param name="type">The type.</param>
        /// <param name="message">The message.</param>
        /// <param name="fieldPrefix">The field prefix.</param>
        private void addAddress(Data.DmsData.CustomersRow customer, string type, Belrera.DMSIntegration.MMP.MessageField[] message, string fieldPrefix)
        {
            // get the addresses
            Data.DmsData.AddressesRow[] addresses = (Data.DmsData.AddressesRow[])dmsData.Addresses.Select(
                string.Format("CustomerAccountNumber='{0}' and Type='{1}'", escapeFilterValue(customer.AccountNumber), escapeFilterValue(type)));

            // Only the first address of the requested type is used. With no such address, the
            // fields keep whatever values they already held.
            if (addresses != null && addresses.Length > 0)
            {
                // The contact name is the customer's name, not a value from the address row. Each
                // field name is the prefix plus a suffix; for example, shipping gives
                // shippingstreet1.
                Belrera.DMSIntegration.MMP.MessageUtils.GetField(message, fieldPrefix + "contactname").Value = customer.Name;
                Belrera.DMSIntegration.MMP.MessageUtils.GetField(message, fieldPrefix + "street1").Value = addresses[0].Street1;
                Belrera.DMSIntegration.MMP.MessageUtils.GetField(message, fieldPrefix + "street2").Value = addresses[0].Street2;
                Belrera.DMSIntegration.MMP.MessageUtils.GetField(message, fieldPrefix + "suburb").Value = addresses[0].SuburbCity;
                Belrera.DMSIntegration.MMP.MessageUtils.GetField(message, fieldPrefix + "state").Value = addresses[0].State;
                Belrera.DMSIntegration.MMP.MessageUtils.GetField(message, fieldPrefix + "postcode").Value = addresses[0].PostalCode;
                Belrera.DMSIntegration.MMP.MessageUtils.GetField(message, fieldPrefix + "country").Value = addresses[0].Country;
                Belrera.DMSIntegration.MMP.MessageUtils.GetField(message, fieldPrefix + "phonenumber").Value = addresses[0].PhoneNumber;
                Belrera.DMSIntegration.MMP.MessageUtils.GetField(message, fieldPrefix + "faxnumber").Value = addresses[0].FaxNumber;
            }
        }

        /// <summary>
        /// Parts the enquiry.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        private Belrera.DMSIntegration.MMP.IMMPMessage partEnquiry(Belrera.DMSIntegration.MMP.IMMPMessage message, System.Collections.Hashtable parameters)
        {
            Belrera.DMSIntegration.MMP.IMMPMessage result = null;

            // The response is built first; the part details are written into it below.
            result = specification.CreateMessage(Belrera.DMSIntegration.Data.MessageType.Response, message.Verb, parameters);

            string partNumber = (string)Belrera.DMSIntegration.MMP.MessageUtils.GetField(message, "partnumber");
            string customerAccountNumber = null;
            // Only PART_ENQ and PARTENQ_ACC carry a customer account. PARTENQ_GEN leaves the
            // account null, which later skips pricing.
            switch (message.Verb)
            {
                case "PARTENQ_GEN":
                    // no customer details passed, ignore accounting limitations
                    break;
                case "PART_ENQ":
                case "PARTENQ_ACC":
                    customerAccountNumber = (string)Belrera.DMSIntegration.MMP.MessageUtils.GetField(message, "customeraccountnumber");
                    break;
            }

            bool accountsIncluded = true;
            bool partExists = true;

            // Exact match on Number; the first row supplies all the values reported.
            var items = dmsData.Items.Select(string.Format("Number='{0}'", escapeFilterValue(partNumber)));
            if (items != null && items.Length != 0)
            {
                var item = items[0] as Data.DmsData.ItemsRow;
                // A row that exists but is not flagged MasterFile is still reported in full, and
                // is then marked NotInMasterFile below.
                partExists = item.MasterFile;
                Belrera.DMSIntegration.MMP.MessageUtils.GetField(result, "partnumber").Value = partNumber;
                Belrera.DMSIntegration.MMP.MessageUtils.GetField(result, "partstatus").Value = Belrera.DMSIntegration.Data.MMPSystemInquiryReturnCodes.Successful.ToString();
                Belrera.DMSIntegration.MMP.MessageUtils.GetField(result, "description").Value = item.Description;
                Belrera.DMSIntegration.MMP.MessageUtils.GetField(result, "binlocation1").Value = item.Bin1;
                Belrera.DMSIntegration.MMP.MessageUtils.GetField(result, "binlocation2").Value = item.Bin2;
                // The stock text of both bins is converted to double and summed; for example, 3
                // and 4 report 7.
                Belrera.DMSIntegration.MMP.MessageUtils.GetField(result, "totalstockavailable").Value = (Belrera.Common.GlobalizationHelper.ConvertToDouble(item.StockBin1))
                    + (Belrera.Common.GlobalizationHelper.ConvertToDouble(item.StockBin2));
                Belrera.DMSIntegration.MMP.MessageUtils.GetField(result, "alternatepartnumber").Value = item.AlternateNumber;
                Belrera.DMSIntegration.MMP.MessageUtils.GetField(result, "alternatepartquantity").Value = item.AlternateStock;

                // Prices are given only when the enquiry names a customer account.
                if (message.Verb != "PARTENQ_GEN" && !string.IsNullOrEmpty(customerAccountNumber))
                {
                    // set whatever price level you like to the part
                    setPrice(result, "Retail", 531, "pricelevelname1", "priceexctax1", "priceinctax1", item.Price, item.TaxPercentage, item.AdjustmentPercentage);

                    //added for Returns
                    Belrera.DMSIntegration.MMP.MessageField priceresult = Belrera.DMSIntegration.MMP.MessageUtils.GetField(result, "price");
                    Belrera.DMSIntegration.MMP.MessageField adjustmentRateResult = Belrera.DMSIntegration.MMP.MessageUtils.GetField(result, "adjustmentpercentage");
                    Belrera.DMSIntegration.MMP.MessageField taxRateResult = Belrera.DMSIntegration.MMP.MessageUtils.GetField(result, "taxpercentage");

                    // The raw price and both rates are copied as well, but only into fields that
                    // the response layout defines; the existence checks let them be missing.
                    if (priceresult != null)
                    {
                        priceresult.Value = item.Price;
                    }
                    if (taxRateResult != null)
                    {
                        taxRateResult.Value = item.TaxPercentage;
                    }
                    if (adjustmentRateResult != null)
                    {
                        adjustmentRateResult.Value = item.AdjustmentPercentage;
                    }
                }
            }

            // Error codes are checked in order: unknown part first, then not in the master file. A
            // master-file part that is found keeps the Successful status.
            if (items.Length == 0)
            {
                Belrera.DMSIntegration.MMP.MessageUtils.GetField(result, "errorstatus").Value = Belrera.DMSIntegration.Data.MMPPartInquiryErrors.UnknownPart.ToString();
            }
            else if (!partExists)
            {
                Belrera.DMSIntegration.MMP.MessageUtils.GetField(result, "errorstatus").Value = Belrera.DMSIntegration.Data.MMPPartInquiryErrors.NotInMasterFile.ToString();
            }
            else if (!accountsIncluded && customerAccountNumber != null && customerAccountNumber.Length > 0)
            {
                Belrera.DMSIntegration.MMP.MessageUtils.GetField(result, "errorstatus").Value = Belrera.DMSIntegration.Data.MMPPartInquiryErrors.PartUnavailable.ToString();
            }

            return result;
        }

        /// <summary>
        /// Gets the customers.
        /// </summary>
        /// <param name="inquiryType">Type of the inquiry.</param>
        /// <param name="inquiryText">The inquiry text.</param>
        /// <returns></returns>
        private Data.DmsData.CustomersRow[] getCustomers(Belrera.DMSIntegration.Data.CustomerInquiryTypes inquiryType, string inquiryText)
        {
            // First step: an exact match on the column named by the enum, so the enum's ToString
            // must equal a column name in Customers.
            var customers = dmsData.Customers.Select(string.Format("{0}='{1}'", inquiryType.ToString(), escapeFilterValue(inquiryText)));
            if (customers == null || customers.Length == 0)
            {
                // try LIKE
                customers = dmsData.Customers.Select(string.Format("{0} like '%{1}%'", inquiryType.ToString(), escapeLikeValue(inquiryText)));
                // Second step: a substring LIKE. For example, inquiry text abc with no exact hit
                // matches any value that contains abc.
                if (customers == null || customers.Length == 0)
                {
                    // if not found and type is name, try the account.
                    if (inquiryType == Belrera.DMSIntegration.Data.CustomerInquiryTypes.Name)
                    {
                        // Third step, for name searches only: the same substring is retried
                        // against AccountNumber, so a name enquiry for 12 can return the customer
                        // with account 123.
                        customers = dmsData.Customers.Select(string.Format("{0} like '%{1}%'", Belrera.DMSIntegration.Data.CustomerInquiryTypes.AccountNumber.ToString(), escapeLikeValue(inquiryText)));
                    }
                }
            }
            // The as cast yields null when the array is not of the typed row type, and callers
            // treat null like no match.
            return customers as Data.DmsData.CustomersRow[];
        }

        /// <summary>
        /// Gets the vehicles.
        /// </summary>
        /// <param name="inquiryType">Type of the inquiry.</param>
        /// <param name="inquiryText">The inquiry text.</param>
        /// <returns></returns>
        private Data.DmsData.VehiclesRow[] getVehicles(Belrera.DMSIntegration.Data.VehicleSearchFields inquiryType, string inquiryText)
        {
            // Exact match only, unlike getCustomers, with the enum name used as the column name.
            var vehicles = dmsData.Vehicles.Select(string.Format("{0}='{1}'", inquiryType.ToString(), escapeFilterValue(inquiryText)));
            return vehicles as Data.DmsData.VehiclesRow[];
        }

        /// <summary>
        /// Sets the price.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="name">The name.</param>
        /// <param name="lexiconId">The lexicon id.</param>
        /// <param name="priceFieldName">Name of the price field.</param>
        /// <param name="priceFieldExc">The price field exc.</param>
        /// <param name="priceFieldInc">The price field inc.</param>
        /// <param name="priceExc">The price exc.</param>
        /// <param name="taxRate">The tax rate.</param>
        /// <param name="adjustmentRate">The adjustment rate.</param>
        private void setPrice(Belrera.DMSIntegration.MMP.IMMPMessage message, string name, int lexiconId, string priceFieldName, string priceFieldExc, string priceFieldInc, double priceExc, double taxRate, double adjustmentRate)
        {
            // customerprice is the one field name that skips the price-level label. Every other
            // name gets the label when the field exists.
            if (priceFieldName != "customerprice")
            {
                Belrera.DMSIntegration.MMP.MessageField pricelevelname = Belrera.DMSIntegration.MMP.MessageUtils.GetField(message, priceFieldName);
                if (pricelevelname != null)
                {
                    pricelevelname.Value = name;
                }
            }
            Belrera.DMSIntegration.MMP.MessageField exc = Belrera.DMSIntegration.MMP.MessageUtils.GetField(message, priceFieldExc);
            // The adjustment is a percentage applied before tax: a price of 100 with a rate of 10
            // becomes 110, and a rate of -10 gives 90.
            if (adjustmentRate != 0)
            {
                priceExc = priceExc + (priceExc * adjustmentRate / 100);
            }

            if (exc != null)
            {
                exc.Value = priceExc;
            }

            Belrera.DMSIntegration.MMP.MessageField inc = Belrera.DMSIntegration.MMP.MessageUtils.GetField(message, priceFieldInc);

            if (inc != null)
            {
                // Tax is applied to the adjusted price, so 110 with a tax rate of 10 gives 121.
                // The adjustment therefore shows in both the exclusive and the inclusive price.
                inc.Value = priceExc + (priceExc * taxRate / 100);
            }
        }

        #region Order Transfer

        /// <summary>
        /// Orders the transfer.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        private Belrera.DMSIntegration.MMP.IMMPMessage orderTransfer(Belrera.DMSIntegration.MMP.IMMPMessage message, System.Collections.Hashtable parameters)
        {
            // When enabled, the host is asked for confirmation first. Any answer other than
            // exactly OK, including the timeout text, produces the ORCA response.
            if (tryGetUserResponse() == "OK")
                return orderTransferResponse(message, parameters);
            else
                return orderTransferORCAResponse(message, parameters);
        }

        /// <summary>
        /// Returns OK without contacting the host while SendUserRequestWhenOrderTransfer is false.
        /// Otherwise it sends an OK/CANCEL question and returns the host's answer or the timeout
        /// text. That request goes out while the host's own ORDER_TRA is still waiting for its
        /// response.
        /// </summary>
        private string tryGetUserResponse()
        {
            if (!SendUserRequestWhenOrderTransfer)
            {
                return "OK";
            }
            else
            {
                return sendUserRequest(0, "Do you want to add this to order?(MMPTEST)", "OK", "CANCEL", "", "", 150, null);
            }
        }

        /// <summary>
        /// Builds a response that refuses the transfer: action 0 and the literal status ORCA, with
        /// no item results.
        /// </summary>
        private Belrera.DMSIntegration.MMP.IMMPMessage orderTransferORCAResponse(Belrera.DMSIntegration.MMP.IMMPMessage message, System.Collections.Hashtable parameters)
        {
            Belrera.DMSIntegration.MMP.IMMPMessage result = specification.CreateMessage(Belrera.DMSIntegration.Data.MessageType.Response, message.Verb, parameters);
            Belrera.DMSIntegration.MMP.MessageUtils.GetField(result, ActionAttribute).Value = 0;
            Belrera.DMSIntegration.MMP.MessageUtils.GetField(result, "errorstatus").Value = "ORCA";
            return result;
        }

        /// <summary>
        /// Builds the full order transfer response. Checks run in a fixed order (order state,
        /// customer account, customer name), and the first failure returns at once with its
        /// errorstatus and action 0. Only when all of them pass is the action chosen; actions 2 and
        /// 3 then fill one item result per requested line, using stock and prices from the Items
        /// table.
        /// </summary>
        private Belrera.DMSIntegration.MMP.IMMPMessage orderTransferResponse(Belrera.DMSIntegration.MMP.IMMPMessage message, System.Collections.Hashtable parameters)
        {

            Belrera.DMSIntegration.MMP.IMMPMessage result = null;
            result = specification.CreateMessage(Belrera.DMSIntegration.Data.MessageType.Response, message.Verb, parameters);

            // ordertype arrives as a double and is converted to int by rounding to the nearest
            // whole number.
            var orderType = System.Convert.ToInt32((double)(Belrera.DMSIntegration.MMP.MessageUtils.GetField(message, "ordertype").Value));
            string salesmanId = (Belrera.DMSIntegration.MMP.MessageUtils.GetField(message, "salesmanidnumber").Value).ToString();
            string orderNumber = (Belrera.DMSIntegration.MMP.MessageUtils.GetField(message, "ordernumber").Value).ToString();
            string customerAccountNumber = (Belrera.DMSIntegration.MMP.MessageUtils.GetField(message, "customeraccountnumber").Value).ToString();
            string customerName = (Belrera.DMSIntegration.MMP.MessageUtils.GetField(message, "customername").Value).ToString();



            // Written to the response before validation, so every early return carries action 0.
            int action = 0; // default

            // update response for any errors
            Belrera.DMSIntegration.MMP.MessageUtils.GetField(result, ActionAttribute).Value = action;

            // An order that fails its check has its errorstatus set inside isCorrectOrder; the
            // response is returned as it stands.
            if (!isCorrectOrder(orderType, orderNumber, ref result))
            {
                return result;
            }

            var messageOrderItemList = (Belrera.DMSIntegration.MMP.MessageRecordCollection)message["orderitemlist"].Value;

            // The account is checked before the name, and an empty value skips that check. Both
            // checks go through getCustomers, so partial matches count.
            if (!isCorrectCustomer(Belrera.DMSIntegration.Data.CustomerInquiryTypes.AccountNumber, customerAccountNumber, messageOrderItemList, ref result))
            {
                return result;
            }

            if (!isCorrectCustomer(Belrera.DMSIntegration.Data.CustomerInquiryTypes.Name, customerName, messageOrderItemList, ref result))
            {
                return result;
            }


            // The action depends only on the order type and the order number.
            action = getOrderAction(message.Verb, orderType, orderNumber);

            try
            {
                // If writing the action fails, the local action falls back to 0, so no item
                // results are built.
                Belrera.DMSIntegration.MMP.MessageUtils.GetField(result, ActionAttribute).Value = action;
            }
            catch
            {
                action = 0;
            }

            switch (action)
            {
                // Only actions 2 and 3 report items. Actions 0 and 1 return the response with only
                // the action and the status.
                case 2:
                case 3:
                    {
                        // items could be added or updated to the order
                        var resultOrderItemList = (Belrera.DMSIntegration.MMP.MessageRecordCollection)Belrera.DMSIntegration.MMP.MessageUtils.GetField(result, Belrera.DMSIntegration.Data.OrderTransferResultFields.ItemResults.ToString().ToLower()).Value;

                        // Request records are read by position: 0 is the part number, 1 the
                        // quantity, 2 the price change reason and 3 the comment code.
                        for (int i = 0; i < messageOrderItemList.Count; ++i)
                        {
                            var item = messageOrderItemList[i];
                            string partNumber = item[0].Value.ToString();
                            // The quantity text is converted to double, so fractional quantities
                            // are kept.
                            double quantity = Belrera.Common.GlobalizationHelper.ConvertToDouble(item[1].Value.ToString());
                            string priceChangeReason = item[2].Value.ToString();
                            string commentCode = item[3].Value.ToString();

                            // get the resulting backorder/supercede quantities.
                            var parts = dmsData.Items.Select(string.Format("Number='{0}'", escapeFilterValue(partNumber)));
                            Data.DmsData.ItemsRow part = null;
                            if (parts != null && parts.Length > 0)
                            {
                                part = parts[0] as Data.DmsData.ItemsRow;

                            }

                            // One result record is added per requested line, whether the part is
                            // found or not, so the result and request lists line up by index.
                            var resultItem = resultOrderItemList.AddRecord();
                            if (part != null)
                            {
                                // The customer price is the plain Price, without the adjustment or
                                // tax that setPrice applies in part enquiries. It is sent only
                                // when an account was given.
                                if (!string.IsNullOrEmpty(customerAccountNumber))
                                {
                                    double priceExc = part.Price;

                                    //added for Returns
                                    resultItem[(int)Belrera.DMSIntegration.Data.OrderTransferResultFields.CustomerPrice].Value = Belrera.Common.GlobalizationHelper.ConvertToDouble(priceExc.ToString());
                                }

                                // Bin stock is stored as text and parsed as whole numbers.
                                int stockBin1 = int.Parse(part.StockBin1);
                                int stockBin2 = int.Parse(part.StockBin2);

                                // LocalPartNumber wins when it is set; otherwise Number is
                                // reported.
                                if (part.LocalPartNumber != null && part.LocalPartNumber != string.Empty)
                                    resultItem[(int)Belrera.DMSIntegration.Data.OrderTransferResultFields.PartNumber].Value = part.LocalPartNumber;
                                else if (part.Number != null && part.Number.Length > 0)
                                    resultItem[(int)Belrera.DMSIntegration.Data.OrderTransferResultFields.PartNumber].Value = part.Number;

                                // The confirmed quantity is the smaller of requested and stocked:
                                // with 3 and 2 in the bins, a request of 4 confirms 4 and a
                                // request of 7 confirms 5.
                                if ((stockBin1 + stockBin2) > quantity)
                                {
                                    resultItem[(int)Belrera.DMSIntegration.Data.OrderTransferResultFields.ConfirmedQuantity].Value = quantity;
                                }
                                else
                                {
                                    resultItem[(int)Belrera.DMSIntegration.Data.OrderTransferResultFields.ConfirmedQuantity].Value = stockBin1 + stockBin2;
                                }

                                // Result records shorter than five fields have no rate columns, so
                                // the rates are written only to longer records.
                                if (resultItem.Length >= 5)
                                {
                                    // NOTE: in later version, always send both discount and tax
                                    resultItem[(int)Belrera.DMSIntegration.Data.OrderTransferResultFields.DiscountPercentage].Value = part.AdjustmentPercentage;
                                    resultItem[(int)Belrera.DMSIntegration.Data.OrderTransferResultFields.TaxCodePercentage].Value = part.TaxPercentage;
                                }
                            }
                            else
                            {
                                /* This is a simplication for the emulator, not all parts that are queried will come back as valid, but we have no way to indicate this
                                 * to the host, so to avoid supers/BO at the cost of an unsold BO, we will respond to all parts as valid.
                                 */
                                resultItem[0].Value = item[0].Value;
                                // Positions 1 and 2 of the result record are set to zero for a
                                // part that is not in Items.
                                resultItem[1].Value = 0;
                                resultItem[2].Value = 0;

                                if (resultItem.Length >= 5)
                                {
                                    // The rates come from positions 9 and 10 of the request line.
                                    // Text that does not convert becomes NaN, and NaN or zero is
                                    // stored as 0, so abc yields 0 while 12.5 yields 12.5.
                                    double adjustmentRate = Belrera.Common.GlobalizationHelper.ConvertToDouble(item[9].Value.ToString(), double.NaN);
                                    double taxRate = Belrera.Common.GlobalizationHelper.ConvertToDouble(item[10].Value.ToString(), double.NaN);
                                    if (double.IsNaN(adjustmentRate) || adjustmentRate == 0)
                                    {
                                        adjustmentRate = 0;
                                    }
                                    if (double.IsNaN(taxRate) || taxRate == 0)
                                    {
                                        taxRate = 0;
                                    }

                                    resultItem[(int)Belrera.DMSIntegration.Data.OrderTransferResultFields.DiscountPercentage].Value = adjustmentRate;
                                    resultItem[(int)Belrera.DMSIntegration.Data.OrderTransferResultFields.TaxCodePercentage].Value = taxRate;
                                }
                            }
                        }
                    }
                    break;
            }

            return result;
        }

        /// <summary>
        /// Gets the order action.
        /// </summary>
        /// <param name="verb">The verb.</param>
        /// <param name="orderType">Type of the order.</param>
        /// <param name="orderNumber">The order number.</param>
        /// <returns></returns>
        private int getOrderAction(string verb, int orderType, string orderNumber)
        {
            // Order types not listed below keep action 0.
            int action = 0;
            try
            {
                switch (orderType)
                {
                    // Picking slips, type 2, always get action 2.
                    case 2: // picking slip
                        {
                            action = 2;
                            break;
                        }
                    // invoice
                    // credit
                    case 1:
                    case 4:
                        {
                            // For order types 1 and 4, only the order number 54321 gets action 3;
                            // every other number gets 0.
                            if (orderNumber == "54321")
                            {
                                action = 3;
                                break;
                            }
                            else
                            {
                                action = 0;
                                break;
                            }
                        }

                    // ORCA, order delay time elapsed and the order related to job to be locked
                    case 3:
                        {
                            // Order type 3 gets action 1.
                            action = 1;
                            break;
                        }
                    // order cancelled
                    case 0:
                        {
                            // Order type 0 gets action 3, the same action that allows items to be
                            // reported.
                            action = 3;
                            break;
                        }
                }
            }
            catch (System.Exception ex)
            {
                // Any exception is logged, and the current action value, 0 unless already set, is
                // returned.
                Belrera.Common.Log.Error.Exception("Unable to get order action.", ex);
            }
            return action;
        }

        /// <summary>
        /// Determines whether [is saleman] [the specified salesman ID].
        /// </summary>
        /// <param name="salesmanID">The salesman ID.</param>
        /// <param name="result">The result.</param>
        /// <returns>
        /// 	<c>true</c> if [is saleman] [the specified salesman ID]; otherwise, <c>false</c>.
        /// </returns>
        private bool isSaleman(string salesmanID, ref Belrera.DMSIntegration.MMP.IMMPMessage result)
        {
            // True when any user has a SalesId equal to salesmanID. The result message is left
            // unchanged.
            bool saleman = true;
            var users = dmsData.Users.Select(string.Format("SalesId='{0}'", escapeFilterValue(salesmanID)));
            if (users == null || users.Length == 0)
            {
                saleman = false;
            }
            return saleman;
        }

        /// <summary>
        /// Determines whether [is correct order] [the specified order type].
        /// </summary>
        /// <param name="orderType">Type of the order.</param>
        /// <param name="orderNumber">The order number.</param>
        /// <param name="result">The result.</param>
        /// <returns>
        /// 	<c>true</c> if [is correct order] [the specified order type]; otherwise, <c>false</c>.
        /// </returns>
        private bool isCorrectOrder(int orderType, string orderNumber, ref Belrera.DMSIntegration.MMP.IMMPMessage result)
        {
            var retValue = true;

            // The order is looked up by exact number in Orders; only the first row counts.
            var orders = dmsData.Orders.Select(string.Format("Number='{0}'", escapeFilterValue(orderNumber)));
            if (orders != null && orders.Length > 0)
            {
                var order = orders[0] as Data.DmsData.OrdersRow;

                // A closed order blocks only invoices, while a cancelled order blocks every order
                // type. An invoice against an order that is both closed and cancelled reports
                // OrderClosed.
                if (orderType == (int)Belrera.DMSIntegration.Data.DMSOrderTypeValue.Invoice && order.Closed)
                {
                    retValue = false;
                    Belrera.DMSIntegration.MMP.MessageUtils.GetField(result, "errorstatus").Value = Belrera.DMSIntegration.Data.MMPOrderTransferReturnCodes.OrderClosed.ToString();
                }
                else if (order.Cancelled)
                {
                    retValue = false;
                    Belrera.DMSIntegration.MMP.MessageUtils.GetField(result, "errorstatus").Value = Belrera.DMSIntegration.Data.MMPOrderTransferReturnCodes.OrderCancelled.ToString();
                }
            }
            else
            {
                // An unknown order number blocks invoices only. Other types pass, so a new picking
                // slip number is accepted.
                if (orderType == (double)Belrera.DMSIntegration.Data.DMSOrderTypeValue.Invoice)
                {
                    retValue = false;
                    Belrera.DMSIntegration.MMP.MessageUtils.GetField(result, "errorstatus").Value = Belrera.DMSIntegration.Data.MMPOrderTransferReturnCodes.OrderNotFound.ToString();
                }
            }
            return retValue;
        }

        /// <summary>
        /// Determines whether [is correct customer] [the specified customer].
        /// </summary>
        /// <param name="inquiryType">Type of the inquiry.</param>
        /// <param name="customer">The customer.</param>
        /// <param name="orderItemList">The order item list.</param>
        /// <param name="result">The result.</param>
        /// <returns>
        /// 	<c>true</c> if [is correct customer] [the specified customer]; otherwise, <c>false</c>.
        /// </returns>
        private bool isCorrectCustomer(Belrera.DMSIntegration.Data.CustomerInquiryTypes inquiryType, string customer, Belrera.DMSIntegration.MMP.MessageRecordCollection orderItemList, ref Belrera.DMSIntegration.MMP.IMMPMessage result)
        {
            var result1 = true;
            // An empty customer value skips the check and passes.
            if (customer != string.Empty && customer.Length > 0)
            {
                // The lookup uses getCustomers, so a partial account or name can match, and only
                // the first match's OpenInvoice flag decides.
                var customers = getCustomers(inquiryType, customer);
                if (customers != null && customers.Length > 0)
                {
                    if (customers[0].OpenInvoice)
                    {
                        Belrera.DMSIntegration.MMP.MessageUtils.GetField(result, "errorstatus").Value = Belrera.DMSIntegration.Data.MMPOrderTransferReturnCodes.CustomerOnOpenInvoice.ToString();
                        result1 = false;
                    }
                }
                else
                {
                    // No match at all fails the check with CustomerNotFound.
                    Belrera.DMSIntegration.MMP.MessageUtils.GetField(result, "errorstatus").Value = Belrera.DMSIntegration.Data.MMPOrderTransferReturnCodes.CustomerNotFound.ToString();
                    result1 = false;
                }
            }
            return result1;
        }

        #endregion

        /// <summary>
        /// Vehicles the enquiry.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        private Belrera.DMSIntegration.MMP.IMMPMessage vehicleEnquiry(Belrera.DMSIntegration.MMP.IMMPMessage message, System.Collections.Hashtable parameters)
        {
            Belrera.DMSIntegration.MMP.IMMPMessage result = null;

            // The response is built first; vehicle records are added into it below.
            result = specification.CreateMessage(Belrera.DMSIntegration.Data.MessageType.Response, message.Verb, parameters);

            Data.DmsData.VehiclesRow[] vehicles = null;

            // Both keys are read from the request. VIN takes priority, and the registration is
            // used only when VIN is empty.
            string vin = (message[VINAttribute].Value).ToString();
            string regoNum = (message[RegistrationNumberAttribute].Value).ToString();

            // When both keys are empty, vehicles stays null and the VehicleNotFound branch runs.
            if (vin != string.Empty)
            {
                vehicles = getVehicles(Belrera.DMSIntegration.Data.VehicleSearchFields.VIN, vin);
            }
            else if (regoNum != string.Empty)
            {
                vehicles = getVehicles(Belrera.DMSIntegration.Data.VehicleSearchFields.RegistrationNumber, regoNum);
            }

            if (vehicles != null && vehicles.Length > 0)
            {
                // The limit from the request caps the rows: 5 matches with a limit of 3 return 3,
                // and recordcount reports the capped number.
                int maxRecordsToReturn = int.Parse(message["maximumrecordstoreturn"].Value.ToString());

                int recordCount = vehicles.Length;
                if (maxRecordsToReturn < recordCount)
                {
                    recordCount = maxRecordsToReturn;
                }

                Belrera.DMSIntegration.MMP.MessageField field = Belrera.DMSIntegration.MMP.MessageUtils.GetField(result, "recordcount");
                if (field != null)
                {
                    field.Value = recordCount;
                }

                var records = (Belrera.DMSIntegration.MMP.MessageRecordCollection)Belrera.DMSIntegration.MMP.MessageUtils.GetField(result, "vehiclerecords").Value;

                for (int index = 0; index < recordCount; index++)
                {
                    var record = records.AddRecord();

                    // Null columns are sent as empty strings, so each record always carries all
                    // four fields.
                    if (vehicles[index].IsRegistrationNumberNull())
                    {
                        Belrera.DMSIntegration.MMP.MessageUtils.GetField(record, RegistrationNumberAttribute).Value = string.Empty;
                    }
                    else
                    {
                        Belrera.DMSIntegration.MMP.MessageUtils.GetField(record, RegistrationNumberAttribute).Value = vehicles[index].RegistrationNumber;
                    }

                    if (vehicles[index].IsVINNull())
                    {
                        Belrera.DMSIntegration.MMP.MessageUtils.GetField(record, VINAttribute).Value = string.Empty;
                    }
                    else
                    {
                        Belrera.DMSIntegration.MMP.MessageUtils.GetField(record, VINAttribute).Value = vehicles[index].VIN;
                    }
                    if (vehicles[index].IsModelCodeNull())
                    {
                        Belrera.DMSIntegration.MMP.MessageUtils.GetField(record, "modelcode").Value = string.Empty;
                    }
                    else
                    {
                        Belrera.DMSIntegration.MMP.MessageUtils.GetField(record, "modelcode").Value = vehicles[index].ModelCode;
                    }
                    if (vehicles[index].IsBuildDateNull())
                    {
                        Belrera.DMSIntegration.MMP.MessageUtils.GetField(record, BuildDateAttribute).Value = string.Empty;
                    }
                    else
                    {
                        // Only the first seven characters of BuildDate are sent, so a stored
                        // BuildDate must hold at least seven characters.
                        Belrera.DMSIntegration.MMP.MessageUtils.GetField(record, BuildDateAttribute).Value = vehicles[index].BuildDate.Substring(0, 7);
                    }
                }
            }
            else
            {
                parameters["recordcount"] = 0;
                // No key, or no matching vehicle, gives VehicleNotFound.
                Belrera.DMSIntegration.MMP.MessageUtils.GetField(result, "errorstatus").Value = Belrera.DMSIntegration.Data.MMPVehicleInquiryReturnCodes.VehicleNotFound.ToString();
            }

            return result;
        }

        /// <summary>
        /// Finalises the order.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        private Belrera.DMSIntegration.MMP.IMMPMessage finaliseOrder(Belrera.DMSIntegration.MMP.IMMPMessage message, System.Collections.Hashtable parameters)
        {
            Belrera.DMSIntegration.MMP.IMMPMessage result = null;

            result = specification.CreateMessage(Belrera.DMSIntegration.Data.MessageType.Response, message.Verb, parameters);

            // The action field is parsed as a whole number; 0 equals FinaliseOrderCancel.
            int action = int.Parse((message[ActionAttribute].Value).ToString());

            // A cancelled last transferred order takes precedence over the requested action.
            // Otherwise 0 gives FinaliseCancelRequired, and any other value, not only
            // FinaliseOrderConfirm, gives Successful.
            if (isLastOrderCancelled())
            {
                result["errorstatus"].Value = Belrera.DMSIntegration.Data.MMPFinaliseOrderReturnCodes.OrderCancelled.ToString();
            }
            else if (action == FinaliseOrderCancel)
            {
                result["errorstatus"].Value = Belrera.DMSIntegration.Data.MMPFinaliseOrderReturnCodes.FinaliseCancelRequired.ToString();
            }
            else
            {
                result["errorstatus"].Value = Belrera.DMSIntegration.Data.MMPFinaliseOrderReturnCodes.Successful.ToString();
            }
            return result;
        }

        /// <summary>
        /// Determines whether [is last order cancelled].
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if [is last order cancelled]; otherwise, <c>false</c>.
        /// </returns>
        private bool isLastOrderCancelled()
        {
            string orderNumber = null;

            // Walks the history from oldest to newest and keeps overwriting, so the most recent
            // ORDER_TRA among the recorded pairs decides.
            foreach (Belrera.DMSIntegration.MMP.MessageHistoryRecord record in messageHistoryQueue)
            {
                if (record.Request.Verb == "ORDER_TRA")
                {
                    orderNumber = (Belrera.DMSIntegration.MMP.MessageUtils.GetField(record.Request, Belrera.DMSIntegration.Data.OrderTransferStartFields.OrderNumber.ToString().ToLower()).Value).ToString();
                }
            }

            // With no ORDER_TRA in the history, or an order number not found in Orders, the result
            // is false.
            if (orderNumber != null)
            {
                var orders = dmsData.Orders.Select(string.Format("Number='{0}'", escapeFilterValue(orderNumber)));
                if (orders != null && orders.Length > 0)
                {
                    var order = orders[0] as Data.DmsData.OrdersRow;
                    // Only the first matching order's Cancelled flag is reported.
                    return order.Cancelled;
                }
            }

            return false;
        }
        #region Properties


        /// <summary>
        /// Gets or sets the dms data source.
        /// </summary>
        /// <value>The dms data source.</value>
        public MMPTest.Data.DmsData DmsDataSource
        {
            get { return dmsData; }
            // Replacing the data set affects every later lookup, including
            // GetCustomerAccountsList.
            set { dmsData = value; }
        }

        public Belrera.DMSIntegration.MMP.IMMPProtocol Protocol
        {
            get { return protocol; }
            // Replacing the protocol changes the transport used by SendHeader and by user
            // requests. Inbound handling in ProcessMessage does not go through it.
            set { protocol = value; }
        }

        public bool IsActivated
        {
            get;
            set;
        }

        /// <summary>
        /// Read by tryGetUserResponse. It is false by default, so order transfers are answered
        /// without asking the host first.
        /// </summary>
        public bool SendUserRequestWhenOrderTransfer
        {
            get;
            set;
        }
        #endregion
    }
}
