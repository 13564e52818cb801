using System;
using System.ComponentModel;
using System.Runtime.Serialization;

using Belrera.Common.Languages;
using Belrera.Common;

namespace Belrera.DMSIntegration.Data
{
	/// <summary>
	/// DmsOrderType
	/// </summary>
	[Serializable()]
	public class DmsOrderType : ISerializable
	{
		/// <summary>
		/// Fallbacks the serialization constructor uses when a stored field is missing.
		/// DefaultDescription has a lexicon attribute, so it passes the check that follows
		/// deserialization.
		/// </summary>
		private enum defaults
		{
			DefaultValue = 0,
			[LexiconDescription(177, "Order Type")] // &Order Type
			DefaultDescription
		}

		// Data Members
		private int    _value;
		private Enum   _description;
		private bool   _showStockOnHand;

		#region Constructors
		/// <summary>
		/// DmsOrderType Default Constructor
		/// </summary>
		public DmsOrderType()
		{
			_value       = 0;
			// A null description skips the lexicon check. XmlSerializer needs this parameterless
			// constructor and sets the description afterwards through XmlDescription.
			_description = null;
			_showStockOnHand = false;
		}
    
		/// <summary>
		/// DmsOrderType constructor
		/// </summary>
		/// <param name="value"></param>
		/// <param name="description"></param>
		public DmsOrderType( int value, Enum description, bool showStockOnHand )
		{	
			// Every description must carry a LexiconDescription attribute so that ToString can
			// produce localised text.
			if ( LexiconDescriptionAttribute.GetLexiconDescriptionAttribute(description) == null )
			{
				throw new ArgumentException( "Description must have a lexicon attribute", "description");
			}
			_value       = value;
			_description = description;
			_showStockOnHand = showStockOnHand;
		}

		#endregion

		#region Public Properties
    
		/// <summary>
		/// Value
		/// </summary>
		public int Value
		{
			get { return _value; }
			set { _value = value; }
		}

		/// <summary>
		/// Description
		/// </summary>
		/// <remarks>It is marked as a <see cref="Non-Serializable"/> property
		/// because it is actually just a convenient wrapper arround <see cref="XmlDescription"/></remarks>
		[System.Xml.Serialization.XmlIgnore()]
		public Enum Description
		{
			get { return _description; }
		}

		/// <summary>
		/// XmlDescription
		/// </summary>
		/// <remarks>It is marked as a serializable field because <see cref="XmlEnumInfo"/> is capable 
		/// of being serialized by XmlSerializer</remarks>
		public XmlEnumInfo XmlDescription
		{
			get { return new XmlEnumInfo(_description); }
			set 
			{ 
				if (value == null)
					throw new ArgumentNullException("XmlDescription");
				_description = value.Value;
			} 
		}
		public bool ShowStockOnHand
		{
			get { return _showStockOnHand; }
			set { _showStockOnHand = value; }
		}


    
		#endregion
    
		#region Public Methods
    
		/// <summary>
		/// Overriden to return Description as a string.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// Localised text of the description enum, with no format arguments.
			return LexiconDescriptionAttribute.GetLexiconizedDescription( _description, new object[0]);
		}

		#endregion
    
		#region ISerialization Implementation
    
		/// <summary>
		/// DmsOrderType Constructor used for serialization.
		/// </summary>
		/// <param name="serializationInfo"></param>
		/// <param name="streamingContext"></param>
		protected DmsOrderType( SerializationInfo serializationInfo, StreamingContext streamingContext )
		{
			DeSerializationHelper info = new DeSerializationHelper(serializationInfo);

			// Missing entries fall back to value 0, DefaultDescription, and stock on hand off.
			_value   = info.GetInt("_value", (int)defaults.DefaultValue);
			_description = (Enum)info.GetValue("_description", typeof(Enum), defaults.DefaultDescription );
			_showStockOnHand = info.GetBool("_showStockOnHand", false);

			// This check runs after reading, so a stored enum without a lexicon attribute makes
			// deserialization throw.
			if ( LexiconDescriptionAttribute.GetLexiconDescriptionAttribute(_description) == null )
			{
				throw new ArgumentException( "Description must have a lexicon attribute", "_description");
			}
		}

		/// <summary>
		/// DmsOrderType - Called during serialization.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		public void GetObjectData(SerializationInfo info,StreamingContext context)
		{
			// These keys must match the names read back in the serialization constructor.
			info.AddValue("_value", _value);
			info.AddValue("_description", _description);
			info.AddValue("_showStockOnHand", _showStockOnHand);
		}

		#endregion

	}
}
