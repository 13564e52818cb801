/*
 * Holds the identifying details of one vehicle as plain strings, with no validation or parsing, so
 * BuildDate keeps whatever text was read. Order.Create fills the catalogue, name, date, VIN and
 * registration from XML attributes, and sets FranchiseKey only on the order's header vehicle. The
 * XmlElement attributes set the element names XmlSerializer uses when it writes or reads a
 * vehicle.
 */
using System.Xml.Serialization;

namespace Belrera.DMSIntegration.BOM
{
	[XmlRootAttribute(ElementName="Vehicle")]
	public class Vehicle
	{
		#region fields
		private string catalogueReferenceKey;
		private string vehicleName;
		private string vehicleIdentificationNumber;
		private string registrationNumber;
		private string franchiseKey;
		private string buildDate;
		private string trimCode;
		private string colourCode;
		private string katashikiCode;
		private string modelCode;
		#endregion
		#region public properties
		[XmlElement(ElementName="Catalog")]
		public string CatalogueReferenceKey 
		{
			get 
			{
				return catalogueReferenceKey;
			}
			set
			{
				catalogueReferenceKey = value;
			}
		}

		[XmlElement(ElementName="Name")]
		public string VehicleName 
		{
			get 
			{
				return vehicleName;
			}
			set
			{
				vehicleName = value;
			}
		}

		[XmlElement(ElementName="BuildDate")]
		public string BuildDate 
		{
			get 
			{
				return buildDate;
			}
			set
			{
				buildDate = value;
			}
		}

		[XmlElement(ElementName="Vin")]
		public string VehicleIdentificationNumber
		{
			get 
			{
				return vehicleIdentificationNumber;
			}
			set
			{
				vehicleIdentificationNumber = value;
			}
		}

		[XmlElement(ElementName="Rego")]
		public string RegistrationNumber
		{
			get 
			{
				return registrationNumber;
			}
			set
			{
				registrationNumber = value;
			}
		}

		[XmlElement(ElementName="Franchise")]
		public string FranchiseKey
		{
			get 
			{
				return franchiseKey;
			}
			set
			{
				franchiseKey = value;
			}
		}

		/// <summary>
		/// These four properties have no XmlElement attribute, so XmlSerializer uses the property
		/// names as element names. Order.Create never sets them.
		/// </summary>
		public string TrimCode { get { return trimCode; } set { trimCode = value; } }
		public string ColourCode { get { return colourCode; } set { colourCode = value; } }
		public string KatashikiCode { get { return katashikiCode; } set { katashikiCode = value; } }
		public string ModelCode { get { return modelCode; } set { modelCode = value; } }
		#endregion
	}
}
