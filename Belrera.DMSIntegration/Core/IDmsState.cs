using System;
using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.Core
{
  /// <summary>
  /// Live state of the DMS. Rules are applied 
  /// based on the state. 
  //  Each integration provider must return a state object determining
  //  what can be done with the dms. This means DMS UI buttons,
  //  and other actions (export, transfers, authorise etc)
  /// </summary>
  public interface IDmsState : IDmsCapabilities
  {
    /// <summary>
    /// Event to fire when state changes
    /// </summary>
    event EventHandler StateChanged;

    /// <summary>
    /// Fires when you are logged out by another user
    /// </summary>
    void LogoutByOthers();
    /// <summary>
    /// Checks if the state (i.e: user is logged on) and action
    /// capability (e.g: if user can do transfer?)
    /// </summary>
    /// <param name="capabilitySelector"></param>
    /// <returns></returns>
    bool CanDoWhenLoggedOn( Func<IDmsCapabilities,bool> capabilitySelector );
    /// <summary>
    /// Determines whether a transfer can take place.
    /// </summary>
    bool CanTransfer { get; }
    /// <summary>
    /// Determines whether an inquiry on parts is possible
    /// </summary>
    bool CanInquireOnParts { get; }
    /// <summary>
    /// Determines whether an inquiry on customers is possible
    /// </summary>
    bool CanInquireOnCustomers { get; }
    /// <summary>
    /// Determines whether an inquiry on vehicles is possible
    /// </summary>
    bool CanInquireOnVehicles { get; }    
    /// <summary>
    /// Determines whether user is able to connect.
    /// </summary>
    bool CanConnect { get; }
    /// <summary>
    /// Determines whether user is able to disconnect. 
    /// Does not determine whether user is logged on.
    /// </summary>
    bool CanDisconnect { get; }
    /// <summary>
    /// Determines whether user is able to log into dms.
    /// User must be connected for this to be true.
    /// </summary>
    bool CanLogon { get; }
    /// <summary>
    /// Determines whether user is able to log out of dms.
    /// User must be logged on for this to be true.
    /// In listening mode you cannot log of if in a worksheet.
    /// </summary>
    bool CanLogOff { get; }
    /// <summary>
    /// Determines whether the user can change DMS,
    /// This will only be set to false if there is a problem
    /// changing between different DMS Providers.
    /// </summary>
    bool CanChangeDms { get; }
    /// <summary>
    /// Gets the connection type of the selected DMS Provider
    /// </summary>
    string ConnectionType { get; }
    /// <summary>
    /// Gets the connection name of the selected DMS Provider
    /// </summary>
    string ConnectionName { get; }
    /// <summary>
    /// Gets the DMS Provider name from its data file.
    /// </summary>
    string ProviderName { get; }
    /// <summary>
    /// Whether user is able to export orders. 
    /// This determines whether export buttons are enabled.
    /// </summary>
    bool CanExportOrders { get; }

    /// <summary>
    /// Some providers (like web services need) to be logged in manually when 
    /// you quit the account. Others don't require this.
    /// </summary>
    bool ShouldAutoLogonWhenLoggedOut { get; }

    /// <summary>
    /// Only used for DMS Providers that require activation (like web services).
    /// They must be started with the "connect..." type command
    /// </summary>
    bool IsActive { get; }
    /// <summary>
    /// Connection state. The CanLogon documentation above says logon is only possible while this is
    /// true.
    /// </summary>
    bool IsConnected { get; }
    /// <summary>
    /// Logon state. The CanLogOff documentation requires this to be true, and CanDoWhenLoggedOn
    /// combines this state with a selected capability.
    /// </summary>
    bool IsLoggedOn { get; }

    /// <summary>
    /// Live flag for receiving DMS-initiated messages. It differs from the
    /// SupportDMSInitiatedMessage capability inherited from IDmsCapabilities, which says whether a
    /// provider supports such messages at all; this one reflects whether it is possible right now.
    /// </summary>
    bool CanReceiveDMSMessage { get; }
    /// <summary>
    /// Is the DMS currently able to activate.
    /// </summary>
    bool CanActivate { get; }

  }
}
