/*
 * Defines the search-field and result-column enums used by finalise-order and customer lookups and
 * by key/value info tables. Search-field enums are plain lists of what can be searched on. Each
 * result-column member carries an IntegrationResultTable attribute naming its column type and
 * maximum length, which GetIntegrationResultTableAttribute finds by looking up the member's field
 * through reflection. Members without an explicit value number up from the previous one in
 * declaration order, so inserting or reordering a member shifts the integer of every member after
 * it.
 */
using System;

namespace Belrera.DMSIntegration.Data
{
	#region FinaliseOrderSearchFields Enum
	/// <summary>
	/// Finalise is the only member and has the value 0.
	/// </summary>
	[Serializable()]
    public enum FinaliseOrderSearchFields : int { Finalise }
	#endregion

	#region FinaliseOrderResultTableColumns Enum
	[Serializable()]
	public enum FinaliseOrderResultTableColumns : int 
	{
		/// <summary>
		/// All three placeholder columns are strings capped at 255 characters.
		/// </summary>
		[ IntegrationResultTable( typeof(string), 255 ) ]
		Undefined1,
		[ IntegrationResultTable( typeof(string), 255 ) ]
		Undefined2,
		[ IntegrationResultTable( typeof(string), 255 ) ]
		Undefined3
	}
	#endregion

	#region CustomerSearchFields Enum
	/// <summary>
	/// No underlying type is given, so this is int; Name is pinned at 0 and the rest follow,
	/// running from CustomerFirstName at 1 to ConsolidatedUserBuffer at 9.
	/// </summary>
	[Serializable()]
	public enum CustomerSearchFields
	{
        Name = 0,
        CustomerFirstName,
		CustomerLastName,
        AccountNumber,
        VIN,
        CustomerTag,
        RegistrationNum,
        SessionId,
        PhoneNumber,
        ConsolidatedUserBuffer
	}
	#endregion

	#region CustomerResultTableColumns Enum
	[Serializable()]
	public enum CustomerResultTableColumns : int 
	{
    	/// <summary>
    	/// Every column here is a string, and the second attribute argument is its maximum length,
    	/// for example 100 for CustomerName.
    	/// </summary>
    	[IntegrationResultTable( typeof(string),  100 )]
    	CustomerName = 0 ,
    	[IntegrationResultTable( typeof(string),  100 )]
    	CustomerFirstName      ,
    	[IntegrationResultTable( typeof(string),  100 )]
    	CustomerLastName       ,
    	[IntegrationResultTable( typeof(string),  50 )]
    	CustomerAccountNumber  ,
    	[IntegrationResultTable( typeof(string),  30 )]
    	TaxCode                ,
    	[IntegrationResultTable( typeof(string),  30 )]
    	TaxNumber              ,
    	[IntegrationResultTable( typeof(string),  40 )]
    	RegistrationNumber     ,
    	[IntegrationResultTable( typeof(string),  40 )]
    	VIN                    ,
    	[IntegrationResultTable( typeof(string),  40 )]
    	ChassisNumber          ,
    	[IntegrationResultTable( typeof(string),  40 )]
    	SIDONumber             ,
    	[IntegrationResultTable( typeof(string),  100 )]
    	AddressContactName     ,
    	/// <summary>
    	/// Street1 columns allow 80 characters while Street2 allows 40, in both the address and
    	/// shipping blocks.
    	/// </summary>
    	[IntegrationResultTable( typeof(string),  80 )]
    	AddressStreet1         ,
    	[IntegrationResultTable( typeof(string),  40 )]
    	AddressStreet2         ,   
    	[IntegrationResultTable( typeof(string),  40 )]
    	AddressSuburb          ,
    	[IntegrationResultTable( typeof(string),  30 )]
    	AddressState           ,
    	[IntegrationResultTable( typeof(string),  30 )]
    	AddressPostcode        ,
    	[IntegrationResultTable( typeof(string),  40 )]
    	AddressCountry         ,
    	[IntegrationResultTable( typeof(string),  30 )]
    	AddressPhoneNumber     ,
    	[IntegrationResultTable( typeof(string),  30 )]
    	AddressFaxNumber       ,
    	[IntegrationResultTable( typeof(string),  40 )]
    	AddressEmail           ,
    	[IntegrationResultTable( typeof(string),  100 )]
    	ShippingContactName    ,
    	[IntegrationResultTable( typeof(string),  80 )]
    	ShippingStreet1        ,
    	[IntegrationResultTable( typeof(string),  40 )]
    	ShippingStreet2        ,
    	[IntegrationResultTable( typeof(string),  40 )]
    	ShippingSuburb         ,
    	[IntegrationResultTable( typeof(string),  30 )]
    	ShippingState          ,
    	[IntegrationResultTable( typeof(string),  30 )]
    	ShippingPostcode       ,
    	[IntegrationResultTable( typeof(string),  40 )]
    	ShippingCountry        ,
    	[IntegrationResultTable( typeof(string),  30 )]
		ShippingPhoneNumber    ,
		[IntegrationResultTable( typeof(string),  30 )]
		ShippingFaxNumber      ,
		[IntegrationResultTable( typeof(string),  20 )]
		VehicleLine		       , 
		/// <summary>
		/// Undefined1 to Undefined4 are 255-character string columns with values 30 to 33.
		/// </summary>
		[IntegrationResultTable( typeof(string),  255 )]
		Undefined1,
		[IntegrationResultTable( typeof(string),  255 )]
		Undefined2,
		[IntegrationResultTable( typeof(string),  255 )]
		Undefined3,
		[IntegrationResultTable( typeof(string),  255 )]
		Undefined4,
		/// <summary>
		/// UniqueKey is the last member, value 34, limited to 50 characters.
		/// </summary>
		[IntegrationResultTable( typeof(string),  50 )]
		UniqueKey
		
	}
	#endregion 

	#region CustomerResultVehicleTableColumns Enum
	[Serializable()]
	public enum CustomerResultVehicleTableColumns : int 
	{
    /// <summary>
    /// Repeats the vehicle columns of CustomerResultTableColumns with the same lengths but numbered
    /// from 0, so VIN is 0 here and 7 there; a value cannot be cast from one enum to the other and
    /// keep its meaning.
    /// </summary>
    [IntegrationResultTable( typeof(string),  40 )]
    VIN                    ,
    [IntegrationResultTable( typeof(string),  40 )]
    RegistrationNumber     ,
    [IntegrationResultTable( typeof(string),  40 )]
    ChassisNumber          ,
    [IntegrationResultTable( typeof(string),  40 )]
    SIDONumber             ,
    [IntegrationResultTable( typeof(string),  20 )]
    VehicleLine            
	}
	#endregion 

	#region FlatInfoTableColumns Enum
	[Serializable()]
	public enum FlatInfoTableColumns : int 
	{
		/// <summary>
		/// The one-argument attribute constructor stores -1 as the maximum length, so Key and Value
		/// carry no length figure.
		/// </summary>
		[IntegrationResultTable(typeof(string))]
		Key,
		[IntegrationResultTable(typeof(string))]
		Value
	}
	#endregion
}
