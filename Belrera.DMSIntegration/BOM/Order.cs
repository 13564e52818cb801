/*
 * Builds an order of parts, with its customer and vehicle, from an order XML document, and
 * provides copy-on-change views that flatten or regroup section items. Create reads the header
 * first, logging and swallowing any failure there, then reads every part element into an OrderItem
 * regardless of how the header went. The section methods return this when nothing changes;
 * otherwise they return a shallow MemberwiseClone with a new item collection, which still shares
 * Customer, Vehicle and the items with the original. TotalPrice walks the item tree, scaling
 * nested prices by parent quantities.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;
using System.Xml.XPath;
using Belrera.Common;
using static Belrera.Common.Log;
using Belrera.DMSIntegration.Data;

#region "EPCRequestContainer.cs"


namespace Belrera.DMSIntegration.BOM
{
	/// <summary>
	/// A plain holder whose Number and Type map to the XML attributes number and type.
	/// </summary>
	public class PartItem
	{
		[XmlAttribute("number")]
		public string Number { get; set; }
		[XmlAttribute("type")]
		public string Type { get; set; }
	}

	[XmlRootAttribute(ElementName="Order")]
	public class Order
	{
		/// <summary>
		/// These are absolute paths, so Select evaluates them from the document root whatever node
		/// the navigator passed to Create is on.
		/// </summary>
		private const string partSelectionXPath = "/order/parts/part";
		private const string headerSelectionXPath = "/order/header";
		private const string partsXPath = "/order/parts";
		private const string partNumberAttributeName = "number";
		private const string partQuantityAttributeName = "qty";
		private const string partPriceAttributeName = "price";
		private const string partDescriptionAttributeName = "description";

		public int PartsCountToTransfer
		{
			get { return partsCountToTransfer;}
			set{ partsCountToTransfer = value;}
		}
		private int partsCountToTransfer;

		public Order()
		{
			orderItems = new OrderItemCollection();
			customer = new Customer();
			vehicle = new Vehicle();
		}

		public static Order Create( XPathNavigator orderXml, string franchiseCode)
		{
			Order order = new Order();
			order.Customer = new Customer();
			order.Vehicle = new Vehicle();
			order.Vehicle.FranchiseKey = franchiseCode;
			// The catref placeholder stays only if the header has no defaultvehicle/vehicle
			// element. Otherwise setVehicleDetails overwrites it, with an empty string if that
			// element lacks a catalog attribute.
			order.Vehicle.CatalogueReferenceKey = "catref";
			if (orderXml != null)
			{
				try
				{
					XPathNodeIterator it = orderXml.Select(headerSelectionXPath);
					if (it.MoveNext())
					{
						XPathNodeIterator clients = it.Current.Select("client");
						if(clients.MoveNext())
						{
							order.Customer.Name = clients.Current.GetAttribute("name", "");
							order.Customer.AccountNumber = clients.Current.GetAttribute("accountNumber", "");
							order.DmsReferenceNumber = clients.Current.GetAttribute("referenceNumber", "");
							// A missing or unrecognised type attribute goes to EnumHelper with
							// Quotation as the fallback value.
							DMSOrderTypeValue orderType = EnumHelper.StringToEnum<DMSOrderTypeValue>(clients.Current.GetAttribute("type",""), DMSOrderTypeValue.Quotation);
							order.DmsOrderType = new DmsOrderType((int)orderType, orderType, false);

							// need to get the addresses
							XPathNodeIterator addresses = clients.Current.Select("*");
							while( addresses.MoveNext())
							{
								XPathNavigator address = addresses.Current;
								AddressType? addressType;

								// Only postaladdress and shippingaddress children are used, and
								// any other element under client is skipped. Street2 and CC are
								// never filled from XML.
								switch( address.Name )
								{
									case "postaladdress":
										addressType = AddressType.Postal;
										break;
									case "shippingaddress":
										addressType = AddressType.Shipping;
										break;
									default:
										addressType = null;
										break;
								}

								if (addressType.HasValue )
								{
									// The enum value serves as an index into the customer's
									// default addresses. A missing attribute sets its field to an
									// empty string, because GetAttribute returns String.Empty when
									// the attribute is not found.
									order.Customer.Addresses[(int)addressType.Value].Street1 = address.GetAttribute( "street","");
									order.Customer.Addresses[(int)addressType.Value].Suburb = address.GetAttribute( "suburb", "");
									order.Customer.Addresses[(int)addressType.Value].State = address.GetAttribute( "state", "");
									order.Customer.Addresses[(int)addressType.Value].Postcode = address.GetAttribute( "postcode", "");
									order.Customer.Addresses[(int)addressType.Value].Country = address.GetAttribute( "country", "");
									order.Customer.Addresses[(int)addressType.Value].PhoneNumber = address.GetAttribute( "phone", "");
									order.Customer.Addresses[(int)addressType.Value].FaxNumber = address.GetAttribute( "fax", "");
									order.Customer.Addresses[(int)addressType.Value].ContactName = address.GetAttribute( "contactname", "");
									order.Customer.Addresses[(int)addressType.Value].Email = address.GetAttribute( "email", "");
								}
							}
						}
						XPathNodeIterator vehicles = it.Current.Select("defaultvehicle");
						if (vehicles.MoveNext())
						{
							XPathNodeIterator vehicle = vehicles.Current.Select("vehicle");
							if (vehicle.MoveNext())
							{
								setVehicleDetails(vehicle.Current, order.Vehicle);
							}
						}
					}
				}
				catch (Exception ex)
				{
					Error.Exception("Failed to read the header information in the order XML",ex);
				}

				// Parts are read even when header parsing threw, because this code sits outside
				// the try above.
				XPathNodeIterator partsIterator = orderXml.Select( partSelectionXPath );
				while( partsIterator.MoveNext() )
				{
					OrderItem orderItem = new OrderItem();
					orderItem.Number = partsIterator.Current.GetAttribute( partNumberAttributeName,"");
					// quantity
					string quantity = partsIterator.Current.GetAttribute( partQuantityAttributeName,"");
					double quantityValue;
					// Parsing uses the invariant culture with thousands separators, so 1,234.5
					// gives 1234.5. A missing, empty or unparsable qty defaults to 1.0.
					if (quantity != null && quantity.Length > 0 && Double.TryParse( quantity, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out quantityValue ))
					{
						orderItem.QuantityToOrder = quantityValue;
					}
					else
					{						
						orderItem.QuantityToOrder = 1.0;
					}
				
					// price
					string price = partsIterator.Current.GetAttribute( partPriceAttributeName,"");
					double priceValue;
					// Unlike quantity, a missing or unparsable price leaves PriceValue at the
					// value OrderItem starts with.
					if (price != null && price.Length > 0 && Double.TryParse( price, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out priceValue ))
					{
						orderItem.PriceValue = priceValue;
					}

					// description
					orderItem.Description = partsIterator.Current.GetAttribute( partDescriptionAttributeName, "");
					// The item is added before its callout and vehicle are read, so a failure in
					// either still leaves the part in the order.
					order.OrderItems.Add( orderItem );
					try
					{
						orderItem.Callout = partsIterator.Current.GetAttribute("callout","");
					}
					catch (Exception ex)
					{
						Error.Exception("Failed to read the callout for the part",ex);
					}

					try
					{
						XPathNodeIterator vehicle = partsIterator.Current.Select("vehicle");
						if(vehicle.MoveNext())
						{
							orderItem.Vehicle = new Vehicle();
							setVehicleDetails(vehicle.Current, orderItem.Vehicle);
						}
						else
						{
							// A part with no vehicle child shares the order's Vehicle instance, so
							// a later change to that vehicle shows on every such part. A part's
							// own vehicle gets no FranchiseKey.
							orderItem.Vehicle = order.Vehicle;
						}
					}
					catch (Exception ex)
					{
						Error.Exception("Failed to read the vehicle detail in the order XML",ex);
					}
				}
			}
			return order;
		}
		/// <summary>
		/// We always want to strip out the section. Sections really only exist to do highlight markup parts. They
		/// should be made invisible to the consumer of the order - maybe. Uups, we need eg RE items. It's CER.
		/// And if sections are needed to be called out then it could be recursively done in the callers.
		/// </summary>
		/// <returns></returns>
		public Order UngroupSectionItems()
		{

            // no change if there are no sections
			if (orderItems.Any (item => item.ItemType == OrderItemType.SECT))
			{
				// Shallow copy: only orderItems is replaced, so the original order's item list is
				// left untouched.
				var orderCopy = (Order)MemberwiseClone();
				orderCopy.orderItems = new OrderItemCollection();
			
				// GroupBy emits groups in the order each type first appears, so items get
				// regrouped by type. For example, part A, section S holding x and y, then part B
				// becomes A, B, x, y. Only one level is flattened, and a section inside a section
				// is added as it is.
				foreach (var items in orderItems.GroupBy(item => item.ItemType))
				{
					IEnumerable<OrderItem> itemsToAdd;
					if (items.Key == OrderItemType.SECT)
						itemsToAdd = items.SelectMany (section => section.OrderItems, (section, item) => item);
					else
						itemsToAdd = items;

					orderCopy.orderItems.AddRange (itemsToAdd);
				}

				return orderCopy;
			}

			return this;
		}

		public Order TryGroupSectionItems()
		{
			// Relies on the collection returning the same instance when it has nothing to group. A
			// null OrderItems gives null, which equals the null field, so the method returns this.
			var groupedItems = OrderItems?.TryGroupSectionItems(true);
			if (groupedItems != orderItems)
			{
				var copiedOrder = (Order)MemberwiseClone();
					copiedOrder.orderItems = groupedItems;

				return copiedOrder;
			}

			return this;
		}

		/// <summary>
		/// Each missing attribute sets its property to an empty string, overwriting any earlier
		/// value such as the catref placeholder.
		/// </summary>
		private static void setVehicleDetails(XPathNavigator vehicleElement, Vehicle vehicle)
		{
			vehicle.CatalogueReferenceKey = vehicleElement.GetAttribute("catalog","");
			vehicle.VehicleName = vehicleElement.GetAttribute("catalogName","");
			vehicle.BuildDate = vehicleElement.GetAttribute("date","");
			vehicle.VehicleIdentificationNumber = vehicleElement.GetAttribute("vin","");
			vehicle.RegistrationNumber = vehicleElement.GetAttribute("rego","");
		}

		public DmsOrderType DmsOrderType
		{
			get { return dmsOrderType; }
			set 
			{
				if (dmsOrderType != value)
				{
					dmsOrderType = value;
				}			
			}
		}
		
		public OrderItemCollection OrderItems
		{
			get
			{
				return orderItems;
			}
			set
			{
				orderItems = value;
			}
		}

		[XmlElement(ElementName="Customer")]
		public Customer Customer
		{
			get
			{
				return customer;
			}
			set
			{
				customer = value;
			}
		}

		[XmlElement(ElementName="Vehicle")]
		public Vehicle Vehicle
		{
			get
			{
				return vehicle;
			}
			set
			{
				vehicle = value;
			}
		}

		public string DmsNumber
		{
			get
			{
				return dmsNumber;
			}
			set
			{
				dmsNumber = value; 
			}
		}

		public string SessionId
		{
			get
			{
				return sessionId;
			}
			set
			{
				sessionId = value;
			}
		}

		public string MarketName
		{
			get 
			{
				return marketName;
			}
			set 
			{
				marketName = value;
			}
		}

		public string CurrencyCode
		{
			get 
			{
				return currencyCode;
			}
			set 
			{
				currencyCode = value;
			}
		}

		public string Description
		{
			get
			{
				return orderDescription;
			}
			set
			{
				orderDescription = value; 
			}
		}
		[XmlElement(ElementName = "Reference")]
		public string DmsReferenceNumber
		{
			get
			{
				return dmsReferenceNumber;
			}
			set 
			{
				dmsReferenceNumber = value; 
			}
		}

		[XmlIgnore]
		public double TotalPrice
		{
			get
			{
				// Here we want to recursively sum accross our items ... we need this to keep the DMS totals in sync because we apply them to an order in the harvest edit pages
				return recursiveCalculateTotalPrice(orderItems, 1);
			}
		}

		/// <summary>
		/// Quantities multiply down the tree. An item with a NaN ExtendedPrice, quantity 2 and
		/// children priced 10 and 5 adds 2 × (10 + 5) = 30. An item with a real ExtendedPrice
		/// counts alone and its children are not visited; an item with NaN and no children adds
		/// nothing.
		/// </summary>
		private double recursiveCalculateTotalPrice(OrderItemCollection workbenchItems, double parentQuantity)
		{
			double totals = 0.0;

			foreach (OrderItem item in workbenchItems)
			{
				// double.Equals treats NaN as equal to NaN, unlike ==, so this test does detect
				// NaN.
				if (!item.ExtendedPrice.Equals(double.NaN))
				{
					totals += item.ExtendedPrice * parentQuantity;
				}
				else
				{
					if (item.OrderItems != null && item.OrderItems.Count > 0)
					{
						totals += recursiveCalculateTotalPrice(item.OrderItems, item.QuantityToOrder * parentQuantity);
					}
				}
			}
			return totals;
		}

		[XmlIgnore]
		public double PriceExcludingTax { get; set; }

		[XmlIgnore]
		public double PriceIncludingTax { get; set; }

		[XmlIgnore]
		public double TaxTotalAmount { get; set; }

		#region fields

		public XPathNavigator orderXml;
		private OrderItemCollection orderItems;
		private Vehicle vehicle;
		private Customer customer;
		private string dmsReferenceNumber;
		private string dmsNumber;
		private string orderDescription;
		private string sessionId;
		private string marketName;
		private string currencyCode;

		private DmsOrderType dmsOrderType;
		#endregion
	}
}
#endregion "EPCRequestContainer"
