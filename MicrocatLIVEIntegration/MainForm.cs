/*
 * Runs as a hidden, off-screen form whose tray icon and context menu are the whole UI, in one of
 * two modes picked by the constructor flag. In service-client mode it checks and starts a local
 * Windows service, asks for credentials, and keeps Start/Stop items and icon colour in step with a
 * watched RAG state file. In standalone mode it opens a TCP socket server per listening port and
 * one HTTP/HTTPS WCF host for all HTTP and HTTPS ports, reopening them when the active connection
 * changes. Construction order matters: the view manager and port mapping come first, then login
 * and service start, menus, translation, the STOMP connection, and finally listeners. The tray
 * menu's test entries are rebuilt on every opening and carry a ConnectionContext in Tag, which the
 * click handler uses to send a sample order. SocketServers and httpServer are shared by the
 * listener setup, shutdownSocketServers and Dispose.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Configuration;
using System.Drawing;
using System.Linq;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ComponentModel;
using System.Data;
using System.Reflection;
using System.Threading;
using System.Xml;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.ServiceProcess;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

using Belrera.Analytics;
using Belrera.Common;
using Belrera.Common.Communications;
using Belrera.Common.Languages;
using Belrera.Common.UI;
using Belrera.DMSIntegration.BOM;
using Belrera.DMSIntegration.Core;
using Belrera.DMSIntegration.Data;
using Belrera.DMSIntegration.DMSiHTTPMessaging;
using Belrera.DMSIntegration.DMSiMessaging;
using Belrera.DMSIntegration.DMSiStompMessaging;
using Belrera.DMSIntegration.DMSiStompMessaging.Connectivity;
using Belrera.DMSIntegration.MMP;
using Belrera.DMSIntegration.OrderMessaging;
using Belrera.DMSIntegration.UI;
using Belrera.DMSIntegration.UI.SetupWizard;
using Belrera.DMSIntegration.XmlSockets;

namespace MicrocatLIVEIntegration
{
  public class MainForm : Form
  {
    /// <summary>
    /// Counts tray-icon re-show ticks; timerDisplayIcon_Tick disables the timer once this reaches
    /// 4.
    /// </summary>
    private int numberOfAttemptsToMakeIconVisible = 0;
    private IntegrationViewManager mainIntegrationViewManager;
    /// <summary>
    /// Non-null only while a login dialog is open, which is how ChallengeCredentials detects a
    /// second request arriving during an open dialog.
    /// </summary>
    private ZENNETRALoginForm _loginForm;
    /// <summary>
    /// Passed to the login form; Log In and Refresh set it false before prompting, and each token
    /// challenge sets it from whether the user confirmed.
    /// </summary>
    private bool _autoLoginWhenPossible = true;
    /// <summary>
    /// True makes this process a client of the local service, so no socket or HTTP listeners are
    /// opened here; false hosts the listeners in-process.
    /// </summary>
    private bool _connectToDMSiService = false;
    /// <summary>
    /// Read from the DMSiEnabled app setting (default true); ConfigureListener uses it to choose
    /// DMSiSocketServer or OrderSocketServer for each port.
    /// </summary>
    private bool dmsiEnabled;

    #region Widget Management: Create, Activate WidgetProperty 
    /// <summary>
    /// Created only in service-client mode, so SetupClientSpecificMenus(true) and ragStateChanged
    /// rely on that mode being active.
    /// </summary>
    private RAGState ragState;
    private const string RAGStateFileName = "servicestate.rag";
    /// <summary>
    /// Used when the ServiceName app setting is absent, by both GetServiceState and
    /// SetServiceState.
    /// </summary>
    private const string ServiceNameDefault = "RenneLia 8 Service";
    /// <summary>
    /// Keyed by listening port text; entries are replaced on each reconfiguration but not removed,
    /// and shutdownSocketServers stops every value.
    /// </summary>
    private Dictionary<string, XmlSocketServer> _socketServers;
    private Dictionary<string, XmlSocketServer> SocketServers
    {
      get
      {
        if (_socketServers == null)
        {
          _socketServers = new Dictionary<string, XmlSocketServer>();
        }

        return _socketServers;
      }
    }

    /// <summary>
    /// Ports are appended on every ConfigureHttpwcfListener run; nothing shown here removes them.
    /// </summary>
    private List<string> _HTTPWCFServerPorts;
    private List<string> HTTPWCFServerPorts
    {
      get
      {
        if (_HTTPWCFServerPorts == null)
        {
          _HTTPWCFServerPorts = new List<string>();
        }

        return _HTTPWCFServerPorts;
      }
    }

    #region SendWinMessage to First Instance
    protected override void WndProc(ref System.Windows.Forms.Message message)
    {
      // The settings window is opened on the SingleInstance message, and the message is still
      // passed on to the base handler.
      if (message.Msg == SingleInstance.WM_SHOWFIRSTINSTANCE)
      {
        showSettings();
      }
      base.WndProc(ref message);
    }

    /// <summary>
    /// The same request where there are no window messages (Mono): SingleInstance's signal file.
    /// </summary>
    public void ShowFirstInstance()
    {
      showSettings();
    }
    #endregion

    /// <summary>
    /// One host covers every HTTP and HTTPS base address; it is stopped before being replaced and
    /// by shutdownSocketServers.
    /// </summary>
    private HttpWCFServer httpServer;

    public delegate bool ChangeActiveConnectionDelegate(string franchise, bool shutdown);

    public MainForm(List<string> arguments, bool connectToDmSiService)
    {
      // Any exception in the steps below is logged and shown in a dialog instead of being
      // rethrown, so later steps are skipped but the form is still constructed.
      try
      {
        this._connectToDMSiService = connectToDmSiService;
        InitializeComponent();

        this.Text = Application.ProductName;

        Log.Info.Write(string.Format("Starting {0}", Application.ProductName));
        Log.Info.Write(string.Format("Version {0}", Application.ProductVersion));

        GoogleAnalyticsTracker.TrackAppView(Application.ProductName, Application.ProductVersion, "Launching");
        GoogleAnalyticsTracker.TrackAppEvent(Application.ProductName, DMSiApplication.EventCategory.DMSiMenu, System.Environment.UserDomainName, System.Environment.UserName);

        // portsMapping stores the port of the each connections in the settings
        PortsMapping portsMapping = InitializeIntegrationViewManager(arguments);

        if (this._connectToDMSiService)
        {
          // The state file lives in the same folder as the STOMP config file; Watch calls
          // ragStateChanged whenever it changes.
          this.ragState = new RAGState(Path.GetDirectoryName(StompConfig.ConfigFilePath), MainForm.RAGStateFileName);
          this.ragState.Watch(this.ragStateChanged);
          // The menu stays disabled until login succeeds and the service has been asked to run, so
          // Start/Stop cannot be used mid-startup.
          this.contextMenuStrip.Enabled = false;
          // GetServiceState returns 0 on failure, which is not Running, so a failed query leads to
          // the refresh-token login and a start attempt.
          var serviceState = GetServiceState();
          if (ChallengeCredentials(serviceState != ServiceControllerStatus.Running) == false)
          {
            DialogResult = DialogResult.Cancel;
            // A cancelled login ends construction here: no menus, STOMP connection or listeners
            // are set up.
            return;
          }
          if (serviceState != ServiceControllerStatus.Running)
          {
            // SetServiceState waits up to 5 seconds; the resulting status is not checked before
            // continuing.
            serviceState = SetServiceState(ServiceControllerStatus.Running);
          }
          // Must come after the RAGState is created above, because the service-mode branch reads
          // it.
          SetupClientSpecificMenus(true);
          this.contextMenuStrip.Enabled = true;
        }
        else
        {
          SetupClientSpecificMenus(false);
        }
        // Preset cleanup runs only in standalone mode and is not awaited.
        StartupCleanups();
        translate();

        InitializeWebSocketRequiredSetup();
        // Fills in port mappings for connections that lack one and, in standalone mode, opens the
        // TCP and HTTP listeners.
        InitializeConnections(portsMapping);



        // A disabled, zero-size, minimized transfer list form is shown and hidden once so its
        // window exists before it is needed.
        preloadTransferListForm();

        // Reached only if every step above returned without throwing.
        this.mainIntegrationViewManager.ServersStarted = true;
      }
      catch (Exception ex)
      {
        Log.Error.Exception("Error on startup", ex);
        MessageBoxTranslated.BaseInstance.ShowDialog(String.Format("RenneLia server failed to start. Error: {0}. Please contact Customer Service.", ex.ToString()), MessageBoxTranslated.ButtonModeEnum.OK, true);
      }
    }

    private void StartupCleanups ()
    {
      if (!_connectToDMSiService)
      {
        FEUPresetsCleanup ();
      }
    }

    /// <summary>
    /// Being async void, the constructor does not wait for this; it scans the deployment manifest
    /// for file entries whose writeableType is applicationData and whose name starts with the FEU
    /// preset folder, collecting bare file names, then asks PresetConnectionSettings to remove
    /// deprecated FEU presets against that list. Example: an entry named "DMS Connection
    /// Presets\FEU\x.xml" adds "x.xml". Any read or delete failure is logged and otherwise ignored.
    /// </summary>
    private async void FEUPresetsCleanup ()
    {
      var xmlReaderSettings = new System.Xml.XmlReaderSettings { Async = true };
      List<string> manifestFEUConnectionPresets = new List<string>();
      string manifestFile = "RenneLia.exe.manifest";
      // The manifest name is tried relative to the current directory first, then under the
      // application base directory.
      if (!File.Exists (manifestFile))
      {
        manifestFile = Path.Combine (AppDomain.CurrentDomain.BaseDirectory, manifestFile);
      }

      try
      {
        using (var reader = System.Xml.XmlReader.Create (manifestFile, xmlReaderSettings))
        {
          while (await reader.ReadAsync ())
          {
            if (reader.NodeType == XmlNodeType.Element && reader.Name == "file" 
              && reader.GetAttribute ("writeableType") == "applicationData" 
              && reader.GetAttribute ("name").StartsWith ("DMS Connection Presets\\FEU\\"))
            {
              manifestFEUConnectionPresets.Add (Path.GetFileName(reader.GetAttribute ("name")));
            }
          }
        }
        // With no matching entries the delete call is skipped, so an empty list is never passed to
        // it.
        if (manifestFEUConnectionPresets.Count > 0)
        {
          PresetConnectionSettings.Instance.DeleteDepracatedPreconfiguredConnections("FEU", manifestFEUConnectionPresets);
        }
      } catch (Exception ex)
      {
        Log.Error.Exception (@"Error during FEUPresetsCleanup", ex);
      }

    }

    private void InitializeWebSocketRequiredSetup()
    {
      StompClient.ParentForm = this;
      StompClient.Instance.OnZENNETRATokenRequired += StompClient_OnZENNETRATokenRequired;
      // In service-client mode no retry schedule or connect/disconnect icon handlers are attached;
      // there the icon colour is set by enableStartStopMenuItems instead.
      if (_connectToDMSiService)
      {
        StompClient.Instance.Connect(true);
      }
      else
      {
        StompClient.Instance.RetrySchedule = RetrySchedule.CreateStandardSchedule();
        StompClient.Instance.OnServerConnected += Instance_OnServerConnected;
        StompClient.Instance.OnServerDisconnected += Instance_OnServerDisconnected;
        StompClient.Instance.Connect(false);
      }
      // The Opening handler is attached in both modes and rebuilds the test submenu each time the
      // tray menu opens.
      contextMenuStrip.Opening += ContextMenuStrip_Opening;
    }

    private void Instance_OnServerDisconnected(object sender, EventArgs e)
    {
      // Guarded so a connection event arriving after the form is disposed does not touch the
      // disposed tray icon.
      if (!IsDisposed)
      {
        notifyIcon.Icon = global::MicrocatLIVEIntegration.Properties.Resources.Chain_Icon_red;
      }
    }

    private void Instance_OnServerConnected(object sender, EventArgs e)
    {
      if (!IsDisposed)
      {
        notifyIcon.Icon = global::MicrocatLIVEIntegration.Properties.Resources.Chain_Icon_green;
      }
    }

    private void ContextMenuStrip_Opening(object sender, CancelEventArgs e)
    {
      // Log In is enabled when the token has expired or the client is not connected, and Log Out
      // is always the opposite, so exactly one of them is enabled.
      logInToolStripMenuItem.Enabled = ZENNETRAAuth.IsExpired() || !StompClient.Instance.IsConnected;
      logOutToolStripMenuItem.Enabled = !logInToolStripMenuItem.Enabled;
      AddTestingConnectionsIfNeeded();
    }

    private void AddTestingConnectionsIfNeeded()
    {
      // Without any configured connection the submenu is emptied, the trailing "..." is dropped
      // from the text and the item is disabled.
      if (ConnectionSettings.Instance.HasAnyConnection)
      {
        this.toolStripMenuItemTestOrder.Text = LexiconText.TestMenuItem.GetLexiconizedDescription();
        this.toolStripMenuItemTestOrder.Enabled = true;
        PopuplateTestingConnectionMenus();
      } 
      else
      {
        this.toolStripMenuItemTestOrder.DropDownItems.Clear();
        this.toolStripMenuItemTestOrder.Text = LexiconText.TestMenuItem.GetLexiconizedDescription().Replace("...", "");
        this.toolStripMenuItemTestOrder.Enabled = false;
      }
    }


    /// <summary>
    /// The submenu is cleared first, so an exception part way through is logged and leaves only
    /// what was built before it. Live client connections come first, grouped by connection unique
    /// id; then configured connections that are not live and support transfer are added as
    /// standalone items bound to the main DMS manager.
    /// </summary>
    private void PopuplateTestingConnectionMenus()
    {
      var currentMenus = new List<ToolStripMenuItem>();

      this.toolStripMenuItemTestOrder.DropDownItems.Clear();
      try
      {
        // Only active, non-dropped clients that support transfer are used; the null-conditional
        // chain yields a null Connection for clients without a message handler or DMS manager, and
        // the next Where drops those.
        var connectedConnectionUIDs = AppManager.Instance.GetClientAppSet().SelectMany(clientAppSet => clientAppSet).Where(app => app != null && app.DmsCapabilities.SupportTransfer && !app.IsClientDropped && app.IsActive)
          .Select(app => new { connectionContext = new ConnectionContext
          {
            Connection = app.StompMessageHandler?.DmsManager?.ActiveConnection,
            Title = app.ClientId,
            DmsManager = app.StompMessageHandler?.DmsManager,
          } })
          .Where(e => e.connectionContext.Connection != null)
          .GroupBy(item => new CreateMenuItemContext
          {
            UID = item.connectionContext.Connection.ConnectionUniqueId,
            Title = item.connectionContext.Connection.ConnectionName
          }, item => item.connectionContext);
        // Empty ids are dropped and duplicates removed so ToDictionary below cannot hit a
        // duplicate key; the dictionary is only used as a lookup of live ids.
        var currentConnectedConnectionUIDs = connectedConnectionUIDs.Where(item => !string.IsNullOrEmpty(item.Key.UID)).Select(item => item.Key.UID).Distinct().ToList();
        var connectedConnectionUIDsList = currentConnectedConnectionUIDs.ToDictionary<string, string>(f => f);

        if (connectedConnectionUIDs != null)
        {
          // Each group becomes one item, or a parent with one child per client when several
          // clients share the same connection id.
          foreach (var group in connectedConnectionUIDs)
          {
            this.CreateFirstLevelMenu(group.Key.Title, group, currentMenus);
          }
        }


        // Example: with configured connections A and B where A is already live through a client,
        // only B is added here, enabled only if its type passes IsTestingConnectionEnabled.
        var allSubMenuList = ConnectionSettings.Instance.Where(c => !connectedConnectionUIDsList.ContainsKey(c.UniqueId))
          .Where(c => CapabilitiesFactory.Instance.Create(c).SupportTransfer)
          .Select(connection => new ToolStripMenuItem(connection.Name, null, this.toolStripMenuItemTestOrder_Click)
          {
            Tag = this.GetConnectionContext(connection, mainIntegrationViewManager.DmsManager),
            Enabled = IsTestingConnectionEnabled(connection),
          }).ToList();

        foreach (var menuItem in allSubMenuList)
        {
          currentMenus.Add(menuItem);
        }

        var list = currentMenus.OrderBy(u => u.Name).ToList();
        int count = list.Count;
        // When the result is a single plain item, its context is also put on the parent's Tag, so
        // clicking the parent item sends the test order through that connection directly.
        if (count != 0 && count == 1 && list[0].DropDownItems.Count == 0)
        {
          this.toolStripMenuItemTestOrder.Tag = list[0].Tag;
        }

        this.toolStripMenuItemTestOrder.Text = this.toolStripMenuItemTestOrder.DropDownItems.Count == 0 ? LexiconText.TestMenuItem.GetLexiconizedDescription() :
          LexiconText.TestMenuItem.GetLexiconizedDescription().Replace("...", "");
        var toolStripMenuItems = this.toolStripMenuItemTestOrder.DropDownItems;
        toolStripMenuItems.AddRange(list.ToArray());
      }
      catch (Exception ex)
      {
        Log.Error.Write(ex);
      }
    }

    private ConnectionContext GetConnectionContext(DmsConnection dmsConnection, DmsManager dmsManager)
    {
      BaseDmsConnection connection;

      // The type comes from the first settings entry; a value that does not parse falls back to
      // KeystrokeLineByLine, and types not listed in the switch give a null connection.
      var connectionType = (DmsConnectionTypes)EnumHelper.StringToEnum(dmsConnection.ConnectionSettings[0].ConnectionType, DmsConnectionTypes.KeystrokeLineByLine);
      switch (connectionType)
      {
        case DmsConnectionTypes.KeystrokeLineByLine:
        case DmsConnectionTypes.KeystrokeBatch:
          connection = new KeystrokeConnection(dmsConnection, dmsManager.IntegrationView);
          break;

        case DmsConnectionTypes.BatchFileDelimited:
        case DmsConnectionTypes.BatchFileFixed:
          connection = new BatchFileConnection(dmsConnection, dmsManager.IntegrationView);
          break;

        case DmsConnectionTypes.MmpConnectToServer:
        case DmsConnectionTypes.MmpListenForConnection:
        case DmsConnectionTypes.MmpFileTransfer:
          connection = new MmpConnection(dmsConnection, dmsManager.IntegrationView);
          break;

        case DmsConnectionTypes.WebServices:
          connection = new WebServicesConnection(dmsConnection, dmsManager.IntegrationView);
          break;

        case DmsConnectionTypes.SsmFileTransfer:
          connection = new SsmFileTransferConnection(dmsConnection, dmsManager.IntegrationView);
          break;

        case DmsConnectionTypes.SsmKeystrokeLineByLine:
        case DmsConnectionTypes.SsmKeystrokeBatch:
          connection = new SsmKeystrokeConnection(dmsConnection, dmsManager.IntegrationView);
          break;

        default:
          connection = null;
          break;
      }

      return new ConnectionContext
      {
        Connection = connection,
        DmsManager = dmsManager,
        Title = connection.ConnectionName
      };


    }

    private void CreateFirstLevelMenu(String title, IGrouping<CreateMenuItemContext, ConnectionContext> group, List<ToolStripMenuItem> toolMenus)
    {

      // A group of one gives one clickable item titled with the connection name; a larger group
      // gives a parent without a click handler whose children are labelled per client; an empty
      // group adds nothing.
      if (group.Count() == 1)
      {
        var newMenu = new ToolStripMenuItem(group.Key.Title, null, this.toolStripMenuItemTestOrder_Click);
        newMenu.Tag = group.First();

        toolMenus.Add(newMenu);
      }
      else if (group.Count() > 1)
      {
        ToolStripMenuItem firstLevel = new ToolStripMenuItem(group.Key.Title);
        toolMenus.Add(firstLevel);
        foreach (var connection in group)
        {
          ToolStripMenuItem menuItem = this.CreateSecondLevelMenu(connection);
          firstLevel.DropDownItems.Add(menuItem);
        }
      }
    }

    private ToolStripMenuItem CreateSecondLevelMenu(ConnectionContext connection)
    {
      var text = this.Text = connection.Title;

      // Child items are labelled with the client id stored in the context's Title and carry that
      // context for the click handler.
      var menuItem = new ToolStripMenuItem(text, null, this.toolStripMenuItemTestOrder_Click);
      menuItem.Tag = connection;
      return menuItem;
    }

    private bool IsTestingConnectionEnabled(DmsConnection conn)
    {
      // Only keystroke and batch-file types are enabled; other types still appear in the menu, but
      // disabled.
      var connectionType = (DmsConnectionTypes)EnumHelper.StringToEnum(conn.ConnectionSettings[0].ConnectionType, DmsConnectionTypes.KeystrokeLineByLine);
      switch (connectionType)
      {
        case DmsConnectionTypes.KeystrokeLineByLine:
        case DmsConnectionTypes.KeystrokeBatch:
        case DmsConnectionTypes.BatchFileFixed:
        case DmsConnectionTypes.BatchFileDelimited:
          return true;
      }
      return false;
    }

    private void StompClient_OnZENNETRATokenRequired(object sender, CancelEventArgs e)
    {
      // Raised on a pool thread by Log In and the retries: the dialog belongs on the UI thread.
      if (this.InvokeRequired)
      {
        this.Invoke((MethodInvoker)delegate
        {
          StompClient_OnZENNETRATokenRequired(sender, e);
        });
        return;
      }
      // Setting Cancel tells the raiser that no token was supplied; a declined dialog also turns
      // off auto-login for later prompts.
      e.Cancel = !ChallengeCredentials();
      this._autoLoginWhenPossible = !e.Cancel;
    }

    private bool ChallengeCredentials(bool updateRefreshToken = false)
    {
      // The dialog is modal and disposed after use; only an OK result counts as success. If a
      // dialog is already open it is brought forward and false is returned, so an overlapping
      // request is treated as declined.
      if (_loginForm == null)
      {
        _loginForm = new ZENNETRALoginForm(this._autoLoginWhenPossible, updateRefreshToken);
        var result = _loginForm.ShowDialog();
        _loginForm.Dispose();
        _loginForm = null;
        return result == DialogResult.OK;
      }
      else
      {
        _loginForm.Activate();
        return false;
      }
    }

    private void InitializeConnections(PortsMapping portsMapping)
    {
      // Each configured connection without a port mapping gets one built from app settings.
      // Franchise is upper-cased and looked up in Products.CodesAndProducts, so "abc" is looked up
      // as "ABC"; a missing or unknown value leaves the franchise code empty.
      foreach (var connection in ConnectionSettings.Instance)
      {
        var mapping = portsMapping.FindByUID(connection.UniqueId);
        if (mapping == null)
        {
          string franchiseCode = "";

          if (ConfigurationManager.AppSettings["Franchise"] != null &&
              Products.CodesAndProducts.ContainsKey(ConfigurationManager.AppSettings["Franchise"].ToUpper()))
          {
            franchiseCode = Products.CodesAndProducts[ConfigurationManager.AppSettings["Franchise"].ToUpper()];
          }

          portsMapping.Add(
            franchiseCode,
            SystemInformation.UserName,
            ConfigurationManager.AppSettings["ListeningPort"],
            connection.UniqueId,
            ConfigurationManager.AppSettings["Protocol"],
            ConfigurationManager.AppSettings["IP"],
            ClientConfig.key.ToString()
            );
        }
      }

      // Service-client mode only records the mappings; listeners are opened only in standalone
      // mode.
      if (!this._connectToDMSiService)
      { 
        ConfigureAllListeners(portsMapping);
      }
    }

    private PortsMapping InitializeIntegrationViewManager(List<string> arguments)
    {
      // The same PortsMapping is handed to the view manager and returned, so InitializeConnections
      // adds missing entries to the mapping the manager holds.
      PortsMapping portsMapping = new PortsMapping();

      mainIntegrationViewManager = new IntegrationViewManager(this, portsMapping);
      mainIntegrationViewManager.ChangeFranchise += new IntegrationViewManager.ChangeFranchiseDelegate(integrationViewManager_ChangeFranchise);
      mainIntegrationViewManager.ChangeActiveConnection += new IntegrationViewManager.ChangeActiveConnectionDelegate(integrationViewManager_ChangeActiveConnection);

      dmsiEnabled = getConfigValue("DMSiEnabled", true);

      // The timer interval is 30000 ms and it stops after four ticks, so the icon is re-shown for
      // about two minutes.
      if (arguments.Contains("delayIconDisplay"))
      {
        this.timerDisplayIcon.Enabled = true;
      }

      // On a first run with no connections in standalone mode, settings open from inside the
      // constructor, before login and listeners.
      if (ConnectionSettings.Instance.HasAnyConnection == false && !this._connectToDMSiService)
      {
        showSettings();
      }

      return portsMapping;
    }

    /// <summary>
    /// A missing, empty or unparseable value gives the default; bool.Parse accepts "true" or
    /// "false" in any case, so "True" parses while "yes" falls back to the default.
    /// </summary>
    private bool getConfigValue(string configKey, bool defaultValue)
    {
      bool result;
      string valueString = ConfigurationManager.AppSettings[configKey];
      if (valueString != null && valueString.Length > 0)
      {
        try
        {
          result = bool.Parse(valueString);
        }
        catch
        {
          result = defaultValue;
        }
      }
      else
      {
        result = defaultValue;
      }
      return result;
    }


    /// <summary>
    /// Only connections whose first setting is marked default contribute ports. Every existing
    /// server is stopped first, then one server per TCP port is created and preloaded with 2
    /// connections. A SocketException is logged and shown, all servers and the HTTP host are
    /// stopped, and the exception is rethrown to the caller.
    /// </summary>
    private void ConfigureListener(PortsMapping portsMapping)
    {
      List<string> uids = new List<string>();
      foreach (var connection in ConnectionSettings.Instance)
      {
        if (connection.ConnectionSettings[0].IsDefault)
        {
          uids.Add(connection.UniqueId);
        }
      }

      foreach (KeyValuePair<string, XmlSocketServer> serverPair in SocketServers)
      {
        serverPair.Value.Stop();
      }

      foreach (string port in portsMapping.GetTCPListeningPorts(uids))
      {
        XmlSocketServer server = null;
        SocketServers.TryGetValue(port, out server);

        try
        {
          if (this.dmsiEnabled)
          {
            server = new DMSiSocketServer(int.Parse(port), this);
          }
          else
          {
            // In non-DMSi mode the main DMS manager's active connection is reset to the default
            // before each OrderSocketServer is created around that manager.
            mainIntegrationViewManager.DmsManager.SetActiveConnectionToDefault();
            server = new OrderSocketServer(int.Parse(port), mainIntegrationViewManager.DmsManager);
          }
          server.PreloadConnections(2);
          SocketServers[port] = server;
        }
        catch (SocketException ex)
        {
          // If Socket Exception occured, abort program.
          Log.Error.Exception(ex);
          if (ex.SocketErrorCode == SocketError.AddressAlreadyInUse)
          {
            string exceptionMessage = LexiconText.PortAlreadyInUse.GetLexiconizedDescription().Replace("[x]", port);
            Log.Error.Write(exceptionMessage);
            MessageBoxTranslated.BaseInstance.ShowDialog(exceptionMessage, MessageBoxTranslated.ButtonModeEnum.OK, true);
          }
          else
          {
            Log.Error.Write(String.Format("RenneLia failed to start. Error: {0}. Please contact Customer Service.", ex.SocketErrorCode.ToString()));
            MessageBoxTranslated.BaseInstance.ShowDialog(String.Format("RenneLia failed to start. Error: {0}. Please contact Customer Service.", ex.SocketErrorCode.ToString()), MessageBoxTranslated.ButtonModeEnum.OK, true);
          }

          shutdownSocketServers();
          throw;
        }
      }

      return;
    }

    private void ConfigureHttpwcfListener(PortsMapping portsMapping)
    {
      // Failures here are logged and shown, and all servers are stopped, but nothing is rethrown,
      // so callers carry on as if setup succeeded.
      try
      {
        List<string> uids = new List<string>();
        foreach (var connection in ConnectionSettings.Instance)
        {
          if (connection.ConnectionSettings[0].IsDefault)
          {
            uids.Add(connection.UniqueId);
          }
        }
        Array httpPorts = portsMapping.GetHTTPListeningPorts(uids);
        var httpsPorts = portsMapping.GetHTTPSListeningPorts(uids);
        // Sized to the total port count; HTTP addresses fill the first slots and HTTPS addresses
        // follow, with index tracking the next free slot.
        Uri[] baseAddress = new Uri[httpPorts.Length + httpsPorts.Count];
        int index = 0;

        foreach (string port in httpPorts)
        {
          HTTPWCFServerPorts.Add(port);
          baseAddress[index] = new Uri(String.Format("{0}://{1}:{2}/", "http", IPAddress.Any, int.Parse(port)));

          index++;
        }

        // Default HTTPS address: the local host's first IPv4 address, or null if it has none.
        IPAddress ip4Addr = Dns.GetHostEntry(Dns.GetHostName()).AddressList.FirstOrDefault(ip => ip.AddressFamily == AddressFamily.InterNetwork);
        string ipAddr = "";

        if (httpsPorts.Count > 0)
        {
          try
          {
            // Only the first HTTPS entry's host or IP is resolved, and that one address is used
            // for every HTTPS port. A resolved IPv4 address equal to the given text is preferred,
            // so a literal IP keeps itself, then the first resolved IPv4, then the local one.
            var hostOrIp = httpsPorts.Values.First();
            ipAddr = httpsPorts.Values.First();
            var ip4Addrs = Dns.GetHostEntry (hostOrIp).AddressList.Where (e => e.AddressFamily == AddressFamily.InterNetwork);
            ip4Addr = ip4Addrs.FirstOrDefault (e => e.ToString () == hostOrIp);
            if (ip4Addr == null)
            {
              ip4Addr = ip4Addrs.FirstOrDefault ();
            }
            if (ip4Addr == null)
            {
              ip4Addr = Dns.GetHostEntry(Dns.GetHostName()).AddressList.FirstOrDefault(ip => ip.AddressFamily == AddressFamily.InterNetwork);
            }
          }
          catch(Exception ex)
          {
            Log.Error.Write(String.Format("RenneLia HTTPS server failed to start. Invalid Host Name."));
            Log.Error.Exception(ex);
            shutdownSocketServers();
            // A resolution failure becomes HTTPSBindingException, which the matching catch below
            // reports as a certificate or IP problem.
            throw new HTTPSBindingException();
          }
        }

        foreach (var port in httpsPorts)
        {
          HTTPWCFServerPorts.Add(port.Key);
          baseAddress[index] = new Uri(String.Format("{0}://{1}:{2}/", "https", ip4Addr, int.Parse(port.Key)));
          index++;
        }

        if (httpServer != null)
          httpServer.Stop();

        if (baseAddress.Length > 0)
        {
          string issuer = ConfigurationManager.AppSettings["CertificateIssuer"];
          httpServer = new HttpWCFServer(this, ipAddr, issuer, baseAddress);

          // createService runs on its own thread, but Join blocks until it returns, so setup stays
          // synchronous for the caller.
          Thread t = new Thread(new ThreadStart(httpServer.createService));
          t.Start();
          t.Join();
        }
      }
      catch (HTTPSPortException ex)
      {
        string exceptionMessage = LexiconText.PortAlreadyInUse.GetLexiconizedDescription().Replace("[x]", ex.Message);
        Log.Error.Write(exceptionMessage);
        MessageBoxTranslated.BaseInstance.ShowDialog(exceptionMessage, MessageBoxTranslated.ButtonModeEnum.OK, true);
        shutdownSocketServers();
      }
      catch (HTTPSBindingException ex)
      {
        string exceptionMessage = "RenneLia failed to start. The current certificate is not valid or the IP address is incorrect. Please check the certificate and/or your IP address and try again. If the problem persists, contact Customer Service.";
        Log.Error.Write(exceptionMessage);
        Log.Error.Exception(ex);
        MessageBoxTranslated.BaseInstance.ShowDialog(exceptionMessage, MessageBoxTranslated.ButtonModeEnum.OK, true);
        shutdownSocketServers();
      }
      catch (Exception ex)
      {
        Log.Error.Write(string.Format("The RenneLia HTTP server failed to start. Please contact Customer Service."));
        Log.Error.Exception(ex);
        MessageBoxTranslated.BaseInstance.ShowDialog(String.Format("The RenneLia HTTP server failed to start. Error: {0}. Please contact Customer Service.", ex.ToString()), MessageBoxTranslated.ButtonModeEnum.OK, true);
        shutdownSocketServers();
      }
    }

    private void preloadTransferListForm()
    {
      TransferListForm transferListForm = new TransferListForm();
      transferListForm.Enabled = false;
      transferListForm.Size = new Size(0, 0);
      transferListForm.ShowInTaskbar = false;
      transferListForm.WindowState = FormWindowState.Minimized;
      transferListForm.Show();
      transferListForm.Hide();
    }

    private void exitToolStripMenuItem_Click(object sender, EventArgs e)
    {
      CancelEventArgs closeArgs = new CancelEventArgs();
      // Application.Exit with CancelEventArgs lets open forms veto closing, in which case the
      // application keeps running.
      Application.Exit(closeArgs);
    }

    private void showSettingsToolStripMenuItem_Click(object sender, EventArgs e)
    {
      showSettings();
    }

    private void showSettings()
    {
      mainIntegrationViewManager.ShowIntegrationPreferences();
    }

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
      // Showing and hiding the form creates its window, so WndProc can receive messages, while the
      // form stays off-screen at -50,-50 and out of the taskbar.
      this.Visible = true;
      this.Refresh();
      this.Visible = false;
    }

    private void SetupClientSpecificMenus(bool connectToService)
    {
      // Service mode hides Log In/Out and shows Start, Stop and Refresh, then sets their enabled
      // state from the current RAG state; standalone mode hides the service items.
      if (connectToService)
      {
        logInToolStripMenuItem.Visible = false;
        logOutToolStripMenuItem.Visible = false;
        this.stopToolStripMenuItem.Visible = true;
        this.startToolStripMenuItem.Visible = true;
        this.refreshToolStripMenuItem.Visible = true;
        RAGState.State rag = ragState.Read();
        if (rag == RAGState.State.Amber)
        {
          // A Stopping Issue Probably came from the server side as the service does not Stop twice.
          // The WaitForStatus (response to service stop) may be too fast.
          // We can query and read rag again and wait again.
          Thread.Sleep(300);
          rag = ragState.Read();
        }
        enableStartStopMenuItems(rag);
      } else
      {
        this.stopToolStripMenuItem.Visible = false;
        this.startToolStripMenuItem.Visible = false;
        this.refreshToolStripMenuItem.Visible = false;
      }
    }

    private void translate()
    {
      // Texts come from the lexicon; "..." is appended only to the two items whose lexicon text
      // lacks it.
      this.logInToolStripMenuItem.Text = LexiconText.LogIn.GetLexiconizedDescription();
      this.logOutToolStripMenuItem.Text = LexiconText.LogOut.GetLexiconizedDescription();
      this.toolStripMenuItemAbout.Text = LexiconText.About.GetLexiconizedDescription();
      this.exitToolStripMenuItem.Text = LexiconText.Exit.GetLexiconizedDescription();
      this.showSettingsToolStripMenuItem.Text = LexiconText.Settings.GetLexiconizedDescription();
      this.toolStripMenuItemTestOrder.Text = LexiconText.TestMenuItem.GetLexiconizedDescription();
      this.companyAccountsToolStripMenuItem.Text = LexiconText.CompanyAccounts.GetLexiconizedDescription() + "...";
      this.startToolStripMenuItem.Text = LexiconText.StartServer.GetLexiconizedDescription();
      this.stopToolStripMenuItem.Text = LexiconText.StopServer.GetLexiconizedDescription();
      this.refreshToolStripMenuItem.Text = LexiconText.RefreshServerAuthentication.GetLexiconizedDescription() + "...";
    }

    private void shutdownSocketServers()
    {
      // Values are copied to a list before stopping, and null entries are skipped; entries stay in
      // the dictionary after being stopped.
      foreach (XmlSocketServer xmlServer in new List<XmlSocketServer>(SocketServers.Values))
      {
        if (xmlServer != null)
        {
          xmlServer.Stop();
        }
      }

      if (httpServer != null)
      {
        httpServer.Stop();
      }
    }

    private void shutdownStompClient()
    {
      // DMSi clients are cleaned up before the disconnect, and handlers are detached so the shared
      // client no longer calls into this form.
      shutdownDMSiClients();
      StompClient.Instance.Disconnect();
      StompClient.Instance.OnZENNETRATokenRequired -= StompClient_OnZENNETRATokenRequired;
      StompClient.Instance.OnServerConnected -= Instance_OnServerConnected;
      StompClient.Instance.OnServerDisconnected -= Instance_OnServerDisconnected;
    }

    private void shutdownDMSiClients ()
    {
      DMSiClientPool.Instance.Cleanup ();
    }

    private void shutdownMMPListeners()
    {
      TCPIPPool.Instance.ShutdownAll();

      FileTransferProtocolPool.Instance.ShutdownAll();
    }

    // called from another thread to shut down this thread
    private delegate void ShutDownDelegate();
    private void shutDown()
    {
      // Invoke blocks the calling thread until Close has run on the UI thread.
      if (this.InvokeRequired)
      {
        this.Invoke(new ShutDownDelegate(this.shutDown));
      }
      else
      {
        Close();
      }
    }

    private void MainForm_EnabledChanged(object sender, EventArgs e)
    {
      // The Settings and Test items follow the form's Enabled state.
      this.showSettingsToolStripMenuItem.Enabled = this.Enabled;
      this.toolStripMenuItemTestOrder.Enabled = this.Enabled;
    }

    private void toolStripMenuItemAbout_Click(object sender, EventArgs e)
    {
      About about = new About();
      about.ShowDialog();
    }

    private void timerDisplayIcon_Tick(object sender, EventArgs e)
    {
      // Toggling Visible off and on re-adds the icon to the tray; each tick writes an "attempt n
      // of 4" trace line.
      this.notifyIcon.Visible = false;
      this.notifyIcon.Visible = true;
      this.numberOfAttemptsToMakeIconVisible += 1;
      System.Diagnostics.Trace.WriteLine(String.Format("{2}: Attempting to make icon visible (attempt {0} of {1})", this.numberOfAttemptsToMakeIconVisible, 4, DateTime.Now.ToString("HH:mm:ss:fff")));
      if (this.numberOfAttemptsToMakeIconVisible >= 4)
      {
        timerDisplayIcon.Enabled = false;
        System.Diagnostics.Trace.WriteLine(String.Format("Finished attempting to make icon visible!"));
      }
    }

    private void toolStripMenuItemTestOrder_Click(object sender, EventArgs e)
    {
      // The sender's Tag holds the context; the parent Test item has one only in the single-item
      // case, and otherwise the click does nothing.
      var connectionContext = (sender as ToolStripMenuItem).Tag as ConnectionContext;

      if (connectionContext == null)
      {
        return;
      }

      XmlDocument testOrderXML = new XmlDocument();
      // The embedded sample order's first part number attribute, if present, is replaced with an
      // example part number for the connection's franchise before the Order is built.
      testOrderXML.LoadXml(Properties.Resources.sampleOrder);

      XmlNode partNumberNode = testOrderXML.SelectSingleNode("//part/@number");
      if (partNumberNode != null)
      {
        var partNumberString = FieldDisplay.GetFieldExample(Belrera.DMSIntegration.Core.AddField.FieldType.PartNumber, connectionContext.DmsManager.IntegrationView.FranchiseCode);
        partNumberNode.Value = partNumberString;
      }

      Order testOrder = Order.Create(testOrderXML.CreateNavigator(), connectionContext.DmsManager.IntegrationView.FranchiseCode);

      var connectionType = (DmsConnectionTypes)EnumHelper.StringToEnum(connectionContext.Connection.Settings.ConnectionSettings[0].ConnectionType, DmsConnectionTypes.KeystrokeLineByLine);
      // Keystroke and batch-file connections are activated before the transfer; the other listed
      // types transfer directly; any other value throws NotImplementedException before the
      // transfer.
      switch (connectionType)
      {
        case DmsConnectionTypes.KeystrokeLineByLine:
        case DmsConnectionTypes.KeystrokeBatch:
        case DmsConnectionTypes.BatchFileFixed:
        case DmsConnectionTypes.BatchFileDelimited:
          connectionContext.Connection.Activate();
          break;

        case DmsConnectionTypes.WebServices:
        case DmsConnectionTypes.MmpConnectToServer:
        case DmsConnectionTypes.MmpListenForConnection:
        case DmsConnectionTypes.MmpFileTransfer:
        case DmsConnectionTypes.SsmFileTransfer:
        case DmsConnectionTypes.SsmKeystrokeLineByLine:
        case DmsConnectionTypes.SsmKeystrokeBatch:
          break;

        default:
          throw new System.NotImplementedException("unknown DMS connection type");
      }
      connectionContext.Connection.Transfer(testOrder);
    }

    private void notifyIcon_DoubleClick(object sender, EventArgs e)
    {
    }

    private void integrationViewManager_ChangeFranchise(IntegrationViewManager integrationView, string franchiseCode)
    {
      integrationView.FranchiseCode = franchiseCode;
    }

    /// <summary>
    /// In standalone mode the HTTP host is stopped and all listeners rebuilt from a newly
    /// constructed PortsMapping; in service mode a data-changed event is raised. Returns true on
    /// success; any exception is shown, all servers are stopped, and false is returned.
    /// </summary>
    private bool integrationViewManager_ChangeActiveConnection(string port, bool shutdown)
    {
      try
      {
        if (!this._connectToDMSiService)
        {
          PortsMapping portsMapping = new PortsMapping();
          if (this.httpServer != null)
            httpServer.Stop();

          ConfigureAllListeners(portsMapping);
        }
        else
        {
          DataEvents.RaiseDataChanged();
        }
        return true;
      }
      catch (Exception ex)
      {
        Log.Error.Write(string.Format("RenneLia failed to start. Please contact Customer Service."));
        Log.Error.Exception(ex);
        MessageBoxTranslated.BaseInstance.ShowDialog(String.Format("RenneLia failed to start. Error: {0}. Please contact Customer Service.", ex.ToString()), MessageBoxTranslated.ButtonModeEnum.OK, true);

        shutdownSocketServers();
      }

      return false;
    }

    private void ConfigureAllListeners(PortsMapping portsMapping)
    {
      // A WS-only configuration opens neither TCP nor HTTP listeners.
      if (ApplicationConfigSettings.IsWSOnly)
        return;

      // TCP listeners come first, and a rethrown SocketException there skips the HTTP setup.
      ConfigureListener(portsMapping);
      ConfigureHttpwcfListener(portsMapping);
    }
    #endregion Widget Management

    private ServiceControllerStatus GetServiceState()
    {
      if (this._connectToDMSiService)
      {
        try
        {
          // Outside service mode, or when the query throws, this returns 0; that is not a defined
          // ServiceControllerStatus (Stopped is 1), so callers treat it as not Running.
          var controller = new ServiceController(ConfigurationManager.AppSettings["ServiceName"] ?? ServiceNameDefault);

          return controller.Status;
        }
        catch (Exception ex)
        {
          Log.Error.Exception("Exception getting Service state", ex);
        }
      }
      return 0;
    }

    private ServiceControllerStatus SetServiceState(ServiceControllerStatus status)
    {
      if (this._connectToDMSiService)
      {
        try
        {
          var controller = new ServiceController(ConfigurationManager.AppSettings["ServiceName"] ?? ServiceNameDefault);
          // Only Running and Stopped start or stop the service; other targets just wait.
          // WaitForStatus throws after 5 seconds, which is caught and logged, giving 0.
          if (controller.Status != status)
          {
            if (status == ServiceControllerStatus.Running)
            {
              controller.Start();
            }
            else if (status == ServiceControllerStatus.Stopped)
            {
              controller.Stop();
            }
            Log.Info.Write(String.Format("Requested Service State Change to {0}", status.ToString()));
            TimeSpan timeout = new TimeSpan(0, 0, 5);
            controller.WaitForStatus(status, timeout);
          }
          return controller.Status;
        }
        catch (Exception ex)
        {
          Log.Error.Exception("Exception altering Service state", ex);
        }
      }
      return 0;
    }

    private void ragStateChanged(object sender, EventArgs e)
    {
      try
      {
        RAGState.State rag = ragState.Read();
        if (rag == RAGState.State.Amber)
        {
          // A Stopping Issue Probably came from the server side as the service does not Stop twice.
          // The WaitForStatus (response to service stop) may be too fast.
          // We can query and read rag again and wait again.
          Thread.Sleep(500);
          rag = ragState.Read();
        }
        // The file watcher may raise this off the UI thread, so the menu update is marshalled with
        // Invoke when needed.
        if (this.InvokeRequired)
        {
          this.Invoke((MethodInvoker)delegate
          {
            this.enableStartStopMenuItems(rag);
          });
        }
        else
        {
          this.enableStartStopMenuItems(rag);
        }
      }
      catch (Exception ex)
      {
        Log.Error.Exception("ragStateChanged Error", ex);
      }
    }

    private void enableStartStopMenuItems(RAGState.State state)
    {
      // Green enables only Stop and shows the green icon; Red enables only Start and shows the red
      // icon; Amber enables Start and leaves the icon unchanged.
      this.startToolStripMenuItem.Enabled = (state != RAGState.State.Green);
      this.stopToolStripMenuItem.Enabled = (state == RAGState.State.Green);
      if (state == RAGState.State.Green)
      {
        this.notifyIcon.Icon = global::MicrocatLIVEIntegration.Properties.Resources.Chain_Icon_green;
      }
      else if (state == RAGState.State.Red)
      {
        this.notifyIcon.Icon = global::MicrocatLIVEIntegration.Properties.Resources.Chain_Icon_red;
      }
    }

    private void logOutToolStripMenuItem_Click(object sender, EventArgs e)
    {
      // Dropping the connection and the stored token means the next Log In has no token to reuse.
      StompClient.Instance.Disconnect();
      ApplicationConfigSettings.ZENNETRAToken = null;
    }

    private void logInToolStripMenuItem_Click(object sender, EventArgs e)
    {
      // Auto-login and the stored token are cleared before connecting; Connect runs on a pool
      // thread so the tray menu is not blocked while it connects.
      _autoLoginWhenPossible = false;
      ApplicationConfigSettings.ZENNETRAToken = null;
      Task.Run(() => StompClient.Instance.Connect(_connectToDMSiService));
    }

    private void companyAccountsToolStripMenuItem_Click(object sender, EventArgs e)
    {
      CompanyAccountsForm.CurrentInstance.Show();
      CompanyAccountsForm.CurrentInstance.BringToFront();
    }

    private void stopToolStripMenuItem_Click(object sender, EventArgs e)
    {
      // The item stays disabled until a RAG state change re-enables it; the call runs on the UI
      // thread and may wait up to 5 seconds.
      this.stopToolStripMenuItem.Enabled = false;
      SetServiceState(ServiceControllerStatus.Stopped);
    }

    private void startToolStripMenuItem_Click(object sender, EventArgs e)
    {
      // Same as Stop: disabled at once and re-enabled by the next RAG state change, with up to a 5
      // second wait on the UI thread.
      this.startToolStripMenuItem.Enabled = false;
      SetServiceState(ServiceControllerStatus.Running);
    }

    private void refreshToolStripMenuItem_Click(object sender, EventArgs e)
    {
      // Forces the login dialog with the refresh-token flag and no auto-login; the dialog result
      // is not used.
      _autoLoginWhenPossible = false;
      ChallengeCredentials(true);
    }

    // Clean up any resources being used.
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // STOMP is shut down first, then socket and HTTP servers, then the TCP and file-transfer
        // pools.
        shutdownStompClient();
        shutdownSocketServers();
        shutdownMMPListeners();
        if (components != null)
        {
          components.Dispose();
        }
        // Mono's NotifyIcon(IContainer) leaves the icon out of components: left to its finalizer, it
        // would remove itself from the tray after the X11 driver has shut down.
        notifyIcon.Dispose();
      }
      base.Dispose(disposing);
    }


    #region Windows Form Designer generated code

    // Required method for Designer support - do not modify
    // the contents of this method with the code editor.
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
      this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
      this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.logInToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.logOutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.startToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.stopToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.refreshToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
      this.showSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItemTestOrder = new System.Windows.Forms.ToolStripMenuItem();
      this.companyAccountsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
      this.toolStripMenuItemAbout = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
      this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.timerDisplayIcon = new System.Windows.Forms.Timer(this.components);
      this.contextMenuStrip.SuspendLayout();
      this.SuspendLayout();
      // 
      // notifyIcon
      // 
      this.notifyIcon.ContextMenuStrip = this.contextMenuStrip;
      this.notifyIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon.Icon")));
      this.notifyIcon.Text = "RenneLia";
      this.notifyIcon.Visible = true;
      this.notifyIcon.DoubleClick += new System.EventHandler(this.notifyIcon_DoubleClick);
      // 
      // contextMenuStrip
      // 
      this.contextMenuStrip.ImageScalingSize = new System.Drawing.Size(20, 20);
      this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.logInToolStripMenuItem,
            this.logOutToolStripMenuItem,
            this.startToolStripMenuItem,
            this.stopToolStripMenuItem,
            this.refreshToolStripMenuItem,
            this.toolStripSeparator1,
            this.showSettingsToolStripMenuItem,
            this.toolStripMenuItemTestOrder,
            this.companyAccountsToolStripMenuItem,
            this.toolStripMenuItem1,
            this.toolStripMenuItemAbout,
            this.toolStripMenuItem2,
            this.exitToolStripMenuItem});
      this.contextMenuStrip.Name = "contextMenuStrip";
      this.contextMenuStrip.Size = new System.Drawing.Size(240, 264);
      // 
      // logInToolStripMenuItem
      // 
      this.logInToolStripMenuItem.Name = "logInToolStripMenuItem";
      this.logInToolStripMenuItem.Size = new System.Drawing.Size(239, 22);
      this.logInToolStripMenuItem.Text = "Log In";
      this.logInToolStripMenuItem.Click += new System.EventHandler(this.logInToolStripMenuItem_Click);
      // 
      // logOutToolStripMenuItem
      // 
      this.logOutToolStripMenuItem.Name = "logOutToolStripMenuItem";
      this.logOutToolStripMenuItem.Size = new System.Drawing.Size(239, 22);
      this.logOutToolStripMenuItem.Text = "Log Out";
      this.logOutToolStripMenuItem.Click += new System.EventHandler(this.logOutToolStripMenuItem_Click);
      // 
      // startToolStripMenuItem
      // 
      this.startToolStripMenuItem.Name = "startToolStripMenuItem";
      this.startToolStripMenuItem.Size = new System.Drawing.Size(239, 22);
      this.startToolStripMenuItem.Text = "Start Server";
      this.startToolStripMenuItem.Visible = false;
      this.startToolStripMenuItem.Click += new System.EventHandler(this.startToolStripMenuItem_Click);
      // 
      // stopToolStripMenuItem
      // 
      this.stopToolStripMenuItem.Name = "stopToolStripMenuItem";
      this.stopToolStripMenuItem.Size = new System.Drawing.Size(239, 22);
      this.stopToolStripMenuItem.Text = "Stop Server";
      this.stopToolStripMenuItem.Visible = false;
      this.stopToolStripMenuItem.Click += new System.EventHandler(this.stopToolStripMenuItem_Click);
      // 
      // refreshToolStripMenuItem
      // 
      this.refreshToolStripMenuItem.Name = "refreshToolStripMenuItem";
      this.refreshToolStripMenuItem.Size = new System.Drawing.Size(239, 22);
      this.refreshToolStripMenuItem.Text = "Refresh Server Authentication...";
      this.refreshToolStripMenuItem.Visible = false;
      this.refreshToolStripMenuItem.Click += new System.EventHandler(this.refreshToolStripMenuItem_Click);
      // 
      // toolStripSeparator1
      // 
      this.toolStripSeparator1.Name = "toolStripSeparator1";
      this.toolStripSeparator1.Size = new System.Drawing.Size(236, 6);
      // 
      // showSettingsToolStripMenuItem
      // 
      this.showSettingsToolStripMenuItem.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
      this.showSettingsToolStripMenuItem.Name = "showSettingsToolStripMenuItem";
      this.showSettingsToolStripMenuItem.Size = new System.Drawing.Size(239, 22);
      this.showSettingsToolStripMenuItem.Text = "Settings...";
      this.showSettingsToolStripMenuItem.Click += new System.EventHandler(this.showSettingsToolStripMenuItem_Click);
      // 
      // toolStripMenuItemTestOrder
      // 
      this.toolStripMenuItemTestOrder.Name = "toolStripMenuItemTestOrder";
      this.toolStripMenuItemTestOrder.Size = new System.Drawing.Size(239, 22);
      this.toolStripMenuItemTestOrder.Text = "Test Settings...";
      this.toolStripMenuItemTestOrder.Click += new System.EventHandler(this.toolStripMenuItemTestOrder_Click);
      // 
      // companyAccountsToolStripMenuItem
      // 
      this.companyAccountsToolStripMenuItem.Name = "companyAccountsToolStripMenuItem";
      this.companyAccountsToolStripMenuItem.Size = new System.Drawing.Size(239, 22);
      this.companyAccountsToolStripMenuItem.Text = "Company Accounts...";
      this.companyAccountsToolStripMenuItem.Click += new System.EventHandler(this.companyAccountsToolStripMenuItem_Click);
      // 
      // toolStripMenuItem1
      // 
      this.toolStripMenuItem1.Name = "toolStripMenuItem1";
      this.toolStripMenuItem1.Size = new System.Drawing.Size(236, 6);
      // 
      // toolStripMenuItemAbout
      // 
      this.toolStripMenuItemAbout.Name = "toolStripMenuItemAbout";
      this.toolStripMenuItemAbout.Size = new System.Drawing.Size(239, 22);
      this.toolStripMenuItemAbout.Text = "About";
      this.toolStripMenuItemAbout.Click += new System.EventHandler(this.toolStripMenuItemAbout_Click);
      // 
      // toolStripMenuItem2
      // 
      this.toolStripMenuItem2.Name = "toolStripMenuItem2";
      this.toolStripMenuItem2.Size = new System.Drawing.Size(236, 6);
      // 
      // exitToolStripMenuItem
      // 
      this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
      this.exitToolStripMenuItem.Size = new System.Drawing.Size(239, 22);
      this.exitToolStripMenuItem.Text = "Exit";
      this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
      // 
      // timerDisplayIcon
      // 
      this.timerDisplayIcon.Interval = 30000;
      this.timerDisplayIcon.Tick += new System.EventHandler(this.timerDisplayIcon_Tick);
      // 
      // MainForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(17, 0);
      this.ControlBox = false;
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.Location = new System.Drawing.Point(-50, -50);
      this.Name = "MainForm";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
      this.EnabledChanged += new System.EventHandler(this.MainForm_EnabledChanged);
      this.contextMenuStrip.ResumeLayout(false);
      this.ResumeLayout(false);

    }

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.NotifyIcon notifyIcon;
    private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
    private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
    private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
    private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem showSettingsToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemAbout;
    private System.Windows.Forms.Timer timerDisplayIcon;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemTestOrder;
    private System.Windows.Forms.ToolStripMenuItem logInToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem logOutToolStripMenuItem;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
    private System.Windows.Forms.ToolStripMenuItem companyAccountsToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem startToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem stopToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem refreshToolStripMenuItem;
    #endregion

    /// <summary>
    /// Grouping key for live connections: equality and hash use UID only, so entries with the same
    /// UID but different titles merge, and a null UID hashes to 0 and equals another null UID.
    /// </summary>
    private class CreateMenuItemContext
    {
      public string UID
      {
        get;
        set;
      }

      public string Title
      {
        get;
        set;
      }

      public override bool Equals(object obj)
      {
        var item = obj as CreateMenuItemContext;
        if (item == null)
        {
          return false;
        }
        return item.UID == UID;
      }

      public override int GetHashCode()
      {
        if (UID != null)
        {
          return UID.GetHashCode();
        }
        return 0;
      }
    }

    /// <summary>
    /// Tag payload for test menu items: the connection to activate and transfer through, the
    /// manager whose integration view supplies the franchise code, and the item label.
    /// </summary>
    private class ConnectionContext
    {
      public BaseDmsConnection Connection
      {
        get;
        set;
      }

      public IDmsMessages DmsManager
      {
        get;
        set;
      }

      public string Title
      {
        get;
        set;
      }
    }

    /// <summary>
    /// Each entry pairs a lexicon id with English default text, read through
    /// GetLexiconizedDescription.
    /// </summary>
    private enum LexiconText
    {
      [LexiconDescription(1042, "Exit")]
      Exit,
      [LexiconDescription(5670, "Settings...")]
      Settings,
      [LexiconDescription(5692, "About")]
      About,
      [LexiconDescription(7576, "Test Settings...")]
      TestMenuItem,
      [LexiconDescription(8206, "RenneLia failed to start. Port {0} is already in use. Please contact Customer Service.")]
      PortAlreadyInUse,
      [LexiconDescription(-1, "RenneLia failed to start. The current certificate is not valid or the IP address is incorrect. Please check the certificate and/or your IP address and try again. If the problem persists, contact Customer Service.")]
      HttpsBinding,
      [LexiconDescription(7591, "Log In")]
      LogIn,
      [LexiconDescription(380, "Log Out")]
      LogOut,
      [LexiconDescription(7613, "Company Accounts")]
      CompanyAccounts,
      [LexiconDescription(12701, "Start Server")]
      StartServer,
      [LexiconDescription(12702, "Stop Server")]
      StopServer,
      [LexiconDescription(12703, "Refresh Server Authentication")]
      RefreshServerAuthentication
    }
  }
}
