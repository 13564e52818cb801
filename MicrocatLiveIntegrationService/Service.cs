using Belrera.DMSIntegration.Core;
using System.Configuration;
using System.ServiceProcess;
using System.Threading;

namespace MicrocatLiveIntegrationService
{
    /// <summary>
    /// The service: on start it opens the DMS listeners of the saved connections and the STOMP link
    /// (DMSiIntegration), reloads them when their settings files change or the control socket asks
    /// (RefreshCNN:), and listens on the control socket; on stop it closes them again. The RAG state
    /// file follows the STOMP link (Green when up, Red when down or stopped).
    /// </summary>
    public class Service : ServiceBase
    {
        private const string ServiceNameDefault = "RenneLia 8 Service";

        private AsynchronousSocketListener listener;

        public Service()
        {
            // The same name the tray program looks the service up by.
            ServiceName = ConfigurationManager.AppSettings["ServiceName"] ?? ServiceNameDefault;
        }

        protected override void OnStart(string[] args)
        {
            DMSiIntegration.dmsiEnabled = DMSiIntegration.getConfigValue("DMSiEnabled", true);

            DataEvents.ConnectionsChanged += DMSiIntegration.ConnectionsChanged;
            ConfigFileWatcher.ClientKeyFileWatcher.OnChanged += DMSiIntegration.ConnectionsChanged;
            ConfigFileWatcher.ConnectionFileWatcher.OnChanged += DMSiIntegration.ConnectionsChanged;
            ConfigFileWatcher.PortMappingFileWatcher.OnChanged += DMSiIntegration.ConnectionsChanged;
            ConfigFileWatcher.StompConfigFileWatcher.OnChanged += DMSiIntegration.StompConfigurationChanged;

            DMSiIntegration.ConfigureConnections();
            ConfigFileWatcher.StartWatching();

            // StartListening accepts clients until the listener is shut down.
            listener = new AsynchronousSocketListener();
            new Thread(listener.StartListening) { IsBackground = true, Name = "Control socket" }.Start();
        }

        protected override void OnStop()
        {
            ConfigFileWatcher.StopWatching();
            listener.ShutDownSocketServer();
            // Closes the DMS listeners and the STOMP link, whose disconnect leaves the RAG state Red.
            DMSiIntegration.ShutDown();
        }
    }
}
