using System;
using System.Data;
using System.IO;
using Belrera.DMSIntegration.Data;

namespace MMPTest.Data
{
	/// <summary>
	/// Typed DataSet holding the data the MMP DMS emulator answers from. The tables' columns (names,
	/// types, defaults and order) and the customers' key come from DmsData.xsd, which is embedded in
	/// this assembly. The emulator keeps it as XML (WriteXml / ReadXml).
	/// </summary>
	public class DmsData : DataSet
	{
		private static DataSet schemaSet;

		public DmsData()
		{
			// These name the root element and its namespace in the XML that WriteXml produces, so
			// files written under other names may not load back.
			DataSetName = "DmsData";
			Namespace = "http://tempuri.org/DmsData.xsd";
			// The names passed by the table constructors must match both the accessor lookups
			// below and the table names in the xsd.
			Tables.Add(new CustomersDataTable());
			Tables.Add(new AddressesDataTable());
			Tables.Add(new VehiclesDataTable());
			Tables.Add(new UsersDataTable());
			Tables.Add(new ItemsDataTable());
			Tables.Add(new OrdersDataTable());
		}

		// Looked up by name, so they still bind after Clone/Copy and ReadXml.
		public CustomersDataTable Customers => (CustomersDataTable)Tables["Customers"];
		public AddressesDataTable Addresses => (AddressesDataTable)Tables["Addresses"];
		public VehiclesDataTable Vehicles => (VehiclesDataTable)Tables["Vehicles"];
		public UsersDataTable Users => (UsersDataTable)Tables["Users"];
		public ItemsDataTable Items => (ItemsDataTable)Tables["Items"];
		public OrdersDataTable Orders => (OrdersDataTable)Tables["Orders"];

		/// <summary>
		/// Loads the embedded schema once and caches it for every table. The cache is set only
		/// after ReadXmlSchema returns, so a failed read leaves it null and the next call tries
		/// again.
		/// </summary>
		private static DataSet schema()
		{
			if (schemaSet == null)
			{
				DataSet loaded = new DataSet();
				// The resource name has to match the embedded DmsData.xsd, so moving or renaming
				// the file means changing this string.
				using (Stream stream = typeof(DmsData).Assembly.GetManifestResourceStream("MMPTest.Data.DmsData.xsd"))
				{
					loaded.ReadXmlSchema(stream);
				}
				schemaSet = loaded;
			}
			return schemaSet;
		}

		public class Table<TRow> : TypedDataTable<TRow> where TRow : DataRow
		{
			/// <summary>
			/// Every table is built against the same cached schema set, so the column layout comes
			/// from the xsd and not from code.
			/// </summary>
			protected Table(string tableName) : base(tableName, schema())
			{
			}
		}

		public class CustomersDataTable : Table<CustomersRow>
		{
			public CustomersDataTable() : base("Customers")
			{
			}

			/// <summary>
			/// NewRow and ReadXml create rows through this override, so it must return the typed
			/// row or the casts in NewCustomersRow and the accessors fail.
			/// </summary>
			protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new CustomersRow(builder);

			/// <summary>
			/// The new row is detached until AddCustomersRow puts it in the table.
			/// </summary>
			public CustomersRow NewCustomersRow() => (CustomersRow)NewRow();

			/// <summary>
			/// The customers' key comes from the xsd, so adding an account number that is already
			/// present throws ConstraintException while constraints are enforced.
			/// </summary>
			public void AddCustomersRow(CustomersRow row) => Rows.Add(row);
		}

		public class AddressesDataTable : Table<AddressesRow>
		{
			public AddressesDataTable() : base("Addresses")
			{
			}

			protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new AddressesRow(builder);

			public AddressesRow NewAddressesRow() => (AddressesRow)NewRow();

			public void AddAddressesRow(AddressesRow row) => Rows.Add(row);
		}

		public class VehiclesDataTable : Table<VehiclesRow>
		{
			public VehiclesDataTable() : base("Vehicles")
			{
			}

			protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new VehiclesRow(builder);

			public VehiclesRow NewVehiclesRow() => (VehiclesRow)NewRow();

			public void AddVehiclesRow(VehiclesRow row) => Rows.Add(row);
		}

		public class UsersDataTable : Table<UsersRow>
		{
			public UsersDataTable() : base("Users")
			{
			}

			protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new UsersRow(builder);

			public UsersRow NewUsersRow() => (UsersRow)NewRow();

			public void AddUsersRow(UsersRow row) => Rows.Add(row);
		}

		public class ItemsDataTable : Table<ItemsRow>
		{
			public ItemsDataTable() : base("Items")
			{
			}

			protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new ItemsRow(builder);

			public ItemsRow NewItemsRow() => (ItemsRow)NewRow();

			public void AddItemsRow(ItemsRow row) => Rows.Add(row);
		}

		public class OrdersDataTable : Table<OrdersRow>
		{
			public OrdersDataTable() : base("Orders")
			{
			}

			protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new OrdersRow(builder);

			public OrdersRow NewOrdersRow() => (OrdersRow)NewRow();

			public void AddOrdersRow(OrdersRow row) => Rows.Add(row);
		}

		public class CustomersRow : DataRow
		{
			internal CustomersRow(DataRowBuilder builder) : base(builder)
			{
			}

			/// <summary>
			/// These getters cast without checking for null, so reading a column that holds DBNull
			/// throws InvalidCastException. Only VehiclesRow reads nulls as empty text.
			/// </summary>
			public string AccountNumber { get => ((string)this["AccountNumber"]); set => this["AccountNumber"] = value; }
			public string Name { get => ((string)this["Name"]); set => this["Name"] = value; }
			public string VIN { get => ((string)this["VIN"]); set => this["VIN"] = value; }
			public string TaxCode { get => ((string)this["TaxCode"]); set => this["TaxCode"] = value; }
			public string TaxNumber { get => ((string)this["TaxNumber"]); set => this["TaxNumber"] = value; }
			public string Email { get => ((string)this["Email"]); set => this["Email"] = value; }
			public bool OpenInvoice { get => ((bool)this["OpenInvoice"]); set => this["OpenInvoice"] = value; }
		}

		public class AddressesRow : DataRow
		{
			internal AddressesRow(DataRowBuilder builder) : base(builder)
			{
			}

			public string CustomerAccountNumber { get => ((string)this["CustomerAccountNumber"]); set => this["CustomerAccountNumber"] = value; }
			public string Type { get => ((string)this["Type"]); set => this["Type"] = value; }
			public string Street1 { get => ((string)this["Street1"]); set => this["Street1"] = value; }
			public string Street2 { get => ((string)this["Street2"]); set => this["Street2"] = value; }
			public string SuburbCity { get => ((string)this["SuburbCity"]); set => this["SuburbCity"] = value; }
			public string State { get => ((string)this["State"]); set => this["State"] = value; }
			public string PostalCode { get => ((string)this["PostalCode"]); set => this["PostalCode"] = value; }
			public string Country { get => ((string)this["Country"]); set => this["Country"] = value; }
			public string PhoneNumber { get => ((string)this["PhoneNumber"]); set => this["PhoneNumber"] = value; }
			public string FaxNumber { get => ((string)this["FaxNumber"]); set => this["FaxNumber"] = value; }
		}

		/// <summary>
		/// The vehicle details have no default: an unset one reads as the empty string and its
		/// IsXxxNull() is true.
		/// </summary>
		public class VehiclesRow : DataRow
		{
			internal VehiclesRow(DataRowBuilder builder) : base(builder)
			{
			}

			public string VIN { get => text("VIN"); set => this["VIN"] = value; }
			public string RegistrationNumber { get => text("RegistrationNumber"); set => this["RegistrationNumber"] = value; }
			public string ChassisNumber { get => text("ChassisNumber"); set => this["ChassisNumber"] = value; }
			public string SidoNumber { get => text("SidoNumber"); set => this["SidoNumber"] = value; }
			public string VehicleLine { get => text("VehicleLine"); set => this["VehicleLine"] = value; }
			public string ModelCode { get => text("ModelCode"); set => this["ModelCode"] = value; }
			public string BuildDate { get => text("BuildDate"); set => this["BuildDate"] = value; }
			public bool IsVINNull() => IsNull("VIN");
			public bool IsRegistrationNumberNull() => IsNull("RegistrationNumber");
			public bool IsChassisNumberNull() => IsNull("ChassisNumber");
			public bool IsSidoNumberNull() => IsNull("SidoNumber");
			public bool IsVehicleLineNull() => IsNull("VehicleLine");
			public bool IsModelCodeNull() => IsNull("ModelCode");
			public bool IsBuildDateNull() => IsNull("BuildDate");

			/// <summary>
			/// Turns DBNull into the empty string, so callers that need to tell unset from empty
			/// must use the IsXxxNull() methods.
			/// </summary>
			private string text(string column) => IsNull(column) ? string.Empty : (string)this[column];
		}

		public class UsersRow : DataRow
		{
			internal UsersRow(DataRowBuilder builder) : base(builder)
			{
			}

			public string Name { get => ((string)this["Name"]); set => this["Name"] = value; }
			public string Password { get => ((string)this["Password"]); set => this["Password"] = value; }
			public string SalesId { get => ((string)this["SalesId"]); set => this["SalesId"] = value; }
		}

		public class ItemsRow : DataRow
		{
			internal ItemsRow(DataRowBuilder builder) : base(builder)
			{
			}

			public string Number { get => ((string)this["Number"]); set => this["Number"] = value; }
			public string Description { get => ((string)this["Description"]); set => this["Description"] = value; }
			public bool MasterFile { get => ((bool)this["MasterFile"]); set => this["MasterFile"] = value; }
			public string Bin1 { get => ((string)this["Bin1"]); set => this["Bin1"] = value; }
			public string Bin2 { get => ((string)this["Bin2"]); set => this["Bin2"] = value; }
			public string StockBin1 { get => ((string)this["StockBin1"]); set => this["StockBin1"] = value; }
			public string StockBin2 { get => ((string)this["StockBin2"]); set => this["StockBin2"] = value; }
			public string AlternateNumber { get => ((string)this["AlternateNumber"]); set => this["AlternateNumber"] = value; }
			public string AlternateStock { get => ((string)this["AlternateStock"]); set => this["AlternateStock"] = value; }
			/// <summary>
			/// Prices and percentages are held as double, so sums of them can carry binary rounding
			/// error.
			/// </summary>
			public double Price { get => ((double)this["Price"]); set => this["Price"] = value; }
			public double TaxPercentage { get => ((double)this["TaxPercentage"]); set => this["TaxPercentage"] = value; }
			public double AdjustmentPercentage { get => ((double)this["AdjustmentPercentage"]); set => this["AdjustmentPercentage"] = value; }
			public string LocalPartNumber { get => ((string)this["LocalPartNumber"]); set => this["LocalPartNumber"] = value; }
		}

		public class OrdersRow : DataRow
		{
			internal OrdersRow(DataRowBuilder builder) : base(builder)
			{
			}

			public string Number { get => ((string)this["Number"]); set => this["Number"] = value; }
			public bool Closed { get => ((bool)this["Closed"]); set => this["Closed"] = value; }
			public bool Cancelled { get => ((bool)this["Cancelled"]); set => this["Cancelled"] = value; }
		}
	}
}
