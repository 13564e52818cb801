using System;
using System.Data;
using System.IO;

namespace Belrera.DMSIntegration.Data
{
	/// <summary>
	/// Typed DataSet holding the settings of one DMS connection. The tables' columns (names, types,
	/// defaults and order) come from DmsConnection.xsd, which is embedded in this assembly.
	/// </summary>
	public partial class DmsConnection : DataSet, IUniqueConnectionId
	{
		/// <summary>
		/// Shared by every table of every DmsConnection. It is read from the embedded xsd once and
		/// after that only read, so the tables never parse the schema themselves.
		/// </summary>
		private static DataSet schemaSet;

		/// <summary>
		/// Each table takes its columns from the shared schema by table name, so every name passed
		/// to Table&lt;TRow&gt; must exist in the xsd with the same spelling.
		/// </summary>
		public DmsConnection()
		{
			DataSetName = "DmsConnection";
			Namespace = "http://tempuri.org/DmsConnection.xsd";
			Tables.Add(new ConnectionSettingsDataTable());
			Tables.Add(new FieldDataTable());
			Tables.Add(new MmpSettingsDataTable());
			Tables.Add(new MmpUserSettingsDataTable());
			Tables.Add(new WebServiceSettingsDataTable());
			Tables.Add(new KeystrokeSettingsDataTable());
			Tables.Add(new BatchFileSettingsDataTable());
			Tables.Add(new SsmFileTransferSettingsDataTable());
		}

		// Looked up by name, so they still bind after Clone/Copy and ReadXml.
		public ConnectionSettingsDataTable ConnectionSettings => (ConnectionSettingsDataTable)Tables["ConnectionSettings"];
		public FieldDataTable Field => (FieldDataTable)Tables["Field"];
		public MmpSettingsDataTable MmpSettings => (MmpSettingsDataTable)Tables["MmpSettings"];
		public MmpUserSettingsDataTable MmpUserSettings => (MmpUserSettingsDataTable)Tables["MmpUserSettings"];
		public WebServiceSettingsDataTable WebServiceSettings => (WebServiceSettingsDataTable)Tables["WebServiceSettings"];
		public KeystrokeSettingsDataTable KeystrokeSettings => (KeystrokeSettingsDataTable)Tables["KeystrokeSettings"];
		public BatchFileSettingsDataTable BatchFileSettings => (BatchFileSettingsDataTable)Tables["BatchFileSettings"];
		public SsmFileTransferSettingsDataTable SsmFileTransferSettings => (SsmFileTransferSettingsDataTable)Tables["SsmFileTransferSettings"];

		/// <summary>
		/// Null while the connection has no settings row yet (a new connection in the wizard, whose
		/// row is added on Finish; the MMP presenters compare other connections' ids with it).
		/// </summary>
		public string UniqueId => ConnectionSettings.Count > 0 ? ConnectionSettings[0].UniqueId : null;

		/// <summary>
		/// Reads the first settings row without the Count check that UniqueId has, so it needs a
		/// connection whose settings row already exists.
		/// </summary>
		public string Name => ConnectionSettings[0].Name;

		/// <summary>
		/// Null for connections without web service settings (every type but WebServices).
		/// </summary>
		public string WebServiceProviderName => WebServiceSettings.Count > 0 ? WebServiceSettings[0].Provider : null;

		/// <summary>
		/// Hides DataSet.Copy so callers get the typed set. The cast relies on DataSet.Copy
		/// creating the copy as an instance of the runtime type.
		/// </summary>
		public new DmsConnection Copy()
		{
			return (DmsConnection)base.Copy();
		}

		/// <summary>
		/// Loads into a local and assigns schemaSet only after ReadXmlSchema returns, so a failed
		/// read leaves schemaSet null and the next call tries again.
		/// </summary>
		private static DataSet schema()
		{
			if (schemaSet == null)
			{
				DataSet loaded = new DataSet();
				// The resource name is the default namespace plus the file name. Renaming or
				// moving the xsd changes it, and GetManifestResourceStream then returns null.
				using (Stream stream = typeof(DmsConnection).Assembly.GetManifestResourceStream("Belrera.DMSIntegration.Data.DmsConnection.xsd"))
				{
					// Only the schema is read: this gives empty tables with the xsd's column
					// names, types and defaults, and no rows.
					loaded.ReadXmlSchema(stream);
				}
				schemaSet = loaded;
			}
			return schemaSet;
		}

		/// <summary>
		/// Every table of this set derives from this class, so all of them take their columns from
		/// the one shared schema instead of declaring them in code.
		/// </summary>
		public class Table<TRow> : TypedDataTable<TRow> where TRow : DataRow
		{
			/// <summary>
			/// The first table built anywhere triggers the load of the xsd.
			/// </summary>
			protected Table(string tableName) : base(tableName, schema())
			{
			}
		}

		public class ConnectionSettingsDataTable : Table<ConnectionSettingsRow>
		{
			public ConnectionSettingsDataTable() : base("ConnectionSettings")
			{
			}

			/// <summary>
			/// DataTable.NewRow and rows loaded into the table go through this override, which
			/// makes them typed rows; the casts in the NewXxxRow helpers depend on it.
			/// </summary>
			protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new ConnectionSettingsRow(builder);

			public ConnectionSettingsRow AddConnectionSettingsRow(string Name, bool IsDefault, string ConnectionType, string UniqueId)
			{
				// The values are passed positionally to AddRow, so the argument order must follow
				// the column order of this table in the xsd.
				return AddRow(Name, IsDefault, ConnectionType, UniqueId);
			}
		}

		public class FieldDataTable : Table<FieldRow>
		{
			public FieldDataTable() : base("Field")
			{
			}

			protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new FieldRow(builder);

			/// <summary>
			/// The new row is detached and already holds the schema defaults; it belongs to the
			/// table only after AddFieldRow.
			/// </summary>
			public FieldRow NewFieldRow() => (FieldRow)NewRow();

			public void AddFieldRow(FieldRow row) => Rows.Add(row);
		}

		public class MmpSettingsDataTable : Table<MmpSettingsRow>
		{
			public MmpSettingsDataTable() : base("MmpSettings")
			{
			}

			protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new MmpSettingsRow(builder);

			public MmpSettingsRow NewMmpSettingsRow() => (MmpSettingsRow)NewRow();

			public void AddMmpSettingsRow(MmpSettingsRow row) => Rows.Add(row);
		}

		public class MmpUserSettingsDataTable : Table<MmpUserSettingsRow>
		{
			public MmpUserSettingsDataTable() : base("MmpUserSettings")
			{
			}

			protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new MmpUserSettingsRow(builder);

			public DataColumn UserColumn => Columns["User"];

			public MmpUserSettingsRow NewMmpUserSettingsRow() => (MmpUserSettingsRow)NewRow();

			public void AddMmpUserSettingsRow(MmpUserSettingsRow row) => Rows.Add(row);

			/// <summary>
			/// PortNumber is a ushort, which limits it to 0 to 65535 by type before it reaches the
			/// row.
			/// </summary>
			public MmpUserSettingsRow AddMmpUserSettingsRow(string User, string SalesmanId, string HostName, ushort PortNumber)
			{
				return AddRow(User, SalesmanId, HostName, PortNumber);
			}
		}

		public class WebServiceSettingsDataTable : Table<WebServiceSettingsRow>
		{
			public WebServiceSettingsDataTable() : base("WebServiceSettings")
			{
			}

			protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new WebServiceSettingsRow(builder);

			public WebServiceSettingsRow NewWebServiceSettingsRow() => (WebServiceSettingsRow)NewRow();

			public void AddWebServiceSettingsRow(WebServiceSettingsRow row) => Rows.Add(row);
		}

		public class KeystrokeSettingsDataTable : Table<KeystrokeSettingsRow>
		{
			public KeystrokeSettingsDataTable() : base("KeystrokeSettings")
			{
			}

			protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new KeystrokeSettingsRow(builder);

			/// <summary>
			/// All sixteen values are passed positionally to AddRow, so this order must stay in
			/// step with the KeystrokeSettings columns in the xsd.
			/// </summary>
			public KeystrokeSettingsRow AddKeystrokeSettingsRow(string ApplicationPath, string CommandLineArguments, string WindowTitle, bool ExactMatch, bool MatchCase, bool SendKeysUsing, string SendKeysUsingMethod, bool DelayKeystrokesBy, int DelayKeystrokesByAmount, bool InitiateTransferAutomatically, bool HideTransferList, bool DeleteLineAfterTransfer, string WindowMode, bool DoNotLaunchApplication, string DoNotLaunchApplicationMessage, bool DisableTransferAll)
			{
				return AddRow(ApplicationPath, CommandLineArguments, WindowTitle, ExactMatch, MatchCase, SendKeysUsing, SendKeysUsingMethod, DelayKeystrokesBy, DelayKeystrokesByAmount, InitiateTransferAutomatically, HideTransferList, DeleteLineAfterTransfer, WindowMode, DoNotLaunchApplication, DoNotLaunchApplicationMessage, DisableTransferAll);
			}
		}

		public class BatchFileSettingsDataTable : Table<BatchFileSettingsRow>
		{
			public BatchFileSettingsDataTable() : base("BatchFileSettings")
			{
			}

			protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new BatchFileSettingsRow(builder);

			public BatchFileSettingsRow AddBatchFileSettingsRow(string FileName, string FolderLocation, int TextEncoding, bool RemoveDoubleByteCharacters, string CustomRules, bool AppendToFile)
			{
				return AddRow(FileName, FolderLocation, TextEncoding, RemoveDoubleByteCharacters, CustomRules, AppendToFile);
			}
		}

		public class SsmFileTransferSettingsDataTable : Table<SsmFileTransferSettingsRow>
		{
			public SsmFileTransferSettingsDataTable() : base("SsmFileTransferSettings")
			{
			}

			protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new SsmFileTransferSettingsRow(builder);

			public SsmFileTransferSettingsRow NewSsmFileTransferSettingsRow() => (SsmFileTransferSettingsRow)NewRow();

			public void AddSsmFileTransferSettingsRow(SsmFileTransferSettingsRow row) => Rows.Add(row);
		}

		public class ConnectionSettingsRow : DataRow
		{
			/// <summary>
			/// Internal, so code outside this assembly gets rows only through the table's NewRow or
			/// AddRow helpers.
			/// </summary>
			internal ConnectionSettingsRow(DataRowBuilder builder) : base(builder)
			{
			}

			/// <summary>
			/// Each getter casts the stored value directly, so reading a column that holds DBNull
			/// throws InvalidCastException; only KeystrokeSettingsRow offers IsNull checks, and
			/// only for three columns.
			/// </summary>
			public string Name { get => ((string)this["Name"]); set => this["Name"] = value; }
			public bool IsDefault { get => ((bool)this["IsDefault"]); set => this["IsDefault"] = value; }
			public string ConnectionType { get => ((string)this["ConnectionType"]); set => this["ConnectionType"] = value; }
			public string UniqueId { get => ((string)this["UniqueId"]); set => this["UniqueId"] = value; }
		}

		public class FieldRow : DataRow
		{
			internal FieldRow(DataRowBuilder builder) : base(builder)
			{
			}

			public int SequenceNumber { get => ((int)this["SequenceNumber"]); set => this["SequenceNumber"] = value; }
			public string Group { get => ((string)this["Group"]); set => this["Group"] = value; }
			public bool IsInquiry { get => ((bool)this["IsInquiry"]); set => this["IsInquiry"] = value; }
			public string FieldType { get => ((string)this["FieldType"]); set => this["FieldType"] = value; }
			public string CustomText { get => ((string)this["CustomText"]); set => this["CustomText"] = value; }
			public int CharacterCode { get => ((int)this["CharacterCode"]); set => this["CharacterCode"] = value; }
			public string SpecialKeyOption { get => ((string)this["SpecialKeyOption"]); set => this["SpecialKeyOption"] = value; }
			public bool IsSpecialKeyShift { get => ((bool)this["IsSpecialKeyShift"]); set => this["IsSpecialKeyShift"] = value; }
			public bool IsSpecialKeyCtrl { get => ((bool)this["IsSpecialKeyCtrl"]); set => this["IsSpecialKeyCtrl"] = value; }
			public bool IsSpecialKeyAlt { get => ((bool)this["IsSpecialKeyAlt"]); set => this["IsSpecialKeyAlt"] = value; }
			public int Delay { get => ((int)this["Delay"]); set => this["Delay"] = value; }
			public bool IsFixedWidth { get => ((bool)this["IsFixedWidth"]); set => this["IsFixedWidth"] = value; }
			public int FixedWidthSize { get => ((int)this["FixedWidthSize"]); set => this["FixedWidthSize"] = value; }
			public bool IsFixedWidthLayout { get => ((bool)this["IsFixedWidthLayout"]); set => this["IsFixedWidthLayout"] = value; }
			public string LayoutAlignTo { get => ((string)this["LayoutAlignTo"]); set => this["LayoutAlignTo"] = value; }
			public string LayoutPadWith { get => ((string)this["LayoutPadWith"]); set => this["LayoutPadWith"] = value; }
			public bool IsFormatWith { get => ((bool)this["IsFormatWith"]); set => this["IsFormatWith"] = value; }
			public string FormatWithOption { get => ((string)this["FormatWithOption"]); set => this["FormatWithOption"] = value; }
			public bool IsChangeCase { get => ((bool)this["IsChangeCase"]); set => this["IsChangeCase"] = value; }
			public bool IsChangeCaseToLower { get => ((bool)this["IsChangeCaseToLower"]); set => this["IsChangeCaseToLower"] = value; }
		}

		public class MmpSettingsRow : DataRow
		{
			internal MmpSettingsRow(DataRowBuilder builder) : base(builder)
			{
			}

			public string Version { get => ((string)this["Version"]); set => this["Version"] = value; }
			public int TextEncoding { get => ((int)this["TextEncoding"]); set => this["TextEncoding"] = value; }
			public bool AutomaticPartInquiry { get => ((bool)this["AutomaticPartInquiry"]); set => this["AutomaticPartInquiry"] = value; }
			public bool IntegrateDMSPricingInOrderList { get => ((bool)this["IntegrateDMSPricingInOrderList"]); set => this["IntegrateDMSPricingInOrderList"] = value; }
			public int InquiryResultsLimit { get => ((int)this["InquiryResultsLimit"]); set => this["InquiryResultsLimit"] = value; }
			public int InquiryTimeout { get => ((int)this["InquiryTimeout"]); set => this["InquiryTimeout"] = value; }
			public bool UniquePortPerUser { get => ((bool)this["UniquePortPerUser"]); set => this["UniquePortPerUser"] = value; }
			public string ListeningPort { get => ((string)this["ListeningPort"]); set => this["ListeningPort"] = value; }
			public string Server { get => ((string)this["Server"]); set => this["Server"] = value; }
			public string ServerPort { get => ((string)this["ServerPort"]); set => this["ServerPort"] = value; }
			public string ImportFolderLocation { get => ((string)this["ImportFolderLocation"]); set => this["ImportFolderLocation"] = value; }
			public string ImportFileName { get => ((string)this["ImportFileName"]); set => this["ImportFileName"] = value; }
			public string ExportFolderLocation { get => ((string)this["ExportFolderLocation"]); set => this["ExportFolderLocation"] = value; }
			public string ExportFileName { get => ((string)this["ExportFileName"]); set => this["ExportFileName"] = value; }
			public bool FileTransferUseTimer { get => ((bool)this["FileTransferUseTimer"]); set => this["FileTransferUseTimer"] = value; }
			public string LogonDetails { get => ((string)this["LogonDetails"]); set => this["LogonDetails"] = value; }
			public string Username { get => ((string)this["Username"]); set => this["Username"] = value; }
			public string Password { get => ((string)this["Password"]); set => this["Password"] = value; }
			public bool AutomaticLogon { get => ((bool)this["AutomaticLogon"]); set => this["AutomaticLogon"] = value; }
			public string StartSequence { get => ((string)this["StartSequence"]); set => this["StartSequence"] = value; }
			public string EndSequence { get => ((string)this["EndSequence"]); set => this["EndSequence"] = value; }
			public string FieldSequence { get => ((string)this["FieldSequence"]); set => this["FieldSequence"] = value; }
			public string RepeatingFieldSequence { get => ((string)this["RepeatingFieldSequence"]); set => this["RepeatingFieldSequence"] = value; }
			public string RecordSequence { get => ((string)this["RecordSequence"]); set => this["RecordSequence"] = value; }
			public string RepeatingRecordSequence { get => ((string)this["RepeatingRecordSequence"]); set => this["RepeatingRecordSequence"] = value; }
		}

		public class MmpUserSettingsRow : DataRow
		{
			internal MmpUserSettingsRow(DataRowBuilder builder) : base(builder)
			{
			}

			public string User { get => ((string)this["User"]); set => this["User"] = value; }
			public string SalesmanId { get => ((string)this["SalesmanId"]); set => this["SalesmanId"] = value; }
			public string HostName { get => ((string)this["HostName"]); set => this["HostName"] = value; }
			/// <summary>
			/// Read back with a ushort cast, so the column type in the xsd must be unsignedShort or
			/// the getter throws.
			/// </summary>
			public ushort PortNumber { get => ((ushort)this["PortNumber"]); set => this["PortNumber"] = value; }
		}

		public class WebServiceSettingsRow : DataRow
		{
			internal WebServiceSettingsRow(DataRowBuilder builder) : base(builder)
			{
			}

			public string DMSName { get => ((string)this["DMSName"]); set => this["DMSName"] = value; }
			public string Provider { get => ((string)this["Provider"]); set => this["Provider"] = value; }
			public string ManufacturerCode { get => ((string)this["ManufacturerCode"]); set => this["ManufacturerCode"] = value; }
			public string ProviderSetting { get => ((string)this["ProviderSetting"]); set => this["ProviderSetting"] = value; }
			public string OrderTransferConnection { get => ((string)this["OrderTransferConnection"]); set => this["OrderTransferConnection"] = value; }
			public bool OrderTransferConnectionVisible { get => ((bool)this["OrderTransferConnectionVisible"]); set => this["OrderTransferConnectionVisible"] = value; }
			public bool UseProxyServer { get => ((bool)this["UseProxyServer"]); set => this["UseProxyServer"] = value; }
			public string ProxyServerURI { get => ((string)this["ProxyServerURI"]); set => this["ProxyServerURI"] = value; }
			public string ProxyServerPort { get => ((string)this["ProxyServerPort"]); set => this["ProxyServerPort"] = value; }
			public string ProxyUser { get => ((string)this["ProxyUser"]); set => this["ProxyUser"] = value; }
			public string ProxyPassword { get => ((string)this["ProxyPassword"]); set => this["ProxyPassword"] = value; }
		}

		public class KeystrokeSettingsRow : DataRow
		{
			internal KeystrokeSettingsRow(DataRowBuilder builder) : base(builder)
			{
			}

			public string ApplicationPath { get => ((string)this["ApplicationPath"]); set => this["ApplicationPath"] = value; }
			public string CommandLineArguments { get => ((string)this["CommandLineArguments"]); set => this["CommandLineArguments"] = value; }
			public string WindowTitle { get => ((string)this["WindowTitle"]); set => this["WindowTitle"] = value; }
			public bool ExactMatch { get => ((bool)this["ExactMatch"]); set => this["ExactMatch"] = value; }
			public bool MatchCase { get => ((bool)this["MatchCase"]); set => this["MatchCase"] = value; }
			public bool SendKeysUsing { get => ((bool)this["SendKeysUsing"]); set => this["SendKeysUsing"] = value; }
			public string SendKeysUsingMethod { get => ((string)this["SendKeysUsingMethod"]); set => this["SendKeysUsingMethod"] = value; }
			public bool DelayKeystrokesBy { get => ((bool)this["DelayKeystrokesBy"]); set => this["DelayKeystrokesBy"] = value; }
			public int DelayKeystrokesByAmount { get => ((int)this["DelayKeystrokesByAmount"]); set => this["DelayKeystrokesByAmount"] = value; }
			public bool InitiateTransferAutomatically { get => ((bool)this["InitiateTransferAutomatically"]); set => this["InitiateTransferAutomatically"] = value; }
			public bool HideTransferList { get => ((bool)this["HideTransferList"]); set => this["HideTransferList"] = value; }
			public bool DeleteLineAfterTransfer { get => ((bool)this["DeleteLineAfterTransfer"]); set => this["DeleteLineAfterTransfer"] = value; }
			public string WindowMode { get => ((string)this["WindowMode"]); set => this["WindowMode"] = value; }
			public bool DoNotLaunchApplication { get => ((bool)this["DoNotLaunchApplication"]); set => this["DoNotLaunchApplication"] = value; }
			public string DoNotLaunchApplicationMessage { get => ((string)this["DoNotLaunchApplicationMessage"]); set => this["DoNotLaunchApplicationMessage"] = value; }
			public bool DisableTransferAll { get => ((bool)this["DisableTransferAll"]); set => this["DisableTransferAll"] = value; }
			/// <summary>
			/// Call these before reading the matching properties; the getters themselves have no
			/// DBNull check.
			/// </summary>
			public bool IsDoNotLaunchApplicationNull() => IsNull("DoNotLaunchApplication");
			public bool IsDoNotLaunchApplicationMessageNull() => IsNull("DoNotLaunchApplicationMessage");
			public bool IsDisableTransferAllNull() => IsNull("DisableTransferAll");
		}

		public class BatchFileSettingsRow : DataRow
		{
			internal BatchFileSettingsRow(DataRowBuilder builder) : base(builder)
			{
			}

			public string FileName { get => ((string)this["FileName"]); set => this["FileName"] = value; }
			public string FolderLocation { get => ((string)this["FolderLocation"]); set => this["FolderLocation"] = value; }
			public int TextEncoding { get => ((int)this["TextEncoding"]); set => this["TextEncoding"] = value; }
			public bool RemoveDoubleByteCharacters { get => ((bool)this["RemoveDoubleByteCharacters"]); set => this["RemoveDoubleByteCharacters"] = value; }
			public string CustomRules { get => ((string)this["CustomRules"]); set => this["CustomRules"] = value; }
			public bool AppendToFile { get => ((bool)this["AppendToFile"]); set => this["AppendToFile"] = value; }
		}

		public class SsmFileTransferSettingsRow : DataRow
		{
			internal SsmFileTransferSettingsRow(DataRowBuilder builder) : base(builder)
			{
			}

			public bool EnableVehicleTransfer { get => ((bool)this["EnableVehicleTransfer"]); set => this["EnableVehicleTransfer"] = value; }
			public string ImportFolderLocation { get => ((string)this["ImportFolderLocation"]); set => this["ImportFolderLocation"] = value; }
			public string ImportFileName { get => ((string)this["ImportFileName"]); set => this["ImportFileName"] = value; }
			public string ImportFileType { get => ((string)this["ImportFileType"]); set => this["ImportFileType"] = value; }
			public int TextEncoding { get => ((int)this["TextEncoding"]); set => this["TextEncoding"] = value; }
			public string ExportFolderLocation { get => ((string)this["ExportFolderLocation"]); set => this["ExportFolderLocation"] = value; }
		}
	}
}
