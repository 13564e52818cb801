// Stand-in for the DealerTrack (Arkona) DMS vendor's STAR web service, written for this project from the
// client's requests (011 Arkona/ArkonaWebService). Start: mono DealerTrackServer.exe [port]
// (without a port, the Port appSetting of DealerTrackServer.exe.config). Stops on Ctrl+C or SIGTERM.
using System;
using System.Configuration;
using System.Threading;

namespace DealerTrackServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string portText = args.Length > 0 ? args[0] : ConfigurationManager.AppSettings["Port"];
            int port;
            if (!int.TryParse(portText, out port) || port <= 0 || port > 65535)
            {
                Console.Error.WriteLine("usage: DealerTrackServer.exe [port]   (or set the Port appSetting)");
                return 2;
            }

            var stopped = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stopped.Set();
            };
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => stopped.Set();

            using (var service = new StarTransportService(port))
            {
                service.Log = Console.Out;
                service.Start();
                Console.WriteLine("DealerTrack stand-in listening; point the program's starTransport client endpoint at " + service.Url + " (basicHttpBinding), DealerTrack provider settings EnterpriseCode AA, CompanyNumber 1.");
                stopped.WaitOne();
            }
            return 0;
        }
    }
}
