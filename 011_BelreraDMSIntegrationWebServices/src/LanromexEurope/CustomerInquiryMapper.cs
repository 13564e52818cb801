using System.Xml;
using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.WebServices.LanromexEurope
{
    public class CustomerInquiryMapper : LanromexXmlMapper<CustomerResultTableColumns>
    {
        public CustomerInquiryMapper()
        {
            RegisterField(CustomerResultTableColumns.LastName);
            RegisterField(CustomerResultTableColumns.FirstName);
            RegisterField("*:AccountNumber", CustomerResultTableColumns.UniqueKey);
            RegisterField(GetCustomerName, CustomerResultTableColumns.FullName);
            RegisterField($".//*:VIN", CustomerResultTableColumns.VehicleVin);
            RegisterField($".//*:Registration", CustomerResultTableColumns.VehicleRegistrationNumber);
        }

        private static string GetCustomerName(XmlElement lanromexXml)
        {
            string firstName = getValue(lanromexXml, "CustomerFirstName");
            string secondName = getValue(lanromexXml, "CustomerLastName");

            return string.IsNullOrWhiteSpace(secondName) ? firstName : firstName + " " + secondName;
        }

        protected static string getValue(XmlElement message, string xpathQuery)
        {
            XmlNode node = message.SelectSingleNode(xpathQuery);
            return node != null ? node.InnerText : string.Empty;
        }
    }
}
