/*
 * Resolves a display string for each DmsConnectionTypes value by reading the
 * ConnectionTypeDisplayValueAttribute on the matching enum field through reflection. Each answer
 * is cached in a shared concurrent dictionary, so the reflection runs once per value. The rest is
 * a flat table of constants: element, attribute and field-name strings, message log formatting
 * fragments, log file names and a few numeric defaults. Because these are const fields, their
 * values are copied into calling code when it is compiled.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;

namespace Belrera.DMSIntegration.Data
{
    public static class ConnectionTypeDisplayValueExtension
    {
        /// <summary>
        /// Shared by all threads and never cleared, so it holds one entry per distinct value ever
        /// passed in, including undeclared integers cast to the enum, which all map to "unknown".
        /// </summary>
        private static ConcurrentDictionary<DmsConnectionTypes, string> _map = new ConcurrentDictionary<DmsConnectionTypes, string>();

        public static string GetDisplayValue(this DmsConnectionTypes type)
        {
            // If two threads ask for the same uncached value at once, GetOrAdd may run the factory
            // twice, but only one result is stored; the reflection lookup gives the same string
            // each time, so either result is correct.
            return _map.GetOrAdd(type, key => GetDisplayValueCore(key));
        }

        private static string GetDisplayValueCore(DmsConnectionTypes connectionType)
        {
            Type type = typeof(DmsConnectionTypes);
            // ToString gives the member name for a declared value, which GetField matches; a cast
            // integer with no declared member formats as digits, so no public static field matches
            // and field is null.
            var field = type.GetField(connectionType.ToString(), BindingFlags.Static | BindingFlags.Public);
            var attribute = field?.GetCustomAttribute<ConnectionTypeDisplayValueAttribute>();
            // A missing field, a field without the attribute, or a null DisplayValue all fall back
            // to "unknown", and that fallback is cached like any other result.
            return attribute?.DisplayValue ?? "unknown";
        }
    }

    /// <summary>
    /// AllowMultiple = false limits each field to one instance, which GetCustomAttribute&lt;T&gt;
    /// depends on, since it throws AmbiguousMatchException when it finds more than one.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class ConnectionTypeDisplayValueAttribute : Attribute
    {
        public ConnectionTypeDisplayValueAttribute(string displayValue)
        {
            this.DisplayValue = displayValue;
        }

        public string DisplayValue { get; set; }
    }

    public class Constants
    {
        /// <summary>
        /// Start, Field, Record and RepeatRecord each end with a line break and three tabs, so
        /// whatever follows any of them starts at the same indent; End closes with a line break
        /// instead.
        /// </summary>
        public const string MessageLogStart = "\r\n\t\t<START>\r\n\t\t\t"; //message log is displayed with tabs, new lines and carriage return to facilitate ease of use
        public const string MessageLogEnd = "<END>\r\n"; //message log is displayed with tabs, new lines and carriage return to facilitate ease of use
        public const string MessageLogField = "\r\n\t\t\t"; //message log is displayed with tabs, new lines and carriage return to facilitate ease of use
        public const string MessageLogRecord = "\r\n\t\t\t<ENDRECORD>\r\n\t\t\t"; //message log is displayed with tabs, new lines and carriage return to facilitate ease of use
        /// <summary>
        /// This is the only log fragment without a line break, so repeated field values stay on one
        /// line, separated by tabs.
        /// </summary>
        public const string MessageLogRepeatField = "\t";
        public const string MessageLogRepeatRecord = "\r\n\t\t\t<ENDREPEATINGRECORD>\r\n\t\t\t"; //message log is displayed with tabs, new lines and carriage return to facilitate ease of use

        public const string DMSMessageLogFile = "MMP_DMS_Messages.txt";
        public const string MCMessageLogFile = "MMP_Microcat_Messages.txt";
        public const string CombinedMessageLogFile = "MMP_Combined_Messages.txt";
        public const string MCMessageLogFolder = "MMP";


        public const int WaitListeningTimeout = 10000;
        public const int MessageHistoryQueueSize = 20;

        public const string RuleAttribute = "@@rule#";
        public const string SequenceSourceAttribute = "@@sequencenumber";
        /// <summary>
        /// VerbSourceAttribute and RequestTransactionSourceAttribute are VerbAttribute and
        /// TransactionNumberAttribute with a single '@' prefix, while the rule and sequence keys
        /// use '@@'; if the plain names change, these spellings must change with them.
        /// </summary>
        public const string VerbSourceAttribute = "@verb";
        public const string UserResponse = "userresponse";
        public const string RequestTransactionSourceAttribute = "@transactionnumber";

        public const string ErrorStatus = "errorstatus";
        public const string MaximumRecordsToReturn = "maximumrecordstoreturn";

        public const string Action = "action";
        public const string ActionText = "actiontext";
        public const string Question = "question";
        public const string QuestionTitle = "questiontitle";
        public const string QuestionResponse = "questionresponse";
        /// <summary>
        /// Question types are plain ints rather than an enum, so any int can be passed where a
        /// question type is expected; only 0 and 1 have names here.
        /// </summary>
        public const int QuestionTypeFixed = 0;
        public const int QuestionTypeRequestInformation = 1;
        public const string InformationLength = "informationlength";

        public const string ItemResults = "itemresults";
        public const string VehicleRecords = "vehiclerecords";
        public const string OrderItemList = "orderitemlist";

        public const string OrderTransferItemDescriptionField = "description";

        public const string NameAttribute = "name";
        public const string RecordNameAttribute = "recordname";
        public const string SystemInquiryRequiredAttribute = "systeminquiryrequired";
        public const string VersionAttribute = "version";
        public const string MessageVerbAttribute = "messageverb";
        public const string DescriptionAttribute = "description";
        public const string DefaultAttribute = "default";
        public const string FormatAttribute = "format";
        public const string DefaultValueAttribute = "defaultvalue";
        public const string VerbAttribute = "verb";
        public const string IdAttribute = "id";
        public const string TypeAttribute = "type";
        public const string MaximumLengthAttribute = "maximumlength";

        public const string MinimumValueAttribute = "minimum";
        public const string MaximumValueAttribute = "maximum";

        public const string SourceAttribute = "source";
        public const string TransactionNumberAttribute = "transactionnumber";
        public const string MessageAtrribute = "messageattribute";
        public const string ValueRequiredAtrribute = "valuerequired";
        public const string ValueAttribute = "value";
        public const string ModeAttribute = "mode";
        public const string OptionAttribute = "option";
        public const string CodeAttribute = "code";

        public const string ValueElement = "value";
        public const string SettingsElement = "settings";
        public const string SettingElement = "setting";
        public const string ProtocolsElement = "protocols";
        public const string ProtocolElement = "protocol";

        public const string DelimitersElement = "delimiters";
        public const string DelimiterElement = "delimiter";

        public const string MessageElement = "message";
        public const string RuleElement = "rule";
        public const string ResultElement = "result";
        public const string SourceElement = "source";
        public const string FieldsElement = "fields";
        public const string MessagesElement = "messages";
        public const string MessageGroupElement = "messagegroup";

        public const string MessageElementSearch = "//message";

        /// <summary>
        /// ValueElement, ValueAttribute and ValueElementSearch all equal "value", and
        /// SourceElement, SourceAttribute and SourceElementSearch all equal "source", so each can
        /// be changed without the others.
        /// </summary>
        public const string ValueElementSearch = "value";
        public const string SourceElementSearch = "source";

        // Return Data Values

        public const string LoggedOn = "loggedon";

        // Fields
        public const string RuleFieldEmpty = "fieldempty";
        public const string RuleFieldEmptyTrueOption = "true";
        public const string RuleFieldEmptyFalseOption = "false";


        // Parameters
        public const string RuleParameterChoice = "parameterchoice";

        public const string TCPIPProtocol = "tcpip";
        public const string FTPProtocol = "ftp";

        /// <summary>
        /// NaN is unequal to every value, itself included, so x == NoValue is always false; use
        /// double.IsNaN to test for it.
        /// </summary>
        public const double NoValue = double.NaN;
        public const string UserNameKey = "username";
        public const string PasswordKey = "password";

        public const string InquiryTypeField = "inquirytype";
        public const string InquiryTextField = "inquirytext";
        public const string CustomerNameField = "customername";
        public const string PartNumberField = "partnumber";

        public const string FranchiseField = "franchise";
        public const string FranchiseCode = "franchisecode";
        public const string CustomerAccountNumberField = "customeraccountnumber";
        /// <summary>
        /// The six price levels follow one pattern, pricelevelnameN, priceexctaxN and priceinctaxN
        /// for N from 1 to 6, so another level would need three new constants in the same form.
        /// </summary>
        public const string PriceField1Name = "pricelevelname1";
        public const string PriceField1Exc = "priceexctax1";
        public const string PriceField1Inc = "priceinctax1";
        public const string PriceField2Name = "pricelevelname2";
        public const string PriceField2Exc = "priceexctax2";
        public const string PriceField2Inc = "priceinctax2";
        public const string PriceField3Name = "pricelevelname3";
        public const string PriceField3Exc = "priceexctax3";
        public const string PriceField3Inc = "priceinctax3";
        public const string PriceField4Name = "pricelevelname4";
        public const string PriceField4Exc = "priceexctax4";
        public const string PriceField4Inc = "priceinctax4";
        public const string PriceField5Name = "pricelevelname5";
        public const string PriceField5Exc = "priceexctax5";
        public const string PriceField5Inc = "priceinctax5";
        public const string PriceField6Name = "pricelevelname6";
        public const string PriceField6Exc = "priceexctax6";
        public const string PriceField6Inc = "priceinctax6";

        /// <summary>
        /// Unlike the numbered levels, the customer-specific keys use different stems for the name
        /// and for the two prices.
        /// </summary>
        public const string CustomerPriceFieldName = "customerprice";
        public const string CustomerPriceExcTax = "customerspecificpriceexctax";
        public const string CustomerPriceIncTax = "customerspecificpriceinctax";

        public const string CustomerRecordsField = "customerrecords";
        public const string RecordCountField = "recordcount";
        public const string RecordField = "record";
        public const string AccountNumberAttribute = "accountnumber";

        public const string SalesmanID = "salesmanidnumber";

        // Order
        public const string OrderType = "ordertype";
        public const string OrderNumber = "ordernumber";
        public const string PickingSlipNumber = "pickingslipnumber";
        public const string SalesId = "salesid";
        public const string HostName = "hostname";

        /// <summary>
        /// Both defaults are doubles, the same type as NoValue, and whole numbers such as 9999 and
        /// 20 are stored exactly as doubles.
        /// </summary>
        public const double DefaultMaximumRecordsToReturn = 9999;
        public const double DefaultTimeOut = 20;
    }
}
