using System;
using System.Configuration;

namespace MicrocatLiveIntegrationService
{
    public class ListenerState
    {
        /// <summary>
        /// Id of the last accepted client, 0 before the first.
        /// </summary>
        public int clientCounter;
        public int socketFailsThreshhold;

        public int failsSinceCleanup;      //could use this to determine after X fails, to ditch sockets
        public int connectsSinceCleanup;   //could use this to determine after X connections, to ditch sockets
        public bool isJanitorAwake;        //this can let us know if there are other janitors running stuff
        public DateTime lastSendKeepAlive;

        public ListenerState()
        {
            clientCounter = 0;
            // A missing key converts to 0 and is raised to 1, which lets a single failure mark a
            // client dead. Non-numeric text throws FormatException.
            socketFailsThreshhold = Convert.ToInt32(ConfigurationManager.AppSettings["SocketFailsThreshold"]);
            if (socketFailsThreshhold < 1)
            {
                socketFailsThreshhold = 1;
            }
            failsSinceCleanup = 0;
            connectsSinceCleanup = 0;
            lastSendKeepAlive = DateTime.Now;
        }
    }
}
