using System;

namespace Belrera.DMSIntegration.DMSiHTTPMessaging {

    /// <summary>
    /// A port to listen on is already in use. The message is the port number.
    /// </summary>
    public class HTTPSPortException : Exception {

        public HTTPSPortException(string port) : base(port) {
        }
    }
}
