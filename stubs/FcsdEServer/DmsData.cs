// Stand-in for the FCSD-E ("Lanromex Europe") DMS vendor's web service, written for this project from the
// requests of the FCSD-E provider (WebServices LanromexEurope/LanromexEuropeService). This file is the stand-in DMS's
// own small data set: the operators who may log on, the customers with their vehicles, and the parts with
// their prices and warehouse stock. The service answers every inquiry by filtering these on the request's values.
using System;
using System.Collections.Generic;
using System.Linq;

namespace FcsdEServer
{
    public class Vehicle
    {
        public string VIN;
        public string Registration;
        public string ChassisNumber;
        public string SIDONumber;
        public string VehicleLine;
    }

    public class Customer
    {
        public string AccountNumber;
        /// <summary>Contact person.</summary>
        public string FirstName;
        public string LastName;
        /// <summary>Name the customer is registered under (a company name goes into CustomerFirstName alone).</summary>
        public string CustomerFirstName;
        public string CustomerLastName;
        public List<Vehicle> Vehicles = new List<Vehicle>();
    }

    public class Location
    {
        public string Bin;
        public int Stock;
    }

    public class Warehouse
    {
        public string Name;
        public List<Location> Locations = new List<Location>();
    }

    public class Part
    {
        public string Number;
        public string Description;
        public string AdditionalInfo;
        /// <summary>Price without tax per price level (1 = retail, 2 = trade, 3 = workshop).</summary>
        public SortedDictionary<int, decimal> PricesExTax = new SortedDictionary<int, decimal>();
        /// <summary>Number of the part that supersedes this one, if any, and how many of it replace one.</summary>
        public string SupersededBy;
        public int SupersededQuantity;
        public List<Warehouse> Warehouses = new List<Warehouse>();

        public int TotalStock => Warehouses.SelectMany(w => w.Locations).Sum(l => l.Stock);
    }

    public class DmsData
    {
        /// <summary>VAT rate the DMS adds to the prices without tax.</summary>
        public const decimal TaxRate = 0.25m;

        /// <summary>DMS operators who may log on (the login request's a_sDMSOperator), compared without case.</summary>
        public readonly List<string> Operators = new List<string> { "PARTS1", "SERVICE1", "ADMIN" };

        public readonly List<Customer> Customers = new List<Customer>
        {
            new Customer
            {
                AccountNumber = "100234", FirstName = "Peter", LastName = "Jensen", CustomerFirstName = "Peter", CustomerLastName = "Jensen",
                Vehicles =
                {
                    new Vehicle { VIN = "WF0XXXGCDX8A12345", Registration = "AB 12 345", ChassisNumber = "8A12345", SIDONumber = "SD-4471", VehicleLine = "FOCUS" },
                    new Vehicle { VIN = "WF0AXXWPMAGB67890", Registration = "CD 67 890", ChassisNumber = "GB67890", SIDONumber = "SD-5120", VehicleLine = "KUGA" },
                },
            },
            new Customer
            {
                AccountNumber = "100871", FirstName = "Lars", LastName = "Hansen", CustomerFirstName = "Hansen Transport ApS", CustomerLastName = "",
                Vehicles =
                {
                    new Vehicle { VIN = "WF0EXXTTGEFJ24680", Registration = "EF 24 680", ChassisNumber = "FJ24680", SIDONumber = "SD-6033", VehicleLine = "TRANSIT" },
                },
            },
            new Customer
            {
                AccountNumber = "100912", FirstName = "Maria", LastName = "Jensen", CustomerFirstName = "Maria", CustomerLastName = "Jensen",
            },
        };

        public readonly List<Part> Parts = new List<Part>
        {
            new Part
            {
                Number = "1738664", Description = "Oil filter", AdditionalInfo = "Focus/Kuga 1.5 EcoBoost",
                PricesExTax = { { 1, 12.80m }, { 2, 10.24m }, { 3, 11.52m } },
                Warehouses =
                {
                    new Warehouse { Name = "Main", Locations = { new Location { Bin = "A-01-03", Stock = 14 }, new Location { Bin = "A-01-04", Stock = 6 } } },
                    new Warehouse { Name = "Branch North", Locations = { new Location { Bin = "N-12", Stock = 3 } } },
                },
            },
            new Part
            {
                Number = "1848341", Description = "Brake pad set, front", AdditionalInfo = "",
                PricesExTax = { { 1, 68.00m }, { 2, 54.40m } },
                Warehouses =
                {
                    new Warehouse { Name = "Main", Locations = { new Location { Bin = "B-07-01", Stock = 2 } } },
                },
            },
            new Part
            {
                Number = "1119987", Description = "Wiper blade", AdditionalInfo = "Superseded",
                PricesExTax = { { 1, 18.40m } },
                SupersededBy = "2278133", SupersededQuantity = 1,
            },
            new Part
            {
                Number = "2278133", Description = "Wiper blade, aero", AdditionalInfo = "",
                PricesExTax = { { 1, 21.60m }, { 2, 17.28m } },
                Warehouses =
                {
                    new Warehouse { Name = "Main", Locations = { new Location { Bin = "C-02-11", Stock = 9 } } },
                },
            },
        };

        public bool IsOperator(string name)
        {
            return !string.IsNullOrWhiteSpace(name) && Operators.Any(o => string.Equals(o, name.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        public Customer FindAccount(string accountNumber)
        {
            return Customers.FirstOrDefault(c => c.AccountNumber == (accountNumber ?? "").Trim());
        }

        /// <summary>
        /// Customers matching every criterion given (empty ones are left out): the account number and the VIN
        /// exactly, the registration without blanks and case, names by their start without case. When only one
        /// name is given it is looked for in the first and in the last names.
        /// </summary>
        public List<Customer> FindCustomers(string accountNumber, string vin, string registration, string firstName, string lastName)
        {
            IEnumerable<Customer> found = Customers;
            if (!string.IsNullOrWhiteSpace(accountNumber))
                found = found.Where(c => c.AccountNumber == accountNumber.Trim());
            if (!string.IsNullOrWhiteSpace(vin))
                found = found.Where(c => c.Vehicles.Any(v => string.Equals(v.VIN, vin.Trim(), StringComparison.OrdinalIgnoreCase)));
            if (!string.IsNullOrWhiteSpace(registration))
                found = found.Where(c => c.Vehicles.Any(v => Compact(v.Registration) == Compact(registration)));

            bool hasFirst = !string.IsNullOrWhiteSpace(firstName);
            bool hasLast = !string.IsNullOrWhiteSpace(lastName);
            if (hasFirst && hasLast)
            {
                found = found.Where(c => (StartsWith(c.FirstName, firstName) || StartsWith(c.CustomerFirstName, firstName))
                    && (StartsWith(c.LastName, lastName) || StartsWith(c.CustomerLastName, lastName)));
            }
            else if (hasFirst || hasLast)
            {
                string name = hasFirst ? firstName : lastName;
                found = found.Where(c => StartsWith(c.FirstName, name) || StartsWith(c.LastName, name)
                    || StartsWith(c.CustomerFirstName, name) || StartsWith(c.CustomerLastName, name));
            }
            return found.ToList();
        }

        /// <summary>The part with the number asked for, compared without blanks and case; null when unknown.</summary>
        public Part FindPart(string number)
        {
            return Parts.FirstOrDefault(p => Compact(p.Number) == Compact(number));
        }

        private static bool StartsWith(string value, string start)
        {
            return !string.IsNullOrEmpty(value) && value.StartsWith(start.Trim(), StringComparison.OrdinalIgnoreCase);
        }

        private static string Compact(string value)
        {
            return (value ?? "").Replace(" ", "").ToUpperInvariant();
        }
    }
}
