/*
 * Checks whether a TCP port can be bound on every IPv4 interface by briefly starting and then
 * stopping a listener on it.
 */
using System.Net.Sockets;
using System.Net;

namespace Belrera.Common.Communication
{
    public static class TCPUtils
    {
        public static bool TestPort(string port)
        {
            int iPort;
            // Text that is not an integer yields false without any bind attempt.
            return int.TryParse(port, out iPort) && TestPort(iPort);
        }

        public static bool TestPort(int port)
        {
            try
            {
                // A port outside the valid range makes this constructor throw, and the outer catch
                // returns false; a failed Start is swallowed, and execution falls through to the
                // final false.
                TcpListener tcpListener = new TcpListener(IPAddress.Any, port);
                try
                {
                    tcpListener.Start();
                    return true;
                }
                catch { }
                finally
                {
                    tcpListener.Stop();
                }
            }
            catch
            {
                return false;
            }
            return false;
        }
    }
}
