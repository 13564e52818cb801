// Stand-in for the FCSD-E ("Lanromex Europe") DMS vendor's web service, written for this project from the
// client's requests (011 LanromexEurope/LanromexEuropeService). Start: mono FcsdEServer.exe [port]
// (without a port, the Port appSetting of FcsdEServer.exe.config). Stops on Ctrl+C or SIGTERM.
using System;
using System.Configuration;
using System.Threading;

namespace FcsdEServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string portText = args.Length > 0 ? args[0] : ConfigurationManager.AppSettings["Port"];
            int port;
            if (!int.TryParse(portText, out port) || port <= 0 || port > 65535)
            {
                Console.Error.WriteLine("usage: FcsdEServer.exe [port]   (or set the Port appSetting)");
                return 2;
            }

            var stopped = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stopped.Set();
            };
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => stopped.Set();

            using (var service = new FcsdEService(port))
            {
                service.Log = Console.Out;
                service.Start();
                Console.WriteLine("FCSD-E stand-in listening; set the FCSD-E provider setting Url to " + service.Url + " (Urn DMSServer).");
                stopped.WaitOne();
            }
            return 0;
        }
    }
}
