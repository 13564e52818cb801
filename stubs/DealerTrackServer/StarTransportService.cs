// Stand-in for the DealerTrack (Arkona) DMS vendor's STAR web service, written for this project from the
// requests of the DealerTrack provider (WebServices Arkona/ArkonaWebService, WCF client Arkona/starTransportClient) and the
// reply shapes that provider parses. It listens as ../Shared/SoapStandIn.cs says for the one SOAP 1.1 call of
// the STAR 2005/10 transport, ProcessMessage (basicHttpBinding, no message security; the payloadManifest header is
// not needed and the reply leaves it out).
//
// The request's payload/content[@id='Content0'] holds one of:
//   <CustomerLookup><Dealer/><CustomerNumber/></CustomerLookup>            -> <CustomerLookupResponse><Customer/>
//   <CustomerSearch><Dealer/><SearchParms><FirstName/>?<LastName/>?</SearchParms></CustomerSearch>
//                                                                          -> <CustomerSearchResponse><CustomerSearchResult/>*
//   <PartsInventory><Dealer/><InventoryParms><PartNumber/><Manufacturer/>?</InventoryParms></PartsInventory>
//                                                                          -> <PartsInventoryResult><PartsInventoryResponse><Part/>*
// <Dealer> carries the provider settings (EnterpriseCode, CompanyNumber, ServerName); the first two must name a
// dealer of DealerData. Errors come back as <Root><Error><Code/><Message/></Error></Root>: CS02 no customer rows,
// PI01 no part rows, DL01 unknown dealer, RQ01 request not understood. A call that is not ProcessMessage gets HTTP 500
// and a SOAP fault.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using StandIns;

namespace DealerTrackServer
{
    public class StarTransportService : SoapStandIn
    {
        private static readonly XNamespace Transport = "http://www.starstandards.org/webservices/2005/10/transport";
        private const string ProcessMessageAction = "http://www.starstandards.org/webservices/2005/10/transport/operations/ProcessMessage";

        private DealerData Data { get; } = new DealerData();

        public StarTransportService(int port) : base(port, "s")
        {
        }

        /// <summary>Address for the program's starTransport client endpoint.</summary>
        public override string Url => "http://127.0.0.1:" + Port + "/starTransport";

        internal override string Started => "DealerTrack stand-in listening; point the program's starTransport client endpoint at " + Url + " (basicHttpBinding), DealerTrack provider settings EnterpriseCode AA, CompanyNumber 1.";

        protected override string Process(string soapAction, string body)
        {
            if ((soapAction ?? "").Trim().Trim('"') != ProcessMessageAction)
            {
                throw new InvalidDataException("Unknown SOAPAction '" + soapAction + "'.");
            }
            XElement content = XDocument.Parse(body).Root?
                .Element(Soap + "Body")?
                .Elements().FirstOrDefault(e => e.Name.LocalName == "ProcessMessage")?
                .Elements().FirstOrDefault(e => e.Name.LocalName == "payload")?
                .Elements().FirstOrDefault(e => e.Name.LocalName == "content");
            XElement request = content?.Elements().FirstOrDefault();
            if (request == null)
            {
                throw new InvalidDataException("No ProcessMessage/payload/content in the request.");
            }

            XElement answer = Answer(request);
            Log?.WriteLine("DealerTrack stand-in: " + request.Name.LocalName + " -> " + answer.ToString(SaveOptions.DisableFormatting));

            return Envelope(new XElement(Transport + "ProcessMessageResponse",
                new XAttribute(XNamespace.Xmlns + "t", Transport.NamespaceName),
                new XElement(Transport + "payload",
                    new XElement(Transport + "content",
                        new XAttribute("id", (string)content.Attribute("id") ?? "Content0"),
                        answer))));
        }

        private XElement Answer(XElement request)
        {
            string root;
            switch (request.Name.LocalName)
            {
                case "CustomerLookup":
                    root = "CustomerLookupResponse";
                    break;
                case "CustomerSearch":
                    root = "CustomerSearchResponse";
                    break;
                case "PartsInventory":
                    root = "PartsInventoryResult";
                    break;
                default:
                    return Error("Response", "RQ01", "Request '" + request.Name.LocalName + "' is not supported.");
            }

            XElement dealerElement = request.Element("Dealer");
            DtDealer dealer = Data.FindDealer((string)dealerElement?.Element("EnterpriseCode"), (string)dealerElement?.Element("CompanyNumber"));
            if (dealer == null)
            {
                return Error(root, "DL01", "Unknown dealer (EnterpriseCode/CompanyNumber).");
            }

            switch (request.Name.LocalName)
            {
                case "CustomerLookup":
                {
                    string number = ((string)request.Element("CustomerNumber") ?? "").Trim();
                    DtCustomer customer = dealer.Customers.FirstOrDefault(c => c.CustomerNumber == number);
                    return customer == null
                        ? Error(root, "CS02", "No rows found.")
                        : new XElement(root, CustomerElement("Customer", customer));
                }
                case "CustomerSearch":
                {
                    XElement parms = request.Element("SearchParms");
                    string firstName = (string)parms?.Element("FirstName");
                    string lastName = (string)parms?.Element("LastName");
                    if (firstName == null && lastName == null)
                    {
                        return Error(root, "RQ01", "No search parameters.");
                    }
                    List<DtCustomer> found = DealerData.Search(dealer, firstName, lastName);
                    return found.Count == 0
                        ? Error(root, "CS02", "No rows found.")
                        : new XElement(root, found.Select(c => CustomerElement("CustomerSearchResult", c)));
                }
                default:
                {
                    XElement parms = request.Element("InventoryParms");
                    string number = ((string)parms?.Element("PartNumber") ?? "").Trim();
                    string manufacturer = ((string)parms?.Element("Manufacturer") ?? "").Trim();
                    List<DtPart> found = dealer.Parts
                        .Where(p => string.Equals(p.PartNumber, number, StringComparison.OrdinalIgnoreCase))
                        .Where(p => manufacturer.Length == 0 || string.Equals(p.Manufacturer, manufacturer, StringComparison.OrdinalIgnoreCase))
                        .ToList();
                    return found.Count == 0
                        ? Error(root, "PI01", "No rows found.")
                        : new XElement(root, found.Select(PartElement));
                }
            }
        }

        private static XElement CustomerElement(string name, DtCustomer customer)
        {
            return new XElement(name,
                new XElement("CustomerNumber", customer.CustomerNumber),
                new XElement("Salutation", customer.Salutation),
                new XElement("FirstName", customer.FirstName),
                new XElement("LastName", customer.LastName),
                new XElement("Address1", customer.Address1),
                new XElement("Address2", customer.Address2),
                new XElement("City", customer.City),
                new XElement("StateCode", customer.StateCode),
                new XElement("ZipCode", customer.ZipCode),
                new XElement("PhoneNumber", customer.PhoneNumber),
                new XElement("FaxNumber", customer.FaxNumber),
                new XElement("Email1", customer.Email1),
                new XElement("TaxExmptNumber", customer.TaxExmptNumber),
                new XElement("Vehicles", customer.Vins.Select(v => new XElement("VIN", v))));
        }

        private static XElement PartElement(DtPart part)
        {
            return new XElement("PartsInventoryResponse",
                new XElement("Part",
                    new XElement("PartNumber", part.PartNumber),
                    new XElement("PartDescription", part.PartDescription),
                    new XElement("Status", part.Status),
                    new XElement("ListPrice", Money(part.ListPrice)),
                    new XElement("TradePrice", Money(part.TradePrice)),
                    new XElement("FlatPrice", Money(part.FlatPrice)),
                    new XElement("PartDealerToDealerPrice", Money(part.PartDealerToDealerPrice)),
                    new XElement("PartSubsidiaryPrice", Money(part.PartSubsidiaryPrice)),
                    new XElement("BinLocation", part.BinLocation),
                    new XElement("SecondaryBinLocation", part.SecondaryBinLocation),
                    new XElement("QuantityOnHand", part.QuantityOnHand),
                    new XElement("AlternatePart", part.AlternatePart)));
        }

        private static string Money(decimal value)
        {
            return value.ToString("0.00", CultureInfo.InvariantCulture);
        }

        private static XElement Error(string root, string code, string message)
        {
            return new XElement(root, new XElement("Error", new XElement("Code", code), new XElement("Message", message)));
        }
    }
}
