using System;

namespace Belrera.DMSIntegration.DMSiHTTPMessaging {

    /// <summary>
    /// The HTTPS certificate could not be set up or bound to a port.
    /// </summary>
    public class HTTPSBindingException : Exception {

        public HTTPSBindingException() {
        }

        public HTTPSBindingException(string message) : base(message) {
        }
    }
}
