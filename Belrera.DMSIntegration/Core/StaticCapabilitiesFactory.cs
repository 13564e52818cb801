/*
 * Maps each DMS connection type to a fixed capability set and hands these out through a lazily
 * created single instance. The sets are records, several built from others with with-expressions,
 * so each lists only what differs from its base. Create reads the connection type from connection
 * settings and uses the same table lookup as GetStaticCapabilities. Connection types missing from
 * the table get NoCapabilities.
 */
using System;
using System.Collections.Generic;
using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.Core;

public class StaticCapabilitiesFactory : ICapabilitiesFactory
{
    /// <summary>
    /// With PublicationOnly, racing first calls may each run the constructor, but all callers get
    /// the one stored instance.
    /// </summary>
    private static readonly Lazy<StaticCapabilitiesFactory> _instance = new Lazy<StaticCapabilitiesFactory>(() => new StaticCapabilitiesFactory(), System.Threading.LazyThreadSafetyMode.PublicationOnly);

    public static readonly DmsCapabilities NoCapabilities = new DmsCapabilities
    {
        RequireActivation = false, RequireLogon = false, SupportConnect = false, SupportDisconnect = false,
        SupportDMSInitiatedMessage = false, SupportExportOrders = false, SupportInquiryOnCustomers = false,
        SupportInquiryOnParts = false, SupportInquiryOnVehicles = false, SupportMultiSessions = false,
        SupportTransfer = false
    };

    /// <summary>
    /// Starts from all-false, so only multi-session and transfer are on.
    /// </summary>
    public static readonly DmsCapabilities NoLogonOrDmsMessageTransferOnlyCapabilities = NoCapabilities with { SupportMultiSessions = true, SupportTransfer = true };

    public static readonly DmsCapabilities LogonDmsMessageMultisessionCapabilities = new DmsCapabilities
    {
        RequireActivation = true, RequireLogon = true, SupportConnect = false, SupportDisconnect = false,
        SupportDMSInitiatedMessage = true, SupportExportOrders = false, SupportInquiryOnCustomers = true,
        SupportInquiryOnParts = true, SupportInquiryOnVehicles = true, SupportMultiSessions = true, SupportTransfer = true
    };

    /// <summary>
    /// Same as the multisession set except only one session is allowed.
    /// </summary>
    public static readonly DmsCapabilities LogonDmsMessageUnisessionCapabilities = LogonDmsMessageMultisessionCapabilities with { SupportMultiSessions = false };

    public static readonly DmsCapabilities NoLogonButDmsMessageCapabilities = LogonDmsMessageMultisessionCapabilities with { RequireLogon = false };

    /// <summary>
    /// The only set here that turns listening mode on.
    /// </summary>
    public static readonly DmsCapabilities NoLogonListeningDmsMessageCapabilities = NoLogonButDmsMessageCapabilities with { IsListeningMode = true };

    /// <summary>
    /// Keeps no logon, DMS messages, transfer and activation from its base, adds order export and
    /// drops all three inquiries.
    /// </summary>
    public static readonly DmsCapabilities SsmFileCapabilities = NoLogonButDmsMessageCapabilities with
    {
        SupportExportOrders = true, SupportInquiryOnCustomers = false, SupportInquiryOnParts = false, SupportInquiryOnVehicles = false
    };
    /// <summary>
    /// Connect, disconnect and logon without DMS-initiated messages.
    /// </summary>
    public static readonly DmsCapabilities ConnectLogonButNoDmsMessageCapabilities = LogonDmsMessageMultisessionCapabilities with { SupportConnect = true, SupportDisconnect = true, SupportDMSInitiatedMessage = false };

    /// <summary>
    /// No logon and no DMS-initiated messages; transfer plus parts and customer inquiry remain.
    /// </summary>
    public static readonly DmsCapabilities DefaultWebServiceCapabilities = NoLogonButDmsMessageCapabilities with { SupportInquiryOnVehicles = false, SupportDMSInitiatedMessage = false };

    /// <summary>
    /// Static initializers run in textual order, so every set must be declared above this table and
    /// above any set derived from it, or null values get in.
    /// </summary>
    private static readonly Dictionary<DmsConnectionTypes, IDmsCapabilities> _staticCapabilities = new Dictionary<DmsConnectionTypes, IDmsCapabilities>
    {
        { DmsConnectionTypes.BatchFileDelimited, NoLogonOrDmsMessageTransferOnlyCapabilities },
        { DmsConnectionTypes.BatchFileFixed, NoLogonOrDmsMessageTransferOnlyCapabilities },
        { DmsConnectionTypes.KeystrokeBatch, NoLogonOrDmsMessageTransferOnlyCapabilities },
        { DmsConnectionTypes.KeystrokeLineByLine, NoLogonOrDmsMessageTransferOnlyCapabilities },
        { DmsConnectionTypes.MmpConnectToServer, LogonDmsMessageMultisessionCapabilities },
        { DmsConnectionTypes.MmpFileTransfer, LogonDmsMessageUnisessionCapabilities },
        { DmsConnectionTypes.MmpListenForConnection, NoLogonListeningDmsMessageCapabilities },
        { DmsConnectionTypes.SsmFileTransfer, SsmFileCapabilities },
        { DmsConnectionTypes.SsmKeystrokeBatch, NoLogonOrDmsMessageTransferOnlyCapabilities },
        { DmsConnectionTypes.SsmKeystrokeLineByLine, NoLogonOrDmsMessageTransferOnlyCapabilities }
    };

    public static StaticCapabilitiesFactory Instance => _instance.Value;

    private StaticCapabilitiesFactory()
    {
            
    }

    public IDmsCapabilities Create(DmsConnection connectionSettings)
    {
        // Passes KeystrokeLineByLine to GetConnectionType, while the DmsState constructor uses the
        // form without an argument.
        var connectionType = connectionSettings.GetConnectionType(DmsConnectionTypes.KeystrokeLineByLine);
        return GetStaticCapabilities(connectionType);
    }
        
    /// <summary>
    /// The returned sets are shared static instances, not copies.
    /// </summary>
    public IDmsCapabilities GetStaticCapabilities(DmsConnectionTypes connectionType)
    {
        // ReSharper disable once InvertIf
        if (!_staticCapabilities.TryGetValue(connectionType, out var capabilities))
        {
            return NoCapabilities;
        }

        return capabilities;
    }
}
