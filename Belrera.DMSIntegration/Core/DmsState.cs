/*
 * Tracks one DMS connection's activation, connection, logon and logged-out-by-others flags, and
 * works out which actions are allowed by combining them with a capabilities set. That set is
 * either passed in or looked up by connection type in StaticCapabilitiesFactory. Every flag change
 * goes through SetFieldAndFireChange, which restarts a one-second one-shot timer while
 * StateChanged has subscribers. When the timer fires, RaiseStateChanged compares the flags with a
 * snapshot from the last notification, so a burst of changes yields one event and a change undone
 * within the delay yields none. Changing IsConnected clears logon, and IsLoggedOn can only hold
 * true while connected and when logon is required.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.Core;

public class DmsState : IDmsState, IDmsCapabilities
{
    protected bool isConnected;
    protected bool isLoggedOn;
    protected bool isLoggedOutByOthers;
    protected bool isActive;
    protected bool canReceiveDMSMessage;

    protected readonly IDmsCapabilities capabilities;

    /// <summary>
    /// Shallow copy taken just before each raised event; it stays null until the first one, so the
    /// first timer tick with subscribers always raises.
    /// </summary>
    protected DmsState lastState;
    /// <summary>
    /// Created disabled and only ever armed as one-shot, never periodic.
    /// </summary>
    private System.Threading.Timer updateChangeTimer;
    private const int updateChangeDelay = 1000;

    public DmsState(string connectionName, DmsConnectionTypes connectionType, string providerName = null, IDmsCapabilities capabilities = null)
    {
        ConnectionName = connectionName;
        RealConnectionType = connectionType;
        ProviderName = providerName;
        ConnectionType = connectionType.GetDisplayValue();
        // With no capabilities given, an unlisted connection type ends up with NoCapabilities.
        this.capabilities = capabilities ?? StaticCapabilitiesFactory.Instance.GetStaticCapabilities(connectionType);
        updateChangeTimer = new System.Threading.Timer(RaiseStateChanged, null, Timeout.Infinite, Timeout.Infinite);
    }

    public DmsState(DmsConnection settings, IDmsCapabilities capabilities)
        : this(settings.Name, settings.GetConnectionType(), settings.WebServiceProviderName, capabilities)
    {
    }

    public DmsConnectionTypes RealConnectionType { get; private set; }
    public string ConnectionType { get; }
    public string ConnectionName { get; private set; }
    public string ProviderName { get; private set; }

    public bool SupportConnect => capabilities.SupportConnect;
    public bool SupportDisconnect => capabilities.SupportDisconnect;
    public bool RequireLogon => capabilities.RequireLogon;
    public bool SupportMultiSessions => capabilities.SupportMultiSessions;
    public bool SupportDMSInitiatedMessage => capabilities.SupportDMSInitiatedMessage;
    public bool SupportTransfer => capabilities.SupportTransfer;
    public bool SupportInquiryOnParts => capabilities.SupportInquiryOnParts;
    public bool SupportInquiryOnCustomers => capabilities.SupportInquiryOnCustomers;
    public bool SupportInquiryOnVehicles => capabilities.SupportInquiryOnVehicles;
    public bool SupportExportOrders => capabilities.SupportExportOrders;
    public bool RequireActivation => capabilities.RequireActivation;

    public bool IsActive
    {
        get => isActive;
        set => SetFieldAndFireChange(ref isActive, value);
    }

    public bool IsConnected
    {
        get => isConnected;
        set
        {
            // Runs only on a real change, so both connecting and disconnecting clear logon.
            if (SetFieldAndFireChange(ref isConnected, value))
            {
                IsLoggedOn = false;
            }
        }
    }

    public bool IsLoggedOn
    {
        // The getter masks the stored field: isLoggedOn may still be true after a disconnect, but
        // this reports false.
        get => IsConnected && RequireLogon && isLoggedOn;
        set
        {
            // For example, connected with RequireLogon false and value true gives realValue false,
            // so logon stays off.
            var realValue = IsConnected && RequireLogon && value;

            // Compares with the raw field, so the reset below happens only on a real transition to
            // logged on.
            if (realValue == isLoggedOn)
            {
                return;
            }

            if (realValue)
            {
                // Cukup udah logged on, kalau logged off berikutnya mau signal pesan logged out oleh yang lain juga silakan
                isLoggedOutByOthers = false;
            }

            SetFieldAndFireChange(ref isLoggedOn, realValue);
        }
    }

    public bool CanActivate
    {
        // Expanding !CanLogon shows that, when logon is required, activation needs the raw
        // isLoggedOn flag set; without required logon only DMS-initiated message support matters.
        get { return SupportDMSInitiatedMessage && (!RequireLogon || !CanLogon); }
    }

    public bool CanChangeDms => true;

    public bool CanExportOrders => CanDoWhenLoggedOn(c => c.SupportExportOrders);
    public bool CanTransfer => CanDoWhenLoggedOn(c => c.SupportTransfer);
    public bool CanInquireOnParts => CanDoWhenLoggedOn(c => c.SupportInquiryOnParts);
    public bool CanInquireOnCustomers => CanDoWhenLoggedOn(c => c.SupportInquiryOnCustomers);
    public bool CanInquireOnVehicles => CanDoWhenLoggedOn(c => c.SupportInquiryOnVehicles);
    /// <summary>
    /// These four read the raw fields, not the masked IsLoggedOn getter.
    /// </summary>
    public bool CanConnect => isConnected == false && capabilities.SupportConnect;
    public bool CanDisconnect => capabilities.SupportDisconnect && isConnected;
    public bool CanLogon => capabilities.RequireLogon && !isLoggedOn;
    public bool CanLogOff => RequireLogon && isLoggedOn;

    /// <summary>
    /// Returns true only when the value changed; with no subscriber at that moment no notification
    /// is scheduled, and a later subscriber hears nothing until the next change.
    /// </summary>
    protected bool SetFieldAndFireChange<T>(ref T field, T value)
    {
        if (EqualityComparer<T>.Default.Equals(field, value))
        {
            return false;
        }

        field = value;

        // RaiseStateChanged(); di asynch biar nonblocking kalau aduh seperti Tools satu dan dua. Tidak boleh nunggu model dikirim ke view kalau mau dapat model lain...
        if (StateChanged != null)
        {
            // Each call pushes the due time back by the full delay, so steady changes keep
            // deferring the event.
            updateChangeTimer.Change(updateChangeDelay, Timeout.Infinite);
        }

        return true;
    }

    /// <summary>
    /// Matches the timer callback signature and runs on a thread-pool thread, so StateChanged
    /// handlers run there too.
    /// </summary>
    protected void RaiseStateChanged(object state = null)
    {
        if (StateChanged != null && !EqualsLast())
        {
            lastState = (DmsState) MemberwiseClone();
            StateChanged(this, new EventArgs());
        }
    }

    /// <summary>
    /// Virtual so a subclass can add its own fields to the comparison.
    /// </summary>
    protected virtual bool EqualsLast()
    {
        return Equals(lastState);
    }

    protected bool Equals(DmsState lastState)
    {
        // Names, provider and capabilities are not compared, so changing only those never raises
        // StateChanged.
        return lastState != null
               && lastState.isActive == isActive
               && lastState.isConnected == isConnected
               && lastState.isLoggedOn == isLoggedOn
               && lastState.isLoggedOutByOthers == isLoggedOutByOthers
            ;
    }

    public bool CanDoWhenLoggedOn(Func<IDmsCapabilities, bool> capabilitiesSelector)
    {
        // For example, connected but not yet logged on with RequireLogon true returns false
        // whatever the selector says.
        if (isConnected && (!RequireLogon || isLoggedOn))
        {
            return capabilitiesSelector(capabilities);
        }

        return false;
    }

    public event EventHandler StateChanged;

    public bool ShouldAutoLogonWhenLoggedOut => capabilities.RequireLogon && (capabilities.SupportMultiSessions || !isLoggedOutByOthers);
    public bool CanReceiveDMSMessage => capabilities.SupportDMSInitiatedMessage && isConnected;

    public void LogoutByOthers()
    {
        // Only a logged-on, single-session connection that needs logon and receives DMS messages
        // can be logged out by others.
        if (!IsLoggedOn || !RequireLogon || !SupportDMSInitiatedMessage || SupportMultiSessions)
        {
            return;
        }

        // The flag is set before logging off; the IsLoggedOn setter clears it only on logon, so it
        // stays true and ShouldAutoLogonWhenLoggedOut turns false.
        SetFieldAndFireChange(ref isLoggedOutByOthers, true);
        IsLoggedOn = false;
    }

    public bool IsListeningMode => capabilities.IsListeningMode;
}
