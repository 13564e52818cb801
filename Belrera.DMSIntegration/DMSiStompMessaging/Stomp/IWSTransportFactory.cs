/*
 * Extends the Stomp.Net transport factory so that an authentication cookie can be supplied.
 */
using System.Net;
using Stomp.Net;

namespace Belrera.DMSIntegration.DMSiStompMessaging.Stomp
{
    public interface IWSTransportFactory : ITransportFactory
    {
        void    SetAuthCookie(Cookie cookie);
    }
}
