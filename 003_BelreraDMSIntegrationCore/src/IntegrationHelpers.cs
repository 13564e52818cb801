using System;
using System.Data;

using Belrera.DMSIntegration.BOM;
using Belrera.DMSIntegration.Common;
using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.Core
{
    #region IntegrationHelpers class
    public class IntegrationHelpers
    {
        public static Customer ToCustomer(DataRow row)
        {
            // A new Guid is made on every call, so mapping the same row twice gives two customers
            // with different ids.
            Customer customer = new Customer(Guid.NewGuid())
            {
                AccountNumber = row[CustomerResultTableColumns.AccountNumber.ToString()].ToString(),
                Name = row[CustomerResultTableColumns.Name.ToString()].ToString(),
                VIN = row[CustomerResultTableColumns.VIN.ToString()].ToString(),
                RegoNumber = row[CustomerResultTableColumns.RegoNumber.ToString()].ToString(),
                TaxCode = row[CustomerResultTableColumns.TaxCode.ToString()].ToString(),
                TaxNumber = row[CustomerResultTableColumns.TaxNumber.ToString()].ToString()
            };

            // Index 0 holds the postal address and index 1 the delivery address; the Customer
            // constructor must create at least two.
            customer.Addresses[0].ContactName = row[CustomerResultTableColumns.ContactName.ToString()].ToString();
            customer.Addresses[0].Street1 = row[CustomerResultTableColumns.PostalStreet1.ToString()].ToString();
            customer.Addresses[0].Street2 = row[CustomerResultTableColumns.PostalStreet2.ToString()].ToString();
            customer.Addresses[0].Suburb = row[CustomerResultTableColumns.PostalSuburb.ToString()].ToString();
            customer.Addresses[0].State = row[CustomerResultTableColumns.PostalState.ToString()].ToString();
            customer.Addresses[0].Postcode = row[CustomerResultTableColumns.PostalPostcode.ToString()].ToString();
            customer.Addresses[0].Country = row[CustomerResultTableColumns.PostalCountry.ToString()].ToString();
            customer.Addresses[0].Email = row[CustomerResultTableColumns.Email.ToString()].ToString();
            customer.Addresses[0].PhoneNumber = row[CustomerResultTableColumns.PhoneNumber.ToString()].ToString();
            customer.Addresses[0].FaxNumber = row[CustomerResultTableColumns.FaxNumber.ToString()].ToString();

            // The one ContactName column fills both addresses.
            customer.Addresses[1].ContactName = row[CustomerResultTableColumns.ContactName.ToString()].ToString();
            customer.Addresses[1].Street1 = row[CustomerResultTableColumns.DeliveryStreet1.ToString()].ToString();
            customer.Addresses[1].Street2 = row[CustomerResultTableColumns.DeliveryStreet2.ToString()].ToString();
            customer.Addresses[1].Suburb = row[CustomerResultTableColumns.DeliverySuburb.ToString()].ToString();
            customer.Addresses[1].State = row[CustomerResultTableColumns.DeliveryState.ToString()].ToString();
            customer.Addresses[1].Postcode = row[CustomerResultTableColumns.DeliveryPostcode.ToString()].ToString();
            customer.Addresses[1].Country = row[CustomerResultTableColumns.DeliveryCountry.ToString()].ToString();
            // Email is only mapped onto the postal address.
            customer.Addresses[1].PhoneNumber = row[CustomerResultTableColumns.DeliveryPhone.ToString()].ToString();
            customer.Addresses[1].FaxNumber = row[CustomerResultTableColumns.DeliveryFax.ToString()].ToString();

            return customer;
        }
    }
    #endregion IntegrationHelpers class
}
