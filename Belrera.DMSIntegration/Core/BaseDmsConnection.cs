using System;
using System.Xml.XPath;
using Belrera.Analytics;
using Belrera.Common;
using Belrera.DMSIntegration.BOM;
using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.Core {
  /// <summary>
  /// Base class for Custom and Legacy connections that represents a connection to a DMS system.
  /// </summary>
  public abstract class BaseDmsConnection {
    protected DmsConnection settings;
    protected IIntegrationView integrationView;

    /// <summary>
    /// Base behaviour claims only transfer support. Inquiry, finalise and connection methods here
    /// report Success without contacting any DMS, so callers must check the Has* flags rather than
    /// the result.
    /// </summary>
    public abstract IDmsState State { get; }

    public abstract IntegrationResult Transfer(Order order);

    public BaseDmsConnection(DmsConnection settings, IIntegrationView integrationView) {
      this.settings = settings;
      this.integrationView = integrationView;
    }

    /// <summary>
    /// Gets the unique identifier associated with this connection.
    /// </summary>
    public string ConnectionUniqueId { get { return settings.ConnectionSettings[0].UniqueId; } }

    /// <summary>
    /// Gets the display name of the DMS connection.
    /// </summary>
    public string ConnectionName { get { return settings.ConnectionSettings[0].Name; } }

    public virtual string AlternateConnectionForTransferID { get; set; }

    #region Public Read-Only Properties.
    
    public DmsConnection Settings { get { return settings; } }
    public virtual bool HasTransfer { get { return true; } }
    public virtual bool HasFinalise { get { return false; } }
    public virtual bool HasCustomerInquiry { get { return false; } }
    public virtual bool HasPartInquiry { get { return false; } }
    public virtual bool HasVehicleInquiry { get { return false; } }

    public virtual bool IntegratedDmsPricing { get { return false; } }
    public virtual DmsOrderTypeCollection DmsOrderTypes { get { return null; } }
    public virtual bool IsLoggedOn { get { return false; } }
    public virtual bool AutomaticPartInquiry { get { return false; } }
    public virtual bool UseAlternateConnectionForTransfer { get { return false; } }
    public virtual bool SupportStateRestore { get { return false; } }
    #endregion

    #region IDmsConnection Methods

    public virtual IntegrationResult CustomerInquiry(string sessionId, string searchAccountNumber, 
    string searchName, string searchFirstName, string searchLastName, string searchVIN, 
    string searchRegistrationNumber = "") {
      return new IntegrationResult(IntegrationReturnCodes.Success);
    }

    public virtual IntegrationResult CurrentCustomersInquiry(string searchSessionId) {
      // Empty criteria across the board, including the registration number.
      return CustomerInquiry(searchSessionId, "", "", "", "", "", "");
    }

    public virtual IntegrationResult PartInquiry(string sessionId, string accountNumber, string franchiseKey, PartItems parts) {
      return new IntegrationResult(IntegrationReturnCodes.Success);
    }

    public virtual IntegrationResult VehicleInquiry(string searchRegoNumber, string searchVIN, string searchChassis, string searchSIDO) {
      return new IntegrationResult(IntegrationReturnCodes.Success);
    }

    public virtual IntegrationResult Finalise(bool finalise) {
      return new IntegrationResult(IntegrationReturnCodes.Success);
    }

    #endregion IDmsConnection Methods

    #region IForDmiPlugIn Methods

    /// <summary>
    /// Reports ValidationErrors, not Success, so an unimplemented export is never taken as done.
    /// </summary>
    public virtual IntegrationResult ExportOrder(XPathNavigator messageData) {
      return new IntegrationResult(IntegrationReturnCodes.ValidationErrors, "Not Supported", null);
    }

    #endregion IDmsConnection Methods

    #region Activation-Deactivation Methods

    /// <summary>
    /// This method is designed to be used as a generic initialisation point where optional connection initialisation activities can occur. It is designed to be optionally
    /// initialised by the factory method, but development can use it as desired. Note - once the developer has explictly overridden this method, the framework will no longer initialise
    /// the adaptor's settings by invoking the uiBindings.
    /// </summary>
    public virtual void Activate() { }

    /// <summary>
    /// Deactivate the connection - restore resources as required.
    /// </summary>
    public virtual void Deactivate() { }

    #endregion Activation-Deactivation Methods

    #region Connect - Disconnect

    /// <summary>
    /// Called before connect.  If required this will pop the servers config dialog.
    /// </summary>
    public virtual IntegrationResult Connect() {
      return new IntegrationResult(IntegrationReturnCodes.Success);
    }

    /// <summary>
    /// Disconnect the DMS Connection, also called when the Settings are closed.
    /// </summary>
    public virtual IntegrationResult Disconnect() {
      return new IntegrationResult(IntegrationReturnCodes.Success);
    }

    /// <summary>
    /// Attempts to log onto the DMS system
    /// </summary>
    public virtual IntegrationResult LogOn(string username, string password) {
      return new IntegrationResult(IntegrationReturnCodes.Success);
    }

    /// <summary>
    /// Attempts to log off from the DMS system
    /// </summary>
    /// <param name="sessionId"> Session ID returned from the Logon() method.</param>
    public virtual IntegrationResult LogOff(string sessionId, string username, string password) {
      return new IntegrationResult(IntegrationReturnCodes.Success);
    }
    #endregion Methods

    /// <summary>
    /// Pairs with SupportStateRestore, which is false here. Callers should check that flag before
    /// restoring.
    /// </summary>
    public virtual void RestoreState(IDmsState state) {
      throw new NotSupportedException();
    }
  }
}
