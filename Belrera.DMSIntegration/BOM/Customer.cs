/*
 * Models a customer record: identity, name, account, tax and vehicle identifiers, and two default
 * addresses. A change of value in any text property raises CustomerDirty through SetDirty, so
 * subscribers can track unsaved edits; replacing Addresses raises nothing. A nested comparer
 * orders customers by the string form of their unique id, for sorting in non-generic collections.
 */
using System.Collections;
using Belrera.Common.Languages;
using System.Xml.Serialization;
using System;

namespace Belrera.DMSIntegration.BOM
{
	[Serializable]
	[XmlRootAttribute(ElementName="Customer")]
	public class Customer
	{
		/// <summary>
		/// Each new customer gets a fresh Guid as its id. UniqueId is read-only, so XmlSerializer
		/// leaves it out, and a customer read back from XML gets a new Guid here.
		/// </summary>
		public Customer() : this(Guid.NewGuid())
		{
		}

		private object _uniqueId;
		private string _name = String.Empty;
		private string _accountNumber = String.Empty;
		private string _taxCode = String.Empty;
		private string _taxNumber = String.Empty;
		private string _VIN = String.Empty;
		private string _regoNumber = String.Empty;
		/// <summary>
		/// Order.Create indexes this array with (int)AddressType, so each entry's position must
		/// match its type's numeric value. Here Postal is at 0 and Shipping at 1.
		/// </summary>
		private Address[] _addresses = new Address[]
		{
			new Address(AddressType.Postal),new Address(AddressType.Shipping)
		};

		public Customer( object uniqueId )
		{
			if (uniqueId == null)
			{
				throw new ArgumentNullException( "uniqueId" );
			}

			_uniqueId = uniqueId;
		}

		#region public properties

		[XmlElement(ElementName="Addresses")]
		public Address[] Addresses
		{
			get
			{
				return _addresses;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException( "Addresses" );
				}

				_addresses = value;
			}
		}

		[LexiconDescription(61, "Customer name")]
		[XmlElement(ElementName="Name")]
		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				// SetDirty runs before the field is updated, so a handler that reads Name still
				// sees the old value. Setting the same value raises nothing.
				if (_name != value)
				{
					SetDirty();
				}

				_name = value;
			}
		}

		[LexiconDescription(299, "VIN")]
		[XmlElement(ElementName="Vin")]
		public string VIN
		{
			get
			{
				return _VIN;
			}
			set
			{
				if (_VIN != value)
				{
					SetDirty();
				}

				_VIN = value;
			}
		}

		[LexiconDescription(1315, "Registration Number")]
		[XmlElement(ElementName="Rego")]
		public string RegoNumber
		{
			get
			{
				return _regoNumber;
			}
			set
			{
				if (_regoNumber != value)
				{
					SetDirty();
				}

				_regoNumber = value;
			}
		}

		[LexiconDescription(8, "Account number")]
		[XmlElement(ElementName="AccountNumber")]
		public string AccountNumber
		{
			get {
				return _accountNumber;
			}
			set{
				if (_accountNumber != value)
				{
					SetDirty();
				}

				_accountNumber = value;
			}
		}

		[LexiconDescription(338, "Tax Code")]
		public string TaxCode
		{
			get
			{ 
				return _taxCode; 
			} 
			set
			{
				if (_taxCode != value)
				{
					SetDirty ();
				}

				_taxCode = value;
			}
		}

		[LexiconDescription(1416, "Tax Number")]
		public string TaxNumber
		{
			get
			{ 
				return _taxNumber; 
			} 
			set
			{
				if (_taxNumber != value)
				{
					SetDirty();
				}

				_taxNumber = value;
			}
		}

		#endregion

		#region public events

		public event EventHandler CustomerDirty;

		public void SetDirty()
		{
			// With no subscribers nothing happens. Handlers run synchronously on the caller's
			// thread.
			if (CustomerDirty != null)
			{
				CustomerDirty( this, new EventArgs());
			}
		}
	
		#endregion

		#region Comparer

		public enum ComparisonType
		{
			UniqueId
		}

		private int CompareTo( Customer rhs, ComparisonType whichComparison )
		{
			switch ( whichComparison )
			{
				case ComparisonType.UniqueId:
					// Compares the ToString results of the ids using culture-sensitive string
					// comparison, so Guid ids sort by their text form.
					return UniqueId.ToString().CompareTo( rhs.UniqueId.ToString() );
				default:
					break;
			}

			// Reached only for a ComparisonType value with no case, and then the two customers
			// count as equal.
			return 0;
		}

		[Serializable]
		public class CustomerComparer : IComparer
		{
			ComparisonType whichComparison;

			public CustomerComparer( ComparisonType whichComparison )
			{	
				this.whichComparison = whichComparison;
			}

			public int Compare(object lhs, object rhs)
			{
				// Both operands are checked, and either one being null throws
				// ArgumentNullException.
				if (lhs == null | rhs == null)
				{
					throw new ArgumentNullException();
				}

				Customer ll = lhs as Customer;
				Customer rr = rhs as Customer;

				return ll.CompareTo( rr, WhichComparison );
			}

			public ComparisonType WhichComparison
			{
				get
				{
					return whichComparison;
				}
			}
		}

		public static CustomerComparer GetComparer( ComparisonType whichComparison )
		{
			return new CustomerComparer( whichComparison );
		}

		#endregion "Comparer"

		public object UniqueId
		{
			get
			{
				return _uniqueId;
			}
		}
	}
}
