using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.XPath;
using Belrera.Common;
using Belrera.Common.Languages;
using Belrera.DMSIntegration.BOM;
using Belrera.DMSIntegration.Core;
using Belrera.DMSIntegration.Data;
using Log = Belrera.Common.Log;

namespace Belrera.DMSIntegration.DMSiMessaging
{
    /// <summary>
    /// Processes DMSi messages. A request is
    /// &lt;dmsimessage type="T" version="V" number="N"&gt;body&lt;/dmsimessage&gt;; it is handed to the
    /// IDmsMessages call of its type and answered with the same root, type, version and number plus
    /// status ("OK" on success, otherwise the IntegrationReturnCodes name), message (the result's
    /// description) and the result's data table. Messages started by the DMS carry a number of their
    /// own, and the client's reply to them repeats type and number and carries a status.
    /// </summary>
    public abstract class ProcessDmsIMessage : IProcessMessages
    {
        protected const string rootElementName = "dmsimessage";

        /// <summary>
        /// Shared by every processor and version in the process. Interlocked.Increment keeps
        /// numbers unique across threads. The first number is 1, and after int.MaxValue it wraps to
        /// int.MinValue.
        /// </summary>
        private static int lastDmsInitiatedMessageNumber;

        protected IDmsMessages dmsMessageHandler;

        protected ProcessDmsIMessage(IDmsMessages dmsMessageHandler)
        {
            this.dmsMessageHandler = dmsMessageHandler;
        }

        /// <summary>
        /// Written only on messages started by the DMS. Replies repeat the request's version
        /// instead.
        /// </summary>
        public abstract decimal MessageVersion { get; }

        /// <summary>
        /// A response has the type and number of the request, and a status.
        /// </summary>
        public static bool MessageIsResponse(XPathNavigator request, XPathNavigator response)
        {
            // Absolute paths, so both navigators must be on documents whose root is dmsimessage.
            // Two missing numbers compare equal as null. Any status value, even empty, makes it a
            // response.
            string requestType = request.SelectSingleNode("/dmsimessage/@type")?.Value;
            return requestType != null
                && requestType == response.SelectSingleNode("/dmsimessage/@type")?.Value
                && request.SelectSingleNode("/dmsimessage/@number")?.Value == response.SelectSingleNode("/dmsimessage/@number")?.Value
                && response.SelectSingleNode("/dmsimessage/@status") != null;
        }

        public XPathNavigator ProcessMessage(XPathNavigator message)
        {
            // GetAttribute gives an empty string for a missing attribute, and an empty type ends
            // in the default case. The navigator must be on the dmsimessage element, since
            // children are read relative to it.
            string messageType = message.GetAttribute("type", "");
            string messageNumber = message.GetAttribute("number", "");
            string version = message.GetAttribute("version", "");

            // Every failure below is logged and answered as a malformed message. Only the
            // DMS-started types go unanswered.
            try
            {
                switch (messageType)
                {
                    case DMSiMessageTypes.ActivateType:
                        return ProcessActivateMessage(messageType, messageNumber, version, message);

                    case DMSiMessageTypes.ExchangeCapabilitiesType:
                        return ProcessExchangeCapabilities(messageType, messageNumber, version, message);

                    case DMSiMessageTypes.GetDmsCapabilitiesType:
                        return ProcessGetDmsCapabilities(messageType, messageNumber, version, message);

                    case DMSiMessageTypes.ConnectionListMessageType:
                        return processConnectionList(messageType, messageNumber, version);

                    case DMSiMessageTypes.ConnectMessageType:
                        string connectionId = childValue(message, "connectionid");
                        // Without a connection id the active connection stays as it was.
                        if (!string.IsNullOrEmpty(connectionId))
                            dmsMessageHandler.SetActiveConnection(connectionId);
                        return createResponse(messageType, messageNumber, version, dmsMessageHandler.Connect());

                    case DMSiMessageTypes.DisconnectMessageType:
                        return createResponse(messageType, messageNumber, version, dmsMessageHandler.Disconnect());

                    case DMSiMessageTypes.LogOnMessageType:
                        IntegrationResult logOnResult = dmsMessageHandler.LogOn(childValue(message, "username"), childValue(message, "password"));
                        // The username is read after LogOn, so it reflects the outcome of this
                        // logon.
                        return createResponse(messageType, messageNumber, version, statusOf(logOnResult.Code), logOnResult.Description,
                            "username", dmsMessageHandler.LoggedOnUserName, logOnResult.Data);

                    case DMSiMessageTypes.LogOffMessageType:
                        return createResponse(messageType, messageNumber, version,
                            dmsMessageHandler.LogOff(childValue(message, "sessionid"), childValue(message, "username"), childValue(message, "password")));

                    case DMSiMessageTypes.OrderTransferMessageType:
                        // A relative path: only an order element directly under the message
                        // counts.
                        XPathNavigator orderElement = message.SelectSingleNode("order");
                        if (orderElement == null)
                            return malformed(messageType, messageNumber, version, "The message holds no order.");
                        // Order.Create reads the order from its own document root (/order/...).
                        Order order = Order.Create(orderElement.OuterXml.StringToNavigator(), dmsMessageHandler.IntegrationView.FranchiseCode);
                        // Set after Create, so the session id comes from the message, not from the
                        // order.
                        order.SessionId = childValue(message, "sessionid");
                        return createResponse(messageType, messageNumber, version, dmsMessageHandler.Transfer(order));

                    case DMSiMessageTypes.FinaliseOrderMessageType:
                        string finalise = childValue(message, "finalise");
                        // A missing or empty finalise means true. Values other than true, false, 1
                        // or 0 throw FormatException, which is answered as malformed.
                        return createResponse(messageType, messageNumber, version, dmsMessageHandler.Finalise(string.IsNullOrEmpty(finalise) || XmlConvert.ToBoolean(finalise)));

                    case DMSiMessageTypes.CustomerInquiryMessageType:
                        return createResponse(messageType, messageNumber, version,
                            dmsMessageHandler.CustomerInquiry(childValue(message, "sessionid"), childValue(message, "accountnumber"), childValue(message, "name"),
                                childValue(message, "firstname"), childValue(message, "lastname"), childValue(message, "vin"), childValue(message, "registrationnumber")));

                    case DMSiMessageTypes.GetCurrentCustomersMessageType:
                        return createResponse(messageType, messageNumber, version, dmsMessageHandler.CurrentCustomersInquiry(childValue(message, "sessionid")));

                    case DMSiMessageTypes.PartInquiryMessageType:
                        XPathNavigator partsElement = message.SelectSingleNode("parts");
                        if (partsElement == null)
                            return malformed(messageType, messageNumber, version, "The message holds no parts.");
                        // ReadSubtree limits the reader to the parts element. A deserialization
                        // failure throws InvalidOperationException, which is answered as
                        // malformed.
                        PartItems parts = (PartItems)new XmlSerializer(typeof(PartItems)).Deserialize(partsElement.ReadSubtree());
                        return createResponse(messageType, messageNumber, version,
                            dmsMessageHandler.PartInquiry(childValue(message, "sessionid"), childValue(message, "accountnumber"), parts));

                    case DMSiMessageTypes.VehicleInquiryMessageType:
                        return createResponse(messageType, messageNumber, version,
                            dmsMessageHandler.VehicleInquiry(childValue(message, "registrationnumber"), childValue(message, "vin"), childValue(message, "chassis"), childValue(message, "sido")));

                    case DMSiMessageTypes.SsmQuoteExportMessageType:
                        // The message itself carries filename and format="xml"; its content is the quote.
                        return createResponse(messageType, messageNumber, version, dmsMessageHandler.ExportOrder(message));

                    case DMSiMessageTypes.HeartBeatMessageType:
                    case DMSiMessageTypes.FindLocalAppMessageType:
                        // Answered OK with no message and no content.
                        return createResponse(messageType, messageNumber, version, IntegrationReturnCodes.OK.ToString(), null, null, null);

                    // Started by the DMS: a reply that comes after the wait is over is not answered.
                    case DMSiMessageTypes.StateUpdateMessageType:
                    case DMSiMessageTypes.StartNewOrderRequestMessageType:
                    case DMSiMessageTypes.StartNewOrderMessageType:
                    case DMSiMessageTypes.UserRequestMessageType:
                    case DMSiMessageTypes.SsmVehicleTransferMessageType:
                        // The caller has to take null as "no reply to send".
                        return null;

                    default:
                        return createResponse(messageType, messageNumber, version, IntegrationReturnCodes.MessageTypeNotSupported.ToString(),
                            "Unknown message type '" + messageType + "'.", null, null);
                }
            }
            catch (Exception ex)
            {
                Log.Error.Exception("Message: " + message.OuterXml, ex);
                // The exception text becomes the reply's message attribute.
                return malformed(messageType, messageNumber, version, ex.Message);
            }
        }

        #region Messages added in later versions

        protected virtual XPathNavigator ProcessActivateMessage(string messageType, string messageNumber, string version, XPathNavigator message)
        {
            // Overridden by processors of later versions. Here the reply names the latest version
            // as the one that is needed.
            return notSupportedBefore(MessageProcessorFactory.LatestMessageVersion, messageType, messageNumber, version);
        }

        protected virtual XPathNavigator ProcessExchangeCapabilities(string messageType, string messageNumber, string version, XPathNavigator message)
        {
            return notSupportedBefore(MessageProcessorFactory.LatestMessageVersion, messageType, messageNumber, version);
        }

        protected virtual XPathNavigator ProcessGetDmsCapabilities(string messageType, string messageNumber, string version, XPathNavigator message)
        {
            return notSupportedBefore(MessageProcessorFactory.LatestMessageVersion, messageType, messageNumber, version);
        }

        private XPathNavigator notSupportedBefore(decimal minimumVersion, string messageType, string messageNumber, string version)
        {
            return createResponse(messageType, messageNumber, version, IntegrationReturnCodes.MessageTypeNotSupported.ToString(),
                LexiconDescriptionAttribute.GetLexiconizedDescription(IntegrationReturnCodes.MessageTypeNotSupported, minimumVersion.ToString(CultureInfo.InvariantCulture)), null, null);
        }

        #endregion

        #region Messages started by the DMS

        public XPathNavigator CreateStateUpdate(IDmsState state)
        {
            // The status is NotConnected whenever the DMS is not connected, otherwise OK. The
            // capabilities and connection elements follow the state element as siblings.
            return createMessage(DMSiMessageTypes.StateUpdateMessageType, state.IsConnected ? IntegrationReturnCodes.OK : IntegrationReturnCodes.NotConnected, writer =>
            {
                writer.WriteStartElement("state");
                writeFlag(writer, "isactive", state.IsActive);
                writeFlag(writer, "isconnected", state.IsConnected);
                writeFlag(writer, "isloggedon", state.IsLoggedOn);
                writeFlag(writer, "canconnect", state.CanConnect);
                writeFlag(writer, "candisconnect", state.CanDisconnect);
                writeFlag(writer, "canlogon", state.CanLogon);
                writeFlag(writer, "canlogoff", state.CanLogOff);
                writeFlag(writer, "canactivate", state.CanActivate);
                writeFlag(writer, "cantransfer", state.CanTransfer);
                writeFlag(writer, "caninquireonparts", state.CanInquireOnParts);
                writeFlag(writer, "caninquireoncustomers", state.CanInquireOnCustomers);
                writeFlag(writer, "caninquireonvehicles", state.CanInquireOnVehicles);
                writeFlag(writer, "canexportorders", state.CanExportOrders);
                writeFlag(writer, "canreceivedmsmessage", state.CanReceiveDMSMessage);
                writer.WriteEndElement();
                WriteDmsCapabilities(state, writer);
                WriteConnectionNameAndTypes(state, writer);
            });
        }

        public XPathNavigator CreateStartNewOrderRequest()
        {
            return createMessage(DMSiMessageTypes.StartNewOrderRequestMessageType, null, writer => { });
        }

        /// <summary>
        /// The user agreed to start a new order when the reply's status is OK.
        /// </summary>
        public bool InterpretStartNewOrderRequestReply(XPathNavigator reply)
        {
            // A reply without a status counts as agreement, since isOK takes null as OK.
            return isOK(reply.SelectSingleNode("/dmsimessage/@status")?.Value);
        }

        public XPathNavigator CreateStartNewOrder(Customer customer, OrderActionData orderActionData)
        {
            return createMessage(DMSiMessageTypes.StartNewOrderMessageType, null, writer =>
            {
                if (customer != null)
                {
                    XmlSerializerNamespaces noNamespaces = new XmlSerializerNamespaces();
                    // The empty mapping keeps the xsi and xsd namespace declarations off the
                    // customer element.
                    noNamespaces.Add("", "");
                    new XmlSerializer(typeof(Customer)).Serialize(writer, customer, noNamespaces);
                }
                if (orderActionData != null)
                {
                    writer.WriteStartElement("action");
                    // Null values become empty attributes, so every attribute is always present.
                    writer.WriteAttributeString("referencenumber", orderActionData.DmsReferenceNumber ?? string.Empty);
                    writer.WriteAttributeString("dmsnumber", orderActionData.DmsNumber ?? string.Empty);
                    writer.WriteAttributeString("ordertype", orderActionData.DmsOrderType?.Description?.ToString() ?? string.Empty);
                    writer.WriteAttributeString("code", orderActionData.ActionCode.ToString());
                    writer.WriteAttributeString("text", orderActionData.ActionText ?? string.Empty);
                    writer.WriteEndElement();
                }
            });
        }

        public XPathNavigator CreateUserRequest(UserRequestQuestionTypes userRequestQuestionTypes, string title, string[] options)
        {
            return createMessage(DMSiMessageTypes.UserRequestMessageType, null, writer =>
            {
                writer.WriteStartElement("request");
                writer.WriteAttributeString("questiontype", userRequestQuestionTypes.ToString());
                writer.WriteAttributeString("title", title);
                foreach (string option in options)
                {
                    writer.WriteElementString("option", option);
                }
                writer.WriteEndElement();
            });
        }

        /// <summary>
        /// The user's answer is the text of the reply's answer element.
        /// </summary>
        public string InterpretUserRequestReply(XPathNavigator reply)
        {
            // A reply without an answer element gives an empty string, never null.
            return reply.SelectSingleNode("/dmsimessage/answer")?.Value ?? string.Empty;
        }

        /// <summary>
        /// The transfer data is the content of a dmsimessage (XML, or text in a CDATA section) and
        /// becomes the content of this one.
        /// </summary>
        public XPathNavigator CreateSsmVehicleTransfer(string vehicleTransferData)
        {
            // Written unescaped, so the data must be well-formed XML content. Text with markup
            // characters needs the CDATA section.
            return createMessage(DMSiMessageTypes.SsmVehicleTransferMessageType, null, writer => writer.WriteRaw(vehicleTransferData));
        }

        private XPathNavigator createMessage(string messageType, IntegrationReturnCodes? status, Action<XmlTextWriter> writeContent)
        {
            StringBuilder results = new StringBuilder();
            using (StringWriter stringWriter = new StringWriter(results))
            {
                using (XmlTextWriter xmlWriter = new XmlTextWriter(stringWriter))
                {
                    xmlWriter.WriteStartElement(rootElementName);
                    xmlWriter.WriteAttributeString("type", messageType);
                    xmlWriter.WriteAttributeString("version", MessageVersion.ToString(CultureInfo.InvariantCulture));
                    // The client's reply must repeat this number, because MessageIsResponse
                    // matches on it.
                    xmlWriter.WriteAttributeString("number", Interlocked.Increment(ref lastDmsInitiatedMessageNumber).ToString(CultureInfo.InvariantCulture));
                    // Only state updates pass a status. The other messages have none, which makes
                    // the reply's status decide.
                    if (status.HasValue)
                        xmlWriter.WriteAttributeString("status", statusOf(status.Value));
                    writeContent(xmlWriter);
                    xmlWriter.WriteEndElement();
                }
            }
            return results.ToString().StringToNavigator();
        }

        #endregion

        #region Replies

        private XPathNavigator processConnectionList(string messageType, string messageNumber, string version)
        {
            // Read once, so every connection in the list is compared with the same active id.
            string activeConnectionId = dmsMessageHandler.ActiveConnection?.ConnectionUniqueId;
            return createResponse(messageType, messageNumber, version, IntegrationReturnCodes.OK.ToString(), null, writer =>
            {
                writer.WriteStartElement("connections");
                foreach (DmsConnection connection in ConnectionSettings.Instance)
                {
                    writer.WriteStartElement("connection");
                    writer.WriteAttributeString("id", connection.UniqueId);
                    writer.WriteAttributeString("name", connection.Name);
                    writer.WriteAttributeString("type", connection.GetConnectionType().GetDisplayValue());
                    // The default flag comes from the first settings entry of the connection.
                    writeFlag(writer, "default", connection.ConnectionSettings[0].IsDefault);
                    // With no active connection, no connection is marked active.
                    writeFlag(writer, "active", connection.UniqueId == activeConnectionId);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            });
        }

        private XPathNavigator malformed(string messageType, string messageNumber, string version, string reason)
        {
            return createResponse(messageType, messageNumber, version, IntegrationReturnCodes.MalformedReceivedMessage.ToString(), reason, null, null);
        }

        protected XPathNavigator createResponse(string messageType, string messageNumber, string version, IntegrationResult result)
        {
            // No result: the connection does not do the operation (a web service without a transfer connection).
            result = result ?? new IntegrationResult(IntegrationReturnCodes.Error, "Not Supported", null);
            // The result's data table, if any, follows as the reply's content.
            return createResponse(messageType, messageNumber, version, statusOf(result.Code), result.Description, null, null, result.Data);
        }

        /// <summary>
        /// A reply with the return code as status and message as its message. When elementName is
        /// given, the reply holds an element of that name with elementValue as text.
        /// </summary>
        protected XPathNavigator createResponse(string messageType, string messageNumber, string version, string returnCode, string message, string elementName, string elementValue)
        {
            return createResponse(messageType, messageNumber, version, returnCode, message, elementName, elementValue, null);
        }

        private XPathNavigator createResponse(string messageType, string messageNumber, string version, string returnCode, string message, string elementName, string elementValue, DataTable data)
        {
            return createResponse(messageType, messageNumber, version, returnCode, message, writer =>
            {
                if (elementName != null)
                    writer.WriteElementString(elementName, elementValue ?? string.Empty);
                if (data != null)
                {
                    // DataTable.WriteXml needs a table name.
                    if (string.IsNullOrEmpty(data.TableName))
                    {
                        // Copied so that the caller's table keeps its empty name.
                        data = data.Copy();
                        data.TableName = "row";
                    }
                    // Each row becomes an element named after the table, for example row, inside
                    // the reply root.
                    data.WriteXml(writer);
                }
            });
        }

        private XPathNavigator createResponse(string messageType, string messageNumber, string version, string returnCode, string message, Action<XmlTextWriter> writeContent)
        {
            StringBuilder results = new StringBuilder();
            using (StringWriter stringWriter = new StringWriter(results))
            {
                using (XmlTextWriter xmlWriter = new XmlTextWriter(stringWriter))
                {
                    writeRootElement(xmlWriter, messageType, messageNumber, version, returnCode, message);
                    // The content goes inside the root, which writeRootElement leaves open and the
                    // next line closes.
                    writeContent(xmlWriter);
                    xmlWriter.WriteEndElement();
                }
            }
            return results.ToString().StringToNavigator();
        }

        /// <summary>
        /// Starts the reply's root element, left open for the content. A reply without a return
        /// code has succeeded.
        /// </summary>
        protected void writeRootElement(XmlTextWriter writer, string messageType, string messageNumber, string version, string returnCode, string message)
        {
            writer.WriteStartElement(rootElementName);
            writer.WriteAttributeString("type", messageType);
            writer.WriteAttributeString("version", version);
            writer.WriteAttributeString("number", messageNumber);
            // Null, OK, Success and Successful all go out as OK. Any other code goes out
            // unchanged.
            writer.WriteAttributeString("status", isOK(returnCode) ? IntegrationReturnCodes.OK.ToString() : returnCode);
            // A null message omits the attribute, while an empty one is written.
            if (message != null)
                writer.WriteAttributeString("message", message);
        }

        protected void WriteDmsCapabilities(IDmsState state, XmlTextWriter writer)
        {
            writer.WriteStartElement("capabilities");
            writeFlag(writer, "supportconnect", state.SupportConnect);
            writeFlag(writer, "supportdisconnect", state.SupportDisconnect);
            writeFlag(writer, "requirelogon", state.RequireLogon);
            writeFlag(writer, "supportmultisessions", state.SupportMultiSessions);
            writeFlag(writer, "supportdmsinitiatedmessage", state.SupportDMSInitiatedMessage);
            writeFlag(writer, "supporttransfer", state.SupportTransfer);
            writeFlag(writer, "supportinquiryonparts", state.SupportInquiryOnParts);
            writeFlag(writer, "supportinquiryoncustomers", state.SupportInquiryOnCustomers);
            writeFlag(writer, "supportinquiryonvehicles", state.SupportInquiryOnVehicles);
            writeFlag(writer, "supportexportorders", state.SupportExportOrders);
            writeFlag(writer, "requireactivation", state.RequireActivation);
            writeFlag(writer, "islisteningmode", state.IsListeningMode);
            writer.WriteEndElement();
        }

        protected void WriteConnectionNameAndTypes(IDmsState state, XmlTextWriter writer)
        {
            writer.WriteStartElement("connection");
            writer.WriteAttributeString("name", state.ConnectionName ?? string.Empty);
            writer.WriteAttributeString("type", state.ConnectionType ?? string.Empty);
            writer.WriteAttributeString("provider", state.ProviderName ?? string.Empty);
            writer.WriteEndElement();
        }

        #endregion

        private static void writeFlag(XmlTextWriter writer, string name, bool value)
        {
            // XmlConvert gives lowercase true and false, where bool.ToString would give True and
            // False.
            writer.WriteAttributeString(name, XmlConvert.ToString(value));
        }

        private static string childValue(XPathNavigator message, string name)
        {
            // Null when the message has no such child element directly under it.
            return message.SelectSingleNode(name)?.Value;
        }

        private static bool isOK(string returnCode)
        {
            // A missing return code means success.
            return returnCode == null
                || returnCode == IntegrationReturnCodes.OK.ToString()
                || returnCode == IntegrationReturnCodes.Success.ToString()
                || returnCode == IntegrationReturnCodes.Successful.ToString();
        }

        private static string statusOf(IntegrationReturnCodes code)
        {
            // Success and Successful both become OK. NotConnected stays NotConnected.
            return isOK(code.ToString()) ? IntegrationReturnCodes.OK.ToString() : code.ToString();
        }
    }
}
