namespace Belrera.DMSIntegration.Core
{
  /// <summary>
  /// Highest level setup which controls the UI and integration integration Dms Control.
  /// </summary>
  public interface IDmsCapabilities
  {
    /// <summary>
    /// Whether user is able to connect.
    /// </summary>
    bool SupportConnect { get; }
    /// <summary>
    /// Whether user is able to disconnect or log off.
    /// </summary>
    bool SupportDisconnect { get; }
    /// <summary>
    /// Whether user requires to login into DMS or use current DMS session.
    /// </summary>
    bool RequireLogon { get; }
    /// <summary>
    /// Whether multiple sessions are logged onto DMS at the same time.
    /// </summary>
    bool SupportMultiSessions { get; }
    /// <summary>
    /// Whether we can receive messages initiated by DMS
    /// </summary>
    bool SupportDMSInitiatedMessage { get; }
    /// <summary>
    /// Whether transfers are enabled for this DMS Provider
    /// </summary>
    bool SupportTransfer { get; }
    /// <summary>
    /// Whether we can get parts information for this
    /// DMS provider
    /// </summary>
    bool SupportInquiryOnParts { get; }
    /// <summary>
    /// Whether we can get customer information
    /// </summary>
    bool SupportInquiryOnCustomers { get; }
    /// <summary>
    /// Whether we can get vehicle information
    /// </summary>
    bool SupportInquiryOnVehicles { get; }
    /// <summary>
    /// Whether we can export the order. The order may not be able
    /// to be exported because of HO/Individual franchise flag
    /// </summary>
    bool SupportExportOrders { get; }
    /// <summary>
    /// Some providers needs to be activated manually by the user (e.g: Web Services). 
    /// This flags means if this provider supports activation.
    /// </summary>
    bool RequireActivation { get; }
    /// <summary>
    /// Some providers use server "listening" mode. This flag determines if this is one.
    /// </summary>
    bool IsListeningMode { get; }    
  }
}
