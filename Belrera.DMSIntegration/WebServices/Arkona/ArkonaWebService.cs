/*
 * Sends customer and part inquiries to a remote dealer system over a SOAP transport client and
 * turns the XML replies into rows of caller-supplied DataTables. A public inquiry method picks a
 * search strategy from the parameter Hashtable and builds a request XML string with a dealer block
 * made from the provider settings. It then hands the string to a shared send routine that wraps it
 * in a one-entry manifest and payload. The reply is screened for an Error element, and then either
 * mapped column by column into new rows or turned into a NoRowsFound result. Lifecycle members
 * such as connect, log on, transfer and restore throw NotSupportedException, so the inquiries work
 * without any session setup.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.IO;
using System.Text;
using System.Xml;
using System.Net;
using Belrera.DMSIntegration;
using Belrera.DMSIntegration.Data;
using Belrera.DMSIntegration.BOM;
using Belrera.DMSIntegration.Core;
using Belrera.DMSIntegration.WebServices.Arkona;

namespace Belrera.DMSIntegration.WebServices.Arkona
{
    /// <summary>
    /// Implements IWebService as a stateless request/response adapter: every inquiry builds, sends
    /// and parses one or more self-contained messages, and no DMS session or state object is kept
    /// between calls.
    /// </summary>
    public class ArkonaWebService : IWebService
    {
        /// <summary>
        /// Transport used for every call; the inquiries return NotConnected instead of sending when
        /// it is null.
        /// </summary>
        private starTransportClient serviceClient;
        /// <summary>
        /// Key/value pairs written as child elements of the Dealer block that starts every request.
        /// </summary>
        private ProviderSettings providersettings;

        /// <summary>
        /// Returns null because no DMS state is kept; this matches SupportRestoreState being false
        /// and RestoreState throwing.
        /// </summary>
        public IDmsState State
        {
            get { return null; }
        }
        /// <summary>
        /// Returns false to match Transfer, which throws NotSupportedException.
        /// </summary>
        public bool SupportTransfer
        {
            get { return false; }
        }

        public bool SupportRestoreState
        {
            get { return false; }
        }

        /// <summary>
        /// Builds the proxy address as "uri:port"; for example "host" and "8080" give "host:8080",
        /// with local addresses bypassed. No proxy is made when the URI is null or empty, and
        /// credentials are made only when a user name is given.
        /// </summary>
        public ArkonaWebService(ProviderSettings providersettings, string ProxyServerURI, string ProxyServerPort, string ProxyUser, string ProxyPassword)
            : this(providersettings, new starTransportClient(), (ProxyServerURI != null && ProxyServerURI.Length > 0) ? (new WebProxy(String.Format("{0}:{1}", ProxyServerURI, ProxyServerPort), true)) : null, (ProxyUser != null && ProxyUser.Length > 0) ? new NetworkCredential(ProxyUser, ProxyPassword) : null)
        {
        }
        private string dmsUserName = String.Empty;
        private string dmsPassword = String.Empty;
        private string microcatUserName = String.Empty;

        /// <summary>
        /// Takes the client and proxy as arguments, so a caller can supply its own transport and
        /// proxy.
        /// </summary>
        public ArkonaWebService(ProviderSettings providersettings, starTransportClient client, IWebProxy proxy, ICredentials proxyCredential)
        {
            this.providersettings = providersettings;
            serviceClient = client;

            // With a null proxy, the process-wide default proxy is left as it was.
            if (proxy != null)
            {
                if (proxyCredential != null)
                {
                    proxy.Credentials = proxyCredential;
                }
                // WebRequest.DefaultWebProxy is static, so this setting reaches every WebRequest
                // in the application domain, not just this client. Credentials are attached to the
                // proxy first, before it becomes the default.
                WebRequest.DefaultWebProxy = proxy;
            }

            // User-name credentials are set once on the shared client, and every later
            // ProcessMessage call carries them.
            serviceClient.ClientCredentials.UserName.UserName = "<username>";
            serviceClient.ClientCredentials.UserName.Password = "<password>";

        }

        /// <summary>
        /// Sends one request and returns the reply's first payload element as a string. The request
        /// string must parse as XML, and its first child must be an element. The message builders
        /// below never write an XML declaration, so the cast works with their output.
        /// </summary>
        private string ProcessMessage(DataTable result, string requestMessage)
        {
            XmlDocument requestDoc = new XmlDocument();
            requestDoc.LoadXml(requestMessage);

            // The manifest entry and the payload content share the id "Content0"; that shared id
            // is what links the two.
            PayloadManifest manifest = new PayloadManifest();
            manifest.manifest = new Manifest[1];
            manifest.manifest[0] = new Manifest();
            manifest.manifest[0].contentID = "Content0";
            manifest.manifest[0].namespaceURI = "?";
            manifest.manifest[0].element = "?";
            manifest.manifest[0].relatedID = "?";
            manifest.manifest[0].version = "?";
            Payload payload = new Payload();
            payload.content = new Content[1];
            payload.content[0] = new Content();
            payload.content[0].id = "Content0";
            payload.content[0].Any = (XmlElement)requestDoc.FirstChild;

            Belrera.Common.Log.Info.Write(requestMessage);
            // Both arguments are passed by ref, so after the call they hold the service's reply
            // manifest and payload, not the request.
            serviceClient.ProcessMessage(ref manifest, ref payload);
            Belrera.Common.Log.Info.Write(payload.content[0].Any.OuterXml);
            // The reply is logged and returned as raw outer XML; callers parse it again for errors
            // and data.
            return payload.content[0].Any.OuterXml;
        }

        /// <summary>
        /// Turns one customer request into an IntegrationResult. An empty reply or a no-rows error
        /// code gives NoRowsFound; any other error code makes GetError throw, and the exception
        /// passes through to the caller.
        /// </summary>
        private IntegrationResult ProcessCustomerMessage(DataTable result, string requestMessage)
        {
            string responseMessage = ProcessMessage(result, requestMessage);
            IntegrationResult integrationResult = null;
            string errorMessge = String.Empty;

            // GetError runs only on a non-empty reply. When the reply is empty, errorMessge stays
            // empty, so the NoRowsFound result carries a blank message.
            if (responseMessage != null && responseMessage.Length > 0 && !GetError(responseMessage, out errorMessge))
            {
                result = GetCustomerDataTable(result, responseMessage);
                integrationResult = new IntegrationResult(result);

            }
            else
            {
                // Reached both for an empty reply and for the no-rows codes GetError accepts; in
                // the second case the message holds the code and text from the service.
                integrationResult = new IntegrationResult(IntegrationReturnCodes.NoRowsFound, errorMessge);
            }

            return integrationResult;
        }

        /// <summary>
        /// Same flow as ProcessCustomerMessage, but the reply is mapped with the part column rules.
        /// </summary>
        private IntegrationResult ProcessPartMessage(DataTable result, string requestMessage)
        {
            string responseMessage = ProcessMessage(result, requestMessage);
            IntegrationResult integrationResult = null;
            string errorMessge = string.Empty;

            if (responseMessage != null && responseMessage.Length > 0 && !GetError(responseMessage, out errorMessge))
            {
                result = GetPartDataTable(result, responseMessage);
                integrationResult = new IntegrationResult(result);
            }
            else
            {
                integrationResult = new IntegrationResult(IntegrationReturnCodes.NoRowsFound, errorMessge);
            }

            return integrationResult;
        }

        /// <summary>
        /// Localised texts looked up through GetLexiconizedDescription; the message builders throw
        /// with NoCustomerParameters when they have nothing to search on.
        /// </summary>
        private enum LexiconText
        {
            [Belrera.Common.Languages.LexiconDescription(5299, "No valid customer search parameters passed.")]
            NoCustomerParameters,

            [Belrera.Common.Languages.LexiconDescription(5311, "Part not on file.")]
            PartNotOnFile,
        }

        /// <summary>
        /// Chooses one search in priority order: account number, then the combined Name field, then
        /// the separate first and last name fields. A single-word search that finds nothing is
        /// retried once with a wildcard.
        /// </summary>
        public IntegrationResult CustomerInquiry(DataTable result, Hashtable parameters)
        {
            IntegrationResult integrationResult = null;

            try
            {
                // A null client gives NotConnected without building any message.
                if (serviceClient == null)
                {
                    integrationResult = new IntegrationResult(IntegrationReturnCodes.NotConnected);
                    return integrationResult;
                }

                string msgToSend = string.Empty;

                // An account number wins over any name fields, even when those are also set.
                if (parameters[CustomerSearchFields.AccountNumber] != null)
                {
                    msgToSend = createCustomerLookupMessage(providersettings, parameters[CustomerSearchFields.AccountNumber] as string);
                    integrationResult = ProcessCustomerMessage(result, msgToSend);
                }
                else if (parameters[CustomerSearchFields.Name] != null)
                {
                    // Splits on single spaces only; for example "John Q Smith" gives three words.
                    // Two spaces in a row give an empty word in the middle, which is harmless
                    // here.
                    string[] names = ((string)parameters[CustomerSearchFields.Name]).Split(' ');

                    // With two or more words, only the first and last are used, so "John Q Smith"
                    // searches first name John and last name Smith, and the middle word is
                    // dropped.
                    if (names.Length > 1)
                    {
                        msgToSend = createCustomerSearchMessage(providersettings, names[0], names[names.Length - 1]);
                        integrationResult = ProcessCustomerMessage(result, msgToSend);
                    }
                    else
                    {
                        // A single word is first tried as a last name alone. For "Smith", the
                        // first request carries only LastName Smith.
                        msgToSend = createCustomerSearchMessage(providersettings, null, names[0]);
                        integrationResult = ProcessCustomerMessage(result, msgToSend);

                        // If nothing matched, the same word is retried as a first name with last
                        // name "%", so "Smith" then searches first name Smith and any last name.
                        if (integrationResult.Code == IntegrationReturnCodes.NoRowsFound)
                        {
                            msgToSend = createCustomerSearchMessage(providersettings, names[0], "%");
                            integrationResult = ProcessCustomerMessage(result, msgToSend);
                        }
                    }
                }
                else if (parameters[CustomerSearchFields.Name] == null)
                {
                    // This branch runs only when no Name is given. A full search needs both first
                    // and last name to be non-empty; an empty string counts as absent here.
                    if (!(string.IsNullOrEmpty(parameters[CustomerSearchFields.CustomerFirstName] as string))
                        && !(string.IsNullOrEmpty(parameters[CustomerSearchFields.CustomerLastName] as string)))
                    {
                        msgToSend = createCustomerSearchMessage(providersettings, parameters[CustomerSearchFields.CustomerFirstName].ToString(), parameters[CustomerSearchFields.CustomerLastName].ToString());
                        integrationResult = ProcessCustomerMessage(result, msgToSend);
                    }
                    else
                    {
                        // The first-name value is sent as the last name, following the single-word
                        // Name case. If the first name is null, both arguments are null and the
                        // builder throws the NoCustomerParameters exception.
                        msgToSend = createCustomerSearchMessage(providersettings, null, parameters[CustomerSearchFields.CustomerFirstName] as string);
                        integrationResult = ProcessCustomerMessage(result, msgToSend);

                        // Same fallback as above: the first-name value is retried as FirstName
                        // with a "%" last name.
                        if (integrationResult.Code == IntegrationReturnCodes.NoRowsFound)
                        {
                            msgToSend = createCustomerSearchMessage(providersettings, parameters[CustomerSearchFields.CustomerFirstName].ToString(), "%");
                            integrationResult = ProcessCustomerMessage(result, msgToSend);
                        }
                    }
                }
                // Stays null only if no branch ran; the three branches cover every case, so a
                // result is set here unless an exception was thrown.
                return integrationResult;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Builds one PartsInventory request from the parameters and maps the reply into part rows;
        /// any exception is logged and then rethrown.
        /// </summary>
        public IntegrationResult PartInquiry(DataTable result, Hashtable parameters)
        {
            try
            {
                if (serviceClient == null)
                {
                    return new IntegrationResult(
                        IntegrationReturnCodes.NotConnected);
                }

                // Only the part number and manufacturer entries are read from the parameters;
                // other keys are ignored.
                string msgToSend = createPartInquiryMessage(parameters);

                return ProcessPartMessage(result, msgToSend);
            }
            catch (Exception e)
            {
                Belrera.Common.Log.Error.Exception(e.Message, e);
                throw e;
            }
        }

        /// <summary>
        /// Returns true for the two no-rows codes, returns false when the reply has no Error
        /// element, and throws for every other error. The caller therefore gets an exception, not a
        /// result code, for real service failures.
        /// </summary>
        private bool GetError(string responseMessage, out string errorMessge)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(responseMessage);
            XmlNodeList nodes;
            errorMessge = String.Empty;

            // The path starts with "//", so an Error element anywhere in the reply counts, however
            // deeply it is nested.
            nodes = doc.SelectNodes("//Error");

            if (nodes != null && nodes.Count > 0)
            {
                string errorId = "0";
                // Code and message are read only from an Error directly under the first child. A
                // deeper Error still counts as an error but leaves the code at "0", and "0" then
                // throws.
                XmlNode errorIdNode = doc.FirstChild.SelectSingleNode("Error/Code");

                if (errorIdNode != null)
                {
                    errorId = errorIdNode.InnerXml;
                }

                // Builds text such as "DT WebService Error - Code: X1, Bad dealer" from code X1
                // and message "Bad dealer". InnerXml is used, so escaped characters such as an
                // ampersand stay in their escaped form.
                errorMessge = "DT WebService Error - Code: " + errorId;

                errorIdNode = doc.FirstChild.SelectSingleNode("Error/Message");

                if (errorIdNode != null)
                {
                    errorMessge = errorMessge + ", " + errorIdNode.InnerXml;
                }

                if (errorId == "PI01" ||    // No rows found on part lookup search.
                    errorId == "CS02")      // No rows found on customer search.
                {
                    return true;
                }
                else
                {
                    Belrera.Common.Log.Error.Exception(errorMessge, null);
                    // Logged before throwing, so the failure is recorded even if the caller
                    // handles the exception.
                    throw new Exception(errorMessge);
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Adds rows to the caller's table and returns the same table. Each customer node gives one
        /// row per vehicle, or one row when it has no vehicles; for example, a customer with two
        /// vehicles gives two rows with the same customer fields and different VINs.
        /// </summary>
        private DataTable GetCustomerDataTable(DataTable result, string responseMessage)
        {

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(responseMessage);
            XmlNodeList nodes;

            nodes = doc.SelectNodes("//CustomerSearchResult");

            if (nodes.Count == 0) // not a customer search. Maybe it's a customer lookup.
            {
                nodes = doc.SelectNodes("//Customer");
            }

            // The enum names act as column names; the table must have a column for each name that
            // yields a value, because GetNodeWithData looks the column up by that name.
            string[] names = Enum.GetNames(typeof(CustomerResultTableColumns));

            foreach (XmlNode node in nodes)
            {
                // Get the node containing the VIN.
                // Need to handle multiple vins by creating multiple rows with the same customer data.
                XmlNode vinNode = node.SelectSingleNode("Vehicles");
                // An empty Vehicles element falls through to the single-row branch, so a customer
                // with no vehicles still appears once.
                if (vinNode != null && vinNode.InnerXml != "")
                {
                    // Every child node of Vehicles counts as one vehicle; its text becomes the VIN
                    // of that row.
                    foreach (XmlNode vinItem in vinNode.ChildNodes)
                    {
                        DataRow row = result.NewRow();
                        foreach (string resultField in names)
                        {
                            GetNodeWithData(node, resultField, vinItem, doc, row);
                        }
                        result.Rows.Add(row);
                    }
                }
                else
                {
                    // No vehicle node is passed, so the VIN column stays unset in this row.
                    DataRow row = result.NewRow();
                    foreach (string resultField in names)
                    {
                        GetNodeWithData(node, resultField, null, doc, row);
                    }
                    result.Rows.Add(row);
                }
            }

            return result;
        }

        /// <summary>
        /// Maps one result column name to the matching reply element under a customer node and
        /// writes its text into the row, cut to the column's MaxLength. Names with no case in the
        /// switch are left unset. The returned node is ignored by callers here.
        /// </summary>
        private XmlNode GetNodeWithData(XmlNode field, string resField, XmlNode vin, XmlDocument doc, DataRow row)
        {
            XmlNode value = null;

            // The three name columns share one case, so each of them gets the same combined name.
            switch (resField)
            {
                case "CustomerAccountNumber":
                    value = field.SelectSingleNode("CustomerNumber");
                    break;
                case "CustomerName":
                case "AddressContactName":
                case "ShippingContactName":
                    // Combine the three elements into one.
                    string genFullName = "";
                    value = field.SelectSingleNode("Salutation");
                    if (value != null)
                    {
                        genFullName += value.InnerText;
                    }

                    value = field.SelectSingleNode("FirstName");
                    if (value != null)
                    {
                        genFullName = genFullName + " " + value.InnerText;
                    }

                    value = field.SelectSingleNode("LastName");
                    if (value != null)
                    {
                        genFullName = genFullName + " " + value.InnerText;
                    }

                    // A new, unattached element carries the combined name text, so the shared
                    // truncation code below can handle it like a real reply node. For example,
                    // Salutation "Mr", FirstName "John" and LastName "Smith" give "Mr John Smith".
                    // Without a salutation the leading space is trimmed, giving "John Smith".
                    value = doc.CreateElement("name");
                    value.InnerText = genFullName.Trim();
                    break;
                case "AddressStreet1":
                    value = field.SelectSingleNode("Address1");
                    break;
                case "AddressStreet2":
                    value = field.SelectSingleNode("Address2");
                    break;
                case "AddressSuburb":
                    value = field.SelectSingleNode("City");
                    break;
                case "AddressState":
                    value = field.SelectSingleNode("StateCode");
                    break;
                case "AddressPostcode":
                    value = field.SelectSingleNode("ZipCode");
                    break;
                case "AddressPhoneNumber":
                    value = field.SelectSingleNode("PhoneNumber");
                    break;
                case "AddressFaxNumber":
                    value = field.SelectSingleNode("FaxNumber");
                    break;
                case "AddressEmail":
                    value = field.SelectSingleNode("Email1");
                    break;
                case "VIN":
                    // An empty vehicle node is treated as missing, so the VIN column stays unset
                    // rather than becoming an empty string.
                    if (vin != null && vin.InnerXml != "") value = vin;
                    break;
                case "TaxNumber":
                    value = field.SelectSingleNode("TaxExmptNumber");
                    break;
            }

            // A missing element leaves the column at its default value; nothing is written.
            if (value != null)
            {
                int maxLength = row.Table.Columns[resField].MaxLength;
                // MaxLength -1 means no limit, so the whole text is kept. With MaxLength 10 and a
                // 14-character value, only the first 10 characters are stored.
                maxLength = (maxLength == -1) ? value.InnerText.Length : Math.Min(value.InnerText.Length, maxLength);
                row[resField] = value.InnerText.Substring(0, maxLength);
            }
            return value;
        }

        /// <summary>
        /// Adds one row per PartsInventoryResponse element to the caller's table, first filling the
        /// data and price columns, then labelling only the price levels that got a non-zero price.
        /// </summary>
        private DataTable GetPartDataTable(DataTable result, string responseMessage)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(responseMessage);
            // The path starts with "//", so the search covers the whole document even though it is
            // started from the root element.
            XmlNodeList nodes = doc.DocumentElement.SelectNodes("//PartsInventoryResponse");

            foreach (XmlNode node in nodes)
            {
                // The five flags are reset for each response, so one part's prices never label
                // another part's row.
                string[] names = Enum.GetNames(typeof(PartResultTableColumns));
                DataRow row = result.NewRow();
                bool listPriceSet = false;
                bool tradePriceSet = false;
                bool flatPriceSet = false;
                bool d2dPriceSet = false;
                bool subPriceSet = false;

                // The price columns are filled through updateNumericFieldValue, which writes to
                // the row itself and sets its flag, so value stays null for them and the shared
                // truncation step is skipped.
                foreach (string resultField in names)
                {
                    XmlNode value = null;
                    switch (resultField)
                    {
                        case "PartNumber":
                            value = node.SelectSingleNode("Part/PartNumber");
                            break;
                        case "Description":
                            value = node.SelectSingleNode("Part/PartDescription");
                            break;
                        case "PartStatus":
                            value = node.SelectSingleNode("Part/Status");
                            break;
                        case "PriceExcTax1":
                            // Each price column is paired with one reply element and one flag: 1
                            // list, 2 trade, 3 flat, 4 dealer-to-dealer, 5 subsidiary. The names
                            // in the second loop follow the same order.
                            updateNumericFieldValue(node, "Part/ListPrice", row, resultField, ref listPriceSet);
                            break;
                        case "PriceExcTax2":
                            updateNumericFieldValue(node, "Part/TradePrice", row, resultField, ref tradePriceSet);
                            break;
                        case "PriceExcTax3":
                            updateNumericFieldValue(node, "Part/FlatPrice", row, resultField, ref flatPriceSet);
                            break;
                        case "PriceExcTax4":
                            updateNumericFieldValue(node, "Part/PartDealerToDealerPrice", row, resultField, ref d2dPriceSet);
                            break;
                        case "PriceExcTax5":
                            updateNumericFieldValue(node, "Part/PartSubsidiaryPrice", row, resultField, ref subPriceSet);
                            break;
                        case "BinLocation1":
                            value = node.SelectSingleNode("Part/BinLocation");
                            break;
                        case "BinLocation2":
                            value = node.SelectSingleNode("Part/SecondaryBinLocation");
                            break;
                        case "TotalStockAvailable":
                            value = node.SelectSingleNode("Part/QuantityOnHand");
                            break;
                        case "AlternatePartNumber":
                            value = node.SelectSingleNode("Part/AlternatePart");
                            break;
                    }

                    // Non-price text is cut to the column's MaxLength in the same way as for
                    // customers; -1 means no limit.
                    if (value != null)
                    {
                        int maxLength = row.Table.Columns[resultField].MaxLength;
                        maxLength = (maxLength == -1) ? value.InnerText.Length : Math.Min(value.InnerText.Length, maxLength);
                        row[resultField] = value.InnerText.Substring(0, maxLength);
                    }
                }

                // Now that we know what type of pricing we have, set the descriptions of each so they're meaningful.
                foreach (string resultField in names)
                {
                    // This runs after the first loop, because the flags are known only once every
                    // price column has been tried. A level whose price was missing or zero keeps
                    // an empty name.
                    switch (resultField)
                    {
                        case "PriceLevelName1":
                            if (listPriceSet)
                                row[resultField] = "List Price";
                            break;
                        case "PriceLevelName2":
                            if (tradePriceSet)
                                row[resultField] = "Trade Price";
                            break;
                        case "PriceLevelName3":
                            if (flatPriceSet)
                                row[resultField] = "Flat Price";
                            break;
                        case "PriceLevelName4":
                            if (d2dPriceSet)
                                row[resultField] = "Part Dealer to Dealer Price";
                            break;
                        case "PriceLevelName5":
                            if (subPriceSet)
                                row[resultField] = "Part Subsidiary Price";
                            break;
                    }
                }
                // Add the row to the result table.
                result.Rows.Add(row);
            }
            return result;
        }

        /// <summary>
        /// Writes the element's raw text into the row only when it parses as a non-zero number, and
        /// reports that through fieldSet. For example, "12.50" is stored and sets the flag, while
        /// "0.00", an empty string or "n/a" leave both the row and the flag unchanged.
        /// </summary>
        private void updateNumericFieldValue(XmlNode field, string fieldQuery, DataRow row, string rowField, ref bool fieldSet)
        {
            XmlNode node = field.SelectSingleNode(fieldQuery);
            if (node != null)
            {
                string fieldValue = node.InnerText;

                if (fieldValue != null && fieldValue.Length > 0)
                {
                    double parsedValue;

                    // Parsing uses the current culture, and the parsed number is used only for the
                    // zero test; the original text, not the double, is what goes into the row.
                    if (Double.TryParse(fieldValue, out parsedValue) && parsedValue != (double)0)
                    {
                        row[rowField] = fieldValue;
                        fieldSet = true;
                    }
                }
            }
        }
        /// <summary>
        /// Creates the customer search request
        /// </summary>
        private string createCustomerSearchMessage(ProviderSettings providersettings, string firstName, string lastName)
        {
            // Throws only when both names are null; an empty string still counts as given and is
            // sent as an empty element.
            if (firstName == null && lastName == null)
            {
                throw new Exception(Belrera.Common.Languages.LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.NoCustomerParameters));
            }
            // No XML declaration is written, so the string starts with the root element.
            // ProcessMessage depends on this when it casts the document's first child to an
            // element.
            StringBuilder msg = new StringBuilder();

            using (StringWriter textWriter = new StringWriter(msg))
            {
                using (XmlTextWriter xmlWriter = new XmlTextWriter(textWriter))
                {
                    xmlWriter.WriteStartElement("CustomerSearch");
                    // WriteRaw inserts the dealer block without escaping it again; CreateDealerXml
                    // already escaped the setting values when it wrote them.
                    xmlWriter.WriteRaw(CreateDealerXml(providersettings));

                    xmlWriter.WriteStartElement("SearchParms");

                    // Only non-null names are written, so a search by last name alone sends a
                    // SearchParms element with just a LastName child.
                    if (firstName != null)
                    {
                        xmlWriter.WriteElementString("FirstName", firstName);
                    }
                    if (lastName != null)
                    {
                        xmlWriter.WriteElementString("LastName", lastName);
                    }

                    xmlWriter.WriteEndElement();

                    xmlWriter.WriteEndElement();
                }
            }

            return msg.ToString();
        }

        /// <summary>
        /// Creates the customer lookup request
        /// </summary>
        private string createCustomerLookupMessage(ProviderSettings providersettings, string customerNumber)
        {
            // Builds a CustomerLookup request with the dealer block and the account number, and
            // throws the NoCustomerParameters text when the number is null.
            StringBuilder msg = new StringBuilder();

            using (StringWriter textWriter = new StringWriter(msg))
            {
                using (XmlTextWriter xmlWriter = new XmlTextWriter(textWriter))
                {
                    xmlWriter.WriteStartElement("CustomerLookup");
                    xmlWriter.WriteRaw(CreateDealerXml(providersettings));

                    // Write the search criteria.
                    if (customerNumber != null)
                    {
                        xmlWriter.WriteElementString("CustomerNumber", customerNumber);
                    }
                    else
                    {
                        // The throw happens inside the using blocks, so the writers are disposed
                        // and the partial message is discarded.
                        throw new Exception(Belrera.Common.Languages.LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.NoCustomerParameters));
                    }

                    xmlWriter.WriteEndElement();
                }
            }

            return msg.ToString();
        }

        /// <summary>
        /// Creates the parts inventory request
        /// </summary>
        private string createPartInquiryMessage(Hashtable parameters)
        {
            // Builds a PartsInventory request. Missing number or manufacturer entries are left
            // out, which can produce an empty InventoryParms element.
            StringBuilder msg = new StringBuilder();

            using (StringWriter textWriter = new StringWriter(msg))
            {
                using (XmlTextWriter xmlWriter = new XmlTextWriter(textWriter))
                {
                    xmlWriter.WriteStartElement("PartsInventory");
                    xmlWriter.WriteRaw(CreateDealerXml(providersettings));
                    xmlWriter.WriteStartElement("InventoryParms");
                    //Load the part number if not in the hashtable it will not be processed
                    if (parameters[PartSearchFields.Number] != null)
                    {
                        // Only the first entry of the PartItems collection is sent; any further
                        // items in it are ignored.
                        string partNumber = (parameters[PartSearchFields.Number] as PartItems).Items[0].Number;
                        // does not seem to do case insensitive part lookup.
                        xmlWriter.WriteElementString("PartNumber", partNumber.ToUpper());
                    }
                    //Load the manufacturer if not in the hashtable it will not be processed
                    if (parameters[PartSearchFields.Manufacturer] != null)
                    {
                        // The manufacturer value must be a string; the direct cast throws for any
                        // other type.
                        xmlWriter.WriteElementString("Manufacturer", (string)parameters[PartSearchFields.Manufacturer]);
                    }
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteEndElement();
                }
            }

            return msg.ToString();
        }

        /// <summary>
        /// Writes a Dealer element with one child per provider setting, in list order; for example,
        /// a key "DealerId" with value "12" becomes a DealerId child with text 12.
        /// </summary>
        private string CreateDealerXml(ProviderSettings providersettings)
        {
            StringBuilder dealer = new StringBuilder();
            using (StringWriter dealerWriter = new StringWriter(dealer))
            {
                using (XmlTextWriter dealerXmlWriter = new XmlTextWriter(dealerWriter))
                {
                    dealerXmlWriter.WriteStartElement("Dealer");
                    // The setting keys become element names, so each key must be a valid XML name
                    // for the request to parse in ProcessMessage.
                    foreach (ProviderSetting setting in providersettings.Items)
                    {
                        dealerXmlWriter.WriteElementString(setting.Key, setting.Value);
                    }
                    dealerXmlWriter.WriteEndElement();
                }
            }

            return dealer.ToString();
        }

        #region IDMSIntegrationProvider Members

        /// <summary>
        /// Throws NotSupportedException; no connection step exists, since every inquiry sends its
        /// own self-contained request.
        /// </summary>
        public IntegrationResult Connect()
        {
            throw new NotSupportedException();
        }

        public IntegrationResult Disconnect()
        {
            throw new NotSupportedException();
        }

        public IntegrationResult LogOn(DataTable result, Hashtable parameters)
        {
            throw new NotSupportedException();
        }

        public IntegrationResult LogOff(Hashtable parameters)
        {
            throw new NotSupportedException();
        }

        public IntegrationResult Transfer(Order order)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The current session data is simply a customer inquiry with the same parameters, so it
        /// follows the same search order and wildcard retries.
        /// </summary>
        public IntegrationResult GetCurrentDMSSessionData(DataTable result, Hashtable parameters)
        {
            return CustomerInquiry(result, parameters);
        }

        public void RestoreState(IDmsState state)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
