/*
 * Maps customer inquiry XML to customer result columns by registering XPath queries with the base
 * mapper. One computed entry builds the full customer name from child elements.
 */
using System.Xml;
using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.WebServices.LanromexEurope
{
    public class CustomerInquiryMapper : LanromexXmlMapper<CustomerResultTableColumns>
    {
        public CustomerInquiryMapper()
        {
            RegisterField("*:LastName", CustomerResultTableColumns.CustomerLastName);
            RegisterField("*:FirstName", CustomerResultTableColumns.CustomerFirstName);
            RegisterField("*:AccountNumber", CustomerResultTableColumns.UniqueKey);
            RegisterField(GetCustomerName, CustomerResultTableColumns.CustomerName);
            RegisterField($".//*:VIN", CustomerResultTableColumns.VIN);
            RegisterField($".//*:Registration", CustomerResultTableColumns.RegistrationNumber);
        }

        /// <summary>
        /// Returns the first name, plus a space and the last name when the last name is not blank.
        /// For example, "Ann" and "Lee" give "Ann Lee", and "Ann" with "" gives "Ann".
        /// </summary>
        private static string GetCustomerName(XmlElement lanromexXml)
        {
            string firstName = getValue(lanromexXml, "CustomerFirstName");
            string secondName = getValue(lanromexXml, "CustomerLastName");

            return string.IsNullOrWhiteSpace(secondName) ? firstName : firstName + " " + secondName;
        }

        /// <summary>
        /// Returns the inner text of the first node matching the XPath relative to message, or an
        /// empty string when nothing matches.
        /// </summary>
        protected static string getValue(XmlElement message, string xpathQuery)
        {
            XmlNode node = message.SelectSingleNode(xpathQuery);
            return node != null ? node.InnerText : string.Empty;
        }
    }
}
