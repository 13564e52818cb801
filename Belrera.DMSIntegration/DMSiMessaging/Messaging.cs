/*
 * Defines the values of the dmsimessage type attribute and the interfaces that wire message
 * processing, sending and activation callbacks together, plus the capability description exchanged
 * with client applications. ISender is the outbound channel: plain sends return a success flag,
 * and the wait variant returns the peer's reply. IProcessMessages builds replies to incoming XML
 * and builds or interprets DMS-initiated messages for one message version. DMSiCapabilities
 * compares a client's declared capabilities against fixed minimums and reports why communication
 * must stop.
 */
using Belrera.Common;
using Belrera.DMSIntegration.BOM;
using Belrera.DMSIntegration.Core;
using Belrera.DMSIntegration.Data;
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using SysXPath = System.Xml.XPath;

namespace Belrera.DMSIntegration.DMSiMessaging
{
    /// <summary>
    /// Values matched against the type attribute of the dmsimessage root element; ReverseProcessor
    /// compares LogOnMessageType to decide when to record the logon message version.
    /// </summary>
    public static class DMSiMessageTypes
    {
        public const string ActivateType = "activate";
        public const string ConnectionListMessageType = "connectionlist";
        public const string ConnectMessageType = "connect";
        public const string CustomerInquiryMessageType = "customerinquiry";
        public const string DisconnectMessageType = "disconnect";
        public const string ExchangeCapabilitiesType = "exchangecapabilities";
        public const string FinaliseOrderMessageType = "finaliseorder";
        public const string FindLocalAppMessageType = "findlocalapp";
        public const string GetCurrentCustomersMessageType = "getcurrentcustomers";
        public const string GetDmsCapabilitiesType = "getdmscapabilities";
        public const string HeartBeatMessageType = "heartbeat";
        public const string LogOffMessageType = "logoff";
        public const string LogOnMessageType = "logon";
        public const string OrderTransferMessageType = "ordertransfer";
        public const string PartInquiryMessageType = "partinquiry";
        public const string SsmQuoteExportMessageType = "ssmquoteexport";
        public const string SsmVehicleTransferMessageType = "ssmvehicletransfer";
        public const string StartNewOrderMessageType = "startneworder";
        public const string StartNewOrderRequestMessageType = "startneworderrequest";
        public const string StateUpdateMessageType = "stateupdate";
        public const string UserRequestMessageType = "userrequest";
        public const string VehicleInquiryMessageType = "vehicleinquiry";
    }

    public interface ISender
    {
        bool SendMessage(SysXPath.XPathNavigator message);

        bool SendDmsInitiatedMessage(SysXPath.XPathNavigator message);

        /// <summary>
        /// ReverseProcessor treats a null return as "no reply": the event stays unhandled and the
        /// caller gets false or an empty answer.
        /// </summary>
        SysXPath.XPathNavigator SendDmsInitiatedMessageAndWait(SysXPath.XPathNavigator message);
    }

    public interface IDmsMessageCallBacks
    {
        bool Activate();
        void UpdateClientCapabilities(ClientCapabilities clientCapabilities);
        /// <summary>
        /// Checked by ReverseProcessor before every DMS-initiated prompt; when false the event is
        /// marked unhandled and nothing is sent.
        /// </summary>
        bool IsLatestActivated { get; }
    }

    /// <summary>
    /// One implementation serves one message version, which it reports through MessageVersion;
    /// ReverseProcessor caches instances keyed by that version.
    /// </summary>
    public interface IProcessMessages
    {
        SysXPath.XPathNavigator ProcessMessage(SysXPath.XPathNavigator message);

        SysXPath.XPathNavigator CreateStateUpdate(IDmsState state);

        SysXPath.XPathNavigator CreateStartNewOrderRequest();

        bool InterpretStartNewOrderRequestReply(SysXPath.XPathNavigator reply);

        SysXPath.XPathNavigator CreateStartNewOrder(Customer customer, OrderActionData orderActionData);

        SysXPath.XPathNavigator CreateUserRequest(UserRequestQuestionTypes userRequestQuestionTypes, string title, string[] options);

        string InterpretUserRequestReply(SysXPath.XPathNavigator reply);

        SysXPath.XPathNavigator CreateSsmVehicleTransfer(string vehicleTransferData);

        decimal MessageVersion { get; }
    }
}

namespace Belrera.DMSIntegration.Core
{
    [DataContract(Namespace ="")]
    public class DMSiCapabilities
    {
        /// <summary>
        /// Lazy with a factory delegate builds the single instance on first read of Current, and by
        /// default only once even under concurrent first access.
        /// </summary>
        private static Lazy<DMSiCapabilities> _current = new Lazy<DMSiCapabilities>(() => new DMSiCapabilities());

        public static DMSiCapabilities Current => _current.Value;

        private DMSiCapabilities()
        {
            this.MinimumDMSiVersionBackwardCompatible = new Version("8.0.0.0");
        }

        /// <summary>
        /// The empty private setter gives DataContractSerializer the setter it needs for a data
        /// member while discarding any deserialized value, so the getter always returns the fixed
        /// value.
        /// </summary>
        [DataMember]
        public BuildInfo BuildInfo { get => BuildInfo.Instance; private set { } }

        [DataMember]
        public decimal LatestMessageVersion { get => 1.4m; private set { } }

        [DataMember]
        public decimal MinimumMessageVersionAccepted { get => 1.0m; private set { } }

        [IgnoreDataMember, XmlIgnore]
        public Version MinimumDMSiVersionBackwardCompatible { get; }

        [DataMember(Name = nameof(MinimumDMSiVersionBackwardCompatible))]
        public string MinimumDMSiVersionBackwardCompatibleString { get => this.MinimumDMSiVersionBackwardCompatible.ToString(); private set { } }

        public (bool CanCommunicate, string CommunicationStopReason) CheckCompatibility(ClientCapabilities appCapabilities)
        {
            var minimumDmsiVersionCheck = this.MinimumDMSiVersionBackwardCompatible <= appCapabilities.DMSiVersionExpecting;
            // Message versions below 1.4 pass regardless of SupportUnisession; 1.4 or higher pass
            // only when the client supports unisession.
            var supportUnisessionForNewerMessageVersion = appCapabilities.SupportedMessageVersion < 1.4m || appCapabilities.SupportUnisession;
            return (
                CanCommunicate: minimumDmsiVersionCheck && supportUnisessionForNewerMessageVersion,
                CommunicationStopReason: !minimumDmsiVersionCheck 
                        ? "DMSi version too old!" 
                        : !supportUnisessionForNewerMessageVersion ? "Must support unisession after message version 1.4!" : string.Empty
                );
        }
    }
}
