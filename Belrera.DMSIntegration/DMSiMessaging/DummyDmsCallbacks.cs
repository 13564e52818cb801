/*
 * Supplies fixed callback answers: the latest version always reads as activated, activation always
 * succeeds, and capability updates are ignored.
 */
using System.Net.Sockets;

namespace Belrera.DMSIntegration.DMSiMessaging
{
    public class DummyDmsCallbacks : IDmsMessageCallBacks
    {
        public bool IsLatestActivated
        {
            get
            {
                return true;
            }
        }

        public bool Activate()
        {
            return true;
        }

        public void UpdateClientCapabilities(Belrera.DMSIntegration.Core.ClientCapabilities clientCapabilities)
        {
        }
    }
}
