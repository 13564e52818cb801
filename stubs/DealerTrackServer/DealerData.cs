// Stand-in for the DealerTrack (Arkona) DMS vendor's STAR web service, written for this project from the
// requests of the DealerTrack provider (WebServices Arkona/ArkonaWebService). This file is the stand-in DMS's own small
// data set: the dealers it serves (the request's <Dealer> must name one), their customers with vehicles, and
// their parts inventory. The service answers every request by filtering these on the request's values.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace DealerTrackServer
{
    public class DtCustomer
    {
        public string CustomerNumber;
        public string Salutation;
        public string FirstName;
        public string LastName;
        public string Address1;
        public string Address2;
        public string City;
        public string StateCode;
        public string ZipCode;
        public string PhoneNumber;
        public string FaxNumber;
        public string Email1;
        public string TaxExmptNumber;
        public List<string> Vins = new List<string>();
    }

    public class DtPart
    {
        public string PartNumber;
        public string Manufacturer;
        public string PartDescription;
        public string Status;
        public decimal ListPrice;
        public decimal TradePrice;
        public decimal FlatPrice;
        public decimal PartDealerToDealerPrice;
        public decimal PartSubsidiaryPrice;
        public string BinLocation;
        public string SecondaryBinLocation;
        public int QuantityOnHand;
        public string AlternatePart;
    }

    public class DtDealer
    {
        public string EnterpriseCode;
        public string CompanyNumber;
        public List<DtCustomer> Customers = new List<DtCustomer>();
        public List<DtPart> Parts = new List<DtPart>();
    }

    public class DealerData
    {
        public readonly List<DtDealer> Dealers = new List<DtDealer>
        {
            new DtDealer
            {
                EnterpriseCode = "AA", CompanyNumber = "1",
                Customers =
                {
                    new DtCustomer
                    {
                        CustomerNumber = "1001", Salutation = "Mr", FirstName = "John", LastName = "Smith",
                        Address1 = "12 Oak Street", Address2 = "Suite 4", City = "Springfield", StateCode = "IL", ZipCode = "62701",
                        PhoneNumber = "217-555-0101", FaxNumber = "217-555-0102", Email1 = "john.smith@example.com", TaxExmptNumber = "",
                        Vins = { "1FAHP3F20CL123456", "1FMCU9GD5KUA65432" },
                    },
                    new DtCustomer
                    {
                        CustomerNumber = "1002", Salutation = "Ms", FirstName = "Jane", LastName = "Smith",
                        Address1 = "40 Elm Avenue", City = "Springfield", StateCode = "IL", ZipCode = "62704",
                        PhoneNumber = "217-555-0140", Email1 = "jane.smith@example.com", TaxExmptNumber = "TX-88120",
                    },
                    new DtCustomer
                    {
                        CustomerNumber = "1003", Salutation = "Mr", FirstName = "Carlos", LastName = "Rivera",
                        Address1 = "7 Lake Road", City = "Peoria", StateCode = "IL", ZipCode = "61602",
                        PhoneNumber = "309-555-0177",
                        Vins = { "2T1BURHE0JC987654" },
                    },
                },
                Parts =
                {
                    new DtPart
                    {
                        PartNumber = "FL-820S", Manufacturer = "FO", PartDescription = "OIL FILTER", Status = "A",
                        ListPrice = 9.95m, TradePrice = 7.46m, FlatPrice = 0m, PartDealerToDealerPrice = 6.90m, PartSubsidiaryPrice = 0m,
                        BinLocation = "A12", SecondaryBinLocation = "OVF3", QuantityOnHand = 24,
                    },
                    new DtPart
                    {
                        PartNumber = "BRF-1414", Manufacturer = "FO", PartDescription = "PAD KIT - FRONT DISC BRAKE", Status = "A",
                        ListPrice = 74.50m, TradePrice = 59.60m, FlatPrice = 65.00m, PartDealerToDealerPrice = 0m, PartSubsidiaryPrice = 0m,
                        BinLocation = "C03", QuantityOnHand = 3, AlternatePart = "BRF-1414A",
                    },
                    new DtPart
                    {
                        PartNumber = "90915-YZZD1", Manufacturer = "TO", PartDescription = "FILTER, OIL", Status = "A",
                        ListPrice = 8.20m, TradePrice = 6.15m,
                        BinLocation = "T01", QuantityOnHand = 11,
                    },
                },
            },
        };

        /// <summary>The dealer the request's Dealer element names (EnterpriseCode and CompanyNumber), or null.</summary>
        public DtDealer FindDealer(string enterpriseCode, string companyNumber)
        {
            return Dealers.FirstOrDefault(d => string.Equals(d.EnterpriseCode, (enterpriseCode ?? "").Trim(), StringComparison.OrdinalIgnoreCase)
                && d.CompanyNumber == (companyNumber ?? "").Trim());
        }

        /// <summary>
        /// Customers whose names match the search parameters given, as SQL LIKE without case ('%' stands for any
        /// text, e.g. "Sm%"); a parameter left out matches every name.
        /// </summary>
        public static List<DtCustomer> Search(DtDealer dealer, string firstName, string lastName)
        {
            return dealer.Customers.Where(c => Like(c.FirstName, firstName) && Like(c.LastName, lastName)).ToList();
        }

        private static bool Like(string value, string pattern)
        {
            if (pattern == null)
            {
                return true;
            }
            string regex = "^" + string.Join(".*", pattern.Trim().Split('%').Select(Regex.Escape)) + "$";
            return Regex.IsMatch(value ?? "", regex, RegexOptions.IgnoreCase);
        }
    }
}
