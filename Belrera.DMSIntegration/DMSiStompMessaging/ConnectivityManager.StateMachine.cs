/*
 * Declares ConnectivityManager as a public class that has no members.
 */
namespace Belrera.DMSIntegration.DMSiStompMessaging
{
    public class ConnectivityManager
    {
    }
}
