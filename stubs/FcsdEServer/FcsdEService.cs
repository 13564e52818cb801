// Stand-in for the FCSD-E ("Lanromex Europe") DMS vendor's SOAP 1.1 web service, written for this project from
// the requests of the FCSD-E provider (WebServices LanromexEurope/LanromexEuropeService and its Resources/Lanromex_*.xml
// templates) and the reply shapes that provider parses. It listens as ../Shared/SoapStandIn.cs says.
//
// Every call is a POST with SOAPAction "<Urn>/<op>" and a body element <op> in the Urn namespace. The reply is
// <opResponse><opReturn>...</opReturn></opResponse>; for every op but connect/disconnect the return text is
// itself an XML document whose ErrorCode is SUCCESS or an error code, with DMSSystemMsg beside it:
//   connect / disconnect       -> the number of open DMS sessions (>= 0)
//   login                      -> a new ConsolidatedUserBuffer (session) for a known a_sDMSOperator
//   logout                     -> ends the session
//   getCustomerData            -> Customer* (with Vehicle*) matching the CustomerRequest
//   getCurrentDMSSessionData   -> the customer last picked in the session (the single hit of getCustomerData)
//   getItemsData               -> Item* with prices, supersession, stock and warehouses for the ItemsRequest
//   transferOrder              -> a new OrderId for the DMSItemsOrder of a known account
// Error codes: INVALID_SESSION (unknown or ended session buffer), INVALID_OPERATOR, NO_SEARCH_CRITERIA,
// NO_ITEMS_REQUESTED, UNKNOWN_ACCOUNT, EMPTY_ORDER. A request that is not such a SOAP call gets HTTP 500 and a SOAP fault.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using StandIns;

namespace FcsdEServer
{
    public class FcsdEService : SoapStandIn
    {
        private class Session
        {
            public string Operator;
            public string Language;
            public Customer CurrentCustomer;
        }

        private readonly ConcurrentDictionary<string, Session> sessions = new ConcurrentDictionary<string, Session>();
        private int sessionCounter;
        private int orderCounter = 500000;

        private DmsData Data { get; } = new DmsData();

        public FcsdEService(int port) : base(port, "soapenv")
        {
        }

        /// <summary>Address to put into the FCSD-E provider setting Url.</summary>
        public override string Url => "http://127.0.0.1:" + Port + "/DMSServer";

        internal override string Started => "FCSD-E stand-in listening; set the FCSD-E provider setting Url to " + Url + " (Urn DMSServer).";

        protected override string Process(string soapAction, string body)
        {
            string action = (soapAction ?? "").Trim().Trim('"');
            int slash = action.LastIndexOf('/');
            string op = slash >= 0 ? action.Substring(slash + 1) : action;

            XElement call;
            try
            {
                call = XDocument.Parse(body).Root?.Element(Soap + "Body")?.Elements().FirstOrDefault();
            }
            catch (System.Xml.XmlException ex)
            {
                throw new InvalidDataException("Malformed request: " + ex.Message);
            }
            if (call == null)
            {
                throw new InvalidDataException("No SOAP body.");
            }
            if (call.Name.LocalName != op)
            {
                throw new InvalidDataException($"SOAPAction '{action}' does not match the body element '{call.Name.LocalName}'.");
            }

            string returnText;
            switch (op)
            {
                case "connect":
                case "disconnect":
                    returnText = sessions.Count.ToString(CultureInfo.InvariantCulture);
                    break;
                case "login":
                    returnText = Login(call).ToString(SaveOptions.DisableFormatting);
                    break;
                case "logout":
                    returnText = Logout(call).ToString(SaveOptions.DisableFormatting);
                    break;
                case "getCustomerData":
                    returnText = GetCustomerData(call).ToString(SaveOptions.DisableFormatting);
                    break;
                case "getCurrentDMSSessionData":
                    returnText = GetCurrentDMSSessionData(call).ToString(SaveOptions.DisableFormatting);
                    break;
                case "getItemsData":
                    returnText = GetItemsData(call).ToString(SaveOptions.DisableFormatting);
                    break;
                case "transferOrder":
                    returnText = TransferOrder(call).ToString(SaveOptions.DisableFormatting);
                    break;
                default:
                    throw new InvalidDataException("Unknown operation '" + op + "'.");
            }
            Log?.WriteLine("FCSD-E stand-in: " + op + " -> " + (returnText.Length > 200 ? returnText.Substring(0, 200) + "..." : returnText));

            XNamespace urn = call.Name.Namespace;
            var response = new XElement(urn + (op + "Response"), new XElement(op + "Return", returnText));
            if (urn != XNamespace.None)
            {
                response.Add(new XAttribute(XNamespace.Xmlns + "ns1", urn.NamespaceName));
            }
            return Envelope(response);
        }

        private XElement Login(XElement call)
        {
            string dmsOperator = Field(call, "a_sDMSOperator");
            if (!Data.IsOperator(dmsOperator))
            {
                return Result("LoginResponse", "INVALID_OPERATOR", $"Operator '{dmsOperator}' is not known to the DMS.");
            }
            string buffer = string.Format(CultureInfo.InvariantCulture, "CUB-{0}-{1:D4}-{2:N}",
                dmsOperator.Trim().ToUpperInvariant(), Interlocked.Increment(ref sessionCounter), Guid.NewGuid());
            sessions[buffer] = new Session { Operator = dmsOperator.Trim(), Language = Field(call, "a_sUserLanguage") };
            return Result("LoginResponse", "SUCCESS", "Operator " + dmsOperator.Trim() + " logged on.",
                new XElement("ConsolidatedUserBuffer", buffer));
        }

        private XElement Logout(XElement call)
        {
            Session session;
            if (!sessions.TryRemove(Field(call, "a_sConsolidatedUserBuffer") ?? "", out session))
            {
                return InvalidSession("LogoutResponse");
            }
            return Result("LogoutResponse", "SUCCESS", "Operator " + session.Operator + " logged off.");
        }

        private XElement GetCustomerData(XElement call)
        {
            Session session;
            if (!TryGetSession(call, out session))
            {
                return InvalidSession("CustomerResponse");
            }
            XElement request = Inner(call, "a_sCustomerRequest");
            string account = (string)request.Element("AccountNumber");
            string vin = (string)request.Element("VIN");
            string registration = (string)request.Element("Registration");
            string firstName = (string)request.Element("FirstName");
            string lastName = (string)request.Element("LastName");
            if (new[] { account, vin, registration, firstName, lastName }.All(string.IsNullOrWhiteSpace))
            {
                return Result("CustomerResponse", "NO_SEARCH_CRITERIA", "Give an account number, VIN, registration or name.");
            }

            List<Customer> found = Data.FindCustomers(account, vin, registration, firstName, lastName);
            if (found.Count == 1)
            {
                session.CurrentCustomer = found[0];
            }
            return Result("CustomerResponse", "SUCCESS", found.Count + " customer(s) found.", found.Select(CustomerElement).ToArray());
        }

        private XElement GetCurrentDMSSessionData(XElement call)
        {
            Session session;
            if (!TryGetSession(call, out session))
            {
                return InvalidSession("CustomerResponse");
            }
            if (session.CurrentCustomer == null)
            {
                return Result("CustomerResponse", "SUCCESS", "No customer is open in the DMS session.");
            }
            return Result("CustomerResponse", "SUCCESS", "Customer " + session.CurrentCustomer.AccountNumber + " is open in the DMS session.",
                CustomerElement(session.CurrentCustomer));
        }

        private XElement GetItemsData(XElement call)
        {
            Session session;
            if (!TryGetSession(call, out session))
            {
                return InvalidSession("ItemsResponse");
            }
            XElement request = Inner(call, "a_sItemsRequest");
            var asked = request.Descendants("Item").ToList();
            if (asked.Count == 0)
            {
                return Result("ItemsResponse", "NO_ITEMS_REQUESTED", "The request names no items.");
            }

            var items = new XElement("Items");
            var unknown = new List<string>();
            foreach (XElement item in asked)
            {
                string id = (string)item.Attribute("ID") ?? "";
                Part part = Data.FindPart(id);
                if (part == null)
                {
                    unknown.Add(id);
                    continue;
                }
                items.Add(ItemElement(part, (string)item.Attribute("Type") ?? ""));
            }
            string message = items.Elements().Count() + " item(s) found."
                + (unknown.Count > 0 ? " Not on file: " + string.Join(", ", unknown) + "." : "");
            return Result("ItemsResponse", "SUCCESS", message, items);
        }

        private XElement TransferOrder(XElement call)
        {
            Session session;
            if (!TryGetSession(call, out session))
            {
                return InvalidSession("OrderResponse");
            }
            string account = Field(call, "a_sAccountNumber");
            Customer customer = Data.FindAccount(account);
            if (customer == null)
            {
                return Result("OrderResponse", "UNKNOWN_ACCOUNT", $"Account '{account}' is not on file.");
            }
            XElement order = Inner(call, "a_sOrderXml");
            int lines = order.Descendants().Count(e => e.Name.LocalName == "PartItem" || e.Name.LocalName == "FluidItem"
                || e.Name.LocalName == "MenuItem" || e.Name.LocalName == "LabourItem");
            if (order.Name.LocalName != "DMSItemsOrder" || lines == 0)
            {
                return Result("OrderResponse", "EMPTY_ORDER", "The order holds no items.");
            }
            string orderId = "FEU" + Interlocked.Increment(ref orderCounter).ToString(CultureInfo.InvariantCulture);
            return Result("OrderResponse", "SUCCESS", $"Order {orderId} created for account {customer.AccountNumber} with {lines} line(s).",
                new XElement("OrderId", orderId),
                new XElement("OrderStatus", "OPEN"));
        }

        private static XElement CustomerElement(Customer customer)
        {
            return new XElement("Customer",
                new XElement("AccountNumber", customer.AccountNumber),
                new XElement("FirstName", customer.FirstName),
                new XElement("LastName", customer.LastName),
                new XElement("CustomerFirstName", customer.CustomerFirstName),
                new XElement("CustomerLastName", customer.CustomerLastName),
                customer.Vehicles.Select(v => new XElement("Vehicle",
                    new XElement("VIN", v.VIN),
                    new XElement("Registration", v.Registration),
                    new XElement("ChassisNumber", v.ChassisNumber),
                    new XElement("SIDONumber", v.SIDONumber),
                    new XElement("VehicleLine", v.VehicleLine))));
        }

        private static XElement ItemElement(Part part, string type)
        {
            var item = new XElement("Item",
                new XAttribute("Type", type),
                new XAttribute("ID", part.Number),
                new XElement("Description", part.Description),
                new XElement("AdditionalInfo", part.AdditionalInfo),
                new XElement("PriceInfo", part.PricesExTax.Select(p => new XElement("Price",
                    new XAttribute("Level", p.Key),
                    new XElement("IncTax", Money(p.Value * (1 + DmsData.TaxRate))),
                    new XElement("ExTax", Money(p.Value))))));
            if (part.SupersededBy != null)
            {
                item.Add(new XElement("ALT",
                    new XElement("Number", part.SupersededBy),
                    new XElement("Quantity", part.SupersededQuantity)));
            }
            item.Add(new XElement("StockInfo",
                new XElement("TotalStock", part.TotalStock),
                part.Warehouses.Select(w => new XElement("Warehouse",
                    new XElement("WarehouseName", w.Name),
                    w.Locations.Select(l => new XElement("Location",
                        new XElement("Bin", l.Bin),
                        new XElement("Stock", l.Stock)))))));
            return item;
        }

        private static string Money(decimal value)
        {
            return Math.Round(value, 2, MidpointRounding.AwayFromZero).ToString("0.00", CultureInfo.InvariantCulture);
        }

        private bool TryGetSession(XElement call, out Session session)
        {
            return sessions.TryGetValue(Field(call, "a_sConsolidatedUserBuffer") ?? "", out session);
        }

        private static XElement InvalidSession(string root)
        {
            return Result(root, "INVALID_SESSION", "The session is not valid or has ended; log on again.");
        }

        private static XElement Result(string root, string errorCode, string message, params object[] content)
        {
            return new XElement(root,
                new XElement("ErrorCode", errorCode),
                new XElement("DMSSystemMsg", message),
                content);
        }

        private static string Field(XElement call, string name)
        {
            return call.Elements().FirstOrDefault(e => e.Name.LocalName == name)?.Value;
        }

        /// <summary>The XML document carried as text (CDATA or escaped) in the call's field.</summary>
        private static XElement Inner(XElement call, string name)
        {
            string text = Field(call, name);
            if (string.IsNullOrWhiteSpace(text))
            {
                throw new InvalidDataException(name + " is missing.");
            }
            try
            {
                return XDocument.Parse(text.Trim()).Root;
            }
            catch (System.Xml.XmlException ex)
            {
                throw new InvalidDataException(name + " is not XML: " + ex.Message);
            }
        }
    }
}
