/*
 * Simulates the DMS side of an MMP connection: ProcessMessage takes each incoming request, picks a
 * handler by its verb, and builds the response from XML documents that the constructor loads from
 * a data directory and keys by file name. Each named handler first reads the response element for
 * the verb in the Responses document. Its mode attribute either supplies a fixed error status or
 * lets the handler compute an answer from the Customers, Items, Users, Orders, Vehicles and
 * Supersessions documents. SendHeader and SendUserRequest go the other way, building requests that
 * the protocol sends while the caller waits for a reply. A bounded history of request and response
 * pairs, filled through AddMessageToHistory, lets the finalise handler see whether the most
 * recently transferred order is flagged as cancelled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.IO;
using System.Xml;
using Belrera.Common;
using Belrera.Common.Languages;
using Belrera.DMSIntegration.Data;
using Belrera.DMSIntegration.Common;
namespace Belrera.DMSIntegration.MMP
{
    /// <summary>
    /// Handles all incoming MMP messages from DMS.
    /// </summary>
    public class DMSMessageHandler : IMMPMessageHandler
    {
        #region Worker Classes
        /// <summary>
        /// Bundles the arguments of sendUserRequest into one object, because
        /// ParameterizedThreadStart passes a single object to the thread it starts;
        /// orderTransferResponse fills one and sendUserRequestThreaded unpacks it field by field.
        /// </summary>
        private class userRequestParameters
        {
            public double requestType;
            public string requestTitle;
            public string option1;
            public string option2;
            public string option3;
            public string option4;
            public double maximumLength;
            /// <summary>
            /// Response to send once the user has answered; orderTransferResponse puts its already
            /// built order transfer response here.
            /// </summary>
            public IMMPMessage message;
        }
        #endregion
        #region Delegates
        /// <summary>
        /// Has the same parameters and return type as sendUserRequest.
        /// </summary>
        private delegate string UserRequestDelegate(double requestType, string requestTitle, string option1, string option2, string option3, string option4, double maximumLength, IMMPMessage messageToSendAfter);
        #endregion
        #region Constants
        #region Directories
        /// <summary>
        /// An offset from the Xml data directory to where xml response data lies for the Dummy DMS Interface.
        /// </summary>
        public const string XmlDataDirectory = "DMS Data";
        #endregion
        #region Files
        /// <summary>
        /// An offset from the Xml data file for Customers.
        /// </summary>
        public const string XmlCustomerData = "Customers";
        /// <summary>
        /// An offset from the Xml data file for customer who are in Credit Control.
        /// </summary>
        public const string XmlInvalidCustomerData = "InvalidCustomers";
        /// <summary>
        /// An offset from the Xml data file for Items.
        /// </summary>
        public const string XmlItemsData = "Items";
        /// <summary>
        /// An offset from the Xml data file for Users.
        /// </summary>
        public const string XmlUsersData = "Users";
        /// <summary>
        /// An offset from the Xml data file for Orders.
        /// </summary>
        public const string XmlOrdersData = "Orders";
        /// <summary>
        /// An offset from the Xml data file for Vehicles
        /// </summary>
        public const string XmlVehiclesData = "Vehicles";
        /// <summary>
        /// An offset from the Xml data file for Supersessions
        /// </summary>
        public const string XmlSupersessionsData = "Supersessions";
        /// <summary>
        /// An offset from the Xml data file for response data.
        /// </summary>
        public const string XmlResponsesData = "Responses";
        #endregion
        #region Searches
        public const string ResponseSearch = "//response[@verb='";
        /// <summary>
        /// Value of a response element's mode attribute that makes a handler compute its answer
        /// from the data documents.
        /// </summary>
        public const string AutomaticResponse = "automaticresponse";
        /// <summary>
        /// Value of the mode attribute that makes a handler reply with the error status held in the
        /// same element's value attribute, and, for ORDER_TRA, with the action held in its action
        /// attribute.
        /// </summary>
        public const string SpecifiedResponse = "specifiedresponse";
        /// <summary>
        /// XPath prefixes in the same form as ResponseSearch, each to be completed with a quoted
        /// value and a closing bracket.
        /// </summary>
        public const string UserSearch = "//user[@username='";
        public const string OrderSearch = "//order[@number='";
        public const string SupersessionSearch = "//supersession[@number='";
        #endregion
        #region Attributes
        /// <summary>
        /// Names shared by XML attributes in the data documents and by fields of MMP messages;
        /// several, such as VINAttribute and RegistrationNumberAttribute, are used on both sides,
        /// so renaming one changes both the data file layout and the message field that is read or
        /// written.
        /// </summary>
        public const string PasswordAttribute = "password";
        public const string NameAttribute = "username";
        public const string ClosedAttribute = "closed";
        public const string CancelledAttribute = "cancelled";
        public const string FinaliseCancelledAttribute = "finalisecancel";
        public const string CreditLimitAttribute = "creditlimit";
        public const string OpenInvoiceAttribute = "openinvoice";
        /// <summary>
        /// Name of the action field; ProcessMessage seeds it with 0 in every response's parameters,
        /// and on ORDER_FIN requests it carries FinaliseOrderCancel or another value.
        /// </summary>
        public const string ActionAttribute = "action";
        public const string RetailPriceAttribute = "retailpriceexc";
        public const string VINAttribute = "vin";
        public const string RegistrationNumberAttribute = "registrationnumber";
        public const string ChassisNumberAttribute = "chassisnumber";
        public const string SidoNumberAttribute = "sidonumber";
        public const string VehicleLineAttribute = "vehicleline";
        /// <summary>
        /// Attribute on vehicle elements that vehicleEnquiry copies into the response record's
        /// modelcode field.
        /// </summary>
        public const string ModelCodeAttribute = "katashikicode";
        public const string ColourCodeAttribute = "colourcode";
        public const string TrimCodeAttribute = "trimcode";
        public const string BuildDateAttribute = "builddate";
        public const string ModelSpecificationAttribute = "modelspecification";
        public const string OptionAttribute = "option";
        public const string StateRegisteredAttribute = "stateregistered";
        public const string CountryRegisteredAttribute = "countryregistered";
        /// <summary>
        /// Item attributes copied into columns 3 and 4 of an order transfer item result line, but
        /// only when that record layout has at least five columns.
        /// </summary>
        public const string AdjustmentPercentageAttribute = "adjustmentpercentage";
        public const string TaxPercentageAttribute = "taxpercentage";
        /// <summary>
        /// Attribute on a supersession element naming the part number that replaces the element's
        /// number attribute; read by getSupersession.
        /// </summary>
        public const string SupersessionNumberAttribute = "supersessionnumber";
        #endregion
        #region Fields
        /// <summary>
        /// Finalise Cancel field value.
        /// </summary>
        public const int FinaliseOrderCancel = 0;

        /// <summary>
        /// Finalise Confirm field value.
        /// </summary>
        public const int FinaliseOrderConfirm = 1;
        #endregion
        #region LexiconItems

        /// <summary>
        /// Lexicon ids and default texts for the price level names; partEnquiry passes the same id
        /// and text pairs, such as 531 with Retail, to setPrice, which hands them to
        /// TranslationManager.
        /// </summary>
        private enum lexiconsUsed
        {
            [LexiconDescription(531, "Retail")]
            Retail = 0,
            [LexiconDescription(283, "Trade")]
            Trade = 1,
            [LexiconDescription(6852, "Dealer")]
            Dealer = 2,
            [LexiconDescription(301, "Wholesaler")]
            Wholesaler = 3,
            [LexiconDescription(2208, "Manufacturer")]
            Manufacturer = 4
        }
        #endregion
        #endregion
        #region Fields
        /// <summary>
        /// Builds every request and response message from a message type, a verb and a parameter
        /// table.
        /// </summary>
        private Specification specification;
        private Hashtable parameters;
        /// <summary>
        /// Sends the host-bound requests built by SendHeader and sendUserRequest, and the deferred
        /// response after an out of band user request.
        /// </summary>
        private IMMPProtocol protocol;
        /// <summary>
        /// Xml data document.
        /// </summary>
        private Hashtable dataDocuments;
        /// <summary>
        /// Queue of message responses for keeping track of whether the last order was cancelled.
        /// </summary>
        private Queue messageHistoryQueue;
        /// <summary>
        /// Allow the response delay to be configurable.
        /// </summary>
        private int messageDelay;
        /// <summary>
        /// Transaction number for requests this handler starts; it is static, so every instance
        /// counts down from the same value, and each SendHeader or sendUserRequest call uses the
        /// current value before decrementing it, giving 9999999, then 9999998, and so on.
        /// </summary>
        private static double sequenceNumber = 9999999;
        #endregion
        #region Events
        /// <summary>
        /// Raised by ProcessMessage for every verb except HEADER_RECEIVE and USER_REQUEST, before
        /// the response is built, with the caller's handled arguments so subscribers can mark the
        /// request.
        /// </summary>
        public event HostInitiatedMessageDelegate HostInitiatedMessage;
        /// <summary>
        /// Raised by addMessageToHistory with each new history record, after the record has been
        /// queued.
        /// </summary>
        public event MessageHandledDelegate MessageHandled;
        #endregion
        #region Constructors

        /// <summary>
        /// The constructor loads every data document before returning and lets the exception from
        /// loadDataFiles escape when a required file is missing, so no instance exists without its
        /// data.
        /// </summary>
        public DMSMessageHandler(Specification specification, IMMPProtocol protocol)
        {
            this.specification = specification;
            // Initial capacity 20, matching the limit that addMessageToHistory keeps.
            this.messageHistoryQueue = new Queue(20);
            this.protocol = protocol;
            this.messageDelay = 0;
            this.loadDataFiles();
            this.resetParameters();
        }
        #endregion
        #region Overriden Methods
        /// <summary>
        /// >Returns the string representation of this object.
        /// </summary>
        /// <returns>A string representation of this object.</returns>
        public override string ToString()
        {
            // Fixed display text; it does not depend on any state.
            return "Dummy DMS Message Handler";
        }
        #endregion
        #region Methods
        /// <summary>
        /// Responds to the specified message based on it's verb and returns a response message.
        /// </summary>
        /// <param name="message">Mesage to respond to.</param>
        /// <returns>The generated response message.</returns>
        public IMMPMessage ProcessMessage(IMMPMessage message, MessageHandledEventArgs handledEventArgs)
        {
            // Logs the request as received before anything else, so it appears in the log even if
            // building the response later throws.
            MMPLog.Log(MMPLogType.Receive, string.Empty, message);
            IMMPMessage response = null;

            try
            {
                // tell the responding message to handle the request, except for HEADER_REC
                if (message.Verb != MMPVerbs.HEADER_RECEIVE
                    && message.Verb != MMPVerbs.USER_REQUEST)
                {
                    // Verbs other than HEADER_RECEIVE and USER_REQUEST are offered to subscribers;
                    // with no subscriber, handledEventArgs is left untouched.
                    if (HostInitiatedMessage != null)
                    {
                        HostInitiatedMessage(message, handledEventArgs);
                    }
                }
                else
                {
                    // HEADER_RECEIVE and USER_REQUEST are marked handled directly, without raising
                    // the event.
                    handledEventArgs.Handled = true;
                }

                // initialise parameter hash table with properties not dependent on the verb.
                Hashtable parameters = new Hashtable();
                // add the transaction number, which should appear in all responses.
                parameters.Add("transactionnumber", message.TransactionNumber);
                // Every response starts out successful; a handler overwrites errorstatus, either
                // in this table before CreateMessage or on the built message, when it finds a
                // problem.
                parameters.Add("errorstatus", MMPLogOnOffReturnCodes.Successful.ToString());
                // Action 0 is the default carried by every response unless orderTransferResponse
                // sets another.
                parameters.Add(ActionAttribute, 0);

                // Verb strings are matched exactly and case-sensitively; several verbs share a
                // handler, which then looks at message.Verb itself where it needs to tell them
                // apart.
                switch (message.Verb)
                {
                    case ("USR_LOGON"):
                        response = this.logOnMessage(message, parameters);
                        break;
                    case ("ORDER_TRA"):
                        response = this.orderTransfer(message, parameters);
                        break;
                    case ("USR_LOGOFF"):
                        response = this.logOffMessage(message, parameters);
                        break;
                    case ("MSG_AVAIL"):
                    case ("MSG_PROMPT"):
                        response = this.systemInquiryMessage(message, parameters);
                        break;
                    case ("CUSTENQ_ACC"):
                    case ("CUSTENQ_PAR"):
                    case ("CUSTOMER_ENQ"):
                        response = this.customerInquiry(message, parameters);
                        break;
                    case ("PART_ENQ"):
                    case ("PARTENQ_GEN"):
                    case ("PARTENQ_ACC"):
                        response = this.partEnquiry(message, parameters);
                        break;
                    case ("VEHICLE_ENQ"):
                        response = this.vehicleEnquiry(message, parameters);
                        break;
                    case ("ORDER_FIN"):
                        response = this.finaliseOrder(message, parameters);
                        break;
                    default:
                        // Any other verb gets a plain response built from the seeded parameters,
                        // so it is reported as successful with action 0.
                        response = this.specification.CreateMessage(MessageType.Response, message.Verb, parameters);
                        break;
                }

                // Delay the response by a certain time.
                if (messageDelay > 0)
                {
                    // Thread.Sleep takes milliseconds, so a MessageDelay of 1500 holds the reply
                    // for one and a half seconds; the calling thread is blocked for that time.
                    System.Threading.Thread.Sleep(messageDelay);
                }
                // A handler may return null, as when the response mode is neither automatic nor
                // specified or when an out of band request defers the reply; the caller then
                // receives null.
                return response;
            }
            catch (Exception ex)
            {
                // Wraps any failure with the verb so the log shows which request failed; the
                // original exception stays available as the inner exception.
                throw new Exception("Failed to build the response for " + message.Verb + " ", ex);
            }
            finally
            {
                // Runs on success and on failure; when an exception was thrown, response is
                // whatever had been assigned by then, possibly null.
                MMPLog.Log(MMPLogType.Transmit, string.Empty, response);
            }
        }
        #endregion
        #region Data methods
        #region Getters/Setters
        /// <summary>
        /// Gets the Xml documents containing the data used by the Dummy DMS.
        /// </summary>
        /// <value>Data documents.</value>
        public Hashtable DataDocuments
        {
            // Keys are file names without extension, such as Customers for Customers.xml; the
            // property returns the handler's own table, so documents reached through it are the
            // same objects the handlers read.
            get { return this.dataDocuments; }
        }

        /// <summary>
        /// Gets the history of messages sent and received.
        /// </summary>
        /// <value>The history of messages sent and received.</value>
        public Queue MessageHistory
        {
            // Records are enqueued oldest first, and addMessageToHistory keeps at most 20 of them.
            get { return messageHistoryQueue; }
        }

        /// <summary>
        /// Gets/sets the delay before sending a response message.
        /// </summary>
        public int MessageDelay
        {
            // Milliseconds that ProcessMessage sleeps before returning each response; 0, the value
            // set by the constructor, means no delay.
            get { return this.messageDelay; }
            set
            {
                if (this.messageDelay < 0)
                {
                    throw new ArgumentOutOfRangeException("messageDelay", value.ToString(), "Message delay cannot be less than zero");
                }
                this.messageDelay = value;
            }
        }

        /// <summary>
        /// Gets whether more than one connection is allowed at a time.
        /// </summary>
        public bool AllowMultipleConnections
        {
            // Always false, whatever the state.
            get { return false; }
        }

        /// <summary>
        /// Gets/sets whether this handler is activated.
        /// </summary>
        public bool IsActivated { get; set; }
        #endregion
        /// <summary>
        /// Retrieves the specified customer which has the account number CustomerAccount
        /// </summary>
        /// <param name="customerAccount">The account number of the customer to retrieve</param>
        /// <returns>Dictionary with values in format CustomerResultTableColumns</returns>
        public Dictionary<CustomerResultTableColumns, string> GetCustomer(string customerAccount)
        {
            // Returns an empty dictionary when no customer has this account number; otherwise all
            // eight keys are present, each holding the matching attribute of the first customer
            // found or an empty string when that attribute is absent.
            Dictionary<CustomerResultTableColumns, string> dict = new Dictionary<CustomerResultTableColumns, string>();


            XmlNodeList nodes = this.getCustomers(CustomerInquiryTypes.AccountNumber, customerAccount);
            if (nodes.Count >= 1)
            {
                // Only the first match is used when several customers share the account number.
                XmlElement customerNode = nodes[0] as XmlElement;

                if (customerNode != null)
                {
                    // Every key is added with an empty value first so callers can index all eight
                    // without checking; the attribute checks below overwrite only those that are
                    // present.
                    dict.Add(CustomerResultTableColumns.CustomerName, string.Empty);
                    dict.Add(CustomerResultTableColumns.VIN, string.Empty);
                    dict.Add(CustomerResultTableColumns.RegistrationNumber, string.Empty);
                    dict.Add(CustomerResultTableColumns.ChassisNumber, string.Empty);
                    dict.Add(CustomerResultTableColumns.SIDONumber, string.Empty);
                    dict.Add(CustomerResultTableColumns.VehicleLine, string.Empty);
                    dict.Add(CustomerResultTableColumns.TaxCode, string.Empty);
                    dict.Add(CustomerResultTableColumns.TaxNumber, string.Empty);

                    if (customerNode.HasAttribute("name"))  {
                        dict[CustomerResultTableColumns.CustomerName] = customerNode.GetAttribute("name");
                    }
                    if (customerNode.HasAttribute(VINAttribute))
                    {
                        dict[CustomerResultTableColumns.VIN] = customerNode.GetAttribute(VINAttribute);
                    }
                    if (customerNode.HasAttribute(RegistrationNumberAttribute))
                    {
                        dict[CustomerResultTableColumns.RegistrationNumber] = customerNode.GetAttribute(RegistrationNumberAttribute);
                    }
                    if (customerNode.HasAttribute(ChassisNumberAttribute))
                    {
                        dict[CustomerResultTableColumns.ChassisNumber] = customerNode.GetAttribute(ChassisNumberAttribute);
                    }
                    if (customerNode.HasAttribute(SidoNumberAttribute))
                    {
                        dict[CustomerResultTableColumns.SIDONumber] = customerNode.GetAttribute(SidoNumberAttribute);
                    }
                    if (customerNode.HasAttribute(VehicleLineAttribute))
                    {
                        dict[CustomerResultTableColumns.VehicleLine] = customerNode.GetAttribute(VehicleLineAttribute);
                    }
                    if (customerNode.HasAttribute("taxcode"))
                    {
                        dict[CustomerResultTableColumns.TaxCode] = customerNode.GetAttribute("taxcode");
                    }
                    if (customerNode.HasAttribute("taxnumber"))
                    {
                        dict[CustomerResultTableColumns.TaxNumber] = customerNode.GetAttribute("taxnumber");
                    }
                }
            }
            return dict;
        }
        /// <summary>
        /// Gets all the customer account numbers from the xml data documents for use in ComboBoxCustomerAccounts.
        /// </summary>
        /// <returns>List of account numbers for included</returns>
        public string[] GetCustomerAccountsList()
        {
            List<string> accounts = new List<string>();
            // Casts the Customers document from the table; the constructor has already checked
            // that it was loaded.
            XmlNodeList list = ((XmlDocument)this.dataDocuments[XmlCustomerData]).SelectNodes("//customer");
            foreach (XmlNode node in list)
            {
                XmlElement element = node as XmlElement;
                if (element != null)
                {
                    string accountNumber = element.GetAttribute("accountnumber");
                    // XmlElement.GetAttribute returns an empty string for a missing attribute, so
                    // customers without an account number are left out; duplicates are kept, in
                    // document order.
                    if (accountNumber != null && accountNumber != string.Empty)
                    {
                        accounts.Add(accountNumber);
                    }
                }
            }
            return accounts.ToArray();
        }
        #endregion

        #region Messages
        #region Interface Methods
        /// <summary>
        /// Builds and sends a new header record to the external messaging party.
        /// </summary>
        /// <param name="customerAccountNumber">Account number of the customer.</param>
        /// <param name="vin">VIN of the subject vehicle.</param>
        /// <param name="rego">Rego of the subject vehicle.</param>
        /// <param name="salesmanId">The salesman.</param>
        /// <param name="orderNumber">The order number.</param>
        /// <param name="pickingSlipNumber">The picking slip.</param>
        /// <param name="orderType">Type of the order.</param>
        /// <param name="action">The action to take in response to the transfer.</param>
        /// <param name="actionText">Text associated with the action.</param>
        public string SendHeader(string customerAccountNumber, string vin, string rego, string salesmanId,
            double orderType, string orderNumber, string pickingSlipNumber,
            double action, string actionText)
        {

            // Both lookups are exact matches; an unknown account or VIN yields an empty list, in
            // which case the caller's own values are sent instead of data file values.
            XmlNodeList customerNodes = this.getCustomers(CustomerInquiryTypes.AccountNumber, customerAccountNumber);
            XmlNodeList vehicles = this.getVehicles(VehicleSearchFields.VIN, vin);

            // Setup some message parameters.
            System.Collections.Hashtable parameters = new System.Collections.Hashtable();
            // Post-decrement: this message carries the current sequence number and the next
            // request gets one less.
            parameters.Add("transactionnumber", sequenceNumber--);
            parameters["salesmanidnumber"] = salesmanId;
            // Field names come from the enum member names in lower case, so
            // OrderTransferStartFields.OrderNumber becomes ordernumber.
            parameters[OrderTransferStartFields.OrderNumber.ToString().ToLower()] = orderNumber;
            parameters[OrderTransferStartFields.PickingSlipNumber.ToString().ToLower()] = pickingSlipNumber;
            parameters[OrderTransferStartFields.OrderType.ToString().ToLower()] = orderType;
            parameters["errorstatus"] = MMPSystemInquiryReturnCodes.Successful.ToString();
            parameters[ActionAttribute] = action;
            parameters["actiontext"] = actionText;

            // Creates the request from the parameters; fields that need data file values are set
            // on the message afterwards.
            IMMPMessage message = this.specification.CreateMessage(MessageType.Request, "HEADER_REC", parameters);

            // Now set up the message fields which aren't just the simple attributes.
            if (customerNodes != null && customerNodes.Count > 0)
            {
                // Only the first matching customer is used, and only when it is an element.
                if (customerNodes[0] is XmlElement)
                {
                    System.Xml.XmlElement customerElement = (XmlElement)customerNodes[0];

                    MessageUtils.GetField(message, "customername").Value = XmlUtils.GetAttribute(customerElement, "name");
                    MessageUtils.GetField(message, "customeraccountnumber").Value = XmlUtils.GetAttribute(customerElement, "accountnumber");

                    // addAddress writes into this field array by field name, filling street then
                    // postal address fields, with the email field set between them.
                    MessageField[] recordFields = message.Fields;
                    // Tax fields are set only when the specification's layout for this request has
                    // them; the customer name, account number, email and address fields are
                    // assumed to exist.
                    if (MessageUtils.GetField(message, "taxcode") != null)
                    {
                        MessageUtils.GetField(message, "taxcode").Value = XmlUtils.GetAttribute(customerElement, "taxcode");
                    }
                    if (MessageUtils.GetField(message, "taxnumber") != null)
                    {
                        MessageUtils.GetField(message, "taxnumber").Value = XmlUtils.GetAttribute(customerElement, "taxnumber");
                    }

                    this.addAddress(customerElement, "street", recordFields);
                    MessageUtils.GetField(message, "addressemail").Value = XmlUtils.GetAttribute(customerElement, "email");
                    this.addAddress(customerElement, "postal", recordFields);
                }
            }
            else
            {
                // Without a matching customer only the account number is sent, as the caller gave
                // it.
                MessageUtils.GetField(message, "customeraccountnumber").Value = customerAccountNumber;
            }

            // Vehicle data from the first match replaces the caller's rego and VIN; chassis, SIDO
            // and vehicle line fields are filled only when the layout has them.
            if (vehicles != null && vehicles.Count > 0)
            {
                if (vehicles[0] is XmlElement)
                {
                    System.Xml.XmlElement vehicleElement = (XmlElement)vehicles[0];

                    MessageUtils.GetField(message, RegistrationNumberAttribute).Value = XmlUtils.GetAttribute(vehicleElement, RegistrationNumberAttribute);
                    MessageUtils.GetField(message, VINAttribute).Value = XmlUtils.GetAttribute(vehicleElement, VINAttribute);

                    MessageField chassisField = MessageUtils.GetField(message, ChassisNumberAttribute);
                    if (chassisField != null)
                    {
                        chassisField.Value = XmlUtils.GetAttribute(vehicleElement, ChassisNumberAttribute);
                    }

                    MessageField sidoField = MessageUtils.GetField(message, SidoNumberAttribute);
                    if (sidoField != null)
                    {
                        sidoField.Value = XmlUtils.GetAttribute(vehicleElement, SidoNumberAttribute);
                    }

                    MessageField vehicleLineField = MessageUtils.GetField(message, VehicleLineAttribute);
                    if (vehicleLineField != null)
                    {
                        vehicleLineField.Value = XmlUtils.GetAttribute(vehicleElement, VehicleLineAttribute);
                    }
                }
            }
            else
            {

                // No matching vehicle: the caller's rego and VIN are sent unchanged.
                MessageUtils.GetField(message, RegistrationNumberAttribute).Value = rego;
                MessageUtils.GetField(message, VINAttribute).Value = vin;
            }
            // Send the response.

            IMMPMessage response = this.protocol.SendMessageAndWait(message);

            // SendMessageAndWait blocks until it returns; a null result is reported to the caller
            // as a timeout string rather than as an exception.
            if (response != null)
            {
                return (string)MessageUtils.GetField(response, "errorstatus");
            }
            // The same text is returned by sendUserRequest, so callers of both methods see one
            // timeout value.
            return "Error. Timed out.";
        }



        /// <summary>
        /// Public entry that sends the request with no follow-up message and returns the user's
        /// answer or the timeout text.
        /// </summary>
        public string SendUserRequest(double requestType, string requestTitle, string option1, string option2, string option3, string option4, double maximumLength)
        {
            return this.sendUserRequest(requestType, requestTitle, option1, option2, option3, option4, maximumLength, null);
        }
        //Send User Request and optionally send a message after response is received.
        private void sendUserRequestThreaded(object parameter)
        {
            // Thread entry for the out of band case; the cast requires the userRequestParameters
            // object that orderTransferResponse starts the thread with, and the returned answer is
            // discarded.
            userRequestParameters parameters = (userRequestParameters)parameter;
            this.sendUserRequest(parameters.requestType, parameters.requestTitle, parameters.option1, parameters.option2, parameters.option3, parameters.option4, parameters.maximumLength, parameters.message);
        }
        /// <summary>
        /// Builds and sends a user request to the external messaging party. This method is used to prompt a user on the host for a command/keystroke.
        /// </summary>
        /// <param name="requestType">The user request type, e.g. yes/no, true/false, free entry.</param>
        /// <param name="requestTitle">The notification to the user.</param>
        /// <param name="option1">First selection for users to choose from.</param>
        /// <param name="option2">Second selection for users to choose from.</param>
        /// <param name="option3">Third selection for users to choose from.</param>
        /// <param name="option4">Forth selection for users to choose from.</param>
        /// <param name="maximumLength">Maximum length of the selection.</param>
        /// <param name="messageToSendAfter">Optional message to send after response received, use this for out of band messages</param>
        private string sendUserRequest(double requestType,
            string requestTitle, string option1, string option2, string option3, string option4,
            double maximumLength, IMMPMessage messageToSendAfter)
        {
            // Setup some message parameters.
            System.Collections.Hashtable parameters = new System.Collections.Hashtable();
            // Uses the shared static sequence number, post-decremented the same way as in
            // SendHeader.
            parameters.Add("transactionnumber", sequenceNumber--);

            IMMPMessage message = this.specification.CreateMessage(MessageType.Request, "USER_REQUEST", parameters);

            // The status field is optional in the USER_REQUEST layout and is set only when
            // present.
            MessageField errorField = MessageUtils.GetField(message, "errorstatus");
            if (errorField != null)
            {
                errorField.Value = MMPSystemInquiryReturnCodes.Successful.ToString();
            }

            // question, questiontitle, questionresponse and informationlength are required fields
            // of the USER_REQUEST layout; they are set without null checks.
            MessageUtils.GetField(message, "question").Value = requestType;
            MessageUtils.GetField(message, "questiontitle").Value = requestTitle;
            // questionresponse holds an array of fields that must have at least four entries;
            // options 3 and 4 may be empty strings, as in the out of band request.
            MessageField[] options = (MessageField[])MessageUtils.GetField(message, "questionresponse").Value;
            options[0].Value = option1;
            options[1].Value = option2;
            options[2].Value = option3;
            options[3].Value = option4;
            MessageUtils.GetField(message, "informationlength").Value = maximumLength;

            // Waits for the user's answer before anything else, so a follow-up message is only
            // sent after the host has replied or the wait has ended.
            IMMPMessage response = this.protocol.SendMessageAndWait(message);

            // The follow-up is sent whether or not a response arrived.
            if (messageToSendAfter != null)
            {
                this.protocol.SendMessage(messageToSendAfter);
            }

            // Returns the userresponse field of the reply, or the timeout text when the wait ended
            // without one.
            if (response != null)
            {
                return (string)MessageUtils.GetField(response, "userresponse");
            }
            return "Error. Timed out.";
        }
        #endregion

        #region Message Handlers
        #region Foreground
        /// <summary>
        /// Creates and raises an event with the message arguments, used to send messages to be received by the host.
        /// </summary>
        public void AddMessageToHistory(IMMPMessage request, IMMPMessage response)
        {
            // ProcessMessage does not record its requests here; history entries come only through
            // this method.
            this.addMessageToHistory(request, response);
        }
        #endregion
        #region Background
        /// <summary>
        /// Adds a message and response to the history queue, used to keep track of things like whether the last order was cancelled.
        /// </summary>
        private void addMessageToHistory(IMMPMessage request, IMMPMessage response)
        {
            // If the queue has 20 messages, remove the oldest one.
            if (this.messageHistoryQueue.Count >= 20)
            {
                // Removes the oldest record before adding, so the queue holds no more than 20;
                // with 20 records present, adding a 21st drops the first.
                this.messageHistoryQueue.Dequeue();
            }
            // Add new message.
            MessageHistoryRecord record = new MessageHistoryRecord(request, response);
            this.messageHistoryQueue.Enqueue(record);

            // Tell the GUI to display the message.
            if (MessageHandled != null)
            {
                // Raised synchronously after the record is in the queue, so a subscriber reading
                // MessageHistory already sees it.
                MessageHandled(record);
            }
        }

        /// <summary>
        /// Checks whether the order of the most recent order transfer in the history is marked as cancelled on finalise.
        /// </summary>
        /// <returns>True if the last transferred order is marked as cancelled.</returns>
        private bool isLastOrderCancelled()
        {
            // Scans the whole queue from oldest to newest, so each later ORDER_TRA overwrites the
            // number and the one left is the most recent.
            string lastOrderNumber = null;
            foreach (MessageHistoryRecord record in this.messageHistoryQueue)
            {
                if (record.Request.Verb == "ORDER_TRA")
                {
                    // Requires each recorded ORDER_TRA request to have an ordernumber field with a
                    // value.
                    lastOrderNumber = MessageUtils.GetField(record.Request, "ordernumber").Value.ToString();
                }
            }

            if (lastOrderNumber != null)
            {
                string finaliseCancelled = string.Empty;
                // Looks the order up in the Orders document; that document has to be loaded under
                // the Orders key for this cast to work.
                XmlElement order = XmlUtils.GetChildElement(
                    ((XmlDocument)this.dataDocuments[XmlOrdersData]).DocumentElement,
                    "//order[@number=" + xpathLiteral(lastOrderNumber) + "]");

                if (order != null)
                {
                    finaliseCancelled = XmlUtils.GetAttribute(order, FinaliseCancelledAttribute);
                }
                // An absent order or an empty finalisecancel attribute means not cancelled;
                // otherwise bool.Parse accepts True or False in any letter case and throws on
                // other text.
                if (finaliseCancelled != string.Empty && bool.Parse(finaliseCancelled))
                {
                    return true;
                }
                return false;
            }
            // No ORDER_TRA in the history means there is no order to be cancelled.
            return false;
        }

        /// <summary>
        /// Handles finalise order messages from ExDMS dummy
        /// </summary>
        /// <param name="message">Finalise order message received from DMS.</param>
        /// <param name="parameters">Parameters used to create a response message.</param>
        private IMMPMessage finaliseOrder(IMMPMessage message, Hashtable parameters)
        {

            IMMPMessage message2Return = null;

            // Reads the mode for ORDER_FIN from the Responses document; with any value other than
            // the two handled below, including no response element, the method returns null.
            string responseMode = XmlUtils.GetChildElementAttribute(
                 ((XmlDocument)dataDocuments[XmlResponsesData]).DocumentElement,
                  ResponseSearch + message.Verb + "']", "mode");

            switch (responseMode)
            {
                // Specified mode copies the value attribute into errorstatus unchanged, so any
                // text placed there is sent as the status.
                case SpecifiedResponse:
                    string errorOption = XmlUtils.GetChildElementAttribute(
              ((XmlDocument)dataDocuments[XmlResponsesData]).DocumentElement,
               ResponseSearch + message.Verb + "']", "value");
                    parameters["errorstatus"] = errorOption;
                    message2Return = specification.CreateMessage(MessageType.Response, message.Verb, parameters);
                    break;
                case AutomaticResponse:
                    message2Return = specification.CreateMessage(MessageType.Response, message.Verb, parameters);
                    // The request's action field is parsed as an integer; a non-integer value
                    // throws and ProcessMessage wraps the error.
                    int action = int.Parse(message[ActionAttribute].Value.ToString());
                    // Checks in order: a cancelled last transferred order wins over the requested
                    // action; then an action equal to FinaliseOrderCancel, which is 0, gives
                    // FinaliseCancelRequired; any other action, such as FinaliseOrderConfirm,
                    // succeeds.
                    if (isLastOrderCancelled())   //Send Warning
                    {
                        message2Return["errorstatus"].Value = MMPFinaliseOrderReturnCodes.OrderCancelled.ToString();
                    }
                    else if (action == FinaliseOrderCancel) //Send error
                    {
                        message2Return["errorstatus"].Value = MMPFinaliseOrderReturnCodes.FinaliseCancelRequired.ToString();
                    }
                    else   //Send success
                    {
                        message2Return["errorstatus"].Value = MMPFinaliseOrderReturnCodes.Successful.ToString();
                    }
                    break;
            }

            return message2Return;

        }
        /// <summary>
        /// Handles an logon message from DMS.
        /// </summary>
        /// <param name="message">Logon message received from DMS.</param>
        /// <param name="parameters">Parameters used to create a response message.</param>
        private IMMPMessage logOnMessage(IMMPMessage message, Hashtable parameters)
        {
            // logOnMessage and logOffMessage apply the same rules, checking the user name and
            // password against the Users document.
            IMMPMessage message2Return = null;
            string responseMode = XmlUtils.GetChildElementAttribute(
                    ((XmlDocument)dataDocuments[XmlResponsesData]).DocumentElement,
                    ResponseSearch + message.Verb + "']", "mode");

            switch (responseMode)
            {
                case SpecifiedResponse:

                    string errorOption = XmlUtils.GetChildElementAttribute(
                        ((XmlDocument)dataDocuments[XmlResponsesData]).DocumentElement,
                        ResponseSearch + message.Verb + "']", "value");

                    parameters["errorstatus"] = errorOption;

                    message2Return = specification.CreateMessage(MessageType.Response, message.Verb, parameters);
                    break;
                case AutomaticResponse:

                    // Both fields are cast to string, so the request layout must carry them as
                    // strings.
                    string username = (string)message[NameAttribute].Value;
                    string password = (string)message[PasswordAttribute].Value;
                    // Looks up the user element by exact, case-sensitive user name; the same
                    // element supplies both the stored password and the name.
                    string passwordFromXMLFile = XmlUtils.GetChildElementAttribute(((XmlDocument)dataDocuments[XmlUsersData]).DocumentElement,
                        "//user[@username=" + xpathLiteral(username) + "]", PasswordAttribute);

                    string nameFromXMLFile = XmlUtils.GetChildElementAttribute(((XmlDocument)dataDocuments[XmlUsersData]).DocumentElement,
                        "//user[@username=" + xpathLiteral(username) + "]", NameAttribute);

                    // An empty name from the lookup is treated as an unknown user, which also
                    // covers a user element whose username attribute is itself empty.
                    if (nameFromXMLFile == string.Empty)
                    {
                        parameters["errorstatus"] = MMPLogOnOffReturnCodes.UnknownUser.ToString();
                        message2Return = specification.CreateMessage(MessageType.Response, message.Verb, parameters);
                    }
                    else if (password == string.Empty || password != passwordFromXMLFile)
                    {
                        // An empty password is rejected even if the stored password is also empty;
                        // otherwise the comparison is an exact ordinal string match.
                        parameters["errorstatus"] = MMPLogOnOffReturnCodes.IncorrectLogonPassword.ToString();
                        message2Return = specification.CreateMessage(MessageType.Response, message.Verb, parameters);
                    }
                    else
                    {
                        // Success leaves errorstatus at the Successful value seeded by
                        // ProcessMessage.
                        message2Return = specification.CreateMessage(MessageType.Response, message.Verb, parameters);
                    }
                    break;
            }

            return message2Return;
        }

        /// <summary>
        /// Handles an logoff message from DMS.
        /// </summary>
        /// <param name="message">Logoff message received from DMS.</param>
        /// <param name="parameters">Parameters used to create a response message.</param>
        private IMMPMessage logOffMessage(IMMPMessage message, Hashtable parameters)
        {
            // Same checks as logOnMessage, answering the logoff request with UnknownUser,
            // IncorrectLogonPassword or success.
            IMMPMessage message2Return = null;
            string responseMode = XmlUtils.GetChildElementAttribute(
                    ((XmlDocument)dataDocuments[XmlResponsesData]).DocumentElement,
                    ResponseSearch + message.Verb + "']", "mode");

            switch (responseMode)
            {
                case SpecifiedResponse:

                    string errorOption = XmlUtils.GetChildElementAttribute(
                        ((XmlDocument)dataDocuments[XmlResponsesData]).DocumentElement,
                        ResponseSearch + message.Verb + "']", "value");

                    parameters["errorstatus"] = errorOption;

                    message2Return = specification.CreateMessage(MessageType.Response, message.Verb, parameters);
                    break;
                case AutomaticResponse:

                    string username = (string)message[NameAttribute].Value;
                    string password = (string)message[PasswordAttribute].Value;
                    string passwordFromXMLFile = XmlUtils.GetChildElementAttribute(((XmlDocument)dataDocuments[XmlUsersData]).DocumentElement,
                        "//user[@username=" + xpathLiteral(username) + "]", PasswordAttribute);

                    string nameFromXMLFile = XmlUtils.GetChildElementAttribute(((XmlDocument)dataDocuments[XmlUsersData]).DocumentElement,
                        "//user[@username=" + xpathLiteral(username) + "]", NameAttribute);

                    if (nameFromXMLFile == string.Empty)
                    {
                        parameters["errorstatus"] = MMPLogOnOffReturnCodes.UnknownUser.ToString();
                        message2Return = specification.CreateMessage(MessageType.Response, message.Verb, parameters);
                    }
                    else if (password == string.Empty || password != passwordFromXMLFile)
                    {
                        parameters["errorstatus"] = MMPLogOnOffReturnCodes.IncorrectLogonPassword.ToString();
                        message2Return = specification.CreateMessage(MessageType.Response, message.Verb, parameters);
                    }
                    else
                    {
                        message2Return = specification.CreateMessage(MessageType.Response, message.Verb, parameters);
                    }
                    break;
            }

            return message2Return;
        }
        /// <summary>
        /// Handles an orderTransfer message from DMS.
        /// </summary>
        /// <param name="message">OrderTransfer message received from DMS.</param>
        /// <param name="parameters">Parameters used to create a response message.</param>
        private IMMPMessage orderTransfer(IMMPMessage message, Hashtable parameters)
        {
            IMMPMessage message2Return = null;
            // Reads the ORDER_TRA mode; modes other than the two below give a null response.
            string responseMode = XmlUtils.GetChildElementAttribute(
                        ((XmlDocument)dataDocuments[XmlResponsesData]).DocumentElement,
                        ResponseSearch + message.Verb + "']", "mode");

            switch (responseMode)
            {
                case SpecifiedResponse:

                    string errorOption = XmlUtils.GetChildElementAttribute(
                        ((XmlDocument)dataDocuments[XmlResponsesData]).DocumentElement,
                        ResponseSearch + message.Verb + "']", "value");

                    // A specified status of Successful still runs the full validation and item
                    // lookup, with the specified mode passed on so getOrderAction reads the action
                    // attribute; any other specified status is returned without looking at the
                    // order.
                    if (errorOption == MMPOrderTransferReturnCodes.Successful.ToString())
                    {
                        message2Return = this.orderTransferResponse(message, parameters, responseMode);
                    }
                    else
                    {
                        parameters["errorstatus"] = errorOption;

                        message2Return = specification.CreateMessage(MessageType.Response, message.Verb, parameters);
                    }
                    break;
                case AutomaticResponse:
                    {
                        // Automatic mode lets getOrderAction derive the action from the order type
                        // and number.
                        message2Return = this.orderTransferResponse(message, parameters, responseMode);
                    }
                    break;
            }

            return message2Return;
        }
        /// <summary>
        /// Gets the response part of the response message depending on the responseMode chosen.
        /// </summary>
        /// <param name="message">Message received.</param>
        /// <param name="parameters">Parameters for new response message.</param>
        /// <param name="responseMode">Response mode,: automatic or user specified.</param>
        /// <returns>A new order transfer response message.</returns>
        private IMMPMessage orderTransferResponse(IMMPMessage message, Hashtable parameters, string responseMode)
        {
            // Validates the order against the data documents, then chooses an action and, for
            // actions 2 and 3, fills one item result line per ordered item; a failed check returns
            // early with its errorstatus set and action 0.
            IMMPMessage message2Return = null;
            message2Return = specification.CreateMessage(MessageType.Response, message.Verb, parameters);

            // ordertype arrives boxed as a double and is unboxed before conversion, so a field
            // carrying any other type throws; Convert.ToInt32 then rounds to the nearest integer,
            // so 2.0 becomes 2.
            int orderType = Convert.ToInt32((double)MessageUtils.GetField(message, "ordertype").Value);
            string salesManID = MessageUtils.GetField(message, "salesmanidnumber").Value.ToString();
            string orderNumber = MessageUtils.GetField(message, "ordernumber").Value.ToString();
            string customerAccount = MessageUtils.GetField(message, "customeraccountnumber").Value.ToString();
            // Action starts at 0 so any early return below reports no action beside the error
            // status.
            MessageUtils.GetField(message2Return, ActionAttribute).Value = 0;

            // Determine action to take. 
            // 0 = finalise/confirm
            // 1 = part checking; 
            // 2 = printing only; 
            // 3 = no action
            // 4 = invalid response – refer to the actiontext value as the description for the message response. 

            if (!this.isSaleman(salesManID, ref message2Return))
            {
                return message2Return;
            }

            // Runs only after the salesman check passes; checks stop at the first failure, so the
            // response carries a single error status.
            if (!this.isCorrectOrder(orderType, orderNumber, ref message2Return))
            {
                return message2Return;
            }

            // orderitemlist is needed both for the credit limit check and for building item
            // results.
            MessageRecordCollection orderItemList = (MessageRecordCollection)message["orderitemlist"].Value;

            if (!this.isCorrectCustomer(customerAccount, orderItemList, ref message2Return))
            {
                return message2Return;
            }

            // The action is written to the response for every value, but item results are built
            // only for 2 and 3.
            int action = this.getOrderAction(message.Verb, responseMode, orderType, orderNumber);
            MessageUtils.GetField(message2Return, ActionAttribute).Value = action;

            if (action == 2 || action == 3)
            {
                MessageRecordCollection itemResults = (MessageRecordCollection)MessageUtils.GetField(message2Return, "itemresults").Value;
                // Every ordered line gets exactly one result line, in the same order, whether or
                // not the item exists in the Items document.
                for (int i = 0; i < orderItemList.Count; i++)
                {
                    MessageField[] itemLine = orderItemList[i];

                    // Columns 0 to 3 of an ordered line are read as part number, quantity,
                    // franchise and type; the item lookup must match number, franchise and type
                    // together.
                    string itemNumber = itemLine[0].Value.ToString();
                    double itemQuantity = GlobalizationHelper.ConvertToDouble(itemLine[1].Value.ToString());
                    string frachise = itemLine[2].Value.ToString();
                    string type = itemLine[3].Value.ToString();

                    XmlNode item = ((XmlDocument)dataDocuments[XmlItemsData]).SelectSingleNode(
                        string.Format("//item[@number={0} and @franchise={1} and @type={2}]", xpathLiteral(itemNumber), xpathLiteral(frachise), xpathLiteral(type)));

                    MessageField[] itemResultLine = itemResults.AddRecord();

                    // Column 0 of the result holds the superseding part number when one exists,
                    // otherwise the ordered number.
                    itemResultLine[0].Value = this.getSupersession(itemNumber);
                    // For a DMS called to simulate all exceptions, this is null, tell DMS the item has no stock.
                    if (item != null)
                    {
                        string retailPrice = XmlUtils.GetAttribute((XmlElement)item, RetailPriceAttribute);
                        // Both stock attributes must be integers; a missing or non-integer value
                        // makes int.Parse throw, which ProcessMessage reports as a failed
                        // response.
                        int stockLocation1 = int.Parse(XmlUtils.GetAttribute((XmlElement)item, "stockbin1"));
                        int stockLocation2 = int.Parse(XmlUtils.GetAttribute((XmlElement)item, "stockbin2"));

                        itemResultLine[1].Value = GlobalizationHelper.ConvertToDouble(retailPrice);
                        // Supplies the lesser of ordered quantity and total stock: with 3 and 2 in
                        // stock, an order of 4 gives 4 and an order of 7 gives 5.
                        if ((stockLocation1 + stockLocation2) > itemQuantity)
                        {
                            itemResultLine[2].Value = itemQuantity;
                        }
                        else
                        {
                            itemResultLine[2].Value = stockLocation1 + stockLocation2;
                        }
                        // Adjustment and tax columns are written only when the result record
                        // layout has five or more columns.
                        if (itemResultLine.Length >= 5)
                        {
                            itemResultLine[3].Value = GlobalizationHelper.ConvertToDouble(XmlUtils.GetAttribute((XmlElement)item, AdjustmentPercentageAttribute));
                            itemResultLine[4].Value = GlobalizationHelper.ConvertToDouble(XmlUtils.GetAttribute((XmlElement)item, TaxPercentageAttribute));
                        }
                    }
                    else
                    {
                        // An item missing from the Items document is answered with price 0 and
                        // quantity 0.
                        itemResultLine[1].Value = 0;
                        itemResultLine[2].Value = 0;

                        if (itemResultLine.Length >= 5)
                        {
                            // Columns 9 and 10 of the ordered line supply adjustment and tax, so
                            // the ordered line must have at least 11 columns whenever the result
                            // layout has five.
                            double adjustmentPercentage = GlobalizationHelper.ConvertToDouble(itemLine[9].Value.ToString(), double.NaN);
                            double taxPercentage = GlobalizationHelper.ConvertToDouble(itemLine[10].Value.ToString(), double.NaN);

                            // NaN, which the code passes as the fallback value, and zero both fall
                            // back to -15 for adjustment and 25 for tax; a line with 0 and 10 gets
                            // -15 and 10.
                            if (double.IsNaN(adjustmentPercentage) || adjustmentPercentage == 0)
                            {
                                adjustmentPercentage = -15;
                            }
                            if (double.IsNaN(taxPercentage) || taxPercentage == 0)
                            {
                                taxPercentage = 25;
                            }

                            itemResultLine[3].Value = adjustmentPercentage;
                            itemResultLine[4].Value = taxPercentage;
                        }
                    }
                }
            }
            // A customer account of SendMeAnOutOfBand makes the reply arrive later: a new thread
            // sends a USER_REQUEST and, once that call has returned, sends the built response.
            if (customerAccount == "SendMeAnOutOfBand")
            {
                userRequestParameters paramters = new userRequestParameters();
                paramters.requestType = 1;
                paramters.requestTitle = "Out of band message";
                paramters.option1 = "OK";
                paramters.option2 = "Cancel";
                paramters.option3 = "";
                paramters.option4 = "";
                paramters.maximumLength = 300;
                paramters.message = message2Return;
                // The thread runs sendUserRequestThreaded, so the out of band reply goes out
                // through the protocol from that thread rather than being returned from
                // ProcessMessage.
                Thread sendUserRequestThread = new Thread(new ParameterizedThreadStart(sendUserRequestThreaded));
                sendUserRequestThread.Start(paramters);
                // Returning null here means ProcessMessage hands back no immediate response for
                // this request.
                return null;
            }
            return message2Return;
        }
        /// <summary>
        /// Gets the order action needed based on settings in the GUI and the values in the order transfer message.
        /// </summary>
        /// <param name="verb">Verb of the message received.</param>
        /// <param name="responseMode">Response mode used.</param>
        /// <param name="orderType">The new order's type.</param>
        /// <param name="orderNumber">The new order's order number.</param>
        /// <returns>An action value between 0 and 4.</returns>
        private int getOrderAction(string verb, string responseMode, int orderType, string orderNumber)
        {
            // Starts at 0 and stays 0 for an empty action attribute, an order type outside 0 to 4,
            // an unmatched response mode or any exception.
            int action = 0;

            try
            {
                switch (responseMode)
                {
                    case SpecifiedResponse:

                        // In specified mode the action comes from the action attribute of the
                        // ORDER_TRA response element, parsed as an integer; the order type and
                        // number are ignored.
                        string actionString = XmlUtils.GetChildElementAttribute(
                                ((XmlDocument)dataDocuments[XmlResponsesData]).DocumentElement,
                                ResponseSearch + verb + "']", ActionAttribute);

                        if (actionString.Length > 0)
                        {
                            action = int.Parse(actionString);
                        }
                        break;
                    case AutomaticResponse:
                        // In automatic mode the order type alone chooses the action, except that
                        // types 1 and 4 give action 3 for order number 54321 and action 0 for any
                        // other number.
                        switch (orderType)
                        {
                            case 0: // Cash
                                action = 3;
                                break;
                            case 1: // Normal
                                // There is a special case for order number 54321, which takes no action.
                                action = (orderNumber == "54321") ? 3 : 0;
                                break;
                            case 2: // Warranty
                                action = 2;
                                break;
                            case 3: // On Hold
                                action = 1;
                                break;
                            case 4: // Cash Sale
                                action = (orderNumber == "54321") ? 3 : 0;
                                break;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // A failed parse, such as an action attribute of x, is logged and the method
                // returns 0 rather than throwing.
                Log.Error.Exception("Unable to get order action.", ex);
            }

            return action;
        }
        /// <summary>
        /// Gets a supersessionnumber if it exists
        /// </summary>
        /// <param name="number">The original part number.</param>
        private string getSupersession(string number)
        {
            // Follows one supersession only: if A is superseded by B and B by C, A gives B.
            string finalNumber = number;
            string supersessionNumber = XmlUtils.GetChildElementAttribute(
                ((XmlDocument)dataDocuments[XmlSupersessionsData]).DocumentElement,
                "//supersession[@number=" + xpathLiteral(number) + "]", SupersessionNumberAttribute);

            // A missing supersession element or an empty attribute keeps the original number.
            if (supersessionNumber != null && supersessionNumber.Length > 0)
            {
                finalNumber = supersessionNumber;
            }
            return finalNumber;
        }

        /// <summary>
        /// Checks whether the salesman exists in the xml data.
        /// </summary>
        /// <param name="salesmanID">The salesman ID to look for.</param>
        /// <param name="result">The response message object to set an error on if something goes wrong.</param>
        /// <returns>False if the specified salesman doesn't exist in the xml data.</returns>
        private bool isSaleman(string salesmanID, ref IMMPMessage result)
        {
            bool value = true;
            // Any number of user elements with this salesmanid counts as valid; the match is exact
            // and case-sensitive.
            XmlNodeList list = ((XmlDocument)this.dataDocuments[XmlUsersData]).SelectNodes(
                string.Format("//user[@salesmanid={0}]", xpathLiteral(salesmanID)));

            if (list == null || list.Count == 0)
            {
                value = false;
                // Sets the error status directly on the response passed in; the ref parameter
                // itself is not reassigned.
                MessageUtils.GetField(result, "errorstatus").Value = MMPOrderTransferReturnCodes.ERROR_INVALID_SALESMAN.ToString();
            }

            return value;
        }

        /// <summary>
        /// Checks whether to expect a new order or a draft order based upon what the order type of the order transfer was.
        /// </summary>
        /// <param name="orderType">Type of the order.</param>
        /// <param name="orderNumber">The order's number.</param>
        /// <param name="result">The response message object to set an error on if something goes wrong.</param>
        /// <returns>False if the order state is incorrect.</returns>
        private bool isCorrectOrder(int orderType, string orderNumber, ref IMMPMessage result)
        {
            // Only an order type of 3 requires the order to exist and to be open; a cancelled
            // order is rejected for any type, and an order number missing from the Orders document
            // is accepted for every other type.
            bool value = true;
            string closed = string.Empty;
            string cancelled = string.Empty;
            XmlElement order = XmlUtils.GetChildElement(
                ((XmlDocument)this.dataDocuments[XmlOrdersData]).DocumentElement,
                "//order[@number=" + xpathLiteral(orderNumber) + "]");

            if (order != null)
            {
                closed = XmlUtils.GetAttribute(order, ClosedAttribute);
                cancelled = XmlUtils.GetAttribute(order, CancelledAttribute);
            }
            // Checked in order: a missing order for type 3, then a closed order for type 3, then a
            // cancelled order; only the first failure is reported.
            if (order == null && orderType == 3)
            {
                value = false;
                MessageUtils.GetField(result, "errorstatus").Value = MMPOrderTransferReturnCodes.OrderNotFound.ToString();
            }
            else if (orderType == 3 && closed != string.Empty && Boolean.Parse(closed))
            {
                value = false;
                MessageUtils.GetField(result, "errorstatus").Value = MMPOrderTransferReturnCodes.OrderClosed.ToString();
            }

            else if (cancelled != string.Empty && bool.Parse(cancelled))
            {
                // The closed and cancelled attributes must be empty or text that bool.Parse
                // accepts; any other text throws.
                value = false;
                MessageUtils.GetField(result, "errorstatus").Value = MMPOrderTransferReturnCodes.OrderCancelled.ToString();
            }

            return value;
        }

        /// <summary>
        /// Checks to see if the customer in the message is valid.
        /// </summary>
        /// <param name="customerAccount">Incoming customer account.</param>
        /// <param name="orderItemList">The list of order items.</param>
        /// <param name="result">Response message to set error on if something goes wrong.</param>
        /// <returns>True if the customer is correct.</returns>
        private bool isCorrectCustomer(string customerAccount, MessageRecordCollection orderItemList, ref IMMPMessage result)
        {
            // Each check sets its own error status on the response and returns false at the first
            // failure: blank account, credit control, unknown account, open invoice, then credit
            // limit.
            bool value = true;
            // An empty account is rejected before any lookup.
            if (customerAccount == string.Empty || customerAccount.Length == 0)
            {
                MessageUtils.GetField(result, "errorstatus").Value = MMPOrderTransferReturnCodes.ERROR_CUSTOMERACCOUNT_BLANK.ToString();
                return false;
            }

            // Credit control is decided by presence alone: any invalidcustomer element with this
            // account number blocks the order, whatever else it holds.
            XmlNode invalidCustomerNode = ((XmlDocument)this.dataDocuments[XmlInvalidCustomerData]).SelectSingleNode(
                string.Format("//invalidcustomer[@accountnumber={0}]", xpathLiteral(customerAccount)));


            if (invalidCustomerNode != null)
            {
                MessageUtils.GetField(result, "errorstatus").Value = MMPOrderTransferReturnCodes.ERROR_CUSTOMER_ON_CREDIT_CONTROL.ToString();
                return false;
            }

            XmlNodeList customerNodes = this.getCustomers(CustomerInquiryTypes.AccountNumber, customerAccount);

            if (customerNodes == null || customerNodes.Count == 0)
            {
                MessageUtils.GetField(result, "errorstatus").Value = MMPOrderTransferReturnCodes.CustomerNotFound.ToString();
                return false;
            }

            // Only the first customer with the account number is checked.
            XmlElement customerNode = (XmlElement)customerNodes[0];

            // GetAttributeNode returns null when the attribute is absent, so each customer
            // reaching this point needs openinvoice and creditlimit attributes for these reads to
            // succeed.
            string invoiceOpen = customerNode.GetAttributeNode(OpenInvoiceAttribute).Value.ToString();

            if (invoiceOpen != string.Empty && bool.Parse(invoiceOpen))
            {
                MessageUtils.GetField(result, "errorstatus").Value = MMPOrderTransferReturnCodes.CustomerOnOpenInvoice.ToString();
                return false;
            }

            // Running total of retail price times quantity for ordered items found in the Items
            // document; items not found add nothing.
            double totalCustomerPrice = 0;
            string creditLimitString = customerNode.GetAttributeNode(CreditLimitAttribute).Value.ToString();

            // loop through each line item
            for (int i = 0; i < orderItemList.Count; i++)
            {
                MessageField[] itemLine = orderItemList[i];

                string itemNumber = itemLine[0].Value.ToString();
                double itemQuantity = GlobalizationHelper.ConvertToDouble(itemLine[1].Value.ToString());
                string frachise = itemLine[2].Value.ToString();
                string type = itemLine[3].Value.ToString();

                XmlNode item = ((XmlDocument)dataDocuments[XmlItemsData]).SelectSingleNode(
                    string.Format("//item[@number={0} and @franchise={1} and @type={2}]", xpathLiteral(itemNumber), xpathLiteral(frachise), xpathLiteral(type)));

                if (item != null)
                {
                    string retailPrice = XmlUtils.GetAttribute((XmlElement)item, RetailPriceAttribute);

                    totalCustomerPrice += GlobalizationHelper.ConvertToDouble(retailPrice) * itemQuantity;
                    // The limit is compared after each line, so the first line that pushes the
                    // total above it fails the order, and a total equal to the limit passes. With
                    // a limit of 100, lines of 30 times 2 and 25 times 2 give 60 then 110, failing
                    // on the second.
                    if (totalCustomerPrice > GlobalizationHelper.ConvertToDouble(creditLimitString))
                    {
                        MessageUtils.GetField(result, "errorstatus").Value = MMPOrderTransferReturnCodes.ERROR_SUM_CUSTOMER_PRICE_EXEEDED.ToString();
                        return false;
                    }
                }
            }
            // Reached only when every check has passed.
            return value;
        }
        #endregion
        #region Inquiry Messages

        /// <summary>
        /// Handles a system inquiry message type.
        /// </summary>
        /// <param name="message">MMP message to handle.</param>
        /// <param name="parameters">Parameters used to create a response message.</param>
        /// <returns>Response message generated.</returns>
        private IMMPMessage systemInquiryMessage(IMMPMessage message, Hashtable parameters)
        {
            // Much like a logon,logoff or general message, a response just needs to be created. 
            // An MMP_MSG_AVAIL gets routed here, as well as all others. These messages have different
            // numbers of fields but the DMS program doesn't check most of them so ok to just generate
            // the response message without checking other user input fields.
            IMMPMessage message2Return = null;
            // Automatic mode sends the seeded success response; specified mode sends the
            // configured status; any other mode returns null.
            string responseMode = XmlUtils.GetChildElementAttribute(
                    ((XmlDocument)dataDocuments[XmlResponsesData]).DocumentElement,
                    ResponseSearch + message.Verb + "']", "mode");

            switch (responseMode)
            {
                case SpecifiedResponse:
                    string errorOption = XmlUtils.GetChildElementAttribute(
                        ((XmlDocument)dataDocuments[XmlResponsesData]).DocumentElement,
                        ResponseSearch + message.Verb + "']", "value");

                    parameters["errorstatus"] = errorOption;

                    message2Return = specification.CreateMessage(MessageType.Response, message.Verb, parameters);
                    break;
                case AutomaticResponse:

                    message2Return = specification.CreateMessage(MessageType.Response, message.Verb, parameters);

                    break;
            }
            return message2Return;
        }

        /// <summary>
        /// Handles an customerInquiry message from DMS.
        /// </summary>
        /// <param name="message">CustomerInquiry message received from DMS.</param>
        /// <param name="parameters">Parameters used to create a response message.</param>
        private IMMPMessage customerInquiry(IMMPMessage message, Hashtable parameters)
        {
            // Searches the Customers document by the field the verb or request asks for and adds
            // one record per matching customer to customerrecords, up to the requested maximum.
            IMMPMessage message2Return = null;

            string responseMode = XmlUtils.GetChildElementAttribute(
                    ((XmlDocument)dataDocuments[XmlResponsesData]).DocumentElement,
                    ResponseSearch + message.Verb + "']", "mode");

            switch (responseMode)
            {
                case SpecifiedResponse:
                    string errorOption = XmlUtils.GetChildElementAttribute(
                        ((XmlDocument)dataDocuments[XmlResponsesData]).DocumentElement,
                        ResponseSearch + message.Verb + "']", "value");

                    parameters["errorstatus"] = errorOption;

                    message2Return = specification.CreateMessage(MessageType.Response, message.Verb, parameters);
                    break;
                case AutomaticResponse:

                    message2Return = specification.CreateMessage(MessageType.Response, message.Verb, parameters);

                    // Defaults to a name search with empty text; a verb not matched by the three
                    // checks below keeps those defaults, and an empty name search matches every
                    // customer.
                    CustomerInquiryTypes inquiryType = CustomerInquiryTypes.Name;
                    string inquiryText = string.Empty;

                    if (message.Verb == MMPVerbs.CUSTOMER_ENQUIRY)
                    {
                        // The inquiry type arrives as a double and is converted to the enum
                        // through int, so 1.0 becomes the member with value 1.
                        inquiryType = (CustomerInquiryTypes)(int)(double)MessageUtils.GetField(message, "inquirytype").Value;
                        inquiryText = (string)MessageUtils.GetField(message, "inquirytext");
                    }
                    else if (message.Verb == MMPVerbs.CUSTOMER_Name_ENQUIRY)
                    {
                        inquiryType = CustomerInquiryTypes.Name;
                        inquiryText = (string)MessageUtils.GetField(message, "customername");
                    }
                    else if (message.Verb == MMPVerbs.CUSTOMER_Account_ENQUIRY)
                    {
                        inquiryType = CustomerInquiryTypes.AccountNumber;
                        inquiryText = (string)MessageUtils.GetField(message, "customeraccountnumber");
                    }

                    // int.TryParse always assigns its out argument, so the initial 100 is replaced
                    // by the parsed number, or by 0 when the text is not an integer.
                    int maximumRecordsToReturn = 100;
                    int.TryParse((MessageUtils.GetField(message, "maximumrecordstoreturn").Value).ToString(), out maximumRecordsToReturn);


                    // getCustomers returns null for inquiry types other than name, account number
                    // and VIN; that case reports zero records.
                    XmlNodeList customerNodes = this.getCustomers(inquiryType, inquiryText);

                    if (customerNodes != null)
                    {
                        MessageRecordCollection responseRecords =
                           (MessageRecordCollection)MessageUtils.GetField(message2Return, "customerrecords").Value;

                        foreach (XmlNode item in customerNodes)
                        {
                            if (item is XmlElement)
                            {
                                // Each record field is set only if the response layout has it, so
                                // the same loop serves the layouts of all three verbs.
                                MessageField[] values = responseRecords.AddRecord();
                                // Get each field from the xml line and add it to the record
                                MessageField nameField = MessageUtils.GetField(values, "customername");
                                if (nameField != null)
                                {
                                    nameField.Value = XmlUtils.GetAttribute((XmlElement)item, "name");
                                }

                                MessageField accountField = MessageUtils.GetField(values, "customeraccountnumber");
                                if (accountField != null)
                                {
                                    accountField.Value = XmlUtils.GetAttribute((XmlElement)item, "accountnumber");
                                }

                                MessageField taxCodeField = MessageUtils.GetField(values, "taxcode");
                                if (taxCodeField != null)
                                {
                                    taxCodeField.Value = XmlUtils.GetAttribute((XmlElement)item, "taxcode");
                                }

                                MessageField taxNumberField = MessageUtils.GetField(values, "taxnumber");
                                if (taxNumberField != null)
                                {
                                    taxNumberField.Value = XmlUtils.GetAttribute((XmlElement)item, "taxnumber");
                                }

                                MessageField chassisField = MessageUtils.GetField(values, ChassisNumberAttribute);
                                if (chassisField != null)
                                {
                                    chassisField.Value = XmlUtils.GetAttribute((XmlElement)item, ChassisNumberAttribute);
                                }

                                // The SIDO value is read from a sido attribute here, while the
                                // vehicle lookups use sidonumber.
                                MessageField sidoField = MessageUtils.GetField(values, "sido");
                                if (sidoField != null)
                                {
                                    sidoField.Value = XmlUtils.GetAttribute((XmlElement)item, "sido");
                                }

                                MessageField vinField = MessageUtils.GetField(values, VINAttribute);
                                if (vinField != null)
                                {
                                    vinField.Value = XmlUtils.GetAttribute((XmlElement)item, VINAttribute);
                                }

                                MessageField RegistrationNumberField = MessageUtils.GetField(values, RegistrationNumberAttribute);
                                if (RegistrationNumberField != null)
                                {
                                    RegistrationNumberField.Value = XmlUtils.GetAttribute((XmlElement)item, RegistrationNumberAttribute);
                                }
                                // addAddress, unlike the fields around it, assumes all its address
                                // fields exist in the record layout.
                                this.addAddress((XmlElement)item, "street", values);
                                MessageField emailField = MessageUtils.GetField(values, "addressemail");
                                if (emailField != null)
                                {
                                    emailField.Value = XmlUtils.GetAttribute((XmlElement)item, "email");
                                }
                                this.addAddress((XmlElement)item, "postal", values);

                                // The vehicleline field is filled from the vehiclelinepublication
                                // attribute, not from vehicleline.
                                MessageField vehicleLinePublicationField = MessageUtils.GetField(values, VehicleLineAttribute);
                                if (vehicleLinePublicationField != null)
                                {
                                    vehicleLinePublicationField.Value = XmlUtils.GetAttribute((XmlElement)item, "vehiclelinepublication");
                                }

                                // The limit is checked after a record is added, so a limit of 3
                                // with 10 matches gives 3 records and a limit of 0 still gives
                                // one.
                                if (responseRecords.Count >= maximumRecordsToReturn) break;

                            }
                        }
                        // recordcount reports the records actually added, not the number of
                        // matches.
                        MessageField recordCountField = MessageUtils.GetField(message2Return, "recordcount");
                        if (recordCountField != null)
                        {
                            recordCountField.Value = responseRecords.Count;
                        }
                    }
                    else
                    {
                        MessageField recordCountField = MessageUtils.GetField(message2Return, "recordcount");
                        if (recordCountField != null)
                        {
                            recordCountField.Value = 0;
                        }
                    }

                    // Response should not have been sent with 0 records.
                    if (((MessageRecordCollection)MessageUtils.GetField(message2Return, "customerrecords").Value).Count == 0)
                    {
                        // Zero records, whether from no match, a null list or only non-element
                        // nodes, turn the response into CustomerNotFound.
                        MessageUtils.GetField(message2Return, "errorstatus").Value = MMPCustomerInquiryReturnCodes.CustomerNotFound.ToString();
                    }

                    break;
            }

            return message2Return;
        }
        /// <summary>
        /// Adds a customer address to a response message
        /// </summary>
        /// <param name="customer">The XmlElement in Customers.xml containing the customer details and address</param>
        /// <param name="type">The type of address to get from the Customers.xml file e.g. "street" for their business/corporate address or "postal" for their mailing/shipping address</param>
        /// <param name="recordFields">The MessageField[] which contains the native DMS MMP response message</param>
        private void addAddress(XmlElement customer, string type, MessageField[] recordFields)
        {
            // Selects the customer's child address element whose type attribute equals the given
            // type; the type is inserted between single quotes as given.
            XmlElement address = (XmlElement)customer.SelectSingleNode("address[@type='" + type + "']");
            // Maps the address type to the message field prefix: street becomes address and any
            // other type, such as postal, becomes shipping, so postal writes shippingstreet1,
            // shippingsuburb and so on.
            if (type == "street")
            {
                type = "address";
            }
            else
            {
                type = "shipping";
            }
            // No null checks: all nine prefixed fields must exist in the record layout. The suburb
            // field takes the suburbcity attribute and the postcode field the postalcode
            // attribute.
            MessageUtils.GetField(recordFields, type + "contactname").Value = XmlUtils.GetAttribute(address, "contactname");
            MessageUtils.GetField(recordFields, type + "street1").Value = XmlUtils.GetAttribute(address, "street1");
            MessageUtils.GetField(recordFields, type + "street2").Value = XmlUtils.GetAttribute(address, "street2");
            MessageUtils.GetField(recordFields, type + "suburb").Value = XmlUtils.GetAttribute(address, "suburbcity");
            MessageUtils.GetField(recordFields, type + "state").Value = XmlUtils.GetAttribute(address, "state");
            MessageUtils.GetField(recordFields, type + "postcode").Value = XmlUtils.GetAttribute(address, "postalcode");
            MessageUtils.GetField(recordFields, type + "country").Value = XmlUtils.GetAttribute(address, "country");
            MessageUtils.GetField(recordFields, type + "phonenumber").Value = XmlUtils.GetAttribute(address, "phonenumber");
            MessageUtils.GetField(recordFields, type + "faxnumber").Value = XmlUtils.GetAttribute(address, "faxnumber");
        }

        /// <summary>
        /// Handles an part enquiry from DMS.
        /// </summary>
        /// <param name="message">Part enquiry message received from DMS.</param>
        /// <param name="parameters">Parameters used to create a response message.</param>
        private IMMPMessage partEnquiry(IMMPMessage message, Hashtable parameters)
        {
            // Looks up the part by number and franchise and fills its description, six price
            // levels, an optional customer price, bins and stock; error statuses are set
            // afterwards in a fixed precedence.
            IMMPMessage message2Return = null;

            string responseMode = XmlUtils.GetChildElementAttribute(
                    ((XmlDocument)dataDocuments[XmlResponsesData]).DocumentElement,
                    ResponseSearch + message.Verb + "']", "mode");

            // Find the item in the file - depends on what type is sent.
            switch (responseMode)
            {
                case SpecifiedResponse:
                    string errorOption = XmlUtils.GetChildElementAttribute(
                        ((XmlDocument)dataDocuments[XmlResponsesData]).DocumentElement,
                        ResponseSearch + message.Verb + "']", "value");

                    parameters["errorstatus"] = errorOption;

                    message2Return = specification.CreateMessage(MessageType.Response, message.Verb, parameters);
                    break;
                case AutomaticResponse:

                    message2Return = specification.CreateMessage(MessageType.Response, message.Verb, parameters);

                    string partNumber = (string)MessageUtils.GetField(message, "partnumber");
                    string franchise = (string)MessageUtils.GetField(message, "franchise");

                    // Matches on number and franchise only, unlike the order transfer lookups,
                    // which also match type; only the first match is used.
                    XmlNodeList itemNodes = ((XmlDocument)this.dataDocuments[XmlItemsData]).SelectNodes(
                        string.Format("//item[@number={0} and @franchise={1}]", xpathLiteral(partNumber), xpathLiteral(franchise)));

                    // set data flags for possible error reporting (or messages to host)
                    string customerAccount = null;

                    // PARTENQUIRY and PARTENQUIRY_WITHACCOUNT read an account; the general enquiry
                    // and any other verb leave customerAccount null, which skips the customer
                    // price and the PartUnavailable check.
                    switch (message.Verb)
                    {
                        case MMPVerbs.PARTENQUIRY_GENERAL:
                            break;
                        case MMPVerbs.PARTENQUIRY:
                        case MMPVerbs.PARTENQUIRY_WITHACCOUNT:
                            customerAccount = (string)MessageUtils.GetField(message, "customeraccountnumber");
                            break;
                    }
                    // Both flags start true so that a part with no match, or with no account to
                    // check, does not trip the later tests.
                    bool partExistsInCustomerMasterFile = true;
                    bool partExistsInManufacturerMasterFile = true;

                    // See if item exists in file or not
                    if (itemNodes != null && itemNodes.Count > 0)
                    {
                        XmlElement itemNode = (XmlElement)itemNodes[0];
                        // masterfile must be present and parseable by bool.Parse on every matched
                        // item.
                        partExistsInManufacturerMasterFile = bool.Parse(XmlUtils.GetAttribute(itemNode, "masterfile"));

                        // The tax rate is read once from the root element of the Items document
                        // and applies to every price level.
                        double taxRate = GlobalizationHelper.ConvertToDouble(XmlUtils.GetAttribute((XmlElement)((XmlDocument)this.dataDocuments[XmlItemsData]).DocumentElement, "taxrate"));

                        double retailPriceExc = GlobalizationHelper.ConvertToDouble(XmlUtils.GetAttribute(itemNode, RetailPriceAttribute));
                        double tradePriceExc = GlobalizationHelper.ConvertToDouble(XmlUtils.GetAttribute(itemNode, "tradepriceexc"));
                        double dealerPriceExc = GlobalizationHelper.ConvertToDouble(XmlUtils.GetAttribute(itemNode, "dealerpriceexc"));
                        double wholesalePriceExc = GlobalizationHelper.ConvertToDouble(XmlUtils.GetAttribute(itemNode, "wholesalepriceexc"));
                        double manufacturerPriceExc = GlobalizationHelper.ConvertToDouble(XmlUtils.GetAttribute(itemNode, "manufacturerpriceexc"));
                        double markupPriceExc = GlobalizationHelper.ConvertToDouble(XmlUtils.GetAttribute(itemNode, "markuppriceexc"));

                        MessageUtils.GetField(message2Return, "partnumber").Value = partNumber;
                        MessageUtils.GetField(message2Return, "partstatus").Value = MMPSystemInquiryReturnCodes.Successful.ToString();
                        MessageUtils.GetField(message2Return, "description").Value = XmlUtils.GetAttribute(itemNode, "description");

                        // Fills six price levels in slots 1 to 6; the first five pass lexicon id
                        // and default text pairs matching lexiconsUsed, and the Markup level
                        // passes -1.
                        this.setPrice(message2Return, "Retail", 531, "pricelevelname1", "priceexctax1", "priceinctax1", retailPriceExc, taxRate);
                        this.setPrice(message2Return, "Trade", 283, "pricelevelname2", "priceexctax2", "priceinctax2", tradePriceExc, taxRate);
                        this.setPrice(message2Return, "Dealer", 6852, "pricelevelname3", "priceexctax3", "priceinctax3", dealerPriceExc, taxRate);
                        this.setPrice(message2Return, "Wholesaler", 301, "pricelevelname4", "priceexctax4", "priceinctax4", wholesalePriceExc, taxRate);
                        this.setPrice(message2Return, "Manufacturer", 2208, "pricelevelname5", "priceexctax5", "priceinctax5", manufacturerPriceExc, taxRate);
                        this.setPrice(message2Return, "Markup", -1, "pricelevelname6", "priceexctax6", "priceinctax6", markupPriceExc, taxRate);

                        // Customer parts activity uses these fields
                        MessageField priceField = MessageUtils.GetField(message2Return, "price");
                        MessageField adjustmentField = MessageUtils.GetField(message2Return, "adjustment");
                        MessageField taxField = MessageUtils.GetField(message2Return, "tax");

                        if (priceField != null)
                        {
                            priceField.Value = retailPriceExc;
                        }
                        if (taxField != null)
                        {
                            taxField.Value = taxRate;
                        }
                        if (adjustmentField != null)
                        {
                            // Adjustment is a fixed 4.5 whatever the item or customer.
                            adjustmentField.Value = 4.5;
                        }

                        // A customer price is computed only for a known customer with a non-empty
                        // discount; the discount is a fraction, so retail 100 with discount 0.1
                        // gives 90, and with a tax rate of 10 the price including tax is 99.
                        if (customerAccount != null)
                        {
                            XmlNodeList customerNodes = this.getCustomers(CustomerInquiryTypes.AccountNumber, customerAccount);

                            if (customerNodes != null && customerNodes.Count > 0)
                            {
                                string discount = XmlUtils.GetAttribute((XmlElement)customerNodes[0], "discount");
                                if (discount != null && discount != string.Empty)
                                {
                                    double priceDiscount = GlobalizationHelper.ConvertToDouble(discount);
                                    double customerPrice = retailPriceExc - (retailPriceExc * priceDiscount);
                                    this.setPrice(message2Return, "", -1, "customerprice", "customerspecificpriceexctax", "customerspecificpriceinctax", customerPrice, taxRate);
                                }
                            }
                            else //DMS says we cannot find that customer.
                            {
                                // An account that isn't in the Customers document marks the part
                                // unavailable for that customer.
                                partExistsInCustomerMasterFile = false;
                            }
                        }
                        // Bin and stock fields are required in the response layout; total stock is
                        // the sum of stockbin1 and stockbin2, so 3 and 2 give 5.
                        MessageUtils.GetField(message2Return, "binlocation1").Value = XmlUtils.GetAttribute(itemNode, "bin1");
                        MessageUtils.GetField(message2Return, "binlocation2").Value = XmlUtils.GetAttribute(itemNode, "bin2");
                        MessageUtils.GetField(message2Return, "totalstockavailable").Value = GlobalizationHelper.ConvertToDouble(XmlUtils.GetAttribute(itemNode, "stockbin1"))
                            + GlobalizationHelper.ConvertToDouble(XmlUtils.GetAttribute(itemNode, "stockbin2"));
                        MessageUtils.GetField(message2Return, "alternatepartnumber").Value = XmlUtils.GetAttribute(itemNode, "alternatenumber");
                        MessageUtils.GetField(message2Return, "alternatepartquantity").Value = GlobalizationHelper.ConvertToDouble(XmlUtils.GetAttribute(itemNode, "alternatestock"));
                    }
                    // Report any errors to DMS
                    if (itemNodes.Count == 0)
                    {
                        // Only one status is reported: unknown part first, then not in master
                        // file, then unavailable for a non-empty account.
                        MessageUtils.GetField(message2Return, "errorstatus").Value = MMPPartInquiryErrors.UnknownPart.ToString();
                    }
                    else if (!partExistsInManufacturerMasterFile)
                    {
                        MessageUtils.GetField(message2Return, "errorstatus").Value = MMPPartInquiryErrors.NotInMasterFile.ToString();
                    }
                    else if (!partExistsInCustomerMasterFile && customerAccount != null && customerAccount.Length > 0)
                    {
                        MessageUtils.GetField(message2Return, "errorstatus").Value = MMPPartInquiryErrors.PartUnavailable.ToString();
                    }

                    break;

            }
            return message2Return;
        }
        /// <summary>
        /// Gets the customer xml nodes matching the inquiry.
        /// </summary>
        /// <param name="inquiryType">The field to search on.</param>
        /// <param name="inquiryText">The text to search for.</param>
        /// <returns>The matching customer nodes.</returns>
        private XmlNodeList getCustomers(CustomerInquiryTypes inquiryType, string inquiryText)
        {
            // Returns null for any inquiry type other than the three handled, and a possibly empty
            // list otherwise.
            XmlDocument customerDoc = (XmlDocument)this.dataDocuments[XmlCustomerData];
            XmlNodeList returnNodes = null;

            switch (inquiryType)
            {
                // Case-insensitive substring match on the name, folding only the ASCII letters A
                // to Z: smi finds John Smith. An empty search text matches every customer, since
                // contains with an empty string is always true in XPath.
                case CustomerInquiryTypes.Name: // Name
                    returnNodes = customerDoc.SelectNodes(
                        string.Format("//customer[contains(translate(@name,'ABCDEFGHIJKLMNOPQRSTUVWXYZ','abcdefghijklmnopqrstuvwxyz'),translate({0},'ABCDEFGHIJKLMNOPQRSTUVWXYZ','abcdefghijklmnopqrstuvwxyz'))]",
                        xpathLiteral(inquiryText))); // Return all records containing the search term
                    break;
                // Account number and VIN are exact, case-sensitive matches.
                case CustomerInquiryTypes.AccountNumber: // AccountNumber
                    returnNodes = customerDoc.SelectNodes(
                        string.Format("//customer[@accountnumber={0}]", xpathLiteral(inquiryText)));
                    break;
                case CustomerInquiryTypes.VIN: //VIN
                    returnNodes = customerDoc.SelectNodes(
                        string.Format("//customer[@vin={0}]", xpathLiteral(inquiryText)));
                    break;
            }

            return returnNodes;
        }
        /// <summary>
        /// Gets the vehicle xml nodes matching the inquiry.
        /// </summary>
        /// <param name="inquiryType">The field to search on.</param>
        /// <param name="inquiryText">The text to search for.</param>
        /// <returns>The matching vehicle nodes.</returns>
        private XmlNodeList getVehicles(VehicleSearchFields inquiryType, string inquiryText)
        {
            // Exact, case-sensitive match on the chosen attribute; an unhandled search field gives
            // null.
            XmlDocument vehiclesDoc = (XmlDocument)this.dataDocuments[XmlVehiclesData];
            XmlNodeList returnNodes = null;

            switch (inquiryType)
            {
                case VehicleSearchFields.VIN:
                    returnNodes = vehiclesDoc.SelectNodes(
                        string.Format("//vehicle[@vin={0}]", xpathLiteral(inquiryText)));
                    break;
                case VehicleSearchFields.RegistrationNumber:
                    returnNodes = vehiclesDoc.SelectNodes(
                        string.Format("//vehicle[@registrationnumber={0}]", xpathLiteral(inquiryText)));
                    break;
                case VehicleSearchFields.ChassisNumber:
                    returnNodes = vehiclesDoc.SelectNodes(
                        string.Format("//vehicle[@chassisnumber={0}]", xpathLiteral(inquiryText)));
                    break;
                case VehicleSearchFields.SidoNumber:
                    returnNodes = vehiclesDoc.SelectNodes(
                        string.Format("//vehicle[@sidonumber={0}]", xpathLiteral(inquiryText)));
                    break;
            }

            return returnNodes;
        }

        /// <summary>
        /// Sets the appropriate values to the appropriate fields in a response message
        /// </summary>
        /// <param name="message">the response message</param>
        private void setPrice(IMMPMessage message, string name, int lexiconId, string priceFieldName, string priceFieldExc, string priceFieldInc, double priceExc, double taxRate)
        {
            // The customer price slot has no level name field, so translation is skipped when
            // priceFieldName is customerprice.
            if (priceFieldName != "customerprice")
            {
                // Passes the lexicon id and the default text to TranslationManager for the level
                // name.
                string priceName = TranslationManager.Instance.Translate(lexiconId, name);
                MessageField priceLevelNameField = MessageUtils.GetField(message, priceFieldName);
                if (priceLevelNameField != null)
                {
                    priceLevelNameField.Value = priceName;
                }
            }
            // Each price field is optional and skipped when the layout lacks it.
            MessageField priceExcTaxField = MessageUtils.GetField(message, priceFieldExc);
            if (priceExcTaxField != null)
            {
                priceExcTaxField.Value = priceExc;
            }
            MessageField priceIncTaxField = MessageUtils.GetField(message, priceFieldInc);
            if (priceIncTaxField != null)
            {
                // The rate is a percentage: 50 at a rate of 15 gives 50 + 7.5 = 57.5.
                priceIncTaxField.Value = priceExc + (priceExc * taxRate / 100);
            }
        }

        /// <summary>
        /// Handles an vehicleEnquiry message from DMS.
        /// </summary>
        /// <param name="message">vehicleEnquiry message received from DMS.</param>
        /// <param name="parameters">Parameters used to create a response message.</param>
        private IMMPMessage vehicleEnquiry(IMMPMessage message, Hashtable parameters)
        {
            // Finds vehicles by the first non-empty search field, in the order VIN, registration,
            // chassis, SIDO, and copies up to maximumrecordstoreturn of them into vehiclerecords.
            IMMPMessage message2Return = null;

            string responseMode = XmlUtils.GetChildElementAttribute(
                    ((XmlDocument)dataDocuments[XmlResponsesData]).DocumentElement,
                    ResponseSearch + message.Verb + "']", "mode");

            switch (responseMode)
            {
                case SpecifiedResponse:
                    string errorOption = XmlUtils.GetChildElementAttribute(
                        ((XmlDocument)dataDocuments[XmlResponsesData]).DocumentElement,
                        ResponseSearch + message.Verb + "']", "value");

                    parameters["errorstatus"] = errorOption;
                    // Specified mode reports zero records along with the configured status.
                    parameters["recordcount"] = 0;

                    message2Return = specification.CreateMessage(MessageType.Response, message.Verb, parameters);
                    break;
                case AutomaticResponse:

                    message2Return = specification.CreateMessage(MessageType.Response, message.Verb, parameters);

                    XmlNodeList vehicleNodes = null;

                    // The request's SIDO field is named sido, while the vehicle data attribute is
                    // sidonumber.
                    MessageField vinField = MessageUtils.GetField(message, VINAttribute);
                    MessageField sidoField = MessageUtils.GetField(message, "sido");
                    MessageField chassisField = MessageUtils.GetField(message, ChassisNumberAttribute);
                    MessageField registrationNumberField = MessageUtils.GetField(message, RegistrationNumberAttribute);

                    // Only one field is searched: a request with both VIN and registration
                    // searches by VIN alone, even if that finds nothing.
                    if (vinField != null && vinField.Value.ToString() != string.Empty)
                    {
                        vehicleNodes = this.getVehicles(VehicleSearchFields.VIN, vinField.Value.ToString());
                    }
                    else if (registrationNumberField != null && registrationNumberField.Value.ToString() != string.Empty)
                    {
                        vehicleNodes = this.getVehicles(VehicleSearchFields.RegistrationNumber, registrationNumberField.Value.ToString());
                    }
                    else if (chassisField != null && chassisField.Value.ToString() != string.Empty)
                    {
                        vehicleNodes = this.getVehicles(VehicleSearchFields.ChassisNumber, chassisField.Value.ToString());
                    }
                    else if (sidoField != null && sidoField.Value.ToString() != string.Empty)
                    {
                        vehicleNodes = this.getVehicles(VehicleSearchFields.SidoNumber, sidoField.Value.ToString());
                    }

                    if (vehicleNodes != null && vehicleNodes.Count > 0)
                    {

                        // Parsed with int.Parse, so a non-integer value throws and the whole
                        // response fails.
                        int maximumRecordsToReturn = int.Parse((message["maximumrecordstoreturn"].Value).ToString());
                        int recordCount = vehicleNodes.Count;
                        // Takes the smaller count: 5 matches with a maximum of 2 return the first
                        // 2 in document order.
                        if (maximumRecordsToReturn < recordCount)
                        {
                            recordCount = maximumRecordsToReturn;
                        }

                        MessageField recordCountField = MessageUtils.GetField(message2Return, "recordcount");
                        if (recordCountField != null)
                        {
                            recordCountField.Value = recordCount;
                        }

                        MessageRecordCollection responseRecords =
                            (MessageRecordCollection)MessageUtils.GetField(message2Return, "vehiclerecords").Value;

                        for (int i = 0; i < recordCount; i++)
                        {

                            XmlNode vehicle = vehicleNodes[i];

                            // Registration and VIN fields are required in the record layout; the
                            // other fields are filled only when present.
                            MessageField[] values = responseRecords.AddRecord();
                            // Get each field from the xml line and add it to the record
                            MessageUtils.GetField(values, RegistrationNumberAttribute).Value = XmlUtils.GetAttribute((XmlElement)vehicle, RegistrationNumberAttribute);
                            MessageUtils.GetField(values, VINAttribute).Value = XmlUtils.GetAttribute((XmlElement)vehicle, VINAttribute);

                            MessageField cnField = MessageUtils.GetField(values, ChassisNumberAttribute);
                            if (cnField != null)
                            {
                                cnField.Value = XmlUtils.GetAttribute((XmlElement)vehicle, ChassisNumberAttribute);
                            }
                            MessageField snField = MessageUtils.GetField(values, "sido");
                            if (snField != null)
                            {
                                snField.Value = XmlUtils.GetAttribute((XmlElement)vehicle, SidoNumberAttribute);
                            }
                            // The modelcode field takes the katashikicode attribute, and
                            // vehiclelineorpublication takes the vehicleline attribute.
                            MessageField katashikiCodeField = MessageUtils.GetField(values, "modelcode");
                            if (katashikiCodeField != null)
                            {
                                katashikiCodeField.Value = XmlUtils.GetAttribute((XmlElement)vehicle, ModelCodeAttribute);
                            }
                            MessageField vehicleLineField = MessageUtils.GetField(values, "vehiclelineorpublication");
                            if (vehicleLineField != null)
                            {
                                vehicleLineField.Value = XmlUtils.GetAttribute((XmlElement)vehicle, VehicleLineAttribute);
                            }
                            MessageField buildDateField = MessageUtils.GetField(values, BuildDateAttribute);
                            if (buildDateField != null)
                            {
                                buildDateField.Value = XmlUtils.GetAttribute((XmlElement)vehicle, BuildDateAttribute);
                            }
                            MessageField modelSpecificationField = MessageUtils.GetField(values, ModelSpecificationAttribute);
                            if (modelSpecificationField != null)
                            {
                                modelSpecificationField.Value = XmlUtils.GetAttribute((XmlElement)vehicle, ModelSpecificationAttribute);
                            }
                            MessageField optionField = MessageUtils.GetField(values, "options");
                            if (optionField != null)
                            {
                                optionField.Value = XmlUtils.GetAttribute((XmlElement)vehicle, OptionAttribute);
                            }
                            MessageField stateRegisteredField = MessageUtils.GetField(values, "stateprovinceregistered");
                            if (stateRegisteredField != null)
                            {
                                stateRegisteredField.Value = XmlUtils.GetAttribute((XmlElement)vehicle, StateRegisteredAttribute);
                            }
                            MessageField countryRegisteredField = MessageUtils.GetField(values, CountryRegisteredAttribute);
                            if (countryRegisteredField != null)
                            {
                                countryRegisteredField.Value = XmlUtils.GetAttribute((XmlElement)vehicle, CountryRegisteredAttribute);
                            }
                        }
                    }
                    else
                    {
                        parameters["recordcount"] = 0;
                        // No search field set, or no match, gives VehicleNotFound.
                        MessageUtils.GetField(message2Return, "errorstatus").Value = MMPVehicleInquiryReturnCodes.VehicleNotFound.ToString();
                    }
                    break;
            }

            return message2Return;
        }
        #endregion
        #endregion
        #endregion

        #region Private Methods
        #region Files
        /// <summary>
        /// Loads the Xml data docuemnts holding this Dummy DMS's details.
        /// </summary>
        private void loadDataFiles()
        {
            // Locate the xml file directory.
            string directory = Paths.LocateSubDirectory(XmlDataDirectory);
            // Create the hashtable, name should be the key and text should be the xml value.
            this.dataDocuments = new Hashtable();
            // Every .xml file directly in the directory is loaded; other files and subdirectories
            // are ignored, and a file that is not well-formed XML makes Load throw.
            string[] xmlFiles = Directory.GetFiles(directory, "*.xml");
            // Loop here for multiple files.
            foreach (string file in xmlFiles)
            {
                FileInfo fileInfo = new FileInfo(file);
                XmlDocument document = new XmlDocument();
                document.Load(file);
                // Keys are the file name without extension and are case-sensitive, so
                // customers.xml is stored as customers and would not satisfy the Customers check.
                this.dataDocuments.Add(Path.GetFileNameWithoutExtension(fileInfo.Name), document);
            }
            // Check we grabbed all the data we need.
            if (!this.dataDocuments.Contains(XmlCustomerData) ||
                !this.dataDocuments.Contains(XmlItemsData) ||
                !this.dataDocuments.Contains(XmlResponsesData) ||
                !this.dataDocuments.Contains(XmlUsersData) ||
                !this.dataDocuments.Contains(XmlVehiclesData) ||
                !this.dataDocuments.Contains(XmlSupersessionsData))
            {
                // Thrown when any of Customers, Items, Responses, Users, Vehicles or Supersessions
                // is missing from the table.
                throw new Exception("Missing DMS data files.");
            }
        }
        #endregion
        #region Generic
        /// <summary>
        /// Resets the current message parameters hash table to an empty dictionary. This table should hold all the parameters map when creating any messages between receive and response.
        /// </summary>
        private void resetParameters()
        {
            // Replaces the instance table with a new empty one; the constructor calls it after the
            // data files are loaded.
            this.parameters = new Hashtable();
        }

        /// <summary>
        /// Returns the given text as an XPath string literal.
        /// </summary>
        private static string xpathLiteral(string value)
        {
            // A null value becomes the empty literal ''.
            if (value == null)
            {
                value = string.Empty;
            }
            // Without an apostrophe the text is wrapped in single quotes: abc gives 'abc'.
            if (!value.Contains("'"))
            {
                return "'" + value + "'";
            }
            // With an apostrophe but no double quote it is wrapped in double quotes: O'Brien gives
            // "O'Brien".
            if (!value.Contains("\""))
            {
                return "\"" + value + "\"";
            }
            // With both quote kinds, each apostrophe closes the current literal, is inserted as
            // "'", and a new literal opens, all joined by concat: a'b"c gives
            // concat('a',"'",'b"c').
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }
        #endregion
        #endregion
    }
}
