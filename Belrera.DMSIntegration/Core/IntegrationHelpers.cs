/*
 * Maps one row of a customer query result to a new Customer object, copying its account, name,
 * vehicle and tax fields and filling two addresses. Each column is looked up by the name of a
 * CustomerResultTableColumns member, so every one of those names must exist as a column in the
 * row's table, or the indexer throws ArgumentException. Every value goes through ToString, so a
 * DBNull cell becomes an empty string rather than null. The class holds no state, and the mapping
 * keeps nothing between calls.
 */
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
        /// <summary>
        /// The row must not be null. No field is validated or trimmed, so text is copied exactly as
        /// the query returned it, including whitespace or an empty value.
        /// </summary>
        public static Customer ToCustomer(DataRow row)
        {
            // A new Guid is made on every call, so mapping the same row twice gives two customers
            // with different ids.
            Customer customer = new Customer(Guid.NewGuid())
            {
                AccountNumber = row[CustomerResultTableColumns.CustomerAccountNumber.ToString()].ToString(),
                Name = row[CustomerResultTableColumns.CustomerName.ToString()].ToString(),
                VIN = row[CustomerResultTableColumns.VIN.ToString()].ToString(),
                RegoNumber = row[CustomerResultTableColumns.RegistrationNumber.ToString()].ToString(),
                TaxCode = row[CustomerResultTableColumns.TaxCode.ToString()].ToString(),
                TaxNumber = row[CustomerResultTableColumns.TaxNumber.ToString()].ToString()
            };

            // Index 0 holds the postal address and index 1 the delivery address; the Customer
            // constructor must create at least two.
            customer.Addresses[0].ContactName = row[CustomerResultTableColumns.AddressContactName.ToString()].ToString();
            // The Address-prefixed columns fill the first entry. The order of these assignments
            // does not matter, because each one sets a different property.
            customer.Addresses[0].Street1 = row[CustomerResultTableColumns.AddressStreet1.ToString()].ToString();
            customer.Addresses[0].Street2 = row[CustomerResultTableColumns.AddressStreet2.ToString()].ToString();
            customer.Addresses[0].Suburb = row[CustomerResultTableColumns.AddressSuburb.ToString()].ToString();
            customer.Addresses[0].State = row[CustomerResultTableColumns.AddressState.ToString()].ToString();
            customer.Addresses[0].Postcode = row[CustomerResultTableColumns.AddressPostcode.ToString()].ToString();
            customer.Addresses[0].Country = row[CustomerResultTableColumns.AddressCountry.ToString()].ToString();
            customer.Addresses[0].Email = row[CustomerResultTableColumns.AddressEmail.ToString()].ToString();
            customer.Addresses[0].PhoneNumber = row[CustomerResultTableColumns.AddressPhoneNumber.ToString()].ToString();
            customer.Addresses[0].FaxNumber = row[CustomerResultTableColumns.AddressFaxNumber.ToString()].ToString();

            // The Shipping-prefixed columns fill the second entry field by field, in the same
            // order as the first, apart from email.
            customer.Addresses[1].ContactName = row[CustomerResultTableColumns.ShippingContactName.ToString()].ToString();
            customer.Addresses[1].Street1 = row[CustomerResultTableColumns.ShippingStreet1.ToString()].ToString();
            customer.Addresses[1].Street2 = row[CustomerResultTableColumns.ShippingStreet2.ToString()].ToString();
            customer.Addresses[1].Suburb = row[CustomerResultTableColumns.ShippingSuburb.ToString()].ToString();
            customer.Addresses[1].State = row[CustomerResultTableColumns.ShippingState.ToString()].ToString();
            customer.Addresses[1].Postcode = row[CustomerResultTableColumns.ShippingPostcode.ToString()].ToString();
            customer.Addresses[1].Country = row[CustomerResultTableColumns.ShippingCountry.ToString()].ToString();
            // Email is only mapped onto the postal address.
            customer.Addresses[1].PhoneNumber = row[CustomerResultTableColumns.ShippingPhoneNumber.ToString()].ToString();
            customer.Addresses[1].FaxNumber = row[CustomerResultTableColumns.ShippingFaxNumber.ToString()].ToString();

            // The caller gets a fully populated customer; nothing here stores or caches it.
            return customer;
        }
    }
    #endregion IntegrationHelpers class
}
