using System;
using System.Collections;

using Belrera.Common.Languages;

namespace Belrera.Common.Locations
{
	/// <summary>
	/// This class provides central location for dealing with countries.
	/// </summary>
	public class Location
	{
		/// <summary>
		/// Retrieves a list of all countries.
		/// </summary>
		/// <returns>ArrayList - An ArrayList of all lexiconized enum descriptions countries.</returns>
		public static ArrayList GetListOfCountries() 
		{
			ArrayList al = new ArrayList();

			Array _enums = Enum.GetValues( typeof(Countries) );

			for(int i=0; i < _enums.Length; i++)
			{
				{
					Countries country = (Countries)_enums.GetValue(i);

					// UNKNOWN is left out, so the list holds only real countries, in enum value
					// order.
					if (country != Countries.UNKNOWN)
					{
						string desc = LexiconDescriptionAttribute.GetLexiconizedDescription(Enum.Parse(typeof(Countries), country.ToString(), true));
						al.Add(desc);
					}
				}
			}
			return al;
		}

		/// <summary>
		/// Returns the country associated with the given ISO code.
		/// </summary>
		/// <param name="countryISOCode">string - ISO code of the country.</param>
		/// <returns>Countries - Enumeration for the Generic CountryCodes.</returns>
		/// <exception cref="ArgumentException">Thrown if countryISOCode is invalid.</exception>
		public static Countries GetCountry(string countryISOCode) 
		{
			Countries country = Countries.UNKNOWN;

			ArrayList result = new ArrayList();

			Array _enums = Enum.GetValues( typeof(Countries) );
			object value = null;

			for(int i=0; i < _enums.Length; i++)
			{
				// Every Countries member is expected to carry a
				// LexiconDescriptionAttributeForLocation, because this direct cast throws for any
				// other attribute type. Codes are compared ignoring case, so "gb" and "GB" match
				// alike.
				if (string.Compare(((LexiconDescriptionAttributeForLocation)LexiconDescriptionAttribute.GetLexiconDescriptionAttribute((Countries)_enums.GetValue(i))).LocationCode, countryISOCode, true) == 0)
				{
					value = _enums.GetValue(i);

					try
					{
						country = (Countries)value;
					}
					catch (Exception ex)
					{
						Log.Error.Exception(string.Format("Unable to convert the supplied country code, {0}, into a generic country code.", value), ex);
					}
					// The first match wins, so if two members share a code, the one earlier in
					// Enum.GetValues order (by underlying value) is returned.
					break;
					
				}
			}

			// A null or unmatched code, or one matching UNKNOWN's own location code, all end here
			// as an ArgumentException.
			if (country == Countries.UNKNOWN)
				throw new ArgumentException("No Country was found for the given countryISOCode.", "countryISOCode");

			return country;
		}
	}

	/// <summary>
	/// An extension to the lexicon description attribute class for locations (ie. Countries and States).
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple=false)]
	public class LexiconDescriptionAttributeForLocation : LexiconDescriptionAttribute
	{
		#region Private Member Variables

		/// <summary>
		/// Location (country or state) code.
		/// </summary>
		private string _locationCode;

		#endregion

		#region Constructor / destructor

		/// <summary>
		/// Initializes a new instance of the LexiconDescriptionAttributeForLocation class.
		/// </summary>
		public LexiconDescriptionAttributeForLocation() : base()
		{
			// Starts empty rather than null, so GetCountry's comparison always has a string to
			// read.
			_locationCode = string.Empty;
		}

		/// <summary>
		/// Initializes a new instance of the LexiconDescriptionAttributeForLocation class with specified values.
		/// </summary>
		public LexiconDescriptionAttributeForLocation(int lexiconId, string defaultDescription, string defaultLocationCode) : base(lexiconId, defaultDescription)
		{
			// The code is stored as given; GetCountry matches against it ignoring case.
			_locationCode = defaultLocationCode;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the location code.
		/// </summary>
		public string LocationCode
		{
			get
			{
				return _locationCode;
			}
			set
			{
				_locationCode = value;
			}
		}

		#endregion
	}

	/// <summary>
	/// Regions are General handling areas for covering a number of countries.
	/// </summary>
	public class Regions
	{
		/// <summary>
		/// No Region
		/// </summary>
		public const string NoRegion = "NO";
		/// <summary>
		/// Asia Pacific
		/// </summary>
		public const string AsiaPacific = "AP";
		/// <summary>
		/// Europe
		/// </summary>
		public const string Europe = "EU";
		/// <summary>
		/// North America
		/// </summary>
		public const string NorthAmerica = "NA";
		/// <summary>
		/// South America
		/// </summary>
		public const string SouthAmerica = "SA";
		/// <summary>
		/// The Middle East.
		/// </summary>
		public const string MiddleEast = "ME";
	}
}
