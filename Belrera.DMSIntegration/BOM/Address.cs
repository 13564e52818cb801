/*
 * Holds one postal or shipping address with its contact details, and carries it through both
 * binary serialization and display. The ISerializable pair writes each field under its own field
 * name in GetObjectData and reads the same names back in the protected constructor, so a key
 * renamed in one must be renamed in the other. ToString joins the non-empty address parts into a
 * multi-line block for display.
 */
using System;
using System.Runtime.Serialization;

namespace Belrera.DMSIntegration.BOM
{
	[Serializable]
	public class Address : ISerializable
	{
		/// <summary>
		/// The runtime formatter calls this constructor during deserialization. Field initializers
		/// also run first, so each value the helper returns replaces a String.Empty default.
		/// </summary>
		protected Address( SerializationInfo serializationInfo, StreamingContext streamingContext )
		{
			Belrera.Common.DeSerializationHelper helper = new Belrera.Common.DeSerializationHelper( serializationInfo );

			// The enum is read with an explicit type and a cast, unlike the string fields, because
			// GetObjectData stores it as an enum value.
			_addressType = (AddressType)helper.GetValue( "_addressType", typeof(AddressType) );
			_street1 = helper.GetString( "_street1" );
			_street2 = helper.GetString( "_street2" );
			_suburb = helper.GetString( "_suburb" );
			_state = helper.GetString( "_state" );
			_postcode = helper.GetString( "_postcode" );
			_country = helper.GetString( "_country" );
			_phoneNumber = helper.GetString( "_phoneNumber" );
			_faxNumber = helper.GetString( "_faxNumber" );
			_contactName = helper.GetString( "_contactName" );
			_eMail = helper.GetString( "_eMail" );
			_cc = helper.GetString( "_cc" );
		}

		public void GetObjectData( SerializationInfo serializationInfo, StreamingContext streamingContext )
		{
			serializationInfo.AddValue( "_addressType", _addressType );
			serializationInfo.AddValue( "_street1", _street1 );
			serializationInfo.AddValue( "_street2", _street2 );
			serializationInfo.AddValue( "_suburb", _suburb );
			serializationInfo.AddValue( "_state", _state );
			serializationInfo.AddValue( "_postcode", _postcode );
			serializationInfo.AddValue( "_country", _country );
			serializationInfo.AddValue( "_phoneNumber", _phoneNumber );
			serializationInfo.AddValue( "_faxNumber", _faxNumber );
			serializationInfo.AddValue( "_contactName", _contactName );
			serializationInfo.AddValue( "_eMail", _eMail );
			serializationInfo.AddValue( "_cc", _cc );
		}

		/// <summary>
		/// This field has no initializer, so an address built with the parameterless constructor
		/// takes the enum's default, zero-valued member.
		/// </summary>
		private AddressType _addressType;
		private string _street1 = String.Empty;
		private string _street2 = String.Empty;
		private string _suburb = String.Empty;
		private string _state = String.Empty;
		private string _postcode = String.Empty;
		private string _country = String.Empty;
		private string _phoneNumber = String.Empty;
		private string _faxNumber = String.Empty;
		private string _contactName = String.Empty;
		private string _eMail = String.Empty;
		private string _cc = String.Empty;

		/// <summary>
		/// Leaves every text field as String.Empty, which ToString treats as absent.
		/// </summary>
		public Address()
		{
		}

		public Address( AddressType type ) : this()
		{
			_addressType = type;
		}

		public string Street1
		{
			get
			{
				return _street1;
			}

			set
			{
				_street1 = value;
			}
		}

		public string Street2
		{
			get
			{
				return _street2;
			}

			set
			{
				_street2 = value;
			}
		}

		public string Suburb
		{
			get
			{
				return _suburb;
			}

			set
			{
				_suburb = value;
			}
		}

		public string State
		{
			get
			{
				return _state;
			}

			set
			{
				_state = value;
			}
		}

		public string Postcode
		{
			get
			{
				return _postcode;
			}

			set
			{
				_postcode = value;
			}
		}

		public string Country
		{
			get
			{
				return _country;
			}

			set
			{
				_country = value;
			}
		}

		public string PhoneNumber
		{
			get
			{
				return _phoneNumber;
			}

			set
			{
				_phoneNumber = value;
			}
		}

		public string FaxNumber
		{
			get
			{
				return _faxNumber;
			}

			set
			{
				_faxNumber = value;
			}
		}

		public string ContactName
		{
			get
			{
				return _contactName;
			}

			set
			{
				_contactName = value;
			}
		}

		public string Email
		{
			get
			{
				return _eMail;
			}

			set
			{
				_eMail = value;
			}
		}

		public string CC
		{
			get
			{
				return _cc;
			}

			set
			{
				_cc = value;
			}
		}

		public AddressType AddressType
		{
			get
			{
				return _addressType;
			}

			set
			{
				_addressType = value;
			}
		}

		// display the address with breaks
		public override string ToString()
		{
			// building the string
			System.Text.StringBuilder s = new System.Text.StringBuilder(200);
			// Each part is followed by CRLF only when it is present. A field set to null still
			// passes this test and adds an empty line.
			if (_street1 != String.Empty)
			{
				s.Append(_street1+"\r\n");
			}

			if (_street2 != String.Empty)
			{
				s.Append(_street2+"\r\n");
			}

			if (_suburb != String.Empty)
			{
				s.Append(_suburb+"\r\n");
			}

			// State and postcode share one line, so State VIC and Postcode 3000 give VIC, 3000. A
			// postcode with no state is not written at all.
			if (_state != String.Empty)
			{
				s.Append(_state);
				if (_postcode != String.Empty)
				{
					s.Append(", "+_postcode+"\r\n");
				}
				else
				{
					s.Append("\r\n");
				}
			}
			// Country comes last and has no trailing line break. For example, Street1 1 Main St,
			// Suburb Springfield and Country Australia give 1 Main St CRLF Springfield CRLF
			// Australia.
			if (_country != String.Empty)
			{
				s.Append(_country);
			}

			return s.ToString();
		}
	}
}
