/*
 * Process entry point: runs the Windows service under the service control manager and logs any
 * exception that escapes the service.
 */
using Belrera.Common;
using System.ServiceProcess;

namespace MicrocatLiveIntegrationService
{
    class Program
    {
        static void Main(string[] args)
        {
            try
            {
                ServiceBase.Run(new ServiceBase[] { new Service() });
            }
            catch (System.Exception exp)
            {
                Log.Error.Write(exp);
            }
        }
    }
}
